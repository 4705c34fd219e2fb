/*
 * Demo-mode version of the home page AC list: editing actions (add AC, rename, delete, add or
 * delete group) only show AppResources.DemoAlertError, while refresh, device-state queries, group
 * AC selection and settings navigation still run. RefreshACList uses HomeDataFactory data for the
 * AIR_CONDITIONER tab and passes other tabs to the injected DMHomePageViewModel. Choosing ACs for
 * a group takes two steps. DisplayContextMenuForGroup stores groupidSelected, opens
 * SelectACFromGroupPopupPage and subscribes to the "AddActoGroup" message. SelectAcCommand then
 * handles that message and unsubscribes. State is shared through inherited lists (AcGroupList,
 * ACList), IsBusy flags, the settingsForGroup and settingsForAllAc flags, and static Constants
 * fields.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using Acr.UserDialogs;
using Prism.Navigation;
using Rg.Plugins.Popup.Extensions;
using SmartAC.common;
using SmartAC.Demo;
using SmartAC.Helper;
using SmartAC.Interfaces.LoggingService;
using SmartAC.Models.ACServices;
using SmartAC.Resx;
using SmartAC.Services.GroupServices;
using SmartAC.Views;
using Xamarin.Forms;

namespace SmartAC.ViewModels
{
    /// <summary>
    /// Keeps the base class behaviour for power toggling and operation settings and swaps only the
    /// data sources and the editing actions.
    /// </summary>
    public class DMHomePageACListViewModel : HomePageACListViewModel
    {
        #region Local Variables

        /// <summary>
        /// Held separately from the base reference so RefreshACList can pass non-AIR_CONDITIONER
        /// tabs to the derived home page view model's own refresh.
        /// </summary>
        private DMHomePageViewModel _homePageViewModel;

        #endregion

        #region Constructor

        public DMHomePageACListViewModel(INavigationService navigationService, GroupServices groupServices, DMHomePageViewModel homePageViewModel) : base(navigationService, groupServices, homePageViewModel)
        {
            _homePageViewModel = homePageViewModel;

            // The add-AC action ignores its parameter and only tells the user the feature is not
            // available in the demo.
            AddAcCommand = new Command<HomeAcBindableGroup>((param) => {
                BasePageModel.ShowAlert(AppResources.DemoAlertError);
            });

            StatusButtonCommand = new Command<HomeAcBindableGroup>((param) =>
            {
                PowerButtonHandler(param, false); // Calling base method
            });
        }
        #endregion

        #region Public Methods

        /// <summary>
        /// Checks cloud reachability first, so when offline no IsBusy flag is touched and only the
        /// offline alert appears. When online, every group and AC row is marked busy before the
        /// data is chosen. On the AIR_CONDITIONER tab a failed response gives a logged message and
        /// a retry alert, and a successful one updates the UI.
        /// </summary>
        public override async Task RefreshACList()
        {
            try
            {
                bool isReachable = await HomeDataFactory.IsCloudReachable();
                if (isReachable)
                {
                    if (AcGroupList != null)
                    {
                        foreach (var item in AcGroupList)
                        {
                            item.IsBusy = true;
                        }
                    }

                    if (ACList != null)
                    {
                        foreach (var ac in ACList)
                        {
                            ac.IsBusy = true;
                        }
                    }
                    // The demo response is built locally and is only inspected on the SOLVIMEX
                    // tab. Other tabs are handed to the home page view model. The call there is
                    // not awaited.
                    var solvimexACResponse = HomeDataFactory.CreateSolvimexACResponseData();
                    if (SelectedACTypeTab == ACTypeTabEnum.AIR_CONDITIONER)
                    {
                        // A failed response is logged only when it carries a message, but the
                        // retry alert is shown in both cases.
                        if (!solvimexACResponse.IsSuccess)
                        {
                            if (!string.IsNullOrEmpty(solvimexACResponse?.Message))
                            {
                                logger.LogEvent(EventLevel.Exception, solvimexACResponse.Message, null);
                            }
                            ShowRetryAlert();
                        }
                        else if (solvimexACResponse?.IsSuccess == true)
                        {
                            if (solvimexACResponse?.ResObj != null && solvimexACResponse != null)
                            {
                                if (solvimexACResponse.ResObj?.Count > 0)
                                {
                                    // The time zone is taken from the first AC only and only while
                                    // Constants.timeZoneName is still empty. For example, if a
                                    // first refresh stores one zone and a later response reports
                                    // another, the stored one is kept.
                                    if (!string.IsNullOrEmpty(solvimexACResponse?.ResObj[0]?.TimeZone) && string.IsNullOrEmpty(Constants.timeZoneName))
                                    {
                                        Constants.timeZoneName = solvimexACResponse?.ResObj[0]?.TimeZone;
                                    }

                                    UpdateHomepageUI(solvimexACResponse, false);
                                }
                            }

                            // Set on any successful response, even one with a null or empty
                            // ResObj, so the list is shown even when nothing was passed to
                            // UpdateHomepageUI.
                            IsListVisible = true;
                        }
                    }
                    else
                    {
                        this._homePageViewModel.RefreshACList();
                    }
                }
                else
                {
                    // Offline case: the cloud check failed, so nothing was marked busy and no data
                    // was requested.
                    ShowRetryAlert(AppResources.Alert, AppResources.DeviceisofflinePleasecheckinternetconnectivity);
                }
            }
            catch (Exception ex)
            {
                // Exceptions with an empty message are ignored. A token-expired message sends the
                // user to login only once, guarded by App.IsTokenExpired, and any later token
                // errors stay silent. All other messages get the generic retry alert.
                if (!string.IsNullOrEmpty(ex.Message))
                {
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
                // Stamped in finally, so offline, failed and successful attempts all record the
                // time of the last refresh.
                this.lastRefreshACTime = DateTime.Now;
            }
        }

        /// <summary>
        /// Does nothing unless the home screen is active. Offers operation settings, AC selection
        /// and rename, and compares the returned text with the localized option strings, so a
        /// cancel or any other text matches no branch.
        /// </summary>
        protected override async Task DisplayContextMenuForGroup(HomeAcBindableGroup param)
        {
            try
            {
                if (HomePageViewModel._isHomeScreenActive)
                {
                    string result = "";
                    // The two calls differ only in where AppResources.Cancel goes: on Android it
                    // is the third argument with an empty second argument, on other platforms it
                    // is the second argument.
                    if (Device.RuntimePlatform.Equals("Android"))
                    {
                        result = await UserDialogs.Instance.ActionSheetAsync("\"" + param.GroupOrAcName + "\" " + AppResources.details, string.Empty, AppResources.Cancel, null, AppResources.OperationSettingsMenuOption, AppResources.Selectacs, AppResources.ChangeNameMenuOption);
                    }
                    else
                    {
                        result = await UserDialogs.Instance.ActionSheetAsync("\"" + param.GroupOrAcName + "\" " + AppResources.details, AppResources.Cancel, null, null, AppResources.OperationSettingsMenuOption, AppResources.Selectacs, AppResources.ChangeNameMenuOption);
                    }

                    if (result == AppResources.ChangeNameMenuOption)
                    {
                        BasePageModel.ShowAlert(AppResources.DemoAlertError);
                    }
                    else if (result == AppResources.Selectacs)
                    {
                        // AC selection needs the network, so it stops here with an alert before
                        // any list is built or any subscription is made.
                        if (!Utility.IsNetworkAvilable())
                        {
                            Utility.ShowAlertMessageAysnc(AppResources.Alert, AppResources.DeviceisofflinePleasecheckinternetconnectivity);
                            return;
                        }

                        // Kept in a field because SelectAcCommand builds its mapping request from
                        // it later, when the popup's message arrives.
                        groupidSelected = param.GroupOrAcId;
                        // Candidates are non-header rows that belong to this group or are listed
                        // under the all-ACs group. Of these, rows whose GroupId equals
                        // param.GroupId are pre-checked. For example, if both ids are "G1", an AC
                        // in G1 appears checked and an AC found only under all ACs appears
                        // unchecked.
                        var noGroupitems = AcGroupList.Where(x => (x.GroupId == param.GroupOrAcId || x.GroupName == AppResources.allACs) && !x.IsGroupHeader).ToList();
                        List<HomeAcBindableGroup> selectedList = noGroupitems.Where(a => a.GroupId == param.GroupId).ToList<HomeAcBindableGroup>();
                        if (selectedList != null)
                        {
                            foreach (var item in selectedList)
                            {
                                item.IsChecked = true;
                            }

                            // Repeated entries are removed before the collection is handed to the
                            // popup, because the same AC can match both the group and the all-ACs
                            // condition.
                            var selectedItemsList = new ObservableCollection<HomeAcBindableGroup>(noGroupitems.Distinct());
                            if (selectedItemsList != null)
                            {
                                if (selectedItemsList.Count() > 0)
                                {
                                    // The popup is pushed on the main thread. The groupName field
                                    // passed to it is set outside this method.
                                    Device.BeginInvokeOnMainThread(async () =>
                                    {
                                        var popupPage = new SelectACFromGroupPopupPage(selectedItemsList, groupName);
                                        if (Navigation != null)
                                        {
                                            await Navigation.PushPopupAsync(popupPage, true);
                                        }
                                    });
                                    // The subscription is made right after the popup is scheduled,
                                    // and the return skips the no-AC alert. SelectAcCommand
                                    // removes the subscription on its first message, so opening
                                    // the menu again does not stack handlers.
                                    MessagingCenter.Subscribe<SelectACFromGroupPopupPage, ObservableCollection<string>>(this, "AddActoGroup", SelectAcCommand);
                                    return;
                                }
                                // Reached only when no candidate row was found for this group.
                                BasePageModel.ShowAlert(AppResources.NoAcUndergroup);
                            }
                        }
                    }
                    else if (result == AppResources.OperationSettingsMenuOption)
                    {
                        await OperationSettingsForGroup(param);
                    }
                }
            }
            catch (Exception ex)
            {
                // Any error in the group menu is only logged, with no alert to the user.
                logger.LogEvent(EventLevel.Exception, ex.Message, ex.StackTrace);
            }
        }

        /// <summary>
        /// Handler for the popup's "AddActoGroup" message. It unsubscribes first, so each popup
        /// result is handled at most once, even when args is null. It then copies the chosen ids
        /// into the shared lst list and replaces AcGroupList with the list that
        /// HomeDataFactory.AddRemoveAcgroup returns.
        /// </summary>
        protected override void SelectAcCommand(object sender, object args)
        {
            try
            {
                MessagingCenter.Unsubscribe<SelectACFromGroupPopupPage, ObservableCollection<string>>(this, "AddActoGroup");
                if (args == null)
                {
                    return;
                }
                // If args is not a string collection, selectedItemsList is null and the loop below
                // throws. That error reaches the catch and is dropped unless it carries the
                // token-expired text.
                var selectedItemsList = args as ObservableCollection<string>;
                // lst is reused between calls, so it is emptied to hold exactly this message's
                // ids. The request below keeps a reference to this same list object.
                if (lst.Count > 0)
                {
                    lst.Clear();

                }
                foreach (string selecteditem in selectedItemsList)
                {
                    lst.Add(selecteditem);
                }
                AddRemoveAcMappingRequest acmappingrequest = new AddRemoveAcMappingRequest()
                {
                    GroupId = groupidSelected,
                    ACIdList = lst,
                    GroupIdforAll = Constants.groupId
                };

                if (acmappingrequest != null)
                {
                    AcGroupList = HomeDataFactory.AddRemoveAcgroup(acmappingrequest, AcGroupList);
                }
            }
            catch (Exception ex)
            {
                // Only token-expired errors are acted on, once per App.IsTokenExpired, and every
                // other failure leaves AcGroupList unchanged with no alert.
                if (!string.IsNullOrEmpty(ex.Message) && ex.Message.Contains(AppResources.TokenExpired) && !App.IsTokenExpired)
                {
                    BasePageModel.ShowAlert(ex.Message);
                    App.IsTokenExpired = true;
                    ((App)Application.Current).InitializeLoginPage();
                }
            }
        }

        /// <summary>
        /// Unlike the group menu, this one does not check whether the home screen is active. Rename
        /// and delete only show the demo alert, and operation settings opens the configuration
        /// page.
        /// </summary>
        protected override async Task DisplayContextMenuForAC(HomeAcBindableGroup param)
        {
            try
            {
                string result = "";
                if (Device.RuntimePlatform.Equals("Android"))
                {
                    result = await UserDialogs.Instance.ActionSheetAsync("\"" + param.GroupOrAcName + "\" " + AppResources.details, string.Empty, AppResources.Cancel, null, AppResources.OperationSettingsMenuOption, AppResources.ChangeNameMenuOption, AppResources.deleteac);
                }
                else
                {
                    result = await UserDialogs.Instance.ActionSheetAsync("\"" + param.GroupOrAcName + "\" " + AppResources.details, AppResources.Cancel, null, null, AppResources.OperationSettingsMenuOption, AppResources.ChangeNameMenuOption, AppResources.deleteac);
                }

                if (result == AppResources.ChangeNameMenuOption)
                {
                    BasePageModel.ShowAlert(AppResources.DemoAlertError);
                }
                else if (result == AppResources.deleteac)
                {
                    BasePageModel.ShowAlert(AppResources.DemoAlertError);
                }
                else if (result == AppResources.OperationSettingsMenuOption)
                {
                    await OpenAcConfigurationPage(param);
                }
            }
            catch (Exception ex)
            {
                logger.LogEvent(EventLevel.Exception, ex.Message, ex.StackTrace);
            }
        }

        #endregion

        #region Polymorphic Methods

        /// <summary>
        /// Marks every AC and group busy, queries connection state for all DeviceUniqueIds in one
        /// call and then classifies each AC. A response entry whose DeviceId contains the AC's id
        /// is the match, and the first such entry wins. For example, AC "abc" matches "x-abc-1". An
        /// exact "Connected" state means online. Any other state counts as offline and sets the
        /// wifi-off icon. No match sets the error icon and Invalid, and that AC is not counted as
        /// offline.
        /// </summary>
        protected override async Task GetAcDevicesState(List<HomeAcBindableGroup> acList)
        {
            try
            {
                int acOfflineCount = 0;
                List<string> acIds = new List<string>();
                acList.ForEach(ac =>
                {
                    ac.IsBusy = true;
                    acIds.Add(ac.DeviceUniqueId);
                });
                if (AcGroupList != null)
                {
                    foreach (var item in AcGroupList)
                    {
                        item.IsBusy = true;
                    }
                }
                var res = await HomeDataFactory.GetDeviceState(acIds);
                if (res != null && res.IsSuccess && res.ResObj != null && res.ResObj.Length > 0)
                {
                    acList.ForEach(ac =>
                    {
                        var acdata = Array.Find(res.ResObj, el =>
                        {
                            if (string.IsNullOrEmpty(el?.DeviceId) || string.IsNullOrEmpty(ac?.DeviceUniqueId))
                            {
                                return false;
                            }

                            return (el.DeviceId.Contains(ac.DeviceUniqueId));
                        });

                        if (!string.IsNullOrEmpty(acdata?.DeviceId))
                        {
                            if (acdata.ConnectionState != "Connected")
                            {
                                acOfflineCount++;
                                ac.PowerOnOffImg = "wifi_off_40_24";
                                ac.AcDeviceState = Helper.AcDeviceState.Disconnected;
                            }
                            else
                            {
                                ac.AcDeviceState = Helper.AcDeviceState.Connected;
                            }
                        }
                        else
                        {
                            ac.PowerOnOffImg = "error_24_new";
                            ac.AcDeviceState = Helper.AcDeviceState.Invalid;
                        }
                    });
                }
                // Compares the offline count with the list size. An empty acList gives 0 >= 0, so
                // the all-ACs header also gets the offline icon. A failed response leaves the
                // count at 0, so a non-empty list changes nothing here.
                if (acOfflineCount >= acList.Count)
                {
                    var allACGroup = AcGroupList.Where(ac => ac.GroupName == AppResources.allACs && ac.IsGroupHeader).FirstOrDefault();
                    allACGroup.PowerOnOffImg = "wifi_off_40";
                }

                // Housekeeping
                foreach (var group in AcGroupList.Where(ac => ac.IsGroupHeader && !ac.GroupOrAcName.Equals(AppResources.allACs)))
                {
                    // For each named group, the group's rows in AcGroupList are compared with its
                    // offline rows in acList. For example, 3 rows with 3 offline sets the group's
                    // icon, and 3 rows with 2 offline leaves it unchanged. A group with no rows
                    // gives 0 == 0 and also gets the offline icon. The icon is only set here and
                    // never reset.
                    int totalAcCount = AcGroupList.Where(ac => !ac.IsGroupHeader && ac.GroupId == group.GroupOrAcId).Count();
                    int offlineAcCount = acList.Where(ac => ac.GroupId == group.GroupOrAcId && ac.PowerOnOffImg.Equals("wifi_off_40_24")).Count();
                    if (totalAcCount == offlineAcCount)
                    {
                        group.PowerOnOffImg = "wifi_off_40";
                    }
                }
            }
            catch (Exception ex)
            {
                Utility.HandleExceptionWithoutAlert(ex);
            }
            finally
            {
                // Busy flags are cleared in finally, so the spinners stop whether the query
                // succeeded, failed or threw.
                acList.ForEach(ac => ac.IsBusy = false);
                if (AcGroupList != null)
                {
                    foreach (var item in AcGroupList)
                    {
                        item.IsBusy = false;
                    }
                }
            }
        }

        /// <summary>
        /// Add-group and delete-group only show the demo alert, and operation settings applies to
        /// all ACs. This method has no try/catch of its own, so errors go to its caller.
        /// </summary>
        protected override async Task DisplayContextMenuForAllGroup(HomeAcBindableGroup param)
        {
            string result = "";
            if (Device.RuntimePlatform.Equals("Android"))
            {
                result = await UserDialogs.Instance.ActionSheetAsync("\"" + param.GroupOrAcName + "\" " + AppResources.details, string.Empty, AppResources.Cancel, null, AppResources.AddgroupMenuOption, AppResources.DeletegroupMenuOption, AppResources.OperationSettingsMenuOption);
            }
            else
            {
                result = await UserDialogs.Instance.ActionSheetAsync("\"" + param.GroupOrAcName + "\" " + AppResources.details, AppResources.Cancel, null, null, AppResources.AddgroupMenuOption, AppResources.DeletegroupMenuOption, AppResources.OperationSettingsMenuOption);
            }
            if (result == AppResources.AddgroupMenuOption)
            {
                BasePageModel.ShowAlert(AppResources.DemoAlertError);
            }
            else if (result == AppResources.DeletegroupMenuOption)
            {
                BasePageModel.ShowAlert(AppResources.DemoAlertError);
            }
            else if (result == AppResources.OperationSettingsMenuOption)
            {
                await OperationSettingsForAll();
            }
        }

        /// <summary>
        /// Stops with an alert when offline. For a non-header row it stores the AC's target id and
        /// id in Constants when they are non-empty, and picks the title from the settings mode.
        /// Header rows keep an empty title. The ESTIA tab goes to DMEstiaOperationSettingsPage and
        /// every other tab to CYRONIXOperationSettingsPage. A null param reaches
        /// param.IsGroupHeader, throws and ends in the catch.
        /// </summary>
        protected override async Task OpenAcConfigurationPage(HomeAcBindableGroup param)
        {
            try
            {
                if (HomeDataFactory.IsNetworkAvilable() == false)
                {
                    Utility.ShowAlertMessageAysnc(AppResources.Alert, AppResources.DeviceisofflinePleasecheckinternetconnectivity);
                }
                else
                {
                    string title = "";
                    if (param != null && !param.IsGroupHeader)
                    {
                        if (param.DeviceUniqueId != null && param.DeviceUniqueId != "")
                        {
                            Constants.ACtargetID = param.DeviceUniqueId;
                        }

                        if (param.Id != null && param.Id != "")
                        {
                            Constants.ACID = param.Id;
                        }

                        // The title checks the group mode before the all-ACs mode, while
                        // navigation below gives the all-ACs branch precedence when both flags are
                        // set.
                        if (settingsForGroup)
                        {
                            title = param.GroupName;
                        }
                        else if (settingsForAllAc)
                        {
                            title = AppResources.allACs;
                        }
                        else
                        {
                            title = param.GroupOrAcName;
                        }
                    }

                    var navigationParams = new NavigationParameters();
                    navigationParams.Add("Title", title);
                    navigationParams.Add("AllAcIds", AllAcIds);
                    navigationParams.Add("acidTobeSelected", acidTobeSelected);
                    navigationParams.Add("ACList", ACList);
                    var acInformation = CreateAcInfofromSelectedACListItem(param);
                    navigationParams.Add("SelectedACItemListView", acInformation);

                    // Group settings navigate only when the row has ACStateData. Otherwise the
                    // method ends without navigating, although the parameters have already been
                    // built.
                    if (settingsForGroup && !param.IsGroupHeader && !settingsForAllAc)
                    {
                        navigationParams.Add("GroupOperationSettings", settingsForGroup);
                        if (AdditionalMeritFeatures != null)
                        {
                            navigationParams.Add("AdditionalMeritFeaturesForGroup", AdditionalMeritFeatures);
                        }

                        if (param.ACStateData != null)
                        {
                            if (SelectedACTypeTab == ACTypeTabEnum.ESTIA)
                            {
                                await _navigationService.NavigateAsync("DMEstiaOperationSettingsPage", navigationParams);
                            }
                            else
                            {
                                await _navigationService.NavigateAsync("CYRONIXOperationSettingsPage", navigationParams);
                            }
                        }
                    }
                    else if (settingsForAllAc && !param.IsGroupHeader)
                    {
                        navigationParams.Add("AllOperationSettings", settingsForAllAc);
                        if (AdditionalMeritFeatures != null)
                        {
                            navigationParams.Add("AdditionalMeritFeaturesForGroup", AdditionalMeritFeatures);
                        }

                        if (SelectedACTypeTab == ACTypeTabEnum.ESTIA)
                        {
                            await _navigationService.NavigateAsync("DMEstiaOperationSettingsPage", navigationParams);
                        }
                        else
                        {
                            await _navigationService.NavigateAsync("CYRONIXOperationSettingsPage", navigationParams);
                        }
                    }
                    else if (!settingsForGroup && !param.IsGroupHeader && !settingsForAllAc && param.ACStateData != null)
                    {
                        if (SelectedACTypeTab == ACTypeTabEnum.ESTIA)
                        {
                            await _navigationService.NavigateAsync("DMEstiaOperationSettingsPage", navigationParams);
                        }
                        else
                        {
                            await _navigationService.NavigateAsync("CYRONIXOperationSettingsPage", navigationParams);
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                // Failures are handled without an alert, so the user stays on the list.
                Utility.HandleExceptionWithoutAlert(ex);
            }
        }
        #endregion
    }
}
