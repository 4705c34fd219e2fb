/*
 * Drives the home-screen list of air-conditioner units and their groups. It builds the rows from
 * the consumer's group mapping, marks offline units from a device-state query, and keeps the rows
 * current from MQTT status messages. Each row is a HomeAcBindableGroup: either a group header (the
 * all-units group first, then named groups by name) or a unit row. AcGroupList holds every row,
 * while ACList holds only the unit rows. Power presses change icons locally and send commands
 * through MQTTServicesManager. Context menus open popups whose answers come back through
 * MessagingCenter handlers that call a group or device service and then reload the list through
 * RefreshACList.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using System.Diagnostics;
using Acr.UserDialogs;
using Prism.Commands;
using Prism.Common;
using Prism.Navigation;
using Rg.Plugins.Popup.Extensions;
using SmartAC.common;
using SmartAC.Helper;
using SmartAC.Interfaces.LoggingService;
using SmartAC.Models.ACServices;
using static SmartAC.Models.ACServices.DeleteAcMappingModel;
using SmartAC.Models.MQTTServices;
using SmartAC.Resx;
using SmartAC.Services.ACServices;
using SmartAC.Services.GroupServices;
using SmartAC.Services.MQTTServices;
using SmartAC.Services.RESTServices;
using SmartAC.Views;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using System.Windows.Input;
using Device = Xamarin.Forms.Device;
using Newtonsoft.Json;

namespace SmartAC.ViewModels
{
	/// <summary>
	/// Registers for MQTT status messages when constructed. It implements INavigatedAware so that
	/// coming back to the page clears the settings-mode flags and the tied merit features.
	/// </summary>
	public class HomePageACListViewModel : HomePageListViewBasedViewModel, INavigatedAware
    {
        /// <summary>
        /// Every popup in this class is pushed through this navigation. Most pushes are skipped
        /// when it is null.
        /// </summary>
        public INavigation Navigation;
        private HomePageViewModel _homePageViewModel;
        protected GroupServices _groupServices;
        /// <summary>
        /// Row chosen from the last group or unit context menu. EditGroupNameCommand reads its
        /// GroupOrAcId when the rename popup answers, so the rename menu must set it before the
        /// popup opens.
        /// </summary>
        private HomeAcBindableGroup resObj;
        /// <summary>
        /// Device ids of the units that a group power command or group settings targets. It is
        /// passed to the settings page as the acidTobeSelected navigation parameter.
        /// </summary>
        public List<string> acidTobeSelected;
        /// <summary>
        /// Device ids of every unit row, filled by GroupOperationSettings and passed on as the
        /// AllAcIds navigation parameter.
        /// </summary>
        public List<string> AllAcIds;
        /// <summary>
        /// Unit rows of the group being acted on. OperationSettingsForGroup fills it and
        /// OperationSettingsHandler reads it, so the two must run in that order. PowerButtonHandler
        /// and GroupOnOffStatusUpdate also overwrite it.
        /// </summary>
        public List<HomeAcBindableGroup> acListTobeSelected;
        /// <summary>
        /// Name of the last named group header whose context menu was opened. It is handed to
        /// SelectACFromGroupPopupPage.
        /// </summary>
        public string groupName;
        public string _acName;
        /// <summary>
        /// Reused buffer of ids sent to the server. SelectAcCommand fills it with the popup
        /// selection and DeleteGroupCommand with group ids; each clears it before refilling.
        /// </summary>
        protected List<string> lst = new List<string>();

        /// <summary>
        /// Unit rows only, rebuilt by UpdateHomepageUI. It feeds the device-state query, the MQTT
        /// status request, the add-unit count fallback and the ACList navigation parameter.
        /// </summary>
        public List<HomeAcBindableGroup> ACList = new List<HomeAcBindableGroup>();

      
        /// <summary>
        /// Command payload for power presses. Only Power fields are written here, and
        /// Power.IsModified marks power as part of the command before it is sent.
        /// </summary>
        public ACConfiguration AcConfiguration;
        private HomeAcBindableGroup _selectedItemListview;
        /// <summary>
        /// Scratch result of parsing a unit's ACStateData. Every parse in PowerButtonHandler and
        /// UpdateHomepageUI overwrites it.
        /// </summary>
        private CommandToACConfiguration _commandToACModel = new CommandToACConfiguration();
        private CommandParser _mqttParseJasonData = new CommandParser();
        private ObservableCollection<HomeAcBindableGroup> _acGroupList = new ObservableCollection<HomeAcBindableGroup>();
        /// <summary>
        /// Settings-mode flags read by OpenAcConfigurationPage to choose the title and navigation
        /// parameters. OperationSettingsHandler and GroupOperationSettings set one and clear the
        /// other, and OnNavigatedTo clears both.
        /// </summary>
        public bool settingsForGroup;
        /// <summary>
        /// Group id for the next add/remove mapping request sent by SelectAcCommand. It is set when
        /// the group's unit-selection popup or group settings are opened.
        /// </summary>
        protected string groupidSelected;
        /// <summary>
        /// Unit rows collected by OperationSettingsForAll. GroupOperationSettings uses them to
        /// choose the representative unit.
        /// </summary>
        private List<HomeAcBindableGroup> allDetails;
        public bool settingsForAllAc;
        /// <summary>
        /// Lock for CommandRecieved, which is called for MQTT status messages.
        /// </summary>
        private object syncObject = new object();

        /// <summary>
        /// Unit chosen for renaming. GoToChangeAcName sets it and ChangeACNameCommand reads it.
        /// </summary>
        private HomeAcBindableGroup SelectedAC { get; set; }

        public ICommand ACContextMenuCommand { get; set; }

        /// <summary>
        /// Replacing the collection raises a change for AcGroupList so the view rebinds.
        /// UpdateHomepageUI builds a new collection and assigns it once rather than editing this
        /// one row by row.
        /// </summary>
        public ObservableCollection<HomeAcBindableGroup> AcGroupList
        {
            get { return _acGroupList; }
            set
            {
                _acGroupList = value;
                RaisePropertyChanged("AcGroupList");
            }
        }

        /// <summary>
        /// Row the list view reports as selected. The tap and settings handlers reset it to null
        /// after acting.
        /// </summary>
        public HomeAcBindableGroup SelectedItemListView
        {
            get { return _selectedItemListview; }
            set
            {
                _selectedItemListview = value;
                RaisePropertyChanged("SelectedItemListView");
            }
        }

        /// <summary>
        /// Creates each AcConfiguration section that the handlers write to, so later code can set
        /// Power fields without null checks. It then wires the commands and subscribes to MQTT
        /// status messages.
        /// </summary>
        public HomePageACListViewModel(INavigationService navigationService, GroupServices groupServices, HomePageViewModel homePageViewModel)
            : base(navigationService)
        {
            _groupServices = groupServices;
            _homePageViewModel = homePageViewModel;
            AcConfiguration = new ACConfiguration();
            AcConfiguration.Power = new PowerStateData();
            AcConfiguration.PowerSelection = new PowerSelectionFeature();
            AcConfiguration.SelectedMeritFeature = new SelectedMeritFeature();
            AcConfiguration.Power = new PowerStateData();
            AcConfiguration.Mode = new AcModeStateData();
            AcConfiguration.Swing = new AcSwingModeData();
            AcConfiguration.TimerStatus = new TimerData();
            AcConfiguration.SchedulerStatus = new SchedulerData();
            AcConfiguration.TimerStatus.CurrentValue = new TimerInfo();
            AcConfiguration.LedStatus = new LEDData();
            AcConfiguration.Pure = new PureDataState();
            AcConfiguration.AcFanModeData = new AcFanModeData();
            ItemSelectedCommand = new Nito.Mvvm.AsyncCommand(ItemSelectedHandler);
            ACContextMenuCommand = new Command<HomeAcBindableGroup>(async (HomeAcBindableGroup param) => await DisplayContextMenuForAC(param));
            // The unit count passed to AddACCommandHandler comes from ConsumerACCount.TotalAC when
            // that summary exists, otherwise from the number of unit rows in ACList.
            AddAcCommand = new Command<HomeAcBindableGroup>(async (HomeAcBindableGroup param) =>
             {
                 int acCount = 0;
                 if (ConsumerACCount != null)
                 {
                     acCount = ConsumerACCount.TotalAC;
                 }
                 else if (ACList != null)
                 {
                     acCount = ACList.Count();
                 }
                 await AddACCommandHandler(acCount);
             });

            // A menu request on any row goes through ContextMenuHandler, which chooses the menu by
            // row kind.
            GroupContextMenuCommand = new Command<HomeAcBindableGroup>(
                (HomeAcBindableGroup param) =>
                {
                    ContextMenuHandler(param);
                });
            // Power button on any row; PowerButtonHandler treats unit rows, named group headers
            // and the all-units header differently.
            StatusButtonCommand = new Command<HomeAcBindableGroup>(
                (HomeAcBindableGroup param) =>
                {
                    PowerButtonHandler(param);
                });
            RegisterForMessages();
        }


        /// <summary>
        /// Handles three row kinds. A named group header first stores its name in groupName for the
        /// unit-selection popup. The all-units header gets the add/delete group menu. A unit row is
        /// stored in resObj before its menu opens.
        /// </summary>
        private protected async void ContextMenuHandler(HomeAcBindableGroup param)
        {
            if (param.IsGroupHeader && param.GroupName!=AppResources.allACs)
            {
                groupName = param.GroupOrAcName;
               await  DisplayContextMenuForGroup(param);
            }
            else if (param.GroupName == AppResources.allACs && param.IsGroupHeader)
            {
                await DisplayContextMenuForAllGroup(param);
            }
            else if (!param.IsGroupHeader)
            {
                resObj = param;
                await DisplayContextMenuForAC(param);
            }
        }

        /// <summary>
        /// Runs on a row tap. Without a network it alerts and skips the operation. In both cases
        /// the selection is cleared afterwards, so tapping the same row again is reported as a new
        /// selection.
        /// </summary>
        protected async Task ItemSelectedHandler()
        {
            if (!Helper.Utility.IsNetworkAvilable())
            {
                Helper.Utility.ShowAlertMessageAysnc(AppResources.Alert, AppResources.DeviceisofflinePleasecheckinternetconnectivity);
                SelectedItemListView = null;
                return;
            }
            await PerformOperation();
            SelectedItemListView = null;
        }

        /// <summary>
        /// Reads the tapped row from SelectedItemListView. The all-units header opens settings for
        /// every unit, a named header opens settings for its group, and a unit row opens that
        /// unit's own settings. A null selection does nothing.
        /// </summary>
        protected async Task PerformOperation()
        {

            HomeAcBindableGroup param = this.SelectedItemListView;
            if (param != null)
            {
                if (param.IsGroupHeader == true && param.GroupName.Equals(AppResources.allACs))
                {
                    await OperationSettingsForAll();;
                }
                if (param.IsGroupHeader == true && !param.GroupName.Equals(AppResources.allACs))
                {
                    await OperationSettingsForGroup(SelectedItemListView);
                }
                else if (!param.IsGroupHeader)
                {
                    await OpenAcConfigurationPage(param);
                }
            }


        }

        /// <summary>
        /// Unsubscribing before subscribing keeps a single subscription to NewFCUCommandHomeScreen
        /// even if this runs more than once, so each MQTT status message is handled once.
        /// </summary>
        private void RegisterForMessages()
        {
            MessagingCenter.Unsubscribe<UserRegistrationPageViewModel>(this, "AddAcName");
            MessagingCenter.Unsubscribe<MQTTServices, CommandToACConfiguration>(this, "NewFCUCommandHomeScreen");
            MessagingCenter.Subscribe<MQTTServices, CommandToACConfiguration>(this, "NewFCUCommandHomeScreen", CommandRecieved);
        }

        /// <summary>
        /// Flips the power icon locally and, when isSendCommand is true, sends the matching power
        /// command. For a unit, off becomes on with Power.CurrentValue "30", and on becomes off
        /// with "31". An error icon offers to switch the unit off. A named header applies the new
        /// state to every unit of its group, and the all-units header to every unit; both send one
        /// group command with all their device ids.
        /// </summary>
        private protected async void PowerButtonHandler(HomeAcBindableGroup param, bool isSendCommand= true)
        {
            if (!Helper.Utility.IsNetworkAvilable())
            {
                Helper.Utility.ShowAlertMessageAysnc(AppResources.Alert, AppResources.DeviceisofflinePleasecheckinternetconnectivity);
                return;
            }
            try
            {
                // IsBusy is set while a refresh or device-state query runs, so presses during that
                // time are dropped without feedback.
                if (param.IsBusy)
                    return;
                // The parsed state supplies onOff and ErrorCode for the unit branches below.
                _commandToACModel = _mqttParseJasonData.PopulateFCUAcCommandModel(param.ACStateData);
                if (!param.IsGroupHeader)
                {
                    // Error icon: if the unit is not disconnected, its error description is shown
                    // with an option to switch it off. A disconnected unit only gets the retry
                    // alert.
                    if (param.PowerOnOffImg.Equals("error_24_new"))
                    {

                        AcDeviceState state = param.AcDeviceState;
                        if (!state.Equals(AcDeviceState.Disconnected))
                        {
                            string ErrorDescription = SmartAC.common.ErrorCodeDescription.GetErrorDescription(_commandToACModel.ErrorCode);
                            // Both OK and isSendCommand must hold. With isSendCommand false the
                            // dialog still shows, but the method returns without changing
                            // anything.
                            if (await UserDialogs.Instance.ConfirmAsync(new ConfirmConfig
                            {
                                Title = AppResources.Alert,
                                Message = ErrorDescription,

                                OkText = AppResources.AlertAcOff,
                                CancelText = AppResources.AlertBack,

                            }) && isSendCommand)
                            {
                                param.PowerOnOffImg = "off_40_24";
                                AcConfiguration.Power.PowerState = _commandToACModel.onOff;

                                AcConfiguration.Power.CurrentValue = "31";

                            }
                            else
                            {
                                return;
                            }
                        }
                        else
                        {
                            ShowRetryAlert(AppResources.AcOfflineTitle, AppResources.AcOffline);
                            return;
                        }
                    }
                    else
                    {
                        // Both offline icon names are checked here: the unit form wifi_off_40_24
                        // and the header form wifi_off_40.
                        if (param.PowerOnOffImg.Equals("wifi_off_40_24") || param.PowerOnOffImg.Equals("wifi_off_40"))
                        {
                            ShowRetryAlert(AppResources.AcOfflineTitle, AppResources.AcOffline);
                            return;
                        }
                        if (param.PowerOnOffImg.Equals("off_40_24"))
                        {
                            param.PowerOnOffImg = "on_40_24";
                            AcConfiguration.Power.PowerState = _commandToACModel.onOff;

                            // Switching on writes "30", the same value
                            // CreateAcInfofromSelectedACListItem puts at the front of the state
                            // data for a unit showing an on icon.
                            AcConfiguration.Power.CurrentValue = "30";
                        }
                        else if (param.PowerOnOffImg.Equals("on_40_24"))
                        {
                            param.PowerOnOffImg = "off_40_24";
                            AcConfiguration.Power.PowerState = _commandToACModel.onOff;

                            AcConfiguration.Power.CurrentValue = "31";
                        }
                    }
                    SmartAC.common.Constants.ACtargetID = param.DeviceUniqueId;
                    // Recomputes the icon of this unit's group header and of the all-units header
                    // from the unit icon just changed.
                    UpdateGroupOnOffStatus(param.GroupId);
                    // IsModified marks power as the changed field; the whole AcConfiguration is
                    // handed to RestartSendCommandTimer with this single device id.
                    AcConfiguration.Power.IsModified = true;
                    if (isSendCommand)
                    {
                        MQTTServicesManager.Instance.RestartSendCommandTimer(new List<string> { SmartAC.common.Constants.ACtargetID }, AcConfiguration, isGroupCommand: false);
                    }
                    
                }
                else if (param.IsGroupHeader && !param.GroupOrAcName.Equals(AppResources.allACs))
                {
                    // A named header's offline icon uses the header form wifi_off_40, which
                    // GetAcDevicesState sets when every unit in the group is offline.
                    if (param.PowerOnOffImg.Equals("wifi_off_40"))
                    {
                        ShowRetryAlert(AppResources.AcOfflineTitle, AppResources.AcOffline);
                        return;
                    }
                    if (param.PowerOnOffImg.Equals("off_40_24"))
                    {
                        param.PowerOnOffImg = "on_40_24";

                        AcConfiguration.Power.CurrentValue = "30";
                    }
                    else if (param.PowerOnOffImg.Equals("on_40_24"))
                    {
                        param.PowerOnOffImg = "off_40_24";

                        AcConfiguration.Power.CurrentValue = "31";
                    }
                    // Copies the header's new icon to each unit in the group that is not in error
                    // or offline, then recomputes the header icons.
                    GroupOnOffStatusUpdate(param.GroupId, param.PowerOnOffImg);
                    AcConfiguration.Power.IsModified = true;

                    acListTobeSelected = new List<HomeAcBindableGroup>();
                    // Unit rows of this group are matched by GroupId against the header's own id.
                    acListTobeSelected = AcGroupList.Where(x => x.GroupId == param.GroupOrAcId && !x.IsGroupHeader).ToList();
                    acidTobeSelected = new List<string>();
                    if (acListTobeSelected != null && acListTobeSelected.Count() > 0)
                    {
                        foreach (HomeAcBindableGroup item in acListTobeSelected)
                        {
                            acidTobeSelected.Add(item.DeviceUniqueId);
                        }
                        // An empty group sends nothing and shows the add-unit alert instead; the
                        // header icon has already been flipped by then.
                        if (isSendCommand)
                            MQTTServicesManager.Instance.RestartSendCommandTimer(acidTobeSelected, AcConfiguration, isGroupCommand: true);
                    }
                    else
                    {
                        BasePageModel.ShowAlert(AppResources.AddAc);
                        return;
                    }
                }
                else if (param.IsGroupHeader && param.GroupOrAcName.Equals(AppResources.allACs))
                {
                    acListTobeSelected = new List<HomeAcBindableGroup>();
                    // The all-units header covers every unit row, whatever its group.
                    acListTobeSelected = AcGroupList.Where(x => !x.IsGroupHeader).ToList();
                    if (acListTobeSelected.Count() > 0)
                    {
                        if (param.PowerOnOffImg.Equals("wifi_off_40"))
                        {
                            ShowRetryAlert(AppResources.AcOfflineTitle, AppResources.AcOffline);
                            return;
                        }
                        // When the confirmation setting is on, cancelling leaves all icons and
                        // devices unchanged.
                        if (Constants.Status_ConfirmationPopUp)
                        {
                            if (!await UserDialogs.Instance.ConfirmAsync(new ConfirmConfig
                            {
                                Title = AppResources.GroupACAlertTitle,
                                Message = AppResources.GroupSettings,

                                OkText = AppResources.SetGroupAC,
                                CancelText = AppResources.CancelCaps,

                            })) {
                                return;
                            }
                            
                        }
                        // The all-units header uses the header icon names on_40 and off_40, unlike
                        // the _24 names used by unit rows and named group headers.
                        if (param.PowerOnOffImg.Equals("off_40"))
                        {
                            param.PowerOnOffImg = "on_40";

                            AcConfiguration.Power.CurrentValue = "30";
                        }
                        else if (param.PowerOnOffImg.Equals("on_40"))
                        {
                            param.PowerOnOffImg = "off_40";

                            AcConfiguration.Power.CurrentValue = "31";
                        }
                        // Pushes the new state down to unit rows and across to the headers before
                        // the command is sent.
                        AllOnOffStatusUpdate(param.GroupId, param.PowerOnOffImg);
                        AcConfiguration.Power.IsModified = true;

                        acidTobeSelected = new List<string>();
                        if (acListTobeSelected != null && acListTobeSelected.Count() > 0)
                        {
                            foreach (HomeAcBindableGroup item in acListTobeSelected)
                            {
                                acidTobeSelected.Add(item.DeviceUniqueId);
                            }
                            if (isSendCommand)
                                MQTTServicesManager.Instance.RestartSendCommandTimer(acidTobeSelected, AcConfiguration, isGroupCommand: true);
                        }
                    }
                    else
                    {
                        // With no unit rows at all, only an alert is shown and no icon changes.
                        BasePageModel.ShowAlert(AppResources.PleasetrytoaddatleastoneAC);
                    }

                }

            }
            catch (Exception ex)
            {
                Utility.HandleExceptionWithoutAlert(ex);


            }


        }


        /// <summary>
        /// Converts the header icon name to the unit form (on_40 to on_40_24, off_40 to off_40_24)
        /// and sets it on every unit row that is not in error or offline. It then gathers every
        /// row, headers included, whose GroupName matches a unit's group. A group's rows are added
        /// once per unit in it, so the gathered list can hold repeats; GroupPowerIconStatus writes
        /// the same value to each repeat.
        /// </summary>
        private void AllOnOffStatusUpdate(string groupId, string powerOnOffImg)
        {
            List<HomeAcBindableGroup> acGroup = new List<HomeAcBindableGroup>();
            List<HomeAcBindableGroup> AllAcs = AcGroupList.Where(x => !x.IsGroupHeader).Select(a => a).ToList();
            string temp = powerOnOffImg;
            if ("on_40" == powerOnOffImg)
                powerOnOffImg = "on_40_24";
            else if ("off_40" == powerOnOffImg)
                powerOnOffImg = "off_40_24";
            foreach (HomeAcBindableGroup acs1 in AllAcs)
            {
                if (!acs1.PowerOnOffImg.Equals("error_24_new") && !acs1.PowerOnOffImg.Equals("wifi_off_40_24"))
                {
                    acs1.PowerOnOffImg = powerOnOffImg;
                }
                foreach (HomeAcBindableGroup ac in AcGroupList.Where(x => x.GroupName == acs1.GroupName).ToList())
                {
                    acGroup.Add(ac);
                }
            }
            GroupPowerIconStatus(acGroup, temp, powerOnOffImg);
        }



        /// <summary>
        /// The all-units header gets the header-form name (powerStatus). Every other row in the
        /// list gets the unit-form name, except rows showing the error or offline icon.
        /// </summary>
        private void GroupPowerIconStatus(List<HomeAcBindableGroup> group, string powerStatus, string powerOnOffImg)
        {
            // Example: header form on_40 with unit form on_40_24 sets on_40 on the all-units
            // header and on_40_24 on named headers and on unit rows that are not in error or
            // offline.
            if (group != null && group.Count() > 0)
            {
                foreach (HomeAcBindableGroup homeAc in group)
                {
                    if (homeAc.GroupOrAcName.Equals(AppResources.allACs))
                    {
                        homeAc.PowerOnOffImg = powerStatus;
                        continue;
                    }
                    else if (!homeAc.PowerOnOffImg.Equals("error_24_new") && !homeAc.PowerOnOffImg.Equals("wifi_off_40_24"))
                    {
                        homeAc.PowerOnOffImg = powerOnOffImg;
                    }
                }
            }
        }

        /// <summary>
        /// Sets onOffStatus on each unit row of the group unless its icon is error_24_new or
        /// wifi_off_40_24. UpdateGroupOnOffStatus then recomputes the group header and the
        /// all-units header from the result.
        /// </summary>
        private void GroupOnOffStatusUpdate(string groupId, string onOffStatus)
        {
            acListTobeSelected = new List<HomeAcBindableGroup>();
            acListTobeSelected = AcGroupList.Where(x => x.GroupId == groupId && !x.IsGroupHeader).ToList();
            foreach (HomeAcBindableGroup acGrp in acListTobeSelected)
            {
                if (!acGrp.PowerOnOffImg.Equals("error_24_new") && !acGrp.PowerOnOffImg.Equals("wifi_off_40_24"))
                {
                    acGrp.PowerOnOffImg = onOffStatus;

                }
                if (acGrp.PowerOnOffImg.Equals("on_40_24"))
                {
                    groupId = acGrp.GroupId;
                }
            }
            UpdateGroupOnOffStatus(groupId);
        }

        private void ResetAcConfigurationIsModified()
        {
            MessagingCenter.Unsubscribe<object>(this, "ResetAcConfiguration");
            if (AcConfiguration == null)
                return;
            AcConfiguration.Power.IsModified = false;
            AcConfiguration.Mode.IsModified = false;
            AcConfiguration.AcFanModeData.IsModified = false;
            AcConfiguration.PowerSelection.IsModified = false;
            AcConfiguration.Pure.IsModified = false;
            AcConfiguration.Swing.IsModified = false;
            AcConfiguration.SelectedMeritFeature.IsModified = false;
            AcConfiguration.TimerStatus.IsModified = false;
            AcConfiguration.SchedulerStatus.IsModified = false;
            AcConfiguration.LedStatus.IsModified = false;
            AcMode selectedMode;
            Enum.TryParse(AcConfiguration.Mode.CurrentValue, out selectedMode);
            AcConfiguration.Temparature[selectedMode].IsModified = false;
            AcConfiguration.SchedulerStatus.IsModified = false;
        }

        /// <summary>
        /// Shows the named-group menu only while the home screen is active. The choices are
        /// operation settings, choosing the group's units, and renaming. Rename and unit selection
        /// need a network; they open popups and subscribe for the answer, and the answering handler
        /// unsubscribes on arrival so each answer is handled once.
        /// </summary>
        protected virtual async Task DisplayContextMenuForGroup(HomeAcBindableGroup param)
        {
            if (HomePageViewModel._isHomeScreenActive)
            {
                if (Device.RuntimePlatform.Equals("Android"))
                {
                    // On Android the Cancel text is passed as the third argument with an empty
                    // second argument; the other branch passes it as the second argument.
                    string selectedItem = await UserDialogs.Instance.ActionSheetAsync($"{"\"" + param.GroupOrAcName + "\" " + AppResources.details}",
                    string.Empty, AppResources.Cancel, null, AppResources.OperationSettingsMenuOption, AppResources.Selectacs, AppResources.ChangeNameMenuOption);
                    try
                    {
                        if (selectedItem == AppResources.ChangeNameMenuOption)
                        {
                            if (!Helper.Utility.IsNetworkAvilable())
                            {
                                Helper.Utility.ShowAlertMessageAysnc(AppResources.Alert, AppResources.DeviceisofflinePleasecheckinternetconnectivity);
                                return;
                            }
                            resObj = param;
                                // The popup is pushed on the main thread. The subscription below
                                // is made straight away, before the popup can answer.
                                Device.BeginInvokeOnMainThread(() =>
                                {
                                    EditGroupNamePopupPage page = new EditGroupNamePopupPage(resObj.GroupName);
                                    if (Navigation != null)

                                        Navigation.PushPopupAsync(page, true);
                                });

                                // EditGroupNameCommand receives the typed name and unsubscribes
                                // itself when it does.
                                MessagingCenter.Subscribe<EditGroupNamePopupPage, string>(this, "GroupName", EditGroupNameCommand);

                            

                        }
                        else if (selectedItem == AppResources.Selectacs)
                        {
                            if (!Helper.Utility.IsNetworkAvilable())
                            {
                                Helper.Utility.ShowAlertMessageAysnc(AppResources.Alert, AppResources.DeviceisofflinePleasecheckinternetconnectivity);
                                return;
                            }
                            groupidSelected = param.GroupOrAcId;
                            // Candidate units for the popup are those already in this group plus
                            // those in the all-units group, with headers excluded.
                            List<HomeAcBindableGroup> AcDetailList = AcGroupList.Where(x => (x.GroupId == param.GroupOrAcId || x.GroupName == AppResources.allACs) && !x.IsGroupHeader).ToList();
                            // Units already in the group are marked checked, so the popup opens
                            // with them selected. IsChecked stays set on these rows until
                            // UpdateHomepageUI rebuilds them with it false.
                            List<HomeAcBindableGroup> AcDetails1 = AcDetailList.Where(a => a.GroupId == param.GroupId).ToList();
                            if (AcDetails1 != null)
                            {
                                foreach (HomeAcBindableGroup acs in AcDetails1)
                                {
                                    acs.IsChecked = true;
                                }
                                // Distinct removes repeated row references before the collection
                                // is handed to the popup.
                                ObservableCollection<HomeAcBindableGroup> AcDetails = new ObservableCollection<HomeAcBindableGroup>(AcDetailList.Distinct());
                                if (AcDetails != null && AcDetails.Count() > 0)
                                {
                                    Device.BeginInvokeOnMainThread(async () =>
                                    {
                                        SelectACFromGroupPopupPage page = new SelectACFromGroupPopupPage(AcDetails, groupName);
                                        if (Navigation != null)
                                            await Navigation.PushPopupAsync(page, true);

                                    });
                                    // SelectAcCommand receives the chosen ids for groupidSelected
                                    // and unsubscribes itself.
                                    MessagingCenter.Subscribe<SelectACFromGroupPopupPage, ObservableCollection<string>>(this, "AddActoGroup", SelectAcCommand);
                                }
                                else
                                {
                                    BasePageModel.ShowAlert(AppResources.NoAcUndergroup);
                                }
                            }
                        }
                        else if (selectedItem == AppResources.OperationSettingsMenuOption)
                        {
                            await OperationSettingsForGroup(param);
                        }
                    }
                    catch (Exception ex)
                    {
                        Utility.HandleExceptionWithoutAlert(ex);
                    }
                }
                else
                {
                    try
                    {
                        string selectedItem = await UserDialogs.Instance.ActionSheetAsync("\"" + param.GroupOrAcName + "\" " + AppResources.details,
                                AppResources.Cancel, null, null, AppResources.OperationSettingsMenuOption, AppResources.Selectacs, AppResources.ChangeNameMenuOption);

                        if (selectedItem == AppResources.ChangeNameMenuOption)
                        {
                            if (!Helper.Utility.IsNetworkAvilable())
                            {
                                Helper.Utility.ShowAlertMessageAysnc(AppResources.Alert, AppResources.DeviceisofflinePleasecheckinternetconnectivity);
                                return;
                            }
                            resObj = param;

                                Device.BeginInvokeOnMainThread(() =>
                                {
                                    EditGroupNamePopupPage page = new EditGroupNamePopupPage(resObj.GroupName);
                                    if (Navigation != null)

                                        Navigation.PushPopupAsync(page, true);
                                });

                                MessagingCenter.Subscribe<EditGroupNamePopupPage, string>(this, "GroupName", EditGroupNameCommand);

                            
                        }
                        else if (selectedItem == AppResources.Selectacs)
                        {
                            if (!Helper.Utility.IsNetworkAvilable())
                            {
                                Helper.Utility.ShowAlertMessageAysnc(AppResources.Alert, AppResources.DeviceisofflinePleasecheckinternetconnectivity);
                                return;
                            }
                            if (!param.IsGroupHeader)
                            {
                                resObj = param;
                            }
                            else
                            {
                                resObj = param;
                            }

                            groupidSelected = param.GroupOrAcId;
                            List<HomeAcBindableGroup> AcDetailList = AcGroupList.Where(x => (x.GroupId == param.GroupOrAcId || x.GroupName == AppResources.allACs) && !x.IsGroupHeader).ToList();
                            List<HomeAcBindableGroup> AcDetails1 = AcDetailList.Where(a => a.GroupId == param.GroupId).ToList();
                            if (AcDetails1 != null)
                            {
                                    foreach (HomeAcBindableGroup acs in AcDetails1)
                                    {
                                        acs.IsChecked = true;
                                    }
                                    ObservableCollection<HomeAcBindableGroup> AcDetails = new ObservableCollection<HomeAcBindableGroup>(AcDetailList.Distinct());
                                    if (AcDetails != null && AcDetails.Count() > 0)
                                    {
                                        Device.BeginInvokeOnMainThread(async () =>
                                        {
                                            SelectACFromGroupPopupPage page = new SelectACFromGroupPopupPage(AcDetails, groupName);
                                            if (Navigation != null)
                                                await Navigation.PushPopupAsync(page, true);

                                        });
                                        MessagingCenter.Subscribe<SelectACFromGroupPopupPage, ObservableCollection<string>>(this, "AddActoGroup", SelectAcCommand);
                                    }
                                    else
                                    {
                                        BasePageModel.ShowAlert(AppResources.NoAcUndergroup);
                                    }
                                
                            }
                        }
                        else if (selectedItem == AppResources.OperationSettingsMenuOption)
                        {
                            await OperationSettingsForGroup(param);
                        }

                    }
                    catch (Exception ex)
                    {
                        Utility.HandleExceptionWithoutAlert(ex);
                    }


                }
            }
        }

        /// <summary>
        /// Collects the group's unit rows into acListTobeSelected, which OperationSettingsHandler
        /// then reads. With confirmation on, an empty group alerts, and a cancelled dialog clears
        /// the selection. With confirmation off, the handler runs at once and reports an empty
        /// group itself.
        /// </summary>
        protected async Task OperationSettingsForGroup(HomeAcBindableGroup param)
        {
            if (!Helper.Utility.IsNetworkAvilable())
            {
                Helper.Utility.ShowAlertMessageAysnc(AppResources.Alert, AppResources.DeviceisofflinePleasecheckinternetconnectivity);
                return;
            }
            acListTobeSelected = new List<HomeAcBindableGroup>();
            acListTobeSelected = AcGroupList.Where(x => x.GroupId == param.GroupOrAcId && !x.IsGroupHeader).ToList();
            if (Constants.Status_ConfirmationPopUp)
            {
                if (acListTobeSelected != null && acListTobeSelected.Count() > 0)
                {
                    if (await UserDialogs.Instance.ConfirmAsync(new ConfirmConfig
                    {
                        Title = AppResources.GroupACAlertTitle,
                        Message = AppResources.GroupSettings,

                        OkText = AppResources.SetGroupAC,
                        CancelText = AppResources.CancelCaps,

                    }))
                    {
                        OperationSettingsHandler(param);
                    }
                    else
                    {
                        this.SelectedItemListView = null;
                    }
                }
                else
                {
                    BasePageModel.ShowAlert(AppResources.PleasetrytoaddatleastoneAC);
                }

            }
            else
            {
                OperationSettingsHandler(param);
            }
        }

        /// <summary>
        /// Turns acListTobeSelected into device ids and picks the unit whose settings page stands
        /// for the group: the first unit with ACModelId "1" if any, otherwise the one with the
        /// fewest merit features. It sets settingsForGroup, so OpenAcConfigurationPage uses the
        /// group name as title and adds the group parameters.
        /// </summary>
        public async void OperationSettingsHandler(HomeAcBindableGroup param)
        {
            acidTobeSelected = new List<string>();
            groupidSelected = param.GroupOrAcId;

            

            if (acListTobeSelected != null && acListTobeSelected.Count() > 0)
            {
                foreach (HomeAcBindableGroup item in acListTobeSelected)
                {
                    acidTobeSelected.Add(item.DeviceUniqueId);
                }
                List<HomeAcBindableGroup> acModel = acListTobeSelected.Where(x => x.ACModelId == "1").ToList();
                HomeAcBindableGroup selectedAcModel = param;
                if (acModel.Count > 0 && acModel != null)
                {
                    selectedAcModel = acModel.FirstOrDefault();
                    settingsForGroup = true;
                    settingsForAllAc = false;
                    await OpenAcConfigurationPage(selectedAcModel);
                }
                else
                {
                    selectedAcModel = FindACWithMinimumFeatures(acListTobeSelected);
                    settingsForGroup = true;
                    settingsForAllAc = false;
                    await OpenAcConfigurationPage(selectedAcModel);
                }
            }
            else
            {
                BasePageModel.ShowAlert(AppResources.PleasetrytoaddatleastoneAC);
            }
        }

        /// <summary>
        /// Answer from SelectACFromGroupPopupPage with the ids chosen for the group in
        /// groupidSelected. The full selection is sent together with the all-units group id as
        /// GroupIdforAll, and the list reloads when the server reports success. A response without
        /// success is not shown to the user.
        /// </summary>
        protected virtual async void SelectAcCommand(object sender, object args)
        {
            try
            {
                // Unsubscribes first, so one popup answer is never delivered twice.
                MessagingCenter.Unsubscribe<SelectACFromGroupPopupPage, ObservableCollection<string>>(this, "AddActoGroup");
                if (args == null)
                {
                    return;
                }
                ObservableCollection<string> selectedACs = args as ObservableCollection<string>;

                // lst is shared with DeleteGroupCommand, so it is emptied before refilling.
                if (lst.Count > 0)
                {
                    lst.Clear();
                }
                foreach (string selectedItem in selectedACs)
                {
                    lst.Add(selectedItem);
                }
                GroupServices _groupServices = new GroupServices();
                AddRemoveAcMappingRequest request = new AddRemoveAcMappingRequest()
                {
                    GroupId = groupidSelected,
                    ACIdList = lst,
                    GroupIdforAll = Constants.groupId,
                };
                if (request != null)
                {
                    AddRemoveAcMappingResponse result;
                    using (UserDialogs.Instance.Loading(AppResources.LoadingDots))
                    {
                        result = await _groupServices.AddRemoveAcgroup(request);
                    }
                    if (result.IsSuccess)
                    {
                        await RefreshACList();
                    }
                }
            }
            catch (Exception ex)
            {
                // Only a token-expired message is acted on. The first handler to see it sets
                // App.IsTokenExpired, shows the message and returns to the login page; later
                // handlers see the flag and stay quiet. Other exceptions are dropped.
                if (!string.IsNullOrEmpty(ex.Message) && ex.Message.Contains(AppResources.TokenExpired) && !App.IsTokenExpired)
                {
                    BasePageModel.ShowAlert(ex.Message);
                    App.IsTokenExpired = true;
                    ((App)Xamarin.Forms.Application.Current).InitializeLoginPage();

                }
            }
        }
        /// <summary>
        /// Answer from EditGroupNamePopupPage. The name is trimmed. An empty name, a missing
        /// consumer id or no stored row ends the method silently. Otherwise the group with id
        /// resObj.GroupOrAcId is renamed and the list reloads, or the server message is shown.
        /// </summary>
        public async void EditGroupNameCommand(object sender, object args)
        {

            MessagingCenter.Unsubscribe<EditGroupNamePopupPage, string>(this, "GroupName");

            try
            {
                if (args == null)
                {
                    return;
                }
                string editedgroupName = ((string)args).Trim();
                if (string.IsNullOrEmpty(editedgroupName))
                {
                    return;
                }
                if (ConsumerID == null)
                {
                    return;
                }
                if (resObj != null)
                {
                    GroupServices _groupServices = new GroupServices();
                    EditGroupNameRequest request = new EditGroupNameRequest()
                    {
                        Id = resObj.GroupOrAcId,
                        ConsumerId = ConsumerID,
                        Name = editedgroupName
                    };
                    if (request != null)
                    {
                        // The loading dialog is shown and hidden by hand here, so the catch block
                        // also hides it in case the call throws.
                        UserDialogs.Instance.ShowLoading(AppResources.ChangeGroupNameLoaderMessage);
                        ChangeAcNameResponse result = await _groupServices.EditGroupName(request);
                        UserDialogs.Instance.HideLoading();
                        if (result.IsSuccess)
                        {
                            await RefreshACList();
                        }
                        else
                        {
                            BasePageModel.ShowAlert(result.Message);
                        }
                    }
                }

            }
            catch (Exception ex)
            {
                UserDialogs.Instance.HideLoading();
                if (!string.IsNullOrEmpty(ex.Message) && ex.Message.Contains(AppResources.TokenExpired) && !App.IsTokenExpired)
                {
                    BasePageModel.ShowAlert(ex.Message);
                    App.IsTokenExpired = true;
                    ((App)Xamarin.Forms.Application.Current).InitializeLoginPage();

                }

            }

        }

        /// <summary>
        /// Answer from DeleteGroupPopupPage with the group ids to delete. Null entries are dropped,
        /// and an empty or all-null selection sends nothing. Any non-null response counts as
        /// success and reloads the list.
        /// </summary>
        public async void DeleteGroupCommand(object sender, object args)
        {
            try
            {
                MessagingCenter.Unsubscribe<DeleteGroupPopupPage, ObservableCollection<string>>(this, "DeleteGroupData");
                if (args == null)
                {
                    return;
                }
                ObservableCollection<string> selectedteachers = args as ObservableCollection<string>;
                if (selectedteachers != null && selectedteachers.Count > 0)
                {

                    if (lst != null)
                    {
                        lst.Clear();
                        foreach (string selectedTeacher in selectedteachers)
                        {
                            if (selectedTeacher != null)
                            {
                                lst.Add(selectedTeacher);
                            }
                        }
                        // Example: a selection of two nulls leaves lst empty, so no request is
                        // made.
                        if (lst.Count() == 0)
                        {
                            return;
                        }
                    }
                }
                else
                {
                    return;
                }

                GroupServices _groupServices = new GroupServices();
                DeleteGroupRequest request = new DeleteGroupRequest()
                {
                    GroupIdforAll = Constants.groupId,
                    GroupIdList = lst,
                };
                if (request != null)
                {
                    if (!Helper.Utility.IsNetworkAvilable())
                    {
                        Helper.Utility.ShowAlertMessageAysnc(AppResources.Alert, AppResources.DeviceisofflinePleasecheckinternetconnectivity);
                        return;
                    }
                    DeleteGroupResponse res;
                    using (UserDialogs.Instance.Loading(AppResources.LoadingDots))
                    {
                        res = await _groupServices.DeleteGroup(request);
                    }

                    if (res != null)
                    {
                        await RefreshACList();
                    }
                    else
                    {
                        BasePageModel.ShowAlert(AppResources.couldnotdeletegroup);
                    }
                }
            }
            catch (Exception ex)
            {
                if (!string.IsNullOrEmpty(ex.Message) && ex.Message.Contains(AppResources.TokenExpired) && !App.IsTokenExpired)
                {
                    BasePageModel.ShowAlert(ex.Message);
                    App.IsTokenExpired = true;
                    ((App)Xamarin.Forms.Application.Current).InitializeLoginPage();

                }

            }

        }


        /// <summary>
        /// Answer carrying the unit row to remove. The mapping is deleted by DeviceUniqueId with an
        /// empty ACId. On a non-null response, the two locally stored louver settings for the unit
        /// are removed, and the home page reloads the unit count and then the list.
        /// </summary>
        public async void DeleteSingleACCommand(object sender, object args)
        {
            try
            {
                MessagingCenter.Unsubscribe<DeleteACPopupPage, HomeAcBindableGroup>(this, "DeleteSingleACData");
                if (args == null)
                {
                    return;
                }
                HomeAcBindableGroup ACID = args as HomeAcBindableGroup;
                ACDeviceServices _ACDeviceServices = new ACDeviceServices();
                _ACDeviceServices = new ACDeviceServices();
                DeleteAcMappingRequest request = new DeleteAcMappingRequest()
                {
                    ACId = "",
                    ConsumerMasterId = ConsumerMasterID,
                    DeviceUniqueId = ACID.DeviceUniqueId
                };
                if (request != null)
                {
                    if (!Helper.Utility.IsNetworkAvilable())
                    {
                        Helper.Utility.ShowAlertMessageAysnc(AppResources.Alert, AppResources.DeviceisofflinePleasecheckinternetconnectivity);
                        return;
                    }
                    DeleteAcMappingResponse res;
                    using (UserDialogs.Instance.Loading(AppResources.LoadingDots))
                    {
                        res = await _ACDeviceServices.DeleteACmapping(request);
                    }
                    
                    if (res != null)
                    {
                        // Keys are a prefix, the merit feature and the device id joined by
                        // underscores, such as FixedLouverNG_<merit>_<device id>.
                        Application.Current.Properties.Remove("FixedLouverNG_" + ACID.MeritFeature + "_" + ACID.DeviceUniqueId);
                        Application.Current.Properties.Remove("LRLouverNG_" + ACID.MeritFeature + "_" + ACID.DeviceUniqueId);
                       
                        // The count is reloaded before the list. IsListVisible stays false and the
                        // home page stays loading during both awaits.
                        _homePageViewModel.IsLoading = true;
                        this.IsListVisible = false;
                        await _homePageViewModel.GetConsumerACMappingCount(); 
                        await _homePageViewModel.RefreshACList();
                        this.IsListVisible = true;
                        _homePageViewModel.IsLoading = false;
                    }
                    else
                    {
                        BasePageModel.ShowAlert(AppResources.couldnotdeleteac);
                    }
                }
            }
            catch (Exception ex)
            {
                if (!string.IsNullOrEmpty(ex.Message) && ex.Message.Contains(AppResources.TokenExpired) && !App.IsTokenExpired)
                {
                    BasePageModel.ShowAlert(ex.Message);
                    App.IsTokenExpired = true;
                    ((App)Xamarin.Forms.Application.Current).InitializeLoginPage();

                }
            }

        }

        /// <summary>
        /// Answer from AddGroupPopupPage with the new group name. The trimmed name and the consumer
        /// id must both be non-empty. Success needs IsSuccess and a ResObj. Otherwise a status code
        /// matching the group-exists code shows GroupAlreadyExists, and any other failure shows the
        /// server message.
        /// </summary>
        public async void AddGroupCommand(object sender, object args)
        {
            MessagingCenter.Unsubscribe<AddGroupPopupPage, string>(this, "AddAcGroup");
            try
            {
                if (args == null)
                {
                    return;
                }
                string sGroupName = ((string)args).Trim();
                if (string.IsNullOrEmpty(sGroupName))
                {
                    return;
                }
                if (string.IsNullOrEmpty(ConsumerID))
                {
                    return;
                }

                GroupServices _groupServices = new GroupServices();
                AddGroupnameRequest request = new AddGroupnameRequest()
                {
                    ConsumerId = ConsumerID,
                    Name = sGroupName
                };
                if (request != null)
                {
                    if (!Helper.Utility.IsNetworkAvilable())
                    {
                        Helper.Utility.ShowAlertMessageAysnc(AppResources.Alert, AppResources.DeviceisofflinePleasecheckinternetconnectivity);
                        return;
                    }
                    AddGroupnameResponse result;
                    using (UserDialogs.Instance.Loading(AppResources.LoadingDots))
                    {
                        result = await _groupServices.AddGroup(request);
                    }
                    if (result != null && result.IsSuccess == true && result.ResObj != null)
                    {
                        await RefreshACList();
                    }
                    else
                    {

                        // StatusCode is lower-cased before the comparison, so APIError_GroupExist
                        // is matched in lower case.
                        if (result.StatusCode.ToLower() == APIErrorStatus.APIError_GroupExist)
                        {
                            BasePageModel.ShowAlert(AppResources.GroupAlreadyExists);
                            return;
                        }
                        BasePageModel.ShowAlert(result.Message);


                    }
                }
                else
                {
                    BasePageModel.ShowAlert(AppResources.CheckInput);
                }
            }
            catch (Exception ex)
            {
                // Unlike the other popup handlers, errors that are not token expiry are shown to
                // the user here.
                if (!string.IsNullOrEmpty(ex.Message))
                {
                    if (ex.Message.Contains(AppResources.TokenExpired) && !App.IsTokenExpired)
                    {
                        BasePageModel.ShowAlert(ex.Message);
                        App.IsTokenExpired = true;
                        ((App)Xamarin.Forms.Application.Current).InitializeLoginPage();
                    }
                    else if (!ex.Message.Contains(AppResources.TokenExpired))
                    {
                     

                        BasePageModel.ShowAlert(ex.Message);


                    }
                }
            }
            finally
            {

                // Hides any progress bar after every outcome, including the early returns.
                BasePageModel.HideProgressbar();
            }
        }

        /// <summary>
        /// Handles one parsed MQTT status message for a unit. Under the lock it queues one
        /// main-thread update per unit row; each update acts only if the message's acID equals that
        /// row's DeviceUniqueId. The lock covers the queuing only, and the updates run later on the
        /// main thread.
        /// </summary>
        private void CommandRecieved(MQTTServices sender, CommandToACConfiguration args)
        {
            CommandToACConfiguration TempAcConfigCommnadData;
            lock (syncObject)
            {
                try
                {
                    if (args != null)
                    {
                        TempAcConfigCommnadData = args;

                        if (TempAcConfigCommnadData == null)
                        {
                            return;
                        }
                        // With an empty list nothing is queued.
                        if (AcGroupList != null && AcGroupList.Count > 0)
                        {
                            foreach (var result in AcGroupList)
                            {
                                if (!result.IsGroupHeader)
                                {
                                    // Each queued lambda captures its own row, because foreach
                                    // declares a fresh iteration variable per pass in current C#.
                                    Device.BeginInvokeOnMainThread(() =>
                                        {
                                            
                                            if (!string.IsNullOrEmpty(TempAcConfigCommnadData.acID) && !string.IsNullOrEmpty(result.DeviceUniqueId))
                                            {
                                                if ((TempAcConfigCommnadData.acID.Equals(result.DeviceUniqueId)))
                                                {
                                                    if (!string.IsNullOrEmpty(result.PowerOnOffImg))
                                                    {
                                                        // The power icon follows onOff only when the row
                                                        // already has an icon. A power state that is neither
                                                        // On nor Off keeps the current icon.
                                                        if (TempAcConfigCommnadData?.onOff == Constants.PowerState.Off)
                                                        {
                                                            result.PowerOnOffImg = "off_40_24";
                                                        }
                                                        else if (TempAcConfigCommnadData?.onOff == Constants.PowerState.On)
                                                        {
                                                            result.PowerOnOffImg = "on_40_24";
                                                        }
                                                    }
                                                    // Any error code other than ff, fe and 00 (compared
                                                    // in lower case) replaces the power icon with the
                                                    // error icon. Those three leave the icon as set
                                                    // above.
                                                    if (TempAcConfigCommnadData != null && TempAcConfigCommnadData.ErrorCode != null)
                                                    {
                                                        if (TempAcConfigCommnadData?.ErrorCode?.ToLower() != "ff")
                                                        {
                                                            if (TempAcConfigCommnadData?.ErrorCode?.ToLower() != "fe")
                                                            {
                                                                if (TempAcConfigCommnadData?.ErrorCode?.ToLower() != "00")
                                                                {
                                                                    result.PowerOnOffImg = "error_24_new";
                                                                }
                                                            }
                                                        }
                                                    }

                                                    // Recomputes this unit's group header and the
                                                    // all-units header after the unit icon changes.
                                                    if (!string.IsNullOrEmpty(result.GroupId))
                                                    {
                                                        UpdateGroupOnOffStatus(result.GroupId);
                                                    }

                                                    // AcMode.Invalid means the message carries no mode, so
                                                    // the current mode icon is kept.
                                                    if (TempAcConfigCommnadData.mode != AcMode.Invalid)
                                                    {
                                                        string imgPath = UpdateModeUI(TempAcConfigCommnadData.mode);
                                                        if (imgPath != null)
                                                        {
                                                            result.ModeImg = imgPath;
                                                        }

                                                    }
                                                    // Fan mode shows "--" as the set temperature. When
                                                    // the message carries no temperature, non-fan modes
                                                    // keep the old set temperature. The indoor reading
                                                    // is applied in both cases.
                                                    if (TempAcConfigCommnadData.Temperature != null)
                                                    {
                                                        if (TempAcConfigCommnadData.mode.Equals(AcMode.Fan))
                                                        {
                                                            result.SetTemp = "--";
                                                        }
                                                        else
                                                        {
                                                            result.SetTemp = TempAcConfigCommnadData.Temperature;
                                                        }
                                                        UpdateSetRoomTemperature(result, TempAcConfigCommnadData.IndoorTemprature);
                                                    }
                                                    else
                                                    {

                                                        if (TempAcConfigCommnadData.mode.Equals(AcMode.Fan))
                                                        {
                                                            result.SetTemp = "--";
                                                        }
                                                        UpdateSetRoomTemperature(result, TempAcConfigCommnadData.IndoorTemprature);
                                                    }
                                                }
                                            }
                                        });
                                }

                            }
                        }
                    }
                    return;
                }
                catch (Exception ex)
                {
                    Utility.HandleExceptionWithoutAlert(ex);
                    BasePageModel.HideProgressbar();
                }
            }
        }

        /// <summary>
        /// Maps the indoor reading for display: 127 and -128 become "--", 126 becomes "-1", and
        /// anything else is shown as given. An empty reading keeps the old value. The combined
        /// label, set/indoor followed by AppResources.C, is rebuilt only for rows that already have
        /// a label.
        /// </summary>
        private void UpdateSetRoomTemperature(HomeAcBindableGroup acInfo, string indoorTemprature)
        {
            if (acInfo == null)
                return;
            if (!string.IsNullOrEmpty(indoorTemprature))
            {
                if (indoorTemprature == "127" || indoorTemprature == "-128")
                    acInfo.IndoorTemp = "--";
                else if (indoorTemprature == "126")
                    acInfo.IndoorTemp = "-1";
                else
                    acInfo.IndoorTemp = indoorTemprature;
            }
            if (!string.IsNullOrEmpty(acInfo.SetRoomTempLable))
                acInfo.SetRoomTempLable = acInfo?.SetTemp + "/" + acInfo?.IndoorTemp + AppResources.C;
        }

        /// <summary>
        /// Recomputes header icons from unit icons. For a named group's id, the header is on when
        /// any unit shows an on_40 icon or an error icon; the all-units header is on when any named
        /// header is on or any unit shows on_40_24. For the all-units id, only the all-units header
        /// is recomputed. Ids are compared case-insensitively, and an unknown id changes nothing.
        /// </summary>
        private void UpdateGroupOnOffStatus(string groupId)
        {
            HomeAcBindableGroup acInfo = AcGroupList.FirstOrDefault(group => string.Compare(group.GroupId, groupId, true) == 0 && group.IsGroupHeader == true);

            if (acInfo != null && string.Compare(AppResources.allACs, acInfo.GroupName, true) != 0)
            {
                // Example: a group whose units show on_40_24, off_40_24 and error_24_new gives 1 +
                // 1 = 2, so the header shows on_40_24. With every unit off it shows off_40_24.
                var count = AcGroupList.Where(x => string.Compare(x.GroupId, groupId, true) == 0 && !x.IsGroupHeader && x.PowerOnOffImg.Contains("on_40")).ToList().Count();
                var errorcount = AcGroupList.Where(x => string.Compare(x.GroupId, groupId, true) == 0 && !x.IsGroupHeader && x.PowerOnOffImg.Contains("error_")).ToList().Count();
                UpdateGroupPowerIconStatus(count + errorcount, acInfo);

                HomeAcBindableGroup AllACGroup = AcGroupList.FirstOrDefault(x => string.Compare(AppResources.allACs, x.GroupName, true) == 0);

                int allAcCount = AcGroupList.Where(x => x.IsGroupHeader && x.PowerOnOffImg.Contains("on_40") && string.Compare(AppResources.allACs, x.GroupName, true) != 0).ToList().Count();
                // The name test accepts every row, so this counts every unit row whose icon is
                // exactly on_40_24.
                var allAcs = AcGroupList.Where(x => (x.GroupName.Equals(AppResources.allACs) || !x.GroupName.Equals(AppResources.allACs)) && !x.IsGroupHeader && x.PowerOnOffImg.Equals("on_40_24")).ToList().Count();
                UpdateAllACPoweIconStatus(allAcs + allAcCount, AllACGroup);
                return;
            }

            if (acInfo != null && string.Compare(AppResources.allACs, acInfo.GroupName, true) == 0)
            {
                HomeAcBindableGroup AllACGroup = AcGroupList.FirstOrDefault(x => string.Compare(AppResources.allACs, x.GroupName, true) == 0);


                var details = AcGroupList.Where(x => x.IsGroupHeader && x.PowerOnOffImg.Contains("on_40") && string.Compare(AppResources.allACs, x.GroupName, true) != 0).ToList().Count();

                int verifyGrpCount = 0;
                int errUnderAllACcount = 0;


                // ACLists is only checked for null. The counts themselves come from the
                // AcGroupList rows that carry the all-units group id.
                if (AllACGroup != null && AllACGroup.ACLists != null)
                {

                    verifyGrpCount = AcGroupList.Where(ac => string.Compare(ac.GroupId, AllACGroup.GroupId, true) == 0 && !ac.IsGroupHeader && ac.PowerOnOffImg.Contains("on_40")).ToList().Count();
                    errUnderAllACcount = AcGroupList.Where(ac => string.Compare(ac.GroupId, AllACGroup.GroupId, true) == 0 && !ac.IsGroupHeader && ac.PowerOnOffImg.Contains("error_")).ToList().Count();
                }

                var allAcs = AcGroupList.Where(x => (x.GroupName.Equals(AppResources.allACs) || !x.GroupName.Equals(AppResources.allACs)) && !x.IsGroupHeader && x.PowerOnOffImg.Equals("on_40_24")).ToList();


                var totalAcs = details + verifyGrpCount + errUnderAllACcount;

                UpdateAllACPoweIconStatus(totalAcs, AllACGroup);
            }

        }

        /// <summary>
        /// Named headers use the unit-form names; any positive count means on.
        /// </summary>
        private void UpdateGroupPowerIconStatus(int count, HomeAcBindableGroup group)
        {
            if (group != null)
            {
                if (count > 0)
                    group.PowerOnOffImg = "on_40_24";
                else
                    group.PowerOnOffImg = "off_40_24";
            }
        }

        /// <summary>
        /// The all-units header uses the header-form names on_40 and off_40; any positive count
        /// means on.
        /// </summary>
        private void UpdateAllACPoweIconStatus(int count, HomeAcBindableGroup allACGroup)
        {
            if (allACGroup != null)
            {
                if (count > 0)
                    allACGroup.PowerOnOffImg = "on_40";
                else
                    allACGroup.PowerOnOffImg = "off_40";
            }
        }

        /// <summary>
        /// Unit menu, shown only while the home screen is active, with operation settings, rename
        /// and delete. Delete needs a network: it opens FactoryResetPopupPage with the matching
        /// rows and subscribes so that a DeleteSingleACData message from DeleteACPopupPage reaches
        /// DeleteSingleACCommand. Exceptions are logged, not shown.
        /// </summary>
        protected virtual async Task DisplayContextMenuForAC(HomeAcBindableGroup param)
        {
            try
            {
                if (!HomePageViewModel._isHomeScreenActive)
                {
                    return;
                }
                if (Device.RuntimePlatform.Equals("Android"))
                {

                    string selectedItem = await UserDialogs.Instance.ActionSheetAsync($"{"\"" + param.GroupOrAcName + "\" " + AppResources.details}",
                    string.Empty, AppResources.Cancel, null, new string[] { AppResources.OperationSettingsMenuOption, AppResources.ChangeNameMenuOption, AppResources.deleteac });

                    if (selectedItem == AppResources.ChangeNameMenuOption)
                    {
                        GoToChangeAcName(param);
                    }
                    else if (selectedItem == AppResources.deleteac)
                    {
                        if (!Helper.Utility.IsNetworkAvilable())
                        {
                            Helper.Utility.ShowAlertMessageAysnc(AppResources.Alert, AppResources.DeviceisofflinePleasecheckinternetconnectivity);
                            return;
                        }

                        // Rows matching both the id and the name of the pressed unit are handed to
                        // the popup.
                        List<HomeAcBindableGroup> temp = AcGroupList.Where(x => x.GroupOrAcId == param.GroupOrAcId && x.GroupOrAcName == param.GroupOrAcName).ToList();
                        ObservableCollection<HomeAcBindableGroup> details = new ObservableCollection<HomeAcBindableGroup>(temp.Distinct());

                        Device.BeginInvokeOnMainThread(() =>
                        {
                            FactoryResetPopupPage page = new FactoryResetPopupPage(details);
                            if (Navigation != null)
                                Navigation.PushPopupAsync(page, true);
                        });


                        MessagingCenter.Subscribe<DeleteACPopupPage, HomeAcBindableGroup>(this, "DeleteSingleACData", DeleteSingleACCommand);
                    }
                    else if (selectedItem == AppResources.OperationSettingsMenuOption)
                    {
                        await OpenAcConfigurationPage(param);
                    }
                }
                else
                {
                    string selectedItem = await UserDialogs.Instance.ActionSheetAsync("\"" + param.GroupOrAcName + "\" " + AppResources.details,
                            AppResources.Cancel, null, null, AppResources.OperationSettingsMenuOption, AppResources.ChangeNameMenuOption, AppResources.deleteac);

                    if (selectedItem == AppResources.ChangeNameMenuOption)
                    {
                        GoToChangeAcName(param);
                    }
                    else if (selectedItem == AppResources.deleteac)
                    {
                        if (!Helper.Utility.IsNetworkAvilable())
                        {
                            Helper.Utility.ShowAlertMessageAysnc(AppResources.Alert, AppResources.DeviceisofflinePleasecheckinternetconnectivity);
                            return;
                        }
                        List<HomeAcBindableGroup> temp = AcGroupList.Where(x => x.GroupOrAcId == param.GroupOrAcId && x.GroupOrAcName == param.GroupOrAcName).ToList();
                        ObservableCollection<HomeAcBindableGroup> details = new ObservableCollection<HomeAcBindableGroup>(temp.Distinct());

                        Device.BeginInvokeOnMainThread(() =>
                        {
                            FactoryResetPopupPage page = new FactoryResetPopupPage(details);
                            if (Navigation != null)
                                Navigation.PushPopupAsync(page, true);
                        });

                        MessagingCenter.Subscribe<DeleteACPopupPage, HomeAcBindableGroup>(this, "DeleteSingleACData", DeleteSingleACCommand);
                    }
                    else if (selectedItem == AppResources.OperationSettingsMenuOption)
                    {
                        await OpenAcConfigurationPage(param);
                    }
                }
            }
            catch (Exception ex)
            {
                logger.LogEvent(EventLevel.Exception, ex.Message, ex.StackTrace);
            }
        }

        /// <summary>
        /// Needs a network. Keeps the unit in SelectedAC, opens the rename popup on the main thread
        /// with the unit's current name, and subscribes so that ChangeACNameCommand receives the
        /// AddAcName answer.
        /// </summary>
        private void GoToChangeAcName(HomeAcBindableGroup param)
        {
            if (!Helper.Utility.IsNetworkAvilable())
            {
                Helper.Utility.ShowAlertMessageAysnc(AppResources.Alert, AppResources.DeviceisofflinePleasecheckinternetconnectivity);
                return;
            }

            SelectedAC = param;


            Device.BeginInvokeOnMainThread(() =>
            {
                ChangeacNamePopupPage page = new ChangeacNamePopupPage(SelectedAC.GroupOrAcName, false);
                Navigation.PushPopupAsync(page, true);
            });
            MessagingCenter.Subscribe<ChangeacNamePopupPage, string>(this, "AddAcName", ChangeACNameCommand);
        }

        /// <summary>
        /// Answer from ChangeacNamePopupPage. A trimmed name that is empty or equal to the unit's
        /// current Name sends nothing. Otherwise the unit is renamed by Id and the list reloads on
        /// success. On failure the server message is shown, or ErrorRenameAC when that message is
        /// empty.
        /// </summary>
        public async void ChangeACNameCommand(object sender, object args)
        {
            try
            {
                MessagingCenter.Unsubscribe<ChangeacNamePopupPage, string>(this, "AddAcName");
                if (args == null)
                {
                    return;
                }
                string _acName = ((string)args).Trim();
                if (string.IsNullOrEmpty(_acName) || _acName.Equals(SelectedAC.Name))
                {
                    return;
                }
                if (SelectedAC != null)
                {
                    ACDeviceServices _ACDeviceServices = new ACDeviceServices();
                    ACList request = new ACList()
                    {
                        Id = SelectedAC.Id,
                        Name = _acName
                    };
                    if (request != null)
                    {
                        UserDialogs.Instance.ShowLoading(AppResources.ChangeACNameLoaderMessage);
                        ChangeAcNameResponse result = await _ACDeviceServices.ChangeACName(request);
                        UserDialogs.Instance.HideLoading();
                        if (result.IsSuccess)
                        {
                            await RefreshACList();
                        }
                        else
                        {
                            if(!String.IsNullOrEmpty(result.Message))
                            BasePageModel.ShowAlert(result.Message);
                            else
                                BasePageModel.ShowAlert(AppResources.ErrorRenameAC);

                        }
                    }
                    else
                    {
                        BasePageModel.ShowAlert(AppResources.Pleaseprovideallinputs);
                    }
                }

            }
            catch (Exception ex)
            {
                Utility.HandleExceptionWithoutAlert(ex);
            }
            finally
            {
                BasePageModel.HideProgressbar();
            }
        }

        /// <summary>
        /// Rebuilds the list from a group-mapping response. Each group gives a header row followed
        /// by its unit rows, which get power, set and indoor temperature, and a mode icon from
        /// their parsed ACStateData. The result is assigned to AcGroupList. Device connection state
        /// is then fetched and, when isSendCommand is true, an MQTT status request is sent for each
        /// distinct device id. The home page's display visibility is updated after every outcome.
        /// </summary>
        protected async Task UpdateHomepageUI(SolvimexACResponse res, bool isSendCommand = true)
        {
            try
            {
                // Any tab other than the default leaves this list empty.
                if (SelectedACTypeTab != default(ACTypeTabEnum))
                {
                    this.AcGroupList = new ObservableCollection<HomeAcBindableGroup>();
                    this.ACList.Clear();
                    return;
                }
                var tmpAcListItems = new ObservableCollection<HomeAcBindableGroup>();
                this.ACList.Clear();
                if (res.IsSuccess)
                {
                    // OrderByDescending on a bool puts true first, so the All group leads and
                    // ThenBy sorts the rest by name; for example All, Bedroom, Office.
                    ObservableCollection<ResObj> resObj = new ObservableCollection<ResObj>(new ObservableCollection<ResObj>(res?.ResObj).OrderByDescending(x => x.GroupName == Constants.All).ThenBy(z => z.GroupName).ToList());
                    foreach (ResObj group in resObj)
                    {

                        HomeAcBindableGroup acBindableGroup = new HomeAcBindableGroup();
                        acBindableGroup.GroupId = group.GroupId;
                        if (group.GroupName.Equals(Constants.All))
                        {
                            group.GroupName = AppResources.allACs;
                        }
                        acBindableGroup.GroupName = group.GroupName;
                        acBindableGroup.IsGroupHeader = true;
                        acBindableGroup.IsMainDisplayElement = true;
                        acBindableGroup.GroupOrAcName = group.GroupName;
                        acBindableGroup.GroupOrAcId = group.GroupId;
                        if (acBindableGroup.GroupName == AppResources.allACs)
                        {
                            // The All group's id is kept in Constants.groupId. Mapping and delete
                            // requests send it as GroupIdforAll, and the delete-group menu leaves
                            // that group out.
                            Constants.groupId = group.GroupId;
                            acBindableGroup.IsAddAcVisible = true;
                            acBindableGroup.AddAcOpacity = Constants.Enabled;
                            acBindableGroup.AcIconHeight = 30;
                            var ac = resObj.Select(x => x.ACList).ToList();

                            // Counts units across every group. At Constants.MaxAcCount or more,
                            // the add button uses the disabled opacity.
                            if (ac.SelectMany(s => s).ToList().Count() >= Constants.MaxAcCount)
                            {
                                acBindableGroup.AddAcOpacity = Constants.Disabled;
                            }
                            // powerOnCount accumulates over all groups, and the header icon is set
                            // again after each group, so the last call reflects every unit.
                            // Example: groups with 0, 2 and 1 units on end with a count of 3 and
                            // on_40.
                            int powerOnCount = 0;
                            foreach (var acs in ac)
                            {
                                foreach (var j in acs)
                                {
                                    // Every unit's state is parsed to count units that are on. The
                                    // last parse stays in _commandToACModel when the unit loop
                                    // below starts.
                                    _commandToACModel = _mqttParseJasonData.PopulateFCUAcCommandModel(j.ACStateData);
                                    if (_commandToACModel != null && _commandToACModel.onOff == Constants.PowerState.On)
                                    {
                                        powerOnCount++;
                                    }

                                }
                                UpdateAllACPoweIconStatus(powerOnCount, acBindableGroup);

                            }
                        }

                        if (acBindableGroup.IsGroupHeader && acBindableGroup.GroupOrAcName != AppResources.allACs)
                        {
                            acBindableGroup.IsAddAcVisible = false;
                            // For a named header, units whose server-side PowerOnOffImg is exactly
                            // "on_40", plus those containing "error_", decide the header icon.
                            // This happens before any unit state is parsed.
                            var acUnderGroups = resObj.Where(x => x.GroupId == group.GroupId).Select(x => x.ACList.Where(b => b.PowerOnOffImg == "on_40").ToList()).FirstOrDefault();
                            var verifyGroup =   resObj.Where(x => x.GroupId == group.GroupId).Select(x => x.ACList.Where(b => b.PowerOnOffImg.Contains("error_")).ToList()).FirstOrDefault();
                            int acCount = 0;
                            int errorCount = 0;
                            if (acUnderGroups != null)
                                acCount = acUnderGroups.Count();
                            if (verifyGroup != null)
                                errorCount = verifyGroup.Count();
                            UpdateGroupPowerIconStatus(acCount+errorCount, acBindableGroup);
                        }
                        tmpAcListItems?.Add(acBindableGroup);
                        // A group without ACList gets only its header row.
                        if (group?.ACList == null)
                        {
                            continue;
                        }
                        foreach (ACList ac in group?.ACList)
                        {
                            HomeAcBindableGroup bindableAc = new HomeAcBindableGroup();
                            bindableAc.GroupOrAcId = ac.Id;
                            bindableAc.GroupId = group.GroupId;
                            bindableAc.GroupName = group.GroupName;
                            bindableAc.GroupOrAcName = ac.Name;
                            bindableAc.IsGroupHeader = false;
                            bindableAc.IsMainDisplayElement = false;
                            bindableAc.ACModelId = ac.ACModelId;
                            bindableAc.IsAddAcVisible = false;
                            bindableAc.IsChecked = false;
                            bindableAc.MeritFeature = ac.MeritFeature;
                            bindableAc.AdapterType = ac.AdapterType;
                            bindableAc.ModeValues = ac.ModeValues;
                            bindableAc.FirmwareCode = ac.FirmwareCode;
                            bindableAc.FirmwareUpgradeStatus = ac.FirmwareUpgradeStatus;
                            bindableAc.FirmwareVersion = ac.FirmwareVersion;
                            if (!bindableAc.IsGroupHeader)
                            {
                                bindableAc.DeviceUniqueId = ac.DeviceUniqueId;
                                bindableAc.Id = ac.Id;
                                bindableAc.Name = ac.Name;
                                bindableAc.ACStateData = ac.ACStateData;
                                // This check reads _commandToACModel as the last parse left it.
                                // The block below replaces the icon whenever the unit has state
                                // data.
                                if (_commandToACModel?.ErrorCode != null)
                                {
                                    bindableAc.PowerOnOffImg = "error_24_new";
                                }
                                else
                                {
                                    bindableAc.PowerOnOffImg = ac.PowerOnOffImg;
                                }
                                bindableAc.IsAddAcVisible = false;
                                bindableAc.TempLable = AppResources.C;
                                // Only units with ACStateData get a row, because both list
                                // additions sit inside this block. A unit without state data
                                // appears in neither AcGroupList nor ACList.
                                if (ac.ACStateData != null)
                                {
                                    _commandToACModel = _mqttParseJasonData.PopulateFCUAcCommandModel(ac.ACStateData);
                                    if (_commandToACModel != null)
                                    {
                                        // The icon starts as off. It is replaced by the error icon
                                        // when ErrorCode is set, otherwise by on or off from
                                        // onOff.
                                        bindableAc.PowerOnOffImg = "off_40_24";
                                        if (_commandToACModel?.ErrorCode != null)
                                        {
                                            bindableAc.PowerOnOffImg = "error_24_new";
                                        }
                                        else if (_commandToACModel.onOff == Constants.PowerState.On)
                                        {
                                            bindableAc.PowerOnOffImg = "on_40_24";
                                        }
                                        else if (_commandToACModel.onOff == Constants.PowerState.Off)
                                        {
                                            bindableAc.PowerOnOffImg = "off_40_24";
                                        }
                                        if (_commandToACModel.onOff != Constants.PowerState.Invalid)
                                        {
                                            if (_commandToACModel.onOff == Constants.PowerState.On)
                                            {
                                                // Marks the server model as on; an off state leaves
                                                // On as it was.
                                                ac.On = 1;
                                            }

                                        }

                                        // A missing merit feature is treated as "00", so the "04"
                                        // comparison below never runs on null.
                                        if (_commandToACModel.SelectedMeritFeature == null)
                                        {
                                            _commandToACModel.SelectedMeritFeature = "00";
                                        }
                                        // Set temperature rules, with fan mode always "--": values
                                        // 17 to 30 are shown as they are. Values 5 to 16 are shown
                                        // only with merit feature "04", and even then 14 to 16
                                        // show "--" unless ACModelId is "3". Anything else shows
                                        // "--". Examples: 24 gives 24; 10 with "04" gives 10; 15
                                        // with "04" on model "1" gives "--"; 10 with "00" gives
                                        // "--".
                                        if (_commandToACModel.Temperature != null && _commandToACModel.SelectedMeritFeature != null)
                                        {
                                            if (_commandToACModel.mode != AcMode.Fan)
                                            {
                                                int acTemperature = int.Parse(_commandToACModel.Temperature);
                                                if (acTemperature < 31 && acTemperature >= 17 && _commandToACModel.mode != AcMode.Fan)
                                                {
                                                    bindableAc.SetTemp = _commandToACModel.Temperature;
                                                }
                                                else if (acTemperature <= 16 && acTemperature >= 5 && _commandToACModel.mode != AcMode.Fan && _commandToACModel.SelectedMeritFeature.Equals("04"))
                                                {
                                                    if (acTemperature >= 14 && acTemperature <= 16 && bindableAc.ACModelId != "3")
                                                    {
                                                        bindableAc.SetTemp = "--";
                                                    }
                                                    else
                                                        bindableAc.SetTemp = _commandToACModel.Temperature;
                                                }
                                                else
                                                    bindableAc.SetTemp = "--";
                                            }
                                            else
                                                bindableAc.SetTemp = "--";
                                        }
                                        else
                                            bindableAc.SetTemp = "--";
                                        // Same indoor mapping as UpdateSetRoomTemperature, except
                                        // that a missing reading shows "--".
                                        if (_commandToACModel.IndoorTemprature != null)
                                        {
                                            if (_commandToACModel.IndoorTemprature == "127" || _commandToACModel.IndoorTemprature == "-128")
                                                bindableAc.IndoorTemp = "--";
                                            else if (_commandToACModel.IndoorTemprature == "126")
                                                bindableAc.IndoorTemp = "-1";
                                            else
                                                bindableAc.IndoorTemp = _commandToACModel.IndoorTemprature;
                                        }
                                        else
                                            bindableAc.IndoorTemp = "--";
                                        // Example: set 24 and indoor 26 give "24/26" followed by
                                        // AppResources.C.
                                        bindableAc.SetRoomTempLable = bindableAc.SetTemp + "/" + bindableAc.IndoorTemp + AppResources.C;
                                        // An invalid mode leaves the row's mode icon unset.
                                        if (_commandToACModel.mode != AcMode.Invalid)
                                        {
                                            string imgPath = UpdateModeUI(_commandToACModel.mode);
                                            if (imgPath != null)
                                            {
                                                bindableAc.ModeImg = imgPath;
                                            }
                                        }
                                    }
                                    tmpAcListItems?.Add(bindableAc);
                                    this.ACList.Add(bindableAc);
                                }

                            }

                        }
                    }
                    // Units of the all-units group are moved to the end of the list, after every
                    // named group, and marked as main display elements.
                    var mCollection = this.ACList.FindAll(ac => ac.GroupName.StartsWith(AppResources.allACs, StringComparison.InvariantCultureIgnoreCase));
                    mCollection.ForEach(ac =>
                    {
                        tmpAcListItems?.Remove(ac);
                    });

                    mCollection.ForEach(ac =>
                    {
                        ac.IsMainDisplayElement = true;
                        tmpAcListItems?.Add(ac);
                    });
                    // Assigned once, after all rows are built, so the view rebinds a single time.
                    this.AcGroupList = tmpAcListItems;

                }
                // Runs even when the response reports failure; ACList is then empty.
                await GetAcDevicesState(ACList);
                if (isSendCommand)
                {
                    List<string> acIds = GetDeviceIdList(ACList);
                    MQTTServicesManager.Instance.SendStatusGetCommand(acIds);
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
        /// Marks rows busy, asks the REST service for the connection state of the given units, and
        /// matches each unit to a result. Units that are not Connected get the offline icon and the
        /// Disconnected state. Units with no matching result get the error icon and the Invalid
        /// state. Headers then show the offline icon when all of their units are offline. Busy
        /// flags are cleared after every outcome.
        /// </summary>
        protected virtual async Task GetAcDevicesState(List<HomeAcBindableGroup> acList)
        {
            int acOfflineCount = 0;

            try
            {

                List<string> acIds = new List<string>();
                // Every unit and every list row is marked busy, so power presses are ignored until
                // the query ends.
                acList.ForEach(ac =>
                {
                    ac.IsBusy = true; acIds.Add(ac.DeviceUniqueId);
                });
                if (this.AcGroupList != null)
                {
                    foreach (var ac in AcGroupList)
                    {
                        ac.IsBusy = true;
                    }
                    ;
                }

                ACStateModel res = await RestServices.GetDeviceState(acIds);
                // A tab switch during the request discards the result; the finally block still
                // clears the busy flags.
                if (this.SelectedACTypeTab != default(ACTypeTabEnum))
                {
                    return;
                }
                // A failed or empty response leaves unit states unchanged, but the offline checks
                // below still run.
                if (res != null && res.IsSuccess == true && res.ResObj != null && res.ResObj.Length > 0)
                {
                    acList.ForEach(ac =>
                    {
                        Resobj resObj = 
                        Array.Find(res.ResObj, (el) =>
                        {
                             if(string.IsNullOrEmpty(el?.DeviceId) || string.IsNullOrEmpty(ac?.DeviceUniqueId))
                                return false;
                            // The match is by substring, so a DeviceId that contains the unit id
                            // counts as well as one equal to it.
                            return el.DeviceId.Contains(ac.DeviceUniqueId);
                        });
                        if (!string.IsNullOrEmpty(resObj?.DeviceId))
                        {
                            if (resObj.ConnectionState != "Connected")
                            {
                                acOfflineCount = acOfflineCount + 1;
                                ac.PowerOnOffImg = "wifi_off_40_24";
                                ac.AcDeviceState = AcDeviceState.Disconnected;
                            }
                            else
                            {
                                ac.AcDeviceState = AcDeviceState.Connected;
                            }

                        }
                        else
                        {
                            ac.PowerOnOffImg = "error_24_new";
                            ac.AcDeviceState = AcDeviceState.Invalid;
                        }

                    });
                }
                // When every unit is offline, the all-units header shows the header-form offline
                // icon.
                if (acOfflineCount >= acList.Count)
                {
                    var grpOfflineCount = AcGroupList.Where(ac => ac.GroupName == AppResources.allACs && ac.IsGroupHeader == true).FirstOrDefault();

                    grpOfflineCount.PowerOnOffImg = "wifi_off_40";

                }
                var grpAcList = AcGroupList.Where(ac => ac.IsGroupHeader && !ac.GroupOrAcName.Equals(AppResources.allACs));
                foreach (var group in grpAcList)
                {
                    int totalAcsInGroup = AcGroupList.Where(ac => !ac.IsGroupHeader && ac.GroupId == group.GroupOrAcId).Count();
                    int offlinebleAcs = acList.Where(ac => ac.GroupId == group.GroupOrAcId && ac.PowerOnOffImg.Equals("wifi_off_40_24")).Count();
                    // Example: a group of 3 units with 3 offline gets wifi_off_40. With 2 offline,
                    // its icon is left as computed before.
                    if (totalAcsInGroup == offlinebleAcs)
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
                acList.ForEach(ac => ac.IsBusy = false);
                if (this.AcGroupList != null)
                {
                    foreach (var ac in AcGroupList)
                    {
                        ac.IsBusy = false;
                    }
                    ;
                }
            }
        }


        /// <summary>
        /// Maps the five known modes to list icons. Any other value returns an empty string.
        /// </summary>
        private string UpdateModeUI(AcMode mode)
        {
            string imgPath = string.Empty;
            switch (mode)
            {
                case AcMode.Auto:
                    imgPath = "auto_on_list.png";
                    break;
                case AcMode.Cool:
                    imgPath = "cool_on_list.png";
                    break;
                case AcMode.Heat:
                    imgPath = "heat_on_list.png";
                    break;
                case AcMode.Dry:
                    imgPath = "dry_on_list.png";
                    break;
                case AcMode.Fan:
                    imgPath = "fan_on_list.png";
                    break;
            }
            return imgPath;
        }

        /// <summary>
        /// All-units header menu, shown only while the home screen is active, with add group,
        /// delete groups, and operation settings for every unit. Add and delete need a network and
        /// answer through the AddAcGroup and DeleteGroupData messages.
        /// </summary>
        protected virtual async Task DisplayContextMenuForAllGroup(HomeAcBindableGroup param)
        {

            if (!HomePageViewModel._isHomeScreenActive)
            {
                return;
            }
            if (Device.RuntimePlatform.Equals("Android"))
            {

                string selectedItem = await UserDialogs.Instance.ActionSheetAsync($"{"\"" + param.GroupOrAcName + "\" " + AppResources.details}",
                string.Empty, AppResources.Cancel, null, new string[] { AppResources.AddgroupMenuOption, AppResources.DeletegroupMenuOption, AppResources.OperationSettingsMenuOption });
                if (selectedItem == AppResources.AddgroupMenuOption)
                {
                    if (!Helper.Utility.IsNetworkAvilable())
                    {
                        Helper.Utility.ShowAlertMessageAysnc(AppResources.Alert, AppResources.DeviceisofflinePleasecheckinternetconnectivity);
                        return;
                    }
                    Device.BeginInvokeOnMainThread(() =>
                    {
                        AddGroupPopupPage page = new AddGroupPopupPage();
                        if (Navigation != null)
                            Navigation.PushPopupAsync(page, true);
                    });
                    MessagingCenter.Subscribe<AddGroupPopupPage, string>(this, "AddAcGroup", AddGroupCommand);
                }
                else if (selectedItem == AppResources.DeletegroupMenuOption)
                {
                    if (!Helper.Utility.IsNetworkAvilable())
                    {
                        Helper.Utility.ShowAlertMessageAysnc(AppResources.Alert, AppResources.DeviceisofflinePleasecheckinternetconnectivity);
                        return;
                    }
                    // Every header except the All group, identified by Constants.groupId. When
                    // nothing is left, NoGroupExists is shown instead of the popup.
                    var temp = AcGroupList.Where(x => x.IsGroupHeader && x.GroupOrAcId != Constants.groupId).Select(a => a);
                    ObservableCollection<HomeAcBindableGroup> details = new ObservableCollection<HomeAcBindableGroup>(temp.Distinct());
                    if (details != null && details.Count() > 0)
                    {
                        Device.BeginInvokeOnMainThread(() =>
                        {
                            DeleteGroupPopupPage page = new DeleteGroupPopupPage(details);
                            if (Navigation != null)
                                Navigation.PushPopupAsync(page, true);

                        });
                        MessagingCenter.Subscribe<DeleteGroupPopupPage, ObservableCollection<string>>(this, "DeleteGroupData", DeleteGroupCommand);
                    }
                    else
                    {
                        BasePageModel.ShowAlert(AppResources.NoGroupExists);
                    }
                }
                else if (selectedItem == AppResources.OperationSettingsMenuOption)
                {
                    await OperationSettingsForAll();
                }
            }
            else
            {
                string selectedItem = await UserDialogs.Instance.ActionSheetAsync($"{"\"" + param.GroupOrAcName + "\" " + AppResources.details}",
                         AppResources.Cancel, null, null, AppResources.AddgroupMenuOption, AppResources.DeletegroupMenuOption, AppResources.OperationSettingsMenuOption);

                if (selectedItem == AppResources.AddgroupMenuOption)
                {
                    if (!Helper.Utility.IsNetworkAvilable())
                    {
                        Helper.Utility.ShowAlertMessageAysnc(AppResources.Alert, AppResources.DeviceisofflinePleasecheckinternetconnectivity);
                        return;
                    }
                    Device.BeginInvokeOnMainThread(() =>
                    {
                        AddGroupPopupPage page = new AddGroupPopupPage();
                        if (Navigation != null)
                            Navigation.PushPopupAsync(page, true);
                    });
                    MessagingCenter.Subscribe<AddGroupPopupPage, string>(this, "AddAcGroup", AddGroupCommand);
                }
                else if (selectedItem == AppResources.DeletegroupMenuOption)
                {
                    if (!Helper.Utility.IsNetworkAvilable())
                    {
                        Helper.Utility.ShowAlertMessageAysnc(AppResources.Alert, AppResources.DeviceisofflinePleasecheckinternetconnectivity);
                        return;
                    }
                    var temp = AcGroupList.Where(x => x.IsGroupHeader && x.GroupOrAcId != Constants.groupId).Select(a => a);
                    ObservableCollection<HomeAcBindableGroup> details = new ObservableCollection<HomeAcBindableGroup>(temp.Distinct());
                    if (details != null && details.Count() > 0)
                    {
                        Device.BeginInvokeOnMainThread(() =>
                        {
                            DeleteGroupPopupPage page = new DeleteGroupPopupPage(details);
                            if (Navigation != null)
                                Navigation.PushPopupAsync(page, true);
                        });

                        MessagingCenter.Subscribe<DeleteGroupPopupPage, ObservableCollection<string>>(this, "DeleteGroupData", DeleteGroupCommand);

                    }
                    else
                    {
                        BasePageModel.ShowAlert(AppResources.NoGroupExists);
                    }
                }
                else if (selectedItem == AppResources.OperationSettingsMenuOption)
                {
                    await OperationSettingsForAll();
                }
            }
        }

        /// <summary>
        /// Collects every unit row into allDetails for GroupOperationSettings. With confirmation
        /// on, having no units alerts and cancelling clears the selection. With confirmation off,
        /// settings open straight away.
        /// </summary>
        protected async Task OperationSettingsForAll()
        {
            if (!Helper.Utility.IsNetworkAvilable())
            {
                Helper.Utility.ShowAlertMessageAysnc(AppResources.Alert, AppResources.DeviceisofflinePleasecheckinternetconnectivity);
                return;
            }
            allDetails = new List<HomeAcBindableGroup>();
            allDetails = AcGroupList.Where(x => !x.IsGroupHeader).ToList();
            if (Constants.Status_ConfirmationPopUp)
            {
                if (allDetails != null && allDetails.Count() > 0)
                {
                    if (await UserDialogs.Instance.ConfirmAsync(new ConfirmConfig
                    {
                        Title = AppResources.AllACAlertTitle,
                        Message = AppResources.AllACAlertMessage,

                        OkText = AppResources.AllACSet,
                        CancelText = AppResources.CancelCaps,

                    }))
                    {
                        await GroupOperationSettings();
                    }
                    else
                    {
                        SelectedItemListView = null;
                    }
                }
                else
                {
                    BasePageModel.ShowAlert(AppResources.PleasetrytoaddatleastoneAC);
                }
            }
            else
            {
                await GroupOperationSettings();
            }
        }

        /// <summary>
        /// Fills AllAcIds with every unit's device id and chooses the representative unit the same
        /// way OperationSettingsHandler does: the first unit with ACModelId "1", otherwise the one
        /// with the fewest merit features. Without allDetails, the selected list row is used. Sets
        /// settingsForAllAc before navigating.
        /// </summary>
        public async Task GroupOperationSettings()
        {
            if (this.AcGroupList != null)
            {
                AllAcIds = new List<string>();
                AllAcIds = AcGroupList.Where(x => !x.IsGroupHeader).Select(x => x.DeviceUniqueId).ToList();
                HomeAcBindableGroup selectedAcModel = this.SelectedItemListView;
                if (allDetails != null)
                {
                    List<HomeAcBindableGroup> acModel = allDetails.Where(x => x.ACModelId == "1").ToList();

                    if (acModel.Count > 0 && acModel != null)
                    {
                        selectedAcModel = acModel.FirstOrDefault();

                    }
                    else
                    {
                        selectedAcModel = FindACWithMinimumFeatures(allDetails);

                    }

                }
                settingsForAllAc = true;
                settingsForGroup = false;
                await OpenAcConfigurationPage(selectedAcModel);

            }
        }

        /// <summary>
        /// Picks the unit whose merit features are fewest, as counted by LorsaviaVersion. Settings
        /// for a group or for all units are based on the least capable unit. When several units tie
        /// for fewest, the merit features of the other tied units go to AdditionalMeritFeatures,
        /// which is passed on with the navigation.
        /// </summary>
        private HomeAcBindableGroup FindACWithMinimumFeatures(List<HomeAcBindableGroup> allACs)
        {
            List<KeyValuePair<HomeAcBindableGroup, int>> acToFeatures = new List<KeyValuePair<HomeAcBindableGroup, int>>();
            HomeAcBindableGroup selectedAC = null;

            try
            {
                // A single unit is returned without building LorsaviaVersion at all.
                if (allACs != null && allACs.Count == 1)
                {
                    selectedAC = allACs[0];
                }
                else
                {
                    LorsaviaVersion acType = null;
                    foreach (var ac in allACs)
                    {
                        acType = new LorsaviaVersion(ac.MeritFeature, ac.ACModelId);
                        acToFeatures.Add(new KeyValuePair<HomeAcBindableGroup, int>(ac, acType.SupportedMeritFeatures.Count));
                    }

                    if (acToFeatures != null && acToFeatures.Count > 0)
                    {
                        // Sorts ascending by feature count. List.Sort is not stable, so among tied
                        // units the one picked need not be the first in list order.
                        acToFeatures.Sort((pair1, pair2) => pair1.Value.CompareTo(pair2.Value));
                        selectedAC = acToFeatures[0].Key;
                    }


                    // Example: counts 5, 3, 3, 7 give two units with 3; one is returned and the
                    // other's MeritFeature goes into AdditionalMeritFeatures. With no tie,
                    // AdditionalMeritFeatures keeps its earlier value, which OnNavigatedTo resets
                    // to null.
                    List<KeyValuePair<HomeAcBindableGroup, int>> sameLowerValueCount = acToFeatures.FindAll(obj => obj.Value == acToFeatures[0].Value);
                    if (sameLowerValueCount != null && sameLowerValueCount.Count > 1)
                    {
                        AdditionalMeritFeatures = new List<string>();
                        sameLowerValueCount.ForEach(obj =>
                        {
                            if (!ReferenceEquals(obj.Key, selectedAC))
                            {
                                AdditionalMeritFeatures.Add(obj.Key.MeritFeature);
                            }
                        });
                    }
                }
            }
            catch (Exception ex)
            {
                Utility.HandleExceptionWithoutAlert(ex);
            }
            return selectedAC;
        }

        /// <summary>
        /// Merit features of units tied for the fewest features. They are sent as
        /// AdditionalMeritFeaturesForGroup in group and all-units settings.
        /// </summary>
        protected List<string> AdditionalMeritFeatures { get; set; }

        /// <summary>
        /// Builds the navigation parameters and opens the operation settings page, or the Estia
        /// page on the ESTIA tab. For a unit row it also stores the device id and id in Constants
        /// and chooses the title: the group name in group mode, allACs in all-units mode, otherwise
        /// the unit name. Group and single-unit modes need ACStateData to navigate; all-units mode
        /// does not. A header row matches no branch.
        /// </summary>
        protected virtual async Task OpenAcConfigurationPage(HomeAcBindableGroup param)
        {
            try
            {
                if (!Helper.Utility.IsNetworkAvilable())
                {
                    Helper.Utility.ShowAlertMessageAysnc(AppResources.Alert, AppResources.DeviceisofflinePleasecheckinternetconnectivity);
                    return;
                }
                // Stays empty for a header row.
                string groupOprations = "";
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
                    if (settingsForGroup)
                    {
                        groupOprations = param.GroupName;
                    }
                    else if (settingsForAllAc)
                    {
                        groupOprations = AppResources.allACs;
                    }
                    else
                    {
                        groupOprations = param.GroupOrAcName;
                    }
                }
                NavigationParameters parameters = new NavigationParameters();
                parameters.Add("Title", groupOprations);
                parameters.Add("AllAcIds", AllAcIds);
                parameters.Add("acidTobeSelected", acidTobeSelected);
                parameters.Add("ACList", ACList);
                
                // Built on every call; in group and all-units modes it describes the
                // representative unit.
                CurrentACStateModel.CurrentAcInformation selectedAcInfo = this.CreateAcInfofromSelectedACListItem(param);
                parameters.Add("SelectedACItemListView", selectedAcInfo);
                // Group mode adds GroupOperationSettings; all-units mode adds AllOperationSettings
                // instead.
                if (this.settingsForGroup == true && !param.IsGroupHeader && !this.settingsForAllAc == true)
                {
                    parameters.Add("GroupOperationSettings", settingsForGroup);
                    if (AdditionalMeritFeatures != null)
                    {
                        parameters.Add("AdditionalMeritFeaturesForGroup", AdditionalMeritFeatures);
                    }
                    if (param.ACStateData != null)
                    {
                        if (SelectedACTypeTab == ACTypeTabEnum.ESTIA)
                        {
                            await _navigationService.NavigateAsync("EstiaOperationSettingsPage", parameters);
                            return;
                        }
                        await _navigationService.NavigateAsync("ACOperationSettingsPage", parameters);
                    }
                }

                else if (this.settingsForAllAc == true && !param.IsGroupHeader)
                {
                    parameters.Add("AllOperationSettings", settingsForAllAc);
                    if (AdditionalMeritFeatures != null)
                    {
                        parameters.Add("AdditionalMeritFeaturesForGroup", AdditionalMeritFeatures);
                    }
                    if (SelectedACTypeTab == ACTypeTabEnum.ESTIA)
                    {
                        await _navigationService.NavigateAsync("EstiaOperationSettingsPage", parameters);
                        return;
                    }
                    await _navigationService.NavigateAsync("ACOperationSettingsPage", parameters);
                }

                else if (this.settingsForGroup == false && !param.IsGroupHeader && !this.settingsForAllAc == true)
                {
                    if (param.ACStateData != null)
                    {
                        if (SelectedACTypeTab == ACTypeTabEnum.ESTIA)
                        {
                            await _navigationService.NavigateAsync("EstiaOperationSettingsPage", parameters);
                            return;
                        }
                        await _navigationService.NavigateAsync("ACOperationSettingsPage", parameters);
                    }
                }
            }
            catch (Exception ex)
            {
                Utility.HandleExceptionWithoutAlert(ex);
            }
        }
        /// <summary>
        /// Copies the row into the settings page's model. For a connected unit, the first two
        /// characters of ACStateData are replaced by the power its icon shows: "30" for on and "31"
        /// for off, the values PowerButtonHandler writes. For example, "31xx" with an on icon
        /// becomes "30xx". Other units pass ACStateData through unchanged.
        /// </summary>
        protected CurrentACStateModel.CurrentAcInformation CreateAcInfofromSelectedACListItem(HomeAcBindableGroup acListItem)
        {
            CurrentACStateModel.CurrentAcInformation currentAcInfo = new CurrentACStateModel.CurrentAcInformation();

            currentAcInfo.ACDeviceUniqueId = acListItem.DeviceUniqueId;
            currentAcInfo.ACId = acListItem.Id;
            if (acListItem.AcDeviceState == AcDeviceState.Connected)
            {
                if (acListItem.PowerOnOffImg.Equals("on_40_24") || acListItem.PowerOnOffImg.Equals("on_40"))
                {
                    currentAcInfo.ACStateData = acListItem.ACStateData.Remove(0, 2).Insert(0, "30");

                }
                else if (acListItem.PowerOnOffImg.Equals("off_40_24") || acListItem.PowerOnOffImg.Equals("off_40"))
                {
                    currentAcInfo.ACStateData = acListItem.ACStateData.Remove(0, 2).Insert(0, "31");
                }
                else
                    currentAcInfo.ACStateData = acListItem.ACStateData;
            }
            else
                currentAcInfo.ACStateData = acListItem.ACStateData;
            currentAcInfo.Model = acListItem.ACModelId;
            currentAcInfo.MeritFeature = acListItem.MeritFeature;
            currentAcInfo.FirmwareCode = acListItem.FirmwareCode;
            currentAcInfo.FirmwareVersion = acListItem.FirmwareVersion;
            currentAcInfo.FirmwareUpgradeStatus = acListItem.FirmwareUpgradeStatus;
            currentAcInfo.modeValues = acListItem.ModeValues;
            currentAcInfo.AcDeviceState = acListItem.AcDeviceState;
            return currentAcInfo;
        }

        /// <summary>
        /// Hides the base method. After the base records the tab, any tab other than the default
        /// clears both lists and calls CancelRequestTask on ACServiceManager.
        /// </summary>
        public new void SetSelectedACTypeTab(ACTypeTabEnum tab)
        {
            base.SetSelectedACTypeTab(tab);
            if (SelectedACTypeTab != default(ACTypeTabEnum))
            {
                AcGroupList = new ObservableCollection<HomeAcBindableGroup>();
                ACList.Clear();
                ACServiceManager.Instance.CancelRequestTask();
            }
        }

        /// <summary>
        /// Reloads the consumer's group mapping and rebuilds the list through UpdateHomepageUI. It
        /// returns early when the base refuses a refresh or the cloud is unreachable, in which case
        /// a retry alert is shown. All rows are busy during the call, so power presses are ignored.
        /// The consumer id falls back to Constants.consumerId. A tab switch during the call drops
        /// the result, and a failure logs the server message and shows a retry alert.
        /// </summary>
        public async override Task RefreshACList()
        {
            try
            {
                if (!base.CanRefreshAC())
                {
                    return;
                }
                if (!await Utility.IsCloudReachable())
                {
                    ShowRetryAlert(AppResources.Alert, AppResources.DeviceisofflinePleasecheckinternetconnectivity);
                    return;
                }



                if (AcGroupList != null)
                {
                    foreach (var ac in AcGroupList)
                    {
                        ac.IsBusy = true;
                    }
                    
                }
                if (ACList != null)
                {
                    foreach (var ac in ACList)
                    {
                        ac.IsBusy = true;
                    }
                    ;
                }
                Constants.isACAdditioninProgress = false;
                SolvimexACRequest getDeviceRequest = new SolvimexACRequest();
                if (ConsumerID != null)
                {
                    getDeviceRequest.consumerId = ConsumerID;
                }
                else
                {
                    getDeviceRequest.consumerId = Constants.consumerId;
                }
                SolvimexACResponse res = await ACServiceManager.Instance.GetConsumerACMapping(getDeviceRequest);
                if (this.SelectedACTypeTab != default(ACTypeTabEnum))
                {
                    return;
                }
                if (res.IsSuccess)
                {
                    if (res?.IsSuccess == true && res?.ResObj != null && res != null && res?.ResObj.Count > 0)
                    {
                        // Only the first reported time zone is kept; later refreshes leave
                        // Constants.timeZoneName alone.
                        if (!string.IsNullOrEmpty(res?.ResObj[0]?.TimeZone) && string.IsNullOrEmpty(Constants.timeZoneName))
                        {
                            Constants.timeZoneName = res?.ResObj[0]?.TimeZone;
                        }
                        await UpdateHomepageUI(res, true);
                    }
                    // The list is made visible on success even when the response holds no groups;
                    // the old rows then stay.
                    IsListVisible = true;
                }
                else
                {
                    if (!string.IsNullOrEmpty(res?.Message))
                        logger.LogEvent(EventLevel.Exception,res.Message, string.Empty);
                    ShowRetryAlert();
                }

            }
            catch (Exception ex)
            {
                // Token expiry is handled once, as in the popup handlers; other errors show a
                // retry alert.
                if (!string.IsNullOrEmpty(ex.Message))
                {
                    if (ex.Message.Contains(AppResources.TokenExpired) && !App.IsTokenExpired)
                    {
                        BasePageModel.ShowAlert(ex.Message);
                        App.IsTokenExpired = true;
                        ((App)Xamarin.Forms.Application.Current).InitializeLoginPage();

                    }
                    else if (!ex.Message.Contains(AppResources.TokenExpired))
                    {
                        ShowRetryAlert();
                    }
                }
            }
            finally
            {
                // Runs after every path, including the early returns at the top, so
                // lastRefreshACTime is stamped even when no request was made.
                lastRefreshACTime = DateTime.Now;
                _homePageViewModel.IsLoading = false;

                if (AcGroupList != null)
                {
                    foreach (var ac in AcGroupList)
                    {
                        ac.IsBusy = false;
                    }
                    
                }
                if (ACList != null)
                {
                    foreach (var ac in ACList)
                    {
                        ac.IsBusy = false;
                    }
                    ;
                }
            }
        }

        /// <summary>
        /// Returns device ids in list order with empty ids and repeats removed; for example A, B, A
        /// and an empty id give A, B.
        /// </summary>
        private List<string> GetDeviceIdList(List<HomeAcBindableGroup> acList)
        {
            List<string> acIds = new List<string>();

            try
            {
                acList.ForEach(ac =>
                {
                    if (!string.IsNullOrEmpty(ac.DeviceUniqueId) && !acIds.Contains(ac.DeviceUniqueId))
                        acIds.Add(ac.DeviceUniqueId);
                });
            }
            catch (Exception ex)
            {
                Utility.HandleExceptionWithoutAlert(ex);
            }
            return acIds;
        }

        /// <summary>
        /// Clears both settings modes and the tied merit features whenever the page is navigated
        /// to, so the next tap starts in single-unit mode.
        /// </summary>
        public void OnNavigatedTo(INavigationParameters parameters)
        {
            base.OnNavigatedTo(parameters);
            settingsForGroup = false;
            settingsForAllAc = false;
            AdditionalMeritFeatures = null;
        }

        public void OnNavigatedFrom(INavigationParameters parameters)
        {
            base.OnNavigatedFrom(parameters);
        }
    }
}
