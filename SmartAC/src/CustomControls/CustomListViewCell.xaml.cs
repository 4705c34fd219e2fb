/*
 * Code-behind that loads the XAML-defined slot strip and bar overlay.
 */
using Xamarin.Forms;

namespace SmartAC.CustomControls
{
    public partial class CustomListViewCell : ContentView
    {
        public CustomListViewCell()
        {
            // Builds the child views that the bar bindings need.
            InitializeComponent();
        }
    }
}
