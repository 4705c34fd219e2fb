/*
 * Builds the popup from its compiled XAML and overrides two dismissal hooks.
 */
using Rg.Plugins.Popup.Pages;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace SmartAC.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ApModeGuidePage : PopupPage
    {
        public ApModeGuidePage()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Returning true marks the back press as handled, so the page is not popped.
        /// </summary>
        protected override bool OnBackButtonPressed() => true;

        /// <summary>
        /// Returning false tells Rg.Plugins.Popup not to close the popup on a background tap.
        /// </summary>
        protected override bool OnBackgroundClicked() => false;
    }
}
