/*
 * Joins the phone to an air-conditioner adapter's own Wi-Fi network and then reads the adapter's
 * configuration. The Next command subscribes to join-result messages and asks the platform adapter
 * service to connect, after a location-permission check on Android. Android awaits the connection
 * result directly, while on iOS the result arrives through the "JoinedNetwork" message. A
 * "FailedToJoinNetwork" message opens the retry dialog. When the join succeeds and the device
 * answers, the adapter credentials and firmware are stored in shared Constants and the flow moves
 * on to AddAcByModePage, or signals a retrying caller. Failures go through a retry dialog whose
 * counter is static and so shared by every instance, and Dispose removes the message subscriptions
 * on success, cancel and navigating away.
 */
using Prism.AppModel;
using Prism.Commands;
using Prism.Mvvm;
using Prism.Navigation;
using Rg.Plugins.Popup.Extensions;
using SmartAC.common;
using SmartAC.Helper;
using SmartAC.Interfaces.AddAcServices;
using SmartAC.Models.ACServices;
using SmartAC.Resx;
using SmartAC.Services.MQTTServices;
using SmartAC.Services.RESTServices;
using System;
using System.Threading.Tasks;
using System.Windows.Input;
using Xamarin.Forms;
using Acr.UserDialogs;

namespace SmartAC.ViewModels
{
    public class AdapterPairingBasedViewModel : BindableBase, INavigationAware, IApplicationLifecycleAware
    {
        /// <summary>
        /// This is the number of failures after which the retry dialog switches from Retry to Reset
        /// Wi-Fi. With 2, the first failure offers Retry (count 1 &lt; 2) and the second offers
        /// Reset Wi-Fi (count 2).
        /// </summary>
        const int RETRY_PAIRING_COUNT_TO_RESET_WIFI = 2;
        private bool _NextButtonEnable = true;
        private INavigationService _navigationService;
        public INavigation Navigation;
        private bool _isPairing;
        private bool _isBuiltInType;
        /// <summary>
        /// This is false when the constructor received parameters; a successful pairing then pops
        /// back to AddAcByModePage through Navigation instead of pushing a new page.
        /// </summary>
        bool NewPage = true;
        /// <summary>
        /// When this is set, a successful pairing only sends "RetryPairingSuccess" and does not
        /// navigate.
        /// </summary>
        bool RetryCalling;
        public ICommand NextCommand { get; set; }
        public ICommand CancelCommand { get; set; }
        public string AdapterSSID { get; set; }
        public string AdapterPassword { get; set; }
        public bool IsPairing
        {
            get
            {
                return _isPairing;
            }
            set
            {
                this._isPairing = value;
                RaisePropertyChanged("IsPairing");
            }
        }

        public bool NextButtonEnable
        {
            get
            {
                return _NextButtonEnable;
            }
            set
            {
                this._NextButtonEnable = value;
                RaisePropertyChanged("NextButtonEnable");
            }
        }

        public bool IsBuiltInType
        {
            get
            {
                return _isBuiltInType;
            }
            set
            {
                _isBuiltInType = value;
                RaisePropertyChanged("IsBuiltInType");
            }
        }

        /// <summary>
        /// Because this is static, failures accumulate across instances until a success or the
        /// Reset Wi-Fi choice sets it back to zero.
        /// </summary>
        static int RetryPairingCount;
        /// <summary>
        /// This flag is read and cleared in OnNavigatedTo and OnResume; when it is set, the flow is
        /// cancelled instead of continuing.
        /// </summary>
        public static bool NavigatedFromWiFiSettings;

        /// <summary>
        /// Without parameters the instance waits for OnNavigatedTo. With parameters it reuses the
        /// saved adapter credentials and forces RetryAdapterPairing to true, so InitializeViewModel
        /// starts pairing at once and the given Navigation is used for the way back.
        /// </summary>
        public AdapterPairingBasedViewModel(INavigationService navigationService, INavigationParameters parameters = null, INavigation navigation = null, bool retryCalling = false)
        {
            _navigationService = navigationService;
            NextCommand = new DelegateCommand(NextCommandClicked);
            CancelCommand = new DelegateCommand(CancelCommandClicked);
            
            // The handler unsubscribes itself before connecting, so a repeated message cannot
            // start a second connection.
            MessagingCenter.Subscribe<object>(this, "LocationPermissionAllowed", async (obj) => {
                MessagingCenter.Unsubscribe<object>(this, "LocationPermissionAllowed");
                await ConnectToNetworkAsync();
            });

            // A denial resets the busy state so Next can be pressed again, then offers to open the
            // app's permission settings.
            MessagingCenter.Subscribe<object>(this, "LocationPermissionDenied", (obj) => {
                IsPairing = false;
                NextButtonEnable = true;
                StartAppPermissionSettingsInAndroid();
            });

            if (parameters != null)
            {
                Navigation = navigation;
                RetryCalling = retryCalling;
                NewPage = false;
                if (!parameters.ContainsKey("RetryAdapterPairing"))
                    parameters.Add("RetryAdapterPairing", true);

                AdapterSSID = Constants.SavedAdapterSSID;
                AdapterPassword = Constants.SavedAdapterPassword;
                InitializeViewModel(parameters);
            }
        }

        /// <summary>
        /// This counts consecutive Android location-permission refusals. The third refusal in a row
        /// opens the settings prompt, and accepting that prompt resets the count to zero.
        /// </summary>
        int androidRetryPermissionCount;
        async void StartAppPermissionSettingsInAndroid()
        {
            if (await UserDialogs.Instance.ConfirmAsync(new ConfirmConfig
            {
                Title = AppResources.Confirm,
                Message = AppResources.AcPairingLocationRequest,
                OkText = AppResources.Ok,
                CancelText = AppResources.CancelCaps
            }, null))
            {
                androidRetryPermissionCount = 0;
                DependencyService.Get<IConnectAdapter>().StartAppPermissionSettingsInAndroid();
            }
        }

        /// <summary>
        /// This runs after any failed join or failed device lookup.
        /// </summary>
        protected virtual async void RetryConfirmAsyncPopup(object obj)
        {
            IsPairing = false;
            NextButtonEnable = true;
            // Removing this subscription stops further failure messages from opening more dialogs;
            // NextCommandClicked subscribes again on retry.
            MessagingCenter.Unsubscribe<object>(this, "FailedToJoinNetwork");

            // A Navigation with an empty stack means no page is left to show the dialog on, so the
            // method returns without counting the failure.
            if (Navigation != null && Navigation.NavigationStack.Count == 0)
                return;

            RetryPairingCount++;
            
                // Confirming below the threshold retries: the built-in type runs Next again and
                // other types show the AP-mode guide popup. From the threshold on, confirming
                // resets the count and opens Wi-Fi settings. Cancelling drops the adapter network
                // and returns to the root page.
                if (await UserDialogs.Instance.ConfirmAsync(
                    new ConfirmConfig()
                    {
                        Title = RetryPairingCount < RETRY_PAIRING_COUNT_TO_RESET_WIFI ? AppResources.Confirm : AppResources.Todo,
                        Message = RetryPairingCount < RETRY_PAIRING_COUNT_TO_RESET_WIFI ? AppResources.UnabletocommunicatewiththeACEnsureACisinAccessPointmode : AppResources.ResetWiFiOnMobileAndTryAgain,
                        OkText = RetryPairingCount < RETRY_PAIRING_COUNT_TO_RESET_WIFI ? AppResources.RetryCaps : AppResources.ResetWiFi,
                        CancelText = AppResources.CancelCaps
                    }, null))
                {
                    if (RetryPairingCount >= RETRY_PAIRING_COUNT_TO_RESET_WIFI)
                    {
                        RetryPairingCount = 0;
                        DependencyService.Get<IConnectAdapter>().NavigateToWiFiSettings();
                    }
                    else if (IsBuiltInType)
                        NextCommandClicked();
                    else
                    {
                        using (UserDialogs.Instance.Loading(AppResources.LoadingDots))
                        {
                            ApModeGuidePageViewModel.ShowApGuidePopup(_navigationService);
                        }
                    }
                }
                else
                {
                    ReconnectToInternet();
                    await _navigationService.GoBackToRootAsync();
                }
            
        }

        /// <summary>
        /// Asks the platform to remove the saved adapter network, overwrites the saved adapter
        /// credentials with a fixed string and clears the AC-addition-in-progress flag.
        /// </summary>
        private void ReconnectToInternet()
        {
            DependencyService.Get<IRemoveAdapter>().RemoveAdapter(Constants.SavedAdapterSSID, Constants.SavedAdapterPassword);
            Constants.SavedAdapterSSID = "AAAAAAAA";
            Constants.SavedAdapterPassword = "AAAAAAAA";
            Constants.isACAdditioninProgress = false;
        }

        /// <summary>
        /// The IsPairing guard ignores repeated taps while an attempt is running. Both
        /// subscriptions are made before the connection starts.
        /// </summary>
        protected void NextCommandClicked()
        {
            if (!IsPairing)
            {
                IsPairing = true;
                NextButtonEnable = false;
                MessagingCenter.Subscribe<object>(this, "FailedToJoinNetwork", RetryConfirmAsyncPopup);
                MessagingCenter.Subscribe<object>(this, "JoinedNetwork", JoinedNetworkOnIOS);
                ConnectToApNetwork();
            }
        }

        /// <summary>
        /// Unsubscribes first so that only one join is handled, then waits one second before
        /// reading the device details.
        /// </summary>
        private async void JoinedNetworkOnIOS(object obj)
        {
            MessagingCenter.Unsubscribe<object>(this, "JoinedNetwork");
            await Task.Delay(1000);
            await NavigateNext(true);
        }

        /// <summary>
        /// The return to the root page is started without being awaited.
        /// </summary>
        void CancelCommandClicked()
        {
            ReconnectToInternet();
            Dispose();
            _navigationService.GoBackToRootAsync();
        }

        /// <summary>
        /// Leaving the page drops all message subscriptions and clears the network-check flag.
        /// </summary>
        public void OnNavigatedFrom(INavigationParameters parameters)
        {
            Dispose();
        }

        /// <summary>
        /// Coming back from Wi-Fi settings cancels the flow instead of starting it again.
        /// </summary>
        public virtual void OnNavigatedTo(INavigationParameters parameters)
        {
            if(NavigatedFromWiFiSettings)
            {
                NavigatedFromWiFiSettings = false;
                CancelCommandClicked();
                return;
            }
            InitializeViewModel(parameters);
        }

        async Task SaveConnectingRouterSSID()
        {
            // When app navigates to AddAC wifi pairing screen, the app might be connected to Internet already.
            // In that case, the WiFi SSID has to be captured and saved for later use, as the app switches to AC network.

            try
            {
                // Any exception is swallowed, including one from the Length check when the SSID is
                // null, and SavedRouterSSID then stays unchanged.
                string routerSSID = await Utility.GetConnectingRouterSSID();
                // Adapter networks are not saved as the router: neither the saved or fixed adapter
                // SSID nor any 8-character name starting with "AC". For example, "AC123456" is
                // skipped while "HomeNet" is saved.
                if (!string.Equals(routerSSID, Constants.SavedAdapterSSID) && !string.Equals(routerSSID, Constants.ADAPTER_FIXED_SSID))
                {
                    if (!((routerSSID.Length == 8) && (routerSSID.Substring(0, 2) == "AC")))
                    {
                        Constants.SavedRouterSSID = routerSSID;
                    }
                }
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// The router SSID is read before joining, while the phone is still on that network. The
        /// MQTT service is closed before the adapter connection is requested.
        /// </summary>
        public async Task ConnectToNetworkAsync()
        {
            bool connection = false;
            await SaveConnectingRouterSSID();
            Constants.isACAdditioninProgress = true;
            using (UserDialogs.Instance.Loading(AppResources.LoadingDots))
            {
                await MQTTServicesManager.Instance.CloseMQTTService();
                connection = await DependencyService.Get<IConnectAdapter>().GetAdapterConnection(AdapterSSID, AdapterPassword);
            }

            // On iOS, it always Joins the network and so NavigateNext is called from MessagingCenter "JoinedNetwork". 
            if (Device.RuntimePlatform == Device.Android)
            {
                // On Android the returned flag decides between moving on and showing the retry
                // dialog.
                await NavigateNext(connection);
            }
            else
            {
                UserDialogs.Instance.Toast(AppResources.AcPairingAdapterConnecting, TimeSpan.FromSeconds(3));
            }
        }

        /// <summary>
        /// Because this is async void, exceptions are handled here: both join subscriptions are
        /// removed and Next is re-enabled so another attempt can start.
        /// </summary>
        async void ConnectToApNetwork()
        {
            try
            {
                
                using (UserDialogs.Instance.Loading(AppResources.LoadingDots))
                {
                    bool callGetAdapterConnection = false;
                    if (Device.RuntimePlatform == Device.Android)
                    {
                        using (UserDialogs.Instance.Loading(AppResources.LoadingDots))
                        {
                            callGetAdapterConnection = await DependencyService.Get<ILocationPermission>().LocationPermission();
                        }
                        // Without permission no connection is attempted; the refusal count rises,
                        // and on the third consecutive refusal the settings prompt is offered.
                        if (!callGetAdapterConnection)
                        {
                            androidRetryPermissionCount++;
                            if (androidRetryPermissionCount >= 3)
                            {
                                StartAppPermissionSettingsInAndroid();
                            }
                        }
                        else
                        {
                            androidRetryPermissionCount = 0;
                        }
                    }
                    else
                    {
                        // Platforms other than Android skip the permission check.
                        callGetAdapterConnection = true;
                    }

                    if (callGetAdapterConnection)
                    {
                        await ConnectToNetworkAsync();
                    }
                }
            }
            catch (Exception ex)
            {
                MessagingCenter.Unsubscribe<object>(this, "FailedToJoinNetwork");
                MessagingCenter.Unsubscribe<object>(this, "JoinedNetwork");
                IsPairing = false;
                NextButtonEnable = true;
                Utility.HandleExceptionWithoutAlert(ex);
            }
        }

        async Task NavigateNext(bool result)
        {
            // The busy state is cleared first, so every outcome below leaves Next enabled.
            IsPairing = false;
            NextButtonEnable = true;
            if (result)
            {
                using (UserDialogs.Instance.Loading(AppResources.LoadingDots))
                {
                    DeviceConfigModel.DeviceConfigGetResponse deviceConfig = new DeviceConfigModel.DeviceConfigGetResponse();
                    deviceConfig = await RestServices.GetACDetails();
                    // A null response or a missing device_id counts as a failed pairing and goes
                    // to the retry dialog.
                    if (deviceConfig?.device_id != null)
                    {
                        Constants.WpsModeDeviceId = deviceConfig.device_id;
                        bool isWpsModeEnabled = false;
                        // Only exactly "WPS" or "wps" enables WPS mode; "Wps", for example, gives
                        // false.
                        if (deviceConfig.device_wps == "WPS" || deviceConfig.device_wps == "wps")
                        {
                            isWpsModeEnabled = true;
                        }
                        else
                        {
                            isWpsModeEnabled = false;
                        }
                        NavigationParameters AddAcByModeParams = new NavigationParameters();
                        AddAcByModeParams.Add("WPS", isWpsModeEnabled);
                        AddAcByModeParams.Add("IsBuiltInType", IsBuiltInType);

                        // The credentials are saved only after the adapter has answered, so
                        // ReconnectToInternet and the retry constructor use the network that
                        // worked.
                        Constants.SavedAdapterSSID = AdapterSSID;
                        Constants.SavedAdapterPassword = AdapterPassword;
                        // Firmware info is first set to empty, so a null value cannot leave a
                        // previous adapter's firmware in place.
                        Constants.SaveAdapterFirmwareInfo = "";
                        if (deviceConfig.device_firmware != null)
                        {
                            Constants.SaveAdapterFirmwareInfo = deviceConfig.device_firmware;
                        }
                       
                        // Subscriptions are dropped and the shared retry count is reset before
                        // leaving.
                        Dispose();
                        RetryPairingCount = 0;
                        // A retrying caller gets only the message. Otherwise a fresh page pushes
                        // AddAcByModePage with the WPS and IsBuiltInType parameters, while a
                        // constructor-created instance pops back to that page.
                        if (!RetryCalling)
                        {
                            if (NewPage)
                            {
                                await _navigationService.NavigateAsync("AddAcByModePage", AddAcByModeParams);
                            }
                            else
                                Utility.PopNavigationToPage(Navigation, _navigationService, "AddAcByModePage");
                        }
                        else
                        {
                            MessagingCenter.Send(this, "RetryPairingSuccess");
                        }
                    }
                    else
                    {
                        RetryConfirmAsyncPopup(null);
                    }
                }
            }
            else
            {
                RetryConfirmAsyncPopup(null);
            }
        }

        /// <summary>
        /// Sets the network-check flag that Dispose clears. If RetryAdapterPairing is present and
        /// true, pairing starts at once, and whenever the key is present the AP-mode guide popup is
        /// hidden.
        /// </summary>
        void InitializeViewModel(INavigationParameters parameters)
        {
            Constants.ChanageNetworkcheckInAddAcFlow = true;

            if (parameters != null)
            {
                if (parameters.ContainsKey("IsBuiltInType"))
                {
                    // Without this key the value set earlier stays, for example true from the
                    // built-in subclass.
                    IsBuiltInType = (bool)parameters["IsBuiltInType"];
                }
                if (parameters.ContainsKey("RetryAdapterPairing"))
                {
                    if ((bool)parameters["RetryAdapterPairing"])
                        NextCommandClicked();
                    ApModeGuidePageViewModel.HideApGuidePopup();
                }
            }
        }

        /// <summary>
        /// Besides the join messages, this also removes the constructor's permission subscriptions,
        /// so after it runs those messages no longer reach this instance.
        /// </summary>
        void Dispose()
        {
            Constants.ChanageNetworkcheckInAddAcFlow = false;
            MessagingCenter.Unsubscribe<object>(this, "FailedToJoinNetwork");
            MessagingCenter.Unsubscribe<object>(this, "JoinedNetwork");
            MessagingCenter.Unsubscribe<object>(this, "LocationPermissionAllowed");
            MessagingCenter.Unsubscribe<object>(this, "LocationPermissionDenied");
        }

        public void OnResume()
        {
            // Resuming the app after the jump to Wi-Fi settings cancels pairing, the same way
            // OnNavigatedTo does.
            if (NavigatedFromWiFiSettings)
            {
                NavigatedFromWiFiSettings = false;
                CancelCommandClicked();
            }
        }

        public void OnSleep()
        {
            // Nothing needs to be done for this Sleep event
        }
    }
}
