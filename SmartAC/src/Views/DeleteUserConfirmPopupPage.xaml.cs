/*
 * Shows a confirmation popup for deleting a user, where the delete button stays greyed out and
 * disabled until the confirmation checkbox is ticked. Tapping the checkbox flips a flag that swaps
 * the check image and switches the button on or off.
 */
using System;
using System.Linq;
using Rg.Plugins.Popup.Extensions;
using Rg.Plugins.Popup.Pages;
using Rg.Plugins.Popup.Services;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace SmartAC.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class DeleteUserConfirmPopupPage : PopupPage
    {
        /// <summary>
        /// Holds whether the confirmation box is ticked; it starts false, which matches the
        /// disabled button set in the constructor.
        /// </summary>
        bool check;
        public DeleteUserConfirmPopupPage()
        {
            InitializeComponent();
            // This has to run after InitializeComponent, because deleteBtn only exists once the
            // XAML has loaded.
            DisableDeleteButton();

        }
        protected override bool OnBackButtonPressed()
        {
            return base.OnBackButtonPressed();
        }

        protected override bool OnBackgroundClicked()
        //Prevent the pop up from closing when background is cliked
        {
            return false;
        }

        void EnableDeleteButton()
        {
            deleteBtn.Opacity = 1;
            deleteBtn.IsEnabled = true;
            deleteBtn.TextColor = Color.Red;
        }

        void DisableDeleteButton()
        {
            deleteBtn.Opacity = 0.5;
            deleteBtn.IsEnabled = false;
            deleteBtn.TextColor = Color.Gray;
        }

        public void ConfirmCheckboxClicked(object sender, EventArgs args)
        {
            // Each click flips the state, so the image, the flag and the button always change
            // together.
            if (check == false)
            {
                _chekImage.Source = "check";
                check = true;
                EnableDeleteButton();

            }
            else
            {
                _chekImage.Source = "uncheck";
                check = false;
                DisableDeleteButton();
            }

        }
    }
}
