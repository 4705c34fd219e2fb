/*
 * LED codes for MQTT commands, 1 for on and 2 for off.
 */
namespace SmartAC.Models.MQTTServices.MqttACCommandModel
{
    public enum LED
    {
        LEDOn = 1,
        LEDOff = 2
    }
}
