/*
 * Shows a selected message's web address inside an embedded custom web view and lets the user
 * share it. Prism calls Initialize with a "SelectedMessageItem" navigation parameter, which sets
 * the page title and the web view address and raises IsLoading. "WebViewLoading" MessagingCenter
 * messages then update IsLoading. The subscription is dropped when the page disappears and
 * restored when it appears. The page is its own binding context, so the XAML binds to IsLoading
 * and OpenSharingCommand here.
 */
using System.Windows.Input;
using Prism.Commands;
using Prism.Navigation;
using SmartAC.CustomControls;
using SmartAC.Helper;
using SmartAC.Models.MessageServices;
using SmartAC.Resx;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace SmartAC.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class MessagesWebPage : ContentPage, IInitialize
    {
        private SqliteItemModel MessageItem;
        private bool _isLoading;
        private CustomWebView webview = new CustomWebView();
        public string PageTitle = string.Empty;


        public ICommand OpenSharingCommand { get; set; }
        public bool IsLoading
        {
            get => _isLoading;
            set
            {
                // Returning on an unchanged value avoids raising a redundant property-changed
                // notification to the bindings.
                if (_isLoading == value)
                {
                    return;
                }
                _isLoading = value;
                OnPropertyChanged(nameof(IsLoading));
            }
        }
        public MessagesWebPage()
        {
            InitializeComponent();
            OpenSharingCommand = new DelegateCommand(OpenSharing);
            // Binding to the page itself is what exposes IsLoading and OpenSharingCommand to the
            // XAML.
            this.BindingContext = this;
            MessageWebView.Children.Add(webview);
            if (Device.RuntimePlatform.Equals("iOS"))
            {
                NavigationPage.SetHasNavigationBar(this, true);
                NavigationPage.SetBackButtonTitle(this, "");
            }

            // Any sender may publish this message, and its bool becomes IsLoading.
            MessagingCenter.Subscribe<object, bool>(this, "WebViewLoading", OnWebViewLoading);
        }
        private async void OpenSharing()
        {
            if (!Utility.IsNetworkAvilable())
            {
                Utility.ShowAlertMessageAysnc(AppResources.Alert, AppResources.DeviceisofflinePleasecheckinternetconnectivity);
            }
            else
            {
                // If no item was set yet, both Uri and Title are passed as null.
                await Share.RequestAsync(new ShareTextRequest
                {
                    Uri = MessageItem?.Url,
                    Title = MessageItem?.Title
                });
            }
        }
        /// <summary>
        /// Returning true marks the back press as handled, so the hardware back button does not pop
        /// this page.
        /// </summary>
        protected override bool OnBackButtonPressed()
        {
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
            // Unsubscribing first keeps the handler registered once even though the constructor
            // already subscribed before the first appearance.
            MessagingCenter.Unsubscribe<object, bool>(this, "WebViewLoading");
            MessagingCenter.Subscribe<object, bool>(this, "WebViewLoading", OnWebViewLoading);
        }
        public void Initialize(INavigationParameters parameters)
        {
            try
            {
                // While a load is in progress, later Initialize calls are ignored, so the current
                // page cannot be switched to another item mid-load.
                if (parameters != null && parameters.ContainsKey("SelectedMessageItem") && !IsLoading)
                {
                    MessageItem = parameters["SelectedMessageItem"] as SqliteItemModel;
                    this.Title = MessageItem?.Title;
                    webview.HorizontalOptions = LayoutOptions.FillAndExpand;
                    webview.VerticalOptions = LayoutOptions.FillAndExpand;
                    webview.IsPdf = false;
                    webview.Uri = MessageItem?.Url;
                    // This stays true until a "WebViewLoading" message reports otherwise.
                    IsLoading = true;
                }
            }
            catch (System.Exception ex)
            {
                // Errors are passed to the handler without showing the user an alert.
                Utility.HandleExceptionWithoutAlert(ex);
            }
        }
        private void OnWebViewLoading(object sender, bool isLoading)
        {
            IsLoading = isLoading;
        }
    }
}
