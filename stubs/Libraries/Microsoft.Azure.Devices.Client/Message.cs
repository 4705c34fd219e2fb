// Stand-in for Microsoft.Azure.Devices.Client.Message: a device-to-cloud event (body bytes, properties, content type/encoding).
using System.Collections.Generic;

namespace Microsoft.Azure.Devices.Client
{
    public sealed class Message
    {
        public Message(byte[] byteArray)
        {
            Body = byteArray ?? new byte[0];
        }

        /// <summary>Application properties, sent as MQTT user properties.</summary>
        public IDictionary<string, string> Properties { get; } = new Dictionary<string, string>();

        /// <summary>Sent as the MQTT user property "$.ct".</summary>
        public string ContentType { get; set; }

        /// <summary>Sent as the MQTT user property "$.ce".</summary>
        public string ContentEncoding { get; set; }

        internal byte[] Body { get; }
    }
}
