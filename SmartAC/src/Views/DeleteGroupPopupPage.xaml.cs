/*
 * Shows a popup that lists groups with a toggle button on each row and collects the IDs of the
 * rows toggled on. On confirm it closes itself and broadcasts those IDs through MessagingCenter
 * under "DeleteGroupData"; if nothing is selected it shows an alert instead. The ID list is
 * per-instance state, filled by Handle_Clicked and read by ConfirmCommandTapped.
 */
using System;
using System.Collections.Generic;
using Rg.Plugins.Popup.Extensions;
using Rg.Plugins.Popup.Pages;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using SmartAC.Models.ACServices;
using System.Collections.ObjectModel;
using SmartAC.ViewModels;
using SmartAC.Resx;
using System.Linq;

namespace SmartAC.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class DeleteGroupPopupPage : PopupPage
    {
        public static bool isSelected;
        /// <summary>
        /// Holds the IDs of the rows currently checked; unchecking a row removes one occurrence of
        /// its ID.
        /// </summary>
        ObservableCollection<string> lstofGroupId = new ObservableCollection<string>();
        HomeAcBindableGroup buttonClickedData;
        public DeleteGroupPopupPage()
        {
            InitializeComponent();
            CloseWhenBackgroundIsClicked = false;
        }
        public DeleteGroupPopupPage(ObservableCollection<HomeAcBindableGroup> groupData)
        {
            if (this.lstofGroupId != null && lstofGroupId.Count() > 0)
            {
                this.lstofGroupId.Clear();
            }
            InitializeComponent();
            this.acConfigurationList.ItemsSource = groupData;
            var groupCount = groupData.Count;
            // Each row gets 50 units of height, so 4 groups give a list 200 units tall.
            this.acConfigurationList.HeightRequest = 50 * groupCount;
        }

        void Handle_ItemSelected(object sender, SelectedItemChangedEventArgs e)
        {
            var item = e.SelectedItem;
        }

        void Handle_Clicked(object sender, EventArgs e)
        {
            var buttonImage = sender as Button;
            // The button's image name doubles as its checked state: "uncheck" means the row was
            // not selected, so this click selects it.
            if ((string)buttonImage.Image == "uncheck")
            {
                buttonImage.Image = "check";
                // The row's bound group supplies the ID to record.
                this.buttonClickedData = ((sender as Button).BindingContext) as HomeAcBindableGroup;
                lstofGroupId.Add(buttonClickedData.GroupOrAcId);

            }
            else
            {
                buttonImage.Image = "uncheck";
                this.buttonClickedData = ((sender as Button).BindingContext) as HomeAcBindableGroup;
                lstofGroupId.Remove(buttonClickedData.GroupOrAcId);
            }
        }

        void ChecboxChecked()
        {
        }
        private async void ConfirmCommandTapped(object sender, EventArgs e)
        {
            var allIds = lstofGroupId.Distinct();
            if (this.lstofGroupId != null && lstofGroupId.Count() > 0)
            {
                // The popup is closed before the message is sent, so subscribers react after it is
                // gone.
                await Navigation.PopPopupAsync();
                // Subscribers receive a new collection holding a copy of the IDs, not the page's
                // own list.
                MessagingCenter.Send(this, "DeleteGroupData", new ObservableCollection<string>(lstofGroupId));
            }
            else
            {
                BasePageModel.ShowAlert(AppResources.grouptobedeleted);
            }
        }

        private async void CancelCommandTapped(object sender, System.EventArgs e)
        {
            // Closes the popup without sending any IDs.
            await Navigation.PopPopupAsync();
        }
    }
}
