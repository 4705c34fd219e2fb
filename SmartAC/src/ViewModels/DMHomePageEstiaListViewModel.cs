/*
 * Runs the Estia list on a home page variant where commands change only the in-memory item state,
 * and adding, renaming or deleting a unit only shows a demo alert. Refresh checks that the cloud
 * can be reached, reloads the consumer's Estia mapping and passes it to the inherited UI update.
 * GetAcDevicesState queries the connection state for a batch of items and picks an offline, lock
 * or error icon for each item and for the all-units row. Both paths mark items busy first. Context
 * menus open the operation settings page or a sensor-information page through the Prism navigation
 * service.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using Acr.UserDialogs;
using Prism.Navigation;
using SmartAC.common;
using SmartAC.Demo;
using SmartAC.Helper;
using SmartAC.Interfaces.LoggingService;
using SmartAC.Models.ACServices;
using SmartAC.Models.EstiaModels;
using SmartAC.Resx;
using SmartAC.Views;
using Rg.Plugins.Popup.Extensions;
using Xamarin.Forms;

namespace SmartAC.ViewModels
{
    /// <summary>
    /// Overrides the base list view model's command, refresh, state and menu hooks. Every override
    /// works on the EstiaListItems collection inherited from the base class.
    /// </summary>
    public class DMHomePageEstiaListViewModel : HomePageEstiaListViewModel
    {
        #region Fields
        /// <summary>
        /// Kept so that a refresh can hand control back to the home page view model when the user
        /// has moved off the Estia tab.
        /// </summary>
        DMHomePageViewModel _homePageViewModel;
        #endregion


        #region Constructor
        /// <summary>
        /// The same home page view model goes to the base class and into the local field.
        /// </summary>
        public DMHomePageEstiaListViewModel(INavigationService navigationService, DMHomePageViewModel homePageViewModel) : base(navigationService, homePageViewModel)
        {
            _homePageViewModel = homePageViewModel;
            // Replaces whatever add command the base constructor set, so tapping add never starts
            // device registration here.
            AddAcCommand = new Command<EstiaListItemModel>((param) =>
            {
                BasePageModel.ShowAlert(AppResources.DemoAlertError);
                return;
            });

        }
        #endregion

        #region Method
        /// <summary>
        /// Applies the payload to each listed item whose DeviceUniqueId is in targetIDs, and sends
        /// nothing out. Items not named in targetIDs are left as they are. An empty targetIDs
        /// changes nothing.
        /// </summary>
        protected override Task SendCommand(List<string> targetIDs, EstiaCmdPayload payload)
        {
            foreach (var item in EstiaListItems)
            {
                if (targetIDs.Contains(item.DeviceUniqueId))
                {
                    // A field equal to "ff" is skipped and keeps the item's current value. A real
                    // zone value is written to both Zone1 and Zone2, because the payload carries
                    // one shared on/off for the two zones.
                    if (payload.Zone1_2_OnOff != "ff")
                    {
                        item.EstiaState.Zone1_OnOff = payload.Zone1_2_OnOff;
                        item.EstiaState.Zone2_OnOff = payload.Zone1_2_OnOff;
                    }
                    if (payload.DHW_OnOff != "ff")
                    {
                        item.EstiaState.DHW_OnOff = payload.DHW_OnOff;
                    }

                    // Rebuilds the item's state hex string from the edited EstiaState fields, so
                    // the string stays in step with the values just set.
                    item.UpdateACStateHexString();
                }
            }
            // Finishes at once, since no work is awaited.
            return Task.CompletedTask;

        }

        //Refresh the ac list and its state
        public async override Task RefreshACList()
        {
            try
            {
                // When the cloud cannot be reached, nothing is marked busy and the offline retry
                // alert is shown instead.
                if (await HomeDataFactory.IsCloudReachable())
                {
                    //setting all Estia as busy
                    if (EstiaListItems != null)
                    {
                        // Every current item is flagged busy before the mapping request. This
                        // method never clears the flag itself, so clearing depends on the UI
                        // update or on a later state query.
                        foreach (EstiaListItemModel item in EstiaListItems)
                        {
                            item.IsBusy = true;
                        }
                    }

                    // The tab is checked only after the mapping comes back, so a tab switch made
                    // while the request was pending is still noticed.
                    EstiaResponse response = await HomeDataFactory.GetConsumerEstiaMapping();
                    if (SelectedACTypeTab != ACTypeTabEnum.ESTIA)
                    {
                        // Delegates to the home page view model's refresh and leaves without using
                        // the Estia response. The finally block still stamps lastRefreshACTime.
                        _homePageViewModel.RefreshACList();
                        return;
                    }

                    if (response.IsSuccess)
                    {
                        // A successful response with a null or empty ResObj skips the UI update
                        // but still makes the list visible below.
                        if (response?.IsSuccess == true && response?.ResObj != null && response?.ResObj?.Count > 0)
                        {
                            // Takes the time zone from the first mapping entry only, and only when
                            // no time zone name has been stored yet, so later refreshes never
                            // overwrite it.
                            if (!string.IsNullOrEmpty(response?.ResObj[0]?.TimeZone) && string.IsNullOrEmpty(Constants.timeZoneName))
                            {
                                Constants.timeZoneName = response?.ResObj[0]?.TimeZone;
                            }

                            if (EstiaListItems != null)
                            {
                                // Rebuilds the collection without duplicate entries as judged by
                                // the model's equality. Assigning a new collection replaces the
                                // one the view was bound to.
                                ObservableCollection<EstiaListItemModel> filterList = new ObservableCollection<EstiaListItemModel>(EstiaListItems.Distinct());
                                EstiaListItems = filterList;
                            }
                            // isSendCommand is false because this is a plain reload rather than
                            // the result of a user command.
                            await UpdateHomepageEstiaUI(response, isSendCommand: false);
                        }
                        // Set for any successful response, including one with no entries.
                        IsListVisible = true;
                    }
                    else
                    {
                        // The server message is logged only when present. The retry alert is shown
                        // either way.
                        if (!string.IsNullOrEmpty(response?.Message))
                        {
                            HomePageListViewBasedViewModel.logger.LogEvent(EventLevel.Exception, response.Message, null);
                        }
                        ShowRetryAlert();
                    }
                }
                else
                {
                    // Uses the connectivity wording rather than the generic retry alert used for a
                    // failed response.
                    ShowRetryAlert(AppResources.Alert, AppResources.DeviceisofflinePleasecheckinternetconnectivity);
                }
            }
            catch (Exception ex)
            {
                // Outcomes depend on the message text. A token-expired message shows an alert,
                // sets App.IsTokenExpired and reinitialises the login page, and App.IsTokenExpired
                // lets this happen only once. A token-expired message that comes again after the
                // flag is set shows nothing. Any other non-empty message offers a retry. An
                // exception with an empty message is swallowed.
                if (!string.IsNullOrEmpty(ex.Message))
                {
                    if (ex.Message.Contains(AppResources.TokenExpired) && !App.IsTokenExpired)
                    {
                        BasePageModel.ShowAlert(ex.Message);
                        App.IsTokenExpired = true;
                        (Application.Current as App).InitializeLoginPage();
                    }
                    else if (!ex.Message.Contains(AppResources.TokenExpired))
                    {
                        ShowRetryAlert();
                    }
                }
            }
            finally
            {
                // Runs on every exit: success, early return on tab change, failure alert or
                // exception.
                lastRefreshACTime = DateTime.Now;
            }
        }


        /// <summary>
        /// Marks the given items busy, asks the service for the state of their unique device ids,
        /// and then sets each item's icon, AcDeviceState and ZonePowerStatus. The finally block
        /// clears busy on every given item, even when the query or the icon logic throws.
        /// </summary>
        protected async override Task GetAcDevicesState(List<EstiaListItemModel> estiaList)
        {
            try
            {
                int acOfflineCount = 0;
                int acProhibitCount = 0;
                // Empty ids are left out and repeated ids are collapsed, so several zone rows of
                // one unit make a single request entry. For example, rows with ids A, A and B give
                // a count of 2.
                List<string> acIds = new List<string>();
                estiaList.ForEach(ac =>
                {
                    ac.IsBusy = true;
                    if (!string.IsNullOrEmpty(ac.DeviceUniqueId) && !acIds.Contains(ac.DeviceUniqueId))
                    {
                        acIds.Add(ac.DeviceUniqueId);
                    }
                });
                // When the response is missing, failed or empty, no item is updated and the
                // offline counters stay 0.
                ACStateModel res = await HomeDataFactory.GetDeviceState(acIds);

                if (res != null && res.IsSuccess && res.ResObj != null && res.ResObj.Length > 0)
                {
                    estiaList.ForEach(ac =>
                    {
                        // The all-units row has no state of its own here. It is handled after the
                        // loop from the counters.
                        if (ac.IsGroupAll != true)
                        {
                            // Match is by substring: the first state entry whose DeviceId contains
                            // the item's id wins. No match leads to the error branch below.
                            Resobj acState = Array.Find(res.ResObj, el => (!string.IsNullOrEmpty(el?.DeviceId) && !string.IsNullOrEmpty(ac?.DeviceUniqueId) && el.DeviceId.Contains(ac?.DeviceUniqueId)));

                            if (!string.IsNullOrEmpty(acState?.DeviceId))
                            {
                                // Any state text other than exactly "Connected" counts as offline.
                                if (acState.ConnectionState != "Connected")
                                {
                                    // Only group header rows are counted, so each unit counts once
                                    // however many zone rows it has. The check against IsGroupAll
                                    // always holds inside this loop.
                                    if (ac.IsGroupHeader && ac.IsGroupAll != true)
                                    {
                                        acOfflineCount++;
                                        if (ac.IsProhibitOnOff == true)
                                        {
                                            acProhibitCount++;
                                        }
                                    }

                                    // A header row gets the plain offline icon, or the lock
                                    // variant when on/off is prohibited.
                                    if (ac.IsGroupHeader)
                                    {
                                        if (ac.IsProhibitOnOff == true)
                                        {
                                            ac.PowerOnOffImg = "wifi_off_40_24_lock";
                                        }
                                        else
                                        {
                                            ac.PowerOnOffImg = "wifi_off_40_24";
                                        }
                                    }

                                    else
                                    {
                                        // Zone rows choose an icon by zone type. DHW rows and rows
                                        // that fail IsZone1And2Valid get the plain or lock icon.
                                        // When both zones are valid, the icon carries a link
                                        // number that marks which zone the row belongs to.
                                        if (ac.ZoneType == Constants.ESTIA_ZONE.DHW)
                                        {
                                            if (ac.IsProhibitOnOff == true)
                                            {
                                                ac.PowerOnOffImg = "wifi_off_40_24_lock";
                                            }
                                            else
                                            {
                                                ac.PowerOnOffImg = "wifi_off_40_24";
                                            }
                                        }
                                        else if(ac.IsZone1And2Valid())
                                        {
                                            if (ac.ZoneType == Constants.ESTIA_ZONE.ZONE_1)
                                            {
                                                if (ac.IsProhibitOnOff == true)
                                                {
                                                    ac.PowerOnOffImg = "wifi_off_40_24_link_1_lock";
                                                }
                                                else
                                                {
                                                    ac.PowerOnOffImg = "wifi_off_40_24_link_1";
                                                }
                                            }
                                            else if (ac.ZoneType == Constants.ESTIA_ZONE.ZONE_2)
                                            {
                                                if (ac.IsProhibitOnOff == true)
                                                {
                                                    ac.PowerOnOffImg = "wifi_off_40_24_link_2_lock";
                                                }
                                                else
                                                {
                                                    ac.PowerOnOffImg = "wifi_off_40_24_link_2";
                                                }
                                            }
                                            else
                                            {
                                                // A zone type other than 1 or 2 with both zones
                                                // valid gets the plain icon, even when on/off is
                                                // prohibited.
                                                ac.PowerOnOffImg = "wifi_off_40_24";
                                            }
                                        }
                                        else
                                        {
                                            if (ac.IsProhibitOnOff == true)
                                            {
                                                ac.PowerOnOffImg = "wifi_off_40_24_lock";
                                            }
                                            else
                                            {
                                                ac.PowerOnOffImg = "wifi_off_40_24";
                                            }
                                        }
                                    }

                                    // Offline rows of every kind end with Disconnected status and
                                    // the OFFLINE zone power status.
                                    ac.AcDeviceState = AcDeviceState.Disconnected;
                                    ac.ZonePowerStatus = Constants.ESTIA_ZONE_POWER_STATUS.OFFLINE;
                                }
                                else
                                {
                                    // Only the status changes for a connected row. Its icon and
                                    // ZonePowerStatus stay as set elsewhere.
                                    ac.AcDeviceState = AcDeviceState.Connected;
                                }
                            }
                            else
                            {
                                // Reached when no state entry matched the item's id.
                                ac.PowerOnOffImg = "error_24_new";
                                ac.AcDeviceState = AcDeviceState.Invalid;
                                ac.ZonePowerStatus = Constants.ESTIA_ZONE_POWER_STATUS.ERROR;
                            }
                        }
                    });
                }

                // Offline headers are compared against unique ids. For example, two ids with two
                // offline headers give the offline icon to the all-units row. With no ids at all,
                // 0 >= 0 also holds, so the row gets the plain offline icon. The row is looked up
                // in EstiaListItems, not in the list passed in.
                if (acOfflineCount >= acIds.Count)
                {
                    EstiaListItemModel acGroupAll = EstiaListItems.Where((ac) => (ac.IsGroupAll == true)).FirstOrDefault();
                    // The lock icon needs at least one id and every counted unit prohibited. For
                    // example, with 2 ids and 1 prohibited unit the plain icon is used.
                    if (acIds.Count > 0 && acProhibitCount >= acIds.Count)
                    {
                        acGroupAll.PowerOnOffImg = "wifi_off_40_lock";
                    }
                    else
                    {
                        acGroupAll.PowerOnOffImg = "wifi_off_40";
                    }
                    acGroupAll.ZonePowerStatus = Constants.ESTIA_ZONE_POWER_STATUS.OFFLINE;
                }
            }
            catch (Exception ex)
            {
                Utility.HandleExceptionWithoutAlert(ex);

            }
            finally
            {
                // Clears busy only on the items passed in. Items flagged busy by RefreshACList but
                // absent here stay busy.
                estiaList.ForEach(ac =>
                {
                    ac.IsBusy = false;
                });
            }
        }





        /// <summary>
        /// Stores the selected ids in shared Constants fields and opens the operation settings page
        /// with the item. A null item is still passed on to the page.
        /// </summary>
        protected async override Task OpenAcConfigurationPage(EstiaListItemModel param)
        {
            try
            {
                // Checks only the local network, unlike refresh, which asks whether the cloud can
                // be reached.
                if (!HomeDataFactory.IsNetworkAvilable())
                {
                    Utility.ShowAlertMessageAysnc(AppResources.Alert, AppResources.DeviceisofflinePleasecheckinternetconnectivity);
                    return;
                }


                if (param != null)
                {
                    // An empty id leaves the previous selection in place.
                    if (param.DeviceUniqueId != null && param.DeviceUniqueId != "")
                    {
                        Constants.ACtargetID = param.DeviceUniqueId;
                    }
                    if (param.Id != null && param.Id != "")
                    {
                        Constants.ACID = param.Id;
                    }

                    // For a unit header, picks the first valid zone in the order Zone 1, DHW, Zone
                    // 2 before opening the page. When none is valid, the existing ZoneType is
                    // kept.
                    if (param.IsGroupHeader && param.IsGroupAll != true)
                    {
                        if (param.IsZone1Valid)
                        {
                            param.ZoneType = Constants.ESTIA_ZONE.ZONE_1;
                        }
                        else if(param.IsDHWValid)
                        {
                            param.ZoneType = Constants.ESTIA_ZONE.DHW;
                        }
                        else if(param.IsZone2Valid)
                        {
                            param.ZoneType = Constants.ESTIA_ZONE.ZONE_2;
                        }
                    }
                }

                // The page reads the item under the key "SelectedEstiaItemListView".
                var navigationParams = new NavigationParameters();
                navigationParams.Add("SelectedEstiaItemListView", param);
                await _navigationService.NavigateAsync("DMEstiaOperationSettingsPage", navigationParams);

            }
            catch (Exception ex)
            {
                Utility.HandleExceptionWithoutAlert(ex);

            }

        }

        /// <summary>
        /// Shows the all-units menu only while the home screen is active, and then acts on the
        /// option chosen. Cancelling or dismissing matches no branch and does nothing.
        /// </summary>
        protected async override Task DisplayContextMenuForAllGroup(EstiaListItemModel param)
        {
            try
            {
                if (!HomePageViewModel._isHomeScreenActive)
                {
                    return;
                }

                string actionSheetSelection;

                // The Android and other calls differ only in which of the leading positional
                // arguments carries the cancel text. The option buttons are the same in both.
                if (Device.RuntimePlatform.Equals("Android"))
                {
                    actionSheetSelection = await UserDialogs.Instance.ActionSheetAsync("\"" + param.ItemName + "\" " + AppResources.details, String.Empty, AppResources.Cancel, null, AppResources.OperationSettingsMenuOption, AppResources.EstiaSensorInformation, AppResources.DeleteEstiaMenuOption);
                }
                else
                {
                    actionSheetSelection = await UserDialogs.Instance.ActionSheetAsync("\"" + param.ItemName + "\" " + AppResources.details, AppResources.Cancel, null, null, AppResources.OperationSettingsMenuOption, AppResources.EstiaSensorInformation, AppResources.DeleteEstiaMenuOption);
                }
                // Selections are compared with the localised resource strings, so the options and
                // the comparisons must use the same resources.
                if (actionSheetSelection == AppResources.OperationSettingsMenuOption)
                {
                    await OperationSettingsForAll();
                }
                else if (actionSheetSelection == AppResources.EstiaSensorInformation)
                {

                    if (!HomeDataFactory.IsNetworkAvilable())
                    {
                        Utility.ShowAlertMessageAysnc(AppResources.Alert, AppResources.DeviceisofflinePleasecheckinternetconnectivity);
                        return;
                    }
                    NavigationParameters navigationParams = new NavigationParameters();
                    List<EstiaSensorInformationRequest> reqParamList = new List<EstiaSensorInformationRequest>();
                    List<EstiaSensorInfoAttributes> sensorAttrList = new List<EstiaSensorInfoAttributes>();

                    // Builds one sensor attribute and one request for each unit header, in the
                    // same order, so the two lists line up entry by entry when they are combined
                    // into display models. Zone rows and the all-units row are skipped.
                    foreach (EstiaListItemModel ac in EstiaListItems)
                    {
                        if (ac.IsGroupHeader && ac.IsGroupAll != true)
                        {
                           var sensorInfoAttribute = new EstiaSensorInfoAttributes
                            {
                                ACDeviceUniqueId = ac.DeviceUniqueId,
                                RoomWater_temp = ac.EstiaState.RoomWater_temp,
                                TWI_Temp = ac.EstiaState.TWI_Temp,
                                TWO_Temp = ac.EstiaState.TWO_Temp,
                                THO_Temp = ac.EstiaState.THO_Temp,
                                TO_Temp = ac.EstiaState.TO_Temp,
                                TFI_Temp = ac.EstiaState.TFI_Temp

                            };
                            sensorAttrList.Add(sensorInfoAttribute);



                            var requestParam = new EstiaSensorInformationRequest
                            {

                                EstiaName = ac.ItemName,
                                DeviceUniqueId = ac.DeviceUniqueId,
                                IsDisplayEstiaName = true

                            };
                            reqParamList.Add(requestParam);
                        }
                    }

                    // With no unit headers in the list, an alert is shown instead of an empty
                    // page.
                    if (sensorAttrList.Count > 0)
                    {
                        navigationParams.Add("Title", $"{AppResources.AllEstiaSensorInfo}");
                        ObservableCollection<EstiaSensorInfoDisplayModel> estiaListDemo = HomeDataFactory.CreateEstiaSensorInfoDisplayModel(reqParamList, sensorAttrList);
                        navigationParams.Add("EstiaListDemo", estiaListDemo);
                        await _navigationService.NavigateAsync("EstiaSensorInformationPage", navigationParams);
                    }
                    else
                    {
                        BasePageModel.ShowAlert(AppResources.NoEstiaExists);
                    }
                }
                else if (actionSheetSelection == AppResources.DeleteEstiaMenuOption)
                {
                    // Deleting is not offered in demo mode, as for a single unit.
                    BasePageModel.ShowAlert(AppResources.DemoAlertError);
                }
            }
            catch (Exception ex)
            {
                Utility.HandleExceptionWithoutAlert(ex);
            }
        }

        /// <summary>
        /// Single-unit menu. It adds a rename option to the all-units options. Rename and delete
        /// only show the demo alert.
        /// </summary>
        protected async override Task DisplayContextMenuForEstia(EstiaListItemModel param)
        {
            try
            {
                if (!HomePageViewModel._isHomeScreenActive)
                {
                    return;
                }

                string actionSheetSelection;
                if (Device.RuntimePlatform.Equals("Android"))
                {
                    actionSheetSelection = await UserDialogs.Instance.ActionSheetAsync("\"" + param.ItemName + "\" " + AppResources.details, String.Empty, AppResources.Cancel, null, AppResources.OperationSettingsMenuOption, AppResources.EstiaSensorInformation, AppResources.ChangeNameMenuOption, AppResources.DeleteEstiaMenuOption);
                }
                else
                {
                    actionSheetSelection = await UserDialogs.Instance.ActionSheetAsync("\"" + param.ItemName + "\" " + AppResources.details, AppResources.Cancel, null, null, AppResources.OperationSettingsMenuOption, AppResources.EstiaSensorInformation, AppResources.ChangeNameMenuOption, AppResources.DeleteEstiaMenuOption);
                }
                if (actionSheetSelection == AppResources.OperationSettingsMenuOption)
                {
                    // Starts opening the settings page without awaiting it. That method catches
                    // its own exceptions.
                    OpenAcConfigurationPage(param);

                }
                else if (actionSheetSelection == AppResources.ChangeNameMenuOption)
                {
                    BasePageModel.ShowAlert(AppResources.DemoAlertError);
                }
                else if (actionSheetSelection == AppResources.EstiaSensorInformation)
                {

                    if (!HomeDataFactory.IsNetworkAvilable())
                    {
                        Utility.ShowAlertMessageAysnc(AppResources.Alert, AppResources.DeviceisofflinePleasecheckinternetconnectivity);
                        return;
                    }
                    NavigationParameters navigationParams = new NavigationParameters();
                    List<EstiaSensorInfoAttributes> sensorAttrList = new List<EstiaSensorInfoAttributes>();
                    List<EstiaSensorInformationRequest> reqParamList = new List<EstiaSensorInformationRequest>();

                    // The temperatures come from the item's cached EstiaState, so the page shows
                    // the values from the last state update rather than newly fetched ones.
                    var sensorInfoAttribute = new EstiaSensorInfoAttributes
                    {
                        ACDeviceUniqueId = param.DeviceUniqueId,
                        RoomWater_temp = param.EstiaState.RoomWater_temp,
                        TWI_Temp = param.EstiaState.TWI_Temp,
                        TWO_Temp = param.EstiaState.TWO_Temp,
                        THO_Temp = param.EstiaState.THO_Temp,
                        TO_Temp = param.EstiaState.TO_Temp,
                        TFI_Temp = param.EstiaState.TFI_Temp

                    };
                    sensorAttrList.Add(sensorInfoAttribute);

                    // IsDisplayEstiaName is false here, while the all-units path sets it true for
                    // each unit.
                    var requestParam = new EstiaSensorInformationRequest
                    {

                        EstiaName = param.ItemName,
                        DeviceUniqueId = param.DeviceUniqueId,
                        IsDisplayEstiaName = false

                    };
                    reqParamList.Add(requestParam);
                    if (sensorAttrList.Count > 0)
                    {
                        // The title is the unit name followed by " Temp.", while the all-units
                        // page uses a localised title.
                        navigationParams.Add("Title", $"{param.ItemName} Temp.");
                        ObservableCollection<EstiaSensorInfoDisplayModel> estiaListDemo = HomeDataFactory.CreateEstiaSensorInfoDisplayModel(reqParamList, sensorAttrList);
                        navigationParams.Add("EstiaListDemo", estiaListDemo);
                        await _navigationService.NavigateAsync("EstiaSensorInformationPage", navigationParams);
                    }
                    else
                    {
                        BasePageModel.ShowAlert(AppResources.NoEstiaExists);
                    }
                }
                else if (actionSheetSelection == AppResources.DeleteEstiaMenuOption)
                {
                    BasePageModel.ShowAlert(AppResources.DemoAlertError);
                    return;
                }
            }
            catch (Exception ex)
            {
                Utility.HandleExceptionWithoutAlert(ex);
            }

        }


        #endregion
    }
}
