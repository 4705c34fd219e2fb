/*
 * Builds a compiled-XAML page that keeps the navigation back button visible.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace SmartAC.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ServiceFunctionPage : ContentPage
    {
        public ServiceFunctionPage()
        {
            InitializeComponent();

            NavigationPage.SetHasBackButton(this, true);
            // An empty string gives the back button no title text.
            NavigationPage.SetBackButtonTitle(this, "");
        }
    }
}
