/*
 * Shared base for home-page view models that show a consumer's air conditioners, with refresh
 * handled by subclasses through RefreshACList. It holds visibility flags, the selected tab and
 * commands for binding, and reads consumer IDs from the application's persisted properties. Adding
 * an AC passes a network check, an Android Wi-Fi check and a count limit, then fetches add-AC
 * settings before navigating. Reconnect messages and the retry dialog both end in RefreshACList,
 * and reconnect refreshes are gated by lastRefreshACTime.
 */
using System;
using System.Threading.Tasks;
using System.Windows.Input;
using Prism.Mvvm;
using Prism.Navigation;
using SmartAC.common;
using SmartAC.Helper;
using SmartAC.Interfaces.AddAcServices;
using SmartAC.Interfaces.LoggingService;
using SmartAC.Models.ACServices;
using SmartAC.Resx;
using SmartAC.Services.ACServices;
using SmartAC.Services.LoggerServices;
using Xamarin.Forms;

namespace SmartAC.ViewModels
{
    public abstract class HomePageListViewBasedViewModel : BindableBase
    {
        #region Private Variables

        /// <summary>
        /// One logger instance is shared by every subclass and instance.
        /// </summary>
        protected static ILogger logger = AppCenterLogger.Instance;
        protected INavigationService _navigationService;

        /// <summary>
        /// The setters below raise PropertyChanged on every assignment, even when the value is
        /// unchanged, so bound views always re-read it.
        /// </summary>
        private bool _isAddAcVisible;
        private bool _isListVisible;
        protected DateTime? lastRefreshACTime;
        /// <summary>
        /// Set while the retry dialog is open so that repeated failures do not stack several
        /// dialogs.
        /// </summary>
        protected bool isRetryAlertVisible = false;

        private const int REFRESH_GAP_TIME_SECONDS = 0;
        #endregion

        #region Public Properties
        public bool IsAddAcVisible
        {
            get { return _isAddAcVisible; }
            set
            {
                _isAddAcVisible = value;
                RaisePropertyChanged("IsAddAcVisible");
            }
        }

        public bool IsListVisible
        {
            get { return _isListVisible; }
            set
            {
                _isListVisible = value;
                RaisePropertyChanged("IsListVisible");
            }
        }
        public ACCount ConsumerACCount { get; set; }

        public ACTypeTabEnum SelectedACTypeTab { get; set; }

        /// <summary>
        /// If the key is absent, id stays null and the cast returns null, not the empty default. A
        /// non-string value makes the cast throw, and the catch then returns the empty string.
        /// </summary>
        protected string ConsumerID
        {
            get
            {
                var consumerId = string.Empty;
                try
                {
                    Application.Current.Properties.TryGetValue("ConsumerID", out object id);
                    consumerId = (string)id;
                }
                catch (Exception ex)
                {
                    Utility.HandleExceptionWithoutAlert(ex);
                }
                return consumerId;
            }
        }

        /// <summary>
        /// Same lookup as ConsumerID, with the same null-versus-empty outcomes, under the
        /// "ConsumerMasterID" key.
        /// </summary>
        protected string ConsumerMasterID
        {
            get
            {
                var consumerMasterID = string.Empty;
                try
                {
                    Application.Current.Properties.TryGetValue("ConsumerMasterID", out object id);
                    consumerMasterID = (string)id;
                }
                catch (Exception ex)
                {
                    Utility.HandleExceptionWithoutAlert(ex);
                }
                return consumerMasterID;
            }
        }

        public ICommand ItemSelectedCommand { get; set; }
        public ICommand GroupContextMenuCommand { get; set; }
        public ICommand AddAcCommand { get; set; }
        public ICommand StatusButtonCommand { get; set; }

      


        #endregion

        #region Constructors
        public HomePageListViewBasedViewModel(INavigationService navigationService)
        {
            _navigationService = navigationService;
        }
        #endregion

        #region Protected Methods
        /// <summary>
        /// The checks run in order, and each one that fails returns before the next: network, then
        /// Android Wi-Fi, then the AC count. TotalAC is compared with &gt;=, so a count already
        /// equal to Constants.MaxAcCount gets the limit alert.
        /// </summary>
        protected async Task AddACCommandHandler(int TotalAC)
        {
            if (!Utility.IsNetworkAvilable())
            {
                Utility.ShowAlertMessageAysnc(AppResources.Alert, AppResources.DeviceisofflinePleasecheckinternetconnectivity);
                return;
            }

            // On Android, the user is sent to system Wi-Fi settings instead of continuing, because
            // adding an AC needs Wi-Fi on.
            if (Device.RuntimePlatform == Device.Android && DependencyService.Get<IWifiSetting>().IsAndroid10_WiFiSettingOff())
            {
                await Acr.UserDialogs.UserDialogs.Instance.AlertAsync(AppResources.WiFiOffOnAddingAcWarning, "Alert", "OK");
                DependencyService.Get<IWifiSetting>().StartActionWifiSettingsInAndroid();
                return;
            }
            if (TotalAC >= Constants.MaxAcCount)
            {
                BasePageModel.ShowAlert(AppResources.MaximumACLimit);
            }
            else
            {
                // Constants.ledstatus is static and shared, and it is set before the server call
                // whether or not that call succeeds.
                Constants.ledstatus = true;
                // The using block keeps the loading mask up through both the fetch and the
                // navigation, and disposes it even if either throws.
                using (Acr.UserDialogs.UserDialogs.Instance.Loading(AppResources.LoadingDots, null, null, true, Acr.UserDialogs.MaskType.Black))
                {
                  var response  = await AddACManager.Instance.GetAddACManagement();                 
                    if(response != null && response.IsSuccess)
                    {
                        // The fetched settings are stored on the singleton manager before
                        // navigating, so the next page can read them there.
                        AddACManager.Instance.addACManagement = response.AddACManagement;
                        await _navigationService.NavigateAsync("AddAcWifiConnectionNotePopupPage");
                    }
                    else
                        Utility.ShowAlertMessageAysnc(AppResources.Alert, AppResources.notconnecttoserver);
                }
            }
        }

        /// <summary>
        /// A null or empty title or message falls back to the generic alert text.
        /// </summary>
        protected void ShowRetryAlert(string title = null, string message = null)
        {
            string displayTitle = AppResources.Alert;
            string displayMessage = AppResources.SomethingWentWrong;
            if (!string.IsNullOrEmpty(title))
            {
                displayTitle = title;
            }
            if (!string.IsNullOrEmpty(message))
            {
                displayMessage = message;
            }
            if (!isRetryAlertVisible)
            {
                isRetryAlertVisible = true;
                // The dialog is marshalled to the main thread, so this method can be called from
                // background work.
                Device.BeginInvokeOnMainThread(async () =>
                {
                    var retry = await Acr.UserDialogs.UserDialogs.Instance.ConfirmAsync(new Acr.UserDialogs.ConfirmConfig
                    {
                        Title = displayTitle,
                        Message = displayMessage,
                        OkText = AppResources.RetryCaps,
                        CancelText = AppResources.CancelCaps
                    });
                    if (retry)
                    {
                        // The flag is cleared before refreshing, so a refresh that fails again can
                        // open a new retry dialog.
                        isRetryAlertVisible = false;
                        await RefreshACList();
                    }
                    else
                    {
                        isRetryAlertVisible = false;
                        // Cancelling leaves the page instead of staying on a list that failed to
                        // load.
                        await _navigationService.GoBackAsync();
                    }
                });
            }
        }

        protected async void OnNetworkReconnect(App sender, bool param)
        {
            if (CanRefreshAC())
            {
                await RefreshACList();
            }
        }

        /// <summary>
        /// Returns true when no refresh time is recorded. Otherwise it needs a positive elapsed
        /// time: a time 5 seconds ago gives 5 &gt; 0 and true, while a time ahead of DateTime.Now
        /// gives a negative span and false.
        /// </summary>
        protected bool CanRefreshAC()
        {
            if (lastRefreshACTime.HasValue)
            {
                var seconds = DateTime.Now.Subtract(lastRefreshACTime.Value);
                if (seconds.TotalSeconds > 0)
                {
                    return true;
                }
            }
            else
            {
                return true;
            }
            return false;
        }
        #endregion

        #region Abstract Method
        public abstract Task RefreshACList();
        #endregion

        #region Public Methods
        public void SetSelectedACTypeTab(ACTypeTabEnum tab)
        {
            SelectedACTypeTab = tab;
        }

        #endregion

        #region INavigation Methods
        /// <summary>
        /// Removes the subscription made in OnNavigatedTo, so reconnect messages stop refreshing
        /// this instance once the page is left.
        /// </summary>
        public void OnNavigatedFrom(INavigationParameters parameters)
        {
            MessagingCenter.Unsubscribe<App, bool>(this, "ReConnected");
        }

        public void OnNavigatedTo(INavigationParameters parameters)
        {
            // The handler is registered with this instance as subscriber, and "ReConnected"
            // messages sent by App trigger OnNetworkReconnect.
            MessagingCenter.Subscribe<App, bool>(this, "ReConnected", OnNetworkReconnect);
        }

      
        #endregion
    }
}
