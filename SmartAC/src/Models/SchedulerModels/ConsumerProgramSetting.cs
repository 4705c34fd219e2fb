using System.Collections.Generic;

namespace SmartAC.Models.SchedulerModels
{
    /// <summary>
    /// All schedule groups of one consumer, as read from the server.
    /// </summary>
    public class ConsumerProgramSetting
    {
        public string ConsumerId { get; set; }
        public string TimeZoneName { get; set; }
        public List<AcGroupProgramSettings> AcGroupProgramSettings { get; set; }

        /// <summary>
        /// Filled by the client from the response envelope's Message.
        /// </summary>
        public string ResponseMessage { get; set; }
    }
}
