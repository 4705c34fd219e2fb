using Rg.Plugins.Popup.Pages;
using Xamarin.Forms.Xaml;

namespace SmartAC.Views
{
    /// <summary>
    /// Offers a newer firmware for a unit; OK and Cancel go back through the view model.
    /// </summary>
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class FirmwareUpdatePopupPage : PopupPage
    {
        public FirmwareUpdatePopupPage()
        {
            InitializeComponent();
        }

        protected override bool OnBackgroundClicked()
        {
            // Only the two buttons close the popup.
            return false;
        }
    }
}
