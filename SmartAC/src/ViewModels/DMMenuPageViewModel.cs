/*
 * Backs the demo-mode side menu and its way out of demo mode. The constructor fills a fixed list
 * of menu items; choosing one with a page name navigates there inside a NavigationPage, while
 * every item with a null page name closes the menu and shows the demo alert. Arriving at the page
 * subscribes to the "ExitDemo" message, which restores the language, clears the cached demo data,
 * turns off demo mode and resets navigation to the login page.
 */
using Prism.Commands;
using Prism.Mvvm;
using Prism.Navigation;
using SmartAC.common;
using SmartAC.Helper;
using SmartAC.Interfaces.StringResourcesService;
using SmartAC.Interfaces.UserServices;
using SmartAC.Models.ACServices;
using SmartAC.Resx;
using SmartAC.Views;
using System;
using System.Collections.ObjectModel;
using Xamarin.Forms;

namespace SmartAC.ViewModels
{
    public class DMMenuPageViewModel : BindableBase, INavigationAware
    {
        /// <summary>
        /// Items show in the order they are added; only the first two name a page to navigate to.
        /// </summary>
        public ObservableCollection<MenuItems> MenuItems { get; set; }
        public string Username
        {
            get
            { return _userName; }
            set
            {
                _userName = value;
                this.RaisePropertyChanged();
            }
        }
        public MenuItems SelectedMenuItem
        {
            get
            {
                return selectedMenuItem;
            }
            set
            {
                SetProperty(ref selectedMenuItem, value);
            }
        }
        public DelegateCommand NavigateCommand
        {
            get;
            private set;
        }
        private INavigationService _navigationService;
        private string _userName;
        private MenuItems selectedMenuItem;
        public DMMenuPageViewModel(INavigationService navigationService)
        {
            _navigationService = navigationService;
            Username = "";
            // Clears a shared flag in Constants each time this view model is built.
            Constants._isSettingFromHomeAndroid = false;
            AddMenuItems();
            NavigateCommand = new DelegateCommand(Navigate);
        }

        /// <summary>
        /// Static, so it touches only global state: the culture, the header strings and the demo
        /// caches.
        /// </summary>
        public static void ExitDemoMode()
        {
            // A language picked during demo mode is dropped and the app falls back to English.
            // Otherwise the language code saved before entering demo mode is restored.
            if (Constants.LangFromDemoMode)
            {
                Constants.LanguageSelectionStatus = "English";
                DependencyService.Get<ILocalizationService>().ChangeLocale("en");
                App.CultureCode = "en";
                AppResources.Culture = new System.Globalization.CultureInfo(App.CultureCode);

                //Reset language code variables
                Constants.LangFromDemoMode = false;
            }
            else
            {
                App.CultureCode = Constants.LanguageCodeMain;
                DependencyService.Get<ILocalizationService>().ChangeLocale(App.CultureCode);
                AppResources.Culture = new System.Globalization.CultureInfo(App.CultureCode); 
            }

            //Set New Localization
            Utility.SetLanguageSelectionStatus(App.CultureCode);

            //Reset page header text  
            Constants.homestring = AppResources.Home;
            // These strings are read after AppResources.Culture changes, so they come out in the
            // restored language.
            Constants.Demohomestring = AppResources.HomeDemo;
            // Clearing the demo AC data means the next demo session starts without the old state.
            Constants.AcStateData = null;
            Constants.DemoACList = null;
        }

        public async void ExitDemoCommand(object sender, object args)
        {
            // Unsubscribing first stops a second "ExitDemo" message from running the exit again.
            MessagingCenter.Unsubscribe<DMMenuPage, string>(this, "ExitDemo");
            ExitDemoMode();
            Constants.IsDemoMode = false;
            // The leading slash is a Prism absolute URI, so the navigation stack is replaced by
            // the login page and the user cannot go back into the demo.
            await this._navigationService.NavigateAsync("/SolvimexLoginPage");
        }

        private void AddMenuItems()
        {
            MenuItems = new ObservableCollection<MenuItems>();
            MenuItems.Add(new MenuItems { PageName = "DMHomePage", Title = AppResources.Home, Icon = "home_24" });
            MenuItems.Add(new MenuItems { PageName = "SettingsPage", Title = AppResources.settings, Icon = "setting_24.png" });

            // This title comes from a platform service rather than AppResources.
            var solvimexAcSpecialFeature = DependencyService.Get<IStringResourcesService>().SolvimexACspecialfeature;

            MenuItems.Add(new MenuItems { PageName = null, Title = solvimexAcSpecialFeature, Icon = "tsb_sp_24" });
            MenuItems.Add(new MenuItems { PageName = null, Title = "Google Assistant", Icon = "google_assistant_24" });
            MenuItems.Add(new MenuItems { PageName = null, Title = "Amazon Alexa", Icon = "alexa_24" });
            MenuItems.Add(new MenuItems { PageName = null, Title = AppResources.Wirelessadaptermanual, Icon = "manual_24" });
            MenuItems.Add(new MenuItems { PageName = null, Title = AppResources.Help, Icon = "help_24" });
        }

        private async void Navigate()
        {
            NavigationParameters navigationParams = new NavigationParameters();
            navigationParams.Add("Pagename", SelectedMenuItem.PageName);

            if (SelectedMenuItem.PageName == null)
            {
                // The menu is told to close before the alert, so the alert is not shown behind it.
                MessagingCenter.Send<DMMenuPageViewModel>(this, "HideMasterPage");
                BasePageModel.ShowAlert(AppResources.DemoAlertError);
            }
            else
            {
                // Each target page is wrapped in a NavigationPage, and its page name is also sent
                // as the "Pagename" parameter.
                await this._navigationService.NavigateAsync("NavigationPage/" + SelectedMenuItem.PageName, navigationParams);
            }
        }

        #region Navigation

        public void OnNavigatedFrom(INavigationParameters parameters)
        {

        }

        public void OnNavigatedTo(INavigationParameters parameters)
        {
            // Removing the old subscription before adding it again keeps exactly one handler,
            // however many times this page is opened.
            MessagingCenter.Unsubscribe<DMMenuPage, string>(this, "ExitDemo");
            MessagingCenter.Subscribe<DMMenuPage, string>(this, "ExitDemo", ExitDemoCommand);

        }

        #endregion

    }

}
