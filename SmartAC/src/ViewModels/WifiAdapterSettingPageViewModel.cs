/*
 * Drives a settings page for an AC's Wi-Fi adapter with an LED on/off switch and an over-the-air
 * firmware upgrade. The constructor seeds state from static flags, and OnNavigatedTo loads the AC
 * record from the "ACData" parameter, subscribes to MQTT and firmware messages, and disables the
 * upgrade button if the device reports offline. An upgrade goes from UpgradeFirmwareClicked to
 * UpdateFirmWare, which sends an MQTT OTA command; the outcome comes back later through the
 * OTAUpdateSuccessful or OTAUpdateFailure messages. LED toggles are broadcast as "LEDUpdate"
 * messages and are reverted when an MQTT send fails.
 */
using System;
using System.Threading.Tasks;
using System.Collections.Generic;
using Prism.Commands;
using Prism.Navigation;
using Xamarin.Forms;
using SmartAC.common;
using SmartAC.Interfaces.MQTTServices;
using SmartAC.Models.ACServices;
using SmartAC.Services.ACServices;
using SmartAC.Models.MQTTServices;
using SmartAC.Services.MQTTServices;
using SmartAC.Helper;
using Acr.UserDialogs;
using SmartAC.Services.RESTServices;
using Xamarin.Essentials;
using SmartAC.Models.EstiaModels;
using SmartAC.Services.EstiaServices;
using SmartAC.Views;

namespace SmartAC.ViewModels
{
    /// <summary>
    /// Bindable page model whose upgrade button state is a group: FirmwareButtonEnabled,
    /// buttonBackgroundColor, UpdateStatus and IsUpgrading are always set together, with "#3897f0"
    /// paired with enabled and "#DCDCDC" paired with disabled.
    /// </summary>
    public class WifiAdapterSettingPageViewModel : Prism.Mvvm.BindableBase, Prism.Navigation.INavigationAware, Prism.Navigation.INavigatedAware
    {
        /// <summary>
        /// Kept from the constructor; no member here navigates with it.
        /// </summary>
        private INavigationService navigationServices;
        private bool _switchOnOff;
        public Prism.Commands.DelegateCommand SwitchToggelCommand { get; set; }

        public Prism.Commands.DelegateCommand UpgradeFirmWare { get; set; }
        private bool _isUpgrading;

        public bool SwitchOnOff
        {
            get
            {
                return _switchOnOff;
            }
            set
            {
                _switchOnOff = value;
                RaisePropertyChanged("SwitchOnOff");
            }
        }

        public bool IsUpgrading
        {
            get
            {
                return _isUpgrading;
            }
            set
            {
                _isUpgrading = value;
                RaisePropertyChanged("IsUpgrading");
            }
        }

        /// <summary>
        /// Asks the REST service for this AC's connection state. It returns true only when the call
        /// succeeds and the first entry's ConnectionState is not "Connected". A missing AC record,
        /// a failed or empty response, or an exception all yield false, so the device is treated as
        /// online.
        /// </summary>
        private async Task<bool> IsDeviceOffline()
        {
            bool isDeviceOffline = false;

            if (selectedAcData != null && selectedAcData.CurrentAcInfo != null && selectedAcData.CurrentAcInfo.ACDeviceUniqueId != null)
            {
                try
                {
                    var acStates = await RestServices.GetDeviceState(new List<string> { selectedAcData.CurrentAcInfo.ACDeviceUniqueId });
                    if (acStates != null && acStates.IsSuccess && acStates.ResObj != null && acStates.ResObj.Length > 0
                        && acStates.ResObj[0].ConnectionState != "Connected")
                    {
                        isDeviceOffline = true;
                    }
                }
                catch (Exception ex)
                {
                    // Logs without an alert so the caller falls back to the "online" result.
                    Utility.HandleExceptionWithoutAlert(ex);
                }
            }

            return isDeviceOffline;
        }


        /// <summary>
        /// Static, so it is shared across instances; the constructor copies it into ledEnable
        /// outside demo mode.
        /// </summary>
        public static bool ledbuttonEnable;
        private bool _ledEnable;
        public bool ledEnable
        {
            get
            {
                return _ledEnable;
            }
            set
            {
                _ledEnable = value;
                RaisePropertyChanged("ledEnable");
            }
        }


        private string _updateStatus;
        public string UpdateStatus
        {
            get
            {
                return _updateStatus;
            }
            set
            {
                _updateStatus = value;
                RaisePropertyChanged("UpdateStatus");
            }
        }

        /// <summary>
        /// Starts with the enabled colour; the constructor and UpdateViewByACData switch it to grey
        /// when upgrading is not allowed.
        /// </summary>
        private string _buttonBackgroundColor = "#3897f0";
        public string buttonBackgroundColor
        {
            get { return _buttonBackgroundColor; }
            set
            {
                _buttonBackgroundColor = value;
                RaisePropertyChanged("buttonBackgroundColor");
            }
        }

        private bool _FirmwareButtonEnabled;
        public bool FirmwareButtonEnabled
        {
            get
            {
                return _FirmwareButtonEnabled;
            }
            set
            {
                _FirmwareButtonEnabled = value;
                RaisePropertyChanged("FirmwareButtonEnabled");
            }
        }

        /// <summary>
        /// Shows Constants.FirmwareVersion until UpdateViewByACData or a successful upgrade
        /// replaces it.
        /// </summary>
        private string _firmwareVersion = Constants.FirmwareVersion;
        public string FirmwareVersion
        {
            get
            {
                return _firmwareVersion;
            }
            set
            {
                _firmwareVersion = value;
                RaisePropertyChanged("FirmwareVersion");
            }
        }

        /// <summary>
        /// Set from the "ACData" navigation parameter. On a non-"4" model a successful upgrade
        /// replaces it with a fresh state response. Most handlers dereference it, so it must be set
        /// before they run.
        /// </summary>
        private SmartAC.Models.ACServices.CurrentACStateModel.CurrentACstateResponse selectedAcData;

        public WifiAdapterSettingPageViewModel(INavigationService navigationService, IMqttSendCmdJson mqttSendCmdJson)
        {
            navigationServices = navigationService;

            SwitchToggelCommand = new Prism.Commands.DelegateCommand(HandleLedCommand);

            UpgradeFirmWare = new Prism.Commands.DelegateCommand(UpgradeFirmwareClicked);

            // In demo mode ledEnable keeps its default of false whatever ledbuttonEnable holds.
            if (!Constants.IsDemoMode)
            {
                if (ledbuttonEnable == true)
                {
                    ledEnable = true;
                }
                else
                {
                    ledEnable = false;
                }
            }

            // The initial button state comes from a static flag on another page model.
            // OnNavigatedTo later overrides it from the AC record once "ACData" arrives.
            if (ACOperationSettingsPageViewModel.Firmware)
            {
                FirmwareButtonEnabled = true;
                UpdateStatus = SmartAC.Resx.AppResources.OTAUpgradeYetToStart;
            }
            else
            {
                UpdateStatus = SmartAC.Resx.AppResources.OTAUpgradeCompleted;
                buttonBackgroundColor = "#DCDCDC";
                FirmwareButtonEnabled = false;
            }

            if (Constants.ledstatus)
            {
                SwitchOnOff = true;
            }
            else
            {
                SwitchOnOff = false;
            }

            // Subscribes to "NewFCUCommand" here, at construction, rather than in OnNavigatedTo,
            // so OnNavigatedFrom does not remove this subscription.
            UpdateUI();
        }

        /// <summary>
        /// Runs on the main thread because it shows a dialog and changes bound properties. Model
        /// "4" reloads only the firmware fields through EstiaServices and marks them completed.
        /// Other models fetch a new state for Constants.ACID and ACtargetID and replace
        /// selectedAcData, whose FirmwareVersion is then displayed.
        /// </summary>
        private void OnOTAUpdateSuccess(MQTTServices sender, bool ledVersion)
        {
            Device.BeginInvokeOnMainThread(async () =>
            {
                UserDialogs.Instance.ShowLoading(SmartAC.Resx.AppResources.LoadingDots);

                if (selectedAcData.CurrentAcInfo.Model == "4")
                {
                    var result = await new EstiaServices().GetConsumerEstiaStateByUniqueId(selectedAcData.CurrentAcInfo.ACDeviceUniqueId);
                    if (result.IsSuccess && result.ResObj != null)
                    {
                        selectedAcData.CurrentAcInfo.FirmwareVersion = result.ResObj.FirmwareVersion;
                        selectedAcData.CurrentAcInfo.FirmwareCode = result.ResObj.FirmwareCode;
                        selectedAcData.CurrentAcInfo.FirmwareUpgradeStatus = SmartAC.Resx.AppResources.OTAUpgradeCompleted;
                    }
                }
                else
                {
                    var currentACStateRequest = new CurrentACStateModel.CurrentACstateRequest();
                    currentACStateRequest.ACId = Constants.ACID;
                    currentACStateRequest.ACDeviceUniqueId = Constants.ACtargetID;

                    var response = await new ACDeviceServices().GetCurrentACState(currentACStateRequest);
                    // Replaces the whole record, so later reads such as FirmwareVersion come from
                    // the fresh response.
                    selectedAcData = response;
                }

                FirmwareVersion = selectedAcData.CurrentAcInfo.FirmwareVersion;
                UpdateStatus = SmartAC.Resx.AppResources.OTAUpgradeCompleted;
                this.FirmwareButtonEnabled = false;
                this.IsUpgrading = false;

                UserDialogs.Instance.HideLoading();
            });
        }

        /// <summary>
        /// Restores the "yet to start" state with the button enabled. UpdateFirmWare also calls
        /// this directly with null arguments, which are not read.
        /// </summary>
        private void OnOTAUpdateFailure(MQTTServices sender, List<string> acIds)
        {
            FirmwareButtonEnabled = true;
            UpdateStatus = SmartAC.Resx.AppResources.OTAUpgradeYetToStart;
            buttonBackgroundColor = "#3897f0";
            IsUpgrading = false;
        }

        /// <summary>
        /// Checks the network first, then the device's connection state, and stops with an alert on
        /// either failure; returning inside the using closes the loading dialog. The upgrade starts
        /// only if the button is still enabled, so a repeated tap after the state flips does
        /// nothing.
        /// </summary>
        private async void UpgradeFirmwareClicked()
        {
            using (UserDialogs.Instance.Loading(SmartAC.Resx.AppResources.LoadingDots, maskType: MaskType.Black))
            {
                if (!Utility.IsNetworkAvilable())
                {
                    Utility.ShowAlertMessageAysnc(SmartAC.Resx.AppResources.Alert, SmartAC.Resx.AppResources.DeviceisofflinePleasecheckinternetconnectivity);
                    return;
                }
                if (await IsDeviceOffline())
                {
                    Utility.ShowAlertMessageAysnc(SmartAC.Resx.AppResources.Alert, SmartAC.Resx.AppResources.DeviceOfflineError);
                    return;
                }
                if (FirmwareButtonEnabled)
                {
                    IsUpgrading = true;
                    UpdateStatus = SmartAC.Resx.AppResources.OTAUpgradeInProgress;
                    FirmwareButtonEnabled = false;
                    buttonBackgroundColor = "#DCDCDC";
                    // Not awaited: this dialog closes while the send continues under
                    // UpdateFirmWare's own loading dialog.
                    UpdateFirmWare();
                }
            }
        }

        /// <summary>
        /// Acts only when the switch differs from the shared Constants.ledstatus, which stops
        /// repeat sends when the value is re-set to the same state. It records the new state first
        /// and then broadcasts "LEDUpdate" with 1 for on and 2 for off.
        /// </summary>
        private void HandleLedCommand()
        {
            if (SwitchOnOff != Constants.ledstatus)
            {
                if (SwitchOnOff)
                {
                    Constants.ledstatus = true;
                    MessagingCenter.Send(new object(), "LEDUpdate", 1);
                }
                else
                {
                    Constants.ledstatus = false;
                    MessagingCenter.Send(new object(), "LEDUpdate", 2);
                }
            }
        }

        /// <summary>
        /// Removes the four subscriptions made in OnNavigatedTo. It hands the current UpdateStatus
        /// back as "FirmwareUpgradeStatus" to the page being navigated to.
        /// </summary>
        public void OnNavigatedFrom(INavigationParameters parameters)
        {
            MessagingCenter.Unsubscribe<MQTTServices, MQTTSendCommandStatusModel>(this, "MQTTSendCommandStatus");
            MessagingCenter.Unsubscribe<MQTTServices, List<string>>(this, "OTAUpdateFailure");
            MessagingCenter.Unsubscribe<MQTTServices, bool>(this, "OTAUpdateSuccessful");
            MessagingCenter.Unsubscribe<Services.FirmwareServices.FirmwareServiceManager, CurrentACStateModel.CurrentAcInformation>(this, "NewFirmwareAvailable");
            parameters.Add("FirmwareUpgradeStatus", UpdateStatus);
        }

        /// <summary>
        /// Subscribes before reading "ACData", so messages that arrive later update the record that
        /// is loaded here. The offline check runs last so it can override the enabled button that
        /// UpdateViewByACData may have set.
        /// </summary>
        public async void OnNavigatedTo(INavigationParameters parameters)
        {
            MessagingCenter.Subscribe<MQTTServices, MQTTSendCommandStatusModel>(this, "MQTTSendCommandStatus", OnMQTTSendCommand);
            MessagingCenter.Subscribe<MQTTServices, bool>(this, "OTAUpdateSuccessful", OnOTAUpdateSuccess);
            MessagingCenter.Subscribe<MQTTServices, List<string>>(this, "OTAUpdateFailure", OnOTAUpdateFailure);
            MessagingCenter.Subscribe<Services.FirmwareServices.FirmwareServiceManager, CurrentACStateModel.CurrentAcInformation>(this, "NewFirmwareAvailable", (arg1, arg2) =>
            {
                var msgobj = arg2;
                if (msgobj != null)
                {
                    // Swaps in the new AC info on the existing record, so selectedAcData must
                    // already be set.
                    selectedAcData.CurrentAcInfo = msgobj;
                    UpdateViewByACData();
                }
            });

            if (parameters.ContainsKey("ACData"))
            {
                selectedAcData = parameters["ACData"] as CurrentACStateModel.CurrentACstateResponse;
                UpdateViewByACData();
            }

            using (UserDialogs.Instance.Loading(SmartAC.Resx.AppResources.LoadingDots, maskType: MaskType.Black))
            {
                if (await IsDeviceOffline())
                {
                    FirmwareButtonEnabled = false;
                    buttonBackgroundColor = "#DCDCDC";
                }
            }
        }

        /// <summary>
        /// Undoes an LED toggle whose MQTT send did not succeed by flipping both the switch and
        /// Constants.ledstatus. For example, a switch turned on sets ledstatus to true, and a
        /// failed send sets both back to false.
        /// </summary>
        private void OnMQTTSendCommand(MQTTServices arg1, MQTTSendCommandStatusModel commandStatus)
        {
            if (!commandStatus.sendCommandStatus.Equals(MqttSendCommandStatus.Success))
            {
                if (Constants.ledstatus)
                {
                    SwitchOnOff = false;
                    Constants.ledstatus = false;
                }
                else
                {
                    SwitchOnOff = true;
                    Constants.ledstatus = true;
                }
            }
        }

        /// <summary>
        /// Maps FirmwareUpgradeStatus to the button group: "1" is yet to start and enabled, "2" is
        /// in progress, and any other value, including null, counts as completed. A pending version
        /// shows as old and new, e.g. "1.0" and "1.1" give "1.0 -&gt; 1.1". It returns early when
        /// CurrentAcInfo is null.
        /// </summary>
        private void UpdateViewByACData()
        {
            if (selectedAcData.CurrentAcInfo == null)
            {
                return;
            }

            if (selectedAcData.CurrentAcInfo.FirmwareUpgradeStatus == "1")
            {
                UpdateStatus = SmartAC.Resx.AppResources.OTAUpgradeYetToStart;
                FirmwareButtonEnabled = true;
                buttonBackgroundColor = "#3897f0";
            }
            else if (selectedAcData.CurrentAcInfo.FirmwareUpgradeStatus == "2")
            {
                IsUpgrading = true;
                UpdateStatus = SmartAC.Resx.AppResources.OTAUpgradeInProgress;
                FirmwareButtonEnabled = false;
                buttonBackgroundColor = "#DCDCDC";
            }
            else
            {
                UpdateStatus = SmartAC.Resx.AppResources.OTAUpgradeCompleted;
                FirmwareButtonEnabled = false;
                buttonBackgroundColor = "#DCDCDC";
            }

            if (selectedAcData.CurrentAcInfo.NewFirmwareVersion != null)
            {
                FirmwareVersion = selectedAcData.CurrentAcInfo.FirmwareVersion + " -> " + selectedAcData.CurrentAcInfo.NewFirmwareVersion;
            }
            else
            {
                FirmwareVersion = selectedAcData.CurrentAcInfo.FirmwareVersion;
            }
        }

        /// <summary>
        /// Sends an OTA command naming Constants.ACtargetID with the record's URL and File; both
        /// must be non-null. Otherwise it shows FirmwareError and restores the button through
        /// OnOTAUpdateFailure, and it does the same on any exception. Completion is reported later
        /// through the MQTT messages, not here.
        /// </summary>
        public async void UpdateFirmWare()
        {
            try
            {
                if (selectedAcData != null && selectedAcData.CurrentAcInfo != null && selectedAcData.CurrentAcInfo.URL != null && selectedAcData.CurrentAcInfo.File != null)
                {
                    using (var loading = UserDialogs.Instance.Loading(SmartAC.Resx.AppResources.updatingdots))
                    {
                        MQTTOTAUpdateCommandModel mQTTOTAUpdateCommand = MQTTServicesManager.Instance.GetOTAUpdateRequestJson(new List<string>() { Constants.ACtargetID }, selectedAcData.CurrentAcInfo.URL, selectedAcData.CurrentAcInfo.File);
                        await MQTTServicesManager.Instance.SendOTAUpdate(mQTTOTAUpdateCommand);
                    }
                }
                else
                {
                    BasePageModel.ShowAlert(SmartAC.Resx.AppResources.FirmwareError);
                    OnOTAUpdateFailure(null, null);
                    return;
                }
            }
            catch (Exception ex)
            {
                Utility.HandleExceptionWithoutAlert(ex);
                OnOTAUpdateFailure(null, null);
            }
        }

        /// <summary>
        /// Keeps the switch in step with Constants.ledstatus whenever a non-null "NewFCUCommand"
        /// message arrives. The subscription is registered on the main thread.
        /// </summary>
        private void UpdateUI()
        {
            Device.BeginInvokeOnMainThread(() =>
            {
                MessagingCenter.Subscribe<MQTTServices, CommandToACConfiguration>(this, "NewFCUCommand", (s, args) =>
                {
                    if (args != null)
                    {
                        if (Constants.ledstatus)
                        {
                            SwitchOnOff = true;
                        }
                        else
                        {
                            SwitchOnOff = false;
                        }
                    }
                });
            });
        }
    }
}
