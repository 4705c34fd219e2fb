/*
 * MQTT command mode codes 41 to 46, numbered differently from ACServices.Mode.
 */
namespace SmartAC.Models.MQTTServices.MqttACCommandModel
{
    public enum Mode
    {
        Auto = 41,
        Cool = 42,
        Heat = 43,
        Dry = 44,
        Fan = 45,
        Off = 46,

    }
}
