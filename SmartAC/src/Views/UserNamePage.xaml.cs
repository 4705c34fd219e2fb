/*
 * Username entry page where each text change copies the typed name to App.regusername and shows or
 * hides _grdname and dims btnAdd by whether the entry has text.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using SmartAC.common;

namespace SmartAC.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class UserNamePage : ContentPage
    {
        // Handle the textchanged event to determine whether the button should be enabled or disabled
        void Handle_TextChanged(object sender, Xamarin.Forms.TextChangedEventArgs e)
        {
            // Copied before the check, so it also takes empty or null values.
            App.regusername = e.NewTextValue;

            // Null text counts as empty.
            if (txt_Username != null && txt_Username.Text != null && txt_Username.Text.Length > 0)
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

        public UserNamePage()
        {
            InitializeComponent();
            // Sets the back-button title shown on pages pushed after this one.
            NavigationPage.SetBackButtonTitle(this, "");
        }
    }
}
