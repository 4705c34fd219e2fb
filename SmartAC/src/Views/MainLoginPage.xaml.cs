/*
 * Login page that fills its username and password fields from values held on App. While the page
 * is visible, it listens for a message from the login view model and opens an instructions popup
 * when that message arrives.
 */
using System;
using Xamarin.Forms;
using SmartAC.ViewModels;
using Xamarin.Forms.Xaml;
using static SmartAC.common.Constants;
using Rg.Plugins.Popup.Extensions;

namespace SmartAC.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class MainLoginPage : ContentPage
    {
        public MainLoginPage()
        {
            InitializeComponent();
            // The fields are set only here in the constructor, so later changes to the App values
            // reach a page only when a new one is built.
            txt_Username.Text = App.username1;
            txt_Password.Text = App.Password1;


            if(Device.RuntimePlatform.Equals("iOS"))
            {

                NavigationPage.SetHasBackButton(this, true);
                NavigationPage.SetBackButtonTitle(this, "");

            }
        }

        protected override void OnAppearing()
        {

            base.OnAppearing();
           
            Device.BeginInvokeOnMainThread(() =>
            {
                // Removing any earlier handler first keeps repeated appearances from registering
                // duplicates, which would push one popup per handler.
                MessagingCenter.Unsubscribe<MainLoginPageViewModel>(this, CustomPopUpText.InstructionsFromLogin);

                MessagingCenter.Subscribe<MainLoginPageViewModel>(this, CustomPopUpText.InstructionsFromLogin, (s) =>
                   {
                       SubmitInformationPopupPage subm = new SubmitInformationPopupPage();
                       Navigation.PushPopupAsync(subm);
                   });
            });
        }

        protected override void OnDisappearing()
        {
            // Dropping the handler here means a hidden page opens no popups.
            MessagingCenter.Unsubscribe<MainLoginPageViewModel>(this, CustomPopUpText.InstructionsFromLogin);
        }
    }
}
