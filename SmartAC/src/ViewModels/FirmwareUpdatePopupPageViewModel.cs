/*
 * Backs a firmware-update prompt that is opened with a CurrentAcInformation under the
 * "FirmwareUpdatePopupPage" parameter. Initialize stores that object and uses it to decide whether
 * the checkbox shows. Ticking the checkbox records a true flag in Application.Current.Properties
 * under a key built from the device and firmware data, and unticking removes the flag. OK goes
 * back with the same object under "FirmwareUpdatePopupResult" and Cancel goes back with null
 * there. Initialize must run before the checkbox is set, because the key is built from acInfo.
 */
using Prism;
using Prism.Mvvm;
using SmartAC.Helper;
using static SmartAC.Models.ACServices.CurrentACStateModel;
using SmartAC.Services.FirmwareServices;
using System;
using Prism.Common;
using Prism.Navigation;
using Xamarin.Forms;



namespace SmartAC.ViewModels
{
    public class FirmwareUpdatePopupPageViewModel : BindableBase, IInitialize
    {

        CurrentAcInformation acInfo;

        private INavigationService _navigationService { get; }

        public Prism.Commands.DelegateCommand NavigateCancelBtnCommand { get; }
        public Prism.Commands.DelegateCommand NavigateOkBtnCommand { get; }


        bool _isCheckboxChecked;

        /// <summary>
        /// Starts true, so the checkbox shows until Initialize finds otherwise.
        /// </summary>
        private bool _isCheckboxVisible = true;

        public bool IsCheckboxChecked
        {
            get
            {
                return _isCheckboxChecked;
            }
            set
            {
                // The key joins device id, firmware code and new version, so a choice is stored
                // per device and per offered version; for id "A1", code "X" and version "2.0" it
                // is "FW_A1_X_2.0".
                String unique_key_for_FW = "FW_"
                                            + acInfo.ACDeviceUniqueId + "_"
                                            + acInfo.FirmwareCode + "_"
                                            + acInfo.NewFirmwareVersion;

                // Properties is a dictionary whose Add throws on an existing key, so the old entry
                // is removed first; after this block the key exists only while the value is true.
                if (Application.Current.Properties.ContainsKey(unique_key_for_FW))
                {
                    Application.Current.Properties.Remove(unique_key_for_FW);
                }
                if (value == true)
                {
                    Application.Current.Properties.Add(unique_key_for_FW, true);
                }

                SetProperty(ref _isCheckboxChecked, value);
            }
        }

        public bool IsCheckboxVisible
        {
            get
            {
                return _isCheckboxVisible;
            }
            set
            {
                _isCheckboxVisible = value;
                RaisePropertyChanged("IsCheckboxVisible");
            }
        }

        public FirmwareUpdatePopupPageViewModel(INavigationService navigationService)
        {
            _navigationService = navigationService;
            NavigateCancelBtnCommand = new Prism.Commands.DelegateCommand(OnNavigateCancelBtnCommandExecuted);

            NavigateOkBtnCommand = new Prism.Commands.DelegateCommand(OnNavigateOkBtnCommandExecuted);
        }

        private async void OnNavigateOkBtnCommandExecuted()
        {
            var parameters = new NavigationParameters();

            parameters.Add("FirmwareUpdatePopupResult", this.acInfo);

            await _navigationService?.GoBackAsync(parameters);
        }

        private async void OnNavigateCancelBtnCommandExecuted()
        {
            var parameters = new NavigationParameters();

            // Cancel sends null under the same key as OK, so the previous page tells the two apart
            // with a null check.
            parameters.Add("FirmwareUpdatePopupResult", null);

            await _navigationService?.GoBackAsync(parameters);
        }




        public void Initialize(INavigationParameters parameters)
        {
            try
            {
                if (parameters != null)
                {
                    if (parameters.ContainsKey("FirmwareUpdatePopupPage"))
                    {
                        this.acInfo = parameters["FirmwareUpdatePopupPage"] as CurrentAcInformation;

                        // The checkbox is hidden when IsNewFirmwareLimitVersion returns true for
                        // this device data; if anything here throws, IsCheckboxVisible keeps its
                        // last value and the exception is logged without an alert.
                        IsCheckboxVisible = !FirmwareServiceManager.Instance.IsNewFirmwareLimitVersion(acInfo);
                    }
                }
            }
            catch (Exception ex)
            {
                Utility.HandleExceptionWithoutAlert(ex);
            }
        }

    }
}
