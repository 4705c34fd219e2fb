/*
 * Shows a popup offering agree and disagree choices. Each choice broadcasts a localized status
 * string through MessagingCenter under its own message name, "AgreeStatus" or "CancelStatus", and
 * then closes the popup.
 */
using System;

using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using SmartAC.Resx;
using Xamarin.Essentials;
using Rg.Plugins.Popup.Extensions;
using SmartAC.Helper;

namespace SmartAC.Views
{   
    [XamlCompilation(XamlCompilationOptions.Compile)]   
    public partial class EULAPage : Rg.Plugins.Popup.Pages.PopupPage
    {
        /// <summary>
        /// Subscribers receive this localized display text itself, so the payload depends on the
        /// current language.
        /// </summary>
        string _agreeStatus = AppResources.IAgree;
        string _cancelstatus = AppResources.Idonotagree;
        public EULAPage()
        {
            InitializeComponent();
            if (Device.RuntimePlatform.Equals("iOS"))
            {
                NavigationPage.SetHasNavigationBar(this, true);
                NavigationPage.SetBackButtonTitle(this, "");
            }
        }
        async void CancelPopUpHandler(object sender, EventArgs e)
        {
            // Send completes before the popup is popped, so subscribers act while it is still on
            // the stack.
            MessagingCenter.Send<EULAPage, string>(this, "CancelStatus", _cancelstatus);
            await Navigation.PopPopupAsync();           
        }
        async void AcceptPopUpHandler(object sender, EventArgs e)
        {
            MessagingCenter.Send<EULAPage, string>(this, "AgreeStatus", _agreeStatus);
            await Navigation.PopPopupAsync();       
        }

        protected override void OnAppearing()
        {
            base.OnAppearing();
            // Being offline only raises an alert; the popup stays open and both choices remain
            // usable.
            if (!Utility.IsNetworkAvilable())
            {
                Utility.ShowAlertMessageAysnc(AppResources.Alert, AppResources.DeviceisofflinePleasecheckinternetconnectivity);
            }
        }

        protected override void OnDisappearing()
        {
            base.OnDisappearing();
        }
    }
}
