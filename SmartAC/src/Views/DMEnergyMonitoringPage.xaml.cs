/*
 * Xamarin.Forms page that builds its XAML layout, then shows a navigation back button with empty
 * title text.
 */
using Syncfusion.SfChart.XForms;
using Xamarin.Essentials;
using Xamarin.Forms;

namespace SmartAC.Views
{
    public partial class DMEnergyMonitoringPage : ContentPage
    {
        public DMEnergyMonitoringPage()
        {
            // This must run first, because it creates the controls declared in the XAML.
            InitializeComponent();

            NavigationPage.SetHasBackButton(this, true);
            NavigationPage.SetBackButtonTitle(this, "");
        }
    }
}
