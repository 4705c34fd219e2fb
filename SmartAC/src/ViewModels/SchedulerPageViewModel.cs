/*
 * Drives the weekly AC scheduler screen. It loads the consumer's group and AC program settings
 * from the scheduler service and flattens them into one bindable row list for the selected
 * weekday: each group header is followed by its ACs, with the all-ACs group first. From there the
 * user can step between days, switch schedules on or off, and open a slot editor. Edits come back
 * as MessagingCenter "update" messages; they are written into the cached ConsumerProgramSetting in
 * place, sent to each AC over MQTT and posted to the server. The static _isAllGroupAcTobeSet flag
 * and AdditionalMeritFeatures are set when a row is opened and read when its edit returns, so a
 * row must be selected before its update message arrives. A send status other than success
 * triggers a full reload from the server.
 */
using Acr.UserDialogs;
using Newtonsoft.Json;
using Prism.Commands;
using Prism.Mvvm;
using Prism.Navigation;
using SmartAC.common;
using SmartAC.Helper;
using SmartAC.Interfaces.LoggingService;
using SmartAC.Models.ACServices;
using SmartAC.Models.MQTTServices;
using SmartAC.Models.SchedulerModels;
using SmartAC.Models.SchedulerModels.ResponseModel;
using SmartAC.Resx;
using SmartAC.Services.ACServices;
using SmartAC.Services.LoggerServices;
using SmartAC.Services.MQTTServices;
using SmartAC.Services.SchedulerServices;
using SmartAC.Views;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Globalization;
using System.Linq;
using System.Threading.Tasks;
using Xamarin.Essentials;
using Xamarin.Forms;

namespace SmartAC.ViewModels
{
    /// <summary>
    /// Uses the navigation callbacks to add and remove the MQTT status subscription, and
    /// IDisposable to drop the "update" subscriptions made when a row is opened.
    /// </summary>
    public class SchedulerPageViewModel : BindableBase, INavigationAware, INavigatedAware, IDisposable
    {
        protected readonly INavigationService _navigationServices;
        /// <summary>
        /// Turns a row's parsed program list into its drawn slot controls. Every call in this class
        /// passes 0.6 and keeps the row that comes back.
        /// </summary>
        private readonly SmartAC.Helper.DrawControls _draw;
        private readonly ISchedulerService _schedulerService;
        /// <summary>
        /// Turns one stored program string into a ParsedProgramSetting for display; _reverseParser
        /// below does the opposite when slots are saved.
        /// </summary>
        private readonly ProgramsParser _parser;
        private readonly ReverseParseProgramData _reverseParser;
        private bool _previousButtonEnable = true;
        private bool _nextButtonEnable = true;
        private string _selectedDay;
        private string _selectedDayDisplay;
        /// <summary>
        /// Each group header row is directly followed by its AC rows. Lookups over this list match
        /// rows by GroupId, GroupOrAcId and GroupOrAcName, and the all-ACs header is found by
        /// comparing GroupOrAcName with AppResources.allACs.
        /// </summary>
        ObservableCollection<TempBindableGroup> _scheduleDayWiseList = new ObservableCollection<TempBindableGroup>();
        /// <summary>
        /// Cached server response. The save paths write new programs straight into its nested
        /// ProgramSetting objects, so after a save it already holds the edits, and day changes
        /// rebuild rows from it without calling the server again.
        /// </summary>
        ConsumerProgramSetting _consumerProgramSetting = new ConsumerProgramSetting();
        /// <summary>
        /// Set by the list binding and read by ListViewItemSelected, which also copies merit
        /// feature values onto it when it is a group header.
        /// </summary>
        TempBindableGroup _selectedItemListview = new TempBindableGroup();
        /// <summary>
        /// Static, so every instance of this view model logs through the same AppCenterLogger
        /// instance.
        /// </summary>
        static Interfaces.LoggingService.ILogger logger = AppCenterLogger.Instance;
        bool _isAcGroupListNotEmpty;
        public DelegateCommand OpenHomePage { get; set; }
        /// <summary>
        /// Holds an English weekday name. ChangeDayClicked compares it with WeekDays member names,
        /// and it is passed as the day name to Utility.RetrieveDayInformation and to the save
        /// methods.
        /// </summary>
        public string SelectedDay
        {
            get { return _selectedDay; }
            set
            {
                _selectedDay = value;
                RaisePropertyChanged("SelectedDay");
            }
        }
        /// <summary>
        /// Text shown for the selected day, derived from SelectedDay through
        /// Utility.GetSelectedDayDisplayName each time the day changes.
        /// </summary>
        public string SelectedDayDisplay
        {
            get { return _selectedDayDisplay; }
            set
            {
                _selectedDayDisplay = value;
                RaisePropertyChanged("SelectedDayDisplay");
            }
        }
        

        public bool PreviousButtonEnable
        {
            get
            {
                return _previousButtonEnable;
            }
            set
            {
                _previousButtonEnable = value;
                RaisePropertyChanged("PreviousButtonEnable");
            }
        }
        public bool NextButtonEnable
        {
            get
            {
                return _nextButtonEnable;
            }
            set
            {
                _nextButtonEnable = value;
                RaisePropertyChanged("NextButtonEnable");
            }
        }
        /// <summary>
        /// Set to true once a successful response with at least one group has been stored in
        /// GetDataAsync.
        /// </summary>
        public bool IsAcGroupListNotEmpty
        {
            get { return _isAcGroupListNotEmpty; }
            set
            {
                _isAcGroupListNotEmpty = value;
                RaisePropertyChanged("IsAcGroupListNotEmpty");
            }
        }
        /// <summary>
        /// Rebuilds assign a new collection here instead of editing the old one in place; the
        /// setter raises the change so the bound list switches to the new instance.
        /// </summary>
        public ObservableCollection<TempBindableGroup> ScheduleDayWiseList
        {
            get
            {
                return _scheduleDayWiseList;
            }
            set
            {
                _scheduleDayWiseList = value;
                RaisePropertyChanged("ScheduleDayWiseList");
            }
        }
        public ConsumerProgramSetting ConsumerProgramSetting
        {
            get
            {
                return _consumerProgramSetting;
            }
            set
            {
                _consumerProgramSetting = value;
                RaisePropertyChanged("ConsumerProgramSetting");
            }
        }
        /// <summary>
        /// Bound to the day arrows; its parameter is "Next" or "Previous", and any other value
        /// leaves the day unchanged.
        /// </summary>
        public System.Windows.Input.ICommand ChangeDayCommand
        {
            get;
            set;
        }
        public System.Windows.Input.ICommand ItemSelectedCommand
        {
            get;
            set;
        }
        public TempBindableGroup SelectedItemListView
        {
            get
            {
                return _selectedItemListview;
            }
            set
            {
                _selectedItemListview = value;
                RaisePropertyChanged("SelectedItemListView");
            }
        }
        /// <summary>
        /// Its parameter is the row whose switch was tapped, cast to TempBindableGroup in
        /// ScheduleSwitchToggle.
        /// </summary>
        public System.Windows.Input.ICommand SwitchToggelCommand
        {
            get;
            set;
        }
        /// <summary>
        /// Wires the commands, picks the current weekday and starts the first load. All
        /// dependencies are stored as given.
        /// </summary>
        public SchedulerPageViewModel(INavigationService navigationService, SmartAC.Helper.DrawControls draw, ISchedulerService schedulerService, ProgramsParser parser, ReverseParseProgramData reverseParser)
        {
            _navigationServices = navigationService;
            _draw = draw;
            _schedulerService = schedulerService;
            _parser = parser;
            _reverseParser = reverseParser;
            ChangeDayCommand = new DelegateCommand<string>(ChangeDayClicked);
            ItemSelectedCommand = new DelegateCommand(ListViewItemSelected);
            OpenHomePage = new DelegateCommand(GoToHomePage);
            SwitchToggelCommand = new DelegateCommand<object>(ScheduleSwitchToggle);
            
             // "dddd" with the invariant culture gives an English name such as "Wednesday"
             // whatever the device language. It is the weekday of the UTC date, which can differ
             // from the local date near midnight.
             SelectedDay = DateTime.UtcNow.ToString("dddd", CultureInfo.InvariantCulture);
                SelectedDayDisplay = Utility.GetSelectedDayDisplayName(SelectedDay);
            // Not awaited, so the constructor returns before any data arrives; the row list fills
            // in when the fetch and rebuild finish.
            GetDataAsync(SelectedDay);
        }

        /// <summary>
        /// Flips the on/off state of the tapped row and of the rows tied to it in the local list,
        /// then sends one scheduler status command for the affected ACs. The UI is updated before
        /// the command is sent.
        /// </summary>
        private async void ScheduleSwitchToggle(object parameter)
        {
            TempBindableGroup tempGroup = parameter as TempBindableGroup;

            // For a group header or AC that is not the all-ACs row, counts rows sharing its
            // GroupId. An AC row plus its header gives at least 2; a header with no ACs gives 1,
            // so the user is warned and nothing changes.
            if (tempGroup.GroupOrAcName != AppResources.allACs && ScheduleDayWiseList.Where(c => c.GroupId == tempGroup.GroupId).Count() <= 1)
            {
                await UserDialogs.Instance.AlertAsync(AppResources.NoAcUndergroup, AppResources.warrningText, AppResources.Ok);
                return;
            }
            // Only header rows ask for confirmation, and only while
            // Constants.Status_ConfirmationPopUp is set; declining leaves every row as it was.
            if (tempGroup.IsGroupHeader && Constants.Status_ConfirmationPopUp)
            {
                var alertTitle = string.Empty;
                var message = string.Empty;
                if (tempGroup.GroupOrAcName == AppResources.allACs)
                {
                    alertTitle = AppResources.AllACAlertTitle;
                    message = AppResources.AllAcSettingDescMessage;
                }
                else
                {
                    alertTitle = AppResources.GroupACAlertTitle;
                    message = AppResources.GroupAcSettingDescMessage;
                }
                if (!await UserDialogs.Instance.ConfirmAsync(message, alertTitle, Resx.AppResources.Yes, Resx.AppResources.No))
                {
                    return;
                }
            }
            // Only SchedulerStatus is filled in, marked modified. Its CurrentValue is set below to
            // "01" to switch schedules on or "02" to switch them off.
            ACConfiguration acConfiguration = new ACConfiguration();
            acConfiguration.SchedulerStatus = new SchedulerData() { IsModified = true };
            List<string> allAcIdsInGroup = null;
            if (tempGroup.IsGroupHeader)
            {
                if (tempGroup.GroupOrAcName == AppResources.allACs)
                {
                    // Every AC row in the list, whatever its group, is a target of the all-ACs
                    // switch.
                    allAcIdsInGroup = ScheduleDayWiseList.Where(c => !c.IsGroupHeader).Select(x => x.ACUniqueId).ToList();
                    if (allAcIdsInGroup == null || allAcIdsInGroup.Count == 0)
                    {
                        await UserDialogs.Instance.AlertAsync(AppResources.NoAcUndergroup, AppResources.warrningText, AppResources.Ok);
                        return;
                    }
                    if (tempGroup.IsSchedulerTurnOn)
                    {
                        tempGroup.IsSchedulerTurnOn = false;
                        // 2.ToString("X2") formats as "02"; the matching on value below,
                        // 1.ToString("X2"), gives "01".
                        acConfiguration.SchedulerStatus.CurrentValue = 2.ToString("X2");
                        tempGroup.ImageIcon = "off_40";
                        // Every row except the all-ACs header, meaning every group header and
                        // every AC, follows the all-ACs switch.
                        ScheduleDayWiseList.Where(c => c.GroupOrAcName != AppResources.allACs).ToList().ForEach(ac =>
                        {
                            ac.ImageIcon = "off_40_24";
                            ac.IsSchedulerTurnOn = false;
                        });
                    }
                    else
                    {
                        tempGroup.IsSchedulerTurnOn = true;
                        acConfiguration.SchedulerStatus.CurrentValue = 1.ToString("X2");
                        tempGroup.ImageIcon = "on_40";
                        ScheduleDayWiseList.Where(c => c.GroupOrAcName != AppResources.allACs).ToList().ForEach(ac =>
                        {
                            ac.ImageIcon = "on_40_24";
                            ac.IsSchedulerTurnOn = true;
                        });
                    }
                }
                else
                {
                    // Targets the header's group by GroupId, and also any non-header row whose
                    // GroupOrAcId equals the header's GroupOrAcId. GetDayWiseGropuedList sets a
                    // header's GroupOrAcId to its GroupId.
                    allAcIdsInGroup = ScheduleDayWiseList.Where(c => (c.GroupId == tempGroup.GroupId || c.GroupOrAcId == tempGroup.GroupOrAcId) && !c.IsGroupHeader).Select(x => x.ACUniqueId).ToList();
                    if (allAcIdsInGroup == null || allAcIdsInGroup.Count == 0)
                    {
                        await UserDialogs.Instance.AlertAsync(AppResources.NoAcUndergroup, AppResources.warrningText, AppResources.Ok);
                        return;
                    }

                    if (tempGroup.IsSchedulerTurnOn)
                    {
                        tempGroup.IsSchedulerTurnOn = false;
                        acConfiguration.SchedulerStatus.CurrentValue = 2.ToString("X2");
                        tempGroup.ImageIcon = "off_40_24";
                        ScheduleDayWiseList.Where(c => (c.GroupId == tempGroup.GroupId || c.GroupOrAcId == tempGroup.GroupOrAcId) && !c.IsGroupHeader).ToList().ForEach(ac =>
                        {
                            ac.ImageIcon = "off_40_24";
                            ac.IsSchedulerTurnOn = false;
                        });
                        // After a group is switched off, the all-ACs header stays on only if some
                        // other non-all row is still on. Example: groups A and B both on;
                        // switching A off leaves B on, so the header keeps "on_40".
                        bool isAnyScheduleOn = ScheduleDayWiseList.Any(c => c.GroupOrAcName != AppResources.allACs && c.IsSchedulerTurnOn);
                        ScheduleDayWiseList.Where(c => c.GroupOrAcName == AppResources.allACs).ToList().ForEach(group =>
                        {
                            group.ImageIcon = isAnyScheduleOn ? "on_40" : "off_40";
                            group.IsSchedulerTurnOn = isAnyScheduleOn;
                        });
                    }
                    else
                    {
                        tempGroup.IsSchedulerTurnOn = true;
                        acConfiguration.SchedulerStatus.CurrentValue = 1.ToString("X2");
                        tempGroup.ImageIcon = "on_40_24";
                        // Switching any group on always turns the all-ACs header on, because at
                        // least one row is now on.
                        ScheduleDayWiseList.Where(c => c.GroupOrAcName == AppResources.allACs).ToList().ForEach(group =>
                        {
                            group.ImageIcon = "on_40";
                            group.IsSchedulerTurnOn = true;
                        });
                        ScheduleDayWiseList.Where(c => (c.GroupId == tempGroup.GroupId || c.GroupOrAcId == tempGroup.GroupOrAcId) && !c.IsGroupHeader).ToList().ForEach(ac =>
                        {
                            ac.ImageIcon = "on_40_24";
                            ac.IsSchedulerTurnOn = true;
                        });
                    }
                }
            }
            else
            {
                #region SinglAc
                // Single AC row: its own state flips, and the headers are adjusted around it.
                if (tempGroup.IsSchedulerTurnOn)
                {
                    tempGroup.IsSchedulerTurnOn = false;
                    acConfiguration.SchedulerStatus.CurrentValue = 2.ToString("X2");
                    tempGroup.ImageIcon = "off_40_24";
                    // Switching an AC off also switches its group header off, even when other ACs
                    // in that group remain on. The all-ACs header is then recomputed from what is
                    // still on.
                    ScheduleDayWiseList.Where(c => c.GroupId == tempGroup.GroupId && c.IsGroupHeader).ToList().ForEach(group =>
                    {
                        group.ImageIcon = "off_40_24";
                        group.IsSchedulerTurnOn = false;
                    });
                    bool isAnyScheduleOn = ScheduleDayWiseList.Any(c => c.GroupOrAcName != AppResources.allACs && c.IsSchedulerTurnOn);
                    ScheduleDayWiseList.Where(c => c.GroupOrAcName == AppResources.allACs).ToList().ForEach(group =>
                    {
                        group.ImageIcon = isAnyScheduleOn ? "on_40" : "off_40";
                        group.IsSchedulerTurnOn = isAnyScheduleOn;
                    });
                }
                else
                {
                    tempGroup.IsSchedulerTurnOn = true;
                    acConfiguration.SchedulerStatus.CurrentValue = 1.ToString("X2");
                    tempGroup.ImageIcon = "on_40_24";
                    ScheduleDayWiseList.Where(c => c.GroupOrAcName == AppResources.allACs).ToList().ForEach(group =>
                    {
                        group.ImageIcon = "on_40";
                        group.IsSchedulerTurnOn = true;
                    });
                    // Switching an AC on turns both its group header and the all-ACs header on.
                    ScheduleDayWiseList.Where(c => c.GroupId == tempGroup.GroupId && c.IsGroupHeader).ToList().ForEach(group =>
                    {
                        group.ImageIcon = "on_40_24";
                        group.IsSchedulerTurnOn = true;
                    });
                }
                // A single AC row targets only its own unique id.
                allAcIdsInGroup = new List<string>() { tempGroup.ACUniqueId };
                #endregion
            }
            // isGroupCommand is true for any header row, including the all-ACs header.
            SendCommand(allAcIdsInGroup, acConfiguration, tempGroup.IsGroupHeader);
        }
        /// <summary>
        /// Virtual so a subclass can replace how the command leaves the app. Here it hands the
        /// targets and configuration to MQTTServicesManager.Instance.RestartSendCommandTimer.
        /// </summary>
        protected virtual void SendCommand(List<string> targetID, ACConfiguration acConfiguration, bool isGroupCommand)
        {
            MQTTServicesManager.Instance.RestartSendCommandTimer(targetID, acConfiguration, isGroupCommand);
        }
        private void GoToHomePage()
        {
            // The leading "/" makes this a Prism absolute route, which rebuilds the navigation
            // stack from MenuPage. The call is not awaited.
            _navigationServices.NavigateAsync("/MenuPage/NavigationPage/HomePage");
        }

        /// <summary>
        /// Handles an edit coming back from the slot editor. When repeatDays is null, it first
        /// redraws the affected rows for the selected day. In both cases it then saves the edit
        /// through SaveDataAsync under a loading dialog.
        /// </summary>
        private async Task UpdateScheduleDayList(TempBindableGroup tempgroup, bool[] repeatDays)
        {
            try
            {
                if (tempgroup != null)
                {
                    using (var loading = UserDialogs.Instance.Loading(AppResources.updatingdots, null, null, true, MaskType.Black))
                    {
                        // A null repeatDays means a single-day edit, so the list is redrawn now.
                        // With repeat days, only the save runs, and the rows are refreshed the
                        // next time the list is rebuilt.
                        if (repeatDays == null)
                        {
                            tempgroup.AcProgramsList?.ToList();
                            // The copy holds the same row objects, so changes made through it show
                            // up in the rows that are republished below.
                            var tempList = new ObservableCollection<TempBindableGroup>(ScheduleDayWiseList);
                            // The static flag is set by ListViewItemSelected when a header edit is
                            // confirmed. It is reset right after use, so a later single-row edit
                            // does not spread to other rows.
                            if (tempgroup.IsGroupHeader && _isAllGroupAcTobeSet)
                            {
                                if (tempgroup.GroupOrAcName == AppResources.allACs)
                                {
                                    // Every row, headers included, gets the same sorted collection
                                    // object and is redrawn from it. All rows therefore share one
                                    // program list instance.
                                    foreach (var tempBindableGroup in tempList)
                                    {
                                        // SlotTime is parsed as a float so the order is numeric:
                                        // "6.5" comes before "13", whereas ordinal text order
                                        // would put "13" first.
                                        tempgroup.AcProgramsList = new ObservableCollection<ParsedProgramSetting>(tempgroup?.AcProgramsList?.OrderBy(x => float.Parse(x.SlotTime, CultureInfo.InvariantCulture)));
                                        var acGroup = tempBindableGroup;
                                        acGroup.AcProgramsList = tempgroup.AcProgramsList;
                                        acGroup = this._draw.GenerateControls(acGroup.AcProgramsList, acGroup, 0.6);
                                    }
                                }
                                else
                                {
                                    // Only the header and the ACs that share the edited header's
                                    // GroupId take its programs.
                                    foreach (var tempBindableGroup in tempList.Where(c => c.GroupId == tempgroup.GroupId).ToList())
                                    {
                                        tempgroup.AcProgramsList = new ObservableCollection<ParsedProgramSetting>(tempgroup?.AcProgramsList?.OrderBy(x => float.Parse(x.SlotTime, CultureInfo.InvariantCulture)));
                                        var acGroup = tempBindableGroup;
                                        acGroup.AcProgramsList = tempgroup.AcProgramsList;
                                        acGroup = this._draw.GenerateControls(acGroup.AcProgramsList, acGroup, 0.6);
                                    }
                                    
                                }
                                _isAllGroupAcTobeSet = false;
                            }
                            else
                            {
                                // A single row is sorted and redrawn from its own programs.
                                ObservableCollection<ParsedProgramSetting> tempGroupList = new ObservableCollection<ParsedProgramSetting>(tempgroup.AcProgramsList.OrderBy(x => float.Parse(x.SlotTime, CultureInfo.InvariantCulture)));
                                tempgroup = this._draw.GenerateControls(tempGroupList, tempgroup, 0.6);
                                // The edited row is found again by group and display name. If
                                // nothing matches, singleAc is null, the next line throws, and the
                                // catch below handles it.
                                var singleAc = tempList.Where(ac => (ac.GroupId == tempgroup.GroupId && ac.GroupOrAcName == tempgroup.GroupOrAcName)).ToList().FirstOrDefault();
                                if (singleAc.AcProgramsList == null)
                                {
                                    singleAc.AcProgramsList = new System.Collections.ObjectModel.ObservableCollection<ParsedProgramSetting>();
                                }
                                singleAc.AcProgramsList = tempGroupList;
                            }                       
                            // The rows were copied into tempList before the clear, so they
                            // survive; assigning a new collection makes the binding refresh.
                            ScheduleDayWiseList.Clear();
                            ScheduleDayWiseList = null;
                            ScheduleDayWiseList = new ObservableCollection<TempBindableGroup>(tempList);
                        }
                        // The save always uses SelectedDay as the day. When repeatDays is given,
                        // that array decides which days get the programs instead.
                        await SaveDataAsync(tempgroup, SelectedDay, repeatDays);
                    }
                    UserDialogs.Instance.HideLoading();
                }
            }
            catch (Exception ex)
            {
                // Any failure here only closes the loading dialog and is logged; no alert is shown
                // to the user.
                UserDialogs.Instance.HideLoading();
                logger.LogEvent(EventLevel.Exception, "UpdateScheduleDayList-consumerid-" + ex.Message, "stacktrace-" + ex.StackTrace);
            }
        }
        /// <summary>
        /// Virtual so a subclass can supply the data differently. It fetches the consumer's
        /// settings, stores them and rebuilds the rows for selectedDay.
        /// </summary>
        protected virtual async Task GetDataAsync(string selectedDay)
        {
            try
            {
                // Offline: the user is alerted and both the cached settings and the list stay as
                // they were.
                if (!Utility.IsNetworkAvilable())
                {
                    await UserDialogs.Instance.AlertAsync(AppResources.DeviceisofflinePleasecheckinternetconnectivity, AppResources.Alert, AppResources.Ok);
                }
                else
                {
                    // Without a consumer id there is nothing to request, so the user is warned
                    // instead.
                    if (string.IsNullOrEmpty(Constants.consumerId))
                    {
                        await UserDialogs.Instance.AlertAsync(AppResources.EmptyConsumerId, AppResources.warrningText, AppResources.Ok);
                    }
                    else
                    {

                        logger.LogEvent(EventLevel.Info, "Getshchedulercalled-consumerid-" + Constants.consumerId, string.Empty);
                        UserDialogs.Instance.ShowLoading(AppResources.LoadingDots);
                        // The loading dialog is hidden as soon as the call returns, and
                        // HideLoading runs again further down after the result is handled.
                        var data = await _schedulerService.GetConsumerProgramSettingsAsync(Constants.consumerId);
                        UserDialogs.Instance.HideLoading();
                        // The response message is compared with Constants.SUCCESS_STATUS_CODE
                        // ignoring case. A null response or any other message shows the server's
                        // text when present, or a generic error otherwise.
                        if (data == null || data.ResponseMessage?.ToLower() != Constants.SUCCESS_STATUS_CODE.ToLower())
                        {
                            BasePageModel.HideProgressbar();
                            if (!string.IsNullOrEmpty(data?.ResponseMessage))
                            {
                                await UserDialogs.Instance.AlertAsync(data.ResponseMessage, AppResources.Alert, AppResources.Ok);
                            }
                            else
                            {
                                await UserDialogs.Instance.AlertAsync(AppResources.SomethingWentWrong, AppResources.Alert, AppResources.Ok);
                            }
                        }
                        else
                        {
                            // A success response with no groups shows a no-data warning and keeps
                            // whatever settings were cached before.
                            if (data?.AcGroupProgramSettings == null || data?.AcGroupProgramSettings?.Count == 0)
                            {
                                BasePageModel.HideProgressbar();
                                await UserDialogs.Instance.AlertAsync(AppResources.NoDataPresent, AppResources.warrningText, AppResources.Ok);
                            }
                            else
                            {
                                // Stored before the rows are built, so later day changes, saves
                                // and returns to the page all work from this response.
                                ConsumerProgramSetting = data;
                                BasePageModel.HideProgressbar();
                                IsAcGroupListNotEmpty = true;
                                // Errors inside the rebuild are caught and reported by
                                // GetDayWiseGropuedList itself, not by the catch below.
                                await GetDayWiseGropuedList(ConsumerProgramSetting?.AcGroupProgramSettings, selectedDay);
                            }
                        }
                        UserDialogs.Instance.HideLoading();
                    }
                }
            }
            catch (Exception ex)
            {
                // HideProgressbar runs on the main thread because this catch can be reached after
                // an await on another thread.
                Device.BeginInvokeOnMainThread(() =>
                {
                    BasePageModel.HideProgressbar();
                });
                logger.LogEvent(EventLevel.Exception, ex.Message, ex.StackTrace);
                if (!string.IsNullOrEmpty(ex.Message))
                {
                    // The first token-expired error shows its message, sets App.IsTokenExpired and
                    // reopens the login page. Later token-expired errors stay silent while that
                    // flag is set, and any other message is shown.
                    if (ex.Message.Contains(AppResources.TokenExpired) && !App.IsTokenExpired)
                    {
                        BasePageModel.ShowAlert(ex.Message);
                        App.IsTokenExpired = true;
                        App eApp = (App)Application.Current;
                        eApp.InitializeLoginPage();
                    }
                    else if (!ex.Message.Contains(AppResources.TokenExpired))
                    {
                        BasePageModel.ShowAlert(ex.Message);
                    }
                }
            }
        }
        /// <summary>
        /// Builds every row into a temporary list and publishes it only at the end. An early return
        /// or an exception therefore leaves the current list on screen unchanged.
        /// </summary>
        public async Task GetDayWiseGropuedList(List<AcGroupProgramSettings> data, string dayName, bool isCallFromChangeDay = false)
        {
            try
            {
                var tempScheduleDayWiseList = new ObservableCollection<TempBindableGroup>();

                
                // Collects every AC with AcModel "1" across all groups; the list is used only to
                // set the all-ACs header's model.
                var acs = data.SelectMany(x => x.AcProgramSettingList.Where(c => c.AcModel == "1")).ToList();
                
                var sortedGroupList = new ObservableCollection<AcGroupProgramSettings>();
                // OrderByDescending on a bool puts true first, so the group named "all" in any
                // case, or already named allACs, comes first and the rest follow by name. Example:
                // "Office", "all", "Bedroom" becomes "all", "Bedroom", "Office".
                sortedGroupList = new ObservableCollection<AcGroupProgramSettings>(data.OrderByDescending(x => x.GroupName.ToLower() == "all" || x.GroupName == AppResources.allACs).ThenBy(z => z.GroupName).ToList());
                
                foreach (var group in sortedGroupList)
                {
                    // Any group without a ProgramSetting stops the whole build with a warning, and
                    // rows built so far are discarded.
                    if (group.ProgramSetting == null)
                    {
                        await UserDialogs.Instance.AlertAsync(AppResources.NoProgramsEnabled, AppResources.warrningText, AppResources.Ok);
                        return;
                    }
                    var gProgram = Utility.RetrieveDayInformation(group.ProgramSetting, dayName);
                    bool isGProgramValueAvailable = false;
                    if (!string.IsNullOrEmpty(gProgram.P1) || !string.IsNullOrEmpty(gProgram.P2) || !string.IsNullOrEmpty(gProgram.P3) || !string.IsNullOrEmpty(gProgram.P4))
                    {
                        isGProgramValueAvailable = true;
                    }
                    TempBindableGroup group1 = new TempBindableGroup();
                    group1.GroupId = group.GroupId;
                    // This also renames the group inside the cached ConsumerProgramSetting. Later
                    // name matches in SaveDataAsync and the checks against AppResources.allACs
                    // therefore see the normalized name.
                    if (group.GroupName.ToLower() == "all" || group.GroupName == AppResources.allACs)
                    {
                        group.GroupName = AppResources.allACs;
                        group1.GroupName = group.GroupName;
                    }
                    else
                    {
                        group1.GroupName = group.GroupName;
                    }
                    group1.GroupOrAcId = group.GroupId;
                    group1.GroupName = group.GroupName;
                    group1.GroupOrAcId = group.GroupId;
                    group1.GroupOrAcName = group.GroupName;
                    group1.DayName = dayName;
                    // Headers default to model "2". They become "1" when this is the all-ACs
                    // header and any model "1" AC exists anywhere, or when one of the group's own
                    // ACs is model "1".
                    group1.AcModel = "2";
                    group1.DaysProgramSetting = group.ProgramSetting;
                    if (acs?.Count > 0 && group.GroupName == AppResources.allACs)
                    {
                        group1.AcModel = "1";
                    }
                    group1.IsGroupHeader = true;
                    group1.IsMainDisplayElement = true;
                    // A header shows the programs stored on the group's own ProgramSetting for
                    // this day, not those of its ACs.
                    if (gProgram != null && isGProgramValueAvailable)
                    {
                        group1.AcProgramsList = ParseAndAddProgramsToList(gProgram);
                        group1 = _draw.GenerateControls(group1.AcProgramsList, group1, 0.6);
                    }
                    tempScheduleDayWiseList.Add(group1);
                    // OR of the ACs' states: the header counts as on when at least one of its ACs
                    // is on.
                    bool isSchedulerTurnOn = false;
                    if(group?.AcProgramSettingList != null && !(group?.AcProgramSettingList?.Count == 0))
                    {
                        foreach (var ac in group?.AcProgramSettingList)
                        {
                            // An AC without a ProgramSetting stops the whole build, just like a
                            // group without one.
                            if (ac.ProgramSetting == null)
                            {
                                await UserDialogs.Instance.AlertAsync(AppResources.NoProgramsEnabled, AppResources.warrningText, AppResources.Ok);
                                return;
                            }
                            var day = Utility.RetrieveDayInformation(ac.ProgramSetting, dayName);
                            var acgroup1 = new TempBindableGroup();
                            acgroup1.GroupId = group.GroupId;
                            acgroup1.GroupName = group.GroupName;
                            acgroup1.AcId = ac.AcId;
                            acgroup1.ACName = ac.AcName;
                            acgroup1.GroupOrAcId = ac.AcId;
                            acgroup1.GroupOrAcName = ac.AcName;
                            acgroup1.ACUniqueId = ac.AcUniqueId;
                            acgroup1.AcModel = ac.AcModel;
                            // Overwritten for each AC, so a header ends up with the unique id of
                            // the last AC in its group.
                            group1.ACUniqueId = ac.AcUniqueId;
                            acgroup1.MeritFeature = ac.MeritFeature;
                            acgroup1.DaysProgramSetting = ac.ProgramSetting;
                            if (ac.AcModel == "1")
                            {
                                group1.AcModel = ac.AcModel;
                            }
                            acgroup1.DayName = dayName;
                            bool isProgramValueAvailable = false;
                            if (!string.IsNullOrEmpty(day.P1) || !string.IsNullOrEmpty(day.P2) || !string.IsNullOrEmpty(day.P3) || !string.IsNullOrEmpty(day.P4))
                            {
                                isProgramValueAvailable = true;
                            }
                            // SchedulerStatus "01" (1.ToString("00")) means on, and any other
                            // value means off. Example: ACs with "00", "01", "00" give a header
                            // that is on. A null SchedulerStatus throws here and lands in the
                            // catch.
                            isSchedulerTurnOn = isSchedulerTurnOn || ac.SchedulerStatus.Equals(1.ToString("00"));
                            acgroup1.IsSchedulerTurnOn = ac.SchedulerStatus.Equals(1.ToString("00"));
                            acgroup1.ImageIcon = acgroup1.IsSchedulerTurnOn ? "on_40_24" : "off_40_24";
                            // Rows marked not applicable are ignored when tapped; see
                            // ListViewItemSelected.
                            acgroup1.IsSchedulerApplicable = SetSchedulerStatus(ac.ACStateDataForProgram);
                            if (day != null && isProgramValueAvailable)
                            {
                                acgroup1.AcProgramsList = ParseAndAddProgramsToList(day);
                                acgroup1 = _draw.GenerateControls(acgroup1.AcProgramsList, acgroup1, 0.6);
                            }
                            tempScheduleDayWiseList.Add(acgroup1);
                        }
                    }
                    // The all-ACs header uses the icon names without the "_24" suffix, the same
                    // names ScheduleSwitchToggle uses for it.
                    if (group1.GroupOrAcName == AppResources.allACs)
                    {
                        group1.ImageIcon = isSchedulerTurnOn ? "on_40" : "off_40";
                    }
                    else
                    {
                        group1.ImageIcon = isSchedulerTurnOn ? "on_40_24" : "off_40_24";
                    }
                    group1.IsSchedulerTurnOn = isSchedulerTurnOn;
                }
                // Publishes the finished rows in one step as a new collection.
                ScheduleDayWiseList.Clear();
                ScheduleDayWiseList = new ObservableCollection<TempBindableGroup>(tempScheduleDayWiseList);
            }
            catch (Exception ex)
            {
                // On failure the progress bar is hidden, the error is logged and a generic alert
                // is shown; the previous rows stay.
                Device.BeginInvokeOnMainThread(() =>
                {
                    BasePageModel.HideProgressbar();
                });
                logger.LogEvent(EventLevel.Exception, ex.Message, ex.StackTrace);
                await UserDialogs.Instance.AlertAsync(AppResources.SomethingWentWrong, AppResources.Alert, AppResources.Ok);
            }
        }
        /// <summary>
        /// Returns false only when the string is exactly 38 characters long and its two characters
        /// at index 32 are exactly "02". Otherwise it returns true: "01", "ff", "03", a null or
        /// empty string, or a string of any other length.
        /// </summary>
        private bool SetSchedulerStatus(string acStateDataForProgram)
        {
            bool isSchedulerTurnOn = true;
            if (!string.IsNullOrEmpty(acStateDataForProgram))
            {
                if (acStateDataForProgram.Length == 38)
                {
                    string value = acStateDataForProgram.Substring(32, 2);
                    // The comparison is ordinal and case-sensitive, so "FF" is not caught here; it
                    // still falls through to the default of true.
                    if (!value.Equals("ff"))
                    {
                        if (value == 1.ToString("00"))
                        {
                            isSchedulerTurnOn = true;
                        }
                        else if (value == 2.ToString("00"))
                        {
                            isSchedulerTurnOn = false;
                        }
                    }
                    else
                    {
                        isSchedulerTurnOn = true;
                    }
                }
            }
            return isSchedulerTurnOn;
        }
        /// <summary>
        /// Turns the edited row's checked slots into up to four program strings, then routes them
        /// to the group save or the single-AC save.
        /// </summary>
        private async Task SaveDataAsync(TempBindableGroup record, string dayName, bool[] repeatDays)
        {
            if (record == null)
            {
                return;
            }

            try
            {
                var program1 = string.Empty;
                var program2 = string.Empty;
                var program3 = string.Empty;
                var program4 = string.Empty;

                int counter = 0;
                // Only slots whose CheckBoxIcon is "check.png" count, taken in numeric slot-time
                // order. Example: checked slots at 18, 7 and 22 give program1 from 7, program2
                // from 18, program3 from 22, and program4 "". Empty strings clear those positions,
                // and checked slots past the fourth are not stored.
                foreach (var item in record.AcProgramsList.OrderBy(x => float.Parse(x.SlotTime, CultureInfo.InvariantCulture))?.ToList().Where(x => x.CheckBoxIcon == "check.png")?.ToList())
                {
                    if (counter == 0)
                    {
                        program1 = _reverseParser.GetConvertedProgramToStringData(item);
                    }
                    else if (counter == 1)
                    {
                        program2 = _reverseParser.GetConvertedProgramToStringData(item);
                    }
                    else if (counter == 2)
                    {
                        program3 = _reverseParser.GetConvertedProgramToStringData(item);
                    }
                    else if (counter == 3)
                    {
                        program4 = _reverseParser.GetConvertedProgramToStringData(item);
                    }
                    counter++;
                }

                // A header edit saves whole groups; an AC edit saves only that AC.
                if (record.IsGroupHeader)
                {
                    var AcGroupList = new List<AcGroupProgramSettings>();
                    if (record.GroupOrAcName == AppResources.allACs)
                    {
                        // The all-ACs header applies the programs to every group in the cached
                        // settings.
                        AcGroupList = ConsumerProgramSetting.AcGroupProgramSettings.ToList();
                    }
                    else
                    {
                        // Matches both id and name. The name was already normalized to allACs in
                        // GetDayWiseGropuedList where that applies.
                        AcGroupList = ConsumerProgramSetting.AcGroupProgramSettings.Where(x => x.GroupId == record.GroupId && x.GroupName == record.GroupName).ToList();
                    }
                    foreach (var item in AcGroupList)
                    {
                        // Each AC is given the current time zone name and its group's ConsumerId
                        // before the group post.
                        foreach (AcProgramSetting acProgram in item.AcProgramSettingList)
                        {
                            acProgram.TimeZone = Constants.timeZoneName;
                            acProgram.ConsumerId = item.ConsumerId;

                        }

                    }
                    await SaveAllAcorGroupProgramsDataAsync(AcGroupList, program1, program2, program3, program4, dayName, repeatDays);
                }
                else
                {
                    // Takes the first group with the row's GroupId, then the AC in it with the
                    // same AcId and name. If that AC is absent, acProgram is null, the next line
                    // throws, and the catch shows a generic alert.
                    AcProgramSetting acProgram = ConsumerProgramSetting.AcGroupProgramSettings.Where(x => x.GroupId == record.GroupId).Select(a => a.AcProgramSettingList.Where(p => p.AcId == record.AcId && p.AcName == record.ACName).FirstOrDefault()).FirstOrDefault();
                    acProgram.TimeZone = Constants.timeZoneName;
                    acProgram.ConsumerId = ConsumerProgramSetting?.ConsumerId;
                    await SaveIndividualAcProgramsDataAsync(acProgram, program1, program2, program3, program4, dayName, repeatDays);
                }
            }
            catch (Exception ex)
            {
                // Closes the loading dialog, logs the error and alerts the user; the cached model
                // may already hold part of the change.
                UserDialogs.Instance.HideLoading();
                logger.LogEvent(EventLevel.Exception, ex.Message, ex.StackTrace);
                await UserDialogs.Instance.AlertAsync(AppResources.SomethingWentWrong, AppResources.Alert, AppResources.Ok);
            }
        }
        /// <summary>
        /// Writes the four programs into one AC's cached week, then sends that week to the AC over
        /// MQTT and posts it to the server. Both sends happen only when saving is enabled and the
        /// device is online.
        /// </summary>
        protected virtual async Task SaveIndividualAcProgramsDataAsync(AcProgramSetting acData, string program1, string program2, string program3, string program4, string dayName, bool[] repeatDays)
        {
            try
            {
                //case 1: Update program for multiple days
                if (repeatDays != null)
                {
                    // Each RepeatScheduleDays member name must be a DayProgram property of
                    // ProgramSetting. If a name has no such property, GetProperty returns null and
                    // the exception falls to the catch below.
                    foreach (var item in Enum.GetNames(typeof(RepeatScheduleDays)))
                    {
                        var dayProgram = (DayProgram)acData?.ProgramSetting.GetType().GetProperty(item).GetValue(acData?.ProgramSetting);
                        // Clears every day whose four programs exactly match the new ones, so days
                        // that already had this schedule but are no longer selected lose it.
                        // Example: Monday and Wednesday both hold the new programs and only Monday
                        // is selected; Wednesday is cleared, and Monday gets them again below.
                        if (dayProgram.P1 == program1 && dayProgram.P2 == program2 && dayProgram.P3 == program3 && dayProgram.P4 == program4)
                        {
                            dayProgram.P1 = "";
                            dayProgram.P2 = "";
                            dayProgram.P3 = "";
                            dayProgram.P4 = "";
                        }
                    }

                    // Index i is mapped to the RepeatScheduleDays member whose underlying value is
                    // i, so the array positions follow the enum's values.
                    for (int i = 0; i < repeatDays.Length; i++)
                    {
                        if (repeatDays[i])
                        {
                            var dayProgram = Utility.RetrieveDayInformation(acData?.ProgramSetting, Enum.GetName(typeof(RepeatScheduleDays), i));
                            dayProgram.P1 = program1;
                            dayProgram.P2 = program2;
                            dayProgram.P3 = program3;
                            dayProgram.P4 = program4;
                        }
                    }
                }
                //case 2: Update program for a day in the same week
                else
                {
                    // Without repeat days only the given day's programs are replaced; the other
                    // six are left as they were.
                    var dayProgram = Utility.RetrieveDayInformation(acData?.ProgramSetting, dayName);
                    dayProgram.P1 = program1;
                    dayProgram.P2 = program2;
                    dayProgram.P3 = program3;
                    dayProgram.P4 = program4;
                }
                // With saving turned off the change stays only in the cached model; nothing is
                // sent to the AC or posted.
                if (!Constants.IsSchedulerNeedToSave)
                {
                    UserDialogs.Instance.HideLoading();
                    return;
                }
                // Offline: the in-memory change is kept but not sent, and the user is alerted.
                if (!Utility.IsNetworkAvilable())
                {
                    UserDialogs.Instance.HideLoading();
                    Utility.ShowAlertMessageAysnc(AppResources.Alert, AppResources.DeviceisofflinePleasecheckinternetconnectivity);
                    return;
                }
                // The status comes from the whole week, so clearing one day still gives "01" when
                // other days keep programs.
                string scheduleStatus = GetWeeklySchedulerStatus(acData?.ProgramSetting);
                
                SaveScheduleCommand saveScheduleCommand = MQTTServicesManager.Instance.GetScheduleCommnadData(new List<string>() { acData?.AcUniqueId }, acData?.ProgramSetting, scheduleStatus);

                logger.LogEvent(EventLevel.Info, "SaveSchedulerforAc is called-" + acData?.ToString(), "scheduleStatus-" + scheduleStatus);

                // The MQTT send is awaited before the status is stored and the post is made, so a
                // send that throws skips both.
                await MQTTServicesManager.Instance.SendSchedulerCommand(saveScheduleCommand);
                acData.SchedulerStatus = scheduleStatus;
                //Post the saved schedule of the single AC to the server
                PostBaseResponse acProgramSavedResult = await _schedulerService.PostAcProgramSettingAsync(acData);
                // A non-null, unsuccessful response makes the same post once more from a
                // background task. A null response is not posted again.
                if (acProgramSavedResult != null && !acProgramSavedResult.IsSuccess)
                {
                    await Task.Run(() =>
                   {
                       _schedulerService.PostAcProgramSettingAsync(acData);
                   }).ConfigureAwait(false);
                }
               
                UserDialogs.Instance.HideLoading();
            }
            catch (Exception ex)
            {
                // No logging happens here. Token-expired errors follow the same rule as in
                // GetDataAsync: alert and relogin once, then stay silent while App.IsTokenExpired
                // is set.
                UserDialogs.Instance.HideLoading();
                if (!string.IsNullOrEmpty(ex.Message))
                {
                    if (ex.Message.Contains(AppResources.TokenExpired) && !App.IsTokenExpired)
                    {
                        BasePageModel.ShowAlert(ex.Message);
                        App.IsTokenExpired = true;
                        App eApp = (App)Application.Current;
                        eApp.InitializeLoginPage();
                    }
                    else if (!ex.Message.Contains(AppResources.TokenExpired))
                    {
                        BasePageModel.ShowAlert(ex.Message);
                    }
                }
            }
        }
        /// <summary>
        /// Returns "01" when any program slot on any day is non-empty and "00" otherwise, stopping
        /// at the first day that has one. A null setting or a null day reads as empty. Example:
        /// only Friday's P3 is set, so the result is "01".
        /// </summary>
        protected string GetWeeklySchedulerStatus(ProgramSetting programSetting)
        {
            if (!GetDailyProgramStatus(programSetting?.Monday?.P1, programSetting?.Monday?.P2, programSetting?.Monday?.P3, programSetting?.Monday?.P4))
            {
                if (!GetDailyProgramStatus(programSetting?.Tuesday?.P1, programSetting?.Tuesday?.P2, programSetting?.Tuesday?.P3, programSetting?.Tuesday?.P4))
                {
                    if (!GetDailyProgramStatus(programSetting?.Wednesday?.P1, programSetting?.Wednesday?.P2, programSetting?.Wednesday?.P3, programSetting?.Wednesday?.P4))
                    {
                        if (!GetDailyProgramStatus(programSetting?.Thursday?.P1, programSetting?.Thursday?.P2, programSetting?.Thursday?.P3, programSetting?.Thursday?.P4))
                        {
                            if (!GetDailyProgramStatus(programSetting?.Friday?.P1, programSetting?.Friday?.P2, programSetting?.Friday?.P3, programSetting?.Friday?.P4))
                            {
                                if (!GetDailyProgramStatus(programSetting?.Saturday?.P1, programSetting?.Saturday?.P2, programSetting?.Saturday?.P3, programSetting?.Saturday?.P4))
                                {
                                    if (!GetDailyProgramStatus(programSetting?.Sunday?.P1, programSetting?.Sunday?.P2, programSetting?.Sunday?.P3, programSetting?.Sunday?.P4))
                                    {
                                        return "00";
                                    }
                                }
                            }
                        }
                    }
                }
            }

            return 1.ToString("00");
        }
        /// <summary>
        /// True when at least one of the four program strings is non-empty.
        /// </summary>
        private bool GetDailyProgramStatus(string program1, string program2, string program3, string program4)
        {
            return !string.IsNullOrEmpty(program1) || !string.IsNullOrEmpty(program2) || !string.IsNullOrEmpty(program3) || !string.IsNullOrEmpty(program4);
        }
        /// <summary>
        /// Applies the programs to every group in groupList and to every AC in those groups,
        /// recomputing each AC's status. Each AC is then sent its own week and status.
        /// </summary>
        protected virtual async Task SaveAllAcorGroupProgramsDataAsync(List<AcGroupProgramSettings> groupList, string program1, string program2, string program3, string program4, string dayName, bool[] repeatDays)
        {
            try
            {
                // Returns before any HideLoading; the loading scope opened by
                // UpdateScheduleDayList still closes the dialog.
                if (groupList == null)
                {
                    return;
                }
                var scheduleStatus = string.Empty;
                foreach (var item in groupList)
                {
                    // The group's own week is updated too, so its header row shows the new
                    // programs when the list is rebuilt.
                    if (repeatDays != null)
                    {
                        for (int i = 0; i < repeatDays.Length; i++)
                        {
                            if (repeatDays[i])
                            {
                                var dayProgram = Utility.RetrieveDayInformation(item?.ProgramSetting, Enum.GetName(typeof(RepeatScheduleDays), i));
                                dayProgram.P1 = program1;
                                dayProgram.P2 = program2;
                                dayProgram.P3 = program3;
                                dayProgram.P4 = program4;
                            }
                        }

                    }
                    else
                    {
                        var dayProgram = Utility.RetrieveDayInformation(item?.ProgramSetting, dayName);
                        dayProgram.P1 = program1;
                        dayProgram.P2 = program2;
                        dayProgram.P3 = program3;
                        dayProgram.P4 = program4;
                    }

                    // Every AC in the group gets the same programs on the same days. Unlike the
                    // single-AC path, days that were not selected keep what they had.
                    foreach (var item1 in item?.AcProgramSettingList)
                    {
                        if (repeatDays != null)
                        {
                            for (int i = 0; i < repeatDays.Length; i++)
                            {
                                if (repeatDays[i])
                                {
                                    var dayProgram = Utility.RetrieveDayInformation(item1?.ProgramSetting, Enum.GetName(typeof(RepeatScheduleDays), i));
                                    dayProgram.P1 = program1;
                                    dayProgram.P2 = program2;
                                    dayProgram.P3 = program3;
                                    dayProgram.P4 = program4;
                                }
                            }
                        }
                        else
                        {
                            var dayProgram = Utility.RetrieveDayInformation(item1?.ProgramSetting, dayName);
                            dayProgram.P1 = program1;
                            dayProgram.P2 = program2;
                            dayProgram.P3 = program3;
                            dayProgram.P4 = program4;

                        }
                        // Recomputed per AC from its full week, so an AC that still has programs
                        // on other days stays "01" even when the new programs are empty.
                        scheduleStatus = GetWeeklySchedulerStatus(item1.ProgramSetting);
                        item1.SchedulerStatus = scheduleStatus;
                    }
                }
                // Same gates as the single-AC save: with saving off or the device offline, the
                // edits stay only in the cached model.
                if (!Constants.IsSchedulerNeedToSave)
                {
                    UserDialogs.Instance.HideLoading();
                    return;
                }
                if (!Utility.IsNetworkAvilable())
                {
                    UserDialogs.Instance.HideLoading();
                    Utility.ShowAlertMessageAysnc(AppResources.Alert, AppResources.DeviceisofflinePleasecheckinternetconnectivity);
                    return;
                }
                //Send each AC of the group its own week, as the POST below saves it, and post the saved schedule of the group to the server
                logger.LogEvent(EventLevel.Info, "SaveSchedulerforgroup is called-" + groupList?.ToString(), string.Empty);
                // One command per AC across all the groups, sent one after another. An exception
                // stops the remaining sends and the group post.
                foreach (var acProgram in groupList.SelectMany(x => x.AcProgramSettingList))
                {
                    await MQTTServicesManager.Instance.SendSchedulerCommand(MQTTServicesManager.Instance.GetScheduleCommnadData(new List<string> { acProgram.AcUniqueId }, acProgram.ProgramSetting, acProgram.SchedulerStatus));
                }
                PostBaseResponse groupAcProgramSavedResult = await _schedulerService.PostGroupProgramSettingsAsync(groupList);
                // As in the single-AC save, a non-null unsuccessful response makes one repeat post
                // from a background task.
                if (groupAcProgramSavedResult != null && !groupAcProgramSavedResult.IsSuccess)
                {
                    await Task.Run(() =>
                    {
                        _schedulerService.PostGroupProgramSettingsAsync(groupList);
                    }).ConfigureAwait(false);
                }
               
                UserDialogs.Instance.HideLoading();
            }
            catch (Exception ex)
            {
                UserDialogs.Instance.HideLoading();
                if (!string.IsNullOrEmpty(ex.Message))
                {
                    if (ex.Message.Contains(AppResources.TokenExpired) && !App.IsTokenExpired)
                    {
                        BasePageModel.ShowAlert(ex.Message);
                        App.IsTokenExpired = true;
                        App eApp = (App)Application.Current;
                        eApp.InitializeLoginPage();

                    }
                    else if (!ex.Message.Contains(AppResources.TokenExpired))
                    {
                        BasePageModel.ShowAlert(ex.Message);
                    }
                }
            }
        }
        /// <summary>
        /// Opens the slot editor for the tapped row. It first registers the handlers that apply the
        /// returned edit, then prepares the merit feature data a header needs.
        /// </summary>
        private async void ListViewItemSelected()
        {
            try
            {
                // Nothing happens for a null row or one whose IsSchedulerApplicable is false; see
                // SetSchedulerStatus.
                if (SelectedItemListView != null && SelectedItemListView.IsSchedulerApplicable)
                {
                    // Unsubscribing before subscribing keeps exactly one handler per sender type,
                    // so selecting rows repeatedly does not apply one update several times.
                    MessagingCenter.Unsubscribe<SchedulerSlotsPage, TempBindableGroupWithRepeatDays>(this, "update");
                    MessagingCenter.Subscribe<SchedulerSlotsPage, TempBindableGroupWithRepeatDays>(this, "update", async (arg1, arg2) =>
                    {
                        await UpdateScheduleDayList(arg2.TempBindableGroup, arg2.StatusRepeatDays);
                    });
                    MessagingCenter.Unsubscribe<RepeatScheduleSettingPageViewModel, TempBindableGroupWithRepeatDays>(this, "update");
                    // The repeat-days settings view model can also send the edit back, and it goes
                    // through the same handler.
                    MessagingCenter.Subscribe<RepeatScheduleSettingPageViewModel, TempBindableGroupWithRepeatDays>(this, "update", async (arg1, arg2) =>
                    {
                        await UpdateScheduleDayList(arg2.TempBindableGroup, arg2.StatusRepeatDays);
                    });
                    var title = string.Empty;
                    var message = string.Empty;
                    NavigationParameters parameter = new NavigationParameters();
                    parameter.Add("SelectedTempBindableGroup", SelectedItemListView);
                    // A header needs the ACs under it: every AC for the all-ACs header, otherwise
                    // the ACs matched the same way as in ScheduleSwitchToggle.
                    if (SelectedItemListView.IsGroupHeader)
                    {
                        int listCount = 0;

                        List<TempBindableGroup> allAcsInGroup = null; 
                        if (SelectedItemListView.GroupOrAcName == AppResources.allACs)
                        {
                            allAcsInGroup = ScheduleDayWiseList.Where(c => !c.IsGroupHeader).ToList();
                            listCount = ScheduleDayWiseList.Where(c => !c.IsGroupHeader).ToList().Count;
                        }
                        else
                        {
                            allAcsInGroup = ScheduleDayWiseList.Where(c => (c.GroupId == SelectedItemListView.GroupId || c.GroupOrAcId == SelectedItemListView.GroupOrAcId) && !c.IsGroupHeader).ToList();
                            listCount = ScheduleDayWiseList.Where(c => (c.GroupId == SelectedItemListView.GroupId || c.GroupOrAcId == SelectedItemListView.GroupOrAcId) && !c.IsGroupHeader).ToList().Count;
                        }
                        // A header with no ACs shows an error and does not navigate; the handlers
                        // registered above remain.
                        if (listCount == 0)
                        {
                            await UserDialogs.Instance.AlertAsync(AppResources.ErrorNoAcsIntheGroupMessage, AppResources.warrningText, AppResources.Ok);
                            return;
                        }
                        
                        List<string> AllAcIdsInGroup = allAcsInGroup.Select(x => x.ACUniqueId).ToList();
                        parameter.Add("AllAcIdsInGroup", AllAcIdsInGroup);
                        // If any AC is model "1", the first such AC's MeritFeature and AcModel are
                        // copied onto the header. Otherwise the AC with the fewest supported merit
                        // features is used.
                        var acList = allAcsInGroup.FindAll(x => x.AcModel == "1");
                        TempBindableGroup ac = null;
                        if (acList != null && acList.Count > 0)
                        {
                            ac = acList[0];
                            SelectedItemListView.MeritFeature = ac.MeritFeature;
                            SelectedItemListView.AcModel = ac.AcModel;
                        }

                        else
                        {
                            ac = FindACWithMinimumFeatures(allAcsInGroup);
                            SelectedItemListView.MeritFeature = ac.MeritFeature;
                            SelectedItemListView.AcModel = ac.AcModel;
                            // The value can come from this call or from an earlier one since
                            // OnNavigatedTo last cleared it.
                            if (AdditionalMeritFeatures != null)
                            {
                                parameter.Add("AdditionalMeritFeaturesForGroup", AdditionalMeritFeatures);
                            }

                        }
                        if (SelectedItemListView.GroupOrAcName == AppResources.allACs)
                        {
                            title = AppResources.AllACAlertTitle;
                            message = AppResources.AllAcSettingDescMessage;
                        }
                        else
                        {
                            title = AppResources.GroupACAlertTitle;
                            message = AppResources.GroupAcSettingDescMessage;
                        }
                        // Reset before the confirmation, so declining it leaves the flag false and
                        // the editor is not opened.
                        _isAllGroupAcTobeSet = false;
                        if (Constants.Status_ConfirmationPopUp)
                        {
                            if (!await UserDialogs.Instance.ConfirmAsync(message, title, Resx.AppResources.Yes, Resx.AppResources.No))
                            {
                                return;
                            }
                            else
                            {
                                // Set before navigating, so the returning "update" copies a
                                // single-day edit to every row of the header's scope in
                                // UpdateScheduleDayList.
                                _isAllGroupAcTobeSet = true;
                                await _navigationServices.NavigateAsync("SchedulerSlotsPage", parameter);
                            }
                        }
                        else
                        {
                            _isAllGroupAcTobeSet = true;
                            await _navigationServices.NavigateAsync("SchedulerSlotsPage", parameter);
                        }
                    }
                    else
                    {
                        // A single AC opens the editor directly and leaves the static flag as it
                        // is.
                        await _navigationServices.NavigateAsync("SchedulerSlotsPage", parameter);
                    }
                }

            }
            catch (Exception ex)
            {
                UserDialogs.Instance.HideLoading();
                logger.LogEvent(EventLevel.Exception, ex.Message, ex.StackTrace);
                await UserDialogs.Instance.AlertAsync(AppResources.SomethingWentWrong, AppResources.Alert, AppResources.Ok);
            }
        }
        /// <summary>
        /// Static, so its value is shared by every instance of this view model.
        /// </summary>
        public static bool _isAllGroupAcTobeSet = false;
        /// <summary>
        /// Picks the AC whose LorsaviaVersion, built from its MeritFeature and AcModel, lists the
        /// fewest SupportedMeritFeatures. When several tie, the others' MeritFeature strings go
        /// into AdditionalMeritFeatures. An empty list throws at acToFeatures[0], so the caller
        /// makes sure the count is above zero first.
        /// </summary>
        TempBindableGroup FindACWithMinimumFeatures(List<TempBindableGroup> allACs)
        {
            List<KeyValuePair<TempBindableGroup, int>> acToFeatures = new List<KeyValuePair<TempBindableGroup, int>>();
            TempBindableGroup selectedAC = null;
            // A single AC is returned directly; no LorsaviaVersion is built and
            // AdditionalMeritFeatures is left unchanged.
            if (allACs.Count == 1)
            {
                selectedAC = allACs[0];
            }
            else
            {
                LorsaviaVersion objLorsaviaVersion = null;
                foreach (TempBindableGroup ac in allACs)
                {
                    objLorsaviaVersion = new LorsaviaVersion(ac.MeritFeature, ac.AcModel);
                    acToFeatures.Add(new KeyValuePair<TempBindableGroup, int>(ac, objLorsaviaVersion.SupportedMeritFeatures.Count));
                }
                // Sorts ascending by feature count. List.Sort is not stable, so which of several
                // tied ACs ends up first does not follow the input order.
                acToFeatures.Sort((pair1, pair2) => pair1.Value.CompareTo(pair2.Value));

                selectedAC = acToFeatures[0].Key;
                // Example: counts A=5, B=3, C=3. One of B and C is selected, and the other's
                // MeritFeature becomes the only entry in AdditionalMeritFeatures.
                var output = acToFeatures.FindAll(obj => obj.Value == acToFeatures[0].Value);
                if (output.Count > 1)
                {
                    // A new list replaces the old one only when there is a tie; otherwise the
                    // previous value stays until OnNavigatedTo clears it.
                    AdditionalMeritFeatures = new List<string>();
                    output.ForEach(obj =>
                    {
                        if (obj.Key != selectedAC)
                        {
                            AdditionalMeritFeatures.Add(obj.Key.MeritFeature);
                        }
                    });
                }
            }
            return selectedAC;
        }
        /// <summary>
        /// Filled by FindACWithMinimumFeatures, passed to the editor as
        /// "AdditionalMeritFeaturesForGroup", and set to null on each OnNavigatedTo.
        /// </summary>
        List<string> AdditionalMeritFeatures { get; set; }
        #region PrivateMethods
        /// <summary>
        /// Parses each non-empty program string of the day, skips any the parser returns as null,
        /// and orders the rest by numeric slot time. Example: P1 at "20" and P3 at "6" give [6,
        /// 20].
        /// </summary>
        private ObservableCollection<ParsedProgramSetting> ParseAndAddProgramsToList(DayProgram dayPrograms)
        {
            try
            {
                var list = new ObservableCollection<ParsedProgramSetting>();
                if (!string.IsNullOrEmpty(dayPrograms?.P1))
                {
                    var program1 = _parser.GetParsedProgram(dayPrograms.P1);
                    if (program1 != null)
                    {
                        list.Add(program1);
                    }
                }
                if (!string.IsNullOrEmpty(dayPrograms?.P2))
                {
                    var program2 = _parser.GetParsedProgram(dayPrograms.P2);
                    if (program2 != null)
                    {
                        list.Add(program2);
                    }
                }
                if (!string.IsNullOrEmpty(dayPrograms?.P3))
                {
                    var program3 = _parser.GetParsedProgram(dayPrograms.P3);
                    if (program3 != null)
                    {
                        list.Add(program3);
                    }
                }
                if (!string.IsNullOrEmpty(dayPrograms?.P4))
                {
                    var program4 = _parser.GetParsedProgram(dayPrograms.P4);
                    if (program4 != null)
                    {
                        list.Add(program4);
                    }
                }
                // A SlotTime that is not a number throws a FormatException here. The catch then
                // returns null, and the row is left with a null program list.
                return new ObservableCollection<ParsedProgramSetting>(list.OrderBy(x => float.Parse(x.SlotTime, CultureInfo.InvariantCulture)).ToList());
            }
            catch (Exception ex)
            {
                UserDialogs.Instance.HideLoading();
                logger.LogEvent(EventLevel.Exception, ex.Message, ex.StackTrace);
                return null;
            }
        }
        #endregion    
        /// <summary>
        /// Moves SelectedDay one weekday forward or back, wrapping at the ends, and rebuilds the
        /// rows from the cached settings without calling the server.
        /// </summary>
        public async void ChangeDayClicked(string param)
        {
            if (param == "Next")
            {
                // Any day not matched in the chain, Sunday included, moves on to Monday.
                if (SelectedDay == WeekDays.Monday.ToString())
                {
                    SelectedDay = WeekDays.Tuesday.ToString();
                }
                else if (SelectedDay == WeekDays.Tuesday.ToString())
                {
                    SelectedDay = WeekDays.Wednesday.ToString();
                }
                else if (SelectedDay == WeekDays.Wednesday.ToString())
                {
                    SelectedDay = WeekDays.Thursday.ToString();
                }
                else if (SelectedDay == WeekDays.Thursday.ToString())
                {
                    SelectedDay = WeekDays.Friday.ToString();
                }
                else if (SelectedDay == WeekDays.Friday.ToString())
                {
                    SelectedDay = WeekDays.Saturday.ToString();
                }
                else if (SelectedDay == WeekDays.Saturday.ToString())
                {
                    SelectedDay = WeekDays.Sunday.ToString();
                }
                else
                {
                    SelectedDay = WeekDays.Monday.ToString();
                }
                SelectedDayDisplay = Utility.GetSelectedDayDisplayName(SelectedDay);
                // If the cached settings have no group list, SelectMany in the rebuild throws an
                // ArgumentNullException, which the rebuild catches and reports as a generic alert.
                await GetDayWiseGropuedList(ConsumerProgramSetting?.AcGroupProgramSettings, SelectedDay, true);
            }
            else if (param == "Previous")
            {
                // Any day not matched in the chain, Monday included, moves back to Sunday.
                if (SelectedDay == WeekDays.Sunday.ToString())
                {
                    SelectedDay = WeekDays.Saturday.ToString();
                }
                else if (SelectedDay == WeekDays.Saturday.ToString())
                {
                    SelectedDay = WeekDays.Friday.ToString();
                }
                else if (SelectedDay == WeekDays.Friday.ToString())
                {
                    SelectedDay = WeekDays.Thursday.ToString();
                }
                else if (SelectedDay == WeekDays.Thursday.ToString())
                {
                    SelectedDay = WeekDays.Wednesday.ToString();
                }
                else if (SelectedDay == WeekDays.Wednesday.ToString())
                {
                    SelectedDay = WeekDays.Tuesday.ToString();
                }
                else if (SelectedDay == WeekDays.Tuesday.ToString())
                {
                    SelectedDay = WeekDays.Monday.ToString();
                }
                else
                {
                    SelectedDay = WeekDays.Sunday.ToString();
                }
                SelectedDayDisplay = Utility.GetSelectedDayDisplayName(SelectedDay);
                await GetDayWiseGropuedList(ConsumerProgramSetting?.AcGroupProgramSettings, SelectedDay, true);
            }
        }
        public void OnNavigatedFrom(INavigationParameters parameters)
        {
            // Only the MQTT status subscription is removed. The "update" handlers stay until
            // Dispose, so an edit still arrives while the slot editor is on top of this page.
            MessagingCenter.Unsubscribe<MQTTServices, MQTTSendCommandStatusModel>(this, "MQTTSendCommandStatus");
        }
        public async void OnNavigatedTo(INavigationParameters parameters)
        {
            // Cleared on every arrival, so merit features chosen for an earlier group are not
            // passed with a later one.
            AdditionalMeritFeatures = null;
            // Paired with the unsubscribe in OnNavigatedFrom, so each visit holds one status
            // handler.
            MessagingCenter.Subscribe<MQTTServices, MQTTSendCommandStatusModel>(this, "MQTTSendCommandStatus", OnMQTTSendCommand);
            if (!string.IsNullOrEmpty(SelectedDay))
            {
                // On a return, the rows are rebuilt from the cached settings, which already
                // include any edit saved in memory; nothing is fetched from the server.
                if (ConsumerProgramSetting?.AcGroupProgramSettings != null)
                {
                    await GetDayWiseGropuedList(ConsumerProgramSetting?.AcGroupProgramSettings, SelectedDay, false);
                }
            }
        }
        private void OnMQTTSendCommand(MQTTServices arg1, MQTTSendCommandStatusModel commandStatus)
        {
            // Any status other than Success reloads the settings from the server, so the rows stop
            // showing switch changes the AC did not confirm. The reload is not awaited.
            if (!commandStatus.sendCommandStatus.Equals(MqttSendCommandStatus.Success))
            {
                GetDataAsync(SelectedDay);
            }
        }
        public void Dispose()
        {
            Dispose(true);
        }
        /// <summary>
        /// The guard makes repeated Dispose calls remove the "update" handlers only once.
        /// </summary>
        protected virtual void Dispose(bool disposing)
        {
            if (!disposedValue)
            {
                MessagingCenter.Unsubscribe<SchedulerSlotsPage, TempBindableGroupWithRepeatDays>(this, "update");
                MessagingCenter.Unsubscribe<RepeatScheduleSettingPageViewModel, TempBindableGroupWithRepeatDays>(this, "update");
                disposedValue = true;
            }
        }

        /// <summary>
        /// Set after the first Dispose so that later calls do nothing.
        /// </summary>
        private bool disposedValue;
    }
}
