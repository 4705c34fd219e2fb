/*
 * Page model for the Wi-Fi router step of adapter provisioning. When it is reached from the WPS
 * guide page, it removes that guide page from the navigation stack, so going back skips it.
 */
using Acr.UserDialogs;
using Prism.Commands;
using Prism.Navigation;
using SmartAC.Services.RESTServices;
using Xamarin.Forms;
using SmartAC.Models.ACServices;
using Xamarin.Essentials;
using System;

namespace SmartAC.ViewModels
{
    public class WifiRouterPageViewModel : AdapterProvisioningBasedViewModel, Prism.Navigation.INavigationAware, Prism.Navigation.INavigatedAware
    {
        private INavigationService _navigationServices;

        public WifiRouterPageViewModel(INavigationService navigationService) : base(navigationService)
        {
            _navigationServices = navigationService;
        }

        public override void OnNavigatedTo(INavigationParameters parameters)
        {
            base.OnNavigatedTo(parameters);

            // Only navigation that carries this key removes the guide page; other arrivals leave
            // the stack unchanged.
            if (parameters.ContainsKey("FromHomeRouterWpsGuidePage"))
            {
                try
                {
                    if (Navigation != null)
                    {
                        Page existingPage = null;
                        // Scans the whole stack and keeps the last page whose type name matches,
                        // so only that one instance is removed.
                        foreach (var p in Navigation.NavigationStack)
                        {
                            if (p?.GetType()?.Name == "HomeRouterWpsGuidePage")
                            {
                                existingPage = p;
                            }
                        }
                        if (existingPage != null)
                        {
                            Navigation.RemovePage(existingPage);
                        }
                    }
                }
                catch (System.Exception ex)
                {
                    // A failure while editing the stack is logged without an alert, and the page
                    // stays as it is.
                    SmartAC.Helper.Utility.HandleExceptionWithoutAlert(ex);
                }
            }
        }
    }
}
