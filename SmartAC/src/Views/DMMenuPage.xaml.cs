/*
 * Code-behind for a master-detail demo menu: the exit button sets a shared demo-exit flag and
 * broadcasts "ExitDemo" with the button's text, and while shown the page closes its master pane on
 * the view model's "HideMasterPage" message.
 */
using System;
using SmartAC.ViewModels;
using Xamarin.Forms;

namespace SmartAC.Views
{
    public partial class DMMenuPage : MasterDetailPage
    {
        public void Handle_ExitClicked(object sender, EventArgs e)
        {
            string event_value = btnDemoExit.Text;
            common.Constants.IsDemoModeExit = true;
            MessagingCenter.Send<DMMenuPage, string>(this, "ExitDemo", event_value);
        }

        public DMMenuPage()
        {
            InitializeComponent();
        }
        protected override void OnAppearing()
        {
            base.OnAppearing();
            // Paired with the unsubscribe in OnDisappearing, so the handler is active only while
            // the page is visible.
            MessagingCenter.Subscribe<DMMenuPageViewModel>(this, "HideMasterPage", HandleAction);
        }
        private void HandleAction(DMMenuPageViewModel obj)
        {
            this.IsPresented = false;
        }
        protected override void OnDisappearing()
        {
            base.OnDisappearing();
            MessagingCenter.Unsubscribe<DMMenuPageViewModel>(this, "HideMasterPage");
        }
    }
}
