/*
 * Groups a url, a file name, a list of AC ids and a status string.
 */
using System.Collections.Generic;

namespace SmartAC.Models.MQTTServices.MqttACCommandModel
{
    public class MqttIOTToMobile
    {

        public string url { get; set; }
        public string file { get; set; }
        public List<string> acIds { get; set; }
        public string status { get; set; }
    }
}
