/*
 * Sends a password-reset request for a user name and email address and reports the outcome.
 * GoToResetPassword checks connectivity, shows a progress indicator, validates both fields, builds
 * a request whose brand id comes from the app brand, and then awaits
 * UserServices.MakeUserResetPassword. On success it shows the server message as a toast and
 * returns to the navigation root after three seconds. On failure or invalid input it hides the
 * progress indicator and shows an alert. Every exception is caught inside the method, which
 * matters because it is async void and no caller could observe it.
 */
using Acr.UserDialogs;
using Prism.Commands;
using Prism.Mvvm;
using Prism.Navigation;
using SmartAC.common;
using static SmartAC.common.Constants;
using SmartAC.Helper;
using static SmartAC.Models.Userservices.UserRegistrationModel;
using SmartAC.Resx;
using SmartAC.Services.UserServices;
using SmartAC.Views;
using Xamarin.Forms;
using System;

namespace SmartAC.ViewModels
{
    public class ForgotPasswordPageViewModel : BindableBase
    {
        INavigationService navigationServices;
        private string _userName;
        private string _emailId;
        private UserRegistrationResponse userRegistrationresponse;
        /// <summary>
        /// Change notification is raised under the name "_UserName", so bindings must use that
        /// exact name; _EmailId below follows the same pattern.
        /// </summary>
        public string _UserName
        {
            get { return _userName; }
            set
            {
                _userName = value;
                RaisePropertyChanged("_UserName");
            }
        }

        public string _EmailId
        {
            get { return _emailId; }
            set
            {
                _emailId = value;
                RaisePropertyChanged("_EmailId");
            }
        }
        public DelegateCommand ResetPasswordCommand { get; set; }

        public ForgotPasswordPageViewModel(INavigationService navigationService)
        {
            navigationServices = navigationService;

            ResetPasswordCommand = new DelegateCommand(GoToResetPassword);
        }

        private async void GoToResetPassword()
        {

            try
            {
                // The offline check runs before the progress indicator is shown, so this early
                // return has nothing to hide.
                if (!Utility.IsNetworkAvilable())
                {
                    Utility.ShowAlertMessageAysnc(AppResources.Alert, AppResources.DeviceisofflinePleasecheckinternetconnectivity);
                    return;
                }
                BasePageModel.ShowProgressbar(AppResources.ResetInProgress);

                UserServices userService = new UserServices();
                userService.Initialize();
                // IsNullOrEmpty rejects only null and ""; a value of spaces passes here and
                // reaches the request trimmed to an empty string.
                if (!string.IsNullOrEmpty(_UserName) && !string.IsNullOrEmpty(_EmailId))
                {
                    string Username = _UserName.Trim();
                    // The email format is checked on the trimmed text, and the request carries the
                    // same trimmed values.
                    if (BasePageModel.IsValidEmail(_EmailId.Trim()))
                    {
                        UserRegistrationRequest userRegistrationRequest;

                        // Solvimex builds send the Solvimex brand id. Every other brand sends the
                        // Carrier id.
                        if (App.AppBrandName == AppBranding.SOLVIMEX.ToString())
                        {
                            userRegistrationRequest = new UserRegistrationRequest { UserName = _userName.Trim(), EmailId = _emailId.Trim(), BrandId = Constants.Solvimex };
                        }
                        else
                        {
                            userRegistrationRequest = new UserRegistrationRequest { UserName = _userName.Trim(), EmailId = _emailId.Trim(), BrandId = Constants.Carrier };
                        }

                        userRegistrationresponse = await UserServices.MakeUserResetPassword(userRegistrationRequest);
                        if (userRegistrationresponse.IsSuccess)
                        {
                            // The flag stays true for the three seconds the toast is on screen and
                            // is cleared by the timer callback below.
                            Constants.CustomPopUpText.onClickResetPassword = true;
                            Device.BeginInvokeOnMainThread(() =>
                            {
                                BasePageModel.HideProgressbar();
                            });
                            Acr.UserDialogs.UserDialogs.Instance.Toast(userRegistrationresponse.Message, TimeSpan.FromSeconds(3));

                            // Returning false from the callback makes the timer fire once, so
                            // after 3 seconds it goes back to the root page and clears the flag.
                            Device.StartTimer(TimeSpan.FromSeconds(3), () =>
                            {
                                navigationServices.GoBackToRootAsync();

                                Constants.CustomPopUpText.onClickResetPassword = false;
                                return false;

                            });
                            // Success resets both failed-attempt counters to zero, and the return
                            // skips the failure handling below.
                            Constants.count = 0;

                            App.nFailedAttempts = 0;

                            return;

                        }

                        else
                        {
                            BasePageModel.HideProgressbar();
                            // Status codes are compared case-insensitively by lowering both sides;
                            // the matching code gets a localized message, and any other failure
                            // shows the server message text.
                            if (userRegistrationresponse.StatusCode.ToLower() == APIErrorStatus.APIError_ForgotPasswordUpdatedFailure.ToLower())
                            {
                                BasePageModel.ShowAlert(AppResources.ForgotPasswordUpdatedFailureMsg);
                            }
                            else
                            {
                                BasePageModel.ShowAlert(userRegistrationresponse.Message);
                            }

                        }
                    }
                    else
                    {
                        BasePageModel.HideProgressbar();
                        BasePageModel.ShowAlert(AppResources.ValidCredentialsCheck);
                    }
                }
                else
                {
                    Device.BeginInvokeOnMainThread(() =>
                    {
                        BasePageModel.HideProgressbar();
                    });
                    BasePageModel.ShowAlert(

                               AppResources.Pleaseenterallthefields);
                }
            }
            catch (Exception ex)
            {
                // Hides the progress indicator on the main thread whichever step threw, then logs
                // the exception without alerting the user.
                Device.BeginInvokeOnMainThread(() =>
                {
                    BasePageModel.HideProgressbar();
                });
                Utility.HandleExceptionWithoutAlert(ex);
            }
        }

    }
}
