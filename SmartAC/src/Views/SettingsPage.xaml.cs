/*
 * Settings screen code-behind that sets shared static flags in Constants, localizes the title and
 * shows the stored user name, which is blanked in demo mode. While the page is visible it listens
 * for a view-model message that opens the adapter popup. Hardware back presses are rebroadcast
 * through MessagingCenter instead of navigating directly.
 */
using SmartAC.common;
using SmartAC.Controls;
using SmartAC.Helper;
using SmartAC.Interfaces.UserServices;
using SmartAC.Resx;
using Prism.Services;
using System;

using SmartAC.ViewModels;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using System.Linq.Expressions;
using X509StoreLocation = System.Security.Cryptography.X509Certificates.StoreLocation;
using System.Security.Cryptography.X509Certificates;
using Prism.Navigation;
using Rg.Plugins.Popup.Pages;
using Rg.Plugins.Popup.Extensions;

namespace SmartAC.Views
{
	/// <summary>
	/// User Setting Page
	/// </summary>
	public partial class SettingsPage : ContentPage
	{
		public SettingsPage()
		{
			InitializeComponent();
			// The Android home-screen flag is set to the inverse of _isSettingFromHomeAndroid here
			// and again in OnAppearing. OnDisappearing resets it to false.
			if (Constants._isSettingFromHomeAndroid)
			{
				Constants._ishomeScreenAndroid = false;
			}
			else
			{
				Constants._ishomeScreenAndroid = true;
			}
			if (Device.RuntimePlatform.Equals(Device.iOS) == true)
			{
				NavigationPage.SetHasNavigationBar(this, true);
				NavigationPage.SetBackButtonTitle(this, "");
			}
			// The locale is switched before AppResources.settings is read, so the title uses
			// App.CultureCode.
			DependencyService.Get<ILocalizationService>().ChangeLocale(App.CultureCode);
			this.Title = AppResources.settings;
			object pageNumber;
			// If the "UserName" key is missing, pageNumber stays null, so Username.Text becomes
			// null.
			Xamarin.Forms.Application.Current.Properties.TryGetValue("UserName", out pageNumber);
			if(Constants.IsDemoMode == true){

				Username.Text = " ";
				timeZone.Text = " ";

			}
			else{
				Username.Text = (string)pageNumber;
			}
		}

		protected override void OnAppearing()
		{
			if (Constants._isSettingFromHomeAndroid)
			{
				Constants._ishomeScreenAndroid = false;
			}
			else
			{
				Constants._ishomeScreenAndroid = true;
			}
			// This subscription is removed in OnDisappearing, so repeated appearances do not stack
			// popup handlers.
			MessagingCenter.Subscribe<SettingsPageViewModel>(this, "AddAdapterPopUP", (s) =>
			{
				var popupPage = new AdapterPopUpPage();
				Navigation.PushPopupAsync(popupPage);
			});
		}


		protected override void OnDisappearing()
		{
			Constants._ishomeScreenAndroid = false;
			MessagingCenter.Unsubscribe<SettingsPageViewModel>(this, "AddAdapterPopUP");
		}

		protected override bool OnBackButtonPressed()
		{
			try
			{
				MessagingCenter.Send(this, "SettingPageBackButtonPressed");
				// Returning true suppresses default back navigation and leaves it to whoever
				// receives the message. If Send throws, false restores the default behaviour.
				return true;
			}
			catch (Exception ex)
			{
				Utility.HandleExceptionWithoutAlert(ex);
				return false;
			}
		}
	}
}
