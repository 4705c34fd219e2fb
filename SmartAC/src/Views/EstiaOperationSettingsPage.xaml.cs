/*
 * Code-behind for the operation settings page: it builds the XAML view, hands the page's
 * navigation to its view model, and warns the user when the device has no network each time the
 * page appears.
 */
using System;
using Prism.Mvvm;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using SmartAC.Helper;
using SmartAC.Resx;

namespace SmartAC.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class EstiaOperationSettingsPage : ContentPage
    {
        public EstiaOperationSettingsPage()
        {
            // BindingContext is read only after this call, so the view model must already be
            // attached by then.
            InitializeComponent();
            ((ViewModels.EstiaOperationSettingsPageViewModel)this.BindingContext).Navigation = this.Navigation;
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
                // Errors are passed to the helper instead of being rethrown, so the page still
                // appears.
                Utility.HandleExceptionWithoutAlert(ex);
            }
        }
    }
}
