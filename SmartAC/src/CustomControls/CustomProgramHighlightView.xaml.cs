/*
 * Loads the XAML strip, whose bars bind to TempGroupSettings on the inherited BindingContext.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace SmartAC.CustomControls
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class CustomProgramHighlightView : ContentView
    {
        public CustomProgramHighlightView()
        {
            // Builds the XAML tree; without it the view stays empty.
            InitializeComponent();
        }
    }
}
