/*
 * Gathers the app's fixed keys, codes, image names and enums, together with process-wide state
 * that pages and services read and write directly. Const members are fixed at compile time. The
 * static fields start at the shown values, or at null, false or 0, and keep whatever was last
 * assigned. Several Estia enums reuse the same values for bits and bytes of device status, so a
 * value is read against the byte or field it came from. The content URL properties are not stored;
 * they ask AppBrandingClass on each read.
 */
using System;
using System.Collections.Generic;

namespace SmartAC.common
{
    /// <summary>
    /// Shared constants and app-wide session state. Fields that are assigned somewhere are plain
    /// static fields; values used in case labels are const.
    /// </summary>
    public static class Constants
    {
        #region Session and account

        /// <summary>
        /// These strings start as empty text rather than null, so they can be compared or
        /// concatenated before anything fills them, and each keeps its last assigned value for the
        /// life of the process.
        /// </summary>
        public static string userName = "";
        public static string PreviousUserName = "";
        public static string consumerId = "";
        public static string consumerMasterId = "";
        public static string countryId = "";
        public static string accessToken = "";
        /// <summary>
        /// Null until assigned, meaning no expiry time has been set.
        /// </summary>
        public static DateTime? ExpirationTime;
        public static string timeZoneName = "";
        public static string timeZoneDisplayName = "";
        /// <summary>
        /// The two language defaults start in step, code "en" with name "English", but they are
        /// separate fields, so each assignment must keep them matching.
        /// </summary>
        public static string LanguageCodeMain = "en";
        public static string LanguageSelectionStatus = "English";
        public static string homestring = "";
        public static string Demohomestring = "";
        public static string Email = "";
        public static string UserRegistrationresponse = "";
        /// <summary>
        /// These hold the text "Off" rather than a bool, so checks compare strings, and == on
        /// strings is case-sensitive.
        /// </summary>
        public static string checkStatus = "Off";
        public static string checkStatusSwitch = "Off";
        public static int count = 0;

        /// <summary>
        /// Unassigned static bools start false, so every flag here reads as not set until some code
        /// sets it.
        /// </summary>
        public static bool LoginStatus;
        public static bool IsDemoMode;
        public static bool IsDemoModeExit;
        public static bool LangFromDemoMode;
        public static bool isRegisteredMobileToIoTHub;
        public static bool Status_ConfirmationPopUp;
        public static bool Status_ChildLockPopUp;
        public static bool IsLogNeeded;
        public static bool _ishomeScreenAndroid;
        public static bool _isSettingFromHomeAndroid;

        /// <summary>
        /// Request headers for the cloud API; filled with the bearer token after login.
        /// </summary>
        public static readonly Dictionary<string, string> ClientHeader = new Dictionary<string, string>();

        /// <summary>
        /// A Guid cannot be const, so these are static readonly. They are fixed once the type is
        /// initialized and read at run time, not compiled into callers.
        /// </summary>
        public static readonly Guid Solvimex = new Guid("3f2c8a51-6d0e-4b7a-9c14-5e8f0a2b7d01");
        public static readonly Guid Carrier = new Guid("3f2c8a51-6d0e-4b7a-9c14-5e8f0a2b7d02");

        public const string EncryptionPassword = "SmartAC.LocalStore.Key";
        public const string EncryptionSalt = "SmartAC.LocalStore.Salt";

        public const string SUCCESS_STATUS_CODE = "Success";
        public const string NO_RESPONSE_RECIEVED_FROM_API = "No response received from API";
        public const int MaxAcCount = 20;

        #endregion

        #region Content URL prefixes

        /// <summary>
        /// Brand-dependent document prefixes, joined after the content root and before
        /// "{language}.pdf".
        /// </summary>
        public static string TermCondition => AppBrandingClass.GetBrandUrl(AppBrandingClass.EnumBarndUrl.TermCondition);
        /// <summary>
        /// Each property is expression-bodied, so every read calls GetBrandUrl again and follows
        /// the current App.AppBrandName. With the first table's brand, HELPURL gives "help/Help_",
        /// and a language of en then makes "help/Help_en.pdf" under the content root.
        /// </summary>
        public static string EULAURL => AppBrandingClass.GetBrandUrl(AppBrandingClass.EnumBarndUrl.EULAURL);
        public static string PRIVACYPOLICYURL => AppBrandingClass.GetBrandUrl(AppBrandingClass.EnumBarndUrl.PRIVACYPOLICYURL);
        public static string SECURITYPOLICYURL => AppBrandingClass.GetBrandUrl(AppBrandingClass.EnumBarndUrl.SECURITYPOLICYURL);
        public static string COPYRIGHTURL => AppBrandingClass.GetBrandUrl(AppBrandingClass.EnumBarndUrl.COPYRIGHTURL);
        public static string HELPURL => AppBrandingClass.GetBrandUrl(AppBrandingClass.EnumBarndUrl.HELPURL);
        public static string SPECIALFEATUREURL => AppBrandingClass.GetBrandUrl(AppBrandingClass.EnumBarndUrl.SPECIALFEATUREURL);
        public static string HOWTOADDACURL => AppBrandingClass.GetBrandUrl(AppBrandingClass.EnumBarndUrl.HOWTOADDACURL);
        public static string WIRELESSADAPTERMANUALURL => AppBrandingClass.GetBrandUrl(AppBrandingClass.EnumBarndUrl.WIRELESSADAPTERMANUALURL);

        #endregion

        #region Nested types

        public static class BuildEnvironment
        {
            public const string ENV_WAF_PROD = "WAF_PROD";
        }

        /// <summary>
        /// GetBrandUrl compares App.AppBrandName with this member's ToString(), so renaming the
        /// single member changes the text that selects the first URL table.
        /// </summary>
        public enum AppBranding
        {
            SOLVIMEX
        }

        /// <summary>
        /// Every string constant here equals its own member name.
        /// </summary>
        public static class CustomPopUpText
        {
            public const string InstructionsFromLogin = "InstructionsFromLogin";
            public const string ShowCustomPopup = "ShowCustomPopup";
            public const string MaximumLoginAttempts = "MaximumLoginAttempts";
            public const string IncorrectUsernameorPassword = "IncorrectUsernameorPassword";
            public const string RegistationSuccessful = "RegistationSuccessful";
            public const string UsernameAlreadyexists = "UsernameAlreadyexists";
            public const string GoToForgotPasswordPage = "GoToForgotPasswordPage";
            public const string GoToUserLoginFormPage = "GoToUserLoginFormPage";
            public const string GoToSolvimexLoginPage = "GoToSolvimexLoginPage";
            public const string GoToUserNamePage = "GoToUserNamePage";

            /// <summary>
            /// A mutable flag inside this class of keys. Being static, its one value is shared by
            /// every reader.
            /// </summary>
            public static bool onClickResetPassword;
        }

        /// <summary>
        /// Same codes as Helper.AcStatus: "30" is on and "31" is off.
        /// </summary>
        public enum PowerState
        {
            /// <summary>
            /// Invalid is 0, the enum's default, so an unset PowerState reads Invalid rather than
            /// On or Off. ((int)PowerState.On).ToString() gives "30", the same text as
            /// Power_On_Cmd.
            /// </summary>
            Invalid = 0,
            On = 30,
            Off = 31
        }

        /// <summary>
        /// Merit button names passed as command parameters.
        /// </summary>
        public static class MeritFeatures
        {
            /// <summary>
            /// Values do not always match member names: HighPower is "Hipower" and EightC is
            /// "Eightc". A parameter must therefore be compared with the constant, not with the
            /// member name.
            /// </summary>
            public const string Eco = "Eco";
            public const string HighPower = "Hipower";
            public const string EightC = "Eightc";
            public const string Fire = "Fire";
            public const string Floor = "Floor";
            public const string Silent = "Silent";
        }

        /// <summary>
        /// Names are navigation keys.
        /// </summary>
        public enum Page
        {
            RepeatScheduleSettingPage,
            ScheduleEstiaOperationSettingsPage
        }

        /// <summary>
        /// Names are the MQTT "cmd" values.
        /// </summary>
        public enum SupportedCommands
        {
            /// <summary>
            /// Since the names are the cmd text, renaming a member changes what is sent or matched.
            /// </summary>
            CMD_FCU_TO_AC,
            CMD_GET_STATUS,
            CMD_HDU_TO_ESTIA,
            CMD_GET_STATUS_ESTIA
        }

        [Flags]
        public enum DESIGN_TIER_EPC
        {
        }

        /// <summary>
        /// UNUSED stays 0 so a default response is never read as a success.
        /// </summary>
        public enum ACRegistrationStatus
        {
            /// <summary>
            /// Members after UNUSED are numbered on from 1, from AC_REGISTRATION_SUCCESS = 1 up to
            /// WRONG_PARAMS = 11, so inserting or reordering members shifts every later value.
            /// </summary>
            UNUSED = 0,
            AC_REGISTRATION_SUCCESS,
            AC_REGISTRATION_FAILURE,
            AC_MAPPED_TO_USER,
            AC_MAPPED_TO_ANOTHER_USER,
            AC_MAPPED_TO_MAXDEVICE,
            CONFIG_ADAPTER_TO_ROUTER_FAILURE,
            NETWORK_CONNECTIVITY_ISSUE,
            UNABLE_TO_COMMUNICATE_WITH_WIFI_DEVICE,
            UNABLE_TO_MAP_AC_TO_USER,
            UNABLE_TO_REGISTER_MOBILE_DEVICE,
            WRONG_PARAMS
        }

        #endregion

        #region Estia

        public const string ALL_ESTIA = "All Estia";

        /// <summary>
        /// Implicit values 0, 1 and 2, so an unset ESTIA_ZONE is ZONE_1.
        /// </summary>
        public enum ESTIA_ZONE
        {
            ZONE_1,
            ZONE_2,
            DHW
        }

        /// <summary>
        /// Zone mode byte: bit 0 cooling, bit 1 heating, bit 2 hot water. Device bytes 0x00, 0x09
        /// and 0x0A are cast directly. The DHW_* and HOTWATER_* members are app-side only.
        /// </summary>
        public enum ESTIA_ZONE_MODE
        {
            /// <summary>
            /// The enum is not marked [Flags], so a combination such as COOLING | HEATING (0x03)
            /// has no member and its ToString gives "3". Members from 0x100 up lie outside a byte,
            /// so they never equal a value cast from a device byte.
            /// </summary>
            NONE = 0x00,
            COOLING = 0x01,
            HEATING = 0x02,
            HOTWATER = 0x04,
            OFF = 0x09,
            OFFLINE = 0x0A,
            DHW_ON = 0x100,
            DHW_OFF = 0x200,
            HOTWATER_ON = 0x400,
            HOTWATER_OFF = 0x800
        }

        /// <summary>
        /// On/off bytes: zones use 0x03/0x02, hot water 0x0C/0x08.
        /// </summary>
        public enum ESTIA_ZONE_STATUS
        {
            NONE = 0x00,
            /// <summary>
            /// Each on value is its off value plus one bit: 0x03 = 0x02 | 0x01 for zones, and 0x0C
            /// = 0x08 | 0x04 for hot water.
            /// </summary>
            ON = 0x03,
            OFF = 0x02,
            DHW_ON = 0x0C,
            DHW_OFF = 0x08
        }

        [Flags]
        public enum ESTIA_MODE_STATUS
        {
            /// <summary>
            /// Members share values: OFF with MANUAL_PUMP_MODE_2, and ON with MANUAL_PUMP_MODE_1 |
            /// MANUAL_PUMP_MODE_2. ToString cannot say which meaning a value has; the field it was
            /// read from decides.
            /// </summary>
            OFF = 0x02,
            ON = 0x03,
            DISABLE_SET_TEMP = 0x0C,
            MANUAL_PUMP_MODE_1 = 0x01,
            MANUAL_PUMP_MODE_2 = 0x02,
            MANUAL_BOILER_MODE = 0x04
        }

        public enum ESTIA_DHW_MODE
        {
            /// <summary>
            /// These are the same bytes as ESTIA_ZONE_STATUS.DHW_ON and DHW_OFF, so a cast between
            /// the two enums keeps the meaning.
            /// </summary>
            ON = 0x0C,
            OFF = 0x08
        }

        public enum ESTIA_ZONE_OPERATION_MODE
        {
            /// <summary>
            /// These are the same bytes as ESTIA_ZONE_STATUS.ON and OFF.
            /// </summary>
            RUN = 0x03,
            OFF = 0x02
        }

        public enum ESTIA_ZONE_POWER_STATUS
        {
            /// <summary>
            /// Implicit values 0 to 3 rather than device bytes, so casting the zone-on byte 0x03 to
            /// this enum gives ERROR, not ON.
            /// </summary>
            OFF,
            ON,
            OFFLINE,
            ERROR
        }

        /// <summary>
        /// Control bits (DHW, ZONE_1, ZONE_2, VOLUME), scheduler status bits (SCHEDULE_*) and
        /// MeritFeature bits (the functions, with their alternate names).
        /// </summary>
        [Flags]
        public enum ESTIA_MERIT
        {
            /// <summary>
            /// The groups reuse bits: 0x01 is DHW as a control bit and SCHEDULE_ON as a scheduler
            /// bit, so a value is read only against the group of its byte. Test bits with &amp;.
            /// For a function byte of 0x14, 0x14 &amp; SILENT is nonzero, so silent is set, and
            /// HOT_WATER_BOOSTER (0x10) is set as well.
            /// </summary>
            DHW = 0x01,
            ZONE_1 = 0x02,
            ZONE_2 = 0x04,
            VOLUME = 0x10,
            SCHEDULE_ON = 0x01,
            SCHEDULE_OFF = 0x02,
            FROST_PROTECT = 0x02,
            FROST_PROTECTION = 0x02,
            SILENT = 0x04,
            NIGHT_SETBACK = 0x08,
            HOT_WATER_BOOSTER = 0x10,
            HOTWATER_BOOST = 0x10,
            ANTI_BACTERIA = 0x20,
            ANTIBACTERIA = 0x20
        }

        /// <summary>
        /// Function on/off bits of Merit_LowByte.
        /// </summary>
        [Flags]
        public enum ESTIA_FUNCTION_STATE
        {
            /// <summary>
            /// Bit values match the function members of ESTIA_MERIT, so a cast between the two
            /// keeps each bit, and 0x01 has no member here. For example, 0x22 reads as
            /// FROST_PROTECT | ANTI_BACTERIA.
            /// </summary>
            FROST_PROTECT = 0x02,
            SILENT = 0x04,
            NIGHT_SETBACK = 0x08,
            HOT_WATER_BOOSTER = 0x10,
            ANTI_BACTERIA = 0x20
        }

        /// <summary>
        /// WaterRoom bits; MIXED_MODE is the room-air control bit that IsRoomTemp also tests.
        /// </summary>
        [Flags]
        public enum ESTIA_WATER_MERIT
        {
            /// <summary>
            /// MIXED_MODE is the top bit of the byte, so 0x81 holds both HYDRO_MODE and MIXED_MODE.
            /// Test each with &amp; rather than ==.
            /// </summary>
            HYDRO_MODE = 0x01,
            ROOM_MODE = 0x02,
            MIXED_MODE = 0x80
        }

        public enum EstiaAutoOnOffStateEnum
        {
            AUTO_OFF = 0x00,
            AUTO_ON = 0x01
        }

        [Flags]
        public enum MeritBit
        {
            AutoBit = 0x01
        }

        #endregion

        #region AC operation

        public const string Auto = "Auto";
        public const string Cool = "Cool";
        public const string Dry = "Dry";
        public const string Heat = "Heat";
        public const string Fan = "Fan";
        /// <summary>
        /// ColdmodeValue and DrymodeValue hold the same text as Cool and Dry, so comparing with
        /// either name gives the same result.
        /// </summary>
        public const string ColdmodeValue = "Cool";
        public const string DrymodeValue = "Dry";
        public const string Quite = "Quite";
        public const string Invalid = "Invalid";

        /// <summary>
        /// On and Off hold text different from Power_On_Cmd and Power_Off_Cmd. SelfCleanOff is also
        /// "10", so that text alone does not tell which field it came from.
        /// </summary>
        public const string On = "18";
        public const string Off = "10";
        public const string Power_On_Cmd = "30";
        public const string Power_Off_Cmd = "31";
        public const string PowerSelOff = "64";
        public const string PowerSelNormal = "4b";
        public const string PowerSelSaving = "32";
        public const string SelfCleanOff = "10";

        /// <summary>
        /// Two-character merit codes: the A part is "0x", the B (fireplace) part is "x0".
        /// </summary>
        public const string MeritFeatureOff = "00";
        public const string MeritFeatureUnused = "ff";
        public const string MeritFeatureHip = "01";
        public const string MeritFeatureSlient = "02";
        /// <summary>
        /// MeritFeatureSlient and MeritFeatureMildSilent are both "02", so they cannot label
        /// separate cases of one switch, because the compiler rejects duplicate constant cases.
        /// </summary>
        public const string MeritFeatureMildSilent = "02";
        public const string MeritFeatureECO = "03";
        public const string MeritFeature8cON = "04";
        public const string MeritFeatureFloor = "06";
        public const string MeritFeatureFullSilent = "0a";
        public const string MeritFeatureFirePlaceA = "20";
        public const string MeritFeatureFirePlaceB = "30";

        public const string ModelMirai = "1";
        public const string ModelAiry = "2";
        public const string ModelMelvirix = "3";
        public static string ACModelScheduler = "";

        public const string POWER_ON_IMAGE = "AcPowerIcon.png";
        public const string POWER_OFF_IMAGE = "AcPowerIconOff.png";
        /// <summary>
        /// In each image pair, the name without a suffix is the on image and the name ending in 1
        /// is the off image, as the file names show.
        /// </summary>
        public const string Automodebutton = "auto_on_48.png";
        public const string Automodebutton1 = "auto_off_48.png";
        public const string ColdmodeButton = "cool_on_48.png";
        public const string ColdmodeButton1 = "cool_off_48.png";
        public const string Drymodebutton = "dry_on_48.png";
        public const string Drymodebutton1 = "dry_off_48.png";
        public const string HotmodeButton = "heat_on_48.png";
        public const string HotmodeButton1 = "heat_off_48.png";
        public const string FanmodeButton = "fan_on_48.png";
        public const string FanmodeButton1 = "fan_off_48.png";
        public const string AutomodeImage = "AutomodeImage";
        public const string ColdmodeImage = "ColdmodeImage";
        public const string DrymodeImage = "DrymodeImage";
        public const string HeatmodeImage = "HeatmodeImage";
        public const string FanmodeImage = "FanmodeImage";
        public const string OffModeImage = "OffmodeImage";
        public const string WifiAdapterMoreImage = "more_vert_new";

        /// <summary>
        /// Icon opacities; handlers tell the three states apart by value.
        /// </summary>
        public const double Enabled = 1.0;
        public const double Disabled = 0.5;
        public const double NotSupported = 0.2;

        public const int Supported = 1;
        public const int Plus16 = 16;
        public const int InterCheckTry = 10;
        public const int DefaultSetTemperatureInt = 22;
        public const int DefaultMinTemperatureAdmin = 5;
        public const int DefaultLorsaviaTemperatureTo8CSupport = 17;

        public static double fontsize;

        #endregion

        #region MessagingCenter and navigation keys

        /// <summary>
        /// MessagingCenter matches senders and subscribers by this exact text, so both sides must
        /// use the same constant. Several values differ from their names; MESSAGE_RECEIVE_COMMAND,
        /// for one, is "NewFCUCommand".
        /// </summary>
        public const string GET_TEMPERATURE = "getTemperature";
        public const string FAN_MODE_DATA_SOURCE = "FanModeDataSource";
        public const string MESSAGE_RECEIVED = "MessageReceived";
        public const string MESSAGE_RECEIVED_8C = "MessageReceived8C";
        public const string MESSAGE_RECEIVED_FULLHEAT = "MessageReceivedFullHeatRange";
        public const string SWING_COMMAND_CLICKED = "SwingCommandClicked";
        public const string RESET_AC_CONFIG = "ResetAcConfiguration";
        public const string REQUEST_LED_SEND_MESSAGE = "LEDUpdate";
        public const string MESSAGE_RECEIVE_COMMAND = "NewFCUCommand";
        public const string MQTT_SENDCOMMAND_STATUS = "MQTTSendCommandStatus";
        public const string OTA_UPDATE_SUCCESS_MESSAGE = "OTAUpdateSuccessful";
        public const string OTA_UPDATE_FAIL_MESSAGE = "OTAUpdateFailure";
        public const string WIFIADAPTER_NEW_FIRMWAREAVAILABLE = "NewFirmwareAvailable";

        /// <summary>
        /// A writer and a reader only meet when both use the same key constant.
        /// </summary>
        public const string ACData = "ACData";
        public const string SelectedItemListview = "SelectedACItemListView";
        public const string SwingConfigPopupPageResultFlagKey = "SwingConfigPopupPageResult";
        public const string KeyScanPagebackNavigation = "KeyScanPagebackNavigation";

        #endregion

        #region Adapter and Wi-Fi

        public const string ADAPTER_FIXED_SSID = "AC-ADAPTER";
        public const string ADAPTER_FIXED_PASSWORD = "acadapter1";
        public const string GotoWPS = "start_wps";

        /// <summary>
        /// "AAAAAAAA" means no saved adapter network.
        /// </summary>
        public static string SavedAdapterSSID = "AAAAAAAA";
        /// <summary>
        /// This starts at the same sentinel as SavedAdapterSSID, so both read as no saved network
        /// until assigned.
        /// </summary>
        public static string SavedAdapterPassword = "AAAAAAAA";
        public static string SavedRouterSSID = "";
        public static string WpsModeDeviceId = "";
        public static string SaveAdapterFirmwareInfo = "";
        public static string FirmwareVersion = "";

        public static bool IsACavilableiOS;
        public static bool IsAppInCameraScreen;
        public static bool ChanageNetworkcheckInAddAcFlow;
        public static bool isACAdditioninProgress;
        public static bool IsWIFIRouterFailureHeaderText;
        public static bool OtaUpdateInWifiAdapterSettingScreen;
        public static bool ledstatus;
        public static bool ledversionstatus;

        #endregion

        #region AC and Estia runtime state

        /// <summary>
        /// Server name of the group that holds all units.
        /// </summary>
        public const string All = "All";

        public static string ACID = "";
        public static string ACtargetID = "";
        public static string groupId = "";
        /// <summary>
        /// With no initializer, these strings start as null, unlike ACID and groupId, which start
        /// empty.
        /// </summary>
        public static string IndoorTemperature;
        public static string oudoorTemperature;
        public static string AcStateData;
        public static object DemoACList;
        /// <summary>
        /// One dictionary serves the whole process. The indexer adds or overwrites a key, while Add
        /// throws on a duplicate.
        /// </summary>
        public static Dictionary<string, TimeSpan> ReceiverTimeStamp_AcList = new Dictionary<string, TimeSpan>();

        public static bool AcPowerStatus;
        public static bool OperationStatusFired;
        public static bool selfcleanFired;
        public static bool timerFired;
        public static bool Triggered;
        public static bool _is8cMeritSelected;
        public static bool IsSchedulerNeedToSave;

        #endregion
    }
}
