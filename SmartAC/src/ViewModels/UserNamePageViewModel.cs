/*
 * Checks the shared App.regusername against three rules in order: empty, shorter than six, and not
 * alphanumeric. Only the first failing rule's alert is shown. A name that passes either goes back
 * or moves on to PasswordPage.
 */
using Prism.Commands;
using Prism.Mvvm;
using Prism.Navigation;
using SmartAC.Helper;
using SmartAC.Resx;

namespace SmartAC.ViewModels
{
    /// <summary>
    /// The registration's user name step. After a name was refused as taken, the new name goes back to
    /// the registration summary instead of on to the password step.
    /// </summary>
    public class UserNamePageViewModel : BindableBase
    {
        INavigationService navigationServices;
        public DelegateCommand UserNameEventCommand { get; set; }

        public UserNamePageViewModel(INavigationService navigationService)
        {
            navigationServices = navigationService;
            UserNameEventCommand = new DelegateCommand(UserNameEventCommandClick);
        }

        async void UserNameEventCommandClick()
        {
            // Trimming happens before the length check. For example, " abcde " becomes "abcde",
            // which has length 5 and fails.
            App.regusername = App.regusername?.Trim();
            if (string.IsNullOrEmpty(App.regusername))
            {
                Utility.ShowAlertMessageAysnc(AppResources.Alert, AppResources.UserNamecannotbeempty);
            }
            else if (App.regusername.Length < 6)
            {
                Utility.ShowAlertMessageAysnc(AppResources.Alert, AppResources.UsernameErrorLength);
            }
            else if (!Utility.IsAlphaNumeric(App.regusername))
            {
                Utility.ShowAlertMessageAysnc(AppResources.Alert, AppResources.Pleaseenteralphanumericusernamewithoutspaces);
            }
            else if (App.CheckRegistrationPageCondition)
            {
                // The flag is cleared before going back, so the next valid name moves on to
                // PasswordPage unless the flag is set again.
                App.CheckRegistrationPageCondition = false;
                await navigationServices.GoBackAsync();
            }
            else
            {
                await navigationServices.NavigateAsync("PasswordPage");
            }
        }
    }
}
