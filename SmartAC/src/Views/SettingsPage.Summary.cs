namespace SmartAC.Views
{
    /// <summary>
    /// Settings page.
    /// </summary>
    public partial class SettingsPage
    {
    }
}
