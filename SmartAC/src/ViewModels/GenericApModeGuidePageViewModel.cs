/*
 * Drives a guide popup shown when AC registration fails with some ACRegistrationStatus.
 * ShowGenericApModeGuidePopup first clears matching pages from the Rg popup stack, then navigates
 * to a fresh one and passes the status under "FailureStatus". OnNavigatedTo stores that status,
 * and the OK button goes back with it under "RetryAdapterProvisioning".
 * HideGenericApModeGuidePopup clears the same pages without opening one. Both static helpers set
 * Constants.IsWIFIRouterFailureHeaderText to true and are async void, so callers cannot await
 * them.
 */
using Prism.Common;
using Prism.Mvvm;
using Prism.Navigation;
using SmartAC.common;
using static SmartAC.common.Constants;
using System;
using System.Linq;
using System.Windows.Input;
using Prism.Commands;
using Rg.Plugins.Popup.Services;

namespace SmartAC.ViewModels
{
    public class GenericApModeGuidePageViewModel : BindableBase, INavigationAware
    {
        private INavigationService _navigationService { get; }

        public ICommand OkButtonCommand { get; set; }

        ACRegistrationStatus FailureStatus;

        public GenericApModeGuidePageViewModel(INavigationService navigationService)
        {
            _navigationService = navigationService;

            OkButtonCommand = new DelegateCommand(OkButtonCommandClicked);

        }

        private void OkButtonCommandClicked()
        {
            var navigationParams = new NavigationParameters();
            // Hands back the status received in OnNavigatedTo so the previous page can act on it;
            // if none arrived, the field's default value is sent.
            navigationParams.Add("RetryAdapterProvisioning", FailureStatus);
            _navigationService.GoBackAsync(navigationParams);
        }

        /// <summary>
        /// Keeps at most one guide open. Matching pages are counted by type name, then each of them
        /// is removed from the stack.
        /// </summary>
        public static async void ShowGenericApModeGuidePopup(INavigationService navigationService, ACRegistrationStatus status)
        {
            Constants.IsWIFIRouterFailureHeaderText = true;

            var stack = Rg.Plugins.Popup.Services.PopupNavigation.Instance.PopupStack;

            //close any open guide popup from the stack before opening it again
            Rg.Plugins.Popup.Pages.PopupPage existingPage = null;
            // Pages are matched by runtime type name only, so any type named
            // GenericApModeGuidePage counts whatever its namespace.
            int count = 0;
            foreach (var page in stack)
            {
                if (page.GetType().Name == "GenericApModeGuidePage")
                {
                    existingPage = page;
                    count++;
                }
            }


            if (existingPage != null)
            {
                // Each RemovePageAsync removes the topmost guide popup, leaving other popups in place.
                for (int i = 0; i < count; i++)
                {
                    // Each pass looks up the last match again instead of reusing existingPage,
                    // because the stack changes after every removal; with [guide, other, guide]
                    // count is 2, so the first pass removes the later guide and the second the
                    // earlier one.
                    await Rg.Plugins.Popup.Services.PopupNavigation.Instance.RemovePageAsync(Rg.Plugins.Popup.Services.PopupNavigation.Instance.PopupStack.Last(p => p.GetType().Name == "GenericApModeGuidePage"));
                }
            }

            var navigationParams = new NavigationParameters();
            navigationParams.Add("FailureStatus", status);
            // Navigation starts only after every removal has been awaited, and the status goes
            // under "FailureStatus", the key OnNavigatedTo reads.
            await navigationService.NavigateAsync("GenericApModeGuidePage", navigationParams);
        }


        /// <summary>
        /// Removes every guide page from the popup stack, and opens none.
        /// </summary>
        public static async void HideGenericApModeGuidePopup()
        {
            Constants.IsWIFIRouterFailureHeaderText = true;
            var stack = Rg.Plugins.Popup.Services.PopupNavigation.Instance.PopupStack;

            //close every guide popup on the stack
            Rg.Plugins.Popup.Pages.PopupPage existingPage = null;
            int count = 0;
            foreach (var page in stack)
            {
                if (page.GetType().Name == "GenericApModeGuidePage")
                {
                    existingPage = page;
                    count++;
                }
            }


            if (existingPage != null)
            {
                for (int i = 0; i < count; i++)
                {
                    // Uses the same removal as the show helper, running count passes that each
                    // take the last matching page.
                    await Rg.Plugins.Popup.Services.PopupNavigation.Instance.RemovePageAsync(Rg.Plugins.Popup.Services.PopupNavigation.Instance.PopupStack.Last(p => p.GetType().Name == "GenericApModeGuidePage"));
                }
            }

        }

        public void OnNavigatedFrom(INavigationParameters parameters)
        {

        }

        public void OnNavigatedTo(INavigationParameters parameters)
        {
            if (parameters != null)
            {
                if (parameters.ContainsKey("FailureStatus"))
                {
                    // A value of another type makes this cast throw; without the key, the field
                    // keeps its previous value.
                    FailureStatus = (ACRegistrationStatus)parameters["FailureStatus"];
                }
            }
        }
    }
}
