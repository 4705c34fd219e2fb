/*
 * Checks a password and its confirmation as the user types on a Xamarin.Forms page. Each entry's
 * text-changed handler compares both fields. Only when they match and are non-empty does it pass
 * the text to the view model, set the reset button to full opacity and hide _grdname; otherwise it
 * clears the view model text, dims the button and shows _grdname. The handlers are attached in
 * OnAppearing and detached in OnDisappearing.
 */
using Xamarin.Forms;
using SmartAC.ViewModels;

namespace SmartAC.Views
{
    public partial class ChangePasswordPage : ContentPage
    {
        private void Handle_PasswordChanged(object sender, TextChangedEventArgs e)
        {
            var viewModel = (ChangePasswordPageViewModel)BindingContext;
            // The non-empty check stops two empty or null fields from counting as a match; for
            // example "abc" and "abc" pass, but "abc" and "ab" fail.
            if (txtPassword != null && !string.IsNullOrEmpty(txtPassword.Text) && string.Equals(txtPassword.Text, txtConfirmPassword.Text))
            {
                btnResetPassword.Opacity = 1;
                viewModel.ResetPasswordText = txtPassword.Text;
                _grdname.IsVisible = false;
            }
            else
            {
                btnResetPassword.Opacity = 0.75;
                // An empty string marks the view model as having no valid password.
                viewModel.ResetPasswordText = "";
                _grdname.IsVisible = true;
            }
        }

        private void Handle_ConfirmPasswordChanged(object sender, TextChangedEventArgs e)
        {
            var viewModel = (ChangePasswordPageViewModel)BindingContext;
            // Same check as the password handler, so editing either field re-evaluates the pair.
            if (txtConfirmPassword != null && !string.IsNullOrEmpty(txtConfirmPassword.Text) && string.Equals(txtPassword.Text, txtConfirmPassword.Text))
            {
                btnResetPassword.Opacity = 1;
                viewModel.ResetPasswordText = txtConfirmPassword.Text;
                _grdname.IsVisible = false;
            }
            else
            {
                btnResetPassword.Opacity = 0.75;
                viewModel.ResetPasswordText = "";
                _grdname.IsVisible = true;
            }
        }

        protected override void OnAppearing()
        {
            base.OnAppearing();
            txtPassword.TextChanged += Handle_PasswordChanged;
            txtConfirmPassword.TextChanged += Handle_ConfirmPasswordChanged;
        }

        protected override void OnDisappearing()
        {
            base.OnDisappearing();
            // OnAppearing subscribes again each time, so skipping this removal would make the
            // handlers run several times after the page reappears.
            txtPassword.TextChanged -= Handle_PasswordChanged;
            txtConfirmPassword.TextChanged -= Handle_ConfirmPasswordChanged;
        }

        public ChangePasswordPage()
        {          
            InitializeComponent();
            NavigationPage.SetBackButtonTitle(this, "");
        }

        /// <summary>
        /// Called when [check box checked changed].
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="e">The <see cref="CheckedChangedEventArgs" /> instance containing the event data.</param>
        private void OnCheckBoxCheckedChanged(object sender, CheckedChangedEventArgs e)
        {
            // A checked box unmasks both fields together.
            if (e.Value)
            {
                txtPassword.IsPassword = false;
                txtConfirmPassword.IsPassword = false;
            }
            else
            {
                txtPassword.IsPassword = true;
                txtConfirmPassword.IsPassword = true;
            }
        }
    }
}
