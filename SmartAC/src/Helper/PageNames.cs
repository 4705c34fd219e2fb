namespace SmartAC.Helper
{
    /// <summary>
    /// Page names used for navigation and as navigation parameter keys.
    /// </summary>
    public static class PageNames
    {
        public const string GroupOperationSettings = "GroupOperationSettings";
        public const string AllOperationSettings = "AllOperationSettings";
        public const string WifiAdapterSettingPage = "WifiAdapterSettingPage";
    }
}
