/*
 * Pairs an integer temperature with a list of AC id strings.
 */
using System.Collections.Generic;

namespace SmartAC.Models.MQTTServices.MqttACCommandModel
{
    public class TemperatureNotification
    {
        public int Temperature { get; set; }
        public List<string> AcIdList { get; set; }
    }
}
