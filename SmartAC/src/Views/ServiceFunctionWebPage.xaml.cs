/*
 * Shows a selected service item's web page inside a custom web view, with a share command and a
 * bindable loading flag. Initialize reads the item from the navigation parameters, sets the page
 * title and the web view's address, and marks the page as loading. "WebViewLoading" messages then
 * update that flag. The page is its own binding context. Its message subscription is dropped when
 * the page disappears and renewed when it appears.
 */
using System;
using System.Windows.Input;
using Prism.Commands;
using Prism.Navigation;
using SmartAC.CustomControls;
using SmartAC.Helper;
using SmartAC.Resx;
using SmartAC.Models.ServiceFunctionModels;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace SmartAC.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ServiceFunctionWebPage : ContentPage, IInitialize
    {
        ServiceItemModel ServiceItem;
        bool _isLoading;
        /// <summary>
        /// Created once per page and added to the ServiceWebView layout in the constructor;
        /// Initialize only changes its settings.
        /// </summary>
        CustomWebView webview = new CustomWebView();
        public string PageTitle = string.Empty;

        public ICommand OpenSharingCommand { get; set; }
        public bool IsLoading
        {
            get => _isLoading;

            set
            {
                _isLoading = value;
                OnPropertyChanged(nameof(IsLoading));
            }
        }

        public ServiceFunctionWebPage()
        {
            InitializeComponent();
            OpenSharingCommand = new DelegateCommand(OpenSharing);
            // XAML bindings to IsLoading and OpenSharingCommand therefore resolve against the page
            // itself.
            BindingContext = this;

            ServiceWebView.Children.Add(webview);

            if (Device.RuntimePlatform.Equals("iOS"))
            {
                NavigationPage.SetHasNavigationBar(this, true);
                NavigationPage.SetBackButtonTitle(this, "");
            }

            MessagingCenter.Subscribe<object, bool>(this, "WebViewLoading", OnWebViewLoading);
        }

        async void OpenSharing()
        {
            if (!Utility.IsNetworkAvilable())
            {
                Utility.ShowAlertMessageAysnc(AppResources.Alert, AppResources.DeviceisofflinePleasecheckinternetconnectivity);
            }
            else
            {
                // With no item yet, both Uri and Title are passed as null.
                await Share.RequestAsync(new ShareTextRequest()
                {
                    Uri = ServiceItem?.WebUrl,
                    Title = ServiceItem?.Title
                });
            }
        }

        protected override bool OnBackButtonPressed()
        {
            // Returning true consumes the hardware back press, so it never navigates back from
            // this page.
            return true;
        }

        protected override void OnDisappearing()
        {
            base.OnDisappearing();
            MessagingCenter.Unsubscribe<object, bool>(this, "WebViewLoading");
        }

        protected override void OnAppearing()
        {
            base.OnAppearing();

            if (!Utility.IsNetworkAvilable())
            {
                Utility.ShowAlertMessageAysnc(AppResources.Alert, AppResources.DeviceisofflinePleasecheckinternetconnectivity);
            }

            // Unsubscribing first stops the handler from being registered twice, since the
            // constructor already subscribed before the first appearance.
            MessagingCenter.Unsubscribe<object, bool>(this, "WebViewLoading");
            MessagingCenter.Subscribe<object, bool>(this, "WebViewLoading", OnWebViewLoading);
        }

        public void Initialize(INavigationParameters parameters)
        {
            try
            {
                if (parameters != null)
                {
                    // While a load is in progress, a later Initialize call is ignored and the
                    // current item is kept.
                    if (parameters.ContainsKey("SelectedServiceItem") && !IsLoading)
                    {
                        ServiceItem = parameters["SelectedServiceItem"] as ServiceItemModel;
                        Title = ServiceItem?.Title;
                        webview.HorizontalOptions = LayoutOptions.FillAndExpand;
                        webview.VerticalOptions = LayoutOptions.FillAndExpand;
                        webview.IsPdf = false;
                        webview.Uri = ServiceItem?.WebUrl;
                        // Stays true until a "WebViewLoading" message reports false.
                        IsLoading = true;
                    }
                }
            }
            catch (Exception ex)
            {
                Utility.HandleExceptionWithoutAlert(ex);
            }
        }

        void OnWebViewLoading(object sender, bool isLoading)
        {
            // The message sender is ignored; any sender can change the flag.
            IsLoading = isLoading;
        }
    }
}
