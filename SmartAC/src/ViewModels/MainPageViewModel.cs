/*
 * Backs the main page: it holds bound collections and a list-visibility flag, and turns taps into
 * Prism navigation. Commands created in the constructor call private methods that each navigate by
 * page name through the injected INavigationService, with Subitems and GoToConfigurationPage both
 * leading to the AC configuration page. The SelectedSettings setter acts as a selection handler:
 * it counts assignments, ignores the first one, routes a "Home" or "Settings" heading to
 * navigation, and then clears the selection. ShowACDetails flips IsListVisible on each call and
 * tracks the state in a private flag.
 */
using System.Collections.ObjectModel;
using Prism.Commands;
using Prism.Mvvm;
using Prism.Navigation;

using SmartAC.Helper;
using SmartAC.Models;

namespace SmartAC.ViewModels
{
    public class MainPageViewModel : BindableBase
    {
        private INavigationService _navigationService;
        /// <summary>
        /// Counts every assignment to SelectedSettings, nulls included. Navigation happens only
        /// once the count exceeds 1, so the first assignment is never acted on.
        /// </summary>
        private int count;
        /// <summary>
        /// Binding the list for profile title view
        /// </summary>
        private bool _isListVisible;

        #region Properties
        public DelegateCommand Subitems { get; set; }
        public DelegateCommand BindACDetails { get; set; }
        /// <summary>
        /// Configuration page command
        /// </summary>
        public DelegateCommand GoToConfigurationPage { get; set; }
        public ObservableCollection<Grouping<SelectFloorViewModel, Item>> Categories { get; set; }
        /// <summary>
        /// True while the list is hidden. ShowACDetails keeps it the inverse of IsListVisible, so
        /// the first call shows the list.
        /// </summary>
        private bool flag = true;
        private SettingsModel _selectedSettings;

        /// <summary>
        /// Settings page command
        /// </summary>
        public DelegateCommand OpenSettingsPage { get; set; }
        /// <summary>
        /// These are the public backing fields of ListOfProfileItems and ListOfSettings, so
        /// assigning them directly skips the setters and raises no change notification.
        /// </summary>
        public ObservableCollection<SettingsModel> profile = new ObservableCollection<SettingsModel>();
        public ObservableCollection<SettingsModel> settings = new ObservableCollection<SettingsModel>();
        private ObservableCollection<AcConfigurationModel> _acConfiguration = new ObservableCollection<AcConfigurationModel>();

        public ObservableCollection<SettingsModel> ListOfProfileItems
        {
            get { return profile; }
            set { profile = value;
                RaisePropertyChanged("ListOfProfileItems");
            }
        }
        public ObservableCollection<SettingsModel> ListOfSettings
        {
            get { return settings; }
            set
            {
                settings = value;
                RaisePropertyChanged("ListOfSettings");
            }
        }
      
        public ObservableCollection<AcConfigurationModel> AcConfiguration
        {
            get { return _acConfiguration; }
            set
            {
                _acConfiguration = value;
                RaisePropertyChanged("AcConfiguration");
            }
        }

        /// <summary>
        /// Binding the profile title to the list
        /// </summary>
        public bool IsListVisible
        {
            get { return _isListVisible; }
            set
            {
                _isListVisible = value;
                RaisePropertyChanged("IsListVisible");
            }
        }
        #endregion

        public MainPageViewModel(INavigationService navigationService)
        {
            _navigationService = navigationService;
           
            Subitems = new DelegateCommand(OpenAcConfigurationPage);

            OpenSettingsPage = new DelegateCommand(GoToSettingsPage);
           
            BindACDetails = new DelegateCommand(ShowACDetails);
            GoToConfigurationPage = new DelegateCommand(OpenAcConfigurationPage);

        }

        /// <summary>
        /// Toggles the list. Starting from flag true, the first call sets IsListVisible true, the
        /// second sets it false and the third sets it true again.
        /// </summary>
        private void ShowACDetails()
        {
            if (flag)
            {

                IsListVisible = true;
                flag = false;
            }
            else
            {
                if (flag == false)
                {
                    IsListVisible = false;
                    flag = true;
                }
            }
        }


        #region Methods
        /// <summary>
        /// Assigning this property runs navigation as a side effect, so the view's list selection
        /// works as a menu. For example, the first assignment sets count to 1 and is only stored; a
        /// later assignment of an item headed "Settings" makes count 2, opens the settings page and
        /// then resets the value to null.
        /// </summary>
        public SettingsModel SelectedSettings
        {
            set
            {
                count = count + 1;
                _selectedSettings = value;
                RaisePropertyChanged("SelectedSettings");
                {

                    if (count > 1 && _selectedSettings != null)
                    {
                        // A null value (deselection) is skipped, because Heading cannot be
                        // read on it.
                        if (_selectedSettings.Heading == "Home")
                        {
                            NavigateToNextPage();
                        }
                        // The two heading checks are independent. A heading that matches neither
                        // value navigates nowhere but is still cleared below.
                        if (_selectedSettings.Heading == "Settings")
                        {
                            GoToSettingsPage();
                        }
                        // The field is cleared after handling and the change is raised, so the
                        // bound view drops the old selection and the same item can be chosen again.
                        _selectedSettings = null;
                        RaisePropertyChanged("SelectedSettings");
                    }
                }
            }

            get
            {
                return _selectedSettings;
            }
        }


        private void NavigateToNextPage()
        {
            // Each page name is relative, so the page is pushed onto the current stack. The
            // returned task is not awaited, so the command returns before navigation completes.
            _navigationService.NavigateAsync("MainPage");
        }
        private void OpenAcConfigurationPage()
        {
            _navigationService.NavigateAsync("AcConfigurationPage");
        }

        private void GoToSettingsPage()
        {
            _navigationService.NavigateAsync("SettingsPage");
        }
        #endregion
    }
}
