/*
 * Turns a 38-character status string from an air conditioner into a CommandToACConfiguration and
 * into static app state. PopulateFCUAcCommandModel cuts the string into nineteen two-character
 * fields, treats "ff" in any field as no value, and passes each remaining field to one private
 * helper. Every helper writes into the shared commandToACConfiguration field, so a new instance
 * must exist before they run. Several helpers also update static flags in Constants and static
 * members of ACOperationSettingsPageViewModel. The field layout is the same one
 * MqttSendCmdJson.CreatePayloadData writes, and each helper catches its own exceptions so one bad
 * field does not stop the others.
 */
using System;
using SmartAC.common;
using SmartAC.Helper;
using SmartAC.Interfaces.MQTTServices;
using SmartAC.Models.MQTTServices;
using SmartAC.ViewModels;
using Xamarin.Forms;
using Constants = SmartAC.common.Constants;

namespace SmartAC.Services.MQTTServices
{
    public class CommandParser : IMqttJSonDataParser
    {
        /// <summary>
        /// Holds the configuration for the current message and is read or written by every helper,
        /// so they only make sense after PopulateFCUAcCommandModel has replaced it. It outlives the
        /// call, so input rejected by the length check returns whatever an earlier call produced,
        /// or null before the first accepted message.
        /// </summary>
        private CommandToACConfiguration commandToACConfiguration;

        /// <summary>
        /// Returns null when an exception reaches the outer catch, after logging it without an
        /// alert.
        /// </summary>
        public CommandToACConfiguration PopulateFCUAcCommandModel(string fcuData)
        {
            try
            {
                // Exactly 38 characters means nineteen two-character fields; any other length
                // skips all parsing and every side effect below.
                if (!string.IsNullOrEmpty(fcuData) && fcuData.Length == 38)
                {
                    commandToACConfiguration = new CommandToACConfiguration();
                    commandToACConfiguration.SelectedMeritFeature = Constants.MeritFeatureUnused;
                    string operationStatus = "ff";
                    string operationModeMaster = "ff";
                    string tempratureMaster = "ff";
                    string fanSpeedMaster = "ff";
                    string fanSpeedUp = "ff";
                    string acPowerLimit = "ff";
                    string MeritFeature = "ff";
                    string PureMaster = "ff";
                    string IndoorTemprature = "ff";
                    string OutdoorTemprature = "ff";
                    string Error = "ff";
                    string TimerMasterMode = "ff";
                    string TimerMasterhour = "ff";
                    string TimerMasterMinute = "ff";
                    string TimerRemasterhour = "ff";
                    string TimerRemaseterMin = "ff";
                    string selfcleaning = "ff";
                    string LedStatus = "ff";
                    string SchedularStatus = "ff";
                    // Offsets step by two: 0 power, 2 mode, 4 set temperature, 6 fan, 8 swing, 10
                    // power limit, 12 merit, 14 pure, 16 indoor, 18 outdoor, 20 error, 22 timer
                    // mode, 24 and 26 relative hours and minutes, 28 self cleaning, 30 LED, 32
                    // scheduler, 34 and 36 UTC hours and minutes. The "ff" checks below are
                    // case-sensitive, so "FF" counts as a value.
                    operationStatus = fcuData.Substring(0, 2);
                    operationModeMaster = fcuData.Substring(2, 2);
                    tempratureMaster = fcuData.Substring(4, 2);
                    fanSpeedMaster = fcuData.Substring(6, 2);
                    fanSpeedUp = fcuData.Substring(8, 2);
                    acPowerLimit = fcuData.Substring(10, 2);
                    MeritFeature = fcuData.Substring(12, 2);
                    PureMaster = fcuData.Substring(14, 2);
                    IndoorTemprature = fcuData.Substring(16, 2);
                    OutdoorTemprature = fcuData.Substring(18, 2);
                    Error = fcuData.Substring(20, 2);
                    TimerMasterMode = fcuData.Substring(22, 2);
                    TimerRemasterhour = fcuData.Substring(24, 2);
                    TimerRemaseterMin = fcuData.Substring(26, 2);
                    selfcleaning = fcuData.Substring(28, 2);
                    LedStatus = fcuData.Substring(30, 2);
                    SchedularStatus = fcuData.Substring(32, 2);
                    TimerMasterhour = fcuData.Substring(34, 2);
                    TimerMasterMinute = fcuData.Substring(36, 2);
                    // A field is applied only when it is not "ff", so an absent field leaves
                    // earlier static state in Constants and the view model as it was.
                    if (!operationStatus.Equals("ff"))
                    {
                        _populateOperationStatus(operationStatus);
                    }

                    if (!LedStatus.Equals("ff"))
                    {
                        _ledOperationStatus(LedStatus);
                    }

                    if (!IndoorTemprature.Equals("ff"))
                    {
                        _indoortempratureOperationStatus(IndoorTemprature);
                    }

                    if (!OutdoorTemprature.Equals("ff"))
                    {
                        _outdoortempratureOperationStatus(OutdoorTemprature);
                    }

                    if (!operationModeMaster.Equals("ff"))
                    {
                        _populateStatus(operationModeMaster);
                    }

                    // The merit feature must be applied before the temperature, because
                    // _populateTemprature reads SelectedMeritFeature to choose its offset; when
                    // this field is "ff" the temperature sees Constants.MeritFeatureUnused
                    // instead.
                    if (!MeritFeature.Equals("ff"))
                    {
                        _populateMeritFeature(MeritFeature);
                    }

                    if (!tempratureMaster.Equals("ff"))
                    {
                        _populateTemprature(tempratureMaster);
                    }

                    if (!fanSpeedMaster.Equals("ff"))
                    {
                        _populateFanspeed(fanSpeedMaster);
                    }

                    if (!acPowerLimit.Equals("ff"))
                    {
                        _populatePowerSelection(acPowerLimit);
                    }

                    if (!PureMaster.Equals("ff"))
                    {
                        _pouplateAirPureIonFunc(PureMaster);
                    }

                    if (!fanSpeedUp.Equals("ff"))
                    {
                        // The field at offset 8 is the swing setting, at the same position where
                        // the sender writes _airSwing.
                        _populateAirswing(fanSpeedUp);
                    }

                    if (!SchedularStatus.Equals("ff"))
                    {
                        SchedulerStatusCheck(SchedularStatus);
                    }

                    //  Set Timer
                    if (TimerMasterMode != "ff")
                    {
                        // A present timer mode hands over all four time fields, which
                        // PopulateTimerData checks for "ff" itself.
                        PopulateTimerData(TimerMasterMode, TimerMasterhour, TimerMasterMinute, TimerRemasterhour,
                            TimerRemaseterMin);
                    }
                    else
                    {
                        // No timer mode: the shown time is cleared, the label goes back to Timer
                        // and the on-timer flag is dropped.
                        ACOperationSettingsPageViewModel.TimerToShow = string.Empty;
                        ACOperationSettingsPageViewModel.TimerMode = Resx.AppResources.Timer;
                        ACOperationSettingsPageViewModel._isTimerOnModeSet = false;
                    }


                    //Set Self Cleaning
                    if (selfcleaning != "ff")
                    {
                        PopulateSelfCleanig(selfcleaning);
                    }

                    // get error code
                    if (Error != null && Error.ToLower() != "ff" && Error.ToLower() != "fe" &&
                        Error.ToLower() != "00")
                    {
                        // "ff", "fe" and "00" are compared after lowercasing and all mean there is
                        // no code to store, so ErrorCode stays unset; any other pair, such as
                        // "E1", is stored as raw text.
                        PopulateErrorCode(Error);
                    }
                }

                return commandToACConfiguration;
            }
            catch (Exception ex)
            {
                Utility.HandleExceptionWithoutAlert(ex);
                return null;
            }
        }

        /// <summary>
        /// Reads the pair as a hex byte and casts it to sbyte, so values above 0x7f turn negative:
        /// "19" gives 25, and "fb" gives 251, which becomes -5. The text goes to Constants and is
        /// copied onto the model; text that is not hex is ignored and both keep their old values.
        /// </summary>
        private void _outdoortempratureOperationStatus(string outdoortemprature)
        {
            try
            {
                var temprature =  (sbyte)Convert.ToByte(outdoortemprature, 16);

                Constants.oudoorTemperature = temprature.ToString();
                commandToACConfiguration.OutdoorTemprature = Constants.oudoorTemperature;


            }
            catch (Exception ex)
            {
                //Ignore
            }
        }

        /// <summary>
        /// Same conversion as the outdoor reading, so "1a" gives 26, stored in
        /// Constants.IndoorTemperature and on the model.
        /// </summary>
        private void _indoortempratureOperationStatus(string indoortemprature)
        {
            try
            {
                var temprature = (sbyte) Convert.ToByte(indoortemprature, 16);

                Constants.IndoorTemperature = temprature.ToString();
                commandToACConfiguration.IndoorTemprature = Constants.IndoorTemperature;


            }
            catch (Exception ex)
            {
                //Ignore
            }
        }

        /// <summary>
        /// 1.ToString("00") is "01"; only that value turns the LED flag on, and any other present
        /// value turns it off.
        /// </summary>
        private void _ledOperationStatus(string ledStatus)
        {
            try
            {
                if (ledStatus == 1.ToString("00"))
                {
                    Constants.ledstatus = true;
                }
                else
                {
                    Constants.ledstatus = false;
                }
            }
            catch (Exception ex)
            {
                //Ignore
            }
        }
        /// <summary>
        /// Stores the raw two-character code without decoding it.
        /// </summary>
        private void PopulateErrorCode(string errorcode)
        {
            try
            {
                commandToACConfiguration.ErrorCode = errorcode;
            }
            catch (Exception ex)
            {
                //Ignore
            }
        }
        /// <summary>
        /// Any present value marks self cleaning as reported. Only "18", the decimal text of 18,
        /// sets the view model's self-cleaning flag, and that case also resets the timer text and
        /// label to the plain Timer state.
        /// </summary>
        private void PopulateSelfCleanig(string selfCleaning)
        {
            try
            {
                Constants.selfcleanFired = true;
                if (selfCleaning == 18.ToString())
                {
                    ACOperationSettingsPageViewModel.TimerMode = Resx.AppResources.Timer;
                    ACOperationSettingsPageViewModel.TimerToShow = string.Empty;
                    ACOperationSettingsPageViewModel._isSelfCleaning = true;
                }
                else
                {
                    ACOperationSettingsPageViewModel._isSelfCleaning = false;
                }
            }
            catch (Exception ex)
            {
                //Ignore
            }
        }

        /// <summary>
        /// Works out the shown timer time and the timer label from the timer mode and four hex
        /// fields. Constants.timerFired is set first, so it stays true even when parsing fails
        /// later; the catch logs without an alert, and every step after the failing one, including
        /// the final TimerMode update, is skipped.
        /// </summary>
        private void PopulateTimerData(string timermode, string utcHours, string utcMins, string relativehours,
            string relativeminutes)
        {
            try
            {
                var selectedTimerMode = string.Empty;
                Constants.timerFired = true;
                // The clock time is only worked out when all four time fields are present;
                // otherwise TimerToShow keeps its old value unless a mode branch below clears it.
                if (utcHours != "ff" && utcMins != "ff" && relativehours != "ff" && relativeminutes != "ff")
                {
                    // Each field is hex and becomes two decimal digits, so "0a" gives "10" and
                    // "1e" gives "30".
                    var UtcHours = int.Parse(utcHours, System.Globalization.NumberStyles.HexNumber).ToString("00");
                    var UtcMins = int.Parse(utcMins, System.Globalization.NumberStyles.HexNumber).ToString("00");
                    var RelativeHours = int.Parse(relativehours, System.Globalization.NumberStyles.HexNumber).ToString("00");
                    var RelativeMins = int.Parse(relativeminutes, System.Globalization.NumberStyles.HexNumber).ToString("00");
                    var utcTime = DateTime.UtcNow;
                    var localTime = DateTime.Now.ToLocalTime();
                    // Today's UTC date at the reported UTC hour and minute; an hour above 23, such
                    // as "18" hex which is 24, makes this constructor throw and the method ends in
                    // the catch.
                    DateTime currentDeviceTime = new DateTime(DateTime.UtcNow.Year,
                        DateTime.UtcNow.Month,
                        DateTime.UtcNow.Day,
                        Int32.Parse(UtcHours),
                        Int32.Parse(UtcMins), 1);
                    // Subtracting DateTime values ignores their Kind, so this difference is the
                    // device's UTC offset. For UTC 10:30, an offset of +5:30 and relative "02" and
                    // "0f", the time becomes 16:00 and then 18:15, shown as "18:15".
                    var timeDiffranceBetweenDeviceAndUtc = localTime - utcTime;
                    var time = currentDeviceTime + timeDiffranceBetweenDeviceAndUtc;
                    time = time.AddHours(Double.Parse(RelativeHours, System.Globalization.CultureInfo.InvariantCulture));
                    time = time.AddMinutes(Double.Parse(RelativeMins, System.Globalization.CultureInfo.InvariantCulture));
                    //If hours = 0 & minute = 0, then timer is set OFF
                    if (relativehours == "00" && relativeminutes == "00")
                    {
                        ACOperationSettingsPageViewModel.TimerToShow = string.Empty;
                    }
                    else
                    {
                        ACOperationSettingsPageViewModel.TimerToShow = time.ToString("HH:mm");
                    }
                }

                // Timer modes are compared as text: this branch matches "0b", and later ones "04",
                // "03", "06", "05", "02", "01", "09" and "0a". Only "03" and "05" can raise the
                // on-timer flag, "01" shows Off and keeps TimerToShow, and every other mode,
                // listed or not, shows the plain Timer label with no time.
                if (timermode.ToLower() == "0" + (11.ToString("X").ToLower()))
                {
                    selectedTimerMode = Resx.AppResources.Timer;
                    ACOperationSettingsPageViewModel.TimerToShow = string.Empty;
                    ACOperationSettingsPageViewModel.TimerMode = Resx.AppResources.Timer;
                    ACOperationSettingsPageViewModel._isTimerOnModeSet = false;
                }
                else if (timermode == 4.ToString("00"))
                {
                    selectedTimerMode = Resx.AppResources.Timer;
                    ACOperationSettingsPageViewModel.TimerToShow = string.Empty;
                    ACOperationSettingsPageViewModel._isTimerOnModeSet = false;
                }
                else if (timermode == 3.ToString("00"))
                {
                    selectedTimerMode = Resx.AppResources.On;
                    // The flag is only raised here; when both relative fields are "00" it keeps
                    // its previous value.
                    if (!(relativehours == "00" && relativeminutes == "00"))
                    {
                        ACOperationSettingsPageViewModel._isTimerOnModeSet = true;
                    }
                }
                else if (timermode == 6.ToString("00"))
                {
                    selectedTimerMode = Resx.AppResources.Timer;
                    ACOperationSettingsPageViewModel.TimerToShow = string.Empty;
                    ACOperationSettingsPageViewModel._isTimerOnModeSet = false;
                }
                else if (timermode == 5.ToString("00"))
                {
                    // This label is a literal rather than a resource string like the other modes.
                    selectedTimerMode = "On/Off";
                    // As with mode 03, either field being non-zero marks the timer as set.
                    if (relativehours != "00" || relativeminutes != "00")
                    {
                        ACOperationSettingsPageViewModel._isTimerOnModeSet = true;
                    }
                }
                else if (timermode == 2.ToString("00"))
                {
                    selectedTimerMode = Resx.AppResources.Timer;
                    ACOperationSettingsPageViewModel.TimerToShow = string.Empty;
                    ACOperationSettingsPageViewModel._isTimerOnModeSet = false;
                }
                else if (timermode == 1.ToString("00"))
                {
                    selectedTimerMode = Resx.AppResources.Off;
                    ACOperationSettingsPageViewModel._isTimerOnModeSet = false;
                }
                else if (timermode == 9.ToString("00"))
                {
                    selectedTimerMode = Resx.AppResources.Timer;
                    ACOperationSettingsPageViewModel.TimerToShow = string.Empty;
                    ACOperationSettingsPageViewModel._isTimerOnModeSet = false;
                }
                else if (timermode.ToLower() == "0" + 10.ToString("X").ToLower())
                {
                    selectedTimerMode = Resx.AppResources.Timer;
                    ACOperationSettingsPageViewModel.TimerToShow = string.Empty;
                    ACOperationSettingsPageViewModel._isTimerOnModeSet = false;
                }
                else
                {
                    selectedTimerMode = Resx.AppResources.Timer;
                    ACOperationSettingsPageViewModel.TimerToShow = string.Empty;
                    ACOperationSettingsPageViewModel._isTimerOnModeSet = false;
                }

                // This sets TimerMode from the mode chosen in every branch, including the
                // fallthrough branch.
                ACOperationSettingsPageViewModel.TimerMode = selectedTimerMode;
            }
            catch (Exception ex)
            {
                Utility.HandleExceptionWithoutAlert(ex);
            }
        }

        /// <summary>
        /// Stored raw; _populateTemprature later reads only its last character.
        /// </summary>
        private void _populateMeritFeature(string meritFeature)
        {
            try
            {
                commandToACConfiguration.SelectedMeritFeature = meritFeature;
            }
            catch (Exception ex)
            {
                //Ignore
            }
        }

        /// <summary>
        /// Parses hex, so "18" gives 24. When the merit feature ends in "4", as "04" or "14" do, 16
        /// is taken off, and "18" then gives 8. A value that is not hex throws and leaves
        /// Temperature unset.
        /// </summary>
        private void _populateTemprature(string temprature)
        {
            try
            {
                int cleanTemperature = int.Parse(temprature, System.Globalization.NumberStyles.HexNumber);
                if (!string.IsNullOrEmpty(commandToACConfiguration?.SelectedMeritFeature))
                {
                    var operationMeritModeValue =
                        "0" + commandToACConfiguration.SelectedMeritFeature.Substring(commandToACConfiguration
                            .SelectedMeritFeature.Length - 1);
                    if (operationMeritModeValue == 4.ToString("00"))
                    {
                        cleanTemperature = cleanTemperature - 16;
                    }
                }

                commandToACConfiguration.Temperature = cleanTemperature.ToString();
            }
            catch (Exception ex)
            {
                //Ignore
            }
        }

        /// <summary>
        /// Sets OperationStatusFired for any present value; only "30" means power on, and every
        /// other value, unknown ones included, is treated as off.
        /// </summary>
        private void _populateOperationStatus(string operationStatus)
        {
            try
            {
                Constants.OperationStatusFired = true;
                if (operationStatus == 30.ToString("00"))
                {
                    commandToACConfiguration.onOff = Constants.PowerState.On;
                    Constants.AcPowerStatus = true;
                }
                else
                {
                    commandToACConfiguration.onOff = Constants.PowerState.Off;
                    Constants.AcPowerStatus = false;
                }
            }
            catch (Exception ex)
            {
                //Ignore
            }
        }

        /// <summary>
        /// Only "41" to "45" are accepted. Enum.TryParse reads the digits as the decimal numbers 41
        /// to 45, not as hex, which matches the decimal text MqttSendCmdJson.GetModeValue writes;
        /// anything else becomes AcMode.Invalid.
        /// </summary>
        private void _populateStatus(string mode)
        {
            try
            {
                if (mode.Equals("41")
                    || mode.Equals("42")
                    || mode.Equals("43")
                    || mode.Equals("44")
                    || mode.Equals("45"))
                {
                    AcMode enumStatus;
                    Enum.TryParse(mode, out enumStatus);
                    commandToACConfiguration.mode = enumStatus;
                }
                else
                {
                    commandToACConfiguration.mode = AcMode.Invalid;
                }
            }
            catch (Exception ex)
            {
                //Ignore
            }
        }

        /// <summary>
        /// Accepts "41" and "31" to "36", converted the same decimal way as the mode; any other
        /// value leaves airFlow as it was, with no Invalid fallback.
        /// </summary>
        private void _populateFanspeed(string fanSpeed)
        {
            try
            {
                if (fanSpeed.Equals("41") || fanSpeed.Equals("31") || fanSpeed.Equals("32") || fanSpeed.Equals("33") ||
                    fanSpeed.Equals("34") || fanSpeed.Equals("35") || fanSpeed.Equals("36"))
                {
                    AcFanMode enumStatus;
                    Enum.TryParse(fanSpeed, out enumStatus);
                    commandToACConfiguration.airFlow = enumStatus;
                }
            }
            catch (Exception ex)
            {
                //Ignore
            }
        }

        /// <summary>
        /// Only "32", "4b" and "64" are stored, as raw text; the check is case-sensitive, so "4B"
        /// is dropped.
        /// </summary>
        private void _populatePowerSelection(string powerSelection)
        {
            try
            {
                if (powerSelection.Equals("32") || powerSelection.Equals("4b") || powerSelection.Equals("64"))
                {
                    commandToACConfiguration.PowerSelection = powerSelection;
                }
            }
            catch (Exception ex)
            {
                //Ignore
            }
        }

        /// <summary>
        /// Parses the field as decimal, so only "10" and "18" are stored; a value such as "08"
        /// parses to another number and is dropped, while "0a" throws and is ignored.
        /// </summary>
        private void _pouplateAirPureIonFunc(string pureIon)
        {
            try
            {
                switch (int.Parse(pureIon.ToString()))
                {
                    case 10:
                        commandToACConfiguration.useAirPueIon = 10.ToString();
                        break;
                    case 18:
                        commandToACConfiguration.useAirPueIon = 18.ToString();
                        break;
                }
            }
            catch (Exception ex)
            {
                //Ignore
            }
        }

        /// <summary>
        /// Keeps the field only when it parses as a decimal short that is a defined AcSwingMode
        /// value. A parse failure, an undefined number or any exception sets AcSwingMode.Invalid,
        /// where the fan and power-limit helpers would leave the old value instead.
        /// </summary>
        private void _populateAirswing(string airSwing)
        {
            try
            {
                short val;
                bool isSuccess = short.TryParse(airSwing, out val);
                if (isSuccess)
                {
                    if (Enum.IsDefined(typeof(AcSwingMode), (AcSwingMode) val))
                    {
                        commandToACConfiguration.airSwing = (AcSwingMode) val;
                    }
                    else
                    {
                        commandToACConfiguration.airSwing = AcSwingMode.Invalid;
                    }
                }
                else
                {
                    commandToACConfiguration.airSwing = AcSwingMode.Invalid;
                }
            }
            catch (Exception ex)
            {
                commandToACConfiguration.airSwing = AcSwingMode.Invalid;
            }
        }

        /// <summary>
        /// Stored raw without checking its value.
        /// </summary>
        private void SchedulerStatusCheck(string statusCheck)
        {
            try
            {
                commandToACConfiguration.SchedulerStatus = statusCheck;
            }
            catch (Exception ex)
            {
                //Ignore
            }
        }
    }
}
