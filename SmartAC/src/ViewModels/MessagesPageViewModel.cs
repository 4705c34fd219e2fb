/*
 * Runs the messages page: it lists message items stored in the local CMS database and filters them
 * by the selected ribbon tab (All, News or Promotion). The displayed list is read from
 * App.CmsDatabase each time it changes. RefreshCommand first asks CmsServiceManager for new items
 * and then rereads the database. Selecting a ribbon option sets SelectedTab and refilters the
 * list, tapping an item marks it read and opens it on MessagesWebPage, and leaving the page
 * cancels any pending CMS request.
 */
using Prism.Commands;
using Prism.Mvvm;
using Prism.Navigation;
using SmartAC.common;
using SmartAC.Helper;
using SmartAC.Models.MessageServices;
using SmartAC.Resx;
using SmartAC.Services.CmsServices;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Input;
using Xamarin.Forms;

namespace SmartAC.ViewModels
{
    public class MessagesPageViewModel : BindableBase, INavigationAware
    {
        INavigationService _navigationServices;

        SqliteItemModel _selectedItem;
        public SqliteItemModel SelectedItem { get => _selectedItem; set { _selectedItem = value; RaisePropertyChanged(nameof(SelectedItem)); } }

        List<SqliteItemModel> _messageItems;
        public List<SqliteItemModel> MessageItems { get => _messageItems; set { _messageItems = value; RaisePropertyChanged(nameof(MessageItems)); } }

        IList _ribbonOptions;
        public IList RibbonOptions { get => _ribbonOptions; set => SetProperty(ref _ribbonOptions, value); }

        ICommand _optionSelectionChangedCommand;
        public ICommand OptionSelectionChangedCommand { get => _optionSelectionChangedCommand; set => SetProperty(ref _optionSelectionChangedCommand, value); }

        public DelegateCommand RefreshCommand { get; }
		public ICommand MessageItemTappedCommand { get; }
		bool _isRefreshing;
        public bool IsRefreshing {
            get { return _isRefreshing; }

            set
            {
                _isRefreshing = value;
                RaisePropertyChanged("IsRefreshing");
               
            }
        }

        /// <summary>
        /// This is the tab that FilterMessageItemsByTab filters by; TabChangedCommand sets it.
        /// </summary>
        MessagesTabEnum SelectedTab = MessagesTabEnum.All;
        public DelegateCommand HomeMenuCommand { get; set; } //Home Command

        public MessagesPageViewModel(INavigationService navigationService)
        {
            _navigationServices = navigationService;
            HomeMenuCommand = new DelegateCommand(HomeMenuClicked);

            RefreshCommand = new DelegateCommand(ExecuteRefreshCommand);
            MessageItemTappedCommand = new Command(OnMessageItemTapped);


            List<string> ribbonOptions = new List<string>();
            // One label is added per enum member in declaration order, so ribbon position i
            // belongs to the i-th member. A member without its own case shows the All label.
            foreach (MessagesTabEnum tab in Enum.GetValues(typeof(MessagesTabEnum)))
            {
                string titleOption;
                switch (tab)
                {
                    case MessagesTabEnum.All:
                        titleOption = AppResources.InfoMessageAll;
                        break;
                    case MessagesTabEnum.News:
                        titleOption = AppResources.InfoMessageNews;
                        break;
                    case MessagesTabEnum.Promotion:
                        titleOption = AppResources.InfoMessagePromotion;
                        break;

                    default:
                        titleOption = AppResources.InfoMessageAll;
                        break;
                }
                ribbonOptions.Add(titleOption);
            }
            RibbonOptions = ribbonOptions;
            // Loads the tab whose enum value is 0 right away. The call is async void, so the
            // constructor does not wait for the list.
            TabChangedCommand(0);
            OptionSelectionChangedCommand = new DelegateCommand<object>(TabChangedCommand);
        }
        async void ExecuteRefreshCommand()
        {
            // IsRefreshing is cleared only after both the server fetch and the database reload
            // have finished.
            IsRefreshing = true;
            await FetchNewMessageItems();
            await UpdateMessageItemsDisplay();
            IsRefreshing = false;
        }

        async Task UpdateMessageItemsDisplay()
        {
            var msgItems = await App.CmsDatabase.GetSqliteItemModelsAsync();
            MessageItems = FilterMessageItemsByTab(msgItems);
        }

        List<SqliteItemModel> FilterMessageItemsByTab(List<SqliteItemModel> msgItems)
        {
            // Matching uses Contains on ContentType, so a type such as "LatestNews" also counts as
            // News. Items whose type contains neither word appear in no tab, and any other
            // SelectedTab value returns the list unfiltered.
            var filteredItems = msgItems;
            if (SelectedTab == MessagesTabEnum.All)
            {
                //"All" includes News and "Promotions"
                filteredItems = msgItems.Where(x => x.ContentType.Contains(MessagesTabEnum.News.ToString()) || x.ContentType.Contains(MessagesTabEnum.Promotion.ToString())).ToList();
            }
            else if (SelectedTab == MessagesTabEnum.News)
            {
                filteredItems = msgItems.Where(x => x.ContentType.Contains(MessagesTabEnum.News.ToString())).ToList();
            }
            else if (SelectedTab == MessagesTabEnum.Promotion)
            {
                filteredItems = msgItems.Where(x => x.ContentType.Contains(MessagesTabEnum.Promotion.ToString())).ToList();
            }
            return filteredItems;
        }

        async Task FetchNewMessageItems()
        {
            // Defaults to Solvimex, then set explicitly by brand; any non-SOLVIMEX brand uses
            // Carrier.
            Guid brandId = Constants.Solvimex;

            if (App.AppBrandName == Constants.AppBranding.SOLVIMEX.ToString())
            {
                brandId = Constants.Solvimex;
            }
            else
            {
                brandId = Constants.Carrier;
            }

            // Country and brand come from static settings, and the brand Guid is sent in its
            // string form.
            await CmsServiceManager.Instance.GetCmsItems(Constants.countryId, brandId.ToString());
        }

        async void OnMessageItemTapped(object obj)
        {
            
            SqliteItemModel selectedObj = (obj as SqliteItemModel);

            // The read flag is saved without awaiting, so navigation starts before the save
            // completes.
            selectedObj.IsRead = true;
            App.CmsDatabase.SaveSqliteItemModelAsync(selectedObj);
          
            var param = new NavigationParameters();
            param.Add("SelectedMessageItem", selectedObj);
            await _navigationServices.NavigateAsync("MessagesWebPage", param);
        }

        void HomeMenuClicked()
        {
            // The leading slash makes this an absolute navigation that replaces the stack with the
            // menu page, a navigation page and the home page.
            _navigationServices.NavigateAsync("/MenuPage/NavigationPage/HomePage");
        }

        async void TabChangedCommand(object obj)
        {
            try
            {
                // The argument must be a boxed int and is cast straight to MessagesTabEnum, so
                // ribbon index n selects the member whose value is n. A failed cast is logged
                // without an alert.
                SelectedTab = (MessagesTabEnum)(int)obj;
                await UpdateMessageItemsDisplay();
            }
            catch (Exception ex)
            {
                Utility.HandleExceptionWithoutAlert(ex);
            }
        }

        public void OnNavigatedFrom(INavigationParameters parameters)
        {
            // Leaving the page cancels an in-flight CMS request, for example a refresh that is
            // still running.
            CmsServiceManager.Instance.CancelRequestTask();
        }

        public async void OnNavigatedTo(INavigationParameters parameters)
        {
            // Each visit rereads the local database without contacting the server.
            await UpdateMessageItemsDisplay();
        }
    }
}
