/*
 * Master-detail menu page that hides its master pane each time it appears, whenever
 * Utility.IsNetworkAvilable returns false.
 */
using SmartAC.Helper;
using SmartAC.Models;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace SmartAC.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class MenuPage : MasterDetailPage
    {
        public static MenuPage _objMenuPage;
        public MenuPage()
        {
            InitializeComponent();
            
        }

        protected override void OnAppearing()
        {
            base.OnAppearing();
            // IsPresented is only ever set to false here, so when the check passes the pane keeps
            // whatever state it already had.
            if (!Utility.IsNetworkAvilable())
                IsPresented = false;
        }
    }
}
