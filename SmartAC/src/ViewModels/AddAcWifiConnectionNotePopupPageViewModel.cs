/*
 * Handles the two buttons of a note popup shown before adding an air conditioner over Wi-Fi: OK
 * moves on to AddAcByAdapterTypePage, and Cancel returns to the previous page with a flag naming
 * this popup.
 */
using System;
using Prism.Commands;
using Prism.Mvvm;
using Prism.Navigation;

namespace SmartAC.ViewModels
{
    public class AddAcWifiConnectionNotePopupPageViewModel : BindableBase
    {
        private INavigationService _navigationService { get; }
        public DelegateCommand NavigateCancelBtnCommand { get; }
        public DelegateCommand NavigateOkBtnCommand { get; }
        /// <summary>
        /// Guards against double navigation: while one OK navigation is being awaited, further taps
        /// are ignored. It is set back to true once NavigateAsync completes.
        /// </summary>
        private bool _canNavigate = true;

        public AddAcWifiConnectionNotePopupPageViewModel(INavigationService navigationService)
        {
            _navigationService = navigationService;
            NavigateCancelBtnCommand = new DelegateCommand(OnNavigateCancelBtnCommandExecuted);
            NavigateOkBtnCommand = new DelegateCommand(OnNavigateOkBtnCommandExecuted);

        }

        #region Event

        private async void OnNavigateOkBtnCommandExecuted()
        {
            if ( _canNavigate )
            {
               _canNavigate = false;
                await _navigationService.NavigateAsync("AddAcByAdapterTypePage");
               _canNavigate = true;
            }
           
        }

        private async void OnNavigateCancelBtnCommandExecuted()
        {
            var navigationParameters = new NavigationParameters();
            // The true value stored under this popup's page name lets the page being returned to
            // recognise that the user cancelled here.
            navigationParameters.Add("AddAcWifiConnectionNotePopupPage",true);
            
           await _navigationService.GoBackAsync(navigationParameters);
        }
        #endregion
    }
}
