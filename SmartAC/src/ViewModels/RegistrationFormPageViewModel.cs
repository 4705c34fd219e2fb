/*
 * Handles the e-mail step of registration. The command validates App.emailAddress, asks the user
 * service whether the address is already registered for the app's brand, and stores the returned
 * country id and name in App. A country id of 0 shows the service message and opens the login
 * page. Any other id continues through NavigateFromRegisterEmail to the country page or the
 * user-name page.
 */
using Prism.Commands;
using Prism.Mvvm;
using Prism.Navigation;
using SmartAC.Helper;
using SmartAC.Resx;
using SmartAC.Services.UserServices;
using System;
using static SmartAC.common.Constants;
using Acr.UserDialogs;
using SmartAC.Models.Userservices.UserEmailAlreadyRegisterModel;

namespace SmartAC.ViewModels
{
    public class RegistrationFormPageViewModel : BindableBase
    {
        INavigationService navigationServices;
        public DelegateCommand EmailEventCommand { get; set; }
        /// <summary>
        /// Initial text bound to the e-mail field. The lookup itself reads App.emailAddress, not
        /// this property.
        /// </summary>
        string emailaddress = "Enter Email Address";
        public RegistrationFormPageViewModel(INavigationService navigationService)
        {
            navigationServices = navigationService;
            EmailEventCommand = new DelegateCommand(GoToCountryPage);
        }

        void GoToCountryPage()
        {
            CheckEmailAlreadyRegistered();

        }
        public string EmailAddress
        {
            get { return emailaddress; }
            set
            {
                emailaddress = value;
                RaisePropertyChanged("EmailAddress");
            }
        }
        private async void CheckEmailAlreadyRegistered()
        {
            try
            {
                // An invalid address returns silently here, with no alert shown.
                if (!(Utility.IsEmailIdValid(App.emailAddress)))
                    return;

                if (!Utility.IsNetworkAvilable())
                {
                    Utility.ShowAlertMessageAysnc(AppResources.Alert, AppResources.DeviceisofflinePleasecheckinternetconnectivity);
                    return;
                }

                UserServices _userServices;
                _userServices = new UserServices();
                // A new service is created and initialized for every lookup.
                _userServices.Initialize();
                App.CheckRegistrationPageCondition = false;
                BasePageModel.ShowProgressbar(AppResources.LoadingData);

                UserEmailAlreadyRegisterRequest userEmailAlreadyRegisterRequest = null;
                // The brand id sent depends only on App.AppBrandName: the SOLVIMEX brand sends
                // Solvimex, and every other brand sends Carrier.
                if (App.AppBrandName == AppBranding.SOLVIMEX.ToString())
                {
                    userEmailAlreadyRegisterRequest = new UserEmailAlreadyRegisterRequest()
                    {
                        emailId = App.emailAddress,
                        BrandId = Solvimex
                    };
                }
                else
                {
                    userEmailAlreadyRegisterRequest = new UserEmailAlreadyRegisterRequest()
                    {
                        emailId = App.emailAddress,
                        BrandId = Carrier
                    };
                }

                var task = await _userServices.CheckUserEmailAlreadyRegistered(userEmailAlreadyRegisterRequest);
                // When the service returns null, App.countryId keeps its earlier value, and that
                // value decides the branches below.
                if (task != null)
                {
                    var result = task.ResObj;
                    App.countryId = task.ResObj.CountryId;
                    App.countryName = task.ResObj.CountryName;
                }

                // A country id of 0 takes the already-registered route. The progress bar is hidden
                // before the alert so it does not cover it.
                if (App.countryId == 0)
                {
                    BasePageModel.HideProgressbar();
                    await UserDialogs.Instance.AlertAsync(task?.Message ?? AppResources.SomethingWentWrong, default(string), AppResources.Ok);
                    await navigationServices.NavigateAsync("/NavigationPage/SolvimexLoginPage");
                }

                // Any non-zero id, including -1, continues to the second validation and page
                // choice.
                if (App.countryId != 0)
                    NavigateFromRegisterEmail();
            }
            catch (Exception ex)
            {
                BasePageModel.HideProgressbar();
                BasePageModel.ShowAlert(ex.Message);
            }
            finally
            {
                // Runs on every exit, so the progress bar is hidden whether the lookup navigated,
                // returned early or threw.
                BasePageModel.HideProgressbar();
            }
        }

        /// <summary>
        /// Re-checks the trimmed address with ValidateEmail and shows an alert for empty or
        /// malformed input. Exceptions go to HandleExceptionWithoutAlert instead of propagating.
        /// </summary>
        public async void NavigateFromRegisterEmail()
        {
            try
            {
                App.emailAddress = App.emailAddress.Trim();
                if (!string.IsNullOrEmpty(App.emailAddress))
                {
                    if (Utility.ValidateEmail(App.emailAddress.Trim()))
                    {
                        // A country id of -1 leads to CountryPage. Any other non-zero id goes to
                        // UserNamePage.
                        if (App.countryId == -1)
                        {
                            await navigationServices.NavigateAsync("CountryPage");
                        }
                        else
                        {
                            await navigationServices.NavigateAsync("UserNamePage");
                        }

                    }
                    else
                    {
                        Utility.ShowAlertMessageAysnc(AppResources.Alert, AppResources.PleaseEnterCorrectEmailaddress);
                    }
                }
                else
                {
                    Utility.ShowAlertMessageAysnc(AppResources.Alert, AppResources.Emailaddresscannotbeempty);
                }
            }
            catch (Exception ex)
            {
                Utility.HandleExceptionWithoutAlert(ex);
            }
        }
    }
}
