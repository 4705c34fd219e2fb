/*
 * Describes a JSON command message: envelope fields for time stamp, message id, source id, target
 * ids and command name, plus a payload holding one "command" string. JsonProperty attributes fix
 * the camelCase keys.
 */
using System.Collections.Generic;
using Newtonsoft.Json;

namespace SmartAC.Models.MQTTServices
{
    public class ClearEnergyCommandModel
    {
        [JsonProperty("timeStamp")]
        public string TimeStamp { get; set; }

        [JsonProperty("messageId")]
        public string MessageId { get; set; }

        [JsonProperty("sourceId")]
        public string SourceId { get; set; }

        /// <summary>
        /// TargetId is written as a JSON array of id strings.
        /// </summary>
        [JsonProperty("targetId")]
        public IList<string> TargetId { get; set; }

        [JsonProperty("cmd")]
        public string Cmd { get; set; }

        [JsonProperty("payload")]
        public ClearEnergyPayload Payload { get; set; }
    }

    public class ClearEnergyPayload
    {
        [JsonProperty("command")]
        public string Command { get; set; }
    }
}
