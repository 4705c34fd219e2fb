/*
 * Shows a popup where the user types an email address; on the add tap the trimmed text is checked
 * against a pattern and, if it passes, sent through MessagingCenter under "AddEmail" before the
 * popup closes. Empty or badly formed input keeps the popup open with an alert, and exceptions go
 * to Utility without an alert. On showing, it warns when the device is offline.
 */
using Rg.Plugins.Popup.Extensions;
using Rg.Plugins.Popup.Pages;
using SmartAC.Helper;
using SmartAC.Resx;
using System;
using System.Text.RegularExpressions;
using Xamarin.Forms;

namespace SmartAC.Views
{ 
    public partial class EmailPopUpPage : PopupPage
    {
        /// <summary>
        /// Set by AddEmailHandler, which looks up the entry named "txtEmail" on each tap.
        /// </summary>
        private Entry _emailEntry;
        /// <summary>
        /// constructor.
        /// </summary>
        public EmailPopUpPage()
        {
            InitializeComponent();
            // Outside taps do nothing, so only the cancel or add handlers close the popup.
            CloseWhenBackgroundIsClicked = false;
            if (Device.RuntimePlatform.Equals("iOS"))
            {
                NavigationPage.SetHasNavigationBar(this, true);
                NavigationPage.SetBackButtonTitle(this, "");
            }
            CloseWhenBackgroundIsClicked = false;
            // Clears the app-wide App.CheckRegistrationPageCondition flag each time this popup is
            // built.
            App.CheckRegistrationPageCondition = false;
        }

        #region private

        /// <summary>
        /// method to manage cancel button tapped event.
        /// </summary>
        /// <param name="sender">sender</param>
        /// <param name="e">e</param>
        private void CancelPopUpHandler(object sender, EventArgs e)
        {
            // Closes without sending, so "AddEmail" subscribers get nothing.
            Navigation.PopPopupAsync(true);
        }

        #endregion

        /// <summary>
        /// method to manage add button tapped event and send the entered email.
        /// </summary>
        /// <param name="sender">sender</param>
        /// <param name="e">e</param>
        private async void AddEmailHandler(object sender, EventArgs e)
        {
            try
            {
                this._emailEntry = this.FindByName<Entry>("txtEmail");
                // Whitespace-only text passes this check, then fails the pattern after trimming.
                if (!string.IsNullOrEmpty(this._emailEntry.Text))
                {
                    if (isValidEmail(this._emailEntry.Text.Trim()))
                    {
                        // The trimmed text that was validated is the one broadcast to subscribers.
                        MessagingCenter.Send(this, "AddEmail", this._emailEntry.Text.Trim());
                        await this.Navigation.PopPopupAsync(true);
                    }
                    else
                    {
                        Utility.ShowAlertMessageAysnc(AppResources.Alert, AppResources.PleaseEnterCorrectEmailaddress);
                    }
                }
                else
                {
                    Utility.ShowAlertMessageAysnc(AppResources.Alert, AppResources.Emailaddresscannotbeempty);
                }
            }
            catch (Exception ex)
            {
                Utility.HandleExceptionWithoutAlert(ex);
            }
        }

        /// <summary>
        /// method to validate email format entered.
        /// </summary>
        /// <param name="inputEmail">inputEmail</param>
        /// <returns>bool</returns>
        public static bool isValidEmail(string inputEmail)
        {
            bool isValid = false;
            // Local part allows letters, digits, underscore, hyphen and dot; the domain is
            // dot-ended labels or a bracketed three-number prefix; the end is 2 to 4 letters or 1
            // to 3 digits, so a six-letter final label fails.
            var strRegex = "^([a-zA-Z0-9_\\-\\.]+)@((\\[[0-9]{1,3}\\.[0-9]{1,3}\\.[0-9]{1,3}\\.)|(([a-zA-Z0-9\\-]+\\.)+))([a-zA-Z]{2,4}|[0-9]{1,3})(\\]?)$";
            var re = new Regex(strRegex);
            if (re.IsMatch(inputEmail))
            {
                isValid = true;
            }

            return isValid;
        }

        /// <summary>
        /// on appearing method.
        /// </summary>
        protected override void OnAppearing()
        {
            base.OnAppearing();
            // Only warns; the popup stays usable and the add handler does not recheck the network.
            if (!Utility.IsNetworkAvilable())
            {
                Utility.ShowAlertMessageAysnc(AppResources.Alert, AppResources.DeviceisofflinePleasecheckinternetconnectivity);
            }
        }
    }
}
