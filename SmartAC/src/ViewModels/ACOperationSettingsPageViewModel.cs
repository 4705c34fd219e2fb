/*
 * Runs the operation screen for one air-conditioning unit, a group, or all units. Server state,
 * pushed MQTT status and user taps all become bound icon, opacity and label properties. On
 * navigation the view model subscribes to MessagingCenter messages, reads its parameters and calls
 * bindapi. bindapi checks the network and IoT hub registration, asks whether the units are
 * connected, fetches the unit's state and redraws everything through UpdateOperationSettingUI.
 * Icon names, opacities and the power image double as state, so later steps read them to decide
 * what is on. Many fields and Constants flags are static and shared beyond one instance.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Globalization;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Threading.Tasks;
using System.Timers;
using System.Windows.Input;
using Acr.UserDialogs;
using Nito.Mvvm;
using Prism.AppModel;
using Prism.Commands;
using Prism.Common;
using Prism.Mvvm;
using Prism.Navigation;
using Prism.Services;
using SmartAC.common;
using SmartAC.Helper;
using SmartAC.Models;
using SmartAC.Models.ACServices;
using static SmartAC.Models.ACServices.CurrentACStateModel;
using SmartAC.Models.MQTTServices;
using SmartAC.Models.MQTTServices.MqttACCommandModel;
using SmartAC.Resx;
using SmartAC.Services.ACServices;
using SmartAC.Services.FirmwareServices;
using SmartAC.Services.MQTTServices;
using SmartAC.Services.RESTServices;
using Xamarin.Forms;

namespace SmartAC.ViewModels
{
    /// <summary>
    /// View model for the operation screen of one unit, a group, or all units. It keeps the edited
    /// state in AcConfiguration, marks each changed part with IsModified, and hands the whole
    /// configuration to MQTTServicesManager through RestartSendCommand. Status pushed back by the
    /// units comes in through OnReceiveCommand and is merged by CompareCurrentStateAgainstLatest.
    /// </summary>
    public class ACOperationSettingsPageViewModel: BindableBase, INavigationAware, INavigatedAware, IInitialize, IApplicationLifecycleAware
    {
        #region -----Private & Public variable-----
        /// <summary>
        /// Prism navigation service. It is used for the Wi-Fi adapter page, for going back from the
        /// retry alert, and for the firmware check, and it is handed to the swing popup's view
        /// model.
        /// </summary>
        protected INavigationService _navigationService;
        /// <summary>
        /// Passed only to the firmware version check. This class never assigns it.
        /// </summary>
        public INavigation Navigation;
        /// <summary>
        /// The single edited state that every command carries. LoadAcConfiguration creates its
        /// parts, UpdateOperationSettingUI rebuilds Temparature, and UpdateUI sets
        /// operationSettingsLookUpModel. Handlers index Temparature by the current mode, so those
        /// two must be filled before any temperature or merit handler runs.
        /// </summary>
        public ACConfiguration AcConfiguration;
        /// <summary>
        /// Holds the latest pushed status for the unit in Constants.ACtargetID.
        /// CompareCurrentStateAgainstLatest reads it and also reads its Temperature directly.
        /// </summary>
        public CommandToACConfiguration TempMqttFCUToACModel;
        /// <summary>
        /// Created in the constructor and not read again in this class.
        /// </summary>
        public PowerSelectionFeature powerSelfeature;
        /// <summary>
        /// Starts true, so the power and timer buttons work before the first load. bindapi and
        /// OnMQTTSendCommand set it to false when the unit is unreachable or a send fails.
        /// </summary>
        private bool _isDeviceOnline = true;
        /// <summary>
        /// The fireplace icon name together with FirePlaceOpaciy forms the fireplace state that
        /// FirePlaceFunction cycles through.
        /// </summary>
        private string _firePlaceIcon = "func_icon_fire_2.png";
        /// <summary>
        /// The label stays at this placeholder until IndoorAndOutdoorTemperature rewrites it from
        /// Constants.
        /// </summary>
        private string _indoorTemp = AppResources.IndoorTemp + "--";
        private string _outdoorTemps = AppResources.OutdoorTemp + "--";
        /// <summary>
        /// Opacity fields hold one of three constants: Enabled, Disabled or NotSupported. The merit
        /// and fan handlers compare against these exact values to tell on, off and unavailable
        /// apart, so any other value breaks those checks.
        /// </summary>
        private double _swingOpacity = Constants.Disabled;
        private double _pureIconOpacity = Constants.Disabled;
        /// <summary>
        /// Power selection icon. PowerSelectionStatus and UpdateOperationSettingUI replace it with
        /// a 50, 75 or 100 variant.
        /// </summary>
        private string _powersel = "func_icon_pwsel_100";
        private double _quiteFanSpeedIconOpacity = Constants.Disabled;
        /// <summary>
        /// The silent icon name is part of the silent state. silent_2 stands for mild or off,
        /// depending on SilentOpacity, and silent_1 stands for full.
        /// </summary>
        private string _silentIcon = "func_icon_silent_1.png";
        private bool _isSwingSupported = true;
        private bool _isQuietSupported = true;
        private bool _isAutoSupported = true;
        private bool _isFanSpeedSupported = true;
        /// <summary>
        /// Per-mode records from the server. UpdateOperationSettingUI turns each Temp from hex into
        /// decimal text, and the temperature handlers keep the current mode's entry in step with
        /// the set point.
        /// </summary>
        private List<ModeValues> modeValues = new List<ModeValues>();
        private string _imgFanspeed = "flow_5_1.png";
        private string _swingImage = "swing_stop_48.png";
        /// <summary>
        /// Each mode button holds either its selected image constant or the matching constant whose
        /// name ends in 1. EnableSelectedMode resets all five and selects one. The power, timer and
        /// ON-timer code finds the current mode by checking which button shows its selected image.
        /// </summary>
        private string _automodebutton = "auto_off_48.png";
        private string _coldmodeButton = "cool_off_48.png";
        private string drymodebutton = "dry_off_48.png";
        private string hotmodeButton = "heat_off_48.png";
        private string fanmodeButton = "fan_off_48.png";
        /// <summary>
        /// Rebuilt by ShowTimerPopup on each opening. timerListItemTapped searches it to find the
        /// group of the tapped option.
        /// </summary>
        protected ObservableCollection<Helper.Grouping<string, RadioOption>> RadioOptionsList = new ObservableCollection<Helper.Grouping<string, RadioOption>>();
        /// <summary>
        /// Filled once by InitializeModes with one entry per mode. UpdateUI picks the entry whose
        /// _modeValue matches the mode name.
        /// </summary>
        private List<OperationSettingsLookUpModel> lookUptable;
        /// <summary>
        /// Group mode flag. RestartSendCommand and GetACsConnectionStatus check it first, then
        /// applySettingToAll, to choose the list of target device ids.
        /// </summary>
        public bool applySettingToGroup = false;
        public bool applySettingToAll = false;
        /// <summary>
        /// Device ids of the units in the chosen group. They come from the navigation parameters
        /// and are used only in group mode.
        /// </summary>
        public List<string> acidTobeSelected = new List<string>();
        /// <summary>
        /// Device ids of every unit, used when applySettingToAll is set.
        /// </summary>
        public List<string> AllAcIds = new List<string>();
        /// <summary>
        /// Several fields below are static, so their values are shared by every instance of this
        /// view model and outlive the page.
        /// </summary>
        public static bool navigatingFromACPage = false;
        public static string acDeviceUniqueId = string.Empty;
        public static bool Firmware = false;
        /// <summary>
        /// Maps an icon file name to a fan mode. It is built by LoadAcConfiguration and read by
        /// position in FanSpeedStatus and by value in UpdateOperationSettingUI.
        /// </summary>
        private Dictionary<string, AcFanMode> FanStatus;
        /// <summary>
        /// Position in FanStatus of the speed the next tap will send, from 0 to 5. It starts at 0,
        /// so the first tap sends speed 1.
        /// </summary>
        private int fanSpeed = 0;
        /// <summary>
        /// Set while the retry dialog is open, so ShowRetryAlert opens at most one dialog at a
        /// time.
        /// </summary>
        private bool isRetryAlertVisible = false;
        public string _selectedMode;
        private double _hiPowericonOpacity;
        private string _powerButton;
        private double _fanSpeedOpacity;
        private double _floorIconOpacity;
        private double _ecoIconOpacity;
        private double _eightDegreeIconOpacity;
        private double _firePlaceOpaciy;
        private double _silentOpacity;
        private string _backgroundColor;
        private bool _ispopupLayoutVisible;
        private bool _isAcpopupLayoutVisible;
        private string _previousTemperature;
        /// <summary>
        /// Static, so a subscription made by one instance counts for all of them.
        /// RestartSendCommand, ResetAcConfigurationIsModified and OnNavigatedFrom keep it matched
        /// to the real MessagingCenter subscription.
        /// </summary>
        public static bool _isResetAcConfigSubscribed = false;
        /// <summary>
        /// These are the relative timer offset picked in the popup. timerListItemTapped writes
        /// them, and startTimerCmdToACAsync and ClearTimerAsync read them.
        /// </summary>
        public static int hoursToadd = 0;
        public static int minutesToadd = 0;
        private double _autoFanSpeedIconOpacity;
        private bool _isScrollEnabled;
        public static string _OnTimerData_hold;
        /// <summary>
        /// Read by SelfClean to decide whether to show the clean state. cleanOperation clears it
        /// when the self-clean field reads off.
        /// </summary>
        public static bool _isSelfCleaning = false;
        /// <summary>
        /// First line of the timer label, such as On, Off or the plain Timer text. Timer combines
        /// it with TimerToShow.
        /// </summary>
        public static string TimerMode = string.Empty;
        /// <summary>
        /// Second line of the timer label, the clock time. An empty value means only TimerMode is
        /// shown.
        /// </summary>
        public static string TimerToShow = string.Empty;
        /// <summary>
        /// The local end time of a timer started here, after the daylight-saving adjustment. It is
        /// used only for the time shown on the button.
        /// </summary>
        public static DateTime LocalTimer;
        public static DateTime UTCTimer;
        /// <summary>
        /// The UTC hour and minute when the timer was started. They are sent as UtcHours and
        /// UtcMins next to the relative offset.
        /// </summary>
        public static int TimerHours = 0;
        public static int TimerMinutes = 0;
        public static int RecievedTimerHours = 0;
        public static int RecievedTimerMinutes = 0;
        /// <summary>
        /// Set when the phone starts a timer. This class never clears it.
        /// </summary>
        public static bool TimerFromMobile = false;
        /// <summary>
        /// This is set when an ON timer is started while the unit is off. UpdateOperationSettingUI
        /// then keeps the power button in the off state even if the unit reports On.
        /// </summary>
        public static bool _isTimerOnModeSet = false;
        /// <summary>
        /// Backing list for the timer popup. ShowTimerPopup replaces the whole collection on each
        /// opening.
        /// </summary>
        private ObservableCollection<Helper.Grouping<string, RadioOption>> _timerList = new ObservableCollection<Helper.Grouping<string, RadioOption>>();
        /// <summary>
        /// Option bound to the timer list selection. Being null tells startTimerCmdToACAsync that
        /// no time was picked.
        /// </summary>
        private RadioOption _TimerSelectedItemListView;
        /// <summary>
        /// Unit picked in the drop-down list. ItemSelectedHandler reads its name, device id and
        /// group or unit id.
        /// </summary>
        private HomeAcBindableGroup _selectedItemListview;
        private List<HomeAcBindableGroup> _lstOfAcs = new List<HomeAcBindableGroup>();
        /// <summary>
        /// True while the timer popup is open, so taps do not reach the controls under it.
        /// </summary>
        private bool _AcConfigurationLayoutInputTransparent;
        private bool _listviewInputTransparent;
        private bool _isTimerVisible = true;
        private string _popupTitle;
        private string _showTimeText = AppResources.Timer;
        private bool _indoorOutdoorTempVisible = true;
        private string _title = "";
        private string _dropDownIcon = "drop_down";
        /// <summary>
        /// Scheduler icon name. An empty value means the scheduler state is unknown or hidden.
        /// </summary>
        private string _schedulerSwitchOnOff;
        /// <summary>
        /// Toolbar icon for the Wi-Fi adapter menu. Initialize sets it, and an empty value turns
        /// the menu off.
        /// </summary>
        private string _wifiAdapterToolbarIcon;
        private double _listViewHeight;
        private double _listViewWidth;
        /// <summary>
        /// The last scheduler status received, kept as the two-character string from the unit.
        /// </summary>
        public static string SchedulerStatus;
        /// <summary>
        /// Set in bindapi's finally block once the first load attempt has ended.
        /// </summary>
        private bool _isViewReady;
        private bool _isLoading;
        /// <summary>
        /// Support data rebuilt from the unit's merit code and model on each load. It is null until
        /// UpdateOperationSettingUI runs, and the mode setters, HanldeMeritFeature and
        /// SwingCommandStatus read it directly, so they expect a load to have taken place.
        /// </summary>
        protected LorsaviaVersion lorsaviaVersion;
        private object syncObjject = new object();
        /// <summary>
        /// This is a one-shot timer that retries bindapi after one second while the phone is not
        /// yet registered with the IoT hub.
        /// </summary>
        private protected System.Timers.Timer WaitRegisterMobileToIotHubTimer = new System.Timers.Timer();
        /// <summary>
        /// Extra merit list passed in for group or all mode. OnNavigatedTo resets it and
        /// UpdateOperationSettingUI adds it to lorsaviaVersion.
        /// </summary>
        private List<string> AdditionalMeritFeatures;
        /// <summary>
        /// This is true from RestartSendCommand until OnMQTTSendCommand reports a result. While it
        /// is set, pushed status is ignored, so an echo of the old state cannot overwrite the
        /// user's pending edit.
        /// </summary>
        private bool isSendingCommand;
        #endregion

        #region ----Constructor----
        /// <summary>
        /// Creates the commands and builds an empty configuration with the fan-speed table.
        /// InitializeModes must run before any UpdateUI call, because UpdateUI looks the mode up in
        /// lookUptable.
        /// </summary>
        public ACOperationSettingsPageViewModel(INavigationService navigationService)
        {
            // This screen is not part of the add-unit flow, so the network check used there is
            // switched off.
            Constants.ChanageNetworkcheckInAddAcFlow = false;
            // The service is stored first because the swing popup view model created next receives
            // it.
            _navigationService = navigationService;
            SwingConfigViewModel = new SwingConfigPopupPageViewModel(_navigationService);
            // The swing popup reports its choice back through this callback, which is
            // SwingConfigResultAction.
            SwingConfigViewModel.SwingResultCallback = new SwingConfigPopupPageViewModel.CallBackDelegate(SwingConfigResultAction);
            AcConfiguration = new ACConfiguration();
            // LoadAcConfiguration replaces the AcConfiguration created just above it.
            powerSelfeature = new PowerSelectionFeature();
            TempMqttFCUToACModel = new CommandToACConfiguration();
            // The mode lookup table is built before the empty configuration. Both must exist
            // before the first bindapi call reaches UpdateUI.
            InitializeModes();
            LoadAcConfiguration();
            // Each command wraps a handler in this class. The mode, fan, swing, Pure and power
            // selection handlers check PowerButton themselves before changing anything.
            ShowColdMode = new DelegateCommand(ShowColdModeAction);
            ShowDryMode = new DelegateCommand(DryModeActions);
            ShowAutoMode = new DelegateCommand(AutoModeActions);
            ShowHotMode = new DelegateCommand(HotModeActions);
            ShowFanMode = new DelegateCommand(FanModeActions);
            IncreasefanSpeed = new DelegateCommand(FanSpeedSelected);
            AutoFanSpeedCommand = new DelegateCommand(AutoFanSpeedClicked);
            QuiteCommand = new DelegateCommand(QuiteFunctionClicked);
            SwingCommand = new DelegateCommand(SwingCommandClicked);
            PoweselCommand = new DelegateCommand(PowerSelActionHandler);
            PureCommand = new DelegateCommand(PureActionHandler);
            PowerbuttonCommand = new DelegateCommand(PowerbuttonHandler);
            TimerListItemTapped = new DelegateCommand(timerListItemTapped);
            // The clear button sends a zero timer and does not reopen the popup.
            clearbuttonClick = new DelegateCommand(ClearTimerAsync);
            startTimerbuttonClick = new DelegateCommand(startTimerCmdToACAsync);
            TimerbuttonClick = new DelegateCommand(ShowTimerPopup);
            cancelbuttonClick = new DelegateCommand(CancelTimerPopUp);
            SwitchToggelCommand = new DelegateCommand(HandleSchedulerCommand);
            // An AsyncCommand, because opening the Wi-Fi adapter page awaits navigation.
            WifiAdapterMenu = new AsyncCommand(WifiAdapterMenuClick);
            DropDownCommand = new DelegateCommand(ShowAcList);
            // The view passes a feature key string, which GetMeritFeature turns into a
            // MeritFeature value.
            MeritFeaturesClikedCommand = new DelegateCommand<string>(MeritFeaturesClicked);
            // Async as well, because picking a unit may reload its state from the server.
            ItemSelectedCommand = new AsyncCommand(ItemSelectedHandler);
        }
        #endregion

        #region -----Protected Method-----

        #region ICommands
        /// <summary>
        /// Command properties bound by the page. They are assigned once in the constructor.
        /// </summary>
        public ICommand ShowColdMode { get;  set; }
        public ICommand QuiteCommand { get; set; }
        public ICommand SwingCommand { get; set; }
        public ICommand ShowDryMode { get; set; }
        public ICommand ShowAutoMode { get;  set; }
        public ICommand ShowHotMode { get; set; }
        public ICommand ShowFanMode { get;  set; }
        public ICommand PoweselCommand { get;  set; }
        public DelegateCommand IncreasefanSpeed { get; set; }
        public ICommand PureCommand { get;  set; }
        public ICommand PowerbuttonCommand { get; set; }
        public ICommand TimerListItemTapped { set; get; }
        public ICommand clearbuttonClick { set; get; }
        public ICommand startTimerbuttonClick { set; get; }
        public ICommand cancelbuttonClick { set; get; }
        public AsyncCommand WifiAdapterMenu { set; get; }
        public ICommand TimerbuttonClick { set; get; }
        public ICommand ItemSelectedCommand { set; get; }
        public ICommand MeritFeaturesClikedCommand { get; set; }
        public ICommand AutoFanSpeedCommand { get; set; }
        public ICommand SwitchToggelCommand { get; set; }
        public ICommand DropDownCommand { get; set; }
        #endregion

        #region Properties
        /// <summary>
        /// State returned by the server for the current unit, or a stand-alone response built in
        /// OnNavigatedTo from the unit passed in. Many handlers read CurrentAcInfo.Model from it,
        /// so it must be set before they run.
        /// </summary>
        public CurrentACstateResponse CurrentAcStateData { get; private set; }
        /// <summary>
        /// The command model parsed from the unit's raw state string during the last
        /// UpdateOperationSettingUI call.
        /// </summary>
        public CommandToACConfiguration CommandToACConfiguration { get; private set; }
        /// <summary>
        /// View model of the swing popup. Its IsSwingConfigVisible is set to false whenever the
        /// unit turns off or starts self-cleaning.
        /// </summary>
        public SwingConfigPopupPageViewModel SwingConfigViewModel { get; set; }

        /// <summary>
        /// Label for the current mode. The power, self-clean and offline paths also set it to Off,
        /// Clean or DeviceOffline.
        /// </summary>
        public string Selectedmode
        {
            get { return _selectedMode; }
            set { _selectedMode = value; RaisePropertyChanged(); }
        }
        public bool IsDeviceOnline
        {
            get { return _isDeviceOnline; }
            set { _isDeviceOnline = value; RaisePropertyChanged(); }
        }
        public string FirePlaceIcon
        {
            get { return _firePlaceIcon; }
            set { _firePlaceIcon = value; RaisePropertyChanged(); }
        }
        public string IndoorTemp
        {
            get { return _indoorTemp; }
            set { _indoorTemp = value; RaisePropertyChanged(); }
        }
        public string OutdoorTemp
        {
            get { return _outdoorTemps; }
            set { _outdoorTemps = value; RaisePropertyChanged(); }
        }
        public double HiPowerIconOpacity
        {
            get { return _hiPowericonOpacity; }
            set { _hiPowericonOpacity = value; RaisePropertyChanged(); }
        }
        /// <summary>
        /// Holds one of the power image constants. Across this class it is the main test of whether
        /// the unit counts as on, and most handlers compare it with POWER_ON_IMAGE before acting.
        /// </summary>
        public string PowerButton
        {
            get { return _powerButton; }
            set { _powerButton = value; RaisePropertyChanged(); }
        }
        public double FanSpeedOpacity
        {
            get { return _fanSpeedOpacity; }
            set { _fanSpeedOpacity = value; RaisePropertyChanged(); }
        }
        public double SwingOpacity
        {
            get { return _swingOpacity; }
            set { _swingOpacity = value; RaisePropertyChanged(); }
        }
        public double PureIconOpacity
        {
            get { return _pureIconOpacity; }
            set { _pureIconOpacity = value; RaisePropertyChanged(); }
        }
        public double FloorIconOpacity
        {
            get { return _floorIconOpacity; }
            set { _floorIconOpacity = value; RaisePropertyChanged(); }
        }
        public string PowerselIcon
        {
            get { return _powersel; }
            set { _powersel = value; RaisePropertyChanged(); }
        }
        public double EcoIconOpacity
        {
            get { return _ecoIconOpacity; }
            set { _ecoIconOpacity = value; RaisePropertyChanged(); }
        }
        public double QuiteFanSpeedIconOpacity
        {
            get { return _quiteFanSpeedIconOpacity; }
            set { _quiteFanSpeedIconOpacity = value; RaisePropertyChanged(); }
        }
        public double EightDegreeIconOpacity
        {
            get { return _eightDegreeIconOpacity; }
            set { _eightDegreeIconOpacity = value; RaisePropertyChanged(); }
        }
        public double FirePlaceOpaciy
        {
            get { return _firePlaceOpaciy; }
            set { _firePlaceOpaciy = value; RaisePropertyChanged(); }
        }
        public double SilentOpacity
        {
            get { return _silentOpacity; }
            set { _silentOpacity = value; RaisePropertyChanged(); }
        }
        public string SilentIcon
        {
            get { return _silentIcon; }
            set { _silentIcon = value; RaisePropertyChanged(); }
        }
        public bool IsSwingSupported
        {
            get { return _isSwingSupported; }
            set { _isSwingSupported = value; RaisePropertyChanged(); }
        }
        public bool IsQuietSupported
        {
            get { return _isQuietSupported; }
            set { _isQuietSupported = value; RaisePropertyChanged(); }
        }
        public bool IsAutoSupported
        {
            get { return _isAutoSupported; }
            set { _isAutoSupported = value; RaisePropertyChanged(); }
        }
        public bool IsFanSpeedSupported
        {
            get { return _isFanSpeedSupported; }
            set { _isFanSpeedSupported = value; RaisePropertyChanged(); }
        }
        public List<ModeValues> ModeValues
        {
            get { return modeValues; }
            set { modeValues = value; RaisePropertyChanged(); }
        }
        public string ImgFanSpeed
        {
            get { return _imgFanspeed; }
            set { _imgFanspeed = value; RaisePropertyChanged(); }
        }
        /// <summary>
        /// Name of the background image. It is set either from a Constants image or from the lookup
        /// entry's backgroundColor.
        /// </summary>
        public string BackgroundColors
        {
            get { return _backgroundColor; }
            set { _backgroundColor = value; RaisePropertyChanged(); }
        }
        public string SwingImage
        {
            get { return _swingImage; }
            set { _swingImage = value; RaisePropertyChanged(); }
        }
        /// <summary>
        /// Visibility of the timer popup. It opens in ShowTimerPopup and closes on start, clear or
        /// cancel.
        /// </summary>
        public bool IsPopupLayoutVisible
        {
            get { return _ispopupLayoutVisible; }
            set { _ispopupLayoutVisible = value; RaisePropertyChanged(); }
        }
        /// <summary>
        /// Visibility of the unit drop-down list. It is changed together with DropDownIcon.
        /// </summary>
        public bool IsAcPopupLayoutVisible
        {
            get { return _isAcpopupLayoutVisible; }
            set { _isAcpopupLayoutVisible = value; RaisePropertyChanged(); }
        }
        public string Automodebutton
        {
            get { return _automodebutton; }
            set { _automodebutton = value; RaisePropertyChanged(); }
        }
        public string ColdmodeButton
        {
            get { return _coldmodeButton; }
            set { _coldmodeButton = value; RaisePropertyChanged(); }
        }
        public string PreviousTemperature
        {
            get { return _previousTemperature; }
            set { _previousTemperature = value; RaisePropertyChanged(); }
        }
        public string Drymodebutton
        {
            get { return drymodebutton; }
            set { drymodebutton = value; RaisePropertyChanged(); }
        }
        public string HotmodeButton
        {
            get { return hotmodeButton; }
            set { hotmodeButton = value; RaisePropertyChanged(); }
        }
        public string FanmodeButton
        {
            get { return fanmodeButton; }
            set { fanmodeButton = value; RaisePropertyChanged(); }
        }
        public double AutoFanSpeedIconOpacity
        {
            get { return _autoFanSpeedIconOpacity; }
            set { _autoFanSpeedIconOpacity = value; RaisePropertyChanged(); }
        }
        /// <summary>
        /// True only while the unit is on, so the controls can be scrolled only then.
        /// </summary>
        public bool IsScrollEnabled
        {
            get { return _isScrollEnabled; }
            set { _isScrollEnabled = value; RaisePropertyChanged(); }
        }
        public ObservableCollection<Helper.Grouping<string, RadioOption>> TimerListItemSource
        {
            get { return _timerList; }
            set { _timerList = value; RaisePropertyChanged(); }
        }
        public RadioOption TimerSelectedItemListView
        {
            get { return _TimerSelectedItemListView; }
            set { _TimerSelectedItemListView = value; RaisePropertyChanged(); }
        }
        public HomeAcBindableGroup SelectedItemListView
        {
            get { return _selectedItemListview; }
            set { _selectedItemListview = value; RaisePropertyChanged(); }
        }
        public List<HomeAcBindableGroup> LstOfAcs
        {
            get { return _lstOfAcs; }
            set { _lstOfAcs = value; RaisePropertyChanged(); }
        }
        public bool AcConfigurationLayoutInputTransparent
        {
            get { return _AcConfigurationLayoutInputTransparent; }
            set { _AcConfigurationLayoutInputTransparent = value; RaisePropertyChanged(); }
        }
        /// <summary>
        /// Bound flag for the unit list. Some timer paths write the backing field directly, and
        /// those writes raise no change notice.
        /// </summary>
        public bool listviewInputTransparent
        {
            get { return _listviewInputTransparent; }
            set { _listviewInputTransparent = value; RaisePropertyChanged(); }
        }
        /// <summary>
        /// Hidden in group and all mode, where no single timer exists.
        /// </summary>
        public bool IsTimerVisible
        {
            get { return _isTimerVisible; }
            set { _isTimerVisible = value; RaisePropertyChanged(); }
        }
        /// <summary>
        /// Timer button label. When it equals the plain Timer text, no timer is set, and
        /// ClearTimerAsync relies on that.
        /// </summary>
        public string ShowTimeText
        {
            get { return _showTimeText; }
            set { _showTimeText = value; RaisePropertyChanged(); }
        }
        public string PopupTitle
        {
            get { return _popupTitle; }
            set { _popupTitle = value; RaisePropertyChanged(); }
        }
        /// <summary>
        /// Hidden in group and all mode, where no single room reading exists.
        /// </summary>
        public bool IndoorOutdoorTempVisible
        {
            get { return _indoorOutdoorTempVisible; }
            set { _indoorOutdoorTempVisible = value; RaisePropertyChanged(); }
        }
        public string Title
        {
            get { return _title; }
            set { _title = value; RaisePropertyChanged(); }
        }
        public string DropDownIcon
        {
            get { return _dropDownIcon; }
            set { _dropDownIcon = value; RaisePropertyChanged(); }
        }
        public string SchedulerSwitchOnOff
        {
            get { return _schedulerSwitchOnOff; }
            set { _schedulerSwitchOnOff = value; RaisePropertyChanged(); }
        }
        public string WifiAdapterToolbarIcon
        {
            get { return _wifiAdapterToolbarIcon; }
            set { _wifiAdapterToolbarIcon = value; RaisePropertyChanged(); }
        }
        /// <summary>
        /// Height of the unit drop-down list, set in OnNavigatedTo from the number of units and the
        /// device type.
        /// </summary>
        public double ListViewHeight
        {
            get { return _listViewHeight; }
            set { _listViewHeight = value; RaisePropertyChanged(); }
        }
        public double ListViewWidth
        {
            get { return _listViewWidth; }
            set { _listViewWidth = value; RaisePropertyChanged(); }
        }
        public bool IsViewReady
        {
            get { return _isViewReady; }
            set { _isViewReady = value; RaisePropertyChanged(); }
        }
        /// <summary>
        /// True while bindapi waits for the phone to register with the IoT hub.
        /// </summary>
        public bool IsLoading
        {
            get { return _isLoading; }
            set { _isLoading = value; RaisePropertyChanged(); }
        }
        #endregion
        /// <summary>
        /// Handles a pick in the unit drop-down. Data is reloaded only when a different device is
        /// chosen. Picking the current device only closes the list.
        /// </summary>
        protected async Task ItemSelectedHandler()
        {
            try
            {
                // The network check comes before Title changes, so an offline pick leaves the
                // screen unchanged and the list open.
                if (!Helper.Utility.IsNetworkAvilable())
                {
                    Helper.Utility.ShowAlertMessageAysnc(AppResources.Alert, AppResources.DeviceisofflinePleasecheckinternetconnectivity);
                    return;
                }

                // The header shows the picked name right away, before any reload finishes.
                Title = SelectedItemListView.GroupOrAcName;
                // Constants.ACtargetID is the device id that pushed messages are filtered on.
                // Changing it here redirects incoming status to the new unit.
                if (Constants.ACtargetID != SelectedItemListView.DeviceUniqueId)
                {
                    Constants.ACtargetID = SelectedItemListView.DeviceUniqueId;
                    await BindScreenWithSelectedAC(SelectedItemListView.GroupOrAcId);

                }
                else
                {
                    // The same unit was picked again, so the list is closed without asking the
                    // server.
                    await BindScreenWithSelectedAC(SelectedItemListView.GroupOrAcId, false);
                }

            }
            catch (Exception ex)
            {
                Helper.Utility.HandleExceptionWithoutAlert(ex);
            }
        }
        #region OTA
        /// <summary>
        /// After an OTA success or failure, state is fetched again from the server, because the
        /// unit may have restarted.
        /// </summary>
        private async void OnOTAUpdateSuccess(MQTTServices sender, bool ledVersion)
        {
            await bindapi(true);
        }
        private async void OnOTAUpdateFailure(MQTTServices sender, List<string> acIds)
        {
            await bindapi(true);
        }
        #endregion
        /// <summary>
        /// Closes the unit list and sets Constants.ACID for the next state request. It queries the
        /// server only when isRefresh is true.
        /// </summary>
        protected async Task BindScreenWithSelectedAC(string acId, bool isRefresh = true)
        {
            DropDownIcon = "drop_down";
            // bindapi builds its state request from this value, so it is set before the reload.
            Constants.ACID = acId;
            // The list is hidden before the reload, so the loading dialog is not covered by it.
            IsAcPopupLayoutVisible = false;
            if (isRefresh)
            {
                await bindapi(true);
            }
        }
        /// <summary>
        /// Toggles the unit list. The icon name doubles as the open/closed state. Any other value,
        /// such as the empty string set in group or all mode, leaves the list closed.
        /// </summary>
        protected void ShowAcList()
        {
            try
            {
                if (DropDownIcon.Equals("drop_down"))
                {
                    DropDownIcon = "drop_up";
                    IsAcPopupLayoutVisible = true;
                }
                else if (DropDownIcon.Equals("drop_up"))
                {
                    DropDownIcon = "drop_down";
                    IsAcPopupLayoutVisible = false;
                }
            }
            catch (Exception ex)
            {
                Helper.Utility.HandleExceptionWithoutAlert(ex);
            }
        }
        #region---------------------------- MQTT Command/response handler ----------------
        /// <summary>
        /// Handler for status pushed by a unit. It is async void, so exceptions are caught here and
        /// do not reach the MessagingCenter.
        /// </summary>
        private async void OnReceiveCommand(MQTTServices sender, CommandToACConfiguration args)
        {
            try
            {
                // Pushes that arrive while a command is still being sent are dropped, so the
                // screen does not snap back to the unit's previous state.
                if (args != null && !isSendingCommand)
                {
                    // Status from any unit other than the one currently shown is ignored.
                    if (args.acID != Constants.ACtargetID)
                    {
                        return;
                    }
                    // The pushed object is kept as the latest status that
                    // CompareCurrentStateAgainstLatest and OnReceiveUpdateTemperture read.
                    TempMqttFCUToACModel = new CommandToACConfiguration();
                    TempMqttFCUToACModel = args;
                    // The merge runs here. Any exception it leaves is caught just below.
                    await CompareCurrentStateAgainstLatest();
                }
            }
            catch (Exception ex)
            {
                Helper.Utility.HandleExceptionWithoutAlert(ex);
            }

        }
        /// <summary>
        /// Sets the scheduler header icon from the two-digit status. An unknown or empty status
        /// hides the icon, and HandleSchedulerCommand then does nothing.
        /// </summary>
        protected void SetSchedulerOnOffIcon(string schedulerData)
        {
            if (!string.IsNullOrEmpty(schedulerData))
            {
                // The raw status is kept in the static field before the icon is chosen, so it is
                // stored even when the value is unknown.
                SchedulerStatus = schedulerData;
                // The received status is compared as a decimal "00" string. For values below 10
                // this is the same text that HandleSchedulerCommand writes with "X2".
                if (SchedulerStatus == ((int)SchedulerStatusEnum.On).ToString("00"))
                {
                    // An icon name is set only for the two known values. HandleSchedulerCommand
                    // reads that name as the current state.
                    SchedulerSwitchOnOff = "header_schedule_on.png";
                }
                else if (SchedulerStatus == ((int)SchedulerStatusEnum.Off).ToString("00"))
                {
                    SchedulerSwitchOnOff = "header_schedule_off.png";
                }
                else
                {
                    SchedulerSwitchOnOff = string.Empty;
                }
            }
            else
            {
                SchedulerSwitchOnOff = string.Empty;
            }
        }

        /// <summary>
        /// Flips the scheduler between on and off and sends the change. With no icon shown, the
        /// scheduler state is unknown, so nothing is sent.
        /// </summary>
        protected void HandleSchedulerCommand()
        {
            try
            {
                // Without a known state there is nothing to toggle, so no command is built.
                if (string.IsNullOrEmpty(SchedulerSwitchOnOff))
                {
                    return;
                }
                else if (SchedulerSwitchOnOff.Equals("header_schedule_off.png"))
                {
                    SchedulerSwitchOnOff = "header_schedule_on.png";
                    // Only the scheduler part is marked as modified. Other parts keep their flags
                    // from earlier edits until the reset message clears them.
                    AcConfiguration.SchedulerStatus.CurrentValue = ((int)SchedulerStatusEnum.On).ToString("X2");
                    AcConfiguration.SchedulerStatus.IsModified = true;
                }
                else
                {
                    SchedulerSwitchOnOff = "header_schedule_off.png";
                    AcConfiguration.SchedulerStatus.CurrentValue = ((int)SchedulerStatusEnum.Off).ToString("X2");
                    AcConfiguration.SchedulerStatus.IsModified = true;
                }
                // Sends the configuration with the new scheduler status.
                RestartSendCommand();
            }
            catch (Exception ex)
            {
                Helper.Utility.HandleExceptionWithoutAlert(ex);
            }
        }

        /// <summary>
        /// Marks the tapped option as the only selected one in its group, then turns its title into
        /// an offset of hours and minutes. For example, "2.5" gives 2 h 30 min. An unknown title
        /// gives 0 h 0 min.
        /// </summary>
        protected void timerListItemTapped()
        {
            try
            {
                // The bound selection is read, not a command parameter, so this depends on the
                // list having set TimerSelectedItemListView before the command runs.
                RadioOption itemTapped = TimerSelectedItemListView;
                // Nothing is selected, so the previous offset stays in hoursToadd and
                // minutesToadd.
                if (itemTapped == null)
                    return;
                // found the group now select item
                foreach (Helper.Grouping<string, RadioOption> grouping in RadioOptionsList)
                {
                    // The option is selected in place, because the list works on a copy and this
                    // item is the one the list shows.
                    if (grouping.Contains(itemTapped))
                    {
                        // deselect all
                        foreach (RadioOption option in grouping.Where(x => x.IsSelected))
                        {
                            // Any earlier pick in the same group is cleared, so only one option
                            // looks selected.
                            option.IsSelected = false;
                        }
                        // select the selected item
                        // listview made a copy - so, have to access specific
                        itemTapped.IsSelected = true;
                    }
                }

                // These titles must match the option values built in ShowTimerPopup. That list
                // runs in half-hour steps up to 10, then whole hours 11 and 12.
                switch (itemTapped.Title)
                {
                    // Half-hour picks set 30 minutes. For example, "0.5" gives 0 h 30 min, which
                    // startTimerCmdToACAsync sends as hours "00" and minutes "1E".
                    case "0.5":
                        {
                            hoursToadd = 00;
                            minutesToadd = 30;
                            break;
                        }
                    case "1":
                        {
                            hoursToadd = 1;
                            minutesToadd = 00;
                            break;
                        }

                    case "1.5":
                        {
                            hoursToadd = 1;
                            minutesToadd = 30;
                            break;
                        }
                    case "2":
                        {
                            hoursToadd = 2;
                            minutesToadd = 00;
                            break;
                        }
                    case "2.5":
                        {
                            hoursToadd = 02;
                            minutesToadd = 30;
                            break;
                        }
                    case "3":
                        {
                            hoursToadd = 3;
                            minutesToadd = 00;
                            break;
                        }
                    case "3.5":
                        {
                            hoursToadd = 3;
                            minutesToadd = 30;
                            break;
                        }
                    case "4":
                        {
                            hoursToadd = 4;
                            minutesToadd = 00;
                            break;
                        }
                    case "4.5":
                        {
                            hoursToadd = 4;
                            minutesToadd = 30;
                            break;
                        }
                    case "5":
                        {
                            hoursToadd = 5;
                            minutesToadd = 00;
                            break;
                        }
                    case "5.5":
                        {
                            hoursToadd = 5;
                            minutesToadd = 30;
                            break;
                        }
                    case "6":
                        {
                            hoursToadd = 6;
                            minutesToadd = 00;
                            break;
                        }
                    case "6.5":
                        {
                            hoursToadd = 6;
                            minutesToadd = 30;
                            break;
                        }
                    case "7":
                        {
                            hoursToadd = 7;
                            minutesToadd = 00;
                            break;
                        }
                    case "7.5":
                        {
                            hoursToadd = 7;
                            minutesToadd = 30;
                            break;
                        }
                    case "8":
                        {
                            hoursToadd = 8;
                            minutesToadd = 00;
                            break;
                        }
                    case "8.5":
                        {
                            hoursToadd = 8;
                            minutesToadd = 30;
                            break;
                        }
                    case "9":
                        {
                            hoursToadd = 9;
                            minutesToadd = 00;
                            break;
                        }
                    case "9.5":
                        {
                            hoursToadd = 9;
                            minutesToadd = 30;
                            break;
                        }
                    case "10":
                        {
                            hoursToadd = 10;
                            minutesToadd = 00;
                            break;
                        }
                    case "11":
                        {
                            hoursToadd = 11;
                            minutesToadd = 00;
                            break;
                        }
                    case "12":
                        {
                            hoursToadd = 12;
                            minutesToadd = 00;
                            break;
                        }
                    // Any other title gives a zero offset. Sending it would mean a timer of zero
                    // length.
                    default:
                        {
                            hoursToadd = 00;
                            minutesToadd = 00;
                            break;
                        }
                }
            }
            catch (Exception ex)
            {
                Helper.Utility.HandleExceptionWithoutAlert(ex);
            }
        }
        /// <summary>
        /// Opens the timer popup. The popup title follows the power state: an OFF timer when the
        /// unit is on, an ON timer when it is off. The main layout is made input-transparent while
        /// the popup is shown.
        /// </summary>
        protected void ShowTimerPopup()
        {
            // The popup is not shown for an offline unit. The check sits outside the try block
            // because it cannot throw.
            if (!IsDeviceOnline)
            {
                return;
            }
            try
            {

                // An ON image means the unit is running, so the only useful timer is one that
                // turns it off.
                if (PowerButton == Constants.POWER_ON_IMAGE)
                {
                    PopupTitle = AppResources.TimerOff;
                }
                else if (PowerButton == Constants.POWER_OFF_IMAGE)
                {
                    PopupTitle = AppResources.TimerOn;
                }
                else
                {
                    // A power image that is neither constant, such as null before the first load,
                    // gives the neutral title.
                    PopupTitle = AppResources.Timer;
                }

                // The popup is shown first, and its list is filled just below.
                IsPopupLayoutVisible = true;
                AcConfigurationLayoutInputTransparent = true;
                // The list has 22 options: half-hour steps from 0.5 to 10, then 11 and 12. Each
                // starts unselected.
                var groups =
                from item in new List<RadioOption>
                {
                    new RadioOption(RadioCategory.CategoryA, 0.5, false),
                    new RadioOption(RadioCategory.CategoryA, 1.0, false),
                    new RadioOption(RadioCategory.CategoryA, 1.5, false),
                    new RadioOption(RadioCategory.CategoryA, 2.0, false),
                    new RadioOption(RadioCategory.CategoryA, 2.5, false),
                    new RadioOption(RadioCategory.CategoryA, 3.0, false),
                    new RadioOption(RadioCategory.CategoryA, 3.5, false),
                    new RadioOption(RadioCategory.CategoryA, 4.0, false),
                    new RadioOption(RadioCategory.CategoryA, 4.5, false),
                    new RadioOption(RadioCategory.CategoryA, 5.0, false),
                    new RadioOption(RadioCategory.CategoryA, 5.5, false),
                    new RadioOption(RadioCategory.CategoryA, 6.0, false),
                    new RadioOption(RadioCategory.CategoryA, 6.5, false),
                    new RadioOption(RadioCategory.CategoryA, 7.0, false),
                    new RadioOption(RadioCategory.CategoryA, 7.5, false),
                    new RadioOption(RadioCategory.CategoryA, 8.0, false),
                    new RadioOption(RadioCategory.CategoryA, 8.5, false),
                    new RadioOption(RadioCategory.CategoryA, 9.0, false),
                    new RadioOption(RadioCategory.CategoryA, 9.5, false),
                    new RadioOption(RadioCategory.CategoryA, 10.0, false),
                    new RadioOption(RadioCategory.CategoryA, 11.0, false),
                    new RadioOption(RadioCategory.CategoryA, 12.0, false)
                }
                group item by item.Category;
                // All options share CategoryA, so this yields a single group keyed by that
                // category name.
                var mycustomgroupfilelist =
                  from x in groups
                  select new Helper.Grouping<string, RadioOption>(x.Key.ToString(), x);

                // A new collection is built on each opening, so no earlier selection carries over.
                RadioOptionsList = new ObservableCollection<Helper.Grouping<string, RadioOption>>(mycustomgroupfilelist);

                // The bound property points to the same collection that timerListItemTapped
                // searches.
                TimerListItemSource = RadioOptionsList;
            }
            catch (Exception ex)
            {
                Helper.Utility.HandleExceptionWithoutAlert(ex);
            }
        }

        /// <summary>
        /// Cancels a pending timer by sending a relative timer of zero. The timer type follows the
        /// power state, in the same way startTimerCmdToACAsync chooses it. It only acts when a
        /// timer is shown, which means the label is not the plain Timer text.
        /// </summary>
        protected void ClearTimerAsync()
        {
            try
            {
                if (ShowTimeText != AppResources.Timer)
                {
                    // The saved offset is zeroed, so a later start cannot reuse the cleared pick.
                    minutesToadd = 00;
                    hoursToadd = 00;
                    TimerSelectedItemListView = null;
                    // The popup closes and the layout below takes taps again.
                    IsPopupLayoutVisible = false;
                    AcConfigurationLayoutInputTransparent = false;
                    _listviewInputTransparent = false;
                    TimerSelectedItemListView = null;
                    if (PowerButton == Constants.POWER_ON_IMAGE)
                    {
                        // The unit is on, so the timer being cleared is an OFF timer.
                        AcConfiguration.TimerStatus.CurrentValue.TimerType = ((int)TimerEnum.OffRelative).ToString("X2");
                    }
                    else if (PowerButton == Constants.POWER_OFF_IMAGE)
                    {

                        AcConfiguration.TimerStatus.CurrentValue.TimerType = ((int)TimerEnum.OnRelative).ToString("X2");
                        // Clearing a pending ON timer returns the background to the off look.
                        _isTimerOnModeSet = false;
                        BackgroundColors = Constants.OffModeImage;
                    }

                    // All four time fields are zero, so the unit receives a relative timer with no
                    // length.
                    AcConfiguration.TimerStatus.CurrentValue.RelativeMins = "00";
                    AcConfiguration.TimerStatus.CurrentValue.RelativeHours = "00";
                    AcConfiguration.TimerStatus.CurrentValue.UtcMins = "00";
                    AcConfiguration.TimerStatus.CurrentValue.UtcHours = "00";
                    AcConfiguration.TimerStatus.IsModified = true;
                    // The timer part goes out with the rest of the configuration.
                    RestartSendCommand();
                    UserDialogs.Instance.Toast(AppResources.TimerCleared, TimeSpan.FromSeconds(3));
                    // The label goes back to the plain text, so a second clear only shows the
                    // not-set toast.
                    ShowTimeText = AppResources.Timer;
                    TimerToShow = string.Empty;
                }
                else
                {
                    UserDialogs.Instance.Toast(AppResources.TimerNotSet, TimeSpan.FromSeconds(3));
                }
            }
            catch (Exception ex)
            {
                Helper.Utility.HandleExceptionWithoutAlert(ex);
            }
        }
        /// <summary>
        /// Reads the self-clean field from the raw state string. Input of any length other than 38
        /// characters is ignored. Characters 28 and 29 hold the field.
        /// </summary>
        protected void cleanOperation(string acStateData)
        {
            try
            {
                // The length check keeps Substring from throwing on short input and skips strings
                // in other formats.
                if (!string.IsNullOrEmpty(acStateData) && acStateData.Length == 38)
                {
                    // Takes the two characters at index 28 and 29 of the state string.
                    var cleanString = acStateData.Substring(28, 2);
                    if (cleanString != Constants.SelfCleanOff)
                    {
                        // While cleaning, the unit is shown as off with the Clean label. The
                        // Triggered flag lets the later off status be recognised as the end of
                        // that clean cycle.
                        if (cleanString == ((int)TimerEnum.CleanOn).ToString())
                        {
                            Constants.Triggered = true;
                            TimerMode = AppResources.Timer;
                            TimerToShow = string.Empty;
                            // The label and button changes are posted to the UI thread, because
                            // this can run on the thread that fetched the state.
                            Device.BeginInvokeOnMainThread(() =>
                           {
                               Selectedmode = AppResources.Clean;
                               ShowTimeText = TimerMode;
                               BackgroundColors = Constants.OffModeImage;
                               PowerButton = Constants.POWER_OFF_IMAGE;
                               SwingConfigViewModel.IsSwingConfigVisible = false;
                           });
                        }
                        else if (cleanString == ((int)TimerEnum.OffRelative).ToString("X2") && Constants.Triggered)
                        {
                            TimerMode = AppResources.Timer;
                            TimerToShow = string.Empty;
                            Device.BeginInvokeOnMainThread(() =>
                            {
                                Selectedmode = AppResources.Off;
                                ShowTimeText = TimerMode;
                                BackgroundColors = Constants.OffModeImage;
                                PowerButton = Constants.POWER_OFF_IMAGE;
                                SwingConfigViewModel.IsSwingConfigVisible = false;
                            });
                            // The flag is cleared after use, so a later off status without a clean
                            // cycle is not shown as the end of one.
                            Constants.Triggered = false;
                        }
                    }
                    else
                    {
                        // A self-clean field that reads off ends the clean display that SelfClean
                        // would otherwise show.
                        _isSelfCleaning = false;
                    }
                }
            }
            catch (Exception ex)
            {
                Helper.Utility.HandleExceptionWithoutAlert(ex);
            }
        }
        /// <summary>
        /// Starts a relative timer. The current UTC hour and minute are sent with the offset, and
        /// LocalTimer is used only for the time shown on the button. For example, UTC 14:05 with a
        /// 1.5 h pick sends hours 01, minutes 1E, and UTC hours 0E, minutes 05.
        /// </summary>
        protected void startTimerCmdToACAsync()
        {
            try
            {
                // A start without a picked option shows a toast instead of sending.
                if (TimerSelectedItemListView != null)
                {
                    // The network is checked before the popup closes, so an offline tap leaves the
                    // popup open.
                    if (!Helper.Utility.IsNetworkAvilable())
                    {
                        Helper.Utility.ShowAlertMessageAysnc(AppResources.Alert, AppResources.DeviceisofflinePleasecheckinternetconnectivity);
                        return;
                    }
                    IsPopupLayoutVisible = false;
                    AcConfigurationLayoutInputTransparent = false;
                    // The UTC start hour and minute come from one reading, so the hour and minute
                    // always match.
                    UTCTimer = DateTime.UtcNow;
                    TimerHours = UTCTimer.Hour;
                    TimerMinutes = UTCTimer.Minute;
                    // DateTime.Now is already local, so this is the current local time plus the
                    // offset picked in the popup.
                    LocalTimer = DateTime.Now.ToLocalTime();
                    // Example: at local 21:40 a 2.5 h pick gives 00:10 on the next day, and the
                    // button shows "00:10".
                    LocalTimer = LocalTimer.AddHours(hoursToadd);
                    LocalTimer = LocalTimer.AddMinutes(minutesToadd);

                    // The selection is cleared, so the next start needs a new pick.
                    TimerSelectedItemListView = null;
                    var tzi = TimeZone.CurrentTimeZone;
                    var date = DateTime.Now;
                    var year = date.Year;
                    // Only the daylight-saving dates of the current year are read.
                    DaylightTime daylightTime = tzi.GetDaylightChanges(year);
                    // If a daylight-saving change falls between now and the timer's end, the shown
                    // end time is moved by the DST delta. For example, with a +1 h change at
                    // 02:00, a 1 h timer started at 01:30 shows 03:30 instead of 02:30.
                    if (DateTime.Now < daylightTime.Start && daylightTime.Start < LocalTimer)
                    {
                        LocalTimer = LocalTimer.AddHours(daylightTime.Delta.Hours);
                        LocalTimer = LocalTimer.AddMinutes(daylightTime.Delta.Minutes);
                    }
                    else if (DateTime.Now < daylightTime.End && daylightTime.End < LocalTimer)
                    {
                        LocalTimer = LocalTimer.AddHours(-daylightTime.Delta.Hours);
                        LocalTimer = LocalTimer.AddMinutes(-daylightTime.Delta.Minutes);
                    }
                    // The timer type depends on what the power button shows, not on the unit's
                    // reported state.
                    if (PowerButton == Constants.POWER_ON_IMAGE)
                    {
                        // The OFF timer label is "Off", a newline, then the local end time as
                        // HH:mm.
                        ShowTimeText = AppResources.Off + "\n" + LocalTimer.ToString("HH:mm");
                        TimerFromMobile = true;
                        // Timer type 1 is sent when the unit is on, meaning an OFF timer. Type 3
                        // is sent when it is off, meaning an ON timer. Both are two hex digits, so
                        // the case of "x2" and "X2" makes no difference here.
                        AcConfiguration.TimerStatus.CurrentValue.TimerType = 1.ToString("x2");
                    }
                    else if (PowerButton == Constants.POWER_OFF_IMAGE)
                    {
                        ShowTimeText = AppResources.On + "\n" + LocalTimer.ToString("HH:mm");
                        ShowTimeText = ShowTimeText.Replace("\n", Environment.NewLine);
                        // Only the backing field is written, so bound views are not told of this
                        // change.
                        _listviewInputTransparent = true;
                        TimerFromMobile = true;
                        // This flag makes UpdateOperationSettingUI keep the power button off until
                        // the ON timer fires.
                        _isTimerOnModeSet = true;
                        AcConfiguration.TimerStatus.CurrentValue.TimerType = 3.ToString("X2");
                        // An ON timer shows the background of the mode that will start. That mode
                        // is the one whose button shows the selected image.
                        if (Automodebutton.Equals(Constants.Automodebutton))
                        {
                            BackgroundColors = Constants.AutomodeImage;
                            Selectedmode = AppResources.Auto;
                        }
                        else if (ColdmodeButton.Equals(Constants.ColdmodeButton))
                        {
                            BackgroundColors = Constants.ColdmodeImage;
                            Selectedmode = AppResources.Cool;
                        }
                        else if (Drymodebutton.Equals(Constants.Drymodebutton))
                        {
                            BackgroundColors = Constants.DrymodeImage;
                            Selectedmode = AppResources.Dry;
                        }
                        else if (HotmodeButton.Equals(Constants.HotmodeButton))
                        {
                            BackgroundColors = Constants.HeatmodeImage;
                            Selectedmode = AppResources.Heat;
                        }
                        else if (FanmodeButton.Equals(Constants.FanmodeButton))
                        {
                            BackgroundColors = Constants.FanmodeImage;
                            Selectedmode = AppResources.Fan;
                        }

                    }

                    // Hours and minutes are sent as two hex digits. For example, 10 h gives "0A"
                    // and 30 min gives "1E".
                    AcConfiguration.TimerStatus.CurrentValue.RelativeHours = hoursToadd.ToString("X2");
                    AcConfiguration.TimerStatus.CurrentValue.RelativeMins = minutesToadd.ToString("X2");
                    // The UTC start time goes out as two hex digits. For example, hour 14 gives
                    // "0E".
                    AcConfiguration.TimerStatus.CurrentValue.UtcHours = TimerHours.ToString("X2");
                    AcConfiguration.TimerStatus.CurrentValue.UtcMins = TimerMinutes.ToString("X2");
                    AcConfiguration.TimerStatus.IsModified = true;
                    // Sends the configuration with the new timer part.
                    RestartSendCommand();
                }
                else
                {
                    UserDialogs.Instance.Toast(AppResources.PleaseSelectTime, TimeSpan.FromSeconds(3));
                }
            }
            catch (Exception ex)
            {
                Helper.Utility.HandleExceptionWithoutAlert(ex);
            }
        }
        /// <summary>
        /// Closes the timer popup without sending. The last picked offset stays in hoursToadd and
        /// minutesToadd until the next pick or clear.
        /// </summary>
        protected void CancelTimerPopUp()
        {
            try
            {
                IsPopupLayoutVisible = false;
                AcConfigurationLayoutInputTransparent = false;
                TimerSelectedItemListView = null;
                _listviewInputTransparent = false;
            }
            catch (Exception ex)
            {
                Helper.Utility.HandleExceptionWithoutAlert(ex);
            }
        }
        /// <summary>
        /// Opens the Wi-Fi adapter page for the loaded unit. An empty toolbar icon marks group or
        /// all mode, where the menu does nothing.
        /// </summary>
        protected async Task WifiAdapterMenuClick()
        {
            if (string.IsNullOrEmpty(WifiAdapterToolbarIcon))
            {
                return;
            }
            try
            {
                if (!Helper.Utility.IsNetworkAvilable())
                {
                    Helper.Utility.ShowAlertMessageAysnc(AppResources.Alert, AppResources.DeviceisofflinePleasecheckinternetconnectivity);
                    return;
                }

                // Without loaded state there is no unit data to pass to the page, so only an alert
                // is shown.
                if (CurrentAcStateData != null)
                {
                    await NavigateToWifiAdapterSettingPage(CurrentAcStateData);
                }
                else
                {
                    await UserDialogs.Instance.AlertAsync(AppResources.AcOffline);
                }
            }
            catch (Exception ex)
            {
                Helper.Utility.HandleExceptionWithoutAlert(ex);
            }
        }

        /// <summary>
        /// Sends the LED setting chosen on the Wi-Fi adapter page, as a two-digit decimal.
        /// </summary>
        protected void SendLedCommnad(int ledData)
        {
            AcConfiguration.LedStatus.CurrentValue = ledData.ToString("00");
            AcConfiguration.LedStatus.IsModified = true;
            RestartSendCommand();
        }
        /// <summary>
        /// The LED subscription is removed and added again, so repeated visits do not stack
        /// handlers and send the command more than once.
        /// </summary>
        protected async Task NavigateToWifiAdapterSettingPage(CurrentACstateResponse currentACstate)
        {
            MessagingCenter.Unsubscribe<object, int>(this, Constants.REQUEST_LED_SEND_MESSAGE);
            MessagingCenter.Subscribe<object, int>(this, Constants.REQUEST_LED_SEND_MESSAGE, (arg1, arg2) =>
            {
                SendLedCommnad(arg2);
            });
            // The page receives the whole state response under the Constants.ACData key.
            NavigationParameters navParam = new NavigationParameters();
            navParam.Add(Constants.ACData, currentACstate);
            // The LED subscription made above stays after this navigation, so a choice on that
            // page comes back through SendLedCommnad.
            await _navigationService.NavigateAsync(PageNames.WifiAdapterSettingPage, navParam);
        }

        /// <summary>
        /// Merges one pushed status into the screen. Each part is applied only when it differs from
        /// AcConfiguration, and the state methods get their remote flag so nothing is sent back.
        /// Order: power, mode, swing, power selection, Pure, fan, merit, set temperature,
        /// scheduler, timer, self-clean, then room temperatures.
        /// </summary>
        protected async Task CompareCurrentStateAgainstLatest()
        {
            try
            {
                // Nothing was stored yet, so there is nothing to compare.
                if (TempMqttFCUToACModel == null)
                {
                    return;
                }
                Enum.TryParse(AcConfiguration.Power.CurrentValue, out Constants.PowerState AcPowerState);

                // OperationStatusFired is a shared flag. It is cleared before the await so that
                // one push applies the power state only once.
                if (Constants.OperationStatusFired)
                {
                    Constants.OperationStatusFired = false;
                    await PowerButtonStatusFromRemote();
                }

                if (AcConfiguration.Mode.CurrentValue != null)
                {
                    // Modes are compared by enum name, so a push with the current mode skips the
                    // redraw of mode, background and merit icons.
                    if (TempMqttFCUToACModel.mode.ToString() != AcConfiguration.Mode.CurrentValue.ToString())
                    {
                        // The case labels are the mode name constants. A mode name not listed
                        // leaves the screen as it is.
                        switch (TempMqttFCUToACModel.mode.ToString())
                        {
                            case Constants.Heat:
                                {

                                    bool is8c = false;
                                    // The last digit of the merit code with a leading "0" is the A
                                    // part. Comparing that part to the 8°C code tells whether the
                                    // heat update should keep 8°C mode.
                                    if (("0" + TempMqttFCUToACModel.SelectedMeritFeature.Substring(TempMqttFCUToACModel.SelectedMeritFeature.Length - 1)).Equals(Constants.MeritFeature8cON))
                                    {
                                        is8c = true;
                                    }
                                    // Heat passes the 8°C flag on, so UpdateUI can keep the 8°C
                                    // range instead of resetting it.
                                    HotModeState(isFromRemote: true, is8c);
                                    break;
                                }
                            case Constants.Cool:
                                ColdModeState(true);
                                break;
                            case Constants.Dry:
                                DryModeState(true);
                                break;
                            case Constants.Auto:
                                AutoModeState(true);
                                break;
                            case Constants.Fan:
                                FanModeState(true);
                                break;
                        }
                    }
                }
                // The enum value becomes its number, which is compared below with the stored swing
                // string.
                var swingSelection = (int)TempMqttFCUToACModel.airSwing;
                // Unless the unit is the Melvirix model with fixed louver positions supported,
                // swing codes 41, 42 and 43 are treated as the single swing state 41. That is the
                // only one these units show.
                if ((CurrentAcStateData?.CurrentAcInfo?.Model != null && CurrentAcStateData.CurrentAcInfo.Model != Constants.ModelMelvirix)
                  || (CurrentAcStateData?.CurrentAcInfo?.Model != null && CurrentAcStateData.CurrentAcInfo.Model == Constants.ModelMelvirix
                  && lorsaviaVersion != null && !lorsaviaVersion.IsLouverFixedPosSupported))
                {
                    // Example: a push of 43 on a non-Melvirix unit becomes 41. If the stored value
                    // is already "41", nothing changes.
                    if (swingSelection == 43
                        || swingSelection == 42
                        || swingSelection == 41)
                        swingSelection = 41;
                }
                // A swing value of 0 in the push means no swing data, so the local value is kept.
                if (swingSelection != 0 && swingSelection.ToString() != AcConfiguration.Swing.CurrentValue)
                {
                    AcConfiguration.Swing.CurrentValue = swingSelection.ToString();
                    // The remote flag makes SwingCommandStatus only redraw the icon.
                    SwingCommandStatus(true);
                }
                // An empty pushed power selection counts as no data and leaves the local value
                // unchanged.
                if (!string.IsNullOrEmpty(TempMqttFCUToACModel.PowerSelection) && TempMqttFCUToACModel.PowerSelection != AcConfiguration.PowerSelection.CurrentValue)
                {
                    AcConfiguration.PowerSelection.CurrentValue = TempMqttFCUToACModel.PowerSelection;
                    // The new value is stored before the call, because PowerSelectionStatus reads
                    // it from AcConfiguration.
                    PowerSelectionStatus(true);
                }

                // Pure follows the same rule: an empty value is ignored, and a new value is stored
                // before the icon is set.
                if (!string.IsNullOrEmpty(TempMqttFCUToACModel.useAirPueIon) && TempMqttFCUToACModel.useAirPueIon != AcConfiguration.Pure.CurrentValue)
                {
                    AcConfiguration.Pure.CurrentValue = TempMqttFCUToACModel.useAirPueIon;
                    PureStateHandler(true);
                }

                // Fan modes are compared by enum name with the stored text.
                if (TempMqttFCUToACModel.airFlow.ToString() != AcConfiguration.AcFanModeData.CurrentValue)
                {
                    // Auto is applied in every mode, because Dry allows only auto.
                    if (TempMqttFCUToACModel.airFlow.ToString() == AcFanMode.Auto.ToString())
                    {
                        AutoFanSpeedState(true);
                    }
                    else if (TempMqttFCUToACModel.airFlow.ToString() == AcFanMode.Quite.ToString())
                    {
                        // In Dry mode, fan speed and quiet pushes are not applied, because those
                        // controls are unsupported there.
                        if (!AcConfiguration.Mode.CurrentValue.Equals(AcMode.Dry.ToString()))
                        {
                            QuietFanSpeedStatus(true);
                        }
                    }
                    else if (TempMqttFCUToACModel.airFlow.ToString() != AcFanMode.Invalid.ToString())
                    {
                        if (!AcConfiguration.Mode.CurrentValue.Equals(AcMode.Dry.ToString()))
                        {
                            // The pushed speed is passed on, so FanSpeedStatus can find the
                            // matching icon by value.
                            FanSpeedStatus(true, TempMqttFCUToACModel.airFlow);
                        }
                    }
                }

                // Merit updates need a known local value on both sides. The unused marker is never
                // applied.
                if (!string.IsNullOrEmpty(TempMqttFCUToACModel.SelectedMeritFeature)
                    && !string.IsNullOrEmpty(AcConfiguration.SelectedMeritFeature.CurrentValue))
                {
                    if (TempMqttFCUToACModel.SelectedMeritFeature != Constants.MeritFeatureUnused && TempMqttFCUToACModel.SelectedMeritFeature != AcConfiguration.SelectedMeritFeature.CurrentValue)
                    {
                        // The merit code from the push replaces the local one. The false flag
                        // makes the fireplace icon cycle rather than be set directly.
                        ApplyMeritFeatureChanges(TempMqttFCUToACModel.SelectedMeritFeature, isCallFromBindApi: false);
                    }
                }
                // The set temperature is applied after the mode and merit, because
                // OnReceiveUpdateTemperture reads the current mode and the 8°C flag.
                if (TempMqttFCUToACModel.Temperature != null)
                {
                    OnReceiveUpdateTemperture(TempMqttFCUToACModel.Temperature);
                }
                if (!string.IsNullOrEmpty(TempMqttFCUToACModel?.SchedulerStatus))
                {
                    // The scheduler icon follows any non-empty pushed status, including values it
                    // does not know, which hide the icon.
                    SetSchedulerOnOffIcon(TempMqttFCUToACModel?.SchedulerStatus);
                }
                // The timer and self-clean flags are set outside this class. They are cleared
                // after use so one push is handled once.
                if (Constants.timerFired)
                {
                    Timer();
                    Constants.timerFired = false;
                }

                if (Constants.selfcleanFired)
                {
                    SelfClean();
                    Constants.selfcleanFired = false;
                }
                // Room temperatures come from shared Constants values, so they are redrawn on
                // every push.
                IndoorAndOutdoorTemperature();
            }
            catch (Exception ex)
            {
                Helper.Utility.HandleExceptionWithoutAlert(ex);
            }
        }
        /// <summary>
        /// Returns the A half of a two-character merit code, keeping the last character. For
        /// example, "35" gives "05". Empty input gives the unused marker.
        /// </summary>
        protected string GetMeritA(string meritFeatures)
        {
            if (string.IsNullOrEmpty(meritFeatures))
            {
                // An empty code counts as unused, which never matches any merit constant.
                return Constants.MeritFeatureUnused;
            }
            return "0" + meritFeatures.Substring(meritFeatures.Length - 1);
        }
        /// <summary>
        /// Returns the B half, keeping the first character. For example, "35" gives "30". Empty
        /// input gives the unused marker.
        /// </summary>
        protected string GetMeritB(string meritFeatures)
        {
            if (string.IsNullOrEmpty(meritFeatures))
            {
                return Constants.MeritFeatureUnused;
            }
            return meritFeatures.Substring(0, 1) + "0";
        }
        /// <summary>
        /// Puts a one-half code into the current merit value and keeps the other half from
        /// AcConfiguration. With current "35", "02" gives "32" and "40" gives "45". "00", the floor
        /// code, and an empty current value come back unchanged.
        /// </summary>
        protected string CombineMeritAandB(string merit)
        {
            // With no current value there is nothing to merge, so the code is used as given.
            if (string.Equals(merit, "00") || string.IsNullOrEmpty(AcConfiguration.SelectedMeritFeature.CurrentValue))
            {
                return merit;
            }
            else if (string.Equals(merit.Substring(0, 1), "0"))
            {
                // The floor code replaces the whole value, so any fireplace setting in the B half
                // is dropped.
                if (merit.Equals(Constants.MeritFeatureFloor))
                {
                    return merit;
                }
                else
                {
                    return AcConfiguration.SelectedMeritFeature.CurrentValue.Substring(0, 1) + merit.Substring(merit.Length - 1);
                }
            }
            else if (string.Equals(merit.Substring(merit.Length - 1), "0"))
            {
                // For fireplace codes the A half is kept, except when the current A digit is 6. In
                // that case the fireplace code replaces the whole value.
                if (merit.Equals(Constants.MeritFeatureFirePlaceA)
                    || merit.Equals(Constants.MeritFeatureFirePlaceB))
                {
                    if (string.Equals(
                        AcConfiguration.SelectedMeritFeature.CurrentValue
                        .Substring(AcConfiguration.SelectedMeritFeature.CurrentValue.Length - 1)
                        , "6"))
                    {
                        return merit;
                    }
                    else
                    {
                        var result = merit.Substring(0, 1) + AcConfiguration.SelectedMeritFeature.CurrentValue
                       .Substring(AcConfiguration.SelectedMeritFeature.CurrentValue.Length - 1);
                        return result;
                    }
                }
                else
                {
                    // Example: current "35" with "40" gives "45", so the A digit 5 is kept.
                    return merit.Substring(0, 1) + AcConfiguration.SelectedMeritFeature.CurrentValue.Substring(AcConfiguration.SelectedMeritFeature.CurrentValue.Length - 1);
                }
            }
            else
            {
                // A code with non-zero digits on both sides is already complete and replaces the
                // current value.
                return merit;
            }
        }
        /// <summary>
        /// Applies a merit code from the unit or the server to the icons. previousMerit is read
        /// before the overwrite so that leaving 8°C can be detected. Only the mode-matching setters
        /// run, and isCallFromBindApi sets the fireplace icon directly instead of cycling it.
        /// </summary>
        protected void ApplyMeritFeatureChanges(string MeritFeatures, bool isCallFromBindApi = false)
        {
            string previousMerit = AcConfiguration.SelectedMeritFeature.CurrentValue;
            // The new code is stored before the empty check, so an empty push also empties the
            // stored merit.
            AcConfiguration.SelectedMeritFeature.CurrentValue = MeritFeatures;
            if (string.IsNullOrEmpty(MeritFeatures))
            {
                return;
            }
            // The 8°C flag is cleared first. Only the 8°C path of a later setter sets it again.
            Constants._is8cMeritSelected = false;
            // The all-off code restores the default temperature display and turns every merit icon
            // off, with no further merging.
            if (MeritFeatures == Constants.MeritFeatureOff)
            {
                GetDefaultTemperature();
                DisableAllMeritFeature();
                return;
            }
            // meritA drives the A-half setters below, and meritPreviousA is used only to detect
            // leaving 8°C.
            string meritA = GetMeritA(MeritFeatures);
            string meritPreviousA = GetMeritA(previousMerit);
            // Leaving 8°C puts the set temperature back to the default, because an 8°C-range value
            // is not valid outside that mode.
            if (!string.IsNullOrEmpty(meritPreviousA))
            {
                if (meritPreviousA.Equals(Constants.MeritFeature8cON))
                {
                    if (!meritA.Equals(Constants.MeritFeature8cON))
                    {
                        string setTemp = Constants.DefaultSetTemperatureInt.ToString();
                        OnReceiveUpdateTemperture(setTemp);
                    }
                }
            }
            // Each branch merges the code, then calls the setter without sending. EcoFunction
            // flips the icon from its current opacity, so an icon that is off is turned on.
            if (meritA.Equals(Constants.MeritFeatureECO))
            {
                AcConfiguration.SelectedMeritFeature.CurrentValue = CombineMeritAandB(Constants.MeritFeatureECO);
                EcoFunction(false);
            }
            else if (meritA.Equals(Constants.MeritFeatureHip))
            {
                AcConfiguration.SelectedMeritFeature.CurrentValue = CombineMeritAandB(Constants.MeritFeatureHip);
                HipowerFunction(false);
            }
            else if (meritA.Equals(Constants.MeritFeatureSlient) || MeritFeatures.Equals("0a"))
            {
                if (meritA.Equals(Constants.MeritFeatureSlient))
                {
                    AcConfiguration.SelectedMeritFeature.CurrentValue = CombineMeritAandB(Constants.MeritFeatureSlient);
                }
                else
                {
                    AcConfiguration.SelectedMeritFeature.CurrentValue = CombineMeritAandB("0a");
                }
                SilentFunction(isUICall: false);
            }
            else if (meritA.Equals(Constants.MeritFeature8cON))
            {
                AcConfiguration.SelectedMeritFeature.CurrentValue = CombineMeritAandB(Constants.MeritFeature8cON);
                // 8°C is shown only in Heat. In other modes the code is stored but the icon stays
                // as it is.
                if (AcConfiguration.Mode.CurrentValue.Equals(AcMode.Heat.ToString()))
                {
                    EightDegreeFunction(false);
                }
            }
            else if (meritA.Equals(Constants.MeritFeatureFloor))
            {
                AcConfiguration.SelectedMeritFeature.CurrentValue = CombineMeritAandB(Constants.MeritFeatureFloor);
                // Floor is also Heat-only, for the same reason.
                if (AcConfiguration.Mode.CurrentValue.Equals(AcMode.Heat.ToString()))
                {
                    FloorFunction(isUIcall: false);
                }
            }
            // The B half is read from the incoming code, not the merged one, so the fireplace
            // level always follows the push.
            string meritB = GetMeritB(MeritFeatures);
            if (meritB.Equals(Constants.MeritFeatureFirePlaceA) || meritB.Equals(Constants.MeritFeatureFirePlaceB))
            {
                if (isCallFromBindApi)
                {
                    // From a load, the icon and opacity are set directly to match level A or B.
                    if (meritB.Equals(Constants.MeritFeatureFirePlaceA))
                    {
                        AcConfiguration.SelectedMeritFeature.CurrentValue = CombineMeritAandB(Constants.MeritFeatureFirePlaceA);
                        FirePlaceIcon = "func_icon_fire_1.png";
                        FirePlaceOpaciy = Constants.Disabled;
                    }
                    else if (meritB.Equals(Constants.MeritFeatureFirePlaceB))
                    {
                        AcConfiguration.SelectedMeritFeature.CurrentValue = CombineMeritAandB(Constants.MeritFeatureFirePlaceB);
                        FirePlaceIcon = "func_icon_fire_1.png";
                        FirePlaceOpaciy = Constants.Enabled;
                    }
                    else
                    {
                        AcConfiguration.SelectedMeritFeature.CurrentValue = Constants.MeritFeatureOff;
                    }
                }
                else if (meritB.Equals(Constants.MeritFeatureFirePlaceA))
                {
                    // From a push, only the code is merged, and FirePlaceFunction below advances
                    // the icon by one step.
                    AcConfiguration.SelectedMeritFeature.CurrentValue = CombineMeritAandB(Constants.MeritFeatureFirePlaceA);
                }
                else if (meritB.Equals(Constants.MeritFeatureFirePlaceB))
                {
                    AcConfiguration.SelectedMeritFeature.CurrentValue = CombineMeritAandB(Constants.MeritFeatureFirePlaceB);
                }
                else
                {
                    AcConfiguration.SelectedMeritFeature.CurrentValue = Constants.MeritFeatureOff;
                }

                // Fireplace icons are changed only in Heat. Other modes keep the merged code
                // without showing it.
                if (AcConfiguration.Mode.CurrentValue.Equals(AcMode.Heat.ToString()))
                {
                    FirePlaceFunction(false);
                }
            }
        }
        /// <summary>
        /// Applies a pushed power state. The work is posted to the UI thread because the bound
        /// properties change the view. When on, the background follows the mode whose button is
        /// selected.
        /// </summary>
        protected async Task PowerButtonStatusFromRemote()
        {
            // Constants.AcPowerStatus is a shared flag written by PowerButtonStatus and set
            // outside this class for pushes.
            if (!Constants.AcPowerStatus)
            {
                // Task.Run only posts the work to the UI thread. The await ends once the post is
                // made, not when the properties change.
                await Task.Run(() =>
                {
                    Device.BeginInvokeOnMainThread(() =>
                    {
                        BackgroundColors = Constants.OffModeImage;
                        Selectedmode = AppResources.Off;
                        PowerButton = Constants.POWER_OFF_IMAGE;
                        // Both PowerState and the command value are set, so a later toggle in
                        // PowerbuttonHandler starts from the pushed state.
                        AcConfiguration.Power.PowerState = Constants.PowerState.Off;
                        AcConfiguration.Power.CurrentValue = Constants.Power_Off_Cmd;
                        TimerMode = AppResources.Timer;
                        TimerToShow = string.Empty;
                        IsScrollEnabled = false;
                        SwingConfigViewModel.IsSwingConfigVisible = false;
                    });
                });
            }
            else
            {
                await Task.Run(() =>
                {
                    Device.BeginInvokeOnMainThread(() =>
                    {
                        PowerButton = Constants.POWER_ON_IMAGE;
                        TimerMode = AppResources.Timer;
                        TimerToShow = string.Empty;
                        AcConfiguration.Power.PowerState = Constants.PowerState.On;
                        AcConfiguration.Power.CurrentValue = Constants.Power_On_Cmd;
                        // Scrolling is turned back on with power, in the same way
                        // PowerButtonStatus does it.
                        IsScrollEnabled = true;
                        if (Automodebutton.Equals(Constants.Automodebutton))
                        {
                            BackgroundColors = Constants.AutomodeImage;
                            Selectedmode = AppResources.Auto;
                        }
                        else if (ColdmodeButton.Equals(Constants.ColdmodeButton))
                        {
                            BackgroundColors = Constants.ColdmodeImage;
                            Selectedmode = AppResources.Cool;
                        }
                        else if (Drymodebutton.Equals(Constants.Drymodebutton))
                        {
                            BackgroundColors = Constants.DrymodeImage;
                            Selectedmode = AppResources.Dry;
                        }
                        else if (HotmodeButton.Equals(Constants.HotmodeButton))
                        {
                            BackgroundColors = Constants.HeatmodeImage;
                            Selectedmode = AppResources.Heat;
                        }
                        else if (FanmodeButton.Equals(Constants.FanmodeButton))
                        {
                            BackgroundColors = Constants.FanmodeImage;
                            Selectedmode = AppResources.Fan;
                        }
                    });
                });
            }
        }
        /// <summary>
        /// Shows the timer label after a timer push. An ON timer means the unit is off until it
        /// fires, so the power button shows off while the selected mode is kept.
        /// </summary>
        protected void Timer()
        {
            Device.BeginInvokeOnMainThread(() =>
            {
                // Example: TimerMode "On" with TimerToShow "07:30" gives the two-line label "On"
                // then "07:30". An empty TimerToShow gives just "On".
                if (TimerToShow != string.Empty)
                {
                    ShowTimeText = TimerMode + "\n" + TimerToShow;
                }
                else
                {
                    ShowTimeText = TimerMode;
                }
                // Only an ON timer changes power and background. An OFF timer only updates the
                // label.
                if (TimerMode == AppResources.On)
                {
                    PowerButton = Constants.POWER_OFF_IMAGE;
                    if (Automodebutton.Equals(Constants.Automodebutton))
                    {
                        BackgroundColors = Constants.AutomodeImage;
                        Selectedmode = AppResources.Auto;
                    }
                    else if (ColdmodeButton.Equals(Constants.ColdmodeButton))
                    {
                        BackgroundColors = Constants.ColdmodeImage;
                        Selectedmode = AppResources.Cool;
                    }
                    else if (Drymodebutton.Equals(Constants.Drymodebutton))
                    {
                        BackgroundColors = Constants.DrymodeImage;
                        Selectedmode = AppResources.Dry;
                    }
                    else if (HotmodeButton.Equals(Constants.HotmodeButton))
                    {
                        BackgroundColors = Constants.HeatmodeImage;
                        Selectedmode = AppResources.Heat;
                    }
                    else if (FanmodeButton.Equals(Constants.FanmodeButton))
                    {
                        BackgroundColors = Constants.FanmodeImage;
                        Selectedmode = AppResources.Fan;
                    }

                }
            });
        }
        /// <summary>
        /// Shows the self-clean state when _isSelfCleaning is set. During cleaning the unit counts
        /// as off.
        /// </summary>
        protected void SelfClean()
        {
            Device.BeginInvokeOnMainThread(() =>
            {
                // Without the flag, the post does nothing.
                if (_isSelfCleaning)
                {
                    Selectedmode = AppResources.Clean;
                    PowerButton = Constants.POWER_OFF_IMAGE;
                    AcConfiguration.Power.PowerState = Constants.PowerState.Off;
                    AcConfiguration.Power.CurrentValue = Constants.Power_Off_Cmd;
                    BackgroundColors = Constants.OffModeImage;
                    ShowTimeText = AppResources.Timer;
                    TimerToShow = string.Empty;
                    SwingConfigViewModel.IsSwingConfigVisible = false;
                }
            });
        }
        /// <summary>
        /// Applies a pushed set temperature. Fan mode and an invalid mode have no set point and are
        /// skipped.
        /// </summary>
        protected void OnReceiveUpdateTemperture(string temperature)
        {
            // An empty value means no set point in the push, so nothing changes.
            if (!string.IsNullOrEmpty(temperature))
            {
                if (AcConfiguration.Mode.CurrentValue != SmartAC.Helper.AcMode.Fan.ToString()
                    && AcConfiguration.Mode.CurrentValue != Constants.Invalid)
                {
                    // Both the temperature map and the mode list must be filled, which happens
                    // only after a successful load.
                    if (AcConfiguration.Temparature != null && ModeValues.Count() > 0 && ModeValues != null)
                    {
                        // The heat path runs only when the value differs from the stored heat set
                        // point. Other modes use the loop further down.
                        if (AcConfiguration.Mode.CurrentValue == AcMode.Heat.ToString() && AcConfiguration.Temparature[AcMode.Heat].CurrentValue.ToString() != temperature)
                        {
                            // int.Parse throws on text that is not a number, which ends this
                            // update.
                            int setTemp = int.Parse(temperature);
                            // While 8°C is active, values above 16 come offset by Plus16, so they
                            // are brought back to the 8°C scale and clamped at the admin minimum.
                            if (setTemp > 16 && Constants._is8cMeritSelected)
                            {
                                setTemp -= Constants.Plus16;
                                if (setTemp < Constants.DefaultMinTemperatureAdmin)
                                {
                                    setTemp = Constants.DefaultMinTemperatureAdmin;
                                }
                            }
                            // The heat entry is written before the 8°C decision, so the handlers
                            // below read the new value.
                            AcConfiguration.Temparature[AcMode.Heat].CurrentValue = setTemp;

                            // Melvirix units with 8°C support choose 8°C from the set point alone,
                            // through AutoEightDegreeBySetTemp, without sending.
                            if (CurrentAcStateData.CurrentAcInfo.Model == Constants.ModelMelvirix
                                && (lorsaviaVersion?.Is8CSupported ?? false))
                            {
                                AutoEightDegreeBySetTemp(setTemp, false);
                            }
                            else
                            {
                                // A heat set point below the 8°C threshold turns on the 8°C merit
                                // and clears any other merit that is on, because only one merit is
                                // shown at a time.
                                if (setTemp < Constants.DefaultLorsaviaTemperatureTo8CSupport
                                    && (lorsaviaVersion?.Is8CSupported ?? false) && AcConfiguration.operationSettingsLookUpModel.Save == Constants.Supported)
                                {
                                    if (EcoIconOpacity.Equals(Constants.Enabled)
                                        || SilentOpacity.Equals(Constants.Enabled)
                                        || HiPowerIconOpacity.Equals(Constants.Enabled)
                                        || FloorIconOpacity.Equals(Constants.Enabled)
                                        || FirePlaceOpaciy.Equals(Constants.Enabled))
                                    {
                                        DisableAllMeritFeature();
                                        AcConfiguration.SelectedMeritFeature.CurrentValue = Constants.MeritFeatureOff;
                                    }

                                    AcConfiguration.SelectedMeritFeature.CurrentValue = CombineMeritAandB(Constants.MeritFeature8cON);
                                    EightDegreeIconOpacity = Constants.Enabled;
                                    Constants._is8cMeritSelected = true;
                                    // The 8°C scale is kept with the Plus16 offset, in the same
                                    // way EightDegreeFunction stores it.
                                    AcConfiguration.EightDegreeTemperature = setTemp + Constants.Plus16;
                                }
                                else if (AcConfiguration.operationSettingsLookUpModel.Save == Constants.Supported)
                                {
                                    EightDegreeIconOpacity = Constants.Disabled;
                                    Constants._is8cMeritSelected = false;
                                    AcConfiguration.EightDegreeTemperature = setTemp;
                                }
                                else
                                {
                                    // Without Save support for this mode, the 8°C icon is shown as
                                    // not supported.
                                    EightDegreeIconOpacity = Constants.NotSupported;
                                }

                                AcConfiguration.Temparature[AcMode.Heat].CurrentValue = setTemp;

                                // The picker range follows the model and the 8°C state that were
                                // just set.
                                SetTempRangeUIByModelAndLorsavia(setTemp.ToString());
                            }
                        }
                        else
                        {
                            // For non-heat modes, only the entry named after the current mode is
                            // updated.
                            foreach (KeyValuePair<AcMode, Temperature> keyObjPair in AcConfiguration.Temparature)
                            {
                                if (keyObjPair.Key.ToString() == AcConfiguration.Mode.CurrentValue)
                                {
                                    if (keyObjPair.Value.CurrentValue.ToString() != temperature)
                                    {
                                        // The value written comes from the latest push's
                                        // Temperature field, not from the parameter.
                                        keyObjPair.Value.CurrentValue = Convert.ToInt32(TempMqttFCUToACModel.Temperature);
                                        // The view is sent the new set point through the
                                        // MESSAGE_RECEIVED message.
                                        MessagingCenter.Send<ACOperationSettingsPageViewModel, string>(this, Constants.MESSAGE_RECEIVED, keyObjPair.Value.CurrentValue.ToString());
                                        break;
                                    }
                                }
                            }
                        }
                        // The mode list keeps the temperature shown for each mode, so it is
                        // updated too.
                        foreach (var modeRecord in ModeValues)
                        {
                            if (modeRecord.Mode.ToString() == AcConfiguration.Mode.CurrentValue)
                            {
                                // The mode record keeps the parameter text as given, without the
                                // 8°C offset change made above.
                                modeRecord.Temp = temperature;
                                break;
                            }
                        }
                    }
                }
            }
        }
        /// <summary>
        /// Applies a set-temperature change from the temperature control and sends it. It acts only
        /// while the unit is on, and only for the first entry of the current mode.
        /// </summary>
        protected void UpdateModeTemperature(TemperatureNotification temperatureInfo)
        {
            // Set-point changes are ignored while the unit is off.
            if (PowerButton.Equals(Constants.POWER_ON_IMAGE))
            {
                foreach (var modeRecord in ModeValues)
                {
                    if (modeRecord.Mode.ToString() == AcConfiguration.Mode.CurrentValue)
                    {
                        // Without a temperature map there is nothing to update, and the loop
                        // stops.
                        if (AcConfiguration.Temparature == null)
                        {
                            break;
                        }
                        // The mode name is turned back into an enum to index the map. A name that
                        // fails to parse gives the enum's default value.
                        Enum.TryParse(AcConfiguration.Mode.CurrentValue, out Helper.AcMode mode);
                        var temperature = AcConfiguration.Temparature[mode];
                        // The edit is marked before the value changes, so the send includes it.
                        temperature.IsModified = true;
                        temperature.CurrentValue = temperatureInfo.Temperature;

                        if (modeRecord.Mode.ToString() == AcMode.Heat.ToString() && CurrentAcStateData.CurrentAcInfo.Model == Constants.ModelMelvirix)
                        {
                            if (lorsaviaVersion?.Is8CSupported ?? false)
                            {
                                // AutoEightDegreeBySetTemp sends by itself for UI calls, so this
                                // method returns at once.
                                AutoEightDegreeBySetTemp(temperatureInfo.Temperature, true);
                                return;
                            }
                        }

                        // When 8°C is supported, a set point below 17 turns on 8°C. Other merits
                        // that are on are switched off first.
                        if (temperatureInfo.Temperature < 17
                            && (lorsaviaVersion?.Is8CSupported ?? false) && AcConfiguration.operationSettingsLookUpModel.Save == Constants.Supported)
                        {
                            if (EcoIconOpacity.Equals(Constants.Enabled)
                                || SilentOpacity.Equals(Constants.Enabled)
                                || HiPowerIconOpacity.Equals(Constants.Enabled)
                                || FloorIconOpacity.Equals(Constants.Enabled)
                                || FirePlaceOpaciy.Equals(Constants.Enabled))
                            {
                                DisableAllMeritFeature();
                                AcConfiguration.SelectedMeritFeature.CurrentValue = Constants.MeritFeatureOff;
                            }

                            AcConfiguration.SelectedMeritFeature.CurrentValue = CombineMeritAandB(Constants.MeritFeature8cON);
                            EightDegreeIconOpacity = Constants.Enabled;
                            Constants._is8cMeritSelected = true;
                            // The 8°C scale is stored with the Plus16 offset.
                            AcConfiguration.EightDegreeTemperature = temperatureInfo.Temperature + Constants.Plus16;
                        }
                        else if (AcConfiguration.operationSettingsLookUpModel.Save == Constants.Supported)
                        {
                            EightDegreeIconOpacity = Constants.Disabled;
                            Constants._is8cMeritSelected = false;
                            AcConfiguration.EightDegreeTemperature = temperatureInfo.Temperature;
                        }
                        else
                        {
                            EightDegreeIconOpacity = Constants.NotSupported;
                        }

                        // The picker range is refreshed with the new value.
                        SetTempRangeUIByModelAndLorsavia(temperature.CurrentValue.ToString());

                        // The mode record keeps the shown temperature for this mode.
                        modeRecord.Temp = temperatureInfo.Temperature.ToString();
                        // Sends the new set point. The method returns, so at most one mode record
                        // is handled.
                        RestartSendCommand();
                        return;
                    }
                }
            }

        }

        /// <summary>
        /// A merit tap works only while the unit is on. It clears the 8°C flag before the merit
        /// handler decides again.
        /// </summary>
        protected void MeritFeaturesClicked(string feature)
        {
            try
            {
                // A null or off power image ignores the tap.
                if (PowerButton != null && PowerButton.Equals(Constants.POWER_ON_IMAGE))
                {
                    SwingOpacity = Constants.Enabled;
                    Constants._is8cMeritSelected = false;
                    // The string key becomes an enum value. The true flag marks a user tap, which
                    // allows toasts and sending.
                    HanldeMeritFeature(GetMeritFeature(feature), true);
                }
            }
            catch (Exception ex)
            {
                Helper.Utility.HandleExceptionWithoutAlert(ex);
            }
        }
        /// <summary>
        /// Maps a view key to a MeritFeature value. Unknown keys give None, which matches no branch
        /// in HanldeMeritFeature.
        /// </summary>
        protected SmartAC.Models.ACServices.MeritFeature GetMeritFeature(string feature)
        {
            var merit = MeritFeature.None;
            switch (feature)
            {
                case Constants.MeritFeatures.Eco:
                    merit = SmartAC.Models.ACServices.MeritFeature.Eco;
                    break;
                case Constants.MeritFeatures.EightC:
                    merit = SmartAC.Models.ACServices.MeritFeature.EightC;
                    break;
                case Constants.MeritFeatures.Fire:
                    merit = SmartAC.Models.ACServices.MeritFeature.FirePlace;
                    break;
                case Constants.MeritFeatures.Floor:
                    merit = SmartAC.Models.ACServices.MeritFeature.Floor;
                    break;
                case Constants.MeritFeatures.HighPower:
                    merit = SmartAC.Models.ACServices.MeritFeature.HighPower;
                    break;
                case Constants.MeritFeatures.Silent:
                    merit = SmartAC.Models.ACServices.MeritFeature.Silent;
                    break;
            }
            return merit;
        }
        /// <summary>
        /// Checks model and Lorsavia support before toggling a merit. A not-supported toast is shown
        /// only for UI taps whose icon is not already greyed out as unsupported.
        /// </summary>
        protected void HanldeMeritFeature(MeritFeature selectedMerit, bool isCallFromUI = false)
        {
            // The Mirai model supports no merit here, so every request stops.
            if (CurrentAcStateData.CurrentAcInfo.Model == Constants.ModelMirai)
            {
                // A toast is shown only for taps. An icon already marked as not supported explains
                // itself.
                if (((GetOpacity(selectedMerit) != Constants.NotSupported) && isCallFromUI))
                {
                    UserDialogs.Instance.Toast(AppResources.ModelNotSupport_Error, TimeSpan.FromSeconds(3));
                }
                return;
            }
            // Merits that the Lorsavia version lists as unsupported stop in the same way.
            if (lorsaviaVersion.UnSupportedMeritFeatures.Contains(selectedMerit))
            {
                if (((GetOpacity(selectedMerit) != Constants.NotSupported) && isCallFromUI))
                {
                    UserDialogs.Instance.Toast(AppResources.ModelNotSupport_Error, TimeSpan.FromSeconds(3));
                }
                return;
            }

            if (selectedMerit == MeritFeature.Eco)
            {
                // Dry and Fan have no merits, so the icon is marked as not supported instead of
                // being toggled.
                if (AcConfiguration.Mode.CurrentValue == AcMode.Dry.ToString() || AcConfiguration.Mode.CurrentValue == AcMode.Fan.ToString())
                {
                    EcoIconOpacity = Constants.NotSupported;
                    return;
                }
                EcoFunction(isCallFromUI);
            }
            else if (selectedMerit == MeritFeature.HighPower)
            {
                if (AcConfiguration.Mode.CurrentValue == AcMode.Dry.ToString() || AcConfiguration.Mode.CurrentValue == AcMode.Fan.ToString())
                {
                    HiPowerIconOpacity = Constants.NotSupported;
                    return;
                }
                HipowerFunction(isCallFromUI);
            }
            else if (selectedMerit == MeritFeature.EightC)
            {
                if (AcConfiguration.Mode.CurrentValue == AcMode.Dry.ToString() || AcConfiguration.Mode.CurrentValue == AcMode.Fan.ToString())
                {
                    EightDegreeIconOpacity = Constants.NotSupported;
                    return;
                }
                // 8°C acts only in Heat. In Auto and Cool the tap does nothing.
                if (AcConfiguration.Mode.CurrentValue == AcMode.Heat.ToString())
                {
                    EightDegreeFunction(isCallFromUI);
                    return;
                }

            }
            else if (selectedMerit == MeritFeature.Floor)
            {
                if (AcConfiguration.Mode.CurrentValue == AcMode.Dry.ToString() || AcConfiguration.Mode.CurrentValue == AcMode.Fan.ToString())
                {
                    FloorIconOpacity = Constants.NotSupported;
                    return;
                }
                if (AcConfiguration.Mode.CurrentValue == AcMode.Heat.ToString())
                {
                    // Floor likewise acts only in Heat.
                    FloorFunction(isCallFromUI);
                }
            }
            else if (selectedMerit == MeritFeature.FirePlace)
            {
                if (AcConfiguration.Mode.CurrentValue == AcMode.Dry.ToString() || AcConfiguration.Mode.CurrentValue == AcMode.Fan.ToString())
                {
                    FirePlaceOpaciy = Constants.NotSupported;
                    return;
                }
                if (AcConfiguration.Mode.CurrentValue == AcMode.Heat.ToString())
                {
                    FirePlaceFunction(isCallFromUI);
                }
            }
            else if (selectedMerit == MeritFeature.Silent)
            {
                if (AcConfiguration.Mode.CurrentValue == AcMode.Dry.ToString() || AcConfiguration.Mode.CurrentValue == AcMode.Fan.ToString())
                {
                    SilentOpacity = Constants.NotSupported;
                    return;
                }
                SilentFunction(isCallFromUI);
            }
        }
        /// <summary>
        /// Returns the opacity of a merit's icon, which doubles as that merit's state. An unknown
        /// merit gives 0.
        /// </summary>
        protected double GetOpacity(MeritFeature selectedMerit)
        {
            // Starting value for merits without an icon, including None.
            double op = 0;
            switch (selectedMerit)
            {
                case MeritFeature.Eco:
                    op = EcoIconOpacity;
                    break;
                case MeritFeature.EightC:
                    op = EightDegreeIconOpacity;
                    break;
                case MeritFeature.FirePlace:
                    op = FirePlaceOpaciy;
                    break;
                case MeritFeature.Floor:
                    op = FloorIconOpacity;
                    break;
                case MeritFeature.HighPower:
                    op = HiPowerIconOpacity;
                    break;
                case MeritFeature.Pure:
                    op = PureIconOpacity;
                    break;
                case MeritFeature.Silent:
                    op = SilentOpacity;
                    break;
            }
            return op;
        }
        /// <summary>
        /// Greys out all merits for the Mirai model and marks the ones its current mode cannot use
        /// as not supported.
        /// </summary>
        protected void DisableforMirai()
        {
            HiPowerIconOpacity = Constants.Disabled;
            EcoIconOpacity = Constants.Disabled;
            SilentOpacity = Constants.Disabled;
            SilentIcon = "func_icon_silent_2.png";
            EightDegreeIconOpacity = Constants.Disabled;
            FirePlaceOpaciy = Constants.Disabled;
            FloorIconOpacity = Constants.Disabled;
            PureIconOpacity = Constants.Disabled;
            if (AcConfiguration.Mode.CurrentValue != null)
            {
                switch (AcConfiguration.Mode.CurrentValue)
                {
                    // Auto and Cool keep Eco, High Power and Silent dimmed but usable. Only the
                    // Heat-only merits become not supported.
                    case "Auto":
                    case "Cool":
                        {
                            EightDegreeIconOpacity = Constants.NotSupported;
                            FirePlaceOpaciy = Constants.NotSupported;
                            FloorIconOpacity = Constants.NotSupported;
                            break;
                        }
                    // Dry and Fan allow no merit, so every listed merit becomes not supported,
                    // except Pure, which stays only dimmed.
                    case "Dry":
                    case "Fan":
                        {
                            EightDegreeIconOpacity = Constants.NotSupported;
                            FirePlaceOpaciy = Constants.NotSupported;
                            FloorIconOpacity = Constants.NotSupported;
                            HiPowerIconOpacity = Constants.NotSupported;
                            EcoIconOpacity = Constants.NotSupported;
                            SilentOpacity = Constants.NotSupported;
                            break;
                        }
                }
            }
        }
        /// <summary>
        /// Turns all merit icons off for the current mode. For non-heat modes, heat-only merits
        /// become not supported, using the Mirai rules unless the model is Melvirix or Airy.
        /// </summary>
        protected void DisableAllMeritFeature()
        {
            // Auto, Heat and Cool reset Eco, High Power and Silent to off, and the silent icon to
            // its mild image. Dry and Fan leave those three as they are.
            if (AcConfiguration.Mode.CurrentValue.Equals(AcMode.Auto.ToString()) || AcConfiguration.Mode.CurrentValue.Equals(AcMode.Heat.ToString()) || AcConfiguration.Mode.CurrentValue.Equals(SmartAC.Helper.AcMode.Cool.ToString()))
            {
                HiPowerIconOpacity = Constants.Disabled;
                EcoIconOpacity = Constants.Disabled;
                SilentOpacity = Constants.Disabled;
                SilentIcon = "func_icon_silent_2.png";
            }
            if (AcConfiguration.Mode.CurrentValue != null)
            {
                // Heat resets its own merits to off, with the fireplace icon at level A and
                // dimmed.
                if (AcConfiguration.Mode.CurrentValue.Equals(AcMode.Heat.ToString()))
                {
                    EightDegreeIconOpacity = Constants.Disabled;
                    FirePlaceIcon = "func_icon_fire_1.png";
                    FirePlaceOpaciy = Constants.Disabled;
                    FloorIconOpacity = Constants.Disabled;
                }
                else
                {
                    // Melvirix and Airy only mark the Heat-only merits as not supported. Other
                    // models take the Mirai rules, which also dim the rest.
                    if (CurrentAcStateData.CurrentAcInfo.Model == Constants.ModelMelvirix ||
                        CurrentAcStateData.CurrentAcInfo.Model == Constants.ModelAiry)
                    {
                        MeritfeaturesNotSupported();
                    }
                    else
                    {
                        DisableforMirai();
                    }
                }
            }
            else
            {
                // Without a mode, the Heat-only merits are marked as not supported.
                MeritfeaturesNotSupported();
            }
        }
        /// <summary>
        /// Toggles Eco. Any other active merit is switched off first, because merits are exclusive.
        /// The command is sent only for UI calls.
        /// </summary>
        protected void EcoFunction(bool isUiCall)
        {
            // Eco is governed by the lookup entry's Sleep flag, which InitializeModes sets for
            // Auto, Cool and Heat.
            if (AcConfiguration.operationSettingsLookUpModel.Sleep == Constants.Supported)
            {
                // Fireplace is not in this check, because it sits in the other half of the merit
                // code and can stay on with Eco.
                if (HiPowerIconOpacity.Equals(Constants.Enabled)
                    || SilentOpacity.Equals(Constants.Enabled)
                    || EightDegreeIconOpacity.Equals(Constants.Enabled)
                    || FloorIconOpacity.Equals(Constants.Enabled))
                {
                    DisableAllMeritFeature();
                    AcConfiguration.SelectedMeritFeature.CurrentValue = Constants.MeritFeatureOff;
                }
                // The icon's opacity is the toggle state. Disabled turns Eco on, and anything else
                // turns it off.
                if (EcoIconOpacity.Equals(Constants.Disabled))
                {
                    EcoIconOpacity = Constants.Enabled;
                    AcConfiguration.SelectedMeritFeature.CurrentValue = CombineMeritAandB(Constants.MeritFeatureECO);
                }
                else
                {
                    EcoIconOpacity = Constants.Disabled;
                    AcConfiguration.SelectedMeritFeature.CurrentValue = Constants.MeritFeatureOff;
                }
                // IsModified is set for remote calls too. The flag matters only when a later send
                // goes out.
                AcConfiguration.SelectedMeritFeature.IsModified = true;
                if (isUiCall)
                {
                    RestartSendCommand();
                }
            }
            else
            {
                EcoIconOpacity = Constants.Disabled;
            }
        }
        /// <summary>
        /// Toggles High Power, clearing other merits first. IsModified is set only for UI calls.
        /// </summary>
        protected void HipowerFunction(bool isUiCall)
        {
            // High Power is allowed by the lookup entries for Auto, Cool and Heat.
            if (AcConfiguration.operationSettingsLookUpModel.HighPower == Constants.Supported)
            {
                if (EcoIconOpacity.Equals(Constants.Enabled)
                    || SilentOpacity.Equals(Constants.Enabled)
                    || EightDegreeIconOpacity.Equals(Constants.Enabled)
                    || FloorIconOpacity.Equals(Constants.Enabled))
                {
                    DisableAllMeritFeature();
                    AcConfiguration.SelectedMeritFeature.CurrentValue = Constants.MeritFeatureOff;
                }
                // The same flip as Eco. Disabled means off, so the call turns it on.
                if (HiPowerIconOpacity.Equals(Constants.Disabled))
                {
                    HiPowerIconOpacity = Constants.Enabled;
                    AcConfiguration.SelectedMeritFeature.CurrentValue = CombineMeritAandB(Constants.MeritFeatureHip);
                }
                else
                {
                    HiPowerIconOpacity = Constants.Disabled;
                    AcConfiguration.SelectedMeritFeature.CurrentValue = Constants.MeritFeatureOff;
                }

                // Unlike Eco, High Power is marked as modified only for taps.
                if (isUiCall)
                {
                    AcConfiguration.SelectedMeritFeature.IsModified = true;
                    RestartSendCommand();
                }
            }
            else
            {
                HiPowerIconOpacity = Constants.Disabled;
            }
        }
        /// <summary>
        /// For a UI call, toggles 8°C. Turning it on moves set points at or above the threshold
        /// down to the admin minimum. Turning it off raises set points below the threshold to the
        /// default. For a remote call, the state is derived from the merit code.
        /// </summary>
        protected void EightDegreeFunction(bool isUIcall)
        {
            // Save is allowed only by the Heat entry, so 8°C is possible only in Heat.
            if (AcConfiguration.operationSettingsLookUpModel.Save == Constants.Supported)
            {
                if (EcoIconOpacity.Equals(Constants.Enabled)
                    || SilentOpacity.Equals(Constants.Enabled)
                    || HiPowerIconOpacity.Equals(Constants.Enabled)
                    || FloorIconOpacity.Equals(Constants.Enabled)
                    || FirePlaceOpaciy.Equals(Constants.Enabled))
                {
                    // Other merits are turned off, but the stored merit code is not reset here.
                    // The 8°C code merged below replaces its A half.
                    DisableAllMeritFeature();
                }

                if (isUIcall)
                {
                    // A tap flips 8°C from the icon state. Disabled means it is now being turned
                    // on.
                    if (EightDegreeIconOpacity.Equals(Constants.Disabled))
                    {
                        Constants._is8cMeritSelected = true;
                        EightDegreeIconOpacity = Constants.Enabled;
                        AcConfiguration.SelectedMeritFeature.CurrentValue = CombineMeritAandB(Constants.MeritFeature8cON);

                        if (AcConfiguration.Temparature != null)
                        {
                            Enum.TryParse(AcConfiguration.Mode.CurrentValue, out SmartAC.Helper.AcMode mode);
                            var temperature = AcConfiguration.Temparature[mode];
                            // The 8°C scale is stored with a Plus16 offset in
                            // EightDegreeTemperature.
                            if (temperature.CurrentValue < Constants.DefaultLorsaviaTemperatureTo8CSupport)
                            {
                                AcConfiguration.EightDegreeTemperature = temperature.CurrentValue + Constants.Plus16;
                            }
                            else
                            {
                                // A set point at or above the 8°C threshold drops to the admin
                                // minimum when 8°C turns on.
                                temperature.CurrentValue = Constants.DefaultMinTemperatureAdmin;
                                AcConfiguration.EightDegreeTemperature = temperature.CurrentValue + Constants.Plus16;
                            }
                            SetTempRangeUIByModelAndLorsavia(temperature.CurrentValue.ToString());
                        }
                    }
                    else
                    {
                        // Turning 8°C off raises only set points below the threshold. Others are
                        // kept.
                        EightDegreeIconOpacity = Constants.Disabled;
                        Constants._is8cMeritSelected = false;
                        if (AcConfiguration.Temparature != null)
                        {
                            Enum.TryParse(AcConfiguration.Mode.CurrentValue, out SmartAC.Helper.AcMode mode);
                            var temperature = AcConfiguration.Temparature[mode];
                            if (temperature.CurrentValue < Constants.DefaultLorsaviaTemperatureTo8CSupport)
                            {
                                temperature.CurrentValue = Constants.DefaultSetTemperatureInt;
                            }
                            SetTempRangeUIByModelAndLorsavia(temperature.CurrentValue.ToString());
                        }
                        AcConfiguration.SelectedMeritFeature.CurrentValue = Constants.MeritFeatureOff;
                    }
                }
                else
                {
                    // From a push, the merit code decides. The icon turns on only when its A half
                    // is the 8°C code and the version supports 8°C.
                    if (GetMeritA(AcConfiguration.SelectedMeritFeature.CurrentValue).Equals(Constants.MeritFeature8cON) && (lorsaviaVersion?.Is8CSupported ?? false))
                    {
                        EightDegreeIconOpacity = Constants.Enabled;
                        Constants._is8cMeritSelected = true;
                    }
                    else
                    {
                        EightDegreeIconOpacity = Constants.Disabled;
                        Constants._is8cMeritSelected = false;
                    }
                }

                AcConfiguration.SelectedMeritFeature.IsModified = true;
                // The heat entry is marked as well, so the set point goes out with the merit. This
                // requires a heat entry in Temparature.
                AcConfiguration.Temparature[AcMode.Heat].IsModified = true;
                if (isUIcall)
                {
                    RestartSendCommand();
                }
            }
            else
            {
                // Without Save support the 8°C icon is shown as not supported.
                EightDegreeIconOpacity = Constants.NotSupported;
            }
        }
        /// <summary>
        /// Chooses which temperature range the picker shows. Melvirix with 8°C support gets the
        /// full heat range, Airy with 8°C selected gets the 8°C range, and all others get the
        /// normal range.
        /// </summary>
        protected virtual void SetTempRangeUIByModelAndLorsavia(string setTempString)
        {
            if (AcConfiguration.operationSettingsLookUpModel.Save == Constants.Supported &&
                CurrentAcStateData.CurrentAcInfo.Model == Constants.ModelMelvirix)
            {
                if (lorsaviaVersion?.Is8CSupported ?? false)
                {
                    // Each range choice sends one message and returns, so the view gets exactly
                    // one range update.
                    MessagingCenter.Send<ACOperationSettingsPageViewModel, string>(this, Constants.MESSAGE_RECEIVED_FULLHEAT, setTempString);
                    return;
                }
            }
            if (CurrentAcStateData.CurrentAcInfo.Model == Constants.ModelAiry)
            {
                if ((lorsaviaVersion?.Is8CSupported ?? false) && Constants._is8cMeritSelected)
                {
                    MessagingCenter.Send<ACOperationSettingsPageViewModel, string>(this, Constants.MESSAGE_RECEIVED_8C, setTempString);
                    return;
                }
            }
            // The normal range is the fallback for every other model or state.
            MessagingCenter.Send<ACOperationSettingsPageViewModel, string>(this, Constants.MESSAGE_RECEIVED, setTempString);
        }
        /// <summary>
        /// Switches 8°C on or off from the heat set point alone. Below the threshold it needs
        /// Melvirix with 8°C support; otherwise a UI call shows a toast and nothing changes.
        /// </summary>
        protected void AutoEightDegreeBySetTemp(int setTemp, bool isUIcall)
        {
            if (setTemp < Constants.DefaultLorsaviaTemperatureTo8CSupport)
            {
                // Only Melvirix units can enter 8°C by set point. Other models below the threshold
                // stop here.
                if (CurrentAcStateData.CurrentAcInfo.Model == Constants.ModelMelvirix)
                {
                    if (lorsaviaVersion?.Is8CSupported ?? false)
                    {
                        if (EcoIconOpacity.Equals(Constants.Enabled)
                        || SilentOpacity.Equals(Constants.Enabled)
                        || HiPowerIconOpacity.Equals(Constants.Enabled)
                        || FloorIconOpacity.Equals(Constants.Enabled)
                        || FirePlaceOpaciy.Equals(Constants.Enabled))
                        {
                            DisableAllMeritFeature();
                            AcConfiguration.SelectedMeritFeature.CurrentValue = Constants.MeritFeatureOff;
                        }
                        // Entering 8°C by set point turns its icon on and keeps the 8°C value with
                        // the Plus16 offset.
                        EightDegreeIconOpacity = Constants.Enabled;
                        Constants._is8cMeritSelected = true;
                        AcConfiguration.SelectedMeritFeature.CurrentValue = CombineMeritAandB(Constants.MeritFeature8cON);
                        AcConfiguration.EightDegreeTemperature = setTemp + Constants.Plus16;
                    }
                    else
                    {
                        if (isUIcall)
                        {
                            UserDialogs.Instance.Toast(AppResources.ModelNotSupport_Error, TimeSpan.FromSeconds(3));
                        }
                        return;
                    }
                }
                else
                {
                    if (isUIcall)
                    {
                        UserDialogs.Instance.Toast(AppResources.ModelNotSupport_Error, TimeSpan.FromSeconds(3));
                    }
                    return;
                }

            }
            else
            {
                // At or above the threshold, 8°C is always cleared and the merit code goes back to
                // off, even if 8°C was not on.
                EightDegreeIconOpacity = Constants.Disabled;
                Constants._is8cMeritSelected = false;
                AcConfiguration.SelectedMeritFeature.CurrentValue = Constants.MeritFeatureOff;
                AcConfiguration.EightDegreeTemperature = setTemp;
            }

            // The picker range is refreshed only when the method did not return early above.
            SetTempRangeUIByModelAndLorsavia(setTemp.ToString());

            AcConfiguration.SelectedMeritFeature.IsModified = true;
            AcConfiguration.Temparature[AcMode.Heat].IsModified = true;
            if (isUIcall)
            {
                RestartSendCommand();
            }
        }
        /// <summary>
        /// Toggles Floor. Turning it on stops the swing (code 31) and dims the swing icon, because
        /// swing is not allowed while Floor is on.
        /// </summary>
        protected void FloorFunction(bool isUIcall)
        {
            // Floor is allowed only by the Heat entry.
            if (AcConfiguration.operationSettingsLookUpModel.Floor == Constants.Supported)
            {
                if (EcoIconOpacity.Equals(Constants.Enabled)
                    || SilentOpacity.Equals(Constants.Enabled)
                    || HiPowerIconOpacity.Equals(Constants.Enabled)
                    || EightDegreeIconOpacity.Equals(Constants.Enabled)
                    || FirePlaceOpaciy.Equals(Constants.Enabled))
                {
                    DisableAllMeritFeature();
                    AcConfiguration.SelectedMeritFeature.CurrentValue = Constants.MeritFeatureOff;
                }
                // The icon opacity is the state. Enabled turns Floor off, anything else turns it
                // on.
                if (FloorIconOpacity.Equals(Constants.Enabled))
                {
                    FloorIconOpacity = Constants.Disabled;
                    AcConfiguration.SelectedMeritFeature.CurrentValue = Constants.MeritFeatureOff;
                }
                else
                {
                    SwingOpacity = Constants.Disabled;
                    FloorIconOpacity = Constants.Enabled;
                    // The stop code is stored, but the swing image is not redrawn here.
                    // UpdateSwingUI changes it on a later call.
                    AcConfiguration.Swing.CurrentValue = "31";
                    AcConfiguration.SelectedMeritFeature.CurrentValue = CombineMeritAandB(Constants.MeritFeatureFloor);
                }
                AcConfiguration.SelectedMeritFeature.IsModified = true;
                // The heat entry is marked as well, so the set point goes out with the floor
                // change.
                AcConfiguration.Temparature[AcMode.Heat].IsModified = true;
                if (isUIcall)
                {
                    RestartSendCommand();
                }
            }
            else
            {
                FloorIconOpacity = Constants.Disabled;
            }
        }
        /// <summary>
        /// Each tap cycles the fireplace: off, then level A (fire_1 lit), then level B (fire_2),
        /// then off. The icon name plus its opacity holds the state.
        /// </summary>
        protected void FirePlaceFunction(bool isUICall)
        {
            // Either fireplace level in the lookup entry allows the feature. Only Heat has them.
            if (AcConfiguration.operationSettingsLookUpModel.FirePlace1 == Constants.Supported
                || AcConfiguration.operationSettingsLookUpModel.FirePlace2 == Constants.Supported)
            {
                // Only Floor and 8°C are cleared. Eco, High Power and Silent sit in the other half
                // of the code and stay on.
                if (FloorIconOpacity.Equals(Constants.Enabled)
                    || EightDegreeIconOpacity.Equals(Constants.Enabled))
                {
                    DisableAllMeritFeature();
                    AcConfiguration.SelectedMeritFeature.CurrentValue = Constants.MeritFeatureOff;
                }
                // Level A is off when its icon is dimmed, and lit when enabled. Level B is the
                // fire_2 icon when enabled.
                if ((FirePlaceIcon.Contains("func_icon_fire_1.png") && FirePlaceOpaciy.Equals(Constants.Disabled)))
                {
                    FirePlaceOpaciy = Constants.Enabled;
                    FirePlaceIcon = "func_icon_fire_1.png";
                    AcConfiguration.SelectedMeritFeature.CurrentValue = CombineMeritAandB(Constants.MeritFeatureFirePlaceA);
                }
                else if (FirePlaceIcon.Contains("func_icon_fire_1.png") && FirePlaceOpaciy.Equals(Constants.Enabled))
                {
                    FirePlaceOpaciy = Constants.Enabled;
                    FirePlaceIcon = "func_icon_fire_2.png";
                    AcConfiguration.SelectedMeritFeature.CurrentValue = CombineMeritAandB(Constants.MeritFeatureFirePlaceB);
                }
                else if (FirePlaceOpaciy.Equals(Constants.Enabled) && FirePlaceIcon == "func_icon_fire_2.png")
                {
                    // From level B the cycle returns to off, showing the level A icon dimmed.
                    FirePlaceOpaciy = Constants.Disabled;
                    FirePlaceIcon = "func_icon_fire_1.png";
                    AcConfiguration.SelectedMeritFeature.CurrentValue = Constants.MeritFeatureOff;
                }

                // A fire_2 icon that is dimmed matches no branch above, so the code is unchanged
                // but is still marked and sent.
                AcConfiguration.SelectedMeritFeature.IsModified = true;
                AcConfiguration.Temparature[AcMode.Heat].IsModified = true;
                if (isUICall)
                {
                    RestartSendCommand();
                }
            }
            else
            {
                FirePlaceOpaciy = Constants.Disabled;
            }
        }
        /// <summary>
        /// Each UI tap cycles silent: off, then mild, then full, then off. The A half of the
        /// resulting code then sets the icon, including for remote calls.
        /// </summary>
        protected void SilentFunction(bool isUICall)
        {
            // Silent is allowed by the lookup entries for Auto, Cool and Heat.
            if (AcConfiguration.operationSettingsLookUpModel.Silent1 == Constants.Supported
                || AcConfiguration.operationSettingsLookUpModel.Silent2 == Constants.Supported)
            {
                if (EcoIconOpacity.Equals(Constants.Enabled)
                    || FirePlaceOpaciy.Equals(Constants.Enabled)
                    || HiPowerIconOpacity.Equals(Constants.Enabled)
                    || FloorIconOpacity.Equals(Constants.Enabled)
                    || EightDegreeIconOpacity.Equals(Constants.Enabled))
                {
                    DisableAllMeritFeature();
                    AcConfiguration.SelectedMeritFeature.CurrentValue = Constants.MeritFeatureOff;
                }

                // Only taps advance the level. A push has already stored its code, and the lines
                // below just show it.
                if (isUICall)
                {
                    if ((SilentIcon == "func_icon_silent_2.png" && SilentOpacity.Equals(Constants.Disabled))) //mild
                    {
                        AcConfiguration.SelectedMeritFeature.CurrentValue = CombineMeritAandB(Constants.MeritFeatureSlient);
                    }
                    else if (SilentIcon == "func_icon_silent_2.png")//mild
                    {
                        AcConfiguration.SelectedMeritFeature.CurrentValue = CombineMeritAandB("0a");
                    }
                    else if (SilentIcon == "func_icon_silent_1.png") //full
                    {
                        AcConfiguration.SelectedMeritFeature.CurrentValue = Constants.MeritFeatureOff;
                    }
                }
                // The icon is set from the A half of the resulting code, so a push and a tap end
                // in the same display.
                string meritFeatureA = GetMeritA(AcConfiguration.SelectedMeritFeature.CurrentValue);
                if (meritFeatureA.Equals(Constants.MeritFeatureMildSilent))
                {
                    SilentOpacity = Constants.Enabled;
                    SilentIcon = "func_icon_silent_2.png";
                    AcConfiguration.SelectedMeritFeature.CurrentValue = CombineMeritAandB(Constants.MeritFeatureSlient);
                }
                else if (meritFeatureA.Equals(Constants.MeritFeatureFullSilent))
                {
                    SilentOpacity = Constants.Enabled;
                    SilentIcon = "func_icon_silent_1.png";
                    AcConfiguration.SelectedMeritFeature.CurrentValue = CombineMeritAandB("0a");
                }
                else if (AcConfiguration.SelectedMeritFeature.CurrentValue.Equals("00"))
                {
                    SilentOpacity = Constants.Disabled;
                    SilentIcon = "func_icon_silent_2.png";
                    AcConfiguration.SelectedMeritFeature.CurrentValue = Constants.MeritFeatureOff;
                }
                //either slient or fullsilent both are considered has Silent merit
                AcConfiguration.SelectedMeritFeature.IsModified = true;
                // Silent sends only for taps. A push only updates the screen.
                if (isUICall)
                {
                    RestartSendCommand();
                }
            }
        }
        /// <summary>
        /// When the unit is shown as offline, state is reloaded first. The toggle only goes ahead
        /// if the reload finds the unit online.
        /// </summary>
        protected async void PowerbuttonHandler()
        {
            try
            {
                // An offline unit gets one reload attempt before the tap is handled.
                if (!IsDeviceOnline)
                {
                    await bindapi(true);
                }
                if (IsDeviceOnline)
                {
                    // The toggle reads PowerState, not the power image, so it follows the state
                    // set by the last load or push.
                    if (AcConfiguration.Power.PowerState.ToString().Equals(Constants.PowerState.On.ToString()))
                    {
                        AcConfiguration.Power.CurrentValue = Constants.Power_Off_Cmd;
                    }
                    else
                    {
                        AcConfiguration.Power.CurrentValue = Constants.Power_On_Cmd;
                    }
                    // The false flag marks a user change, so PowerButtonStatus sends it.
                    PowerButtonStatus(false);
                }
            }
            catch (Exception ex)
            {
                Helper.Utility.HandleExceptionWithoutAlert(ex);
            }
        }
        /// <summary>
        /// Applies the power value to the screen. Off clears the timer label and closes the swing
        /// popup. On restores the background of the selected mode. It sends only when the change
        /// did not come from the unit.
        /// </summary>
        protected void PowerButtonStatus(bool isReceivedfromRemote)
        {
            // The command value chooses the branch. Any value other than the off command is
            // treated as on.
            if (AcConfiguration.Power.CurrentValue.Equals(Constants.Power_Off_Cmd))
            {
                AcConfiguration.Power.CurrentValue = Constants.Power_Off_Cmd;
                // The shared power flag is kept in step with the screen, so a later push compares
                // against it.
                Constants.AcPowerStatus = false;
                IsScrollEnabled = false;
                Selectedmode = AppResources.Off;
                PowerButton = Constants.POWER_OFF_IMAGE;
                AcConfiguration.Power.PowerState = Constants.PowerState.Off;
                AcConfiguration.Power.CurrentValue = Constants.Power_Off_Cmd;
                BackgroundColors = Constants.OffModeImage;
                ShowTimeText = AppResources.Timer;
                TimerToShow = string.Empty;
                // The swing popup closes, because swing cannot change while the unit is off.
                SwingConfigViewModel.IsSwingConfigVisible = false;
            }
            else
            {
                AcConfiguration.Power.CurrentValue = Constants.Power_On_Cmd;
                Constants.AcPowerStatus = true;
                IsScrollEnabled = true;
                PowerButton = Constants.POWER_ON_IMAGE;
                AcConfiguration.Power.PowerState = Constants.PowerState.On;
                AcConfiguration.Power.CurrentValue = Constants.Power_On_Cmd;
                // Turning on also clears the timer label, in the same way as turning off.
                ShowTimeText = AppResources.Timer;
                TimerToShow = string.Empty;
                if (Automodebutton.Equals(Constants.Automodebutton))
                {
                    Selectedmode = AppResources.Auto;
                    BackgroundColors = Constants.AutomodeImage;
                }
                else if (ColdmodeButton.Equals(Constants.ColdmodeButton))
                {
                    Selectedmode = AppResources.Cool;
                    BackgroundColors = Constants.ColdmodeImage;
                }
                else if (Drymodebutton.Equals(Constants.Drymodebutton))
                {
                    Selectedmode = AppResources.Dry;
                    BackgroundColors = Constants.DrymodeImage;
                }
                else if (HotmodeButton.Equals(Constants.HotmodeButton))
                {
                    Selectedmode = AppResources.Heat;
                    BackgroundColors = Constants.HeatmodeImage;
                }
                else if (FanmodeButton.Equals(Constants.FanmodeButton))
                {
                    Selectedmode = AppResources.Fan;
                    BackgroundColors = Constants.FanmodeImage;
                }
            }
            // Changes that came from the unit are shown but not sent back.
            if (!isReceivedfromRemote)
            {
                AcConfiguration.Power.IsModified = true;
                RestartSendCommand();
            }
        }
        /// <summary>
        /// Tap handler for Pure. It acts only while the power button shows on.
        /// </summary>
        protected void PureActionHandler()
        {
            try
            {
                if (PowerButton != null && PowerButton.Equals(Constants.POWER_ON_IMAGE))
                {
                    PureStateHandler(false);
                }
            }
            catch (Exception ex)
            {
                Helper.Utility.HandleExceptionWithoutAlert(ex);
            }

        }
        /// <summary>
        /// Turns Pure on or off. From the unit, only the icon is updated. From a tap, the value is
        /// flipped and sent. Values other than On or Off are ignored.
        /// </summary>
        protected void PureStateHandler(bool isFromRemote)
        {
            // Without version data the support check is skipped and the value is handled below.
            if (lorsaviaVersion != null && lorsaviaVersion.UnSupportedMeritFeatures.Contains(MeritFeature.Pure))
            {
                if (GetOpacity(MeritFeature.Pure) != Constants.NotSupported && !isFromRemote)
                {
                    UserDialogs.Instance.Toast(AppResources.ModelNotSupport_Error, TimeSpan.FromSeconds(3));
                }
                return;
            }

            if (AcConfiguration?.Pure?.CurrentValue != null)
            {
                // The stored value is matched against the On and Off text constants. Any other
                // value matches neither case.
                switch (AcConfiguration.Pure.CurrentValue)
                {
                    case Constants.Off:
                        {
                            if (isFromRemote)
                            {
                                PureIconOpacity = Constants.Disabled;
                            }
                            else
                            {
                                PureIconOpacity = Constants.Enabled;
                                // The new value is the number of the PureSelection member, written
                                // as text.
                                AcConfiguration.Pure.CurrentValue = ((int)PureSelection.On).ToString();
                                AcConfiguration.Pure.IsModified = true;
                                RestartSendCommand();
                            }
                            break;
                        }
                    case Constants.On:
                        {
                            if (isFromRemote)
                            {
                                PureIconOpacity = Constants.Enabled;
                            }
                            else
                            {
                                PureIconOpacity = Constants.Disabled;
                                AcConfiguration.Pure.CurrentValue = ((int)PureSelection.Off).ToString();
                                AcConfiguration.Pure.IsModified = true;
                                RestartSendCommand();
                            }
                            break;
                        }
                }
            }
        }
        /// <summary>
        /// Each tap cycles the power selection: Off, then Normal, then Saving, then Off.
        /// </summary>
        protected void PowerSelActionHandler()
        {
            try
            {
                // The cycle runs only while the unit is on. A value not listed is left as it is
                // and passed on.
                if (PowerButton.Equals(Constants.POWER_ON_IMAGE))
                {
                    if (AcConfiguration.PowerSelection.CurrentValue == Constants.PowerSelSaving)
                    {
                        AcConfiguration.PowerSelection.CurrentValue = Constants.PowerSelOff;
                    }
                    else if (AcConfiguration.PowerSelection.CurrentValue == Constants.PowerSelNormal)
                    {
                        AcConfiguration.PowerSelection.CurrentValue = Constants.PowerSelSaving;
                    }
                    else if (AcConfiguration.PowerSelection.CurrentValue == Constants.PowerSelOff)
                    {
                        AcConfiguration.PowerSelection.CurrentValue = Constants.PowerSelNormal;
                    }
                    PowerSelectionStatus(false);
                }
            }
            catch (Exception ex)
            {
                Helper.Utility.HandleExceptionWithoutAlert(ex);
            }
        }
        /// <summary>
        /// Sets the power selection icon: 50 for Saving, 75 for Normal, 100 for Off. Unknown values
        /// leave the icon unchanged.
        /// </summary>
        protected void PowerSelectionStatus(bool isFromRemote)
        {
            // While the unit is off, the value stays stored but the icon is not changed.
            if (PowerButton.Equals(Constants.POWER_ON_IMAGE))
            {
                switch (AcConfiguration.PowerSelection.CurrentValue)
                {
                    case Constants.PowerSelSaving:
                        {
                            PowerselIcon = "func_icon_pwsel_50.png";
                            // Writing the same value back leaves it unchanged. Only the icon and
                            // the send differ between the cases.
                            AcConfiguration.PowerSelection.CurrentValue = Constants.PowerSelSaving;
                            if (!isFromRemote)
                            {
                                AcConfiguration.PowerSelection.IsModified = true;
                                RestartSendCommand();
                            }
                            break;
                        }
                    case Constants.PowerSelNormal:
                        {
                            PowerselIcon = "func_icon_pwsel_75.png";
                            AcConfiguration.PowerSelection.CurrentValue = Constants.PowerSelNormal;
                            if (!isFromRemote)
                            {
                                AcConfiguration.PowerSelection.IsModified = true;
                                RestartSendCommand();
                            }
                            break;
                        }
                    case Constants.PowerSelOff:
                        {
                            PowerselIcon = "func_icon_pwsel_100.png";
                            AcConfiguration.PowerSelection.CurrentValue = Constants.PowerSelOff;
                            if (!isFromRemote)
                            {
                                AcConfiguration.PowerSelection.IsModified = true;
                                RestartSendCommand();
                            }
                            break;
                        }
                    default:
                        return;
                }
            }
            return;
        }
        /// <summary>
        /// Tap handler for swing. It acts only while the power button shows on.
        /// </summary>
        protected void SwingCommandClicked()
        {
            try
            {
                if (PowerButton != null && PowerButton.Equals(Constants.POWER_ON_IMAGE))
                {
                    SwingCommandStatus(false);
                }
            }
            catch (Exception ex)
            {
                Helper.Utility.HandleExceptionWithoutAlert(ex);
            }
        }
        /// <summary>
        /// Handles a swing tap or a pushed swing value. It requires a mode whose lookup entry
        /// allows swing. While Floor is on, swing is refused.
        /// </summary>
        protected void SwingCommandStatus(bool isFromRemote)
        {
            // Every lookup entry sets _Swing to 1, so in practice only a missing lookup entry
            // blocks swing.
            if (AcConfiguration != null && AcConfiguration.operationSettingsLookUpModel != null && AcConfiguration.operationSettingsLookUpModel._Swing != 0)
            {
                if (!isFromRemote)
                {
                    // Swing may change only while Floor is off or not supported.
                    if (FloorIconOpacity.Equals(Constants.Disabled)
                        || FloorIconOpacity.Equals(Constants.NotSupported))
                    {
                        // A second tap while the swing popup is open only closes it.
                        if (SwingConfigViewModel.IsSwingConfigVisible)
                        {
                            SwingConfigViewModel.IsSwingConfigVisible = false;
                            return;
                        }
                        // The flags are stored per feature code and device. When both are set, or
                        // when group or all mode lacks louver support, a tap switches directly
                        // between stop (31) and swing (41) without opening the popup.
                        string fixedLouverScreenKey = "FixedLouverNG_" + CurrentAcStateData.CurrentAcInfo.MeritFeature + "_" + CurrentAcStateData.CurrentAcInfo.ACDeviceUniqueId;
                        string lrLouverScreenKey = "LRLouverNG_" + CurrentAcStateData.CurrentAcInfo.MeritFeature + "_" + CurrentAcStateData.CurrentAcInfo.ACDeviceUniqueId;
                        Application.Current.Properties.TryGetValue(fixedLouverScreenKey, out bool fixedLouverApplicationProp);
                        Application.Current.Properties.TryGetValue(lrLouverScreenKey, out bool lrLouverApplicationProp);
                        if ((fixedLouverApplicationProp & lrLouverApplicationProp) || (!lorsaviaVersion.IsLRLouverSupported && !lorsaviaVersion.IsLouverFixedPosSupported && (applySettingToGroup || applySettingToAll)))
                        {
                            // Example: "31" becomes "41". Any other value, such as "52", becomes
                            // "31".
                            if (AcConfiguration.Swing.CurrentValue.Equals("31"))
                            {
                                AcConfiguration.Swing.CurrentValue = "41";
                            }
                            else
                            {
                                AcConfiguration.Swing.CurrentValue = "31";
                            }
                            UpdateSwingUI();
                            AcConfiguration.Swing.IsModified = true;
                            RestartSendCommand();
                        }
                        else
                        {
                            // The popup gets the model, device id, current swing code and version,
                            // so it can offer only the positions this unit supports.
                            NavigationParameters param = new NavigationParameters();
                            param.Add("ACModelId", CurrentAcStateData.CurrentAcInfo.Model);
                            param.Add("ACDeviceUniqueId", CurrentAcStateData.CurrentAcInfo.ACDeviceUniqueId);
                            param.Add("SwingValue", AcConfiguration.Swing.CurrentValue);
                            param.Add("LorsaviaVersion", lorsaviaVersion);
                            SwingConfigViewModel.Initialize(param);
                            SwingConfigViewModel.IsSwingConfigVisible = true;
                            // The page is told that the swing popup has opened.
                            Xamarin.Forms.MessagingCenter.Send<ACOperationSettingsPageViewModel>(this, Constants.SWING_COMMAND_CLICKED);
                        }
                    }
                    else //floor mode is enabled , swing is disabled
                    {
                        SwingOpacity = Constants.Disabled;
                        // The swing part is unmarked, so no swing change goes out while Floor is
                        // on.
                        AcConfiguration.Swing.IsModified = false;
                        UserDialogs.Instance.Toast(AppResources.ModelNotSupport_Error, TimeSpan.FromSeconds(3));
                    }
                }
                else
                {
                    // A pushed value has already been stored, so only the icon changes.
                    UpdateSwingUI();
                }
            }
        }

        /// <summary>
        /// Sets the swing icon from the swing code and marks swing as modified. Codes not listed
        /// leave the icon unchanged.
        /// </summary>
        protected void UpdateSwingUI()
        {
            switch (AcConfiguration.Swing.CurrentValue)
            {
                // Each case writes the same code back and marks swing as modified, so a redraw
                // after a load also marks swing for the next send.
                case "31":
                    SwingOpacity = Constants.Disabled;
                    SwingImage = "swing_stop_48.png";
                    AcConfiguration.Swing.IsModified = true;
                    AcConfiguration.Swing.CurrentValue = "31";
                    break;
                case "41":
                    SwingOpacity = Constants.Enabled;
                    SwingImage = "swing_on_48.png";
                    AcConfiguration.Swing.IsModified = true;
                    AcConfiguration.Swing.CurrentValue = "41";
                    break;
                case "42":
                    SwingOpacity = Constants.Enabled;
                    SwingImage = "swivel_on_48.png";
                    AcConfiguration.Swing.IsModified = true;
                    AcConfiguration.Swing.CurrentValue = "42";
                    break;
                case "43":
                    SwingOpacity = Constants.Enabled;
                    SwingImage = "swing_full_48.png";
                    AcConfiguration.Swing.IsModified = true;
                    AcConfiguration.Swing.CurrentValue = "43";
                    break;
                case "50":
                    SwingOpacity = Constants.Enabled;
                    SwingImage = "swing_1_48.png";
                    AcConfiguration.Swing.IsModified = true;
                    AcConfiguration.Swing.CurrentValue = "50";
                    break;
                case "51":
                    SwingOpacity = Constants.Enabled;
                    SwingImage = "swing_2_48.png";
                    AcConfiguration.Swing.IsModified = true;
                    AcConfiguration.Swing.CurrentValue = "51";
                    break;
                case "52":
                    SwingOpacity = Constants.Enabled;
                    SwingImage = "swing_3_48.png";
                    AcConfiguration.Swing.IsModified = true;
                    AcConfiguration.Swing.CurrentValue = "52";
                    break;
                case "53":
                    SwingOpacity = Constants.Enabled;
                    SwingImage = "swing_4_48.png";
                    AcConfiguration.Swing.IsModified = true;
                    AcConfiguration.Swing.CurrentValue = "53";
                    break;
                case "54":
                    SwingOpacity = Constants.Enabled;
                    SwingImage = "swing_5_48.png";
                    AcConfiguration.Swing.IsModified = true;
                    AcConfiguration.Swing.CurrentValue = "54";
                    break;
            }
        }
        /// <summary>
        /// Tap handler for quiet. It acts only while the unit is on, and never in Dry.
        /// </summary>
        protected void QuiteFunctionClicked()
        {
            try
            {
                if (PowerButton != null)
                {
                    if (PowerButton.Equals(Constants.POWER_ON_IMAGE))
                    {
                        // For Mirai the merit icons are reset to the Mirai rules before the tap is
                        // handled.
                        if (CurrentAcStateData.CurrentAcInfo.Model == Constants.ModelMirai)
                        {
                            DisableforMirai();
                        }
                        if (AcConfiguration.Mode.CurrentValue == AcMode.Dry.ToString())
                        {
                            if (CurrentAcStateData.CurrentAcInfo.Model == Constants.ModelMirai)
                            {
                                FanSpeedOpacity = Constants.Disabled;
                                UserDialogs.Instance.Toast(AppResources.ModelNotSupport_Error, TimeSpan.FromSeconds(3));
                            }
                            else
                            {
                                // Non-Mirai units mark quiet as unsupported in Dry instead of
                                // showing a toast.
                                IsQuietSupported = false;
                                QuiteFanSpeedIconOpacity = Constants.NotSupported;
                            }
                        }
                        else
                        {

                            QuietFanSpeedStatus(false);
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                Helper.Utility.HandleExceptionWithoutAlert(ex);
            }
        }
        /// <summary>
        /// Sets the fan to quiet while the unit is on. It sends only for taps.
        /// </summary>
        protected void QuietFanSpeedStatus(bool isFromRemote)
        {
            if (PowerButton.Equals(Constants.POWER_ON_IMAGE))
            {
                FanSpeedOpacity = Constants.Disabled;
                AutoFanSpeedIconOpacity = Constants.Disabled;
                QuiteFanSpeedIconOpacity = Constants.Enabled;
                // Both the enum and its name are stored, because the send and the push comparison
                // read different fields.
                AcConfiguration.AcFanModeData.AcFanMode = AcFanMode.Quite;
                AcConfiguration.AcFanModeData.CurrentValue = AcFanMode.Quite.ToString();

                if (!isFromRemote)
                {
                    AcConfiguration.AcFanModeData.IsModified = true;
                    RestartSendCommand();
                }
            }
        }
        /// <summary>
        /// Tap handler for auto fan. It acts only while the unit is on.
        /// </summary>
        protected void AutoFanSpeedClicked()
        {
            try
            {
                if (PowerButton.Equals(Constants.POWER_ON_IMAGE))
                {
                    AutoFanSpeedState(false);
                }

            }
            catch (Exception ex)
            {
                Helper.Utility.HandleExceptionWithoutAlert(ex);
            }
        }
        /// <summary>
        /// Sets the fan to auto. In Dry on non-Mirai models, the other fan controls become not
        /// supported instead of just off.
        /// </summary>
        protected void AutoFanSpeedState(bool isFromRemote)
        {
            if (PowerButton.Equals(Constants.POWER_ON_IMAGE))
            {
                if (AcConfiguration.Mode.CurrentValue.Equals(AcMode.Dry.ToString()) && CurrentAcStateData.CurrentAcInfo.Model != Constants.ModelMirai)
                {
                    FanSpeedOpacity = Constants.NotSupported;
                    QuiteFanSpeedIconOpacity = Constants.NotSupported;
                    AutoFanSpeedIconOpacity = Constants.Enabled;
                }
                else
                {
                    FanSpeedOpacity = Constants.Disabled;
                    QuiteFanSpeedIconOpacity = Constants.Disabled;
                    AutoFanSpeedIconOpacity = Constants.Enabled;
                }
                AcConfiguration.AcFanModeData.CurrentValue = AcFanMode.Auto.ToString();
                AcConfiguration.AcFanModeData.AcFanMode = AcFanMode.Auto;
                if (!isFromRemote)
                {
                    AcConfiguration.AcFanModeData.IsModified = true;
                    RestartSendCommand();
                }
            }
        }
        /// <summary>
        /// Tap handler for fan speed. It refuses Dry, with a toast on Mirai.
        /// </summary>
        protected void FanSpeedSelected()
        {
            try
            {
                if (PowerButton != null && PowerButton.Equals(Constants.POWER_ON_IMAGE))
                {
                    // For Mirai the merit icons are reset to the Mirai rules before the tap is
                    // handled.
                    if (CurrentAcStateData.CurrentAcInfo.Model == Constants.ModelMirai)
                    {
                        DisableforMirai();
                    }
                    if (AcConfiguration.Mode.CurrentValue == AcMode.Dry.ToString())
                    {
                        if (CurrentAcStateData.CurrentAcInfo.Model == Constants.ModelMirai)
                        {
                            FanSpeedOpacity = Constants.Disabled;
                            UserDialogs.Instance.Toast(AppResources.ModelNotSupport_Error, TimeSpan.FromSeconds(3));
                        }
                        else
                        {
                            // Non-Mirai units mark fan speed as unsupported in Dry.
                            FanSpeedOpacity = Constants.NotSupported;
                        }
                    }
                    else
                    {
                        FanSpeedStatus(false);
                    }
                }
            }
            catch (Exception ex)
            {
                Helper.Utility.HandleExceptionWithoutAlert(ex);
            }
        }
        /// <summary>
        /// Each tap advances through the first five FanStatus entries, speeds 1 to 5, and wraps
        /// after 5. fanSpeed is the index of the next speed. When coming from auto or quiet, it
        /// steps back one so the first tap brings back the speed last shown.
        /// </summary>
        protected void FanSpeedStatus(bool isFromRemote, AcFanMode fanMode = AcFanMode.Invalid)
        {
            if (PowerButton.Equals(Constants.POWER_ON_IMAGE))
            {
                // Example: speed 3 was sent last, so fanSpeed is 3. After a tap on quiet, the next
                // speed tap steps back to 2 and sends speed 3 again.
                if (!isFromRemote && FanSpeedOpacity == Constants.Disabled && fanSpeed > 0)
                {
                    fanSpeed--;
                }
                FanSpeedOpacity = Constants.Enabled;
                AutoFanSpeedIconOpacity = Constants.Disabled;
                QuiteFanSpeedIconOpacity = Constants.Disabled;

                if (!isFromRemote)
                {

                    // For example, after speed 5 is shown fanSpeed is 5. It resets to 0, so the
                    // next tap sends speed 1.
                    if (fanSpeed == 5)
                    {
                        fanSpeed = 0;
                    }
                    // This loop body runs at most once because of the break.
                    while (fanSpeed < 5)
                    {
                        ImgFanSpeed = FanStatus.ElementAt(fanSpeed).Key;
                        AcConfiguration.AcFanModeData.AcFanMode = FanStatus.ElementAt(fanSpeed).Value;
                        AcConfiguration.AcFanModeData.CurrentValue = FanStatus.ElementAt(fanSpeed).Value.ToString();
                        AcConfiguration.AcFanModeData.IsModified = true;
                        RestartSendCommand();
                        fanSpeed++;
                        break;
                    }
                }
                else
                {
                    // A pushed speed is found by value. fanSpeed is not changed, so the next tap
                    // continues from the last tapped position.
                    foreach (var item in FanStatus)
                    {
                        if (item.Value == fanMode)
                        {
                            ImgFanSpeed = item.Key;
                            AcConfiguration.AcFanModeData.AcFanMode = item.Value;
                            AcConfiguration.AcFanModeData.CurrentValue = item.Value.ToString();
                        }
                    }
                }
            }
        }
        /// <summary>
        /// Builds an empty configuration. The first five FanStatus entries must stay the five
        /// speeds in order, because FanSpeedStatus indexes them by position.
        /// </summary>
        public void LoadAcConfiguration()
        {
            // Temparature and operationSettingsLookUpModel are not created here.
            // UpdateOperationSettingUI and UpdateUI fill them on the first load.
            AcConfiguration = new ACConfiguration();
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
            // A new table is built on each call, so the keys added below never clash.
            FanStatus = new Dictionary<string, AcFanMode>();
            FanStatus.Add("flow_5_1.png", AcFanMode.FanSpeed1);
            FanStatus.Add("flow_5_2.png", AcFanMode.FanSpeed2);
            FanStatus.Add("flow_5_3.png", AcFanMode.FanSpeed3);
            FanStatus.Add("flow_5_4.png", AcFanMode.FanSpeed4);
            FanStatus.Add("flow_5_5.png", AcFanMode.FanSpeed5);
            FanStatus.Add("func_icon_auto.png", AcFanMode.Auto);
            FanStatus.Add("func_icon_quite.png", AcFanMode.Quite);
        }
        /// <summary>
        /// Returns true only when the server reports every targeted unit as Connected. A failed
        /// call or an empty result gives false.
        /// </summary>
        private async Task<bool> GetACsConnectionStatus()
        {
            List<string> deviceUniqueIds;
            // The target list follows the same group, all, single order as RestartSendCommand.
            if (applySettingToGroup)
            {
                deviceUniqueIds = acidTobeSelected;
            }
            else if (applySettingToAll)
            {
                deviceUniqueIds = AllAcIds;
            }
            else
            {
                deviceUniqueIds = new List<string>() { Constants.ACtargetID };
            }
            // One request asks for the state of every targeted device.
            ACStateModel aCStateModel = await RestServices.GetDeviceState(deviceUniqueIds);
            bool isSuccess = true;
            if (aCStateModel != null && aCStateModel.IsSuccess && aCStateModel.ResObj != null && aCStateModel.ResObj.Length > 0)
            {
                // Example: two units, one reporting Connected and one reporting anything else,
                // give false.
                for (int x = 0; x < aCStateModel.ResObj.Length; x++)
                {
                    if (aCStateModel.ResObj[x].ConnectionState != ConnectionState.Connected.ToString())
                    {
                        isSuccess = false;
                    }
                }
            }
            else
            {
                isSuccess = false;
            }
            return isSuccess;
        }
        #region private method
        /// <summary>
        /// Starts the firmware version check for a single unit. It is skipped in group or all mode,
        /// and while the upgrade status is "2".
        /// </summary>
        protected virtual void CheckFirmwareUpdate()
        {
            try
            {
                if (!Helper.Utility.IsNetworkAvilable())
                {
                    Helper.Utility.ShowAlertMessageAysnc(AppResources.Alert, AppResources.DeviceisofflinePleasecheckinternetconnectivity);
                    return;
                }
                // A firmware check is offered only for a single unit, never for a group.
                if (!applySettingToAll && !applySettingToGroup)
                {
                    if (CurrentAcStateData.CurrentAcInfo != null)
                    {
                        // Status "2" is the value OnNavigatedTo sets while an OTA upgrade runs.
                        if (CurrentAcStateData?.CurrentAcInfo?.FirmwareUpgradeStatus != "2")
                        {
                            FirmwareServiceManager.Instance.CheckFirmwareLatestVersionAsync(_navigationService, Navigation, CurrentAcStateData.CurrentAcInfo);
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                if (!string.IsNullOrEmpty(ex.Message))
                {
                    // The first expired-token error shows the alert and opens the login page.
                    // App.IsTokenExpired keeps later ones from repeating it.
                    if (ex.Message.Contains(AppResources.TokenExpired) && !App.IsTokenExpired)
                    {
                        BasePageModel.ShowAlert(ex.Message);
                        App.IsTokenExpired = true;
                        ((App)Xamarin.Forms.Application.Current).InitializeLoginPage();
                    }
                    else if (!ex.Message.Contains(AppResources.TokenExpired))
                    {
                        // Other errors are logged without an alert.
                        Helper.Utility.HandleExceptionWithoutAlert(ex);
                    }
                }
            }
        }
        /// <summary>
        /// Retry after the wait for IoT hub registration. It reuses the known device state if there
        /// is one, to avoid a connection query.
        /// </summary>
        private async void WaitTimerElapsed(object sender, ElapsedEventArgs e)
        {
            // The timer is stopped and the handler detached before the await, so each arming fires
            // at most once.
            WaitRegisterMobileToIotHubTimer.Stop();
            WaitRegisterMobileToIotHubTimer.Elapsed -= WaitTimerElapsed;
            // System.Timers.Timer raises Elapsed on a thread-pool thread, so this reload starts
            // off the UI thread.
            if (CurrentAcStateData != null && CurrentAcStateData.CurrentAcInfo != null)
            {
                await bindapi(false, CurrentAcStateData.CurrentAcInfo.AcDeviceState);
            }
            else
            {
                await bindapi();
            }
        }
        /// <summary>
        /// Checks connectivity, optionally reloads the unit state, and redraws the screen. Until
        /// the phone is registered with the IoT hub, it shows offline and retries every second.
        /// </summary>
        protected virtual async Task bindapi(bool isRefresh = true, AcDeviceState acDeviceState = AcDeviceState.Invalid)
        {
            try
            {
                if (!Helper.Utility.IsNetworkAvilable())
                {
                    Helper.Utility.ShowAlertMessageAysnc(AppResources.Alert, AppResources.DeviceisofflinePleasecheckinternetconnectivity);
                    return;
                }
                // Until registration, nothing is fetched. The screen shows offline, and the timer
                // below tries again in one second.
                if (!Constants.isRegisteredMobileToIoTHub)
                {
                    IsLoading = true;
                    WaitRegisterMobileToIotHubTimer.Interval = 1000;
                    WaitRegisterMobileToIotHubTimer.AutoReset = false;
                    // The handler is removed and added again so repeated calls never attach it
                    // twice.
                    WaitRegisterMobileToIotHubTimer.Elapsed -= WaitTimerElapsed;
                    WaitRegisterMobileToIotHubTimer.Elapsed += WaitTimerElapsed;
                    WaitRegisterMobileToIotHubTimer.Start();
                    // The unit is shown as off without sending, because the remote flag is passed.
                    AcConfiguration.Power.CurrentValue = Constants.Power_Off_Cmd;
                    PowerButtonStatus(true);
                    IsDeviceOnline = false;
                    Selectedmode = AppResources.DeviceOffline;
                    return;
                }
                // Registration is done, so the waiting indicator is cleared.
                IsLoading = false;
                bool isSuccess = false;
                // Invalid means the state is not known, so the server is asked. Otherwise the
                // state passed in is used.
                if (acDeviceState == AcDeviceState.Invalid)
                {
                    // The loading dialog covers the connection query. The finally block hides it.
                    UserDialogs.Instance.ShowLoading(AppResources.LoadingACConfiguration);
                    isSuccess = await GetACsConnectionStatus();
                }
                else
                {
                    // A known state skips the server query. Only Connected counts as online.
                    isSuccess = acDeviceState == AcDeviceState.Connected;
                }

                if (isSuccess)
                {
                    IsDeviceOnline = true;
                }
                else
                {
                    // An offline unit is shown as off and no state is loaded.
                    AcConfiguration.Power.CurrentValue = Constants.Power_Off_Cmd;
                    // This takes the same offline path as the registration wait, with no send.
                    PowerButtonStatus(true);
                    IsDeviceOnline = false;
                    Selectedmode = AppResources.DeviceOffline;
                    return;
                }

                if (isRefresh == true)
                {
                    // The request names the unit by both its server id and its device id.
                    CurrentACstateRequest request = new CurrentACstateRequest
                    {
                        ACId = Constants.ACID,
                        ACDeviceUniqueId = Constants.ACtargetID
                    };
                    ACDeviceServices aCDevicesService = new ACDeviceServices();
                    // The using block closes this loading dialog when the state call returns or
                    // throws.
                    using (var context = UserDialogs.Instance.Loading(AppResources.LoadingACConfiguration))
                    {
                        CurrentAcStateData = await aCDevicesService.GetCurrentACState(request);

                    }
                    // A failed or empty response offers retry. The redraw below then shows the
                    // retry alert again for an unsuccessful response, and ShowRetryAlert opens
                    // only one.
                    if (CurrentAcStateData == null || !CurrentAcStateData.IsSuccess)
                    {
                        ShowRetryAlert();
                    }
                }

                // The redraw also runs when isRefresh is false, using the state already held in
                // CurrentAcStateData.
                UpdateOperationSettingUI();

            }
            catch (Exception ex)
            {
                if (!string.IsNullOrEmpty(ex.Message))
                {
                    // Same expired-token handling as in CheckFirmwareUpdate.
                    if (ex.Message.Contains(AppResources.TokenExpired) && !App.IsTokenExpired)
                    {
                        BasePageModel.ShowAlert(ex.Message);
                        App.IsTokenExpired = true;
                        ((App)Xamarin.Forms.Application.Current).InitializeLoginPage();
                    }
                    else if (!ex.Message.Contains(AppResources.TokenExpired))
                    {
                        Helper.Utility.HandleExceptionWithoutAlert(ex);
                    }
                }
            }
            finally
            {
                // The loading dialog is always hidden, including on early returns and errors.
                UserDialogs.Instance.HideLoading();
                IsViewReady = true;
            }
        }
        /// <summary>
        /// Redraws every control from the server state. The order matters: power first, then mode
        /// and its lookup entry, then merits, fan, power selection and swing, because later steps
        /// read the opacities and values set by earlier ones.
        /// </summary>
        public void UpdateOperationSettingUI()
        {
            if (CurrentAcStateData != null)
            {
                CommandParser commandParser = new CommandParser();

                // The LED button on the Wi-Fi adapter page is turned on for these three models
                // only.
                if (CurrentAcStateData.CurrentAcInfo.Model == Constants.ModelMelvirix || CurrentAcStateData.CurrentAcInfo.Model == Constants.ModelMirai
                    || CurrentAcStateData.CurrentAcInfo.Model == Constants.ModelAiry)
                {
                    WifiAdapterSettingPageViewModel.ledbuttonEnable = true;
                }
                else
                {
                    WifiAdapterSettingPageViewModel.ledbuttonEnable = false;
                }
                // The raw state string is parsed into the command model that the rest of this
                // method reads.
                CommandToACConfiguration = commandParser.PopulateFCUAcCommandModel(CurrentAcStateData?.CurrentAcInfo?.ACStateData);

                // The temperature map is rebuilt from scratch. Later code indexes it by mode, so
                // every mode read later must come from modeValues.
                AcConfiguration.Temparature = new Dictionary<AcMode, Temperature>();
                // A response that is not successful shows the retry alert and leaves the screen as
                // it is.
                if (CurrentAcStateData.IsSuccess)
                {
                    if (CurrentAcStateData.CurrentAcInfo.ACStateData != null)
                    {
                        // The mode records come straight from the response, so their Temp values
                        // are changed in place below.
                        ModeValues = CurrentAcStateData.CurrentAcInfo.modeValues;

                        if (ModeValues != null)
                        {
                            foreach (var record in ModeValues)
                            {
                                // Mode temperatures arrive as hex. For example, "1A" gives "26".
                                // For the current mode, the value parsed from the command string
                                // is used instead.
                                record.Temp = int.Parse(record.Temp, NumberStyles.HexNumber).ToString();
                                //Just to make sure
                                if (record.Mode == CommandToACConfiguration.mode)
                                {
                                    record.Temp = CommandToACConfiguration.Temperature;
                                }

                                AcConfiguration.Temparature.Add
                                (
                                    record.Mode,
                                    new Temperature()
                                    {
                                        CurrentValue = Convert.ToInt32(record.Temp)
                                    }
                                );
                            }
                        }
                        // Without a parsed command model, only the timer, self-clean and room
                        // temperature steps run.
                        if (CommandToACConfiguration != null)
                        {
                            AcConfiguration.Power.PowerState = CommandToACConfiguration.onOff;
                            if (AcConfiguration.Power.PowerState.ToString().Equals(Constants.PowerState.On.ToString()))
                            {
                                IsScrollEnabled = true;
                                // A pending ON timer keeps the unit looking off, even though it
                                // reports On.
                                if (_isTimerOnModeSet)
                                {
                                    PowerButton = Constants.POWER_OFF_IMAGE;
                                    AcConfiguration.Power.CurrentValue = Constants.Power_Off_Cmd;
                                    Selectedmode = AppResources.Off;
                                    SwingConfigViewModel.IsSwingConfigVisible = false;
                                }
                                else
                                {
                                    PowerButton = Constants.POWER_ON_IMAGE;
                                    AcConfiguration.Power.CurrentValue = Constants.Power_On_Cmd;
                                }
                            }
                            else if (AcConfiguration.Power.PowerState.ToString().Equals(Constants.PowerState.Off.ToString()))
                            {
                                IsScrollEnabled = false;
                                // An off unit shows the off background and label whatever its
                                // mode.
                                PowerButton = Constants.POWER_OFF_IMAGE;
                                AcConfiguration.Power.CurrentValue = Constants.Power_Off_Cmd;
                                BackgroundColors = Constants.OffModeImage;
                                Selectedmode = AppResources.Off;
                                SwingConfigViewModel.IsSwingConfigVisible = false;
                            }

                            // Both the enum and its name are stored. UpdateUI uses the enum, and
                            // the handlers compare the name.
                            AcConfiguration.Mode.AcMode = CommandToACConfiguration.mode;
                            AcConfiguration.Mode.CurrentValue = CommandToACConfiguration.mode.ToString();

                            if (CurrentAcStateData.CurrentAcInfo.MeritFeature != null)
                            {
                                // Lorsavia support is rebuilt for each load. In group mode the extra
                                // merit list passed in at navigation is added.
                                lorsaviaVersion = new LorsaviaVersion(CurrentAcStateData.CurrentAcInfo.MeritFeature, CurrentAcStateData.CurrentAcInfo.Model);
                                if (AdditionalMeritFeatures != null)
                                {
                                    lorsaviaVersion.SetAdditionalMeritFeatureListForGroup(AdditionalMeritFeatures);
                                }

                                // Pure is applied only when the version supports it. Otherwise its
                                // icon keeps its earlier opacity.
                                if (lorsaviaVersion.IsPureSupported)
                                {
                                    AcConfiguration.Pure.CurrentValue = CommandToACConfiguration.useAirPueIon;
                                    PureStateHandler(true);
                                }
                                // Unsupported merits are dimmed before UpdateUI applies the mode's
                                // own rules.
                                DisableUnsupportedMeritFeatures();
                            }

                            bool is8c = false;
                            // SelectedMeritFeature must be non-empty here, because Substring on an
                            // empty string throws.
                            if ("0" + CommandToACConfiguration.SelectedMeritFeature.Substring(CommandToACConfiguration.SelectedMeritFeature.Length - 1) == Constants.MeritFeature8cON)
                                is8c = true;
                            // The mode redraw needs the temperature map and lorsaviaVersion, both
                            // set above.
                            UpdateUI(AcConfiguration.Mode.AcMode, isFromRemote: true, is8c);
                            ModeValues = CurrentAcStateData.CurrentAcInfo.modeValues;
                            // The fan mode is set after UpdateUI, because EnableSelectedMode may
                            // have forced it to auto for Dry.
                            AcConfiguration.AcFanModeData.AcFanMode = CommandToACConfiguration.airFlow;
                            AcConfiguration.AcFanModeData.CurrentValue = CommandToACConfiguration.airFlow.ToString();
                            if (AcConfiguration.Mode.AcMode == AcMode.Fan)
                            {
                                // Fan mode has a fixed set point, so the view is told to switch
                                // its temperature display.
                                MessagingCenter.Send<ACOperationSettingsPageViewModel>(this, Constants.FAN_MODE_DATA_SOURCE);
                            }
                            if (FanStatus.ContainsValue(AcConfiguration.AcFanModeData.AcFanMode))
                            {
                                var result = FanStatus.Where(x => x.Value == AcConfiguration.AcFanModeData.AcFanMode);

                                // Auto and quiet disable the speed control. In Dry on Airy or
                                // Melvirix they mark the other fan controls as not supported.
                                // Mirai always keeps them just off.
                                if (result.FirstOrDefault().Value.ToString().Equals(Constants.Auto))
                                {
                                    AcConfiguration.AcFanModeData.CurrentValue = result.FirstOrDefault().Value.ToString();
                                    if ((CurrentAcStateData.CurrentAcInfo.Model.Equals(Constants.ModelAiry) ||
                                        CurrentAcStateData.CurrentAcInfo.Model.Equals(Constants.ModelMelvirix)) &&
                                        !CommandToACConfiguration.mode.Equals(AcMode.Dry)
                                        || CurrentAcStateData.CurrentAcInfo.Model.Equals(Constants.ModelMirai))
                                    {
                                        AutoFanSpeedIconOpacity = Constants.Enabled;
                                        FanSpeedOpacity = Constants.Disabled;
                                        QuiteFanSpeedIconOpacity = Constants.Disabled;
                                    }
                                    else
                                    {
                                        AutoFanSpeedIconOpacity = Constants.Enabled;
                                        FanSpeedOpacity = Constants.NotSupported;
                                        QuiteFanSpeedIconOpacity = Constants.NotSupported;
                                    }
                                    AcConfiguration.AcFanModeData.CurrentValue = result.FirstOrDefault().Value.ToString();
                                }
                                else if (result.FirstOrDefault().Value.ToString().Equals(Constants.Quite))
                                {
                                    AcConfiguration.AcFanModeData.CurrentValue = result.FirstOrDefault().Value.ToString();
                                    if ((CurrentAcStateData.CurrentAcInfo.Model.Equals(Constants.ModelAiry) ||
                                        CurrentAcStateData.CurrentAcInfo.Model.Equals(Constants.ModelMelvirix)) &&
                                        (!CommandToACConfiguration.mode.Equals(AcMode.Dry)) || CurrentAcStateData.CurrentAcInfo.Model.Equals(Constants.ModelMirai)
                                        )
                                    {
                                        AutoFanSpeedIconOpacity = Constants.Disabled;
                                        FanSpeedOpacity = Constants.Disabled;
                                        QuiteFanSpeedIconOpacity = Constants.Enabled;
                                    }
                                    else
                                    {
                                        AutoFanSpeedIconOpacity = Constants.NotSupported;
                                        FanSpeedOpacity = Constants.NotSupported;
                                        QuiteFanSpeedIconOpacity = Constants.Enabled;
                                    }
                                    AcConfiguration.AcFanModeData.CurrentValue = result.FirstOrDefault().Value.ToString();
                                }
                                else
                                {
                                    // A plain speed only sets the speed icon. The opacities come
                                    // from EnableSelectedMode.
                                    ImgFanSpeed = result.FirstOrDefault().Key;
                                    AcConfiguration.AcFanModeData.CurrentValue = result.FirstOrDefault().Value.ToString();
                                }

                            }
                            else if (AcConfiguration.AcFanModeData.AcFanMode.ToString() == Constants.Auto)
                            {
                                AutoFanSpeedIconOpacity = Constants.Enabled;
                                if (AcConfiguration.Mode.CurrentValue.Equals(SmartAC.Helper.AcMode.Dry.ToString())
                                    && (CurrentAcStateData.CurrentAcInfo.Model == Constants.ModelAiry ||
                                        CurrentAcStateData.CurrentAcInfo.Model == Constants.ModelMelvirix))
                                {
                                    FanSpeedOpacity = Constants.NotSupported;
                                }
                                else
                                {
                                    FanSpeedOpacity = Constants.Disabled;
                                }
                            }

                            AcConfiguration.PowerSelection.CurrentValue = CommandToACConfiguration.PowerSelection;
                            AcConfiguration.PowerSelection.MaxValue = AcConfiguration.operationSettingsLookUpModel._powerSelMax;
                            // The power selection range comes from the lookup entry of the current
                            // mode.
                            AcConfiguration.PowerSelection.MinValue = AcConfiguration.operationSettingsLookUpModel._powerSelMin;

                            // PowerSelectionStatus acts only while on. The switch below sets the
                            // icon regardless of power, so an off unit still shows its stored
                            // selection.
                            PowerSelectionStatus(true);
                            switch (AcConfiguration.PowerSelection.CurrentValue)
                            {
                                case Constants.PowerSelSaving:
                                    PowerselIcon = "func_icon_pwsel_50.png";
                                    AcConfiguration.PowerSelection.CurrentValue = Constants.PowerSelSaving;
                                    break;
                                case Constants.PowerSelNormal:
                                    PowerselIcon = "func_icon_pwsel_75.png";
                                    AcConfiguration.PowerSelection.CurrentValue = Constants.PowerSelNormal;
                                    break;
                                case Constants.PowerSelOff:
                                    PowerselIcon = "func_icon_pwsel_100.png";
                                    AcConfiguration.PowerSelection.CurrentValue = Constants.PowerSelOff;
                                    break;
                            }

                            // Passing true makes the fireplace icon be set directly rather than
                            // cycled.
                            ApplyMeritFeatureChanges(CommandToACConfiguration.SelectedMeritFeature, true);

                            AcConfiguration.Swing.SwingData = CommandToACConfiguration.airSwing;
                            // The swing code is kept as the enum's number in text, the form
                            // UpdateSwingUI matches.
                            AcConfiguration.Swing.CurrentValue = ((int)CommandToACConfiguration.airSwing).ToString();
                            SwingCommandStatus(true);
                            // In group or all mode there is no single scheduler, so its icon is
                            // left as is.
                            if (!applySettingToAll && !applySettingToGroup)
                            {
                                SetSchedulerOnOffIcon(CommandToACConfiguration.SchedulerStatus);
                            }
                        }
                        // A pending timer event from a push is shown once, then its flag is
                        // cleared.
                        if (Constants.timerFired)
                        {
                            Timer();
                            Constants.timerFired = false;
                        }

                        // The self-clean field is read from the same raw string after the redraw,
                        // so a clean cycle replaces the normal display.
                        cleanOperation(CurrentAcStateData.CurrentAcInfo.ACStateData);
                        IndoorAndOutdoorTemperature();
                    }
                    else
                    {
                        ShowRetryAlert();
                    }
                }
                else
                {
                    ShowRetryAlert();
                }
            }
        }

        /// <summary>
        /// Asks to retry loading or leave the page. The flag keeps more than one copy of the alert
        /// from opening.
        /// </summary>
        protected void ShowRetryAlert()
        {
            if (!isRetryAlertVisible)
            {
                isRetryAlertVisible = true;
                // The dialog runs on the UI thread, so it can be called from the loading path on
                // any thread.
                Device.BeginInvokeOnMainThread(async () =>
                {
                    var result = await UserDialogs.Instance.ConfirmAsync(new ConfirmConfig
                    {
                        Title = AppResources.Alert,
                        Message = AppResources.FailToFetchACDetails,
                        OkText = AppResources.RetryCaps,
                        CancelText = AppResources.CancelCaps
                    });
                    if (result)
                    {
                        // The flag is cleared before the reload, so a second failure can show the
                        // alert again.
                        isRetryAlertVisible = false;
                        await bindapi();
                    }
                    else
                    {
                        isRetryAlertVisible = false;
                        // Cancel leaves the screen without loading state.
                        await _navigationService.GoBackAsync();
                    }
                });
            }
        }
        /// <summary>
        /// Greys out the merits that the Lorsavia version does not support.
        /// </summary>
        protected void DisableUnsupportedMeritFeatures()
        {
            // Unsupported merits are dimmed, not marked as not supported. The toast in
            // HanldeMeritFeature then still shows for them.
            foreach (var merit in lorsaviaVersion.UnSupportedMeritFeatures)
            {
                switch (merit)
                {
                    case MeritFeature.Eco:
                        EcoIconOpacity = Constants.Disabled;
                        break;
                    case MeritFeature.EightC:
                        EightDegreeIconOpacity = Constants.Disabled;
                        break;
                    case MeritFeature.FirePlace:
                        FirePlaceOpaciy = Constants.Disabled;
                        break;
                    case MeritFeature.Floor:
                        FloorIconOpacity = Constants.Disabled;
                        break;
                    case MeritFeature.HighPower:
                        HiPowerIconOpacity = Constants.Disabled;
                        break;
                    case MeritFeature.Pure:
                        PureIconOpacity = Constants.Disabled;
                        break;
                    case MeritFeature.Silent:
                        SilentOpacity = Constants.Disabled;
                        break;
                }
            }
        }
        /// <summary>
        /// Indoor and outdoor readings of 127 or -128 are shown as "--", and 126 is shown as -1.
        /// These rewrites change the shared Constants values as well.
        /// </summary>
        protected void IndoorAndOutdoorTemperature()
        {
            if (Constants.IndoorTemperature == 127.ToString() || Constants.IndoorTemperature == (-128).ToString())
            {
                Constants.IndoorTemperature = "--";
            }
            if (Constants.oudoorTemperature == 127.ToString() || Constants.oudoorTemperature == (-128).ToString())
            {
                Constants.oudoorTemperature = "--";
            }
            // A null reading shows the placeholder with no space or unit. Example: "127" has
            // already become "--", so it shows " --" with the Celsius mark.
            if (Constants.IndoorTemperature != null)
            {
                if (Constants.IndoorTemperature == 126.ToString())
                {
                    IndoorTemp = AppResources.IndoorTemp + " -1" + AppResources.C;
                }
                else
                {
                    IndoorTemp = AppResources.IndoorTemp + " " + Constants.IndoorTemperature + AppResources.C;
                }
            }
            else
            {
                IndoorTemp = AppResources.IndoorTemp + "--";
            }

            // Outdoor readings follow the same rules as indoor ones.
            if (Constants.oudoorTemperature != null)
            {
                if (Constants.oudoorTemperature == 126.ToString())
                {
                    OutdoorTemp = AppResources.OutdoorTemp + " -1" + AppResources.C;
                }
                else
                {
                    OutdoorTemp = AppResources.OutdoorTemp + " " + Constants.oudoorTemperature + AppResources.C;
                }

            }
            else
            {
                OutdoorTemp = AppResources.OutdoorTemp + "--";
            }


        }
        /// <summary>
        /// Rules per mode. A mode where _fanMin equals _fanMax (Dry) has no speed choice. Fan mode
        /// has a fixed 22. Only Heat allows Save, Floor and Fireplace.
        /// </summary>
        protected void InitializeModes()
        {
            lookUptable = new List<OperationSettingsLookUpModel>
            {
               new OperationSettingsLookUpModel
               {
                   // Auto: set points 17 to 30, fan range 1 to 7, swing, Pure and power selection
                   // levels 1 to 3. High Power, Eco (the Sleep flag) and Silent are allowed, and
                   // the Heat-only merits are not.
                   _modeValue = "Auto",
                    _minTemp= 17,
                    _maxTemp =30,
                    _fanMin = 1,
                    _fanMax = 7,
                    _pure = 1,
                    _powerSelMin = 1,
                    _powerSelMax = 3,
                    _Swing = 1,
                    backgroundColor = "AutomodeImage",
                    _modeImage = "Auto",
                    HighPower = 1,
                    Sleep= 1,
                    Silent1 = 1,
                    Silent2 = 1,
                    Save = 0,
                    SleepCare = 0,
                    Floor = 0,
                    FirePlace1 = 0,
                    FirePlace2 = 0
               },
               new OperationSettingsLookUpModel
               {
                   _modeValue = "Cool",
                    _minTemp= 17,
                    _maxTemp =30,
                    _fanMin = 1,
                    _fanMax = 7,
                    _pure = 1,
                    _powerSelMin = 1,
                    _powerSelMax = 3,
                    _Swing = 1,
                    backgroundColor = "ColdmodeImage",
                    _modeImage = "Cool",
                     HighPower = 1,
                    Sleep= 1,
                    Silent1 = 1,
                    Silent2 = 1,
                    Save = 0,
                    SleepCare = 0,
                    Floor = 0,
                    FirePlace1 = 0,
                    FirePlace2 = 0
               },
               new OperationSettingsLookUpModel
               {
                   _modeValue = "Dry",
                    _minTemp= 17,
                    _maxTemp =30,
                    _fanMin = 6,
                    _fanMax = 6,
                    _pure = 1,
                    _powerSelMin = 1,
                    _powerSelMax = 3,
                    _Swing = 1,
                    backgroundColor = "DrymodeImage",
                    _modeImage = "Dry",
                    HighPower = 0,
                    Sleep= 0,
                    Silent1 = 0,
                    Silent2 = 0,
                    Save = 0,
                    SleepCare = 0,
                    Floor = 0,
                    FirePlace1 = 0,
                    FirePlace2 = 0
               },
                new OperationSettingsLookUpModel
               {
                   _modeValue = "Heat",
                    _minTemp= 17,
                    _maxTemp =30,
                    _fanMin = 1,
                    _fanMax = 7,
                    _pure = 1,
                    _powerSelMin = 1,
                    _powerSelMax = 3,
                    _Swing = 1,
                    backgroundColor = "HeatmodeImage",
                    _modeImage = "Heat",
                    HighPower = 1,
                    Sleep= 1,
                    Silent1 = 1,
                    Silent2 = 1,
                    Save = 1,
                    SleepCare = 1,
                    Floor = 1,
                    FirePlace1 = 1,
                    FirePlace2 = 1
               },
                 new OperationSettingsLookUpModel
               {
                   _modeValue = "Fan",
                    _minTemp= 22,
                    _maxTemp =22,
                    _fanMin = 1,
                    _fanMax = 7,
                    _pure = 1,
                    _powerSelMin = 1,
                    _powerSelMax = 3,
                    _Swing = 1,
                    backgroundColor = "FanmodeImage",
                    _modeImage = "Fan",
                     HighPower = 0,
                    Sleep= 0,
                    Silent1 = 0,
                    Silent2 = 0,
                    Save = 0,
                    SleepCare = 0,
                    Floor = 0,
                    FirePlace1 = 0,
                    FirePlace2 = 0
               },
            };
        }
        protected void UpdateUI(SmartAC.Helper.AcMode modeValue, bool isFromRemote, bool is8cReceivedFromRemote = false)
        {
            // The mode must be one of the five in lookUptable. Otherwise the lookup entry is null
            // and the next line throws.
            AcConfiguration.operationSettingsLookUpModel = lookUptable.Where(x => x._modeValue.Equals(modeValue.ToString())).FirstOrDefault();
            // EnableSelectedMode overwrites this in each of its five cases when state is loaded.
            // The lookup name stays only while CurrentAcStateData is null.
            BackgroundColors = AcConfiguration.operationSettingsLookUpModel.backgroundColor;
            // The lookup entry's mode name, not the enum, chooses the case in EnableSelectedMode.
            EnableSelectedMode(AcConfiguration.operationSettingsLookUpModel._modeValue, isFromRemote, is8cReceivedFromRemote);
        }
        /// <summary>
        /// Resets every mode button to unselected, sets fan support from the lookup entry, then
        /// selects the given mode and applies that mode's merit rules.
        /// </summary>
        protected virtual void EnableSelectedMode(string modeValue, bool isFromRemote,
            bool is8cReceivedFromRemote)
        {
            Automodebutton = Constants.Automodebutton1;
            ColdmodeButton = Constants.ColdmodeButton1;
            Drymodebutton = Constants.Drymodebutton1;
            HotmodeButton = Constants.HotmodeButton1;
            FanmodeButton = Constants.FanmodeButton1;
            // Only the Dry entry has equal fan limits. There the fan is forced to auto and speed
            // and quiet become unsupported.
            if (AcConfiguration.operationSettingsLookUpModel._fanMax == AcConfiguration.operationSettingsLookUpModel._fanMin)
            {
                IsFanSpeedSupported = false;
                IsAutoSupported = true;
                IsQuietSupported = false;
                FanSpeedOpacity = Constants.NotSupported;
                AutoFanSpeedIconOpacity = Constants.Enabled;
                QuiteFanSpeedIconOpacity = Constants.NotSupported;
                AcConfiguration.AcFanModeData.AcFanMode = AcFanMode.Auto;
                AcConfiguration.AcFanModeData.CurrentValue = AcFanMode.Auto.ToString();
            }
            else
            {
                IsFanSpeedSupported = true;
                IsAutoSupported = true;
                IsQuietSupported = true;
                // Fan codes 41 to 43 are shown as auto and 31 as quiet, in the same way as the
                // named values.
                if (AcConfiguration.AcFanModeData.CurrentValue != null 
                    && (AcConfiguration.AcFanModeData.CurrentValue.Equals(Constants.Auto)
                    || AcConfiguration.AcFanModeData.CurrentValue.Equals("41")
                    || AcConfiguration.AcFanModeData.CurrentValue.Equals("42")
                    || AcConfiguration.AcFanModeData.CurrentValue.Equals("43")))
                {
                    AutoFanSpeedIconOpacity = Constants.Enabled;
                    FanSpeedOpacity = Constants.Disabled;
                    QuiteFanSpeedIconOpacity = Constants.Disabled;
                }
                else if (AcConfiguration.AcFanModeData.CurrentValue != null 
                    && (AcConfiguration.AcFanModeData.CurrentValue.Equals(Constants.Quite)
                    || AcConfiguration.AcFanModeData.CurrentValue.Equals("31")))
                {
                    QuiteFanSpeedIconOpacity = Constants.Enabled;
                    FanSpeedOpacity = Constants.Disabled;
                    AutoFanSpeedIconOpacity = Constants.Disabled;
                }
                else
                {
                    // Any other stored fan value counts as a fixed speed.
                    FanSpeedOpacity = Constants.Enabled;
                    QuiteFanSpeedIconOpacity = Constants.Disabled;
                    AutoFanSpeedIconOpacity = Constants.Disabled;
                }

            }
            if (CurrentAcStateData != null)
            {
                // Mode buttons and merit rules are applied only once state is loaded, because the
                // cases read the model.
                switch (modeValue)
                {
                    case "Auto":
                        {
                            Automodebutton = Constants.Automodebutton;
                            // Indexing the map throws if the mode has no entry, which stops the
                            // whole redraw.
                            var automode = AcConfiguration.Temparature[AcMode.Auto];
                            if (PowerButton.Equals(Constants.POWER_ON_IMAGE))
                            {
                                Selectedmode = AppResources.Auto;
                                BackgroundColors = Constants.AutomodeImage;
                                if (AcConfiguration.Temparature != null)
                                {
                                    // The temperature is marked as modified, so it goes out with
                                    // the next command.
                                    automode.IsModified = true;
                                    // A stored temperature of 0 means no value, so the temperature
                                    // from the command string is shown instead.
                                    MessagingCenter.Send<ACOperationSettingsPageViewModel, string>(this, Constants.MESSAGE_RECEIVED, (!(automode.CurrentValue.ToString() == "0") ? automode.CurrentValue.ToString() : CommandToACConfiguration.Temperature));
                                }
                            }
                            else
                            {
                                BackgroundColors = Constants.OffModeImage;
                                MessagingCenter.Send<ACOperationSettingsPageViewModel, string>(this, Constants.MESSAGE_RECEIVED, (!(automode.CurrentValue.ToString() == "0") ? automode.CurrentValue.ToString() : CommandToACConfiguration.Temperature));
                            }
                            // Mirai follows its own dimming rules. Other models turn merits off
                            // and mark the Heat-only ones as not supported.
                            if (CurrentAcStateData.CurrentAcInfo.Model == Constants.ModelMirai)
                            {
                                DisableforMirai();
                            }
                            else
                            {
                                DisableAllMeritFeature();
                                MeritfeaturesNotSupported();
                            }
                            break;
                        }
                    case Constants.ColdmodeValue:
                        {
                            ColdmodeButton = Constants.ColdmodeButton;
                            var coldMode = AcConfiguration.Temparature[AcMode.Cool];
                            if (PowerButton.Equals(Constants.POWER_ON_IMAGE))
                            {
                                Selectedmode = AppResources.Cool;
                                BackgroundColors = Constants.ColdmodeImage;
                                if (AcConfiguration.Temparature != null)
                                {
                                    coldMode.IsModified = true;
                                    MessagingCenter.Send<ACOperationSettingsPageViewModel, string>(this, Constants.MESSAGE_RECEIVED, (!(coldMode.CurrentValue.ToString() == "0") ? coldMode.CurrentValue.ToString() : CommandToACConfiguration.Temperature));
                                }                                
                            }
                            else
                            {
                                BackgroundColors = Constants.OffModeImage;
                                MessagingCenter.Send<ACOperationSettingsPageViewModel, string>(this, Constants.MESSAGE_RECEIVED, (!(coldMode.CurrentValue.ToString() == "0") ? coldMode.CurrentValue.ToString() : CommandToACConfiguration.Temperature));
                            }
                            if (CurrentAcStateData.CurrentAcInfo.Model == Constants.ModelMirai)
                            {
                                DisableforMirai();
                            }
                            else
                            {
                                DisableAllMeritFeature();
                                MeritfeaturesNotSupported();
                            }
                            break;
                        }
                    case Constants.DrymodeValue:
                        {
                            Drymodebutton = Constants.Drymodebutton;
                            var drymode = AcConfiguration.Temparature[AcMode.Dry];
                            if (PowerButton.Equals(Constants.POWER_ON_IMAGE))
                            {
                                Selectedmode = AppResources.Dry;
                                BackgroundColors = Constants.DrymodeImage;
                                if (AcConfiguration.Temparature != null)
                                {
                                    drymode.IsModified = true;
                                    MessagingCenter.Send<ACOperationSettingsPageViewModel, string>(this, Constants.MESSAGE_RECEIVED, (!(drymode.CurrentValue.ToString() == "0") ? drymode.CurrentValue.ToString() : CommandToACConfiguration.Temperature));
                                }
                            }
                            else
                            {
                                BackgroundColors = Constants.OffModeImage;
                                MessagingCenter.Send<ACOperationSettingsPageViewModel, string>(this, Constants.MESSAGE_RECEIVED, (!(drymode.CurrentValue.ToString() == "0") ? drymode.CurrentValue.ToString() : CommandToACConfiguration.Temperature));
                            }
                            if (CurrentAcStateData.CurrentAcInfo.Model == Constants.ModelMirai)
                            {
                                // On Mirai, Dry leaves the fan controls usable but dimmed,
                                // overriding the not-supported state set above.
                                FanSpeedOpacity = Constants.Disabled;
                                IsFanSpeedSupported = true;
                                IsQuietSupported = true;
                                QuiteFanSpeedIconOpacity = Constants.Disabled;
                                DisableforMirai();
                            }
                            else
                            {
                                // Other models in Dry mark every fan and merit control except auto
                                // as not supported.
                                DisableAllMeritFeature();
                                MeritfeaturesNotSupported();
                                FanSpeedOpacity = Constants.NotSupported;
                                QuiteFanSpeedIconOpacity = Constants.NotSupported;
                                EcoIconOpacity = Constants.NotSupported;
                                HiPowerIconOpacity = Constants.NotSupported;
                                SilentOpacity = Constants.NotSupported;
                            }
                            break;
                        }
                    case "Heat":
                        {
                            var hotMode = AcConfiguration.Temparature[AcMode.Heat];
                            // The heat set point is always marked, so the heat range goes out with
                            // the next command.
                            hotMode.IsModified = true;
                            HotmodeButton = Constants.HotmodeButton;
                            if (PowerButton.Equals(Constants.POWER_ON_IMAGE))
                            {
                                Selectedmode = AppResources.Heat;
                                BackgroundColors = Constants.HeatmodeImage;
                            }
                            else
                            {
                                BackgroundColors = Constants.OffModeImage;
                            }
                            if (CurrentAcStateData.CurrentAcInfo.Model == Constants.ModelMirai)
                            {
                                DisableforMirai();
                            }
                            else
                            {
                                DisableAllMeritFeature();
                            }
                            if (AcConfiguration.Temparature != null)
                            {
                                // The heat set point read here decides whether the 8°C range and
                                // icon are shown.
                                var is16degreeCenter = hotMode.CurrentValue;
                                // A heat set point below the 8°C threshold means the unit is in
                                // 8°C mode, so the 8°C range and icon are used.
                                if (is16degreeCenter < Constants.DefaultLorsaviaTemperatureTo8CSupport && (lorsaviaVersion?.Is8CSupported ?? false))
                                {
                                    Constants._is8cMeritSelected = true;
                                    AcConfiguration.EightDegreeTemperature = is16degreeCenter + Constants.Plus16;
                                    SetTempRangeUIByModelAndLorsavia(hotMode.CurrentValue.ToString());
                                    EightDegreeIconOpacity = Constants.Enabled;
                                    AcConfiguration.SelectedMeritFeature.CurrentValue = CombineMeritAandB(Constants.MeritFeature8cON);
                                }
                                else
                                {
                                    Constants._is8cMeritSelected = false;
                                    AcConfiguration.EightDegreeTemperature = is16degreeCenter;
                                    SetTempRangeUIByModelAndLorsavia(hotMode.CurrentValue.ToString());
                                    EightDegreeIconOpacity = Constants.Disabled;
                                    // The off code is merged, so a fireplace level in the B half
                                    // stays while 8°C is cleared.
                                    AcConfiguration.SelectedMeritFeature.CurrentValue = CombineMeritAandB(Constants.MeritFeatureOff);
                                }
                            }
                            break;
                        }
                    case "Fan":
                        {
                            FanmodeButton = Constants.FanmodeButton;
                            if (PowerButton.Equals(Constants.POWER_ON_IMAGE))
                            {
                                Selectedmode = AppResources.Fan;
                                BackgroundColors = Constants.FanmodeImage;
                                // Fan mode has a fixed set point, so the view switches its
                                // temperature display only while on.
                                MessagingCenter.Send<ACOperationSettingsPageViewModel>(this, Constants.FAN_MODE_DATA_SOURCE);
                            }
                            else
                            {
                                BackgroundColors = Constants.OffModeImage;

                            }
                            if (CurrentAcStateData.CurrentAcInfo.Model == Constants.ModelMirai)
                            {
                                DisableforMirai();
                            }
                            else
                            {
                                // Fan mode allows no merit on non-Mirai models. Eco, High Power
                                // and Silent are also marked as not supported.
                                DisableAllMeritFeature();
                                MeritfeaturesNotSupported();
                                EcoIconOpacity = Constants.NotSupported;
                                HiPowerIconOpacity = Constants.NotSupported;
                                SilentOpacity = Constants.NotSupported;
                            }
                            break;
                        }
                }
            }
        }
        /// <summary>
        /// Marks the three Heat-only merits as not supported.
        /// </summary>
        protected void MeritfeaturesNotSupported()
        {
            try
            {
                EightDegreeIconOpacity = Constants.NotSupported;
                FirePlaceOpaciy = Constants.NotSupported;
                FloorIconOpacity = Constants.NotSupported;
            }
            catch (Exception ex)
            {
                Helper.Utility.HandleExceptionWithoutAlert(ex);
            }
        }
        /// <summary>
        /// Tap handler for Heat. It acts only while the power button shows on.
        /// </summary>
        protected void HotModeActions()
        {
            try
            {
                if (PowerButton != null && PowerButton.Equals(Constants.POWER_ON_IMAGE))
                {
                    HotModeState(false);
                }
            }
            catch (Exception ex)
            {
                Helper.Utility.HandleExceptionWithoutAlert(ex);
            }
        }
        protected void FanModeActions()
        {
            try
            {
                if (PowerButton != null && PowerButton.Equals(Constants.POWER_ON_IMAGE))
                {
                    FanModeState(false);
                }
            }
            catch (Exception ex)
            {
                Helper.Utility.HandleExceptionWithoutAlert(ex);
            }
        }
        protected void ShowColdModeAction()
        {
            try
            {
                if (PowerButton != null && PowerButton.Equals(Constants.POWER_ON_IMAGE))
                {
                    ColdModeState(false);
                }
            }
            catch (Exception ex)
            {
                Helper.Utility.HandleExceptionWithoutAlert(ex);
            }
        }
        protected void AutoModeActions()
        {
            try
            {
                if (PowerButton != null && PowerButton.Equals(Constants.POWER_ON_IMAGE))
                {
                    AutoModeState(false);
                }
            }
            catch (Exception ex)
            {
                Helper.Utility.HandleExceptionWithoutAlert(ex);
            }
        }
        protected void DryModeActions()
        {
            try
            {
                if (PowerButton != null && PowerButton.Equals(Constants.POWER_ON_IMAGE))
                {
                    DryModeState(false);
                }
            }
            catch (Exception ex)
            {
                Helper.Utility.HandleExceptionWithoutAlert(ex);
            }
        }

        /// <summary>
        /// The mode setters refuse unsupported modes only for taps, so a pushed mode is always
        /// shown. Taps also reset the merit to off and send.
        /// </summary>
        protected void FanModeState(bool isFromRemote)
        {
            // Taps on a mode the version does not list are refused with a toast. Pushes always
            // pass.
            if (!lorsaviaVersion.SupportedModes.Contains(AcMode.Fan) && !isFromRemote)
            {
                UserDialogs.Instance.Toast(AppResources.ModelNotSupport_Error, TimeSpan.FromSeconds(3));
                return;
            }
            // The mode name is stored before UpdateUI, because the merit rules read it.
            AcConfiguration.Mode.CurrentValue = AcMode.Fan.ToString();
            UpdateUI(SmartAC.Helper.AcMode.Fan, isFromRemote);
            if (!isFromRemote)
            {
                AcConfiguration.Mode.IsModified = true;
                // Fan has no merits, so the merit code is cleared along with the 8°C flag.
                AcConfiguration.SelectedMeritFeature.CurrentValue = Constants.MeritFeatureOff;
                AcConfiguration.SelectedMeritFeature.IsModified = true;
                Constants._is8cMeritSelected = false;
                RestartSendCommand();
            }
        }
        /// <summary>
        /// Same flow as FanModeState for Cool: the mode is stored, the screen redrawn, and for taps
        /// the merit is reset and sent.
        /// </summary>
        protected void ColdModeState(bool isFromRemote)
        {
            if (!lorsaviaVersion.SupportedModes.Contains(AcMode.Cool) && !isFromRemote)
            {
                UserDialogs.Instance.Toast(AppResources.ModelNotSupport_Error, TimeSpan.FromSeconds(3));
                return;
            }
            AcConfiguration.Mode.CurrentValue = AcMode.Cool.ToString();
            UpdateUI(SmartAC.Helper.AcMode.Cool, isFromRemote);
            if (!isFromRemote)
            {
                AcConfiguration.Mode.IsModified = true;
                AcConfiguration.SelectedMeritFeature.CurrentValue = Constants.MeritFeatureOff;
                AcConfiguration.SelectedMeritFeature.IsModified = true;
                Constants._is8cMeritSelected = false;
                RestartSendCommand();
            }
        }

        /// <summary>
        /// Unlike the other modes, Heat keeps the current merit, so Heat-only merits such as 8°C
        /// carry over.
        /// </summary>
        protected void HotModeState(bool isFromRemote, bool is8cReceivedFromRemote = false)
        {
            if (!lorsaviaVersion.SupportedModes.Contains(AcMode.Heat) && !isFromRemote)
            {
                UserDialogs.Instance.Toast(AppResources.ModelNotSupport_Error, TimeSpan.FromSeconds(3));
                return;
            }
            AcConfiguration.Mode.CurrentValue = AcMode.Heat.ToString();
            UpdateUI(SmartAC.Helper.AcMode.Heat, isFromRemote , is8cReceivedFromRemote);
            if (!isFromRemote)
            {
                AcConfiguration.Mode.IsModified = true;
                // The merit part is marked without being changed, so the current merit goes out
                // together with Heat.
                AcConfiguration.SelectedMeritFeature.IsModified = true;
                RestartSendCommand();
            }
        }

        /// <summary>
        /// Same flow for Auto, which also clears the merit and the 8°C flag on taps.
        /// </summary>
        protected void AutoModeState(bool isFromRemote)
        {
            if (!lorsaviaVersion.SupportedModes.Contains(AcMode.Auto) && !isFromRemote)
            {
                UserDialogs.Instance.Toast(AppResources.ModelNotSupport_Error, TimeSpan.FromSeconds(3));
                return;
            }
            AcConfiguration.Mode.CurrentValue = AcMode.Auto.ToString();
            UpdateUI(SmartAC.Helper.AcMode.Auto, isFromRemote);
            if (!isFromRemote)
            {
                AcConfiguration.Mode.IsModified = true;
                AcConfiguration.SelectedMeritFeature.CurrentValue = Constants.MeritFeatureOff;
                AcConfiguration.SelectedMeritFeature.IsModified = true;
                Constants._is8cMeritSelected = false;
                RestartSendCommand();
            }
        }

        /// <summary>
        /// Same flow for Dry, which also sends a fixed fan speed.
        /// </summary>
        protected void DryModeState(bool isFromRemote)
        {
            if (!lorsaviaVersion.SupportedModes.Contains(AcMode.Dry) && !isFromRemote)
            {
                UserDialogs.Instance.Toast(AppResources.ModelNotSupport_Error, TimeSpan.FromSeconds(3));
                return;
            }
            AcConfiguration.Mode.CurrentValue = AcMode.Dry.ToString();
            UpdateUI(SmartAC.Helper.AcMode.Dry, isFromRemote);
            if (!isFromRemote)
            {
                // Dry sends fan speed 3 as a number, because Dry has no fan choice.
                AcConfiguration.AcFanModeData.CurrentValue = ((int)AcFanMode.FanSpeed3).ToString();
                // The fan part is marked so the fixed speed is sent together with the mode.
                AcConfiguration.AcFanModeData.IsModified = true;
                AcConfiguration.Mode.IsModified = true;
                AcConfiguration.SelectedMeritFeature.CurrentValue = Constants.MeritFeatureOff;
                AcConfiguration.SelectedMeritFeature.IsModified = true;
                Constants._is8cMeritSelected = false;
                RestartSendCommand();
            }
        }
        /// <summary>
        /// Sends the whole configuration to the current target: one unit, the group, or all units.
        /// It subscribes once to the reset message that clears IsModified after sending.
        /// </summary>
        protected virtual void RestartSendCommand()
        {
            // Subscribed only while the flag is clear. The handler then removes itself, so each
            // send cycle has one subscription.
            if (!_isResetAcConfigSubscribed)
            {
                _isResetAcConfigSubscribed = true;
                MessagingCenter.Unsubscribe<object>(this, Constants.RESET_AC_CONFIG);
                MessagingCenter.Subscribe<object>(this, Constants.RESET_AC_CONFIG, (obj) =>
                {
                    ResetAcConfigurationIsModified();
                });
            }
            // Outside 8°C, a set point below the 8°C threshold is not valid while the unit is on,
            // so it is raised to the default before sending. This needs a non-empty merit code and
            // a temperature entry for the current mode.
            string a = "0" + AcConfiguration.SelectedMeritFeature.CurrentValue.Substring(AcConfiguration.SelectedMeritFeature.CurrentValue.Length - 1);
            // The current mode name is turned back into an enum to find its temperature entry.
            Enum.TryParse(AcConfiguration.Mode.CurrentValue, out SmartAC.Helper.AcMode mode);
            // Example: in Cool with merit "00", a set point below the threshold while on is raised
            // to the default, and the view gets MESSAGE_RECEIVED with that default.
            if (!(a == Constants.MeritFeature8cON) && AcConfiguration.Temparature[mode].CurrentValue < Constants.DefaultLorsaviaTemperatureTo8CSupport && AcConfiguration.Power.PowerState == Constants.PowerState.On)
            {
                AcConfiguration.Temparature[mode].CurrentValue = Constants.DefaultSetTemperatureInt;
                AcConfiguration.Temparature[mode].IsModified = true;
                if (AcConfiguration.Mode.CurrentValue == AcMode.Heat.ToString())
                {
                    // Heat uses the model-aware range message. Other modes use the plain set-point
                    // message.
                    SetTempRangeUIByModelAndLorsavia(AcConfiguration.Temparature[mode].CurrentValue.ToString());
                }
                else
                {
                    MessagingCenter.Send<ACOperationSettingsPageViewModel, string>(this, Constants.MESSAGE_RECEIVED, AcConfiguration.Temparature[mode].CurrentValue.ToString());
                }
            }
            // Group and all commands go to every listed device with the group flag set.
            if (applySettingToGroup)
            {
                MQTTServicesManager.Instance.RestartSendCommandTimer(acidTobeSelected, AcConfiguration, isGroupCommand: true);
            }
            else if (applySettingToAll)
            {
                MQTTServicesManager.Instance.RestartSendCommandTimer(AllAcIds, AcConfiguration, isGroupCommand: true);
            }
            else
            {
                MQTTServicesManager.Instance.RestartSendCommandTimer(new List<string> { Constants.ACtargetID }, AcConfiguration);
            }
            // This blocks pushed status until OnMQTTSendCommand clears it.
            isSendingCommand = true;
        }
        /// <summary>
        /// Clears every IsModified flag after a send, so the next command carries only new changes.
        /// The subscription is dropped, so RestartSendCommand subscribes again on its next call.
        /// </summary>
        protected void ResetAcConfigurationIsModified()
        {
            _isResetAcConfigSubscribed = false;
            // The subscription ends here, so a later reset message does nothing until the next
            // send subscribes again.
            MessagingCenter.Unsubscribe<object>(this, Constants.RESET_AC_CONFIG);
            // Without a configuration there are no flags to clear.
            if (AcConfiguration == null)
            {
                return;
            }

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
            Enum.TryParse(AcConfiguration.Mode.CurrentValue, out SmartAC.Helper.AcMode mode);
            // Only the current mode's temperature entry is cleared. The other modes keep their
            // flags.
            AcConfiguration.Temparature[mode].IsModified = false;
            AcConfiguration.SchedulerStatus.IsModified = false;

        }
        /// <summary>
        /// Removes the subscriptions so a page that is not shown stops reacting to pushes.
        /// </summary>
        public void OnNavigatedFrom(INavigationParameters parameters)
        {
            MessagingCenter.Unsubscribe<MQTTServices, List<string>>(this, Constants.OTA_UPDATE_FAIL_MESSAGE);
            MessagingCenter.Unsubscribe<MQTTServices, bool>(this, Constants.OTA_UPDATE_SUCCESS_MESSAGE);
            MessagingCenter.Unsubscribe<MQTTServices, CommandToACConfiguration>(this, Constants.MESSAGE_RECEIVE_COMMAND);
            MessagingCenter.Unsubscribe<object, TemperatureNotification>(this, Constants.GET_TEMPERATURE);
            MessagingCenter.Unsubscribe<object>(this, Constants.RESET_AC_CONFIG);
            _isResetAcConfigSubscribed = false;
            MessagingCenter.Unsubscribe<MQTTServices, MQTTSendCommandStatusModel>(this, Constants.MQTT_SENDCOMMAND_STATUS);
            MessagingCenter.Unsubscribe<FirmwareServiceManager, CurrentAcInformation>(this, Constants.WIFIADAPTER_NEW_FIRMWAREAVAILABLE);
            // This static flag is set for code outside this class.
            navigatingFromACPage = true;
        }
        /// <summary>
        /// Subscribes to pushes, then reads the navigation parameters. Group or all mode turns off
        /// the single-unit parts of the screen. A passed unit is loaded without another state
        /// request.
        /// </summary>
        public async void OnNavigatedTo(INavigationParameters parameters)
        {
            // The add-unit network check is turned off again on each visit, as in the constructor.
            Constants.ChanageNetworkcheckInAddAcFlow = false;
            MessagingCenter.Subscribe<MQTTServices, CommandToACConfiguration>(this, Constants.MESSAGE_RECEIVE_COMMAND, OnReceiveCommand);
            MessagingCenter.Subscribe<MQTTServices, bool>(this, Constants.OTA_UPDATE_SUCCESS_MESSAGE, OnOTAUpdateSuccess);
            MessagingCenter.Subscribe<MQTTServices, List<string>>(this, Constants.OTA_UPDATE_FAIL_MESSAGE, OnOTAUpdateFailure);
            MessagingCenter.Subscribe<MQTTServices, MQTTSendCommandStatusModel>(this, Constants.MQTT_SENDCOMMAND_STATUS, OnMQTTSendCommand);
            // The temperature control sends its changes through GET_TEMPERATURE, and
            // UpdateModeTemperature applies them.
            MessagingCenter.Subscribe<object, TemperatureNotification>(this, Constants.GET_TEMPERATURE, (s, args2) =>
            {
                UpdateModeTemperature(args2);
            });
            MessagingCenter.Subscribe<FirmwareServiceManager, CurrentAcInformation>(this, Constants.WIFIADAPTER_NEW_FIRMWAREAVAILABLE, (arg1, arg2) =>
            {
                // A new-firmware notice updates the loaded unit only when its device id matches.
                if (CurrentAcStateData != null && CurrentAcStateData.CurrentAcInfo != null)
                {
                    if (arg2 != null && CurrentAcStateData.CurrentAcInfo.ACDeviceUniqueId == arg2.ACDeviceUniqueId)
                    {
                        CurrentAcStateData.CurrentAcInfo.File = arg2.File;
                        CurrentAcStateData.CurrentAcInfo.URL = arg2.URL;
                        CurrentAcStateData.CurrentAcInfo.FirmwareUpgradeStatus = arg2.FirmwareUpgradeStatus;
                    }
                }

            });
            // This is cleared so extra merit features from an earlier group visit are not reused.
            AdditionalMeritFeatures = null;
            if (parameters.ContainsKey("Title"))
            {
                // A title passed in replaces the header before any load.
                Title = parameters["Title"] as string;
            }
            if (parameters.ContainsKey("AllAcIds"))
            {
                AllAcIds = (List<string>)parameters["AllAcIds"];
            }
            if (parameters.ContainsKey("acidTobeSelected"))
            {
                acidTobeSelected = (List<string>)parameters["acidTobeSelected"];
            }
            if (parameters.ContainsKey("ACList"))
            {
                LstOfAcs = (List<HomeAcBindableGroup>)parameters["ACList"];
                // Example: 4 units give a list 200 high on a phone and 160 on a tablet, 300 wide
                // on both.
                var count = (double)LstOfAcs.Count;
                if (Device.Idiom == TargetIdiom.Phone)
                {
                    // The height of the unit list is the number of rows times 50 on phones and 40
                    // on other devices.
                    ListViewHeight = 50 * count;
                    ListViewWidth = 300;
                }
                else
                {
                    ListViewHeight = 40 * count;
                    ListViewWidth = 300;
                }
            }
            if (parameters.ContainsKey(PageNames.GroupOperationSettings))
            {
                // Group mode clears the all flag, because Initialize may have set only one of
                // them.
                applySettingToGroup = true;
                applySettingToAll = false;
                IsTimerVisible = false;
                // An empty icon keeps ShowAcList from opening the unit list.
                DropDownIcon = string.Empty;
                IndoorOutdoorTempVisible = false;
                if (parameters.ContainsKey("AdditionalMeritFeaturesForGroup"))
                {
                    AdditionalMeritFeatures = (List<string>)parameters["AdditionalMeritFeaturesForGroup"];
                }
            }
            else if (parameters.ContainsKey(PageNames.AllOperationSettings))
            {
                applySettingToAll = true;
                applySettingToGroup = false;
                IsTimerVisible = false;
                DropDownIcon = string.Empty;
                IndoorOutdoorTempVisible = false;
                if (parameters.ContainsKey("AdditionalMeritFeaturesForGroup"))
                {
                    AdditionalMeritFeatures = (List<string>)parameters["AdditionalMeritFeaturesForGroup"];
                }
            }
            if (parameters.ContainsKey(Constants.SelectedItemListview))
            {
                // A unit passed in becomes the state directly, with its known connection state, so
                // no connection query is made.
                CurrentAcInformation aCModel = parameters[Constants.SelectedItemListview] as CurrentAcInformation;
                if (aCModel != null)
                {
                    if (CurrentAcStateData == null)
                    {
                        // An existing response object is reused, and only its unit info is
                        // replaced.
                        CurrentAcStateData = new CurrentACstateResponse();
                    }
                    CurrentAcStateData.CurrentAcInfo = aCModel;
                    CurrentAcStateData.IsSuccess = true;
                    await bindapi(false, aCModel.AcDeviceState);
                }
            }
            if (parameters.ContainsKey("FirmwareUpgradeStatus"))
            {
                var firmawareStatus = parameters["FirmwareUpgradeStatus"] as string;
                // While an OTA upgrade runs, status "2" is set so that CheckFirmwareUpdate does
                // not offer the update again.
                if (CurrentAcStateData != null && firmawareStatus == AppResources.OTAUpgradeInProgress)
                {
                    CurrentAcStateData.CurrentAcInfo.FirmwareUpgradeStatus = "2";
                }
                else
                {
                    await bindapi();
                }
            }
            // A swing result from navigation is applied and sent in the same way as the popup
            // callback.
            if (parameters.ContainsKey(Constants.SwingConfigPopupPageResultFlagKey))
            {
                string updatedSwingValue = parameters[Constants.SwingConfigPopupPageResultFlagKey] as string;
                if (updatedSwingValue != null)
                {
                    AcConfiguration.Swing.CurrentValue = updatedSwingValue;
                    UpdateSwingUI();
                    AcConfiguration.Swing.IsModified = true;
                    RestartSendCommand();

                }
            }
            else if (parameters.ContainsKey("FirmwareUpdatePopupResult"))
            {
                CurrentAcInformation aCModel = parameters["FirmwareUpdatePopupResult"] as CurrentAcInformation;
                if (aCModel != null)
                {
                    CurrentACstateResponse aCModels = new CurrentACstateResponse
                    {
                        IsSuccess = true,
                        CurrentAcInfo = aCModel
                    };
                    // The navigation is started but not awaited, so OnNavigatedTo ends before the
                    // page opens.
                    NavigateToWifiAdapterSettingPage(aCModels);
                }
            }
            else
            {
                // When no popup result came back, the firmware check runs on each arrival.
                CheckFirmwareUpdate();
            }
        }
        /// <summary>
        /// Callback from the swing popup. A new swing code is stored, drawn and sent, and a missing
        /// or null result is ignored.
        /// </summary>
        public void SwingConfigResultAction(INavigationParameters parameters)
        {
            if (parameters != null && parameters.ContainsKey(Constants.SwingConfigPopupPageResultFlagKey))
            {
                string updatedSwingValue = parameters[Constants.SwingConfigPopupPageResultFlagKey] as string;
                if (updatedSwingValue != null)
                {
                    AcConfiguration.Swing.CurrentValue = updatedSwingValue;
                    UpdateSwingUI();
                    AcConfiguration.Swing.IsModified = true;
                    RestartSendCommand();
                }
            }
        }
        /// <summary>
        /// Any send result other than success shows the unit as offline and off. The sending flag
        /// is always cleared so pushes are applied again.
        /// </summary>
        private void OnMQTTSendCommand(MQTTServices arg1, MQTTSendCommandStatusModel commandStatus)
        {
            // Any status other than Success counts as a failure, and the unit is shown as off
            // without sending again.
            if (!commandStatus.sendCommandStatus.Equals(MqttSendCommandStatus.Success))
            {
                AcConfiguration.Power.CurrentValue = Constants.Power_Off_Cmd;
                PowerButtonStatus(true);
                IsDeviceOnline = false;
                Selectedmode = AppResources.DeviceOffline;
            }
            // Cleared whether or not the send succeeded, so pushed status is applied again.
            isSendingCommand = false;
        }
        /// <summary>
        /// Runs before OnNavigatedTo. In group or all mode the Wi-Fi adapter menu is hidden by
        /// leaving its icon empty, and WifiAdapterMenuClick then does nothing.
        /// </summary>
        public void Initialize(INavigationParameters parameters)
        {
            // Group mode hides the timer, the unit list, the room temperatures and the Wi-Fi
            // adapter menu.
            if (parameters.ContainsKey(PageNames.GroupOperationSettings))
            {
                applySettingToGroup = true;
                IsTimerVisible = false;
                DropDownIcon = string.Empty;
                IndoorOutdoorTempVisible = false;
                WifiAdapterToolbarIcon = string.Empty;
            }
            else if (parameters.ContainsKey(PageNames.AllOperationSettings))
            {
                applySettingToAll = true;
                IsTimerVisible = false;
                DropDownIcon = string.Empty;
                IndoorOutdoorTempVisible = false;
                WifiAdapterToolbarIcon = string.Empty;
            }
            else
            {
                // A single unit gets the Wi-Fi adapter menu icon, which turns the menu on.
                WifiAdapterToolbarIcon = Constants.WifiAdapterMoreImage;
            }
        }
        /// <summary>
        /// Restores the set-temperature display after merits are turned off. Non-heat modes below
        /// the 8°C threshold go back to the default. Fan mode has no set point.
        /// </summary>
        protected void GetDefaultTemperature()
        {
            // The current mode is turned back into an enum to find its temperature entry, which
            // must exist.
            Enum.TryParse(AcConfiguration.Mode.CurrentValue, out SmartAC.Helper.AcMode mode);
            var temperature = AcConfiguration.Temparature[mode];
            // Fan mode has a fixed set point, so nothing is sent for it.
            if (!mode.Equals(AcMode.Fan))
            {
                if (mode.Equals(AcMode.Heat))
                {
                    // Heat keeps its value and only refreshes the range, because 8°C may still
                    // apply.
                    SetTempRangeUIByModelAndLorsavia(temperature.CurrentValue.ToString());
                }
                else
                {
                    if (temperature.CurrentValue < Constants.DefaultLorsaviaTemperatureTo8CSupport)
                    {
                        temperature.CurrentValue = Constants.DefaultSetTemperatureInt;
                        AcConfiguration.Temparature[mode].CurrentValue = Constants.DefaultSetTemperatureInt;
                    }
                    MessagingCenter.Send<ACOperationSettingsPageViewModel, string>(this, Constants.MESSAGE_RECEIVED, temperature.CurrentValue.ToString());
                }
            }
        }
        #endregion
        #region Lifecycle Methods
        /// <summary>
        /// On resume, state is reloaded without waiting, and the firmware check starts at the same
        /// time.
        /// </summary>
        public void OnResume()
        {
            // The reload is not awaited, so its errors are handled inside bindapi.
            bindapi();
            CheckFirmwareUpdate();
        }
        /// <summary>
        /// Going to sleep needs no action. Subscriptions stay until the page is left.
        /// </summary>
        public void OnSleep()
        {
        }
        #endregion
        #endregion
        #endregion
    }
}
