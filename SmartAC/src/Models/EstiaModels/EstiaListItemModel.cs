/*
 * Turns one device's state, held as two-digit hex strings, into bindable list-row values for zone
 * 1, zone 2 and DHW. EstiaState, Control, MeritFeature, WaterRoom and the min/max limit strings
 * are parsed as hex, and bit tests on them decide which zones exist, whether each is on, its
 * cooling or heating mode, and its auto, frost and prohibit states. Set temperatures stay as raw
 * codes: (code - 32) / 2 gives whole degrees and degrees * 2 + 32 goes back. They are checked
 * against the active mode's range and fall back to a per-mode latest recorded value when the
 * current code is "ff". The Set* methods write images, labels and prohibit flags into the
 * notifying properties, so EstiaState must be assigned before any of them runs.
 * UpdateACStateHexString then joins every EstiaState string into ACStateData.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using Prism.Mvvm;
using SmartAC.common;
using SmartAC.Helper;

namespace SmartAC.Models.EstiaModels
{
    /// <summary>
    /// Prism's BindableBase lets the setters below raise PropertyChanged for the list view. The
    /// plain auto-properties raise nothing, so a bound view sees a change to them only when it
    /// reads them again.
    /// </summary>
    public class EstiaListItemModel : BindableBase
    {
        private bool _isGroupAll;
        private bool _isGroupHeader;
        private string itemName;
        /// <summary>
        /// Starts as an empty string, so PowerOnOffImg is not null before its first assignment.
        /// </summary>
        private string _powerOnOffImage = "";
        private Helper.AcDeviceState _acDeviceState;
        private bool _isAddAcVisible;
        /// <summary>
        /// Starts at Constants.Enabled rather than the double default of 0.
        /// </summary>
        private double _addAcOpacity = Constants.Enabled;
        private bool _isBusy;
        private string _modeImg;
        private string _autoImg;
        private string _setRoomTempLable;
        private bool _isProhibitOnOff;
        private bool _isProhibitSetTemp;
        private bool _isProhibitMode;

        public string Id { set; get; }

        public string DeviceUniqueId { set; get; }

        public List<string> GroupDeviceUniqueIds { set; get; }
        public string ACModelId { set; get; }

        /// <summary>
        /// Hex code whose bits mark which parts exist: 0x01 DHW, 0x02 zone 1, 0x04 zone 2 (see
        /// IsZoneValid). For example, "06" means zones 1 and 2 without DHW.
        /// </summary>
        public string Control { set; get; }

        /// <summary>
        /// Hex code read bit by bit: 0x01 allows auto, 0x02 is one half of the frost-protection
        /// test in GetZone1_2SetTemp, 0x40 makes the DHW temperature show "--" and 0x80 makes a
        /// zone temperature show "--".
        /// </summary>
        public string MeritFeature { set; get; }

        public string AdapterType { set; get; }
        /// <summary>
        /// Rebuilt by UpdateACStateHexString as all EstiaState strings joined together.
        /// </summary>
        public string ACStateData { set; get; }

        public string GroupOrEstiaName { set; get; }

        /// <summary>
        /// The zone this row shows. UpdateZonePowerAndModeOnOffByValue uses it to choose which
        /// on/off field to write.
        /// </summary>
        public Constants.ESTIA_ZONE ZoneType { set; get; }

        /// <summary>
        /// Hex code whose bit 0x80 selects room-temperature control (IsRoomTemp); otherwise the
        /// water-temperature ranges apply.
        /// </summary>
        public string WaterRoom { set; get; }
        /// <summary>
        /// Each limit is a raw hex code in the same encoding as the set temperatures. For example,
        /// "AC" is 172, and (172 - 32) / 2 = 70 degrees.
        /// </summary>
        public string DHW_max { set; get; }
        public string DHW_min { set; get; }
        /// <summary>
        /// Water heating has separate ranges for zone 1 and zone 2. Water cooling and both
        /// room-temperature ranges are shared by the two zones through the Zone1_2_ fields.
        /// </summary>
        public string Zone1_wt_heat_max { set; get; }
        public string Zone1_wt_heat_min { set; get; }
        public string Zone2_wt_heat_max { set; get; }
        public string Zone2_wt_heat_min { set; get; }
        public string Zone1_2_wt_cool_max { set; get; }
        public string Zone1_2_wt_cool_min { set; get; }
        public string Zone1_2_rt_heat_max { set; get; }
        public string Zone1_2_rt_heat_min { set; get; }
        public string Zone1_2_rt_cool_max { set; get; }
        public string Zone1_2_rt_cool_min { set; get; }

        /// <summary>
        /// Written only by SetZonePowerButtonOnOff, which reads it back to choose the locked image.
        /// An on/off code that matches neither pattern therefore leaves the value from an earlier
        /// call in place.
        /// </summary>
        public Constants.ESTIA_ZONE_POWER_STATUS ZonePowerStatus { set; get; }

        public int MeritFeaturesCount { set; get; }

        /// <summary>
        /// Each setter raises PropertyChanged on every assignment, even when the value is the same.
        /// It passes the property name as a string literal, so renaming a property means renaming
        /// the literal too.
        /// </summary>
        public bool IsGroupAll
        {
            get => _isGroupAll;
            set
            {
                _isGroupAll = value;
                RaisePropertyChanged("IsGroupAll");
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

        public string ItemName
        {
            get => itemName;
            set
            {
                itemName = value;
                RaisePropertyChanged("ItemName");
            }
        }

        public string PowerOnOffImg
        {
            get => _powerOnOffImage;
            set
            {
                _powerOnOffImage = value;
                RaisePropertyChanged("PowerOnOffImg");
            }
        }

        public AcDeviceState AcDeviceState
        {
            get => _acDeviceState;
            set
            {
                _acDeviceState = value;
                RaisePropertyChanged("AcDeviceState");
            }
        }

        public bool IsAddAcVisible
        {
            get => _isAddAcVisible;
            set
            {
                _isAddAcVisible = value;
                RaisePropertyChanged("IsAddAcVisible");
            }
        }
        public double AddAcOpacity
        {
            get => _addAcOpacity;
            set
            {
                _addAcOpacity = value;
                RaisePropertyChanged("AddAcOpacity");
            }
        }

        public bool IsBusy
        {
            get => _isBusy;
            set
            {
                _isBusy = value;
                RaisePropertyChanged("IsBusy");
            }
        }

        public string ModeImg
        {
            get => _modeImg;
            set
            {
                _modeImg = value;
                RaisePropertyChanged("ModeImg");
            }
        }

        public string AutoImg
        {
            get => _autoImg;
            set
            {
                _autoImg = value;
                RaisePropertyChanged("AutoImg");
            }
        }

        /// <summary>
        /// Filled by SetZoneDisplayTemp. It can hold an empty string, "-", "--" or a whole-degree
        /// number, with the auto prefix where one is passed.
        /// </summary>
        public string SetRoomTempLable
        {
            get => _setRoomTempLable;
            set
            {

                _setRoomTempLable = value;
                RaisePropertyChanged("SetRoomTempLable");
            }
        }

        #region Prohibit Flag
        /// <summary>
        /// Set from bits of EstiaState.Merit_HighByte: 0x08 for on/off, in SetZonePowerButtonOnOff;
        /// 0x10 for mode, in SetZoneModeImage; 0x20 for set temperature, in SetZoneDisplayTemp.
        /// </summary>
        public bool IsProhibitOnOff
        {
            get => _isProhibitOnOff;
            set
            {

                _isProhibitOnOff = value;
                RaisePropertyChanged("IsProhibitOnOff");
            }
        }

        public bool IsProhibitSetTemp
        {
            get => _isProhibitSetTemp;
            set
            {

                _isProhibitSetTemp = value;
                RaisePropertyChanged("IsProhibitSetTemp");
            }
        }
        public bool IsProhibitMode
        {
            get => _isProhibitMode;
            set
            {

                _isProhibitMode = value;
                RaisePropertyChanged("IsProhibitMode");
            }
        }
        #endregion


        /// <summary>
        /// Holds the device's live hex state strings. Almost every method below reads it, and
        /// several write it, so it must be assigned before they are called.
        /// </summary>
        public EstiaStateAttributes EstiaState { set; get; }
        public string FirmwareVersion { get; set; }

        public string FirmwareUpgradeStatus { get; set; }

        public string URL { get; set; }
        public string File { get; set; }

        public string VersionInfo { get; set; }

        public string FirmwareCode { get; set; }

        public bool IsDisableTempListViewWhenMixedRoomWaterTemp { get; set; }

        /// <summary>
        /// GetZone1_2SetTemp clears this flag on each call and sets it again when the
        /// frost-protection condition holds.
        /// </summary>
        public bool IsDisableTempListViewWhenFrostProtection { get; set; }

        /// <summary>
        /// Zone 1 is on only when both bits 0x01 and 0x02 of Zone1_OnOff are set.
        /// </summary>
        public bool IsZone1StatusOn()
        {
            bool ret = false;
            // An empty code or "ff", in any case, means no value and reads as off before any
            // parse.
            if (!String.IsNullOrEmpty(EstiaState.Zone1_OnOff) && (EstiaState.Zone1_OnOff.ToLower() != "ff"))
            {
                int byte1;
                if (Int32.TryParse(EstiaState.Zone1_OnOff, NumberStyles.HexNumber, CultureInfo.InvariantCulture, out byte1))
                {
                    // For example, "03" gives 3 & 3 = 3, which is on. "02" gives 2, which is off,
                    // and "01" gives 1, which is also off.
                    if ((byte1 & 0x03) == 0x03)
                    {
                        ret = true;
                    }
                }
            }
            return ret;
        }

        /// <summary>
        /// Same test as IsZone1StatusOn, applied to Zone2_OnOff.
        /// </summary>
        public bool IsZone2StatusOn()
        {
            bool ret = false;
            if (!String.IsNullOrEmpty(EstiaState.Zone2_OnOff) && (EstiaState.Zone2_OnOff.ToLower() != "ff"))
            {
                int byte1;
                if (Int32.TryParse(EstiaState.Zone2_OnOff, NumberStyles.HexNumber, CultureInfo.InvariantCulture, out byte1))
                {
                    if ((byte1 & 0x03) == 0x03)
                    {
                        ret = true;
                    }
                }
            }
            return ret;
        }

        /// <summary>
        /// DHW uses a different bit pair from the zones: both 0x04 and 0x08 must be set.
        /// </summary>
        public bool IsDHWStatusOn()
        {
            bool ret = false;
            if (!String.IsNullOrEmpty(EstiaState.DHW_OnOff) && (EstiaState.DHW_OnOff.ToLower() != "ff"))
            {
                int byte1;
                if (Int32.TryParse(EstiaState.DHW_OnOff, NumberStyles.HexNumber, CultureInfo.InvariantCulture, out byte1))
                {
                    // For example, "0C" gives 12 & 12 = 12, which is on. "08" gives 8 and "04"
                    // gives 4, both off.
                    if ((byte1 & 0x0C) == 0x0C)
                    {
                        ret = true;
                    }
                }
            }
            return ret;
        }

        /// <summary>
        /// Auto counts as on when bit 0x01 of the zone's auto code is set and the zone's mode is
        /// not cooling. Only zone 1 and zone 2 have auto codes.
        /// </summary>
        public bool IsZoneAutoOn(Constants.ESTIA_ZONE zone)
        {
            bool ret = false;
            string zoneAutoOnOff = "";
            Constants.ESTIA_ZONE_MODE currentMode = Constants.ESTIA_ZONE_MODE.NONE;
            // Any other zone leaves zoneAutoOnOff empty, so the result stays false.
            switch (zone)
            {
                case Constants.ESTIA_ZONE.ZONE_1:
                    zoneAutoOnOff = EstiaState.Zone1_AutoOnOff;
                    currentMode = GetZoneMode(Constants.ESTIA_ZONE.ZONE_1);
                    break;
                case Constants.ESTIA_ZONE.ZONE_2:
                    zoneAutoOnOff = EstiaState.Zone2_AutoOnOff;
                    currentMode = GetZoneMode(Constants.ESTIA_ZONE.ZONE_2);
                    break;
                default: break;
            }
            if (!String.IsNullOrEmpty(zoneAutoOnOff) && (zoneAutoOnOff.ToLower() != "ff"))
            {
                int autoOnOff;
                if (Int32.TryParse(zoneAutoOnOff, NumberStyles.HexNumber, CultureInfo.InvariantCulture, out autoOnOff))
                {
                    // Cooling mode suppresses auto. For example, an auto code of "01" with
                    // Zone1_Mode "01" (cooling) gives false, and with "02" (heating) gives true.
                    if ((autoOnOff & 0x01) == 0x01 && (currentMode != Constants.ESTIA_ZONE_MODE.COOLING))
                    {
                        ret = true;
                    }
                }
            }
            return ret;
        }
        /// <summary>
        /// Tests bit 0x01 of MeritFeature. A null or unparsable MeritFeature fails TryParse and
        /// gives false.
        /// </summary>
        public bool IsZoneAutoValid()
        {
            bool ret = false;
            int autoValid;
            if (Int32.TryParse(this.MeritFeature, NumberStyles.HexNumber, CultureInfo.InvariantCulture, out autoValid))
            {
                if ((autoValid & 0x01) == 0x01)
                {
                    ret = true;
                }
            }
            return ret;
        }

        public bool IsZone1AutoOn()
        {
            return IsZoneAutoOn(Constants.ESTIA_ZONE.ZONE_1);
        }
        public bool IsZone2AutoOn()
        {
            return IsZoneAutoOn(Constants.ESTIA_ZONE.ZONE_2);
        }
        /// <summary>
        /// The setter ignores any assignment. The getter works the value out again from Control on
        /// each read, with no change notification.
        /// </summary>
        public bool IsZone1Valid
        {
            get => IsZoneValid(Constants.ESTIA_ZONE.ZONE_1);
            set { }
        }
        public bool IsZone2Valid
        {
            get => IsZoneValid(Constants.ESTIA_ZONE.ZONE_2);
            set { }
        }

        public bool IsDHWValid
        {
            get => IsZoneValid(Constants.ESTIA_ZONE.DHW);
            set { }
        }

        /// <summary>
        /// True when Control has any of bits 0x01, 0x02 or 0x04. For example, "04" gives true and
        /// "00" gives false.
        /// </summary>
        public bool IsAnyZoneValid()
        {
            return IsZoneValid(Constants.ESTIA_ZONE.ZONE_1) || IsZoneValid(Constants.ESTIA_ZONE.ZONE_2) || IsZoneValid(Constants.ESTIA_ZONE.DHW);
        }

        /// <summary>
        /// True only when Control has both 0x02 and 0x04, as in "06". SetZonePowerButtonOnOff uses
        /// this to choose the linked power images.
        /// </summary>
        public bool IsZone1And2Valid()
        {
            return IsZoneValid(Constants.ESTIA_ZONE.ZONE_1) && IsZoneValid(Constants.ESTIA_ZONE.ZONE_2);
        }

        /// <summary>
        /// Maps a zone to its Control bit and requires that bit to be set. An unparsable Control
        /// makes every zone invalid.
        /// </summary>
        private bool IsZoneValid(Constants.ESTIA_ZONE zone)
        {
            bool ret = false;
            int validByte = 0x00;
            // Any zone other than the three leaves the mask at 0x00, which every parsed Control
            // passes, since x & 0 == 0.
            switch (zone)
            {
                case Constants.ESTIA_ZONE.ZONE_1:
                    validByte = 0x02;
                    break;
                case Constants.ESTIA_ZONE.ZONE_2:
                    validByte = 0x04;
                    break;
                case Constants.ESTIA_ZONE.DHW:
                    validByte = 0x01;
                    break;
                default: break;
            }
            int valid;
            if (Int32.TryParse(Control, NumberStyles.HexNumber, CultureInfo.InvariantCulture, out valid))
            {
                if ((valid & validByte) == validByte)
                {
                    ret = true;
                }
            }
            return ret;
        }

        /// <summary>
        /// True when bit 0x08 of Merit_HighByte is set, meaning the power control is prohibited.
        /// </summary>
        public bool IsZoneOnOffProhibit()
        {
            bool ret = false;
            try
            {
                int prohibit;
                // "ff" is skipped because 0xFF has every bit set and would report every prohibit.
                if (!String.IsNullOrEmpty(EstiaState.Merit_HighByte) && (EstiaState.Merit_HighByte.ToLower() != "ff"))
                {
                    if (Int32.TryParse(EstiaState.Merit_HighByte, System.Globalization.NumberStyles.HexNumber, System.Globalization.CultureInfo.InvariantCulture, out prohibit))
                    {
                        if ((prohibit & 0x08) == 0x08)
                        {
                            ret = true;
                        }
                    }
                }
            }
            catch (Exception e)
            {
                // Reached, for example, when EstiaState is null. Any exception reads as not
                // prohibited.
                ret = false;
            }

            return ret;
        }

        /// <summary>
        /// Same shape as IsZoneOnOffProhibit, testing bit 0x10 for the mode control.
        /// </summary>
        public bool IsZoneModeProhibit()
        {
            bool ret = false;
            try
            {
                int prohibit;
                if (!String.IsNullOrEmpty(EstiaState.Merit_HighByte) && (EstiaState.Merit_HighByte.ToLower() != "ff"))
                {
                    if (Int32.TryParse(EstiaState.Merit_HighByte, System.Globalization.NumberStyles.HexNumber, System.Globalization.CultureInfo.InvariantCulture, out prohibit))
                    {
                        if ((prohibit & 0x10) == 0x10)
                        {
                            ret = true;
                        }
                    }
                }
            }
            catch (Exception e)
            {
                ret = false;
            }

            return ret;
        }

        /// <summary>
        /// Same shape as IsZoneOnOffProhibit, testing bit 0x20 for the set-temperature control.
        /// </summary>
        public bool IsZoneSetTempProhibit()
        {
            bool ret = false;
            try
            {
                int prohibit;
                if (!String.IsNullOrEmpty(EstiaState.Merit_HighByte) && (EstiaState.Merit_HighByte.ToLower() != "ff"))
                {
                    if (Int32.TryParse(EstiaState.Merit_HighByte, System.Globalization.NumberStyles.HexNumber, System.Globalization.CultureInfo.InvariantCulture, out prohibit))
                    {
                        if ((prohibit & 0x20) == 0x20)
                        {
                            ret = true;
                        }
                    }
                }
            }
            catch (Exception e)
            {
                ret = false;
            }

            return ret;
        }

        /// <summary>
        /// True if any of bits 0x08, 0x10 or 0x20 of Merit_HighByte is set. For example, "28" gives
        /// true because of 0x08 and 0x20, and "04" gives false.
        /// </summary>
        public bool IsAnyProhibit()
        {
            bool ret = false;
            try
            {
                int prohibit;
                if (!String.IsNullOrEmpty(EstiaState.Merit_HighByte) && (EstiaState.Merit_HighByte.ToLower() != "ff"))
                {
                    if (Int32.TryParse(EstiaState.Merit_HighByte, System.Globalization.NumberStyles.HexNumber, System.Globalization.CultureInfo.InvariantCulture, out prohibit))
                    {
                        if ((prohibit & 0x08) == 0x08)
                        {
                            ret = true;
                        }
                        if ((prohibit & 0x10) == 0x10)
                        {
                            ret = true;
                        }
                        if ((prohibit & 0x20) == 0x20)
                        {
                            ret = true;
                        }
                    }
                }
            }
            catch (Exception e)
            {
                ret = false;
            }

            return ret;
        }

        /// <summary>
        /// Shows the auto icon only when the zone's auto code is on and MeritFeature allows auto.
        /// Otherwise the icon is cleared.
        /// </summary>
        public void SetZoneAutoImg(Constants.ESTIA_ZONE zone)
        {
            // For DHW, AutoImg is left exactly as it was.
            if (zone != Constants.ESTIA_ZONE.DHW)
            {
                bool isZoneAutoOn = IsZoneAutoOn(zone);
                bool isAutoValid = IsZoneAutoValid();
                if (isZoneAutoOn && isAutoValid)
                {
                    this.AutoImg = "auto_on_list_24_ESTIA";
                    return;
                }
                this.AutoImg = string.Empty;
            }
        }

        /// <summary>
        /// Sends DHW to GetDHWSetTemp and the other zones to GetZone1_2SetTemp with no auto prefix.
        /// For zones, checkWithMerit controls the MeritFeature 0x80 "--" override; for DHW it
        /// controls the 0x40 override.
        /// </summary>
        public string GetZoneSetTemp(Constants.ESTIA_ZONE zone, bool checkWithMerit = true, bool useLatest = true)
        {
            string ret;
            if (zone == Constants.ESTIA_ZONE.DHW)
            {
                ret = GetDHWSetTemp(checkWithMerit, useLatest);
            }
            else
            {
                ret = GetZone1_2SetTemp(zone, String.Empty, checkWithMerit, useLatest);
            }
            return ret;
        }

        /// <summary>
        /// Checks a raw hex set temperature against the min/max for the zone's current mode and
        /// control type. It then stores the value, or the range minimum, into the zone's
        /// set-temperature field, but only when Control marks that zone as present.
        /// </summary>
        public void ValidateMinMaxAndBoundSetZoneSetTemp(Constants.ESTIA_ZONE zone, string temp)
        {
            // Only the exact lowercase "ff" stops here. "FF" goes on and is checked like any other
            // value.
            if (temp == "ff")
            {
                return;
            }
            // Stays "ff" when the zone's mode is neither cooling nor heating (for example mode
            // code 0x00, 0x09 or 0x0A), and "ff" is then the value written.
            var tempHexString = "ff";
            if (zone == Constants.ESTIA_ZONE.ZONE_1 || zone == Constants.ESTIA_ZONE.ZONE_2)
            {
                var modeType = GetZone1_2Mode(zone);
                if (IsRoomTemp())
                {
                    if (modeType == Constants.ESTIA_ZONE_MODE.COOLING)
                    {
                        // Comparison happens in whole degrees. For example, a minimum of "3C" is
                        // 14, a maximum of "5C" is 30, and a temp of "50" is 24, so "50" is kept.
                        int max = TempStringValueConversionToInt(Zone1_2_rt_cool_max);
                        int min = TempStringValueConversionToInt(Zone1_2_rt_cool_min);
                        int newTemp = TempStringValueConversionToInt(temp);
                        if (newTemp >= min && newTemp <= max)
                        {
                            tempHexString = temp;
                        }
                        else
                        {
                            // Out-of-range values on either side fall back to the minimum; they
                            // are not clamped to the nearest bound. For example, "6E" is 39, which
                            // is above 30, so the result is "3C". An unparsable temp converts to
                            // 255 and normally lands here as well.
                            tempHexString = Zone1_2_rt_cool_min;
                        }

                    }
                    else if (modeType == Constants.ESTIA_ZONE_MODE.HEATING)
                    {
                        int max = TempStringValueConversionToInt(Zone1_2_rt_heat_max);
                        int min = TempStringValueConversionToInt(Zone1_2_rt_heat_min);
                        int newTemp = TempStringValueConversionToInt(temp);
                        if (newTemp >= min && newTemp <= max)
                        {
                            tempHexString = temp;
                        }
                        else
                        {
                            tempHexString = Zone1_2_rt_heat_min;
                        }
                    }
                }
                else
                {
                    if (modeType == Constants.ESTIA_ZONE_MODE.COOLING)
                    {
                        int max = TempStringValueConversionToInt(Zone1_2_wt_cool_max);
                        int min = TempStringValueConversionToInt(Zone1_2_wt_cool_min);
                        int newTemp = TempStringValueConversionToInt(temp);
                        if (newTemp >= min && newTemp <= max)
                        {
                            tempHexString = temp;
                        }
                        else
                        {
                            tempHexString = Zone1_2_wt_cool_min;
                        }

                    }
                    else if (modeType == Constants.ESTIA_ZONE_MODE.HEATING)
                    {
                        if (zone == Constants.ESTIA_ZONE.ZONE_1)
                        {
                            int max = TempStringValueConversionToInt(Zone1_wt_heat_max);
                            int min = TempStringValueConversionToInt(Zone1_wt_heat_min);
                            int newTemp = TempStringValueConversionToInt(temp);
                            if (newTemp >= min && newTemp <= max)
                            {
                                tempHexString = temp;
                            }
                            else
                            {
                                tempHexString = Zone1_wt_heat_min;
                            }
                        }
                        else if (zone == Constants.ESTIA_ZONE.ZONE_2)
                        {
                            int max = TempStringValueConversionToInt(Zone2_wt_heat_max);
                            int min = TempStringValueConversionToInt(Zone2_wt_heat_min);
                            int newTemp = TempStringValueConversionToInt(temp);
                            if (newTemp >= min && newTemp <= max)
                            {
                                tempHexString = temp;
                            }
                            else
                            {
                                // Zone 2 water heating is checked against zone 2 limits, and an
                                // out-of-range value falls back to the zone 2 water-heat minimum.
                                tempHexString = Zone2_wt_heat_min;
                            }
                        }
                    }
                }
            }
            else if (zone == Constants.ESTIA_ZONE.DHW)
            {
                int max = TempStringValueConversionToInt(DHW_max);
                int min = TempStringValueConversionToInt(DHW_min);
                int newTemp = TempStringValueConversionToInt(temp);
                if (newTemp >= min && newTemp <= max)
                {
                    tempHexString = temp;
                }
                else
                {
                    tempHexString = DHW_min;
                }
            }
            // The bounded value is written only for a zone whose Control bit is set. DHW and both
            // zones write into their own EstiaState field.
            switch (zone)
            {
                case Constants.ESTIA_ZONE.ZONE_1:
                    if (IsZone1Valid)
                    {
                        this.EstiaState.Zone1_SetTemp = tempHexString;
                    }
                    break;
                case Constants.ESTIA_ZONE.ZONE_2:
                    if (IsZone2Valid)
                    {
                        this.EstiaState.Zone2_SetTemp = tempHexString;
                    }
                    break;
                case Constants.ESTIA_ZONE.DHW:
                    if (IsDHWValid)
                    {
                        this.EstiaState.DHW_SetTemp = tempHexString;
                    }
                    break;
                default: break;
            }
        }

        /// <summary>
        /// Chooses the latest recorded set temperature for the zone's current mode and control
        /// type, using that range's minimum when the recorded value is out of range. When a payload
        /// is given, it also copies the result into the matching payload field.
        /// </summary>
        public string GetLatestRecordedZone1_2SetTemp(Constants.ESTIA_ZONE zone, EstiaCmdPayload cmdPayload = null)
        {
            string retString = "ff";
            Constants.ESTIA_ZONE_MODE mode = GetZone1_2Mode(zone);
            string defaultTempString = "ff";
            // The room-temperature ranges are shared by both zones, so zones 1 and 2 read the same
            // latest recorded room value for a given mode.
            if (IsRoomTemp())
            {
                if (mode == Constants.ESTIA_ZONE_MODE.COOLING)
                {
                    defaultTempString = Zone1_2_rt_cool_min;
                    int max = TempStringValueConversionToInt(Zone1_2_rt_cool_max);
                    int min = TempStringValueConversionToInt(Zone1_2_rt_cool_min);
                    int recordedTemp = TempStringValueConversionToInt(EstiaState.Zone1_2_RT_Cool_Latest_SetTemp);
                    if (recordedTemp >= min && recordedTemp <= max)
                    {
                        retString = EstiaState.Zone1_2_RT_Cool_Latest_SetTemp;
                    }
                    else
                    {
                        retString = defaultTempString;
                    }
                    // Only the field for the active mode is written. The payload's other
                    // temperature fields are left as they were.
                    if (cmdPayload != null)
                    {
                        cmdPayload.Zone1_2_CoolRoomTemp = retString;
                    }
                }
                else if (mode == Constants.ESTIA_ZONE_MODE.HEATING)
                {
                    defaultTempString = Zone1_2_rt_heat_min;
                    int max = TempStringValueConversionToInt(Zone1_2_rt_heat_max);
                    int min = TempStringValueConversionToInt(Zone1_2_rt_heat_min);
                    int recordedTemp = TempStringValueConversionToInt(EstiaState.Zone1_2_RT_Heat_Latest_SetTemp);
                    if (recordedTemp >= min && recordedTemp <= max)
                    {
                        retString = EstiaState.Zone1_2_RT_Heat_Latest_SetTemp;
                    }
                    else
                    {
                        retString = defaultTempString;
                    }
                    if (cmdPayload != null)
                    {
                        cmdPayload.Zone1_2_HeatRoomTemp = retString;
                    }
                }
            }
            else
            {
                if (mode == Constants.ESTIA_ZONE_MODE.COOLING)
                {
                    defaultTempString = Zone1_2_wt_cool_min;
                    int max = TempStringValueConversionToInt(Zone1_2_wt_cool_max);
                    int min = TempStringValueConversionToInt(Zone1_2_wt_cool_min);
                    int recordedTemp = TempStringValueConversionToInt(EstiaState.Zone1_2_WT_Cool_Latest_SetTemp);
                    if (recordedTemp >= min && recordedTemp <= max)
                    {
                        retString = EstiaState.Zone1_2_WT_Cool_Latest_SetTemp;
                    }
                    else
                    {
                        retString = defaultTempString;
                    }
                    if (cmdPayload != null)
                    {
                        cmdPayload.Zone1_2_CoolWaterTemp = retString;
                    }
                }
                else if (mode == Constants.ESTIA_ZONE_MODE.HEATING)
                {
                    // In water heating each zone keeps its own latest value and range, unlike
                    // water cooling, which shares Zone1_2_WT_Cool_Latest_SetTemp.
                    if (zone == Constants.ESTIA_ZONE.ZONE_1)
                    {
                        defaultTempString = Zone1_wt_heat_min;
                        int max = TempStringValueConversionToInt(Zone1_wt_heat_max);
                        int min = TempStringValueConversionToInt(Zone1_wt_heat_min);
                        int recordedTemp = TempStringValueConversionToInt(EstiaState.Zone1_WT_Heat_Latest_SetTemp);
                        if (recordedTemp >= min && recordedTemp <= max)
                        {
                            retString = EstiaState.Zone1_WT_Heat_Latest_SetTemp;
                        }
                        else
                        {
                            retString = defaultTempString;
                        }
                        if (cmdPayload != null)
                        {
                            cmdPayload.Zone1_HeatWaterTemp = retString;
                        }
                    }
                    else if (zone == Constants.ESTIA_ZONE.ZONE_2)
                    {
                        // The zone 2 fallback uses the zone 2 water-heat minimum, matching the range
                        // check below, which uses the zone 2 limits.
                        defaultTempString = Zone2_wt_heat_min;
                        int max = TempStringValueConversionToInt(Zone2_wt_heat_max);
                        int min = TempStringValueConversionToInt(Zone2_wt_heat_min);
                        int recordedTemp = TempStringValueConversionToInt(EstiaState.Zone2_WT_Heat_Latest_SetTemp);
                        if (recordedTemp >= min && recordedTemp <= max)
                        {
                            retString = EstiaState.Zone2_WT_Heat_Latest_SetTemp;
                        }
                        else
                        {
                            retString = defaultTempString;
                        }
                        if (cmdPayload != null)
                        {
                            cmdPayload.Zone2_HeatWaterTemp = retString;
                        }
                    }
                }
            }
            // Stays "ff" when the mode is neither cooling nor heating, and then no payload field
            // is touched.
            return retString;
        }

        /// <summary>
        /// Returns DHW_Latest_SetTemp when it converts into the DHW_min..DHW_max range, and DHW_min
        /// otherwise.
        /// </summary>
        public string GetLatestRecordedDHW_SetTemp()
        {
            string defaultTempString = DHW_min;
            string retString = "ff";
            int max = TempStringValueConversionToInt(DHW_max);
            int min = TempStringValueConversionToInt(DHW_min);
            // An unparsable or empty recorded value converts to 255. That is outside any range
            // whose limits parse, so DHW_min is returned.
            int recordedTemp = TempStringValueConversionToInt(EstiaState.DHW_Latest_SetTemp);
            if (recordedTemp >= min && recordedTemp <= max)
            {
                retString = EstiaState.DHW_Latest_SetTemp;
            }
            else
            {
                retString = defaultTempString;
            }
            return retString;
        }

        /// <summary>
        /// Builds the display text for zone 1 or 2 in four steps. It first chooses the auto set
        /// temperature or the normal one, with "ff" replaced by the latest recorded value. Frost
        /// protection can then swap in the auto temperature. Last, the MeritFeature 0x80 bit can
        /// replace everything with "--". Any exception gives an empty string.
        /// </summary>
        public string GetZone1_2SetTemp(Constants.ESTIA_ZONE zone, string prefixWhenAuto = "", bool checkWithExternalThermoMerit = true, bool useLatest = true)
        {
            string retVal = String.Empty;
            string zoneTempAuto = "ff";
            string zoneTemp = "ff";
            try
            {
                // Both auto checks are taken before reading the codes. Auto wins only when the
                // zone's auto code is on and MeritFeature allows auto.
                bool isZoneAutoOn = IsZoneAutoOn(zone);
                bool isAutoValid = IsZoneAutoValid();
                switch (zone)
                {
                    case Constants.ESTIA_ZONE.ZONE_1:
                        zoneTempAuto = EstiaState.Zone1_SetTempAuto;
                        // Calls ToLower on Zone1_SetTemp, so a null code throws here, and the
                        // catch below turns that into an empty result.
                        if (EstiaState.Zone1_SetTemp.ToLower() == "ff")
                        {
                            // With useLatest false, zoneTemp stays "ff". That parses to 255, which
                            // SensorTempValueConversion shows as "-".
                            if (useLatest)
                            {
                               zoneTemp = GetLatestRecordedZone1_2SetTemp(zone);
                            }
                        }
                        else
                        {
                            zoneTemp = EstiaState.Zone1_SetTemp;
                        }
                        break;
                    case Constants.ESTIA_ZONE.ZONE_2:
                        zoneTempAuto = EstiaState.Zone2_SetTempAuto;
                        if (EstiaState.Zone2_SetTemp.ToLower() == "ff")
                        {
                            if (useLatest)
                            {
                                zoneTemp = GetLatestRecordedZone1_2SetTemp(zone);
                            }
                        }
                        else
                        {
                            zoneTemp = EstiaState.Zone2_SetTemp;
                        }
                        break;
                    default:
                        break;
                }
                int autoTemp, temp;
                if (isZoneAutoOn && isAutoValid)
                {
                    /*always set temp when Auto is on*/
                    if (Int32.TryParse(zoneTempAuto, NumberStyles.HexNumber, CultureInfo.InvariantCulture, out autoTemp))
                    {
                        // For example, an auto code of "4C" is 76, (76 - 32) / 2 = 22, and the
                        // result is the prefix followed by "22".
                        retVal = prefixWhenAuto + SensorTempValueConversion(autoTemp);
                    }
                }
                else
                {
                    // Only the normal set temperature is used here; the auto code is ignored when
                    // auto is off or not allowed.
                    if (Int32.TryParse(zoneTemp, NumberStyles.HexNumber, CultureInfo.InvariantCulture, out temp))
                    {
                        retVal = SensorTempValueConversion(temp);
                    }
                }
                // Cleared on each call, so the flag reflects only the zone checked most recently.
                this.IsDisableTempListViewWhenFrostProtection = false;
                int merit;
                if (!String.IsNullOrEmpty(this.MeritFeature) && Int32.TryParse(MeritFeature, NumberStyles.HexNumber, CultureInfo.InvariantCulture, out merit))
                {
                    int autoFunction;
                    // Frost protection needs four things: MeritFeature bit 0x02, a valid
                    // Merit_LowByte with bit 0x02, and a zone mode that is not cooling. The auto
                    // set temperature is then shown even when auto itself is off.
                    if ((merit & 0x02) == 0x02 && EstiaState.Merit_LowByte.ToLower() != "ff"
                        && Int32.TryParse(EstiaState.Merit_LowByte, NumberStyles.HexNumber, CultureInfo.InvariantCulture, out autoFunction)
                        && (autoFunction & 0x02) == 0x02
                        && (GetZoneMode(zone) != Constants.ESTIA_ZONE_MODE.COOLING)
                        )
                    {
                        int freezing;
                        if (Int32.TryParse(zoneTempAuto, NumberStyles.HexNumber, CultureInfo.InvariantCulture, out freezing))
                        {
                            retVal = prefixWhenAuto + SensorTempValueConversion(freezing);
                        }
                        this.IsDisableTempListViewWhenFrostProtection = true;
                    }
                    // Applied last, so when the check is enabled and MeritFeature has bit 0x80,
                    // "--" replaces an auto, normal or frost value.
                    if (checkWithExternalThermoMerit && (merit & 0x80) == 0x80)
                    {
                        retVal = prefixWhenAuto + "--";
                    }
                }
            }
            catch (Exception e)
            {
                // Frost-protection flag changes made before the exception stay in place.
                retVal = String.Empty;
            }

            return retVal;
        }

        /// <summary>
        /// Builds the DHW display text. It uses DHW_SetTemp, or the latest recorded DHW value when
        /// that is "ff", and an empty result when MeritFeature is missing or unparsable.
        /// </summary>
        private string GetDHWSetTemp(bool checkWithMerit = true, bool useLatest = true)
        {
            string retVal = String.Empty;
            try
            {
                int merit;
                if (!String.IsNullOrEmpty(this.MeritFeature) && Int32.TryParse(MeritFeature, NumberStyles.HexNumber, CultureInfo.InvariantCulture, out merit))
                {
                    // An empty DHW_SetTemp leaves retVal empty, although the "--" override below
                    // can still apply.
                    if (!String.IsNullOrEmpty(EstiaState.DHW_SetTemp))
                    {
                        string dhwTemp = "ff";
                        if (EstiaState.DHW_SetTemp.ToLower() == "ff")
                        {
                            if(useLatest)
                            {
                                dhwTemp = GetLatestRecordedDHW_SetTemp();
                            }

                        }
                        else
                        {
                            dhwTemp = EstiaState.DHW_SetTemp;
                        }
                        int stemp;
                        if (Int32.TryParse(dhwTemp, NumberStyles.HexNumber, CultureInfo.InvariantCulture, out stemp))
                        {
                            retVal = SensorTempValueConversion(stemp);
                        }
                    }
                    // When the check is enabled and MeritFeature has bit 0x40, "--" replaces
                    // whatever temperature was found.
                    if (checkWithMerit && ((merit & 0x40) == 0x40))
                    {
                        retVal = "--";
                    }
                }
            }
            catch (Exception e)
            {
                retVal = String.Empty;
            }

            return retVal;
        }
        /// <summary>
        /// True when bit 0x80 of WaterRoom is set. For example, "80" is room control, while "00" or
        /// an unparsable value means water control.
        /// </summary>
        public bool IsRoomTemp()
        {
            bool ret = false;
            int wtRoom;
            if (Int32.TryParse(WaterRoom, NumberStyles.HexNumber, CultureInfo.InvariantCulture, out wtRoom))
            {
                if ((wtRoom & 0x80) == 0x80)
                {
                    ret = true;
                }
            }
            return ret;
        }

        /// <summary>
        /// Returns the min/max in whole degrees for a zone and mode, choosing the range the same
        /// way as ValidateMinMaxAndBoundSetZoneSetTemp. A mode that is neither cooling nor heating
        /// uses the cooling range.
        /// </summary>
        public EstiaTempMinMax GetZoneMinMaxTempByMode(Constants.ESTIA_ZONE zone, Constants.ESTIA_ZONE_MODE mode)
        {
            EstiaTempMinMax result = new EstiaTempMinMax();
            // These defaults remain only when the zone is neither DHW nor zone 1/2 in water
            // heating.
            string max = "FE";
            string min = "00";
            if (zone == Constants.ESTIA_ZONE.DHW)
            {
                max = DHW_max;
                min = DHW_min;
            }
            else
            {
                if (IsRoomTemp())
                {
                    if (mode == Constants.ESTIA_ZONE_MODE.COOLING)
                    {
                        max = Zone1_2_rt_cool_max;
                        min = Zone1_2_rt_cool_min;
                    }
                    else if (mode == Constants.ESTIA_ZONE_MODE.HEATING)
                    {
                        max = Zone1_2_rt_heat_max;
                        min = Zone1_2_rt_heat_min;
                    }
                    else
                    {
                        max = Zone1_2_rt_cool_max;
                        min = Zone1_2_rt_cool_min;
                    }
                }
                else
                {
                    if (mode == Constants.ESTIA_ZONE_MODE.COOLING)
                    {
                        max = Zone1_2_wt_cool_max;
                        min = Zone1_2_wt_cool_min;
                    }
                    else if (mode == Constants.ESTIA_ZONE_MODE.HEATING)
                    {
                        if (zone == Constants.ESTIA_ZONE.ZONE_1)
                        {
                            max = Zone1_wt_heat_max;
                            min = Zone1_wt_heat_min;
                        }
                        else if (zone == Constants.ESTIA_ZONE.ZONE_2)
                        {
                            max = Zone2_wt_heat_max;
                            min = Zone2_wt_heat_min;
                        }
                    }
                    else
                    {
                        max = Zone1_2_wt_cool_max;
                        min = Zone1_2_wt_cool_min;
                    }
                }
            }
            Int32 maxInt;
            Int32 minInt;
            // Both limits must parse; otherwise the result is returned exactly as it was
            // constructed.
            if (Int32.TryParse(max, NumberStyles.HexNumber, CultureInfo.InvariantCulture, out maxInt) &&
                Int32.TryParse(min, NumberStyles.HexNumber, CultureInfo.InvariantCulture, out minInt))
            {
                // For example, a maximum of "AC" gives 70 and a minimum of "50" gives 24.
                result.MaxTemp = SensorTempValueConversionToInt(maxInt);
                result.MinTemp = SensorTempValueConversionToInt(minInt);

            }
            return result;
        }

        /// <summary>
        /// Same on test as IsZone1StatusOn, IsZone2StatusOn and IsDHWStatusOn, selected by zone.
        /// DHW uses mask 0x0C and the zones use 0x03.
        /// </summary>
        public bool IsZoneStatusOn(Constants.ESTIA_ZONE zone)
        {
            bool retValue = false;
            String statusString = string.Empty;
            switch (zone)
            {
                case Constants.ESTIA_ZONE.ZONE_1:
                    statusString = EstiaState.Zone1_OnOff;
                    break;
                case Constants.ESTIA_ZONE.ZONE_2:
                    statusString = EstiaState.Zone2_OnOff;
                    break;
                case Constants.ESTIA_ZONE.DHW:
                    statusString = EstiaState.DHW_OnOff;
                    break;
                default:
                    break;
            }
            // "ff" is filtered out, as in IsZone1StatusOn, because 0xFF would otherwise satisfy
            // the on mask and read as on.
            if (!string.IsNullOrEmpty(statusString) && statusString.ToLower() != "ff")
            {
                if (zone == Constants.ESTIA_ZONE.DHW)
                {
                    int onOffByte;
                    if (Int32.TryParse(statusString, NumberStyles.HexNumber, CultureInfo.InvariantCulture, out onOffByte))
                    {
                        // For example, "0C" gives true. "08" takes the next branch, and the result
                        // stays false either way.
                        if ((onOffByte & 0x0C) == 0x0C)
                        {
                            retValue = true;
                        }
                        else if ((onOffByte & 0x08) == 0x08)
                        {
                            retValue = false;
                        }
                    }
                }
                else
                {
                    int onOffByte;
                    if (Int32.TryParse(statusString, NumberStyles.HexNumber, CultureInfo.InvariantCulture, out onOffByte))
                    {
                        if ((onOffByte & 0x03) == 0x03)
                        {
                            retValue = true;
                        }
                        else if ((onOffByte & 0x02) == 0x02)
                        {
                            retValue = false;
                        }
                    }
                }

            }
            return retValue;
        }

        /// <summary>
        /// Writes the on/off code for the row's own ZoneType and then refreshes the power and mode
        /// images from it.
        /// </summary>
        public void UpdateZonePowerAndModeOnOffByValue(bool onOff)
        {
            switch (ZoneType)
            {
                case Constants.ESTIA_ZONE.ZONE_1:
                    // "03" and "02" match the masks that IsZoneStatusOn and
                    // SetZonePowerButtonOnOff test, so the new value reads back as on or off.
                    EstiaState.Zone1_OnOff = onOff ? 0x03.ToString("X2") : 0x02.ToString("X2");
                    break;
                case Constants.ESTIA_ZONE.ZONE_2:
                    EstiaState.Zone2_OnOff = onOff ? 0x03.ToString("X2") : 0x02.ToString("X2");
                    break;
                case Constants.ESTIA_ZONE.DHW:
                    EstiaState.DHW_OnOff = onOff ? 0x0C.ToString("X2") : 0x08.ToString("X2");
                    break;
                default:
                    break;
            }
            // Must run after the write above, because both refresh methods read EstiaState. With a
            // ZoneType outside the three zones, nothing is written but both refreshes still run.
            SetZonePowerButtonOnOff(ZoneType);
            SetZoneModeImage(ZoneType);
        }

        /// <summary>
        /// Chooses the power icon and ZonePowerStatus from the zone's on/off code. A lock variant
        /// of the icon is used when Merit_HighByte bit 0x08 prohibits the power control. For zones,
        /// a linked variant is used when both zones exist.
        /// </summary>
        public void SetZonePowerButtonOnOff(Constants.ESTIA_ZONE zone)
        {
            string onOffString = string.Empty;
            switch (zone)
            {
                case Constants.ESTIA_ZONE.ZONE_1:
                    onOffString = EstiaState.Zone1_OnOff;
                    break;
                case Constants.ESTIA_ZONE.ZONE_2:
                    onOffString = EstiaState.Zone2_OnOff;
                    break;
                case Constants.ESTIA_ZONE.DHW:
                    onOffString = EstiaState.DHW_OnOff;
                    break;
                default:
                    break;
            }
            // An empty code leaves the icon, the status and IsProhibitOnOff unchanged.
            if (!String.IsNullOrEmpty(onOffString))
            {
                if (zone == Constants.ESTIA_ZONE.DHW)
                {
                    int onOff;
                    // A code of "ff", an unparsable code or one matching neither pattern skips
                    // both assignments, so the lock step below works from the earlier
                    // ZonePowerStatus.
                    if (onOffString.ToLower() != "ff" && Int32.TryParse(onOffString, NumberStyles.HexNumber, CultureInfo.InvariantCulture, out onOff))
                    {
                        if ((onOff & 0x0C) == 0x0C)
                        {
                            PowerOnOffImg = "on_40_24";
                            ZonePowerStatus = Constants.ESTIA_ZONE_POWER_STATUS.ON;
                        }
                        else if ((onOff & 0x08) == 0x08)
                        {
                            PowerOnOffImg = "off_40_24";
                            ZonePowerStatus = Constants.ESTIA_ZONE_POWER_STATUS.OFF;
                        }
                    }
                    // IsProhibitOnOff is only ever set to true in this method, so a cleared
                    // prohibit bit leaves whatever value the flag already had.
                    int prohibit;
                    if (!String.IsNullOrEmpty(EstiaState.Merit_HighByte) && (EstiaState.Merit_HighByte.ToLower() != "ff")
                        && Int32.TryParse(EstiaState.Merit_HighByte, System.Globalization.NumberStyles.HexNumber, System.Globalization.CultureInfo.InvariantCulture, out prohibit)
                        && ((prohibit & 0x08) == 0x08))
                    {
                        IsProhibitOnOff = true;
                        if (this.ZonePowerStatus == Constants.ESTIA_ZONE_POWER_STATUS.ON)
                        {
                            PowerOnOffImg = "on_40_24_lock";
                        }
                        else
                        {
                            PowerOnOffImg = "off_40_24_lock";
                        }
                    }
                }
                else
                {
                    int onOff;
                    if (onOffString.ToLower() != "ff" && Int32.TryParse(onOffString, NumberStyles.HexNumber, CultureInfo.InvariantCulture, out onOff))
                    {
                        if ((onOff & 0x03) == 0x03)
                        {
                            // When both zones exist, the icon names which zone of the pair this
                            // row is. Any zone other than ZONE_1 gets the "link_2" name.
                            if (IsZone1And2Valid())
                            {
                                if (zone == Constants.ESTIA_ZONE.ZONE_1)
                                {
                                    PowerOnOffImg = "on_40_24_link_1";
                                }
                                else
                                {
                                    PowerOnOffImg = "on_40_24_link_2";
                                }
                            }
                            else
                            {
                                PowerOnOffImg = "on_40_24";
                            }
                            ZonePowerStatus = Constants.ESTIA_ZONE_POWER_STATUS.ON;
                        }
                        else if ((onOff & 0x02) == 0x02)
                        {
                            if (IsZone1And2Valid())
                            {
                                if (zone == Constants.ESTIA_ZONE.ZONE_1)
                                {
                                    PowerOnOffImg = "off_40_24_link_1";
                                }
                                else
                                {
                                    PowerOnOffImg = "off_40_24_link_2";
                                }
                            }
                            else
                            {
                                PowerOnOffImg = "off_40_24";
                            }
                            ZonePowerStatus = Constants.ESTIA_ZONE_POWER_STATUS.OFF;
                        }
                    }
                    // Same lock step as for DHW, keeping the linked naming when both zones exist.
                    int prohibit;
                    if (!String.IsNullOrEmpty(EstiaState.Merit_HighByte) && (EstiaState.Merit_HighByte.ToLower() != "ff")
                        && Int32.TryParse(EstiaState.Merit_HighByte, System.Globalization.NumberStyles.HexNumber, System.Globalization.CultureInfo.InvariantCulture, out prohibit)
                        && ((prohibit & 0x08) == 0x08))
                    {
                        IsProhibitOnOff = true;
                        if (this.ZonePowerStatus == Constants.ESTIA_ZONE_POWER_STATUS.ON)
                        {
                            if (IsZone1And2Valid())
                            {
                                if (zone == Constants.ESTIA_ZONE.ZONE_1)
                                {
                                    PowerOnOffImg = "on_40_24_link_1_lock";
                                }
                                else
                                {
                                    PowerOnOffImg = "on_40_24_link_2_lock";
                                }
                            }
                            else
                            {
                                PowerOnOffImg = "on_40_24_lock";
                            }
                        }
                        else
                        {
                            if (IsZone1And2Valid())
                            {
                                if (zone == Constants.ESTIA_ZONE.ZONE_1)
                                {
                                    PowerOnOffImg = "off_40_24_link_1_lock";
                                }
                                else
                                {
                                    PowerOnOffImg = "off_40_24_link_2_lock";
                                }
                            }
                            else
                            {
                                PowerOnOffImg = "off_40_24_lock";
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Chooses the mode icon. For DHW the on/off code decides it. For zones the mode bit
        /// decides cool or heat, and the zone's on state decides the on or off look. Last,
        /// IsProhibitMode is refreshed.
        /// </summary>
        public void SetZoneModeImage(Constants.ESTIA_ZONE zone)
        {
            string modeString = string.Empty;
            if (zone == Constants.ESTIA_ZONE.DHW)
            {
                int mode;
                if (!string.IsNullOrEmpty(EstiaState.DHW_OnOff) && EstiaState.DHW_OnOff.ToLower() != "ff" && Int32.TryParse(EstiaState.DHW_OnOff, System.Globalization.NumberStyles.HexNumber, System.Globalization.CultureInfo.InvariantCulture, out mode))
                {
                    // For example, "0C" gives the on icon and "08" the off icon. Any other value
                    // leaves ModeImg unchanged.
                    if ((mode & 0x0C) == 0x0C)
                    {
                        ModeImg = "hot_w_on_list_24_ESTIA";
                    }
                    else if ((mode & 0x08) == 0x08)
                    {
                        ModeImg = "hot_w_off_list_24_ESTIA";
                    }
                }
            }
            else
            {
                switch (zone)
                {
                    case Constants.ESTIA_ZONE.ZONE_1:
                        modeString = EstiaState.Zone1_Mode;
                        break;
                    case Constants.ESTIA_ZONE.ZONE_2:
                        modeString = EstiaState.Zone2_Mode;
                        break;
                    default:
                        break;
                }
                int mode;
                // An empty code, "ff" or an unparsable mode leaves ModeImg unchanged.
                if (!string.IsNullOrEmpty(modeString) && modeString.ToLower() != "ff" && Int32.TryParse(modeString, System.Globalization.NumberStyles.HexNumber, System.Globalization.CultureInfo.InvariantCulture, out mode))
                {

                    // The cooling bit is tested first, so a mode code of "03" shows the cooling
                    // icon.
                    if ((mode & 0x01) == 0x01)
                    {
                        if (IsZoneStatusOn(zone))
                        {
                            ModeImg = "cool_on_list_24_ESTIA";
                        }
                        else
                        {
                            ModeImg = "cool_off_list_24_ESTIA";
                        }
                    }
                    else if ((mode & 0x02) == 0x02)
                    {
                        if (IsZoneStatusOn(zone))
                        {
                            ModeImg = "heat_on_list_24_ESTIA";
                        }
                        else
                        {
                            ModeImg = "heat_off_list_24_ESTIA";
                        }
                    }
                }
            }
            // Refreshed on every call, even when the icon itself was not changed.
            IsProhibitMode = IsZoneModeProhibit();
        }

        /// <summary>
        /// Sets the temperature label using the default arguments, which means the MeritFeature
        /// "--" overrides apply and "ff" falls back to the latest recorded value. It then refreshes
        /// IsProhibitSetTemp from Merit_HighByte bit 0x20.
        /// </summary>
        public void SetZoneDisplayTemp(Constants.ESTIA_ZONE zone, string prefixWhenAuto = "")
        {
            if (zone == Constants.ESTIA_ZONE.DHW)
            {
                SetRoomTempLable = GetDHWSetTemp();
            }
            else
            {
                SetRoomTempLable = GetZone1_2SetTemp(zone, prefixWhenAuto);
            }
            IsProhibitSetTemp = IsZoneSetTempProhibit();
        }

        /// <summary>
        /// Stores a raw hex set temperature as the latest value for the zone's current control type
        /// and mode, so that GetLatestRecordedZone1_2SetTemp or GetLatestRecordedDHW_SetTemp can
        /// restore it later.
        /// </summary>
        private void UpdateZoneModeLatestSetTemp(Constants.ESTIA_ZONE zone, String hexString)
        {
            switch (zone)
            {
                case Constants.ESTIA_ZONE.ZONE_1:
                        // Only heating has its own slot. Every other mode, including no mode, is
                        // stored in the cooling slot.
                        if (IsRoomTemp())
                        {
                            if (IsZone1_2ModeHeating(Constants.ESTIA_ZONE.ZONE_1))
                            {
                                EstiaState.Zone1_2_RT_Heat_Latest_SetTemp = hexString;
                            }
                            else
                            {
                                EstiaState.Zone1_2_RT_Cool_Latest_SetTemp = hexString;
                            }
                        }
                        else
                        {
                            if (IsZone1_2ModeHeating(Constants.ESTIA_ZONE.ZONE_1))
                            {
                                EstiaState.Zone1_WT_Heat_Latest_SetTemp = hexString;
                            }
                            else
                            {
                                EstiaState.Zone1_2_WT_Cool_Latest_SetTemp = hexString;
                            }
                        }
                    break;
                case Constants.ESTIA_ZONE.ZONE_2:
                        if (IsRoomTemp())
                        {
                            if (IsZone1_2ModeHeating(Constants.ESTIA_ZONE.ZONE_2))
                            {
                                EstiaState.Zone1_2_RT_Heat_Latest_SetTemp = hexString;
                            }
                            else
                            {
                                EstiaState.Zone1_2_RT_Cool_Latest_SetTemp = hexString;
                            }
                        }
                        else
                        {
                            if (IsZone1_2ModeHeating(Constants.ESTIA_ZONE.ZONE_2))
                            {
                                EstiaState.Zone2_WT_Heat_Latest_SetTemp = hexString;
                            }
                            else
                            {
                                EstiaState.Zone1_2_WT_Cool_Latest_SetTemp = hexString;
                            }
                        }
                    break;
                case Constants.ESTIA_ZONE.DHW:
                        EstiaState.DHW_Latest_SetTemp = hexString;
                    break;
                default:
                    break;
            }
        }

        /// <summary>
        /// Takes a whole-degree decimal string, converts it to a raw hex code and stores it for a
        /// zone that exists. It writes the auto field when auto is on and the normal field
        /// otherwise, then records it as the latest value for the current mode.
        /// </summary>
        public void UpdateZoneSetTemp(Constants.ESTIA_ZONE zone, string intString)
        {
            Int32 hexInt;
            // Parsing is decimal, not hex. A string such as "22.5" fails and nothing is stored.
            if (Int32.TryParse(intString, NumberStyles.Integer, CultureInfo.InvariantCulture, out hexInt))
            {
                // For example, "22" gives 22 * 2 + 32 = 76, which is stored as "4C".
                string hexString = (ReverseTempValueConversionToInt(hexInt)).ToString("X2");
                switch (zone)
                {
                    case Constants.ESTIA_ZONE.ZONE_1:
                        if (IsZone1Valid)
                        {
                            // Uses IsZone1AutoOn alone, without MeritFeature's auto bit, to choose
                            // the auto field.
                            if (IsZone1AutoOn())
                            {
                                EstiaState.Zone1_SetTempAuto = hexString;
                            }
                            else
                            {
                                EstiaState.Zone1_SetTemp = hexString;
                            }
                            UpdateZoneModeLatestSetTemp(Constants.ESTIA_ZONE.ZONE_1, hexString);
                        }
                        break;
                    case Constants.ESTIA_ZONE.ZONE_2:
                        if (IsZone2Valid)
                        {
                            if (IsZone2AutoOn())
                            {
                                EstiaState.Zone2_SetTempAuto = hexString;
                            }
                            else
                            {
                                EstiaState.Zone2_SetTemp = hexString;
                            }
                            UpdateZoneModeLatestSetTemp(Constants.ESTIA_ZONE.ZONE_2, hexString);
                        }
                        break;
                    case Constants.ESTIA_ZONE.DHW:
                        if (IsDHWValid)
                        {
                            EstiaState.DHW_SetTemp = hexString;
                            UpdateZoneModeLatestSetTemp(Constants.ESTIA_ZONE.DHW, hexString);
                        }
                        break;
                    default:
                        break;
                }
            }
        }

        /// <summary>
        /// In water-heating mode, keeps a zone 2 temperature, given as whole degrees, from
        /// exceeding zone 1's set temperature. It returns the capped value as a decimal string, or
        /// the input unchanged in any other case.
        /// </summary>
        public string LimitZone2SetTempWhenWaterHeatMode(string intString)
        {
            string retValue = intString;
            Int32 hexInt;
            if (Int32.TryParse(intString, NumberStyles.Integer, CultureInfo.InvariantCulture, out hexInt))
            {
                if (!IsRoomTemp() && IsZone1_2ModeHeating(Constants.ESTIA_ZONE.ZONE_2))
                {
                    // The range is in whole degrees, so it is compared directly with the decimal
                    // input.
                    int min = TempStringValueConversionToInt(Zone1_wt_heat_min);
                    int max = TempStringValueConversionToInt(Zone1_wt_heat_max);
                    // When zone 1 has no set temperature (exactly lowercase "ff"), it is first
                    // filled with the input clamped to zone 1's water-heat range. That changes
                    // EstiaState as a side effect.
                    if (EstiaState.Zone1_SetTemp == "ff")
                    {
                        if (hexInt > max)
                        {
                            EstiaState.Zone1_SetTemp = Zone1_wt_heat_max;
                        }
                        else if (hexInt < min)
                        {
                            EstiaState.Zone1_SetTemp = Zone1_wt_heat_min;
                        }
                        else
                        {
                            // Written as lowercase hex ("x2"), unlike the uppercase "X2" in
                            // UpdateZoneSetTemp; both parse the same way.
                            EstiaState.Zone1_SetTemp = ReverseTempValueConversionToInt(hexInt).ToString("x2");
                        }
                    }
                    // For example, a zone 1 code of "5C" is 30. A requested 35 returns "30", while
                    // a requested 25 returns "25".
                    int otherValue = TempStringValueConversionToInt(EstiaState.Zone1_SetTemp);
                    if (hexInt > otherValue)
                    {
                        retValue = otherValue.ToString();
                    }
                }
            }
            return retValue;
        }

        /// <summary>
        /// In water-heating mode, handles a zone 1 temperature, given as whole degrees, against
        /// zone 2. LimitedValue is the input raised to zone 2's minimum. SyncedValue is set to that
        /// value when it lies below zone 2's set temperature, and the flag then reports it.
        /// </summary>
        public (string LimitedValue, string SyncedValue, bool HasToUpdateZone2IfRoomTemp) LimitZone1SetTempWhenWaterHeatMode(string intString)
        {
            string retValueZoneTemp = intString;
            string retValueZone1LatestRecordTemp = intString;
            bool limited = false;
            Int32 hexInt;
            if (Int32.TryParse(intString, NumberStyles.Integer, CultureInfo.InvariantCulture, out hexInt))
            {
                if (!IsRoomTemp() && IsZone1_2ModeHeating(Constants.ESTIA_ZONE.ZONE_1))
                {
                    // Zone 2's water-heat range is used here, in whole degrees, both to fill an
                    // unset zone 2 value and to set the floor for zone 1.
                    int min = TempStringValueConversionToInt(Zone2_wt_heat_min);
                    int max = TempStringValueConversionToInt(Zone2_wt_heat_max);
                    // As in LimitZone2SetTempWhenWaterHeatMode, only an exact lowercase "ff"
                    // counts as unset and is filled from the clamped input.
                    if (EstiaState.Zone2_SetTemp == "ff")
                    {
                        if (hexInt > max)
                        {
                            EstiaState.Zone2_SetTemp = Zone2_wt_heat_max;
                        }
                        else if (hexInt < min)
                        {
                            EstiaState.Zone2_SetTemp = Zone2_wt_heat_min;
                        }
                        else
                        {
                            EstiaState.Zone2_SetTemp = ReverseTempValueConversionToInt(hexInt).ToString("x2");
                        }
                    }
                    int zone2Temp = TempStringValueConversionToInt(EstiaState.Zone2_SetTemp);
                    // For example, with a zone 2 minimum of 20, an input of 15 becomes 20, and
                    // LimitedValue is "20".
                    if (hexInt < min)
                    {
                        hexInt = min;
                        retValueZoneTemp = hexInt.ToString();
                    }
                    // For example, with zone 2 at "64" (100, which is 34 degrees), an input of 30
                    // sets SyncedValue to "30" and the flag to true. An input of 40 leaves the
                    // flag false.
                    if (hexInt < zone2Temp)
                    {
                        retValueZone1LatestRecordTemp = hexInt.ToString();
                        limited = true;
                    }
                }
            }
            return (retValueZoneTemp, retValueZone1LatestRecordTemp, limited);
        }

        /// <summary>
        /// DHW reports DHW_ON or DHW_OFF from its on/off code. Zones take their mode from the mode
        /// code.
        /// </summary>
        public Constants.ESTIA_ZONE_MODE GetZoneMode(Constants.ESTIA_ZONE zone)
        {
            Constants.ESTIA_ZONE_MODE mode = Constants.ESTIA_ZONE_MODE.NONE;
            if (zone == Constants.ESTIA_ZONE.DHW)
            {
                if (IsDHWStatusOn())
                {
                    mode = Constants.ESTIA_ZONE_MODE.DHW_ON;
                }
                else
                {
                    mode = Constants.ESTIA_ZONE_MODE.DHW_OFF;
                }
            }
            else
            {
                mode = GetZone1_2Mode(zone);
            }
            return mode;
        }

        /// <summary>
        /// Tests only bit 0x02 of the zone's mode code. So "0A" and "03" count as heating here,
        /// while GetZone1_2Mode reports 0x0A as its own value and 0x03 as cooling.
        /// </summary>
        public bool IsZone1_2ModeHeating(Constants.ESTIA_ZONE zone)
        {
            bool ret = false;
            String modeString;
            switch (zone)
            {
                case Constants.ESTIA_ZONE.ZONE_1:
                    modeString = EstiaState.Zone1_Mode;
                    break;
                case Constants.ESTIA_ZONE.ZONE_2:
                    modeString = EstiaState.Zone2_Mode;
                    break;
                // Any other zone returns false before a mode code is read.
                default:
                    return ret;
            }
            int currentMode;
            // ToLower runs before any null check, so the zone's mode code must not be null.
            if (modeString.ToLower() != "ff" && Int32.TryParse(modeString, System.Globalization.NumberStyles.HexNumber, System.Globalization.CultureInfo.InvariantCulture, out currentMode))
            {
                if ((currentMode & 0x02) == 0x02)
                {
                    ret = true;
                }
            }
            return ret;
        }

        /// <summary>
        /// Maps a zone's mode code to ESTIA_ZONE_MODE. Codes 0x00, 0x09 and 0x0A are cast to the
        /// enum value with that number. Other codes are decided by bits, with cooling checked
        /// first.
        /// </summary>
        private Constants.ESTIA_ZONE_MODE GetZone1_2Mode(Constants.ESTIA_ZONE zone)
        {
            string modeString = string.Empty;
            Constants.ESTIA_ZONE_MODE mode = Constants.ESTIA_ZONE_MODE.NONE;
            switch (zone)
            {
                case Constants.ESTIA_ZONE.ZONE_1:
                    modeString = EstiaState.Zone1_Mode;
                    break;
                case Constants.ESTIA_ZONE.ZONE_2:
                    modeString = EstiaState.Zone2_Mode;
                    break;
                default:
                    break;
            }
            int currectMode;
            if (modeString.ToLower() != "ff" && Int32.TryParse(modeString, System.Globalization.NumberStyles.HexNumber, System.Globalization.CultureInfo.InvariantCulture, out currectMode))
            {
                // For example, 0x05 gives COOLING, 0x06 gives HEATING, 0x04 keeps NONE, and "ff"
                // or an empty code also keeps NONE.
                switch (currectMode)
                {
                    case 0x00:
                    case 0x09:
                    case 0x0A:
                        mode = (Constants.ESTIA_ZONE_MODE)currectMode;
                        break;
                    default:
                        if ((currectMode & 0x01) == 0x01)
                        {
                            mode = Constants.ESTIA_ZONE_MODE.COOLING;
                        }
                        else if ((currectMode & 0x02) == 0x02)
                        {
                            mode = Constants.ESTIA_ZONE_MODE.HEATING;
                        }
                        break;
                }
            }
            return mode;
        }

        /// <summary>
        /// Parses a raw hex temperature code and converts it to whole degrees. For example, "5C"
        /// gives 30.
        /// </summary>
        public int TempStringValueConversionToInt(string input)
        {
            int hexInt;
            if (Int32.TryParse(input, NumberStyles.HexNumber, CultureInfo.InvariantCulture, out hexInt))
            {
                return SensorTempValueConversionToInt(hexInt);
            }
            else
            {
                // The failure value 255 is the same one used for codes out of range. Range checks
                // therefore treat an unparsable code as 255 degrees.
                return 255;
            }
        }

        /*EstiaState.Zone1_SetTemp value conversion to display on 0-70 C*/
        public string SensorTempValueConversion(int value)
        {
            // 255 marks no reading and is shown as "-". For example, "ff" parses to 255, which is
            // above 0xFD, stays 255 and becomes "-".
            int convertedValue = SensorTempValueConversionToInt(value);
            if (convertedValue == 255)
            {
                return "-";
            }
            else
            {
                // "N0" formats with no decimals in the current culture, so 22 becomes "22".
                return convertedValue.ToString("N0");
            }
        }

        /*EstiaState.Zone1_SetTemp value conversion to display on 0-70 C Int Type*/
        public int SensorTempValueConversionToInt(int value)
        {
            // Codes 0 to 0xFD map by (code - 32) / 2, using integer division that truncates. For
            // example, 76 gives 22, 77 also gives 22, and 0 gives -16. Anything else gives 255.
            if ((value >= 0) && (value <= 0xFD))
            {
                return (value - 32) / 2;
            }
            return 255;
        }

        // 0-70 C  converstion to HEX
        public int ReverseTempValueConversionToInt(int value)
        {
            // The inverse of SensorTempValueConversionToInt for whole degrees. For example, 22
            // gives 76 ("4C") and 70 gives 172 ("AC").
            return (System.Int32)((value << 1) + 32);
        }

        /// <summary>
        /// Puts the indoor or water label in front of the RoomWater_temp reading, choosing the
        /// label with IsRoomTemp. The reading is converted by
        /// EstiaServiceManager.SensorValueConversion.
        /// </summary>
        internal string GetIndoorOrWaterTemp()
        {
            string label = string.Empty;
            string tempString = string.Empty;

            if (IsRoomTemp())
            {
                label = Resx.AppResources.IndoorTemp;
            }
            else
            {
                label = Resx.AppResources.WaterTemp;
            }

            Int32 hexInt;
            // When RoomWater_temp does not parse as hex, the result is the label followed by a
            // single space.
            if (Int32.TryParse(EstiaState.RoomWater_temp, System.Globalization.NumberStyles.HexNumber, System.Globalization.CultureInfo.InvariantCulture, out hexInt))
            {
                tempString = Services.EstiaServices.EstiaServiceManager.Instance.SensorValueConversion(hexInt);
            }
            return label + " " + tempString;
        }

        /// <summary>
        /// Puts the sensor label in front of THO_Temp, converted through
        /// EstiaServiceManager.SensorValueConversion. An unparsable value leaves only the label and
        /// a space.
        /// </summary>
        internal string GetTHOSensorTemp()
        {
            string tempString = string.Empty;

            Int32 hexInt;
            if (Int32.TryParse(EstiaState.THO_Temp, System.Globalization.NumberStyles.HexNumber, System.Globalization.CultureInfo.InvariantCulture, out hexInt))
            {
                tempString = Services.EstiaServices.EstiaServiceManager.Instance.SensorValueConversion(hexInt);
            }
            return Resx.AppResources.EstiaSensorTemp + " " + tempString;
        }

        /// <summary>
        /// Joins every EstiaState property value, in the order GetProperties returns them, into one
        /// hex string stored in ACStateData.
        /// </summary>
        internal void UpdateACStateHexString()
        {
            string data = string.Empty;
            var estiaPorperties = typeof(EstiaStateAttributes).GetProperties();
            foreach (var pro in estiaPorperties)
            {
                // The cast requires every public property of EstiaStateAttributes to be a string.
                // A property of any other type would throw InvalidCastException here.
                var hexString = (string)pro.GetValue(EstiaState);
                // Null or empty fields are written as "ff", which keeps a two-character slot for
                // each of them.
                if (String.IsNullOrEmpty(hexString)) hexString = "ff";
                data += hexString;
            }
            ACStateData = data;
        }
    }
}
