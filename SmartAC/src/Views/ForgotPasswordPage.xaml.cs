/*
 * Backs a password-reset page that keeps the typed email in a shared App field, dims the button
 * while the field is empty, warns on appearing when offline, and clears the navigation stack on
 * leaving unless a reset was clicked.
 */
using SmartAC.common;
using static SmartAC.common.Constants;
using SmartAC.Helper;
using SmartAC.Resx;
using System;
using Xamarin.Forms;

namespace SmartAC.Views
{
    public partial class ForgotPasswordPage : ContentPage
    {
        private void Handle_TextChanged(object sender, TextChangedEventArgs e)
        {
            // Stored on every change, empty text included, so other code reading this field sees
            // the latest entry.
            App.ForgetemailAddress = e.NewTextValue;
            // Null or empty text shows _grdname and dims the button to 0.75.
            if (txt_EmailAddress.Text != null && txt_EmailAddress.Text.Length > 0)
            {
                _grdname.IsVisible = false;
                btnForget.Opacity = 1;
            }
            else
            {
                _grdname.IsVisible = true;
                btnForget.Opacity = 0.75;
            }
        }
        public ForgotPasswordPage()
        {
            InitializeComponent();
            Title = AppResources.ForgotPassword;
        }

        protected override void OnAppearing()
        {

            base.OnAppearing();

            if (!Utility.IsNetworkAvilable())
            {
                Utility.ShowAlertMessageAysnc(AppResources.Alert, AppResources.DeviceisofflinePleasecheckinternetconnectivity);
            }
        }
        protected override void OnDisappearing()
        {

            try
            {
                base.OnDisappearing();
                // PopToRootAsync is not awaited, so only exceptions thrown before it yields reach
                // this catch.
                if (!CustomPopUpText.onClickResetPassword)
                {
                    this.Navigation.PopToRootAsync();
                }

            }
            catch (Exception ex)
            {
                Utility.HandleExceptionWithoutAlert(ex);

            }
        }
    }
}
