/*
 * Login screen whose XAML is built without a navigation bar; whenever it appears, it warns with an
 * alert if the network is unavailable.
 */
using System;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using SmartAC.Helper;
using SmartAC.Resx;
using SmartAC.Services;

namespace SmartAC.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class LoginPage : ContentPage
    {
        public LoginPage()
        {
            try
            {
                InitializeComponent();
                _ = App.ScreenHeight;
                NavigationPage.SetHasNavigationBar(this, false);
            }
            catch (Exception ex)
            {
                // Setup errors are handled without an alert, so construction still completes.
                Utility.HandleExceptionWithoutAlert(ex);
            }
        }
        protected override void OnAppearing()
        {
            base.OnAppearing();
            // This runs on every appearance, so the warning repeats after returning while offline.
            if (!Utility.IsNetworkAvilable())
            {
                Utility.ShowAlertMessageAysnc(AppResources.Alert, AppResources.DeviceisofflinePleasecheckinternetconnectivity);
            }
        }
    }
}
