/*
 * Declares one conversion from a raw FCU data string to a command model.
 */
using SmartAC.Models.ACServices;
using SmartAC.Models.MQTTServices;

namespace SmartAC.Interfaces.MQTTServices
{
    public interface IMqttJSonDataParser
    {
        CommandToACConfiguration PopulateFCUAcCommandModel(string fcuData);
    }
}
