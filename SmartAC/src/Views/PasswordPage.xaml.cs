/*
 * Keeps a password entry's text in App.regpassword on every edit. While the text is non-empty, it
 * hides the _grdname grid and sets btnAdd's opacity from Constants; otherwise it shows the grid
 * and dims the button. The text-changed handler is attached only while the page is showing, and a
 * toggle switches masking and its checkbox image.
 */
using System;
using SmartAC.common;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace SmartAC.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class PasswordPage : ContentPage
    {
        void Handle_TextChanged(object sender, TextChangedEventArgs e) 
        {
            // Stores every value, including an empty one, before the emptiness check runs.
            App.regpassword = (e.NewTextValue);
            if (txtPassword != null && txtPassword.Text != null && txtPassword.Text.Length > 0)
            {
                _grdname.IsVisible = false;
                btnAdd.Opacity = Constants.Enabled;
            }
            else
            {
                _grdname.IsVisible = true;
                btnAdd.Opacity = Constants.Disabled;
            }
        }
        protected override void OnAppearing()
        {
            base.OnAppearing();
            // This is paired with the removal in OnDisappearing, so repeated appearances never
            // attach the handler twice.
            txtPassword.TextChanged += Handle_TextChanged;
        }

        protected override void OnDisappearing()
        {
            base.OnDisappearing();
            txtPassword.TextChanged -= Handle_TextChanged;
        }
        public PasswordPage()
        {
            InitializeComponent();
            NavigationPage.SetBackButtonTitle(this, "");
        }
        public void ShowPass(Object sender, EventArgs args)
        {
            // The image shows "check" while the text is visible and "uncheck" while it is masked.
            txtPassword.IsPassword = !txtPassword.IsPassword;
            if (txtPassword.IsPassword)
                _chekImage.Source = "uncheck";
            else
                _chekImage.Source = "check";
        }
    }
}
