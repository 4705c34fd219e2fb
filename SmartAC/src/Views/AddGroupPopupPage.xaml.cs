using System;
using System.Linq;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Rg.Plugins.Popup.Services;
using SmartAC.ViewModels;
using SmartAC.Resx;
using SmartAC.Translate;

namespace SmartAC.Views
{
    public partial class AddGroupPopupPage : Rg.Plugins.Popup.Pages.PopupPage
    {
        public AddGroupPopupPage()
        {
            InitializeComponent();
            // Disable close on background click
            // Note, this must be set before the first push.
            CloseWhenBackgroundIsClicked = false;

        }

        /// <summary>
        /// Handler to add a new group name.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void AddGroupNameHandler(object sender, EventArgs e)
        {
            // Check if the entered ac group name is null, empty or only spaces.
            Device.BeginInvokeOnMainThread(() =>
            {
                var addNewGroup = this.FindByName<Entry>("txtnewgroup");

                if (!string.IsNullOrEmpty(addNewGroup.Text?.Trim()))
                {
                    var newAcGroupName = addNewGroup.Text;
                    // Send the new group name message
                    MessagingCenter.Send(this, "AddAcGroup", newAcGroupName);

                    // close the add new ac group popup page
                    if (PopupNavigation.Instance.PopupStack.Any())
                    {
                        PopupNavigation.Instance.PopAllAsync(false);
                    }
                }
                else
                {
                    // Alert message if the new group name is null, empty or space.
                    BasePageModel.ShowAlert(AppResources.Groupnamecannotbeempty);
                    addNewGroup.Text = string.Empty;
                }
            });
        }

        /// <summary>
        /// Handler to close the "Add New AC Group" popup page.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void CancelPopUpHandler(object sender, EventArgs e)
        {
            //Cancel button handler to close the popup.
            if (PopupNavigation.Instance.PopupStack.Any())
            {
                PopupNavigation.Instance.PopAllAsync(false);
            }
        }
    }
}
