/*
 * Sets up the weekly schedule page and returns to the previous page when the home toolbar item is
 * tapped; the day stepping and the schedule list are driven by XAML bindings.
 */
using System;
using Syncfusion.SfCalendar.XForms;
using Prism.Navigation;
using Prism.Services;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Acr.UserDialogs;
using SmartAC.ViewModels;
using SmartAC.Services;
using SmartAC.Helper;
using Microsoft.AppCenter.Analytics;

namespace SmartAC.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class DMSchedulerPage : ContentPage
    {
        public DMSchedulerPage()
        {
            InitializeComponent();
            Title = Resx.AppResources.WeeklySchedule;
            NavigationPage.SetHasBackButton(this, true);
            // An empty title leaves only the arrow on back buttons that lead to this page.
            NavigationPage.SetBackButtonTitle(this, "");
        }

        void ButtonTap(System.Object sender, System.EventArgs e)
        {
            // Navigation runs on the main thread, and the pop task is not awaited, so the handler
            // returns at once.
            Device.BeginInvokeOnMainThread(() =>
            {
                Navigation.PopAsync();
            });
        }
    }
}
