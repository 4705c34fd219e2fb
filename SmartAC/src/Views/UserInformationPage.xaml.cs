/*
 * Builds a page that shows the title and labels in the app's current language, plus the stored
 * user name.
 */
using System;
using Prism.Mvvm;
using Prism.Navigation;
using Prism.Services;
using SmartAC.common;
using SmartAC.Interfaces.UserServices;
using SmartAC.Resx;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace SmartAC.Views
{
	public partial class UserInformationPage : ContentPage
	{
		public UserInformationPage()
		{
			InitializeComponent();
            if (Device.RuntimePlatform.Equals("iOS"))
            {
                NavigationPage.SetHasNavigationBar(this, true);
                NavigationPage.SetBackButtonTitle(this, "");
            }
			// The locale is switched before the AppResources lookups below, so the title and
			// labels are read in the language of App.CultureCode.
			DependencyService.Get<ILocalizationService>().ChangeLocale(App.CultureCode);
            Title = AppResources.UserInformation;
            Info.Text = AppResources.Country;
            Username.Text = AppResources.UserName;
			Usernamesotred.Text = Constants.userName;


		}
	}
}
