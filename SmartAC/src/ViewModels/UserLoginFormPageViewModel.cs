/*
 * Runs when the login command fires and checks the shared App.username1 value. It opens
 * PasswordLoginFormPage only when that value is not blank.
 */
using Prism.Commands;
using Prism.Mvvm;
using Prism.Navigation;
using SmartAC.Helper;
using SmartAC.Resx;

namespace SmartAC.ViewModels
{
    /// <summary>
    /// The login's user name step: the name typed into App.username1 leads on to the password step.
    /// </summary>
    public class UserLoginFormPageViewModel : BindableBase
    {
        INavigationService navigationServices;
        public DelegateCommand LoginEventCommand { get; set; }

        public UserLoginFormPageViewModel(INavigationService navigationService)
        {
            navigationServices = navigationService;
            LoginEventCommand = new DelegateCommand(LoginEventCommandClick);
        }

        async void LoginEventCommandClick()
        {
            // The trimmed name is written back to App.username1, so later steps see it without
            // surrounding spaces. A null name stays null and fails the check below.
            App.username1 = App.username1?.Trim();
            if (string.IsNullOrEmpty(App.username1))
            {
                Utility.ShowAlertMessageAysnc(AppResources.Alert, AppResources.UserNamecannotbeempty);
                return;
            }
            await navigationServices.NavigateAsync("PasswordLoginFormPage");
        }
    }
}
