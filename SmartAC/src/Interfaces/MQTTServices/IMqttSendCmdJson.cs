/*
 * Works from lists of target IDs: it restarts a send timer for an AC configuration, optionally as
 * a group command, and builds the OTA update and schedule command payloads.
 */
using SmartAC.Models.ACServices;
using SmartAC.Models.MQTTServices;
using SmartAC.Models.SchedulerModels;
using System.Collections.Generic;

namespace SmartAC.Interfaces.MQTTServices
{
    public interface IMqttSendCmdJson
    {
        void RestartSendCommandTimer(List<string> targetID, ACConfiguration acConfiguration, bool isGroupCommand = false);
        MQTTOTAUpdateCommandModel GetOTAUpdateRequestJson(List<string> targetID, string url, string file);
        SaveScheduleCommand GetScheduleCommnadData(List<string> acIdList, ProgramSetting program, string scheduleStatus);
    }
}
