/*
 * Provides a variant of the Estia operation settings screen that reads connection state but sends
 * no commands and skips the firmware check. FetchEstiaData checks the selected item and the
 * network, sets the item's connection state from GetACsConnectionStatus and then calls
 * UpdateOperationSettingUI. That method rebuilds zones, temperatures, mode buttons, backgrounds
 * and menus from EstiaOperationItem through EstiaServiceManager, in an order where each step uses
 * the one before.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using SmartAC.Demo;
using Acr.UserDialogs;
using Prism.Navigation;
using SmartAC.common;
using SmartAC.Services.EstiaServices;
using SmartAC.Models.EstiaModels;
using SmartAC.Models.ACServices;
using SmartAC.Helper;
using SmartAC.Resx;
using SmartAC.ViewModels.Estia;
using Xamarin.Forms;

namespace SmartAC.ViewModels
{
    public class DMEstiaOperationSettingsPageViewModel : EstiaOperationSettingsPageViewModel
    {
        public DMEstiaOperationSettingsPageViewModel(INavigationService navigationService) : base(navigationService)
        {
            // The function menu view model is built here with false as its second argument,
            // replacing whatever the base constructor set.
            EstiaFunctionMenuVM = new EstiaFunctionMenuViewModel(this, false);
        }

        protected override async Task<bool> GetACsConnectionStatus()
        {
            // Checks every device ID in the Estia group. A null, failed or empty response counts
            // as offline, and any state other than "Connected" makes the result false.
            var acState = await HomeDataFactory.GetDeviceState(EstiaOperationItem.GroupDeviceUniqueIds);
            
            bool isAllOnline = true;
            if (acState != null && acState.IsSuccess && acState.ResObj != null && acState.ResObj.Length > 0)
            {
                for (var i = 0; i < acState.ResObj.Length; i++)
                {
                    var connectionState = acState.ResObj[i].ConnectionState;
                    if (connectionState != "Connected")
                    {
                        isAllOnline = false; 
                    }
                }
            }
            else
            {
                // in case return null from servie
                isAllOnline = false;
            }
            
            return isAllOnline;
        }


        protected override async Task FetchEstiaData()
        {
            try
            {
                if (EstiaOperationItem == null)
                {
                    return;
                }
                
                // Group-all items are not fetched here, so their connection state and UI are left
                // as they are.
                if (EstiaOperationItem.IsGroupAll)
                {
                    return;
                }
                
                if (!Utility.IsNetworkAvilable())
                {
                    // Display an alert msg
                    Utility.ShowAlertMessageAysnc(AppResources.Alert, AppResources.DeviceisofflinePleasecheckinternetconnectivity);
                    return;
                }

                UserDialogs.Instance.ShowLoading(AppResources.LoadingDots);

                if (await GetACsConnectionStatus())
                {
                    // The result is stored on the item, and UpdateOperationSettingUI reads it to
                    // show or hide the offline view.
                    EstiaOperationItem.AcDeviceState = AcDeviceState.Connected;
                }
                else
                {
                    EstiaOperationItem.AcDeviceState = AcDeviceState.Disconnected;
                }

                UpdateOperationSettingUI();
            }
            catch (Exception ex)
            {
                if (!string.IsNullOrEmpty(ex.Message))
                {
                    // The token-expired alert and the redirect to login happen only once, guarded
                    // by App.IsTokenExpired. Other errors with a message show the retry alert and
                    // are logged.
                    if (ex.Message.Contains(AppResources.TokenExpired) && !App.IsTokenExpired)
                    {
                        BasePageModel.ShowAlert(ex.Message);
                        App.IsTokenExpired = true;
                        (Application.Current as App).InitializeLoginPage();
                    }
                    else if (!ex.Message.Contains(AppResources.TokenExpired))
                    {
                        ShowRetryAlert();
                        Utility.HandleExceptionWithoutAlert(ex);
                    }
                }
            }
            finally
            {
                UserDialogs.Instance.HideLoading();
            }
        }
        
        /// <summary>
        /// Empty override, so commands built by the base class are never sent from this view model.
        /// </summary>
        protected override void SendCommand(List<string> targetIDs, EstiaCmdPayload payload)
        {
        }
        
        protected override void CheckFirmwareUpdate()
        {
        }
        
        // update UI zones after processing data
        public override void UpdateOperationSettingUI()
        {
            // Any state other than Connected, including Disconnected set by FetchEstiaData, shows
            // the offline view.
            if (EstiaOperationItem.AcDeviceState != AcDeviceState.Connected)
            {
                IsOfflineVisible = true;
            }
            else
            {
                IsOfflineVisible = false;
            }
            
            EstiaZones = EstiaServiceManager.Instance.CreateEstiaZones(EstiaOperationItem, true);
            
            SchedulerSwitchOnOff = EstiaServiceManager.Instance.SetSchedulerOnOffIcon(EstiaOperationItem);
            
            // icons update
            IndoorTemp = EstiaOperationItem.GetIndoorOrWaterTemp();
            
            EstiaSensorTemp = EstiaOperationItem.GetTHOSensorTemp();
            
            // Order matters here. The temperature list and the mode buttons are built from the
            // zones created above, and both background values come from those mode buttons.
            EstiaTempListVM = new EstiaTempListViewModel(EstiaZones, EstiaOperationItem, this, false);
            
            EstiaModeButtons = EstiaServiceManager.Instance.GetActiveZoneModelModes(EstiaZones);
            
            BackgroundImage = EstiaServiceManager.Instance.GetActiveModeBackgroundImage(EstiaModeButtons);
            BackgroundColor = EstiaServiceManager.Instance.GetActiveModeBackgroundColor(EstiaModeButtons);
            
            EstiaModeMenuVM.ModeMenuStatus = EstiaServiceManager.Instance.GetModeMenu(EstiaOperationItem);
            EstiaFunctionMenuVM.FunctionMenuStatus = EstiaServiceManager.Instance.GetFunctionMenu(EstiaOperationItem);

            // The overflow toolbar icon is hidden for the all-Estia entry and shown for single
            // units.
            if (EstiaOperationItem.GroupOrEstiaName == Constants.ALL_ESTIA)
            {
                WifiAdapterToolbarIcon = string.Empty;
            }
            else
            {
                WifiAdapterToolbarIcon = "more_vert_new";
            }
        }
    }
}
