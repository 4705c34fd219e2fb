/*
 * MQTT command air swing codes, from 31 for notused to 34 for both directions.
 */
namespace SmartAC.Models.MQTTServices.MqttACCommandModel
{
    public enum AirSwing
    {
        notused = 31,
        vertical = 32,
        horizontal = 33,
        verticalandhorizontal = 34
    }
}
