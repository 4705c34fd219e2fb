/*
 * Code-behind for a page that hands its navigation to its view model and shows an alert whenever
 * the page appears without network access.
 */
using System;

using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using SmartAC.Helper;
using SmartAC.Resx;

namespace SmartAC.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class DMEstiaOperationSettingsPage : ContentPage
    {
        public DMEstiaOperationSettingsPage()
        {
            // This must run before the next line, because the cast expects the loaded XAML to have
            // set BindingContext to that view model.
            InitializeComponent();
            ((ViewModels.DMEstiaOperationSettingsPageViewModel)BindingContext).Navigation = Navigation;
        }
        protected override void OnAppearing()
        {
            try
            {
                base.OnAppearing();

                if (!Utility.IsNetworkAvilable())
                {
                    Utility.ShowAlertMessageAysnc(AppResources.Alert, AppResources.DeviceisofflinePleasecheckinternetconnectivity);
                }
            }
            catch (Exception ex)
            {
                // Errors during appearing are handled without showing the user an alert.
                Utility.HandleExceptionWithoutAlert(ex);
            }
        }
    }
}
