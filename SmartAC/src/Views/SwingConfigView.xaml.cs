using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace SmartAC.Views
{
    /// <summary>
    /// Swing directions and fixed louver positions, shown over the operation page; its binding
    /// context is the page's SwingConfigPopupPageViewModel.
    /// </summary>
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class SwingConfigView : ContentView
    {
        public SwingConfigView()
        {
            InitializeComponent();
        }
    }
}
