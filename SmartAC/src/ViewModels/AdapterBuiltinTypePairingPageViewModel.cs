/*
 * Sets up pairing for the built-in adapter type by filling in the fixed adapter SSID and password
 * and marking the pairing as built-in.
 */
using Prism.Navigation;
using SmartAC.common;
using SmartAC.Helper;


namespace SmartAC.ViewModels
{
    public class AdapterBuiltinTypePairingPageViewModel : AdapterPairingBasedViewModel
    {
        public AdapterBuiltinTypePairingPageViewModel(INavigationService navigationService) : base(navigationService)
        {
            AdapterSSID = Constants.ADAPTER_FIXED_SSID;
            AdapterPassword = Constants.ADAPTER_FIXED_PASSWORD;
            IsBuiltInType = true;
        }
    }
}
