namespace SmartAC.Models.ACServices
{
    /// <summary>
    /// Delete AC Mapping Model
    /// </summary>
    public class DeleteAcMappingModel
    {
        /// <summary>
        /// Names the unit to remove from the consumer, by its AC id or its device unique id.
        /// </summary>
        public class DeleteAcMappingRequest
        {
            public string ACId { get; set; }
            public string ConsumerMasterId { get; set; }
            public string DeviceUniqueId { get; set; }
        }

        public class DeleteAcMappingResponse
        {
            public bool IsSuccess { get; set; }
            public string Message { get; set; }
            public string StatusCode { get; set; }
        }
    }
}
