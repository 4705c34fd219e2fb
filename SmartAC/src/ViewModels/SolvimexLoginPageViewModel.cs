/*
 * Backs the start screen. The constructor binds each command to a handler, subscribes to a popup
 * message that sends the app back to this page, and fills the brand text, logo and version
 * properties that the view binds to. Each handler navigates with an absolute Prism URI. Because
 * the URI starts with a slash, the navigation stack is rebuilt rather than pushed onto. The PDF
 * handler checks connectivity before it leaves, and the demo handler sets a global flag before it
 * navigates.
 */
using Acr.UserDialogs;
using Prism.Commands;
using Prism.Mvvm;
using Prism.Navigation;
using SmartAC.common;
using static SmartAC.common.Constants;
using SmartAC.Helper;
using SmartAC.Interfaces.LocalizationService;
using SmartAC.Interfaces.StringResourcesService;
using SmartAC.Models;
using SmartAC.Resx;
using SmartAC.Services;
using SmartAC.Views;
using System;
using Xamarin.Essentials;
using Xamarin.Forms;

namespace SmartAC.ViewModels
{
    public class SolvimexLoginPageViewModel : BindableBase
    {
        /// <summary>
        /// Injected by Prism and shared by the popup callback and every command handler, so all
        /// navigation goes through this one instance.
        /// </summary>
        INavigationService navigationServices;
        public DelegateCommand ForgotCommand { get; set; }
        public DelegateCommand RegisterCommand { get; set; }
        public DelegateCommand DemoCommand { get; set; }
        public DelegateCommand OpenPdfPageCommand { get; set; }
        public DelegateCommand AddacCommand { get; set; }
        public DelegateCommand LoginCommand { get; set; }
        public string _userName { get; set; }
        public string _password { get; set; }

        private string _solvimexHomeACControlText;
        /// <summary>
        /// Each setter raises PropertyChanged with the caller's property name. This lets bound
        /// labels update even when a value is assigned after the page is built.
        /// </summary>
        public string SolvimexHomeACControlText
        {
            get => _solvimexHomeACControlText;
            set { _solvimexHomeACControlText = value; RaisePropertyChanged(); }
        }

        private string _copyRightsReservedText;
        public string CopyRightsReservedText
        {
            get => _copyRightsReservedText;
            set { _copyRightsReservedText = value; RaisePropertyChanged(); }
        }

        private string _versionNumber;

        public string VersionNumber
        {
            get => _versionNumber;
            set { _versionNumber = value; RaisePropertyChanged(); }
        }

        private string _applogo;

        public string Applogo
        {
            get => _applogo;
            set { _applogo = value; RaisePropertyChanged(); }
        }

        public SolvimexLoginPageViewModel(INavigationService navigationService)
        {
            navigationServices = navigationService;
            ForgotCommand = new DelegateCommand(ForgetPasswordClicked);
            RegisterCommand = new DelegateCommand(SignupUser);
            DemoCommand = new DelegateCommand(DemoButtonClicked);
            LoginCommand = new DelegateCommand(LoginEvent);
            AddacCommand = new DelegateCommand(OpenInstructionsPage);
            OpenPdfPageCommand = new DelegateCommand(OpenPdfPage);

            App.CheckRegistrationPageCondition = false;


            Device.BeginInvokeOnMainThread(() => {
                // Unsubscribing first keeps this instance from holding the same subscription
                // twice. If it did, the message would trigger the navigation twice.
                MessagingCenter.Unsubscribe<SubmitInformationPopupPage>(this, CustomPopUpText.GoToSolvimexLoginPage);
                MessagingCenter.Subscribe<SubmitInformationPopupPage>(this, CustomPopUpText.GoToSolvimexLoginPage, (s) =>
                {
                    try
                    {
                        Device.BeginInvokeOnMainThread(async () => {
                            // The absolute URI "/SolvimexLoginPage" resets the stack to this page
                            // alone. No NavigationPage wraps it here, unlike the paths the command
                            // handlers use.
                            await navigationServices.NavigateAsync("/SolvimexLoginPage");
                        });
                    }
                    catch (Exception ex)
                    {
                        Utility.HandleExceptionWithoutAlert(ex);
                    }
                });
            });
            try
            {
                // Both texts come from a platform-registered service. If the lookup throws, the
                // exception is handled without an alert and the texts stay null.
                SolvimexHomeACControlText = DependencyService.Get<IStringResourcesService>().SolvimexHomeACControl;
                CopyRightsReservedText = DependencyService.Get<IStringResourcesService>().CopyRightsReserved;
            }
            catch (Exception ex)
            {
                Utility.HandleExceptionWithoutAlert(ex);
            }

            // The brand is compared by the enum's ToString name. Any brand other than SOLVIMEX,
            // including a null App.AppBrandName, gets the second logo.
            if (App.AppBrandName == AppBranding.SOLVIMEX.ToString())
            {
                Applogo = "tsb.png";
            }
            else
            {
                Applogo = "carrierlogo.png";
            }

            // Android shows the version number, while every other platform shows the build number
            // from the same service.
            if (Device.RuntimePlatform.Equals("Android"))
            {
                VersionNumber = DependencyService.Get<IAppVersionAndBuild>().GetVersionNumber();
            }
            else
            {
                VersionNumber = DependencyService.Get<IAppVersionAndBuild>().GetBuildNumber();
            }

        }
        /// <summary>
        /// Opens the pdf page asynchronous
        /// </summary>
        private async void OpenPdfPage()
        {
            // When the device is offline, the alert is shown and the method returns before
            // App.PDFFileName is touched.
            if (!Utility.IsNetworkAvilable())
            {
                Utility.ShowAlertMessageAysnc(AppResources.Alert, AppResources.DeviceisofflinePleasecheckinternetconnectivity);
                return;
            }

            // The file name is passed through a static App field instead of a navigation
            // parameter. It is set before navigating so it is already in place when the viewer
            // page is built.
            App.PDFFileName = AppResources.HowtoaddAC;
            // The path puts this page inside a NavigationPage with the viewer pushed on top, so
            // going back lands on this page.
            await navigationServices.NavigateAsync("/NavigationPage/SolvimexLoginPage/PdfViewerPage");

        }
        /// <summary>
        /// Opens the instructions page.
        /// </summary>
        private void OpenInstructionsPage()
        {
        }
        /// <summary>
        /// Login clicked.
        /// </summary>
        private async void LoginEvent()
        {
            // Uses the same stack shape as the PDF path, with the login form on top of this page.
            await navigationServices.NavigateAsync("/NavigationPage/SolvimexLoginPage/UserLoginFormPage");
        }

        /// <summary>
        /// Demos button clicked.
        /// </summary>
        private void DemoButtonClicked()
        {
            // The flag is global and is set before navigating. The demo route then replaces the
            // whole stack with the demo menu and home pages, leaving this page out.
            Constants.IsDemoMode = true;
            navigationServices.NavigateAsync("/DMMenuPage/NavigationPage/DMHomePage");
        }


        /// <summary>
        /// SignUp the user clicked.
        /// </summary>
        private void SignupUser()
        {
            // The registration form is opened above this page inside a NavigationPage.
            navigationServices.NavigateAsync("/NavigationPage/SolvimexLoginPage/RegistrationFormPage");
        }

        /// <summary>
        /// Forget password clicked.
        /// </summary>
        private void ForgetPasswordClicked()
        {
            // The password-reset page is opened the same way as the registration form, so back
            // returns to this page.
            navigationServices.NavigateAsync("/NavigationPage/SolvimexLoginPage/ForgotPasswordPage");
        }

    }
}
