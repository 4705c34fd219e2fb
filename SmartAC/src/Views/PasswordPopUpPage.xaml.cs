/*
 * Shows a modal popup where the user enters a password twice. When the add button is pressed,
 * IsPasswordValid checks the first entry, then the two entries are compared. Only when both checks
 * pass is the text broadcast through MessagingCenter under "AddPassword" and the popup closed.
 * Each failure shows an alert, chosen from the validator's numeric result. Each time the popup
 * appears, it warns if no network is available.
 */
using System;
using Rg.Plugins.Popup.Extensions;
using Rg.Plugins.Popup.Pages;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using static SmartAC.ViewModels.BasePageModel;

namespace SmartAC.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class PasswordPopUpPage : PopupPage
    {
        /// <summary>
        /// Alert text picked from the nonzero validator code just before the alert is shown.
        /// </summary>
        string message;
        public PasswordPopUpPage()
        {
            try
            {
                InitializeComponent();
                if (Device.RuntimePlatform.Equals("iOS"))
                {
                    NavigationPage.SetHasNavigationBar(this, true);
                    NavigationPage.SetBackButtonTitle(this, "");
                }
                Title = Resx.AppResources.PasswordRegistration;
                // Tapping outside will not dismiss the popup, so it closes only through cancel or
                // a successful add.
                this.CloseWhenBackgroundIsClicked = false;
                btncancel.Clicked += (a, b) => {
                    Navigation.PopPopupAsync(true);
                };
                btnAdd.Clicked += (a, b) => {
                    // If either entry's text is null, validation is skipped and the "provide all
                    // inputs" alert is shown.
                    if (Password.Text != null && txt_Password.Text != null)
                    {
                        // Zero means the first entry passes; nonzero values select a message
                        // below, e.g. 3 gives the min/max length text and 6 the no-spaces text.
                        int passwordValidator = IsPasswordValid(Password.Text);
                        if (passwordValidator == 0)
                        {
                            if (Password.Text == txt_Password.Text)
                            {
                                // Subscribers registered for "AddPassword" with this page type
                                // receive the confirmed text; the popup is then popped without
                                // awaiting.
                                MessagingCenter.Send(this, "AddPassword", txt_Password.Text.ToString());
                                Navigation.PopPopupAsync(true);
                            }
                            else
                            {
                                SmartAC.Helper.Utility.ShowAlertMessageAysnc(Resx.AppResources.Alert,
                                        Resx.AppResources.Passwordsdonotmatch);
                            }
                        }
                        else
                        {
                            if (passwordValidator == 1)
                            {
                                message = Resx.AppResources.LowerCaseValidation;
                            }
                            else if (passwordValidator == 3)
                            {
                                message = Resx.AppResources.MinMaxValidation;
                            }
                            else if (passwordValidator == 4)
                            {
                                message = Resx.AppResources.NumericCaseValidation;
                            }
                            else if (passwordValidator == 5)
                            {
                                message = Resx.AppResources.SpecialCaseValidation;
                            }
                            else if (passwordValidator == 6)
                            {
                                message = Resx.AppResources.PasswordshouldnotcontainSpaces;
                            }

                            SmartAC.Helper.Utility.ShowAlertMessageAysnc(Resx.AppResources.Alert,
                                        message);
                        }

                    }
                    else
                    {
                        SmartAC.Helper.Utility.ShowAlertMessageAysnc(Resx.AppResources.Alert,
                            Resx.AppResources.Pleaseprovideallinputs);
                    }

                };


            }
            catch (Exception ex)
            {
                // Only exceptions thrown while building the page and attaching handlers are logged
                // here; ones raised later inside the click handlers do not pass through this
                // block.
                Helper.Utility.HandleExceptionWithoutAlert(ex);
            }
        }

        protected override void OnAppearing()
        {
            base.OnAppearing();
            // The check runs on every appearance and only warns; the buttons stay usable offline.
            if (!Helper.Utility.IsNetworkAvilable())
            {
                SmartAC.Helper.Utility.ShowAlertMessageAysnc(Resx.AppResources.Alert,
                        Resx.AppResources.DeviceisofflinePleasecheckinternetconnectivity);
            }
        }
    }
}
