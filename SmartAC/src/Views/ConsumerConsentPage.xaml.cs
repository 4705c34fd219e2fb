/*
 * Shows the terms-and-conditions PDF inside a custom web view and tracks an agree checkbox that
 * changes how the add button looks. The constructor puts the web view into the layout, Prism calls
 * Initialize to set its PDF address, and ShowPass flips the shared check flag on each tap.
 */
using System;
using SmartAC.common;
using SmartAC.Helper;
using Prism.Navigation;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Prism.Services;
using Acr.UserDialogs;
using SmartAC.CustomControls;
using SmartAC.Net;
using Prism.Services.Dialogs;

namespace SmartAC.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ConsumerConsentPage : ContentPage, IInitialize
    {
        /// <summary>
        /// Starts false, so the first ShowPass call moves to the checked state.
        /// </summary>
        bool check;

        CustomWebView webview = new CustomWebView();
        public string PageTitle = string.Empty;
       
        public ConsumerConsentPage()
        {
            InitializeComponent();
            // The web view is placed here but gets its layout, zoom settings and address only in
            // Initialize.
            ConsentWebView.Children.Add(webview);
            if(Device.RuntimePlatform.Equals("iOS")){
                NavigationPage.SetHasNavigationBar(this, true);
                NavigationPage.SetBackButtonTitle(this, "");
            }
        }
        protected override bool OnBackButtonPressed()
        {
            // Returning true consumes the hardware back press, so the page can't be left that way.
            return true;

        }
        protected override void OnAppearing()
        {
            base.OnAppearing();
            // When offline the page only shows an alert and stays open.
            if(!Utility.IsNetworkAvilable())
            {
                Utility.ShowAlertMessageAysnc(Resx.AppResources.Alert,Resx.AppResources.DeviceisofflinePleasecheckinternetconnectivity);
            }
        }
        protected override void OnDisappearing()
        {  
            base.OnDisappearing();
        }
        
        public void Initialize(INavigationParameters parameters)
        {
            try{
                Title = Resx.AppResources.TermsAndConditions;
                webview.HorizontalOptions = LayoutOptions.FillAndExpand;
                webview.VerticalOptions = LayoutOptions.FillAndExpand;
                webview.IsPdf = true;
                Xamarin.Forms.PlatformConfiguration.AndroidSpecific.WebView.EnableZoomControls(webview.On<Xamarin.Forms.PlatformConfiguration.Android>(),true);
                Xamarin.Forms.PlatformConfiguration.AndroidSpecific.WebView.DisplayZoomControls(webview.On<Xamarin.Forms.PlatformConfiguration.Android>(),false);
                // The address is the production content base URL, then the terms path, the
                // lower-cased language code and ".pdf".
                webview.Uri = BaseUri.GetContentBaseUrl(Constants.BuildEnvironment.ENV_WAF_PROD) + Constants.TermCondition + Constants.LanguageSelectionStatus.ToLower() + ".pdf";
            }catch (Exception ex){
                // Failures are logged without an alert, so the web view may stay empty.
                Utility.HandleExceptionWithoutAlert(ex);
            }
        }
        public void ShowPass(object sender, EventArgs args)
        {
            // When checked, _grdname is hidden and btnAdd is fully opaque; unchecking restores
            // both, and only the opacity of btnAdd changes here, not whether it is enabled.
            if (!check)
            {
                _chekImage.Source = "check";
                check = true;
                _grdname.IsVisible = false;
                btnAdd.Opacity = 1.0;
            }
            else
            {
                _chekImage.Source = "uncheck";
                check = false;
                _grdname.IsVisible = true;
               btnAdd.Opacity = 0.5;
            }
        }
     }
}
