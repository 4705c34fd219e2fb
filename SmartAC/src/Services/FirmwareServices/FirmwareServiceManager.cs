/*
 * Asks the backend whether a unit's adapter has newer firmware. When it does, it copies the
 * download details onto the unit's information object and then either opens the update popup or
 * broadcasts a "NewFirmwareAvailable" message. The popup is used only when the in-settings update
 * setting is off and either this version's key is missing from the app's persisted properties or
 * the version matches a limit entry. In every other case the message is sent. Callers share one
 * instance through Instance.
 */
using Prism.Navigation;
using Rg.Plugins.Popup.Services;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Xamarin.Forms;
using SmartAC.common;
using SmartAC.Helper;
using SmartAC.Models.ACServices;
using SmartAC.Services.ACServices;
using SmartAC.Resx;
using static SmartAC.Models.ACServices.CurrentACStateModel;
using SmartAC.Views;
using SmartAC.ViewModels;
using Prism;
using Prism.Common;
using Plugin.Connectivity;

namespace SmartAC.Services.FirmwareServices
{
    class FirmwareServiceManager
    {
        /// <summary>
        /// Created lazily by Instance on first read.
        /// </summary>
        private static FirmwareServiceManager instance = null;
        /// <summary>
        /// Set before the backend request and cleared in the finally block by the call that set it,
        /// on every exit path, including early returns.
        /// </summary>
        bool isLoading;

        public FirmwareServiceManager()
        {
            
        }
        /// <summary>
        /// Used when the unit reports no firmware code, so the request and the popup key always
        /// carry a code.
        /// </summary>
        const string DEFAULT_FIRMWARE_CODE = "0000";
        /// <summary>
        /// Maps a firmware code to the exact version string that forces the popup even when the
        /// popup key already exists.
        /// </summary>
        private static readonly Dictionary<string, string> FirmwareLimitDict = new Dictionary<string, string>()
        {
            { "0000","4.0.00"},
            { "0001","2.0.00"},
            { "0002","2.0.00"}
        };

        public static FirmwareServiceManager Instance
        {
            get
            {
                if (instance == null)
                {
                    instance = new FirmwareServiceManager();
                }
                return instance;
            }
        }

       
        /// <summary>
        /// Returns without doing anything when an update popup is already on the popup stack, when
        /// isLoading is set, or when acInfo is null. Nothing changes on acInfo unless the request
        /// succeeds and returns firmware details.
        /// </summary>
        public async Task CheckFirmwareLatestVersionAsync(INavigationService navigationService, INavigation navigation, CurrentAcInformation acInfo)
        {
            bool ownsLoading = false;
            try
            {
                // Copies the stack with ToList before searching it, so a second popup for the same
                // update is not opened.
                if (PopupNavigation.Instance.PopupStack.ToList().Any(p => p is FirmwareUpdatePopupPage))
                {
                    return;
                }
               
                if (!isLoading)
                {
                    isLoading = true;
                    ownsLoading = true;
                    if (acInfo != null)
                    {
                        ACDeviceServices aCDeviceServices = new ACDeviceServices();
                        // Writes the default back onto acInfo, so the caller's object keeps "0000"
                        // after this call.
                        acInfo.FirmwareCode = acInfo.FirmwareCode ?? DEFAULT_FIRMWARE_CODE;
                        var latestACFirmwareInfo = await aCDeviceServices.CheckandUpdateACFirmware(acInfo);
                        if (latestACFirmwareInfo.IsSuccess && latestACFirmwareInfo.Firmware != null)
                        {
                           
                            acInfo.URL = latestACFirmwareInfo.Firmware.URL;
                            acInfo.File = latestACFirmwareInfo.Firmware.FileName;
                            // Marks acInfo as having an upgrade pending; these fields travel with
                            // acInfo into the popup or the message.
                            acInfo.FirmwareUpgradeStatus = "1";
                            acInfo.NewFirmwareVersion = latestACFirmwareInfo.Firmware.Version;
                            if (!Constants.OtaUpdateInWifiAdapterSettingScreen)
                            {
                                // Key example: unit "AB12", code "0001", version "2.0.00" gives
                                // "FW_AB12_0001_2.0.00". This method only reads the key and never
                                // stores it.
                                var uniqueFirmwareId = $"FW_{acInfo.ACDeviceUniqueId}_{acInfo.FirmwareCode}_{acInfo.NewFirmwareVersion}";
                                Application.Current.Properties.TryGetValue(uniqueFirmwareId, out var hasPopupShown);
                                // The popup opens when the key is absent, or when the code/version
                                // pair matches FirmwareLimitDict even though the key exists.
                                if (hasPopupShown == null || IsNewFirmwareLimitVersion(acInfo))
                                {
                                    // A navigation object with an empty stack means there is no
                                    // page to navigate from, so the method leaves without a popup
                                    // or a message.
                                    if (navigation != null && navigation.NavigationStack.Count == 0)
                                        return;

                                    NavigationParameters navigationParams = new NavigationParameters();
                                    navigationParams.Add("FirmwareUpdatePopupPage", acInfo);
                                    await navigationService.NavigateAsync(nameof(FirmwareUpdatePopupPage), navigationParams);
                                }
                                else
                                    Xamarin.Forms.MessagingCenter.Send(this, "NewFirmwareAvailable", acInfo);
                            }
                            else
                            {
                                // When updates are handled in the adapter settings screen,
                                // listeners are only told that firmware is available.
                                Xamarin.Forms.MessagingCenter.Send(this, "NewFirmwareAvailable", acInfo);
                            }
                        }
                    }
                }
                
              
            }
            catch (Exception ex)
            {
                // Exceptions with an empty message are swallowed.
                if (!string.IsNullOrEmpty(ex.Message))
                {
                    // Only the first token-expired failure shows the alert and reopens login.
                    // Later ones are dropped because App.IsTokenExpired is already set.
                    if (ex.Message.Contains(AppResources.TokenExpired) && !App.IsTokenExpired)
                    {
                        BasePageModel.ShowAlert(ex.Message);
                        App.IsTokenExpired = true;
                        (App.Current as App).InitializeLoginPage();
                    }
                    else if (!ex.Message.Contains(AppResources.TokenExpired))
                    {
                        // Every other error goes to the general handler.
                        Utility.HandleException(ex);
                    }
                }
            }
            finally
            {
                if (ownsLoading)
                    isLoading = false;
            }
        }

        /// <summary>
        /// Matching is an exact string comparison, not a version ordering. Code "0001" with
        /// "2.0.00" returns true, while "0001" with "2.0.01" returns false.
        /// </summary>
        public bool IsNewFirmwareLimitVersion(CurrentAcInformation acInfo)
        {
            bool isVersionLimit = false;
            // A null acInfo or an empty code or version returns false.
            if (acInfo != null && !string.IsNullOrEmpty(acInfo.FirmwareCode) && !string.IsNullOrEmpty(acInfo.NewFirmwareVersion))
                isVersionLimit = FirmwareLimitDict.Any(f => f.Key == acInfo.FirmwareCode && f.Value == acInfo.NewFirmwareVersion);


            return isVersionLimit;
        }
       
    }
}
