/*
 * Power selection codes 64, 65 and 66, for 100, 75 and 50 percent.
 */
namespace SmartAC.Models.MQTTServices.MqttACCommandModel
{
    public enum PowerSelection
    {
        hundreadPercent = 64,
        seventyFivePercent = 65,
        fiftyPercent = 66,
    }
}
