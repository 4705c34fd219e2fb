/*
 * A generic command envelope whose payload carries one string, data; its lowercase property names
 * become the JSON keys under default serializer naming.
 */
using System.Collections.Generic;

namespace SmartAC.Models.MQTTServices
{
    public class MQTTCommandJsonModel
    {
        public string timeStamp { get; set; }
        public string messageId { get; set; }
        public string sourceId { get; set; }
        public IList<string> targetId { get; set; }
        public string cmd { get; set; }
        public Payload payload { get; set; }

    }

    public class Payload
    {
        public string data { get; set; }
    }
}
