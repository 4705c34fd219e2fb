/*
 * Sets up this page's navigation bar: a back button with an empty title, the bar explicitly shown
 * on iOS, and a localized page title.
 */
using Xamarin.Forms;
using System;

namespace SmartAC.Views
{
    public partial class TimeZonePage : ContentPage
    {
        public TimeZonePage()
        {
            InitializeComponent();
            NavigationPage.SetHasBackButton(this, true);
            NavigationPage.SetBackButtonTitle(this, "");
            // The navigation bar is explicitly shown only on iOS.
            if (Device.RuntimePlatform.Equals("iOS"))
            {
                NavigationPage.SetHasNavigationBar(this, true);
                NavigationPage.SetBackButtonTitle(this, "");
            }
            // The title comes from the resource strings, so it follows the app's current culture.
            Title = SmartAC.Resx.AppResources.ACTimeZone;  
        }
    }
}
