/*
 * Registration screen whose view model asks it, through MessagingCenter messages, to focus the
 * country picker or open the email, username, password and EULA popups. OnAppearing subscribes a
 * handler for each of the five message names, and OnDisappearing unsubscribes the same five names,
 * so handlers live only while the page is shown. Each handler moves its work onto the main thread
 * before touching the UI. The constructor and OnDisappearing log failures through Utility instead
 * of showing them.
 */
using System;
using Xamarin.Forms;
using Rg.Plugins.Popup.Extensions;
using SmartAC.Helper;
using SmartAC.Controls;
using SmartAC.ViewModels;

namespace SmartAC.Views
{
    public partial class UserRegistrationPage : ContentPage
    {
        public UserRegistrationPage()
        {
            try
            {
                InitializeComponent();
                // Back button is on for every platform, while the navigation bar and its back
                // title are only set on iOS.
                NavigationPage.SetHasBackButton(this, true);
                if (Device.RuntimePlatform.Equals("iOS"))
                {
                    NavigationPage.SetHasNavigationBar(this, true);
                    // An empty back title leaves the iOS back button with no text beside it.
                    NavigationPage.SetBackButtonTitle(this, "");
                }
                Title = Resx.AppResources.Register;
            }
            catch (Exception ex)
            {
                // Failures are logged without an alert, so the page can still open even if part of
                // this setup failed.
                Utility.HandleExceptionWithoutAlert(ex);
            }
        }

        protected override void OnDisappearing()
        {
            try
            {
                // Remove event 
                MessagingCenter.Unsubscribe<UserRegistrationPageViewModel>(this, "EmailPopUP");
                MessagingCenter.Unsubscribe<UserRegistrationPageViewModel>(this, "PasswordPopUP");
                MessagingCenter.Unsubscribe<UserRegistrationPageViewModel>(this, "UsernamePopup");
                MessagingCenter.Unsubscribe<UserRegistrationPageViewModel>(this, "EULAPage");
                MessagingCenter.Unsubscribe<UserRegistrationPageViewModel>(this, "BindCountryPicker");
            }
            catch (Exception ex)
            {
                Utility.HandleExceptionWithoutAlert(ex);
                // On a failed unsubscribe, any loading dialog still showing is hidden on the main
                // thread.
                Device.BeginInvokeOnMainThread(() =>
                {
                    Acr.UserDialogs.UserDialogs.Instance.HideLoading();
                });
            }
        }

        protected override void OnAppearing()
        {
            base.OnAppearing();
            // Being offline only triggers an alert; the subscriptions below are still set up.
            if (!Utility.IsNetworkAvilable())
            {
                Utility.ShowAlertMessageAysnc(Resx.AppResources.Alert, Resx.AppResources.DeviceisofflinePleasecheckinternetconnectivity);
            }

            MessagingCenter.Subscribe<UserRegistrationPageViewModel>(this, "BindCountryPicker", obj =>
            {
                // MessagingCenter runs the handler on the sender's thread, so UI work is sent to
                // the main thread.
                Device.BeginInvokeOnMainThread(() =>
                {
                    CountryPicker.Focus();
                });
            });
            MessagingCenter.Subscribe<UserRegistrationPageViewModel>(this, "EmailPopUP", s =>
            {
                Device.BeginInvokeOnMainThread(() =>
                {
                    // Each message pushes a new popup instance, so two sends open two popups.
                    var _emailPopUpPopup = new EmailPopUpPage();
                    Navigation.PushPopupAsync(_emailPopUpPopup);
                });
            });
            MessagingCenter.Subscribe<UserRegistrationPageViewModel>(this, "UsernamePopup", s =>
            {
                Device.BeginInvokeOnMainThread(() =>
                {
                    var _userNamePopupPage = new UserNamePopupPage();
                    Navigation.PushPopupAsync(_userNamePopupPage);
                });
            });
            MessagingCenter.Subscribe<UserRegistrationPageViewModel>(this, "PasswordPopUP", s =>
            {
                Device.BeginInvokeOnMainThread(() =>
                {
                    var _passwordPopUpPopup = new PasswordPopUpPage();
                    Navigation.PushPopupAsync(_passwordPopUpPopup);
                });
            });
            MessagingCenter.Subscribe<UserRegistrationPageViewModel>(this, "EULAPage", s =>
            {
                Device.BeginInvokeOnMainThread(() =>
                {
                    var _eulaPopUpPage = new EULAPage();
                    Navigation.PushPopupAsync(_eulaPopUpPage);
                });
            });
        }
    }
}
