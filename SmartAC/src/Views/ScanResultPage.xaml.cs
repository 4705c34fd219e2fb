/*
 * Code-behind for a result page: it gives the bound view model the page's Navigation, and each
 * time the page appears it removes a page whose type is named CustomScanPage from the navigation
 * stack.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Prism.Mvvm;
using SmartAC.ViewModels;

namespace SmartAC.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class ScanResultPage : ContentPage
	{
        public ScanResultPage ()
		{
			// The cast below expects BindingContext to already be a ScanResultPageViewModel at
			// this point; null or another type throws.
			InitializeComponent ();
            ((ScanResultPageViewModel)BindingContext).Navigation = Navigation;
        }
        protected override void OnAppearing()
        {
            base.OnAppearing();
            Page _from = null;

            foreach (var page in Navigation.NavigationStack)
            {
                // The match is by type name alone, and the last matching page in the stack wins,
                // so only one is removed per appearance.
                if (page?.GetType()?.Name == "CustomScanPage")
                {                    
                    _from = page;                    
                }
            }
            if (_from != null)
            {
                // Removing it means going back from this page skips the scan page.
                Navigation.RemovePage(_from);
            }
        }

        protected override void OnDisappearing()
        {
            base.OnDisappearing();           
        }
    }
}
