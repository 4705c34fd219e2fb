using Prism.Commands;
using Prism.Mvvm;
using Prism.Navigation;
using SmartAC.Resx;
using SmartAC.Views;

namespace SmartAC.ViewModels
{
    /// <summary>
    /// Screen shown before registration; both buttons lead on to UserRegistrationPage with the
    /// answer given.
    /// </summary>
    public class EULAPageViewModel : BindableBase
    {
        private INavigationService _navigationServices;

        public DelegateCommand btnAccept { get; set; }

        public DelegateCommand btnReject { get; set; }
        string userDecision = "";

        public EULAPageViewModel(INavigationService navigationService)
        {
            _navigationServices = navigationService;

            btnAccept = new DelegateCommand(AcceptAgreement);
            btnReject = new DelegateCommand(RejectAgreement);

        }

        /// <summary>
        /// Passes the decline text under the "UserDecision" key, the same key and page as the
        /// accept path.
        /// </summary>
        private void RejectAgreement()
        {
            userDecision = AppResources.Idonotagree;
            NavigationParameters param = new NavigationParameters();
            param.Add("UserDecision", userDecision);
            _navigationServices.NavigateAsync("UserRegistrationPage", param);
        }

        /// <summary>
        /// Passes the agree text to UserRegistrationPage in the same way as the reject path.
        /// </summary>
        private void AcceptAgreement()
        {
            userDecision = AppResources.IAgree;
            NavigationParameters param = new NavigationParameters();
            param.Add("UserDecision", userDecision);
            _navigationServices.NavigateAsync("UserRegistrationPage", param);
        }
    }
}
