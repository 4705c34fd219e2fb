/*
 * MQTTReciveModel holds an incoming message envelope with payload kept as a raw JObject, so the
 * payload's shape can differ from one cmd to another. MQTTSendCommandStatusModel pairs a send
 * status with the target ids found disconnected.
 */
using System.Collections.Generic;
using SmartAC.common;
using static SmartAC.common.Constants;
using Newtonsoft.Json;

namespace SmartAC.Models.MQTTServices
{
    public class MQTTReciveModel
    {
        public string sourceId { get; set; }
        public string messageId { get; set; }
        public List<string> targetId { get; set; }
        public string cmd { get; set; }      
        public Newtonsoft.Json.Linq.JObject payload { get; set; }
        public string timeStamp { get; set; }
       
    }

    public class MQTTSendCommandStatusModel
    {
        public List<string> disconnectedTargetId { get; set; }

        public Helper.MqttSendCommandStatus sendCommandStatus { get; set; }
    }
}
