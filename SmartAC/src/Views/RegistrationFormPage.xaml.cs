/*
 * Keeps a registration page's email and confirmation fields in step, and warns when offline. Each
 * edit to either field compares the two. Only when they are equal and non-empty is the address
 * copied to App.emailAddress, the add button set to full opacity and _grdname hidden. Otherwise
 * _grdname is shown and the button dimmed.
 */
using System;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using SmartAC.Helper;
using SmartAC.Resx;

namespace SmartAC.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class RegistrationFormPage
    {
        void Handle_Clicked(object sender, EventArgs e)
        {

        }

        void Handle_EmailChanged(object sender, Xamarin.Forms.TextChangedEventArgs e)
        {
            // Either field may be edited last, so both handlers repeat the same comparison.
            if(txt_EmailAddress != null && txt_EmailAddress.Text != null && txt_EmailAddress.Text.Length > 0
                && string.Equals(txt_EmailAddress.Text, txt_ConfirmEmailAddress.Text))
            {
                btnAdd.Opacity = 1;
                // The equality check ensures this value matches both fields.
                App.emailAddress = e.NewTextValue;
                _grdname.IsVisible = false;
                return;
            }

            // Any mismatch, including an empty field, restores the dimmed state.
            _grdname.IsVisible = true;
            btnAdd.Opacity = 0.75;
        }

        void Handle_ConfirmEmailChanged(object sender, Xamarin.Forms.TextChangedEventArgs e)
        {
            if (txt_ConfirmEmailAddress != null && txt_ConfirmEmailAddress.Text != null && txt_ConfirmEmailAddress.Text.Length > 0
                && string.Equals(txt_ConfirmEmailAddress.Text, txt_EmailAddress.Text))
            {
                btnAdd.Opacity = 1;
                App.emailAddress = e.NewTextValue;
                _grdname.IsVisible = false;
                return;
            }

            _grdname.IsVisible = true;
            btnAdd.Opacity = 0.75;
        }

        public RegistrationFormPage()
        {
            InitializeComponent();

            // This only applies on iOS.
            if (Xamarin.Forms.Device.RuntimePlatform.Equals("iOS"))
            {
                NavigationPage.SetHasNavigationBar(this, true);
                NavigationPage.SetBackButtonTitle(this, "");
            }
        }

        protected override void OnAppearing()
        {
            base.OnAppearing();

            if (!Utility.IsNetworkAvilable())
            {
                Utility.ShowAlertMessageAysnc(AppResources.Alert, AppResources.DeviceisofflinePleasecheckinternetconnectivity);
            }
        }
    }
}
