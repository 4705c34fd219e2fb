using Prism.Navigation;
using SmartAC.Resx;
using SmartAC.Services.Interfaces;
using SmartAC.ViewModels;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace SmartAC.Views
{
    public partial class AppServiceFunctionPage : ContentPage
    {
        public AppServiceFunctionPage()
        {
            InitializeComponent();
            NavigationPage.SetHasBackButton(this, true);
            NavigationPage.SetBackButtonTitle(this, "");
            Title = AppResources.EnergyMonitoring;
        }
    }
}
