/*
 * Code-behind for the license agreement page: loads its XAML, takes the title from localized
 * resources and, on iOS only, shows the navigation bar.
 */
using Prism.Navigation;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace SmartAC.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class LicenseAgreementPage : ContentPage
    {
        public LicenseAgreementPage()
        {
            InitializeComponent();
            Title = Resx.AppResources.LicenseAgreement;

            if (Device.RuntimePlatform.Equals("iOS"))
            {
                NavigationPage.SetHasNavigationBar(this, true);
                // An empty title gives pages pushed above this one a back button with no text.
                NavigationPage.SetBackButtonTitle(this, "");
            }
        }
    }
}
