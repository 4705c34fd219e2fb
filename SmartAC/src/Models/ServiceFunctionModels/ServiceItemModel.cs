namespace SmartAC.Models.ServiceFunctionModels
{
    /// <summary>
    /// One service card: a web page (LinkType "Web") or another app to launch (LinkType "App").
    /// </summary>
    public class ServiceItemModel
    {
        public string Title { get; set; }
        public string Excerpt { get; set; }
        public string ImageUrl { get; set; }
        public string LinkType { get; set; }
        public string WebUrl { get; set; }
        public string UriScheme { get; set; }
        public string BundleId { get; set; }
        public string IOSAppId { get; set; }
    }
}
