/*
 * Sets the WPS mode flag from the base class when constructed. Its one command opens
 * WifiRouterPage with a flag that records where the navigation came from.
 */
using System;
using System.Windows.Input;
using Prism.Commands;
using Prism.Navigation;

namespace SmartAC.ViewModels
{
    public class HomeRouterWpsGuidePageViewModel : AdapterProvisioningBasedViewModel,INavigationAware,INavigatedAware
    {
        INavigationService _navigationServices;
        public ICommand GoToWiFiRouterPageCommand { get; set; }
        public HomeRouterWpsGuidePageViewModel(INavigationService navigationService) : base(navigationService)
        {
            _navigationServices = navigationService;
            GoToWiFiRouterPageCommand = new DelegateCommand(GoToWiFiRouterPageCommandClicked);
            // The base class, AdapterProvisioningBasedViewModel, holds the WpsMode flag that this
            // page sets.
            WpsMode = true;
        }
        async void GoToWiFiRouterPageCommandClicked()
        {
            var navigationparams = new NavigationParameters();
            // The "FromHomeRouterWpsGuidePage" flag goes to WifiRouterPage with the value true.
            navigationparams.Add("FromHomeRouterWpsGuidePage",true);
             await _navigationServices.NavigateAsync("WifiRouterPage", navigationparams);
        }
    }
}
