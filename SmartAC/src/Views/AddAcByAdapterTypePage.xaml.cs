/*
 * Code-behind for a page that hands the page's navigation to its view model and, on each
 * appearance, fills adapter type labels according to the app brand.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using SmartAC.common;
using SmartAC.ViewModels;
using SmartAC.Helper.ValueConverters;
using static SmartAC.common.Constants;

namespace SmartAC.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class AddAcByAdapterTypePage : ContentPage
    {
        public AddAcByAdapterTypePage()
        {
            InitializeComponent();
            // An empty title removes the back button text on pages pushed from this one.
            Xamarin.Forms.NavigationPage.SetBackButtonTitle(this, "");

            // Must follow InitializeComponent; a BindingContext of another type makes this cast
            // throw.
            var vm = (AddAcByAdapterTypePageViewModel)this.BindingContext;
            vm.Navigation = this.Navigation;

        }

        protected override void OnAppearing()
        {
            base.OnAppearing();
            // SOLVIMEX lists four type A and two type B models and shows type C; any other brand
            // hides it.
            if(App.AppBrandName == AppBranding.SOLVIMEX.ToString())
            {
                typeALabel.Text = "RB-N101S-G\nRB-N102S-G\nRB-N103S-G\nRB-N104S-G";
                typeBLabel.Text = "RB-N105S-G\nRB-N106S-G";
                typeCFrame.IsVisible = true;
            } else
            {
                typeALabel.Text = "CARR-N101S-G\nCARR-N102S-G";
                typeBLabel.Text = "CARR-N103S-G\nCARR-N104S-G";
                typeCFrame.IsVisible = false;
            }

        }

        protected override void OnDisappearing()
        {
            base.OnDisappearing();
        }
    }
}
