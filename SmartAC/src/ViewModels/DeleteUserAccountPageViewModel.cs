/*
 * Deletes the signed-in user's account. The delete command only opens a confirmation popup. When
 * that popup navigates back with DeleteUserAccountPopupPage set to true, OnNavigatedTo starts the
 * request. The request sends the stored user name and consumer id together with the entered email,
 * the password and a brand id chosen from the app brand name. On success the server message is
 * shown and the user is logged out. Otherwise the server message, or a fallback text when there is
 * none, appears as an alert.
 */
using Acr.UserDialogs;
using Nito.Mvvm;
using Prism.Commands;
using Prism.Mvvm;
using Prism.Navigation;
using SmartAC.common;
using SmartAC.Helper;
using SmartAC.Models.Userservices;
using SmartAC.Resx;
using SmartAC.Services.UserServices;
using System;
using System.Threading.Tasks;
using Xamarin.Forms;

namespace SmartAC.ViewModels
{
    public class DeleteUserAccountPageViewModel : BindableBase, INavigationAware, INavigatedAware
    {
        INavigationService _navigationService;
        string message;
        private string _emailText;
        private string _passwordText;
        public AsyncCommand DeleteUserEventCommand { get; set; }

        public string EmailText
        {
            get => _emailText;
            set
            {
                _emailText = value;
                RaisePropertyChanged(nameof(EmailText));
            }
        }

        public string PasswordText
        {
            get => _passwordText;
            set
            {
                _passwordText = value;
                RaisePropertyChanged(nameof(PasswordText));
            }
        }

        private async Task DeleteUserAccountRequest()
        {
            try
            {
                var userName = SmartAC.common.Constants.userName;
                string consumerId = SmartAC.common.Constants.consumerId;
                // Starts with the Solvimex id; the branch below sets Carrier for any other brand
                // name.
                Guid brandId = SmartAC.common.Constants.Solvimex;
                if (App.AppBrandName == Constants.AppBranding.SOLVIMEX.ToString())
                {
                    brandId = Constants.Solvimex;
                }
                else
                {
                    brandId = Constants.Carrier;
                }
                UserServices initServices = new UserServices();
                initServices.Initialize();

                UserDeletionModel.UserDeletionRequest deleteDataModel = new UserDeletionModel.UserDeletionRequest { ConsumerId = consumerId, UserName = userName, Password = _passwordText, BrandId = brandId, EmailId = _emailText };
                // The progress bar appears only once the request is built. It is hidden on each
                // path and again in the finally block.
                BasePageModel.ShowProgressbar(AppResources.DeleteAccountInProgress);
                var userDeletionResponse = await UserServices.DeleteUserAccount(deleteDataModel);
                // A null response falls through to the fallback alert below.
                if (userDeletionResponse != null && userDeletionResponse.IsSuccess)
                {
                    BasePageModel.HideProgressbar();
                    // The alert is awaited, so logout happens only after the user dismisses it.
                    await UserDialogs.Instance.AlertAsync(userDeletionResponse.Message, null);
                    UserServices.Logout(_navigationService);
                    return;
                }
                BasePageModel.HideProgressbar();
                BasePageModel.ShowAlert(userDeletionResponse?.Message ?? AppResources.FailToDeleteAccount);

            }
            catch (Exception ex)
            {
                // Exceptions are logged without an alert, and the finally block still hides the
                // progress bar.
                Helper.Utility.HandleExceptionWithoutAlert(ex);
            }
            finally
            {
                BasePageModel.HideProgressbar();
            }
        }

        public void OnNavigatedFrom(INavigationParameters parameters)
        {

        }

        public void OnNavigatedTo(INavigationParameters parameters)
        {
            if (parameters != null)
            {
                // Any other return to this page leaves the account untouched. The cast throws if
                // the parameter is present but not a bool.
                if (parameters.ContainsKey("DeleteUserAccountPopupPage") && (bool)parameters["DeleteUserAccountPopupPage"])
                {
                    DeleteUserAccountRequest();
                }
            }
        }

        public DeleteUserAccountPageViewModel(INavigationService navigationService)
        {
            _navigationService = navigationService;
            // The Nito.Mvvm AsyncCommand wraps the Task-returning handler.
            DeleteUserEventCommand = new AsyncCommand(ExecuteDeleteUser);
        }

        private async Task ExecuteDeleteUser()
        {
            await _navigationService.NavigateAsync("DeleteUserConfirmPopupPage");
        }
    }
}
