/*
 * Shows a XAML-defined page that keeps its navigation back button and returns to the previous page
 * when its tap handler fires.
 */
using Newtonsoft.Json;
using SmartAC.Helper;
using SmartAC.Services;
using SmartAC.ViewModels;
using System;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace SmartAC.Views
{
    public partial class DMSchedulerEstiaPage : ContentPage
    {
        public DMSchedulerEstiaPage()
        {
            InitializeComponent();
            NavigationPage.SetHasBackButton(this, true);
            NavigationPage.SetBackButtonTitle(this, "");
        }

        private void ButtonTap(object sender, EventArgs e)
        {
            // Navigation is queued onto the UI thread, so the page is popped from the navigation
            // stack on the main thread whichever thread raises the event.
            Xamarin.Forms.Device.BeginInvokeOnMainThread(() =>
            {
                Navigation.PopAsync();
            });
        }
    }
}
