/*
 * Shows a popup listing a group's air conditioners, each with a check button, and keeps the ids of
 * the checked ones in acSelected. The constructor that takes data fills the list, shows the group
 * name and seeds acSelected from items already marked IsChecked. Handle_Clicked switches a
 * button's image between "uncheck" and "check" and adds or removes the bound item's id. Confirming
 * closes the popup and sends the distinct ids through MessagingCenter under "AddActoGroup".
 * Cancelling closes the popup without sending anything.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using Acr.UserDialogs;
using Prism.Navigation;
using Rg.Plugins.Popup.Extensions;
using SmartAC.Helper;
using SmartAC.Models.ACServices;
using SmartAC.Resx;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace SmartAC.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class SelectACFromGroupPopupPage
    {
        public static ObservableCollection<string> ListOfACId = new ObservableCollection<string>();

        private HomeAcBindableGroup buttonClickedData;
        /// <summary>
        /// May hold the same id more than once, because Add does not check for duplicates; the
        /// Distinct call on confirm collapses them.
        /// </summary>
        public ObservableCollection<string> acSelected = new ObservableCollection<string>();
        public SelectACFromGroupPopupPage()
        {
            InitializeComponent();
            this.CloseWhenBackgroundIsClicked = false;
        }

        public SelectACFromGroupPopupPage(ObservableCollection<HomeAcBindableGroup> acdata, string groupName = "")
        {
            if (acSelected != null && acSelected.Count() > 0)
            {
                acSelected.Clear();
            }
            InitializeComponent();
            this.CloseWhenBackgroundIsClicked = false;
            acList.ItemsSource = acdata;
            AcGroupName.Text = groupName;
            foreach (var item in acdata)
            {
                if (item.IsChecked)
                {
                    acSelected.Add(item.GroupOrAcId);
                }
            }
            int count = acdata.Count;
            // Sizes the list to 50 units per row so every row fits, for example 4 items give a
            // height of 200.
            acList.HeightRequest = 50*count;
        }

        // Invoked when the selection is confirmed; closes the popup and publishes the selected ids.
        async void ConfirmCommandTapped(object sender, EventArgs e)
        {
            try
            {
                // If nothing is selected, the user must confirm first: OK closes the popup and
                // sends an empty collection, while Cancel leaves the popup open.
                var updatedlst = acSelected.Distinct();
                if (updatedlst != null && updatedlst.Count() == 0)
                {
                    if (await UserDialogs.Instance.ConfirmAsync(new ConfirmConfig()
                    {
                        Message = AppResources.Noacselected,
                        OkText = AppResources.Ok,
                        CancelText = AppResources.CancelCaps
                    }))
                    {
                        // The popup is popped before the message is sent, so subscribers act once
                        // it has closed.
                        await Navigation.PopPopupAsync();
                        // Publishes an instance of a notification.
                        MessagingCenter.Send(this, "AddActoGroup", new ObservableCollection<String>(updatedlst));
                    }
                }
                else if(updatedlst != null && updatedlst.Count() > 0)
                {
                    await Navigation.PopPopupAsync();
                    // Publishes an instance of a notification.
                    MessagingCenter.Send(this, "AddActoGroup", new ObservableCollection<String>(updatedlst));
                }
            }
            catch (Exception ex)
            {
                Utility.HandleExceptionWithoutAlert(ex);
            }
        }

        void CancelCommandTapped(object sender, EventArgs e)
        {
            try
            {
                // No message is sent here, so any toggles made in this popup go unreported.
                Navigation.PopPopupAsync();
            }
            catch (Exception ex)
            {
                Utility.HandleExceptionWithoutAlert(ex);
            }
        }

        void Handle_Clicked(object sender, EventArgs e)
        {
            try
            {
                var Senderdata = sender as Button;
                var btnImageSource = (string)Senderdata.Image;
                // Any image value other than "uncheck" counts as checked, so the click unchecks
                // it. Remove drops only the first matching id.
                if (btnImageSource == "uncheck")
                {
                    Senderdata.Image = "check";
                    buttonClickedData = (sender as Button).BindingContext as HomeAcBindableGroup;
                    acSelected.Add(buttonClickedData.GroupOrAcId);
                }
                else
                {
                    Senderdata.Image = "uncheck";
                    buttonClickedData = (sender as Button).BindingContext as HomeAcBindableGroup;
                    acSelected.Remove(buttonClickedData.GroupOrAcId);
                }
            }
            catch (Exception ex)
            {
                Utility.HandleExceptionWithoutAlert(ex);
            }
        }


    }
}
