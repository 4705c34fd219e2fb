/*
 * Supplies the list for the app service function page. The constructor fills AppServiceItems once
 * with a single fixed entry. SelectedAppServiceItem and ItemTappedCommand are exposed for the view
 * to bind.
 */
using System.Collections.ObjectModel;
using System.Windows.Input;
using Prism.Commands;
using Prism.Mvvm;
using Prism.Navigation;
using SmartAC.Models.AppServiceModels;

namespace SmartAC.ViewModels
{
    public class AppServiceFunctionPageViewModel : BindableBase, INavigationAware
    {
        INavigationService _navigationServices;
        /// <summary>
        /// Replacing the whole collection through the property raises a change notification for the
        /// view. Adding to or removing from the existing collection is reported by
        /// ObservableCollection itself.
        /// </summary>
        ObservableCollection<AppServiceModel> _appServiceItems;
        AppServiceModel _selectedAppServiceItem;

        public ObservableCollection<AppServiceModel> AppServiceItems
        {
            get { return _appServiceItems; }
            set
            {
                _appServiceItems = value;
                RaisePropertyChanged(nameof(AppServiceItems));
            }
        }

        public AppServiceModel SelectedAppServiceItem
        {
            get { return _selectedAppServiceItem; }
            set
            {
                _selectedAppServiceItem = value;
                RaisePropertyChanged(nameof(SelectedAppServiceItem));
            }
        }

        public ICommand ItemTappedCommand { get; set; }

        public AppServiceFunctionPageViewModel(INavigationService navigationService)
        {
            _navigationServices = navigationService;
            AppServiceItems = CreateAppServiceFunctionModel();
            ItemTappedCommand = new DelegateCommand(OnItemTapped);
        }

        private void OnItemTapped()
        {

        }

        #region INavigationAware Methods

        public void OnNavigatedFrom(INavigationParameters parameters) { }

        public void OnNavigatedTo(INavigationParameters parameters) { }

        #endregion

        #region Private Methods

        /// <summary>
        /// Returns a new collection on each call, so assigning the result again replaces the
        /// displayed list rather than appending to it.
        /// </summary>
        private ObservableCollection<AppServiceModel> CreateAppServiceFunctionModel()
        {
            ObservableCollection<AppServiceModel> appServiceItemsList = new ObservableCollection<AppServiceModel>
            {
                new AppServiceModel()
                {
                     Icon = "help_24",
                     Title = "App Service",
                }
            };
            return appServiceItemsList;
        }

        #endregion
    }
}
