/*
 * Drives the operation-settings screen for one kind of air conditioner, using the base page view
 * model's shared state and its MessagingCenter messages. bindapi checks the network and works out
 * whether the target units are connected, asking GetACsConnectionStatus only when no state is
 * passed in. It then either shows an offline screen or calls UpdateOperationSettingUI.
 * EnableSelectedMode sets the mode icons, the fan-speed controls and the merit features for the
 * current mode, and posts the temperature the picker should show. RestartSendCommand and
 * SetTempRangeUIByModelAndLorsavia adjust the set temperature and pick which temperature-range
 * message the view gets, depending on the model, lorsaviaVersion and the shared
 * Constants._is8cMeritSelected flag.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Acr.UserDialogs;
using Prism.Navigation;
using SmartAC.common;
using SmartAC.Demo;
using SmartAC.Helper;
using SmartAC.Models;
using SmartAC.Models.ACServices;
using SmartAC.Resx;
using Xamarin.Forms;

namespace SmartAC.ViewModels
{
    public class CYRONIXOperationSettingsPageViewModel : ACOperationSettingsPageViewModel
    {
        public CYRONIXOperationSettingsPageViewModel(INavigationService navigationService) : base(navigationService)
        {
        }

        // demo mode
        async Task<bool> GetACsConnectionStatus()
        {
            // Picks which units to check: the selected group comes first, then all units, and
            // otherwise only the single Constants.ACtargetID.
            List<string> targetIDs;
            if (applySettingToGroup)
            {
                targetIDs = acidTobeSelected;
            }
            else if (applySettingToAll)
            {
                targetIDs = AllAcIds;
            }
            else
            {
                targetIDs = new List<string> { Constants.ACtargetID };
            }

            var acState = await HomeDataFactory.GetDeviceState(targetIDs);

            bool isAllOnline = true;
            // A null response, a failed call or an empty result array counts as offline, so the
            // method returns true only when the service returns at least one state.
            if (acState != null && acState.IsSuccess && acState.ResObj != null && acState.ResObj.Length > 0)
            {
                for (var i = 0; i < acState.ResObj.Length; i++)
                {
                    var connectionState = acState.ResObj[i].ConnectionState;
                    // Any state other than the exact string "Connected" makes the result false.
                    // For example, with three units where one reports "Disconnected", the method
                    // returns false.
                    if (connectionState != "Connected")
                    {
                        isAllOnline = false;
                    }
                }
            }
            else
            {
                // in case return null from servie
                isAllOnline = false;
            }

            return isAllOnline;
        }

        
        protected override async Task bindapi(bool isRefresh = true, AcDeviceState acDeviceState = AcDeviceState.Invalid)
        {
            try
            {
                // Returns before any loading dialog is shown; the finally block still hides the
                // loader and sets IsViewReady.
                if (!Utility.IsNetworkAvilable())
                {
                    // Display an alert msg
                    Utility.ShowAlertMessageAysnc(AppResources.Alert, AppResources.DeviceisofflinePleasecheckinternetconnectivity);
                    return;
                }

                bool isConnected = false;
                // AcDeviceState.Invalid means the caller has no state to pass, so the service is
                // queried under a loading dialog. Any other value is used as is, so no round trip
                // is made.
                if (acDeviceState == AcDeviceState.Invalid)
                {
                    UserDialogs.Instance.ShowLoading(AppResources.LoadingACConfiguration);
                    isConnected = await GetACsConnectionStatus();

                }
                else
                {
                    isConnected = acDeviceState == AcDeviceState.Connected;
                }

                if (isConnected) { IsDeviceOnline = true; }
                else
                {
                    // When offline, the power value is set to the code "31" and the power button
                    // is updated, the mode label shows the offline text, and the method returns
                    // before UpdateOperationSettingUI runs. The finally block still runs.
                    AcConfiguration.Power.CurrentValue = "31";
                    PowerButtonStatus(true);
                    IsDeviceOnline = false;
                    Selectedmode = AppResources.DeviceOffline;
                    return;
                }

                UpdateOperationSettingUI();
            }
            catch (Exception ex)
            {
                if (!string.IsNullOrEmpty(ex.Message))
                {
                    // App.IsTokenExpired makes the alert and the redirect to login happen once.
                    // Later token-expired errors fall through both branches and are dropped
                    // without a message.
                    if (ex.Message.Contains(AppResources.TokenExpired) && !App.IsTokenExpired)
                    {
                        BasePageModel.ShowAlert(ex.Message);
                        App.IsTokenExpired = true;
                        (Application.Current as App).InitializeLoginPage();
                    }
                    else if (!ex.Message.Contains(AppResources.TokenExpired))
                    {
                        // Any other error with a message is logged without an alert. An exception
                        // with an empty message is ignored.
                        Utility.HandleExceptionWithoutAlert(ex);
                    }
                }
            }
            finally
            {
                UserDialogs.Instance.HideLoading();
                IsViewReady = true;
            }
        }

        protected override void EnableSelectedMode(string modeValue, bool isFromRemote, bool is8cReceivedFromRemote)
        {
            // Every mode icon is reset to its off image first, so only the icon for modeValue is
            // switched on below.
            Automodebutton = "auto_off_48.png";
            ColdmodeButton = "cool_off_48.png";
            Drymodebutton = "dry_off_48.png";
            HotmodeButton = "heat_off_48.png";
            FanmodeButton = "fan_off_48.png";

            // When the lookup model's fan minimum equals its maximum, only the auto fan is
            // offered. The fan mode is forced to Auto in both the enum and the string value, so
            // later code reads Auto.
            if (AcConfiguration.operationSettingsLookUpModel._fanMax == AcConfiguration.operationSettingsLookUpModel._fanMin)
            {
                IsFanSpeedSupported = false;
                IsAutoSupported = true;
                IsQuietSupported = false;
                FanSpeedOpacity = Constants.NotSupported;
                AutoFanSpeedIconOpacity = Constants.Enabled;
                QuiteFanSpeedIconOpacity = Constants.NotSupported;
                AcConfiguration.AcFanModeData.AcFanMode = AcFanMode.Auto;
                AcConfiguration.AcFanModeData.CurrentValue = AcFanMode.Auto.ToString();
            }
            else
            {
                IsFanSpeedSupported = true;
                IsAutoSupported = true;
                IsQuietSupported = true;

                if (AcConfiguration.AcFanModeData.CurrentValue != null)
                {
                    // The current fan value may be a name or a code. "Auto" or the codes 41, 42
                    // and 43 highlight the auto icon, "Quite" or "31" highlight the quiet icon,
                    // and any other value highlights the manual speed control.
                    if (AcConfiguration.AcFanModeData.CurrentValue.Equals("Auto") || AcConfiguration.AcFanModeData.CurrentValue.Equals("41") || AcConfiguration.AcFanModeData.CurrentValue.Equals("42") || AcConfiguration.AcFanModeData.CurrentValue.Equals("43"))
                    {
                        AutoFanSpeedIconOpacity = Constants.Enabled;
                        FanSpeedOpacity = Constants.Disabled;
                        QuiteFanSpeedIconOpacity = Constants.Disabled;
                    }
                    else if (AcConfiguration.AcFanModeData.CurrentValue.Equals("Quite") || AcConfiguration.AcFanModeData.CurrentValue.Equals("31"))
                    {
                        QuiteFanSpeedIconOpacity = Constants.Enabled;
                        FanSpeedOpacity = Constants.Disabled;
                        AutoFanSpeedIconOpacity = Constants.Disabled;
                    }
                    else
                    {
                        FanSpeedOpacity = Constants.Enabled;
                        QuiteFanSpeedIconOpacity = Constants.Disabled;
                        AutoFanSpeedIconOpacity = Constants.Disabled;
                    }
                }
                else
                {
                    FanSpeedOpacity = Constants.Enabled;
                    QuiteFanSpeedIconOpacity = Constants.Disabled;
                    AutoFanSpeedIconOpacity = Constants.Disabled;
                }
            }

            // Without current state data no mode is applied, and every mode icon stays in its off
            // image.
            if (CurrentAcStateData != null)
            {
                switch (modeValue)
                {
                    case "Auto":
                        Automodebutton = "auto_on_48.png";
                        // Auto, Cool and Dry work the same way. When the power icon is
                        // AcPowerIcon.png, the mode label, the background and the IsModified flag
                        // are set. Otherwise only the off background is used. In both cases the
                        // stored temperature is posted, and CommandToACConfiguration.Temperature
                        // is used when the stored value is 0.
                        Temperature tempObjAuto = AcConfiguration.Temparature[AcMode.Auto];

                        if (PowerButton.Equals("AcPowerIcon.png"))
                        {
                            Selectedmode = AppResources.Auto;
                            BackgroundColors = "AutomodeImage";
                            if (AcConfiguration.Temparature != null)
                            {
                                tempObjAuto.IsModified = true;
                                MessagingCenter.Send<ACOperationSettingsPageViewModel, string>(this, "MessageReceived", tempObjAuto.CurrentValue.ToString() != "0" ? tempObjAuto.CurrentValue.ToString() : CommandToACConfiguration.Temperature);
                            }
                        }
                        else
                        {
                            BackgroundColors = "OffmodeImage";
                            MessagingCenter.Send<ACOperationSettingsPageViewModel, string>(this, "MessageReceived", tempObjAuto.CurrentValue.ToString() != "0" ? tempObjAuto.CurrentValue.ToString() : CommandToACConfiguration.Temperature);
                        }
                        // Model "1" goes through DisableforMirai. Any other model has all merit
                        // features turned off and marked as not supported.
                        if (CurrentAcStateData.CurrentAcInfo.Model == "1")
                        {
                            DisableforMirai();
                        }
                        else
                        {
                            DisableAllMeritFeature();
                            MeritfeaturesNotSupported();
                        }
                        break;
                    case "Cool":
                        ColdmodeButton = "cool_on_48.png";
                        Temperature tempObjCools = AcConfiguration.Temparature[AcMode.Cool];

                        if (PowerButton.Equals("AcPowerIcon.png"))
                        {
                            Selectedmode = AppResources.Cool;
                            BackgroundColors = "ColdmodeImage";
                            if (AcConfiguration.Temparature != null)
                            {
                                tempObjCools.IsModified = true;
                                MessagingCenter.Send<ACOperationSettingsPageViewModel, string>(this, "MessageReceived", tempObjCools.CurrentValue.ToString() != "0" ? tempObjCools.CurrentValue.ToString() : CommandToACConfiguration.Temperature);
                            }
                        }
                        else
                        {
                            BackgroundColors = "OffmodeImage";
                            MessagingCenter.Send<ACOperationSettingsPageViewModel, string>(this, "MessageReceived", tempObjCools.CurrentValue.ToString() != "0" ? tempObjCools.CurrentValue.ToString() : CommandToACConfiguration.Temperature);
                        }
                        if (CurrentAcStateData.CurrentAcInfo.Model == "1")
                        {
                            DisableforMirai();
                        }
                        else
                        {
                            DisableAllMeritFeature();
                            MeritfeaturesNotSupported();
                        }
                        break;
                    case "Dry":
                        Drymodebutton = "dry_on_48.png";
                        Temperature tempObjDry = AcConfiguration.Temparature[AcMode.Dry];

                        if (PowerButton.Equals("AcPowerIcon.png"))
                        {
                            Selectedmode = AppResources.Dry;
                            BackgroundColors = "DrymodeImage";
                            if (AcConfiguration.Temparature != null)
                            {
                                tempObjDry.IsModified = true;
                                MessagingCenter.Send<ACOperationSettingsPageViewModel, string>(this, "MessageReceived", tempObjDry.CurrentValue.ToString() != "0" ? tempObjDry.CurrentValue.ToString() : CommandToACConfiguration.Temperature);
                            }
                        }
                        else
                        {
                            BackgroundColors = "OffmodeImage";
                            MessagingCenter.Send<ACOperationSettingsPageViewModel, string>(this, "MessageReceived", tempObjDry.CurrentValue.ToString() != "0" ? tempObjDry.CurrentValue.ToString() : CommandToACConfiguration.Temperature);

                        }
                        // Dry mode overrides the fan opacities set above. Model "1" keeps fan
                        // speed and quiet supported but dimmed, while other models show fan speed,
                        // quiet, eco, hi-power and silent as not supported.
                        if (CurrentAcStateData.CurrentAcInfo.Model == "1")
                        {
                            FanSpeedOpacity = Constants.Disabled;
                            IsFanSpeedSupported = true;
                            IsQuietSupported = true;
                            QuiteFanSpeedIconOpacity = Constants.Disabled;
                            DisableforMirai();
                        }
                        else
                        {
                            DisableAllMeritFeature();
                            MeritfeaturesNotSupported();
                            FanSpeedOpacity = Constants.NotSupported;
                            QuiteFanSpeedIconOpacity = Constants.NotSupported;
                            EcoIconOpacity = Constants.NotSupported;
                            HiPowerIconOpacity = Constants.NotSupported;
                            SilentOpacity = Constants.NotSupported;
                        }
                        break;
                    case "Heat":
                        Temperature tempObjHeats = AcConfiguration.Temparature[AcMode.Heat];
                        // Unlike the other modes, Heat marks its temperature as modified whatever
                        // the power state, and it posts no MessageReceived here. The temperature
                        // range is sent later through SetTempRangeUIByModelAndLorsavia.
                        tempObjHeats.IsModified = true;
                        HotmodeButton = "heat_on_48.png";
                        if (PowerButton.Equals("AcPowerIcon.png"))
                        {
                            Selectedmode = AppResources.Heat;
                            BackgroundColors = "HeatmodeImage";
                        }
                        else
                        {
                            BackgroundColors = "OffmodeImage";
                        }

                        if (CurrentAcStateData.CurrentAcInfo.Model == "1")
                        {
                            DisableforMirai();
                        }
                        else
                        {
                            DisableAllMeritFeature();
                        }

                        if (AcConfiguration.Temparature != null)                        
                        {
                            int temperature = tempObjHeats.CurrentValue;
                            // A heat value below 17 on a version that supports 8C selects that
                            // merit. The shared flag is set before
                            // SetTempRangeUIByModelAndLorsavia reads it. EightDegreeTemperature
                            // becomes the value plus 16, so a stored 10 gives 26, and the merit is
                            // built from "04".
                            if (temperature < 17 && (lorsaviaVersion?.Is8CSupported ?? false))
                            {
                                Constants._is8cMeritSelected = true;

                                AcConfiguration.EightDegreeTemperature = temperature + 16;
                                SetTempRangeUIByModelAndLorsavia(tempObjHeats.CurrentValue.ToString());
                                EightDegreeIconOpacity = Constants.Enabled;
                                AcConfiguration.SelectedMeritFeature.CurrentValue = CombineMeritAandB(4.ToString("00"));
                            }
                            else
                            {
                                // Otherwise the flag is cleared, EightDegreeTemperature keeps the
                                // raw value, and the merit is built from
                                // Constants.MeritFeatureOff.
                                Constants._is8cMeritSelected = false;

                                AcConfiguration.EightDegreeTemperature = temperature;
                                SetTempRangeUIByModelAndLorsavia(tempObjHeats.CurrentValue.ToString());
                                EightDegreeIconOpacity = Constants.Disabled;
                                AcConfiguration.SelectedMeritFeature.CurrentValue = CombineMeritAandB(Constants.MeritFeatureOff);
                            }
                        }
                        break;
                    case "Fan":
                        FanmodeButton = "fan_on_48.png";
                        if (PowerButton.Equals("AcPowerIcon.png"))
                        {
                            Selectedmode = AppResources.Fan;
                            BackgroundColors = "FanmodeImage";
                            // Fan mode posts FanModeDataSource with no temperature, and only when
                            // the power icon is AcPowerIcon.png.
                            MessagingCenter.Send<ACOperationSettingsPageViewModel>(this, "FanModeDataSource");
                        }
                        else
                        {
                            BackgroundColors = "OffmodeImage";
                        }

                        if (CurrentAcStateData.CurrentAcInfo.Model == "1")
                        {
                            DisableforMirai();
                        }
                        else
                        {
                            DisableAllMeritFeature();
                            MeritfeaturesNotSupported();

                            EcoIconOpacity = Constants.NotSupported;
                            HiPowerIconOpacity = Constants.NotSupported;
                            SilentOpacity = Constants.NotSupported;
                        }
                        break;
                    default:
                        break;
                }
            }
        }

        protected override void RestartSendCommand()
        {
            // The flag together with the Unsubscribe call keeps a single ResetAcConfiguration
            // handler on this instance, even when this method runs many times.
            if (!_isResetAcConfigSubscribed)
            {
                _isResetAcConfigSubscribed = true;
                MessagingCenter.Unsubscribe<object>(this, "ResetAcConfiguration");
                MessagingCenter.Subscribe<object>(this, "ResetAcConfiguration", (obj) =>
                {
                    ResetAcConfigurationIsModified();
                });
            }

            // Builds a two-character merit code from "0" plus the last character of the selected
            // merit value. For example, "14" gives "04", which matches 4.ToString("00"), so the 8C
            // branch is taken and the temperature is left alone.
            string tempMeritFeature = "0" + AcConfiguration.SelectedMeritFeature.CurrentValue.Substring(AcConfiguration.SelectedMeritFeature.CurrentValue.Length - 1);

            AcMode mode = AcMode.Cool;
            // The mode string is parsed into AcMode to index the temperature table for the current
            // mode.
            Enum.TryParse(AcConfiguration.Mode.CurrentValue, out mode);
            if (!tempMeritFeature.Equals(4.ToString("00")))
            {
                // When 8C is unchecked and the set temp is below 17 with the power on, force the set temp to 22 degs C
                if (AcConfiguration.Temparature[mode].CurrentValue < 17 && AcConfiguration.Power.PowerState == Constants.PowerState.On)
                {
                    // The forced 22 is marked modified. Heat mode then goes through the
                    // model-aware range selector, while other modes get a plain MessageReceived
                    // with "22".
                    AcConfiguration.Temparature[mode].CurrentValue = 22;
                    AcConfiguration.Temparature[mode].IsModified = true;
                    if (AcConfiguration.Mode.CurrentValue == AcMode.Heat.ToString())
                    {
                        SetTempRangeUIByModelAndLorsavia(AcConfiguration.Temparature[mode].CurrentValue.ToString());
                    }
                    else
                    {
                        MessagingCenter.Send<ACOperationSettingsPageViewModel, string>(this, "MessageReceived",
                                    AcConfiguration.Temparature[mode].CurrentValue.ToString());
                    }
                }
            }
        }

        /// <summary>
        /// Overridden with an empty body, so the base firmware check does not run for this view
        /// model.
        /// </summary>
        protected override void CheckFirmwareUpdate()
        {
        }

        protected override void SetTempRangeUIByModelAndLorsavia(string setTempString)
        {
            // Sends the first matching message and stops. Save == 1 on model "3" with 8C support
            // sends the full heat range. Model "2" with 8C support and the 8C merit flag set sends
            // MessageReceived8C. Every other case falls through to the standard MessageReceived.
            if (AcConfiguration.operationSettingsLookUpModel.Save == 1 && CurrentAcStateData.CurrentAcInfo.Model == "3")
            {
                if (lorsaviaVersion?.Is8CSupported ?? false)
                {
                    MessagingCenter.Send<ACOperationSettingsPageViewModel, string>(this, "MessageReceivedFullHeatRange", setTempString);
                    return;
                }
            }

            if (CurrentAcStateData.CurrentAcInfo.Model == "2")
            {
                if ((lorsaviaVersion?.Is8CSupported ?? false) && Constants._is8cMeritSelected)
                {
                    MessagingCenter.Send<ACOperationSettingsPageViewModel, string>(this, "MessageReceived8C", setTempString);
                    return;
                }
            }

            MessagingCenter.Send<ACOperationSettingsPageViewModel, string>(this, "MessageReceived", setTempString);
        }
    }
}
