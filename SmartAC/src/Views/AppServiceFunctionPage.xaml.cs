/*
 * Builds the service function page and sets its navigation bar: a back button and a title from the
 * localized resources.
 */
using Prism.Navigation;
using SmartAC.Resx;
using SmartAC.ViewModels;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace SmartAC.Views
{
    public partial class AppServiceFunctionPage : ContentPage
    {
        public AppServiceFunctionPage()
        {
            // Loads the XAML-defined layout before the navigation bar is configured.
            InitializeComponent();
            NavigationPage.SetHasBackButton(this, true);
            NavigationPage.SetBackButtonTitle(this, "");
            Title = AppResources.ServiceFunction;
        }
    }
}
