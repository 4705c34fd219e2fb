/*
 * Merit A feature codes numbered from zero, from highPower at 0 to silent2 at 7.
 */
namespace SmartAC.Models.MQTTServices.MqttACCommandModel
{
    public enum MeritAfeature
    {
        highPower = 0,
        silent1 = 1,
        sleep =2,
        save = 3,
        sleepcare =4,
        floor = 5,
        comfort = 6,
        silent2 = 7
    }
}
