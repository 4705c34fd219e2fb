using System;
using System.Windows.Input;
using System.Collections.Generic;
using System.Threading.Tasks;
using Xamarin.Forms;
using Prism.Commands;
using Prism.Mvvm;
using Prism.Navigation;
using SmartAC.Services.ACServices;
using SmartAC.Services.UserServices;
using SmartAC.Views;
using Acr.UserDialogs;
using SmartAC.Models;
using SmartAC.common;
using SmartAC.Interfaces.ExternalServices;
using SmartAC.Models.ServiceFunctionModels;
using SmartAC.Resx;
using SmartAC.Services.ServiceFunctionServices;
using SmartAC.Helper;

namespace SmartAC.ViewModels
{
    /// <summary>
    /// View model for the service links page; the card list is reloaded on every navigation to the
    /// page and the pending request is cancelled on leaving it.
    /// </summary>
    public class ServiceFunctionPageViewModel : BindableBase, INavigationAware, INavigatedAware
    {

        #region Members

        private INavigationService _navigationServices;
        private List<ServiceItemModel> _serviceItems = new List<ServiceItemModel>();
        private int _fetchNumber;
        private bool _isPageShown;
        #endregion

        #region Public Properties

        /// <summary>
        /// Gets or sets property for Service card items
        /// </summary>
        public List<ServiceItemModel> ServiceItems
        {
            get { return _serviceItems; }
            set
            {
                _serviceItems = value;
                RaisePropertyChanged("ServiceItems");
            }
        }

        public ICommand ItemTappedCommand { get; set; }

        /// <summary>
        /// Gets or sets property for selected Service Item
        /// </summary>
        private ServiceItemModel _selectedServiceItem;
        public ServiceItemModel SelectedServiceItem
        {
            get { return _selectedServiceItem; }
            set
            {
                _selectedServiceItem = value;
                this.RaisePropertyChanged("SelectedServiceItem");
            }
        }
        
        /// <summary>
        /// Gets or sets property ICommand for refreshing page
        /// </summary>
        public DelegateCommand RefreshCommand { get; }
        private bool _isRefreshing;
        public bool IsRefreshing
        {
            get { return _isRefreshing; }
            set
            {
                _isRefreshing = value;
                RaisePropertyChanged("IsRefreshing");
            }
        }
        #endregion

        #region Constructor

        public ServiceFunctionPageViewModel(INavigationService navigationService)
        {
            _navigationServices = navigationService;
            ItemTappedCommand = new Command(OnItemTapped);
            RefreshCommand = new DelegateCommand(ExecuteRefreshCommand);
        }

        /// <summary>
        /// Async void so it can back both the pull-to-refresh command and navigation; IsRefreshing
        /// is cleared only after the fetch returns, which stops the refresh spinner.
        /// </summary>
        private async void ExecuteRefreshCommand()
        {
            IsRefreshing = true;
            await FetchServiceItems();
            IsRefreshing = false;
        }
        #endregion
        #region Private Methods 
        /// <summary>
        /// Method to open set webpage  or open application.
        /// </summary>
        private async void OnItemTapped(object obj)
        {
            // The cast gives null for anything that is not a ServiceItemModel, and the LinkType
            // check below then throws, so the tapped item must always be bound here.
            ServiceItemModel selectedItem = obj as ServiceItemModel;

            // LinkType arrives as a string and is compared to the enum name, so the value must
            // match the enum member spelling exactly, case included.
            if (selectedItem.LinkType == ServiceLinkType.App.ToString())
            {
                string packageName;
                // Android launches by package name (BundleId) and every other platform uses
                // IOSAppId, so an item needs both set to open on both platforms.
                if (Device.RuntimePlatform.Equals("Android"))
                {
                    packageName = selectedItem.BundleId;
                }
                else
                {
                    packageName = selectedItem.IOSAppId;
                }
                // A false result from the platform service means the app could not be opened; the
                // user then sees the failure message followed by the item title.
                bool status = await DependencyService.Get<IOpenAppService>().Launch(selectedItem.UriScheme, packageName);
                if (!status)
                {
                    await UserDialogs.Instance.AlertAsync(AppResources.FailtoLaunchApp +" "+ selectedItem.Title);
                }
            }
            else if(selectedItem.LinkType == ServiceLinkType.Web.ToString())
            {
                // Web items with an empty or null WebUrl are ignored without any message.
                if (!String.IsNullOrEmpty(selectedItem.WebUrl))
                {
                    // The web page reads the whole item under the "SelectedServiceItem" key, so
                    // that key must stay in step with the receiving view model.
                    NavigationParameters naivgationParameters = new NavigationParameters
                    {
                     { "SelectedServiceItem", selectedItem}
                    };
                    await _navigationServices.NavigateAsync("ServiceFunctionWebPage", naivgationParameters);
                    
                }
            }
        }
        #endregion
        #region INavigatedAware Implementation
        /// <summary>
        /// Cancel the pending request when the page is navigated from the service function screen 
        /// This is a method in the INavigatedAware interface.
        /// </summary>
        /// <param name="parameters">Navigation Parameters</param>
        public void OnNavigatedFrom(INavigationParameters parameters)
        {
            // Cancels the shared manager's request so a fetch still running after the user leaves
            // does not keep going in the background.
            _isPageShown = false;
            ServiceFunctionManager.Instance.CancelRequestTask();
        }

        /// <summary>
        /// Gets triggered once the page is loaded
        /// This is a method in the INavigatedAware interface.
        /// </summary>
        /// <param name="parameters"></param>
        public void OnNavigatedTo(INavigationParameters parameters)
        {
            _isPageShown = true;
            ExecuteRefreshCommand();
        }
        #endregion

        /// <summary>
        /// Method to fetch service card items.
        /// </summary>
        private async Task FetchServiceItems()
        {
            try
            {
                // The brand GUID starts as Solvimex, but the branch below always overwrites it:
                // any brand name other than SOLVIMEX gets the Carrier GUID.
                Guid? BraningGuid = Constants.Solvimex;
                if (App.AppBrandName == Constants.AppBranding.SOLVIMEX.ToString())
                {
                    BraningGuid = Constants.Solvimex;
                }
                else
                {
                    BraningGuid = Constants.Carrier;
                }
              
                    int fetchNumber = ++_fetchNumber;
                    ServiceItemsResponse response =
                        await ServiceFunctionManager.Instance.GetServiceItems(Constants.countryId, BraningGuid.ToString());
                    // A newer fetch or leaving the page has taken over: nothing left to do here.
                    if (fetchNumber != _fetchNumber || !_isPageShown)
                        return;
                    if (response.IsSuccess)
                    {
                        foreach (ServiceItemModel serviceItem in response.ServiceItems)
                        {
                            // Items without an image URL fall back to the local "service_24"
                            // resource, so every card gets an image.
                            if (String.IsNullOrEmpty(serviceItem.ImageUrl))
                            {
                                serviceItem.ImageUrl = "service_24";
                            }
                        }

                        // The whole list is replaced rather than changed in place, because List
                        // raises no change events of its own.
                        ServiceItems = response.ServiceItems;
                    }
                    else
                    {
                        // Any failure, the 60 s timeout included, asks the user, and only Retry
                        // fetches again.
                        if (await UserDialogs.Instance.ConfirmAsync(
                                new ConfirmConfig
                                    {Title = AppResources.Alert, Message = AppResources.ServiceFunctionFetchFailed, OkText = AppResources.RetryCaps, CancelText = AppResources.CancelCaps}))
                        {
                            ExecuteRefreshCommand();
                        }
                    }
          
            }
            catch (Exception ex)
            {
                // Exceptions are swallowed without an alert, so the page keeps whatever list it
                // already had.
                Utility.HandleExceptionWithoutAlert(ex);
            }
        }
    }
}
