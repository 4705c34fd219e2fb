/*
 * MQTT command fan speed codes, from 31 for quiet to 36 for high.
 */
namespace SmartAC.Models.MQTTServices.MqttACCommandModel
{
    public enum AirFlowOrFanSpeed
    {
        quiet = 31,
        low = 32,
        lowPlus = 33,
        medium = 34,
        mediumPlus = 35,
        high = 36
    }
}
