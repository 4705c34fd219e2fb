/*
 * Sets the header label each time the popup appears, picking one of two localized error titles
 * from a shared static flag in Constants, and consumes the hardware back press.
 */
namespace SmartAC.Views
{
    using Rg.Plugins.Popup.Pages;
    using SmartAC.common;
    using Xamarin.Forms;
    using Xamarin.Forms.Xaml;

    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class GenericApModeGuidePage : PopupPage
    {
        public GenericApModeGuidePage()
        {
            this.InitializeComponent();
        }
        
        protected override void OnAppearing()
        {
            base.OnAppearing();
            // Read on every appearance rather than in the constructor, so the flag must be set
            // before the popup is shown.
            if (Constants.IsWIFIRouterFailureHeaderText)
            {
                this.headertext.Text = Resx.AppResources.ErrorTitleWiFiHomeRouterPopup;
            }
            else
            {
                this.headertext.Text = Resx.AppResources.ErrorTitleWPSFailurePopup; 
            }
        }
        protected override void OnDisappearing()
        {
            base.OnDisappearing();
        }
        protected override bool OnBackButtonPressed()
        {
            // Returning true marks the press as handled, so the popup stays open.
            return true;
        }
    }
}
