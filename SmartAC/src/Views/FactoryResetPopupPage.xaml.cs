/*
 * Shows a confirmation popup before a factory reset of the given air-conditioner groups, and
 * tapping the background does not close it. Confirming closes this popup and then opens
 * DeleteACPopupPage with the same collection, while cancelling only closes it.
 */
using Rg.Plugins.Popup.Extensions;
using Rg.Plugins.Popup.Pages;
using SmartAC.Models.ACServices;
using SmartAC.Resx;
using System;
using System.Collections.ObjectModel;
using System.Linq;
using System.Runtime.CompilerServices;

using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace SmartAC.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class FactoryResetPopupPage : PopupPage
    {
        private HomeAcBindableGroup lstofGroupId;
        ObservableCollection<HomeAcBindableGroup> data = new ObservableCollection<HomeAcBindableGroup>();
        public FactoryResetPopupPage(ObservableCollection<HomeAcBindableGroup> acData)
        {
            InitializeComponent();
            lstofGroupId = acData.FirstOrDefault();
            data = acData;
            CloseWhenBackgroundIsClicked = false;
            DeleteCaps.Text = AppResources.DeleteCaps;
            // The count check runs first, so acData[0] is read only when exactly one group exists.
            // Otherwise the description keeps its text from the XAML.
            if(acData.Count == 1 && acData[0].AdapterType == "1")
            {
                DescriptionLabel.Text = AppResources.DesignTierFactoryReset;
            }
            
        }
        async void FactoryResetCommandTapped(object sender, EventArgs e)
        {
            await this.Navigation.PopPopupAsync();
            // The next popup is pushed on the main thread, and only after this one has been
            // popped.
            Device.BeginInvokeOnMainThread(() =>
            {
                this.Navigation.PushPopupAsync(new DeleteACPopupPage(data));
            });
        }
        async void CancelCommandTapped(object sender, EventArgs e)
        {
            await this.Navigation.PopPopupAsync();
        }
    }
}
