using SQLite;

namespace SmartAC.Models.MessageServices
{
    /// <summary>
    /// One CMS message as the server sends it and as the local store keeps it; IsRead is local only.
    /// </summary>
    public class SqliteItemModel
    {
        [PrimaryKey]
        public string Id { get; set; }
        public string Title { get; set; }
        public string Url { get; set; }
        public string ContentType { get; set; }
        public bool IsRead { get; set; }
    }
}
