/*
 * Loads the popup's compiled XAML layout, keeps the default back-button behavior, and ignores taps
 * outside the popup.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace SmartAC.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class AddAcWifiConnectionNotePopupPage
    {
        public AddAcWifiConnectionNotePopupPage()
        {
            InitializeComponent();
        }

        protected override bool OnBackButtonPressed() => base.OnBackButtonPressed();
        
        /// <summary>
        /// Returning false keeps the popup open when the area outside it is tapped.
        /// </summary>
        protected override bool OnBackgroundClicked()
        {
            return false;
        }

    }
}
