/*
 * Builds the screen from its markup, then sets an empty back-button title for pages that lead back
 * here.
 */
using SmartAC.ViewModels;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;


namespace SmartAC.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ChooseScanOptionPage : ContentPage
    {
        public ChooseScanOptionPage()
        {
            InitializeComponent();

            NavigationPage.SetBackButtonTitle(this,"");
        }
    }
}
