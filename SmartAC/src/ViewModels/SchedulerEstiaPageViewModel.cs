/*
 * Shows a weekly scheduler for a set of units, one weekday at a time, as a flat list of group,
 * zone and unit rows, and sends schedule and on/off changes to the devices and to a server. Data
 * arrives through navigation: OnNavigatedTo stores the unit items, GetDataAsync fetches the
 * consumer's program settings and links each program to its unit item, and GetDayWiseGropuedList
 * turns those settings into ScheduleDayWiseList rows for SelectedDay. Tapping a row opens a slots
 * page. The result comes back as a navigation parameter or an "update" message and passes through
 * UpdateScheduleDayList and SaveDataAsync into the individual or group save. That save edits
 * ConsumerProgramSetting in place, sends MQTT commands and posts to the scheduler service. The
 * switch command flips rows locally and sends an MQTT command, and a failed send status reloads
 * everything from the server.
 */
using System;
using System.Collections.Generic;
using SmartAC.Services.SchedulerServices;
using Acr.UserDialogs;
using Prism.Navigation;
using SmartAC.common;
using SmartAC.Helper;
using SmartAC.Interfaces.LoggingService;
using SmartAC.Models.SchedulerModels;
using SmartAC.Services.LoggerServices;
using Xamarin.Forms;
using System.Windows.Input;
using System.Collections.ObjectModel;
using System.Linq;
using Prism.Mvvm;
using Syncfusion.SfCalendar.XForms;
using SmartAC.Resx;
using System.Threading.Tasks;
using SmartAC.Services.MQTTServices;
using SmartAC.Models.MQTTServices;
using SmartAC.Models.EstiaModels;
using SmartAC.Services.EstiaServices;
using Prism.Commands;

namespace SmartAC.ViewModels
{
    /// <summary>
    /// Holds the row list, the weekday on show and the last loaded program settings. Saves and
    /// toggles edit these objects in place before anything is sent.
    /// </summary>
    public class SchedulerEstiaPageViewModel : BindableBase, INavigationAware, INavigatedAware, IDisposable
    {
        #region -------------Private Variables----------------
        /// <summary>
        /// Used for every page change here: to the home page and to the slots page.
        /// </summary>
        protected INavigationService _navigationServices;
        private static readonly ILogger logger = AppCenterLogger.Instance;
        private ISchedulerService _schedulerService;
        /// <summary>
        /// Turns one checked slot item into the string stored in a day's P1 to P4 fields. Only
        /// SaveDataAsync uses it.
        /// </summary>
        private EstiaReverseParseProgramData _reverseParser;
        /// <summary>
        /// Invariant weekday name of the day on show. It decides which day's slots the rows display
        /// and which day a save without repeat days writes.
        /// </summary>
        private string _selectedDay;
        /// <summary>
        /// Static and public, so all instances share it and other code can read it.
        /// ListViewItemSelected clears it and sets it to true only just before it opens the slots
        /// page for a group-all row.
        /// </summary>
        public static bool _isAllGroupAcTobeSet = false;
        private string _selectedDayDisplay;
        private bool _previousButtonEnable = true;
        private bool _nextButtonEnable = true;
        private bool _isAcGroupListNotEmpty;
        /// <summary>
        /// Unit items passed in by navigation under "EstiaListItems". GetDataAsync matches programs
        /// to them by DeviceUniqueId. While this is null, programs are not linked at all.
        /// </summary>
        protected ObservableCollection<EstiaListItemModel> EstiaListItems;
        /// <summary>
        /// Rows for the day on show: each group row with its zone rows, then each unit's header row
        /// with its zone rows. IsGroupAll and IsGroupHeader tell these kinds apart.
        /// </summary>
        private ObservableCollection<TempBindableGroup> _scheduleDayWiseList = new ObservableCollection<TempBindableGroup>();
        /// <summary>
        /// Starts as an empty object and is replaced by each successful GetDataAsync. The save
        /// methods change its day programs in place and send from it.
        /// </summary>
        private ConsumerProgramSetting _consumerProgramSetting = new ConsumerProgramSetting();
        /// <summary>
        /// Guards Dispose so that the unsubscribe runs only once.
        /// </summary>
        private bool disposedValue;
        /// <summary>
        /// Bound to the list's selection. ListViewItemSelected reads it when ItemSelectedCommand
        /// fires.
        /// </summary>
        private TempBindableGroup _selectedItemListview = new TempBindableGroup();
        #endregion

        #region ------------Public Properties----------------
        public DelegateCommand OpenHomePage { get; set; }
        public string SelectedDay { get => _selectedDay; set { _selectedDay = value; RaisePropertyChanged("SelectedDay"); } }
        public string SelectedDayDisplay { get => _selectedDayDisplay; set { _selectedDayDisplay = value; RaisePropertyChanged("SelectedDayDisplay"); } }
        public bool PreviousButtonEnable { get => _previousButtonEnable; set { _previousButtonEnable = value; RaisePropertyChanged("PreviousButtonEnable"); } }
        public bool NextButtonEnable { get => _nextButtonEnable; set { _nextButtonEnable = value; RaisePropertyChanged("NextButtonEnable"); } }
        public bool IsAcGroupListNotEmpty { get => _isAcGroupListNotEmpty; set { _isAcGroupListNotEmpty = value; RaisePropertyChanged("IsAcGroupListNotEmpty"); } }
        public ObservableCollection<TempBindableGroup> ScheduleDayWiseList { get => _scheduleDayWiseList; set { _scheduleDayWiseList = value; RaisePropertyChanged("ScheduleDayWiseList"); } }
        public ConsumerProgramSetting ConsumerProgramSetting { get => _consumerProgramSetting; set { _consumerProgramSetting = value; RaisePropertyChanged("ConsumerProgramSetting"); } }
        /// <summary>
        /// The parameter is "Next" or "Previous". Any other string leaves the day unchanged.
        /// </summary>
        public ICommand ChangeDayCommand { get; set; }
        /// <summary>
        /// Takes no parameter. The chosen row is read from SelectedItemListView.
        /// </summary>
        public ICommand ItemSelectedCommand { get; set; }
        public TempBindableGroup SelectedItemListView { get => _selectedItemListview; set { _selectedItemListview = value; RaisePropertyChanged("SelectedItemListView"); } }
        /// <summary>
        /// The parameter is the row whose switch was tapped and is cast to TempBindableGroup.
        /// </summary>
        public ICommand SwitchToggelCommand { get; set; }
        #endregion

        #region ------------Constructor----------------
        public SchedulerEstiaPageViewModel(INavigationService navigationService, ISchedulerService schedulerService, EstiaReverseParseProgramData reverseParser)
        {
            _navigationServices = navigationService;
            _schedulerService = schedulerService;
            _reverseParser = reverseParser;
            ChangeDayCommand = new DelegateCommand<string>(ChangeDayClicked);
            ItemSelectedCommand = new DelegateCommand(ListViewItemSelected);
            OpenHomePage = new DelegateCommand(GoToHomePage);
            SwitchToggelCommand = new DelegateCommand<object>(ScheduleSwitchToggle);
            // Starts on today's weekday in UTC, formatted with the invariant culture so that the
            // name does not depend on the device language.
            SelectedDay = DateTime.UtcNow.ToString("dddd", System.Globalization.CultureInfo.InvariantCulture);
            // The display text comes from Utility. SelectedDay stays the invariant name, which is
            // what the lookups and day changes use.
            SelectedDayDisplay = Utility.GetSelectedDayDisplayName(SelectedDay);
        }
        #endregion

        #region ------------Public methods----------------

        /// <summary>
        /// Flips the scheduler switch of one unit row or of a whole group. It first updates the
        /// icon and on/off flag of every related row, then sends one MQTT command with the new
        /// status to the affected units. A parameter that is not a TempBindableGroup ends in the
        /// catch, like any other exception.
        /// </summary>
        private async void ScheduleSwitchToggle(object parameter)
        {
            try
            {
                var tempGroup = parameter as TempBindableGroup;
                // A tap on a zone 2 row is ignored: no row changes and nothing is sent.
                if (tempGroup.EstiaZone == Constants.ESTIA_ZONE.ZONE_2)
                {
                    return;
                }
                else
                {
                    // A group-wide change asks first only when the confirmation setting is on.
                    // Declining leaves every row as it was.
                    if (tempGroup.IsGroupAll && Constants.Status_ConfirmationPopUp)
                    {
                        string title = AppResources.AllEstiaAlertTitle;
                        string description = AppResources.AllEstiaSettingDescMessage;
                        bool res = await UserDialogs.Instance.ConfirmAsync(description, title, AppResources.Yes, AppResources.No);
                        if (!res)
                        {
                            return;
                        }
                    }

                    List<string> acidlist = null;
                    if (tempGroup.IsGroupAll)
                    {
                        // The targets are the group's unit header rows, not the group rows. Distinct
                        // removes units listed more than once, so each device gets one command.
                        acidlist = ScheduleDayWiseList.Where(c=> !c.IsGroupAll && c.IsGroupHeader && c.GroupId == tempGroup.GroupId).Select(x => x.ACUniqueId).Distinct().ToList();
                        // A group with no unit rows, with no linked unit item on its own row, or
                        // with no valid zone on that item shows an alert. It stops before any row
                        // changes.
                        if (acidlist.Count == 0 || tempGroup.EstiaItem == null || tempGroup.EstiaItem?.IsAnyZoneValid() == false)
                        {
                            await UserDialogs.Instance.AlertAsync(AppResources.ErrorNoEstiasIntheGroupMessage, AppResources.warrningText, AppResources.Ok);
                            return;
                        }

                        // The tapped group row's current flag decides the new state for the whole
                        // group. The status goes into the row's EstiaItem as a two-digit hex
                        // string, and the payload later copies it from there.
                        if (tempGroup.IsSchedulerTurnOn)
                        {
                            tempGroup.IsSchedulerTurnOn = false;
                            tempGroup.EstiaItem.EstiaState.SchedulerStatus = ((int)SchedulerStatus.Off).ToString("X2");
                        }
                        else
                        {
                            tempGroup.IsSchedulerTurnOn = true;
                            tempGroup.EstiaItem.EstiaState.SchedulerStatus = ((int)SchedulerStatus.On).ToString("X2");
                        }
                        // Group header rows use the larger icon set. Their lock suffix follows the
                        // tapped row's prohibit flag.
                        ScheduleDayWiseList.Where(c => c.IsGroupAll && c.IsGroupHeader && c.GroupId == tempGroup.GroupId).ToList().ForEach(group =>
                        {
                            group.ImageIcon = tempGroup.IsSchedulerTurnOn ? tempGroup.IsEstiaProhibit ? "on_40_lock" : "on_40" : tempGroup.IsEstiaProhibit ? "off_40_lock" : "off_40";
                            group.IsSchedulerTurnOn = tempGroup.IsSchedulerTurnOn;
                        });
                        // Zone rows under the group get the smaller icon set. Zone 2 rows take
                        // only the flag.
                        ScheduleDayWiseList.Where(c => c.IsGroupAll && !c.IsGroupHeader && c.GroupId == tempGroup.GroupId).ToList().ForEach(group =>
                        {
                            // ESTIA zONE 2  do not have icons
                            if(group.EstiaZone != Constants.ESTIA_ZONE.ZONE_2)
                            {
                                group.ImageIcon = tempGroup.IsSchedulerTurnOn ? tempGroup.IsEstiaProhibit ? "on_40_24_lock" : "on_40_24" : tempGroup.IsEstiaProhibit ? "off_40_24_lock" : "off_40_24";
                            }
                            group.IsSchedulerTurnOn = tempGroup.IsSchedulerTurnOn;
                        });
                        // This loop changes the toggled group's unit rows. The icon uses each
                        // unit's own prohibit flag, while the on/off state comes from the group.
                        ScheduleDayWiseList.Where(c => !c.IsGroupAll && c.GroupId == tempGroup.GroupId).ToList().ForEach(ac =>
                        {
                            if (ac.EstiaZone != Constants.ESTIA_ZONE.ZONE_2)
                            {
                             ac.ImageIcon = tempGroup.IsSchedulerTurnOn ? ac.IsEstiaProhibit ? "on_40_24_lock" : "on_40_24" : ac.IsEstiaProhibit ? "off_40_24_lock" : "off_40_24";
                            }
                            ac.IsSchedulerTurnOn = tempGroup.IsSchedulerTurnOn;

                        });
                    }
                    else
                    {
                        // A single unit row targets only its own unit.
                        acidlist = new List<string> { tempGroup.ACUniqueId };

                        if (tempGroup.IsSchedulerTurnOn)
                        {
                            tempGroup.IsSchedulerTurnOn = false;
                            tempGroup.EstiaItem.EstiaState.SchedulerStatus = ((int)SchedulerStatus.Off).ToString("X2");
                            tempGroup.ImageIcon = tempGroup.IsEstiaProhibit ? "off_40_24_lock" : "off_40_24";
                            // Every row with this unit id is switched off too, whatever its group,
                            // so the unit's header and zone rows agree. Zone 2 rows keep their
                            // icon.
                            ScheduleDayWiseList.Where(c => c.ACUniqueId == tempGroup.ACUniqueId).ToList().ForEach(group =>
                            {
                                if (group.EstiaZone != Constants.ESTIA_ZONE.ZONE_2)
                                {
                                group.ImageIcon = group.IsEstiaProhibit ? "off_40_24_lock" : "off_40_24";
                                }
                                group.IsSchedulerTurnOn = false;
                            });
                            // Once a unit is off, its group's rows stay on only while some other
                            // unit row of the group is still on. For example, with one of three
                            // units left on, the group rows keep showing on.
                            bool isAnyScheduleOn = ScheduleDayWiseList.Any(c => !c.IsGroupAll && c.IsSchedulerTurnOn && c.GroupId == tempGroup.GroupId);
                            ScheduleDayWiseList.Where(c => c.IsGroupAll && c.IsGroupHeader && c.GroupId == tempGroup.GroupId).ToList().ForEach(group =>
                            {
                                group.ImageIcon = isAnyScheduleOn ? group.IsEstiaProhibit ? "on_40_lock" : "on_40" : group.IsEstiaProhibit ? "off_40_lock" : "off_40";
                                group.IsSchedulerTurnOn = isAnyScheduleOn;
                            });
                            // The group's zone rows follow the same result as the group header
                            // rows: on only while another unit is still on.
                            ScheduleDayWiseList.Where(c => c.IsGroupAll && !c.IsGroupHeader && c.GroupId == tempGroup.GroupId).ToList().ForEach(group =>
                            {
                                // ESTIA zONE 2  do not have icons
                                if (group.EstiaZone != Constants.ESTIA_ZONE.ZONE_2)
                                { 
                                    group.ImageIcon = isAnyScheduleOn ? group.IsEstiaProhibit ? "on_40_24_lock" : "on_40_24" : group.IsEstiaProhibit ? "off_40_24_lock" : "off_40_24";
                                }
                                group.IsSchedulerTurnOn = isAnyScheduleOn;
                            });
                        }
                        else
                        {
                            // Turning on mirrors the off path: the tapped row and all rows that
                            // share its unit id go on.
                            tempGroup.IsSchedulerTurnOn = true;
                            tempGroup.EstiaItem.EstiaState.SchedulerStatus = ((int)SchedulerStatus.On).ToString("X2");
                            tempGroup.ImageIcon = tempGroup.IsEstiaProhibit ? "on_40_24_lock" : "on_40_24";
                            ScheduleDayWiseList.Where(c => c.ACUniqueId == tempGroup.ACUniqueId).ToList().ForEach(group =>
                            {
                               // ESTIA zONE 2  do not have icons
                               if (group.EstiaZone != Constants.ESTIA_ZONE.ZONE_2)
                                {
                                    group.ImageIcon = group.IsEstiaProhibit ? "on_40_24_lock" : "on_40_24";
                                }
                                group.IsSchedulerTurnOn = true;
                            });
                            // Turning any unit on always turns its group's rows on.
                            ScheduleDayWiseList.Where(c => c.IsGroupAll && c.IsGroupHeader && c.GroupId == tempGroup.GroupId).ToList().ForEach(group =>
                            {
                                group.ImageIcon = group.IsEstiaProhibit ? "on_40_lock" : "on_40";
                                group.IsSchedulerTurnOn = true;
                            });
                            ScheduleDayWiseList.Where(c => c.IsGroupAll && !c.IsGroupHeader && c.GroupId == tempGroup.GroupId).ToList().ForEach(group =>
                            {
                                // ESTIA zONE 2  do not have icons
                                if (group.EstiaZone != Constants.ESTIA_ZONE.ZONE_2)
                                {
                                    group.ImageIcon = group.IsEstiaProhibit ? "on_40_24_lock" : "on_40_24";
                                }
                                group.IsSchedulerTurnOn = true;
                            });
                        }
                    }
                    // The payload starts from EstiaMQTTManager's default and changes only
                    // SchedulerStatus. That value is taken from the tapped row's EstiaItem, which
                    // both branches have just set. For a group, this one status goes to every id
                    // in acidlist.
                    var data = EstiaMQTTManager.Instance.CreateDefaultEstiaCmdPayload();
                    data.SchedulerStatus = tempGroup.EstiaItem.EstiaState.SchedulerStatus;
                    SendCommand(acidlist, data);
                }
            }
            catch (Exception ex)
            {
                // Failures here show no alert. The rows may already show the new state.
                Utility.HandleExceptionWithoutAlert(ex);
            }
        }
        private void GoToHomePage()
        {
             // A path that starts with a slash replaces the whole Prism navigation stack with
             // MenuPage, a NavigationPage and HomePage. The returned task is not awaited.
             _navigationServices.NavigateAsync("/MenuPage/NavigationPage/HomePage");
        }
        /// <summary>
        /// Saves the slots page's result for the day on show and the chosen repeat days while a
        /// loading dialog is up. A null row does nothing.
        /// </summary>
        private async Task UpdateScheduleDayList(TempBindableGroup tempgroup, bool[] repeatDays)
        {
            try
            {
                if (tempgroup == null)
                {
                    return;
                }

                // Disposing the loading handle ends the dialog. HideLoading is also called after
                // the block and in the catch, so the dialog closes on every path.
                using (UserDialogs.Instance.Loading(AppResources.updatingdots))
                {
                    await SaveDataAsync(tempgroup, SelectedDay, repeatDays);
                }

                UserDialogs.Instance.HideLoading();
            }
            catch (Exception ex)
            {
                UserDialogs.Instance.HideLoading();
                // Errors are only logged. This method shows no alert.
                logger.LogEvent(EventLevel.Exception, "UpdateScheduleDayList" + "-consumerid-" + $"{ex.Message}", $"stacktrace-{ex.StackTrace}");
            }
        }



        /// <summary>
        /// Loads the customer's program settings and links each program to its matching unit header
        /// item. It then rebuilds the day list. A missing network, an empty consumer
        /// id, or a response that is not a success ends with an alert and keeps the old data.
        /// </summary>
        protected virtual async Task GetDataAsync(string selectedDay)
        {
            try
            {
                // Network and consumer id are checked before any loading dialog opens, so these
                // early returns need no cleanup.
                if (!Utility.IsNetworkAvilable())
                {
                    await UserDialogs.Instance.AlertAsync(AppResources.DeviceisofflinePleasecheckinternetconnectivity, AppResources.Alert, AppResources.Ok);
                    return;
                }

                if (string.IsNullOrEmpty(Constants.consumerId))
                {
                    await UserDialogs.Instance.AlertAsync(AppResources.EmptyConsumerId, AppResources.warrningText, AppResources.Ok);
                    return;
                }

                logger.LogEvent(EventLevel.Info, $"Getshchedulercalled-consumerid-{Constants.consumerId}", string.Empty);
                // The loading dialog closes right after the service call. The later branches also
                // hide the separate progress bar through BasePageModel.
                UserDialogs.Instance.ShowLoading(AppResources.LoadingDots);
                ConsumerProgramSetting scheduleResponse = await _schedulerService.GetConsumerEstiaProgramSettingsAsync(Constants.consumerId);
                UserDialogs.Instance.HideLoading();

                // The comparison ignores case; a null ResponseMessage (no reply) counts as a failure.
                if (scheduleResponse == null || scheduleResponse.ResponseMessage?.ToLower() != Constants.SUCCESS_STATUS_CODE.ToLower())
                {
                    BasePageModel.HideProgressbar();
                    // An empty reply message falls back to a generic text. Otherwise the server's
                    // own message is shown as it is.
                    if (string.IsNullOrEmpty(scheduleResponse?.ResponseMessage))
                    {
                        await UserDialogs.Instance.AlertAsync(AppResources.SomethingWentWrong, AppResources.Alert, AppResources.Ok);
                    }
                    else
                    {
                        await UserDialogs.Instance.AlertAsync(scheduleResponse.ResponseMessage, AppResources.Alert, AppResources.Ok);
                    }
                }
                else
                {

                    // A success with no groups shows an alert and keeps the old rows and the old
                    // ConsumerProgramSetting.
                    if (scheduleResponse?.AcGroupProgramSettings == null || scheduleResponse?.AcGroupProgramSettings?.Count == 0)
                    {
                        BasePageModel.HideProgressbar();
                        await UserDialogs.Instance.AlertAsync(AppResources.NoDataPresent, AppResources.warrningText, AppResources.Ok);
                    }
                    else
                    {
                        if (EstiaListItems != null && scheduleResponse.AcGroupProgramSettings != null && scheduleResponse.AcGroupProgramSettings.Count > 0)
                        {
                            // Every group's programs are linked to their unit items.
                            foreach (var program in scheduleResponse.AcGroupProgramSettings.SelectMany(g => g.AcProgramSettingList ?? new List<AcProgramSetting>()))
                            {
                                // Only the unit's header item is matched, by DeviceUniqueId. When
                                // nothing matches, EstiaItem becomes null.
                                program.EstiaItem = EstiaListItems.Where(e => e.DeviceUniqueId == program.AcUniqueId && e.IsGroupHeader).FirstOrDefault();
                            }
                        }
                        // Only a successful reply that has groups replaces the stored settings,
                        // which the save methods then edit.
                        ConsumerProgramSetting = scheduleResponse;
                        BasePageModel.HideProgressbar();
                        IsAcGroupListNotEmpty = true;
                        // The rows are rebuilt for the day passed in. Every caller passes
                        // SelectedDay.
                        await GetDayWiseGropuedList(ConsumerProgramSetting?.AcGroupProgramSettings, selectedDay);
                    }
                }
                UserDialogs.Instance.HideLoading();
            }
            catch (Exception ex)
            {
                // Hiding the progress bar is posted to the main thread.
                Device.BeginInvokeOnMainThread(() =>
                {
                    BasePageModel.HideProgressbar();
                });
                logger.LogEvent(EventLevel.Exception, ex.Message, ex.StackTrace);
                if (!string.IsNullOrEmpty(ex.Message))
                {
                    // A token-expired message shows an alert and opens the login page only the
                    // first time, guarded by the static App.IsTokenExpired. Later token-expired
                    // errors stay silent, and any other message is shown.
                    if (ex.Message.Contains(AppResources.TokenExpired) && !App.IsTokenExpired)
                    {
                        BasePageModel.ShowAlert(ex.Message);
                        App.IsTokenExpired = true;
                        ((App)Application.Current).InitializeLoginPage();
                    }
                    else
                    {
                        if (!ex.Message.Contains(AppResources.TokenExpired))
                        {
                            BasePageModel.ShowAlert(ex.Message);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Builds every row for dayName from the group settings, then puts the new collection into
        /// ScheduleDayWiseList in one step, so the bound list never shows a half-built day.
        /// ScheduleServiceManager creates each row; this method decides only the order and which
        /// zone rows appear.
        /// </summary>
        public async Task GetDayWiseGropuedList(List<AcGroupProgramSettings> data, string dayName, bool isCallFromChangeDay = false)
        {
            try
            {
                var viewPageData = new ObservableCollection<TempBindableGroup> { };
                ObservableCollection<AcGroupProgramSettings> newList = new ObservableCollection<AcGroupProgramSettings>();
                // Sorting by the boolean in descending order puts groups named ALL_ESTIA first and
                // the rest by name. For groups "B", ALL_ESTIA and "A", the order is ALL_ESTIA,
                // "A", "B". A null data list throws here, and the catch turns that into a generic
                // alert.
                newList=new ObservableCollection<AcGroupProgramSettings>( data.OrderByDescending(x=>x.GroupName == Constants.ALL_ESTIA ).ThenBy(z=>z.GroupName).ToList());
                foreach (var groupData in newList)
                {
                    // A group without ProgramSetting stops the whole build after an alert. The
                    // previous rows stay, because the swap at the end is never reached.
                    if (groupData.ProgramSetting == null)
                    {
                        await UserDialogs.Instance.AlertAsync(AppResources.NoProgramsEnabled, AppResources.warrningText, AppResources.Ok);
                        return;
                    }
                    var tempGroup = ScheduleServiceManager.Instance.CreateGroupAllScheduleItem(groupData, dayName);
                    
                    viewPageData.Add(tempGroup);

                    // Zone rows follow their group row in the fixed order zone 1, zone 2, DHW.
                    // Each appears only when the group row's EstiaItem reports that zone valid,
                    // and a null EstiaItem adds none.
                    if( tempGroup.EstiaItem?.IsZone1Valid == true)
                    {
                        TempBindableGroup tempGroup1 = ScheduleServiceManager.Instance.CreateZoneScheduleItemOfGroupAll(groupData, tempGroup, dayName, Constants.ESTIA_ZONE.ZONE_1);
                        viewPageData.Add(tempGroup1);
                    }
                    if( tempGroup.EstiaItem?.IsZone2Valid == true)
                    { 
                        TempBindableGroup tempGroup1 = ScheduleServiceManager.Instance.CreateZoneScheduleItemOfGroupAll(groupData, tempGroup, dayName, Constants.ESTIA_ZONE.ZONE_2);
                        viewPageData.Add(tempGroup1);
                    }

                    if(tempGroup.EstiaItem?.IsDHWValid == true)
                    { 
                        TempBindableGroup tempGroup1 = ScheduleServiceManager.Instance.CreateZoneScheduleItemOfGroupAll(groupData, tempGroup, dayName, Constants.ESTIA_ZONE.DHW);
                        viewPageData.Add(tempGroup1);
                    }

                    // A group without programs adds only its group row and zone rows.
                    if (groupData?.AcProgramSettingList == null || groupData?.AcProgramSettingList?.Count == 0)
                    {
                        continue;
                    }
                    foreach (var program in groupData?.AcProgramSettingList)
                    {
                        if (program.ProgramSetting == null)
                        {
                            await UserDialogs.Instance.AlertAsync(AppResources.NoProgramsEnabled, AppResources.warrningText, AppResources.Ok);
                            return;
                        }
                        // Each unit adds a header row followed by its valid zone rows, in the same
                        // zone order as the group.
                        var tempGroup1 = ScheduleServiceManager.Instance.CreateHeaderEstiaScheduleItem(groupData, program, dayName);
                        viewPageData.Add(tempGroup1);
                        
                        // A program with no matching unit (EstiaItem null) gets only its header row.
                        if(program.EstiaItem?.IsZone1Valid == true)
                        { 
                            var tempZone = ScheduleServiceManager.Instance.CreateZoneScheduleItem(groupData, program, dayName, Constants.ESTIA_ZONE.ZONE_1);
                            viewPageData.Add(tempZone);
                        }
                        if(program.EstiaItem?.IsZone2Valid == true)
                        { 
                            var tempZone = ScheduleServiceManager.Instance.CreateZoneScheduleItem(groupData, program, dayName, Constants.ESTIA_ZONE.ZONE_2);
                            viewPageData.Add(tempZone);
                        }
                        if(program.EstiaItem?.IsDHWValid == true)
                        { 
                            var tempZone = ScheduleServiceManager.Instance.CreateZoneScheduleItem(groupData, program, dayName, Constants.ESTIA_ZONE.DHW);
                            viewPageData.Add(tempZone);
                        }
                    }
                }

                // Clearing the old collection first empties any view still bound to it. Assigning
                // the new collection raises the property change for the current binding.
                ScheduleDayWiseList.Clear();
                ScheduleDayWiseList = new ObservableCollection<TempBindableGroup>(viewPageData);
            }
            catch (Exception ex)
            {
                Device.BeginInvokeOnMainThread(() =>
                {
                    BasePageModel.HideProgressbar();
                });
                logger.LogEvent(EventLevel.Exception, ex.Message, ex.StackTrace);
                await UserDialogs.Instance.AlertAsync(AppResources.SomethingWentWrong, AppResources.Alert, AppResources.Ok);
            }
        }
        /// <summary>
        /// Turns the checked slots of a row into up to four program strings. It then writes them
        /// either into every group and unit, or into the one unit that the row stands for.
        /// </summary>
        private async Task SaveDataAsync(TempBindableGroup record, string dayName, bool[] repeatDays)
        {
            if (record == null)
            {
                return;
            }
            try
            {
                string program1 = string.Empty;
                string program2 = string.Empty;
                string program3 = string.Empty;
                string program4 = string.Empty;

                int count = 0;
                // Slots are sorted by SlotTime, parsed as an invariant float, and only those whose
                // CheckBoxIcon is "check.png" count. Checked slots "18.5", "6" and "12" sort to 6,
                // 12, 18.5 and fill program1 to program3, leaving program4 empty. A fifth checked
                // slot is counted but dropped. A SlotTime that does not parse throws into the
                // catch.
                foreach (var item in record.EstiaProgramsList.OrderBy(x => float.Parse(x.SlotTime, System.Globalization.CultureInfo.InvariantCulture)).ToList().Where(x => x.CheckBoxIcon == "check.png").ToList())
                {
                    if (count == 0)
                    {
                        program1 = _reverseParser.GetConvertedProgramToStringData(item);
                    }
                    else if (count == 1)
                    {
                        program2 = _reverseParser.GetConvertedProgramToStringData(item);
                    }
                    else if (count == 2)
                    {
                        program3 = _reverseParser.GetConvertedProgramToStringData(item);
                    }
                    else if (count == 3)
                    {
                        program4 = _reverseParser.GetConvertedProgramToStringData(item);
                    }
                    count++;
                }

                // A group-all row saves the consumer's whole group list, not only the row's own
                // group. Each unit program first gets the time zone and its group's consumer id.
                if (record.IsGroupAll)
                {
                    var GroupList = ConsumerProgramSetting.AcGroupProgramSettings.ToList();
                    foreach (var item in GroupList)
                    {
                        foreach (var program in item.AcProgramSettingList)
                        {
                            program.TimeZone = Constants.timeZoneName;
                            program.ConsumerId = item.ConsumerId;
                        }
                    }
                    await SaveAllAcorGroupProgramsDataAsync(GroupList, program1, program2, program3, program4, dayName, repeatDays);
                }
                else
                {
                    // The unit program is the first one in the row's group whose AcId and AcName
                    // both match. If none matches, acInfo is null, the next line throws, and the
                    // catch shows a generic alert.
                    var acInfo = ConsumerProgramSetting.AcGroupProgramSettings
                           .Where(x => x.GroupId == record.GroupId)
                           .Select(a => a.AcProgramSettingList.FirstOrDefault(p => p.AcId == record.AcId && p.AcName == record.ACName)).FirstOrDefault();
                    acInfo.TimeZone = Constants.timeZoneName;
                    acInfo.ConsumerId = ConsumerProgramSetting?.ConsumerId;
                    await SaveIndividualAcProgramsDataAsync(acInfo, program1, program2, program3, program4, dayName, repeatDays);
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
        /// Writes the four program strings into one unit's week. If saving is enabled and the
        /// network is up, it then sends the week by MQTT and posts it to the scheduler service.
        /// </summary>
        protected virtual async Task SaveIndividualAcProgramsDataAsync(AcProgramSetting acData, string program1, string program2, string program3, string program4, string dayName, bool[] repeatDays)
        {
            try
            {
                if (repeatDays != null)
                {
                    // Before repeat days are applied, any day whose four slots equal the new four
                    // exactly is cleared. Example: Monday and Wednesday hold the new slots and
                    // repeatDays selects Monday and Friday. Wednesday ends empty, Monday is
                    // cleared and rewritten, and Friday gets the slots. Day properties are found
                    // by reflection from the RepeatScheduleDays names, so a name with no matching
                    // ProgramSetting property throws.
                    foreach (var item in Enum.GetNames(typeof(RepeatScheduleDays)))
                    {
                        var updatedDayInfo = (DayProgram)acData?.ProgramSetting.GetType().GetProperty(item).GetValue(acData?.ProgramSetting);

                        if (updatedDayInfo.P1 == program1 && updatedDayInfo.P2 == program2 && updatedDayInfo.P3 == program3 && updatedDayInfo.P4 == program4)
                        {
                            updatedDayInfo.P1 = "";
                            updatedDayInfo.P2 = "";
                            updatedDayInfo.P3 = "";
                            updatedDayInfo.P4 = "";
                        }
                    }
                    // Index i selects the RepeatScheduleDays member whose value is i, so
                    // repeatDays is read in that enum's order.
                    for (int i = 0; i < repeatDays.Length; i++)
                    {
                        if (repeatDays[i])
                        {
                            var dayInfo = Utility.RetrieveDayInformation(acData?.ProgramSetting, Enum.GetName(typeof(RepeatScheduleDays), i));
                            dayInfo.P1 = program1;
                            dayInfo.P2 = program2;
                            dayInfo.P3 = program3;
                            dayInfo.P4 = program4;
                        }
                    }
                }
                else
                {
                    // Without repeat days, only the named day changes.
                    var dayInfo = Utility.RetrieveDayInformation(acData?.ProgramSetting, dayName);
                    dayInfo.P1 = program1;
                    dayInfo.P2 = program2;
                    dayInfo.P3 = program3;
                    dayInfo.P4 = program4;
                }

                // With IsSchedulerNeedToSave off, the in-memory edit stays but nothing is sent or
                // posted.
                if (!Constants.IsSchedulerNeedToSave)
                {
                    UserDialogs.Instance.HideLoading();
                    return;
                }
                // Offline, the edit also stays local, and an alert is shown without being awaited.
                if (!Utility.IsNetworkAvilable())
                {

                    UserDialogs.Instance.HideLoading();
                    Utility.ShowAlertMessageAysnc(AppResources.Alert, AppResources.DeviceisofflinePleasecheckinternetconnectivity);
                    return;
                }

                // The status is worked out again from the whole week after the edit, so clearing
                // the last set slot of the week gives "00".
                var schedulerStatus = GetWeeklySchedulerStatus(acData?.ProgramSetting);

                SaveScheduleCommand saveScheduleCommand = MQTTServicesManager.Instance.GetEstiaScheduleCommnadData(new List<string> { acData?.AcUniqueId }, acData?.ProgramSetting, schedulerStatus);
                logger.LogEvent(EventLevel.Info, $"{"SaveEstiaSchedulerforAc is called"}-{acData?.ToString()}", $"scheduleStatus-{schedulerStatus}");

                // The MQTT command goes out before the server post, and both carry the same
                // ProgramSetting.
                await SendEstiaSchedulerCommand(saveScheduleCommand);

                // Track the schedule status
                acData.SchedulerStatus = schedulerStatus;

                var response = await _schedulerService.PostAcProgramSettingAsync(acData);

                // A reply that is not a success leads to one more post, started through Task.Run.
                // A null reply skips that second post.
                if (response != null && !response.IsSuccess)
                {
                    await Task.Run(() => { _schedulerService.PostAcProgramSettingAsync(acData); }).ConfigureAwait(false);
                }

                UserDialogs.Instance.HideLoading();
            }
            catch (Exception ex)
            {
                // Token-expired handling is the same as in GetDataAsync: the first expiry alerts
                // and opens the login page, later ones stay silent, and other errors show their
                // message.
                UserDialogs.Instance.HideLoading();
                if (!string.IsNullOrEmpty(ex.Message))
                {
                    if (ex.Message.Contains(AppResources.TokenExpired) && !App.IsTokenExpired)
                    {
                        BasePageModel.ShowAlert(ex.Message);
                        App.IsTokenExpired = true;
                        ((App)Application.Current).InitializeLoginPage();

                    }
                    else
                    {
                        if (!ex.Message.Contains(AppResources.TokenExpired))
                        {
                            BasePageModel.ShowAlert(ex.Message);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Returns the On value formatted with "00" when any slot of any day is set, and "00"
        /// otherwise. A null ProgramSetting or a null day counts as empty.
        /// </summary>
        protected string GetWeeklySchedulerStatus(ProgramSetting programSetting)
        {
            // if ESTIA is on at any Day for any slot 
            if (GetDailyProgramStatus(programSetting?.Monday?.P1, programSetting?.Monday?.P2, programSetting?.Monday?.P3, programSetting?.Monday?.P4) ||
            GetDailyProgramStatus(programSetting?.Tuesday?.P1, programSetting?.Tuesday?.P2, programSetting?.Tuesday?.P3, programSetting?.Tuesday?.P4) ||
            GetDailyProgramStatus(programSetting?.Wednesday?.P1, programSetting?.Wednesday?.P2, programSetting?.Wednesday?.P3, programSetting?.Wednesday?.P4) ||
            GetDailyProgramStatus(programSetting?.Thursday?.P1, programSetting?.Thursday?.P2, programSetting?.Thursday?.P3, programSetting?.Thursday?.P4) ||
            GetDailyProgramStatus(programSetting?.Friday?.P1, programSetting?.Friday?.P2, programSetting?.Friday?.P3, programSetting?.Friday?.P4) ||
            GetDailyProgramStatus(programSetting?.Saturday?.P1, programSetting?.Saturday?.P2, programSetting?.Saturday?.P3, programSetting?.Saturday?.P4) ||
            GetDailyProgramStatus(programSetting?.Sunday?.P1, programSetting?.Sunday?.P2, programSetting?.Sunday?.P3, programSetting?.Sunday?.P4))
            {
                return ((int)SchedulerStatus.On).ToString("00");
            }

            // else OFF 
            return "00";
        }

        /// <summary>
        /// Calculate the Daily ESTIA Control Status: ON or OFF
        /// </summary>
        /// <param name="program1">Program 1</param>
        /// <param name="program2">Program 2</param>
        /// <param name="program3">Program 3</param>
        /// <param name="program4">Program 4</param>
        private bool GetDailyProgramStatus(string program1, string program2, string program3, string program4)
        {
            // Null and empty strings both count as an unset slot.
            if (!string.IsNullOrEmpty(program1) || !string.IsNullOrEmpty(program2) || !string.IsNullOrEmpty(program3) || !string.IsNullOrEmpty(program4))
            {
                return true;
            }

            return false;
        }

        /// <summary>
        /// A virtual wrapper over the MQTT services singleton, so a subclass can override how
        /// schedule commands are sent.
        /// </summary>
        protected virtual async Task SendEstiaSchedulerCommand(SaveScheduleCommand scheduleData)
        {
            await MQTTServicesManager.Instance.SendEstiaSchedulerCommand(scheduleData);
        }

        /// <summary>
        /// A virtual wrapper over EstiaMQTTManager, so a subclass can override how on/off commands
        /// are sent.
        /// </summary>
        protected virtual async Task SendCommand(List<string> targetIDs, EstiaCmdPayload payload)
        {
            await EstiaMQTTManager.Instance.SendCommand(targetIDs, payload);
        }

        /// <summary>
        /// Writes the four program strings into each group's own ProgramSetting and into every unit
        /// in it, and works out each unit's status again. If saving is enabled and the network is
        /// up, it then sends each unit its week by MQTT and posts the whole list. A null list
        /// returns at once.
        /// </summary>
        protected virtual async Task SaveAllAcorGroupProgramsDataAsync(List<AcGroupProgramSettings> groupList, string program1, string program2, string program3, string program4, string dayName, bool[] repeatDays)
        {
            try
            {
                if (groupList == null)
                {
                    return;
                }

                string schedulerStatus = string.Empty;

                foreach (var item in groupList)
                {
                    // Repeat days, or the single named day, are applied as in the individual save,
                    // but days that held the same slots are not cleared first.
                    if (repeatDays != null)
                    {
                        for (int i = 0; i < repeatDays.Length; i++)
                        {
                            if (repeatDays[i])
                            {
                                var dayInfo = Utility.RetrieveDayInformation(item?.ProgramSetting, Enum.GetName(typeof(RepeatScheduleDays), i));
                                dayInfo.P1 = program1;
                                dayInfo.P2 = program2;
                                dayInfo.P3 = program3;
                                dayInfo.P4 = program4;
                            }
                        }
                    }
                    else
                    {
                        var dayInfo = Utility.RetrieveDayInformation(item?.ProgramSetting, dayName);
                        dayInfo.P1 = program1;
                        dayInfo.P2 = program2;
                        dayInfo.P3 = program3;
                        dayInfo.P4 = program4;
                    }

                    // Every unit gets the same slots on the affected days. Its other days keep
                    // their own slots.
                    foreach (var res in item?.AcProgramSettingList)
                    {
                        if (repeatDays != null)
                        {
                            for (int i = 0; i < repeatDays.Length; i++)
                            {
                                if (repeatDays[i])
                                {
                                    var dayInfo = Utility.RetrieveDayInformation(res?.ProgramSetting, Enum.GetName(typeof(RepeatScheduleDays), i));
                                    dayInfo.P1 = program1;
                                    dayInfo.P2 = program2;
                                    dayInfo.P3 = program3;
                                    dayInfo.P4 = program4;
                                }
                            }
                        }
                        else
                        {
                            var dayInfo = Utility.RetrieveDayInformation(res?.ProgramSetting, dayName);
                            dayInfo.P1 = program1;
                            dayInfo.P2 = program2;
                            dayInfo.P3 = program3;
                            dayInfo.P4 = program4;
                        }

                        // Status is stored per unit. The group's own ProgramSetting gets no status
                        // here.
                        schedulerStatus = GetWeeklySchedulerStatus(res.ProgramSetting);
                        res.SchedulerStatus = schedulerStatus;
                    }
                }
                // As in the individual save, the flag being off or a missing network keeps the
                // edits local.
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

                logger.LogEvent(EventLevel.Info, $"{"SaveEstiaSchedulerforgroup is called"}-{groupList?.ToString()}", string.Empty);

                // Each unit is sent its own week, as the POST below saves it.
                foreach (var unitProgram in groupList.SelectMany(x => x.AcProgramSettingList))
                {
                    await SendEstiaSchedulerCommand(MQTTServicesManager.Instance.GetEstiaScheduleCommnadData(new List<string> { unitProgram.AcUniqueId }, unitProgram.ProgramSetting, unitProgram.SchedulerStatus));
                }

                // One post carries every group. A reply that is not a success leads to one more
                // post through Task.Run.
                var response = await _schedulerService.PostGroupProgramSettingsAsync(groupList);

                if (response != null && !response.IsSuccess)
                {
                    await Task.Run(() => { _schedulerService.PostGroupProgramSettingsAsync(groupList); }).ConfigureAwait(false);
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
                        ((App)Application.Current).InitializeLoginPage();

                    }
                    else
                    {
                        if (!ex.Message.Contains(AppResources.TokenExpired))
                        {
                            BasePageModel.ShowAlert(ex.Message);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Opens the slots page for the selected row, passing the row as
        /// "SelectedTempBindableGroup". A null row, or one whose IsSchedulerApplicable is false, is
        /// ignored.
        /// </summary>
        private async void ListViewItemSelected()
        {
            try
            {
                if (SelectedItemListView != null && SelectedItemListView.IsSchedulerApplicable)
                {
                    // Unsubscribing before subscribing keeps a single "update" handler however
                    // often rows are tapped. The handler saves what the slots page sends back, and
                    // only Dispose removes it.
                    MessagingCenter.Unsubscribe<RepeatScheduleSettingPageViewModel, TempBindableGroupWithRepeatDays>(this, "update");
                    MessagingCenter.Subscribe<RepeatScheduleSettingPageViewModel, TempBindableGroupWithRepeatDays>(this, "update", async (arg1, arg2) =>
                    {
                        await UpdateScheduleDayList(arg2.TempBindableGroup, arg2.StatusRepeatDays);
                    });
                    var title = string.Empty;
                    var description = string.Empty;
                    NavigationParameters parameter = new NavigationParameters
                    {
                        { "SelectedTempBindableGroup", SelectedItemListView }
                };

                if (SelectedItemListView.IsGroupAll)
                {
                    int countAC = 0;
                    var acList = new List<TempBindableGroup>();
                    if (SelectedItemListView.IsGroupAll)
                    {
                        // need to get the count of only location section from New list, not from main list. due to it may be change after acent change event (search and sort).
                        acList = ScheduleDayWiseList.Where(c => c.IsGroupHeader && !c.IsGroupAll && c.GroupId == SelectedItemListView.GroupId).ToList();
                        countAC = acList.Count;
                    }

                    // The same checks as the group toggle run before navigating: no unit rows, no
                    // linked unit item, or no valid zone stops with an alert.
                    if (countAC == 0 || SelectedItemListView.EstiaItem == null || SelectedItemListView.EstiaItem?.IsAnyZoneValid() == false)
                    {
                        await UserDialogs.Instance.AlertAsync(AppResources.ErrorNoEstiasIntheGroupMessage, AppResources.warrningText, AppResources.Ok);
                        return;
                    }

                    // Only units whose EstiaItem reports no prohibit are passed on. A unit with a
                    // null EstiaItem is left out too, because null compared with false is false.
                    var allAcIds = acList.Where(x => x.EstiaItem?.IsAnyProhibit() == false).Select(x => x.ACUniqueId).ToList();

                    parameter.Add("AllAcIdsInGroup", allAcIds);

                    title = AppResources.AllEstiaAlertTitle;
                    description = AppResources.AllEstiaSettingDescMessage;
                    // The flag is cleared first, so a declined confirmation leaves it false and
                    // the page stays where it is.
                    _isAllGroupAcTobeSet = false;
                    if (Constants.Status_ConfirmationPopUp)
                    {
                        bool res = await UserDialogs.Instance.ConfirmAsync(description, title, AppResources.Yes, AppResources.No);
                        if (res)
                        {
                                _isAllGroupAcTobeSet = true;
                                await _navigationServices.NavigateAsync("SchedulerEstiaSlotsPage", parameter);
                        }
                    }
                    else
                    {
                        _isAllGroupAcTobeSet = true;
                        await _navigationServices.NavigateAsync("SchedulerEstiaSlotsPage", parameter);
                    }

                }
                else
                {

                    await _navigationServices.NavigateAsync("SchedulerEstiaSlotsPage", parameter);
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
        /// Moves SelectedDay one day forward or back, wrapping around the week. It rebuilds the
        /// rows from the stored settings without fetching again.
        /// </summary>
        public async void ChangeDayClicked(string param)
        {
            if (param == "Next")
            {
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
                    // Sunday wraps to Monday, and so does any day string that matches none of the
                    // names above.
                    SelectedDay = WeekDays.Monday.ToString();
                }
                SelectedDayDisplay = Utility.GetSelectedDayDisplayName(SelectedDay);
                // Before any load succeeds, the stored settings may have no group list. The
                // rebuild then shows a generic alert.
                await GetDayWiseGropuedList(ConsumerProgramSetting?.AcGroupProgramSettings, SelectedDay, true);

            }
            else if (param == "Previous")
            {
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
                    // Monday wraps to Sunday, and so does any string that matches none of the
                    // names above.
                    SelectedDay = WeekDays.Sunday.ToString();
                }
                SelectedDayDisplay = Utility.GetSelectedDayDisplayName(SelectedDay);
                await GetDayWiseGropuedList(ConsumerProgramSetting?.AcGroupProgramSettings, SelectedDay, true);
            }
        }


        /// <summary>
        /// Stops listening for MQTT send results while the page is not shown.
        /// </summary>
        public void OnNavigatedFrom(INavigationParameters parameters)
        {
            MessagingCenter.Unsubscribe<MQTTServices, MQTTSendCommandStatusModel>(this, "MQTTSendCommandStatus");
        }

        public async void OnNavigatedTo(INavigationParameters parameters)
        {
            // The send-status subscription is renewed on every arrival, to match its removal in
            // OnNavigatedFrom.
            MessagingCenter.Subscribe<MQTTServices, MQTTSendCommandStatusModel>(this, "MQTTSendCommandStatus", OnMQTTSendCommand);
            if (parameters != null)
            {
                if (parameters.ContainsKey("EstiaListItems"))
                {
                    EstiaListItems = parameters["EstiaListItems"] as ObservableCollection<EstiaListItemModel>;
                    // The load is started but not awaited, so the steps below can run before the
                    // new settings arrive.
                    GetDataAsync(SelectedDay);
                }

                 if (parameters.ContainsKey("ScheduleSlotsWithRepeatDays"))
                 {
                    var repeatscheduleModel = parameters["ScheduleSlotsWithRepeatDays"] as TempBindableGroupWithRepeatDays;
                    // A result that comes back through navigation is always saved, so the flag is
                    // set before the save.
                    Constants.IsSchedulerNeedToSave = true;
                    await UpdateScheduleDayList(repeatscheduleModel.TempBindableGroup, repeatscheduleModel.StatusRepeatDays);
                 }
            }

            if (!string.IsNullOrEmpty(SelectedDay))
            {
                // Rows are rebuilt from the settings already held, so returning to this page shows
                // edits that a save made in place.
                if (ConsumerProgramSetting?.AcGroupProgramSettings != null)
                {
                    await GetDayWiseGropuedList(ConsumerProgramSetting?.AcGroupProgramSettings, SelectedDay);
                }
            }
        }

        private void OnMQTTSendCommand(MQTTServices arg1, MQTTSendCommandStatusModel commandStatus)
        {
            // Any status other than Success reloads from the server, which replaces rows that a
            // toggle flipped locally. The load is not awaited.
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
        /// Removes the "update" subscription made in ListViewItemSelected.
        /// </summary>
        protected virtual void Dispose(bool disposing)
        {
            if (!disposedValue)
            {
                MessagingCenter.Unsubscribe<RepeatScheduleSettingPageViewModel, TempBindableGroupWithRepeatDays>(this, "update");
                disposedValue = true;
            }
        }
        #endregion
    }
}
