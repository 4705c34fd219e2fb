/*
 * Holds the navigation service passed to its constructor for the factory-reset popup, and defines
 * no commands or bindable properties.
 */
using Prism.Mvvm;
using Prism.Navigation;
using Xamarin.Forms;
using Rg.Plugins.Popup.Services;

namespace SmartAC.ViewModels
{
    public class FactoryResetPopupPageViewModel : BindableBase
    {
        private INavigationService _navigationService;

        public FactoryResetPopupPageViewModel(INavigationService navigationService)
        {
            _navigationService = navigationService;

        }

    }
}
