/*
 * Code-behind for the adapter settings page. It sets the navigation bar and title, and marks a
 * shared static flag while the page is on screen. On appearing it warns if the network is down
 * outside demo mode. On leaving it clears the flag and drops its message subscriptions.
 */
using System;
using SmartAC.Resx;
using SmartAC.Services;
using SmartAC.ViewModels;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using SmartAC.Helper;
using SmartAC.Services.MQTTServices;
using Xamarin.Forms.Internals;
using Rg.Plugins.Popup.Extensions;
using SmartAC.Models;
using SmartAC.CustomControls;
using SmartAC.common;

namespace SmartAC.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class WifiAdapterSettingPage : ContentPage
    {
        public WifiAdapterSettingPage()
        {
            InitializeComponent();
            NavigationPage.SetHasBackButton(this, true);
            NavigationPage.SetBackButtonTitle(this, "");
            Title = AppResources.WiFiAdapterSettingPage;
        }

        #region page life cycle methods

        protected override void OnAppearing()
        {
            base.OnAppearing();
          
            // The flag stays true only between OnAppearing and OnDisappearing, so both lines must
            // stay paired.
            Constants.OtaUpdateInWifiAdapterSettingScreen = true;

            // The alert shows only when offline and not in demo mode.
            if ((!Utility.IsNetworkAvilable()) && (!Constants.IsDemoMode))
            {
                Utility.ShowAlertMessageAysnc(AppResources.Alert, AppResources.DeviceisofflinePleasecheckinternetconnectivity);
            }
        }

        protected override void OnDisappearing()
        {
            base.OnDisappearing();
            Constants.OtaUpdateInWifiAdapterSettingScreen = false;
            UnregisterMessages();
        }

        #endregion

        #region Unregister message and Unsubscribe methods

        void UnregisterMessages()
        {           
            // The subscriber is this page, so only its own handlers are removed.
            MessagingCenter.Unsubscribe<object, int>(this, "LEDUpdate");
            MessagingCenter.Unsubscribe<MQTTServices>(this, "NewFCUCommand");
        }

        #endregion

        void Handle_Tapped(object sender, System.EventArgs e)
        {
            // Outside demo mode a tap on the LED row does nothing here.
            if (Constants.IsDemoMode)
            {
                BasePageModel.ShowAlert(AppResources.DemoAlertError);
            }
        }

    }
}
