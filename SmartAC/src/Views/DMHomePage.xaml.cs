/*
 * Code-behind for a demo-mode home page. The constructor sets a shared font size from the screen
 * height and adjusts the toolbar and navigation bar per platform. OnAppearing passes the page's
 * Navigation to two child view models. On Android, the back button exits demo mode and broadcasts
 * a message instead of leaving the page.
 */
using System;

using Xamarin.Forms;
using SmartAC.common;
using System.Runtime.CompilerServices;
using Xamarin.Forms.Xaml;
using SmartAC.ViewModels;
using SmartAC.Helper;

namespace SmartAC.Views
{
    public partial class DMHomePage : ContentPage
    {
        public DMHomePage()
        {
            InitializeComponent();

            NavigationPage.SetHasBackButton(this, false);

            if (Device.Idiom == TargetIdiom.Tablet)
            {
                // Constants.fontsize is static and shared; for example, a screen height of 1020
                // gives 60 on a tablet.
                Constants.fontsize = App.ScreenHeight / 17;
            }
            else
            {
                Constants.fontsize = App.ScreenHeight / 14;
            }

            try
            {
                if (Device.RuntimePlatform.Equals("Android"))
                {
                    // Index 3 is removed before 2 so the second index still points at the intended
                    // item; with fewer items, the empty catch absorbs the exception.
                    ToolbarItems.RemoveAt(3);
                    ToolbarItems.RemoveAt(2);
                }
            }
            catch (Exception) { }

            if (Device.RuntimePlatform.Equals("iOS"))
            {
                NavigationPage.SetHasNavigationBar(this, true);
                NavigationPage.SetBackButtonTitle(this, "");
            }
        }

        protected override void OnAppearing()
        {
            base.OnAppearing();
            // A null or other BindingContext makes this cast or the next line throw.
            DMHomePageViewModel dmHomeVM = (DMHomePageViewModel)BindingContext;
            dmHomeVM.ACListViewModel.Navigation = Navigation;
            dmHomeVM.EstiaListViewModel.Navigation = Navigation;

        }

        protected override void OnDisappearing()
        {
            base.OnDisappearing();

            if (Constants.IsDemoModeExit == true)
            {
                Constants.IsDemoModeExit = false;
            }
        }

        protected override bool OnBackButtonPressed()
        {
            try
            {
                if (Device.RuntimePlatform.Equals("Android"))
                {
                    DMMenuPageViewModel.ExitDemoMode();
                    MessagingCenter.Send(this, "BackButtonPressed");
                }

                // Returning true cancels default back navigation on every platform, not only
                // Android.
                return true;
            }
            catch (Exception ex)
            {
                Utility.HandleExceptionWithoutAlert(ex);
                return false;
            }
        }
    }
}
