/*
 * Defines three bindable models for scheduler screens: TempBindableGroup holds identity strings,
 * flags, two program collections and eight numbered sets of table-cell layout values;
 * TempBindableGroupWithRepeatDays pairs one such group with a per-day flag array;
 * ParsedProgramSetting holds the settings of a single program slot. Each notifying setter writes
 * its backing field and then raises PropertyChanged through Prism's BindableBase, so UI bindings
 * reread the value. The eight width setters are the only members that change other state: each one
 * may also set the matching height. There are no other links between members, so callers keep
 * related values such as the group id, AC id and combined id consistent themselves.
 */
using System;
using System.Collections.ObjectModel;
using Prism.Mvvm;
using static SmartAC.common.Constants;
using SmartAC.Helper;
using SmartAC.Models.EstiaModels;
using Xamarin.Forms;

namespace SmartAC.Models.SchedulerModels
{
    /// <summary>
    /// A bindable entry for scheduler lists. Most setters assign without comparing the old and new
    /// values, so assigning the same value again still raises PropertyChanged and bound views
    /// refresh. Members written as plain fields or auto-properties raise nothing when changed.
    /// </summary>
    public class TempBindableGroup : BindableBase
    {
        #region
        /// <summary>
        /// This field starts true, while every other bool here starts false by default, so a new
        /// entry counts as applicable until a caller clears it.
        /// </summary>
        private bool _isSchedulerApplicable = true;
        private string _groupId;
        private string _acId;
        private string _acUniqueId;
        private string _gropupName;
        private string _acName;
        private string _acModel;
        private bool _isMainDisplayElement;
        private bool _isGroupHeader;
        private string _imageIcon;
        private string _groupOrAcId;
        private string _groupOrAcName;
        private string _dayName;
        /// <summary>
        /// Both program collections start as empty, non-null collections, so callers can add items
        /// at once; a setter can still replace either one with null.
        /// </summary>
        private ObservableCollection<ParsedProgramSetting> _acProgramsList = new ObservableCollection<ParsedProgramSetting>();
        /// <summary>
        /// Starts as a new ProgramSetting instance for each group, so groups never share one
        /// instance unless a caller assigns the same object to several of them.
        /// </summary>
        private ProgramSetting _daysProgramSetting = new ProgramSetting();
        /// <summary>
        /// IsContainProgramSetting and IsGroupAll are plain public fields, so writing them raises
        /// no PropertyChanged and bound controls are not told of the change.
        /// </summary>
        public bool IsContainProgramSetting;
        public bool IsGroupAll;
        /// <summary>
        /// An auto-property with no change notification; a binding reads it once and does not see
        /// later assignments.
        /// </summary>
        public string MeritFeature { get; set; }
        #endregion
        #region Getters & Setters

        /// <summary>
        /// Id is also an auto-property, kept separately from GroupId, AcId and GroupOrAcId; none of
        /// these setters updates any of the others.
        /// </summary>
        public string Id { get; set; }

        public string GroupId
        {
            get => _groupId;
            set
            {
                _groupId = value;
                // The literal must match the property name exactly; if the property is renamed and
                // the string is not, bindings stop refreshing and the compiler gives no error.
                RaisePropertyChanged("GroupId");
            }
        }

        public string AcId
        {
            get => _acId;
            set
            {
                _acId = value;
                RaisePropertyChanged("AcId");
            }
        }

        public string ACUniqueId
        {
            get => _acUniqueId;
            set
            {
                _acUniqueId = value;
                RaisePropertyChanged("ACUniqueId");
            }
        }

        public string GroupName
        {
            get => _gropupName;
            set
            {
                _gropupName = value;
                RaisePropertyChanged("GroupName");
            }
        }

        public string ACName
        {
            get => _acName;
            set
            {
                _acName = value;
                RaisePropertyChanged("ACName");
            }
        }

        public string AcModel
        {
            get => _acModel;
            set
            {
                _acModel = value;
                RaisePropertyChanged("AcModel");
            }
        }

        public bool IsMainDisplayElement
        {
            get => _isMainDisplayElement;
            set
            {
                _isMainDisplayElement = value;
                RaisePropertyChanged("IsMainDisplayElement");
            }
        }

        public bool IsGroupHeader
        {
            get => _isGroupHeader;
            set
            {
                _isGroupHeader = value;
                RaisePropertyChanged("IsGroupHeader");
            }
        }

        public string ImageIcon
        {
            get => _imageIcon;
            set
            {
                _imageIcon = value;
                RaisePropertyChanged("ImageIcon");
            }
        }       

        /// <summary>
        /// Stored on its own: setting GroupId or AcId does not fill it, and setting it does not
        /// fill them, so whoever builds the entry decides which id goes here.
        /// </summary>
        public string GroupOrAcId
        {
            get => _groupOrAcId;
            set
            {
                _groupOrAcId = value;
                RaisePropertyChanged("GroupOrAcId");
            }
        }

        /// <summary>
        /// Like GroupOrAcId, this name is independent of GroupName and ACName and is only changed
        /// through its own setter.
        /// </summary>
        public string GroupOrAcName
        {
            get => _groupOrAcName;
            set
            {
                _groupOrAcName = value;
                RaisePropertyChanged("GroupOrAcName");
            }
        }

        public string DayName
        {
            get => _dayName;
            set
            {
                _dayName = value;
                RaisePropertyChanged("DayName");
            }
        }

        /// <summary>
        /// Notifies under its own name only; nothing else in the class reads this flag.
        /// </summary>
        public bool IsSchedulerApplicable
        {
            get => _isSchedulerApplicable;
            set
            {
                _isSchedulerApplicable = value;
                RaisePropertyChanged("IsSchedulerApplicable");
            }
        }
        /// <summary>
        /// Backed by _isSchedulerTurnOn, which is declared further down and so starts false.
        /// </summary>
        public bool IsSchedulerTurnOn
        {
            get { return _isSchedulerTurnOn; }
            set
            {
                _isSchedulerTurnOn = value;
                RaisePropertyChanged("IsSchedulerTurnOn");
            }
        }

        /// <summary>
        /// Replacing the collection raises AcProgramsList; adding or removing items raises only the
        /// collection's own CollectionChanged, not this property's notification.
        /// </summary>
        public ObservableCollection<ParsedProgramSetting> AcProgramsList
        {
            get { return _acProgramsList; }
            set
            {
                _acProgramsList = value;
                RaisePropertyChanged("AcProgramsList");
            }
        }

        /// <summary>
        /// Replacing the object raises DaysProgramSetting, but changes made inside the existing
        /// ProgramSetting raise nothing from this class.
        /// </summary>
        public ProgramSetting DaysProgramSetting
        {
            get { return _daysProgramSetting; }
            set
            {
                _daysProgramSetting = value;
                RaisePropertyChanged("DaysProgramSetting");
            }
        }

        /// <summary>
        /// Backed by _estiaProgramsList, which is declared further down and starts as an empty
        /// collection; item changes notify the same way as AcProgramsList.
        /// </summary>
        public ObservableCollection<ParsedEstiaProgramSetting> EstiaProgramsList
        {
            get { return _estiaProgramsList; }
            set
            {
                _estiaProgramsList = value;
                RaisePropertyChanged("EstiaProgramsList");
            }
        }


        /// <summary>
        /// EstiaZone and IsEstiaProhibit are public fields, so writing them raises no notification.
        /// </summary>
        public ESTIA_ZONE EstiaZone;
        public bool IsEstiaProhibit;
        #endregion
        #region Variables
        bool _isSchedulerTurnOn;
        #endregion

        #region
        private ObservableCollection<ParsedEstiaProgramSetting> _estiaProgramsList = new ObservableCollection<ParsedEstiaProgramSetting>();
        #endregion

        #region PropertiesForTable

        /// <summary>
        /// The table block repeats one pattern for eight numbered slots, First through Eighth:
        /// visibility, height, width, background color and position. Slots never affect one
        /// another; the only link is within a slot, where setting the width can set the height.
        /// </summary>
        bool _drawStackLayoutVisibility;
        bool _firstControlVisibility;
        bool _secondControlVisibility;
        bool _thirdControlVisibility;
        bool _fourthControlVisibility;
        bool _fifthControlVisibility;
        bool _sixthControlVisibility;
        bool _seventhControlVisibility;
        bool _eighthControlVisibility;
        /// <summary>
        /// Heights start at 0 and change either by direct assignment or as a side effect of the
        /// same slot's width setter.
        /// </summary>
        double _heightRequestFirst;
        double _heightRequestSecond;
        double _heightRequestThird;
        double _heightRequestFourth;
        double _heightRequestFifth;
        double _heightRequestSixth;
        double _heightRequestSeventh;
        double _heightRequestEighth;
        double _widthRequestFirstControl;
        double _widthRequestSecondControl;
        double _widthRequestThirdControl;
        double _widthRequestFourthControl;
        double _widthRequestFifthControl;
        double _widthRequestSixthControl;
        double _widthRequestSeventhControl;
        double _widthRequestEighthControl;
        /// <summary>
        /// Every slot background starts Transparent rather than the default Color value.
        /// </summary>
        Color _backGroundFirstControl = Color.Transparent;
        Color _backGroundSecondControl = Color.Transparent;
        Color _backGroundThirdControl = Color.Transparent;
        Color _backGroundFourthControl = Color.Transparent;
        Color _backGroundFifthControl = Color.Transparent;
        Color _backGroundSixthControl = Color.Transparent;
        Color _backGroundSeventhControl = Color.Transparent;
        Color _backGroundEighthControl = Color.Transparent;
        /// <summary>
        /// Positions start at 0 and are stored exactly as given, with no range check.
        /// </summary>
        int _firstControlPosition;
        int _secondControlPosition;
        int _thirdControlPosition;
        int _fourthControlPosition;
        int _fifthControlPosition;
        int _sixthControlPosition;
        int _seventhControlPosition;
        int _eighthControlPosition;
        /// <summary>
        /// Separate from the eight per-slot flags; changing it leaves each slot's visibility
        /// unchanged.
        /// </summary>
        public bool DrawStackLayoutVisibility
        {
            get { return _drawStackLayoutVisibility; }
            set
            {
                _drawStackLayoutVisibility = value;
                RaisePropertyChanged("DrawStackLayoutVisibility");
            }
        }

        /// <summary>
        /// All eight slot visibility flags start false, so every slot begins hidden until its flag
        /// is set.
        /// </summary>
        public bool FirstControlVisibility
        {
            get { return _firstControlVisibility; }
            set
            {
                _firstControlVisibility = value;
                RaisePropertyChanged("FirstControlVisibility");
            }
        }

        public bool SecondControlVisibility
        {
            get { return _secondControlVisibility; }
            set
            {
                _secondControlVisibility = value;
                RaisePropertyChanged("SecondControlVisibility");
            }
        }

        public bool ThirdControlVisibility
        {
            get { return _thirdControlVisibility; }
            set
            {
                _thirdControlVisibility = value;
                RaisePropertyChanged("ThirdControlVisibility");
            }
        }

        public bool FourthControlVisibility
        {
            get { return _fourthControlVisibility; }
            set
            {
                _fourthControlVisibility = value;
                RaisePropertyChanged("FourthControlVisibility");
            }
        }

        public bool FifthControlVisibility
        {
            get { return _fifthControlVisibility; }
            set
            {
                _fifthControlVisibility = value;
                RaisePropertyChanged("FifthControlVisibility");
            }
        }
        public bool SixthControlVisibility
        {
            get { return _sixthControlVisibility; }
            set
            {
                _sixthControlVisibility = value;
                RaisePropertyChanged("SixthControlVisibility");
            }
        }

        public bool SeventhControlVisibility
        {
            get { return _seventhControlVisibility; }
            set
            {
                _seventhControlVisibility = value;
                RaisePropertyChanged("SeventhControlVisibility");
            }
        }

        public bool EighthControlVisibility
        {
            get { return _eighthControlVisibility; }
            set
            {
                _eighthControlVisibility = value;
                RaisePropertyChanged("EighthControlVisibility");
            }
        }

        /// <summary>
        /// A direct assignment here can later be overwritten by a WidthRequestFirstControl
        /// assignment whose truncated value is not 0.
        /// </summary>
        public double HeightRequestFirst
        {
            get { return _heightRequestFirst; }
            set
            {
                _heightRequestFirst = value;
                RaisePropertyChanged("HeightRequestFirst");
            }
        }

        public double HeightRequestSecond
        {
            get { return _heightRequestSecond; }
            set
            {
                _heightRequestSecond = value;
                RaisePropertyChanged("HeightRequestSecond");
            }
        }

        public double HeightRequestThird
        {
            get { return _heightRequestThird; }
            set
            {
                _heightRequestThird = value;
                RaisePropertyChanged("HeightRequestThird");
            }
        }

        public double HeightRequestFourth
        {
            get { return _heightRequestFourth; }
            set
            {
                _heightRequestFourth = value;
                RaisePropertyChanged("HeightRequestFourth");
            }
        }

        public double HeightRequestFifth
        {
            get { return _heightRequestFifth; }
            set
            {
                _heightRequestFifth = value;
                RaisePropertyChanged("HeightRequestFifth");
            }
        }

        public double HeightRequestSixth
        {
            get { return _heightRequestSixth; }
            set
            {
                _heightRequestSixth = value;
                RaisePropertyChanged("HeightRequestSixth");
            }
        }

        public double HeightRequestSeventh
        {
            get { return _heightRequestSeventh; }
            set
            {
                _heightRequestSeventh = value;
                RaisePropertyChanged("HeightRequestSeventh");
            }
        }
        public double HeightRequestEighth
        {
            get { return _heightRequestEighth; }
            set
            {
                _heightRequestEighth = value;
                RaisePropertyChanged("HeightRequestEighth");
            }
        }

        /// <summary>
        /// Stores the width and derives the height from the whole part of the value: 0 leaves the
        /// height as it was, 1 sets it to 20, and any other value sets it to 14. For example, width
        /// 1.7 truncates to 1, so the height becomes 20.
        /// </summary>
        public double WidthRequestFirstControl
        {
            get { return _widthRequestFirstControl; }
            set
            {
                _widthRequestFirstControl = value;
                // The cast truncates toward zero, so 0.9 and -0.9 both give 0 and leave the
                // current height untouched.
                if ((int)value == 0)
                {

                }
                else
                {
                    // Only values in [1, 2) reach this branch; 2.5 truncates to 2 and -3 stays -3,
                    // and both fall through to a height of 14.
                    if ((int)value == 1)
                    {
                        HeightRequestFirst = 20;
                    }
                    else
                    {
                        HeightRequestFirst = 14;
                    }
                }

                // The width is announced after the height, and the height is announced again even
                // though the HeightRequestFirst setter has already raised it. A width with whole
                // part 0 still triggers this one height notification for the unchanged value.
                RaisePropertyChanged("WidthRequestFirstControl");
                RaisePropertyChanged("HeightRequestFirst");
            }
        }

        /// <summary>
        /// Same rule for slot two: whole part 0 keeps HeightRequestSecond, 1 gives 20, anything
        /// else gives 14.
        /// </summary>
        public double WidthRequestSecondControl
        {
            get { return _widthRequestSecondControl; }
            set
            {
                _widthRequestSecondControl = value;
                if ((int)value == 0)
                {

                }
                else
                {
                    if ((int)value == 1)
                    {
                        HeightRequestSecond = 20;
                    }
                    else
                    {
                        HeightRequestSecond = 14;
                    }
                }
                RaisePropertyChanged("WidthRequestSecondControl");
                RaisePropertyChanged("HeightRequestSecond");
            }
        }

        /// <summary>
        /// Same rule for slot three; for example, width 3.2 truncates to 3, so HeightRequestThird
        /// becomes 14.
        /// </summary>
        public double WidthRequestThirdControl
        {
            get { return _widthRequestThirdControl; }
            set
            {
                _widthRequestThirdControl = value;
                if ((int)value == 0)
                {

                }
                else
                {
                    if ((int)value == 1)
                    {
                        HeightRequestThird = 20;
                    }
                    else
                    {
                        HeightRequestThird = 14;
                    }
                }
                RaisePropertyChanged("WidthRequestThirdControl");
                RaisePropertyChanged("HeightRequestThird");
            }
        }

        /// <summary>
        /// Same rule for slot four, applied to HeightRequestFourth.
        /// </summary>
        public double WidthRequestFourthControl
        {
            get { return _widthRequestFourthControl; }
            set
            {
                _widthRequestFourthControl = value;
                if ((int)value == 0)
                {

                }
                else
                {
                    if ((int)value == 1)
                    {
                        HeightRequestFourth = 20;
                    }
                    else
                    {
                        HeightRequestFourth = 14;
                    }

                }
                RaisePropertyChanged("WidthRequestFourthControl");
                RaisePropertyChanged("HeightRequestFourth");
            }
        }

        /// <summary>
        /// Same rule for slot five; for example, width 1.0 gives HeightRequestFifth 20.
        /// </summary>
        public double WidthRequestFifthControl
        {
            get { return _widthRequestFifthControl; }
            set
            {
                _widthRequestFifthControl = value;
                if ((int)value == 0)
                {

                }
                else
                {
                    if ((int)value == 1)
                    {
                        HeightRequestFifth = 20;
                    }
                    else
                    {
                        HeightRequestFifth = 14;
                    }

                }
                RaisePropertyChanged("WidthRequestFifthControl");
                RaisePropertyChanged("HeightRequestFifth");
            }
        }
        /// <summary>
        /// Same rule for slot six; for example, width 0.4 truncates to 0 and leaves
        /// HeightRequestSixth as it was.
        /// </summary>
        public double WidthRequestSixthControl
        {
            get { return _widthRequestSixthControl; }
            set
            {
                _widthRequestSixthControl = value;

                if ((int)value == 0)
                {

                }
                else
                {
                    if ((int)value == 1)
                    {
                        HeightRequestSixth = 20;
                    }
                    else
                    {
                        HeightRequestSixth = 14;
                    }

                }
                RaisePropertyChanged("WidthRequestSixthControl");
                RaisePropertyChanged("HeightRequestSixth");
            }
        }

        /// <summary>
        /// Same rule for slot seven, applied to HeightRequestSeventh.
        /// </summary>
        public double WidthRequestSeventhControl
        {
            get { return _widthRequestSeventhControl; }
            set
            {
                _widthRequestSeventhControl = value;
                if ((int)value == 0)
                {

                }
                else
                {
                    if ((int)value == 1)
                    {
                        HeightRequestSeventh = 20;
                    }
                    else
                    {
                        HeightRequestSeventh = 14;
                    }

                }
                RaisePropertyChanged("WidthRequestSeventhControl");
                RaisePropertyChanged("HeightRequestSeventh");
            }
        }

        /// <summary>
        /// Same rule for slot eight; for example, width -1.5 truncates to -1, which is neither 0
        /// nor 1, so HeightRequestEighth becomes 14.
        /// </summary>
        public double WidthRequestEighthControl
        {
            get { return _widthRequestEighthControl; }
            set
            {
                _widthRequestEighthControl = value;
                if ((int)value == 0)
                {

                }
                else
                {
                    if ((int)value == 1)
                    {
                        HeightRequestEighth = 20;
                    }
                    else
                    {
                        HeightRequestEighth = 14;
                    }

                }
                RaisePropertyChanged("WidthRequestEighthControl");
                RaisePropertyChanged("HeightRequestEighth");
            }
        }

        /// <summary>
        /// The eight background setters store any Color, including Transparent, and affect no other
        /// slot property.
        /// </summary>
        public Color BackGroundFirstControl
        {
            get { return _backGroundFirstControl; }
            set
            {
                _backGroundFirstControl = value;
                RaisePropertyChanged("BackGroundFirstControl");
            }
        }
        public Color BackGroundSecondControl
        {
            get { return _backGroundSecondControl; }
            set
            {
                _backGroundSecondControl = value;
                RaisePropertyChanged("BackGroundSecondControl");
            }
        }
        public Color BackGroundThirdControl
        {
            get { return _backGroundThirdControl; }
            set
            {
                _backGroundThirdControl = value;
                RaisePropertyChanged("BackGroundThirdControl");
            }
        }
        public Color BackGroundFourthControl
        {
            get { return _backGroundFourthControl; }
            set
            {
                _backGroundFourthControl = value;
                RaisePropertyChanged("BackGroundFourthControl");
            }
        }
        public Color BackGroundFifthControl
        {
            get { return _backGroundFifthControl; }
            set
            {
                _backGroundFifthControl = value;
                RaisePropertyChanged("BackGroundFifthControl");
            }
        }
        public Color BackGroundSixthControl
        {
            get { return _backGroundSixthControl; }
            set
            {
                _backGroundSixthControl = value;
                RaisePropertyChanged("BackGroundSixthControl");
            }
        }
        public Color BackGroundSeventhControl
        {
            get { return _backGroundSeventhControl; }
            set
            {
                _backGroundSeventhControl = value;
                RaisePropertyChanged("BackGroundSeventhControl");
            }
        }
        public Color BackGroundEighthControl
        {
            get { return _backGroundEighthControl; }
            set
            {
                _backGroundEighthControl = value;
                RaisePropertyChanged("BackGroundEighthControl");
            }
        }

        /// <summary>
        /// The eight position setters only store and notify; nothing in this class checks that
        /// positions are distinct or in order.
        /// </summary>
        public int FirstControlPosition
        {
            get { return _firstControlPosition; }
            set
            {
                _firstControlPosition = value;
                RaisePropertyChanged("FirstControlPosition");
            }
        }
        public int SecondControlPosition
        {
            get { return _secondControlPosition; }
            set
            {
                _secondControlPosition = value;
                RaisePropertyChanged("SecondControlPosition");
            }
        }
        public int ThirdControlPosition
        {
            get { return _thirdControlPosition; }
            set
            {
                _thirdControlPosition = value;
                RaisePropertyChanged("ThirdControlPosition");
            }
        }
        public int FourthControlPosition
        {
            get { return _fourthControlPosition; }
            set
            {
                _fourthControlPosition = value;
                RaisePropertyChanged("FourthControlPosition");
            }
        }
        public int FifthControlPosition
        {
            get { return _fifthControlPosition; }
            set
            {
                _fifthControlPosition = value;
                RaisePropertyChanged("FifthControlPosition");
            }
        }
        public int SixthControlPosition
        {
            get { return _sixthControlPosition; }
            set
            {
                _sixthControlPosition = value;
                RaisePropertyChanged("SixthControlPosition");
            }
        }
        public int SeventhControlPosition
        {
            get { return _seventhControlPosition; }
            set
            {
                _seventhControlPosition = value;
                RaisePropertyChanged("SeventhControlPosition");
            }
        }
        public int EighthControlPosition
        {
            get { return _eighthControlPosition; }
            set
            {
                _eighthControlPosition = value;
                RaisePropertyChanged("EighthControlPosition");
            }
        }

        /// <summary>
        /// Only code in the same assembly can assign this property, and doing so raises no
        /// notification.
        /// </summary>
        public EstiaListItemModel EstiaItem { get; internal set; }
        #endregion
    }



    /// <summary>
    /// Wraps one TempBindableGroup together with a flag for each name in RepeatScheduleDays.
    /// </summary>
    public class TempBindableGroupWithRepeatDays : BindableBase
    {
        private TempBindableGroup _tempBindableGroup;
        /// <summary>
        /// The array length equals the number of names in RepeatScheduleDays; for example, an enum
        /// with seven names gives seven entries, all starting false. Writing one element does not
        /// go through the setter, so no notification is raised.
        /// </summary>
        private bool[] _statusRepeatDays = new bool[Enum.GetNames(typeof(RepeatScheduleDays)).Length];

        public TempBindableGroup TempBindableGroup
        {
            get
            {
                return _tempBindableGroup;
            }
            // Raises TempBindableGroup only when the reference is replaced; changes inside the
            // wrapped group notify from that group, not from this wrapper.
            set
            {
                _tempBindableGroup = value;
                RaisePropertyChanged("TempBindableGroup");
            }
        }
        public bool[] StatusRepeatDays
        {
            get
            {
                return _statusRepeatDays;
            }
            // A replacement array is accepted as given, whatever its length, and null is accepted
            // as well.
            set
            {
                _statusRepeatDays = value;
                RaisePropertyChanged("StatusRepeatDays");
            }
        }
    }


   



    /// <summary>
    /// One program slot of an AC schedule. Its setters notify like those above, except SlotName,
    /// which ignores null and empty input.
    /// </summary>
    public class ParsedProgramSetting : BindableBase
    {
        #region Variables
        private int _programID;
        /// <summary>
        /// Status starts Off explicitly; Mode, FanMode, SwingMode and the two feature modes start
        /// at their enum's zero value.
        /// </summary>
        private AcStatus _status = AcStatus.Off;
        private AcMode _mode;
        /// <summary>
        /// SlotName starts empty, and its setter can never put null or empty back once a name is
        /// set.
        /// </summary>
        private string _slotName = string.Empty;
        /// <summary>
        /// The default time is kept as text; the setter stores any string with no format check.
        /// </summary>
        private string _slotTime = "00.00";
        /// <summary>
        /// Temperature is text and starts null, unlike SlotName and AcModel, which start empty.
        /// </summary>
        private string _temperature;
        private AcFanMode _fanMode;
        private AcSwingMode _swingMode;
        private MeritAFeatureMode _meritAFeature;
        private MeritBFeatureMode _meritBFeature;
        private string _meritFeatureSelected = "ff";
        private string _acModel = string.Empty;
        /// <summary>
        /// The checkbox starts with the unchecked image name; the setter stores whatever name it is
        /// given.
        /// </summary>
        private string _checkBoxIcon = "uncheck.png";
        private bool _isSettingModeVisible;

        #endregion
        #region Getters & Setters

        public int ProgramID
        {
            get => _programID;
            set
            {
                _programID = value;
                RaisePropertyChanged("ProgramID");
            }
        }

        public AcStatus Status
        {
            get => _status;
            set
            {
                _status = value;
                RaisePropertyChanged("Status");
            }
        }

        public AcMode Mode
        {
            get => _mode;
            set
            {
                _mode = value;
                RaisePropertyChanged("Mode");
            }
        }

        public string SlotName
        {
            get => _slotName;
            set
            {
                // Null or empty input keeps the previous name but still raises SlotName. For
                // example, after "Morning" is set, assigning "" leaves "Morning" and the binding
                // rereads it.
                if (!string.IsNullOrEmpty(value))
                {
                    _slotName = value;
                }
                RaisePropertyChanged("SlotName");
            }
        }

        public string SlotTime
        {
            get => _slotTime;
            set
            {
                _slotTime = value;
                  RaisePropertyChanged("SlotTime"); }
        }

        public string Temperature
        {
            get => _temperature;
            set
            {
                _temperature = value;
                RaisePropertyChanged("Temperature");
            }
        }        

        public AcFanMode FanMode
        {
            get => _fanMode;
            set
            {
                _fanMode = value;
                RaisePropertyChanged("FanMode");
            }
        }

        public AcSwingMode SwingMode
        {
            get => _swingMode;
            set
            {
                _swingMode = value;
                RaisePropertyChanged("SwingMode");
            }
        }

        public MeritAFeatureMode MeritAFeature
        {
            get => _meritAFeature;
            set
            {
                _meritAFeature = value;
                RaisePropertyChanged("MeritAFeature");
            }
        }

        public MeritBFeatureMode MeritBFeature
        {
            get => _meritBFeature;
            set
            {
                _meritBFeature = value;
                RaisePropertyChanged("MeritBFeature");
            }
        }

        public string MeritFeatureSelected
        {
            get => _meritFeatureSelected;
            set
            {
                _meritFeatureSelected = value;
                RaisePropertyChanged("MeritFeatureSelected");
            }
        }

        /// <summary>
        /// An auto-property with no change notification, kept separately from MeritFeatureSelected.
        /// </summary>
        public string EECommandMeritFeature { get; set; }

        public string AcModel
        {
            get => _acModel;
            set
            {
                _acModel = value;
                RaisePropertyChanged("AcModel");
            }
        }

        public string CheckBoxIcon
        {
            get { return _checkBoxIcon; }
            set
            {
                _checkBoxIcon = value;
                RaisePropertyChanged("CheckBoxIcon");
            }
        }

        /// <summary>
        /// The notification name is IsSettingsModeVisible, which matches the property name rather
        /// than the differently spelled backing field.
        /// </summary>
        public bool IsSettingsModeVisible
        {
            get => _isSettingModeVisible;
            set
            {
                _isSettingModeVisible = value;
                RaisePropertyChanged("IsSettingsModeVisible");
            }
        }
        #endregion
    }
}
