/*
 * A popup that lists Estia groups with a toggle button on each row and collects the unique ids of
 * the toggled rows. On confirm it closes itself and sends a copy of those ids through
 * MessagingCenter under "DeleteGroupEstiaData". If nothing is selected, it shows an alert and
 * stays open. Cancel closes it without sending anything.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using SmartAC.Models.EstiaModels;
using SmartAC.ViewModels;
using Rg.Plugins.Popup.Extensions;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace SmartAC.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class DeleteGroupEstiaPopupPage : Rg.Plugins.Popup.Pages.PopupPage
    {
        /// <summary>
        /// Device ids of the rows whose button currently shows "check"; Handle_Clicked adds and
        /// removes them, and ConfirmCommandTapped reads them.
        /// </summary>
        List<string> lstofGroupId = new List<string>();

        public static bool isSelected = false;

        EstiaListItemModel buttonClickedData;

        void Handle_ItemSelected(object sender, Xamarin.Forms.SelectedItemChangedEventArgs e)
        {
            var item = e.SelectedItem as EstiaListItemModel;
        }

        public DeleteGroupEstiaPopupPage()
        {
            InitializeComponent();
            CloseWhenBackgroundIsClicked = false;
        }


        public DeleteGroupEstiaPopupPage(List<EstiaListItemModel> groupData)
        {
            if (lstofGroupId != null && lstofGroupId.Count() > 0)
            {
                lstofGroupId.Clear();
            }

            InitializeComponent();
            acConfigurationList.ItemsSource = groupData;
            var count = groupData.Count;
            // Each row gets 50 units, so 4 groups give a height of 200.
            acConfigurationList.HeightRequest = 50 * count;
        }

        private void Handle_Clicked(object sender, EventArgs e)
        {             
            // The button's image name is the selection state: "uncheck" means the row is not
            // selected, so a click selects it; any other image deselects it.
            if ((sender as Button).Image == "uncheck")
            {
                (sender as Button).Image = (FileImageSource)"check";
                buttonClickedData = (sender as Button).BindingContext as EstiaListItemModel;
                lstofGroupId.Add(buttonClickedData.DeviceUniqueId);
            }

            else
            {
                (sender as Button).Image = (FileImageSource)"uncheck";
                buttonClickedData = (sender as Button).BindingContext as EstiaListItemModel;
                lstofGroupId.Remove(buttonClickedData.DeviceUniqueId);
            }
        }

        private void ChecboxChecked()
        {

        }



        async void ConfirmCommandTapped(object sender, EventArgs e)
        {
            if (lstofGroupId != null && lstofGroupId.Count > 0)
            {
                // The popup closes before the message is sent, and the message carries a new list
                // so receivers don't share this page's list.
                await Navigation.PopPopupAsync(true);
                MessagingCenter.Send<DeleteGroupEstiaPopupPage, List<string>>(this, "DeleteGroupEstiaData", new List<string>(lstofGroupId));
            }
            else
                BasePageModel.ShowAlert(Resx.AppResources.grouptobedeleted);
        }

        async void CancelCommandTapped(object sender, EventArgs e)
        {            
            // Closes with animation and sends no message.
            await Navigation.PopPopupAsync(true);
        }
    }
}
