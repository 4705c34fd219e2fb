/*
 * Shows the adapter SSID and password produced by a scan and lets the user confirm, rescan or
 * cancel. OnNavigatedTo splits the "fromscanviewResult" value into SSID and password and copies
 * them to both the bound properties and the base class's AdapterSSID and AdapterPassword.
 * Confirming applies the same length or fixed-credential check as the typed path before
 * NextCommandClicked continues the pairing.
 */
using Acr.UserDialogs;
using Prism.Commands;
using Prism.Navigation;
using SmartAC.common;
using SmartAC.Helper;
using SmartAC.Resx;
using SmartAC.Services.UserServices;
using System;
using System.Threading.Tasks;
using Xamarin.Forms;

namespace SmartAC.ViewModels
{
    public class ScanResultPageViewModel : AdapterPairingBasedViewModel, INavigationAware, INavigatedAware
    {
        private INavigationService _navigationServices;
        private bool _isShowScanResultsView;

        /// <summary>
        /// This setter raises no change notification, so the view only sees the value it held when
        /// bound.
        /// </summary>
        public bool IsShowScanResultsView { get { return _isShowScanResultsView; } set { _isShowScanResultsView = value; } }

        string _apssid;
        string _apPassword;
        public string ApSSID
        {
            get { return _apssid; }
            set
            {
                _apssid = value;
                RaisePropertyChanged("ApSSID");
            }
        }
        public string ApPassword
        {
            get { return _apPassword; }
            set
            {
                _apPassword = value;
                RaisePropertyChanged("ApPassword");
            }
        }

        public System.Windows.Input.ICommand NavigateToAddAcModePageCommnd { get; set; }
        public System.Windows.Input.ICommand CancelBackCommand { get; set; }
        public System.Windows.Input.ICommand ScanAgainCommand { get; set; }

        public ScanResultPageViewModel(INavigationService navigationService) : base(navigationService)
        {
            _navigationServices = navigationService;
            // Called at construction without being awaited, so the constructor returns while the
            // four-second loading dialog is still up.
            NavigateToScanPage();
            NavigateToAddAcModePageCommnd = new DelegateCommand(ConnectToApNetwork);
            CancelBackCommand = new DelegateCommand(CancelScan);
            ScanAgainCommand = new DelegateCommand(ScanAgainClicked);
        }

        /// <summary>
        /// Rescanning navigates forward to CustomScanPage instead of going back.
        /// </summary>
        private async void ScanAgainClicked()
        {
            await _navigationServices.NavigateAsync("CustomScanPage");
        }

        private async void CancelScan()
        {
            await _navigationServices.GoBackAsync();
        }

        private void ConnectToApNetwork()
        {
            try
            {
                if (ApSSID == null || ApPassword == null || ApSSID == string.Empty || ApPassword == string.Empty)
                {
                    BasePageModel.ShowAlert(AppResources.PleaseenterIdandKey);
                    return;
                }
                else if ((ApSSID.Length == 8 && ApPassword.Length == 8) || (ApSSID.Equals(Constants.ADAPTER_FIXED_SSID) && ApPassword.Equals(Constants.ADAPTER_FIXED_PASSWORD)))
                {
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
                Utility.HandleExceptionWithoutAlert(ex);
            }
        }

        public override void OnNavigatedTo(INavigationParameters parameters)
        {
            // The base handler runs first, then the scan result is applied.
            base.OnNavigatedTo(parameters);
            if (parameters.ContainsKey("fromscanviewResult"))
            {
                var result = parameters["fromscanviewResult"].ToString();
                
                if (!string.IsNullOrEmpty(result))
                {
                    var adapterInfo = result?.Split(',');
                    // Exactly two parts are required. "ssid,pass" fills both fields, while a value
                    // with no comma or with extra commas is ignored and the fields keep their
                    // earlier values.
                    if(adapterInfo != null && adapterInfo.Length == 2)
                    {
                        ApSSID = adapterInfo[0];
                        ApPassword = adapterInfo[1];
                        
                        // Copied to the base class here as well, so the pairing state matches the
                        // scan before the user confirms.
                        AdapterSSID = ApSSID;
                        AdapterPassword = ApPassword;
                    }
                    
                }

            }
        }
        private async void NavigateToScanPage()
        {
            using (UserDialogs.Instance.Loading(AppResources.LoadingDots, null, null, true, MaskType.Black))
            {
                // The dialog stays up for a fixed 4000 ms and closes when the using block ends.
                await Task.Delay(4000);
            }
        }
    }
}
