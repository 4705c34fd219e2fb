/*
 * Starts the app and holds the static values its pages share. Start-up runs in this order: screen
 * size in device-independent units, then the stored culture, then the stored preferences. The
 * stored session then decides whether the app opens on the home page or the login page. The
 * push-notice check follows, without being awaited. RegisterTypes maps each page to the navigation
 * name used in the NavigateAsync paths. InitializeLoginPage ends a session by clearing stored data
 * and static flags and returning to the login page as a new navigation root.
 */
using System;
using System.Globalization;
using System.Linq;
using Prism;
using Prism.Ioc;
using Prism.Navigation;
using Prism.Unity;
using SmartAC.common;
using SmartAC.Helper;
using SmartAC.Interfaces.UserServices;
using SmartAC.Interfaces.MQTTServices;
using SmartAC.Resx;
using SmartAC.Services.CmsServices;
using SmartAC.Services.MQTTServices;
using SmartAC.Services.PushServices;
using SmartAC.Services.SchedulerServices;
using SmartAC.Views;
using Xamarin.Essentials;
using Xamarin.Forms;
using Preferences = SmartAC.common.Preferences;

namespace SmartAC
{
    /// <summary>
    /// The application: start-up, navigation registrations and the values the pages share.
    /// </summary>
    public partial class App : PrismApplication
    {
        /// <summary>
        /// Set once in OnInitialized, in device-independent units rather than pixels.
        /// </summary>
        public static double ScreenHeight;
        public static double ScreenWidth;
        public static bool IsTokenExpired;
        public static string CultureCode;
        public static string AppBrandName = Constants.AppBranding.SOLVIMEX.ToString();
        public static string AppName = "SmartAC";
        public static string AppLanguages = "SmartACLanguages";
        public static string popupcondition;
        public static string emailAddress;
        public static string ForgetemailAddress;
        public static int countryId;
        public static string countryName;
        public static string username1;
        public static string Password1;
        public static string regusername;
        public static string regpassword;
        public static string termandcondtion;
        public static bool CheckRegistrationPageCondition;
        public static int nFailedAttempts;
        public static string PDFFileName;
        public static string wirelesslanguage;
        public static string LoadingDotsStr;
        public static string AlertTitleStr;
        public static string AlertMsgStr;
        public static bool IsRemoveAdapterWhenBootUp;
        /// <summary>
        /// Created once, when the App type is initialized, and shared through this static field by
        /// every page that reads it.
        /// </summary>
        public static CmsItemDatabase CmsDatabase = new CmsItemDatabase();

        /// <summary>
        /// Prism's base class drives start-up: RegisterTypes runs first, then OnInitialized.
        /// </summary>
        public App() : base()
        {
        }

        protected override async void OnInitialized()
        {
            // Loads the XAML resources before any page is created or shown.
            InitializeComponent();
            // Pixel size divided by density gives device-independent units; for example, a
            // 1080-pixel-wide display at density 3 gives 360.
            ScreenWidth = DeviceDisplay.MainDisplayInfo.Width / DeviceDisplay.MainDisplayInfo.Density;
            ScreenHeight = DeviceDisplay.MainDisplayInfo.Height / DeviceDisplay.MainDisplayInfo.Density;
            IsRemoveAdapterWhenBootUp = false;

            // The culture chosen on the languages page, else English.
            Preferences.LanguageCultureCode();
            // A null code falls back to "en".
            CultureCode = Constants.LanguageCodeMain ?? "en";
            // The platform locale and AppResources.Culture are both set before the resource
            // strings below are read.
            DependencyService.Get<ILocalizationService>().ChangeLocale(CultureCode);
            AppResources.Culture = new CultureInfo(CultureCode);
            Utility.SetLanguageSelectionStatus(CultureCode);
            // These strings are read after AppResources.Culture is set, so they are cached in the
            // chosen language; moving them above that line would cache the previous culture.
            Constants.homestring = AppResources.Home;
            Constants.Demohomestring = AppResources.HomeDemo;

            // These run before the session check below, which reads Constants.userName and
            // Constants.ExpirationTime.
            Preferences.StoreUserDetails();
            Preferences.StoreUserSettingDetails();
            Preferences.ConfirmationPopUpStatus();
            Preferences.ChildLockPopUpStatus();
            // Only a change to full Internet access sends "ReConnected" (with true, from the App
            // as sender); losing the network sends nothing, so subscribers must filter on App as
            // the sender type.
            Connectivity.ConnectivityChanged += (sender, e) =>
            {
                if (e.NetworkAccess == NetworkAccess.Internet)
                {
                    MessagingCenter.Send(this, "ReConnected", true);
                }
            };

            // The session is reused only when a user name is stored and the expiry is still in the
            // future in UTC. For example, an expiry of 10:00 UTC checked at 09:59 UTC opens the
            // home page, while one checked at 10:01 opens the login page.
            if (!string.IsNullOrEmpty(Constants.userName) && Constants.ExpirationTime > DateTime.UtcNow)
            {
                // Cleared first, so the header holds exactly one Authorization entry carrying the
                // stored bearer token.
                Constants.ClientHeader.Clear();
                Constants.ClientHeader.Add("Authorization", "Bearer " + Constants.accessToken);
                Constants.LoginStatus = true;
                // The leading "/" makes an absolute navigation that replaces the whole stack:
                // MenuPage hosts a NavigationPage, which shows HomePage.
                await NavigationService.NavigateAsync("/MenuPage/NavigationPage/HomePage");
            }
            else
            {
                // Absolute as well, so Back cannot return to a page from before start-up.
                await NavigationService.NavigateAsync("/NavigationPage/SolvimexLoginPage");
            }
            // Not awaited; it runs after the first page's navigation has finished and catches its
            // own exceptions.
            CheckPushNotices();
        }

        /// <summary>
        /// The push notices at start: a maintenance notice (its button exits the app), else an
        /// information notice other than the one the user ticked not to see again. Demo mode runs
        /// with no connection at all, so it shows none.
        /// </summary>
        async void CheckPushNotices()
        {
            try
            {
                IRestService restService = new RestService();
                // Maintenance notices are fetched first because they take precedence over
                // information notices.
                var maintenance = await restService.GetPushMaintenanceAsync();
                // The null-conditional makes a null list and an empty list behave the same: null >
                // 0 is false.
                if (maintenance?.Count > 0)
                {
                    if (!Constants.IsDemoMode)
                        await NavigationService.NavigateAsync("PushNotificationPopup", new NavigationParameters { { "PushMaintenance", maintenance } });
                    // Returns even in demo mode, so whenever maintenance notices exist,
                    // information notices are neither fetched nor shown.
                    return;
                }
                // If the key is missing, or its value is not a string, hiddenId becomes null in
                // the comparison below. The filter then keeps every item whose _id is not null.
                Properties.TryGetValue("PushNotificationCheckbox", out object hiddenId);
                // A null response stays null through ?. and is skipped by the Count check below.
                var information = (await restService.GetPushInformationAsync())?.Where(item => item._id != hiddenId as string).ToList();
                if (information?.Count > 0 && !Constants.IsDemoMode)
                    await NavigationService.NavigateAsync("PushNotificationPopup", new NavigationParameters { { "PushInformation", information } });
            }
            catch (Exception ex)
            {
                // Exceptions stop here, so a failed fetch never escapes this async void method and
                // start-up carries on with no notice shown.
                Utility.HandleExceptionWithoutAlert(ex);
            }
        }

        /// <summary>
        /// Prism registers each page under its class name, which is the key the NavigateAsync paths
        /// use (for example "PushNotificationPopup"); a page missing from this list cannot be
        /// reached by name.
        /// </summary>
        protected override void RegisterTypes(IContainerRegistry containerRegistry)
        {
            containerRegistry.RegisterForNavigation<ACOperationSettingsPage>();
            containerRegistry.RegisterForNavigation<AddAcByAdapterTypePage>();
            containerRegistry.RegisterForNavigation<AddAcByModePage>();
            containerRegistry.RegisterForNavigation<CYRONIXOperationSettingsPage>();
            containerRegistry.RegisterForNavigation<ChangePasswordPage>();
            containerRegistry.RegisterForNavigation<DeleteUserAccountPage>();
            containerRegistry.RegisterForNavigation<ChildLockPage>();
            containerRegistry.RegisterForNavigation<ChooseScanOptionPage>();
            containerRegistry.RegisterForNavigation<ConfirmationPopUpPage>();
            containerRegistry.RegisterForNavigation<ConsumerConsentPage>();
            containerRegistry.RegisterForNavigation<CountryPage>();
            containerRegistry.RegisterForNavigation<CustomScanPage>();
            containerRegistry.RegisterForNavigation<DMEnergyMonitoringPage>();
            containerRegistry.RegisterForNavigation<DMEstiaOperationSettingsPage>();
            containerRegistry.RegisterForNavigation<DMHomePage>();
            containerRegistry.RegisterForNavigation<DMSchedulerEstiaPage>();
            containerRegistry.RegisterForNavigation<DMSchedulerPage>();
            containerRegistry.RegisterForNavigation<DateandTimePage>();
            containerRegistry.RegisterForNavigation<EnergyCostCalculatorPopup>();
            containerRegistry.RegisterForNavigation<EnergyDisplayTypePage>();
            containerRegistry.RegisterForNavigation<EnergyExportPopupPage>();
            containerRegistry.RegisterForNavigation<EnergyMonitoringPage>();
            containerRegistry.RegisterForNavigation<EnergyMonitoringSettingPage>();
            containerRegistry.RegisterForNavigation<EstiaOperationSettingsPage>();
            containerRegistry.RegisterForNavigation<EstiaSensorInformationPage>();
            containerRegistry.RegisterForNavigation<ForgotPasswordPage>();
            containerRegistry.RegisterForNavigation<HomePage>();
            containerRegistry.RegisterForNavigation<LanguagesPage>();
            containerRegistry.RegisterForNavigation<LicenseAgreementPage>();
            containerRegistry.RegisterForNavigation<LoginPage>();
            containerRegistry.RegisterForNavigation<MainLoginPage>();
            containerRegistry.RegisterForNavigation<MainRegistrationPage>();
            containerRegistry.RegisterForNavigation<MessagesWebPage>();
            containerRegistry.RegisterForNavigation<OperationSettingsPage>();
            containerRegistry.RegisterForNavigation<PdfViewerPage>();
            containerRegistry.RegisterForNavigation<RegistrationFormPage>();
            containerRegistry.RegisterForNavigation<RepeatScheduleSettingPage>();
            containerRegistry.RegisterForNavigation<ScanPage>();
            containerRegistry.RegisterForNavigation<ScanResultPage>();
            containerRegistry.RegisterForNavigation<ScheduleEstiaOperationSettingsPage>();
            containerRegistry.RegisterForNavigation<SchedulerEstiaPage>();
            containerRegistry.RegisterForNavigation<SchedulerEstiaSlotsPage>();
            containerRegistry.RegisterForNavigation<SchedulerPage>();
            containerRegistry.RegisterForNavigation<SchedulerSlotsPage>();
            containerRegistry.RegisterForNavigation<ServiceFunctionPage>();
            containerRegistry.RegisterForNavigation<ServiceFunctionWebPage>();
            containerRegistry.RegisterForNavigation<SettingsPage>();
            containerRegistry.RegisterForNavigation<SolvimexLoginPage>();
            containerRegistry.RegisterForNavigation<TermAndConditionPage>();
            containerRegistry.RegisterForNavigation<TimeZonePage>();
            containerRegistry.RegisterForNavigation<UserInformationPage>();
            containerRegistry.RegisterForNavigation<UserLoginFormPage>();
            containerRegistry.RegisterForNavigation<UserNamePage>();
            containerRegistry.RegisterForNavigation<UserRegistrationPage>();
            containerRegistry.RegisterForNavigation<WifiAdapterSettingPage>();
            containerRegistry.RegisterForNavigation<WifiRouterPage>();
            containerRegistry.RegisterForNavigation<WirelessAdapterManualPage>();
            containerRegistry.RegisterForNavigation<MenuPage>();
            containerRegistry.RegisterForNavigation<DMMenuPage>();
            containerRegistry.RegisterForNavigation<CalendarPopupPage>();
            containerRegistry.RegisterForNavigation<ProgressbarPopupPage>();
            containerRegistry.RegisterForNavigation<AddAcWifiConnectionNotePopupPage>();
            containerRegistry.RegisterForNavigation<DeleteUserConfirmPopupPage>();
            containerRegistry.RegisterForNavigation<GenericApModeGuidePage>();
            containerRegistry.RegisterForNavigation<ApModeGuidePage>();
            containerRegistry.RegisterForNavigation<AdapterBuiltinTypePairingPage>();
            containerRegistry.RegisterForNavigation<CustomDatePickerPopupPage>();
            containerRegistry.RegisterForNavigation<FirmwareUpdatePopupPage>();
            containerRegistry.RegisterForNavigation<HomeRouterWpsGuidePage>();
            containerRegistry.RegisterForNavigation<MessagesPage>();
            containerRegistry.RegisterForNavigation<PushNotificationPopup>();
            containerRegistry.RegisterForNavigation<PasswordLoginFormPage>();
            containerRegistry.RegisterForNavigation<PasswordPage>();
            containerRegistry.RegisterForNavigation<AppServiceFunctionPage>();
            // Register (rather than RegisterSingleton) gives a new instance on each resolve.
            containerRegistry.Register<ISchedulerService, SchedulerService>();
            containerRegistry.Register<IMqttSendCmdJson, MqttSendCmdJson>();
        }

        /// <summary>
        /// The session is over (logged out elsewhere or the token expired): the stored sign-in is
        /// cleared and the start page shown.
        /// </summary>
        public async void InitializeLoginPage()
        {
            // Clears the stored sign-in, so the next start takes the login branch of
            // OnInitialized.
            Preferences.ClearApplicationLocalPropertiesData();
            Constants.LoginStatus = false;
            Constants.isRegisteredMobileToIoTHub = false;
            // These static flags survive a logout, so they are reset here by hand to their
            // start-up value.
            MQTTServicesManager.isSentStatusGet = false;
            Services.EstiaServices.EstiaMQTTManager.isSentStatusGet = false;
            // Absolute navigation clears the stack, so Back cannot reach the signed-in pages.
            await NavigationService.NavigateAsync("/NavigationPage/SolvimexLoginPage");
        }
    }
}
