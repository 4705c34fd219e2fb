/*
 * A command envelope shaped like MQTTCommandJsonModel, except that its payload holds a url string
 * and a file string instead of one data string.
 */
using System.Collections.Generic;

namespace SmartAC.Models.MQTTServices
{
    public class MQTTOTAUpdateCommandModel
    {
        public string timeStamp { get; set; }
        public string messageId { get; set; }
        public string sourceId { get; set; }
        public IList<string> targetId { get; set; }
        public string cmd { get; set; }
        public OTAUpdatePayload payload { get; set; }
    }

    public class OTAUpdatePayload
    {
        public string url { get; set; }
        public string file { get; set; }
    }
}
