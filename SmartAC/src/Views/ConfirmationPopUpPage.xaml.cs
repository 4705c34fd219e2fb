/*
 * Shows a localized confirmation page whose title and labels come from AppResources, and warns the
 * user when there is no network each time the page appears, while back navigation keeps its
 * default behaviour.
 */
using SmartAC.Helper;
using SmartAC.Interfaces;
using Xamarin.Forms;
using SmartAC.Resx;
using SmartAC.Views;
using SmartAC.Interfaces.UserServices;
namespace SmartAC.Views
{
    /// <summary>
    /// ConfirmationPopUpPage
    /// </summary>
	public partial class ConfirmationPopUpPage : ContentPage
    {
        /// <summary>
        /// ConfirmationPopUpPage
        /// </summary>
        public ConfirmationPopUpPage()
        {
            // Runs first so that _Enablelock and _ConfirmationPopupMessage exist before their Text
            // is set below.
            InitializeComponent();
            NavigationPage.SetHasBackButton(this,true);
            // Requests App.CultureCode before the AppResources strings below are read.
            DependencyService.Get<ILocalizationService>().ChangeLocale(App.CultureCode);
            NavigationPage.SetBackButtonTitle(this, "");
            Title = AppResources.Confirmationpopup;
            _Enablelock.Text = AppResources.Enablepopup;
            _ConfirmationPopupMessage.Text = AppResources.ConfirmationPopupMessage;
        }
        /// <summary>
        /// OnAppearing
        /// </summary>
        protected override void OnAppearing()
        {
            base.OnAppearing();
            // Repeated on every appearance, not only at construction, so the page follows the
            // current App.CultureCode.
            DependencyService.Get<ILocalizationService>().ChangeLocale(App.CultureCode);
            if (!Utility.IsNetworkAvilable())
            {
                // The call's result is not awaited, so the page keeps appearing while the alert
                // shows.
                Utility.ShowAlertMessageAysnc(AppResources.Alert, AppResources.DeviceisofflinePleasecheckinternetconnectivity);
            }
           
        }
        /// <summary>
        /// OnBackButtonPressed
        /// </summary>
        /// <returns></returns>
        protected override bool OnBackButtonPressed()
        {
            // Default back handling is kept unchanged.
            return base.OnBackButtonPressed();
        }
    }
}
