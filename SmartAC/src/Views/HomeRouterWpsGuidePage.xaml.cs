using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace SmartAC.Views
{
    /// <summary>
    /// Guide for provisioning the adapter over the home router's WPS button.
    /// </summary>
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class HomeRouterWpsGuidePage : ContentPage
    {
        public HomeRouterWpsGuidePage()
        {
            InitializeComponent();
            ((SmartAC.ViewModels.HomeRouterWpsGuidePageViewModel)BindingContext).Navigation = Navigation;
        }
    }
}
