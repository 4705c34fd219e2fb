/*
 * Shows a read-only summary of registration details taken from static App fields, with the
 * password masked. While the page is visible, it opens a submission popup each time the view model
 * sends the ShowCustomPopup message.
 */
using Rg.Plugins.Popup.Extensions;
using Rg.Plugins.Popup.Pages;
using SmartAC.common;
using static SmartAC.common.Constants;
using SmartAC.Helper;
using SmartAC.ViewModels;
using System;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace SmartAC.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class MainRegistrationPage : ContentPage
    {
        public MainRegistrationPage()
        {
            try
            {

                // The labels are filled once here, so later changes to the App fields are not
                // shown. Any exception is logged without an alert, which can leave the labels
                // partly filled.
                InitializeComponent();
                NavigationPage.SetBackButtonTitle(this, "");
                CountryName.Text = App.countryName;
                UserName.Text = App.regusername;
                // This is a fixed mask and does not reflect the password's real length.
                Password.Text = "******";
                EmailAddress.Text = App.emailAddress;
                UserDecision.Text = App.termandcondtion;
            }
            catch (Exception ex)
            {
                Utility.HandleExceptionWithoutAlert(ex);
            }
        }

        protected override void OnAppearing()
        {
            base.OnAppearing();
            Device.BeginInvokeOnMainThread(() =>
            {
                
                // Unsubscribing first stops repeated appearances from adding a second handler,
                // which would push the popup twice per message.
                MessagingCenter.Unsubscribe<MainRegistrationPageViewModel>(this, CustomPopUpText.ShowCustomPopup);
                MessagingCenter.Subscribe<MainRegistrationPageViewModel>(this, CustomPopUpText.ShowCustomPopup, async (s) =>
                {
                    var pushpopup = new SubmitInformationPopupPage();
                    await Navigation.PushPopupAsync(pushpopup);
                });
            });
        }
        protected override void OnDisappearing()
        {
            base.OnDisappearing();
            // Removing the subscription here stops a hidden page from pushing popups.
            MessagingCenter.Unsubscribe<MainRegistrationPageViewModel>(this, CustomPopUpText.ShowCustomPopup);
        }

    }
}
