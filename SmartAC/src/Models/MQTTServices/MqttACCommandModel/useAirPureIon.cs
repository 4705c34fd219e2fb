/*
 * Air purifier ion codes for MQTT commands, 10 for off and 18 for on.
 */
namespace SmartAC.Models.MQTTServices.MqttACCommandModel
{
    public enum useAirPureIon
    {
        off = 10,
        on = 18
    }
}
