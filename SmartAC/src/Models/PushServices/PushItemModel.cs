namespace SmartAC.Models.PushServices
{
    /// <summary>
    /// One push notice: "maintenance" or "information", with its text and an optional link.
    /// </summary>
    public class PushItemModel
    {
        public string _id { get; set; }
        public string type { get; set; }
        public string subject { get; set; }
        public string body { get; set; }
        public string url { get; set; }
    }
}
