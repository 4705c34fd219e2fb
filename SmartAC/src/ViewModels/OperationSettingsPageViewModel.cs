/*
 * Drives the screen that edits one weekly-schedule slot of an air conditioner. The slot lives in
 * the static SelectedProgram and is mirrored into bindable icon names, opacities and a temperature
 * list. Initialize receives the slot and, outside demo mode, builds lorsaviaVersion.
 * CreateOrUpdateData then paints the screen through InitialAcMode, InitialFanSpeedMode,
 * InitialSwingMode, the merit-feature setup and HighlightSelectedTemperature, in that order. User
 * commands for power, mode, fan, swing, merit features and temperature taps write straight into
 * SelectedProgram and reapply the same painting helpers, while several display properties
 * (PowerButton, FanSpeedIcon, FireIconImage, SilentIconImage, the opacities) double as state read
 * back by the next click. Behaviour branches on the model code in Constants.ACModelScheduler ("1",
 * "2" or "3") and on what lorsaviaVersion reports as supported.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows.Input;
using Acr.UserDialogs;
using Prism.Common;
using Prism.Navigation;
using Prism.Commands;
using Prism.Mvvm;
using SmartAC.common;
using SmartAC.Helper;
using SmartAC.Models.ACServices;
using SmartAC.Models.SchedulerModels;
using SmartAC.Resx;
using SmartAC.Services.ACServices;
using SmartAC.Views;
using Xamarin.Forms;

namespace SmartAC.ViewModels
{
    /// <summary>
    /// Prism hands the slot in through Initialize, while OnNavigatedTo and OnNavigatedFrom only
    /// attach and detach the temperature-save message, so the slot must already be loaded before
    /// any command here runs.
    /// </summary>
    public class OperationSettingsPageViewModel : BindableBase, INavigationAware, INavigatedAware, IInitialize
    {
        INavigationService _navigationService;
        /// <summary>
        /// Set to true by ModeChangeClicked and never cleared in this class; TurnOnOffAcPower
        /// checks it, together with SelectedProgram.Mode, to decide whether power-on restores the
        /// stored settings or picks a default mode.
        /// </summary>
        bool _isPreviousStateExist;
        #region Operation Setting Preoperties
        private string _title = string.Empty;
        public string Title
        {
            get
            {
                return _title;
            }
            set
            {
                _title = value;
                RaisePropertyChanged("Title");
            }
        }
        /// <summary>
        /// Name of a background resource: one per mode ("AutomodeImage", "ColdmodeImage",
        /// "DrymodeImage", "HeatmodeImage", "FanmodeImage") or "OffmodeImage". It is set alongside
        /// SelectedModeDisplay whenever the mode or power changes.
        /// </summary>
        private string _screenBackGround = "OffmodeImage";
        public string ScreenBackGround
        {
            get
            {
                return _screenBackGround;
            }
            set
            {
                _screenBackGround = value;
                RaisePropertyChanged("ScreenBackGround");
            }
        }
        /// <summary>
        /// The icon name is also the power state: TurnOnOffAcPower treats a name containing
        /// "AcPowerIconOff.png" as off and anything else as on, so renaming either icon changes how
        /// the toggle behaves.
        /// </summary>
        private string _powerButton = "AcPowerIcon.png";
        public string PowerButton
        {
            get
            {
                return _powerButton;
            }
            set
            {
                _powerButton = value;
                RaisePropertyChanged("PowerButton");
            }
        }
        private string _selectedModeDisplay = "Auto";
        public string SelectedModeDisplay
        {
            get
            {
                return _selectedModeDisplay;
            }
            set
            {
                _selectedModeDisplay = value;
                RaisePropertyChanged("SelectedModeDisplay");
            }
        }
        /// <summary>
        /// Static, so every instance of this view model and any other code reading
        /// OperationSettingsPageViewModel.SelectedProgram share one slot object. Initialize
        /// replaces it and all commands mutate it in place. The initial empty instance gives
        /// property reads an object to work on before Initialize runs.
        /// </summary>
        private static ParsedProgramSetting _selectedProgram = new ParsedProgramSetting();
        public static ParsedProgramSetting SelectedProgram
        {
            get { return _selectedProgram; }
            set { _selectedProgram = value; }
        }

        /// <summary>
        /// Each mode has an on/off icon pair. TurnModesOff resets all five to the "_off_" names
        /// before one is switched on, so at most one mode icon is lit after a mode change.
        /// </summary>
        private string _autoModeImage = "auto_off_48.png";
        public string AutoModeImage
        {
            get
            {
                return _autoModeImage;
            }
            set
            {
                _autoModeImage = value;
                RaisePropertyChanged("AutoModeImage");
            }
        }
        private string _coolModeImage = "cool_off_48.png";
        public string CoolModeImage
        {
            get
            {
                return _coolModeImage;
            }
            set
            {
                _coolModeImage = value;
                RaisePropertyChanged("CoolModeImage");
            }
        }
        private string _dryModeImage = "dry_off_48.png";
        public string DryModeImage
        {
            get
            {
                return _dryModeImage;
            }
            set
            {
                _dryModeImage = value;
                RaisePropertyChanged("DryModeImage");
            }
        }
        private string _heatModeImage = "heat_off_48.png";
        public string HeatModeImage
        {
            get
            {
                return _heatModeImage;
            }
            set
            {
                _heatModeImage = value;
                RaisePropertyChanged("HeatModeImage");
            }
        }
        private string _fanModeImage = "fan_off_48.png";
        public string FanModeImage
        {
            get
            {
                return _fanModeImage;
            }
            set
            {
                _fanModeImage = value;
                RaisePropertyChanged("FanModeImage");
            }
        }
        /// <summary>
        /// Reset to 1 on every merit-feature tap and lowered to Constants.Disabled when Floor is
        /// turned on, dimming the swing button while that feature is active.
        /// </summary>
        private double _swingOpacity = 1;
        public double SwingOpacity
        {
            get
            {
                return _swingOpacity;
            }
            set
            {
                _swingOpacity = value;
                RaisePropertyChanged("SwingOpacity");
            }
        }
        /// <summary>
        /// The icon name encodes swing state for SwingIconCliked's simple toggle, which tests for
        /// "swing_on_48.png"; InitialSwingMode sets it from SelectedProgram.SwingMode.
        /// </summary>
        private string _swingIcon = "swing_stop_48.png";
        public string SwingIcon
        {
            get
            {
                return _swingIcon;
            }
            set
            {
                _swingIcon = value;
                RaisePropertyChanged("SwingIcon");
            }
        }
        /// <summary>
        /// Holds the current manual fan step as "flow_5_1" to "flow_5_5". FanSpeedIconClicked reads
        /// the step back from this name, so while the fan mode is Auto or Quite the icon is the
        /// only record of the last manual step.
        /// </summary>
        private string _fanSpeedIcon = "flow_5_1.png";
        public string FanSpeedIcon
        {
            get
            {
                return _fanSpeedIcon;
            }
            set
            {
                _fanSpeedIcon = value;
                RaisePropertyChanged("FanSpeedIcon");
            }
        }
        private string _autoIcon = "func_icon_auto.png";
        public string AutoIcon
        {
            get
            {
                return _autoIcon;
            }
            set
            {
                _autoIcon = value;
                RaisePropertyChanged("AutoIcon");
            }
        }
        private string _quiteIcon = "func_icon_quite.png";
        public string QuiteIcon
        {
            get
            {
                return _quiteIcon;
            }
            set
            {
                _quiteIcon = value;
                RaisePropertyChanged("QuiteIcon");
            }
        }
        /// <summary>
        /// Opacity of the manual fan-speed button. FanSpeedIconClicked only responds while it
        /// equals Constants.Disabled or Constants.Enabled, so any other value, such as the
        /// Constants.NotSupported that Dry sets on models "2" and "3", blocks that control.
        /// </summary>
        private double _fanSpeedOpacity = Constants.Disabled;
        public double FanSpeedOpacity
        {
            get
            {
                return _fanSpeedOpacity;
            }
            set
            {
                _fanSpeedOpacity = value;
                RaisePropertyChanged("FanSpeedOpacity");
            }
        }
        private double _autoIconOpacity = Constants.Disabled;
        public double AutoIconOpacity
        {
            get
            {
                return _autoIconOpacity;
            }
            set
            {
                _autoIconOpacity = value;
                RaisePropertyChanged("AutoIconOpacity");
            }
        }
        /// <summary>
        /// QuiteIconClicked only selects the Quite fan mode while this equals Constants.Disabled; a
        /// further tap while it is already lit changes nothing.
        /// </summary>
        private double _quiteIconOpacity = Constants.Disabled;
        public double QuiteIconOpacity
        {
            get
            {
                return _quiteIconOpacity;
            }
            set
            {
                _quiteIconOpacity = value;
                RaisePropertyChanged("QuiteIconOpacity");
            }
        }
        /// <summary>
        /// Shows which of the two fireplace levels is active. FirePlaceFunction reads this name to
        /// move from level 1 to level 2, and InitialMeritFeature sets it from the stored feature.
        /// </summary>
        private string _fireIconImage = "func_icon_fire_1.png";
        public string FireIconImage
        {
            get { return _fireIconImage; }
            set
            {
                _fireIconImage = value;
                RaisePropertyChanged("FireIconImage");
            }
        }
        /// <summary>
        /// SilentFunction cycles off, "silent_2", "silent_1", off, and uses this name to know the
        /// current step. The default is the step shown first when Silent turns on.
        /// </summary>
        private string _silentIconImage = "func_icon_silent_2.png";
        public string SilentIconImage
        {
            get { return _silentIconImage; }
            set
            {
                _silentIconImage = value;
                RaisePropertyChanged("SilentIconImage");
            }
        }
        /// <summary>
        /// Merit-feature opacities carry three states read by the handlers: Constants.Enabled for
        /// the active feature, Constants.Disabled for an available one and Constants.NotSupported
        /// for one not offered in this mode or model. GetOpacity reads them back to screen taps.
        /// </summary>
        private double _hipowerOpacity = 0.5;
        public double HipowerOpacity
        {
            get
            {
                return _hipowerOpacity;
            }
            set
            {
                _hipowerOpacity = value;
                RaisePropertyChanged("HipowerOpacity");
            }
        }
        private double _ecoOpacity = 0.5;
        public double EcoOpacity
        {
            get
            {
                return _ecoOpacity;
            }
            set
            {
                _ecoOpacity = value;
                RaisePropertyChanged("EcoOpacity");
            }
        }
        /// <summary>
        /// Unlike Hipower, Eco and Silent, this opacity and the next two start at 0, the default
        /// for double, until a mode helper assigns them.
        /// </summary>
        private double _eightcOpacity;
        public double EightcOpacity
        {
            get
            {

                return _eightcOpacity;
            }
            set
            {
                _eightcOpacity = value;
                RaisePropertyChanged("EightcOpacity");
            }
        }
        private double _firePlaceOpacity;
        public double FirePlaceOpacity
        {
            get
            {
                return _firePlaceOpacity;
            }
            set
            {
                _firePlaceOpacity = value;
                RaisePropertyChanged("FirePlaceOpacity");
            }
        }
        private double _floorOpacity;
        public double FloorOpacity
        {
            get { return _floorOpacity; }
            set
            {
                _floorOpacity = value;
                RaisePropertyChanged("FloorOpacity");
            }
        }
        private double _silentOpacity = 0.5;
        public double SilentOpacity
        {
            get
            {
                return _silentOpacity;
            }
            set
            {
                _silentOpacity = value;
                RaisePropertyChanged("SilentOpacity");
            }
        }
        /// <summary>
        /// Replaced wholesale by the Get...TemperatureList builders rather than edited, so any
        /// highlight on the old items disappears with the old collection. Row styling lives on the
        /// OperationSettingsModel items themselves.
        /// </summary>
        private ObservableCollection<OperationSettingsModel> _temperatureList = new ObservableCollection<OperationSettingsModel>();
        public ObservableCollection<OperationSettingsModel> TemperatureList
        {
            get
            {
                return _temperatureList;
            }
            set
            {
                _temperatureList = value;
                RaisePropertyChanged("TemperatureList");
            }
        }
        private OperationSettingsModel _selectedTemperature;
        public OperationSettingsModel SelectedTemperature
        {
            get
            {
                return _selectedTemperature;
            }
            set
            {
                _selectedTemperature = value;
                // Set by the list's selection binding. A non-null choice is written to
                // SelectedProgram.Temperature at once as text with a degree-Celsius suffix; for
                // example 24 becomes "24°C", the format HighlightSelectedTemperature parses back.
                if (_selectedTemperature?.Temperature != null)
                {
                    SelectedProgram.Temperature = _selectedTemperature?.Temperature + "\u00B0C";
                }
                RaisePropertyChanged("SelectedTemperature");
            }
        }
        /// <summary>
        /// False only in Fan mode, where GetFanModeTemperatureList empties the list; every other
        /// list builder sets it back to true.
        /// </summary>
        private bool _isListSeperatorVisible = true;
        public bool IsListSeperatorVisible
        {
            get { return _isListSeperatorVisible; }
            set
            {
                _isListSeperatorVisible = value;
                RaisePropertyChanged("IsListSeperatorVisible");
            }
        }
        private bool _isPowerOptionVisible = false;
        public bool IsPowerOptionVisible
        {
            get
            {
                return _isPowerOptionVisible;
            }
            set
            {
                _isPowerOptionVisible = value;
                RaisePropertyChanged("IsPowerOptionVisible");
            }
        }
        private string _overlayArrowImage = "fanc_up.png";
        public string OverlayArrowImage
        {
            get
            {
                return _overlayArrowImage;
            }
            set
            {
                _overlayArrowImage = value;
                RaisePropertyChanged("OverlayArrowImage");
            }
        }
        /// <summary>
        /// OpenSliderMenu and CloseSliderMenu always set these two flags to opposite values.
        /// </summary>
        private bool _isCloseSlider = true;
        public bool IsCloseSlider
        {
            get
            {
                return _isCloseSlider;
            }
            set
            {
                _isCloseSlider = value;
                RaisePropertyChanged("IsCloseSlider");
            }
        }
        private bool _isOpenSlider = false;
        public bool IsOpenSlider
        {
            get
            {
                return _isOpenSlider;
            }
            set
            {
                _isOpenSlider = value;
                RaisePropertyChanged("IsOpenSlider");
            }
        }
        /// <summary>
        /// Cleared while the slot is powered off, by CreateOrUpdateData for an Off slot or by
        /// TurnOnOffAcPower, and set again on power-on, so the view can disable the mode and
        /// feature controls.
        /// </summary>
        private bool _isEnableOperations = true;
        public bool IsEnableOperations
        {
            get { return _isEnableOperations; }
            set
            {
                _isEnableOperations = value;
                RaisePropertyChanged("IsEnableOperations");
            }
        }

        public ICommand CloseSliderMenuCommand { get; set; }
        public ICommand OpenSliderMenuCommand { get; set; }
        public ICommand ModeChangeCommand { get; set; }
        public ICommand SwingIconClikedCommand { get; set; }
        public ICommand FanSpeedClikedCommand { get; set; }
        public ICommand AutoIconClikedCommand { get; set; }
        public ICommand QuiteIconClikedCommand { get; set; }
        public ICommand TurnOnOffAcPowerCommand { get; set; }
        public ICommand MeritFeaturesClikedCommand { get; set; }
        public ICommand TemperatureListClickCommand { get; set; }
        /// <summary>
        /// This instance owns the swing popup's view model. SwingIconCliked fills and shows it, and
        /// its SwingResultCallback reports the chosen swing back through SwingConfigResultAction.
        /// </summary>
        public SwingConfigPopupPageViewModel SwingConfigViewModel { get; set; }

        /// <summary>
        /// Capability set for the slot's unit, built in Initialize from
        /// SelectedProgram.EECommandMeritFeature and the model code; it stays null in demo mode.
        /// When it is null, ModeChangeClicked and MeritFeaturesClicked skip their support checks,
        /// and SwingIconCliked does nothing.
        /// </summary>
        LorsaviaVersion lorsaviaVersion;
        #endregion
        /// <summary>
        /// Wires every command to its handler and connects the swing popup's result callback. No
        /// slot data is read here; that waits for Initialize.
        /// </summary>
        public OperationSettingsPageViewModel(INavigationService navigationService)
        {          
            _navigationService = navigationService;
            SwingConfigViewModel = new SwingConfigPopupPageViewModel(_navigationService);
            SwingConfigViewModel.SwingResultCallback = new SwingConfigPopupPageViewModel.CallBackDelegate(SwingConfigResultAction);
            CloseSliderMenuCommand = new DelegateCommand(CloseSliderMenu);
            OpenSliderMenuCommand = new DelegateCommand(OpenSliderMenu);
            // The mode and merit-feature commands take a string from the view. Mode names must
            // equal AcMode names ("Auto", "Cool", "Dry", "Fan", "Heat") and feature names must
            // equal MeritfeatureStringCompare names, both compared case-sensitively.
            ModeChangeCommand = new DelegateCommand<string>(ModeChangeClicked);
            SwingIconClikedCommand = new DelegateCommand(SwingIconCliked);
            FanSpeedClikedCommand = new DelegateCommand(FanSpeedIconClicked);
            AutoIconClikedCommand = new DelegateCommand(AutoIconCliked);
            QuiteIconClikedCommand = new DelegateCommand(QuiteIconClicked);
            TurnOnOffAcPowerCommand = new DelegateCommand(TurnOnOffAcPower);
            MeritFeaturesClikedCommand = new DelegateCommand<string>(MeritFeaturesClicked);
            TemperatureListClickCommand = new DelegateCommand(TemperatureListClicked);            
        }
        /// <summary>
        /// Receives the popup's choice under "SwingConfigPopupPageResult" as an AcSwingMode name,
        /// stores it on the slot and repaints the swing icon through InitialSwingMode. That call
        /// may fold horizontal modes into On for units without louver-position support.
        /// </summary>
        public void SwingConfigResultAction(INavigationParameters parameters)
        {
            if (parameters != null && parameters.ContainsKey("SwingConfigPopupPageResult"))
            {
                string swingResult = parameters["SwingConfigPopupPageResult"] as string;
                if (swingResult != null)
                {
                    // When the text is not a valid name, Enum.TryParse leaves swingMode at the
                    // enum's default value, and that value is stored all the same.
                    Enum.TryParse(swingResult, out AcSwingMode swingMode);
                    SelectedProgram.SwingMode = swingMode;
                    InitialSwingMode(SelectedProgram);
                }
            }
        }
        /// <summary>
        /// Ties 8C to the chosen temperature on model "3" heating units that report 8C support. A
        /// setting below 17, reachable only from the full 30-to-5 heat list, switches 8C on and
        /// dims the other features; 17 or above switches it off. Example: tapping 12 enables 8C,
        /// and tapping 20 afterwards switches 8C off again, while another stored feature is kept.
        /// </summary>
        void AutoEightDegreeBySetTemp(int setTemp)
        {
            if (SelectedProgram.Mode == AcMode.Heat && lorsaviaVersion != null && lorsaviaVersion.Is8CSupported && Constants.ACModelScheduler.Equals("3"))
            {
                if (setTemp < 17)
                {
                    DisableMeritFeature(MeritfeatureStringCompare.Eightc.ToString());
                    EightcOpacity = Constants.Enabled;
                    SelectedProgram.MeritFeatureSelected = "func_icon_8c_blk_40.png";
                }
                else if (SelectedProgram.MeritFeatureSelected == "func_icon_8c_blk_40.png")
                {
                    EightcOpacity = Constants.Disabled;
                    SelectedProgram.MeritFeatureSelected = null;
                }
            }
        }
        /// <summary>
        /// Runs after the list selection changes. It applies the 8C rule for the chosen value, then
        /// restyles every row so that only the row equal to SelectedTemperature is large, white and
        /// shows the degree sign.
        /// </summary>
        void TemperatureListClicked()
        {
            if(SelectedTemperature==null || TemperatureList == null)
            {
                return;
            }
            // Handled before the rows are repainted so that 8C's state already matches the new
            // value.
            AutoEightDegreeBySetTemp(SelectedTemperature.Temperature);
            foreach (var item in TemperatureList)
            {
                if (item.Temperature == SelectedTemperature.Temperature)
                {
                    // Row font sizes scale with App.ScreenHeight. For a screen height of 750 the
                    // selected row gets 750 / 7.5 = 100 on tablets, 750 / 12 = 62.5 on Android
                    // phones and 750 / 10.5 ≈ 71.4 on iOS phones; other platforms keep their size.
                    if (Device.Idiom == TargetIdiom.Tablet)
                    {
                        if (Device.RuntimePlatform.Equals(Device.Android))
                        {
                            item.ItemFontSize = App.ScreenHeight / 7.5;
                        }
                        else if (Device.RuntimePlatform.Equals(Device.iOS))
                        {
                            item.ItemFontSize = App.ScreenHeight / 7.5;
                        }
                        item.DegreeFontSize = 30;
                    }
                    else
                    {
                        if (Device.RuntimePlatform.Equals(Device.Android))
                        {
                            item.ItemFontSize = App.ScreenHeight / 12;
                        }
                        else if (Device.RuntimePlatform.Equals(Device.iOS))
                        {
                            item.ItemFontSize = App.ScreenHeight / 10.5;
                        }
                        item.DegreeFontSize = 12;
                    }
                    item.IsDegreeVisible = true;
                    item.SelectedItemColor = Color.White;
                }
                else
                {
                    // Unselected rows go back to the sizes the list builders use, for example 750
                    // / 12.5 = 60 on tablets and 750 / 17 ≈ 44.1 on phones. They also get the
                    // builders' dimmed colour and hide the degree sign.
                    if (Device.Idiom == TargetIdiom.Tablet)
                    {
                        if (Device.RuntimePlatform.Equals(Device.Android))
                        {
                            item.ItemFontSize = App.ScreenHeight / 12.5;
                        }
                        else if (Device.RuntimePlatform.Equals(Device.iOS))
                        {
                            item.ItemFontSize = App.ScreenHeight / 12.5;
                        }
                        item.DegreeFontSize = 30;
                    }
                    else
                    {
                        if (Device.RuntimePlatform.Equals(Device.Android))
                        {
                            item.ItemFontSize = App.ScreenHeight / 17;
                        }
                        else if (Device.RuntimePlatform.Equals(Device.iOS))
                        {
                            item.ItemFontSize = App.ScreenHeight / 17;
                        }
                        item.DegreeFontSize = 12;
                    }
                    item.IsDegreeVisible = false;
                    item.SelectedItemColor = Color.FromHex("#7FFFFFFF");
                }
            }
        }
        #region Default Temperatures List
        /// <summary>
        /// Builds the standard list from 30 down to 17, fourteen rows with the highest first, every
        /// row in the unselected style. The last row, 17, is the only one with isSepratorVisible
        /// false.
        /// </summary>
        void GetDefaultTemperatureList()
        {
            IsListSeperatorVisible = true;
            ObservableCollection<OperationSettingsModel> _tempList = new ObservableCollection<OperationSettingsModel>();
            // Rows are added only when the platform is Android or iOS. On any other platform the
            // collection stays empty, and HighlightSelectedTemperature then returns early.
            for (int i = 30; i >= 17; i--)
            {
                if (i == 17)
                {
                    if (Device.Idiom == TargetIdiom.Tablet)
                    {
                        if (Device.RuntimePlatform.Equals(Device.Android))
                        {
                            _tempList.Add(new OperationSettingsModel()
                            {
                                Temperature = i,
                                ItemFontSize = App.ScreenHeight / 12.5,
                                SelectedItemColor = Color.FromHex("#7FFFFFFF"),
                                isSepratorVisible = false
                            });
                        }
                        else if (Device.RuntimePlatform.Equals(Device.iOS))
                        {
                            _tempList.Add(new OperationSettingsModel()
                            {
                                Temperature = i,
                                ItemFontSize = App.ScreenHeight / 12.5,
                                SelectedItemColor = Color.FromHex("#7FFFFFFF"),
                                isSepratorVisible = false
                            });
                        }
                    }
                    else
                    {
                        if (Device.RuntimePlatform.Equals(Device.Android))
                        {
                            _tempList.Add(new OperationSettingsModel()
                            {
                                Temperature = i,
                                ItemFontSize = App.ScreenHeight / 17,
                                SelectedItemColor = Color.FromHex("#7FFFFFFF"),
                                isSepratorVisible = false
                            });
                        }
                        else if (Device.RuntimePlatform.Equals(Device.iOS))
                        {
                            _tempList.Add(new OperationSettingsModel()
                            {
                                Temperature = i,
                                ItemFontSize = App.ScreenHeight / 17,
                                SelectedItemColor = Color.FromHex("#7FFFFFFF"),
                                isSepratorVisible = false
                            });
                        }
                    }
                }
                else
                {
                    if (Device.Idiom == TargetIdiom.Tablet)
                    {
                        if (Device.RuntimePlatform.Equals(Device.Android))
                        {
                            _tempList.Add(new OperationSettingsModel()
                            {
                                Temperature = i,
                                ItemFontSize = App.ScreenHeight / 12.5,
                                SelectedItemColor = Color.FromHex("#7FFFFFFF"),
                                isSepratorVisible = true
                            });
                        }
                        else if (Device.RuntimePlatform.Equals(Device.iOS))
                        {
                            _tempList.Add(new OperationSettingsModel()
                            {
                                Temperature = i,
                                ItemFontSize = App.ScreenHeight / 12.5,
                                SelectedItemColor = Color.FromHex("#7FFFFFFF"),
                                isSepratorVisible = true
                            });
                        }
                    }
                    else
                    {
                        if (Device.RuntimePlatform.Equals(Device.Android))
                        {
                            _tempList.Add(new OperationSettingsModel()
                            {
                                Temperature = i,
                                ItemFontSize = App.ScreenHeight / 17,
                                SelectedItemColor = Color.FromHex("#7FFFFFFF"),
                                isSepratorVisible = true
                            });
                        }
                        else if (Device.RuntimePlatform.Equals(Device.iOS))
                        {
                            _tempList.Add(new OperationSettingsModel()
                            {
                                Temperature = i,
                                ItemFontSize = App.ScreenHeight / 17,
                                SelectedItemColor = Color.FromHex("#7FFFFFFF"),
                                isSepratorVisible = true
                            });
                        }
                    }                 
                    
                }
            }
            // Assigning a new collection raises TemperatureList's change notification so the view
            // rebinds. The previous list and any highlight on it are discarded.
            TemperatureList = _tempList;
        }
        #endregion

        #region 8C Temperatures List
        /// <summary>
        /// Builds the nine-row list from 13 down to 5, used for 8C heating on models other than
        /// "3". Unlike the standard list it leaves SelectedItemColor unset, and 5 is the only row
        /// without a separator.
        /// </summary>
        void Get8cTemperatureList()
        {
            IsListSeperatorVisible = true;
            ObservableCollection<OperationSettingsModel> _tempList = new ObservableCollection<OperationSettingsModel>();
            for (int i = 13; i >= 5; i--)
            {
                if (i == 5)
                {
                    if (Device.Idiom == TargetIdiom.Tablet)
                    {
                        if (Device.RuntimePlatform.Equals(Device.Android))
                        {
                            _tempList.Add(new OperationSettingsModel()
                            {
                                Temperature = i,
                                ItemFontSize = App.ScreenHeight / 12.5,
                                isSepratorVisible = false
                            });
                        }
                        else if (Device.RuntimePlatform.Equals(Device.iOS))
                        {
                            _tempList.Add(new OperationSettingsModel()
                            {
                                Temperature = i,
                                ItemFontSize = App.ScreenHeight / 12.5,
                                isSepratorVisible = false
                            });
                        }
                    }
                    else
                    {
                        if (Device.RuntimePlatform.Equals(Device.Android))
                        {
                            _tempList.Add(new OperationSettingsModel()
                            {
                                Temperature = i,
                                ItemFontSize = App.ScreenHeight / 17,
                                isSepratorVisible = false
                            });
                        }
                        else if (Device.RuntimePlatform.Equals(Device.iOS))
                        {
                            _tempList.Add(new OperationSettingsModel()
                            {
                                Temperature = i,
                                ItemFontSize = App.ScreenHeight / 17,
                                isSepratorVisible = false
                            });
                        }
                    }
                }
                else
                {
                    if (Device.Idiom == TargetIdiom.Tablet)
                    {
                        if (Device.RuntimePlatform.Equals(Device.Android))
                        {
                            _tempList.Add(new OperationSettingsModel()
                            {
                                Temperature = i,
                                ItemFontSize = App.ScreenHeight / 12.5,
                                isSepratorVisible = true
                            });
                        }
                        else if (Device.RuntimePlatform.Equals(Device.iOS))
                        {
                            _tempList.Add(new OperationSettingsModel()
                            {
                                Temperature = i,
                                ItemFontSize = App.ScreenHeight / 12.5,
                                isSepratorVisible = true
                            });
                        }
                    }
                    else
                    {
                        if (Device.RuntimePlatform.Equals(Device.Android))
                        {
                            _tempList.Add(new OperationSettingsModel()
                            {
                                Temperature = i,
                                ItemFontSize = App.ScreenHeight / 17,
                                isSepratorVisible = true
                            });
                        }
                        else if (Device.RuntimePlatform.Equals(Device.iOS))
                        {
                            _tempList.Add(new OperationSettingsModel()
                            {
                                Temperature = i,
                                ItemFontSize = App.ScreenHeight / 17,
                                isSepratorVisible = true
                            });
                        }
                    }
                }
            }
            TemperatureList = _tempList;
        }
        #endregion

        #region Full Heat Temperatures List
        /// <summary>
        /// Builds the 26-row list from 30 down to 5, used for Heat on model "3", where one list
        /// covers both normal heating and the 8C range below 17. As in the 8C list,
        /// SelectedItemColor is left unset and only 5 hides its separator.
        /// </summary>
        void GetFullHeatTemperatureList()
        {
            IsListSeperatorVisible = true;
            ObservableCollection<OperationSettingsModel> _tempList = new ObservableCollection<OperationSettingsModel>();
            for (int i = 30; i >= 5; i--)
            {
                if (i == 5)
                {
                    if (Device.Idiom == TargetIdiom.Tablet)
                    {
                        if (Device.RuntimePlatform.Equals(Device.Android))
                        {
                            _tempList.Add(new OperationSettingsModel()
                            {
                                Temperature = i,
                                ItemFontSize = App.ScreenHeight / 12.5,
                                isSepratorVisible = false
                            });
                        }
                        else if (Device.RuntimePlatform.Equals(Device.iOS))
                        {
                            _tempList.Add(new OperationSettingsModel()
                            {
                                Temperature = i,
                                ItemFontSize = App.ScreenHeight / 12.5,
                                isSepratorVisible = false
                            });
                        }
                    }
                    else
                    {
                        if (Device.RuntimePlatform.Equals(Device.Android))
                        {
                            _tempList.Add(new OperationSettingsModel()
                            {
                                Temperature = i,
                                ItemFontSize = App.ScreenHeight / 17,
                                isSepratorVisible = false
                            });
                        }
                        else if (Device.RuntimePlatform.Equals(Device.iOS))
                        {
                            _tempList.Add(new OperationSettingsModel()
                            {
                                Temperature = i,
                                ItemFontSize = App.ScreenHeight / 17,
                                isSepratorVisible = false
                            });
                        }
                    }
                }
                else
                {
                    if (Device.Idiom == TargetIdiom.Tablet)
                    {
                        if (Device.RuntimePlatform.Equals(Device.Android))
                        {
                            _tempList.Add(new OperationSettingsModel()
                            {
                                Temperature = i,
                                ItemFontSize = App.ScreenHeight / 12.5,
                                isSepratorVisible = true
                            });
                        }
                        else if (Device.RuntimePlatform.Equals(Device.iOS))
                        {
                            _tempList.Add(new OperationSettingsModel()
                            {
                                Temperature = i,
                                ItemFontSize = App.ScreenHeight / 12.5,
                                isSepratorVisible = true
                            });
                        }
                    }
                    else
                    {
                        if (Device.RuntimePlatform.Equals(Device.Android))
                        {
                            _tempList.Add(new OperationSettingsModel()
                            {
                                Temperature = i,
                                ItemFontSize = App.ScreenHeight / 17,
                                isSepratorVisible = true
                            });
                        }
                        else if (Device.RuntimePlatform.Equals(Device.iOS))
                        {
                            _tempList.Add(new OperationSettingsModel()
                            {
                                Temperature = i,
                                ItemFontSize = App.ScreenHeight / 17,
                                isSepratorVisible = true
                            });
                        }
                    }
                }
            }
            TemperatureList = _tempList;
        }
        #endregion

        #region Fan Mode Temperatures List
        /// <summary>
        /// Fan mode has no set temperature, so the list is emptied and separators are hidden.
        /// HighlightSelectedTemperature returns early on the empty list.
        /// </summary>
        void GetFanModeTemperatureList()
        {
            IsListSeperatorVisible = false;
            TemperatureList = new ObservableCollection<OperationSettingsModel>();
        }
        #endregion

        #region Get MeritFeature
        /// <summary>
        /// Maps a feature name from the view to the MeritFeature value checked against
        /// lorsaviaVersion.UnSupportedMeritFeatures. Names match MeritfeatureStringCompare names
        /// exactly, and anything else maps to MeritFeature.None.
        /// </summary>
        MeritFeature GetMeritFeature(string feature)
        {
            MeritFeature meritFeature = MeritFeature.None;
            if (feature == MeritfeatureStringCompare.Eco.ToString())
            {
                meritFeature = MeritFeature.Eco;
            }
            else if (feature == MeritfeatureStringCompare.Eightc.ToString())
            {
                meritFeature = MeritFeature.EightC;
            }
            else if (feature == MeritfeatureStringCompare.Fire.ToString())
            {
                meritFeature = MeritFeature.FirePlace;
            }
            else if (feature == MeritfeatureStringCompare.Floor.ToString())
            {
                meritFeature = MeritFeature.Floor;
            }
            else if (feature == MeritfeatureStringCompare.Hipower.ToString())
            {
                meritFeature = MeritFeature.HighPower;
            }
            else if (feature == MeritfeatureStringCompare.Silent.ToString())
            {
                meritFeature = MeritFeature.Silent;
            }

            return meritFeature;
        }
        #endregion

        #region Merit Features Click Method
        /// <summary>
        /// Entry point for every merit-feature tap. Model "1" silently ignores a feature marked
        /// Constants.NotSupported, and a feature lorsaviaVersion rejects shows a toast unless its
        /// button is already marked unsupported. Otherwise the other features are dimmed and the
        /// slot must be on; the handler then rebuilds the temperature list for the current mode and
        /// hands off to that feature's own toggle.
        /// </summary>
        void MeritFeaturesClicked(string feature)
        {
            if (Constants.ACModelScheduler == "1" && GetOpacity(feature) == Constants.NotSupported)
            {
                return;
            }
            // Checked before anything changes, so a rejected tap leaves the current feature and
            // list intact. With lorsaviaVersion null, as in demo mode, every feature passes this
            // check.
            if (lorsaviaVersion != null && lorsaviaVersion.UnSupportedMeritFeatures.Contains(GetMeritFeature(feature)))
            {
                if (GetOpacity(feature) != Constants.NotSupported)
                {
                    UserDialogs.Instance.Toast(AppResources.ModelNotSupport_Error, TimeSpan.FromSeconds(3));
                }
                return;
            }
            // Runs before the power check, so the other features are dimmed even when the tap is
            // then refused because the slot is off.
            DisableMeritFeature(feature);
            if (SelectedProgram.Status == AcStatus.Off)
            {
                UserDialogs.Instance.Toast(AppResources.ErrorMessageChooseMode, TimeSpan.FromSeconds(3));
                return;
            }
            // The list is rebuilt on every tap so each toggle starts from unstyled rows. Heat on
            // model "3" uses the full 30-to-5 list, other Heat and non-Fan modes use 17 to 30, and
            // Fan leaves its list as it is. The toggle handlers re-mark the stored temperature
            // afterwards.
            if (SelectedProgram?.Mode == AcMode.Heat)
            {
                if (Constants.ACModelScheduler.Equals("3"))
                {
                    GetFullHeatTemperatureList();
                }
                else
                {
                    GetDefaultTemperatureList();
                }
            }
            else if (SelectedProgram?.Mode != AcMode.Fan)
            {
                GetDefaultTemperatureList();
            }
            // Swing is re-enabled on every tap; FloorFunction dims it again when Floor is turned
            // on.
            SwingOpacity = 1;
            if (feature == MeritfeatureStringCompare.Eco.ToString())
            {               
                EcoFuntion();
            }
            else if (feature == MeritfeatureStringCompare.Hipower.ToString())
            {
                HipowerFunction();
            }
            else if (feature == MeritfeatureStringCompare.Eightc.ToString())
            {
                EightCFunction();
            }
            else if (feature == MeritfeatureStringCompare.Fire.ToString())
            {
                FirePlaceFunction();
            }
            else if (feature == MeritfeatureStringCompare.Floor.ToString())
            {
                FloorFunction();
            }
            else if (feature == MeritfeatureStringCompare.Silent.ToString())
            {
                SilentFunction();
            }
        }

        /// <summary>
        /// Returns the current opacity of the named feature's button, or 0 for an unknown name.
        /// MeritFeaturesClicked compares the result with Constants.NotSupported to decide whether a
        /// tap is ignored or gets a toast.
        /// </summary>
        double GetOpacity(string feature)
        {
            double opacity = 0;
            if (feature == MeritfeatureStringCompare.Eco.ToString())
            {
                opacity =  EcoOpacity;
            }
            else if (feature == MeritfeatureStringCompare.Eightc.ToString())
            {
                opacity = EightcOpacity;
            }
            else if (feature == MeritfeatureStringCompare.Fire.ToString())
            {
                opacity = FirePlaceOpacity;
            }
            else if (feature == MeritfeatureStringCompare.Floor.ToString())
            {
                opacity = FloorOpacity;
            }
            else if (feature == MeritfeatureStringCompare.Hipower.ToString())
            {
                opacity = HipowerOpacity;
            }
            else if (feature == MeritfeatureStringCompare.Silent.ToString())
            {
                opacity = SilentOpacity;
            }
            return opacity;
        }
        /// <summary>
        /// After a feature toggle, writes the selected row's value back to the slot and
        /// re-highlights it. Values under 17 are replaced by 22, and so is a missing selection.
        /// Example: a selection of 8 left from the 8C list yields "22°C", while 25 stays "25°C".
        /// </summary>
        void HilightTemperatureOnMeritChanged()
        {
            if (SelectedTemperature != null)
            {
                if (SelectedTemperature.Temperature < 17)
                {
                    SelectedProgram.Temperature = 22 + "\u00B0C";
                }
                else
                {
                    SelectedProgram.Temperature = SelectedTemperature.Temperature + "\u00B0C";
                }
            }
            else
            {
                SelectedProgram.Temperature = 22 + "\u00B0C";
            }
            HighlightSelectedTemperature(SelectedProgram);
        }
        /// <summary>
        /// Toggles Eco. In Dry and Fan, Eco is not offered: models "2" and "3" re-mark the features
        /// for that mode, other models show a toast, and both return without changing the
        /// selection. In Auto or Cool on models "2" and "3", the heating-only features are marked
        /// unsupported before the toggle.
        /// </summary>
        void EcoFuntion()
        {
            if (SelectedProgram.Mode == AcMode.Dry)
            {
                if (Constants.ACModelScheduler.Equals("2") || Constants.ACModelScheduler.Equals("3"))
                {
                    DisableFeaturesByModes(AcMode.Dry);
                    return;
                }
                else
                {
                    UserDialogs.Instance.Toast(AppResources.ModelNotSupport_Error, TimeSpan.FromSeconds(3));
                    return;
                }
            }
            else if (SelectedProgram.Mode == AcMode.Fan)
            {
                if (Constants.ACModelScheduler.Equals("2") || Constants.ACModelScheduler.Equals("3"))
                {
                    DisableFeaturesByModes(AcMode.Fan);
                    return;
                }
                else
                {
                    UserDialogs.Instance.Toast(AppResources.ErrorMessageFanMode, TimeSpan.FromSeconds(3));
                    return;
                }
            }
            else
            {
                if (Constants.ACModelScheduler.Equals("2") || Constants.ACModelScheduler.Equals("3"))
                {
                    if (!SelectedProgram.Mode.Equals(AcMode.Heat))
                    {
                        FirePlaceOpacity = Constants.NotSupported;
                        EightcOpacity = Constants.NotSupported;
                        FloorOpacity = Constants.NotSupported;
                    }
                }
            }
            // MeritFeatureSelected holds one icon name, so turning Eco on replaces whatever
            // feature was stored. A second tap on Eco finds its own name and turns it off.
            if (SelectedProgram.MeritFeatureSelected != null && SelectedProgram.MeritFeatureSelected == "func_icon_eco_blk_40.png")
            {
                EcoOpacity = Constants.Disabled;
                SelectedProgram.MeritFeatureSelected = null;
            }
            else
            {
                EcoOpacity = Constants.Enabled;
                SelectedProgram.MeritFeatureSelected = "func_icon_eco_blk_40.png";
              
            }
            // Re-highlights the temperature in the list that MeritFeaturesClicked has just
            // rebuilt.
            HilightTemperatureOnMeritChanged();
        }
        /// <summary>
        /// Follows the same toggle pattern as EcoFuntion for High Power, stored as
        /// "func_icon_hipw_blk_40.png". Dry and Fan refuse it before any selection changes.
        /// </summary>
        void HipowerFunction()
        {
            if (SelectedProgram.Mode == AcMode.Dry)
            {
                if (Constants.ACModelScheduler.Equals("2") || Constants.ACModelScheduler.Equals("3"))
                {
                    DisableFeaturesByModes(AcMode.Dry);
                    return;
                }
                else
                {
                    UserDialogs.Instance.Toast(AppResources.ModelNotSupport_Error, TimeSpan.FromSeconds(3));
                    return;
                }
            }
            else if (SelectedProgram.Mode == AcMode.Fan)
            {
                if (Constants.ACModelScheduler.Equals("2") || Constants.ACModelScheduler.Equals("3"))
                {
                    DisableFeaturesByModes(AcMode.Fan);
                    return;
                }
                else
                {
                    UserDialogs.Instance.Toast(AppResources.ErrorMessageFanMode, TimeSpan.FromSeconds(3));
                    return;
                }
            }
            else
            {
                if (Constants.ACModelScheduler.Equals("2") || Constants.ACModelScheduler.Equals("3"))
                {
                    if (!SelectedProgram.Mode.Equals(AcMode.Heat))
                    {
                        FirePlaceOpacity = Constants.NotSupported;
                        EightcOpacity = Constants.NotSupported;
                        FloorOpacity = Constants.NotSupported;
                    }
                }
            }
            if (SelectedProgram.MeritFeatureSelected != null && SelectedProgram.MeritFeatureSelected == "func_icon_hipw_blk_40.png")
            {
                HipowerOpacity = Constants.Disabled;
                SelectedProgram.MeritFeatureSelected = null;
            }
            else
            {
                HipowerOpacity = Constants.Enabled;
                SelectedProgram.MeritFeatureSelected = "func_icon_hipw_blk_40.png";
            }
            HilightTemperatureOnMeritChanged();
        }
        /// <summary>
        /// Toggles 8C, which only takes effect in Heat; model "1" is refused outright. In Auto,
        /// Cool, Dry and Fan, models "2" and "3" just re-mark the features for that mode and
        /// nothing is selected. In Heat, turning 8C on sets the slot to 5°C with the low list, or
        /// the full heat list on model "3", and turning it off restores 22°C.
        /// </summary>
        void EightCFunction()
        {
            if (Constants.ACModelScheduler.Equals("1"))
            {
                UserDialogs.Instance.Toast(AppResources.ModelNotSupport_Error, TimeSpan.FromSeconds(3));
                return;
            }

            // Auto and Cool both pass AcMode.Auto here, because DisableFeaturesByModes treats the
            // two alike in its last branch.
            if (SelectedProgram.Mode == AcMode.Auto || SelectedProgram.Mode == AcMode.Cool)
            {
                if (Constants.ACModelScheduler.Equals("2") || Constants.ACModelScheduler.Equals("3"))
                {
                    DisableFeaturesByModes(AcMode.Auto);
                }
                else
                {
                    UserDialogs.Instance.Toast(AppResources.ModelNotSupport_Error, TimeSpan.FromSeconds(3));
                    return;
                }
            }
            else if (SelectedProgram.Mode == AcMode.Dry)
            {
                if (Constants.ACModelScheduler.Equals("2") || Constants.ACModelScheduler.Equals("3"))
                {
                    DisableFeaturesByModes(AcMode.Dry);
                }
                else
                {
                    UserDialogs.Instance.Toast(AppResources.ModelNotSupport_Error, TimeSpan.FromSeconds(3));
                    return;
                }
            }
            else if (SelectedProgram.Mode == AcMode.Fan)
            {
                if (Constants.ACModelScheduler.Equals("2") || Constants.ACModelScheduler.Equals("3"))
                {
                    DisableFeaturesByModes(AcMode.Fan);
                }
                else
                {
                    UserDialogs.Instance.Toast(AppResources.ErrorMessageFanMode, TimeSpan.FromSeconds(3));
                    return;
                }
            }
            else if (SelectedProgram.Mode == AcMode.Heat)
            {                
                // Turning off: model "3" with 8C support keeps the full 30-to-5 list, and
                // everything else falls back to the 17-to-30 list.
                if (SelectedProgram.MeritFeatureSelected != null && SelectedProgram.MeritFeatureSelected == "func_icon_8c_blk_40.png")
                {
                    if (Constants.ACModelScheduler.Equals("3") && lorsaviaVersion != null && lorsaviaVersion.Is8CSupported)
                    {
                        GetFullHeatTemperatureList();
                    }
                    else
                    {
                        GetDefaultTemperatureList();
                    }
                    EightcOpacity = Constants.Disabled;
                    SelectedProgram.MeritFeatureSelected = null;
                    SelectedProgram.Temperature = 22 + "\u00B0C";
                }
                else
                {
                    // Turning on is refused when lorsaviaVersion reports no 8C support. 5 is the lowest row
                    // of both the 8C list and the full heat list, so the new value has a row to
                    // highlight.
                    if (lorsaviaVersion != null && !lorsaviaVersion.Is8CSupported)
                    {
                        UserDialogs.Instance.Toast(AppResources.ModelNotSupport_Error, TimeSpan.FromSeconds(3));
                        return;
                    }
                    if (Constants.ACModelScheduler.Equals("3"))
                    {
                        GetFullHeatTemperatureList();
                    }
                    else
                    {
                        Get8cTemperatureList();
                    }                    
                    EightcOpacity = Constants.Enabled;
                    SelectedProgram.MeritFeatureSelected = "func_icon_8c_blk_40.png";
                    SelectedProgram.Temperature = 5 + "\u00B0C";
                }
                // Called directly because this handler does not go through
                // HilightTemperatureOnMeritChanged, which would turn the 5°C setting back into 22.
                HighlightSelectedTemperature(SelectedProgram);
            }
           
            
        }
        /// <summary>
        /// Toggles Floor, which is offered only in Heat. In other modes, models "2" and "3" re-mark
        /// the features for that mode, and model "1" shows a toast. Turning Floor on also dims the
        /// swing button, and SwingIconCliked refuses swing changes while the stored name contains
        /// "floor".
        /// </summary>
        void FloorFunction()
        {
            if (SelectedProgram.Mode == AcMode.Auto || SelectedProgram.Mode == AcMode.Cool)
            {
                if (Constants.ACModelScheduler.Equals("2") || Constants.ACModelScheduler.Equals("3"))
                {
                    DisableFeaturesByModes(AcMode.Auto);
                }
                else
                {
                    UserDialogs.Instance.Toast(AppResources.ModelNotSupport_Error, TimeSpan.FromSeconds(3));
                    return;
                }
            }
            else if (SelectedProgram.Mode == AcMode.Dry)
            {
                if (Constants.ACModelScheduler.Equals("2") || Constants.ACModelScheduler.Equals("3"))
                {
                    DisableFeaturesByModes(AcMode.Dry);
                }
                else
                {
                    UserDialogs.Instance.Toast(AppResources.ModelNotSupport_Error, TimeSpan.FromSeconds(3));
                    return;
                }
            }
            else if (SelectedProgram.Mode == AcMode.Fan)
            {
                if (Constants.ACModelScheduler.Equals("2") || Constants.ACModelScheduler.Equals("3"))
                {
                    DisableFeaturesByModes(AcMode.Fan);
                }
                else
                {
                    UserDialogs.Instance.Toast(AppResources.ErrorMessageFanMode, TimeSpan.FromSeconds(3));
                    return;
                }
            }
            else if (SelectedProgram.Mode == AcMode.Heat)
            {
                if (SelectedProgram.MeritFeatureSelected != null && SelectedProgram.MeritFeatureSelected == "func_icon_floor_blk_40.png")
                {
                    FloorOpacity = Constants.Disabled;
                    SelectedProgram.MeritFeatureSelected = null;
                }
                else
                {
                    FloorOpacity = Constants.Enabled;
                    SwingOpacity = Constants.Disabled;
                    SelectedProgram.MeritFeatureSelected = "func_icon_floor_blk_40.png";
                }

            }
            // Also reached from the non-Heat branches on models "2" and "3", so the temperature is
            // re-stored and re-highlighted after every tap that was not refused.
            HilightTemperatureOnMeritChanged();

        }
        /// <summary>
        /// In Heat, each tap moves the fireplace setting from off to level 1, then level 2, then
        /// off, tracked by FirePlaceOpacity and FireIconImage and stored as the matching "_blk_40"
        /// icon name. Example: from off, the first tap stores "func_icon_fire_1_blk_40.png", the
        /// second "func_icon_fire_2_blk_40.png", and the third clears the selection.
        /// </summary>
        void FirePlaceFunction()
        {
            if (SelectedProgram.Mode == AcMode.Auto || SelectedProgram.Mode == AcMode.Cool)
            {
                if (Constants.ACModelScheduler.Equals("2") || Constants.ACModelScheduler.Equals("3"))
                {
                    DisableFeaturesByModes(AcMode.Auto);
                }
                else
                {
                    UserDialogs.Instance.Toast(AppResources.ModelNotSupport_Error, TimeSpan.FromSeconds(3));
                    return;
                }
            }
            else if (SelectedProgram.Mode == AcMode.Dry)
            {
                if (Constants.ACModelScheduler.Equals("2") || Constants.ACModelScheduler.Equals("3"))
                {
                    DisableFeaturesByModes(AcMode.Dry);
                }
                else
                {
                    UserDialogs.Instance.Toast(AppResources.ModelNotSupport_Error, TimeSpan.FromSeconds(3));
                    return;
                }
            }
            else if (SelectedProgram.Mode == AcMode.Fan)
            {
                if (Constants.ACModelScheduler.Equals("2") || Constants.ACModelScheduler.Equals("3"))
                {
                    DisableFeaturesByModes(AcMode.Fan);
                }
                else
                {
                    UserDialogs.Instance.Toast(AppResources.ErrorMessageFanMode, TimeSpan.FromSeconds(3));
                    return;
                }
            }
            else if (SelectedProgram.Mode == AcMode.Heat)
            {
                // Tested before the icon name, so a button reset to Constants.Disabled by another
                // feature always restarts at level 1, whatever icon is still showing.
                if (FirePlaceOpacity.Equals(Constants.Disabled))
                {
                    FirePlaceOpacity = Constants.Enabled;
                    FireIconImage = "func_icon_fire_1.png";
                    SelectedProgram.MeritFeatureSelected = "func_icon_fire_1_blk_40.png";
                }
                else if (FireIconImage.Contains("func_icon_fire_1.png"))
                {
                    FirePlaceOpacity = Constants.Enabled;
                    FireIconImage = "func_icon_fire_2.png";
                    SelectedProgram.MeritFeatureSelected = "func_icon_fire_2_blk_40.png";
                }
                else if (FireIconImage.Contains("func_icon_fire_2.png"))
                {
                    FirePlaceOpacity = Constants.Disabled;
                    FireIconImage = "func_icon_fire_1.png";
                    SelectedProgram.MeritFeatureSelected = null;
                }
            }
            HilightTemperatureOnMeritChanged();
        }
        /// <summary>
        /// Silent works in Auto, Cool and Heat with the cycle off, "silent_2", "silent_1", off,
        /// tracked like the fireplace cycle by SilentOpacity and SilentIconImage. In Auto and Cool
        /// the heating-only features are marked unsupported first, and Dry and Fan refuse it as the
        /// other handlers do.
        /// </summary>
        void SilentFunction()
        {
            if (SelectedProgram.Mode == AcMode.Dry)
            {
                if (Constants.ACModelScheduler.Equals("2") || Constants.ACModelScheduler.Equals("3"))
                {
                    DisableFeaturesByModes(AcMode.Dry);
                }
                else
                {
                    UserDialogs.Instance.Toast(AppResources.ModelNotSupport_Error, TimeSpan.FromSeconds(3));
                    return;
                }
            }
            else if (SelectedProgram.Mode == AcMode.Fan)
            {
                if (Constants.ACModelScheduler.Equals("2") || Constants.ACModelScheduler.Equals("3"))
                {
                    DisableFeaturesByModes(AcMode.Fan);
                }
                else
                {
                    UserDialogs.Instance.Toast(AppResources.ErrorMessageFanMode, TimeSpan.FromSeconds(3));
                    return;
                }
            }
            else
            {
                if (SelectedProgram.Mode == AcMode.Auto || SelectedProgram.Mode == AcMode.Cool || SelectedProgram.Mode == AcMode.Heat)
                {
                    if (SelectedProgram.Mode == AcMode.Auto || SelectedProgram.Mode == AcMode.Cool)
                    {
                        FirePlaceOpacity = Constants.NotSupported;
                        EightcOpacity = Constants.NotSupported;
                        FloorOpacity = Constants.NotSupported;
                    }
                    // Tested before the icon name, so a button reset to Constants.Disabled by
                    // another feature restarts the cycle at "silent_2".
                    if (SilentOpacity.Equals(Constants.Disabled))
                    {
                        SilentOpacity = Constants.Enabled;
                        SilentIconImage = "func_icon_silent_2.png";
                        SelectedProgram.MeritFeatureSelected = "func_icon_silent_2_blk_40.png";
                    }
                    else if (SilentIconImage.Contains("func_icon_silent_2.png"))
                    {
                        SilentOpacity = Constants.Enabled;
                        SilentIconImage = "func_icon_silent_1.png";
                        SelectedProgram.MeritFeatureSelected = "func_icon_silent_1_blk_40.png";
                    }
                    else if (SilentIconImage.Contains("func_icon_silent_1.png"))
                    {
                        SilentOpacity = Constants.Disabled;
                        SilentIconImage = "func_icon_silent_2.png";
                        SelectedProgram.MeritFeatureSelected = null;
                    }
                }
            }
            HilightTemperatureOnMeritChanged();
        }
        #endregion
        #region CloseOpenSliderMenu
        /// <summary>
        /// OpenSliderMenu clears IsOpenSlider and sets IsCloseSlider, and CloseSliderMenu does the
        /// reverse.
        /// </summary>
        void OpenSliderMenu()
        {
            IsOpenSlider = false;
            IsCloseSlider = true;
        }
        void CloseSliderMenu()
        {
            IsCloseSlider = false;
            IsOpenSlider = true;
        }
        /// <summary>
        /// Handler for the page's "SaveTemperature" message. A null payload is ignored; any other
        /// payload is cast to OperationSettingsModel, so a different type throws
        /// InvalidCastException. The value is stored as text such as "24°C".
        /// </summary>
        void SaveTemperature(object temp)
        {
            if (temp == null)
            {
                return;
            }
            OperationSettingsModel operationModel = (OperationSettingsModel)temp;
            SelectedProgram.Temperature = operationModel?.Temperature + "\u00B0C";
        }
        #endregion
        #region Fan Speed Icons Clicked Event
        /// <summary>
        /// Selects the Quite fan mode and dims the other two fan buttons. In Dry, models "2" and
        /// "3" restore the Dry layout with only Auto lit and leave FanMode unchanged, while other
        /// models show a toast.
        /// </summary>
        void QuiteIconClicked()
        {
            if (SelectedProgram.Mode == AcMode.Dry)
            {
                if (Constants.ACModelScheduler.Equals("2") || Constants.ACModelScheduler.Equals("3"))
                {
                    FanSpeedOpacity = Constants.NotSupported;
                    AutoIconOpacity = Constants.Enabled;
                    QuiteIconOpacity = Constants.NotSupported;
                }
                else
                {
                    UserDialogs.Instance.Toast(AppResources.ModelNotSupport_Error, TimeSpan.FromSeconds(3));
                    return;
                }
            }
            else
            {
                if (QuiteIconOpacity.Equals(Constants.Disabled))
                {
                    FanSpeedOpacity = Constants.Disabled;
                    AutoIconOpacity = Constants.Disabled;
                    QuiteIconOpacity = Constants.Enabled;
                    SelectedProgram.FanMode = AcFanMode.Quite;
                }
            }
        }
        /// <summary>
        /// Selects Auto fan and lights only its button; InitialFanSpeedMode and the default-mode
        /// helpers also call it to set the fan state. In Dry on model "1" it does nothing, leaving
        /// the Auto fan mode that ModeChangeClicked set for Dry.
        /// </summary>
        void AutoIconCliked()
        {
            if (SelectedProgram.Mode == AcMode.Dry)
            {
                if (Constants.ACModelScheduler.Equals("2") || Constants.ACModelScheduler.Equals("3"))
                {
                    FanSpeedOpacity = Constants.NotSupported;
                    AutoIconOpacity = Constants.Enabled;
                    QuiteIconOpacity = Constants.NotSupported;
                }
            }
            else
            {
                FanSpeedOpacity = 0.5;
                QuiteIconOpacity = 0.5;
                AutoIconOpacity = 1;
                SelectedProgram.FanMode = AcFanMode.Auto;
            }
        }
        /// <summary>
        /// Steps the manual fan speed 1, 2, 3, 4, 5 and back to 1, reading the current step from
        /// FanSpeedIcon. When the fan was on Auto or Quite, the first tap switches to the speed
        /// already shown instead of advancing. Example: with Auto active and "flow_5_3" shown, one
        /// tap stores FanSpeed3, and the next stores FanSpeed4 and shows "flow_5_4".
        /// </summary>
        void FanSpeedIconClicked()
        {
            if (SelectedProgram.Mode == AcMode.Dry)
            {
                if (Constants.ACModelScheduler.Equals("2") || Constants.ACModelScheduler.Equals("3"))
                {
                    FanSpeedOpacity = Constants.NotSupported;
                    AutoIconOpacity = Constants.Enabled;
                    QuiteIconOpacity = Constants.NotSupported;
                }
                else
                {
                    UserDialogs.Instance.Toast(AppResources.ModelNotSupport_Error, TimeSpan.FromSeconds(3));
                    return;
                }

            }
            else
            {
                // Acts only while the button's opacity equals Constants.Disabled or
                // Constants.Enabled; any other value ignores the tap.
                if (FanSpeedOpacity.Equals(Constants.Disabled) || FanSpeedOpacity.Equals(Constants.Enabled))
                {
                    AutoIconOpacity = 0.5;
                    QuiteIconOpacity = 0.5;
                    FanSpeedOpacity = 1;
                    // Captured before FanMode is overwritten below, so the test reflects the fan
                    // mode at the moment of the tap.
                    var isAutoOrLo = false;
                    if (SelectedProgram.FanMode == AcFanMode.Auto || SelectedProgram.FanMode == AcFanMode.Quite)
                    {
                        isAutoOrLo = true;
                    }
                    if (FanSpeedIcon.Contains("flow_5_1"))
                    {
                        if (isAutoOrLo)
                        {
                            SelectedProgram.FanMode = AcFanMode.FanSpeed1;
                        }
                        else
                        {
                            FanSpeedIcon = "flow_5_2.png";
                            SelectedProgram.FanMode = AcFanMode.FanSpeed2;
                        }
                    }
                    else if (FanSpeedIcon.Contains("flow_5_2"))
                    {
                        if (isAutoOrLo)
                        {
                            SelectedProgram.FanMode = AcFanMode.FanSpeed2;
                        }
                        else
                        {
                            FanSpeedIcon = "flow_5_3.png";
                            SelectedProgram.FanMode = AcFanMode.FanSpeed3;
                        }
                    }
                    else if (FanSpeedIcon.Contains("flow_5_3"))
                    {
                        if (isAutoOrLo)
                        {
                            SelectedProgram.FanMode = AcFanMode.FanSpeed3;
                        }
                        else
                        {
                            FanSpeedIcon = "flow_5_4.png";
                            SelectedProgram.FanMode = AcFanMode.FanSpeed4;
                        }
                    }
                    else if (FanSpeedIcon.Contains("flow_5_4"))
                    {
                        if (isAutoOrLo)
                        {
                            SelectedProgram.FanMode = AcFanMode.FanSpeed4;
                        }
                        else
                        {
                            FanSpeedIcon = "flow_5_5.png";
                            SelectedProgram.FanMode = AcFanMode.FanSpeed5;
                        }
                    }
                    else if (FanSpeedIcon.Contains("flow_5_5"))
                    {
                        if (isAutoOrLo)
                        {
                            SelectedProgram.FanMode = AcFanMode.FanSpeed5;
                        }
                        else
                        {
                            FanSpeedIcon = "flow_5_1.png";
                            SelectedProgram.FanMode = AcFanMode.FanSpeed1;
                        }
                    }
                }
            }
        }
        #endregion
        #region Swing Icon clicked event
        /// <summary>
        /// Either toggles swing on and off directly or opens the swing popup with the unit's
        /// details. Floor blocks it with a toast. Without
        /// SchedulerSlotsPageViewModel.TempBindableGroupSettings or lorsaviaVersion, as in demo mode,
        /// the tap does nothing, and a tap while the popup is open only closes it.
        /// </summary>
        void SwingIconCliked()
        {
            if (SelectedProgram?.MeritFeatureSelected!=null && SelectedProgram.MeritFeatureSelected.Contains("floor"))
            {
                UserDialogs.Instance.Toast(AppResources.SwingNotSupportError, TimeSpan.FromSeconds(3));
                return;
            }
            if (SchedulerSlotsPageViewModel.TempBindableGroupSettings != null)
            {
                if (lorsaviaVersion != null)
                {
                    if (SwingConfigViewModel.IsSwingConfigVisible)
                    {
                        SwingConfigViewModel.IsSwingConfigVisible = false;
                        return;
                    }
                    // Reads two per-unit flags from Application.Current.Properties, keyed by merit
                    // feature and AC unique id as "FixedLouverNG_{feature}_{id}" and
                    // "LRLouverNG_{feature}_{id}". The simple toggle is used instead of the popup
                    // when both are set, or when a group header's unit supports neither left-right
                    // louvers nor fixed louver positions.
                    Application.Current.Properties.TryGetValue($"FixedLouverNG_{SchedulerSlotsPageViewModel.TempBindableGroupSettings?.MeritFeature}_{SchedulerSlotsPageViewModel.TempBindableGroupSettings?.ACUniqueId}", out bool fixedLouverNG);
                    Application.Current.Properties.TryGetValue($"LRLouverNG_{SchedulerSlotsPageViewModel.TempBindableGroupSettings?.MeritFeature}_{SchedulerSlotsPageViewModel.TempBindableGroupSettings?.ACUniqueId}", out bool lrLouverNG);
                    if ((fixedLouverNG && lrLouverNG)
                        || (!lorsaviaVersion.IsLRLouverSupported && !lorsaviaVersion.IsLouverFixedPosSupported && SchedulerSlotsPageViewModel.TempBindableGroupSettings.IsGroupHeader))
                    {
                        // The simple toggle only switches between On and NotUsed, using SwingIcon
                        // as the current state.
                        if (SwingIcon.Contains("swing_on_48.png"))
                        {
                            SwingIcon = "swing_stop_48.png";
                            SelectedProgram.SwingMode = AcSwingMode.NotUsed;
                        }
                        else
                        {
                            SwingIcon = "swing_on_48.png";
                            SelectedProgram.SwingMode = AcSwingMode.On;
                        }
                    }
                    else
                    {
                        // The popup receives the model id, the unit id, the current swing as its
                        // integer value in text, and lorsaviaVersion. Its choice comes back later
                        // through SwingConfigResultAction, and "SwingCommandClicked" is sent only
                        // after the popup is marked visible.
                        NavigationParameters naviParam = new NavigationParameters();
                        naviParam.Add("ACModelId", SchedulerSlotsPageViewModel.TempBindableGroupSettings.AcModel);
                        naviParam.Add("ACDeviceUniqueId", SchedulerSlotsPageViewModel.TempBindableGroupSettings.ACUniqueId);
                        naviParam.Add("SwingValue", ((int)SelectedProgram.SwingMode).ToString());
                        naviParam.Add("LorsaviaVersion", lorsaviaVersion);
                        SwingConfigViewModel.Initialize(naviParam);
                        SwingConfigViewModel.IsSwingConfigVisible = true;
                        MessagingCenter.Send(this, "SwingCommandClicked");
                    }
                }
            }
        }
        #endregion

        /// <summary>
        /// Maps a mode name to AcMode case-sensitively; any other text gives AcMode.Invalid.
        /// </summary>
        AcMode GetMode(string mode)
        {
            AcMode tempMode = AcMode.Invalid;
            switch (mode)
            {
                case "Auto":
                    tempMode = AcMode.Auto;
                    break;
                case "Cool":
                    tempMode = AcMode.Cool;
                    break;
                case "Dry":
                    tempMode = AcMode.Dry;
                    break;
                case "Fan":
                    tempMode = AcMode.Fan;
                    break;
                case "Heat":
                    tempMode = AcMode.Heat;
                    break;
            }
            return tempMode;
        }
        /// <summary>
        /// Switches the slot to a new mode and resets it to that mode's defaults: 22°C (none in
        /// Fan), the standard list (the full heat list for Heat on model "3"), a cleared feature
        /// marker and the mode's feature availability. The slot is also powered on. Example:
        /// choosing Heat on model "3" lights the heat icon, builds the 30-to-5 list, marks 22 and
        /// leaves all merit features at Constants.Disabled.
        /// </summary>
        public void ModeChangeClicked(string mode)
        {
            var acModel = GetMode(mode);
            // With lorsaviaVersion null, as in demo mode, every mode is accepted; otherwise a mode
            // the unit lacks is refused before anything changes.
            if (lorsaviaVersion != null && !lorsaviaVersion.SupportedModes.Contains(acModel))
            {
                UserDialogs.Instance.Toast(AppResources.ModelNotSupport_Error, TimeSpan.FromSeconds(3));
                return;
            }
            TurnModesOff();
            _isPreviousStateExist = true;
            GetDefaultTemperatureList();
            // "ff" matches none of the icon names the feature handlers and InitialMeritFeature
            // look for, so no feature counts as selected after a mode change.
            SelectedProgram.MeritFeatureSelected = "ff";
            SelectedProgram.Temperature = 22 + "\u00B0C";
            if (mode == AcMode.Auto.ToString())
            {
                ScreenBackGround = "AutomodeImage";
                AutoModeImage = "auto_on_48.png";
                SelectedModeDisplay = AppResources.Auto;
                SelectedProgram.Mode = AcMode.Auto;
                if (Constants.ACModelScheduler.Equals("2") || Constants.ACModelScheduler.Equals("3"))
                {
                    DisableFeaturesByModes(AcMode.Auto);
                }
            }
            else if (mode == AcMode.Cool.ToString())
            {
                ScreenBackGround = "ColdmodeImage";
                CoolModeImage = "cool_on_48.png";
                SelectedModeDisplay = AppResources.Cool;
                SelectedProgram.Mode = AcMode.Cool;
                if (Constants.ACModelScheduler.Equals("2") || Constants.ACModelScheduler.Equals("3"))
                {
                    DisableFeaturesByModes(AcMode.Cool);
                }
            }
            else if (mode == AcMode.Dry.ToString())
            {
                ScreenBackGround = "DrymodeImage";
                DryModeImage = "dry_on_48.png";
                SelectedModeDisplay = AppResources.Dry;
                SelectedProgram.Mode = AcMode.Dry;
                // Dry forces the Auto fan mode. On models other than "2" and "3", the fan-speed
                // and quiet buttons are dimmed here directly, because DisableFeaturesByModes runs
                // only for those two models.
                SelectedProgram.FanMode = AcFanMode.Auto;
                if (Constants.ACModelScheduler.Equals("2") || Constants.ACModelScheduler.Equals("3"))
                {
                    DisableFeaturesByModes(AcMode.Dry);
                }
                else
                {
                    FanSpeedOpacity = 0.5;
                    QuiteIconOpacity = 0.5;
                }
                AutoIconOpacity = 1;
            }
            else if (mode == AcMode.Heat.ToString())
            {
                ScreenBackGround = "HeatmodeImage";
                HeatModeImage = "heat_on_48.png";
                SelectedModeDisplay = AppResources.Heat;
                SelectedProgram.Mode = AcMode.Heat;
                if (Constants.ACModelScheduler.Equals("2") || Constants.ACModelScheduler.Equals("3"))
                {
                    DisableFeaturesByModes(AcMode.Heat);
                }
                if (Constants.ACModelScheduler.Equals("3"))
                {
                    GetFullHeatTemperatureList();
                }
                else
                {
                    GetDefaultTemperatureList();
                }
            }
            else if (mode == AcMode.Fan.ToString())
            {
                ScreenBackGround = "FanmodeImage";
                FanModeImage = "fan_on_48.png";
                SelectedModeDisplay = AppResources.Fan;
                SelectedProgram.Mode = AcMode.Fan;
                // Fan has no target temperature, so the stored text is emptied and
                // HighlightSelectedTemperature skips it.
                SelectedProgram.Temperature = string.Empty;
                GetFanModeTemperatureList();
                if (Constants.ACModelScheduler.Equals("2") || Constants.ACModelScheduler.Equals("3"))
                {
                    DisableFeaturesByModes(AcMode.Fan);
                }
            }

            SelectedProgram.Status = AcStatus.On;
            HighlightSelectedTemperature(SelectedProgram);
            // Model "1" takes its feature availability from DisableMeritFeatureForMIRAI instead of
            // DisableFeaturesByModes. The call comes after the mode is stored because that method
            // switches on SelectedProgram.Mode.
            if (Constants.ACModelScheduler.Equals("1"))
            {
                DisableMeritFeatureForMIRAI();
            }

        } 
        /// <summary>
        /// Default used by power-on when there is no earlier state: Auto mode, Auto fan and 22°C.
        /// Feature availability comes from DisableFeaturesByModes on models "2" and "3" and from
        /// DisableMeritFeatureForMIRAI otherwise.
        /// </summary>
        void SetDefaultModeToAuto()
        {
            if (SelectedProgram == null)
            {
                return;
            }
            ScreenBackGround = "AutomodeImage";
            AutoModeImage = "auto_on_48.png";
            SelectedModeDisplay = AppResources.Auto;
            SelectedProgram.Mode = AcMode.Auto;
            if (Constants.ACModelScheduler.Equals("2") || Constants.ACModelScheduler.Equals("3"))
            {
                DisableFeaturesByModes(AcMode.Auto);
            }
            else
            {
                DisableMeritFeatureForMIRAI();
            }
            // Must follow the availability call: DisableFeaturesByModes(AcMode.Auto) dims the Auto
            // fan button, and AutoIconCliked lights it again and stores the Auto fan mode.
            AutoIconCliked();
            SelectedProgram.Temperature = 22 + "\u00B0C";
            HighlightSelectedTemperature(SelectedProgram);

        }
        /// <summary>
        /// Same as SetDefaultModeToAuto, but used when lorsaviaVersion does not list Auto among the
        /// supported modes. The temperature list is not rebuilt here, so 22 is highlighted in
        /// whatever list is current.
        /// </summary>
        void SetDefaultModeToHeat()
        {
            if (SelectedProgram == null)
            {
                return;
            }
            ScreenBackGround = "HeatmodeImage";
            HeatModeImage = "heat_on_48.png";
            SelectedModeDisplay = AppResources.Heat;
            SelectedProgram.Mode = AcMode.Heat;
            if (Constants.ACModelScheduler.Equals("2") || Constants.ACModelScheduler.Equals("3"))
            {
                DisableFeaturesByModes(AcMode.Heat);
            }
            else
            {
                DisableMeritFeatureForMIRAI();
            }
            AutoIconCliked();
            SelectedProgram.Temperature = 22 + "\u00B0C";
            HighlightSelectedTemperature(SelectedProgram);
        }
        /// <summary>
        /// Repaints the screen from the slot's stored mode, fan, swing and feature when power comes
        /// back on; TurnOnOffAcPower has already reset the mode icons. HighlightSelectedTemperature
        /// runs last so it marks the row in whichever list InitialAcMode or InitialMeritFeature
        /// left in place.
        /// </summary>
        void ResumePreviousState()
        {
            if (SelectedProgram == null)
            {
                return;
            }
            InitialAcMode(SelectedProgram);
            InitialFanSpeedMode(SelectedProgram);
            InitialSwingMode(SelectedProgram);
            if (Constants.ACModelScheduler == "1")
            {
                DisableMeritFeatureForMIRAI();
            }
            else
            {
                InitialMeritFeature(SelectedProgram);
            }
            HighlightSelectedTemperature(SelectedProgram);
        }
        /// <summary>
        /// Toggles power, using PowerButton as the current state. Powering on re-enables the
        /// controls and either restores the stored settings or picks a default mode. Powering off
        /// marks the slot Off, shows the off background and closes the swing popup. The mode icons
        /// are reset in both cases.
        /// </summary>
        public void TurnOnOffAcPower()
        {
            TurnModesOff();
            SelectedProgram.Status = AcStatus.On;
            if (PowerButton.Contains("AcPowerIconOff.png"))
            {
                PowerButton = "AcPowerIcon.png";
                IsEnableOperations = true;               
                // Earlier state exists after any mode pick on this screen, or when the loaded
                // slot's Mode is anything but Invalid.
                if (_isPreviousStateExist || (SelectedProgram!=null && SelectedProgram.Mode != AcMode.Invalid))
                {
                    ResumePreviousState();
                }
                else
                {
                    if(Constants.IsDemoMode)
                    {
                        SetDefaultModeToAuto();
                    }
                    else
                    {
                        // Outside demo mode, the default is Auto only when lorsaviaVersion lists it;
                        // a null lorsaviaVersion leads to Heat.
                        if (lorsaviaVersion != null && lorsaviaVersion.SupportedModes.Contains(AcMode.Auto))
                        {
                            SetDefaultModeToAuto();
                        }
                        else
                        {
                            SetDefaultModeToHeat();
                        }
                    }
                }
            }
            else
            {
                // Powering off leaves the mode, fan, swing and feature values on the slot, so a
                // later power-on can restore them through ResumePreviousState.
                IsEnableOperations = false;
                PowerButton = "AcPowerIconOff.png";
                SelectedProgram.Status = AcStatus.Off;
                SelectedModeDisplay = AppResources.Off;
                ScreenBackGround = "OffmodeImage";
                SwingConfigViewModel.IsSwingConfigVisible = false;
            }
        }
        /// <summary>
        /// Resets all five mode icons to their off images; callers then light the one that applies.
        /// </summary>
        void TurnModesOff()
        {
            AutoModeImage = "auto_off_48.png";
            CoolModeImage = "cool_off_48.png";
            DryModeImage = "dry_off_48.png";
            HeatModeImage = "heat_off_48.png";
            FanModeImage = "fan_off_48.png";
        }

        /// <summary>
        /// Drops the "SaveTemperature" subscription made in OnNavigatedTo, so this instance stops
        /// receiving the page's temperature saves after navigating away.
        /// </summary>
        public void OnNavigatedFrom(INavigationParameters parameters)
        {
            MessagingCenter.Unsubscribe<OperationSettingsPage, object>(this, "SaveTemperature");
        }

        /// <summary>
        /// Listens for "SaveTemperature" sent by an OperationSettingsPage and stores the payload
        /// through SaveTemperature.
        /// </summary>
        public void OnNavigatedTo(INavigationParameters parameters)
        {
            MessagingCenter.Subscribe<OperationSettingsPage, object>(this, "SaveTemperature", (arg1, arg2) =>
            {
                SaveTemperature(arg2);
            });
        }

        /// <summary>
        /// Loads the slot passed under "SelectedProgram"; without that key nothing happens. Outside
        /// demo mode it builds lorsaviaVersion, adding the group's extra features when
        /// "AdditionalMeritFeaturesForGroup" is present, and then sets the title and paints the
        /// screen.
        /// </summary>
        public void Initialize(INavigationParameters parameters)
        {
            if (parameters != null && parameters.ContainsKey("SelectedProgram"))
            {
                // Assigned to the static property, so the slot object is shared with every other
                // reader of SelectedProgram. The "as" cast yields null if the value is not a
                // ParsedProgramSetting.
                SelectedProgram = parameters["SelectedProgram"] as ParsedProgramSetting;
              List<string> meritfeatures = null;                
                if (parameters.ContainsKey("AdditionalMeritFeaturesForGroup"))
                {
                    meritfeatures = (List<string>)parameters["AdditionalMeritFeaturesForGroup"];
                }
                if (!Constants.IsDemoMode)
                {
                    // The capability set is built from the slot's EECommandMeritFeature and the
                    // global model code, and the group's extra feature list is merged in only when
                    // that key was passed.
                    lorsaviaVersion = new LorsaviaVersion(SelectedProgram.EECommandMeritFeature, Constants.ACModelScheduler);
                    if (meritfeatures!=null)
                    {
                        lorsaviaVersion.SetAdditionalMeritFeatureListForGroup(meritfeatures);
                    }
                }
                // Joins the group or AC name, the day's display name and the slot name with "/",
                // in the pattern name/day/slot. It reads
                // SchedulerSlotsPageViewModel.TempBindableGroupSettings, which must already be set
                // by the caller.
                Title = $"{SchedulerSlotsPageViewModel.TempBindableGroupSettings.GroupOrAcName}/{Helper.Utility.GetSelectedDayDisplayName(SchedulerSlotsPageViewModel.TempBindableGroupSettings.DayName)}/{SelectedProgram.SlotName}";
                CreateOrUpdateData(SelectedProgram);
            }
        }
        #region Initial State for Operation Setting

        /// <summary>
        /// Paints the whole screen from a slot, always starting from the standard list. An Off slot
        /// only gets the off controls. An On slot is painted in a fixed order: mode, fan, swing,
        /// merit features, and the temperature highlight last. The mode and feature steps may swap
        /// the list for the heat, 8C or empty fan list, and swapping drops any highlight.
        /// </summary>
        public void CreateOrUpdateData(ParsedProgramSetting _program)
        {
            if (_program == null)
            {
                return;
            }
            GetDefaultTemperatureList();
            // For an Off slot only the power, label and Auto icon are changed; the stored mode and
            // features stay on the slot for a later power-on.
            if (_program.Status == AcStatus.Off)
            {
                IsEnableOperations = false;
                AutoModeImage = "auto_off_48.png";
                PowerButton = "AcPowerIconOff.png";
                SelectedModeDisplay = AppResources.Off;
            }
            else
            {
                TurnModesOff();
                InitialAcMode(_program);
                InitialFanSpeedMode(_program);
                InitialSwingMode(_program);
                if (Constants.ACModelScheduler == "1")
                {
                    DisableMeritFeatureForMIRAI();
                }
                else
                {
                    InitialMeritFeature(_program);
                }
                HighlightSelectedTemperature(_program);
            }

        }
        /// <summary>
        /// Lights the stored mode's icon, background and label and picks the list that mode uses.
        /// On models "2" and "3" it also applies that mode's feature availability. For Heat on
        /// models other than "3", a stored name containing "8c" selects the 13-to-5 list and
        /// anything else the 30-to-17 list, while model "3" uses the full list. An Invalid mode
        /// changes nothing.
        /// </summary>
        void InitialAcMode(ParsedProgramSetting programMode)
        {
            if (programMode == null)
            {
                return;
            }
            if (programMode.Mode == AcMode.Auto)
            {
                AutoModeImage = "auto_on_48.png";
                ScreenBackGround = "AutomodeImage";
                SelectedModeDisplay = AppResources.Auto;
                if (Constants.ACModelScheduler.Equals("2") || Constants.ACModelScheduler.Equals("3"))
                {
                    DisableFeaturesByModes(AcMode.Auto);
                }
            }
            else if (programMode.Mode == AcMode.Cool)
            {
                CoolModeImage = "cool_on_48.png";
                ScreenBackGround = "ColdmodeImage";
                SelectedModeDisplay = AppResources.Cool;
                if (Constants.ACModelScheduler.Equals("2") || Constants.ACModelScheduler.Equals("3"))
                {
                    DisableFeaturesByModes(AcMode.Cool);
                }
            }
            else if (programMode.Mode == AcMode.Dry)
            {
                DryModeImage = "dry_on_48.png";
                ScreenBackGround = "DrymodeImage";
                SelectedModeDisplay = AppResources.Dry;
                if (Constants.ACModelScheduler.Equals("2") || Constants.ACModelScheduler.Equals("3"))
                {
                    DisableFeaturesByModes(AcMode.Dry);
                }
            }
            else if (programMode.Mode == AcMode.Fan)
            {
                FanModeImage = "fan_on_48.png";
                GetFanModeTemperatureList();
                ScreenBackGround = "FanmodeImage";
                SelectedModeDisplay = AppResources.Fan;
                if (Constants.ACModelScheduler.Equals("2") || Constants.ACModelScheduler.Equals("3"))
                {
                    DisableFeaturesByModes(AcMode.Fan);
                }
            }
            else if (programMode.Mode == AcMode.Heat)
            {
                HeatModeImage = "heat_on_48.png";
                if (Constants.ACModelScheduler.Equals("3"))
                {
                    GetFullHeatTemperatureList();
                }

                else
                {
                    if (programMode.MeritFeatureSelected != null && programMode.MeritFeatureSelected.Contains("8c"))
                    {
                        Get8cTemperatureList();
                    }
                    else
                    {
                        GetDefaultTemperatureList();
                    }
                }

                ScreenBackGround = "HeatmodeImage";
                SelectedModeDisplay = AppResources.Heat;
                if (Constants.ACModelScheduler.Equals("2") || Constants.ACModelScheduler.Equals("3"))
                {
                    DisableFeaturesByModes(AcMode.Heat);
                }

            }
        }
        /// <summary>
        /// Sets which controls are offered for a mode on models "2" and "3". Dry marks every merit
        /// feature plus the fan-speed and quiet buttons unsupported. Fan marks every merit feature
        /// unsupported but leaves the fan buttons alone. Heat resets all features and fan buttons
        /// to Constants.Disabled. Auto and Cool mark the three heating-only features unsupported
        /// and reset Silent and the fan buttons, leaving Eco and High Power as they were.
        /// </summary>
        void DisableFeaturesByModes(AcMode mode)
        {
            if (mode.Equals(AcMode.Dry))
            {
                EightcOpacity = Constants.NotSupported;
                FloorOpacity = Constants.NotSupported;
                FirePlaceOpacity = Constants.NotSupported;
                HipowerOpacity = Constants.NotSupported;
                EcoOpacity = Constants.NotSupported;
                SilentOpacity = Constants.NotSupported;
                FanSpeedOpacity = Constants.NotSupported;
                QuiteIconOpacity = Constants.NotSupported;
            }
            else if (mode.Equals(AcMode.Fan))
            {
                EightcOpacity = Constants.NotSupported;
                FloorOpacity = Constants.NotSupported;
                FirePlaceOpacity = Constants.NotSupported;
                HipowerOpacity = Constants.NotSupported;
                EcoOpacity = Constants.NotSupported;
                SilentOpacity = Constants.NotSupported;
            }
            else if (mode.Equals(AcMode.Heat))
            {
                EightcOpacity = Constants.Disabled;
                FloorOpacity = Constants.Disabled;
                FirePlaceOpacity = Constants.Disabled;
                HipowerOpacity = Constants.Disabled;
                EcoOpacity = Constants.Disabled;
                SilentOpacity = Constants.Disabled;
                FanSpeedOpacity = Constants.Disabled;
                QuiteIconOpacity = Constants.Disabled;
            }
            else
            {
                EightcOpacity = Constants.NotSupported;
                FloorOpacity = Constants.NotSupported;
                FirePlaceOpacity = Constants.NotSupported;
                FanSpeedOpacity = Constants.Disabled;
                SilentOpacity = Constants.Disabled;
                QuiteIconOpacity = Constants.Disabled;
                AutoIconOpacity = Constants.Disabled;
            }
        }
        /// <summary>
        /// Restores the fan control from the stored FanMode. Auto and Quite go through their click
        /// handlers so the three buttons' opacities match. A manual speed only sets FanSpeedIcon
        /// and keeps the button at full opacity, except in Dry, where the opacity set by the mode
        /// is kept.
        /// </summary>
        void InitialFanSpeedMode(ParsedProgramSetting program)
        {
            if (program.Mode != AcMode.Dry)
            {
                FanSpeedOpacity = 1;
            }
            // Each fan mode returns after its own branch; a value outside these seven leaves
            // FanSpeedIcon as it was.
            if (program.FanMode == AcFanMode.Auto)
            {
                AutoIconCliked();
                return;
            }
            if (program.FanMode == AcFanMode.Quite)
            {
                // QuiteIconClicked only lights Quite while its button is at Constants.Disabled,
                // which is where InitialAcMode leaves it for Heat, Auto and Cool on models "2" and
                // "3".
                QuiteIconClicked();
                return;
            }
            if (program.FanMode == AcFanMode.FanSpeed1)
            {
                FanSpeedIcon = "flow_5_1.png";
                return;
            }
            if (program.FanMode == AcFanMode.FanSpeed2)
            {
                FanSpeedIcon = "flow_5_2.png";
                return;
            }
            if (program.FanMode == AcFanMode.FanSpeed3)
            {
                FanSpeedIcon = "flow_5_3.png";
                return;
            }
            if (program.FanMode == AcFanMode.FanSpeed4)
            {
                FanSpeedIcon = "flow_5_4.png";
                return;
            }
            if (program.FanMode == AcFanMode.FanSpeed5)
            {
                FanSpeedIcon = "flow_5_5.png";
            }
        }
        /// <summary>
        /// Sets SwingIcon from the stored swing. For any model other than "3", and for model "3"
        /// whose lorsaviaVersion reports neither fixed louver positions nor left-right louvers,
        /// VerticalAndHorizontal and Horizontal are rewritten to On in the slot itself. Example:
        /// model "2" with Horizontal stored ends with SwingMode On and "swing_on_48.png". Values
        /// with no branch, including NotUsed, show "swing_stop_48.png".
        /// </summary>
        void InitialSwingMode(ParsedProgramSetting program)
        {
            // A null model code, or model "3" with a null lorsaviaVersion, skips the rewrite and
            // keeps the stored value.
            if ((Constants.ACModelScheduler != null && Constants.ACModelScheduler != "3") || (Constants.ACModelScheduler != null && Constants.ACModelScheduler == "3" && lorsaviaVersion != null && !lorsaviaVersion.IsLouverFixedPosSupported && !lorsaviaVersion.IsLRLouverSupported))
            {
                if (program.SwingMode == AcSwingMode.VerticalAndHorizontal || program.SwingMode == AcSwingMode.Horizontal || program.SwingMode == AcSwingMode.On)
                {
                    program.SwingMode = AcSwingMode.On;
                }
            }
            if (program.SwingMode == AcSwingMode.On)
            {
                SwingIcon = "swing_on_48.png";
                return;
            }
            else if (program.SwingMode == AcSwingMode.Horizontal)
            {
                SwingIcon = "swivel_on_48.png";
                return;
            }
            else if (program.SwingMode == AcSwingMode.On)
            {
                SwingIcon = "swing_on_48.png";
                return;
            }
            else if (program.SwingMode == AcSwingMode.VerticalAndHorizontal)
            {
                SwingIcon = "swing_full_48.png";
                return;
            }
            else if (program.SwingMode == AcSwingMode.LouverPos1)
            {
                SwingIcon = "swing_1_48.png";
                return;
            }
            else if (program.SwingMode == AcSwingMode.LouverPos2)
            {
                SwingIcon = "swing_2_48.png";
                return;
            }
            else if (program.SwingMode == AcSwingMode.LouverPos3)
            {
                SwingIcon = "swing_3_48.png";
                return;
            }
            else if (program.SwingMode == AcSwingMode.LouverPos4)
            {
                SwingIcon = "swing_4_48.png";
                return;
            }
            else if (program.SwingMode == AcSwingMode.LouverPos5)
            {
                SwingIcon = "swing_5_48.png";
                return;
            }
            else
            {
                SwingIcon = "swing_stop_48.png";
                return;
            }
        }
        /// <summary>
        /// Lights the button matching the stored feature name, found by substring in this order:
        /// "hipw", "eco", "floor", "8c", "fire_1", "fire_2", "silent_1", "silent_2". It also sets
        /// the fireplace or silent icon to the stored level, and the slot's own AcModel, when
        /// non-empty, overrides the global model code. Heating-only features light only in Heat;
        /// otherwise models "2" and "3" mark them unsupported. A null name returns at once.
        /// </summary>
        void InitialMeritFeature(ParsedProgramSetting program)
        {
            if (program?.MeritFeatureSelected == null)
            {
                return;
            }
            var dynamicACModel = Constants.ACModelScheduler;
            if (!string.IsNullOrEmpty(program?.AcModel))
            {
                dynamicACModel = program.AcModel;
            }
            if (program.MeritFeatureSelected.Contains("hipw"))
            {
                if (!program.Mode.Equals(AcMode.Dry) && !program.Mode.Equals(AcMode.Fan))
                {
                    HipowerOpacity = Constants.Enabled;
                }
                else if (dynamicACModel.Equals("2") || dynamicACModel.Equals("3"))
                {
                    HipowerOpacity = Constants.NotSupported;
                }
            }
            else if (program.MeritFeatureSelected.Contains("eco"))
            {
                if (!program.Mode.Equals(AcMode.Dry) && !program.Mode.Equals(AcMode.Fan))
                {
                    EcoOpacity = Constants.Enabled;
                }
                else if (dynamicACModel.Equals("2") || dynamicACModel.Equals("3"))
                {
                    EcoOpacity = Constants.NotSupported;
                }
            }
            else if (program.MeritFeatureSelected.Contains("floor"))
            {
                if (program.Mode.Equals(AcMode.Heat))
                {
                    FloorOpacity = Constants.Enabled;
                }
                else if (dynamicACModel.Equals("2") || dynamicACModel.Equals("3"))
                {
                    FloorOpacity = Constants.NotSupported;
                }
            }
            else if (program.MeritFeatureSelected.Contains("8c"))
            {
                // 8C in Heat also swaps the temperature list, which is why CreateOrUpdateData and
                // ResumePreviousState run the highlight after this method.
                if (program.Mode.Equals(AcMode.Heat))
                {
                    EightcOpacity = Constants.Enabled;
                    if (dynamicACModel.Equals("3"))
                    {
                        GetFullHeatTemperatureList();
                    }
                    else
                    {
                        Get8cTemperatureList();
                    }
                }
                else if (dynamicACModel.Equals("2") || dynamicACModel.Equals("3"))
                {
                    EightcOpacity = Constants.NotSupported;
                }
            }
            else if (program.MeritFeatureSelected.Contains("fire_1"))
            {
                if (program.Mode.Equals(AcMode.Heat))
                {
                    FirePlaceOpacity = Constants.Enabled;
                    FireIconImage = "func_icon_fire_1.png";
                }
                else if (dynamicACModel.Equals("2") || dynamicACModel.Equals("3"))
                {
                    FirePlaceOpacity = Constants.NotSupported;
                }
            }
            else if (program.MeritFeatureSelected.Contains("fire_2"))
            {
                if (program.Mode.Equals(AcMode.Heat))
                {
                    FirePlaceOpacity = Constants.Enabled;
                    FireIconImage = "func_icon_fire_2.png";
                }
                else if (dynamicACModel.Equals("2") || dynamicACModel.Equals("3"))
                {
                    FirePlaceOpacity = Constants.NotSupported;
                }
            }
            else if (program.MeritFeatureSelected.Contains("silent_1"))
            {
                if (!program.Mode.Equals(AcMode.Dry) && !program.Mode.Equals(AcMode.Fan))
                {
                    SilentOpacity = Constants.Enabled;
                    SilentIconImage = "func_icon_silent_1.png";
                }
                else if (dynamicACModel.Equals("2") || dynamicACModel.Equals("3"))
                {
                    SilentOpacity = Constants.NotSupported;
                }
            }
            else if (program.MeritFeatureSelected.Contains("silent_2"))
            {
                if (!program.Mode.Equals(AcMode.Dry) && !program.Mode.Equals(AcMode.Fan))
                {
                    SilentOpacity = Constants.Enabled;
                    SilentIconImage = "func_icon_silent_2.png";
                }
                else if (dynamicACModel.Equals("2") || dynamicACModel.Equals("3"))
                {
                    SilentOpacity = Constants.NotSupported;
                }
            }
        }
        /// <summary>
        /// Marks the row that matches the slot's temperature and asks the view to scroll to it. The
        /// stored text is parsed to the number before the degree sign, so "24°C" gives "24". Other
        /// rows are not reset here, so callers rely on the list having just been rebuilt or
        /// restyled.
        /// </summary>
        void HighlightSelectedTemperature(ParsedProgramSetting program)
        {
            if (program == null || string.IsNullOrEmpty(program?.Temperature))
            {
                return;
            }
            if (TemperatureList == null || TemperatureList.Count == 0)
            {
                return;
            }
            string tmp = string.Empty;
            if (program.Temperature.Contains("\u00B0"))
            {
                tmp = program.Temperature.Split('°')[0];
            } else
            {
                // Text without a degree sign is accepted only if it is at most two characters and
                // parses as an integer; the slot is then rewritten with the suffix. Example: "7"
                // becomes "7°C" and row 7 is sought, while "100" or "abc" leaves tmp empty and the
                // method returns without highlighting.
                if (program.Temperature.Length <= 2 && int.TryParse(program.Temperature, out int temp))
                {
                    tmp = temp.ToString();
                    program.Temperature += "\u00B0C";
                }
            }
            if(string.IsNullOrEmpty(tmp) || tmp.ToLower().Contains("\u00B0c"))
            {
                return;
            }
            foreach (var item in TemperatureList)
            {
                if (item.Temperature.ToString() == tmp)
                {
                    if (Device.Idiom == TargetIdiom.Tablet)
                    {
                        if (Device.RuntimePlatform.Equals(Device.Android))
                        {
                            item.ItemFontSize = App.ScreenHeight / 7.5;
                        }
                        else if (Device.RuntimePlatform.Equals(Device.iOS))
                        {
                            item.ItemFontSize = App.ScreenHeight / 7.5;
                        }
                        item.DegreeFontSize = 30;
                    }
                    else
                    {

                        if (Device.RuntimePlatform.Equals(Device.Android))
                        {
                            item.ItemFontSize = App.ScreenHeight / 12;
                        }
                        else if (Device.RuntimePlatform.Equals(Device.iOS))
                        {
                            item.ItemFontSize = App.ScreenHeight / 10.5;
                        }
                        item.DegreeFontSize = 12;
                    }
                    item.IsDegreeVisible = true;
                    item.SelectedItemColor = Color.White;
                    // "ScrollTemp" is sent with a fresh object as sender and the matched item as
                    // argument, so subscribers must register with sender type object.
                    MessagingCenter.Send<object, OperationSettingsModel>(new object(), "ScrollTemp", item);
                }
            }

        }
        #endregion
        #region WIFI
        /// <summary>
        /// Feature availability for model "1", the counterpart of DisableFeaturesByModes. All six
        /// features are first reset to Constants.Disabled, which also unlights an active one. Auto
        /// and Cool then mark the three heating-only features unsupported, while Dry and Fan mark
        /// all six. Heat and any other mode keep all six available. MeritFeatureSelected itself is
        /// not touched.
        /// </summary>
        void DisableMeritFeatureForMIRAI()
        {
            HipowerOpacity = Constants.Disabled;
            EcoOpacity = Constants.Disabled;
            EightcOpacity = Constants.Disabled;
            FirePlaceOpacity = Constants.Disabled;
            FloorOpacity = Constants.Disabled;
            SilentOpacity = Constants.Disabled;
            if (SelectedProgram != null)
            {
                switch (SelectedProgram.Mode)
                {
                    case AcMode.Heat:
                        break;
                    case AcMode.Auto:
                    case AcMode.Cool:
                        EightcOpacity = Constants.NotSupported;
                        FirePlaceOpacity = Constants.NotSupported;
                        FloorOpacity = Constants.NotSupported;
                        break;
                    case AcMode.Dry:
                    case AcMode.Fan:
                        EightcOpacity = Constants.NotSupported;
                        FirePlaceOpacity = Constants.NotSupported;
                        FloorOpacity = Constants.NotSupported;
                        HipowerOpacity = Constants.NotSupported;
                        EcoOpacity = Constants.NotSupported;
                        SilentOpacity = Constants.NotSupported;
                        break;
                    default:
                        break;
                }
            }
        }
        #endregion
        #region Merit Features Click Helper Method
        /// <summary>
        /// Dims every merit-feature button except the one named, so only the tapped feature can
        /// stay lit. The last branch covers Silent and any unknown name, and leaves Silent as it
        /// is. Because it writes Constants.Disabled regardless of the current value, unsupported
        /// markings are also cleared until a feature handler or a later mode change marks them
        /// again.
        /// </summary>
        void DisableMeritFeature(string feature)
        {
            if (feature == MeritfeatureStringCompare.Eco.ToString())
            {
                HipowerOpacity = Constants.Disabled;
                EightcOpacity = Constants.Disabled;
                FirePlaceOpacity = Constants.Disabled;
                FloorOpacity = Constants.Disabled;
                SilentOpacity = Constants.Disabled;
            }
            else if (feature == MeritfeatureStringCompare.Fire.ToString())
            {
                HipowerOpacity = Constants.Disabled;
                EcoOpacity = Constants.Disabled;
                EightcOpacity = Constants.Disabled;
                FloorOpacity = Constants.Disabled;
                SilentOpacity = Constants.Disabled;
            }
            else if (feature == MeritfeatureStringCompare.Floor.ToString())
            {
                HipowerOpacity = Constants.Disabled;
                EcoOpacity = Constants.Disabled;
                EightcOpacity = Constants.Disabled;
                FirePlaceOpacity = Constants.Disabled;
                SilentOpacity = Constants.Disabled;
            }
            else if (feature == MeritfeatureStringCompare.Hipower.ToString())
            {
                EcoOpacity = Constants.Disabled;
                EightcOpacity = Constants.Disabled;
                FirePlaceOpacity = Constants.Disabled;
                FloorOpacity = Constants.Disabled;
                SilentOpacity =  Constants.Disabled;
            }
            else if (feature == MeritfeatureStringCompare.Eightc.ToString())
            {
                HipowerOpacity = Constants.Disabled;
                EcoOpacity = Constants.Disabled;
                FirePlaceOpacity = Constants.Disabled;
                FloorOpacity = Constants.Disabled;
                SilentOpacity = Constants.Disabled;
            }
            else
            {
                HipowerOpacity = Constants.Disabled;
                EcoOpacity = Constants.Disabled;
                EightcOpacity = Constants.Disabled;
                FirePlaceOpacity = Constants.Disabled;
                FloorOpacity = Constants.Disabled;
            }
        }
        /// <summary>
        /// Resets the fan-speed, Auto fan and Quite buttons together to Constants.Disabled.
        /// </summary>
        void DisabeleFanSpeedFeatures()
        {
            FanSpeedOpacity = Constants.Disabled;
            AutoIconOpacity = Constants.Disabled;
            QuiteIconOpacity = Constants.Disabled;
        }
        #endregion
    }
}
