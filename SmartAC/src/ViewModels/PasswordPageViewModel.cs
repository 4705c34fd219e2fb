/*
 * Validates the registration password in App.regpassword when the password command runs. It moves
 * on to the terms-and-conditions page only if the password passes and the device is online.
 * BasePageModel.IsPasswordValid returns a code: 0 means valid, and other codes pick a localized
 * alert text. The navigation callbacks do nothing.
 */
using Acr.UserDialogs;
using Prism.Commands;
using Prism.Navigation;
using SmartAC.Helper;
using SmartAC.Resx;
using System;
using Xamarin.Forms;
using Prism.Mvvm;

namespace SmartAC.ViewModels
{
    public class PasswordPageViewModel : BindableBase, INavigationAware, INavigatedAware
    {
        INavigationService navigationServices;

        public DelegateCommand PasswordEventCommand { get; set; }
        /// <summary>
        /// Holds the alert text for the current failure. Because it is a field, a code with no
        /// branch below leaves the previous text in place.
        /// </summary>
        string message;
        public PasswordPageViewModel(INavigationService navigationService)
        {
            navigationServices = navigationService;
            PasswordEventCommand = new DelegateCommand(GoToTermandConditionPage);
        }

        /// <summary>
        /// async void, so callers cannot await it. The empty check comes first, so IsPasswordValid
        /// only ever sees non-empty input.
        /// </summary>
        public async void checkPasswordCondition()
        {
            if (!string.IsNullOrEmpty(App.regpassword))
            {
                // 0 is the only success code. The codes -1, 1, 3, 4, 5 and 6 map to the empty,
                // lowercase, length, digit, special-character and space messages below.
                var i = BasePageModel.IsPasswordValid(App.regpassword);
                if (i == 0)
                {
                    // The network check runs only after the password passes, so an offline device
                    // still gets validation messages first.
                    if (!SmartAC.Helper.Utility.IsNetworkAvilable())
                    {
                        Utility.ShowAlertMessageAysnc(AppResources.Alert, AppResources.DeviceisofflinePleasecheckinternetconnectivity);
                    }
                    else
                    {
                        await navigationServices.NavigateAsync("TermAndConditionPage");
                    }

                }
                else
                {
                    if (i == -1)
                    {
                        message = AppResources.PasswordEmpty;
                    }
                    if (i == 1)
                    {
                        message = AppResources.LowerCaseValidation;
                    }
                    if (i == 3)
                    {
                        message = AppResources.MinMaxValidation;
                    }
                    if (i == 4)
                    {
                        message = AppResources.NumericCaseValidation;
                    }
                    if (i == 5)
                    {
                        message = AppResources.SpecialCaseValidation;
                    }
                    if (i == 6)
                    {
                        message = AppResources.PasswordshouldnotcontainSpaces;
                    }
                    Utility.ShowAlertMessageAysnc(AppResources.Alert, message);

                }
            }
            else
            {
                // A null or empty password skips validation and shows the generic missing-input
                // alert.
                Utility.ShowAlertMessageAysnc(AppResources.Alert, AppResources.Pleaseprovideallinputs);
            }
        }
        void GoToTermandConditionPage()
        {

            checkPasswordCondition();
        }
        public void OnNavigatedFrom(INavigationParameters parameters)
        {

        }

        public void OnNavigatedTo(INavigationParameters parameters)
        {

        }
    }
}
