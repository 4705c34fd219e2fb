/*
 * Popup for exporting energy data. It shows a message passed in through navigation and collects an
 * email address. OK returns the address to the previous page only when it is a valid email, and
 * Cancel returns with no parameters.
 */
using System;
using Prism.Commands;
using Prism.Mvvm;
using Prism.Navigation;
using SmartAC.Resx;
using SmartAC.Helper;

namespace SmartAC.ViewModels
{
    public class EnergyExportPopupPageViewModel : BindableBase, INavigationAware
    {
        private INavigationService _navigationService { get; }
        public DelegateCommand NavigateCancelBtnCommand { get; }
        public DelegateCommand NavigateOkBtnCommand { get; }
        /// <summary>
        /// Starts empty, so nothing is shown until OnNavigatedTo supplies a message.
        /// </summary>
        private string _energyExportMessage = "";

        public string EnergyExportMessage
        {
            get { return _energyExportMessage; }
            set { _energyExportMessage = value; RaisePropertyChanged(nameof(EnergyExportMessage)); }
        }

        /// <summary>
        /// A plain internal field rather than a bindable property, so it raises no change
        /// notification.
        /// </summary>
        internal string EmailAddress;
        public EnergyExportPopupPageViewModel(INavigationService navigationService)
        {
            _navigationService = navigationService;
            NavigateCancelBtnCommand = new DelegateCommand(OnNavigateCancelBtnCommandExecuted);
            NavigateOkBtnCommand = new DelegateCommand(OnNavigateOkBtnCommandExecuted);
        }
        private async void OnNavigateOkBtnCommandExecuted()
        {
            // If the address is invalid, nothing happens and the popup stays open with no
            // feedback.
            if (Utility.IsEmailIdValid(EmailAddress))
            {
                NavigationParameters parameters = new NavigationParameters();
                // The previous page reads the address back under this key.
                parameters.Add("EnergyExportPopupPage", EmailAddress);
                await _navigationService.GoBackAsync(parameters);
            }
           
        }
        private async void OnNavigateCancelBtnCommandExecuted()
        {
            await _navigationService.GoBackAsync();

        }
        public void OnNavigatedFrom(INavigationParameters parameters)
        {

        }

        public void OnNavigatedTo(INavigationParameters parameters)
        {
            // A missing, null or empty message leaves the current text unchanged.
            if (parameters != null && parameters.ContainsKey("EnergyExportMessage"))
            {
                var exportMessage = parameters["EnergyExportMessage"] as string;
                if (!string.IsNullOrEmpty(exportMessage))
                {
                    this.EnergyExportMessage = exportMessage;
                }
            }
        }
    }
}
