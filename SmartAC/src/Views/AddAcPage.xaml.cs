/*
 * Shows a scrollable popup of setup steps whose OK button, wired in XAML to Handle_Clicked,
 * removes the popup from the popup navigation stack, and checks connectivity each time it appears.
 */
namespace SmartAC.Views
{
    using Rg.Plugins.Popup.Extensions;
    using Rg.Plugins.Popup.Pages;
    using SmartAC.Helper;
    using SmartAC.Resx;
    using System;
    using Xamarin.Forms;
    using Xamarin.Forms.Xaml;

    /// <summary>
    /// Related to xaml file to add AC.
    /// </summary>
    public partial class AddAcPage : PopupPage
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="AddAcPage"/> class.
        /// </summary>
        public AddAcPage()
        {
            // Builds the XAML layout and hooks the button's Clicked event to Handle_Clicked.
            this.InitializeComponent();
        }

        /// <summary>
        /// Triggers while clicking on the cross button.
        /// </summary>
        /// <param name="sender">Sender object.</param>
        /// <param name="e">Event object.</param>
        private void Handle_Clicked(object sender, EventArgs e)
        {
            // Passing true animates the close.
            Navigation.PopPopupAsync(true);
        }

        /// <summary>
        /// Triggers when the page is about to display.
        /// </summary>
        protected override void OnAppearing()
        {
            base.OnAppearing();
            // Runs on every appearance, not only the first.
            if (!Utility.IsNetworkAvilable())
            {
                // The alert does not close the popup, so the steps stay visible.
                Utility.ShowAlertMessageAysnc(AppResources.Alert, AppResources.DeviceisofflinePleasecheckinternetconnectivity);
            }
        } 
    }
}
