/*
 * Popup page for renaming a group. It shows the given name in its entry; on confirm it sends a
 * trimmed, non-empty, changed name through MessagingCenter under "GroupName" and closes every
 * popup. Empty input instead shows an alert and clears the entry, and cancel closes popups without
 * sending.
 */
using Rg.Plugins.Popup.Pages;
using Rg.Plugins.Popup.Services;
using SmartAC.ViewModels;
using System.Linq;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace SmartAC.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class EditGroupNamePopupPage : PopupPage
    {
        /// <summary>
        /// Trimmed original name, left null when none is passed, so any valid entry then counts as
        /// a change.
        /// </summary>
        private string CurrentGroupName;

        public EditGroupNamePopupPage(string groupName)
        {
            InitializeComponent();
            // Background taps don't dismiss the popup, so it closes only through the confirm or
            // cancel handlers.
            CloseWhenBackgroundIsClicked = false;
            if (groupName != null)
            {
                this.txtnewGroup.Text = groupName;
                CurrentGroupName = groupName.Trim();
            }
        }

        void ChangeNameHandler(object sender, System.EventArgs e)
        {
            Device.BeginInvokeOnMainThread(() =>
            {
                var txtnewAirCondName = this.FindByName<Entry>("txtnewGroup");
                // Null or whitespace-only text counts as empty.
                if (!string.IsNullOrEmpty((txtnewAirCondName.Text ?? string.Empty).Trim()))
                {
                    var newGroup = txtnewAirCondName.Text.Trim();
                    // Case-sensitive after trimming, so " Office " against "Office" sends nothing
                    // but still closes.
                    if (!newGroup.Equals(CurrentGroupName))
                    {
                        MessagingCenter.Send(this, "GroupName", newGroup);
                    }
                    if (PopupNavigation.Instance.PopupStack.Any())
                    {
                        // Not awaited, so the handler returns before the popups finish closing.
                        PopupNavigation.Instance.PopAllAsync(false);
                    }
                }
                else
                {
                    BasePageModel.ShowAlert(Resx.AppResources.Groupnamecannotbeempty);
                    txtnewAirCondName.Text = string.Empty;
                }
            });
        }

        async void CancelPopUpHandler(object sender, System.EventArgs e)
        {
            if (PopupNavigation.Instance.PopupStack.Any())
            {
                await PopupNavigation.Instance.PopAllAsync(false);
            }
        }
    }
}
