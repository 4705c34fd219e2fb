/*
 * Code-behind for a page that takes an email and password. It copies both into its view model only
 * while both are non-empty, and otherwise dims the button and shows a grid. Text-change handlers
 * are attached while the page is shown and detached when it leaves, and a checkbox toggles
 * password masking.
 */
using SmartAC.ViewModels;
using Xamarin.Forms;
namespace SmartAC.Views
{
    public partial class DeleteUserAccountPage : ContentPage
    {
        private void ValidateInput()
        {
            // BindingContext must already be a DeleteUserAccountPageViewModel, or this cast
            // throws.
            var viewModel = (DeleteUserAccountPageViewModel)BindingContext;
            if (txtPassword != null && txtPassword.Text != null && txtPassword.Text.Length > 0 && txtEmail != null && txtEmail.Text != null && txtEmail.Text.Length > 0)
            {
                btnResetPassword.Opacity = 1;
                viewModel.PasswordText = txtPassword.Text;
                viewModel.EmailText = txtEmail.Text;
                _grdname.IsVisible = false;
            }
            else
            {
                btnResetPassword.Opacity = .75;
                // Clearing both values means the view model never keeps one field without the
                // other.
                viewModel.PasswordText = "";
                viewModel.EmailText = "";
                _grdname.IsVisible = true;
            }
        }
        void Handle_PasswordChanged(object sender, Xamarin.Forms.TextChangedEventArgs e)
        {
            ValidateInput();
        }

        void Handle_ConfirmEmailChanged(object sender, Xamarin.Forms.TextChangedEventArgs e)
        {
            ValidateInput();
        }

        protected override void OnAppearing()
        {
            base.OnAppearing();
            // Pairing these subscriptions with the removals in OnDisappearing keeps one handler
            // per field across repeated visits, so calls don't stack.
            txtPassword.TextChanged += Handle_PasswordChanged;
            txtEmail.TextChanged += Handle_ConfirmEmailChanged;
        }

        protected override void OnDisappearing()
        {
            base.OnDisappearing();
            txtPassword.TextChanged -= Handle_PasswordChanged;
            txtEmail.TextChanged -= Handle_ConfirmEmailChanged;
        }
        public DeleteUserAccountPage()
        {
            InitializeComponent();
            NavigationPage.SetBackButtonTitle(this, "");
        }
        void OnCheckBoxCheckedChanged(object sender, CheckedChangedEventArgs e)
        {
            // Checked shows the password as plain text, and unchecked masks it again.
            if (e.Value == true)
            {
                txtPassword.IsPassword = false;
            }
            else if (e.Value == false)
            {
                txtPassword.IsPassword = true;
            }
        }
    }
}
