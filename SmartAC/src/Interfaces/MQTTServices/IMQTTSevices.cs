/*
 * Declares outbound MQTT operations: sending an untyped command object, a schedule or an OTA
 * update, and closing the connection, each awaited as a Task.
 */
using System.Threading.Tasks;

using SmartAC.Models.MQTTServices;
using SmartAC.Models.SchedulerModels;
using SmartAC.Models.ACServices;

namespace SmartAC.Interfaces.MQTTServices
{
    public interface IMQTTSevices
    {

        Task SendCommand(object mQTTCommandData);
        Task SendSchedulerCommand(SaveScheduleCommand saveSchedule);
        Task SendOTAUpdate(MQTTOTAUpdateCommandModel mQTTOTAUpdateCommandModel);
        Task CloseMQTTConnection();

    }
}
