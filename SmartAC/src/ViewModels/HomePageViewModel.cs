/*
 * Drives the home screen. It switches between an air-conditioner list and an Estia list, and hands
 * list loading and navigation events to two child view models that it creates and keeps told of
 * the selected tab. A refresh first fetches the consumer's device counts, which decide whether the
 * tab strip shows and which tab is forced. It then reloads the selected list and starts the
 * message-badge and service-function updates without awaiting them. Arriving on the page
 * subscribes to MQTT send-status messages and leaving unsubscribes, and any send status other than
 * Success reloads the list. The constructor also registers the phone and starts MQTT unless
 * Constants.isRegisteredMobileToIoTHub is already set.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Input;
using Nito.Mvvm;
using Prism.AppModel;
using Prism.Commands;
using Prism.Common;
using Prism.Mvvm;
using Prism.Navigation;
using Rg.Plugins.Popup.Services;
using SmartAC.common;
using SmartAC.Helper;
using SmartAC.Interfaces.LoggingService;
using SmartAC.Models.ACServices;
using SmartAC.Models.MQTTServices;
using SmartAC.Models.ServiceFunctionModels;
using SmartAC.Resx;
using SmartAC.Services.ACServices;
using SmartAC.Services.GroupServices;
using SmartAC.Services.LoggerServices;
using SmartAC.Services.MQTTServices;
using SmartAC.Services.ServiceFunctionServices;
using Plugin.Badge;
using Xamarin.Forms;
using SmartAC.Services.CmsServices;
using SmartAC.Interfaces.AddAcServices;
using static SmartAC.common.Constants;

namespace SmartAC.ViewModels
{
    public class HomePageViewModel : BindableBase, INavigationAware, INavigatedAware, IApplicationLifecycleAware
    {
        /// <summary>
        /// Static, so every instance of this view model shares the same logger.
        /// </summary>
        static ILogger logger = AppCenterLogger.Instance;
        /// <summary>
        /// Static and shared by all instances: OnNavigatedTo sets it to true and OnNavigatedFrom
        /// sets it to false.
        /// </summary>
        public static bool _isHomeScreenActive = true;
        protected INavigationService _navigationService;
        /// <summary>
        /// Starts at "0" and is only replaced once UpdateMessageBadgeText reaches the cloud.
        /// </summary>
        string _messageBadgeText = "0";
        /// <summary>
        /// Starts at zero absolute width, so the service-function column stays collapsed until
        /// CheckToDisplayServiceFunction finds at least one service item.
        /// </summary>
        GridLength _serviceFunctionDisplayWidth = new GridLength(0, GridUnitType.Absolute);
        bool _isServiceFunctionVisible = false;
        /// <summary>
        /// Shared re-entry guard for the energy, messages and services buttons. While one
        /// navigation is being awaited, taps on any of the three are ignored.
        /// </summary>
        bool _canNavigate = true;
        /// <summary>
        /// Used in RegisterMobileDevice. retryCount is incremented after each attempt and checked
        /// with &lt;= 3, so up to four attempts run (counts 0, 1, 2, 3).
        /// </summary>
        const int MAX_RETRY_COUNT = 3;

        public ICommand NavigateToSchedulePageCommand { get; set; }
        public DelegateCommand OpenSettingsPage { get; set; }
        public DelegateCommand NavigateToSettingsPage { get; set; }
        public string MessageBadgeText
        {
            get { return _messageBadgeText; }
            set
            {
                _messageBadgeText = value;
                RaisePropertyChanged(nameof(MessageBadgeText));
            }
        }

        public GridLength ServiceFunctionDisplayWidth
        {
            get { return _serviceFunctionDisplayWidth; }

            set
            {
                _serviceFunctionDisplayWidth = value;
                RaisePropertyChanged(nameof(ServiceFunctionDisplayWidth));
            }
        }

        public bool IsServiceFunctionVisible
        {
            get { return _isServiceFunctionVisible; }

            set
            {
                _isServiceFunctionVisible = value;
                RaisePropertyChanged(nameof(IsServiceFunctionVisible));
            }
        }

        private IList _ribbonOptions;
        private ICommand _acTypeOptionSelectionChangedCommand;
        private bool _isLoading;
        public IList RibbonOptions
        {
            get => _ribbonOptions;
            set => SetProperty(ref _ribbonOptions, value);
        }
        public ICommand ACTypeOptionSelectionChangedCommand
        {
            get => _acTypeOptionSelectionChangedCommand;
            set => SetProperty(ref _acTypeOptionSelectionChangedCommand, value);
        }

        /// <summary>
        /// Reads the id from App.Current.Properties. When the key is missing, TryGetValue yields
        /// null and the property returns null. When the stored value is not a string, the cast
        /// throws, the exception is logged, and string.Empty is returned.
        /// </summary>
        private protected string ConsumerID
        {
            get
            {
                var value = string.Empty;

                try
                {
                    App.Current.Properties.TryGetValue("ConsumerID", out object id);
                    value = (string)id;
                }
                catch (Exception e)
                {
                    Utility.HandleExceptionWithoutAlert(e);
                };

                return value;
            }
        }

        public bool IsLoading
        {
            get => _isLoading;

            set
            {
                _isLoading = value;
                RaisePropertyChanged(nameof(IsLoading));
            }
        }

        private double _tabViewHeight;
        public double TabViewHeight
        {
            get => _tabViewHeight;
            set
            {
                _tabViewHeight = value;
                RaisePropertyChanged(nameof(TabViewHeight));
            }
        }

        /// <summary>
        /// Never set in the constructor, so both child view models first receive the enum's default
        /// value. GetConsumerACMappingCount or TabChangedCommand may change it later.
        /// </summary>
        protected ACTypeTabEnum SelectedACTypeTab { get; set; }

        public DelegateCommand EnergyMonitoringBtnCommand { get; set; }
        public DelegateCommand ServicesBtnCommand { get; set; }
        public DelegateCommand MessagesBtnCommand { get; set; }
        public DelegateCommand OnHomeTitleViewTapped { get; set; }

        public HomePageACListViewModel ACListViewModel { get; set; }
        public HomePageEstiaListViewModel EstiaListViewModel { get; set; }

        /// <summary>
        /// Builds the two child list view models and passes this instance to them. It pushes the
        /// current tab to both, starts one-time device registration without awaiting it, wires the
        /// commands and builds the ribbon labels. Any exception is logged without an alert, so a
        /// partly built instance can remain.
        /// </summary>
        public HomePageViewModel(INavigationService navigationService, GroupServices groupServices)
        {
            try
            {
                Constants.ChanageNetworkcheckInAddAcFlow = false;
                _navigationService = navigationService;

                ACListViewModel = new HomePageACListViewModel(_navigationService, groupServices, this);
                ACListViewModel.SetSelectedACTypeTab(SelectedACTypeTab);
                EstiaListViewModel = new HomePageEstiaListViewModel(_navigationService, this);
                EstiaListViewModel.SetSelectedACTypeTab(SelectedACTypeTab);

                IsDemoMode = false;
                LoginStatus = true;

                RegisterMobileDevice();

                NavigateToSchedulePageCommand = new AsyncCommand(GoToSchedulerpage);
                OpenSettingsPage = new DelegateCommand(GoToSettingsPage);
                EnergyMonitoringBtnCommand = new DelegateCommand(GoToEnergyMonitoringPage);
                ServicesBtnCommand = new DelegateCommand(GoToServicesPage);
                MessagesBtnCommand = new DelegateCommand(GoToMessagesPage);
                OnHomeTitleViewTapped = new DelegateCommand(RefreshHomePage);
                // The selection parameter is cast to int and then to ACTypeTabEnum in
                // TabChangedCommand, so the ribbon has to pass a boxed int.
                ACTypeOptionSelectionChangedCommand = new DelegateCommand<object>(TabChangedCommand);

                // One label per enum value, in the order Enum.GetValues returns them, with
                // underscores replaced by spaces: AIR_CONDITIONER becomes "AIR CONDITIONER".
                List<string> fontList = new List<string>();
                foreach (var fontType in Enum.GetValues(typeof(ACTypeTabEnum)))
                {
                    fontList.Add(fontType.ToString().Replace("_", " "));
                }

                RibbonOptions = fontList;
            }
            catch (Exception ex)
            {
                Utility.HandleExceptionWithoutAlert(ex);
            }
        }

        /// <summary>
        /// Falls back to Constants.consumerId only when ConsumerID is null; an empty string is sent
        /// as is. On an unsuccessful response nothing changes. On success the counts pick the tab
        /// strip height and, when only one kind of device exists, force the tab. Both children then
        /// receive the counts and the tab.
        /// </summary>
        public async Task GetConsumerACMappingCount()
        {
            var solvimexACRequest = new SolvimexACRequest();
            if (ConsumerID != null)
                solvimexACRequest.consumerId = ConsumerID;
            else
                solvimexACRequest.consumerId = Constants.consumerId;

            var responseData = await ACServiceManager.Instance.GetConsumerACMappingCount(solvimexACRequest);
            if (responseData.IsSuccess)
            {
                // No devices at all hides the tab strip (height 0) and forces the air-conditioner
                // tab. For example, TotalCount 0 falls into this branch whatever the other two
                // counts are.
                if (responseData.ResObj.TotalCount == 0)
                {
                    TabViewHeight = 0;
                    SelectedACTypeTab = ACTypeTabEnum.AIR_CONDITIONER;
                }
                else
               if (responseData.ResObj.TotalAC == 0)
                {
                    TabViewHeight = 0;
                    SelectedACTypeTab = ACTypeTabEnum.ESTIA;
                }
                else
               if (responseData.ResObj.TotalEstia == 0)
                {
                    TabViewHeight = 0;
                    SelectedACTypeTab = ACTypeTabEnum.AIR_CONDITIONER;
                }
                else
                    TabViewHeight = 56;

                ACListViewModel.ConsumerACCount = responseData.ResObj;
                EstiaListViewModel.ConsumerACCount = responseData.ResObj;
                ACListViewModel.SetSelectedACTypeTab(SelectedACTypeTab);
                EstiaListViewModel.SetSelectedACTypeTab(SelectedACTypeTab);

            }
        }

        /// <summary>
        /// Does nothing when the same tab is chosen again. Otherwise it updates both children,
        /// clears IsLoading and reloads the list without awaiting it. RefreshACList may set
        /// IsLoading back to true on the main thread if the new list is empty. A parameter that is
        /// not a boxed int throws, and the catch logs it.
        /// </summary>
        private void TabChangedCommand(object obj)
        {
            try
            {
                var selectedTab = (ACTypeTabEnum)(int)obj;
                if (SelectedACTypeTab != selectedTab)
                {
                    SelectedACTypeTab = selectedTab;
                    ACListViewModel.SetSelectedACTypeTab(SelectedACTypeTab);
                    EstiaListViewModel.SetSelectedACTypeTab(SelectedACTypeTab);
                    IsLoading = false;
                    RefreshACList();
                }
            }
            catch (Exception e)
            {
                Utility.HandleExceptionWithoutAlert(e);
            }
        }

        /// <summary>
        /// async void, so callers cannot await it and exceptions are handled only by the catch
        /// below. The counts are awaited first because they can change SelectedACTypeTab, which
        /// RefreshACList reads. The badge and service-function tasks are not awaited and catch
        /// their own exceptions.
        /// </summary>
        protected virtual async void RefreshHomePage()
        {
            try
            {
                // The full-screen spinner appears and both lists are hidden only when neither list
                // has any items. When a list already has items, it stays visible during the
                // refresh.
                if ((ACListViewModel?.ACList?.Count == 0 || ACListViewModel?.ACList?.Count == null) && (EstiaListViewModel?.EstiaListItems?.Count == 0 || EstiaListViewModel?.EstiaListItems == null))
                {
                    IsLoading = true;
                    ACListViewModel.IsListVisible = false;
                    EstiaListViewModel.IsListVisible = false;
                }
                await GetConsumerACMappingCount();
                RefreshACList();
                UpdateMessageBadgeText();
                CheckToDisplayServiceFunction();
            }
            catch (Exception e)
            {
                if (!string.IsNullOrEmpty(e.Message))
                {
                    // On a token-expired message, only the first occurrence switches to the login
                    // page, because App.IsTokenExpired is set before InitializeLoginPage. Any
                    // later message, and every other non-empty message, only raises an alert.
                    if (e.Message.Contains(AppResources.TokenExpired) && !App.IsTokenExpired)
                    {
                        BasePageModel.ShowAlert(e.Message);
                        App.IsTokenExpired = true;
                        ((App)App.Current).InitializeLoginPage();
                    }
                    else
                    {
                        BasePageModel.ShowAlert(e.Message);
                    }
                }
            }
        }

        /// <summary>
        /// Returns at once if registration already happened. Offline, it shows an alert and leaves
        /// the flag unset, so a later construction tries again. Online, the registration loop runs
        /// on a worker thread.
        /// </summary>
        protected virtual async void RegisterMobileDevice()
        {
            try
            {
                if (Constants.isRegisteredMobileToIoTHub)
                {
                    return;
                }
                if (Utility.IsNetworkAvilable())
                {
                    var respObj = new ACDeviceServices();
                    await Task.Run(async () =>
                    {
                        // status starts true and changes only when registration succeeds and MQTT
                        // initialisation runs. The loop therefore repeats only after MQTT
                        // initialisation returns false, up to MAX_RETRY_COUNT + 1 attempts.
                        var status = true;
                        Models.ACServices.RegisterMobileDeviceModel.RegisterMobileDeviceRespObj mobileResp = null;
                        int retryCount = 0;
                        do
                        {
                            mobileResp = await respObj.RegisterMobileDevice();

                            if (mobileResp != null)
                                if (mobileResp.IsSuccess)
                                {

                                    status = await InitalizeMQTTService(true);
                                }

                            retryCount++;
                        } while (!status && retryCount <= MAX_RETRY_COUNT);


                        // Set once the loop ends, so later calls return at the first check.
                        Constants.isRegisteredMobileToIoTHub = true;
                        return;
                    });
                    return;
                }
                BasePageModel.ShowAlert(AppResources.DeviceisofflinePleasecheckinternetconnectivity);
            }
            catch (Exception ex)
            {
                if (!string.IsNullOrEmpty(ex.Message))
                {
                    if (ex.Message.Contains(AppResources.TokenExpired) && !App.IsTokenExpired)
                    {
                        BasePageModel.ShowAlert(ex.Message);
                        App.IsTokenExpired = true;
                        ((App)App.Current).InitializeLoginPage();
                    }
                    else
                    {
                        BasePageModel.ShowAlert(ex.Message);
                    }
                }

            }
        }

        /// <summary>
        /// Online, the AC tab goes straight to SchedulerPage. Any other tab needs EstiaListItems
        /// with more than one entry, which is passed on to SchedulerEstiaPage; a list with exactly
        /// one entry gets the add-an-Estia alert.
        /// </summary>
        protected virtual async Task GoToSchedulerpage()
        {
            if (Utility.IsNetworkAvilable())
            {
                if (SelectedACTypeTab == ACTypeTabEnum.AIR_CONDITIONER)
                    await _navigationService.NavigateAsync("SchedulerPage");
                else if (EstiaListViewModel.EstiaListItems != null && EstiaListViewModel.EstiaListItems.Count > 1)
                {
                    var parameters = new NavigationParameters()
                {
                    {"EstiaListItems",  EstiaListViewModel.EstiaListItems},
                };
                    await _navigationService.NavigateAsync("SchedulerEstiaPage", parameters);
                }
                else
                    Utility.ShowAlertMessageAysnc(AppResources.Alert, AppResources.PleasetrytoaddatleastoneEstia);
            }
            else
            {
                Utility.ShowAlertMessageAysnc(AppResources.Alert, AppResources.DeviceisofflinePleasecheckinternetconnectivity);
            }
        }

        /// <summary>
        /// Passes the consumer's TotalCount as "ACListCount", or 0 when the counts have not been
        /// fetched yet. The navigation is started without being awaited.
        /// </summary>
        protected void GoToSettingsPage()
        {
            if (Utility.IsNetworkAvilable())
            {
                Constants._isSettingFromHomeAndroid = true;
                var parameters = new NavigationParameters();
                var acListCount = 0;
                if (ACListViewModel?.ConsumerACCount != null)
                {
                    acListCount = ACListViewModel.ConsumerACCount.TotalCount;
                }
                parameters.Add("ACListCount", acListCount);

                _navigationService.NavigateAsync("SettingsPage", parameters);
            }
            else
            {
                Utility.ShowAlertMessageAysnc(AppResources.Alert, AppResources.DeviceisofflinePleasecheckinternetconnectivity);
            }
        }

        /// <summary>
        /// The _canNavigate flag is cleared before the await and restored afterwards, so a double
        /// tap triggers only one navigation. On the AC tab the group list must contain at least one
        /// entry that is not a group header. On the Estia tab it needs at least one group header
        /// that is not the "all" group. Any other tab value does nothing.
        /// </summary>
        private async void GoToEnergyMonitoringPage()
        {
            if (_canNavigate)
            {
                _canNavigate = false;
                if (Utility.IsNetworkAvilable())
                {
                    if (SelectedACTypeTab == ACTypeTabEnum.AIR_CONDITIONER)
                    {
                        if (ACListViewModel.AcGroupList != null)
                        {
                            var parameters = new NavigationParameters()
                            {
                                { "AcGroupList", ACListViewModel.AcGroupList },
                                { "SelectedACTypeTab", SelectedACTypeTab }
                            };
                            if (ACListViewModel.AcGroupList.Where(ac => !ac.IsGroupHeader).Any())
                                await _navigationService.NavigateAsync("EnergyMonitoringPage", parameters);
                            else
                                Utility.ShowAlertMessageAysnc(AppResources.Alert, AppResources.NoAcUndergroup);
                        }
                        else
                            Utility.ShowAlertMessageAysnc(AppResources.Alert, AppResources.PleasetrytoaddatleastoneAC);
                    }
                    else if (SelectedACTypeTab == ACTypeTabEnum.ESTIA)
                    {
                        if (EstiaListViewModel.EstiaListItems != null)
                        {
                            var parameters = new NavigationParameters()
                            {
                                { "EstiaListItems", EstiaListViewModel.EstiaListItems },
                                { "SelectedACTypeTab", SelectedACTypeTab }
                            };
                            if (EstiaListViewModel.EstiaListItems.Where(ac => ac.IsGroupHeader && !ac.IsGroupAll).Any())
                                await _navigationService.NavigateAsync("EnergyMonitoringPage", parameters);
                            else
                                Utility.ShowAlertMessageAysnc(AppResources.Alert, AppResources.PleasetrytoaddatleastoneEstia);
                        }
                        else
                            Utility.ShowAlertMessageAysnc(AppResources.Alert, AppResources.PleasetrytoaddatleastoneEstia);
                    }
                }
                else
                {
                    Utility.ShowAlertMessageAysnc(AppResources.Alert, AppResources.DeviceisofflinePleasecheckinternetconnectivity);
                }
                _canNavigate = true;
            }
        }

        private async void GoToMessagesPage()
        {
            if (_canNavigate)
            {
                _canNavigate = false;
                if (Utility.IsNetworkAvilable())
                {
                    await _navigationService.NavigateAsync("MessagesPage");
                }
                else
                {
                    Utility.ShowAlertMessageAysnc(AppResources.Alert, AppResources.DeviceisofflinePleasecheckinternetconnectivity);
                }
                _canNavigate = true;
            }
        }

        private async void GoToServicesPage()
        {
            if (_canNavigate)
            {
                _canNavigate = false;
                if (Utility.IsNetworkAvilable())
                {
                    await _navigationService.NavigateAsync("ServiceFunctionPage");
                }
                else
                {
                    Utility.ShowAlertMessageAysnc(AppResources.Alert, AppResources.DeviceisofflinePleasecheckinternetconnectivity);
                }
                _canNavigate = true;
            }
        }

        /// <summary>
        /// Returns false when the MQTT manager throws, and hides the progress bar on the main
        /// thread. Because of this, RegisterMobileDevice treats a thrown exception as a failed
        /// attempt and may retry.
        /// </summary>
        async Task<bool> InitalizeMQTTService(bool isForce = false)
        {
            var status = false;
            try
            {
                status = await MQTTServicesManager.Instance.InitalizeMQTTService(isForce);
            }
            catch (Exception e)
            {
                Utility.HandleExceptionWithoutAlert(e);
                Device.BeginInvokeOnMainThread(() => { BasePageModel.HideProgressbar(); });
            }

            return status;
        }

        /// <summary>
        /// Returns the worker task so that callers can await it, though RefreshHomePage,
        /// TabChangedCommand and OnMQTTSendCommand do not. The spinner is turned on only when the
        /// selected list is null or empty. The posts to the main thread run in the order they were
        /// queued, so the final IsLoading = false comes after the earlier visibility post.
        /// </summary>
        public virtual Task RefreshACList()
        {
            // Runs on a worker thread. Changes to the visibility flags and the final
            // IsLoading = false are posted to the main thread.
            return Task.Run(async () =>
            {
                if (SelectedACTypeTab == ACTypeTabEnum.AIR_CONDITIONER)
                {
                    Device.BeginInvokeOnMainThread(() =>
                    {
                        if (ACListViewModel?.ACList?.Count == 0 || ACListViewModel?.ACList == null)
                            IsLoading = true;

                        ACListViewModel.IsListVisible = true;
                        EstiaListViewModel.IsListVisible = false;
                    });
                    await ACListViewModel.RefreshACList();
                }
                else
                {
                    Device.BeginInvokeOnMainThread(() =>
                    {
                        if (EstiaListViewModel?.EstiaListItems == null || EstiaListViewModel.EstiaListItems.Count == 0)
                            IsLoading = true;

                        ACListViewModel.IsListVisible = false;
                        EstiaListViewModel.IsListVisible = true;
                    });
                    await EstiaListViewModel.RefreshACList();
                }

                Device.BeginInvokeOnMainThread(() => IsLoading = false);

                return;
            });
        }

        /// <summary>
        /// Applies the same visibility rule as RefreshACList, synchronously and without reloading:
        /// the AC tab shows the AC list, and every other tab shows the Estia list.
        /// </summary>
        public void EnsureListItemDisplayVisibility()
        {
            if (SelectedACTypeTab == ACTypeTabEnum.AIR_CONDITIONER)
            {
                ACListViewModel.IsListVisible = true;
                EstiaListViewModel.IsListVisible = false;
            }
            else
            {
                ACListViewModel.IsListVisible = false;
                EstiaListViewModel.IsListVisible = true;
            }
        }

        #region INavigationAware Implementation

        /// <summary>
        /// The Unsubscribe pairs with the Subscribe in OnNavigatedTo, so each visit leaves one
        /// handler registered. Pending service-item and CMS requests are cancelled, and only the
        /// child for the selected tab receives the event.
        /// </summary>
        public void OnNavigatedFrom(INavigationParameters parameters)
        {
            _isHomeScreenActive = false;
            MessagingCenter.Unsubscribe<MQTTServices, MQTTSendCommandStatusModel>(this, "MQTTSendCommandStatus");
            ServiceFunctionManager.Instance.CancelRequestTask();
            CmsServiceManager.Instance.CancelRequestTask();

            if (SelectedACTypeTab == ACTypeTabEnum.AIR_CONDITIONER)
                ACListViewModel.OnNavigatedFrom(parameters);
            else
                EstiaListViewModel.OnNavigatedFrom(parameters);
        }
        public void OnNavigatedTo(INavigationParameters parameters)
        {
            // Reconnects only after registration has completed. Otherwise the MQTT start is left
            // to RegisterMobileDevice.
            if (Constants.isRegisteredMobileToIoTHub)
            {
                MQTTServicesManager.Instance.CheckToReconnectMQTT();
            }

            _isHomeScreenActive = true;

            // When both saved adapter values differ from the reset string, that adapter is
            // removed, and both values are set back to the reset string so the removal happens
            // once. Otherwise the fixed adapter credentials are removed at most once, tracked by
            // App.IsRemoveAdapterWhenBootUp.
            if (!string.Equals(Constants.SavedAdapterSSID, "AAAAAAAA") && !string.Equals(Constants.SavedAdapterPassword, "AAAAAAAA"))
            {
                DependencyService.Get<IRemoveAdapter>().RemoveAdapter(Constants.SavedAdapterSSID, Constants.SavedAdapterPassword);

                Constants.SavedAdapterSSID = "AAAAAAAA";
                Constants.SavedAdapterPassword = "AAAAAAAA";
            }
            else if (!App.IsRemoveAdapterWhenBootUp)
            {
                DependencyService.Get<IRemoveAdapter>().RemoveAdapter(Constants.ADAPTER_FIXED_SSID, Constants.ADAPTER_FIXED_PASSWORD);

                App.IsRemoveAdapterWhenBootUp = true;
            }

            Constants.ChanageNetworkcheckInAddAcFlow = false;
            Constants.isACAdditioninProgress = false;

            MessagingCenter.Subscribe<MQTTServices, MQTTSendCommandStatusModel>(this, "MQTTSendCommandStatus", OnMQTTSendCommand);

            // Skips the MQTT start and the refresh when the navigation carries
            // "AddAcWifiConnectionNotePopupPage" or any popup is open. The child's OnNavigatedTo
            // below still runs either way.
            if (!parameters.ContainsKey("AddAcWifiConnectionNotePopupPage") && PopupNavigation.Instance.PopupStack.Count == 0)
            {
                if (Constants.isRegisteredMobileToIoTHub)
                {
                    // Not awaited; InitalizeMQTTService catches its own exceptions and returns
                    // false.
                    InitalizeMQTTService();
                }

                RefreshHomePage();
            }

            if (SelectedACTypeTab == ACTypeTabEnum.AIR_CONDITIONER)
                ACListViewModel.OnNavigatedTo(parameters);
            else
                EstiaListViewModel.OnNavigatedTo(parameters);
        }

        /// <summary>
        /// When the cloud cannot be reached, the column keeps its previous state. Otherwise
        /// App.AppBrandName selects which brand constant is sent: the first constant when the name
        /// matches the AppBranding value compared, and the second for any other name. For example,
        /// three returned items give a 1-star column that is shown. An empty list or a failed
        /// response collapses it to zero absolute width and hides it.
        /// </summary>
        async private Task CheckToDisplayServiceFunction()
        {
            try
            {
                if (await Utility.IsCloudReachable())
                {
                    var brand = Constants.Solvimex;
                    if (App.AppBrandName == AppBranding.SOLVIMEX.ToString())
                    {
                        brand = Constants.Solvimex;
                    }
                    else
                    {
                        brand = Constants.Carrier;
                    }

                    ServiceItemsResponse serviceItemsResponse = await ServiceFunctionManager.Instance.GetServiceItems(Constants.countryId, brand.ToString());

                    if (serviceItemsResponse.IsSuccess)
                    {
                        if (serviceItemsResponse.ServiceItems.Count > 0)
                        {
                            ServiceFunctionDisplayWidth = new GridLength(1, GridUnitType.Star);

                            IsServiceFunctionVisible = true;
                        }
                        else
                        {
                            ServiceFunctionDisplayWidth = new GridLength(0, GridUnitType.Absolute);
                            IsServiceFunctionVisible = false;
                        }
                    }
                    else
                    {
                        ServiceFunctionDisplayWidth = new GridLength(0, GridUnitType.Absolute);
                        IsServiceFunctionVisible = false;
                    }
                }
            }
            catch (Exception e)
            {
                Utility.HandleExceptionWithoutAlert(e);
            }
        }

        /// <summary>
        /// Does nothing while the cloud is unreachable. The brand is chosen the same way as in
        /// CheckToDisplayServiceFunction. The count from GetCmsItems then replaces the local count
        /// in the text and also sets the app icon badge through CrossBadge.
        /// </summary>
        async private Task UpdateMessageBadgeText()
        {
            try
            {
                if (await Utility.IsCloudReachable())
                {
                    //render the badge immediately from local db then invoke api to get unread cms items
                    var count = await App.CmsDatabase.CountUnreadItemsAsync();
                    MessageBadgeText = count.ToString();

                    var brand = Constants.Solvimex;
                    if (App.AppBrandName == AppBranding.SOLVIMEX.ToString())
                    {
                        brand = Constants.Solvimex;
                    }
                    else
                    {
                        brand = Constants.Carrier;
                    }
                    count = await CmsServiceManager.Instance.GetCmsItems(Constants.countryId, brand.ToString());
                    MessageBadgeText = count.ToString();
                    CrossBadge.Current.SetBadge(count);
                }
            }
            catch (Exception e)
            {
                Utility.HandleExceptionWithoutAlert(e);
            }
        }

        /// <summary>
        /// Every status other than Success triggers a reload of the selected list, without awaiting
        /// it. A Success status leaves the list as it is.
        /// </summary>
        void OnMQTTSendCommand(MQTTServices arg1, MQTTSendCommandStatusModel commandStatus)
        {
            if (!commandStatus.sendCommandStatus.Equals(MqttSendCommandStatus.Success))
                RefreshACList();
        }

        /// <summary>
        /// Coming back to the foreground runs the same refresh as tapping the home title.
        /// </summary>
        public void OnResume()
        {
            RefreshHomePage();
        }

        public void OnSleep()
        {
        }

        #endregion
    }
}
