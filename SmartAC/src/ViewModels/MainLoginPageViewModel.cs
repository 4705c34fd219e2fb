/*
 * Runs a sign-in whose credentials are held in static App fields, and reacts to the custom popups
 * that failed logins open. LoginClicked reads App.username1 and App.Password1, picks a brand id,
 * calls the login service and, on success, rewrites the session keys in the application properties
 * and hands control to Utility.CheckConsumerConsentAppVersion. Failures are counted in the static
 * App.nFailedAttempts, which is reset whenever the username differs from
 * Constants.PreviousUserName; at MAX_ATTEMPTS a popup is requested through MessagingCenter.
 * OnNavigatedTo and OnNavigatedFrom pair the subscriptions that let that popup lead to password
 * recovery or back to the login form.
 */
using System;
using Acr.UserDialogs;
using Newtonsoft.Json;
using Prism.Commands;
using SmartAC.common;
using SmartAC.Helper;
using SmartAC.Models.Userservices.UserLoginModel;
using SmartAC.Services.UserServices;
using Xamarin.Forms;
using SmartAC.Resx;
using Prism.Navigation;
using Prism.Mvvm;
using SmartAC.Views;
using SmartAC.Interfaces.LoggingService;
using SmartAC.Services.LoggerServices;

namespace SmartAC.ViewModels
{

    public class MainLoginPageViewModel : BindableBase, INavigationAware, INavigatedAware
    {
        /// <summary>
        /// Used for the home hand-off through the consent check and for both popup-driven
        /// navigations.
        /// </summary>
        private INavigationService navigationServices;
        public DelegateCommand LoginCommand { get; set; }
        /// <summary>
        /// A static logger shared by every instance; each call to it is guarded by
        /// Constants.IsLogNeeded.
        /// </summary>
        private static ILogger logger = AppCenterLogger.Instance;
        /// <summary>
        /// Both properties are overwritten from the App statics at the start of each login, so any
        /// value set earlier is discarded.
        /// </summary>
        public string _userName { get; set; }
        public string _password { get; set; }
        /// <summary>
        /// Compared with the static App.nFailedAttempts, so the count carries across page model
        /// instances.
        /// </summary>
        private int MAX_ATTEMPTS = 3;
        public MainLoginPageViewModel(INavigationService navigationService)
        {
            navigationServices = navigationService;
            LoginCommand = new DelegateCommand(LoginClicked);
        }

        public async void LoginClicked()
        {
            try
            {
                // Each logged step carries a timestamp and the username so that the request and
                // response entries can be matched.
                if (Constants.IsLogNeeded) logger.LogEvent(EventLevel.Info, "Login Button Is Clicked" + DateTime.Now.ToString() + _userName, "LoginPageViewModel/LoginClicked ");
                UserServices lobjUserServices = new UserServices();
                lobjUserServices.Initialize();
                if (Utility.IsNetworkAvilable())
                {
                    BasePageModel.ShowProgressbar(AppResources.Signinprogress);
                    // From here on the credentials come from App.username1 and App.Password1.
                    _userName = App.username1;
                    _password = App.Password1;
                    if (!string.IsNullOrEmpty(_userName) && !string.IsNullOrEmpty(_password))
                    {

                        UserLoginRequest loginObject;
                        // The brand is chosen by comparing strings: the Solvimex brand id is sent
                        // only when App.AppBrandName equals the SOLVIMEX enum name, and every
                        // other brand sends the Carrier id.
                        if (App.AppBrandName == Constants.AppBranding.SOLVIMEX.ToString())
                        {
                            loginObject = new UserLoginRequest
                            {
                                Username = _userName.Trim(),
                                Password = _password,
                                BrandId = Constants.Solvimex
                            };
                        }
                        else
                        {
                            loginObject = new UserLoginRequest
                            {
                                Username = _userName.Trim(),
                                Password = _password,
                                BrandId = Constants.Carrier
                            };
                        }
                        if (Constants.IsLogNeeded) logger.LogEvent(EventLevel.Info, "MakeUserLogin - Api Request " + DateTime.Now.ToString() + _userName, "MakeUserLogin");
                        var result = await UserServices.MakeUserLogin(loginObject);
                        // A failure with exactly this message is treated as being offline: loading
                        // is hidden, the offline alert is shown, and the handler returns without
                        // counting the attempt.
                        if (result.IsSuccess == false && result.Message == "Call to the API failed")
                        {
                            UserDialogs.Instance.HideLoading();
                            BasePageModel.ShowAlert(AppResources.DeviceisofflinePleasecheckinternetconnectivity);
                            return;
                        }
                        if (Constants.IsLogNeeded) logger.LogEvent(EventLevel.Info, "MakeUserLogin - Api Response " + DateTime.Now.ToString() + _userName, "MakeUserLogin");
                        if (Constants.IsLogNeeded) logger.LogEvent(EventLevel.Info, "Resp" + _userName + " " + result.IsSuccess + " " + result.StatusCode, "MakeUserLogin");
                        // When the shared counter is already at 3 or above, the result is ignored
                        // and the maximum-attempts popup is sent even if the credentials were
                        // accepted.
                        if (App.nFailedAttempts < MAX_ATTEMPTS)
                        {
                            if (result.IsSuccess)
                            {
                                if (Constants.IsLogNeeded) logger.LogEvent(EventLevel.Info, "Login Response Success " + _userName, "MakeUserLogin");
                                // Each key is removed before the Add calls below, because Add
                                // throws on a key that already exists. The "Password" key is
                                // cleared here but not written again.
                                if (Xamarin.Forms.Application.Current.Properties.ContainsKey("UserName"))
                                { Xamarin.Forms.Application.Current.Properties.Remove("UserName"); }

                                if (Xamarin.Forms.Application.Current.Properties.ContainsKey("ConsumerID"))
                                { Xamarin.Forms.Application.Current.Properties.Remove("ConsumerID"); }

                                if (Xamarin.Forms.Application.Current.Properties.ContainsKey("ConsumerMasterID"))
                                { Xamarin.Forms.Application.Current.Properties.Remove("ConsumerMasterID"); }

                                if (Xamarin.Forms.Application.Current.Properties.ContainsKey("Password"))
                                { Xamarin.Forms.Application.Current.Properties.Remove("Password"); }

                                if (Xamarin.Forms.Application.Current.Properties.ContainsKey("CountryId"))
                                { Xamarin.Forms.Application.Current.Properties.Remove("CountryId"); }

                                if (Xamarin.Forms.Application.Current.Properties.ContainsKey("ExpirationTime"))
                                { Xamarin.Forms.Application.Current.Properties.Remove("ExpirationTime"); }

                                if (Xamarin.Forms.Application.Current.Properties.ContainsKey("AccessToken"))
                                { Xamarin.Forms.Application.Current.Properties.Remove("AccessToken"); }

                                Xamarin.Forms.Application.Current.Properties.Add("UserName", loginObject.Username);
                                // Keeps a static copy of the trimmed username beside the persisted
                                // property.
                                Constants.userName = loginObject.Username;
                                Xamarin.Forms.Application.Current.Properties.Add("ConsumerID", result.ResObj.consumerId);
                                Xamarin.Forms.Application.Current.Properties.Add("ConsumerMasterID", result.ResObj.consumerMasterId);
                                Xamarin.Forms.Application.Current.Properties.Add("CountryId", result.ResObj.countryId);
                                Xamarin.Forms.Application.Current.Properties.Add("ExpirationTime", result.ExpirationTime);
                                // Only the encrypted form of the access token is stored.
                                Xamarin.Forms.Application.Current.Properties.Add("AccessToken", SecurityHelper.EncryptData(result.ResObj.access_token));
                                await Xamarin.Forms.Application.Current.SavePropertiesAsync();
                                Preferences.StoreUserDetails();
                                // A successful login resets the shared failure counter.
                                App.nFailedAttempts = 0;
                                if (Constants.IsLogNeeded) logger.LogEvent(EventLevel.Info, "Navigating to Home Page" + DateTime.Now.ToString() + _userName, "NavigateAsync");
                                // LoginStatus is set before control passes to the consent and
                                // version check, which receives this page's navigation service.
                                Constants.LoginStatus = true;
                                await Utility.CheckConsumerConsentAppVersion(navigationServices);
                            }
                            else
                            {
                                if (Constants.IsLogNeeded) logger.LogEvent(EventLevel.Info, "Login Response Failure " + _userName, "MakeUserLogin");
                                // The usernames are compared without regard to case after
                                // trimming. Example: with PreviousUserName "a", a failure for " A
                                // " raises the counter; a failure for "b" stores "b" and resets
                                // the counter to 0.
                                if(Constants.PreviousUserName.ToLower() != _userName.Trim().ToLower())
                                {
                                    Constants.PreviousUserName = _userName.Trim();
                                    App.nFailedAttempts = 0;
                                }
                                else
                                {
                                    App.nFailedAttempts++;
                                }
                                // Example: a third failure in a row for the same name takes the
                                // counter from 2 to 3 and requests the maximum-attempts popup.
                                if (App.nFailedAttempts >= MAX_ATTEMPTS)
                                {
                                    BasePageModel.HideProgressbar();
                                    // App.popupcondition is set before the message is sent, so the
                                    // code that handles it can read which case applies.
                                    App.popupcondition = Constants.CustomPopUpText.MaximumLoginAttempts;
                                    MessagingCenter.Send(this, Constants.CustomPopUpText.InstructionsFromLogin);
                                }
                                else if (result.StatusCode.ToLower() == APIErrorStatus.APIError_InvalidUserNameorPassword)
                                {
                                    // The progress hide, the flag and the message are posted
                                    // together to the main thread.
                                    Device.BeginInvokeOnMainThread(()=> {
                                        BasePageModel.HideProgressbar();
                                        App.popupcondition = Constants.CustomPopUpText.IncorrectUsernameorPassword;
                                        MessagingCenter.Send(this, Constants.CustomPopUpText.InstructionsFromLogin);
                                    });

                                }
                                else
                                {
                                    // Any other failure status gives the generic error alert.
                                    BasePageModel.ShowAlert(AppResources.SomethingWentWrong);
                                }
                            }
                        }
                        else
                        {
                            // Reached only when the counter was already at the limit before this
                            // login call.
                            if (Constants.IsLogNeeded) logger.LogEvent(EventLevel.Info, "Reset Password  " + _userName, "MakeUserLogin");

                            BasePageModel.HideProgressbar();
                            App.popupcondition = Constants.CustomPopUpText.MaximumLoginAttempts;
                            MessagingCenter.Send(this, Constants.CustomPopUpText.InstructionsFromLogin);
                        }

                    }
                }
                else
                {
                    if (Constants.IsLogNeeded) logger.LogEvent(EventLevel.Info, "Device Connectivity " + _userName, "MakeUserLogin");
                    BasePageModel.ShowAlert(AppResources.DeviceisofflinePleasecheckinternetconnectivity);
                }
                // Ends the loading indicator on every path that finishes without an early return
                // or an exception.
                UserDialogs.Instance.HideLoading();
            }
            catch (Exception ex)
            {
                // Exceptions are logged when IsLogNeeded is set, and the user is shown a
                // generic error.
                UserDialogs.Instance.HideLoading();
                BasePageModel.ShowAlert(AppResources.SomethingWentWrong);

                if (Constants.IsLogNeeded) logger.LogEvent(EventLevel.Exception, "LoginPage Exception:" + ex.Message + _userName, ex.StackTrace);
            }
        }
        public void OnNavigatedFrom(INavigationParameters parameters)
        {
            // Removes the two handlers added in OnNavigatedTo, so a later OnNavigatedTo does not
            // register a second copy of each.
            MessagingCenter.Unsubscribe<SubmitInformationPopupPage>(this, Constants.CustomPopUpText.GoToForgotPasswordPage);
            MessagingCenter.Unsubscribe<SubmitInformationPopupPage>(this, Constants.CustomPopUpText.GoToUserLoginFormPage);
        }
        public void OnNavigatedTo(INavigationParameters parameters)
        {
            // Only messages sent by a SubmitInformationPopupPage instance reach these handlers.
            MessagingCenter.Subscribe<SubmitInformationPopupPage>(this, Constants.CustomPopUpText.GoToForgotPasswordPage, OnForgotPassword);
            MessagingCenter.Subscribe<SubmitInformationPopupPage>(this, Constants.CustomPopUpText.GoToUserLoginFormPage, OnIncorrectUserName);
        }
        private void OnForgotPassword(SubmitInformationPopupPage obj)
        {
            try
            {
                // The try covers only posting the lambda to the main thread; an exception from the
                // awaited navigation inside it is not caught here.
                Device.BeginInvokeOnMainThread(async () => {
                    await navigationServices.NavigateAsync("ForgotPasswordPage");
                });
            }
            catch (Exception ex)
            {
                Utility.HandleExceptionWithoutAlert(ex);
            }
        }
        private void OnIncorrectUserName(SubmitInformationPopupPage obj)
        {
            try
            {
                // Like OnForgotPassword, this posts the navigation to the main thread, so the
                // surrounding try does not see errors raised during the navigation.
                Device.BeginInvokeOnMainThread(async () => {
                    // The absolute path rebuilds the stack with the login form on top of
                    // SolvimexLoginPage.
                    await navigationServices.NavigateAsync("/NavigationPage/SolvimexLoginPage/UserLoginFormPage");
                });
            }
            catch (Exception ex)
            {
                Utility.HandleExceptionWithoutAlert(ex);
            }
        }
    }
}
