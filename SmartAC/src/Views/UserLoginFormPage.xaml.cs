/*
 * Login form page: each username edit is copied into App.username1 and toggles a hint grid and the
 * button's opacity. Setup and back handling pass exceptions to HandleExceptionWithoutAlert.
 */
using System;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using SmartAC.Helper;

namespace SmartAC.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class UserLoginFormPage : ContentPage
    {
        private void Handle_TextChanged(object sender, TextChangedEventArgs e)
        {
            App.username1 = e.NewTextValue;
            // Any text hides the hint grid and shows the button fully opaque; an empty entry shows
            // the hint and dims the button to 0.75.
            if (txt_Username.Text.Length > 0)
            {
                _grdname.IsVisible = false;
                btnAdd.Opacity = 1.0;
            }
            else
            {
                _grdname.IsVisible = true;
                btnAdd.Opacity = 0.75;
            }
        }

        public UserLoginFormPage()
		{
			try
			{
				InitializeComponent();

                // this is used for backbutton issue
                if (Device.RuntimePlatform.Equals("iOS"))
                {
                    NavigationPage.SetHasNavigationBar(this, true);
                    // On iOS, the empty title means pages pushed from here show a back button with
                    // no text.
                    NavigationPage.SetBackButtonTitle(this, "");
                }
                NavigationPage.SetHasBackButton(this, true);

            }
            catch (Exception ex)
            {
                ex.HandleExceptionWithoutAlert();
            }
        }

        protected override bool OnBackButtonPressed()
        {
            try
            {
                return base.OnBackButtonPressed();
            }
            catch (Exception ex)
            {
                ex.HandleExceptionWithoutAlert();
                // Returning false after a failure leaves the back press unhandled, so the default
                // back navigation goes ahead.
                return false;
            }
        }
    }
}
