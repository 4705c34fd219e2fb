/*
 * Shows the chosen time zone and opens the time zone picker. The label starts as a prompt message,
 * or as the static Constants.timeZoneDisplayName when one is set. It is replaced by a ZoneName
 * parameter when the picker navigates back. Leaving the page reapplies the app's culture code
 * through the localization service.
 */
using Prism.Mvvm;
using Prism.Navigation;
using Prism.Commands;
using SmartAC.Resx;
using Acr.UserDialogs;
using SmartAC.Helper;
using SmartAC.common;
using SmartAC.Interfaces.UserServices;
using Xamarin.Forms;

namespace SmartAC.ViewModels
{
    public class DateandTimePageViewModel : BindableBase, INavigationAware, INavigatedAware
    {
        INavigationService navigationServices;
        string selectedTimeZone = AppResources.TimeZoneMessage;

        public string SelectedTimeZone
        {
            get { return selectedTimeZone; }
            set
            {
                selectedTimeZone = value;
                RaisePropertyChanged("SelectedTimeZone");
            }
        }

        public DelegateCommand OnTimeZoneTapped { get; set; }

        public DateandTimePageViewModel(INavigationService navigationService)
        {

            navigationServices = navigationService;
            OnTimeZoneTapped = new DelegateCommand(GoToTimeZonePage);
            if (SmartAC.common.Constants.timeZoneDisplayName != null)
            {
                // Sets the field directly because no binding exists yet, so no change notification
                // is raised.
                selectedTimeZone = SmartAC.common.Constants.timeZoneDisplayName;
            }
        }

        public void GoToTimeZonePage()
        {
            // Without a network connection an alert is shown and the picker is not opened.
            if (!SmartAC.Helper.Utility.IsNetworkAvilable())
            {
                SmartAC.Helper.Utility.ShowAlertMessageAysnc(AppResources.Alert, AppResources.DeviceisofflinePleasecheckinternetconnectivity);
                return;
            }
            navigationServices.NavigateAsync("TimeZonePage");
        }

        public void OnNavigatedFrom(INavigationParameters parameters)
        {
            DependencyService.Get<ILocalizationService>().ChangeLocale(App.CultureCode);
        }

        public void OnNavigatedTo(INavigationParameters parameters)
        {
            if (parameters.ContainsKey("ZoneName"))
            {
                // A ZoneName value that is not a string sets the label to null.
                SelectedTimeZone = parameters["ZoneName"] as string;
            }
        }
    }

}
