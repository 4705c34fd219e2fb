/*
 * Drives a scheduler page that edits up to four timed program slots of one day's schedule for an
 * Estia device or group. Initialize takes a TempBindableGroup from navigation, sorts its programs
 * numerically by SlotTime, copies them by position into FirstProgram to FourthProgram and draws
 * only the checked slots. Checkbox toggles and time-picker edits reject a slot whose time equals
 * another checked slot's time, then re-map the slots and redraw. The static
 * TempBindableGroupSettings is the shared working state. It is passed to the operation-settings
 * and repeat-schedule pages, whose results come back through OnNavigatedTo. An MQTT schedule
 * status message reloads the stored programs to refresh the repeat-days text.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Threading.Tasks;
using System.Windows.Input;
using Acr.UserDialogs;
using Prism.Commands;
using Prism.Mvvm;
using Prism.Navigation;
using Prism.Services;
using SmartAC.common;
using SmartAC.Helper;
using SmartAC.Models.ACServices;
using SmartAC.Models.EstiaModels;
using SmartAC.Models.MQTTServices;
using SmartAC.Models.SchedulerModels;
using SmartAC.Resx;
using SmartAC.Services.MQTTServices;
using SmartAC.Services.RESTServices;
using SmartAC.Services.SchedulerServices;
using Xamarin.Forms;
using Xamarin.Forms.Internals;


namespace SmartAC.ViewModels {
    /// <summary>
    /// Implements Prism navigation and initialization callbacks so pages can push the selected
    /// group in and read repeat-day results back out; Dispose drops the MessagingCenter
    /// subscriptions this class makes.
    /// </summary>
    public class SchedulerEstiaSlotsPageViewModel : BindableBase, INavigationAware, INavigatedAware , IDisposable, IInitialize {

        private string _title = string.Empty;
        /// <summary>
        /// Renderer that receives the sorted list of checked programs whenever the slots change.
        /// </summary>
        private EstiaScheduleProgramDrawControls _draw;
        private ObservableCollection<ParsedEstiaProgramSetting> _estiaProgramList = new ObservableCollection<ParsedEstiaProgramSetting>();

        /// <summary>
        /// Bound group; the code keeps assigning it the same reference as the static
        /// TempBindableGroupSettings, so both normally point to one object.
        /// </summary>
        private TempBindableGroup _tempGroupSettings = new TempBindableGroup();
        /// <summary>
        /// The four slot holders start as empty objects; AddToIndivisualProgram replaces them with
        /// the list's own entries, so later edits to a slot change the matching list entry.
        /// </summary>
        private ParsedEstiaProgramSetting _firstProgram = new ParsedEstiaProgramSetting();
        private ParsedEstiaProgramSetting _secondProgram = new ParsedEstiaProgramSetting();
        private ParsedEstiaProgramSetting _thirdProgram = new ParsedEstiaProgramSetting();
        private ParsedEstiaProgramSetting _fourthProgram = new ParsedEstiaProgramSetting();

        public string Title {
            get => _title;
            set { _title = value; RaisePropertyChanged("Title"); }
        }
        public ICommand CheckBoxClickedCommand { get; set; }
        public ICommand SettingScreenNavigateCommand { get; set; }
        public DelegateCommand RepeatScheduleOptionsEventCommand { get; set; }

        public ObservableCollection<ParsedEstiaProgramSetting> EstiaProgramsList {
            get => _estiaProgramList;
            set { _estiaProgramList = value; RaisePropertyChanged("EstiaProgramsList"); }
        }

        public TempBindableGroup TempGroupSettings {
            get => _tempGroupSettings;
            set { _tempGroupSettings = value; RaisePropertyChanged("TempGroupSettings"); }
        }

        /// <summary>
        /// Filled only from the "AllAcIdsInGroup" navigation parameter and read by IsDeviceOffline
        /// when the group covers every device.
        /// </summary>
        private List<string> AllAcIdsInGroup { get; set; }

        /// <summary>
        /// Static, so every instance of this view model shares it; each Initialize with
        /// "SelectedTempBindableGroup" overwrites it for all of them.
        /// </summary>
        private static TempBindableGroup _tempBindableGroupSettings = new TempBindableGroup();
        public static TempBindableGroup TempBindableGroupSettings {
            get => _tempBindableGroupSettings;
            set { _tempBindableGroupSettings = value; }
        }

        private string _repeatScheduleButtonText = "";
        /// <summary>
        /// Holds names of RepeatScheduleDays members; OnNavigatedFrom turns them back into a bool
        /// array indexed by the enum value.
        /// </summary>
        public List<string> RepeatDays = new List<string>();

        public ParsedEstiaProgramSetting FirstProgram {
            get => _firstProgram;
            set { _firstProgram = value; RaisePropertyChanged("FirstProgram"); }
        }

        public ParsedEstiaProgramSetting SecondProgram {
            get => _secondProgram;
            set { _secondProgram = value; RaisePropertyChanged("SecondProgram"); }
        }

        public ParsedEstiaProgramSetting ThirdProgram {
            get => _thirdProgram;
            set { _thirdProgram = value; RaisePropertyChanged("ThirdProgram"); }
        }

        public ParsedEstiaProgramSetting FourthProgram {
            get => _fourthProgram;
            set { _fourthProgram = value; RaisePropertyChanged("FourthProgram"); }
        }

        public string RepeatScheduleButtonText {
            get => _repeatScheduleButtonText;
            set { _repeatScheduleButtonText = value; RaisePropertyChanged("RepeatScheduleButtonText"); }
        }

        INavigationService _navigationServices;
        /// <summary>
        /// Guards the navigation handlers against a second tap while an awaited navigation or check
        /// is still running; it is set back to true after the await completes.
        /// </summary>
        private bool _canNavigate = true;
        private bool _isBusy;

        private bool _timePickerFocused;
        private ISchedulerService _schedulerService;
        private bool disposedValue;

        public bool IsBusy {
            get => _isBusy;
            set { _isBusy = value; RaisePropertyChanged("IsBusy"); }
        }

        /// <summary>
        /// Setting this to true subscribes a one-shot "sortTime" handler, and the handler
        /// unsubscribes itself before doing any work, so each focus reacts to at most one message.
        /// The message payload is the SlotName of the slot whose time was edited; an empty payload
        /// is ignored.
        /// </summary>
        public bool TimePickerFocused {
            get => _timePickerFocused;
            set {
                _timePickerFocused = value;

                if (_timePickerFocused) {

                    MessagingCenter.Subscribe<Helper.Global, string>(this, "sortTime", async (arg1, arg2) => {

                        MessagingCenter.Unsubscribe<Global, string>(this, "sortTime");

                        if (!string.IsNullOrEmpty(arg2)) {
                            await SortProgramListBasedonTime(arg2);
                        }
                    }
                    );
                }
                RaisePropertyChanged("TimePickerFocused");
            }
        }
        /// <summary>
        /// All dependencies are injected; the three commands are wired here and carry a string slot
        /// identifier where they take a parameter.
        /// </summary>
        public SchedulerEstiaSlotsPageViewModel(INavigationService navigationService, EstiaScheduleProgramDrawControls draw, ISchedulerService schedulerService) {
            _navigationServices = navigationService;
            _draw = draw;
            _schedulerService = schedulerService;

            CheckBoxClickedCommand = new DelegateCommand<string>(CheckBoxClicked);
            SettingScreenNavigateCommand = new DelegateCommand<string>(SettingScreenNavigationClicked);
            RepeatScheduleOptionsEventCommand = new DelegateCommand(RepeatScheduleOptionsAsync);
        }

        /// <summary>
        /// Demo mode only shows an alert. Otherwise the device connection check runs under a
        /// loading dialog, and navigation to the repeat-schedule page happens only when every
        /// device reports connected; the shared static group is handed over as a parameter.
        /// </summary>
        private async void RepeatScheduleOptionsAsync() {

            if (_canNavigate) {
                _canNavigate = false;
                if (Constants.IsDemoMode) {
                    BasePageModel.ShowAlert(AppResources.DemoAlertError);
                }
                else {
                    // Starts as true so that the navigation branch is taken only when the awaited
                    // check actually returns false.
                    bool isOffline = true;
                    using (UserDialogs.Instance.Loading(AppResources.LoadingDots)) {
                        isOffline = await IsDeviceOffline();
                    }
                    if (!isOffline) {
                        NavigationParameters parameters = new NavigationParameters();
                        parameters.Add("TempBindableGroupSettings", _tempBindableGroupSettings);
                        await _navigationServices.NavigateAsync(Constants.Page.RepeatScheduleSettingPage.ToString(), parameters);
                    }
                }
                _canNavigate = true;
            }
        }

        /// <summary>
        /// Applies a program returned from the operation-settings page. The SlotName chooses which
        /// slot property is replaced, and a name matching no slot leaves all four unchanged. The
        /// redraw and display recalculation still run in that case. The redraw uses the shared
        /// list, not the slot properties.
        /// </summary>
        private void UpdateSettigns( ParsedEstiaProgramSetting data) {
            if (data.SlotName == AppResources.FirstProgramTimeName) {
                FirstProgram = data;
            }
            else if (data.SlotName == AppResources.SecondProgramTimeName) {
                SecondProgram = data;
            }
            else if (data.SlotName == AppResources.ThirdProgramTimeName) {
                ThirdProgram = data;
            }
            else if (data.SlotName == AppResources.FourProgramTimeName) {
                FourthProgram = data;
            }
            TempGroupSettings = TempBindableGroupSettings;
            RedrawControls(TempBindableGroupSettings.EstiaProgramsList, TempGroupSettings);
            SetSchedleProgramSetting(data, TempBindableGroupSettings);

        }

        /// <summary>
        /// Reacts to a time edit. On a clash, CheckIsTimeMatch has already unchecked the edited
        /// slot, so the redraw drops it from the drawing before the warning is shown. Otherwise the
        /// slots are re-mapped from the list in its current order and redrawn; RedrawControls does
        /// the time ordering on its own copy.
        /// </summary>
        private async Task SortProgramListBasedonTime(string timerName) {

            if (CheckIsTimeMatch(timerName)) {
                RedrawControls(TempBindableGroupSettings.EstiaProgramsList, TempGroupSettings);
                await UserDialogs.Instance.AlertAsync(AppResources.SameProgramTimeConflict_Error, AppResources.warrningText, AppResources.Ok);
                return;
            }

            // An empty list has nothing to map, so the slots are left as they are.
            if (TempBindableGroupSettings.EstiaProgramsList?.Count == 0) {
                return;
            }
            TempGroupSettings = TempBindableGroupSettings;
            AddToIndivisualProgram(TempBindableGroupSettings.EstiaProgramsList, TempGroupSettings);
        }

        /// <summary>
        /// Finds the slot whose SlotName equals timerName and compares its SlotTime, as a string,
        /// with each of the other three. An unchecked other slot is replaced by "25.00", so it only
        /// matches if the edited slot holds exactly that string. The edited slot's own check state
        /// is not consulted. Example: Second is checked at "06.30" and First is edited to "06.30";
        /// First is set to unchecked and true is returned. A name that matches no slot returns
        /// false.
        /// </summary>
        private bool CheckIsTimeMatch(string timerName) {

            if (FirstProgram.SlotName == timerName) {

                if (FirstProgram.SlotTime == (SecondProgram.CheckBoxIcon.Equals("check.png") ? SecondProgram.SlotTime : "25.00") || FirstProgram.SlotTime == (ThirdProgram.CheckBoxIcon.Equals("check.png") ? ThirdProgram.SlotTime : "25.00") ||
                FirstProgram.SlotTime == (FourthProgram.CheckBoxIcon.Equals("check.png") ? FourthProgram.SlotTime : "25.00")) {
                    FirstProgram.CheckBoxIcon = "uncheck.png";
                    return true;
                }
                return false;
            }
            else if (SecondProgram.SlotName == timerName) {
                if (SecondProgram.SlotTime == (FirstProgram.CheckBoxIcon.Equals("check.png") ? FirstProgram.SlotTime : "25.00") || SecondProgram.SlotTime == (ThirdProgram.CheckBoxIcon.Equals("check.png") ? ThirdProgram.SlotTime : "25.00") ||
                    SecondProgram.SlotTime == (FourthProgram.CheckBoxIcon.Equals("check.png") ? FourthProgram.SlotTime : "25.00")) {
                    SecondProgram.CheckBoxIcon = "uncheck.png";
                    return true;
                }
                return false;
            }
            else if (ThirdProgram.SlotName == timerName) {
                if (ThirdProgram.SlotTime == (SecondProgram.CheckBoxIcon.Equals("check.png") ? SecondProgram.SlotTime : "25.00") || ThirdProgram.SlotTime == (FirstProgram.CheckBoxIcon.Equals("check.png") ? FirstProgram.SlotTime : "25.00") ||
                    ThirdProgram.SlotTime == (FourthProgram.CheckBoxIcon.Equals("check.png") ? FourthProgram.SlotTime : "25.00")) {
                    ThirdProgram.CheckBoxIcon = "uncheck.png";
                    return true;
                }
                return false;
            }
            else if (FourthProgram.SlotName == timerName) {
                if (FourthProgram.SlotTime == (SecondProgram.CheckBoxIcon.Equals("check.png") ? SecondProgram.SlotTime : "25.00") || FourthProgram.SlotTime == (FirstProgram.CheckBoxIcon.Equals("check.png") ? FirstProgram.SlotTime : "25.00") ||
                    FourthProgram.SlotTime == (ThirdProgram.CheckBoxIcon.Equals("check.png") ? ThirdProgram.SlotTime : "25.00")) {
                    FourthProgram.CheckBoxIcon = "uncheck.png";
                    return true;
                }
                return false;
            }
            return false;
        }

        /// <summary>
        /// Opens the operation-settings page for the slot named by param ("First" to "Fourth"); any
        /// other value sends a new empty program. Before navigating, the chosen program's values
        /// are written into the group's EstiaItem state, so the next page starts from the slot's
        /// settings.
        /// </summary>
        public async void SettingScreenNavigationClicked(string param) {

            if (_canNavigate) {
                _canNavigate = false;
                var navigationParams = new NavigationParameters();
                var acItem = TempBindableGroupSettings.EstiaItem;
                ParsedEstiaProgramSetting SelectedProgram = new ParsedEstiaProgramSetting();

                if (param == "First") {
                    SelectedProgram = FirstProgram;
                }
                else if (param == "Second") {
                    SelectedProgram = SecondProgram;
                }

                else if (param == "Third") {
                    SelectedProgram = ThirdProgram;
                }
                else if (param == "Fourth") {
                    SelectedProgram = FourthProgram;
                }
                navigationParams.Add("SelectedProgram", SelectedProgram);
                SetEstiaItemByScheduleProgram(TempBindableGroupSettings.EstiaZone, acItem, SelectedProgram);

                if (TempBindableGroupSettings != null) {
                    navigationParams.Add("SelectedEstiaItemListView", acItem);
                }
                await _navigationServices.NavigateAsync(Constants.Page.ScheduleEstiaOperationSettingsPage.ToString(), navigationParams);
                _canNavigate = true;
            }
        }

        /// <summary>
        /// Copies a program into the device state as two-digit lowercase hex strings, for example 3
        /// becomes "03" and 10 becomes "0a". A zero mode keeps the current zone mode, and a zero
        /// on/off becomes ON. An empty DHW temperature becomes "ff". The set temperature is then
        /// chosen from the hex Zone1_Mode bits. Bit 0x1 is tested first, so a mode of "03" takes
        /// the cool value. Room-temperature devices use the shared room temperatures. Water devices
        /// use the cool water temperature, or separate zone 1 and zone 2 heat water temperatures.
        /// If Zone1_Mode does not parse as hex, neither set temperature is changed.
        /// </summary>
        private EstiaListItemModel SetEstiaItemByScheduleProgram(Constants.ESTIA_ZONE estiaZone, EstiaListItemModel estiaItem, ParsedEstiaProgramSetting program) {
            estiaItem.EstiaState.Zone1_Mode = program.Zone1_2_Mode == 0 ? estiaItem.EstiaState.Zone1_Mode : ((int)program.Zone1_2_Mode).ToString("x2");
            estiaItem.EstiaState.Zone1_OnOff = program.Zone1_2_OnOff == 0 ? ((int)Constants.ESTIA_ZONE_STATUS.ON).ToString("x2") : ((int)program.Zone1_2_OnOff).ToString("x2");
            estiaItem.EstiaState.Zone2_Mode = program.Zone1_2_Mode == 0 ? estiaItem.EstiaState.Zone2_Mode : ((int)program.Zone1_2_Mode).ToString("x2");
            estiaItem.EstiaState.Zone2_OnOff = program.Zone1_2_OnOff == 0 ? ((int)Constants.ESTIA_ZONE_STATUS.ON).ToString("x2") : ((int)program.Zone1_2_OnOff).ToString("x2");
            estiaItem.EstiaState.DHW_SetTemp = string.IsNullOrEmpty(program.DHWSetTemp) ? "ff" : program.DHWSetTemp;
            estiaItem.EstiaState.DHW_OnOff = program.DHWOnOff == 0 ? estiaItem.EstiaState.DHW_OnOff : ((int)program.DHWOnOff).ToString("x2");

            if (estiaItem.IsRoomTemp()) {
                int mode;
                bool isModeExist = int.TryParse(estiaItem.EstiaState.Zone1_Mode, System.Globalization.NumberStyles.HexNumber, System.Globalization.CultureInfo.InvariantCulture, out mode);
                if (isModeExist) {
                    if ((mode & 0x1) == 0x1) {
                        estiaItem.EstiaState.Zone1_SetTemp = string.IsNullOrEmpty(program.Zone1_2_CoolRoomTemp) ? "ff" : program.Zone1_2_CoolRoomTemp;
                        estiaItem.EstiaState.Zone2_SetTemp = estiaItem.EstiaState.Zone1_SetTemp;
                    }
                    else if ((mode & 0x2) == 0x2) {
                        estiaItem.EstiaState.Zone1_SetTemp = string.IsNullOrEmpty(program.Zone1_2_HeatRoomTemp) ? "ff" : program.Zone1_2_HeatRoomTemp;
                        estiaItem.EstiaState.Zone2_SetTemp = estiaItem.EstiaState.Zone1_SetTemp;
                    }
                }
            }
            else {
                int mode;
                bool isModeExist = int.TryParse(estiaItem.EstiaState.Zone1_Mode, System.Globalization.NumberStyles.HexNumber, System.Globalization.CultureInfo.InvariantCulture, out mode);
                if (isModeExist) {
                    if ((mode & 0x1) == 0x1) {
                        estiaItem.EstiaState.Zone1_SetTemp = string.IsNullOrEmpty(program.Zone1_2_CoolWaterTemp) ? "ff" : program.Zone1_2_CoolWaterTemp;
                        estiaItem.EstiaState.Zone2_SetTemp = estiaItem.EstiaState.Zone1_SetTemp;
                    }
                    else if ((mode & 0x2) == 0x2) {
                        estiaItem.EstiaState.Zone1_SetTemp = string.IsNullOrEmpty(program.Zone1HeatWaterTemp) ? "ff" : program.Zone1HeatWaterTemp;
                        estiaItem.EstiaState.Zone2_SetTemp = string.IsNullOrEmpty(program.Zone2HeatWaterTemp) ? "ff" : program.Zone2HeatWaterTemp;
                    }
                }
            }
            // Both zones' auto on/off are always forced OFF for a scheduled state, whatever the
            // program holds.
            estiaItem.EstiaState.Zone1_AutoOnOff = ((int)Constants.ESTIA_ZONE_STATUS.OFF).ToString("x2");
            estiaItem.EstiaState.Zone2_AutoOnOff = ((int)Constants.ESTIA_ZONE_STATUS.OFF).ToString("x2");

            // Called only after every field is assigned, so it sees the final state.
            estiaItem.UpdateACStateHexString();
            return estiaItem;
        }

        /// <summary>
        /// Toggles the slot named by the enum name ("One", "Two", "Three"; any other value means
        /// the fourth). The shared list is first topped up to four entries. Checking a slot is
        /// refused with a warning when its time matches a checked slot; that path returns before
        /// any redraw. Unchecking is always allowed. After a change the slots are re-mapped and
        /// redrawn.
        /// </summary>
        async public void CheckBoxClicked(string _program) {

            if (_tempBindableGroupSettings?.EstiaProgramsList?.Count != 4) {
                AddProgramsToList();
            }

            if (_program == (ProgramNum.One).ToString()) {
                if (FirstProgram.CheckBoxIcon.Contains("uncheck")) {
                    if (CheckIsTimeMatch(FirstProgram.SlotName)) {
                        await UserDialogs.Instance.AlertAsync(AppResources.SameProgramTimeConflict_Error, AppResources.warrningText, AppResources.Ok);
                        return;
                    }
                    else {
                        FirstProgram.CheckBoxIcon = "check.png";
                    }
                }
                else {
                    FirstProgram.CheckBoxIcon = "uncheck.png";
                }

            }
            else if (_program == (ProgramNum.Two).ToString()) {
                if (SecondProgram.CheckBoxIcon.Contains("uncheck")) {
                    if (CheckIsTimeMatch(SecondProgram.SlotName)) {
                        await UserDialogs.Instance.AlertAsync(AppResources.SameProgramTimeConflict_Error, AppResources.warrningText, AppResources.Ok);
                        return;
                    }
                    else {
                        SecondProgram.CheckBoxIcon = "check.png";
                    }
                }
                else {
                    SecondProgram.CheckBoxIcon = "uncheck.png";
                }

            }
            else if (_program == (ProgramNum.Three).ToString()) {
                if (ThirdProgram.CheckBoxIcon.Contains("uncheck")) {
                    if (CheckIsTimeMatch(ThirdProgram.SlotName)) {
                        await UserDialogs.Instance.AlertAsync(AppResources.SameProgramTimeConflict_Error, AppResources.warrningText, AppResources.Ok);
                        return;
                    }
                    else {
                        ThirdProgram.CheckBoxIcon = "check.png";
                    }
                }
                else {
                    ThirdProgram.CheckBoxIcon = "uncheck.png";
                }
            }
            else {
                if (FourthProgram.CheckBoxIcon.Contains("uncheck")) {
                    if (CheckIsTimeMatch(FourthProgram.SlotName)) {
                        await UserDialogs.Instance.AlertAsync(AppResources.SameProgramTimeConflict_Error, AppResources.warrningText, AppResources.Ok);
                        return;
                    }
                    else {
                        FourthProgram.CheckBoxIcon = "check.png";
                    }
                }
                else {
                    FourthProgram.CheckBoxIcon = "uncheck.png";
                }
            }
            SortMainList();
        }

        /// <summary>
        /// Appends the missing slot objects by current count, assuming existing entries stand for
        /// the earlier slots. For example, a count of 2 adds ThirdProgram and FourthProgram. A
        /// count of 4 or more, or a null group or list, adds nothing.
        /// </summary>
        private void AddProgramsToList() {
            switch (_tempBindableGroupSettings?.EstiaProgramsList?.Count) {

                case 0:

                    _tempBindableGroupSettings.EstiaProgramsList.Add(FirstProgram);
                    _tempBindableGroupSettings.EstiaProgramsList.Add(SecondProgram);
                    _tempBindableGroupSettings.EstiaProgramsList.Add(ThirdProgram);
                    _tempBindableGroupSettings.EstiaProgramsList.Add(FourthProgram);
                    break;
                case 1:
                    _tempBindableGroupSettings.EstiaProgramsList.Add(SecondProgram);
                    _tempBindableGroupSettings.EstiaProgramsList.Add(ThirdProgram);
                    _tempBindableGroupSettings.EstiaProgramsList.Add(FourthProgram);
                    break;
                case 2:
                    _tempBindableGroupSettings.EstiaProgramsList.Add(ThirdProgram);
                    _tempBindableGroupSettings.EstiaProgramsList.Add(FourthProgram);
                    break;
                case 3:
                    _tempBindableGroupSettings.EstiaProgramsList.Add(FourthProgram);
                    break;
            }
        }
        /// <summary>
        /// Same re-mapping as the time-edit path, without the clash check; an empty list returns
        /// early.
        /// </summary>
        private void SortMainList() {
            if (TempBindableGroupSettings?.EstiaProgramsList?.Count == 0) {
                return;
            }

            TempGroupSettings = TempBindableGroupSettings;

            AddToIndivisualProgram(TempBindableGroupSettings.EstiaProgramsList, TempGroupSettings);
        }

        /// <summary>
        /// Asks the REST service for the state of either every device ID in the group or the single
        /// ACUniqueId. The first entry whose ConnectionState is not "Connected" shows an offline
        /// alert and returns true. A failed call, a null response or an empty result also counts as
        /// offline, but without an alert.
        /// </summary>
        private async Task<bool> IsDeviceOffline() {
            List<string> acIds = new List<string>();
            if (TempGroupSettings.IsGroupAll) {
                acIds = AllAcIdsInGroup;
            }
            else {
                acIds.Add(TempGroupSettings.ACUniqueId);
            }

            ACStateModel acState = await RestServices.GetDeviceState(acIds);

            if (acState != null && acState.IsSuccess && acState.ResObj != null && acState.ResObj.Length > 0) {
                for (var i = 0; i < acState.ResObj.Length; i++) {
                    if (acState.ResObj[i].ConnectionState != "Connected") {
                        BasePageModel.ShowAlert(AppResources.EstiaOffline);
                        return true;
                    }
                }
                return false;
            }

            return true;
        }


        /// <summary>
        /// Sends the current group and repeat days back to the previous page. Each day name is
        /// parsed into RepeatScheduleDays and flags its index in StatusRepeatDays; a name that does
        /// not parse yields the enum's zero value, so index 0 is flagged.
        /// </summary>
        public void OnNavigatedFrom(INavigationParameters parameters) {
            var repeatEverydayData = new TempBindableGroupWithRepeatDays();
            repeatEverydayData.TempBindableGroup = TempBindableGroupSettings;
            foreach (var days in RepeatDays) {
                RepeatScheduleDays day;
                Enum.TryParse<RepeatScheduleDays>(days, out day);
                repeatEverydayData.StatusRepeatDays[(int)day] = true;
            }
            parameters.Add("ScheduleSlotsWithRepeatDays", repeatEverydayData);
        }


        /// <summary>
        /// Runs once with the incoming group. The order matters: the repeat text is derived before
        /// the list is replaced, slot names and model are set before mapping, and mapping with
        /// isFromInitialize marks every loaded program as checked. Any exception, including a
        /// SlotTime that is not a number, is logged without an alert and leaves the page partly
        /// filled.
        /// </summary>
        public void Initialize(INavigationParameters parameters) {


            try {

                if (parameters.ContainsKey("SelectedTempBindableGroup")) {
                    TempBindableGroupSettings = parameters["SelectedTempBindableGroup"] as TempBindableGroup;


                    TempBindableGroupSettings.EstiaItem.ZoneType = TempBindableGroupSettings.EstiaZone;

                    SetRepeatScheduleDaysText(TempBindableGroupSettings?.DaysProgramSetting, TempBindableGroupSettings.DayName);

                    // Sorts numerically with the invariant culture, so "6.30" comes before
                    // "18.00", whereas a string sort would put "18.00" first.
                    var programs = new ObservableCollection<ParsedEstiaProgramSetting>(TempBindableGroupSettings
                        ?.EstiaProgramsList
                        ?.OrderBy(x => float.Parse(x.SlotTime, System.Globalization.CultureInfo.InvariantCulture))
                        .ToList());
                    TempBindableGroupSettings.EstiaProgramsList = programs;
                    // Single-device entries title with the device name and group headers with the
                    // group-or-device name, each followed by the day's display name.
                    if (!TempBindableGroupSettings.IsGroupHeader) {
                        Title = TempBindableGroupSettings.ACName + "/" + Utility.GetSelectedDayDisplayName(TempBindableGroupSettings.DayName);
                    }
                    else {
                        Title = TempBindableGroupSettings.GroupOrAcName + "/" + Utility.GetSelectedDayDisplayName(TempBindableGroupSettings.DayName);
                    }

                    TempGroupSettings = TempBindableGroupSettings;
                    SetNameAndModelToProgram();
                    AddToIndivisualProgram(TempBindableGroupSettings?.EstiaProgramsList, TempGroupSettings, isFromInitialize: true);
                }

                if (parameters.ContainsKey("AllAcIdsInGroup")) {
                    AllAcIdsInGroup = (List<string>)parameters["AllAcIdsInGroup"];
                }
            }
            catch (Exception ex) {
                Utility.HandleExceptionWithoutAlert(ex);
            }
        }


        /// <summary>
        /// Handles returns from child pages. Without a new group, a connection check is started
        /// without awaiting its result. A repeat-schedule result turns the bool array back into day
        /// names and sets IsBusy, which OnMQTTScheduleSendCommand later clears. An
        /// operation-settings result replaces the group's EstiaItem, and a returned program goes
        /// through UpdateSettigns.
        /// </summary>
        public void OnNavigatedTo(INavigationParameters parameters) {

            if (parameters != null) {
                if (!parameters.ContainsKey("SelectedTempBindableGroup")) {
                    if (!Constants.IsDemoMode) {
                        IsDeviceOffline();
                    }
                }
                if (parameters.ContainsKey("RepeatScheduleSettingResult")) {
                    var result = parameters["RepeatScheduleSettingResult"] as TempBindableGroupWithRepeatDays;
                    IsBusy = true;
                    var days = result.StatusRepeatDays;
                    var repeatDays = new List<string>();
                    for (var i = 0; i < days.Length; i++) {
                        if (days[i]) {
                            repeatDays.Add(Enum.GetName(typeof(RepeatScheduleDays), i));
                        }
                    }
                    RepeatDays = repeatDays;
                    RepeatScheduleButtonText = GetRepeatScheduleStringFromList(repeatDays);
                }
                if (parameters.ContainsKey("ScheduleEstiaOperationSettings")) {
                    TempBindableGroupSettings.EstiaItem = parameters["ScheduleEstiaOperationSettings"] as EstiaListItemModel;
                }
                if (parameters.ContainsKey("ScheduleProgramFromOperationSettings")) {
                    var result = parameters["ScheduleProgramFromOperationSettings"] as ParsedEstiaProgramSetting;
                    UpdateSettigns( result);
                }
            }
            // Unsubscribing first keeps repeated visits from stacking duplicate MQTT handlers on
            // this instance.
            MessagingCenter.Unsubscribe<MQTTServices, MQTTSendCommandStatusModel>(this, "MQTTSendScheduleCommandStatus");
            MessagingCenter.Subscribe<MQTTServices, MQTTSendCommandStatusModel>(this, "MQTTSendScheduleCommandStatus", OnMQTTScheduleSendCommand);
        }


        /// <summary>
        /// After an MQTT schedule command status arrives, reloads the consumer's stored programs
        /// and rebuilds the repeat-days text for the group, or for the single device within its
        /// group. If the group is not found, the chained Find throws and the catch logs it. The
        /// finally block always clears IsBusy and hides the progress bar, even on failure.
        /// </summary>
        private async void OnMQTTScheduleSendCommand(MQTTServices service, MQTTSendCommandStatusModel commandStatus) {
            try {
                ConsumerProgramSetting consumerProgram = await _schedulerService.GetConsumerEstiaProgramSettingsAsync(Constants.consumerId);

                if (TempBindableGroupSettings.IsGroupAll) {
                    AcGroupProgramSettings acGroup = consumerProgram.AcGroupProgramSettings.Find(x => x.GroupId == TempBindableGroupSettings.GroupId);
                    SetRepeatScheduleDaysText(acGroup?.ProgramSetting, TempBindableGroupSettings.DayName);
                }
                else {
                    AcProgramSetting acProgram = consumerProgram.AcGroupProgramSettings
                    .Find(x => x.GroupId == TempBindableGroupSettings.GroupId).AcProgramSettingList.Find(ac => ac.AcUniqueId == TempBindableGroupSettings.ACUniqueId);
                    SetRepeatScheduleDaysText(acProgram?.ProgramSetting, TempBindableGroupSettings.DayName);
                }

            }
            catch (Exception ex) {
                Utility.HandleExceptionWithoutAlert(ex);
            }
            finally {
                IsBusy = false;
                BasePageModel.HideProgressbar();
            }
        }

        /// <summary>
        /// Seven days give "Everyday" and none give an empty string. Otherwise the first three
        /// letters of each name are joined with commas, so Monday and Wednesday give "Mon,Wed". A
        /// name shorter than three characters would make Substring throw.
        /// </summary>
        private string GetRepeatScheduleStringFromList(List<string> repeatDays) {
            string repeatScheduleString;
            if (repeatDays.Count == 7) {
                repeatScheduleString = "Everyday";
            }
            else if (repeatDays.Count == 0) {
                repeatScheduleString = "";
            }
            else {
                var subString = new List<string>();
                repeatDays.ForEach(d => {
                    subString.Add(d.Substring(0, 3));
                });
                repeatScheduleString = string.Join(",", subString);
            }
            return repeatScheduleString;
        }

        /// <summary>
        /// If the day has any of the four program times P1 to P4 set, RepeatDays becomes the days
        /// that Utility finds have a similar setting. Otherwise the button text is cleared and
        /// dayName is added to RepeatDays once, without a duplicate.
        /// </summary>
        private void SetRepeatScheduleDaysText(ProgramSetting programSetting, string dayName) {
            var program = Utility.RetrieveDayInformation(programSetting, dayName);
            if (program.P1 != "" || program.P2 != "" || program.P3 != "" || program.P4 != "") {
                RepeatDays = Utility.FindSimilarProgramSetting(programSetting, dayName);
                RepeatScheduleButtonText = GetRepeatScheduleStringFromList(RepeatDays);
            }
            else {
                RepeatScheduleButtonText = "";
                if (!RepeatDays.Contains(dayName))
                    RepeatDays.Add(dayName);
            }
        }

        /// <summary>
        /// Labels and tags the current slot objects. Mapping later swaps in list entries and
        /// renames them, so these values persist only on slots beyond the list's count, such as
        /// Third and Fourth when two programs are loaded. It also sets the global
        /// Constants.ACModelScheduler.
        /// </summary>
        private void SetNameAndModelToProgram() {
            FirstProgram.SlotName = AppResources.FirstProgramTimeName;
            SecondProgram.SlotName = AppResources.SecondProgramTimeName;
            ThirdProgram.SlotName = AppResources.ThirdProgramTimeName;
            FourthProgram.SlotName = AppResources.FourProgramTimeName;

            FirstProgram.AcModel = TempBindableGroupSettings.AcModel;
            SecondProgram.AcModel = TempBindableGroupSettings.AcModel;
            ThirdProgram.AcModel = TempBindableGroupSettings.AcModel;
            FourthProgram.AcModel = TempBindableGroupSettings.AcModel;
            Constants.ACModelScheduler = TempBindableGroupSettings.AcModel;
        }

        /// <summary>
        /// Maps list entries to slots by position: index 0 goes to FirstProgram, and so on up to
        /// index 3. Entries after the fourth are ignored. Slots beyond the list's count keep their
        /// previous objects. Each mapped slot is renamed to its fixed slot name, has its display
        /// fields recomputed, and then the whole list is redrawn once.
        /// </summary>
        private void AddToIndivisualProgram(ObservableCollection<ParsedEstiaProgramSetting> programList, TempBindableGroup temp, bool isFromInitialize = false) {
            var loopCount = 0;
            foreach (var program in programList) {
                if (loopCount == 0) {
                    FirstProgram = isFromInitialize ? ProcessEachProgramData(program) : program;
                    FirstProgram.SlotName = AppResources.FirstProgramTimeName;
                    SetSchedleProgramSetting(FirstProgram, temp);
                }
                else if (loopCount == 1) {
                    SecondProgram = isFromInitialize ? ProcessEachProgramData(program) : program;
                    SecondProgram.SlotName = AppResources.SecondProgramTimeName;
                    SetSchedleProgramSetting(SecondProgram, temp);
                }
                else if (loopCount == 2) {
                    ThirdProgram = isFromInitialize ? ProcessEachProgramData(program) : program;
                    ThirdProgram.SlotName = AppResources.ThirdProgramTimeName;
                    SetSchedleProgramSetting(ThirdProgram, temp);
                }
                else if (loopCount == 3) {
                    FourthProgram = isFromInitialize ? ProcessEachProgramData(program) : program;
                    FourthProgram.SlotName = AppResources.FourProgramTimeName;
                    SetSchedleProgramSetting(FourthProgram, temp);
                }
                loopCount += 1;
            }
            RedrawControls(programList, temp);
        }
        /// <summary>
        /// Marks a program ON, with its settings shown, when either the zones are ON or DHW is
        /// DHW_ON. Display temperatures are picked by exact mode match, so COOLING or COOLING with
        /// HOTWATER take the cool values, and the heating pair takes the heat values. Any other
        /// mode leaves the display temperatures unchanged. Room-temperature devices show one room
        /// value for both zones. Water devices show either the shared cool value or separate
        /// per-zone heat values. The zone display mode is OFF whenever the zones are not ON, even
        /// if DHW is on.
        /// </summary>
        private ParsedEstiaProgramSetting SetSchedleProgramSetting(ParsedEstiaProgramSetting program, TempBindableGroup zoneData) {

            if (program.Zone1_2_OnOff == Constants.ESTIA_ZONE_STATUS.ON || program.DHWOnOff == Constants.ESTIA_ZONE_STATUS.DHW_ON) {
                program.IsSettingsModeVisible = true;
                program.Status = Constants.ESTIA_ZONE_STATUS.ON;
            }
            else {
                program.IsSettingsModeVisible = false;
                program.Status = Constants.ESTIA_ZONE_STATUS.OFF;
            }
            Constants.ESTIA_ZONE_MODE mode = program.Zone1_2_Mode;
            if (zoneData.EstiaItem.IsRoomTemp()) {
                if (mode == Constants.ESTIA_ZONE_MODE.COOLING || mode == (Constants.ESTIA_ZONE_MODE.COOLING | Constants.ESTIA_ZONE_MODE.HOTWATER)) {
                    string temp = program.Zone1_2_CoolRoomTemp;
                    program.Zone1DisplaySetTemp = temp;
                    program.Zone2DisplaySetTemp = temp;
                }
                else if (mode == Constants.ESTIA_ZONE_MODE.HEATING || mode == (Constants.ESTIA_ZONE_MODE.HEATING | Constants.ESTIA_ZONE_MODE.HOTWATER)) {
                    string temp = program.Zone1_2_HeatRoomTemp;
                    program.Zone1DisplaySetTemp = temp;
                    program.Zone2DisplaySetTemp = temp;
                }
            }
            else {
                if (mode == Constants.ESTIA_ZONE_MODE.COOLING || mode == (Constants.ESTIA_ZONE_MODE.COOLING | Constants.ESTIA_ZONE_MODE.HOTWATER)) {
                    string temp = program.Zone1_2_CoolWaterTemp;
                    program.Zone1DisplaySetTemp = temp;
                    program.Zone2DisplaySetTemp = temp;
                }
                else if (mode == Constants.ESTIA_ZONE_MODE.HEATING || mode == (Constants.ESTIA_ZONE_MODE.HEATING | Constants.ESTIA_ZONE_MODE.HOTWATER)) {
                    program.Zone1DisplaySetTemp = program.Zone1HeatWaterTemp;
                    program.Zone2DisplaySetTemp = program.Zone2HeatWaterTemp;
                }
            }

            program.DHWMode = program.IsDHWOn ? Constants.ESTIA_ZONE_MODE.HOTWATER_ON : Constants.ESTIA_ZONE_MODE.HOTWATER_OFF;
            if (program.Zone1_2_OnOff == Constants.ESTIA_ZONE_STATUS.ON) {
                program.Zone1_2DisplayMode = program.Zone1_2_Mode;
            }
            else {
                program.Zone1_2DisplayMode = Constants.ESTIA_ZONE_MODE.OFF;
            }
            return program;
        }

        /// <summary>
        /// Loaded programs are treated as active, so the initial drawing shows every one of them.
        /// </summary>
        private ParsedEstiaProgramSetting ProcessEachProgramData(ParsedEstiaProgramSetting data) {

            data.CheckBoxIcon = "check.png";

            return data;
        }
        /// <summary>
        /// Draws only programs whose icon does not contain "uncheck", ordered numerically by
        /// SlotTime on a new collection, so the shared list's order is untouched. A null or empty
        /// list returns without calling the renderer, which leaves the previous drawing in place.
        /// </summary>
        private void RedrawControls(ObservableCollection<ParsedEstiaProgramSetting> programs, TempBindableGroup temp) {
            if (programs == null || programs?.Count == 0) {
                return;
            }
            var notMatchingPrograms = programs.Where(x => x.CheckBoxIcon.Contains("uncheck"));
            ObservableCollection<ParsedEstiaProgramSetting> sortedList = new ObservableCollection<ParsedEstiaProgramSetting>(programs.Except(notMatchingPrograms).OrderBy(i => float.Parse(i.SlotTime, System.Globalization.CultureInfo.InvariantCulture)).ToList());
            _draw.GenerateControls(sortedList, temp, 1d);
        }

        public void Dispose() {
            Dispose(true);
        }

        /// <summary>
        /// Removes both MessagingCenter subscriptions on the first call only; later calls do
        /// nothing, and the disposing flag is not consulted.
        /// </summary>
        protected virtual void Dispose(bool disposing) {
            if (!disposedValue) {
                MessagingCenter.Unsubscribe<Global, string>(this, "sortTime");
                MessagingCenter.Unsubscribe<MQTTServices, MQTTSendCommandStatusModel>(this, "MQTTSendScheduleCommandStatus");

                disposedValue = true;
            }
        }
    }
}
