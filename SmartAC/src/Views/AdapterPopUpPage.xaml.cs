/*
 * Collects a Wi-Fi SSID and password and sends them to the air conditioner through
 * ACDeviceServices.ConfigureAC. On success it waits for internet, checks provisioning and maps the
 * AC to the user. All wiring happens in the constructor: the cancel and add handlers share the
 * static isACAdditioninProgress flag, and the add handler keeps its own devConfigStatus and
 * registrationStatus. Most outcomes become text through GetStatusMessage and appear in a dialog,
 * and confirming it closes the popup through PopupAsync and sends "GoToHomePage". Token-expiry
 * exceptions lead to the login page; other exceptions in the add handler are logged without an
 * alert.
 */
using System;
using System.Threading.Tasks;
using SmartAC.common;
using SmartAC.Interfaces.ACServices;
using static SmartAC.Models.ACServices.DeviceConfigModel;
using SmartAC.Services.ACServices;
using SmartAC.ViewModels;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Rg.Plugins.Popup.Extensions;
using SmartAC.Interfaces.LoggingService;
using SmartAC.Services.LoggerServices;
using static SmartAC.common.Constants;
using Acr.UserDialogs;
using SmartAC.Resx;
using SmartAC.Helper;
using System.Threading;
using Rg.Plugins.Popup.Pages;
using SmartAC.Interfaces.StringResourcesService;

namespace SmartAC.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class AdapterPopUpPage : PopupPage
    {
        /// <summary>
        /// Static, so every instance shares it, and each constructor call assigns it again.
        /// </summary>
        private static ILogger logger;

        public AdapterPopUpPage()
        {
            InitializeComponent();

            // Set as soon as the popup opens; in this class only the cancel button clears it.
            Constants.isACAdditioninProgress = true;
            logger = AppCenterLogger.Instance;
            NavigationPage.SetHasNavigationBar(this, false);
            // Tapping outside the popup does not dismiss it, so it closes only through the cancel
            // button or the add handler's own PopupAsync calls.
            this.CloseWhenBackgroundIsClicked = false;

            btncancel.Clicked += async (a, b) =>
             {
                 Constants.isACAdditioninProgress = false;
                 await PopupAsync();
             };

            // This try covers only setup and handler registration; exceptions raised later inside
            // the add handler are caught by that handler's own catch, not here.
            try
            {
                DeviceConfigGetResponse devConfigStatus = new DeviceConfigGetResponse();
                ACRegistrationStatus registrationStatus = ACRegistrationStatus.UNUSED;

                // Both fields are required, so an open network with an empty password can't be
                // submitted here. devConfigStatus and registrationStatus are captured by this
                // handler, and registrationStatus is reset at the start of each attempt.
                btnAddAdapter.Clicked += async (a, b) =>
                {
                    try
                    {
                    if (!string.IsNullOrEmpty(txt_Password.Text) && !string.IsNullOrEmpty(txt_SSID.Text))
                    {
                        Constants.isACAdditioninProgress = true;
                        // When offline, the alert is the only result; the handler ends without
                        // calling ConfigureAC and the flag stays true.
                        if (!Utility.IsNetworkAvilable())
                        {
                            Utility.ShowAlertMessageAysnc(AppResources.Alert, AppResources.DeviceisofflinePleasecheckinternetconnectivity);
                           
                        }
                        else
                        {
                            string password = txt_Password.Text;
                            string ssid = txt_SSID.Text;
                            registrationStatus = ACRegistrationStatus.UNUSED;
                            IACServices aCDeviceServices = new ACDeviceServices();
                            // If ConfigureAC throws, the catch below hides this overlay, so it is
                            // not left on screen.
                            UserDialogs.Instance.ShowLoading(AppResources.LoadingDots);
                            devConfigStatus = await aCDeviceServices.ConfigureAC(ssid, password);
                            UserDialogs.Instance.HideLoading();
                            if (devConfigStatus.status == ACRegistrationStatus.AC_REGISTRATION_SUCCESS)
                            {
                                // Provisioning and mapping run only when the user confirms this
                                // dialog. Otherwise registrationStatus stays UNUSED. That value
                                // then shows the default "unable to add" message below.
                                if (await UserDialogs.Instance.ConfirmAsync(new ConfirmConfig()
                                {
                                    Message = DependencyService.Get<IStringResourcesService>().ACRegistraionFlow,
                                    OkText = AppResources.Ok
                                }, CancellationToken.None))
                                {
                                    // Checks connectivity up to InterCheckTry times. If the first
                                    // check passes it breaks at once, with no delay and no
                                    // progress bar. If InterCheckTry were 3 and every check
                                    // failed, it would wait 3 s three times, about 9 s, and then
                                    // give up on the last pass.
                                    for (int i = 0; i < Constants.InterCheckTry; i++)
                                    {
                                        if (Utility.IsNetworkAvilable())
                                        {
                                            break;
                                        }
                                        else
                                        {
                                            await Task.Delay(3000);
                                            BasePageModel.ShowProgressbar(AppResources.CheckingInternet);
                                            if (i == Constants.InterCheckTry - 1)
                                            {
                                                BasePageModel.HideProgressbar();
                                                await PopupAsync();
                                                // Giving up skips the status dialog: the popup
                                                // closes and the home page message is sent straight
                                                // away.
                                                MessagingCenter.Send(this, "GoToHomePage");
                                                return;
                                            }
                                        }
                                    }
                                    UserDialogs.Instance.ShowLoading(AppResources.LoadingDots);
                                    // Returns a bool; the numeric and boolean arguments are passed
                                    // to IsACProvisioned exactly as written.
                                    var isProvisioned = await aCDeviceServices.IsACProvisioned(devConfigStatus.device_id, null, 50, 80, 150000, false);
                                    UserDialogs.Instance.HideLoading();
                                    if (!isProvisioned)
                                    {
                                        // Clears any progress bar the connectivity loop showed; on
                                        // this path the popup stays open and no status dialog
                                        // appears.
                                        BasePageModel.HideProgressbar();
                                        Utility.ShowAlertMessageAysnc(AppResources.Alert, AppResources.ACProvisioningFail);
                                        return;
                                    }
                                    UserDialogs.Instance.ShowLoading(AppResources.LoadingDots);
                                    // The mapping result becomes the status shown below, for
                                    // example AC_MAPPED_TO_ANOTHER_USER shows the
                                    // AcMappedToAnotherUser text.
                                    registrationStatus = await aCDeviceServices.MapACToUser(devConfigStatus.device_id);
                                    UserDialogs.Instance.HideLoading();

                                }
                            }
                            else
                            {
                                // A failed configuration status is shown as is, for example
                                // WRONG_PARAMS asks for the correct SSID and password.
                                registrationStatus = devConfigStatus.status;
                            }
                            // Hides the progress bar on the main thread before the status dialog
                            // opens, since this code may resume off the UI thread after the
                            // awaits.
                            Device.BeginInvokeOnMainThread(() =>
                            {
                                BasePageModel.HideProgressbar();
                            });
                            // The popup closes and home navigation happens only when the user taps
                            // OK; if the dialog is cancelled the popup stays open for another
                            // attempt.
                            if (await UserDialogs.Instance.ConfirmAsync(new ConfirmConfig()
                            {
                                Message = GetStatusMessage(registrationStatus),
                                OkText = AppResources.Ok
                            }, CancellationToken.None))
                            {
                                await PopupAsync();
                                MessagingCenter.Send(this, "GoToHomePage");
                            }
                        }
                    }
                    else
                    {
                        BasePageModel.ShowAlert(AppResources.SSIDandPasswordcannotbeempty);
                    }
                    }
                    catch (Exception ex)
                    {
                        // Hides both kinds of overlay, because the exception may come from any
                        // step after a loading or progress indicator was shown.
                        UserDialogs.Instance.HideLoading();
                        Device.BeginInvokeOnMainThread(() =>
                        {
                            BasePageModel.HideProgressbar();
                        });
                        // Token expiry is found by a substring of the message. The
                        // App.IsTokenExpired guard lets only the first such failure show the alert
                        // and open login; later ones fall to the else branch and are only logged.
                        if (!string.IsNullOrEmpty(ex.Message) && ex.Message.Contains(AppResources.TokenExpired) && !App.IsTokenExpired)
                        {
                            BasePageModel.ShowAlert(ex.Message);
                            App.IsTokenExpired = true;
                            ((App)App.Current).InitializeLoginPage();
                        }
                        else
                        {
                            Utility.HandleExceptionWithoutAlert(ex);
                        }
                    }
                };
            }
            catch (Exception ex)
            {
                // Same token-expiry handling as in the add handler, but here other exceptions are
                // not logged.
                if(!string.IsNullOrEmpty(ex.Message) && ex.Message.Contains(AppResources.TokenExpired) && !App.IsTokenExpired)
                {
                    BasePageModel.ShowAlert(ex.Message);
                    App.IsTokenExpired = true;
                    ((App)App.Current).InitializeLoginPage();
                }
                // On iOS the navigation bar hidden earlier in the constructor is shown again, with
                // an empty back-button title.
                if (Device.RuntimePlatform.Equals("iOS"))
                {
                    NavigationPage.SetHasNavigationBar(this, true);
                    NavigationPage.SetBackButtonTitle(this, "");
                }
            }
        }

        /// <summary>
        /// Pops the top popup from the Rg.Plugins.Popup stack. Any exception is logged without an
        /// alert and not rethrown, so callers go on to send "GoToHomePage" even if the pop failed.
        /// </summary>
        async private Task PopupAsync()
        {
            try
            {
                await Navigation.PopPopupAsync();
            }
            catch (IndexOutOfRangeException ex)
            {
                Utility.HandleExceptionWithoutAlert(ex);
            }
            catch (Exception ex)
            {
                Utility.HandleExceptionWithoutAlert(ex);
            }
        }

        /// <summary>
        /// Turns a registration status into localized text. UNABLE_TO_MAP_AC_TO_USER and
        /// UNABLE_TO_REGISTER_MOBILE_DEVICE share the support-contact message.
        /// AC_REGISTRATION_FAILURE and every unlisted value, including UNUSED, give the generic
        /// unable-to-add message.
        /// </summary>
        private string GetStatusMessage(ACRegistrationStatus status)
        {
            string message = string.Empty;
            switch (status)
            {
                case ACRegistrationStatus.NETWORK_CONNECTIVITY_ISSUE:
                    message = AppResources.ThereareproblemswithnetworkconnectionPleasetrytoaddtheACafternetworkisstable.ToString();
                    break;
                case ACRegistrationStatus.WRONG_PARAMS:
                    message = AppResources.EntercorrectSSIDandPassword.ToString();
                    break;
                case ACRegistrationStatus.AC_REGISTRATION_FAILURE:
                    message = AppResources.UnabletoaddAC.ToString();
                    break;
                case ACRegistrationStatus.UNABLE_TO_COMMUNICATE_WITH_WIFI_DEVICE:
                    message = AppResources.UnabletocommunicatewiththeACEnsureACisinAccessPointmode.ToString();
                    break;
                case ACRegistrationStatus.UNABLE_TO_MAP_AC_TO_USER:
                    message = AppResources.UnabletoaddACContactSolvimexsupportteam.ToString();
                    break;
                case ACRegistrationStatus.AC_MAPPED_TO_MAXDEVICE:
                    message = AppResources.MAXDevice.ToString();
                    break;
                case ACRegistrationStatus.AC_MAPPED_TO_ANOTHER_USER:
                    message = AppResources.AcMappedToAnotherUser.ToString();
                    break;
                case ACRegistrationStatus.AC_MAPPED_TO_USER:
                    message = AppResources.UnabletoaddACACisalreadypresent.ToString();
                    break;
                case ACRegistrationStatus.UNABLE_TO_REGISTER_MOBILE_DEVICE:
                    message = AppResources.UnabletoaddACContactSolvimexsupportteam.ToString();
                    break;
                case ACRegistrationStatus.AC_REGISTRATION_SUCCESS:
                    message = AppResources.ACaddedsuccessfullyYoucancontrolyourACfrommobilenowonwards.ToString();
                    break;
                default:
                    message = AppResources.UnabletoaddAC.ToString();
                    break;
            }
            return message;

        }
        /// <summary>
        /// Adds nothing to the base behaviour; the page's setup is done in the constructor.
        /// </summary>
        protected override void OnAppearing()
        {
            base.OnAppearing();
        }

    }
}
