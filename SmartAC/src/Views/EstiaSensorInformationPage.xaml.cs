/*
 * Builds the page's layout from its markup, then configures the navigation bar's back button.
 */
using Xamarin.Forms;

namespace SmartAC.Views
{
    public partial class EstiaSensorInformationPage : ContentPage
    {
        public EstiaSensorInformationPage()
        {
            InitializeComponent();
            NavigationPage.SetHasBackButton(this, true);
            // An empty title shows the back arrow without any caption text.
            NavigationPage.SetBackButtonTitle(this, "");
        }
    }
}
