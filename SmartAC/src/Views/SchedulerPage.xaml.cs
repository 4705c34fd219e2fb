/*
 * Builds the XAML-defined weekly schedule page, whose view model is wired automatically, shows a
 * back button with an empty title, and pops the page when ButtonTap fires.
 */
using System;
using Rg.Plugins.Popup.Contracts;
using Rg.Plugins.Popup.Pages;
using Rg.Plugins.Popup.Services;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace SmartAC.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class SchedulerPage : ContentPage
    {
        public SchedulerPage()
        {
            InitializeComponent();
            NavigationPage.SetHasBackButton(this, true);
            NavigationPage.SetBackButtonTitle(this, "");
        }

        private void ButtonTap(object sender, EventArgs e)
        {
            // Navigation must run on the UI thread, so the pop is queued there.
            Device.BeginInvokeOnMainThread(() =>
            {
                Navigation.PopAsync();
            });
        }
    }
}
