/*
 * Code-behind for a password entry page. Each keystroke copies the entry's text into the shared
 * App.Password1 and toggles a hint grid and the add button's opacity. A tap handler flips masking
 * and swaps a check image. Back presses defer to the base page, and any exception is logged
 * without an alert.
 */
using System;
using SmartAC.Helper;
using Xamarin.Forms;

namespace SmartAC.Views
{
    public partial class PasswordLoginFormPage : ContentPage
    {
        public PasswordLoginFormPage()
        {
            InitializeComponent();
            NavigationPage.SetHasBackButton(this, true);
            NavigationPage.SetBackButtonTitle(this, "");
        }

        private void Handle_TextChanged(object sender, TextChangedEventArgs e)
        {
            // Stored before the length check, so clearing the entry also overwrites the shared
            // value.
            App.Password1 = e.NewTextValue;

            // Null-conditionals make a null entry or text count as empty, which shows the hint and
            // dims the button to 0.75.
            if (txtPassword?.Text?.Length > 0)
            {
                _grdname.IsVisible = false;
                btnAdd.Opacity = 1d;
                return;
            }

            _grdname.IsVisible = true;
            btnAdd.Opacity = 0.75;
        }

        public void ShowPass(object sender, EventArgs args)
        {
            txtPassword.IsPassword = !txtPassword.IsPassword;

            // Tests the state after the flip: masked text shows "uncheck" and visible text shows
            // "check".
            if (txtPassword.IsPassword)
            {
                _chekImage.Source = "uncheck";
                return;
            }

            _chekImage.Source = "check";
        }

        protected override bool OnBackButtonPressed()
        {
            try
            {
                return base.OnBackButtonPressed();
            }
            catch (Exception ex)
            {
                // The exception is logged without an alert and false is returned instead of
                // rethrowing.
                Utility.HandleExceptionWithoutAlert(ex);
                return false;
            }
        }
    }
}
