/*
 * Collects a Wi-Fi adapter's SSID and password on the scan page, either typed into the fields or
 * read by the page and sent over MessagingCenter. Typed values are checked and copied into the
 * base class's AdapterSSID and AdapterPassword before NextCommandClicked continues the pairing.
 * Scanned values go to ScanResultPage as navigation parameters. The next button's colour follows
 * whether both fields are filled.
 */
using Acr.UserDialogs;
using Prism.Commands;
using Prism.Navigation;
using Rg.Plugins.Popup.Contracts;
using SmartAC.common;
using SmartAC.Helper;
using SmartAC.Resx;
using SmartAC.Services.UserServices;
using SmartAC.Views;
using System;
using Xamarin.Forms;
using static SmartAC.common.Constants;

namespace SmartAC.ViewModels
{
    public class ScanPageViewModel : AdapterPairingBasedViewModel, INavigationAware, INavigatedAware, IInitialize
    {
        private INavigationService _navigationServices;
        string _apssid;
        string _apPassword;
        public string ApSSID
        {
            get { return _apssid; }
            set
            {
                _apssid = value;
                // Recomputed from both fields on every change, so the button shows the darker
                // colour only while both SSID and password are non-empty.
                if (ApSSID?.Length > 0 && ApPassword?.Length > 0)
                {
                    NextButtonColor = "#007AFF";
                }
                else
                {
                    NextButtonColor = "#60AFF6";
                }
                RaisePropertyChanged("ApSSID");
            }
        }
        public string ApPassword
        {
            get { return _apPassword; }
            set
            {
                _apPassword = value;
                if (ApSSID?.Length > 0 && ApPassword?.Length > 0)
                {
                    NextButtonColor = "#007AFF";
                }
                else
                {
                    NextButtonColor = "#60AFF6";
                }
                RaisePropertyChanged("ApPassword");
            }
        }

        /// <summary>
        /// Starts with the lighter colour because both fields start empty.
        /// </summary>
        string _nextButtonColor = "#60AFF6";
        public string NextButtonColor
        {
            get { return _nextButtonColor; }
            set { _nextButtonColor = value; RaisePropertyChanged("NextButtonColor"); }
        }

        public System.Windows.Input.ICommand ConnectToApNetworkCommand { get; set; }
        public System.Windows.Input.ICommand CancelBackCommand { get; set; }

        public ScanPageViewModel(INavigationService navigationService) : base(navigationService)
        {
            _navigationServices = navigationService;
            // Subscribed at construction, so the scan handler is live for the whole life of this
            // instance.
            NavigateToScanPage();
            ConnectToApNetworkCommand = new DelegateCommand(ConnectToApNetwork);
            CancelBackCommand = new DelegateCommand(CancelNavigation);
        }
        private void ConnectToApNetwork()
        {
            try
            {
                // Null and empty are both rejected before any length check, so the Length reads
                // below cannot see null.
                if (ApSSID == null || ApPassword == null || ApSSID == string.Empty || ApPassword == string.Empty)
                {
                    BasePageModel.ShowAlert(AppResources.PleaseenterIdandKey);
                    return;
                }
                else if ((ApSSID.Length == 8 && ApPassword.Length == 8) || (ApSSID.Equals(Constants.ADAPTER_FIXED_SSID) && ApPassword.Equals(Constants.ADAPTER_FIXED_PASSWORD)))
                {
                    // The loading dialog closes when the using block ends, right after
                    // NextCommandClicked returns.
                    using (UserDialogs.Instance.Loading(AppResources.LoadingDots, null, null, true, MaskType.Black))
                    {
                        AdapterSSID = ApSSID;
                        AdapterPassword = ApPassword;
                        NextCommandClicked();
                    }
                }
                else
                {
                    BasePageModel.ShowAlert(AppResources.EntercorrectSSIDandPassword);
                }
            }
            catch (Exception ex)
            {
                // Exceptions are passed to HandleExceptionWithoutAlert rather than rethrown.
                Utility.HandleExceptionWithoutAlert(ex);
            }
        }
        private async void CancelNavigation()
        {
            await _navigationServices.GoBackAsync();
        }
        private void NavigateToScanPage()
        {
            MessagingCenter.Subscribe<ScanPage, string>(this, "NavigateToScanResultPage", async (sender, arg) =>
            {
                NavigationParameters pairedDeviceAdapterInfoParams = new NavigationParameters();
                // The scanned string must hold at least one comma, as in "ssid,password". Only the
                // first two parts are passed on, under the key the result page reads.
                var adapterInfoSsidPassword = arg.Split(',');
                if (adapterInfoSsidPassword.Length < 2)
                {
                    return;
                }
                pairedDeviceAdapterInfoParams.Add("fromscanviewResult", adapterInfoSsidPassword[0] + "," + adapterInfoSsidPassword[1]);
                await _navigationServices.NavigateAsync("ScanResultPage", pairedDeviceAdapterInfoParams);
            });
        }

        /// <summary>
        /// A "gobackto" parameter makes the page pop itself as soon as it is initialized.
        /// </summary>
        public async void Initialize(INavigationParameters parameters)
        {
            if (parameters != null && parameters.ContainsKey("gobackto"))
            {
                await _navigationServices.GoBackAsync();
            }
        }
    }
}
