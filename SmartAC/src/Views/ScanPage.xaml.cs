/*
 * Code-behind for a scan page that gives its view model the page's navigation and toggles whether
 * the adapter password is masked, swapping a checkbox icon to match.
 */
using System;
using Xamarin.Forms;

namespace SmartAC.Views
{
    public partial class ScanPage : ContentPage
    {
        

        public ScanPage()
        {
            // Runs before the next line, which casts BindingContext to ScanPageViewModel and fails
            // if it is anything else.
            InitializeComponent();
            ((ViewModels.ScanPageViewModel)BindingContext).Navigation = Navigation;
            
        }

        protected override void OnAppearing()
        {
            base.OnAppearing();
        }

        public void ShowAdapterPass(object sender, EventArgs args)
        {
            Ap_Password.IsPassword = !Ap_Password.IsPassword;
            // The icon follows the new state: "uncheck" while masked, "check" while the text
            // shows.
            if(Ap_Password.IsPassword)
            {
                _chekImageAdapterPass.Source = "uncheck";
            }
            else
            {
                _chekImageAdapterPass.Source = "check";
            }
        }

       
    }
}
