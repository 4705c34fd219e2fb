/*
 * Backs the settings screen. The constructor loads the consumer's time zones from the server
 * unless the app is in demo mode, shows the app version, subscribes to several MessagingCenter
 * messages and builds the commands. Most commands first check demo mode, where they only show an
 * alert, and then navigate to a sub-page. Some also check the network, and the add-adapter flow
 * checks Wi-Fi. Each time the page appears, OnNavigatedTo reads the AC count and refreshes the
 * On/Off, time zone and language texts from Constants. Leaving the page reapplies the app locale,
 * and Dispose drops the message subscriptions.
 */
using Acr.UserDialogs;
using Prism.Commands;
using Prism.Mvvm;
using Prism.Navigation;
using SmartAC.common;
using SmartAC.Helper;
using SmartAC.Interfaces.AddAcServices;
using SmartAC.Interfaces.LocalizationService;
using SmartAC.Interfaces.UserServices;
using SmartAC.Models;
using SmartAC.Models.ACServices;
using SmartAC.Models.Userservices;
using SmartAC.Resx;
using SmartAC.Services.ACServices;
using SmartAC.Services.UserServices;
using SmartAC.Views;
using System;
using System.Linq;
using System.Collections.ObjectModel;
using System.Windows.Input;
using Xamarin.Forms;


namespace SmartAC.ViewModels
{
    public class SettingsPageViewModel : BindableBase, INavigationAware, INavigatedAware, IDisposable
    {
        #region Members

        INavigationService _navigationServices;
        SmartAC.Services.MQTTServices.MQTTServices _mQTTServices;
        private ObservableCollection<TimeZoneServices.TimeZoneModel> _timeZoneList = new ObservableCollection<TimeZoneServices.TimeZoneModel>();
        /// <summary>
        /// Set only by OnNavigatedTo from the "ACListCount" navigation parameter and compared with
        /// Constants.MaxAcCount when adding an adapter; it stays 0 if the page was opened without
        /// that parameter, so the limit check then never blocks.
        /// </summary>
        private int acCount;

        /// <summary>
        /// Starts as the raw Constants.checkStatus value; OnNavigatedTo replaces it with the
        /// localized On or Off text before the page is shown.
        /// </summary>
        private String _childLockStatusOnOff = Constants.checkStatus;
        private String _timeZoneSelected;
        private String _localizationStatus = Constants.LanguageSelectionStatus;

        private TimeZoneServices.TimeZoneModel _selectedTimeZone;
        private String _confirmationPopupStatus;
        private String _versionNumber;
        private ImageSource imgSource;

        private ObservableCollection<SettingsModel> _listofSettings = new ObservableCollection<SettingsModel>();
        public ObservableCollection<SettingsModel> settingslst = new ObservableCollection<SettingsModel>();
        #endregion

        #region Public Properties

        /// <summary>
        /// This is the Delegatecommand for child  lock button.
        /// </summary>

        public DelegateCommand ChildLockCommand { get; set; }
        /// <summary>
        /// This is the Delegatecommand for Localization button.
        /// </summary>
        public DelegateCommand LanguagesCommand { get; set; }

        /// <summary>
        /// This is the DelegateCommand for open license Agreement Page
        /// </summary>
        public DelegateCommand OpenLicenseAgreementPageCommand { get; set; }

        /// <summary>
        /// This is the DelegateCommand for open change password Page
        /// </summary>
        public DelegateCommand OpenChangePasswordPageCommand { get; set; }


        /// <summary>
        /// This is the DelegateCommand for open confirmation popup Page
        /// </summary>
        public DelegateCommand confirmationPopUpCommand { get; set; }
        /// <summary>
        /// Delegate command for Open Add AC Page.
        /// </summary>
        public DelegateCommand AddAdapter { get; set; }
        /// <summary>
        /// Delegate command that has the page open the adapter pop-up (point the adapter at a router).
        /// </summary>
        public DelegateCommand ConfigureAdapter { get; set; }
        /// <summary>
        /// Delegate command for Open Update Firmware Page.
        /// </summary>
        public DelegateCommand UpdateFirmwareTapped { get; set; }
        /// <summary>
        /// Delegate Command for Home page item selection.
        /// </summary>
        public DelegateCommand GoBackToHomePage { get; set; }

        /// <summary>
        /// This is the ICommand for setting item selection.
        /// </summary>
        public ICommand SettingsSelected { get; set; }

        /// <summary>
        /// This is the Delegatecommand for open User information page
        /// </summary>
        public DelegateCommand OpenUserInfoPageTapped { get; set; }

        /// <summary>
        /// This is the Delegatecommand for open setDate and time page
        /// </summary>
        public DelegateCommand DateandTimePageTapped { get; set; }

        /// <summary>
        /// This is the Delegatecommand for open scan page
        /// </summary>
        public DelegateCommand OpenScanPagePageCommand { get; set; }

        /// <summary>
        /// Gets and sets the TimeZone to be selected
        /// </summary>
        public String TimeZoneSelected
        {
            get
            {
                return _timeZoneSelected;
            }
            set
            {
                _timeZoneSelected = value;
                RaisePropertyChanged("TimeZoneSelected");
            }
        }

        /// <summary>
        /// Gets and sets the selected time zone.
        /// </summary>
        public TimeZoneServices.TimeZoneModel SelectedTimeZone
        {
            get
            {
                return _selectedTimeZone;
            }
            set
            {
                _selectedTimeZone = value;
                RaisePropertyChanged("SelectedTimeZone");
            }
        }

        /// <summary>
        /// Gets and sets the list of time zones.
        /// </summary>
        public ObservableCollection<TimeZoneServices.TimeZoneModel> TimeZoneList
        {
            get
            {
                return _timeZoneList;
            }
            set
            {
                _timeZoneList = value;
                RaisePropertyChanged("TimeZoneList");
            }
        }

        public String ChildLockStatusOnOff
        {
            get
            {
                return _childLockStatusOnOff;
            }
            set
            {
                _childLockStatusOnOff = value;
                RaisePropertyChanged("ChildLockStatusOnOff");
            }
        }

        /// <summary>
        /// Gets and sets the Confirmation pop up status.
        /// </summary>
        public string ConfirmationPopupStatus
        {
            get
            {
                return _confirmationPopupStatus;
            }
            set
            {
                _confirmationPopupStatus = value;
                RaisePropertyChanged("ConfirmationPopupStatus");
            }
        }
        /// <summary>
        /// Gets and sets the Projectverion.
        /// </summary>
        public String VersionNumber
        {
            get
            {
                return _versionNumber;
            }
            set
            {
                _versionNumber = value;
                RaisePropertyChanged("VersionNumber");
            }
        }

        /// <summary>
        /// Gets and sets the LocalizationStatus.
        /// </summary>
        public String LocalizationStatus
        {
            get
            {
                // The getter ignores whatever the setter stored and looks up the culture name for
                // Constants.LanguageSelectionStatus on every read; the setter matters only because
                // it raises the change notification that makes bindings read the getter again.
                _localizationStatus = Utility.GetLanguageCultureInfo(Constants.LanguageSelectionStatus).CultureName;
                return _localizationStatus;
            }
            set
            {
                _localizationStatus = value;
                RaisePropertyChanged("LocalizationStatus");
            }
        }
        public ImageSource ImgSource
        {
            get { return imgSource; }
            set
            {
                imgSource = value;
                RaisePropertyChanged("ImgSource");
            }
        }
        public ObservableCollection<SettingsModel> ListOfSettings
        {
            get
            {
                return _listofSettings;
            }
            set
            {
                _listofSettings = value;
                RaisePropertyChanged("ListOfSettings");
            }
        }


        public ObservableCollection<SettingsModel> ListSettings
        {
            get
            {
                return settingslst;
            }
            set
            {
                settingslst = value;
                RaisePropertyChanged("ListSettings");
            }
        }

        #endregion

        #region Constructor
        public SettingsPageViewModel(INavigationService navigationService)
        {
            _navigationServices = navigationService;
            // The handler unsubscribes itself before navigating, so each instance reacts to the
            // back-button message at most once; Dispose removes it as well in case it never fired.
            MessagingCenter.Subscribe<SettingsPage>(this, "SettingPageBackButtonPressed", OnHardwareBackButtonPressed);
            Preferences.ConfirmationPopUpStatus();
            GoBackToHomePage = new DelegateCommand(GoToHomePage);
            // Placeholder text until GetTimeZone finds the selected zone; OnNavigatedTo later
            // overwrites it with Constants.timeZoneDisplayName.
            TimeZoneSelected = AppResources.TimeZoneMessage;
            // Android shows the version number, every other platform shows the build number in the
            // same field.
            if (Device.RuntimePlatform.Equals("Android"))
            {
                VersionNumber = DependencyService.Get<IAppVersionAndBuild>().GetVersionNumber();
            }
            else
            {
                VersionNumber = DependencyService.Get<IAppVersionAndBuild>().GetBuildNumber();
            }
            // In demo mode there is no server call, so TimeZoneList stays empty and the time zone
            // text stays at the placeholder.
            if (!Constants.IsDemoMode)
            {
                // GetTimeZone is async void and is not awaited, so the constructor goes on
                // building commands while the request is still running and its results arrive
                // later through the bound properties.
                GetTimeZone();
            }
            if (Constants.Status_ConfirmationPopUp)
            {
                ConfirmationPopupStatus = AppResources.On;
            }
            else
            {
                ConfirmationPopupStatus = AppResources.Off;
            }

            // Registers the "NullKeyID" and "GoToHomePage" subscriptions; they live until Dispose
            // is called.
            UpdateUI();
            AddAdapter = new DelegateCommand(OpenAddAdapterPage);
            // The message is sent with this view model as sender, so only subscribers registered
            // for SettingsPageViewModel as the sender type receive "AddAdapterPopUP".
            ConfigureAdapter = new DelegateCommand(() => MessagingCenter.Send(this, "AddAdapterPopUP"));
            OpenUserInfoPageTapped = new DelegateCommand(GoToUserInformationPage);

            DateandTimePageTapped = new DelegateCommand(GoToDateandTimePage);
            // These two assignments are repeated in OnNavigatedTo, which turns the child lock
            // value into localized On/Off text.
            ChildLockStatusOnOff = Constants.checkStatus;
            LocalizationStatus = Constants.LanguageSelectionStatus;

            ChildLockCommand = new DelegateCommand(ChildlockLogin);
            LanguagesCommand = new DelegateCommand(LanguagesSelectionEvent);

            OpenLicenseAgreementPageCommand = new DelegateCommand(OpenLicenseAgreementPage);
            confirmationPopUpCommand = new DelegateCommand(confirmationPopUpCheck);
            OpenChangePasswordPageCommand = new DelegateCommand(OpenChangePasswordPage);

        }
        #endregion

        #region Private Methods
        /// <summary>
        ///  method to fetch  time zones from API
        /// </summary>

        public async void GetTimeZone()
        {
            // Every branch of the try and catch below hides this progress bar again, so a new
            // branch must do the same or the spinner stays up.
            BasePageModel.ShowProgressbar(AppResources.LoadingDots);
            SettingsServices _settingServices = new SettingsServices();
            _settingServices.Initialize();
            object obj;
            // If the key is missing, obj stays null and Convert.ToString turns it into an empty
            // string, which is still sent as the consumer ID.
            Application.Current.Properties.TryGetValue("ConsumerMasterID", out obj);
            try
            {
                var result = await _settingServices.GetConsumerSetting(Convert.ToString(obj));
                if (result.IsSuccess)
                {
                    if (result.ResObj != null && result.ResObj.TimeZoneDetails != null)
                    {
                        // Zones are appended to the existing observable collection one by one
                        // without clearing it first; the constructor is the only caller here, so
                        // each instance fills it once.
                        foreach (TimeZoneServices.TimeZoneModel timeZone in result.ResObj.TimeZoneDetails)
                        {
                            TimeZoneList.Add(timeZone);
                        }
                        // FirstOrDefault returns null when no zone has IsSelected set; the shown
                        // time zone text is then left as it was.
                        SelectedTimeZone = TimeZoneList.Where(x => Convert.ToBoolean(x.IsSelected)).FirstOrDefault();
                        if (SelectedTimeZone != null)
                        {
                            TimeZoneSelected = SelectedTimeZone.DisplayName;
                            // Stored in Constants so that OnNavigatedTo can restore the same text
                            // each time the page appears again.
                            Constants.timeZoneDisplayName = TimeZoneSelected;
                        }
                        BasePageModel.HideProgressbar();
                    }
                    else
                    {
                        BasePageModel.HideProgressbar();
                    }
                }
                else
                {
                    BasePageModel.HideProgressbar();
                    // The alert is not awaited; the method ends while the dialog is still open.
                    Utility.ShowAlertMessageAysnc(AppResources.Alert, AppResources.TimezonFetchError);
                }
            }
            catch (Exception e)
            {
                Utility.HandleExceptionWithoutAlert(e);
                BasePageModel.HideProgressbar();
                Utility.ShowAlertMessageAysnc(AppResources.Alert, AppResources.TimezonFetchError);
            }
        }

        ///Open License Ageement Page.
        private void OpenLicenseAgreementPage()
        {
            // Demo mode blocks this page with an alert and returns before any navigation, the same
            // pattern as the other navigation commands.
            if (Constants.IsDemoMode)
            {
                BasePageModel.ShowAlert(AppResources.DemoAlertError);
                return;
            }
            _navigationServices.NavigateAsync("LicenseAgreementPage");

        }

        /// <summary>
        /// Open Change Password Page.
        /// </summary>
        private void OpenChangePasswordPage()
        {
            if (Constants.IsDemoMode)
            {
                {
                    BasePageModel.ShowAlert(AppResources.DemoAlertError);
                    return;
                }
            }
            _navigationServices.NavigateAsync("ChangePasswordPage");
        }
        
        ///opens a Page for Localization
        private async void LanguagesSelectionEvent()
        {
            await _navigationServices.NavigateAsync("LanguagesPage");
        }

        /// <summary>
        /// Event hander for hardware back button in android 
        /// </summary>
        /// <param name="obj"> SettingsPage</param>
        private void OnHardwareBackButtonPressed(SettingsPage obj)
        {
            try
            {
                // Unsubscribing first keeps a second back press from starting another navigation;
                // the absolute URI that follows resets the navigation stack to the home page.
                MessagingCenter.Unsubscribe<SettingsPage>(this, "SettingPageBackButtonPressed");
                if (Constants.IsDemoMode)
                {
                    // Demo mode goes to the DM-prefixed menu and home pages instead of the regular
                    // ones.
                    _navigationServices.NavigateAsync("/DMMenuPage/NavigationPage/DMHomePage");
                }
                else
                {
                    _navigationServices.NavigateAsync("/MenuPage/NavigationPage/HomePage");
                }
            }
            catch (Exception ex)
            {
                Utility.HandleExceptionWithoutAlert(ex);
            }
        }
        /// <summary>
        /// Opens confirmation pop up page
        /// </summary>
        private void confirmationPopUpCheck()
        {
            if (Constants.IsDemoMode)
            {
                BasePageModel.ShowAlert(AppResources.DemoAlertError);
                return;
            }
            _navigationServices.NavigateAsync("ConfirmationPopUpPage");
        }

        //////   /Initializing the MQTT Services
        private bool InitalizeMQTTService()
        {
            bool isSuccess = true;
            try
            {
                // Takes the shared MQTT service instance and keeps a reference to it in
                // _mQTTServices.
                _mQTTServices = SmartAC.Services.MQTTServices.MQTTServices.GetInstance;
                isSuccess = true;
            }
            catch (InvalidOperationException invalidOperationException)
            {
                Utility.HandleExceptionWithoutAlert(invalidOperationException);
            }
            catch (Exception e)
            {
                Utility.HandleExceptionWithoutAlert(e);
            }
            return isSuccess;
        }
        /// <summary>
        /// Method will navigate to Date and Time Page screen.
        /// </summary>
        private void GoToDateandTimePage()
        {
            if (Constants.IsDemoMode)
            {
                {
                    BasePageModel.ShowAlert(AppResources.DemoAlertError);
                    return;
                }
            }
            _navigationServices.NavigateAsync("DateandTimePage");
        }

        /// <summary>
        /// Method will navigate to User Profile Page screen.
        /// </summary>
        private void GoToUserInformationPage()
        {
            if (Constants.IsDemoMode)
            {
                BasePageModel.ShowAlert(AppResources.DemoAlertError);
                return;
            }
            // User information needs the server, so the page opens only when a network is
            // available; otherwise an alert is shown and nothing navigates.
            if (!Utility.IsNetworkAvilable())
            {
                Utility.ShowAlertMessageAysnc(AppResources.Alert, AppResources.DeviceisofflinePleasecheckinternetconnectivity);
            }
            else
            {
                _navigationServices.NavigateAsync("UserInformationPage");

            }
        }

        /// <summary>
        /// Method will subscribe to the messages that update the UI.
        /// </summary>
        private void UpdateUI()
        {
            try
            {
                // The sender may publish from a background thread, so the alert is posted to the
                // main thread before it is shown.
                MessagingCenter.Subscribe<SettingsPageViewModel>(this, "NullKeyID", (obj) =>
                {
                    Device.BeginInvokeOnMainThread(() =>
                    {
                        BasePageModel.ShowAlert(AppResources.PleaseenterIdandKey);
                    });
                });

                // On Android the home page gets its icon, title and page name as navigation
                // parameters; other platforms navigate to the same absolute URI without
                // parameters.
                if (Device.RuntimePlatform.Equals("Android"))
                {
                    MessagingCenter.Subscribe<AdapterPopUpPage>
                       (this, "GoToHomePage", async (s) =>
                       {
                           NavigationParameters navigationParameters = new NavigationParameters();
                           navigationParameters.Add("Icon", "home_24");
                           navigationParameters.Add("Title", AppResources.Home);
                           navigationParameters.Add("Pagename", "HomePage");
                           await _navigationServices.NavigateAsync("/MenuPage/NavigationPage/HomePage", navigationParameters);
                       });
                }
                else
                {
                    MessagingCenter.Subscribe<AdapterPopUpPage>
                        (this, "GoToHomePage", async (s) =>
                        {
                            await _navigationServices.NavigateAsync("/MenuPage/NavigationPage/HomePage");
                        });
                }
            }
            catch (Exception ex)
            {
                // If subscribing throws, the catch hides any progress bar and shows the exception
                // text on the main thread.
                Device.BeginInvokeOnMainThread(() =>
                {
                    BasePageModel.HideProgressbar();
                    UserDialogs.Instance.Alert(ex.Message, AppResources.Alert, AppResources.Ok);
                });
            }
        }

        /// <summary>
        /// Handler for the go back to home page command.
        /// </summary>
        private void GoToHomePage()
        {
        }

        /// <summary>
        /// Method will navigate to child lock Page.
        /// </summary>
        private async void ChildlockLogin()
        {
            // Unlike the other commands there is no early return here; the if and else branches
            // already keep the alert and the navigation apart.
            if (Constants.IsDemoMode)
            {
                BasePageModel.ShowAlert(AppResources.DemoAlertError);
            }
            else
            {
                await _navigationServices.NavigateAsync("ChildLockPage");
            }
        }

        /// <summary>
        /// Method will navigate to Add ac page.
        /// </summary>
        private async void OpenAddAdapterPage()
        {
            if (Constants.IsDemoMode)
            {
                {
                    BasePageModel.ShowAlert(AppResources.DemoAlertError);
                    return;
                }
            }
                // Checks run in a fixed order: demo mode, then network, then the Android Wi-Fi
                // setting, then the AC limit; each failing check shows its own alert and stops the
                // flow.
                if (!Utility.IsNetworkAvilable())
                {
                    Utility.ShowAlertMessageAysnc(AppResources.Alert, AppResources.DeviceisofflinePleasecheckinternetconnectivity);
                    return;
                }
                //Handled wifi trun off scenarion in settings
                if (Device.RuntimePlatform == "Android" && DependencyService.Get<IWifiSetting>().IsAndroid10_WiFiSettingOff())
                {

                    await UserDialogs.Instance.AlertAsync(AppResources.WiFiOffOnAddingAcWarning, "Alert", "OK");
                    DependencyService.Get<IWifiSetting>().StartActionWifiSettingsInAndroid();
                    return;
                }
                    // The rest is posted to the main thread and not awaited, so OpenAddAdapterPage
                    // returns before the limit check and the server request are done.
                    Device.BeginInvokeOnMainThread(async () =>
                    {
                        // With acCount equal to or above Constants.MaxAcCount the add flow is
                        // refused; for example, a count one below the limit still lets the user
                        // add one more AC.
                        if (acCount >= Constants.MaxAcCount)
                        {
                            BasePageModel.ShowAlert(AppResources.MaximumACLimit);
                        }
                        else
                        {
                            // Set before the request, so it stays true even when the request below
                            // fails.
                            Constants.ledstatus = true;

                            // The loading dialog is disposed when the using block ends, so the
                            // spinner stays up until the server call and the navigation both
                            // finish or the failure alert is raised.
                            using (UserDialogs.Instance.Loading(AppResources.LoadingDots, null, null, true, MaskType.Black))
                            {
                                AddACManagementResponse response = await AddACManager.Instance.GetAddACManagement();
                                if (response != null && response.IsSuccess)
                                {
                                    // Keeps the server response on the AddACManager singleton so
                                    // the next pages in the add flow can read it.
                                    AddACManager.Instance.addACManagement = response.AddACManagement;
                                    await _navigationServices.NavigateAsync("AddAcWifiConnectionNotePopupPage");
                                }
                                else
                                {
                                    Utility.ShowAlertMessageAysnc(AppResources.Alert, AppResources.notconnecttoserver);
                                }
                            }
                        }
                    });
        }
        #endregion

  
        private void NavigateToSubSettingsPage()
        {

        }

        /// <summary>
        /// Method will called after go to next page.
        /// <param name="parameters">INavigation parameters</param>
        /// </summary>
        public void OnNavigatedFrom(INavigationParameters parameters)
        {
            // Runs every time the user leaves settings, for example to LanguagesPage, and
            // reapplies the locale from App.CultureCode.
            DependencyService.Get<ILocalizationService>().ChangeLocale(App.CultureCode);
        }

        /// <summary>
        /// Method will called when page will be open.
        /// <param name="parameters">INavigation parameters</param>
        /// </summary>
        public void OnNavigatedTo(INavigationParameters parameters)
        {
            // acCount changes only when the key is present; the cast needs a boxed int, and any
            // other type throws InvalidCastException.
            if (parameters.ContainsKey("ACListCount"))
            {
                acCount = (int)parameters["ACListCount"];
            }
            // Only the exact string "On" shows the localized On text; any other value, null
            // excluded, shows Off.
            if (Constants.checkStatus.Equals("On"))
            {
                ChildLockStatusOnOff = AppResources.On;

            }
            else
            {
                ChildLockStatusOnOff = AppResources.Off;
            }

            // Restores the time zone name saved by GetTimeZone, replacing the placeholder set in
            // the constructor.
            TimeZoneSelected = Constants.timeZoneDisplayName;
            LocalizationStatus = Constants.LanguageSelectionStatus;
            // The same On/Off mapping as in the constructor, repeated so that a change made on
            // ConfirmationPopUpPage shows up on return.
            if (Constants.Status_ConfirmationPopUp)
            {
                ConfirmationPopupStatus = AppResources.On;
            }
            else
            {
                ConfirmationPopupStatus = AppResources.Off;
            }

           

        }
        /// <summary>
        /// Dispose messages
        /// </summary>
        public void Dispose()
        {
            // Removes the message subscriptions so that a disposed instance no longer navigates or
            // shows alerts when those messages arrive.
            MessagingCenter.Unsubscribe<SettingsPageViewModel>(this, "NullKeyID");
            MessagingCenter.Unsubscribe<AdapterPopUpPage>(this, "GoToHomePage");
            MessagingCenter.Unsubscribe<WifiRouterPage>(this, "GoToHomePageFromWifiRouter");
            MessagingCenter.Unsubscribe<SettingsPage>(this, "SettingPageBackButtonPressed");
        }
        public static ObservableCollection<Object> adapters = new ObservableCollection<object>();
    }


}
