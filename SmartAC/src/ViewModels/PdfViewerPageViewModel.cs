/*
 * Drives a document viewer page through MessagingCenter rather than direct calls. The page reports
 * web-view loading through "WebViewLoading", which feeds IsLoading, and reports the hardware back
 * button through "PdfBackButtonPressed". On navigation in, the value under "OpenPdfViewerPage" is
 * sent back out as "ReloadView" so the page can load it.
 */
using System;
using Prism.Mvvm;
using Prism.Navigation;
using Prism.Commands;
using SmartAC.Resx;
using Xamarin.Forms;
using Newtonsoft.Json;
using SmartAC.Views;

namespace SmartAC.ViewModels
{
    public class PdfViewerPageViewModel : BindableBase, INavigationAware, INavigatedAware
    {
        private INavigationService _navigationServices;
        private string _pageTitle;

        public string PageTitle
        {
            get { return _pageTitle; }
            set
            {
                _pageTitle = value;
                RaisePropertyChanged("PageTitle");
            }
        }
        /// <summary>
        /// Starts true, so the loading indicator shows until the first WebViewLoading message
        /// arrives.
        /// </summary>
        private bool _isLoading = true;
        public bool IsLoading
        {
            get { return _isLoading; }
            set
            {
                _isLoading = value;
                RaisePropertyChanged("IsLoading");
            }
        }
        public PdfViewerPageViewModel(INavigationService navigationService)
        {
            _navigationServices = navigationService;
            App.LoadingDotsStr = AppResources.LoadingDots;
            MessagingCenter.Subscribe<object, bool>(this, "WebViewLoading", OnWebViewLoading);
            MessagingCenter.Subscribe<PdfViewerPage>(this, "PdfBackButtonPressed", OnHardwareBackButtonPressed);
        }

        private void OnHardwareBackButtonPressed(PdfViewerPage obj)
        {
            string pageTitle = string.Empty;
            if(obj != null)
            {
                pageTitle = obj.PageTitle;
            }
            // The constructor is the only place this is subscribed, so unsubscribing here makes
            // the back handler run at most once per instance.
            MessagingCenter.Unsubscribe<PdfViewerPage>(this, "PdfBackButtonPressed");
            // Only the how-to-add-AC document returns to the previous page. Any other title, or a
            // null sender, resets the stack to the home page.
            if (!string.IsNullOrEmpty(pageTitle) && pageTitle == AppResources.HowtoaddAC)
            {
                _navigationServices.GoBackAsync();
            }
            else
            {
                _navigationServices.NavigateAsync("/MenuPage/NavigationPage/HomePage");
            }
        }
        public void OnNavigatedFrom(INavigationParameters parameters)
        {
            // Leaving the page stops loading updates from reaching this instance.
            MessagingCenter.Unsubscribe<object, bool>(this, "WebViewLoading");
        }

        public void OnNavigatedTo(INavigationParameters parameters)
        {
            if (parameters.ContainsKey("OpenPdfViewerPage"))
            {
                MessagingCenter.Send(this, "ReloadView", parameters["OpenPdfViewerPage"].ToString());
            }
            // Unsubscribing and then subscribing keeps exactly one WebViewLoading handler, since
            // the constructor already subscribed and OnNavigatedFrom removes it.
            MessagingCenter.Unsubscribe<object, bool>(this, "WebViewLoading");
            MessagingCenter.Subscribe<object, bool>(this, "WebViewLoading", OnWebViewLoading);
        }

        private void OnWebViewLoading(object sender, bool isLoading)
        {
            IsLoading = isLoading;
        }
    }
}
