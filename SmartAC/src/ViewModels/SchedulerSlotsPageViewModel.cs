/*
 * Runs a day-scheduler screen that shows up to four timed programs for one AC unit or a group.
 * Initialize takes a TempBindableGroup from navigation and stores it in a static field. It sorts
 * the group's program list by numeric SlotTime and copies the first four entries, by position,
 * into FirstProgram through FourthProgram. RedrawControls then hands the checked entries, sorted
 * by time, to DrawControls. Checkbox toggles and time edits run a clash check against the other
 * checked slots before the list is copied into the slots again. Settings edits return through a
 * MessagingCenter "update" message, and the repeat-day text is rebuilt on load, on returning from
 * the repeat page and after each MQTT schedule-send status.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Input;
using Acr.UserDialogs;
using Newtonsoft.Json;
using Prism.Commands;
using Prism.Mvvm;
using Prism.Navigation;
using Prism.Services;
using SmartAC.Helper;
using SmartAC.Models.ACServices;
using SmartAC.Models.MQTTServices;
using SmartAC.Models.SchedulerModels;
using SmartAC.Resx;
using SmartAC.Services.SchedulerServices;
using Xamarin.Forms;

namespace SmartAC.ViewModels
{
    /// <summary>
    /// Prism passes the navigation parameters to Initialize when the page is created and to
    /// OnNavigatedTo on each arrival; MessagingCenter subscriptions made here capture this instance
    /// until Dispose or the one-shot handlers remove them.
    /// </summary>
    public class SchedulerSlotsPageViewModel : BindableBase, INavigationAware, INavigatedAware, IDisposable, IInitialize
    {
        string _title = string.Empty;

        public string Title
        {
            get => _title;
            set
            {
                _title = value;
                RaisePropertyChanged(nameof(Title));
            }
        }

        /// <summary>
        /// Bound to the four slot checkboxes; the string argument is compared with the ProgramNum
        /// enum names in CheckBoxClicked.
        /// </summary>
        public ICommand CheckBoxClickedCommand { get; set; }

        /// <summary>
        /// Bound to each slot's settings button with "First" to "Fourth" as the argument.
        /// </summary>
        public ICommand SettingScreenNavigateCommand { get; set; }
        public DelegateCommand RepeatScheduleOptionsEventCommand { get; set; }

        private ObservableCollection<ParsedProgramSetting> _acProgramList = new ObservableCollection<ParsedProgramSetting>();

        public ObservableCollection<ParsedProgramSetting> AcProgramsList
        {
            get { return _acProgramList; }
            set { _acProgramList = value; RaisePropertyChanged(nameof(AcProgramsList)); }
        }

        /// <summary>
        /// Instance-bound reference that is set to the same object as the static
        /// TempBindableGroupSettings at each redraw, so both names usually point at one group;
        /// reassigning it raises PropertyChanged for the view.
        /// </summary>
        private TempBindableGroup _tempGroupSettings = new TempBindableGroup();

        public TempBindableGroup TempGroupSettings
        {
            get { return _tempGroupSettings; }
            set { _tempGroupSettings = value; RaisePropertyChanged(nameof(TempGroupSettings)); }
        }

        /* for checking the prog 1 an so on
         */
        private static TempBindableGroup _tempBindableGroupSettings = new TempBindableGroup();


        /// <summary>
        /// Static, so the selected group outlives this view model instance; Initialize replaces it,
        /// and the repeat-schedule navigation passes this same object on.
        /// </summary>
        public static TempBindableGroup TempBindableGroupSettings
        {
            get => _tempBindableGroupSettings;
            set => _tempBindableGroupSettings = value;
        }

        /// <summary>
        /// Each slot property is replaced by an entry of the group's program list when the list is
        /// copied into the slots, so slot and list entry are the same object and CheckBoxIcon
        /// changes made through a slot are seen by RedrawControls through the list.
        /// </summary>
        private ParsedProgramSetting _firstProgram = new ParsedProgramSetting();

        public ParsedProgramSetting FirstProgram
        {
            get { return _firstProgram; }
            set { _firstProgram = value; RaisePropertyChanged(nameof(FirstProgram)); }
        }

        private ParsedProgramSetting _secondProgram = new ParsedProgramSetting();

        public ParsedProgramSetting SecondProgram
        {
            get { return _secondProgram; }
            set { _secondProgram = value; RaisePropertyChanged(nameof(SecondProgram)); }
        }

        private ParsedProgramSetting _thirdProgram = new ParsedProgramSetting();

        public ParsedProgramSetting ThirdProgram
        {
            get { return _thirdProgram; }
            set
            {
                _thirdProgram = value; RaisePropertyChanged(nameof(ThirdProgram));
            }
        }

        private ParsedProgramSetting _fourthProgram = new ParsedProgramSetting();

        public ParsedProgramSetting FourthProgram
        {
            get { return _fourthProgram; }
            set { _fourthProgram = value; RaisePropertyChanged(nameof(FourthProgram)); }
        }

        /// <summary>
        /// Holds "Everyday", an empty string, or comma-joined three-letter day prefixes built by
        /// GetRepeatScheduleStringFromList.
        /// </summary>
        private string _repeatScheduleButtonText = "";

        public string RepeatScheduleButtonText
        {
            get { return _repeatScheduleButtonText; }
            set { _repeatScheduleButtonText = value; RaisePropertyChanged(nameof(RepeatScheduleButtonText)); }
        }

        /// <summary>
        /// Day names that share this day's schedule; filled from Utility.FindSimilarProgramSetting
        /// or from RepeatScheduleDays enum names returned by the repeat page.
        /// </summary>
        public List<string> RepeatDays = new List<string>();

        /// <summary>
        /// Blocks re-entry while a navigation or device check is awaited, so a double tap does not
        /// push a page twice; it is reset only after the awaited work finishes.
        /// </summary>
        private bool _canNavigate = true;

        private bool _isBusy = false;

        public bool IsBusy
        {
            get { return _isBusy; }
            set { _isBusy = value; RaisePropertyChanged(nameof(IsBusy)); }
        }


        private bool _timePickerFocused;

        /// <summary>
        /// Setting this to true arms a one-shot "sortTime" subscription; the handler unsubscribes
        /// before doing anything, so only the first message after focus is handled.
        /// </summary>
        public bool TimePickerFocused
        {
            get { return _timePickerFocused; }
            set
            {
                _timePickerFocused = value;
                if (_timePickerFocused)
                {
                    MessagingCenter.Subscribe<Global, string>(this, "sortTime", async (sender, time_data) =>
                    {
                        MessagingCenter.Unsubscribe<Global, string>(this, "sortTime");
                        // The payload is passed on as a slot name, which
                        // SortProgramListBasedonTime matches against each slot's SlotName; an
                        // empty payload leaves the slots and the change flag untouched.
                        if (!string.IsNullOrEmpty(time_data))
                        {
                            _isAnyProgramsChanged = true;
                            await SortProgramListBasedonTime(time_data);
                        }
                    });
                }
                RaisePropertyChanged(nameof(TimePickerFocused));
            }
        }

        /// <summary>
        /// Ids of all units in a group, received as "AllAcIdsInGroup"; IsDeviceOffline queries
        /// these for group headers and the property stays null if the parameter was not passed.
        /// </summary>
        private List<string> AllAcIdsInGroup { get; set; }

        /// <summary>
        /// Dependencies come from Prism's container; the commands are created once here and wired
        /// to the handlers below.
        /// </summary>
        public SchedulerSlotsPageViewModel(INavigationService navigationService, Helper.DrawControls draw, ISchedulerService schedulerService)
        {
            this._navigationServices = navigationService;
            this._draw = draw;
            this._schedulerService = schedulerService;
            this.CheckBoxClickedCommand = new DelegateCommand<string>(this.CheckBoxClicked);
            this.SettingScreenNavigateCommand = new DelegateCommand<string>(this.SettingScreenNavigationClicked);
            RepeatScheduleOptionsEventCommand = new DelegateCommand(RepeatScheduleOptionsAsync);
        }

        /// <summary>
        /// The command handler is async void. In demo mode it only alerts. Otherwise it opens the
        /// repeat page only after IsDeviceOffline reports every queried unit connected.
        /// </summary>
        private async void RepeatScheduleOptionsAsync()
        {
            if (_canNavigate)
            {
                _canNavigate = false;
                if (SmartAC.common.Constants.IsDemoMode)
                {
                    BasePageModel.ShowAlert(AppResources.DemoAlertError);
                }
                else
                {
                    var response = true;
                    // The loading dialog stays up for the REST state query and is closed when the
                    // using block ends.
                    using (UserDialogs.Instance.Loading(AppResources.LoadingDots))
                    {
                        response = await IsDeviceOffline();
                    }

                    if (!response)
                    {
                        NavigationParameters navigationParams = new NavigationParameters();
                        // The static group object itself is passed, so the repeat page works on
                        // the same instance this page draws from.
                        navigationParams.Add("TempBindableGroupSettings", _tempBindableGroupSettings);
                        await _navigationServices.NavigateAsync("RepeatScheduleSettingPage", navigationParams);
                    }
                }
                // Reset after both branches so a demo alert or an offline result does not leave
                // the command blocked.
                _canNavigate = true;
            }
        }

        /// <summary>
        /// Handles one "update" reply from OperationSettingsPage. It unsubscribes at once, so each
        /// settings navigation is answered once. It then places the returned program in the slot
        /// whose resource name matches its SlotName and sets the settings area visible unless
        /// Status is Off. A SlotName matching none of the four leaves the slots as they were, but
        /// the redraw below still runs.
        /// </summary>
        void UpdateSettigns(ParsedProgramSetting data)
        {
            MessagingCenter.Unsubscribe<Views.OperationSettingsPage, ParsedProgramSetting>(this, "update");
            if (data.SlotName == AppResources.FirstProgramTimeName)
            {
                FirstProgram = data;
                if (FirstProgram.Status == AcStatus.Off)
                {
                    FirstProgram.IsSettingsModeVisible = false;
                }
                else
                {
                    FirstProgram.IsSettingsModeVisible = true;
                }
            }
            else if (data.SlotName == AppResources.SecondProgramTimeName)
            {
                SecondProgram = data;
                if (SecondProgram.Status == AcStatus.Off)
                {
                    SecondProgram.IsSettingsModeVisible = false;
                }
                else
                {
                    SecondProgram.IsSettingsModeVisible = true;
                }
            }
            else if (data.SlotName == AppResources.ThirdProgramTimeName)
            {
                ThirdProgram = data;
                if (ThirdProgram.Status == AcStatus.Off)
                {
                    ThirdProgram.IsSettingsModeVisible = false;
                }
                else
                {
                    ThirdProgram.IsSettingsModeVisible = true;
                }
            }
            else if (data.SlotName == AppResources.FourProgramTimeName)
            {
                FourthProgram = data;
                if (FourthProgram.Status == AcStatus.Off)
                {
                    FourthProgram.IsSettingsModeVisible = false;
                }
                else
                {
                    FourthProgram.IsSettingsModeVisible = true;
                }
            }

            TempGroupSettings = TempBindableGroupSettings;
            // Redraws from the static list; if a slot was replaced by a new object, the list still
            // holds whatever entry it had before.
            RedrawControls(TempBindableGroupSettings.AcProgramsList, TempGroupSettings);

        }

        /// <summary>
        /// Called with a slot name after a time edit. On a clash, CheckIsTimeMatch has already
        /// unchecked that slot, so the redraw drops it before the warning appears. Otherwise the
        /// list is copied into the slots again by position. The list itself is not reordered here;
        /// only the copy given to DrawControls is sorted.
        /// </summary>
        async Task SortProgramListBasedonTime(string ProgramName)
        {
            if (CheckIsTimeMatch(ProgramName))
            {
                RedrawControls(TempBindableGroupSettings.AcProgramsList, TempGroupSettings);
                await UserDialogs.Instance.AlertAsync(AppResources.SameProgramTimeConflict_Error, AppResources.warrningText, AppResources.Ok);
                return;
            }
            // An empty program list leaves the slots and the drawing unchanged.
            if (TempBindableGroupSettings.AcProgramsList?.Count == 0)
            {
                return;
            }

            TempGroupSettings = TempBindableGroupSettings;
            AddToIndivisualProgram(TempBindableGroupSettings.AcProgramsList, TempGroupSettings);
        }

        /// <summary>
        /// Reports whether the named slot's SlotTime equals the time of any other slot whose icon
        /// is exactly "check.png", and unchecks the named slot when it does. An unchecked slot is
        /// compared as the string "25.00" rather than its own time, so only checked slots count.
        /// The comparison is on strings: First "8.00" against a checked Second "8.00" matches, but
        /// "8.00" against "08.00" does not. A name that matches no slot returns false.
        /// </summary>
        private bool CheckIsTimeMatch(string ProgramName)
        {
            if (FirstProgram.SlotName == ProgramName)
            {
                if (FirstProgram.SlotTime == (SecondProgram.CheckBoxIcon.Equals("check.png") ? SecondProgram.SlotTime : "25.00") ||
                    FirstProgram.SlotTime == (ThirdProgram.CheckBoxIcon.Equals("check.png") ? ThirdProgram.SlotTime : "25.00") ||
                    FirstProgram.SlotTime == (FourthProgram.CheckBoxIcon.Equals("check.png") ? FourthProgram.SlotTime : "25.00"))
                {
                    FirstProgram.CheckBoxIcon = "uncheck.png";
                    return true;
                }
                return false;
            }
            else if (SecondProgram.SlotName == ProgramName)
            {
                if (SecondProgram.SlotTime == (FirstProgram.CheckBoxIcon.Equals("check.png") ? FirstProgram.SlotTime : "25.00") ||
                   SecondProgram.SlotTime == (ThirdProgram.CheckBoxIcon.Equals("check.png") ? ThirdProgram.SlotTime : "25.00") ||
                   SecondProgram.SlotTime == (FourthProgram.CheckBoxIcon.Equals("check.png") ? FourthProgram.SlotTime : "25.00"))
                {
                    SecondProgram.CheckBoxIcon = "uncheck.png";
                    return true;
                }
                return false;
            }
            else if (ThirdProgram.SlotName == ProgramName)
            {
                if (ThirdProgram.SlotTime == (SecondProgram.CheckBoxIcon.Equals("check.png") ? SecondProgram.SlotTime : "25.00") ||
                  ThirdProgram.SlotTime == (FirstProgram.CheckBoxIcon.Equals("check.png") ? FirstProgram.SlotTime : "25.00") ||
                  ThirdProgram.SlotTime == (FourthProgram.CheckBoxIcon.Equals("check.png") ? FourthProgram.SlotTime : "25.00"))
                {
                    ThirdProgram.CheckBoxIcon = "uncheck.png";
                    return true;
                }
                return false;
            }
            else if (FourthProgram.SlotName == ProgramName)
            {
                if (FourthProgram.SlotTime == (SecondProgram.CheckBoxIcon.Equals("check.png") ? SecondProgram.SlotTime : "25.00") ||
                  FourthProgram.SlotTime == (FirstProgram.CheckBoxIcon.Equals("check.png") ? FirstProgram.SlotTime : "25.00") ||
                  FourthProgram.SlotTime == (ThirdProgram.CheckBoxIcon.Equals("check.png") ? ThirdProgram.SlotTime : "25.00"))
                {
                    FourthProgram.CheckBoxIcon = "uncheck.png";
                    return true;
                }
                return false;
            }

            return false;
        }

        /// <summary>
        /// Opens OperationSettingsPage for the slot named by param and marks its settings area
        /// visible. It also copies the group's MeritFeature onto that slot. Any param other than
        /// "First" to "Fourth" navigates without a SelectedProgram entry.
        /// </summary>
        public async void SettingScreenNavigationClicked(string param)
        {
            if (_canNavigate)
            {
                _canNavigate = false;
                _isNavigatingBack = false;
                NavigationParameters navigationParams = new NavigationParameters();
                if (param == "First")
                {
                    FirstProgram.IsSettingsModeVisible = true;
                    FirstProgram.EECommandMeritFeature = TempBindableGroupSettings.MeritFeature;
                    navigationParams.Add("SelectedProgram", FirstProgram);
                }
                else if (param == "Second")
                {
                    SecondProgram.IsSettingsModeVisible = true;
                    SecondProgram.EECommandMeritFeature = TempBindableGroupSettings.MeritFeature;
                    navigationParams.Add("SelectedProgram", SecondProgram);
                }
                else if (param == "Third")
                {
                    ThirdProgram.IsSettingsModeVisible = true;
                    ThirdProgram.EECommandMeritFeature = TempBindableGroupSettings.MeritFeature;
                    navigationParams.Add("SelectedProgram", ThirdProgram);
                }
                else if (param == "Fourth")
                {
                    FourthProgram.IsSettingsModeVisible = true;
                    FourthProgram.EECommandMeritFeature = TempBindableGroupSettings.MeritFeature;
                    navigationParams.Add("SelectedProgram", FourthProgram);
                }

                // Group-level merit features are forwarded only when Initialize received them.
                if (AdditionalMeritFeatures != null)
                {
                    navigationParams.Add("AdditionalMeritFeaturesForGroup", AdditionalMeritFeatures);
                }

                // The change flag is raised as soon as the settings page is opened, whether or not
                // anything is edited there.
                _isAnyProgramsChanged = true;
                // Subscribing before the navigation ensures the reply from OperationSettingsPage
                // reaches UpdateSettigns; that handler removes the subscription after one message.
                MessagingCenter.Subscribe<Views.OperationSettingsPage, ParsedProgramSetting>(this, "update", (sender, parsedSetting) =>
                {
                    UpdateSettigns(parsedSetting);
                });
                await _navigationServices.NavigateAsync("OperationSettingsPage", navigationParams);
                // Cleared when NavigateAsync completes, so the buttons work again once the
                // settings page has been shown.
                _canNavigate = true;
            }
        }

        private List<string> _additionalMeritFeatures;
        /// <summary>
        /// Cleared at the start of Initialize and filled only from
        /// "AdditionalMeritFeaturesForGroup", so a page opened without that parameter forwards
        /// nothing.
        /// </summary>
        private List<string> AdditionalMeritFeatures
        {
            get => _additionalMeritFeatures;

            set => _additionalMeritFeatures = value;
        }



        /// <summary>
        /// Toggles one slot's checkbox. Checking runs the clash check first and alerts without
        /// marking a change if another checked slot has the same time; unchecking is always
        /// allowed. Any argument other than the names One to Three falls through to the fourth
        /// slot.
        /// </summary>
        public async void CheckBoxClicked(string _program)
        {
            // Makes sure all four slot objects are in the shared list before toggling, so
            // unchecked slots still take part in later redraws and clash checks; a null list or
            // one with more than four entries is left unchanged by AddProgramsToList.
            if (TempBindableGroupSettings?.AcProgramsList?.Count != 4)
                AddProgramsToList();

            if (_program == ProgramNum.One.ToString())
            {
                if (FirstProgram.CheckBoxIcon.Contains("uncheck"))
                {
                    if (CheckIsTimeMatch(FirstProgram.SlotName))
                    {
                        await UserDialogs.Instance.AlertAsync(AppResources.SameProgramTimeConflict_Error, AppResources.warrningText, AppResources.Ok);
                        return;
                    }
                    FirstProgram.CheckBoxIcon = "check.png";
                }
                else FirstProgram.CheckBoxIcon = "uncheck.png";
            }
            else if (_program == ProgramNum.Two.ToString())
            {
                if (SecondProgram.CheckBoxIcon.Contains("uncheck"))
                {
                    if (CheckIsTimeMatch(SecondProgram.SlotName))
                    {
                        await UserDialogs.Instance.AlertAsync(AppResources.SameProgramTimeConflict_Error, AppResources.warrningText, AppResources.Ok);
                        return;
                    }
                    SecondProgram.CheckBoxIcon = "check.png";
                }
                else SecondProgram.CheckBoxIcon = "uncheck.png";
            }
            else if (_program == ProgramNum.Three.ToString())
            {
                if (ThirdProgram.CheckBoxIcon.Contains("uncheck"))
                {
                    if (CheckIsTimeMatch(ThirdProgram.SlotName))
                    {
                        await UserDialogs.Instance.AlertAsync(AppResources.SameProgramTimeConflict_Error, AppResources.warrningText, AppResources.Ok);
                        return;
                    }
                    ThirdProgram.CheckBoxIcon = "check.png";
                }
                else ThirdProgram.CheckBoxIcon = "uncheck.png";
            }
            else
            {
                if (FourthProgram.CheckBoxIcon.Contains("uncheck"))
                {
                    if (CheckIsTimeMatch(FourthProgram.SlotName))
                    {
                        await UserDialogs.Instance.AlertAsync(AppResources.SameProgramTimeConflict_Error, AppResources.warrningText, AppResources.Ok);
                        return;
                    }
                    FourthProgram.CheckBoxIcon = "check.png";
                }
                else FourthProgram.CheckBoxIcon = "uncheck.png";
            }

            // Any successful toggle marks the schedule as changed and copies the list back into
            // the slots, which also triggers a redraw.
            _isAnyProgramsChanged = true;
            SortMainList();

        }

        /// <summary>
        /// Appends the slot objects after the last existing entry, assuming existing entries line
        /// up with the first slots. For example, a count of 2 appends Third and Fourth. A null list
        /// or a count of four or more matches no case.
        /// </summary>
        private void AddProgramsToList()
        {
            switch (TempBindableGroupSettings?.AcProgramsList?.Count)
            {
                case 0:
                    TempBindableGroupSettings.AcProgramsList.Add(FirstProgram);
                    TempBindableGroupSettings.AcProgramsList.Add(SecondProgram);
                    TempBindableGroupSettings.AcProgramsList.Add(ThirdProgram);
                    TempBindableGroupSettings.AcProgramsList.Add(FourthProgram);

                    break;
                case 1:
                    TempBindableGroupSettings.AcProgramsList.Add(SecondProgram);
                    TempBindableGroupSettings.AcProgramsList.Add(ThirdProgram);
                    TempBindableGroupSettings.AcProgramsList.Add(FourthProgram);

                    break;
                case 2:
                    TempBindableGroupSettings.AcProgramsList.Add(ThirdProgram);
                    TempBindableGroupSettings.AcProgramsList.Add(FourthProgram);

                    break;
                case 3:
                    TempBindableGroupSettings.AcProgramsList.Add(FourthProgram);
                    break;
            }
        }

        /// <summary>
        /// Copies the shared list into the four slots and redraws; an empty list changes nothing.
        /// </summary>
        private void SortMainList()
        {
            if (TempBindableGroupSettings?.AcProgramsList?.Count == 0)
            {
                return;
            }

            TempGroupSettings = TempBindableGroupSettings;
            AddToIndivisualProgram(TempBindableGroupSettings.AcProgramsList, TempGroupSettings);
        }

        /// <summary>
        /// Returns true when any queried unit is not "Connected", alerting once on the first such
        /// unit. It also returns true, with no alert, when the call fails or returns no states. For
        /// example, states Connected and Disconnected produce an alert and true, while all
        /// Connected returns false.
        /// </summary>
        private async Task<bool> IsDeviceOffline()
        {
            var acIds = new List<string>();
            // Group headers query every unit id received in AllAcIdsInGroup, and a single unit
            // queries only its own unique id.
            if (TempGroupSettings.IsGroupHeader)
            {
                acIds = AllAcIdsInGroup;
            }
            else
            {
                acIds.Add(TempGroupSettings.ACUniqueId);
            }

            var status = await Services.RESTServices.RestServices.GetDeviceState(acIds);
            if (status != null && status.IsSuccess && status.ResObj != null && status.ResObj.Length > 0)
            {
                for (int x = 0; x < status.ResObj.Length; x++)
                {
                    if (status.ResObj[x].ConnectionState != "Connected")
                    {
                        BasePageModel.ShowAlert(AppResources.DeviceisOffLine);
                        return true;
                    }
                }
                return false;
            }
            return true;
        }

        public void OnNavigatedFrom(INavigationParameters parameters)
        {

        }

        /// <summary>
        /// Arrivals without "SelectedTempBindableGroup", such as returning from another page, start
        /// a device check outside demo mode. The check is not awaited, so its alert can appear
        /// after this method returns.
        /// </summary>
        public void OnNavigatedTo(INavigationParameters parameters)
        {
            if (parameters != null)
            {
                if (!parameters.ContainsKey("SelectedTempBindableGroup") && !SmartAC.common.Constants.IsDemoMode)
                {
                    IsDeviceOffline();
                }

                if (parameters.ContainsKey("RepeatScheduleSettingResult"))
                {
                    // The repeat page returns one flag per day; index i becomes the
                    // RepeatScheduleDays name whose value is i, so [true, false, true, false,
                    // false, false, false] keeps the names for values 0 and 2.
                    var responseData = parameters["RepeatScheduleSettingResult"] as TempBindableGroupWithRepeatDays;
                    // Stays set until OnMQTTScheduleSendCommand's finally block clears it after
                    // the next schedule-send status.
                    IsBusy = true;
                    bool[] _repeatDays = responseData.StatusRepeatDays;
                    List<string> _selectedDayNames = new List<string>();
                    for (int i = 0; i < _repeatDays.Length; i++)
                    {
                        if (_repeatDays[i])
                        {
                            _selectedDayNames.Add(Enum.GetName(typeof(RepeatScheduleDays), i));
                        }
                    }

                    RepeatDays = _selectedDayNames;
                    RepeatScheduleButtonText = GetRepeatScheduleStringFromList(_selectedDayNames);
                }
            }

            // Unsubscribing first keeps a single MQTT status subscription even when the page is
            // navigated to several times.
            MessagingCenter.Unsubscribe<Services.MQTTServices.MQTTServices, MQTTSendCommandStatusModel>(this, "MQTTSendScheduleCommandStatus");
            MessagingCenter.Subscribe<Services.MQTTServices.MQTTServices, MQTTSendCommandStatusModel>(this, "MQTTSendScheduleCommandStatus", OnMQTTScheduleSendCommand);
        }

        /// <summary>
        /// After an MQTT schedule send, this refetches the consumer's program settings and rebuilds
        /// the repeat-day text. It finds the group by GroupId and, for a single unit, finds that
        /// unit's entry within the group. A missing group or unit makes the lookup throw or pass
        /// null on, and the exception is logged without an alert. IsBusy and the progress bar are
        /// cleared in every case.
        /// </summary>
        private async void OnMQTTScheduleSendCommand(Services.MQTTServices.MQTTServices arg1, MQTTSendCommandStatusModel commandStatus)
        {
            try
            {
                ConsumerProgramSetting updatedConsumerPrograms = await _schedulerService.GetConsumerProgramSettingsAsync(SmartAC.common.Constants.consumerId);

                if (TempBindableGroupSettings.IsGroupHeader)
                {
                    Models.SchedulerModels.AcGroupProgramSettings updatedGroupSettings = updatedConsumerPrograms.AcGroupProgramSettings.Find(x => x.GroupId == TempBindableGroupSettings.GroupId);
                    SetRepeatScheduleDaysText(updatedGroupSettings?.ProgramSetting, TempBindableGroupSettings.DayName);
                    return;
                }
                else
                {
                    Models.SchedulerModels.AcGroupProgramSettings groupSettings = updatedConsumerPrograms.AcGroupProgramSettings.Find(x => x.GroupId == TempBindableGroupSettings.GroupId);
                    // Finds this unit's settings inside its group by its unique id.
                    Models.SchedulerModels.AcProgramSetting updatedAcGroupProgramSettings = groupSettings.AcProgramSettingList.Find(ac => ac.AcUniqueId == TempBindableGroupSettings.ACUniqueId);
                    SetRepeatScheduleDaysText(updatedAcGroupProgramSettings?.ProgramSetting, TempBindableGroupSettings.DayName);
                    return;
                }
            }
            catch (Exception ex)
            {
                SmartAC.Helper.Utility.HandleExceptionWithoutAlert(ex);
            }
            finally
            {
                IsBusy = false;
                BasePageModel.HideProgressbar();
            }
        }

        /// <summary>
        /// These flags are static, so they are shared by every instance of this view model. The
        /// change flag is raised by toggles, time edits and opening settings. The initial-program
        /// flag is raised when a loaded list is not empty, and the back flag is cleared when
        /// settings are opened.
        /// </summary>
        public static bool _isAnyProgramsChanged = false;
        public static bool _IsAcHadProgramInitially = false;
        public static bool _isNavigatingBack = true;
        private Helper.DrawControls _draw;
        private INavigationService _navigationServices;
        private ISchedulerService _schedulerService;

        /// <summary>
        /// Loads the selected group. It sets the repeat text, sorts the program list numerically by
        /// time, builds the title and copies the programs into the slots, marking each loaded one
        /// checked. Any exception, such as a SlotTime that float.Parse rejects, is logged and
        /// leaves whatever state was set before it.
        /// </summary>
        public void Initialize(INavigationParameters parameters)
        {
            try
            {
                // Cleared first so merit features from an earlier group are not forwarded for this
                // one.
                AdditionalMeritFeatures = null;
                if (parameters != null)
                {
                    if (parameters.ContainsKey("SelectedTempBindableGroup"))
                    {
                        TempBindableGroupSettings = parameters["SelectedTempBindableGroup"] as TempBindableGroup;

                        SetRepeatScheduleDaysText(TempBindableGroupSettings?.DaysProgramSetting, TempBindableGroupSettings.DayName);
                        if (TempBindableGroupSettings?.AcProgramsList?.Count > 0)
                        {
                            _IsAcHadProgramInitially = true;
                            if (TempBindableGroupSettings?.IsGroupHeader ?? false)
                            {
                                _isAnyProgramsChanged = true; // for group new added a/c if no programs then deivce name unknown
                            }
                        }
                        // Sorting by the parsed float instead of the string puts "6.30" before
                        // "18.00"; the invariant culture keeps "." as the decimal separator on
                        // every device locale.
                        var sorted = TempBindableGroupSettings?.AcProgramsList?.OrderBy(x => float.Parse(x.SlotTime, System.Globalization.CultureInfo.InvariantCulture));
                        System.Collections.ObjectModel.ObservableCollection<ParsedProgramSetting> sortedList = new System.Collections.ObjectModel.ObservableCollection<ParsedProgramSetting>(sorted);
                        // The group now holds a new sorted collection, so any earlier reference to
                        // the old list no longer tracks it.
                        TempBindableGroupSettings.AcProgramsList = sortedList;

                        // Produces "GroupOrAcName/DayDisplayName" for the page header.
                        Title = $"{ TempBindableGroupSettings.GroupOrAcName }/{Utility.GetSelectedDayDisplayName(TempBindableGroupSettings.DayName)}";

                        TempGroupSettings = TempBindableGroupSettings;
                        // Names and models are written to the current slot objects before the list
                        // is copied in, so slots with no list entry still carry a name and model.
                        SetNameAndModelToProgram();
                        // Passing true marks every loaded program checked and shows settings for
                        // programs whose Status is On.
                        AddToIndivisualProgram(TempBindableGroupSettings?.AcProgramsList, TempGroupSettings, true);
                    }

                    if (parameters.ContainsKey("AdditionalMeritFeaturesForGroup"))
                    {
                        AdditionalMeritFeatures = (List<string>)parameters["AdditionalMeritFeaturesForGroup"];
                    }

                    if (parameters.ContainsKey("AllAcIdsInGroup"))
                    {
                        AllAcIdsInGroup = (List<string>)parameters["AllAcIdsInGroup"];
                    }
                }
            }
            catch (Exception ex)
            {
                Utility.HandleExceptionWithoutAlert(ex);
            }
        }

        /// <summary>
        /// Seven days give "Everyday" and none give an empty string. Otherwise each name is cut to
        /// its first three characters, so ["Monday", "Wednesday"] becomes "Mon,Wed"; each name must
        /// be at least three characters long.
        /// </summary>
        private string GetRepeatScheduleStringFromList(List<string> repeatDays)
        {
            var result = "";
            if (repeatDays.Count == 7)
            {
                result = "Everyday";
            }
            else if (repeatDays.Count == 0)
            {
                result = "";
            }
            else
            {
                var subString = new List<string>();
                repeatDays.ForEach(d => subString.Add(d.Substring(0, 3)));
                result = string.Join(",", subString);
            }
            return result;
        }

        /// <summary>
        /// When the day has at least one of P1 to P4 set, RepeatDays becomes every day with a
        /// matching program setting. Otherwise the button text is cleared and dayName is added to
        /// the existing RepeatDays only if it is missing, so repeated calls add no duplicates.
        /// </summary>
        private void SetRepeatScheduleDaysText(ProgramSetting programSetting, string dayName)
        {
            var progginobj = Utility.RetrieveDayInformation(programSetting, dayName);
            if (progginobj.P1 != "" || progginobj.P2 != "" || progginobj.P3 != "" || progginobj.P4 != "")
            {
                RepeatDays = Utility.FindSimilarProgramSetting(programSetting, dayName);
                RepeatScheduleButtonText = GetRepeatScheduleStringFromList(RepeatDays);
            }
            else
            {
                RepeatScheduleButtonText = "";
                if (!RepeatDays.Contains(dayName))
                {
                    RepeatDays.Add(dayName);
                }
            }
        }

        /// <summary>
        /// Also writes the model to the global Constants.ACModelScheduler, so this group's model is
        /// visible outside this view model.
        /// </summary>
        private void SetNameAndModelToProgram()
        {
            FirstProgram.SlotName = AppResources.FirstProgramTimeName;
            SecondProgram.SlotName = AppResources.SecondProgramTimeName;
            ThirdProgram.SlotName = AppResources.ThirdProgramTimeName;
            FourthProgram.SlotName = AppResources.FourProgramTimeName;

            FirstProgram.AcModel = TempBindableGroupSettings.AcModel;
            SecondProgram.AcModel = TempBindableGroupSettings.AcModel;
            ThirdProgram.AcModel = TempBindableGroupSettings.AcModel;
            FourthProgram.AcModel = TempBindableGroupSettings.AcModel;

            SmartAC.common.Constants.ACModelScheduler = TempBindableGroupSettings.AcModel;
        }

        /// <summary>
        /// Copies list entries by position into the four slots: entry 0 becomes FirstProgram and so
        /// on. Entries past the fourth are ignored, and slots past the list length keep their
        /// previous objects. Each slot's SlotName is rewritten to its position's resource name, so
        /// a slot's name follows its place in the list. The redraw then reads the same list.
        /// </summary>
        private void AddToIndivisualProgram(ObservableCollection<ParsedProgramSetting> programList, TempBindableGroup temp, bool _isInitialLoad = false)
        {
            int counter = 0;
            foreach (var item in programList)
            {
                if (counter == 0)
                {
                    FirstProgram = _isInitialLoad ? ProcessEachProgramData(item) : item;
                    FirstProgram.SlotName = AppResources.FirstProgramTimeName;
                }
                else if (counter == 1)
                {
                    SecondProgram = _isInitialLoad ? ProcessEachProgramData(item) : item;
                    SecondProgram.SlotName = AppResources.SecondProgramTimeName;
                }
                else if (counter == 2)
                {
                    ThirdProgram = _isInitialLoad ? ProcessEachProgramData(item) : item;
                    ThirdProgram.SlotName = AppResources.ThirdProgramTimeName;
                }
                else if (counter == 3)
                {
                    FourthProgram = _isInitialLoad ? ProcessEachProgramData(item) : item;
                    FourthProgram.SlotName = AppResources.FourProgramTimeName;
                }
                counter++;
            }

            RedrawControls(programList, temp);
        }

        /// <summary>
        /// Mutates and returns the same object. A program whose Status is not On keeps its existing
        /// IsSettingsModeVisible value.
        /// </summary>
        private ParsedProgramSetting ProcessEachProgramData(ParsedProgramSetting data)
        {
            data.CheckBoxIcon = "check.png";
            if (data.Status == AcStatus.On)
            {
                data.IsSettingsModeVisible = true;
            }

            return data;
        }

        /// <summary>
        /// Drops every entry whose icon contains "uncheck" and sorts the rest by parsed SlotTime.
        /// DrawControls receives a new collection, so the shared list keeps its order. For example,
        /// checked 18.00, unchecked 7.30 and checked 6.00 draw as 6.00 then 18.00. A null or empty
        /// list draws nothing.
        /// </summary>
        private void RedrawControls(ObservableCollection<ParsedProgramSetting> programs, TempBindableGroup temp)
        {
            if (programs == null || programs?.Count == 0)
            {
                return;
            }

            var substring = programs.Where(x => x.CheckBoxIcon.Contains("uncheck"));

            System.Collections.ObjectModel.ObservableCollection<ParsedProgramSetting> sortedList = new System.Collections.ObjectModel.ObservableCollection<ParsedProgramSetting>(programs.Except(substring).OrderBy(i => float.Parse(i.SlotTime, System.Globalization.CultureInfo.InvariantCulture)).ToList());

            _draw.GenerateControls(sortedList, temp, 1);
        }

        #region IDisposable Support
        /// <summary>
        /// Makes the unsubscribes in Dispose(bool) run once, however many times Dispose is called.
        /// </summary>
        private bool disposedValue = false;

        /// <summary>
        /// Removes the message subscriptions that capture this instance, including the MQTT status
        /// subscription.
        /// </summary>
        protected virtual void Dispose(bool disposing)
        {
            if (!disposedValue)
            {
                MessagingCenter.Unsubscribe<Views.OperationSettingsPage, ParsedProgramSetting>(this, "update");
                MessagingCenter.Unsubscribe<Global, string>(this, "sortTime");
                MessagingCenter.Unsubscribe<Services.MQTTServices.MQTTServices, MQTTSendCommandStatusModel>(this, "MQTTSendScheduleCommandStatus");
                disposedValue = true;
            }
        }

        /// <summary>
        /// Runs the subscription cleanup; calls after the first do nothing because disposedValue is
        /// already set.
        /// </summary>
        public void Dispose()
        {
            Dispose(true);
        }
        #endregion
    }
}
