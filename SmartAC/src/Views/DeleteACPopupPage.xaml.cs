/*
 * Shows a confirmation popup naming a group or AC; confirming closes it and then broadcasts the
 * first passed group as "DeleteSingleACData", while cancelling only closes it.
 */
using System;
using System.Collections.ObjectModel;
using System.Linq;
using System.Resources;
using System.Runtime.CompilerServices;
using Rg.Plugins.Popup.Extensions;
using Rg.Plugins.Popup.Pages;
using SmartAC.Models.ACServices;
using SmartAC.Resx;
using SmartAC.Translate;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace SmartAC.Views
{
	public partial class DeleteACPopupPage : PopupPage
	{
		private HomeAcBindableGroup lstofGroupId;
		public DeleteACPopupPage(ObservableCollection<HomeAcBindableGroup> acData)
		{
			InitializeComponent();
			base.CloseWhenBackgroundIsClicked = false;
			DeleteAcLabel.Text = AppResources.deleteac;
			DeleteCaps.Text = AppResources.DeleteCaps;
			// This first group is the message payload; it is null when the collection is empty.
			lstofGroupId = acData.FirstOrDefault();
			string isName = string.Empty;
			// The label takes the last item's name, and stays empty for an empty collection.
			foreach (HomeAcBindableGroup item in acData)
			{
				isName = item.Name;
			}
			GroupOrACName.Text = AppResources.deletethe + " "+"\""+isName+"\"";
		}

		private async void ConfirmCommandTapped(object sender, EventArgs e)
		{
			// The popup is removed before sending, so subscribers handle the deletion after it is
			// gone.
			await base.Navigation.PopPopupAsync(true);
			MessagingCenter.Send(this, "DeleteSingleACData", lstofGroupId);
		}

		private async void CancelCommandTapped(object sender, EventArgs e)
		{
			await base.Navigation.PopPopupAsync(true);
		}
	}
}
