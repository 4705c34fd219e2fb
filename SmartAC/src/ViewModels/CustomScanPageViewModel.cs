/*
 * Handles the text read from a data-matrix scan for an adapter. The scanned text must have two
 * comma-separated parts. Either both parts are eight characters long, or they equal the fixed
 * adapter SSID and password constants exactly. A match navigates to the scan result page with the
 * raw text. Anything else goes back with an empty value under the scan back-navigation key.
 * Navigation events keep the static Constants.IsAppInCameraScreen flag current.
 */
using Acr.UserDialogs;
using Prism.Commands;
using Prism.Mvvm;
using Prism.Navigation;
using SmartAC.common;
using SmartAC.Resx;
using System;
using Xamarin.Forms;

namespace SmartAC.ViewModels
{
    public class CustomScanPageViewModel : BindableBase, INavigatedAware, INavigationAware
    {
        INavigationService _navigationServices;
        private string _dataMatrixResult;
        private bool _doesDeviceHaveTorch;
        private bool _IsyetToPromptCameraPermissionOption_on_iOS;

        public string DataMatrixResult
        {
            get => _dataMatrixResult;
            set
            {
                _dataMatrixResult = value;
                RaisePropertyChanged("DataMatrixResult");
                // Null or empty text triggers no navigation. Example: "ABCDEFGH,12345678"
                // navigates forward, while "ABC,12345678" or text with two commas goes back.
                if (!string.IsNullOrEmpty(_dataMatrixResult))
                    if (_dataMatrixResult.Split(',').Length == 2)
                    {
                        var vs = _dataMatrixResult.Split(',');
                        if ((vs[0]?.Length == 8 && vs[1]?.Length == 8)
                            || (vs[0].Equals(SmartAC.common.Constants.ADAPTER_FIXED_SSID) && vs[1].Equals(SmartAC.common.Constants.ADAPTER_FIXED_PASSWORD)))                       
                            NavigateNext(_dataMatrixResult);
                        else
                            NavigateBack(string.Empty);
                    }
                    else
                        NavigateBack(string.Empty);
            }
        }

        public bool DoesDeviceHaveTorch
        {
            get => _doesDeviceHaveTorch;
            set
            {
                _doesDeviceHaveTorch = value;
                RaisePropertyChanged("DoesDeviceHaveTorch");
                // Reporting that the device has no torch also shows a two-second toast.
                if (!_doesDeviceHaveTorch)
                    UserDialogs.Instance.Toast(AppResources.FlashDoesnotSupport, TimeSpan.FromSeconds(2));
            }
        }

        async void NavigateNext(string data)
        {
            MessagingCenter.Send(new object(), "IsThereScanResultPageAlready");
            var navigationParam = new NavigationParameters();
            navigationParam.Add("fromscanviewResult", data);
            await _navigationServices.NavigateAsync("ScanResultPage", navigationParam);
        }

        async void NavigateBack(string data)
        {
            var navigationParam = new NavigationParameters();
            navigationParam.Add(Constants.KeyScanPagebackNavigation, data);
            await _navigationServices.GoBackAsync(navigationParam);
        }

        public CustomScanPageViewModel(INavigationService navigationService)
        {
            _navigationServices = navigationService;
        }

        public void OnNavigatedFrom(INavigationParameters parameters)
        {
            Constants.IsAppInCameraScreen = false;
        }

        public void OnNavigatedTo(INavigationParameters parameters)
        {
            if (parameters.ContainsKey("permission"))
            {
                // The cast throws if the permission parameter holds something other than a bool.
                _IsyetToPromptCameraPermissionOption_on_iOS = (bool)parameters["permission"];

                // On iOS with the camera permission prompt still pending, the flag stays false.
                // Otherwise the page counts as the camera screen. Without a permission parameter
                // the flag is left unchanged.
                if (Device.RuntimePlatform.Equals("iOS") && _IsyetToPromptCameraPermissionOption_on_iOS)
                {

                    SmartAC.common.Constants.IsAppInCameraScreen = false;
                    return;

                }
                else
                {

                    SmartAC.common.Constants.IsAppInCameraScreen = true;
                }
            }
        }
    }
}
