/*
 * Backs the account-deletion confirmation popup. Delete goes back with DeleteUserAccountPopupPage
 * set to true, which DeleteUserAccountPageViewModel reads in OnNavigatedTo to start deletion.
 * Cancel goes back with no parameters, so nothing is deleted.
 */
using Prism.Commands;
using Prism.Mvvm;
using Prism.Navigation;

namespace SmartAC.ViewModels
{
    public class DeleteUserConfirmPopupPageViewModel : BindableBase
    {

        INavigationService _navigationService { get; }

        public DelegateCommand NavigateCancelBtnCommand { get; }

        public DelegateCommand NavigateDeleteBtnCommand { get; }

        public DeleteUserConfirmPopupPageViewModel(INavigationService navigationService)
        {
            _navigationService = navigationService;
            NavigateCancelBtnCommand = new DelegateCommand(OnNavigateCancelBtnCommandExecuted);
            NavigateDeleteBtnCommand = new DelegateCommand(OnNavigateDeleteBtnCommandExecuted);
        }

        async void OnNavigateDeleteBtnCommandExecuted()
        {
            var parameters = new NavigationParameters();
            // This key and its true value must match what the account page checks before deleting.
            parameters.Add("DeleteUserAccountPopupPage", true);
            await _navigationService.GoBackAsync(parameters);
        }

        async void OnNavigateCancelBtnCommandExecuted()
        {
            await _navigationService.GoBackAsync();
        }
    }
}
