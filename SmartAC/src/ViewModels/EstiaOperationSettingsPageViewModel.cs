/*
 * Backs the operation settings page for one Estia unit or group, held in EstiaOperationItem, which
 * OnNavigatedTo takes from the navigation parameters. UpdateOperationSettingUI rebuilds every
 * bound property from that item, and it runs again after taps, fetched state, incoming MQTT state
 * and failed sends. User actions change EstiaOperationItem.EstiaState locally, keep the earlier
 * attributes in CacheEstiaAttributes and send a payload through SendCommand; when MessagingCenter
 * reports that a send failed, the cached attributes are put back. OnNavigatedTo subscribes to four
 * MQTT messages that OnNavigatedFrom drops again, and FetchEstiaData reloads connection and state
 * over REST.
 */
using System;
using System.Threading.Tasks;
using Prism.Mvvm;
using Prism.Commands;
using Prism.Navigation;
using SmartAC.common;
using SmartAC.Models.EstiaModels;
using SmartAC.Services.MQTTServices;
using System.Collections.Generic;
using SmartAC.Helper;
using Prism.AppModel;
using Xamarin.Forms;
using System.Windows.Input;
using static SmartAC.Models.ACServices.CurrentACStateModel;
using SmartAC.Services.RESTServices;
using System.Collections.ObjectModel;
using Acr.UserDialogs;
using System.Timers;
using SmartAC.Resx;
using SmartAC.Services.EstiaServices;
using SmartAC.ViewModels.Estia;
using SmartAC.Views;

namespace SmartAC.ViewModels
{
    public class EstiaOperationSettingsPageViewModel : BindableBase, INavigationAware, IApplicationLifecycleAware
    {
        protected INavigationService _navigationService;

        /// <summary>
        /// Passed on to the firmware check in CheckFirmwareUpdate together with the Prism
        /// navigation service.
        /// </summary>
        public INavigation Navigation;

        string _title = "";
        public string Title
        {
            get { return _title; }
            set
            {
                _title = value;
                RaisePropertyChanged();
            }
        }

        /// <summary>
        /// Initial image for the mode action button; no code here changes it afterwards.
        /// </summary>
        string _modeActionButtonImage = "off_on_48_ESTIA_off";
        string _backgroundImage;
        public string BackgroundImage
        {
            get { return _backgroundImage; }
            set
            {
                _backgroundImage = value;
                RaisePropertyChanged();
            }
        }

        string _backgroundColor;
        public string BackgroundColor
        {
            get { return _backgroundColor; }
            set
            {
                _backgroundColor = value;
                RaisePropertyChanged();
            }
        }

        ObservableCollection<EstiaZoneModel> _estiaZones;
        public ObservableCollection<EstiaZoneModel> EstiaZones
        {
            get { return _estiaZones; }
            set
            {
                _estiaZones = value;
                RaisePropertyChanged();
            }
        }

        ObservableCollection<EstiaModeButton> _estiaModeButtons;
        public ObservableCollection<EstiaModeButton> EstiaModeButtons
        {
            get { return _estiaModeButtons; }
            set
            {
                _estiaModeButtons = value;
                RaisePropertyChanged();
            }
        }

        public string ModeActionButtonImage
        {
            get { return _modeActionButtonImage; }
            set
            {
                _modeActionButtonImage = value;
                RaisePropertyChanged();
            }
        }

        /// <summary>
        /// Shows the label with a "--" placeholder until UpdateOperationSettingUI fills in the real
        /// reading.
        /// </summary>
        string _indoorTemp = $"{AppResources.IndoorTemp}--";
        public string IndoorTemp
        {
            get { return _indoorTemp; }
            set
            {
                _indoorTemp = value;
                RaisePropertyChanged();
            }
        }

        string _estiaSensorTemps = $"{AppResources.EstiaSensorTemp}--";
        public string EstiaSensorTemp
        {
            get { return _estiaSensorTemps; }
            set
            {
                _estiaSensorTemps = value;
                RaisePropertyChanged();
            }
        }

        bool _isOfflineVisible;
        public bool IsOfflineVisible
        {
            get { return _isOfflineVisible; }
            set
            {
                _isOfflineVisible = value;
                RaisePropertyChanged();
            }
        }

        bool _indoorOutdoorTempVisible = true;
        public bool IndoorOutdoorTempVisible
        {
            get { return _indoorOutdoorTempVisible; }
            set
            {
                _indoorOutdoorTempVisible = value;
                RaisePropertyChanged();
            }
        }

        /// <summary>
        /// Holds an icon name: "header_schedule_on" or "header_schedule_off" as toggled here, or
        /// whatever SetSchedulerOnOffIcon returns. It stays empty until the first UI update, and
        /// HandleSchedulerCommand ignores taps while it is empty.
        /// </summary>
        string _schedulerSwitchOnOff = string.Empty;
        public string SchedulerSwitchOnOff
        {
            get { return _schedulerSwitchOnOff; }
            set
            {
                _schedulerSwitchOnOff = value;
                RaisePropertyChanged();
            }
        }

        /// <summary>
        /// Empty means no toolbar menu. WifiAdapterMenuClick returns at once in that case, and
        /// UpdateOperationSettingUI leaves it empty for the ALL_ESTIA entry.
        /// </summary>
        string _wifiAdapterToolbarIcon = string.Empty;
        public string WifiAdapterToolbarIcon
        {
            get { return _wifiAdapterToolbarIcon; }
            set
            {
                _wifiAdapterToolbarIcon = value;
                RaisePropertyChanged();
            }
        }

        public EstiaModeMenuViewModel EstiaModeMenuVM { get; set; }

        EstiaTempListViewModel _estiaTempListVM;
        public EstiaTempListViewModel EstiaTempListVM
        {
            get { return _estiaTempListVM; }
            set
            {
                _estiaTempListVM = value;
                RaisePropertyChanged();
            }
        }

        bool _isLoading;
        public bool IsLoading
        {
            get { return _isLoading; }
            set
            {
                _isLoading = value;
                RaisePropertyChanged();
            }
        }

        public EstiaFunctionMenuViewModel EstiaFunctionMenuVM { get; set; }

        public ICommand WifiAdapterMenu { get; set; }

        public ICommand CompressorModeCommand { get; set; }

        public ICommand ZoneLayoutCommand { get; set; }

        public ICommand OnModeButtonClicked { get; set; }

        public ICommand SwitchToggelCommand { get; set; }

        public EstiaListItemModel EstiaOperationItem { get; set; }
        /// <summary>
        /// Attribute set restored by OnMQTTSendCommand when a send fails. Every action that sends a
        /// command sets it first, so a new send path must set it too, or a failure would restore
        /// the state from an older action.
        /// </summary>
        public EstiaStateAttributes CacheEstiaAttributes;

        /// <summary>
        /// Keeps ShowRetryAlert from stacking a second dialog while one is still open.
        /// </summary>
        protected bool isRetryAlertVisible = false;
        /// <summary>
        /// One-shot timer used by UpdateOperationSettingUI to check again, once a second, whether
        /// the mobile has registered to the IoT hub.
        /// </summary>
        private protected Timer WaitRegisterMobileToIotHubTimer = new Timer();
        bool isSendingCommand = false;
        /// <summary>
        /// Wires the commands to their handlers and creates the two menu view models once. The
        /// function menu gets this instance, so it shares the page's state.
        /// </summary>
        public EstiaOperationSettingsPageViewModel(INavigationService navigationService)
        {
            _navigationService = navigationService;
            //Commands
            ZoneLayoutCommand = new DelegateCommand<object>(ZoneLayoutCommandAction);
            OnModeButtonClicked = new DelegateCommand<object>(OnModeButtonClickedAction);
            WifiAdapterMenu = new DelegateCommand(WifiAdapterMenuClick);
            SwitchToggelCommand = new DelegateCommand(HandleSchedulerCommand);
            EstiaModeMenuVM = new EstiaModeMenuViewModel();
            EstiaFunctionMenuVM = new EstiaFunctionMenuViewModel(this, true);
        }

        /// <summary>
        /// Single exit point for outgoing commands, kept virtual so a subclass can route sends
        /// elsewhere.
        /// </summary>
        protected virtual void SendCommand(List<string> targetIDs, EstiaCmdPayload payload)
        {
            EstiaMQTTManager.Instance.SendCommand(targetIDs, payload);
        }

        /// <summary>
        /// Flips the scheduler between on and off, both in the icon and in the local state, then
        /// sends only the scheduler field. On is sent as 1.ToString("X2") = "01" and off as
        /// 2.ToString("X2") = "02". The cache is taken before the flip, so a failed send brings
        /// back the old status.
        /// </summary>
        protected void HandleSchedulerCommand()
        {
            try
            {
                if (EstiaOperationItem == null)
                    return;
                if (string.IsNullOrEmpty(SchedulerSwitchOnOff))
                    return;
                CacheEstiaAttributes = EstiaServiceManager.Instance.CreateCacheEstiaStateAttribute(EstiaOperationItem.EstiaState);
                if (SchedulerSwitchOnOff.Equals("header_schedule_off"))
                {
                    SchedulerSwitchOnOff = "header_schedule_on";
                    EstiaOperationItem.EstiaState.SchedulerStatus = 1.ToString("X2");
                }
                else
                {
                    SchedulerSwitchOnOff = "header_schedule_off";
                    EstiaOperationItem.EstiaState.SchedulerStatus = 2.ToString("X2");
                }
                EstiaCmdPayload payload = EstiaMQTTManager.Instance.CreateDefaultEstiaCmdPayload();
                payload.SchedulerStatus = EstiaOperationItem.EstiaState.SchedulerStatus;
                SendCommand(EstiaOperationItem.GroupDeviceUniqueIds, payload);
            }
            catch (Exception e)
            {
                Utility.HandleExceptionWithoutAlert(e);
            }
        }

        /// <summary>
        /// Opens the Wi-Fi adapter settings page for the current unit, but only when the toolbar
        /// icon is shown and the network is reachable.
        /// </summary>
        protected void WifiAdapterMenuClick()
        {
            if (string.IsNullOrEmpty(WifiAdapterToolbarIcon))
                return;
            try
            {
                if (!Utility.IsNetworkAvilable())
                {
                    Utility.ShowAlertMessageAysnc(AppResources.Alert, AppResources.DeviceisofflinePleasecheckinternetconnectivity);
                    return;
                }
                // Packs the item's identity and firmware fields into the response shape that the
                // adapter settings page reads from its "ACData" parameter.
                CurrentACstateResponse currentACstate = new CurrentACstateResponse();
                currentACstate.CurrentAcInfo = new CurrentAcInformation()
                {
                    ACDeviceUniqueId = EstiaOperationItem.DeviceUniqueId,
                    FirmwareCode = EstiaOperationItem.FirmwareCode,
                    FirmwareVersion = EstiaOperationItem.FirmwareVersion,
                    FirmwareUpgradeStatus = EstiaOperationItem.FirmwareUpgradeStatus,
                    Model = EstiaOperationItem.ACModelId,
                };
                NavigateToWifiAdapterSettingPage(currentACstate);
            }
            catch (Exception e)
            {
                Utility.HandleExceptionWithoutAlert(e);
            }
        }

        /// <summary>
        /// Listens for "LEDUpdate" before navigating, so an LED value chosen on the adapter page is
        /// sent from here. Unsubscribing first keeps the handler from being added twice when the
        /// page is opened again.
        /// </summary>
        async Task NavigateToWifiAdapterSettingPage(CurrentACstateResponse currentACstate)
        {
            MessagingCenter.Unsubscribe<object, int>(this, "LEDUpdate");
            MessagingCenter.Subscribe<object, int>(this, "LEDUpdate", (arg1, arg2) =>
            {
                // Send command for LED 
                SendLedCommnad(arg2);
            });
            NavigationParameters para = new NavigationParameters();
            para.Add("ACData", currentACstate);
            await _navigationService.NavigateAsync(nameof(WifiAdapterSettingPage), para);
        }

        /// <summary>
        /// Sends only the Wi-Fi LED field, formatted with "00" to at least two digits: 5 becomes
        /// "05", 12 stays "12". The cache is taken before the local state changes, so a failed send
        /// restores the previous LED value.
        /// </summary>
        void SendLedCommnad(int ledData)
        {
            CacheEstiaAttributes = EstiaServiceManager.Instance.CreateCacheEstiaStateAttribute(EstiaOperationItem.EstiaState);
            EstiaOperationItem.EstiaState.WifiLEDStatus = ledData.ToString("00");
            EstiaCmdPayload payload = EstiaMQTTManager.Instance.CreateDefaultEstiaCmdPayload();
            payload.WifiLEDStatus = ledData.ToString("00");
            SendCommand(EstiaOperationItem.GroupDeviceUniqueIds, payload);
        }

        /// <summary>
        /// Applies the tapped mode to the active zone and sends the command that follows from it.
        /// The local state and UI are updated even when no command is built; CacheEstiaAttributes
        /// is replaced only when something is actually sent.
        /// </summary>
        protected void OnModeButtonClickedAction(object obj)
        {
            EstiaModeButton modeButton = obj as EstiaModeButton;
            if (modeButton != null)
            {
                // Snapshot first so a failed send can restore the state before the tap.
                EstiaStateAttributes previousAttributes = EstiaServiceManager.Instance.CreateCacheEstiaStateAttribute(EstiaOperationItem.EstiaState);
                EstiaServiceManager.Instance.UpdateEstiaActiveZoneMode(EstiaOperationItem, modeButton, true);
                EstiaCmdToAdapterModel estiaCmdToAdapterModel = EstiaServiceManager.Instance.CreateEstiaCmdOnModeChanged(EstiaZones, EstiaOperationItem, modeButton);
                if (estiaCmdToAdapterModel != null)
                {
                    CacheEstiaAttributes = previousAttributes;
                    SendCommand(EstiaOperationItem.GroupDeviceUniqueIds, estiaCmdToAdapterModel.Payload);
                }
                // Regenerates the item's hex state from the changed attributes so later UI reads
                // match the new mode.
                EstiaOperationItem.UpdateACStateHexString();
                // not need to wait until new payload received.. so updating UI just to enhance the user exp.
                UpdateOperationSettingUI();
            }
        }

        /// <summary>
        /// Records the zone type of the chosen card and redraws. A parameter that is not an
        /// EstiaZoneCard leaves ZoneType unchanged but still refreshes the UI.
        /// </summary>
        protected void ZoneLayoutCommandAction(object parameter)
        {
            EstiaZoneCard estiaZoneCard = parameter as EstiaZoneCard;
            if (estiaZoneCard != null)
            {
                EstiaOperationItem.ZoneType = estiaZoneCard.ZoneType;
            }
            UpdateOperationSettingUI();
        }

        /// <summary>
        /// Starts the latest-firmware check for a single connected unit and sets the shared LED
        /// button flag on the adapter settings page. Without a network it alerts; for a
        /// disconnected unit it does nothing.
        /// </summary>
        protected virtual void CheckFirmwareUpdate()
        {
            try
            {
                // When Internet off - show alert from here
                if (!Utility.IsNetworkAvilable())
                {
                    Utility.ShowAlertMessageAysnc(AppResources.Alert, AppResources.DeviceisofflinePleasecheckinternetconnectivity);
                    return;
                }
                // For offline AC - disable firmware info
                if (EstiaOperationItem.AcDeviceState != AcDeviceState.Connected)
                    return;

                // Do not call for CheckFirmware api if we are on AllComfort zone & update prism toolbar icon
                if (EstiaOperationItem.GroupOrEstiaName != Constants.ALL_ESTIA)
                {
                    CurrentACstateResponse currentACstate = new CurrentACstateResponse();
                    currentACstate.CurrentAcInfo = new CurrentAcInformation()
                    {
                        ACDeviceUniqueId = EstiaOperationItem.DeviceUniqueId,
                        FirmwareCode = EstiaOperationItem.FirmwareCode,
                        FirmwareVersion = EstiaOperationItem.FirmwareVersion,
                        FirmwareUpgradeStatus = EstiaOperationItem.FirmwareUpgradeStatus,
                        Model = EstiaOperationItem.ACModelId,
                    };
                    // Skips the version check when the status is "2", the value OnNavigatedTo
                    // stores while an OTA upgrade is in progress.
                    if (EstiaOperationItem.FirmwareUpgradeStatus != "2")
                        SmartAC.Services.FirmwareServices.FirmwareServiceManager.Instance.CheckFirmwareLatestVersionAsync(_navigationService, Navigation, currentACstate.CurrentAcInfo);
                    // Static flag on the adapter settings page: LED control is allowed for a
                    // single unit but not for the ALL_ESTIA entry.
                    WifiAdapterSettingPageViewModel.ledbuttonEnable = true;
                }
                else
                {
                    WifiAdapterSettingPageViewModel.ledbuttonEnable = false;
                }
            }
            catch (Exception e)
            {
                // Show Alert when Token Expired & Redirect to login page
                if (!string.IsNullOrEmpty(e.Message))
                {
                    // A token-expiry message shows the alert and sends the app to login once;
                    // App.IsTokenExpired keeps later failures quiet. Other messages are only
                    // logged, and an empty message is ignored.
                    if (e.Message.Contains(AppResources.TokenExpired) && !App.IsTokenExpired)
                    {
                        BasePageModel.ShowAlert(e.Message);
                        App.IsTokenExpired = true;
                        ((App)Application.Current).InitializeLoginPage();
                    }
                    else if (!e.Message.Contains(AppResources.TokenExpired))
                    {
                        Utility.HandleExceptionWithoutAlert(e);
                    }
                }
            }

        }

        /// <summary>
        /// Returns true only if the REST call succeeded, returned at least one entry, and every
        /// entry reports "Connected". For three units with one "Disconnected" the result is false,
        /// and an empty or failed response is also false.
        /// </summary>
        protected virtual async Task<bool> GetACsConnectionStatus()
        {
            var response = await RestServices.GetDeviceState(EstiaOperationItem.GroupDeviceUniqueIds);
            bool areACsConnected = true;
            if (response != null && response.IsSuccess && response.ResObj != null && response.ResObj.Length > 0)
            {
                for (int index = 0; index < response.ResObj.Length; index++)
                {
                    if (response.ResObj[index].ConnectionState != "Connected")
                        areACsConnected = false;
                }
            }
            else
            {
                areACsConnected = false;
            }
            return areACsConnected;
        }

        /// <summary>
        /// Reloads connection status and then the current state for the item, and redraws. It does
        /// nothing for a null item or a group-all item, and only alerts when offline. The finally
        /// block hides the loading dialog on every exit, including those early returns.
        /// </summary>
        protected virtual async Task FetchEstiaData()
        {
            try
            {
                if (EstiaOperationItem == null)
                    return;

                if (EstiaOperationItem.IsGroupAll)
                    return;
                if (!Utility.IsNetworkAvilable())
                {
                    Utility.ShowAlertMessageAysnc(AppResources.Alert, AppResources.DeviceisofflinePleasecheckinternetconnectivity);
                    return;
                }
                UserDialogs.Instance.ShowLoading(AppResources.LoadingDots);

                var getStateResponse = await GetACsConnectionStatus();
                if (getStateResponse)
                {
                    EstiaOperationItem.AcDeviceState = AcDeviceState.Connected;
                }
                else
                {
                    EstiaOperationItem.AcDeviceState = AcDeviceState.Disconnected;
                }

                // Runs after the connection state is set, so the redraw that follows shows both
                // the offline banner and the fetched state.
                await EstiaServiceManager.Instance.GetCurrentEstiaStateByUniqueDeviceId(EstiaOperationItem);
                UpdateOperationSettingUI();
            }
            catch (Exception e)
            {
                // Show Alert when Token Expired & Redirect to login page
                if (!string.IsNullOrEmpty(e.Message))
                {
                    if (e.Message.Contains(AppResources.TokenExpired) && !App.IsTokenExpired)
                    {
                        BasePageModel.ShowAlert(e.Message);
                        App.IsTokenExpired = true;
                        ((App)Application.Current).InitializeLoginPage();
                    }
                    else if (!e.Message.Contains(AppResources.TokenExpired))
                    {
                        // Any failure other than token expiry offers a retry; choosing Cancel
                        // leaves the page.
                        ShowRetryAlert();
                        Utility.HandleExceptionWithoutAlert(e);
                    }
                }
            }
            finally
            {
                UserDialogs.Instance.HideLoading();
            }
        }

        /// <summary>
        /// Shows a Retry/Cancel dialog on the main thread. The flag is cleared before either
        /// action, so a retry that fails again can open a new dialog.
        /// </summary>
        protected void ShowRetryAlert()
        {
            if (!isRetryAlertVisible)
            {
                isRetryAlertVisible = true;
                Device.BeginInvokeOnMainThread(async () =>
                {
                    var result = await UserDialogs.Instance.ConfirmAsync(new ConfirmConfig
                    {
                        Title = AppResources.Alert,
                        Message = AppResources.FailToFetchACDetails,
                        OkText = AppResources.RetryCaps,
                        CancelText = AppResources.CancelCaps
                    });
                    if (result)
                    {
                        isRetryAlertVisible = false;
                        await FetchEstiaData();
                    }
                    else
                    {
                        isRetryAlertVisible = false;
                        await _navigationService.GoBackAsync();
                    }
                });
            }
        }

        /// <summary>
        /// After a successful OTA update, reloads the state so new firmware values reach the UI.
        /// </summary>
        private async void OnOTAUpdateSuccess(MQTTServices sender, bool ledVersion)
        {
            await FetchEstiaData();
        }

        /// <summary>
        /// A failed OTA update also triggers a reload; the list of IDs is not used.
        /// </summary>
        private async void OnOTAUpdateFailure(MQTTServices sender, List<String> acIds)
        {
            await FetchEstiaData();
        }

        /// <summary>
        /// Any send status other than Success restores the attributes cached before the send,
        /// regenerates the hex state and redraws, undoing the optimistic UI change.
        /// </summary>
        private void OnMQTTSendCommand(MQTTServices arg1, Models.MQTTServices.MQTTSendCommandStatusModel commandStatus)
        {
            if (!commandStatus.sendCommandStatus.Equals(MqttSendCommandStatus.Success))
            {
                EstiaOperationItem.EstiaState = CacheEstiaAttributes;
                EstiaOperationItem.UpdateACStateHexString();
                UpdateOperationSettingUI();
            }
        }

        /// <summary>
        /// Merges incoming MQTT state into the current item only when the device IDs match; updates
        /// for other devices are ignored.
        /// </summary>
        private void OnReceiveCommand(MQTTServices sender, EstiaListItemModel args)
        {
            try
            {
                if (args != null)
                {
                    if (args.DeviceUniqueId == EstiaOperationItem.DeviceUniqueId)
                    {
                        EstiaServiceManager.Instance.UpdateOnReceivedCommandEstiaStateAttribute(EstiaOperationItem.EstiaState, args.EstiaState);
                        EstiaOperationItem.UpdateACStateHexString();
                        UpdateOperationSettingUI();
                    }
                }
            }
            catch (Exception ex)
            {
                Utility.HandleExceptionWithoutAlert(ex);
            }
        }

        /// <summary>
        /// Drops the four MQTT subscriptions added in OnNavigatedTo so this instance stops reacting
        /// while the page is not shown.
        /// </summary>
        public void OnNavigatedFrom(INavigationParameters parameters)
        {
            MessagingCenter.Unsubscribe<MQTTServices, List<String>>(this, "OTAUpdateFailure");
            MessagingCenter.Unsubscribe<MQTTServices, bool>(this, "OTAUpdateSuccessful");
            MessagingCenter.Unsubscribe<MQTTServices, EstiaListItemModel>(this, "NewEstiaCommand");
            MessagingCenter.Unsubscribe<MQTTServices, SmartAC.Models.MQTTServices.MQTTSendCommandStatusModel>(this, "MQTTSendCommandStatus");
        }

        /// <summary>
        /// Subscribes to MQTT and firmware messages, then handles the navigation parameters in
        /// order. The selected item is read first because the firmware-status and firmware-check
        /// steps use EstiaOperationItem.
        /// </summary>
        public async void OnNavigatedTo(INavigationParameters parameters)
        {
            MessagingCenter.Subscribe<MQTTServices, bool>(this, "OTAUpdateSuccessful", OnOTAUpdateSuccess);
            MessagingCenter.Subscribe<MQTTServices, List<String>>(this, "OTAUpdateFailure", OnOTAUpdateFailure);
            MessagingCenter.Subscribe<MQTTServices, EstiaListItemModel>(this, "NewEstiaCommand", OnReceiveCommand);
            MessagingCenter.Subscribe<MQTTServices, SmartAC.Models.MQTTServices.MQTTSendCommandStatusModel>(this, "MQTTSendCommandStatus", OnMQTTSendCommand);
            //subscribing for firmware update status - updating efnot from prism toolbar
            MessagingCenter.Unsubscribe<WifiAdapterSettingPageViewModel, CurrentAcInformation>(this, "NewFirmwareAvailable");
            // Copies new firmware details into the item only when they are for this same single
            // unit; group-all items and other device IDs are ignored.
            MessagingCenter.Subscribe<WifiAdapterSettingPageViewModel, CurrentAcInformation>(this, "NewFirmwareAvailable", (arg1, arg2) => {
                if (EstiaOperationItem != null)
                {
                    if (!EstiaOperationItem.IsGroupAll)
                    {
                        CurrentAcInformation acInfo = arg2;
                        if (acInfo != null && acInfo.ACDeviceUniqueId == EstiaOperationItem.DeviceUniqueId)
                        {
                            EstiaOperationItem.File = acInfo.File;
                            EstiaOperationItem.URL = acInfo.URL;
                            EstiaOperationItem.FirmwareUpgradeStatus = acInfo.FirmwareUpgradeStatus;
                            EstiaOperationItem.FirmwareCode = acInfo.FirmwareCode;
                            EstiaOperationItem.FirmwareVersion = acInfo.FirmwareVersion;
                        }
                    }
                }
            });
            if (parameters.ContainsKey("SelectedEstiaItemListView"))
            {
                EstiaListItemModel ad = parameters["SelectedEstiaItemListView"] as EstiaListItemModel;
                if (ad != null)
                {
                    Title = ad.GroupOrEstiaName;
                    EstiaOperationItem = ad;
                    UpdateOperationSettingUI();
                }
            }
            // An OTA-in-progress status only marks this unit as "2" and skips the state reload;
            // any other status, or a missing or group-all item, reloads the state.
            if (parameters.ContainsKey("FirmwareUpgradeStatus"))
            {
                ///Update status of  Ac only if OTA is in process, this would avoid calling getstate for all AC which may impact firmware progress for other AC.
                string firmwareUpgradeStatus = parameters["FirmwareUpgradeStatus"] as string;
                if (EstiaOperationItem != null && firmwareUpgradeStatus == AppResources.OTAUpgradeInProgress && !EstiaOperationItem.IsGroupAll)
                {
                    EstiaOperationItem.FirmwareUpgradeStatus = "2";
                }
                else
                {
                    await FetchEstiaData();
                }
            }
            // When returning from the firmware update popup with unit info, opens the adapter
            // settings page directly; otherwise the firmware check runs.
            if (parameters.ContainsKey("FirmwareUpdatePopupResult"))
            {
                CurrentAcInformation acInfo = parameters["FirmwareUpdatePopupResult"] as CurrentAcInformation;
                if (acInfo != null)
                {
                    CurrentACstateResponse currentACstate = new CurrentACstateResponse();
                    currentACstate.IsSuccess = true;
                    currentACstate.CurrentAcInfo = acInfo;
                    NavigateToWifiAdapterSettingPage(currentACstate);
                }
            }
            else
            {
                CheckFirmwareUpdate();
            }
        }

        /// <summary>
        /// Fires once, because AutoReset is false. It removes its own handler and reruns the UI
        /// update on the main thread, which starts the timer again if the mobile is still not
        /// registered.
        /// </summary>
        void WaitTimerElapsed(object sender, ElapsedEventArgs e)
        {
            WaitRegisterMobileToIotHubTimer.Stop();
            WaitRegisterMobileToIotHubTimer.Elapsed -= WaitTimerElapsed;
            Device.BeginInvokeOnMainThread(UpdateOperationSettingUI);
        }
        /// <summary>
        /// Until the mobile is registered to the IoT hub, it only shows loading and the offline
        /// banner and checks again every 1000 ms. After that it rebuilds all bound state from
        /// EstiaOperationItem.
        /// </summary>
        public virtual void UpdateOperationSettingUI()
        {
            if (!Constants.isRegisteredMobileToIoTHub)
            {
                IsLoading = true;
                WaitRegisterMobileToIotHubTimer.Interval = 1000;
                WaitRegisterMobileToIotHubTimer.AutoReset = false;
                // Removing the handler before adding it keeps exactly one handler attached,
                // however often this path runs.
                WaitRegisterMobileToIotHubTimer.Elapsed -= WaitTimerElapsed;
                WaitRegisterMobileToIotHubTimer.Elapsed += WaitTimerElapsed;
                WaitRegisterMobileToIotHubTimer.Start();
                IsOfflineVisible = true;
                return;
            }
            IsLoading = false;
            if (EstiaOperationItem.AcDeviceState != AcDeviceState.Connected)
            {
                IsOfflineVisible = true;
            }
            else
            {
                IsOfflineVisible = false;
            }
            // Zones are built first because the temperature list and the mode buttons are derived
            // from them, and the background image and color are derived from the mode buttons.
            EstiaZones = EstiaServiceManager.Instance.CreateEstiaZones(EstiaOperationItem, true);
            SchedulerSwitchOnOff = EstiaServiceManager.Instance.SetSchedulerOnOffIcon(EstiaOperationItem);
            IndoorTemp = EstiaOperationItem.GetIndoorOrWaterTemp();
            EstiaSensorTemp = EstiaOperationItem.GetTHOSensorTemp();
            EstiaTempListVM = new EstiaTempListViewModel(EstiaZones, EstiaOperationItem, this, true);
            EstiaModeButtons = EstiaServiceManager.Instance.GetActiveZoneModelModes(EstiaZones);
            BackgroundImage = EstiaServiceManager.Instance.GetActiveModeBackgroundImage(EstiaModeButtons);
            BackgroundColor = EstiaServiceManager.Instance.GetActiveModeBackgroundColor(EstiaModeButtons);
            EstiaModeMenuVM.ModeMenuStatus = EstiaServiceManager.Instance.GetModeMenu(EstiaOperationItem);
            EstiaFunctionMenuVM.FunctionMenuStatus = EstiaServiceManager.Instance.GetFunctionMenu(EstiaOperationItem);
            if (EstiaOperationItem.GroupOrEstiaName == Constants.ALL_ESTIA)
            {
                WifiAdapterToolbarIcon = string.Empty;
            }
            else
            {
                WifiAdapterToolbarIcon = "more_vert_new";
            }
        }

        /// <summary>
        /// Refreshes state and firmware info when the app comes back. The fetch is not awaited, so
        /// the firmware check starts without waiting for it.
        /// </summary>
        public void OnResume()
        {
            FetchEstiaData();
            CheckFirmwareUpdate();
        }

        /// <summary>
        /// Nothing is done when the app goes to the background.
        /// </summary>
        public void OnSleep()
        {

        }
    }
}
