/*
 * Lets the user start a camera scan, open ScanPage, or return to the navigation root. The camera
 * choice asks a platform camera-permission service. If permission is granted, it opens
 * CustomScanPage with a "permission" flag that is set when an iOS not-determined message arrives
 * during the request. If permission is denied on Android, it counts the refusals. Platform
 * messages for allowed or denied permission lead to the same navigation or settings prompt, and
 * Destroy removes all three subscriptions. Coming back with an empty scan result prompts for a
 * rescan.
 */
using System;
using System.Windows.Input;
using Acr.UserDialogs;
using Microsoft.Azure.Devices.Client;
using Plugin.DeviceInfo;
using Prism.Commands;
using Prism.Mvvm;
using Prism.Navigation;
using SmartAC.common;
using SmartAC.Interfaces.AddAcServices;
using SmartAC.Resx;
using SmartAC.Services;
using SmartAC.Views;
using Xamarin.Essentials;
using Xamarin.Forms;
namespace SmartAC.ViewModels
{
    public class ChooseScanOptionPageViewModel : BindableBase, INavigationAware, IDestructible
    {
        INavigationService _navigationServices;
        public static DeviceClient _deviceClient;
        public ICommand ScanClickedCommad { get; set; }
        public ICommand EnterSSIDCommad { get; set; }
        public ICommand CancelCommad { get; set; }
        /// <summary>
        /// Counts consecutive camera-permission denials on Android for this page instance. It is
        /// reset to zero by a grant, or when the user agrees to open settings.
        /// </summary>
        int androidRetryPermissionCount;
        public ChooseScanOptionPageViewModel(INavigationService navigationService)
        {
            _navigationServices = navigationService;
            ScanClickedCommad = new DelegateCommand(GotoLaunchCamera);
            EnterSSIDCommad = new DelegateCommand(GotoScanPage);
            CancelCommad = new DelegateCommand(GotoCancel);
            // Subscriptions made in the constructor are removed when the page is destroyed.
            MessagingCenter.Subscribe<object>(this, "CameraPermissionAllowed", async (obj) =>
            {
                // This path opens CustomScanPage without the "permission" parameter that
                // GotoLaunchCamera passes.
                await _navigationServices.NavigateAsync("CustomScanPage");
            });

            MessagingCenter.Subscribe<object>(this, "CameraPermissionDenied", (obj) =>
            {
                StartAppPermissionSettingsInAndroid();
            });
        }

        /// <summary>
        /// If the user cancels, the counter stays at three or more, so every later denial shows
        /// this prompt again. For example, denials 1 and 2 are silent, denial 3 prompts, and after
        /// a cancel denial 4 prompts too.
        /// </summary>
        async void StartAppPermissionSettingsInAndroid()
        {
            // Only on confirmation does the retry counter reset and the app open the system
            // permission settings.
            if (await UserDialogs.Instance.ConfirmAsync(new ConfirmConfig() { Title = AppResources.Confirm, Message = "Please allow Camera permission", OkText = AppResources.Ok, CancelText = AppResources.CancelCaps }))
            {
                androidRetryPermissionCount = 0;
                DependencyService.Get<IConnectAdapter>().StartAppPermissionSettingsInAndroid();
            }
        }

        private async void GotoCancel()
        {
           await _navigationServices.GoBackToRootAsync();
        }

        private async void GotoScanPage()
        {
            await _navigationServices.NavigateAsync("ScanPage");
        }

        private async void GotoLaunchCamera()
        {
            bool _isPermissionNotDetermined = false;
            // Unsubscribing first keeps only one handler per tap. The new handler captures this
            // call's local flag, while an old one would set the flag of an earlier tap.
            MessagingCenter.Unsubscribe<object>(this, "iOScamerapermissionNotdetermined");
            // The flag captures whether the platform reported an undetermined camera permission
            // during the request, and is passed on to the scan page.
            MessagingCenter.Subscribe<object>(this, "iOScamerapermissionNotdetermined", (obj) =>
            {
                _isPermissionNotDetermined = true;
            });


            // The flag is read only after this await. Any not-determined message sent during the
            // request has therefore already set it.
            if (await DependencyService.Get<ICameraPermission>().CameraPermission())
            {
                androidRetryPermissionCount = 0;

                NavigationParameters navigationParameters = new NavigationParameters();
                navigationParameters.Add("permission", _isPermissionNotDetermined);

                await _navigationServices.NavigateAsync("CustomScanPage", navigationParameters);
            }
            else
            {
                // On other platforms a denial has no further effect.
                if (Device.RuntimePlatform == "Android")
                {
                    androidRetryPermissionCount++;
                    // On Android, after three denied attempts the user is offered the settings
                    // screen instead.
                    if (androidRetryPermissionCount >= 3)
                    {
                        StartAppPermissionSettingsInAndroid();
                    }
                }
            }
        }

        /// <summary>
        /// Only an empty or null result acts. Any other value returns without doing anything.
        /// </summary>
        async void NavigateToScanPage(string data)
        {

            // An empty scan result means the scan failed, so the user is asked whether to rescan.
            if (string.IsNullOrEmpty(data))
            {
                if (await UserDialogs.Instance.ConfirmAsync(new ConfirmConfig() { Title = AppResources.UnSuccessScan, Message = AppResources.RetryScan, OkText = AppResources.Ok, CancelText = AppResources.Cancel }))
                {
                    // A rescan opens CustomScanPage without the "permission" parameter.
                    await _navigationServices.NavigateAsync("CustomScanPage");
                }
            }

        }
        #region NavigationAware interface methods

        public void Destroy()
        {
            MessagingCenter.Unsubscribe<object>(this, "CameraPermissionAllowed");
            MessagingCenter.Unsubscribe<object>(this, "CameraPermissionDenied");
            // This also removes the handler added by GotoLaunchCamera, which otherwise stays after
            // the tap.
            MessagingCenter.Unsubscribe<object>(this, "iOScamerapermissionNotdetermined");
        }

        public void OnNavigatedFrom(INavigationParameters parameters)
        {


        }
        public void OnNavigatedTo(INavigationParameters parameters)
        {
            try
            {
                // Parameter errors here are swallowed so returning to the page never fails.
                if (parameters.ContainsKey(Constants.KeyScanPagebackNavigation))
                {
                    // The value is turned into text with ToString, so only an empty text reaches
                    // the rescan prompt.
                    NavigateToScanPage(parameters[Constants.KeyScanPagebackNavigation].ToString());
                }
            }
            catch(Exception)
            {
                
            }
        }

        #endregion
    }
}
