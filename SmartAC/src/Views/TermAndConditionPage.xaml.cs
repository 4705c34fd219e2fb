/*
 * Page with a tap-to-toggle terms agreement: each ShowPass call flips the check flag and, to
 * match, swaps the tick image, hides or shows _grdname, sets btnAdd opacity, and stores the
 * agreement text in App.termandcondtion.
 */
using System;
using Xamarin.Forms;
using Xamarin.Essentials;
using SmartAC.Resx;

namespace SmartAC.Views
{
    public partial class TermAndConditionPage : ContentPage
    {
        /// <summary>
        /// Starts unagreed, so the first tap moves to the agreed state.
        /// </summary>
        bool check = false;

        public TermAndConditionPage()
        {
            InitializeComponent();
            NavigationPage.SetBackButtonTitle(this, "");
        }

        public void ShowPass(object sender, EventArgs args)
        {
            if (check == false)
            {
                _chekImage.Source = "check";
                check = true;
                _grdname.IsVisible = false;
                btnAdd.Opacity = 1;
                App.termandcondtion = AppResources.Iagreeregisterme;
            }
            else
            {
                _chekImage.Source = "uncheck";
                check = false;
                _grdname.IsVisible = true;
                // Partial opacity marks the unagreed state.
                btnAdd.Opacity = 0.75;
                App.termandcondtion = AppResources.Idonotagree;
            }
        }
    }
}
