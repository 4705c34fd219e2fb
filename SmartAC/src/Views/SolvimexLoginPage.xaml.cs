/*
 * Builds a login page from its XAML layout and hides the navigation bar, passing any setup
 * exception to a handler that shows no alert.
 */
using System;

using Xamarin.Forms;

namespace SmartAC.Views
{
    public partial class SolvimexLoginPage : ContentPage
    {
        public SolvimexLoginPage()
        {
            try
            {
                InitializeComponent();
                NavigationPage.SetHasNavigationBar(this, false);
                // An empty title leaves the back button on pages pushed after this one without
                // text.
                NavigationPage.SetBackButtonTitle(this, "");
            }
            catch (Exception ex)
            {
                SmartAC.Helper.Utility.HandleExceptionWithoutAlert(ex);
            }
        }
    }
}
