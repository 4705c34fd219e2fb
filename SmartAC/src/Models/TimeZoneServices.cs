namespace SmartAC.Models
{
    /// <summary>
    /// Time zone types of the consumer settings.
    /// </summary>
    public class TimeZoneServices
    {
        /// <summary>
        /// One time zone of the account's list; IsSelected marks the account's current zone.
        /// </summary>
        public class TimeZoneModel
        {
            public string Id { get; set; }
            public string Name { get; set; }
            public string DisplayName { get; set; }
            public string Offset { get; set; }
            public bool IsSelected { get; set; }
        }
    }
}
