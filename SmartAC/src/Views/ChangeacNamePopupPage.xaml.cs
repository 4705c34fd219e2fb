/*
 * Popup page for renaming an air conditioner, optionally prefilled with the current name and
 * retitled for an Estia unit. On confirm, non-blank text is published through MessagingCenter
 * under "AddAcName" and all open popups are closed. Cancel only pops the popup and sends nothing.
 */
using System;
using System.Linq;

using Rg.Plugins.Popup.Extensions;
using Rg.Plugins.Popup.Pages;
using Rg.Plugins.Popup.Services;

using Xamarin.Forms;
using Xamarin.Forms.Xaml;

using SmartAC.Resx;
using SmartAC.ViewModels;

namespace SmartAC.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ChangeacNamePopupPage : PopupPage
    {
        public ChangeacNamePopupPage()
        {
            InitializeComponent();

            this.CloseWhenBackgroundIsClicked = false;
        }

        public ChangeacNamePopupPage(string acName, bool isEstia = false)
        {
            InitializeComponent();

            this.CloseWhenBackgroundIsClicked = false;

            if (isEstia)
            {
                titleName.Text = AppResources.ChangeEstiaName;
            }

            // A null name leaves the entry at its XAML default text.
            if (acName != null)
            {
                txtnewAc.Text = acName;
            }
        }

        void ChangeNameHandler(object sender, EventArgs e)
        {
            Device.BeginInvokeOnMainThread(() =>
            {
                var entryView = this.FindByName<Entry>("txtnewAc");


                // Whitespace-only input counts as empty: "  " trims to "" and takes the alert
                // branch, while valid text is sent as typed, untrimmed.
                if (!string.IsNullOrEmpty(entryView.Text?.Trim()))
                {
                    MessagingCenter.Send(this, "AddAcName", entryView.Text);
                    if (PopupNavigation.Instance.PopupStack.Any())
                    {
                        // This clears the whole popup stack, not just this page, and the returned
                        // task is not awaited.
                        PopupNavigation.Instance.PopAllAsync(false);
                    }
                }
                else
                {
                    BasePageModel.ShowAlert(AppResources.Acnamecannotbeempty);
                    // Clearing the entry removes any whitespace the user left behind.
                    entryView.Text = string.Empty;
                }
            });
        }

        private async void CancelPopUpHandler(object sender, EventArgs e)
        {
            await this.Navigation.PopPopupAsync();
        }
    }
}
