/*
 * Serves a test screen with two separate paths. A command runs a firmware check for a fixed sample
 * device and opens FirmwareUpdatePopupPage when firmware is offered. A timer sends a rising
 * percentage over MessagingCenter under "ProgressBarUpdate". Initialize sets the timer's interval
 * and handler but does not start it.
 */
using Acr.UserDialogs;
using Prism.Commands;
using Prism.Mvvm;
using Prism.Navigation;
using SmartAC.common;
using SmartAC.Helper;
using SmartAC.Interfaces.LoggingService;
using SmartAC.Models.ACServices;
using SmartAC.Net;
using SmartAC.Resx;
using SmartAC.Services.ACServices;
using SmartAC.Services.LoggerServices;
using SmartAC.Services.UserServices;
using SmartAC.ViewModels;
using System;
using System.Timers;
using System.Windows.Input;
using Xamarin.Forms;

namespace SmartAC.ViewModels
{
    public class TestPageViewModel : BindableBase, IInitialize, INavigatedAware
    {
        private INavigationService _navigationServices;
        public ICommand CommandClicked { get; set; }

        private bool _isEnabled = true;
        public bool IsEnabled
        {
            get
            {
                return _isEnabled;
            }
            set
            {
                _isEnabled = value;
                RaisePropertyChanged("IsEnabled");
            }
        }

        private bool _isBusy;
        public bool IsBusy
        {
            get
            {
                return _isBusy;
            }
            set
            {
                _isBusy = value;
                RaisePropertyChanged("IsBusy");
            }
        }

        /// <summary>
        /// This is a System.Timers timer, so Elapsed is raised on a thread-pool thread and the
        /// progress message is sent off the UI thread.
        /// </summary>
        public Timer WaitInternetTimer = new Timer();



        public TestPageViewModel(INavigationService navigationService)
        {
            _navigationServices = navigationService;
            CommandClicked = new DelegateCommand(() => CommandClickedAction());
        }

        /// <summary>
        /// async void, so every exception is swallowed by the empty catch. IsEnabled and IsBusy are
        /// set for the duration of the check and restored afterwards.
        /// </summary>
        private async void CommandClickedAction()
        {
            try
            {
                IsEnabled = false;
                IsBusy = true;
                ACDeviceServices acDeviceServices = new ACDeviceServices();

                // A hard-coded device id, firmware code and firmware version stand in for the
                // current AC state sent to the check.
                CurrentACStateModel.CurrentAcInformation currentACInformation = new CurrentACStateModel.CurrentAcInformation
                {
                    ACDeviceUniqueId = "f1dc83cb-5e5c-40df-ab24-3338de8faa14",
                    
                    FirmwareCode = "0001",
                    FirmwareVersion = "0.1.00"
                };

                // The loading dialog is disposed when the using block exits, whether the check
                // returns or throws.
                using (UserDialogs.Instance.Loading(AppResources.LoadingACConfiguration))
                {
                    FirmwareResponse fwResponse = await acDeviceServices.CheckandUpdateACFirmware(currentACInformation);
                    if (fwResponse.IsSuccess)
                    {
                        // The popup opens only when firmware is returned and OTA updates are not
                        // set to run from the Wi-Fi adapter settings screen.
                        if (fwResponse.Firmware != null && !Constants.OtaUpdateInWifiAdapterSettingScreen)
                        {
                            await _navigationServices.NavigateAsync("FirmwareUpdatePopupPage");
                        }
                    }
                }

            }
            catch (Exception)
            {
            }
            finally
            {
                IsEnabled = true;
                IsBusy = false;
            }
        }

        public void Initialize(INavigationParameters parameters)
        {
            
            // The interval is in milliseconds: one tick every three seconds.
            WaitInternetTimer.Interval = 3000;
            WaitInternetTimer.Elapsed += new ElapsedEventHandler(WaitInternetTimer_Elapsed);
        }

        int count;

        private void WaitInternetTimer_Elapsed(object sender, ElapsedEventArgs e)
        {
            ProvisioningProgressBar provisioningprogress = new ProvisioningProgressBar();
            // count grows by 10 per tick and is never reset. The tenth tick sends 100 without
            // closing, and the eleventh sends 110 with IsClose true; every later tick also sends
            // IsClose true.
            count = count + 10;
            provisioningprogress.Percentage = count;
            provisioningprogress.DisplayText = "Please wait..";
            if (count > 100)
            {
                provisioningprogress.IsClose = true;

            }
            // A new ProvisioningProgressBar is sent on every tick, so listeners get a fresh object
            // each time.
            MessagingCenter.Send<TestPageViewModel, ProvisioningProgressBar>(this, "ProgressBarUpdate", provisioningprogress);


        }

        public void OnNavigatedFrom(INavigationParameters parameters)
        {
            
        }

        public void OnNavigatedTo(INavigationParameters parameters)
        {
            
        }

    }
}
