/*
 * Drives the Estia tab of the home screen: it fetches the consumer's unit mapping, flattens it
 * into one bindable row list, checks connection state over REST and then requests live status over
 * MQTT. The list starts with an "all" row when the server returns that group, then each group
 * header followed by its units; each unit with Control data contributes a header row plus optional
 * zone 1, zone 2 and DHW rows that share one DeviceUniqueId. MQTT replies reach CommandRecieved
 * through MessagingCenter and patch matching rows, after which the "all" row's icon is
 * recalculated. Power taps, row taps and context menus change rows locally, send MQTT commands or
 * open settings, sensor, rename and delete pages, and those popups report back through
 * MessagingCenter subscriptions registered here. Leaving the tab empties the list, and pending
 * requests check the tab again when they return so late results are dropped.
 */
using Acr.UserDialogs;
using Prism.Commands;
using Prism.Navigation;
using Rg.Plugins.Popup.Extensions;
using SmartAC.common;
using SmartAC.Helper;
using SmartAC.Interfaces.LoggingService;
using SmartAC.Models.ACServices;
using static SmartAC.Models.ACServices.DeleteAcMappingModel;
using SmartAC.Models.EstiaModels;
using SmartAC.Resx;
using SmartAC.Services;
using SmartAC.Services.ACServices;
using SmartAC.Services.EstiaServices;
using SmartAC.Services.MQTTServices;
using SmartAC.Services.RESTServices;
using SmartAC.Views;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using Xamarin.Forms;

namespace SmartAC.ViewModels
{
    /// <summary>
    /// Related rows are not linked by reference: handlers find a unit's header, zone and DHW rows
    /// by scanning EstiaListItems for the same DeviceUniqueId, and the "all" row is expected at
    /// index 0. Anything that reorders or filters the list has to keep both rules for the power
    /// handler and the icon recalculation to keep working.
    /// </summary>
    public class HomePageEstiaListViewModel : HomePageListViewBasedViewModel
    {
        #region Data
        /// <summary>
        /// Used only to push popup pages from the context menus and assigned from outside this
        /// class. While it is null the rename and delete popups are not shown, although their
        /// MessagingCenter subscriptions are still registered.
        /// </summary>
        public INavigation Navigation;
        private ObservableCollection<EstiaListItemModel> _estiaListItems = new ObservableCollection<EstiaListItemModel>();

        /// <summary>
        /// Rebuilds assign a whole new collection here, which raises one change notification for
        /// the bound list. The power handler instead edits row objects inside the current
        /// collection, so the instance stays the same in that path.
        /// </summary>
        public ObservableCollection<EstiaListItemModel> EstiaListItems
        {
            get
            { return _estiaListItems; }
            set
            {
                _estiaListItems = value;
                RaisePropertyChanged("EstiaListItems");
            }
        }

        /// <summary>
        /// The home page's own view model, injected by the constructor. This class uses it to clear
        /// or set the loading indicator, to call EnsureListItemDisplayVisibility after each
        /// rebuild, and, after a single delete, to reload the mapping count and the parent list.
        /// </summary>
        private HomePageViewModel _homePageViewModel;

        EstiaListItemModel _selectedEstiaItemListView;
        /// <summary>
        /// Bound to the list selection. The tap handler reads it and then sets it back to null, so
        /// tapping the same row again produces a new change. The rename flow writes the backing
        /// field directly instead, to remember its target without raising a change.
        /// </summary>
        public EstiaListItemModel SelectedEstiaItemListView
        {
            get
            {
                return _selectedEstiaItemListView;
            }
            set
            {
                _selectedEstiaItemListView = value;
                RaisePropertyChanged("SelectedEstiaItemListView");
            }
        }
        #endregion Data

        #region Init
        /// <summary>
        /// Commands are created before RegisterForMessages runs, so the MQTT subscription is live
        /// from construction onward, even before the first refresh fills the list.
        /// </summary>
        public HomePageEstiaListViewModel(INavigationService navigationService, HomePageViewModel homePageViewModel) : base(navigationService)
        {
            _homePageViewModel = homePageViewModel;

            // This command takes no argument; the tapped row reaches ItemSelectedHandler through
            // SelectedEstiaItemListView, which the binding sets first.
            ItemSelectedCommand = new DelegateCommand(ItemSelectedHandler);
            AddAcCommand = new Command<EstiaListItemModel>(async (EstiaListItemModel param) => {
                var maxEstiaCount = 0;
                // The tapped row passed as param is not used; only the number of units already
                // added matters. Example for the list fallback: rows with ids null, A, A, A, B
                // give distinct values null, A, B, and dropping null leaves 2.
                if (ConsumerACCount != null)
                {
                    maxEstiaCount = ConsumerACCount.TotalAC;
                }
                else if (EstiaListItems != null)
                {
                    // Used only when the server count is unavailable. It counts distinct non-null
                    // device ids, so a unit with three zone rows counts once and group rows
                    // without an id are skipped.
                    maxEstiaCount = EstiaListItems.Select(i => i.DeviceUniqueId).Distinct().Where(i => i != null).Count();
                }

                // The count goes to the shared AddACCommandHandler, which receives 0 when neither
                // the server count nor the list is available.
                await AddACCommandHandler(maxEstiaCount);
            });
            // Menu requests on a row are routed by ContextMenuHandler, which gives the "all" row a
            // menu without the rename option.
            GroupContextMenuCommand = new Command<EstiaListItemModel>(param => ContextMenuHandler(param));
            // The power icon of a row is bound here; PowerButtonHandler decides from the row's
            // flags whether the tap affects one zone, a whole unit or every unit.
            StatusButtonCommand = new Command<EstiaListItemModel>(param => PowerButtonHandler(param));
            RegisterForMessages();
        }
        #endregion Init

        #region MQTT Operations
        /// <summary>
        /// The message carries an EstiaListItemModel, of which CommandRecieved reads only
        /// DeviceUniqueId and EstiaState.
        /// </summary>
        void RegisterForMessages()
        {
            // Unsubscribing before subscribing keeps a handler from being added twice when
            // registration runs again.
            MessagingCenter.Unsubscribe<MQTTServices>(this, "NewEstiaCommandHomeScreen");
            MessagingCenter.Subscribe<MQTTServices, EstiaListItemModel>(this, "NewEstiaCommandHomeScreen", CommandRecieved);
        }
        
        /// <summary>
        /// Taken only by CommandRecieved. The other methods that replace or edit EstiaListItems do
        /// not take it, so the lock orders MQTT updates among themselves only.
        /// </summary>
        private readonly object syncObject = new object();
        /// <summary>
        /// Worked example: with rows [all, unit A header, A zone 1, A DHW, unit B header] and a
        /// message for A, the three A rows receive the new state and B's header is copied over
        /// unchanged; the new collection gets its "all" row recalculated before it replaces the old
        /// one. If the list is empty, the icon step throws and the catch logs it and hides the
        /// progress bar.
        /// </summary>
        void CommandRecieved(MQTTServices sender, EstiaListItemModel args)
        {
            // MQTT callbacks can arrive concurrently. The lock keeps two messages from rebuilding
            // and replacing EstiaListItems at the same time.
            lock (syncObject)
            {
                try
                {
                    if (args != null)
                    {
                        // The rows are updated in place, but a new collection is assigned so that
                        // the property-changed event fires and the bound list refreshes.
                        var estiaItems = new ObservableCollection<EstiaListItemModel>();
                        foreach (var estiaItem in EstiaListItems)
                        {
                            // Every row of the unit takes the new state: header, zones and hot
                            // water all share the same DeviceUniqueId.
                            if (estiaItem.DeviceUniqueId == args.DeviceUniqueId)
                            {
                                // Order matters: the incoming attributes are first merged into the
                                // row's existing state, then the hex string is rebuilt from that
                                // merged state, and only then are the display fields refreshed, so
                                // each step reads the result of the one before.
                                EstiaServiceManager.Instance.UpdateOnReceivedCommandEstiaStateAttribute(estiaItem.EstiaState, args.EstiaState);
                                estiaItem.UpdateACStateHexString();
                                EstiaServiceManager.Instance.UpdateEstiaItemModelOnStateChanged(estiaItem);
                            }
                            estiaItems.Add(estiaItem);
                        }
                        CalculateGroupAllEstiaPowerIcon(estiaItems);
                        EstiaListItems = estiaItems;
                    }
                }
                catch (Exception ex)
                {
                    // Errors are logged without a dialog, so a bad background message does not
                    // interrupt the user.
                    Utility.HandleExceptionWithoutAlert(ex);
                    BasePageModel.HideProgressbar();
                }
                return;
            }
        }
        #endregion MQTT Operations

        #region Command Handlers
        /// <summary>
        /// async void because it is a command callback; nothing awaits it, and the methods
        /// PerformOperation calls catch their own exceptions. When the network check fails the
        /// selection is still cleared so the row can be tapped again.
        /// </summary>
        protected async void ItemSelectedHandler()
        {
            if (!Utility.IsNetworkAvilable())
            {
                Utility.ShowAlertMessageAysnc(AppResources.Alert, AppResources.DeviceisofflinePleasecheckinternetconnectivity);
                SelectedEstiaItemListView = null;
                return;
            }
            await PerformOperation();
            SelectedEstiaItemListView = null;
        }

        /// <summary>
        /// Declared with new, so it hides the base method rather than overriding it: a call made
        /// through a base-class reference runs only the base version and skips the clearing below.
        /// Any tab value other than ESTIA empties the list.
        /// </summary>
        public new void SetSelectedACTypeTab(ACTypeTabEnum tab)
        {
            base.SetSelectedACTypeTab(tab);
            if (SelectedACTypeTab != ACTypeTabEnum.ESTIA)
            {
                EstiaListItems = new ObservableCollection<EstiaListItemModel>();
                // Leaving the tab clears the list and cancels pending unit requests, so late
                // results are not shown.
                EstiaServiceManager.Instance.CancelRequestTask();
            }
        }

        /// <summary>
        /// Every power command in this class goes through this method, so a derived class can
        /// replace the MQTT transport or observe commands by overriding it. Target ids and payload
        /// are passed on unchanged.
        /// </summary>
        protected virtual async Task SendCommand(List<string> targetIDs, EstiaCmdPayload payload)
        {
            await EstiaMQTTManager.Instance.SendCommand(targetIDs, payload);
        }

        /// <summary>
        /// Runs only when CanRefreshAC allows it and the cloud answers. Rows are marked busy, the
        /// mapping is fetched, and a successful non-empty result is handed to
        /// UpdateHomepageEstiaUI, which rebuilds the list and starts the state queries. A null or
        /// failed response logs the server message and offers a retry.
        /// </summary>
        public override async Task RefreshACList()
        {
            if (CanRefreshAC())
            {
                if (await Utility.IsCloudReachable())
                {
                    try
                    {
                        if (EstiaListItems != null)
                        {
                            foreach (var item in EstiaListItems)
                            {
                                item.IsBusy = true;
                            }
                        }
                        // The global add-in-progress flag is cleared at the start of every refresh
                        // that reaches the cloud, before the request is made.
                        Constants.isACAdditioninProgress = false;
                        var req = new SolvimexACRequest();
                        // ConsumerID is used when set; otherwise the request falls back to the
                        // global Constants.consumerId.
                        if (ConsumerID != null)
                        {
                            req.consumerId = ConsumerID;
  
                        }
                        else
                        {
                            req.consumerId = Constants.consumerId;
                        }
                        var res = await EstiaServiceManager.Instance.GetConsumerEstiaMapping(req);
                        // The user may have switched tabs while the request was pending. In that
                        // case the result is dropped so it does not fill a hidden list.
                        if (SelectedACTypeTab != ACTypeTabEnum.ESTIA)
                        {
                            return;
                        }

                        if (res != null && res.IsSuccess)
                        {
                            // A successful response with a null or empty ResObj passes the outer
                            // check but not this one, so the list, its visibility and the state
                            // queries are all left as they were.
                            if (res?.IsSuccess == true && res?.ResObj != null && res.ResObj?.Count > 0)
                            {
                                // The time zone comes from the first entry only, and only while no
                                // zone name is stored, so later refreshes never replace a stored
                                // value.
                                if (!string.IsNullOrEmpty(res?.ResObj[0]?.TimeZone) && string.IsNullOrEmpty(Constants.timeZoneName))
                                {
                                    Constants.timeZoneName = res?.ResObj[0]?.TimeZone;
                                }
                                if (EstiaListItems != null)
                                {
                                    // Distinct uses the item's equality. With default reference
                                    // equality this only removes the same object listed twice.
                                    var estiaItems = new ObservableCollection<EstiaListItemModel>(EstiaListItems.Distinct());
                                    EstiaListItems = estiaItems;
                                }
                                // Awaited so that the busy reset in finally runs after the rebuild
                                // and covers the rows it creates.
                                await UpdateHomepageEstiaUI(res);
                                // IsListVisible is set only on this success path; failures leave
                                // it unchanged.
                                IsListVisible = true;
                            }
                        }
                        else
                        {
                            if (!string.IsNullOrEmpty(res?.Message))
                            {
                                logger.LogEvent(EventLevel.Exception, res.Message, null);
                            }
                            // Reached for a null response as well as one with IsSuccess false; the
                            // server message, when present, is logged first.
                            ShowRetryAlert();
                        }
                    }
                    catch (Exception ex)
                    {
                        // The catch covers the mapping request and the rebuild alike. An exception
                        // with an empty message ends the refresh without any alert.
                        if (!string.IsNullOrEmpty(ex.Message))
                        {
                            // A token-expiry message triggers a single alert and a redirect to
                            // login. App.IsTokenExpired stops repeat redirects when several calls
                            // fail together, and other errors get the retry prompt.
                            if (ex.Message.Contains(AppResources.TokenExpired) && !App.IsTokenExpired)
                            {
                                BasePageModel.ShowAlert(ex.Message);
                                App.IsTokenExpired = true;
                                ((App)Application.Current).InitializeLoginPage();
                            }
                            else if (!ex.Message.Contains(AppResources.TokenExpired))
                            {
                                ShowRetryAlert();
                            }
                           
                        }
                    }
                    finally
                    {
                        // Resetting busy flags and the loading indicator in finally keeps the list
                        // usable after failures and early returns alike. The early return on a tab
                        // switch also passes through here.
                        lastRefreshACTime = DateTime.Now;
                        _homePageViewModel.IsLoading = false;
                        if (EstiaListItems != null)
                        {
                            foreach (var item in EstiaListItems)
                            {
                                item.IsBusy = false;
                            }
                        }
                    }
                }
                else
                {
                    // Cloud unreachable: a retry prompt with the offline message is shown, and the
                    // busy flags and loading indicator are not touched because the try block is
                    // never entered.
                    ShowRetryAlert(AppResources.Alert, AppResources.DeviceisofflinePleasecheckinternetconnectivity);
                }
            }
        }

        /// <summary>
        /// Collects each non-empty DeviceUniqueId once, in first-seen order. Example: ids A, A,
        /// empty, B, A give [A, B]. A null list makes ForEach throw; the exception is logged and
        /// the empty list is returned.
        /// </summary>
        List<string> GetDeviceIdList(List<EstiaListItemModel> estiaList)
        {
            var acIds = new List<string>();
            try
            {
                estiaList.ForEach(ac =>
                {
                    if ((!string.IsNullOrEmpty(ac.DeviceUniqueId) && !acIds.Contains(ac.DeviceUniqueId)))
                    {
                        acIds.Add(ac.DeviceUniqueId);
                    }
                });
            }
            catch (Exception ex)
            {
                Utility.HandleExceptionWithoutAlert(ex);
            }
            return acIds;
        }

        /// <summary>
        /// Builds the full row list from a mapping response and then queries device state.
        /// isSendCommand false skips the MQTT status request but keeps the REST state query. The
        /// finally block asks the home page to update list visibility on every exit, including the
        /// tab-switch return.
        /// </summary>
        protected async Task UpdateHomepageEstiaUI(EstiaResponse estiaRes, bool isSendCommand = true)
        {
            try
            {
                // Checked here as well as in the caller; a hidden tab gets an empty list, and no
                // state query or status request is made.
                if (SelectedACTypeTab != ACTypeTabEnum.ESTIA)
                {
                    EstiaListItems = new ObservableCollection<EstiaListItemModel>();
                    return;
                }
                // A failed response leaves result unused, and the existing list is what the state
                // query below reads.
                var result = new ObservableCollection<EstiaListItemModel>();
                if (estiaRes.IsSuccess)
                {
                    // The "all" group is placed first (true sorts before false under
                    // OrderByDescending), and the rest follow by name.
                    // CalculateGroupAllEstiaPowerIcon and the "all" power button rely on this
                    // ordering.
                    var groupedObjs = new ObservableCollection<EstiaResObj>(new ObservableCollection<EstiaResObj>(estiaRes?.ResObj).OrderByDescending(x => x.GroupName == Constants.All).ThenBy(z => z.GroupName).ToList());

                    // Each group yields one header row followed by the rows of its units; the
                    // header gets the add button whether or not the group has units.
                    foreach (var group in groupedObjs)
                    {
                        var item = new EstiaListItemModel();
                        if (group.GroupName.Equals(Constants.All) || group.GroupName.Equals(Constants.ALL_ESTIA))
                        {
                            // The response object itself is renamed to the localized label, so
                            // ItemName and GroupOrEstiaName below show that label rather than the
                            // server's group name.
                            group.GroupName = AppResources.allEstias;
                            item.IsGroupAll = true;
                        }
                        item.ItemName = group.GroupName;
                        item.GroupOrEstiaName = group.GroupName;
                        item.IsGroupHeader = true;
                        item.IsAddAcVisible = true;
                        item.AddAcOpacity = Constants.Enabled;
                        // This counts units across every group, not only the current one. So once
                        // the total reaches MaxAcCount, the add button is disabled on every
                        // header.
                        var iEstiaCountInGroup = groupedObjs.ToList().Select(x => x.ACList).ToList().SelectMany(s => s).ToList().Count;
                        // Example: groups holding 3 and 4 units give 7, so with a limit of 7 every
                        // header's add button is dimmed. Units without Control data are still
                        // counted here, although they get no rows below.
                        if (iEstiaCountInGroup >= Constants.MaxAcCount)
                        {
                            item.AddAcOpacity = Constants.Disabled;
                        }

                        result?.Add(item);

                        // A group with a null or empty ACList has no unit rows.
                        if (group?.ACList == null || group?.ACList.Count == 0)
                        {
                            continue;
                        }

                        foreach (var ac in group?.ACList)
                        {
                            // Only units with Control data produce rows. Each unit is emitted as
                            // its header followed by zone 1, zone 2 and hot water when those
                            // exist. Later lookups find a unit's header and zones by
                            // DeviceUniqueId.
                            if (ac.Control != null)
                            {
                                // Without ACStateData the unit keeps whatever EstiaState the
                                // response carried; the row builders below read the unit as it is
                                // after this step.
                                if (ac.ACStateData != null)
                                {
                                    ac.EstiaState = EstiaServiceManager.Instance.ParseEstiaState(ac.ACStateData);
                                }
                                var estiItem = EstiaServiceManager.Instance.CreateEstiaHeaderItem(ac);
                                // A null header means the unit gets no rows at all; its zone and
                                // DHW builders are not even called.
                                if (estiItem != null)
                                {
                                    var zone1Item = EstiaServiceManager.Instance.CreateZone1Item(ac);
                                    var zone2Item = EstiaServiceManager.Instance.CreateZone2Item(ac);
                                    var dhwItem = EstiaServiceManager.Instance.CreateDHWItem(ac);

                                    // The header goes in before its zones, so every zone row
                                    // follows its own header and the header search in
                                    // PowerButtonHandler finds it by id.
                                    result?.Add(estiItem);
                                    if (zone1Item != null)
                                    {
                                        result?.Add(zone1Item);
                                    }
                                    if (zone2Item != null)
                                    {
                                        result?.Add(zone2Item);
                                    }
                                    if (dhwItem != null)
                                    {
                                        result?.Add(dhwItem);
                                    }
                                }
                            }
                        }
                    }

                    // The "all" row is computed on the new list before it is assigned, so the
                    // binding never shows a new list with a stale "all" icon.
                    CalculateGroupAllEstiaPowerIcon(result);

                    EstiaListItems = result;
                }
                // This runs even when the response was not successful, so it reads the existing
                // list rather than a new one.
                await GetAcDevicesState(EstiaListItems.ToList());
                // Default true. The status request is sent after the REST state query returns, so
                // MQTT replies land on rows that already carry connection state.
                if (isSendCommand)
                {
                    // A status-get request is sent to every distinct device. The MQTT replies
                    // arrive through CommandRecieved and refresh the rows.
                    var deviceIds = GetDeviceIdList(EstiaListItems.ToList());
                    // Not awaited; this method does not wait for any MQTT reply, which is handled
                    // later by CommandRecieved.
                    EstiaMQTTManager.Instance.SendStatusGetCommand(deviceIds);
                }
            }
            catch (Exception ex)
            {
                Utility.HandleExceptionWithoutAlert(ex);
            }
            finally
            {
                _homePageViewModel.EnsureListItemDisplayVisibility();
            }
        }

        /// <summary>
        /// Marks every row busy, sends one REST request for all distinct device ids, then sets
        /// connection state, icon and power status on each row except the "all" row. Offline unit
        /// headers are counted, and the totals decide the "all" row's icon. Busy flags are cleared
        /// in finally on every path, including the tab-switch return and any exception.
        /// </summary>
        protected virtual async Task GetAcDevicesState(List<EstiaListItemModel> estiaList)
        {
            try
            {
                var acOfflineCount = 0;
                var acProhibitCount = 0;
                var acIds = new List<string>();
                // Every row is marked busy, and each device id is collected once. Zone rows repeat
                // their header's id, so they are not queried twice.
                estiaList.ForEach(ac =>
                {
                    ac.IsBusy = true;
                    if ((!string.IsNullOrEmpty(ac.DeviceUniqueId) && !acIds.Contains(ac.DeviceUniqueId)))
                    {
                        acIds.Add(ac.DeviceUniqueId);
                    }
                });
                // One call covers every device; it is made even when the id list is empty.
                var deviceState = await RestServices.GetDeviceState(acIds);
                var res = deviceState;
                // After the await the user may have left the tab; the rows are then left untouched
                // apart from the busy reset in finally.
                if (SelectedACTypeTab != ACTypeTabEnum.ESTIA)
                {
                    return;
                }

                // A null, failed or empty response skips all per-row updates. The counts stay 0,
                // so the "all" check below passes only when acIds is also empty.
                if (res != null && res.IsSuccess && res.ResObj != null && res.ResObj.Length != 0)
                {
                    estiaList.ForEach(ac =>
                    {
                        // The "all" row has no device of its own. Its icon is set from the totals
                        // after the loop.
                        if (!ac.IsGroupAll)
                        {

                            // A row with an empty DeviceUniqueId matches nothing, so Array.Find
                            // returns null and the row takes the error branch below.
                            var acItem = Array.Find(res.ResObj, el =>
                            {
                                if (string.IsNullOrEmpty(el?.DeviceId) || string.IsNullOrEmpty(ac?.DeviceUniqueId))
                                {
                                    return false;
                                }
                                // The match is a substring test, so the server's DeviceId only
                                // needs to contain the row's id. The first such entry in the array
                                // wins.
                                return el.DeviceId.Contains(ac?.DeviceUniqueId);
                            });

                            if (!string.IsNullOrEmpty(acItem?.DeviceId))
                            {
                                // Only the exact string "Connected" counts as connected; any other
                                // value, including null, takes the offline branch.
                                if (acItem.ConnectionState != "Connected")
                                {
                                    // Only unit headers count toward the offline total, so that
                                    // each device is counted once.
                                    if (ac.IsGroupHeader && !ac.IsGroupAll)
                                    {
                                        acOfflineCount++;
                                        if (ac.IsProhibitOnOff)
                                        {
                                            acProhibitCount++;
                                        }
                                    }
                                    // Icon choice for an offline row: unit headers and DHW rows
                                    // use the plain offline icon, zone rows use a numbered icon
                                    // only when the unit has both zones, and every variant has a
                                    // lock form when IsProhibitOnOff is set. Example: zone 2 of a
                                    // two-zone prohibited unit gets "wifi_off_40_24_link_2_lock".
                                    if (ac.IsGroupHeader)
                                    {
                                        if (ac.IsProhibitOnOff)
                                        {
                                            ac.PowerOnOffImg = "wifi_off_40_24_lock";
                                        }
                                        else
                                        {
                                            ac.PowerOnOffImg = "wifi_off_40_24";
                                        }
                                    }
                                    else if (ac.ZoneType == Constants.ESTIA_ZONE.DHW)
                                    {
                                        if (ac.IsProhibitOnOff)
                                        {
                                            ac.PowerOnOffImg = "wifi_off_40_24_lock";
                                        }
                                        else
                                        {
                                            ac.PowerOnOffImg = "wifi_off_40_24";
                                        }
                                    }
                                    else if (ac.IsZone1And2Valid())
                                    {
                                        if (ac.ZoneType == Constants.ESTIA_ZONE.ZONE_1)
                                        {
                                            if (ac.IsProhibitOnOff)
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
                                            if (ac.IsProhibitOnOff)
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
                                            // A zone row whose type is neither zone 1 nor zone 2
                                            // falls back to the plain offline icon.
                                            ac.PowerOnOffImg = "wifi_off_40_24";
                                        }
                                    }
                                    else if (ac.IsProhibitOnOff)
                                    {
                                        ac.PowerOnOffImg = "wifi_off_40_24_lock";
                                    }
                                    else
                                    {
                                        ac.PowerOnOffImg = "wifi_off_40_24";
                                    }
                                    // OFFLINE is what PowerButtonHandler checks before showing the
                                    // offline alert, so a disconnected row cannot be toggled.
                                    ac.AcDeviceState = AcDeviceState.Disconnected;
                                    ac.ZonePowerStatus = Constants.ESTIA_ZONE_POWER_STATUS.OFFLINE;
                                }
                                else
                                {
                                    // A connected row keeps the icon and power status it already
                                    // had, which come from the parsed state when the rows were
                                    // built.
                                    ac.AcDeviceState = AcDeviceState.Connected;
                                }
                            }
                            else
                            {
                                // ERROR makes a later tap on this row open the error dialog in
                                // PowerButtonHandler instead of toggling it.
                                ac.PowerOnOffImg = "error_24_new";
                                ac.AcDeviceState = AcDeviceState.Invalid;
                                ac.ZonePowerStatus = Constants.ESTIA_ZONE_POWER_STATUS.ERROR;
                            }
                        }
                    });
                }
                // The totals are compared against distinct device ids, so the "all" row goes
                // offline only when every unit is disconnected. With no devices, 0 >= 0 is true
                // and the "all" row is still marked offline.
                if (acOfflineCount >= acIds.Count)
                {
                    // The "all" row is searched in EstiaListItems, not in estiaList. Example with
                    // three units all offline: 3 prohibited gives "wifi_off_40_lock", 2 prohibited
                    // gives "wifi_off_40". If no "all" row exists, acGroup is null and the
                    // resulting exception is logged by the catch.
                    var acGroup = EstiaListItems.Where(ac => ac.IsGroupAll).FirstOrDefault();
                    // The locked offline icon needs at least one device and every offline device
                    // prohibited. The count guard stops an empty list from qualifying.
                    if (acIds.Count > 0 && acProhibitCount >= acIds.Count)
                    {
                        acGroup.PowerOnOffImg = "wifi_off_40_lock";
                    }
                    else
                    {
                        acGroup.PowerOnOffImg = "wifi_off_40";
                    }
                    acGroup.ZonePowerStatus = Constants.ESTIA_ZONE_POWER_STATUS.OFFLINE;
                }
            }
            catch (Exception ex)
            {
                Utility.HandleExceptionWithoutAlert(ex);
            }
            finally
            {
                estiaList.ForEach(ac =>
                {
                    ac.IsBusy = false;
                });
            }
        }

        /// <summary>
        /// Header rows and zone rows both go to the settings page; the only difference is made
        /// inside OpenAcConfigurationPage, which picks a zone for headers. A null selection does
        /// nothing.
        /// </summary>
        protected async Task PerformOperation()
        {
            var param = SelectedEstiaItemListView;

            if (param != null)
            {
                if (param.IsGroupAll)
                {
                    await OperationSettingsForAll();
                }
                else if (param.IsGroupHeader)
                {
                    await OpenAcConfigurationPage(param);
                }
                else
                {
                    await OpenAcConfigurationPage(param);
                }
            }
        }

        /// <summary>
        /// Opens one settings page for every unit at once, after a network check and, when
        /// Constants.Status_ConfirmationPopUp is set, a confirmation dialog.
        /// </summary>
        protected async Task OperationSettingsForAll()
        {
            try
            {
                if (!Utility.IsNetworkAvilable())
                {
                    Utility.ShowAlertMessageAysnc(AppResources.Alert, AppResources.DeviceisofflinePleasecheckinternetconnectivity);
                    return;
                }
                if (EstiaListItems != null && EstiaListItems.Count > 0)
                {
                    // Starts as true, so with the confirmation setting off the flow continues as
                    // if the user had agreed.
                    var popUpConfirmation = true;
                    if (Constants.Status_ConfirmationPopUp)
                    {
                        popUpConfirmation = await UserDialogs.Instance.ConfirmAsync(new ConfirmConfig
                        {
                            Title = AppResources.AllEstiaAlertTitle,
                            Message = AppResources.AllEstiaAlertMessage,
                            OkText = AppResources.AllEstiaSet,
                            CancelText = AppResources.CancelCaps
                        });
                    }

                    if (popUpConfirmation)
                    {
                        // Prohibited units are left out. The settings page opens on the unit that
                        // FindEstiaWithMinimumFeatures returns from the rest, so that only
                        // settings shared by all units are offered. If every unit is prohibited,
                        // nothing opens.
                        var estiaListToOpen = EstiaListItems.ToList().Where(x => x.IsGroupHeader && !x.IsGroupAll && !x.IsAnyProhibit()).ToList();
                        if (estiaListToOpen != null && estiaListToOpen.Count > 0)
                        {
                            var model = EstiaServiceManager.Instance.FindEstiaWithMinimumFeatures(estiaListToOpen);
                            await OpenAcConfigurationPage(model);
                        }
                    }
                    else
                    {
                        // A declined confirmation also clears the selection, so the "all" row can
                        // be tapped again.
                        SelectedEstiaItemListView = null;
                        return;
                    }
                }
                else
                {
                    // A null or empty list shows this alert instead of the confirmation.
                    BasePageModel.ShowAlert(AppResources.PleasetrytoaddatleastoneEstia);
                }
            }
            catch (Exception ex)
            {
                Utility.HandleExceptionWithoutAlert(ex);
            }
        }

        /// <summary>
        /// Stores the row's device id and id in global Constants before navigating, then passes the
        /// row object itself as the "SelectedEstiaItemListView" parameter. With no network nothing
        /// is stored and no page opens; a null row still navigates, with a null parameter.
        /// </summary>
        protected virtual async Task OpenAcConfigurationPage(EstiaListItemModel param)
        {
            try
            {
                if (!Utility.IsNetworkAvilable())
                {
                    Utility.ShowAlertMessageAysnc(AppResources.Alert, AppResources.DeviceisofflinePleasecheckinternetconnectivity);
                    return;
                }
                if (param != null)
                {
                    if (param.DeviceUniqueId != null || param.DeviceUniqueId != "")
                    {
                        Constants.ACtargetID = param.DeviceUniqueId;
                    }

                    if (param.Id != null || param.Id != "")
                    {
                        Constants.ACID = param.Id;
                    }

                    // A unit header has no zone of its own, so the page opens on the first valid
                    // one, checked in the order zone 1, hot water, zone 2.
                    if (param.IsGroupHeader && !param.IsGroupAll)
                    {
                        // The chosen zone is written into the row object itself, so the header in
                        // EstiaListItems keeps that ZoneType after the page closes. If no zone is
                        // valid, the existing ZoneType is left unchanged.
                        if (param.IsZone1Valid)
                        {
                            param.ZoneType = Constants.ESTIA_ZONE.ZONE_1;
                        }
                        else if (param.IsDHWValid)
                        {
                            param.ZoneType = Constants.ESTIA_ZONE.DHW;
                        }
                        else if (param.IsZone2Valid)
                        {
                            param.ZoneType = Constants.ESTIA_ZONE.ZONE_2;
                        }
                    }
                }

                var parameters = new NavigationParameters();
                parameters.Add("SelectedEstiaItemListView", param);
                // Navigation errors are caught below and logged without an alert.
                await _navigationService.NavigateAsync("EstiaOperationSettingsPage", parameters);
            }
            catch (Exception ex)
            {
                Utility.HandleExceptionWithoutAlert(ex);
            }
        }

        /// <summary>
        /// Handles a tap on a row's power icon in four ways: the "all" row toggles every unit, a
        /// row in error offers to switch its unit off, an offline row shows an alert, and any other
        /// row flips between ON and OFF. A row with IsProhibitOnOff returns before the network
        /// check, with no feedback. Rows are updated before the command is sent, so the list shows
        /// the expected state at once.
        /// </summary>
        async void PowerButtonHandler(EstiaListItemModel param)
        {
            try
            {
                if (param.IsProhibitOnOff)
                {
                    return;
                }

                if (!Utility.IsNetworkAvilable())
                {
                    Utility.ShowAlertMessageAysnc(AppResources.Alert, AppResources.DeviceisofflinePleasecheckinternetconnectivity);
                    return;
                }
                // Starts from the manager's default payload; only the on/off fields set below
                // change it, so other fields carry their defaults in every command.
                var cmdPayload = EstiaMQTTManager.Instance.CreateDefaultEstiaCmdPayload();
                if (param.IsGroupAll)
                {
                    // A count above 1 means at least one row exists besides the "all" row.
                    if ((EstiaListItems.Count > 1))
                    {
                        // GetAcDevicesState sets OFFLINE on the "all" row when its offline count
                        // reaches the number of devices; CalculateGroupAllEstiaPowerIcon later
                        // resets it to ON or OFF.
                        if (param.ZonePowerStatus == Constants.ESTIA_ZONE_POWER_STATUS.OFFLINE)
                        {
                            ShowRetryAlert(AppResources.EstiaOfflineTitle, AppResources.EstiaOffline);
                            return;
                        }

                        if (Constants.Status_ConfirmationPopUp)
                        {
                            var popUpConfirmation = await UserDialogs.Instance.ConfirmAsync(new ConfirmConfig
                            {
                                Title = AppResources.AllEstiaAlertTitle,
                                Message = AppResources.AllEstiaAlertMessage,
                                OkText = AppResources.AllEstiaSet,
                                CancelText = AppResources.CancelCaps
                            });

                            if (!popUpConfirmation)
                            {
                                return;
                            }
                        }

                        // The new state is the inverse of the "all" row's current state. Payload
                        // values are two-digit lowercase hex, so a mode of 1 is sent as "01".
                        if (param.ZonePowerStatus == Constants.ESTIA_ZONE_POWER_STATUS.ON)
                        {
                            param.ZonePowerStatus = Constants.ESTIA_ZONE_POWER_STATUS.OFF;
                            param.PowerOnOffImg = "off_40";
                            cmdPayload.DHW_OnOff = ((int)Constants.ESTIA_DHW_MODE.OFF).ToString("x2");
                            cmdPayload.Zone1_2_OnOff = ((int)Constants.ESTIA_ZONE_OPERATION_MODE.OFF).ToString("x2");
                        }
                        else if (param.ZonePowerStatus == Constants.ESTIA_ZONE_POWER_STATUS.OFF)
                        {
                            param.ZonePowerStatus = Constants.ESTIA_ZONE_POWER_STATUS.ON;
                            param.PowerOnOffImg = "on_40";
                            cmdPayload.DHW_OnOff = ((int)Constants.ESTIA_DHW_MODE.ON).ToString("x2");
                            cmdPayload.Zone1_2_OnOff = ((int)Constants.ESTIA_ZONE_OPERATION_MODE.RUN).ToString("x2");
                        }

                        foreach (var item in EstiaListItems)
                        {
                            // Rows in error and prohibited rows keep their state. The command,
                            // however, still goes to every device whose rows are not prohibited,
                            // including devices that are in error.
                            if (item.ZonePowerStatus != Constants.ESTIA_ZONE_POWER_STATUS.ERROR && !item.IsGroupAll)
                            {
                                if (item.IsZoneOnOffProhibit())
                                {
                                    continue;
                                }
                                // toBeOn reads the status already flipped above. Example: "all"
                                // was ON, becomes OFF, so toBeOn is false and each unit header
                                // shows "off_40_24".
                                var toBeOn = param.ZonePowerStatus == Constants.ESTIA_ZONE_POWER_STATUS.ON;

                                if (item.IsGroupHeader)
                                {
                                    // Unit headers copy the "all" row's status and get the smaller
                                    // icon; zone and DHW rows go through
                                    // UpdateZonePowerAndModeOnOffByValue instead.
                                    item.ZonePowerStatus = param.ZonePowerStatus;
                                    item.PowerOnOffImg = toBeOn ? "on_40_24" : "off_40_24";
                                }
                                else
                                {
                                    item.UpdateZonePowerAndModeOnOffByValue(toBeOn);
                                }
                            }
                        }
                        // Ids are deduplicated because each unit has several rows sharing one id.
                        var ids = EstiaListItems.Where(i => !i.IsZoneOnOffProhibit()).Select(i => i.DeviceUniqueId).Distinct().Where(i => i != null).ToList();
                        // One command carries both on/off fields, so every target gets its zones
                        // and DHW switched together.
                        await SendCommand(ids, cmdPayload);
                    }
                    else
                    {
                        BasePageModel.ShowAlert(AppResources.PleasetrytoaddatleastoneEstia);
                    }
                    // This branch sets the "all" icon directly above and returns here, before the
                    // shared icon recalculation at the end of the method.
                    return;
                }

                // For a row in error, a dialog shows the error text read from the row's state. For
                // a prohibited row the OK button only closes the dialog; otherwise OK switches the
                // unit's zones and DHW off, and Back leaves everything as it was.
                if (param.ZonePowerStatus == Constants.ESTIA_ZONE_POWER_STATUS.ERROR)
                {
                    string okButtonText = string.Empty;
                    if (param.IsZoneOnOffProhibit())
                    {
                        okButtonText = AppResources.Ok;
                    }
                    else
                    {
                        okButtonText = AppResources.AlertEstiaOff;
                    }

                    var errorDescription = EstiaServiceManager.Instance.GetErrorDescription(param.EstiaState);
                    if (await UserDialogs.Instance.ConfirmAsync(new ConfirmConfig
                    {
                        Title = AppResources.Alert,
                        Message = errorDescription,
                        OkText = okButtonText,
                        CancelText = AppResources.AlertBack
                    }))
                    {
                        // For a prohibited unit the dialog is informational only. The OK button
                        // reads "Ok" and nothing is sent.
                        if (!param.IsZoneOnOffProhibit())
                        {
                            cmdPayload.DHW_OnOff = ((int)Constants.ESTIA_DHW_MODE.OFF).ToString("x2");
                            cmdPayload.Zone1_2_OnOff = ((int)Constants.ESTIA_ZONE_OPERATION_MODE.OFF).ToString("x2");

                            foreach (var item in EstiaListItems)
                            {
                                // Only rows of the same device that are not themselves in error
                                // and not prohibited are set off on screen.
                                if (item.DeviceUniqueId == param.DeviceUniqueId && item.ZonePowerStatus != Constants.ESTIA_ZONE_POWER_STATUS.ERROR)
                                {
                                    if (item.IsZoneOnOffProhibit())
                                    {
                                        continue;
                                    }
                                    item.UpdateZonePowerAndModeOnOffByValue(false);
                                }
                            }
                            // The command goes to GroupDeviceUniqueIds, not only to the tapped
                            // row's device.
                            await SendCommand(param.GroupDeviceUniqueIds, cmdPayload);
                        }
                    }
                    return;
                }

                // An offline row only shows the alert; its status and icon stay unchanged and
                // nothing is sent.
                if (param.ZonePowerStatus == Constants.ESTIA_ZONE_POWER_STATUS.OFFLINE)
                {
                    ShowRetryAlert(AppResources.EstiaOfflineTitle, AppResources.EstiaOffline);
                    return;
                }
                else if (param.ZonePowerStatus == Constants.ESTIA_ZONE_POWER_STATUS.ON)
                {
                    // Flips the tapped row. A status other than ON or OFF reaching this point is
                    // left as it is, and the payload keeps its default on/off fields.
                    param.ZonePowerStatus = Constants.ESTIA_ZONE_POWER_STATUS.OFF;
                }
                else if (param.ZonePowerStatus == Constants.ESTIA_ZONE_POWER_STATUS.OFF)
                {
                    param.ZonePowerStatus = Constants.ESTIA_ZONE_POWER_STATUS.ON;
                }
                // Toggling a unit header switches that unit's zones and hot water together, in one
                // payload.
                if (param.IsGroupHeader)
                {
                    if (param.ZonePowerStatus == Constants.ESTIA_ZONE_POWER_STATUS.ON)
                    {
                        param.PowerOnOffImg = "on_40_24";
                        cmdPayload.DHW_OnOff = ((int)Constants.ESTIA_DHW_MODE.ON).ToString("x2");
                        cmdPayload.Zone1_2_OnOff = ((int)Constants.ESTIA_ZONE_OPERATION_MODE.RUN).ToString("x2");
                    }
                    else if (param.ZonePowerStatus == Constants.ESTIA_ZONE_POWER_STATUS.OFF)
                    {
                        param.PowerOnOffImg = "off_40_24";
                        cmdPayload.DHW_OnOff = ((int)Constants.ESTIA_DHW_MODE.OFF).ToString("x2");
                        cmdPayload.Zone1_2_OnOff = ((int)Constants.ESTIA_ZONE_OPERATION_MODE.OFF).ToString("x2");
                    }
                    // Every row with the tapped header's id, the header included, is set to the
                    // new power value, so zones and DHW follow the header on screen.
                    foreach (var item in EstiaListItems)
                    {
                        if (item.DeviceUniqueId == param.DeviceUniqueId)
                        {
                            item.UpdateZonePowerAndModeOnOffByValue(param.ZonePowerStatus == Constants.ESTIA_ZONE_POWER_STATUS.ON);
                        }
                    }
                }
                else
                {
                    if (param.ZonePowerStatus == Constants.ESTIA_ZONE_POWER_STATUS.ON)
                    {
                        // A zone or DHW row. The tapped row is updated first, then the payload
                        // field that matches its type is set.
                        param.UpdateZonePowerAndModeOnOffByValue(true);

                        // Hot water has its own on/off field. Zone 1 and zone 2 share a single
                        // Zone1_2_OnOff field, so toggling one zone also switches the other zone
                        // of the same unit in the UI.
                        if (param.ZoneType == Constants.ESTIA_ZONE.DHW)
                        {
                            cmdPayload.DHW_OnOff = ((int)Constants.ESTIA_DHW_MODE.ON).ToString("x2");
                        }
                        else
                        {
                            EstiaListItemModel estia = null;
                            if (param.ZoneType == Constants.ESTIA_ZONE.ZONE_1)
                            {
                                // A zone's partner is looked up only when the tapped row marks
                                // that partner as valid; zone 1 pairs with zone 2 and the reverse.
                                // A row typed other than zone 1 lands in the else branch and looks
                                // for zone 1.
                                if (param.IsZone2Valid)
                                {
                                    estia = EstiaListItems.Where(i => !i.IsGroupHeader && i.DeviceUniqueId == param.DeviceUniqueId && i.ZoneType == Constants.ESTIA_ZONE.ZONE_2).FirstOrDefault();
                                }

                            }
                            else
                            {
                                if (param.IsZone1Valid)
                                {
                                    estia = EstiaListItems.Where(i => !i.IsGroupHeader && i.DeviceUniqueId == param.DeviceUniqueId && i.ZoneType == Constants.ESTIA_ZONE.ZONE_1).FirstOrDefault();
                                }
                            }
                            if (estia != null)
                            {
                                estia.UpdateZonePowerAndModeOnOffByValue(true);
                            }

                            cmdPayload.Zone1_2_OnOff = ((int)Constants.ESTIA_ZONE_OPERATION_MODE.RUN).ToString("x2");
                        }
                    }
                    else if (param.ZonePowerStatus == Constants.ESTIA_ZONE_POWER_STATUS.OFF)
                    {
                        // Same steps as the ON path, with off values, and the partner zone is also
                        // switched off on screen.
                        param.UpdateZonePowerAndModeOnOffByValue(false);
                        if (param.ZoneType == Constants.ESTIA_ZONE.DHW)
                        {
                            cmdPayload.DHW_OnOff = ((int)Constants.ESTIA_DHW_MODE.OFF).ToString("x2");
                        }
                        else
                        {
                            EstiaListItemModel estia = null;
                            if (param.ZoneType == Constants.ESTIA_ZONE.ZONE_1)
                            {
                                if (param.IsZone2Valid)
                                {
                                    estia = EstiaListItems.Where(i => !i.IsGroupHeader && i.DeviceUniqueId == param.DeviceUniqueId && i.ZoneType == Constants.ESTIA_ZONE.ZONE_2).FirstOrDefault();
                                }

                            }
                            else
                            {
                                if (param.IsZone1Valid)
                                {
                                    estia = EstiaListItems.Where(i => !i.IsGroupHeader && i.DeviceUniqueId == param.DeviceUniqueId && i.ZoneType == Constants.ESTIA_ZONE.ZONE_1).FirstOrDefault();
                                }
                            }
                            if (estia != null)
                            {
                                estia.UpdateZonePowerAndModeOnOffByValue(false);
                            }

                            cmdPayload.Zone1_2_OnOff = ((int)Constants.ESTIA_ZONE_OPERATION_MODE.OFF).ToString("x2");
                        }
                    }

                    // After a zone changes, the header shows ON if any of that unit's zone or
                    // hot-water rows is ON. A header in error or a prohibited header keeps its
                    // state.
                    var zonesHeaderToBe = false;

                    // Example: a unit whose zone 1 is now OFF and whose DHW row is ON leaves
                    // zonesHeaderToBe true, so the header stays ON.
                    foreach (var item in EstiaListItems)
                    {

                        if (!item.IsGroupHeader && item.DeviceUniqueId == param.DeviceUniqueId && item.ZonePowerStatus == Constants.ESTIA_ZONE_POWER_STATUS.ON)
                        {
                            zonesHeaderToBe = true;
                        }
                    }

                    // A unit always has a header row, since zone rows are added only after one.
                    // FirstOrDefault returning null here would throw.
                    var header = EstiaListItems.Where(i => i.IsGroupHeader && i.DeviceUniqueId == param.DeviceUniqueId).FirstOrDefault();
                    if (header.ZonePowerStatus != Constants.ESTIA_ZONE_POWER_STATUS.ERROR && !header.IsZoneOnOffProhibit())
                    {
                        if (zonesHeaderToBe)
                        {
                            header.ZonePowerStatus = Constants.ESTIA_ZONE_POWER_STATUS.ON;
                            header.PowerOnOffImg = "on_40_24";

                        }
                        else
                        {
                            header.ZonePowerStatus = Constants.ESTIA_ZONE_POWER_STATUS.OFF;
                            header.PowerOnOffImg = "off_40_24";
                        }
                    }
                }

                // Header and zone taps both send to the tapped row's GroupDeviceUniqueIds list.
                await SendCommand(param.GroupDeviceUniqueIds, cmdPayload);

                // The "all" icon is recalculated because a single unit change can flip it.
                CalculateGroupAllEstiaPowerIcon(EstiaListItems);

            }
            catch (Exception ex)
            {
                Utility.HandleExceptionWithoutAlert(ex);
            }
        }

        protected void CalculateGroupAllEstiaPowerIcon(ObservableCollection<EstiaListItemModel> estiaItems)
        {
            // Assumes the collection is non-empty: an empty list throws here. Row 0 is treated as
            // the "all" row only when it is flagged IsGroupAll, which holds for lists built by
            // UpdateHomepageEstiaUI because the "all" group is sorted first.
            if (estiaItems[0].IsGroupAll)
            {
                // The "all" row shows ON if at least one unit header is ON. Zone and hot-water
                // rows are ignored, so only the header state decides. Example: three units with
                // headers ON, OFF, OFF make "all" show ON.
                if (estiaItems.Any(i => !i.IsGroupAll && i.IsGroupHeader && i.ZonePowerStatus == Constants.ESTIA_ZONE_POWER_STATUS.ON))
                {
                    estiaItems[0].PowerOnOffImg = "on_40";
                    estiaItems[0].ZonePowerStatus = Constants.ESTIA_ZONE_POWER_STATUS.ON;
                }
                else
                {
                    estiaItems[0].PowerOnOffImg = "off_40";
                    estiaItems[0].ZonePowerStatus = Constants.ESTIA_ZONE_POWER_STATUS.OFF;
                }

                // A deferred query over header rows other than the "all" row; Count and All below
                // each run the filter again.
                var estiasHeader = estiaItems.Where(i => !i.IsGroupAll && i.IsGroupHeader);

                // With no header rows besides the "all" row, the lock step is skipped and the
                // plain on/off icon stays.
                if (estiasHeader.Count() > 0)
                {
                    // The lock icon replaces the on/off icon only when every unit header is
                    // prohibited. One unprohibited unit leaves the plain icon, and IsProhibitOnOff
                    // is then left as it was.
                    var estiasAllProhibit = estiasHeader.All(i => i.IsZoneOnOffProhibit());

                    if (estiasAllProhibit)
                    {
                        estiaItems[0].IsProhibitOnOff = true;
                        if (estiaItems[0].ZonePowerStatus == Constants.ESTIA_ZONE_POWER_STATUS.ON)
                        {
                            estiaItems[0].PowerOnOffImg = "on_40_lock";
                        }
                        else
                        {
                            estiaItems[0].PowerOnOffImg = "off_40_lock";
                        }
                    }
                }
            }
        }

        /// <summary>
        /// async void command target with no catch of its own; the two menu methods it calls catch
        /// their own exceptions.
        /// </summary>
        protected async void ContextMenuHandler(EstiaListItemModel param)
        {
            if (param.IsGroupAll)
            {
                await DisplayContextMenuForAllGroup(param);
            }
            else
            {
                await DisplayContextMenuForEstia(param);
            }
        }

        protected virtual async Task DisplayContextMenuForAllGroup(EstiaListItemModel param)
        {
            try
            {
                // The menu is suppressed when the home screen is not in front.
                if (!HomePageViewModel._isHomeScreenActive)
                {
                    return;
                }
                string action = string.Empty;

                // On Android the cancel text goes in the cancel position and the destroy slot is
                // left empty. On other platforms Cancel is passed as the cancel argument in a
                // different position, so the options show in the same order.
                if (Device.RuntimePlatform.Equals("Android"))
                {
                    // The sheet title is the row name in double quotes followed by the localized
                    // details label.
                    action = await UserDialogs.Instance.ActionSheetAsync("\"" + param.ItemName + "\" " + AppResources.details,
                       string.Empty, AppResources.Cancel, null,
                       AppResources.OperationSettingsMenuOption,
                       AppResources.EstiaSensorInformation,
                       AppResources.DeleteEstiaMenuOption);
                }
                else
                {
                    action = await UserDialogs.Instance.ActionSheetAsync("\"" + param.ItemName + "\" " + AppResources.details,
                       AppResources.Cancel, null, null,
                       AppResources.OperationSettingsMenuOption,
                       AppResources.EstiaSensorInformation,
                       AppResources.DeleteEstiaMenuOption);
                }




                // The result is compared with the localized option labels; any other value, such
                // as the cancel label, matches no branch and nothing happens.
                if (action == AppResources.OperationSettingsMenuOption)
                {
                    await OperationSettingsForAll();
                }
                else if (action == AppResources.EstiaSensorInformation)
                {
                    if (!Utility.IsNetworkAvilable())
                    {
                        Utility.ShowAlertMessageAysnc(AppResources.Alert, AppResources.DeviceisofflinePleasecheckinternetconnectivity);
                        return;
                    }
                    var parameters = new NavigationParameters();
                    var estias = new List<EstiaSensorInformationRequest>();

                    // One sensor request per header row other than the "all" row, each with
                    // IsDisplayEstiaName true; the single-unit menu sends one request with it
                    // false.
                    foreach (var item in EstiaListItems)
                    {
                        if (item.IsGroupHeader && !item.IsGroupAll)
                        {
                            var estia = new EstiaSensorInformationRequest()
                            {
                                EstiaName = item.ItemName,
                                DeviceUniqueId = item.DeviceUniqueId,
                                IsDisplayEstiaName = true
                            };
                            estias.Add(estia);
                        }
                    }

                    // With no units the page is not opened and an alert is shown instead.
                    if (estias.Count > 0)
                    {
                        parameters.Add("Title", AppResources.AllEstiaSensorInfo);
                        parameters.Add("EstiaList", estias);
                        await _navigationService.NavigateAsync("EstiaSensorInformationPage", parameters);
                    }
                    else
                    {
                        BasePageModel.ShowAlert(AppResources.NoEstiaExists);
                    }
                }
                else if (action == AppResources.DeleteEstiaMenuOption)
                {
                    if (!Utility.IsNetworkAvilable())
                    {
                        Utility.ShowAlertMessageAysnc(AppResources.Alert, AppResources.DeviceisofflinePleasecheckinternetconnectivity);
                        return;
                    }

                    var estiaItems = EstiaListItems.Where(x => x.IsGroupHeader && !x.IsGroupAll).ToList();

                    if (estiaItems != null && estiaItems.Count() > 0)
                    {
                        // The popup push is queued on the main thread, and the subscription below
                        // is registered right after; the popup reports the chosen device ids
                        // through "DeleteGroupEstiaData".
                        Device.BeginInvokeOnMainThread(() =>
                        {
                            var page = new DeleteGroupEstiaPopupPage(estiaItems);
                            if (Navigation != null)
                            {
                                Navigation.PushPopupAsync(page);
                            }
                        });
                        // Unsubscribing first stops repeated menu use from stacking handlers,
                        // which would delete the same units several times.
                        MessagingCenter.Unsubscribe<DeleteGroupEstiaPopupPage, List<string>>(this, "DeleteGroupEstiaData");
                        MessagingCenter.Subscribe<DeleteGroupEstiaPopupPage, List<string>>(this, "DeleteGroupEstiaData", DeleteGroupEstiaCommand);
                    }
                    else
                    {
                        BasePageModel.ShowAlert(AppResources.NoEstiaExists);
                    }
                }
            }
            catch (Exception ex)
            {
                Utility.HandleExceptionWithoutAlert(ex);
            }
        }

        /// <summary>
        /// Receives the device ids chosen in the group delete popup and builds one mapping request
        /// per id, with an empty ACId and the consumer master id. All requests go in a single batch
        /// call under a loading dialog. An args value that is not a List&lt;string&gt; becomes null
        /// and the loop throws into the catch, which reacts only to a first token expiry. The
        /// subscription stays registered afterwards.
        /// </summary>
        public async void DeleteGroupEstiaCommand(object sender, object args)
        {
            try
            {
                if (args == null)
                {
                    return;
                }

                var deleteEstias = args as List<string>;
                var acServices = new ACDeviceServices();
                var acMapping = new List<DeleteAcMappingRequest>();

                foreach (var acMap in deleteEstias)
                {
                    var df = new DeleteAcMappingRequest()
                    {
                        ACId = "",
                        ConsumerMasterId = ConsumerMasterID,
                        DeviceUniqueId = acMap
                    };
                    acMapping.Add(df);
                }

                // The offline check comes after the list is built but before any request. Being
                // offline abandons the delete without retrying.
                if (acMapping != null && acMapping.Count > 0)
                {
                    if (!Utility.IsNetworkAvilable())
                    {
                        Utility.ShowAlertMessageAysnc(AppResources.Alert, AppResources.DeviceisofflinePleasecheckinternetconnectivity);
                        return;
                    }
                    acServices = new ACDeviceServices();
                    DeleteAcMappingResponse res;
                    // The loading dialog is disposed when the using block ends, also when the
                    // delete call throws.
                    using (var prog = UserDialogs.Instance.Loading(AppResources.LoadingDots))
                    {
                        res = await acServices.DeleteMultipleACs(acMapping);
                    }

                    // Only a null response counts as failure. A response returned with an error
                    // still triggers the refresh.
                    if (res != null)
                    {
                        // Only this tab's list is reloaded here; the single delete additionally
                        // reloads the mapping count through the home page.
                        await RefreshACList();
                    }
                    else
                    {
                        BasePageModel.ShowAlert(AppResources.couldnotdeleteEstia);
                    }
                }

            }
            catch (Exception ex)
            {
                if (!string.IsNullOrEmpty(ex.Message))
                {
                    if (ex.Message.Contains(AppResources.TokenExpired) && !App.IsTokenExpired)
                    {
                        BasePageModel.ShowAlert(ex.Message);
                        App.IsTokenExpired = true;
                        ((App)Application.Current).InitializeLoginPage();
                    }
                }
            }
        }

        /// <summary>
        /// Same structure as the "all" menu, with a rename option added and each option acting on
        /// the row's one unit.
        /// </summary>
        protected virtual async Task DisplayContextMenuForEstia(EstiaListItemModel param)
        {
            try
            {
                if (!HomePageViewModel._isHomeScreenActive)
                {
                    return;
                }
                string action = string.Empty;

                if (Device.RuntimePlatform.Equals("Android"))
                {
                    action = await UserDialogs.Instance.ActionSheetAsync("\"" + param.ItemName + "\" " + AppResources.details,
                       string.Empty, AppResources.Cancel, null,
                       AppResources.OperationSettingsMenuOption,
                       AppResources.EstiaSensorInformation,
                       AppResources.ChangeNameMenuOption,
                       AppResources.DeleteEstiaMenuOption);
                }
                else
                {
                    action = await UserDialogs.Instance.ActionSheetAsync("\"" + param.ItemName + "\" " + AppResources.details,
                       AppResources.Cancel, null, null,
                       AppResources.OperationSettingsMenuOption,
                       AppResources.EstiaSensorInformation,
                       AppResources.ChangeNameMenuOption,
                       AppResources.DeleteEstiaMenuOption);
                }




                if (action == AppResources.OperationSettingsMenuOption)
                {
                    // Opens the same settings page as a tap on the row.
                    OpenAcConfigurationPage(param);
                }
                else if (action == AppResources.ChangeNameMenuOption)
                {
                    if (!Utility.IsNetworkAvilable())
                    {
                        Utility.ShowAlertMessageAysnc(AppResources.Alert, AppResources.DeviceisofflinePleasecheckinternetconnectivity);
                        return;
                    }
                    // The backing field is set directly, without a property-changed event.
                    // ChangeACNameCommand reads it to learn which unit is being renamed.
                    _selectedEstiaItemListView = param;

                    Device.BeginInvokeOnMainThread(() =>
                    {
                        var page = new ChangeacNamePopupPage(param.ItemName, true);
                        if (Navigation != null)
                        {
                            Navigation.PushPopupAsync(page);
                        }
                    });
                    // Unsubscribing first keeps one handler per rename; ChangeACNameCommand also
                    // unsubscribes on its first call.
                    MessagingCenter.Unsubscribe<ChangeacNamePopupPage, string>(this, "AddAcName");
                    MessagingCenter.Subscribe<ChangeacNamePopupPage, string>(this, "AddAcName", ChangeACNameCommand);
                }
                else if (action == AppResources.EstiaSensorInformation)
                {
                    if (!Utility.IsNetworkAvilable())
                    {
                        Utility.ShowAlertMessageAysnc(AppResources.Alert, AppResources.DeviceisofflinePleasecheckinternetconnectivity);
                        return;
                    }
                    var parameters = new NavigationParameters();
                    var estias = new List<EstiaSensorInformationRequest>();
                    // A single request with IsDisplayEstiaName false; the page title is the unit
                    // name followed by " Temp.".
                    var item = new EstiaSensorInformationRequest()
                    {
                        EstiaName = param.ItemName,
                        DeviceUniqueId = param.DeviceUniqueId,
                        IsDisplayEstiaName = false
                    };
                    estias.Add(item);
                    parameters.Add("Title", param.ItemName + " Temp.");
                    parameters.Add("EstiaList", estias);
                    await _navigationService.NavigateAsync("EstiaSensorInformationPage", parameters);
                }
                else if (action == AppResources.DeleteEstiaMenuOption)
                {
                    if (!Utility.IsNetworkAvilable())
                    {
                        Utility.ShowAlertMessageAysnc(AppResources.Alert, AppResources.DeviceisofflinePleasecheckinternetconnectivity);
                        return;
                    }

                    // The popup takes a collection, so the one unit is wrapped as a single
                    // HomeAcBindableGroup holding its name and id.
                    var estiaTobeDeleted = new ObservableCollection<HomeAcBindableGroup>()
                    {
                        new HomeAcBindableGroup()
                        {
                            Name = param.ItemName,
                            DeviceUniqueId = param.DeviceUniqueId
                        }
                    };

                    Device.BeginInvokeOnMainThread(() =>
                    {
                        var page = new FactoryResetPopupPage(estiaTobeDeleted);
                        if (Navigation != null)
                        {
                            Navigation.PushPopupAsync(page);
                        }
                    });

                    // The subscription is for DeleteACPopupPage, while the page shown is
                    // FactoryResetPopupPage. The handler runs only when a DeleteACPopupPage sends
                    // "DeleteSingleACData".
                    MessagingCenter.Unsubscribe<DeleteACPopupPage, HomeAcBindableGroup>(this, "DeleteSingleACData");
                    MessagingCenter.Subscribe<DeleteACPopupPage, HomeAcBindableGroup>(this, "DeleteSingleACData", DeleteSingleACCommand);
                }
            }
            catch (Exception ex)
            {
                Utility.HandleExceptionWithoutAlert(ex);
            }
        }

        /// <summary>
        /// Handles the single delete message: it builds one mapping request for the unit's
        /// DeviceUniqueId with an empty ACId and the consumer master id, checks the network, and
        /// sends it under a loading dialog. A non-null response reloads the mapping count and then
        /// the parent list; a null one shows an alert. Among exceptions, only a first token expiry
        /// gets a reaction.
        /// </summary>
        public async void DeleteSingleACCommand(object sender, object args)
        {
            try
            {
                if (args == null)
                {
                    return;
                }

                var deleteEstia = args as HomeAcBindableGroup;
                var acServices = new ACDeviceServices();
                acServices = new ACDeviceServices();
                var acMapping = new DeleteAcMappingRequest()
                {
                    ACId = "",
                    ConsumerMasterId = ConsumerMasterID,
                    DeviceUniqueId = deleteEstia.DeviceUniqueId
                };


                if (acMapping != null)
                {
                    if (!Utility.IsNetworkAvilable())
                    {
                        Utility.ShowAlertMessageAysnc(AppResources.Alert, AppResources.DeviceisofflinePleasecheckinternetconnectivity);
                        return;
                    }
                    DeleteAcMappingResponse res;
                    using (var prog = UserDialogs.Instance.Loading(AppResources.LoadingDots))
                    {
                        res = await acServices.DeleteACmapping(acMapping);
                    }

                    if (res != null)
                    {
                        // After a single unit is deleted, the mapping count is fetched before the
                        // list refresh so the add limit reflects the removal.
                        _homePageViewModel.IsLoading = true;
                        IsListVisible = false;
                        await _homePageViewModel.GetConsumerACMappingCount();
                        await _homePageViewModel.RefreshACList();
                        IsListVisible = true;
                        _homePageViewModel.IsLoading = false;
                    }
                    else
                    {
                        BasePageModel.ShowAlert(AppResources.couldnotdeleteEstia);
                    }
                }

            }
            catch (Exception ex)
            {
                if (!string.IsNullOrEmpty(ex.Message))
                {
                    if (ex.Message.Contains(AppResources.TokenExpired) && !App.IsTokenExpired)
                    {
                        BasePageModel.ShowAlert(ex.Message);
                        App.IsTokenExpired = true;
                        ((App)Application.Current).InitializeLoginPage();
                    }
                }
            }
        }

        /// <summary>
        /// Handles the text sent back by the rename popup. The name is trimmed and compared with
        /// the current row name; a new non-empty name is sent with the row's Id, and success
        /// reloads the list while failure shows the server message or a default alert.
        /// </summary>
        public async void ChangeACNameCommand(object sender, object args)
        {
            try
            {
                // The subscription is removed on first delivery, so each rename popup updates the
                // name at most once.
                MessagingCenter.Unsubscribe<ChangeacNamePopupPage, string>(this, "AddAcName");
                if (args == null)
                {
                    return;
                }
                string acName = args as string;
                // An args value that is not a string becomes null, and Trim throws into the catch,
                // which logs it.
                acName = acName.Trim();
                // An empty name, or a name unchanged after trimming, is ignored without a request.
                if (!string.IsNullOrEmpty(acName) && !acName.Equals(_selectedEstiaItemListView.ItemName))
                {
                    if (SelectedEstiaItemListView != null)
                    {
                        var acServices = new ACDeviceServices();
                        var ac = new ACList()
                        {
                            Id = _selectedEstiaItemListView.Id,
                            Name = acName
                        };

                        if (ac != null)
                        {
                            UserDialogs.Instance.ShowLoading(AppResources.ChangeEstiaNameLoaderMessage);
                            // The loading dialog stays up for the whole request.
                            var result = await acServices.ChangeACName(ac);
                            // HideLoading is skipped if ChangeACName throws. The finally block
                            // hides only the base progress bar.
                            UserDialogs.Instance.HideLoading();

                            if (result.IsSuccess)
                            {
                                await RefreshACList();
                            }
                            else
                            {
                                if (!string.IsNullOrEmpty(result.Message))
                                {
                                    BasePageModel.ShowAlert(result.Message);
                                }
                                else
                                {
                                    BasePageModel.ShowAlert(AppResources.ErrorRenameEstia);
                                }

                            }
                        }
                        else
                        {
                            BasePageModel.ShowAlert(AppResources.Pleaseprovideallinputs);
                            return;
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                Utility.HandleExceptionWithoutAlert(ex);
            }
            finally
            {
                // Runs on every exit path, including the early returns.
                BasePageModel.HideProgressbar();
            }
        }
        #endregion Command Handlers

        /// <summary>
        /// Declared with new, so a call through a base-class reference runs the base version
        /// directly; this body only forwards to it.
        /// </summary>
        public new void OnNavigatedTo(INavigationParameters parameters)
        {
            base.OnNavigatedTo(parameters);
        }

        /// <summary>
        /// Same pass-through for leaving the page; it hides the base method rather than overriding
        /// it.
        /// </summary>
        public new void OnNavigatedFrom(INavigationParameters parameters)
        {
            base.OnNavigatedFrom(parameters);
        }

    }
}
