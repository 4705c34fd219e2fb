/*
 * Sets up the energy display page from its compiled XAML, with a back button and a localized
 * title.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace SmartAC.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class EnergyDisplayTypePage : ContentPage
    {
        public EnergyDisplayTypePage()
        {
            InitializeComponent();

            NavigationPage.SetHasBackButton(this, true);
            // On pages pushed after this one, the back button shows no caption.
            NavigationPage.SetBackButtonTitle(this, "");

            Title = Resx.AppResources.EnergyDisplayMenu;
        }
    }
}
