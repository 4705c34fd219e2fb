/*
 * Builds a Xamarin.Forms page that keeps the shared Constants._ishomeScreenAndroid flag set while
 * the page is shown and clears it when the page disappears, and warns about a missing network
 * connection unless the app is in demo mode.
 */
using System;
using SmartAC.Helper;
using SmartAC.common;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace SmartAC.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class WirelessAdapterManualPage : ContentPage
    {
        public WirelessAdapterManualPage()
        {
            InitializeComponent();

            Constants._ishomeScreenAndroid = true;

            NavigationPage.SetHasBackButton(this, true);

            if (Device.RuntimePlatform.Equals("iOS"))
            {
                NavigationPage.SetHasNavigationBar(this, true);
                // An empty title shows only the arrow on the iOS back button.
                NavigationPage.SetBackButtonTitle(this, "");
            }
        }

        protected override void OnAppearing()
        {
            base.OnAppearing();
            // Set again on each appearance because OnDisappearing clears it when the user leaves
            // and later returns.
            Constants._ishomeScreenAndroid = true;

            if (!Utility.IsNetworkAvilable() && !Constants.IsDemoMode)
            {
                Utility.ShowAlertMessageAysnc(Resx.AppResources.Alert, Resx.AppResources.DeviceisofflinePleasecheckinternetconnectivity);
            }
        }

        protected override bool OnBackButtonPressed()
        {
           // Returning true consumes the hardware back press, so it does not pop this page.
           return true;
        }

        protected override void OnDisappearing()
        {
            base.OnDisappearing();
            Constants._ishomeScreenAndroid = false;
        }
    }
}
