/*
 * Backs the terms-and-conditions screen. The constructor builds a language-specific PDF URL into
 * PrivacyPolicyAsHtml, sizes the web view from App.ScreenHeight and subscribes to the
 * "WebViewLoading" message that drives IsLoading. The accept command checks connectivity, stores
 * the app version under "ConsumerConsentAppVersion" and navigates to MainRegistrationPage.
 * OnNavigatedTo resets the message subscription and OnNavigatedFrom removes it.
 */
using Acr.UserDialogs;
using Nito.Mvvm;
using Prism.Commands;
using Prism.Mvvm;
using Prism.Navigation;
using SmartAC.common;
using SmartAC.Helper;
using SmartAC.Interfaces.LocalizationService;
using SmartAC.Net;
using SmartAC.Resx;
using System;
using System.Threading.Tasks;
using System.Windows.Input;
using Xamarin.Forms;

namespace SmartAC.ViewModels
{
    public class TermAndConditionPageViewModel:BindableBase, INavigatedAware
    {
        
        INavigationService navigationServices;

        public ICommand TermandConditionEventCommand { get; set; }

        private string _privacyPolicyAsHtml;

        public string PrivacyPolicyAsHtml
        {
            get { return _privacyPolicyAsHtml; }
            set
            {
                _privacyPolicyAsHtml = value;
                RaisePropertyChanged("PrivacyPolicyAsHtml");
            }
        }
        private double _webViewHeight;

        public double WebViewHeight
        {
            get { return _webViewHeight; }
            set
            {
                _webViewHeight = value;
                RaisePropertyChanged("WebViewHeight");
            }
        }

      
        public bool IsLoading
        {
            get { return _isLoading; }
            set { _isLoading = value;
                RaisePropertyChanged("IsLoading");
            }
        }
        private bool _isLoading = true;
        
        public TermAndConditionPageViewModel(INavigationService navigationService)
        {
            navigationServices = navigationService;
            TermandConditionEventCommand = new AsyncCommand(GoToMainRegistrationPage);
            // The URL is the production content base, then Constants.TermCondition, then the
            // lowercased language status, then ".pdf".
            PrivacyPolicyAsHtml = BaseUri.GetContentBaseUrl(Constants.BuildEnvironment.ENV_WAF_PROD) + Constants.TermCondition + Constants.LanguageSelectionStatus.ToLower() + ".pdf";

            App.AlertTitleStr = AppResources.Alert;
            App.AlertMsgStr = AppResources.DeviceisofflinePleasecheckinternetconnectivity;
            var contentHeight = 500d;
            // A value of 0.1 for App.ScreenHeight is treated as unknown and falls back to a fixed
            // height. Otherwise phones lose 220 and other idioms lose 250; for example, a phone
            // with height 800 gets 580.
            if (Device.Idiom.ToString().Contains("Phone"))
            {
                contentHeight = 375d;
                WebViewHeight = App.ScreenHeight != 0.1 ? App.ScreenHeight - 220 : contentHeight;
            }
            else
            {
                contentHeight = 500d;
                WebViewHeight = App.ScreenHeight != 0.1 ? App.ScreenHeight - 250 : contentHeight;
            }

            // The sender is ignored. Only the bool payload reaches IsLoading.
            MessagingCenter.Subscribe<object, bool>(this, "WebViewLoading", async (isLoaded, isLoading) =>
            {
                OnWebViewLoading(isLoaded, isLoading);
            });

        }

        private async Task GoToMainRegistrationPage()
        {

            if (!Utility.IsNetworkAvilable())
            {
                Utility.ShowAlertMessageAysnc(AppResources.Alert, AppResources.DeviceisofflinePleasecheckinternetconnectivity);
                
            }
            else
            {
                // The old entry is removed first because Add throws when the key already exists.
                if (Application.Current.Properties.ContainsKey("ConsumerConsentAppVersion"))
                    Application.Current.Properties.Remove("ConsumerConsentAppVersion");
                string appVersion;

                // Android stores the version number and every other platform stores the build
                // number under the same key.
                if (Device.RuntimePlatform.Equals("Android"))
                {
                    appVersion = DependencyService.Get<IAppVersionAndBuild>().GetVersionNumber();
                }
                else
                {
                    appVersion = DependencyService.Get<IAppVersionAndBuild>().GetBuildNumber();
                }
                
                Application.Current.Properties.Add("ConsumerConsentAppVersion",appVersion);
                await navigationServices.NavigateAsync("MainRegistrationPage");
            }

        }
         

        public void OnNavigatedFrom(INavigationParameters parameters)
        {
            MessagingCenter.Unsubscribe<object, bool>(this, "WebViewLoading");
        }

        public void OnNavigatedTo(INavigationParameters parameters)
        {
            // Unsubscribing first stops the constructor's subscription, or one from an earlier
            // visit, from adding a second handler for this subscriber.
            MessagingCenter.Unsubscribe<object, bool>(this, "WebViewLoading");
            MessagingCenter.Subscribe<object, bool>(this, "WebViewLoading", async (isLoaded, isLoading) =>
            {
                OnWebViewLoading(isLoaded, isLoading);
            });

        }
        private void OnWebViewLoading(object sender, bool isLoading)
        {
            IsLoading = isLoading;
        }
    }
}
