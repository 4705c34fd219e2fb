/*
 * Builds the JSON command objects the app sends to air conditioners over MQTT, and sends the AC
 * control command after a short debounce. RestartSendCommandTimer encodes an ACConfiguration into
 * a payload of nineteen two-character fields, stores it as the pending model and starts or
 * restarts a shared 500 ms timer. When that timer fires, SendCommandTimer_Elapsed stamps a message
 * id, source and time and passes the model to MQTTServices. RegisterSendCommandTimerEvent must run
 * first, or this instance's handler is not attached to the timer. The OTA and schedule builders
 * only return filled models and send nothing themselves.
 */
using System;
using System.Collections.Generic;
using Xamarin.Forms;
using SmartAC.common;
using SmartAC.Resx;
using SmartAC.Helper;
using SmartAC.Models.ACServices;
using SmartAC.Models.SchedulerModels;
using System.Threading.Tasks;
using Plugin.DeviceInfo;
using SmartAC.Models.MQTTServices;
using SmartAC.Interfaces.MQTTServices;
using System.Timers;
using SmartAC.Interfaces.LoggingService;
using SmartAC.Services.LoggerServices;
using Constants = SmartAC.common.Constants;


namespace SmartAC.Services.MQTTServices
{
    public class MqttSendCmdJson : IMqttSendCmdJson
    {
        /// <summary>
        /// Static, so all instances share one debounce timer and one running flag, while the
        /// pending model belongs to each instance and is read by whichever handler the timer calls.
        /// </summary>
        public static Timer SendCommandTimer = new Timer();
        public static bool _isSendCommmandTimerRunning = false;
        private MQTTServices _mQTTServices;

        //-------- Monitoring Varables -------------

        private string _operationStatus;
        /// <summary>
        /// Per-field values for the payload being built. CreatePayloadData resets all nineteen to
        /// "ff" on each call, and the indoor, outdoor, error and self-cleaning fields are never set
        /// to anything else here.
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
        private static ILogger logger = AppCenterLogger.Instance;
        /// <summary>
        /// Built once per process by GenrateMessageID and rebuilt only while it is still empty.
        /// </summary>
        public static string _deviceModelId = string.Empty;
        /// <summary>
        /// Shared message counter; Interlocked keeps each sequence number distinct across threads.
        /// </summary>
        private static Int32 autoIncrement = 0;

        /// <summary>
        /// _mQTTServices is assigned before Initialize is awaited, so it is set even when
        /// initialization fails or outlasts the constructor's wait; failures are only logged.
        /// </summary>
        private async Task InitalizeMQTTService()
        {
            try
            {
                _mQTTServices = SmartAC.Services.MQTTServices.MQTTServices.GetInstance;
                if (_mQTTServices != null)
                {
                    await _mQTTServices.Initialize(false);
                }
            }
            catch (Exception ex)
            {
                SmartAC.Helper.Utility.HandleExceptionWithoutAlert(ex);
            }
        }
        private MQTTCommandJsonModel _mQTTCommandJsonModel = new MQTTCommandJsonModel();

        /// <summary>
        /// In demo mode no service is fetched, so _mQTTServices stays null and the timer handler
        /// sends nothing. Wait with a timeout only returns false when time runs out, so a slow
        /// start is not reported here.
        /// </summary>
        public MqttSendCmdJson()
        {
            try
            {
                if (!Constants.IsDemoMode)
                {
                    Task.Run(async () =>
                   {
                       await InitalizeMQTTService();
                   }).Wait(3000);// used .wait to wait for 3sec otherwise it will run tho background

                }
            }
            catch (Exception ex)
            {
                SmartAC.Helper.Utility.HandleExceptionWithoutAlert(ex);
            }
        }

        /// <summary>
        /// AutoReset false makes the timer fire once per Start. Removing the handler before adding
        /// it keeps repeated registration on this instance from attaching it twice and sending each
        /// command twice.
        /// </summary>
        public void RegisterSendCommandTimerEvent()
        {
            SendCommandTimer.AutoReset = false;
            SendCommandTimer.Interval = 500;
            SendCommandTimer.Elapsed -= SendCommandTimer_Elapsed;
            SendCommandTimer.Elapsed += SendCommandTimer_Elapsed;
        }

        /// <summary>
        /// Debounces commands: every call replaces the pending model, and a call within 500 ms of
        /// the previous one restarts the interval, so a quick run of changes sends only the last
        /// payload. A null target list does nothing.
        /// </summary>
        public void RestartSendCommandTimer(List<string> targetID,
            SmartAC.Models.ACServices.ACConfiguration acConfiguration,
            bool isGroupCommand = false)
        {

            if (targetID != null)
            {
                var model = new MQTTCommandJsonModel();
                model.targetId = targetID;
                model.payload = new Payload() { data = CreatePayloadData(acConfiguration, isGroupCommand) };
                _mQTTCommandJsonModel = model;
                if (!_isSendCommmandTimerRunning)
                {
                    //start timer
                    SendCommandTimer.Start();
                    _isSendCommmandTimerRunning = true;
                }
                else
                {
                    //Restart the timer because time is not elapsed yet.
                    SendCommandTimer.Stop();
                    SendCommandTimer.Start();
                }
            }
        }

        /// <summary>
        /// Runs on a thread-pool thread once 500 ms pass. The flag is cleared first, so the next
        /// RestartSendCommandTimer call treats the timer as idle and starts it.
        /// </summary>
        private async void SendCommandTimer_Elapsed(object sender, ElapsedEventArgs e)
        {
            try
            {
                _isSendCommmandTimerRunning = false;
                var model = _mQTTCommandJsonModel;
                model.messageId = GenrateMessageID();
                model.sourceId = CrossDeviceInfo.Current.Id;
                model.timeStamp = _genarateEventDate();
                model.cmd = Constants.SupportedCommands.CMD_FCU_TO_AC.ToString();

                if (_mQTTServices != null && model != null && model.payload != null &&
                    model.targetId != null)
                {
                    // A payload made only of "ff" fields carries no change and is not sent.
                    if (model.payload.data == "ffffffffffffffffffffffffffffffffffffff")
                        return;

                    //if ap shows connectivitylost, it should reset the properties in payload, once the command is sent. so that next command responses could be processed.
                    MessagingCenter.Send<object>(new object(), "ResetAcConfiguration");
                    //send json command to topic
                    await _mQTTServices.SendCommand(model);

                    // Marks this model as sent, so if the handler fires again before a new model
                    // replaces it, the check above stops a repeat send.
                    model.payload.data = "ffffffffffffffffffffffffffffffffffffff";
                }
            }
            catch (Exception ex)
            {
                SmartAC.Helper.Utility.HandleExceptionWithoutAlert(ex);
            }
        }

        /// <summary>
        /// For group commands, copies the current power, mode, fan, merit, swing, power limit,
        /// pure, timer and LED values whether modified or not, so each unit receives the full
        /// state. A missing setting gives "ff", and a null current value keeps the "ff" just
        /// written by CreatePayloadData. Temperature is not copied here and is only sent when
        /// modified.
        /// </summary>
        private void CreateInitialPayloadForGroup(Models.ACServices.ACConfiguration acConfiguration)
        {
            _operationStatus = acConfiguration.Power != null ? (acConfiguration.Power.CurrentValue != null ? acConfiguration.Power.CurrentValue : this._operationStatus) : "ff";
            _mode = acConfiguration.Mode != null ? GetModeValue(acConfiguration.Mode.CurrentValue) : "ff";
            _fanSpeed = acConfiguration.AcFanModeData != null ? GetFanspeedValue(acConfiguration.AcFanModeData.CurrentValue) : "ff";
            _meritFeature = acConfiguration.SelectedMeritFeature != null ? acConfiguration.SelectedMeritFeature.CurrentValue ?? _meritFeature : "ff";

            _airSwing = acConfiguration.Swing != null ? (acConfiguration.Swing.CurrentValue != null ? acConfiguration.Swing.CurrentValue : _airSwing) : "ff";
            _powerSelection = acConfiguration.PowerSelection != null ? (acConfiguration.PowerSelection.CurrentValue != null ? acConfiguration.PowerSelection.CurrentValue : _powerSelection) : "ff";
            _pure = acConfiguration.Pure != null ? (acConfiguration.Pure.CurrentValue != null ? acConfiguration.Pure.CurrentValue : _pure) : "ff";

            if (acConfiguration.TimerStatus != null)
            {
                this._timerType = acConfiguration?.TimerStatus?.CurrentValue?.TimerType != null ? acConfiguration?.TimerStatus?.CurrentValue?.TimerType : _timerType;
                _relativeHours = acConfiguration.TimerStatus?.CurrentValue?.RelativeHours == null ? _relativeHours : (acConfiguration != null ? acConfiguration.TimerStatus?.CurrentValue?.RelativeHours : null);
                _relativeMins = acConfiguration.TimerStatus?.CurrentValue?.RelativeMins == null ? _relativeMins : (acConfiguration != null ? acConfiguration.TimerStatus?.CurrentValue?.RelativeMins : null);
                _utcHours = acConfiguration.TimerStatus?.CurrentValue?.UtcHours == null ? _utcHours : (acConfiguration != null ? acConfiguration.TimerStatus?.CurrentValue?.UtcHours : null);
                _utcMins = acConfiguration.TimerStatus?.CurrentValue?.UtcMins == null ? _utcMins : (acConfiguration != null ? acConfiguration.TimerStatus?.CurrentValue?.UtcMins : null);
            }

            _ledStatus = acConfiguration.LedStatus != null ? (acConfiguration.LedStatus.CurrentValue != null ? acConfiguration.LedStatus.CurrentValue : _ledStatus) : "ff";
        }
        /// <summary>
        /// Encodes the configuration into payload text, or returns an empty string when there is
        /// none. The block below then overwrites fields whose setting is flagged IsModified, so for
        /// a single unit only the changed settings differ from "ff".
        /// </summary>
        private string CreatePayloadData(SmartAC.Models.ACServices.ACConfiguration acConfiguration,
            bool isGroupCommand)
        {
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

            if (acConfiguration == null) return "";

            if (isGroupCommand == true)
            {
                CreateInitialPayloadForGroup(acConfiguration);
            }

            {

                if (acConfiguration.Power != null && acConfiguration.Power.CurrentValue != null &&
                    acConfiguration.Power.IsModified)
                {
                    _operationStatus = acConfiguration.Power.CurrentValue == null
                        ? _operationStatus
                        : acConfiguration.Power.CurrentValue;
                }

                if (acConfiguration.Mode != null && acConfiguration.Mode.IsModified)
                {
                    _mode = GetModeValue(acConfiguration.Mode.CurrentValue);
                }

                if (acConfiguration.Temparature != null && acConfiguration.Mode != null)
                {
                    AcMode mode;
                    // Mode is required here. Temperatures are stored per
                    // mode, so the lookup uses the current mode.
                    Enum.TryParse(acConfiguration.Mode.CurrentValue, out mode);
                    // If the mode text does not parse, TryParse leaves mode at AcMode's default
                    // value, and that entry is the one looked up.
                    if (acConfiguration.Temparature.ContainsKey(mode))
                    {
                        Temperature temperature = acConfiguration.Temparature[mode];

                        if (temperature.IsModified)
                        {
                            // In heat mode with Constants._is8cMeritSelected set,
                            // EightDegreeTemperature is sent instead, and 21 is used when it is 0,
                            // which encodes as "15".
                            if (acConfiguration.Mode.CurrentValue == AcMode.Heat.ToString() && Constants._is8cMeritSelected)
                            {
                               _temp = _setTempraturePayloadData(acConfiguration.EightDegreeTemperature == 0 ? 21 : acConfiguration.EightDegreeTemperature);
                            }
                            else
                            {
                                    _temp = _setTempraturePayloadData(temperature.CurrentValue);
                                }
                            
                         }
                    }
                }

                if (acConfiguration.AcFanModeData != null && acConfiguration.AcFanModeData.IsModified)
                {
                    _fanSpeed = GetFanspeedValue(acConfiguration.AcFanModeData.CurrentValue);
                }

                // Swing is left out whenever power changes in the same command, even when swing
                // was modified.
                if (acConfiguration.Swing != null && acConfiguration.Swing.IsModified &&
                    (acConfiguration.Power == null || acConfiguration.Power.IsModified == false))
                {
                    _airSwing = acConfiguration.Swing.CurrentValue;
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

                // All five timer values are taken together when the timer is modified, replacing
                // any values the group step copied.
                if (acConfiguration.TimerStatus != null && acConfiguration.TimerStatus.IsModified)
                {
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
               
            }
            // The order is the same nineteen-field order CommandParser reads status in; each part
            // must be two characters for the 38-character layout and the all-"ff" check in the
            // timer handler to hold.
            return _operationStatus + _mode + _temp + _fanSpeed + _airSwing + _powerSelection + _meritFeature + _pure + _indoorTemp +
               _outdoorTemp + _errorCode + _timerType + _relativeHours + _relativeMins + _selfCleaning + _ledStatus +
               _schedulerStatus + _utcHours + _utcMins;
        }

        /// <summary>
        /// Returns the enum's number as decimal text, so a value of 42 gives "42"; null or an
        /// unknown name gives "ff". Enum.TryParse also accepts numeric text, so "42" passes through
        /// unchanged.
        /// </summary>
        private string GetModeValue(String value)
        {
            AcMode enumValue;
            if (value != null && Enum.TryParse(value, out enumValue))
                return ((int)(enumValue)).ToString();
            else
                return "ff";
        }

        /// <summary>
        /// Same conversion as GetModeValue, for fan speed.
        /// </summary>
        private string GetFanspeedValue(String value)
        {
            AcFanMode enumValue;
            if (value != null && Enum.TryParse(value, out enumValue))
                return ((int)(enumValue)).ToString();
            else
                return "ff";
        }

        /// <summary>
        /// Builds an OTA update command for the targets with a new message id and timestamp, or
        /// returns null when targetID is null.
        /// </summary>
        public MQTTOTAUpdateCommandModel GetOTAUpdateRequestJson(List<String> targetID, string url, string file)
        {
            MQTTOTAUpdateCommandModel _mQTTCommandJsonModel = new MQTTOTAUpdateCommandModel();
            if (targetID != null)
            {
                _mQTTCommandJsonModel.targetId = targetID;
                _mQTTCommandJsonModel.messageId = GenrateMessageID();
                _mQTTCommandJsonModel.sourceId = CrossDeviceInfo.Current.Id;
                _mQTTCommandJsonModel.timeStamp = _genarateEventDate();
                _mQTTCommandJsonModel.cmd = "CMD_OTA_UPDATE";
                _mQTTCommandJsonModel.payload = new OTAUpdatePayload() { url = url, file = file };
                return _mQTTCommandJsonModel;
            }

            return null;
        }
        /// <summary>
        /// Builds a schedule command carrying the app's time zone name; the time and
        /// daylight-saving fields go out as empty strings.
        /// </summary>
        public SaveScheduleCommand GetScheduleCommnadData(List<String> acIdList, ProgramSetting program, String scheduleStatus)
        {
            SaveScheduleCommand schedulecommand = new SaveScheduleCommand();
            schedulecommand.TimeStamp = _genarateEventDate();
            schedulecommand.MessageId = GenrateMessageID();
            schedulecommand.SourceId = CrossDeviceInfo.Current.Id;
            schedulecommand.TargetId = acIdList;
            schedulecommand.Cmd = "CMD_SET_SCHEDULE_TO_AC";
            schedulecommand.Payload = new SchedulePayload() { ProgramSetting = program, Time = "", ScheduleStatus = scheduleStatus, TimeZone = SmartAC.common.Constants.timeZoneName, DstStatus = "", Dst = new DayLightSaving() { Time = "", Status = "" } };
            return schedulecommand;
        }

        /// <summary>
        /// Joins a per-process sequence with a 15-character device tag built once from the device
        /// id, "Model" and the model name, cut to 15 or padded with its own length and zeros. For
        /// id "abc" and model "X", "abcModelX" has 9 characters, so "9" is padded to 6 as "900000",
        /// and the 42nd id becomes "MB_abcModelX900000-00000042".
        /// </summary>
        private String GenrateMessageID()
        {
            int sequence = System.Threading.Interlocked.Increment(ref autoIncrement);
            if (_deviceModelId == string.Empty)
            {
                _deviceModelId = CrossDeviceInfo.Current?.Id + "Model" + CrossDeviceInfo.Current?.Model;
                if(_deviceModelId?.Length >= 15)
                {
                    _deviceModelId = _deviceModelId.Substring(0, 15);
                }
                else
                {
                    int padding = 15 - _deviceModelId?.Length ?? 0;
                    _deviceModelId += _deviceModelId?.Length.ToString().PadRight(padding, '0');
                }
            }

            return "MB_" + _deviceModelId + "-" + sequence.ToString("D8");
        }

        /// <summary>
        /// Returns only the current UTC time of day in TimeSpan's text form, such as
        /// "14:05:09.1234567", with no date.
        /// </summary>
        private String _genarateEventDate()
        {
            string TimeStamp = string.Empty;
            try
            {
                var timespan = DateTime.UtcNow.TimeOfDay;
                TimeStamp = timespan.ToString();
            }
            catch (Exception ex)
            {
                throw new Exception(ex.Message);
            }

            return TimeStamp;
        }

        private String _setTempraturePayloadData(Int32 temprature)
        {
            return _genarateFCUDataForTemp(temprature);
        }

        /// <summary>
        /// Uppercase hex padded to two characters, so 24 gives "18" and 8 gives "08". Values above
        /// 255 give three digits and negative ones eight, which would not fit the two-character
        /// slot, so callers must pass 0 to 255.
        /// </summary>
        private String _genarateFCUDataForTemp(Int32 temprature)
        {
            string Temp = string.Empty;
            Temp = temprature.ToString("X");
            if (Temp.Length == 1)
            {
                Temp = "0" + Temp;
            }

            return Temp;
        }
    }
}
