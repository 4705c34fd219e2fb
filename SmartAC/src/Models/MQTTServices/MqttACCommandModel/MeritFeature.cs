/*
 * Merit A and merit B feature codes. meritAFeature shifts each MeritAfeature value up by one,
 * which leaves zero for None.
 */
namespace SmartAC.Models.MQTTServices.MqttACCommandModel
{
    public enum meritAFeature
    {
        None=0,
        HighPower = 1,
        Silent1 = 2,
        Sleep=3,
        Save=4,
        SleepCare=5,
        Floor=6,
        Comfort=7,
        Silent2=8
    }

    public enum meritBFeature
    {
        FirePlace1=2,
        FirePlace2=3
    }
}
