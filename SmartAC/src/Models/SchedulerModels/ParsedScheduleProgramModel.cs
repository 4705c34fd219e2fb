/*
 * Models one scheduler program entry for an Estia unit as a bindable object, plus the JSON shape
 * of the command that saves a schedule. ParsedEstiaProgramSetting keeps DHW and zone 1/2 settings
 * in backing fields with defaults, and most of its setters raise a change notification on every
 * assignment so bound views refresh. A private helper turns a hex merit string into an icon name
 * by testing one bit per merit function. SaveScheduleCommand wraps a SchedulePayload in the
 * message envelope, and its JsonProperty attributes fix the camelCase keys used when it is written
 * and read.
 */
using System;
using System.Collections.Generic;
using Newtonsoft.Json;
using Prism.Mvvm;
using SmartAC.common;
using static SmartAC.common.Constants;


namespace SmartAC.Models.SchedulerModels
{
    /// <summary>
    /// Setters assign without comparing against the old value, so every assignment notifies even
    /// when nothing changed. The notified names are string literals, so renaming a property means
    /// updating its literal too, or bindings stop refreshing.
    /// </summary>
    public class ParsedEstiaProgramSetting : BindableBase
    {
        private string _slotName = string.Empty;
        /// <summary>
        /// The slot time starts as "00.00", written with a dot, until a value is assigned.
        /// </summary>
        private string _slotTime = "00.00";
        /// <summary>
        /// Status has no initializer, so it starts at the enum's zero value, unlike the two on/off
        /// fields below.
        /// </summary>
        private ESTIA_ZONE_STATUS _status;
        /// <summary>
        /// DHW starts as DHW_OFF and zones 1/2 as OFF, so IsAnyZoneStatusOn and IsDHWOn both read
        /// false on a new instance.
        /// </summary>
        private ESTIA_ZONE_STATUS _dhwOnOff = ESTIA_ZONE_STATUS.DHW_OFF;
        private ESTIA_ZONE_MODE _dhwMode;
        /// <summary>
        /// The temperature strings and the merit string all start as "ff" rather than empty or
        /// null.
        /// </summary>
        private string _dhwSetTemp = "ff";
        private ESTIA_ZONE_STATUS _zone1_2_OnOff = ESTIA_ZONE_STATUS.OFF;
        private ESTIA_ZONE_MODE _zone1_2_Mode;
        /// <summary>
        /// This display mode is kept apart from Zone1_2_Mode, and nothing in this class keeps the
        /// two in step.
        /// </summary>
        private ESTIA_ZONE_MODE _zone1_2DisplayMode;
        private string _zone1_2_CoolWaterTemp = "ff";
        private string _zone1_2_HeatRoomTemp = "ff";
        private string _zone1_2_CoolRoomTemp = "ff";
        private string _meritFeature = "ff";
        private string _acModel = string.Empty;
        private string _checkBoxIcon = "uncheck.png";
        private int _programID;
        private string _zone1DisplaySetTemp = "ff";
        private string _zone2DisplaySetTemp = "ff";
        private string _zone1HeatWaterTemp = "ff";
        private string _zone2HeatWaterTemp = "ff";
        private bool _isSettingModeVisible = false;

        public int ProgramID
        {
            get => _programID;
            set
            {
                _programID = value;
                RaisePropertyChanged(nameof(ProgramID));
            }
        }

        /// <summary>
        /// Null or empty input is ignored and the previous name is kept, yet the notification still
        /// fires, so a bound view re-reads the property and shows the old name.
        /// </summary>
        public string SlotName
        {
            get => _slotName;
            set
            {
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
                RaisePropertyChanged("SlotTime");
            }
        }

        public ESTIA_ZONE_STATUS Status
        {
            get => _status;
            set
            {
                _status = value;
                RaisePropertyChanged("Status");
            }
        }

        public ESTIA_ZONE_STATUS DHWOnOff
        {
            get => _dhwOnOff;
            set
            {
                _dhwOnOff = value;
                RaisePropertyChanged("DHWOnOff");
            }
        }

        public ESTIA_ZONE_MODE DHWMode
        {
            get => _dhwMode;
            set
            {
                _dhwMode = value;
                RaisePropertyChanged("DHWMode");
            }
        }

        public string DHWSetTemp
        {
            get => _dhwSetTemp;
            set
            {
                _dhwSetTemp = value;
                RaisePropertyChanged("DHWSetTemp");
            }
        }

        public ESTIA_ZONE_STATUS Zone1_2_OnOff
        {
            get => _zone1_2_OnOff;
            set
            {
                _zone1_2_OnOff = value;
                RaisePropertyChanged("Zone1_2_OnOff");
            }
        }

        public ESTIA_ZONE_MODE Zone1_2_Mode
        {
            get => _zone1_2_Mode;
            set
            {
                _zone1_2_Mode = value;
                RaisePropertyChanged("Zone1_2_Mode");
            }
        }

        public ESTIA_ZONE_MODE Zone1_2DisplayMode
        {
            get => _zone1_2DisplayMode;
            set
            {
                _zone1_2DisplayMode = value;
                RaisePropertyChanged("Zone1_2DisplayMode");
            }
        }

        /// <summary>
        /// The zone display temperatures are separate from the heat water and room temperatures
        /// below, and this class copies nothing between them.
        /// </summary>
        public string Zone1DisplaySetTemp
        {
            get => _zone1DisplaySetTemp;
            set
            {
                _zone1DisplaySetTemp = value;
                RaisePropertyChanged("Zone1DisplaySetTemp");
            }
        }

        public string Zone2DisplaySetTemp
        {
            get => _zone2DisplaySetTemp;
            set
            {
                _zone2DisplaySetTemp = value;
                RaisePropertyChanged("Zone2DisplaySetTemp");
            }
        }

        public string Zone1HeatWaterTemp
        {
            get => _zone1HeatWaterTemp;
            set
            {
                _zone1HeatWaterTemp = value;
                RaisePropertyChanged("Zone1HeatWaterTemp");
            }
        }

        public string Zone2HeatWaterTemp
        {
            get => _zone2HeatWaterTemp;
            set
            {
                _zone2HeatWaterTemp = value;
                RaisePropertyChanged("Zone2HeatWaterTemp");
            }
        }

        public string Zone1_2_CoolWaterTemp
        {
            get => _zone1_2_CoolWaterTemp;
            set
            {
                _zone1_2_CoolWaterTemp = value;
                RaisePropertyChanged("Zone1_2_CoolWaterTemp");
            }
        }

        public string Zone1_2_HeatRoomTemp
        {
            get => _zone1_2_HeatRoomTemp;
            set
            {
                _zone1_2_HeatRoomTemp = value;
                RaisePropertyChanged("Zone1_2_HeatRoomTemp");
            }
        }

        public string Zone1_2_CoolRoomTemp
        {
            get => _zone1_2_CoolRoomTemp;
            set
            {
                _zone1_2_CoolRoomTemp = value;
                RaisePropertyChanged("Zone1_2_CoolRoomTemp");
            }
        }

        /// <summary>
        /// Unlike the other settable properties, this setter raises no change notification, so
        /// views bound to MeritFeature will not refresh when it is reassigned.
        /// </summary>
        public string MeritFeature
        {
            get { return _meritFeature; }
            set
            {
                _meritFeature = value;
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
        /// The notified name matches the property name IsSettingsModeVisible, not the spelling of
        /// its backing field.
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

        /// <summary>
        /// convenient property that references DHWOnOff and Zone1_2_OnOff enums and indicates when any zone enum is set to ON
        /// </summary>
        public bool IsAnyZoneStatusOn => (DHWOnOff == ESTIA_ZONE_STATUS.DHW_ON || Zone1_2_OnOff == ESTIA_ZONE_STATUS.ON);

        /// <summary>
        /// convenient property that references DHWOnOff enum and indicates when it is set to DHW_ON enum
        /// </summary>
        public bool IsDHWOn => DHWOnOff == ESTIA_ZONE_STATUS.DHW_ON;

        #region Utility Methods

        /// <returns>Return image icon string based on MERIT enum.</returns>
        private string GetMeritFunctionImageIcon(string merit, ESTIA_MERIT function)
        {
            // ImageName stays empty unless parsing succeeds and the tested bit is set, so an
            // unlisted function or a cleared flag yields an empty string.
            string ImageName = string.Empty;
            int lValue = -1;
            // The value is parsed as bare hex under the invariant culture, so "1C" gives 28, while
            // "0x1C", null or "zz" fail and the method returns an empty string. With 28 (binary
            // 11100), NIGHT_SETBACK tests 0x08 and gets "night_sb", SILENT tests 0x04 and gets
            // "silent", and HOTWATER_BOOST tests 0x10 and gets "hw_booster". ANTIBACTERIA (0x20)
            // and FROST_PROTECTION (0x02) get nothing.
            if (int.TryParse(merit, System.Globalization.NumberStyles.HexNumber, System.Globalization.CultureInfo.InvariantCulture, out lValue))
            {
                // Each case tests exactly one bit, so one merit value can carry several flags, but
                // each call reports on a single function.
                switch (function)
                {
                    case ESTIA_MERIT.NIGHT_SETBACK:
                        if ((lValue & 0x08) == 8) ImageName = "night_sb";
                        break;
                    case ESTIA_MERIT.SILENT:
                        if ((lValue & 0x04) == 4) ImageName = "silent";
                        break;
                    case ESTIA_MERIT.HOTWATER_BOOST:
                        if ((lValue & 0x10) == 16) ImageName = "hw_booster";
                        break;
                    case ESTIA_MERIT.ANTIBACTERIA:
                        if ((lValue & 0x20) == 32) ImageName = "bacteria";
                        break;
                    case ESTIA_MERIT.FROST_PROTECTION:
                        if ((lValue & 0x02) == 2) ImageName = "frost";
                        break;
                }
            }
            return ImageName;
        }

        #endregion Utility Methods
    }

    //Scheduler save model
    public class SaveScheduleCommand
    {
        /// <summary>
        /// Each attribute fixes the JSON key, so the C# property names can change without changing
        /// the serialized form.
        /// </summary>
        [JsonProperty("timeStamp")]
        public string TimeStamp { get; set; }

        [JsonProperty("messageId")]
        public string MessageId { get; set; }

        [JsonProperty("sourceId")]
        public string SourceId { get; set; }

        /// <summary>
        /// TargetId is serialized as a JSON array of target id strings.
        /// </summary>
        [JsonProperty("targetId")]
        public IList<string> TargetId { get; set; }

        [JsonProperty("cmd")]
        public string Cmd { get; set; }

        [JsonProperty("payload")]
        public SchedulePayload Payload { get; set; }
    }

    /// <summary>
    /// Holds the schedule content plus time, time zone and daylight-saving data; every member
    /// except ProgramSetting and Dst is a string.
    /// </summary>
    public class SchedulePayload
    {
        [JsonProperty("programSetting")]
        public ProgramSetting ProgramSetting { get; set; }

        [JsonProperty("time")]
        public string Time { get; set; }

        [JsonProperty("timeZone")]
        public string TimeZone { get; set; }

        [JsonProperty("dstStatus")]
        public string DstStatus { get; set; }

        /// <summary>
        /// Dst is written under the key "dst", alongside the separate string dstStatus.
        /// </summary>
        [JsonProperty("dst")]
        public DayLightSaving Dst { get; set; }

        /// <summary>
        /// The JSON key is schedulerStatus, while the C# property is named ScheduleStatus.
        /// </summary>
        [JsonProperty("schedulerStatus")]
        public string ScheduleStatus { get; set; }
    }

    /// <summary>
    /// This class has no JsonProperty attributes, so the keys for Time and Status come from the
    /// serializer's naming of the property names.
    /// </summary>
    public class DayLightSaving
    {
        public string Time
        {
            get; set;
        }

        public string Status
        {
            get; set;
        }
    }
    
}
