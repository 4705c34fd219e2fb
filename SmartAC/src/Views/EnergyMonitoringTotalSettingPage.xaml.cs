/*
 * Builds the energy monitoring settings page from its compiled XAML and sets up its navigation
 * bar, with a visible back button and a localized page title.
 */
using Plugin.Badge.Abstractions;
using Prism;
using Prism.Behaviors;
using Prism.Commands;
using Prism.Navigation;
using Prism.Services;
using SmartAC.Controls;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace SmartAC.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class EnergyMonitoringSettingPage : ContentPage
    {
        public EnergyMonitoringSettingPage()
        {
            InitializeComponent();
            NavigationPage.SetHasBackButton(this, true);
            NavigationPage.SetBackButtonTitle(this, "");
            // The title is read from the resources once, when the page is built.
            Title = Resx.AppResources.EnergyMonitoring;
        }
    }
}
