/*
 * Code-behind for the schedule operation settings page: it hands the page's navigation service to
 * its view model and warns the user about a missing network each time the page appears.
 */
using System;
using Prism.Navigation;
using SmartAC.Helper;
using SmartAC.ViewModels;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace SmartAC.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ScheduleEstiaOperationSettingsPage : ContentPage
    {
        public ScheduleEstiaOperationSettingsPage()
        {
            // The view model is read from the BindingContext only after InitializeComponent has
            // run; if it is null or another type, the next line throws.
            InitializeComponent();
            ((ScheduleEstiaOperationSettingsPageViewModel)BindingContext).Navigation = Navigation;
        }


        protected override void OnAppearing()
        {
            try
            {
                base.OnAppearing();

                // If the newtork is not available while entered into this page then it will show the alert.
                if (!Utility.IsNetworkAvilable())
                {
                    Utility.ShowAlertMessageAysnc(Resx.AppResources.Alert, Resx.AppResources.DeviceisofflinePleasecheckinternetconnectivity);
                }
            }
            catch (Exception ex)
            {
                // Exceptions from the base call or the network check stop here instead of
                // propagating out of OnAppearing.
                Utility.HandleExceptionWithoutAlert(ex);
            }
        }

        
    }
}
