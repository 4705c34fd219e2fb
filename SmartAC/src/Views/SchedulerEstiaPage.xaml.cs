/*
 * Code-behind for a page that loads its compiled XAML layout, keeps the navigation bar's back
 * button visible, and returns to the previous page when the button handler fires.
 */
using System;
using SmartAC.ViewModels;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace SmartAC.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class SchedulerEstiaPage : ContentPage
    {
        public SchedulerEstiaPage()
        {
            InitializeComponent();
            NavigationPage.SetHasBackButton(this, true);
            NavigationPage.SetBackButtonTitle(this, "");
        }

        void ButtonTap(object sender, EventArgs e)
        {
            // The pop runs on the main thread because navigation changes the UI.
            Device.BeginInvokeOnMainThread(() => { Navigation.PopAsync(); });
        }
    }
}
