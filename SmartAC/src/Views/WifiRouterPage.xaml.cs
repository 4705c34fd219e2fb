/*
 * Code-behind for a page that collects a router network name and password. Every text change
 * copies both entry fields into the bound WifiRouterPageViewModel and recolours the add button.
 * The handler is attached in OnAppearing and removed in OnDisappearing. The constructor and the
 * handler both need BindingContext to already be that view model.
 */
using System;
using SmartAC;
using SmartAC.common;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace SmartAC.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class WifiRouterPage : ContentPage
    {
        void Handle_TextChanged(object sender, Xamarin.Forms.TextChangedEventArgs e)
        {
            // Both entries share this handler, so any keystroke re-syncs both properties.
            var viewModel = (ViewModels.WifiRouterPageViewModel)BindingContext;
            // Null or empty text is stored as string.Empty, so the view model never receives null.
            if (!string.IsNullOrEmpty(txt_SSID.Text) && txt_SSID.Text.Length > 0)
            {
                viewModel.RouterSSID = txt_SSID.Text;
            }
            else
            {
                viewModel.RouterSSID = string.Empty;
            }

            if (!string.IsNullOrEmpty(txt_Password.Text) && txt_Password.Text.Length > 0)
            {
                viewModel.RouterPassword = txt_Password.Text;
            }
            else
            {
                viewModel.RouterPassword = string.Empty;
            }

            // The darker shade appears only when both fields are non-empty. For example, "Home"
            // with an empty password keeps the lighter shade.
            if (txt_SSID.Text?.Length > 0 && txt_Password.Text?.Length > 0)
            {
                btnAddAdapter.BackgroundColor = Color.FromHex("#007AFF");
            }
            else
            {
                btnAddAdapter.BackgroundColor = Color.FromHex("#60AFF6");
            }
        }

        protected override void OnAppearing()
        {
            base.OnAppearing();
            // Subscribing before prefilling the saved SSID lets that assignment fire the handler
            // and reach the view model.
            txt_SSID.TextChanged += Handle_TextChanged;
            txt_Password.TextChanged += Handle_TextChanged;

            if (!string.IsNullOrEmpty(Constants.SavedRouterSSID))
            {
                txt_SSID.Text = Constants.SavedRouterSSID;
            }
        }

        protected override void OnDisappearing()
        {
            base.OnDisappearing();
            // Unsubscribing balances OnAppearing, so repeated appearances don't stack duplicate
            // handlers.
            txt_SSID.TextChanged -= Handle_TextChanged;
            txt_Password.TextChanged -= Handle_TextChanged;
        }

        public WifiRouterPage()
        {
            InitializeComponent();
            // Matches the handler's incomplete-input shade before any typing.
            btnAddAdapter.BackgroundColor = Color.FromHex("#60AFF6");
            ((SmartAC.ViewModels.WifiRouterPageViewModel)BindingContext).Navigation = Navigation;
        }

        public void ShowRouterPass(object sender, EventArgs args)
        {
            txt_Password.IsPassword = !txt_Password.IsPassword;
            // The icon shows "check" while the password is visible.
            if (txt_Password.IsPassword)
            {
                _chekImageRouterPass.Source = "uncheck";
                return;
            }

            _chekImageRouterPass.Source = "check";
        }
    }
}
