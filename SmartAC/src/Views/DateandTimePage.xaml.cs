/*
 * Sets up the time format and time zone settings page: it builds the XAML layout, shows the
 * navigation bar on iOS, switches the localization service to App.CultureCode, then fills the
 * labels and title from AppResources.
 */
using SmartAC.Resx;
using SmartAC.ViewModels;
using System;
using Xamarin.Essentials;
using Xamarin.Forms;

namespace SmartAC.Views
{
    public partial class DateandTimePage : ContentPage
    {
        public DateandTimePage()
        {
            // Must run first, since it creates the named XAML elements such as _timeformate that
            // the lines below assign text to.
            InitializeComponent();
            if (Device.RuntimePlatform.Equals("iOS"))
            {
                NavigationPage.SetHasNavigationBar(this, true);
                NavigationPage.SetBackButtonTitle(this, "");
            }
            // Called before any AppResources text is read below.
            DependencyService.Get<SmartAC.Interfaces.UserServices.ILocalizationService>().ChangeLocale(App.CultureCode);
            NavigationPage.SetBackButtonTitle(this, "");
            _timeformate.Text = AppResources.timeformateheader;
            _24hourtime.Text = AppResources.hourtime;
            _timeZone.Text = AppResources.timeZone;
            Title = AppResources.ACTimeZone;

        }
    }
}
