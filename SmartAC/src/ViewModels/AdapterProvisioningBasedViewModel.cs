/*
 * Runs the provisioning step of adding an AC through a Wi-Fi adapter. NextCommandClicked sends the
 * router credentials, or a WPS start request, to the adapter along with optional OTA, certificate
 * and provisioning settings. It then leaves the adapter network and polls once a second for
 * internet before checking provisioning and mapping the AC to the user. Progress is held in
 * currentProgress and progressDisplayText and pushed to a popup through the ProgressBarUpdate
 * message. Failures after configuration starts are routed into RetryConfirmAsyncPopup, which
 * either retries through OnNavigatedTo or cleans up with ReconnectToInternet and returns to the
 * root page.
 */
using Acr.UserDialogs;
using Prism.AppModel;
using Prism.Commands;
using Prism.Mvvm;
using Prism.Navigation;
using Rg.Plugins.Popup.Services;
using SmartAC.common;
using SmartAC.Helper;
using SmartAC.Interfaces.ACServices;
using SmartAC.Models.ACServices;
using static SmartAC.Models.ACServices.DeviceConfigModel;
using SmartAC.Resx;
using SmartAC.Services.ACServices;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using System.Timers;
using System.Windows.Input;
using Xamarin.Forms;
using Constants = SmartAC.common.Constants;

namespace SmartAC.ViewModels
{
    /// <summary>
    /// Implements Prism navigation and application lifecycle callbacks, so OnNavigatedTo can start
    /// retries and OnResume can restore the progress popup.
    /// </summary>
    public class AdapterProvisioningBasedViewModel : BindableBase, INavigationAware, IApplicationLifecycleAware
    {
        INavigationService _navigationService;
        /// <summary>
        /// Xamarin.Forms navigation, used to tell whether the page is still on the stack and to pop
        /// back to the built-in pairing page; when it is null, RetryConfirmAsyncPopup still shows
        /// its prompt.
        /// </summary>
        public INavigation Navigation;
        private bool _isProvisioning;
        private bool _isBuiltInType;
        /// <summary>
        /// Result of the last ConfigAdapterToWifiRouter call; MapACToUser reads its device_id, so
        /// it must be set before mapping unless WpsMode is on.
        /// </summary>
        DeviceConfigGetResponse devConfigStatus;

        /// <summary>
        /// When true, router credentials are not required, the adapter is asked to start WPS, and
        /// Constants.WpsModeDeviceId is used as the device id.
        /// </summary>
        protected bool WpsMode = false;
        public ICommand NextCommand { get; set; }
        public ICommand CancelCommand { get; set; }

        public string RouterSSID { get; set; }
        public string RouterPassword { get; set; }

        /// <summary>
        /// Set when NextCommandClicked starts a run and cleared when a result or retry prompt is
        /// reached; it blocks a second concurrent run and makes OnResume reshow the progress popup.
        /// </summary>
        public bool IsProvisioning
        {
            set
            {
                _isProvisioning = value;
                this.RaisePropertyChanged("IsProvisioning");
            }

            get
            {
                return _isProvisioning;
            }
        }

        public bool IsBuiltInType
        {
            set
            {
                _isBuiltInType = value;
                this.RaisePropertyChanged("IsBuiltInType");
            }

            get
            {
                return _isBuiltInType;
            }
        }

        private bool _NextButtonEnable = true;
        public bool NextButtonEnable
        {
            set
            {
                _NextButtonEnable = value;
                this.RaisePropertyChanged("NextButtonEnable");
            }

            get
            {
                return _NextButtonEnable;
            }
        }
        /// <summary>
        /// Set up in the constructor to fire a single one-second tick per Start;
        /// WaitInternetTimerElapsed restarts it to keep polling.
        /// </summary>
        public Timer WaitInternetTimer = new Timer();
        private IACServices aCDeviceServices = new ACDeviceServices();

        //Progress Update Fields
        private int currentProgress = 0;
        /// <summary>
        /// Text of the last step with a nonzero progress; calls with progress 0 leave it unchanged,
        /// so the popup keeps the previous step's text.
        /// </summary>
        private string progressDisplayText = "";



        //Timer Fields
        private const int MAX_WAITING_INTERNET = 180;
        /// <summary>
        /// Used when no provisioning Timeout is configured; MAX_WAITING_INTERNET counts one-second
        /// ticks, so the internet wait gives up after about 180 seconds.
        /// </summary>
        private const int DEFAULT_TIMEOUT_MS = 150000;
        /// <summary>
        /// Set by NextCommandClicked when an enabled, newer firmware is found, cleared at the start
        /// of each run, and passed to IsACProvisioned.
        /// </summary>
        bool isOTA = false;
        public AdapterProvisioningBasedViewModel(INavigationService navigationService)
        {
            _navigationService = navigationService;
            NextCommand = new DelegateCommand(NextCommandClicked);
            CancelCommand = new DelegateCommand(CancelCommandClicked);
            WaitInternetTimer.Interval = 1000;
            // With AutoReset off, each Start produces exactly one Elapsed event, so ticks cannot
            // overlap while the handler is still running.
            WaitInternetTimer.AutoReset = false;
            // Removing the handler before adding it keeps it attached only once.
            WaitInternetTimer.Elapsed -= WaitInternetTimerElapsed;
            WaitInternetTimer.Elapsed += WaitInternetTimerElapsed;
        }
        /// <summary>
        /// Ends a failed run: it clears the busy flags, closes the progress popup and asks the user
        /// whether to retry; retrying dispatches on the status, while cancelling cleans up and
        /// returns to the root page.
        /// </summary>
        protected async virtual void RetryConfirmAsyncPopup(Constants.ACRegistrationStatus parameter)
        {
            IsProvisioning = false;
            NextButtonEnable = true;

            // Progress 0 leaves the stored text unchanged, and isClose resets the percentage to 0
            // and sends IsClose so the popup closes.
            await UpdateProgressDialog(0, AppResources.ACProvisioningFail, true);
            // A non-null Navigation with an empty stack means the page has already been left, so
            // no prompt is shown.
            if ((Navigation != null) && Navigation.NavigationStack.Count == 0)
            {
                return;
            }

            await Task.Delay(1000);
            var confirm = await UserDialogs.Instance.ConfirmAsync(new ConfirmConfig()
            {
                Title = AppResources.ACProvisioningFail,
                Message = GetStatusMessage(parameter),
                OkText = AppResources.RetryCaps,
                CancelText = AppResources.CancelCaps
            });
            if (confirm)
            {
                using (UserDialogs.Instance.Loading(AppResources.LoadingDots))
                {
                    Constants.ACRegistrationStatus retryStatus = Constants.ACRegistrationStatus.UNUSED;
                    if (parameter.GetType() == typeof(Constants.ACRegistrationStatus))
                    {
                        retryStatus = parameter;
                    }

                    // Built-in adapters and mapping failures are retried from this view model
                    // through OnNavigatedTo; any other status goes back to the generic access
                    // point guide popup, which is given the status.
                    if ((IsBuiltInType) || (retryStatus == Constants.ACRegistrationStatus.UNABLE_TO_MAP_AC_TO_USER))
                    {
                        NavigationParameters timer = new NavigationParameters
                        {
                            { "RetryAdapterProvisioning", retryStatus}
                        };
                        // OnNavigatedTo treats the RetryAdapterProvisioning key as a retry request
                        // and branches on retryStatus, for example rerunning only the mapping step
                        // for UNABLE_TO_MAP_AC_TO_USER.
                        OnNavigatedTo(timer);
                    }
                    else
                    {
                        GenericApModeGuidePageViewModel.ShowGenericApModeGuidePopup(_navigationService, retryStatus);
                    }
                }
            }
            else
            {
                // Declining removes the adapter network and clears shared state before the root
                // page is shown.
                ReconnectToInternet();

                Device.BeginInvokeOnMainThread(async () =>
                {
                    await _navigationService.GoBackToRootAsync();
                });
            }
        }
        /// <summary>
        /// Clears everything a provisioning run leaves behind; isRemoveAdapter is false only after
        /// success, where ConnectToInternetAndMapAcToUser has already removed the adapter network.
        /// </summary>
        private void ReconnectToInternet(bool isRemoveAdapter = true)
        {
            if (isRemoveAdapter)
            {
                // A platform service removes the adapter network using the saved adapter
                // credentials, so this must run before those credentials are overwritten below.
                Xamarin.Forms.DependencyService.Get<SmartAC.Interfaces.AddAcServices.IRemoveAdapter>().RemoveAdapter(SmartAC.common.Constants.SavedAdapterSSID, SmartAC.common.Constants.SavedAdapterPassword);
            }
            Constants.SavedAdapterSSID = "AAAAAAAA";
            Constants.SavedAdapterPassword = "AAAAAAAA";
            Constants.WpsModeDeviceId = string.Empty;
            // Drops the retry-pairing subscription made in OnNavigatedTo and marks AC addition as
            // no longer in progress.
            MessagingCenter.Unsubscribe<AdapterPairingBasedViewModel>(this, "RetryPairingSuccess");
            Constants.isACAdditioninProgress = false;
            // Detaching the handler stops any later tick of this timer from reaching the polling
            // logic.
            WaitInternetTimer.Elapsed -= WaitInternetTimerElapsed;
        }
        //Add Adapter and Provision
        protected async void NextCommandClicked()
        {
            // The IsProvisioning guard ignores repeated taps while a run is active; both flags are
            // set before the first await so a second tap is already blocked.
            if (!IsProvisioning)
            {
                IsProvisioning = true;
                NextButtonEnable = false;
                isOTA = false;
                // Either both router fields are non-empty or WPS is used; otherwise the flags are
                // reset and an alert is shown without contacting the adapter.
                if ((!string.IsNullOrEmpty(RouterSSID) && !string.IsNullOrEmpty(RouterPassword)) || WpsMode)
                {
                    // Removes any retry-pairing subscription so this run is not restarted by a
                    // later RetryPairingSuccess message.
                    MessagingCenter.Unsubscribe<AdapterPairingBasedViewModel>(this, "RetryPairingSuccess");
                    await UpdateProgressDialog(10, AppResources.AcProvisioningSetAdaptorToWifiRouter);

                    // The firmware info is expected as "code-version". A value without a '-' has no
                    // version, so no OTA is offered for it.
                    if (!string.IsNullOrEmpty(Constants.SaveAdapterFirmwareInfo))
                    {
                        String[] data = Constants.SaveAdapterFirmwareInfo.Split('-');
                        string currentFwCode = data[0];
                        string currentFwVersion = data.Length > 1 ? data[1] : string.Empty;

                        OTASetup Ota_data = null;
                        // Firmware, certificate and provisioning settings come from AddACManager;
                        // if its management object is null, all three setups stay null.
                        List<Models.ACServices.AddACFirmware> firmwares = AddACManager.Instance.addACManagement?.Firmwares;
                        if (firmwares != null)
                        {
                            Models.ACServices.AddACFirmware firmware = firmwares.Find(f => f.Code == currentFwCode && f.IsEnable);
                            // For firmware info "X-1.2", currentFwCode is "X" and currentFwVersion
                            // is "1.2"; an OTA setup is built only for an enabled firmware with
                            // code "X" when CompareVersion("1.2", firmware.Version) is negative.
                            if (firmware != null && !string.IsNullOrEmpty(currentFwVersion) && !string.IsNullOrEmpty(firmware.Version) && AddACManager.Instance.CompareVersion(currentFwVersion, firmware.Version) < 0)
                            {
                                Ota_data = new OTASetup
                                {
                                    url = firmware.Url,
                                    file = firmware.Filename,
                                    port = firmware.Port
                                };
                                isOTA = true;
                            }
                        }
                        CERTSetup Cert_data = null;
                        Models.ACServices.AddACCertificate certificates = AddACManager.Instance.addACManagement?.Certificate;
                        // The certificate and provisioning setups are independent of the OTA check
                        // and are included only when their IsEnable flag is set.
                        if (certificates != null && certificates.IsEnable)
                        {
                            Cert_data = new CERTSetup
                            {
                                url = certificates.Url,
                                file = certificates.Filename,
                                port = certificates.Port
                            };
                        }
                        PROVISIONSetup Prov_data = null;
                        Models.ACServices.AddACProvisioning provisioning = AddACManager.Instance.addACManagement?.Provisioning;
                        if (provisioning != null && provisioning.IsEnable)
                        {
                            Prov_data = new PROVISIONSetup
                            {
                                url = provisioning.Url,
                                port = provisioning.Port
                            };
                        }
                        devConfigStatus = await ConfigAdapterToWifiRouter(Ota_data, Cert_data, Prov_data);
                    }
                    else
                    {
                        // Without firmware info, no OTA, certificate or provisioning settings are
                        // sent.
                        devConfigStatus = await ConfigAdapterToWifiRouter();
                    }

                    // ConnectToInternetAndMapAcToUser is async void, so this method returns
                    // without waiting for the internet and mapping phase.
                    if (devConfigStatus.status == Constants.ACRegistrationStatus.AC_REGISTRATION_SUCCESS)
                    {
                        await UpdateProgressDialog(20, AppResources.AcProvisioningSetAdaptorToWifiRouter);
                        ConnectToInternetAndMapAcToUser();
                    }
                    else
                    {
                        RetryConfirmAsyncPopup(devConfigStatus.status);
                    }
                }
                else
                {
                    IsProvisioning = false;
                    NextButtonEnable = true;
                    BasePageModel.ShowAlert(AppResources.SSIDandPasswordcannotbeempty);
                }
            }
        }

        /// <summary>
        /// Ensures one progress popup is open and then publishes the current state; a progress
        /// above 0 replaces the stored values, progress 0 only re-sends them, and isClose resets
        /// the percentage.
        /// </summary>
        public async Task UpdateProgressDialog(int progress, string displayText, bool isClose = false)
        {
            int count = 0;
            // Popups are matched by type name, so a progress popup is opened only when none is
            // already on the popup stack.
            foreach (var page in PopupNavigation.Instance.PopupStack)
            {
                if (page.GetType().Name == "ProgressbarPopupPage")
                {
                    count++;
                }
            }
            if (count == 0)
            {
                await _navigationService.NavigateAsync("ProgressbarPopupPage");
            }

            if (progress > 0)
            {
                currentProgress = progress;
                progressDisplayText = displayText;
            }

            // Resetting to 0 makes ShowProgressDialog skip reopening the popup after a resume once
            // a run has closed it.
            if (isClose)
            {
                currentProgress = 0;
            }

            var ProgressBarData = new ProvisioningProgressBar();

            ProgressBarData.Percentage = currentProgress;
            ProgressBarData.DisplayText = progressDisplayText;
            ProgressBarData.IsClose = isClose;

            MessagingCenter.Send(this, "ProgressBarUpdate", ProgressBarData);
        }
        /// <summary>
        /// Reopens the progress popup with the stored state after the app resumes; it does nothing
        /// when progress is 0, that is before a run starts or after the popup was closed.
        /// </summary>
        private async Task ShowProgressDialog()
        {
            if (currentProgress == 0)
            {
                return;
            }

            int count = 0;
            foreach (var page in PopupNavigation.Instance.PopupStack)
            {
                if (page.GetType().Name == "ProgressbarPopupPage")
                {
                    count++;
                }
            }
            if (count == 0)
            {
                await _navigationService.NavigateAsync("ProgressbarPopupPage");
            }

            var ProgressBarData = new ProvisioningProgressBar();

            ProgressBarData.Percentage = currentProgress;
            ProgressBarData.DisplayText = progressDisplayText;

            MessagingCenter.Send(this, "ProgressBarUpdate", ProgressBarData);
        }
        private async
        void CancelCommandClicked()
        {
            ReconnectToInternet();

            await _navigationService.GoBackToRootAsync();
        }
        /// <summary>
        /// Tells the adapter how to join the router and returns a response whose status decides
        /// between the internet phase and the retry prompt.
        /// </summary>
        private async Task<DeviceConfigGetResponse> ConfigAdapterToWifiRouter(OTASetup Ota_data = null, CERTSetup Cert_data = null, PROVISIONSetup Prov_data = null)
        {
            DeviceConfigGetResponse devResponse = new DeviceConfigGetResponse();

            try
            {
                // On Android the phone is first connected to the adapter's access point with the
                // saved credentials; if that fails, no request is sent.
                if (Device.RuntimePlatform == "Android")
                {
                    if (!await DependencyService.Get<SmartAC.Interfaces.AddAcServices.IConnectAdapter>().GetAdapterConnection(SmartAC.common.Constants.SavedAdapterSSID, SmartAC.common.Constants.SavedAdapterPassword))
                    {
                        devResponse.status = SmartAC.common.Constants.ACRegistrationStatus.UNABLE_TO_COMMUNICATE_WITH_WIFI_DEVICE;
                        return devResponse;
                    }
                }

                if (WpsMode)
                {
                    var response = await SmartAC.Services.RESTServices.RestServices.PostWpsDetails(Constants.GotoWPS, Ota_data, Cert_data, Prov_data);
                    // Only this exact response string counts as success; any other value becomes
                    // AC_REGISTRATION_FAILURE.
                    if (response.wps == "WPS_started_sucessfully")
                    {
                        devResponse.status = SmartAC.common.Constants.ACRegistrationStatus.AC_REGISTRATION_SUCCESS;
                    }
                    else
                    {
                        devResponse.status = SmartAC.common.Constants.ACRegistrationStatus.AC_REGISTRATION_FAILURE;
                    }
                }
                else
                {
                    // The response from ConfigureAC supplies both the status and the device_id
                    // that MapACToUser uses later.
                    devResponse = await aCDeviceServices.ConfigureAC(RouterSSID, RouterPassword, Ota_data, Cert_data, Prov_data);
                }               
            }
            catch (Exception ex)
            {
                // Returns a communication failure status so the caller shows the retry prompt.
                devResponse.status = Constants.ACRegistrationStatus.UNABLE_TO_COMMUNICATE_WITH_WIFI_DEVICE;
                SmartAC.Helper.Utility.HandleExceptionWithoutAlert(ex);
            }

            return devResponse;
        }

        /// <summary>
        /// Removes the adapter network so the phone can return to a network with internet access,
        /// then starts the one-second polling in WaitInternetTimerElapsed.
        /// </summary>
        private async void ConnectToInternetAndMapAcToUser()
        {
            await UpdateProgressDialog(30, AppResources.AcProvisioningConnectToServer);

            DependencyService.Get<SmartAC.Interfaces.AddAcServices.IRemoveAdapter>().RemoveAdapter(SmartAC.common.Constants.SavedAdapterSSID, SmartAC.common.Constants.SavedAdapterPassword);
            WaitInternetTimer.Start();

            await UpdateProgressDialog(40, AppResources.AcProvisioningConnectToServer);
        }

        private int _waitInternetCounter = 0;
        /// <summary>
        /// Polls once per tick: when the network is available, mapping starts; after
        /// MAX_WAITING_INTERNET ticks without it, the retry prompt is shown; otherwise the timer is
        /// restarted.
        /// </summary>
        private void WaitInternetTimerElapsed(object sender, ElapsedEventArgs e)
        {
            // Stopping first keeps the timer idle while the network check runs; only the else
            // branch starts it again.
            WaitInternetTimer.Stop();

            _waitInternetCounter++;
            if (Utility.IsNetworkAvilable())
            {
                _waitInternetCounter = 0;
                // Timer events arrive off the UI thread, so mapping and dialogs are moved to the
                // main thread; the counter is reset so the next wait starts from zero.
                Device.BeginInvokeOnMainThread(() => MapACToUser(null, true));
            }
            else
            {
                if (_waitInternetCounter >= MAX_WAITING_INTERNET)
                {
                    _waitInternetCounter = 0;
                    Device.BeginInvokeOnMainThread(() => RetryConfirmAsyncPopup(Constants.ACRegistrationStatus.NETWORK_CONNECTIVITY_ISSUE));
                }
                else
                {
                    WaitInternetTimer.Start();
                }
            }
        }

        /// <summary>
        /// The (App, bool) signature matches a ReConnected message, and that subscription is
        /// removed here so mapping does not start twice; internetStatus false goes straight to the
        /// network retry prompt.
        /// </summary>
        private async void MapACToUser(App arg1, bool internetStatus)
        {
            WaitInternetTimer.Stop();

            MessagingCenter.Unsubscribe<App, bool>(this, "ReConnected");

            try
            {
                if (internetStatus)
                {
                    // Mapping needs a device id, taken from the configuration response or, in WPS
                    // mode, from Constants.WpsModeDeviceId.
                    if ((devConfigStatus?.device_id != null) || WpsMode)
                    {
                        await UpdateProgressDialog(50, AppResources.AcProvisioningCheckStatus);

                        // The configured Timeout is in seconds, so a Timeout of 120 gives 120000
                        // ms; a missing provisioning entry or Timeout gives null, and the default
                        // 150000 ms is used.
                        int checkPowerTimeOutMs = AddACManager.Instance.addACManagement?.Provisioning?.Timeout * 1000 ?? DEFAULT_TIMEOUT_MS;

                        // The view model and the bounds 50 and 80 are passed along, matching the
                        // progress values shown before this call and after it succeeds.
                        if (await aCDeviceServices.IsACProvisioned(WpsMode ? Constants.WpsModeDeviceId : devConfigStatus.device_id, this, 50, 80, checkPowerTimeOutMs, isOTA))
                        {
                            await UpdateProgressDialog(80, AppResources.AcProvisioningMapAcToUser);


                            var registrationStatus = await aCDeviceServices.MapACToUser(WpsMode? Constants.WpsModeDeviceId : devConfigStatus.device_id);

                            await UpdateProgressDialog(100, AppResources.AcProvisioningFinished, true);
                            await Task.Delay(1000);
                            
                            // These four statuses end the run with an informational dialog instead
                            // of a retry, each with its own message from GetStatusMessage.
                            if (registrationStatus == Constants.ACRegistrationStatus.AC_REGISTRATION_SUCCESS || 
                                registrationStatus == Constants.ACRegistrationStatus.AC_MAPPED_TO_MAXDEVICE ||
                                registrationStatus == Constants.ACRegistrationStatus.AC_MAPPED_TO_ANOTHER_USER ||
                                registrationStatus == Constants.ACRegistrationStatus.AC_MAPPED_TO_USER)
                            {
                                // Only OkText is set, so the result is true when the user confirms
                                // with Ok.
                                var success = await UserDialogs.Instance.ConfirmAsync(new ConfirmConfig()
                                {

                                    Message = GetStatusMessage(registrationStatus),
                                    OkText = AppResources.Ok
                                });
                                IsProvisioning = false;
                                NextButtonEnable = true;
                                if (success)
                                {
                                    // false because the adapter network was already removed in
                                    // ConnectToInternetAndMapAcToUser.
                                    ReconnectToInternet(false);
                                    Device.BeginInvokeOnMainThread(async () =>
                                    {                                        
                                        await Utility.GoBackToHomePage(_navigationService);
                                    });
                                }
                            }
                            else
                            {
                                RetryConfirmAsyncPopup(Constants.ACRegistrationStatus.UNABLE_TO_MAP_AC_TO_USER);
                            }
                        }
                        else
                        {
                            RetryConfirmAsyncPopup(Constants.ACRegistrationStatus.AC_REGISTRATION_FAILURE);
                        }
                    }
                    else
                    {
                        RetryConfirmAsyncPopup(Constants.ACRegistrationStatus.NETWORK_CONNECTIVITY_ISSUE);
                    }
                }
                else
                {
                    RetryConfirmAsyncPopup(Constants.ACRegistrationStatus.NETWORK_CONNECTIVITY_ISSUE);
                }
            }
            catch(Exception ex)
            {
                // An expired-token message is handled once: App.IsTokenExpired stops repeat
                // alerts, and the login page is initialized.
                if (!string.IsNullOrEmpty(ex.Message) && 
                    ex.Message.Contains(AppResources.TokenExpired) && 
                    !App.IsTokenExpired)
                {
                    BasePageModel.ShowAlert(ex.Message);
                    App.IsTokenExpired = true;
                    (App.Current as App).InitializeLoginPage();
                }

                // The retry prompt is shown for every exception, including the expired-token case.
                RetryConfirmAsyncPopup(Constants.ACRegistrationStatus.AC_REGISTRATION_FAILURE);
            }
        }

        /// <summary>
        /// Maps a registration status to a localized message; statuses without their own case get
        /// the generic UnabletoaddAC text.
        /// </summary>
        private String GetStatusMessage(Constants.ACRegistrationStatus status)
        {
            string _message = string.Empty;
            switch (status)
            {
                case Constants.ACRegistrationStatus.NETWORK_CONNECTIVITY_ISSUE:
                    _message = AppResources.ThereareproblemswithnetworkconnectionPleasetrytoaddtheACafternetworkisstable;
                    break;
                case Constants.ACRegistrationStatus.WRONG_PARAMS:
                    _message = AppResources.EntercorrectSSIDandPassword;
                    break;
                case Constants.ACRegistrationStatus.CONFIG_ADAPTER_TO_ROUTER_FAILURE:
                    _message = AppResources.UnabletoaddAC;
                    break;
                case Constants.ACRegistrationStatus.AC_REGISTRATION_FAILURE:
                    _message = AppResources.UnabletoaddAC;
                    break;
                case Constants.ACRegistrationStatus.UNABLE_TO_COMMUNICATE_WITH_WIFI_DEVICE:
                    _message = AppResources.UnabletocommunicatewiththeACEnsureACisinAccessPointmode;
                    break;
                case Constants.ACRegistrationStatus.UNABLE_TO_MAP_AC_TO_USER:
                    _message = AppResources.UnabletoaddACContactSolvimexsupportteam;
                    break;
                case Constants.ACRegistrationStatus.AC_MAPPED_TO_MAXDEVICE:
                    _message = AppResources.MAXDevice;
                    break;
                case Constants.ACRegistrationStatus.AC_MAPPED_TO_ANOTHER_USER:
                    _message = AppResources.AcMappedToAnotherUser;
                    break;
                case Constants.ACRegistrationStatus.AC_MAPPED_TO_USER:
                    _message = AppResources.UnabletoaddACACisalreadypresent;
                    break;
                case Constants.ACRegistrationStatus.UNABLE_TO_REGISTER_MOBILE_DEVICE:
                    _message = AppResources.UnabletoaddACContactSolvimexsupportteam;
                    break;
                case Constants.ACRegistrationStatus.AC_REGISTRATION_SUCCESS:
                    _message = AppResources.ACaddedsuccessfullyYoucancontrolyourACfrommobilenowonwards;
                    break;
                default:
                    _message = AppResources.UnabletoaddAC;
                    break;
            }
            return _message;
        }

        public void OnNavigatedFrom(INavigationParameters parameters)
        {

        }
        /// <summary>
        /// Clears the busy flags first, because NextCommandClicked ignores calls while
        /// IsProvisioning is true.
        /// </summary>
        void RetryPairingSuccessCallback(AdapterPairingBasedViewModel sender)
        {
            IsProvisioning = false;
            NextButtonEnable = true;
            NextCommandClicked();
        }
        /// <summary>
        /// Marks AC addition as in progress and resets the busy flags, then starts whatever retry
        /// the parameters ask for; with null parameters nothing more happens.
        /// </summary>
        public virtual void OnNavigatedTo(INavigationParameters parameters)
        {
            Constants.isACAdditioninProgress = true;
            IsProvisioning = false;
            NextButtonEnable = true;
            if (parameters != null)
            {
                if (parameters.ContainsKey("IsBuiltInType"))
                {
                    IsBuiltInType = (bool)parameters["IsBuiltInType"];
                }
                if (parameters.ContainsKey("RetryAdapterProvisioning"))
                {
                    GenericApModeGuidePageViewModel.HideGenericApModeGuidePopup();
                    // The cast throws if the value stored under this key is not an
                    // ACRegistrationStatus.
                    var status = (Constants.ACRegistrationStatus)parameters["RetryAdapterProvisioning"];

                    // The adapter is already configured in this case, so only the mapping step is
                    // rerun.
                    if (status == Constants.ACRegistrationStatus.UNABLE_TO_MAP_AC_TO_USER)
                    {
                        IsProvisioning = true;
                        NextButtonEnable = false;
                        MapACToUser(null, true);
                    }
                    else if(status == Constants.ACRegistrationStatus.UNABLE_TO_COMMUNICATE_WITH_WIFI_DEVICE)
                    {
                        IsProvisioning = true;
                        NextButtonEnable = false;
                        MessagingCenter.Unsubscribe<AdapterPairingBasedViewModel>(this, "RetryPairingSuccess");
                        // Unsubscribing first keeps a single subscription; a RetryPairingSuccess
                        // message from an AdapterPairingBasedViewModel then reruns
                        // NextCommandClicked through RetryPairingSuccessCallback.
                        MessagingCenter.Subscribe<AdapterPairingBasedViewModel>(this, "RetryPairingSuccess", RetryPairingSuccessCallback);
                        // IsBuiltInType is added to the parameters so the pairing view model
                        // created below receives it.
                        if (!parameters.ContainsKey("IsBuiltInType"))
                        {
                            parameters.Add("IsBuiltInType", IsBuiltInType);
                        }
                        // Creates a pairing view model with the parameters, the navigation and
                        // true as its last argument; the non-built-in branch below passes false.
                        new AdapterPairingBasedViewModel(_navigationService, parameters, Navigation, true);
                    }
                    else if(IsBuiltInType)
                    {
                        // Built-in adapters are retried by popping back to their pairing page, not
                        // by pairing again from here.
                        Utility.PopNavigationToPage(Navigation, _navigationService, "AdapterBuiltinTypePairingPage");
                    }
                    else
                    {
                        IsProvisioning = true;
                        NextButtonEnable = false;
                        MessagingCenter.Unsubscribe<AdapterPairingBasedViewModel>(this, "RetryPairingSuccess");
                        MessagingCenter.Subscribe<AdapterPairingBasedViewModel>(this, "RetryPairingSuccess", RetryPairingSuccessCallback);
                        if (!parameters.ContainsKey("IsBuiltInType"))
                        {
                            parameters.Add("IsBuiltInType", IsBuiltInType);
                        }
                        new AdapterPairingBasedViewModel(_navigationService, parameters, Navigation, false);
                    }
                }
                else if (parameters.ContainsKey("RetryAdapterPairing"))
                {
                    // A pairing retry request goes through the same subscribe-and-pair sequence as
                    // a communication failure.
                    IsProvisioning = true;
                    NextButtonEnable = false;
                    MessagingCenter.Unsubscribe<AdapterPairingBasedViewModel>(this, "RetryPairingSuccess");
                    MessagingCenter.Subscribe<AdapterPairingBasedViewModel>(this, "RetryPairingSuccess", RetryPairingSuccessCallback);
                    if (!parameters.ContainsKey("IsBuiltInType"))
                    {
                        parameters.Add("IsBuiltInType", IsBuiltInType);
                    }
                    new AdapterPairingBasedViewModel(_navigationService, parameters, Navigation, true);
                }
            }
        }

        /// <summary>
        /// Reshows the progress popup only while a run is active; ShowProgressDialog also skips it
        /// when the stored progress is 0.
        /// </summary>
        public async void OnResume()
        {
            if (IsProvisioning)
            {
                await ShowProgressDialog();
            }
        }

        public void OnSleep()
        {
            
        }
    }
}
