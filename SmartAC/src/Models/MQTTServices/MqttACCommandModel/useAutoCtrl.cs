/*
 * Automatic control flag, 0 for non-automatic and 1 for automatic.
 */
namespace SmartAC.Models.MQTTServices.MqttACCommandModel
{
    public enum useAutoCtrl
    {
        nonAutomatic=0,
        automatic=1
    }
}
