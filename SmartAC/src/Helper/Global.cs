/*
 * Holds app-wide constants: device command names, image and resource names, and the string tokens
 * and codes the scheduler parsers use to convert between displayed settings and two-character
 * device codes. Nearly every member is a compile-time constant. SwingValuesDictionary and
 * AcModelName are the only static fields that can change at run time. Grouping pairs a key with an
 * observable list that is filled once at construction.
 */
using System.Collections.Generic;

namespace SmartAC.Helper
{
    public class Global
    {
        /// <summary>
        /// Maps each SwingDir and LouverPos member name, as ToString returns it, to a two-character
        /// code, so lookups take the enum name: SwingDir.Vertical.ToString() is the key for "41".
        /// Keys must stay distinct across both enums. A duplicate makes the initializer's Add throw
        /// during static initialization, and Global then fails on first use. The "31" for an unused
        /// swing is the same code both scheduler parsers use for a slot with no swing.
        /// </summary>
        public static Dictionary<string, string> SwingValuesDictionary = new Dictionary<string, string>
                                                    {
                                                         { SwingDir.Unused.ToString(), "31"},
                                                         { SwingDir.Vertical.ToString(), "41"},
                                                         { SwingDir.Horizontal.ToString(), "42"},
                                                         { SwingDir.VerticalAndHorizontal.ToString(), "43"},
                                                         { LouverPos.LouverPos1.ToString(), "50"},
                                                         { LouverPos.LouverPos2.ToString(), "51"},
                                                         { LouverPos.LouverPos3.ToString(), "52"},
                                                         { LouverPos.LouverPos4.ToString(), "53"},
                                                         { LouverPos.LouverPos5.ToString(), "54"}
                                                    };


        public const string SchedulerSetCommand = "CMD_SET_SCHEDULE_TO_AC";
        public const string SchedulerGetCommand = "CMD_SET_SCHEDULE_FROM_AC";

        // Operation View Constants
        public const double ACOperationFirstDeviceStateInterval = 10 * 1000;
        /// <summary>
        /// 1 * 60 * 1000 evaluates to 60000, six times the 10000 of the first-read interval above.
        /// Both are doubles.
        /// </summary>
        public const double ACOperationRefreshDeviceStateInterval = 1 * 60 * 1000;

        // Firmware Upadate
        public const string OTA_UPADATE_AVAILABLE = "CMD_OTA_AVAILABLE";
        public const string OTA_UPADATE_START = "CMD_OTA_START";
        public const string OTA_UPADATE_COMPLETED = "CMD_OTA_COMPLETED";

        /// <summary>
        /// Tokens that are matched with Contains against a selected merit-feature image path. Each
        /// token sits inside its icon file name, e.g. "fire_1" inside
        /// "func_icon_fire_1_blk_40.png". ReverseParseProgramData.GetMeritData turns the first
        /// token that matches into a device code, so a renamed icon must still contain its token.
        /// </summary>
        public const string _isFirePlace1 = "fire_1";
        public const string _isFirePlace2 = "fire_2";
        public const string _isHipower = "hipw";
        public const string _isSilent1 = "silent_1";
        public const string _isEco = "eco";
        public const string _is8c = "8c";
        public const string _isFloor = "floor";
        public const string _isSilent2 = "silent_2";

        public const string PowerSel = "func_icon_pwsel_100";

        /// <summary>
        /// These are shorter than the tokens above. "fire" and "silent" each occur in both numbered
        /// variants, so a Contains test with them accepts either fire_1 or fire_2, and either
        /// silent_1 or silent_2.
        /// </summary>
        public const string _isHiopwerSelected = "hipw";
        public const string _isEcoSelected = "eco";
        public const string _is8cSelected = "8c";
        public const string _isFirePlaceSelected = "fire";
        public const string _isFloorSelected = "floor";
        public const string _isSilentSelected = "silent";
        /// <summary>
        /// Each fan-speed image is its _isFanSpeed token further down plus ".png". For example,
        /// "flow_5_3" is found in "flow_5_3.png".
        /// </summary>
        public const string FanSpeedAuto_ImagePath = "func_icon_auto.png";
        public const string FanSpeedQuite_ImagePath = "func_icon_quite.png";
        public const string FanSpeed1_ImagePath = "flow_5_1.png";
        public const string FanSpeed2_ImagePath = "flow_5_2.png";
        public const string FanSpeed3_ImagePath = "flow_5_3.png";
        public const string FanSpeed4_ImagePath = "flow_5_4.png";
        public const string FanSpeed5_ImagePath = "flow_5_5.png";
        // Merit Features Image Paths
        public const string firePlace1_imagePath = "func_icon_fire_1.png";
        public const string firePlace2_imagePath = "func_icon_fire_2.png";
        public const string hipower_imagePath = "func_icon_hipw.png";
        public const string silent1_imagePath = "func_icon_silent_1.png";
        public const string eco_imagePath = "func_icon_eco.png";
        public const string eight_imagePath = "func_icon_8c.png";
        public const string floor_imagePath = "func_icon_floor.png";
        public const string silent2_imagePath = "func_icon_silent_2.png";
        public const string PowerSelection50 = "func_icon_pwsel_50.png";
        public const string PowerSelection75 = "func_icon_pwsel_75.png";
        public const string PowerSelection100 = "func_icon_pwsel_100.png";
        public const string _isFanSpeed1 = "flow_5_1";
        public const string _isFanSpeed2 = "flow_5_2";
        public const string _isFanSpeed3 = "flow_5_3";
        public const string _isFanSpeed4 = "flow_5_4";
        public const string _isFanSpeed5 = "flow_5_5";
        public const string OverlayUparrowImage = "fanc_up.png";
        /// <summary>
        /// This is the only member here that is neither const nor initialized. It holds null until
        /// some code assigns it, and every reader sees the last value written.
        /// </summary>
        public static string AcModelName;
        public const string OverlayDownarrowImage = "";
        // Temperature Views Background Images
        public const string AutoModeBackGroundImage = "AutomodeImage";
        public const string CoolModeBackGroundImage = "ColdmodeImage";
        public const string DryModeBackGroundImage = "DrymodeImage";
        public const string HeatModeBackGroundImage = "HeatmodeImage";
        public const string FanModeBackGroundImage = "FanmodeImage";
        public const string OffModeBackGroundImage = "OffmodeImage";
        public const string HotwaterModeBackGroundImage = "HotwatermodeImage";

        // Mode Image paths
        public const string AcModeAuto_ImagePath = "auto_on_48.png";
        public const string AcModeCool_ImagePath = "cool_on_48.png";
        public const string AcModeDry_ImagePath = "dry_on_48.png";
        public const string AcModeHeat_ImagePath = "heat_on_48.png";
        public const string AcModeFan_ImagePath = "fan_on_48.png";
        public const string AcModeAutoOff_ImagePath = "auto_off_48.png";
        public const string AcModeCoolOff_ImagePath = "cool_off_48.png";
        public const string AcModeDryOff_ImagePath = "dry_off_48.png";
        public const string AcModeHeatOff_ImagePath = "heat_off_48.png";
        public const string AcModeFanOff_ImagePath = "fan_off_48.png";

        public const string AcSwingOn_ImagePath = "swing_on_48.png";
        public const string AcSwingOff_ImagePath = "swing_stop_48.png";
        public const string AcSwingHorizontal_ImagePath = "swivel_on_48.png";
        public const string AcSwingVerticalAndHorizontal_ImagePath = "swing_full_48.png";
        public const string AcSwingLouver1_ImagePath = "swing_1_48.png";
        public const string AcSwingLouver2_ImagePath = "swing_2_48.png";
        public const string AcSwingLouver3_ImagePath = "swing_3_48.png";
        public const string AcSwingLouver4_ImagePath = "swing_4_48.png";
        public const string AcSwingLouver5_ImagePath = "swing_5_48.png";

        // Operation Power On and Off Image Paths
        public const string AcPowerOnIcon_ImagePath = "AcPowerIcon.png";
        public const string AcPowerOffIcon_ImagePath = "AcPowerIconOff.png";

        // Operation Power On and Off Icon Paths For List
        public const string ListAcPowerIcon_On = "on_40_24";
        /// <summary>
        /// The single-unit names end in _40_24 and the group names in _40. A Contains test for
        /// "on_40" therefore matches both, while an equality test does not.
        /// </summary>
        public const string ListAcPowerIcon_Off = "off_40_24";
        public const string ListGroupPowerIcon_On = "on_40";
        public const string ListGroupPowerIcon_Off = "off_40";

        // Error Status for Any AC 
        public const string AcErrorStatus = "error_24_new";

        // Offline Status for group of ACs
        public const string GroupACOfflineStatus = "wifi_off_40";

        //Offline status for ACs
        public const string ACOfflineStatus = "wifi_off_40_24";

        public const string EmptyImage = "empty";

        //Estia Zone List
        public const string ListEstiaZone1PowerOnIcon = "on_40_24_link_1";
        /// <summary>
        /// The zone icons follow one pattern: power state, size, link_1 or link_2, and a _lock
        /// suffix for the prohibited variant. Because "on_40_24_link_1" is a substring of
        /// "on_40_24_link_1_lock", only an equality test tells the two apart.
        /// </summary>
        public const string ListEstiaZone1PowerOffIcon = "off_40_24_link_1";
        public const string ListEstiaZone2PowerOnIcon = "on_40_24_link_2";
        public const string ListEstiaZone2PowerOffIcon = "off_40_24_link_2";
        public const string ListEstiaZone1PowerOnProhibitIcon = "on_40_24_link_1_lock";
        public const string ListEstiaZone1PowerOffProhibitIcon = "off_40_24_link_1_lock";
        public const string ListEstiaZone2PowerOnProhibitIcon = "on_40_24_link_2_lock";
        public const string ListEstiaZone2PowerOffProhibitIcon = "off_40_24_link_2_lock";

        //Estia Power On and Off Lock Icon Paths For List
        public const string ListEstiaPowerOnProhibitIcon = "on_40_24_lock";
        public const string ListEstiaPowerOffProhibitIcon = "off_40_24_lock";

        //Estia Power On and Off Lock Icon Paths For List
        public const string ListAllEstiaPowerOnProhibitIcon = "on_40_lock";
        public const string ListAllEstiaPowerOffProhibitIcon = "off_40_lock";

        //Estia All Controller Offline But For Group
        public const string ListAllEstiaOfflineProhibitIcon = "wifi_off_40_lock";

        //Estia Offline But For List
        public const string ListEstiaOfflineProhibitIcon = "wifi_off_40_24_lock";
        public const string ListEstiaOfflineLink1Icon = "wifi_off_40_24_link_1";
        public const string ListEstiaOfflineLink1ProhibitIcon = "wifi_off_40_24_link_1_lock";
        public const string ListEstiaOfflineLink2Icon = "wifi_off_40_24_link_2";
        public const string ListEstiaOfflineLink2ProhibitIcon = "wifi_off_40_24_link_2_lock";

        //Estia Zone Hot water Image paths
        public const string ListEstiaModeHotWaterOnIcon = "hot_w_on_list_24_ESTIA";
        public const string ListEstiaModeHotWaterOffIcon = "hot_w_off_list_24_ESTIA";

        //Estia Zone Cooling Image paths
        public const string ListEstiaModeCoolOnIcon = "cool_on_list_24_ESTIA";
        public const string ListEstiaModeCoolOffIcon = "cool_off_list_24_ESTIA";

        //Estia Zone Heating Image paths
        public const string ListEstiaModeHeatOnIcon = "heat_on_list_24_ESTIA";
        public const string ListEstiaModeHeatOffIcon = "heat_off_list_24_ESTIA";

        //Frost Protection Icon Image paths
        public const string FrostProtectionIcon = "frost";
        /// <summary>
        /// "frost" is a prefix of "frost_lock", so a Contains test for the plain icon also matches
        /// the prohibited one.
        /// </summary>
        public const string FrostProtectionProhibitIcon = "frost_lock";

        //Auto Icon Image paths
        public const string EstiaZoneAutoIcon = "auto_off_list_24_ESTIA";

        public const string SchedulerOn_ImagePath = "header_schedule_on.png";
        public const string SchedulerOff_ImagePath = "header_schedule_off.png";
        public const string AcSwingVertical_black_imagePath = "swing_on_blk_40.png";
        public const string AcSwingHorizontal_black_imagePath = "swivel_on_blk_40.png";
        public const string AcSwingVerticalAndHorizontal_black_imagePath = "swivel_full_blk_40.png";
        public const string AcSwingLouver1_black_imagePath = "swing_1_blk_40.png";
        public const string AcSwingLouver2_black_imagePath = "swing_2_blk_40.png";
        public const string AcSwingLouver3_black_imagePath = "swing_3_blk_40.png";
        public const string AcSwingLouver4_black_imagePath = "swing_4_blk_40.png";
        public const string AcSwingLouver5_black_imagePath = "swing_5_blk_40.png";

        /// <summary>
        /// ProgramsParser.GetProgramMeritSetting returns these _blk_40 merit icons. Each still
        /// contains its token from the _is constants, which lets ReverseParseProgramData map it
        /// back to the same device code.
        /// </summary>
        public const string firePlace1_black_imagePath = "func_icon_fire_1_blk_40.png";
        public const string firePlace2_black_imagePath = "func_icon_fire_2_blk_40.png";
        public const string hipower_black_imagePath = "func_icon_hipw_blk_40.png";
        public const string silent1_black_imagePath = "func_icon_silent_1_blk_40.png";
        public const string eco_black_imagePath = "func_icon_eco_blk_40.png";
        /// <summary>
        /// ProgramsParser compares the parsed merit with this exact path to decide whether the slot
        /// temperature is offset by 16.
        /// </summary>
        public const string eightc_black_imagePath = "func_icon_8c_blk_40.png";
        public const string floor_black_imagePath = "func_icon_floor_blk_40.png";
        public const string silent2_black_imagePath = "func_icon_silent_2_blk_40.png";

        //De-Bounce Time Varialble
        public const int SendCommandTimeInterval = 500;
        public const int ReceiveCommandTimeInterval = 250;
        public const string AcSelectedMode_Off = "Off";
        public const string AcSelectedMode_Auto = "Auto";
        public const string AcSelectedMode_Cool = "Cool";
        public const string AcSelectedMode_Dry = "Dry";
        public const string AcSelectedMode_Heat = "Heat";
        public const string AcSelectedMode_Fan = "Fan";
        public const string Check_ImagePath = "check.png";
        public const string Uncheck_ImagePath = "uncheck.png";
        /// <summary>
        /// InvalidTime uses the hours.minutes form that ProgramsParser builds for SlotTime. An hour
        /// of 25 lies outside 00 to 23, so it cannot equal a real slot time.
        /// </summary>
        public const string InvalidTime = "25.00";
        /// <summary>
        /// "uncheck" is a substring of "uncheck.png" but not of "check.png".
        /// ReverseParseProgramData therefore drops only slots whose checkbox shows the unchecked
        /// image.
        /// </summary>
        public const string _isUnchecked = "uncheck";
        public const string FanSpeedAuto_black_imagePath = "func_icon_auto_blk_40.png";
        public const string FanSpeedQuite_black_imagePath = "func_icon_quite_blk_40.png";
        public const string FanSpeed1_black_imagePath = "flow_5_1_blk_40.png";
        public const string FanSpeed2_black_imagePath = "flow_5_2_blk_40.png";
        public const string FanSpeed3_black_imagePath = "flow_5_3_blk_40.png";
        public const string FanSpeed4_black_imagePath = "flow_5_4_blk_40.png";
        public const string FanSpeed5_black_imagePath = "flow_5_5_blk_40.png";
        public const string AcModeAuto_black_imagePath = "auto_color_40.png";
        public const string AcModeCool_black_imagePath = "cool_color_40.png";
        public const string AcModeDry_black_imagePath = "dry_color_40.png";
        public const string AcModeHeat_black_imagePath = "heat_color_40.png";
        public const string AcModeFan_black_imagePath = "fan_color_40.png";
        /// <summary>
        /// This holds the same value as AcSwingVertical_black_imagePath, so comparing a path cannot
        /// tell which of the two names produced it.
        /// </summary>
        public const string AcSwingOn_black_imagePath = "swing_on_blk_40.png";
        public const string AcSwingOff_black_imagePath = "swing_off_blk_40.png";

        public const string CMD_ENERGY_CLEAR_TO_AC = "CMD_ENERGY_CLEAR_TO_AC";
        public const string CMD_ENERGY_CLEAR_FROM_AC = "CMD_ENERGY_CLEAR_FROM_AC";
        public const string CLEAR_ENERGY_THIS_YEAR = "44";
        public const int DEFAULT_SET_TEMP = 22;
        public const string CMD_HDU_FROM_ESTIA = "CMD_HDU_FROM_ESTIA";

        public const string EstiaSchedulerSetCommand = "CMD_SET_SCHEDULE_TO_ESTIA";
        public const string EstiaSchedulerGetCommand = "CMD_SET_SCHEDULE_FROM_ESTIA";
    }

    /// <summary>
    /// An ObservableCollection that also carries a group key. The key is set only by the
    /// constructor.
    /// </summary>
    public class Grouping<TKey, TObject> : System.Collections.ObjectModel.ObservableCollection<TObject>
    {
        public TKey Key { get; private set; }

        /// <summary>
        /// The constructor adds through the protected Items list, which bypasses InsertItem, so the
        /// initial fill raises no CollectionChanged events and keeps the source order. A null items
        /// argument throws when the loop starts.
        /// </summary>
        public Grouping(TKey key, IEnumerable<TObject> items)
        {
            this.Key = key;

            foreach (var item in items)
                this.Items.Add(item);
        }
    }
}
