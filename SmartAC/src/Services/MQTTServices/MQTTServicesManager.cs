/*
 * Builds command messages for air conditioners and hands them to the MQTT connection singleton,
 * MQTTServices. A settings change goes through RestartSendCommandTimer, which encodes an
 * ACConfiguration into a payload string on one shared command model and starts or restarts a 500
 * ms one-shot timer. When the timer fires, SendCommandTimer_Elapsed stamps the id, source, time
 * and command name on the model and publishes it, so a burst of changes inside the window sends
 * only the latest payload. Schedule, energy-clear and firmware-update messages are built by
 * separate methods and sent through thin wrappers, and a status request is sent until one send
 * succeeds. Every message id comes from GenrateMessageID, whose counter and device prefix are
 * static.
 */
using Plugin.Connectivity;
using Plugin.DeviceInfo;
using SmartAC.common;
using SmartAC.Helper;
using SmartAC.Interfaces.LoggingService;
using SmartAC.Interfaces.MQTTServices;
using SmartAC.Models.ACServices;
using SmartAC.Models.MQTTServices;
using SmartAC.Models.SchedulerModels;
using SmartAC.Services.LoggerServices;
using SmartAC.Views;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Timers;
using Xamarin.Forms;
using static SmartAC.common.Constants;

namespace SmartAC.Services.MQTTServices
{
    /// <summary>
    /// Description: MQTT services manager for manages the mqtt sevices.
    /// </summary>
    public class MQTTServicesManager : IMqttSendCmdJson
    {
        //all commands
        private string _operationStatus;
        /// <summary>
        /// Each of these fields holds the text of one payload field. All of them are set back to
        /// "ff" at the start of every CreatePayloadData call and are joined in a fixed order at its
        /// end.
        /// </summary>
        private string _mode;
        private string _temp;
        private string _fanSpeed;
        private string _airSwing;
        private string _powerSelection;
        private string _meritFeature;
        private string _pure;
        private string _indoorTemp;
        private string _outdoorTemp;
        private string _errorCode;
        private string _timerType;
        private string _relativeHours;
        private string _relativeMins;
        private string _selfCleaning;
        private string _ledStatus;
        private string _schedulerStatus;
        private string _utcHours;
        private string _utcMins;


        /// <summary>
        /// The timer is static, so every instance shares one debounce window and one registered
        /// Elapsed handler.
        /// </summary>
        public static System.Timers.Timer SendCommandTimer = new System.Timers.Timer();
        /// <summary>
        /// This is true from the first Start until the handler runs. RestartSendCommandTimer reads
        /// it to choose between starting the timer and restarting it.
        /// </summary>
        public static bool _isSendCommmandTimerRunning = false;

        /// <summary>
        /// This static flag is set only after a status request succeeds, and from then on
        /// SendStatusGetCommand does nothing until the session ends and clears it.
        /// </summary>
        internal static bool isSentStatusGet = false;

        //logger instance
        private static ILogger logger = AppCenterLogger.Instance;
        /// <summary>
        /// This is built once on the first GenrateMessageID call and then reused as the middle part
        /// of every message id.
        /// </summary>
        public static string _deviceModelId = string.Empty;

        private static MQTTServicesManager instance = null;

        /// <summary>
        /// The instance is created lazily on first access, and the private constructor makes this
        /// the only way to get one.
        /// </summary>
        public static MQTTServicesManager Instance
        {
            get
            {
                if (instance == null)
                {
                    instance = new MQTTServicesManager();
                }
                return instance;
            }
        }

        /// <summary>
        /// The debounced command path's model. It overwrites targetId, payload and the stamp fields
        /// before it sends.
        /// </summary>
        MQTTCommandJsonModel _mQTTCommandJsonModel = new MQTTCommandJsonModel();
        #region Constructor
        private MQTTServicesManager()
        {
            try
            {
                // Registered in demo mode too: the one instance outlives the demo, and the demo
                // pages start no send.
                RegisterSendCommandTimerEvent();
            }
            catch (System.Exception ex)
            {
                Utility.HandleExceptionWithoutAlert(ex);
            }
        }
        #endregion

        #region public method
        /// <summary>
        /// method to check the connection is active or not
        /// </summary>
        public bool IsConnectionActive()
        {
            // This reads a static flag kept by MQTTServices; no network check is made here.
            return MQTTServices.isConnectionActive;
        }

        public void CheckToReconnectMQTT()
        {
            if (!MQTTServices.isConnectionActive)
            {
                // The returned task is not awaited, so this method returns before the connection
                // attempt finishes.
                InitalizeMQTTService();
            }
        }

        /// <summary>
        /// method to initalize the MQTT service method to connect with mqtt server.
        /// </summary>
        public async System.Threading.Tasks.Task<bool> InitalizeMQTTService(bool isForce = false)
        {
            // The result stays false when there is no MQTTServices instance or when Initialize
            // throws.
            bool status = false;
            try
            {
                if (MQTTServices.GetInstance != null)
                {
                    status = await MQTTServices.GetInstance.Initialize(isForce);
                }
            }
            catch (System.Exception ex)
            {
                Utility.HandleExceptionWithoutAlert(ex);
            }
            return status;
        }
        /// <summary>
        /// method to close mqtt connection
        /// </summary>
        public async System.Threading.Tasks.Task CloseMQTTService()
        {
            await MQTTServices.GetInstance.CloseMQTTConnection();
        }
        /// <summary>
        /// Reigster timer and timelapsed event for sending send command
        /// </summary>                          
        void RegisterSendCommandTimerEvent()
        {
            // With AutoReset false the timer fires once, 500 ms after each Start, and does not
            // repeat.
            SendCommandTimer.AutoReset = false;
            SendCommandTimer.Interval = 500;
            // Removing the handler before adding it keeps exactly one subscription, even if
            // registration runs again on the static timer.
            SendCommandTimer.Elapsed -= SendCommandTimer_Elapsed;
            SendCommandTimer.Elapsed += SendCommandTimer_Elapsed;
        }

        /// <summary>
        /// Restart send command timer events
        /// </summary>
        /// <param name="acConfiguration"></param>
        public void RestartSendCommandTimer(List<string> targetID, ACConfiguration acConfiguration, bool isGroupCommand = false)
        {
            // When targetID is null, the pending payload and the timer are left unchanged.
            if (targetID is object)
            {
                _mQTTCommandJsonModel.targetId = targetID;
                // The payload is rebuilt on every call, so a later call inside the window replaces
                // what an earlier call would have sent.
                _mQTTCommandJsonModel.payload = new Payload
                {
                    data = CreatePayloadData(acConfiguration, isGroupCommand)
                };

                if (!_isSendCommmandTimerRunning)
                {
                    SendCommandTimer.Start();
                    _isSendCommmandTimerRunning = true;
                }
                else
                {
                    // Stopping and starting again restarts the full 500 ms interval. For example,
                    // changes made at 0, 300 and 600 ms lead to one send at about 1100 ms.
                    SendCommandTimer.Stop();
                    SendCommandTimer.Start();
                }

            }
        }

        #endregion

        #region private method

        /// <summary>
        /// SendCommandTimer_Elapsed event to send command to publish on topic.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        async void SendCommandTimer_Elapsed(object sender, ElapsedEventArgs e)
        {
            try
            {
                // The flag is cleared first, so a RestartSendCommandTimer call made while this
                // send is awaited starts a new window.
                _isSendCommmandTimerRunning = false;

                _mQTTCommandJsonModel.messageId = GenrateMessageID();
                _mQTTCommandJsonModel.sourceId = CrossDeviceInfo.Current.Id;
                _mQTTCommandJsonModel.timeStamp = _genarateEventDate();
                _mQTTCommandJsonModel.cmd = SupportedCommands.CMD_FCU_TO_AC.ToString();

                if (MQTTServices.GetInstance is null || _mQTTCommandJsonModel is null || _mQTTCommandJsonModel?.payload is null || _mQTTCommandJsonModel?.targetId is null)
                    return;
                // The send is skipped when the payload equals this fixed string. The same string
                // is written back after each send, so an elapse with no new payload does not
                // resend the old one. A success status still goes out, so a page waiting for one
                // takes pushed status again.
                if (_mQTTCommandJsonModel.payload.data == "ffffffffffffffffffffffffffffffffffffff")
                {
                    MessagingCenter.Send(MQTTServices.GetInstance, "MQTTSendCommandStatus", new MQTTSendCommandStatusModel());
                    return;
                }
                // Subscribers to "ResetAcConfiguration" are notified before the publish is
                // awaited, not after it completes.
                Xamarin.Forms.MessagingCenter.Send(new object(), "ResetAcConfiguration");
                // Only the payload sent is marked as sent: a change made during the await has its
                // own new payload, which the next elapse sends.
                var sentPayload = _mQTTCommandJsonModel.payload;
                await MQTTServices.GetInstance.SendCommand(_mQTTCommandJsonModel);
                sentPayload.data = "ffffffffffffffffffffffffffffffffffffff";

            }
            catch (System.Exception ex)
            {
                Utility.HandleExceptionWithoutAlert(ex);
            }
        }

        /// <summary>
        /// For group commands, every field is filled from its current value, whether or not it is
        /// modified. A null setting object gives "ff", and a null CurrentValue keeps the field's
        /// previous value, which is "ff" after the reset in CreatePayloadData. Temperature and
        /// scheduler status are not set here, and the timer fields are set only when TimerStatus
        /// exists.
        /// </summary>
        private void CreateInitialPayloadForGroup(ACConfiguration acConfiguration)
        {
            _operationStatus = acConfiguration.Power != null ? (acConfiguration.Power.CurrentValue == null ? _operationStatus : acConfiguration.Power.CurrentValue) : "ff";
            _mode = acConfiguration.Mode != null ? GetModeValue(acConfiguration.Mode.CurrentValue) : "ff";
            _fanSpeed = acConfiguration.AcFanModeData != null ? GetFanspeedValue(acConfiguration.AcFanModeData.CurrentValue) : "ff";
            _meritFeature = acConfiguration.SelectedMeritFeature != null ? acConfiguration.SelectedMeritFeature.CurrentValue ?? _meritFeature : "ff";
            _airSwing = acConfiguration.Swing != null ? acConfiguration.Swing.CurrentValue == null ? _airSwing : acConfiguration.Swing.CurrentValue : "ff";
            _powerSelection = acConfiguration.PowerSelection != null ? (acConfiguration.PowerSelection.CurrentValue == null ? _powerSelection : acConfiguration.PowerSelection.CurrentValue) : "ff";
            _pure = acConfiguration.Pure != null ? (acConfiguration.Pure.CurrentValue == null ? _pure : acConfiguration.Pure.CurrentValue) : "ff";
            if (acConfiguration.TimerStatus != null)
            {
                _timerType = acConfiguration.TimerStatus?.CurrentValue?.TimerType == null ? _timerType : acConfiguration?.TimerStatus?.CurrentValue?.TimerType;
                _relativeHours = acConfiguration.TimerStatus?.CurrentValue?.RelativeHours == null ? _relativeHours : acConfiguration?.TimerStatus?.CurrentValue?.RelativeHours;
                _relativeMins = acConfiguration.TimerStatus?.CurrentValue?.RelativeMins == null ? _relativeMins : acConfiguration?.TimerStatus?.CurrentValue?.RelativeMins;
                _utcHours = acConfiguration.TimerStatus?.CurrentValue?.UtcHours == null ? _utcHours : acConfiguration?.TimerStatus?.CurrentValue?.UtcHours;
                _utcMins = acConfiguration.TimerStatus?.CurrentValue?.UtcMins == null ? _utcMins : acConfiguration?.TimerStatus?.CurrentValue?.UtcMins;
            }
            _ledStatus = acConfiguration.LedStatus != null ? (acConfiguration.LedStatus.CurrentValue == null ? _ledStatus : acConfiguration.LedStatus.CurrentValue) : "ff";
        }

        /// <summary>
        /// Create payload data
        /// </summary>
        /// <param name="acConfiguration"></param>
        /// <returns></returns>
        private string CreatePayloadData(ACConfiguration acConfiguration, bool isGroupCommand)
        {
            // All fields are reset first because they are instance state. Without this, values
            // from the previous command would carry into this one.
            _operationStatus = "ff";
            _mode = "ff";
            _temp = "ff";
            _fanSpeed = "ff";
            _airSwing = "ff";
            _powerSelection = "ff";
            _meritFeature = "ff";
            _pure = "ff";
            _indoorTemp = "ff";
            _outdoorTemp = "ff";
            _errorCode = "ff";
            _timerType = "ff";
            _relativeHours = "ff";
            _relativeMins = "ff";
            _selfCleaning = "ff";
            _ledStatus = "ff";
            _schedulerStatus = "ff";
            _utcHours = "ff";
            _utcMins = "ff";
            // A null configuration returns an empty payload string, not the all-"ff" one.
            if (acConfiguration == null) return "";
            // The group fill runs before the modified-only checks, so a modified setting below
            // still overwrites the group value.
            if (isGroupCommand)
            {
                CreateInitialPayloadForGroup(acConfiguration);
            }
            if (acConfiguration.Power != null && acConfiguration.Power.CurrentValue != null && acConfiguration.Power.IsModified)
            {
                _operationStatus = acConfiguration.Power.CurrentValue == null ? _operationStatus : acConfiguration.Power.CurrentValue;
            }
            if (acConfiguration.Mode != null && acConfiguration.Mode.IsModified)
            {
                _mode = GetModeValue(acConfiguration.Mode.CurrentValue);
            }
            if ((acConfiguration.Temparature != null) && acConfiguration.Mode != null)
            {
                // If Mode's text does not parse, acModeType becomes the default AcMode value and
                // the temperature is looked up under that key.
                Enum.TryParse(acConfiguration.Mode.CurrentValue, out AcMode acModeType);
                if ((acConfiguration.Temparature.ContainsKey(acModeType)))
                {
                    var tempratureData = acConfiguration.Temparature[acModeType];
                    // Only the temperature stored for the current mode is sent, and only if that
                    // entry is marked modified.
                    if (tempratureData.IsModified)
                    {
                        if (acConfiguration.Mode.CurrentValue == AcMode.Heat.ToString() && Constants._is8cMeritSelected)
                        {
                            // In Heat mode with the 8 °C merit flag set, EightDegreeTemperature is
                            // sent in place of the mode's temperature. A value of 0 falls back to
                            // 21, which is encoded as "15".
                            _temp = _setTempraturePayloadData(acConfiguration.EightDegreeTemperature == 0 ? 21 : acConfiguration.EightDegreeTemperature);
                        }
                        else
                        {
                            _temp = _setTempraturePayloadData(tempratureData.CurrentValue);
                        }
                    }
                }
            }
            if (acConfiguration.AcFanModeData != null && acConfiguration.AcFanModeData.IsModified)
            {
                _fanSpeed = GetFanspeedValue(acConfiguration.AcFanModeData.CurrentValue);
            }
            if (acConfiguration.Swing != null && acConfiguration.Swing.IsModified && !(acConfiguration.Power?.IsModified ?? false))
            {
                _airSwing = (acConfiguration.Swing.CurrentValue); //swing is only send if power is not modified
            }
            if (acConfiguration.PowerSelection != null && acConfiguration.PowerSelection.IsModified)
            {
                _powerSelection = acConfiguration.PowerSelection.CurrentValue;
            }
            if (acConfiguration.Pure != null && acConfiguration.Pure.IsModified)
            {
                _pure = acConfiguration.Pure.CurrentValue;
            }
            if (acConfiguration.SelectedMeritFeature != null && acConfiguration.SelectedMeritFeature.IsModified)
            {
                _meritFeature = acConfiguration.SelectedMeritFeature.CurrentValue;
            }
            if (acConfiguration.TimerStatus != null && acConfiguration.TimerStatus.IsModified)
            {
                // Once the timer setting is modified, all five timer fields are replaced together,
                // even by null values. A null string adds nothing when the fields are joined.
                _timerType = acConfiguration?.TimerStatus?.CurrentValue?.TimerType;
                _relativeHours = acConfiguration.TimerStatus?.CurrentValue?.RelativeHours;
                _relativeMins = acConfiguration.TimerStatus?.CurrentValue?.RelativeMins;
                _utcHours = acConfiguration.TimerStatus?.CurrentValue?.UtcHours;
                _utcMins = acConfiguration.TimerStatus?.CurrentValue?.UtcMins;
            }
            if (acConfiguration.SchedulerStatus != null && acConfiguration.SchedulerStatus.IsModified)
            {
                _schedulerStatus = acConfiguration.SchedulerStatus.CurrentValue;
            }
            if (acConfiguration.LedStatus != null && acConfiguration.LedStatus.IsModified)
            {
                _ledStatus = acConfiguration.LedStatus.CurrentValue;
            }


            // Nothing in this class sets indoor temperature, outdoor temperature, error code or
            // self-cleaning, so they are always "ff" here. The order of the parts is the field
            // order of the payload.
            return _operationStatus + _mode + _temp + _fanSpeed + _airSwing + _powerSelection + _meritFeature + _pure + _indoorTemp + _outdoorTemp + _errorCode + _timerType + _relativeHours + _relativeMins + _selfCleaning + _ledStatus + _schedulerStatus + _utcHours + _utcMins;

        }

        /// <summary>
        /// convert mode data to int value 
        /// </summary>
        /// <param name="value"></param>
        /// <returns></returns>
        private string GetModeValue(string value)
        {
            // The result is the enum's integer value in decimal, so a value of 2 gives "2", a
            // single character. Enum.TryParse also accepts numeric text, and a null or unparsable
            // value gives "ff".
            if (value is object && Enum.TryParse(value, out AcMode enumValue))
            {
                return ((int)enumValue).ToString();
            }
            return "ff";
        }

        /// <summary>
        /// convert fanspeed data to int value 
        /// </summary>
        /// <param name="value"></param>
        /// <returns></returns>
        private string GetFanspeedValue(string value)
        {
            // This works the same way as GetModeValue but uses AcFanMode. The result is the
            // decimal integer text, or "ff" for null or unparsable input.
            if (value is object && Enum.TryParse(value, out AcFanMode enumValue))
            {
                return ((int)enumValue).ToString();
            }
            return "ff";
        }

        public MQTTOTAUpdateCommandModel GetOTAUpdateRequestJson(List<string> targetID, string url, string file)
        {
            MQTTOTAUpdateCommandModel model = new MQTTOTAUpdateCommandModel();
            model.targetId = targetID;
            // A null target list returns null instead of a model, so callers must check the result
            // before passing it to SendOTAUpdate.
            if (model.targetId != null)
            {
                model.messageId = GenrateMessageID();
                model.sourceId = CrossDeviceInfo.Current.Id;
                model.timeStamp = _genarateEventDate();
                model.cmd = "CMD_OTA_UPDATE";
                model.payload = new OTAUpdatePayload
                {
                    url = url,
                    file = file
                };
                return model;
            }
            return null;
        }

        public SaveScheduleCommand GetScheduleCommnadData(List<string> acIdList, ProgramSetting program, string scheduleStatus)
        {
            // Time, DstStatus and the DST block are sent as empty strings. Only the program,
            // status and Constants.timeZoneName carry data.
            var saveScheduleCommandData = new SaveScheduleCommand
            {
                TimeStamp = _genarateEventDate(),
                MessageId = GenrateMessageID(),
                SourceId = CrossDeviceInfo.Current.Id,
                TargetId = acIdList,
                Cmd = "CMD_SET_SCHEDULE_TO_AC",
                Payload = new SchedulePayload
                {
                    ProgramSetting = program,
                    Time = "",
                    ScheduleStatus = scheduleStatus,
                    TimeZone = Constants.timeZoneName,
                    DstStatus = "",
                    Dst = new DayLightSaving
                    {
                        Time = "",
                        Status = ""
                    }
                }
            };
            return saveScheduleCommandData;
        }

        public ClearEnergyCommandModel GetClearEnergyCommnadData(List<string> acIdList)
        {
            var clearEnergyCommandData = new ClearEnergyCommandModel
            {
                TimeStamp = _genarateEventDate(),
                MessageId = GenrateMessageID(),
                SourceId = CrossDeviceInfo.Current.Id,
                TargetId = acIdList,
                Cmd = "CMD_ENERGY_CLEAR_TO_AC",
                Payload = new ClearEnergyPayload
                {
                    Command = "44"
                }
            };
            return clearEnergyCommandData;
        }

        private static int autoIncrement = 0;
        /// <summary>
        /// Generates messageuid
        /// </summary>
        /// <returns>returns messageuid</returns>
        string GenrateMessageID()
        {
            // The counter is static and is increased before it is used, so the first id of a
            // process ends in "-00000001".
            int sequence = System.Threading.Interlocked.Increment(ref autoIncrement);
            // The prefix is the device id, then "Model", then the model name, cut or padded to
            // exactly 15 characters. For example, "abcModelX" has length 9, so "9" is padded with
            // '0' to width 6 and the prefix becomes "abcModelX900000". The full id is then
            // "MB_abcModelX900000-00000001".
            if (_deviceModelId == string.Empty)
            {
                _deviceModelId = CrossDeviceInfo.Current?.Id + "Model" + CrossDeviceInfo.Current?.Model;
                if (_deviceModelId?.Length >= 15)
                {
                    _deviceModelId = _deviceModelId.Substring(0, 15);
                }
                else
                {
                    _deviceModelId += _deviceModelId?.Length.ToString().PadRight(15 - _deviceModelId?.Length ?? 0, '0');
                }
            }
            return "MB_" + _deviceModelId + "-" + sequence.ToString("D8");
        }

        /// <summary>
        /// Gets event datetime
        /// </summary>
        /// <returns>TimeSpan</returns>
        string _genarateEventDate()
        {
            string timeSpan = string.Empty;
            try
            {
                // Only the UTC time of day is sent, in TimeSpan's default form such as
                // "14:05:09.1234567". No date is included.
                timeSpan = DateTime.UtcNow.TimeOfDay.ToString();
            }
            catch (System.Exception ex)
            {
                throw new System.Exception(ex.Message);
            }
            return timeSpan;
        }


        /// <summary>
        /// Sets tempraturepayload data
        /// </summary>
        /// <param >temprature</param>
        /// <returns>MQTT json string</returns>      
        string _setTempraturePayloadData(int temprature)
        {
            return _genarateFCUDataForTemp(temprature);
        }

        string _genarateFCUDataForTemp(int temprature)
        {
            // The value is formatted as uppercase hex with at least two digits. For example, 8
            // gives "08", 21 gives "15", and 256 or more gives three digits.
            string hexValueWithoutPrefix = temprature.ToString("X");
            if (hexValueWithoutPrefix.Length == 1)
            {
                hexValueWithoutPrefix = "0" + hexValueWithoutPrefix;
            }
            return hexValueWithoutPrefix;
        }
        #endregion

        internal async System.Threading.Tasks.Task SendSchedulerCommand(SaveScheduleCommand scheduleData)
        {
            // This wrapper and the three below it have no try/catch, so exceptions from
            // MQTTServices reach the caller.
            await MQTTServices.GetInstance.SendSchedulerCommand(scheduleData);
        }

        internal async System.Threading.Tasks.Task SendEstiaSchedulerCommand(SaveScheduleCommand scheduleData)
        {
            await MQTTServices.GetInstance.SendEstiaSchedulerCommand(scheduleData);
        }

        internal async System.Threading.Tasks.Task SendClearEnergyCommand(ClearEnergyCommandModel clearEnergyCommandData)
        {
            await MQTTServices.GetInstance.SendClearEnergyCommand(clearEnergyCommandData);
        }

        public async System.Threading.Tasks.Task SendOTAUpdate(MQTTOTAUpdateCommandModel mQTTOTAUpdateCommandModel)
        {
            await MQTTServices.GetInstance.SendOTAUpdate(mQTTOTAUpdateCommandModel);
        }

        /// <summary>
        /// Send status get command
        /// </summary>
        /// <param name="targetIDs">Target ids</param>
        public async System.Threading.Tasks.Task SendStatusGetCommand(List<string> targetIDs)
        {
            try
            {
                // Once a status request has succeeded, later calls in the session are ignored even
                // when they pass different targets.
                if (targetIDs is object && !isSentStatusGet)
                {
                    // Duplicates are removed before nulls are filtered. For example, ["a", null,
                    // "a"] becomes ["a"].
                    var uniqueTargetIds = targetIDs.Distinct().AsEnumerable().Where(i => i != null).ToList();
                    // The request is built in its own model, so a command waiting for the send
                    // timer keeps its targets and payload.
                    var statusGetCommand = new MQTTCommandJsonModel();
                    statusGetCommand.targetId = uniqueTargetIds;
                    // A status request carries an empty Payload.
                    statusGetCommand.payload = new Payload();

                    statusGetCommand.messageId = GenrateMessageID();
                    statusGetCommand.sourceId = CrossDeviceInfo.Current.Id;
                    statusGetCommand.timeStamp = _genarateEventDate();
                    statusGetCommand.cmd = SupportedCommands.CMD_GET_STATUS.ToString();

                    if (MQTTServices.GetInstance is null || statusGetCommand is null || statusGetCommand?.payload is null || statusGetCommand?.targetId is null)
                        return;
                    var result = await MQTTServices.GetInstance.SendStatusGetCommand(statusGetCommand);
                    // A send that returns false leaves the flag unset, so the next call tries
                    // again.
                    if (result)
                        isSentStatusGet = true;
                }
            }
            catch (Exception ex)
            {
                Utility.HandleExceptionWithoutAlert(ex);
            }
        }

        /// <summary>
        /// This is the same as GetScheduleCommnadData except for the command name.
        /// </summary>
        public SaveScheduleCommand GetEstiaScheduleCommnadData(List<string> acIdList, ProgramSetting program, string scheduleStatus)
        {
            var saveScheduleCommandData = new SaveScheduleCommand
            {
                TimeStamp = _genarateEventDate(),
                MessageId = GenrateMessageID(),
                SourceId = CrossDeviceInfo.Current.Id,
                TargetId = acIdList,
                Cmd = "CMD_SET_SCHEDULE_TO_ESTIA",
                Payload = new SchedulePayload
                {
                    ProgramSetting = program,
                    Time = "",
                    ScheduleStatus = scheduleStatus,
                    TimeZone = Constants.timeZoneName,
                    DstStatus = "",
                    Dst = new DayLightSaving
                    {
                        Time = "",
                        Status = ""
                    }
                }
            };
            return saveScheduleCommandData;
        }
    }
}
