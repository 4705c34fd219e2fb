/*
 * Builds the energy export page and checks that an email address and its confirmation agree on
 * every edit of either entry. When both are non-empty and equal, the address goes to the view
 * model, btnExport is drawn at full opacity and _grdname is hidden; otherwise _grdname is shown
 * and btnExport is dimmed.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace SmartAC.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class EnergyExportPopupPage : ContentPage
    {
        public EnergyExportPopupPage()
        {
            InitializeComponent();          
            NavigationPage.SetHasBackButton(this, true);
            NavigationPage.SetBackButtonTitle(this, "");
            this.Title = Resx.AppResources.EnergyExportMenu;
        }

        void Handle_EmailChanged(object sender, TextChangedEventArgs e)
        {
            ViewModels.EnergyExportPopupPageViewModel obj = (ViewModels.EnergyExportPopupPageViewModel)BindingContext;

            if (txt_EmailAddress != null && txt_EmailAddress.Text != null && txt_EmailAddress.Text.Length > 0 && string.Equals(txt_EmailAddress.Text, txt_ConfirmEmailAddress.Text))
            {
                 btnExport.Opacity = 1;
                 // The view model keeps the last matching address even after a later edit breaks
                 // the match.
                 obj.EmailAddress = e.NewTextValue;
                 _grdname.IsVisible = false;
            }
            else
            {             
                _grdname.IsVisible = true;
                btnExport.Opacity = 0.5;
            }
        }

        void Handle_ConfirmEmailChanged(object sender, TextChangedEventArgs e)
        {
            ViewModels.EnergyExportPopupPageViewModel obj = (ViewModels.EnergyExportPopupPageViewModel)BindingContext;

            // This mirrors Handle_EmailChanged, so editing either entry runs the same check.
            if (txt_ConfirmEmailAddress != null && txt_ConfirmEmailAddress.Text != null && txt_ConfirmEmailAddress.Text.Length > 0 && string.Equals(txt_ConfirmEmailAddress.Text, txt_EmailAddress.Text))
            {
                btnExport.Opacity = 1;
                // This stores the confirmation text, which the check above proves equal to the
                // primary address.
                obj.EmailAddress = e.NewTextValue;
                _grdname.IsVisible = false;
            }
            else
            {
                _grdname.IsVisible = true;
                btnExport.Opacity = 0.5;
            }
        }
    }
}
