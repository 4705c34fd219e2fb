/*
 * Changes the password of the account stored in Constants.userName. The command validates
 * ResetPasswordText with BasePageModel.IsPasswordValid, maps any error code to a localized alert,
 * and sends the request only on code 0. ChangePasswordRequest checks connectivity, shows a loading
 * overlay, builds a request from the user name and the app's brand, and calls the user service.
 * Every path that shows the overlay hides it again before alerting, and only a successful response
 * navigates back.
 */
using System;
using Acr.UserDialogs;
using Prism.Commands;
using Prism.Mvvm;
using Prism.Navigation;
using SmartAC.common;
using SmartAC.Helper;
using static SmartAC.Models.Userservices.UserRegistrationModel;
using SmartAC.Resx;
using SmartAC.Services.UserServices;
using Xamarin.Forms;

namespace SmartAC.ViewModels
{
    public class ChangePasswordPageViewModel : BindableBase, INavigationAware
    {
        INavigationService navigationServices;
        /// <summary>
        /// Holds the latest validation message; it is reassigned before each alert that uses it.
        /// </summary>
        string message;
        string _resetPasswordText;
        public DelegateCommand PasswordEventCommand
        {
            get;
            set;
        }

        public string ResetPasswordText
        {
            get => _resetPasswordText;
            set
            {
                _resetPasswordText = value;
                RaisePropertyChanged("ResetPasswordText");
            }
        }

        /// <summary>
        /// The On navigated from.
        /// </summary>
        /// <param name="parameters">Parameters.</param>
        public void OnNavigatedFrom(INavigationParameters parameters)
        {

        }

        /// <summary>
        /// On the navigated to.
        /// </summary>
        /// <param name="parameters">Parameters.</param>
        public void OnNavigatedTo(INavigationParameters parameters)
        {

        }

        /// <summary>
        /// Initializes a new instance of the <see cref="T:ChangePasswordPageViewModel"/> class.
        /// </summary>
        /// <param name="navigationService">Navigation service.</param>
        public ChangePasswordPageViewModel(INavigationService navigationService)
        {
            navigationServices = navigationService;

            PasswordEventCommand = new DelegateCommand(ExecuteResetPassword);
        }

        private void ExecuteResetPassword()
        {
            CheckPasswordCondition();
        }

        /// <summary>
        /// Chacks the password condition
        /// </summary>
        public void CheckPasswordCondition()
        {

            // Empty input gets the generic all-inputs alert here, so IsPasswordValid only sees
            // non-empty text.
            if (!string.IsNullOrEmpty(_resetPasswordText))
            {
                // Each non-zero code selects its message in the chain below, e.g. "abcdef" gives 4
                // and shows NumericCaseValidation.
                var CodeRes = BasePageModel.IsPasswordValid(_resetPasswordText);
                if (CodeRes == 0)
                {
                    ChangePasswordRequest();
                }
                else
                {
                    if (CodeRes == -1)
                    {
                        message = AppResources.PasswordEmpty;
                    }
                    else if (CodeRes == 1)
                    {
                        message = AppResources.LowerCaseValidation;
                    }
                    else if (CodeRes == 3)
                    {
                        message = AppResources.MinMaxValidation;
                    }
                    else if (CodeRes == 4)
                    {
                        message = AppResources.NumericCaseValidation;
                    }
                    else if (CodeRes == 5)
                    {
                        message = AppResources.SpecialCaseValidation;
                    }
                    else if (CodeRes == 6)
                    {
                        message = AppResources.PasswordshouldnotcontainSpaces;
                    }
                    Utility.ShowAlertMessageAysnc(AppResources.Alert, message);
                }
            }
            else
            {
                Utility.ShowAlertMessageAysnc(AppResources.Alert, AppResources.Pleaseprovideallinputs);
            }
        }
       
        /// <summary>
        /// Exceptions are caught inside. Because the method is async void, the caller gets nothing
        /// to await, so CheckPasswordCondition returns before the request finishes.
        /// </summary>
        private async void ChangePasswordRequest()
        {
            try
            {
                // Checked before the overlay is shown, so the offline alert needs no
                // HideProgressbar.
                if (!Utility.IsNetworkAvilable())
                {
                    Utility.ShowAlertMessageAysnc(AppResources.Alert, AppResources.DeviceisofflinePleasecheckinternetconnectivity);
                    return;
                }

                BasePageModel.ShowProgressbar(AppResources.ChangePasswordInProgress);

                // The account comes from the stored user name, not from any field on this page. It
                // is trimmed before sending, e.g. " name " becomes "name".
                var Email = Constants.userName;

                UserServices user = new UserServices();
                user.Initialize();

                if (!string.IsNullOrEmpty(Email))
                {
                    var userName = Email.Trim();

                    UserRegistrationRequest userRegReq;
                    // The brand id sent with the request depends on the running app branding; any
                    // brand other than SOLVIMEX uses Carrier.
                    if(App.AppBrandName == Constants.AppBranding.SOLVIMEX.ToString())
                    {
                        userRegReq = new UserRegistrationRequest
                        {
                            UserName = userName,
                            Password = _resetPasswordText,
                            BrandId = Constants.Solvimex
                        };
                    }
                    else
                    {
                        userRegReq = new UserRegistrationRequest
                        {
                            UserName = userName,
                            Password = _resetPasswordText,
                            BrandId = Constants.Carrier
                        };
                    }

                   
                    // IsSuccess on the result decides the branch; on failure, a null Message falls
                    // back to ChangePasswordFailed.
                    var response = await UserServices.MakeUserChangePassword(userRegReq);

                    if (response.IsSuccess)
                    {
                        BasePageModel.HideProgressbar();
                        // The success alert is awaited, so the page goes back only after the user
                        // dismisses it.
                        await UserDialogs.Instance.AlertAsync(response.Message);
                        await navigationServices.GoBackAsync();
                    }
                    else
                    {
                        BasePageModel.HideProgressbar();
                        BasePageModel.ShowAlert( (response?.Message) ?? AppResources.ChangePasswordFailed);
                    }
                }
                else
                {
                    // Here and in the catch block, the overlay is hidden through the main thread
                    // before the alert is raised.
                    Device.BeginInvokeOnMainThread(() =>
                    {
                        BasePageModel.HideProgressbar();
                    });
                    BasePageModel.ShowAlert(AppResources.Pleaseenterallthefields);
                }
            }

            catch (Exception exp)
            {
                // Any failure, including one from the service call, is logged, the overlay is
                // removed and a generic failure alert is shown; the page stays open.
                Utility.HandleExceptionWithoutAlert(exp);
                Device.BeginInvokeOnMainThread(() =>
                {
                    BasePageModel.HideProgressbar();
                });
                BasePageModel.ShowAlert(AppResources.ChangePasswordFailed);
            }
        }
    }
}
