/*
 * Signs a user in with a username and password, stores the returned session data in the
 * application's persisted property dictionary, and then opens the home stack. Other commands lead
 * to registration, password recovery and a PDF guide. LoginClicked checks connectivity, calls the
 * login service, and counts failures in the attempts field, which starts from Constants.count.
 * Once attempts reaches MAX_ATTEMPTS, the service is still called, but its result is ignored and a
 * reset-password alert is shown. On success the handler replaces each session key, saves the
 * properties, resets attempts, and starts the MQTT connection if a stored hub key exists, all
 * before navigating.
 */
using System;
using System.Threading.Tasks;
using Acr.UserDialogs;
using Newtonsoft.Json;
using Prism.Commands;
using Prism.Mvvm;
using Prism.Navigation;
using SmartAC.common;
using SmartAC.Helper;
using SmartAC.Models.Userservices.UserLoginModel;
using SmartAC.Resx;
using SmartAC.Services.UserServices;
using Xamarin.Forms;

namespace SmartAC.ViewModels
{
    public class LoginPageViewModel : BindableBase, INavigationAware, INavigatedAware
    {
        INavigationService navigationServices;
        public DelegateCommand ForgotCommand { get; set; }
        public DelegateCommand RegisterCommand { get; set; }
        public DelegateCommand DemoCommand { get; set; }
        public DelegateCommand OpenPdfPageCommand { get; set; }
        public DelegateCommand LoginCommand { get; set; }
        /// <summary>
        /// Credentials for LoginClicked, which goes on only when both are non-empty; only the
        /// username is trimmed before sending.
        /// </summary>
        public string _userName { get; set; }
        public string _password { get; set; }

        /// <summary>
        /// Each new page model starts counting from the shared Constants.count value, not
        /// necessarily from zero.
        /// </summary>
        private int attempts = Constants.count;
        /// <summary>
        /// The failure threshold checked after every login call.
        /// </summary>
        private int MAX_ATTEMPTS = 3;
        public LoginPageViewModel(INavigationService navigationService)
        {
            navigationServices = navigationService;
            ForgotCommand = new DelegateCommand(ForgetPasswordClicked);
            RegisterCommand = new DelegateCommand(SignupUser);
            DemoCommand = new DelegateCommand(DemoButtonClicked);
            LoginCommand = new DelegateCommand(LoginClicked);
            OpenPdfPageCommand = new DelegateCommand(OpenPdfPage);
        }

        /// <summary>
        /// The file name is placed in the static before navigating. The absolute path rebuilds the
        /// stack as navigation page, login page, then viewer.
        /// </summary>
        private async void OpenPdfPage()
        {
            App.PDFFileName = AppResources.HowtoaddAC;
            await navigationServices.NavigateAsync("/NavigationPage/LoginPage/PdfViewerPage");
        }

        private async void LoginEvent()
        {
            await navigationServices.NavigateAsync("UserLoginFormPage");
        }
        public async void LoginClicked()
        {
            try
            {
                UserServices lobjUserServices = new UserServices();
                lobjUserServices.Initialize();
                if (Utility.IsNetworkAvilable())
                {
                    // The progress indicator appears before the empty-field check, and every path
                    // that does not throw reaches the HideProgressbar call at the end.
                    BasePageModel.ShowProgressbar(AppResources.Signinprogress);
                    if (!string.IsNullOrEmpty(_userName) && !string.IsNullOrEmpty(_password))
                    {
                        UserLoginRequest loginObject = new UserLoginRequest
                        {
                            Username = _userName.Trim(),
                            Password = _password,
                            BrandId = Constants.Solvimex
                        };
                        // The service is called before the attempt limit is checked, so a blocked
                        // user still sends the request.
                        var result = await UserServices.MakeUserLogin(loginObject);
                        // Example starting from 0: three failed logins raise attempts to 1, 2 and
                        // 3, each showing the server message. Any later tap goes to the
                        // reset-password alert, whatever the result.
                        if (attempts < MAX_ATTEMPTS)
                        {
                            if (result.IsSuccess)
                            {
                                // Each key is removed first because the properties dictionary's
                                // Add throws on a key that already exists.
                                if (Xamarin.Forms.Application.Current.Properties.ContainsKey("UserName"))
                                { Xamarin.Forms.Application.Current.Properties.Remove("UserName"); }

                                if (Xamarin.Forms.Application.Current.Properties.ContainsKey("ConsumerID"))
                                { Xamarin.Forms.Application.Current.Properties.Remove("ConsumerID"); }

                                if (Xamarin.Forms.Application.Current.Properties.ContainsKey("ConsumerMasterID"))
                                { Xamarin.Forms.Application.Current.Properties.Remove("ConsumerMasterID"); }

                                if (Xamarin.Forms.Application.Current.Properties.ContainsKey("CountryId"))
                                { Xamarin.Forms.Application.Current.Properties.Remove("CountryId"); }

                                if (Xamarin.Forms.Application.Current.Properties.ContainsKey("ExpirationTime"))
                                { Xamarin.Forms.Application.Current.Properties.Remove("ExpirationTime"); }

                                if (Xamarin.Forms.Application.Current.Properties.ContainsKey("AccessToken"))
                                { Xamarin.Forms.Application.Current.Properties.Remove("AccessToken"); }

                                if (Xamarin.Forms.Application.Current.Properties.ContainsKey("ConfirmationStatus"))
                                { Xamarin.Forms.Application.Current.Properties.Remove("ConfirmationStatus"); }

                                Xamarin.Forms.Application.Current.Properties.Add("UserName", loginObject.Username);
                                Xamarin.Forms.Application.Current.Properties.Add("ConsumerID", result.ResObj.consumerId);
                                Xamarin.Forms.Application.Current.Properties.Add("ConsumerMasterID", result.ResObj.consumerMasterId);
                                Xamarin.Forms.Application.Current.Properties.Add("CountryId", result.ResObj.countryId);
                                Xamarin.Forms.Application.Current.Properties.Add("ExpirationTime", result.ExpirationTime);
                                // The access token is persisted only in the form returned by
                                // SecurityHelper.EncryptData.
                                Xamarin.Forms.Application.Current.Properties.Add("AccessToken", SecurityHelper.EncryptData(result.ResObj.access_token));
                                // The dictionary is written to storage before the Preferences
                                // helpers run.
                                await Xamarin.Forms.Application.Current.SavePropertiesAsync();
                                Preferences.StoreUserDetails();
                                Preferences.ConfirmationPopUpStatus();
                                // A successful login clears the failure count for this page model.
                                attempts = 0;

                                // The MQTT setup runs on the thread pool but is awaited, so
                                // navigation to the home stack waits until it finishes.
                                if (IsIOTHubRegistrationDone())
                                {
                                    await Task.Run(async () => { await InitializeMqttConnection(); });
                                }

                                // The absolute path replaces the stack with the menu, a navigation
                                // page and the home page.
                                await navigationServices.NavigateAsync("/MenuPage/NavigationPage/HomePage");
                            }
                            else
                            {
                                attempts++;
                                if (attempts > MAX_ATTEMPTS)
                                {
                                    UserDialogs.Instance.Alert(result.Message, AppResources.Attemp, AppResources.Ok);
                                }
                                else
                                {
                                    BasePageModel.ShowAlert(result.Message);
                                }
                            }
                        }
                        else
                        {
                            UserDialogs.Instance.Alert("Please reset the password", AppResources.Alert, "OK");
                        }
                    }
                    else
                    {
                        BasePageModel.ShowAlert(AppResources.LoginAlertMeaasge);
                    }
                }
                else
                    BasePageModel.ShowAlert(AppResources.DeviceisofflinePleasecheckinternetconnectivity);
                BasePageModel.HideProgressbar();
            }
            catch (Exception ex)
            {
                // The progress indicator is hidden here as well, because the normal hide call is
                // skipped when an exception is thrown.
                BasePageModel.HideProgressbar();
                BasePageModel.ShowAlert(ex.Message);
            }
        }
        /// <summary>
        /// Returns true only when the "SharedAceeskey" property exists and its string form is not
        /// empty; a missing key leaves s null and gives false.
        /// </summary>
        private bool IsIOTHubRegistrationDone()
        {
            var result = false;
            object s;
            Application.Current.Properties.TryGetValue("SharedAceeskey",out s);
            if(s !=null && !string.IsNullOrEmpty(s.ToString()))
            {
                result = true;
            }
            return result;
        }
        /// <summary>
        /// Uses the MQTT service singleton, calls Initialize with false, and does nothing when no
        /// instance is returned.
        /// </summary>
        private async Task InitializeMqttConnection()
        {
            var mqttservice = Services.MQTTServices.MQTTServices.GetInstance;
            if (mqttservice != null)
            {
                await mqttservice.Initialize(false);
            }
        }
        private void DemoButtonClicked()
        {
        }
        private void SignupUser()
        {
            // The navigation is not awaited; it pushes the registration page onto the current
            // stack.
            navigationServices.NavigateAsync("UserRegistrationPage");
        }

        private void ForgetPasswordClicked()
        {
            // Like signup, this pushes a page onto the current stack without awaiting the
            // navigation.
            navigationServices.NavigateAsync("ForgotPasswordPage");
        }
        public void OnNavigatedFrom(INavigationParameters parameters)
        {
        }

        public void OnNavigatedTo(INavigationParameters parameters)
        {
        }
        public interface IHandleBackButton
        {
            void CloseApp();
        }
    }
}
