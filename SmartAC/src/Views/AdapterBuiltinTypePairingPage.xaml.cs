using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace SmartAC.Views
{
    /// <summary>
    /// Pairing page for a unit whose Wi-Fi adapter is built in and broadcasts a fixed network.
    /// </summary>
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class AdapterBuiltinTypePairingPage : ContentPage
    {
        public AdapterBuiltinTypePairingPage()
        {
            InitializeComponent();
            ((SmartAC.ViewModels.AdapterBuiltinTypePairingPageViewModel)BindingContext).Navigation = Navigation;
        }
    }
}
