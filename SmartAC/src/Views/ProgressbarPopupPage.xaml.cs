/*
 * Keeps a progress popup open until provisioning finishes, and updates or closes it from
 * "ProgressBarUpdate" messages sent by AdapterProvisioningBasedViewModel. It listens only while
 * shown: it subscribes on appearing and unsubscribes on disappearing.
 */
using Prism.Mvvm;
using Prism.Navigation;
using Rg.Plugins.Popup.Services;
using SmartAC.ViewModels;
using SmartAC.Models;
using System;
using Syncfusion.XForms.ProgressBar;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using SmartAC.Models.ACServices;

namespace SmartAC.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ProgressbarPopupPage : Rg.Plugins.Popup.Pages.PopupPage
    {
        public ProgressbarPopupPage()
        {
            InitializeComponent();
        }

        protected override bool OnBackButtonPressed()
        {
            // Returning true consumes the hardware back press, so the user cannot dismiss the
            // popup.
            return true;
        }

        protected override bool OnBackgroundClicked()
        {
            // Returning false keeps the popup open when the backdrop is tapped.
            return false;
        }

        #region Unsubscribe MessagingCenter

        protected override void OnAppearing()
        {
            base.OnAppearing();
            // Only messages whose sender is an AdapterProvisioningBasedViewModel reach this
            // handler.
            MessagingCenter.Subscribe<AdapterProvisioningBasedViewModel, ProvisioningProgressBar>(this, "ProgressBarUpdate", async (sender, param) =>
            {
                if (param.IsClose)
                {
                    // Removal runs only while some popup is on the stack.
                    if(PopupNavigation.Instance.PopupStack.Count > 0)
                    {
                        await PopupNavigation.Instance.RemovePageAsync(this);
                    }
                }
                else
                {

                    // MessagingCenter calls handlers on the sender's thread, so the control
                    // updates are marshalled to the UI thread.
                    Device.BeginInvokeOnMainThread(() =>
                    {
                        ProgressBar.Progress = param.Percentage;
                        DisplayLabel.Text = param.DisplayText;
                    });
                }
            });
        }

        protected override void OnDisappearing()
        {
            base.OnDisappearing();

            MessagingCenter.Unsubscribe<AdapterProvisioningBasedViewModel, ProvisioningProgressBar>(this, "ProgressBarUpdate");
        }
        #endregion
    }
}
