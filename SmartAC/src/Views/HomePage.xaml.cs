/*
 * Sets up the home page by choosing a shared font size from the screen height and keeping a static
 * flag that says whether the home screen is showing. Each time the page appears, it gives the
 * page's navigation to both list view models in its binding context. If the back button handling
 * throws, the exception is logged without an alert and any loading dialog is hidden.
 */
using System;
using SmartAC.common;
using SmartAC.Helper;
using SmartAC.ViewModels;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace SmartAC.Views
{
	[XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class HomePage : ContentPage
	{
        public static HomePage _objHomePage;
	  public HomePage ()
		{
			InitializeComponent ();
            // The flag is also set in OnAppearing and cleared in OnDisappearing.
            Constants._ishomeScreenAndroid = true;
            NavigationPage.SetHasBackButton(this, false);
            // For a screen height of 714, a tablet gets 42 and a phone gets 51.
            if (Device.Idiom == TargetIdiom.Tablet)
            {
                Constants.fontsize = App.ScreenHeight / 17;
            }
            else
            {
                Constants.fontsize = App.ScreenHeight / 14;
            }
            if (Device.RuntimePlatform.Equals("iOS"))
            {
                NavigationPage.SetHasNavigationBar(this, true);
                NavigationPage.SetBackButtonTitle(this, "");
            }

        }

        protected override void OnAppearing()
        {
           
            base.OnAppearing();
            Constants._ishomeScreenAndroid = true;
            // This assumes the BindingContext is already a HomePageViewModel, or the cast or the
            // next line throws.
            HomePageViewModel homePageViewModel =
                (HomePageViewModel)BindingContext;

            homePageViewModel.ACListViewModel.Navigation = Navigation;
            homePageViewModel.EstiaListViewModel.Navigation = Navigation;
        }

        protected override void OnDisappearing()
        {
            base.OnDisappearing();
            Constants._ishomeScreenAndroid = false;
        }

        protected override bool OnBackButtonPressed()
        {
            try
            {
                return base.OnBackButtonPressed();
            }
            catch (Exception ex)
            {
                ex.HandleExceptionWithoutAlert();
                // The dialog is hidden on the main thread because UI calls must run there.
                Device.BeginInvokeOnMainThread(() =>
                {
                    Acr.UserDialogs.UserDialogs.Instance.HideLoading();
                });
                return false;
            }
        }
    }
}
