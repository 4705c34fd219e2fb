using System;
using System.Globalization;
using Prism;
using Prism.Ioc;
using Prism.Unity;
using SmartAC.common;
using SmartAC.Helper;
using SmartAC.Interfaces.UserServices;
using SmartAC.Resx;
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

        public App() : base()
        {
        }

        protected override async void OnInitialized()
        {
            InitializeComponent();
            ScreenWidth = DeviceDisplay.MainDisplayInfo.Width / DeviceDisplay.MainDisplayInfo.Density;
            ScreenHeight = DeviceDisplay.MainDisplayInfo.Height / DeviceDisplay.MainDisplayInfo.Density;
            IsRemoveAdapterWhenBootUp = false;

            // The culture chosen on the languages page, else English.
            Preferences.LanguageCultureCode();
            CultureCode = Constants.LanguageCodeMain ?? "en";
            DependencyService.Get<ILocalizationService>().ChangeLocale(CultureCode);
            AppResources.Culture = new CultureInfo(CultureCode);
            Utility.SetLanguageSelectionStatus(CultureCode);
            Constants.homestring = AppResources.Home;
            Constants.Demohomestring = AppResources.HomeDemo;

            Preferences.StoreUserDetails();
            Preferences.StoreUserSettingDetails();
            Preferences.ConfirmationPopUpStatus();
            Preferences.ChildLockPopUpStatus();
            Connectivity.ConnectivityChanged += (sender, e) =>
            {
                if (e.NetworkAccess == NetworkAccess.Internet)
                {
                    MessagingCenter.Send(this, "ReConnected", true);
                }
            };

            if (!string.IsNullOrEmpty(Constants.userName) && Constants.ExpirationTime > DateTime.UtcNow)
            {
                Constants.ClientHeader.Clear();
                Constants.ClientHeader.Add("Authorization", "Bearer " + Constants.accessToken);
                Constants.LoginStatus = true;
                await NavigationService.NavigateAsync("/MenuPage/NavigationPage/HomePage");
            }
            else
            {
                await NavigationService.NavigateAsync("/NavigationPage/SolvimexLoginPage");
            }
        }

        protected override void RegisterTypes(IContainerRegistry containerRegistry)
        {
            containerRegistry.RegisterForNavigation<SolvimexLoginPage>();
            containerRegistry.RegisterForNavigation<UserLoginFormPage>();
            containerRegistry.RegisterForNavigation<PasswordLoginFormPage>();
            containerRegistry.RegisterForNavigation<UserNamePage>();
            containerRegistry.RegisterForNavigation<PasswordPage>();
            containerRegistry.RegisterForNavigation<TermAndConditionPage>();
            containerRegistry.RegisterForNavigation<ConsumerConsentPage>();
            containerRegistry.RegisterForNavigation<LicenseAgreementPage>();
            containerRegistry.RegisterForNavigation<PdfViewerPage>();
            containerRegistry.RegisterForNavigation<DeleteUserConfirmPopupPage>();
        }

        /// <summary>
        /// The session is over (logged out elsewhere or the token expired): the stored sign-in is
        /// cleared and the start page shown.
        /// </summary>
        public async void InitializeLoginPage()
        {
            Preferences.ClearApplicationLocalPropertiesData();
            Constants.LoginStatus = false;
            Constants.isRegisteredMobileToIoTHub = false;
            await NavigationService.NavigateAsync("/NavigationPage/SolvimexLoginPage");
        }
    }
}
