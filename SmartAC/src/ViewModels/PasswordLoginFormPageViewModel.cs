/*
 * Handles the login password step: the command trims the shared App.Password1, shows an alert if a
 * space remains inside it, and otherwise navigates to MainLoginPage.
 */
using Prism.Commands;
using Prism.Mvvm;
using Prism.Navigation;
using SmartAC.Resx;
using Acr.UserDialogs;
using System;

namespace SmartAC.ViewModels
{
    public class PasswordLoginFormPageViewModel : BindableBase
    {
        INavigationService navigationServices;
        public DelegateCommand PasswordEventCommand { get; set; }
        public PasswordLoginFormPageViewModel(INavigationService navigationService)
        {
            navigationServices = navigationService;
            PasswordEventCommand = new DelegateCommand(PasswordEventCommandClick);
        }
        /// <summary>
        /// App.Password1 must be non-null before this runs, since Trim is called on it directly.
        /// </summary>
        public void checkPasswordCondition()
        {
            // Trimming first means only interior spaces reach the check: " ab c " becomes "ab c"
            // and is rejected, while " abc " passes.
            App.Password1 = App.Password1.Trim();
            if (App.Password1.Contains(" "))
            {
                UserDialogs.Instance.Alert(SmartAC.Resx.AppResources.PasswordshouldnotcontainSpaces, "Alert", SmartAC.Resx.AppResources.Ok);
                return;
            }
            else
            {
                navigationServices.NavigateAsync("MainLoginPage");
            }
        }
        void PasswordEventCommandClick()
        {
            App.Password1 = App.Password1?.Trim() ?? string.Empty;
            checkPasswordCondition();
        }
    }
}
