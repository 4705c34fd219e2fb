/*
 * Shows one PDF, chosen by the app-wide App.PDFFileName, inside a single CustomWebView that is
 * placed in the XAML layout named webView. The constructor and OnAppearing subscribe to the
 * "ReloadView" message from PdfViewerPageViewModel, and each message rebuilds the view through
 * OpenFile. OnDisappearing removes that subscription. OpenFile matches the name against localized
 * strings to pick the page title and a URL built from the production content base URL, a
 * per-document path and a language code. The hardware back button is consumed and reported as a
 * "PdfBackButtonPressed" message instead of navigating.
 */
using System;
using SmartAC.CustomControls;
using SmartAC.Helper;
using SmartAC.Net;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Xamarin.Forms.PlatformConfiguration.AndroidSpecific;
using Xamarin.Essentials;
using SmartAC.common;
using SmartAC.Services;
using SmartAC.ViewModels;

using System.Linq;
using SmartAC.Interfaces;
using System.Collections.Generic;

using Acr.UserDialogs;
using SmartAC.Models;
using Prism.Navigation;
using SmartAC.Resx;
using SmartAC.Interfaces.StringResourcesService;

namespace SmartAC.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class PdfViewerPage : ContentPage
    {
        /// <summary>
        /// One web view instance serves every reload; OpenFile detaches it, changes its Uri and
        /// attaches it again.
        /// </summary>
        CustomWebView webview = new CustomWebView();

        /// <summary>
        /// Holds a copy of Title after each OpenFile call, so it stays empty until a document has
        /// been opened.
        /// </summary>
        public string PageTitle = string.Empty;

        public PdfViewerPage()
        {
            InitializeComponent();
            try
            {
                //OnPlatform settings
                if (Device.RuntimePlatform.Equals("iOS"))
                {
                    NavigationPage.SetHasNavigationBar(this, true);
                    NavigationPage.SetBackButtonTitle(this, "");
                }
                
                
                MessagingCenter.Subscribe<PdfViewerPageViewModel, string>(this, "ReloadView", (s, args) =>
                {
                    OpenFile(App.PDFFileName);
                });
                
                // The show and hide calls are queued in this order. OpenFile only assigns a Uri
                // and does not wait for the download, so the indicator can hide before the PDF
                // finishes loading.
                Device.BeginInvokeOnMainThread(() =>
                {
                    UserDialogs.Instance.ShowLoading(AppResources.LoadingData);

                });
               
                OpenFile(App.PDFFileName);
               

                Device.BeginInvokeOnMainThread(() =>
                {
                    UserDialogs.Instance.HideLoading();
                    
                });

                
            }
            catch (Exception ex)
            {
                // Failures are logged without an alert, and the indicator is hidden so it cannot
                // stay on screen.
                Utility.HandleExceptionWithoutAlert(ex);
                UserDialogs.Instance.HideLoading();
            }
        }

        private void OpenFile(string pdfFilePath)
        {


            // Removing the view first keeps the Add at the end of this method from putting it in
            // the layout twice.
            if (webView.Children.Contains(webview))
            {
                webView.Children.Remove(webview);
            }

          


            // The match is against localized resource strings, so the name must equal the title in
            // the current language. If nothing matches, Title and Uri keep their earlier values.
            if (pdfFilePath == AppResources.EULA)
            {
                Title = AppResources.EULA;
                // For example, if LanguageSelectionStatus is "EN", the URL ends in EULAURL
                // followed by "en.pdf". Every branch always uses the production base URL.
                webview.Uri = BaseUri.GetContentBaseUrl(Constants.BuildEnvironment.ENV_WAF_PROD) + Constants.EULAURL + Constants.LanguageSelectionStatus.ToLower() + ".pdf";
            }
            else if (pdfFilePath == AppResources.PrivacyPolicy)
            {
                Title = AppResources.PrivacyPolicy;
                webview.Uri = BaseUri.GetContentBaseUrl(Constants.BuildEnvironment.ENV_WAF_PROD) + Constants.PRIVACYPOLICYURL + Constants.LanguageSelectionStatus.ToLower() + ".pdf";
            }
            else if (pdfFilePath == AppResources.SecurityPolicy)
            {
                Title = AppResources.SecurityPolicy;
                webview.Uri = BaseUri.GetContentBaseUrl(Constants.BuildEnvironment.ENV_WAF_PROD) + Constants.SECURITYPOLICYURL + Constants.LanguageSelectionStatus.ToLower() + ".pdf";
            }
            else if (pdfFilePath == AppResources.Copyright)
            {
                Title = AppResources.Copyright;
                webview.Uri = BaseUri.GetContentBaseUrl(Constants.BuildEnvironment.ENV_WAF_PROD) + Constants.COPYRIGHTURL + Constants.LanguageSelectionStatus.ToLower() + ".pdf";
            }
            else if (pdfFilePath == AppResources.Help)
            {
                // Only the Help and special-feature documents set this flag.
                common.Constants._ishomeScreenAndroid = true;
                Title = AppResources.Help;
                webview.Uri = BaseUri.GetContentBaseUrl(Constants.BuildEnvironment.ENV_WAF_PROD) + Constants.HELPURL + Constants.LanguageSelectionStatus.ToLower() + ".pdf";
            }
            else if (pdfFilePath == DependencyService.Get<IStringResourcesService>().SolvimexACspecialfeature)
            {
                common.Constants._ishomeScreenAndroid = true;
                Title = DependencyService.Get<IStringResourcesService>().SolvimexACspecialfeature;
                webview.Uri = BaseUri.GetContentBaseUrl(Constants.BuildEnvironment.ENV_WAF_PROD) + Constants.SPECIALFEATUREURL + Constants.LanguageSelectionStatus.ToLower() + ".pdf";
            }
            else if (pdfFilePath == AppResources.HowtoaddAC)
            {
                Title = AppResources.HowtoaddAC;
                webview.Uri = BaseUri.GetContentBaseUrl(Constants.BuildEnvironment.ENV_WAF_PROD) + Constants.HOWTOADDACURL + Constants.LanguageSelectionStatus.ToLower() + ".pdf";
            }
            else if (pdfFilePath == AppResources.Wirelessadaptermanual)
            {
                Title = AppResources.Wirelessadaptermanual;
                // This manual takes its language from App.wirelesslanguage rather than
                // LanguageSelectionStatus.
                webview.Uri = BaseUri.GetContentBaseUrl(Constants.BuildEnvironment.ENV_WAF_PROD) + Constants.WIRELESSADAPTERMANUALURL + App.wirelesslanguage.ToLower() + ".pdf";
            }

            PageTitle = Title;
            webview.HorizontalOptions = LayoutOptions.FillAndExpand;
            webview.VerticalOptions = LayoutOptions.FillAndExpand;
            // Pinch zoom is enabled on Android, but the on-screen zoom buttons stay hidden.
            webview.On<Xamarin.Forms.PlatformConfiguration.Android>().EnableZoomControls(true);
            webview.On<Xamarin.Forms.PlatformConfiguration.Android>().DisplayZoomControls(false);
            webView.Children.Add(webview);

        }

        /// <summary>
        /// Returning true stops the default back navigation, so whichever code receives the message
        /// has to handle leaving the page.
        /// </summary>
        protected override bool OnBackButtonPressed()
        {
            MessagingCenter.Send(this, "PdfBackButtonPressed");
            return true;
        }


        protected override void OnDisappearing()
        {
            base.OnDisappearing();
            // Once the page is hidden, reload messages no longer rebuild it.
            MessagingCenter.Unsubscribe<PdfViewerPageViewModel, string>(this, "ReloadView");
        }

        protected override void OnAppearing()
        {
            base.OnAppearing();
            // The constructor has already subscribed and the page may appear more than once.
            // Unsubscribing first keeps exactly one handler, so a message never triggers OpenFile
            // twice.
            MessagingCenter.Unsubscribe<PdfViewerPageViewModel, string>(this, "ReloadView");
            MessagingCenter.Subscribe<PdfViewerPageViewModel, string>(this, "ReloadView", (s, args) =>
            {
                OpenFile(App.PDFFileName);
            });

            // Being offline only shows an alert. The page still tries to load the URL.
            if (!Utility.IsNetworkAvilable())
            {
                Utility.ShowAlertMessageAysnc(AppResources.Alert, AppResources.DeviceisofflinePleasecheckinternetconnectivity);
            }
        }
    }
}
