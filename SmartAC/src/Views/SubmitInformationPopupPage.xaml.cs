/*
 * Shows a message chosen by the static App.popupcondition; its one button closes the popup, then
 * sends a MessagingCenter message naming the next page to whichever page subscribes. The
 * constructor and the click handler both read that value, so it must be set before the popup is
 * created and stay unchanged until the button is pressed. For a value matching none of the four
 * cases, the labels keep their XAML content and the button only closes the popup.
 */
using System;
using Rg.Plugins.Popup.Extensions;
using SmartAC.common;
using static SmartAC.common.Constants;
using SmartAC.Resx;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace SmartAC.Views
{
    /// <summary>
    /// Submit information popup page.
    /// </summary>
    public partial class SubmitInformationPopupPage
    {
        /// <summary>
        /// Handles the click event.
        /// </summary>
        /// <param name="sender">Sender.</param>
        /// <param name="e">Event arguments.</param>
        async void Handle_Clicked(object sender, EventArgs e)
        {
            // The popup is awaited off the stack first, so the message is sent only after it has
            // closed.
            await this.Navigation.PopPopupAsync();

            if (App.popupcondition == CustomPopUpText.RegistationSuccessful)
            {
                MessagingCenter.Send(this, CustomPopUpText.GoToSolvimexLoginPage);
            }
            else if (App.popupcondition == CustomPopUpText.UsernameAlreadyexists)
            {
                MessagingCenter.Send(this, CustomPopUpText.GoToUserNamePage);
            }
            else if (App.popupcondition == CustomPopUpText.IncorrectUsernameorPassword)
            {
                MessagingCenter.Send(this, CustomPopUpText.GoToUserLoginFormPage);
            }
            else if (App.popupcondition == CustomPopUpText.MaximumLoginAttempts)
            {
                MessagingCenter.Send(this, CustomPopUpText.GoToForgotPasswordPage);
            }
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="T:SmartAC.Views.SubmitInformationPopupPage"/> class.
        /// </summary>
        public SubmitInformationPopupPage()
        {
            InitializeComponent();

            // Each branch sets title, body and button text; in the username case the body comes
            // from Constants.UserRegistrationresponse rather than from resources.
            if (App.popupcondition == CustomPopUpText.RegistationSuccessful)
            {
                _Title.Text = AppResources.SubmituserInformation;
                _MassageSccessfully.Text = AppResources.Registeredsuccessfully;
                // Spaces pad the button text to widen it: four on each side of Ok, two around the
                // longer labels.
                _Action.Text = "    " + AppResources.Ok +"    ";
                btnLayout.HorizontalOptions = LayoutOptions.EndAndExpand;
            }
            else if (App.popupcondition == CustomPopUpText.UsernameAlreadyexists)
            {
                _Title.Text = AppResources.RegistrationFailure;
                _MassageSccessfully.Text = Constants.UserRegistrationresponse;
                _Action.Text = "  " + AppResources.NewRegistration + "  ";
                btnLayout.HorizontalOptions = LayoutOptions.EndAndExpand;
            }
            else if (App.popupcondition == CustomPopUpText.IncorrectUsernameorPassword)
            {
                _Title.Text = AppResources.StatusErrorCode_InvalidUserNameorPassword;
                _MassageSccessfully.Text = AppResources.MessageBodyIncorrectUserNameorPassword;
                _Action.Text = "    " + AppResources.Ok +"    "; ;
                btnLayout.HorizontalOptions = LayoutOptions.EndAndExpand;
            }
            else if (App.popupcondition == CustomPopUpText.MaximumLoginAttempts)
            {
                _Title.Text = AppResources.StatusErrorCode_InvalidUserNameorPassword;
                _MassageSccessfully.Text = AppResources.MaxAttemptsForgotPassword;
                _Action.Text = "  " + AppResources.ForgotPasswordCaps + "  ";
                // Only this case puts the button at the start of its row; the others push it to
                // the end.
                btnLayout.HorizontalOptions = LayoutOptions.StartAndExpand;
            }
        }
    }
}
