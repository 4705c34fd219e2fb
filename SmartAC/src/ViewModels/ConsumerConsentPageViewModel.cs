/*
 * Backs the consent page. It tracks whether an embedded web view is still loading. On acceptance
 * it records the running app's version under ConsumerConsentAppVersion in
 * Application.Current.Properties, then resets navigation to the home page inside a menu. The
 * loading flag is fed by "WebViewLoading" messages over MessagingCenter. The constructor
 * subscribes to them, each visit to the page re-subscribes after unsubscribing, and leaving the
 * page unsubscribes.
 */
using Prism.Commands;
using Prism.Mvvm;
using Prism.Navigation;
using Xamarin.Forms;

namespace SmartAC.ViewModels
{
    public class ConsumerConsentPageViewModel : BindableBase, INavigatedAware
    {
        INavigationService _navigationService;

        public bool IsLoading
        {
            get { return _isLoading; }
            set
            {
                _isLoading = value;
                RaisePropertyChanged("IsLoading");
            }
        }

        /// <summary>
        /// Starts true so the loading indicator shows until the first WebViewLoading message
        /// reports otherwise.
        /// </summary>
        private bool _isLoading = true;
        public DelegateCommand TermandConditionEventCommand { get; set; }

        public ConsumerConsentPageViewModel(INavigationService navigationService)
        {
            TermandConditionEventCommand = new DelegateCommand(GoToHomePage);
            _navigationService = navigationService;
            MessagingCenter.Subscribe<object, bool>(this, "WebViewLoading", OnWebViewLoading);
        }

        async void GoToHomePage()
        {
            // The old entry is removed first because Properties.Add throws when the key already
            // exists.
            if (Application.Current.Properties.ContainsKey("ConsumerConsentAppVersion"))
            {
                Application.Current.Properties.Remove("ConsumerConsentAppVersion");
            }
            string version;

            // Android stores the version number, while every other platform stores the build
            // number.
            if (Device.RuntimePlatform.Equals("Android"))
            {
                version = DependencyService.Get<SmartAC.Interfaces.LocalizationService.IAppVersionAndBuild>().GetVersionNumber();
            }
            else
            {
                version = DependencyService.Get<SmartAC.Interfaces.LocalizationService.IAppVersionAndBuild>().GetBuildNumber();
            }

            Application.Current.Properties.Add("ConsumerConsentAppVersion", version);
            // The leading slash makes this an absolute navigation, which replaces the whole
            // navigation stack.
            await _navigationService.NavigateAsync("/MenuPage/NavigationPage?useModalNavigation=true/HomePage");

        }

        void OnWebViewLoading(object sender, bool isLoading)
        {
            IsLoading = isLoading;
        }

        public void OnNavigatedFrom(INavigationParameters parameters)
        {
            MessagingCenter.Unsubscribe<object, bool>(this, "WebViewLoading");
        }

        public void OnNavigatedTo(INavigationParameters parameters)
        {
            // Unsubscribing first means only one subscription for this view model is active after
            // each visit.
            MessagingCenter.Unsubscribe<object, bool>(this, "WebViewLoading");
            MessagingCenter.Subscribe<object, bool>(this, "WebViewLoading", OnWebViewLoading);
        }
    }
}
