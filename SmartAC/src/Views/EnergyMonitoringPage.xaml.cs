using Xamarin.Forms;
namespace SmartAC.Views
{
    ///<summary>
    ///EnergyMonitoringPage.xaml class
    ///This view is opened on the AC Energy Monitoring module is selected from the menu.
    ///</summary>
    public partial class EnergyMonitoringPage : Xamarin.Forms.ContentPage
    {
        #region Constructor
        public EnergyMonitoringPage()
        {
            InitializeComponent();
            NavigationPage.SetHasBackButton(this, true);
            NavigationPage.SetBackButtonTitle(this, "");
        }
        #endregion
    }
}
