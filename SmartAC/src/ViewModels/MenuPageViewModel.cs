/*
 * Supplies the side menu: a fixed list of MenuItems built at construction, the signed-in user
 * name, and a NavigateCommand that dispatches a tapped item by its PageName. A tap leads to one of
 * four actions: logout after confirmation, opening a PDF named by the item's title, launching an
 * external assistant app, or navigating to the named page inside a new NavigationPage. The PDF
 * route and the plain page route first check for a network connection, and when offline they only
 * show an alert.
 */
using System;
using System.Collections.ObjectModel;

using System.Windows.Input;
using Acr.UserDialogs;
using Prism.Commands;
using Prism.Mvvm;
using Prism.Navigation;
using SmartAC.common;
using SmartAC.Helper;
using SmartAC.Interfaces.ExternalServices;
using SmartAC.Interfaces.StringResourcesService;
using SmartAC.Interfaces.UserServices;
using SmartAC.Models.ACServices;
using SmartAC.Resx;
using SmartAC.Services.UserServices;
using Xamarin.Forms;

namespace SmartAC.ViewModels
{
    public class MenuPageViewModel: BindableBase
    {
        private INavigationService _navigationService;

        private string _userName;
        public ObservableCollection<MenuItems> MenuItems { get; set; }
        public string Username
        {
            get
            {
                return _userName;
            }
            set
            {
                _userName = value;
                RaisePropertyChanged("Username");

            }
        }

        private MenuItems selectedMenuItem;
        public ICommand NavigateCommand { private set; get; }

        public MenuPageViewModel(INavigationService navigationService)
        {
            _navigationService = navigationService;
            // The user name is copied once from the static Constants.userName, so later changes to
            // it do not reach this property.
            Username = Constants.userName;
            AddMenuItems();
            NavigateCommand = new Command<object>(OnItemTapped);
        }

        /// <summary>
        /// Adding the SideMenu Items
        /// </summary>
        private void AddMenuItems()
        {
            try
            {
                // The locale is switched before the list is built, so the AppResources titles
                // below are read after the change to App.CultureCode.
                DependencyService.Get<ILocalizationService>().ChangeLocale(App.CultureCode);
                // PageName drives OnItemTapped: "SolvimexLoginPage" means logout, "PdfViewerPage"
                // opens a PDF by Title, and the two assistant names launch external apps.
                MenuItems = new ObservableCollection<MenuItems>
                {
                    new MenuItems() { Icon = "home_24", PageName = "HomePage", Title =AppResources.Home ,HasSubMenu=false},
                    new MenuItems() { Icon = "setting_24", PageName = "SettingsPage",Title = AppResources.settings,HasSubMenu=false },
                    new MenuItems() { Icon = "tsb_sp_24", PageName = "PdfViewerPage",Title=DependencyService.Get<IStringResourcesService>().SolvimexACspecialfeature,HasSubMenu=false },
                    new MenuItems() { Icon = "google_assistant_24", Title = "Google Assistant", PageName = "Google Assistant", UriScheme = "chromecast://", AndroidBundleId = "com.google.android.apps.chromecast.app", IOSAppId = "google-home/id680819774", HasSubMenu = false },
                    new MenuItems() { Icon = "alexa_24", Title = "Amazon Alexa", PageName = "Amazon Alexa", UriScheme = "alexa://", AndroidBundleId = "com.amazon.dee.app", IOSAppId = "amazon-alexa/id944011620", HasSubMenu = false },
                    new MenuItems() { Icon = "manual_24", PageName = "WirelessAdapterManualPage",Title=AppResources.Wirelessadaptermanual,HasSubMenu=false },
                    new MenuItems() { Icon = "help_24", PageName = "PdfViewerPage",Title=AppResources.Help,HasSubMenu=false},
                    new MenuItems() { Icon = "set_user_24", PageName = "SolvimexLoginPage",Title=AppResources.Logout,HasSubMenu=false}

                };
            }
            catch (Exception ex)
            {
                // If building fails, MenuItems stays null, because it is only assigned once the
                // whole collection has been created; no alert is shown.
                Utility.HandleExceptionWithoutAlert(ex);
            }
        }

       

        /// <summary>
        /// Only an object whose runtime type is exactly MenuItems proceeds; any other parameter is
        /// ignored.
        /// </summary>
        private async void OnItemTapped(object parameter)
        {
            if(parameter.GetType() != typeof(MenuItems))
            {
                return;
            }
            selectedMenuItem = parameter as MenuItems;
            // Items with a submenu flip their Expanded state and then still run the PageName
            // dispatch below. None of the items built here set HasSubMenu.
            if (selectedMenuItem.HasSubMenu)
            {
                selectedMenuItem.Expanded = !selectedMenuItem.Expanded;
            }
            if (!string.IsNullOrEmpty(selectedMenuItem.PageName))
            {
                var param = new NavigationParameters();
                // This parameter is used only by the final plain-navigation branch.
                param.Add("Pagename", selectedMenuItem.PageName);
                if (selectedMenuItem.PageName.Equals("SolvimexLoginPage"))
                {
                    try
                    {
                        // Logout runs only when the dialog's OK is chosen; cancelling leaves the
                        // user signed in.
                        if (await UserDialogs.Instance.ConfirmAsync(new ConfirmConfig()
                        {
                           
                            Title = AppResources.Logout,
                            Message = AppResources.LogoutConfirm,
                            OkText = AppResources.ConfirmCaps,
                            CancelText = AppResources.CancelCaps
                            

                        }))
                        {
                            await UserServices.Logout(_navigationService);
                        }
                    }
                    catch (Exception exception)
                    {
                        //show alert
                        Utility.HandleExceptionWithoutAlert(exception);
                        // On failure the progress bar is hidden on the UI thread in case it is
                        // still displayed.
                        Device.BeginInvokeOnMainThread(() =>
                        {
                            BasePageModel.HideProgressbar();
                        });
                    }
                }
                else if (selectedMenuItem.PageName =="PdfViewerPage")
                {
                    if(!SmartAC.Helper.Utility.IsNetworkAvilable()){
                        Utility.ShowAlertMessageAysnc(AppResources.Alert, AppResources.DeviceisofflinePleasecheckinternetconnectivity);
                    }
                    else
                    {
                        var param1 = new NavigationParameters();
                        // The item title doubles as the document key: it is passed as
                        // OpenPdfViewerPage and stored in App.PDFFileName, which is what tells the
                        // two PdfViewerPage entries apart.
                        param1.Add("OpenPdfViewerPage", selectedMenuItem.Title);
                        App.PDFFileName = selectedMenuItem.Title;
                        await _navigationService.NavigateAsync("NavigationPage/" + selectedMenuItem.PageName, param1);
                    }
                    
                }
                else if (selectedMenuItem.PageName == "Google Assistant" ||
                         selectedMenuItem.PageName == "Amazon Alexa")
                {
                    string bundleID;
                    // Every platform other than Android uses the iOS app id.
                    if (Device.RuntimePlatform.Equals("Android"))
                    {
                        bundleID = selectedMenuItem.AndroidBundleId;                       
                    }
                    else
                    {
                        bundleID = selectedMenuItem.IOSAppId;                                             
                    }
                    // The platform service receives the URI scheme and the platform's app id. When
                    // it reports failure, an alert names the item.
                    bool isAppLaunchSucceed = await DependencyService.Get<IOpenAppService>().Launch(selectedMenuItem.UriScheme, bundleID);
                    if(!isAppLaunchSucceed)
                    {
                        await UserDialogs.Instance.AlertAsync(AppResources.FailtoLaunchApp + " " + selectedMenuItem?.Title);
                    }
                }
                else if (!SmartAC.Helper.Utility.IsNetworkAvilable())
                {
                    // The remaining pages need the network; when offline, only an alert is shown
                    // and nothing navigates.
                    Utility.ShowAlertMessageAysnc(AppResources.Alert, AppResources.DeviceisofflinePleasecheckinternetconnectivity);
                }
                else
                {
                    // Navigating to "NavigationPage/" plus the name wraps the target in a new
                    // NavigationPage, for example "NavigationPage/SettingsPage", with Pagename
                    // carrying the same name.
                    await _navigationService.NavigateAsync("NavigationPage/" + selectedMenuItem.PageName, param);
                }
            }

        }




    }
}
