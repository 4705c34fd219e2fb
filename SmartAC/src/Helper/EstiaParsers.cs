/*
 * Converts between a 24-character hex record of one Estia schedule slot and a
 * ParsedEstiaProgramSetting. EstiaProgramsParser.GetParsedProgram cuts the record into twelve
 * two-character fields and reads the time. It decodes the on/off and mode fields as bit flags
 * through GetZoneStatusOnOff and GetZone1_2Mode, and keeps temperatures and the merit field as raw
 * hex strings, which TempValueConversion can later turn into Celsius text.
 * EstiaReverseParseProgramData rebuilds the record from a setting, writing "ff" for every value
 * that is zero or empty, the same marker the parser skips.
 */
using System;
using System.Globalization;
using System.Linq;
using SmartAC.common;
using SmartAC.Models.SchedulerModels;
using static SmartAC.common.Constants;

namespace SmartAC.Helper
{
    public class EstiaProgramsParser
    {
        public EstiaProgramsParser()
        {
        }

        /// <summary>
        /// Returns null for a null, empty or wrongly sized record, and also when any step throws,
        /// after passing the exception to Utility.HandleExceptionWithoutAlert. A field equal to
        /// "ff" leaves the matching property at its default. The comparison is ordinal and
        /// case-sensitive, so "FF" is not skipped and is decoded or stored like any other value.
        /// </summary>
        public ParsedEstiaProgramSetting GetParsedProgram(string programData)
        {
            if (string.IsNullOrEmpty(programData) || programData?.Length != 24)
            {
                return null;
            }

            var timer = new ParsedEstiaProgramSetting();
            try
            {
                //timer hour, minute
                var hour = programData.Substring(0, 2);
                var minute = programData.Substring(2, 2);

                //byte5 -DHW on off
                var e5DHWOnOff = programData.Substring(4, 2);

                //byte6 - DHW setpoint
                var e6DHWSetTemp = programData.Substring(6, 2);

                //byte7 - ZONE 1_2 on off
                var e7Zone1_2_OnOff = programData.Substring(8, 2);

                //byte8 - ZONE 1_2 Operation Mode
                var e8Zone1_2_Mode = programData.Substring(10, 2);

                //byte9 - ZONE 1 heating water TEMP SETPOINT
                var e9HeatWaterTemp = programData.Substring(12, 2);

                //byte10 - ZONE 2 heating water TEMP SETPOINT
                var e10HeatWaterTemp = programData.Substring(14, 2);

                //byte11 - ZONE 1, 2 cooling water TEMP  SETPOINT
                var e11CoolWaterTemp = programData.Substring(16, 2);

                //byte12 - ZONE 1, 2 heating room TEMP  SETPOINT
                var e12HeatRoomTemp = programData.Substring(18, 2);

                //byte13 - ZONE 1, 2 cooling Room TEMP  SETPOINT
                var e13CoolRoomTemp = programData.Substring(20, 2);

                //byte14, merit feature (frost protection is part of merit feature control code)
                var e14MeritFeature = programData.Substring(22, 2);

                // Only digit-ness is checked, not range, so "25" or "99" passes. A non-digit hour
                // falls back to "00" and a non-digit minute to "01".
                if (!hour.All(char.IsDigit))
                {
                    hour = "00";
                }

                if (!minute.All(char.IsDigit))
                {
                    minute = "01";
                }

                // SlotTime keeps the hour.minute text, for example "06.30". The drawing code
                // parses this as the number 6.3 and reads it back as 6 h 30 min.
                timer.SlotTime = hour + "." + minute;

                if (!e5DHWOnOff.Equals("ff"))
                {
                    // DHWOnOff is set only when the flag test finds DHW_ON or DHW_OFF; a byte
                    // matching neither leaves the property untouched. Zone1_2_OnOff below, by
                    // contrast, takes NONE.
                    var zoneStatus = GetZoneStatusOnOff(ESTIA_ZONE.DHW, e5DHWOnOff);
                    if (zoneStatus != ESTIA_ZONE_STATUS.NONE)
                    {
                        timer.DHWOnOff = zoneStatus;
                    }
                }

                if (!e6DHWSetTemp.Equals("ff"))
                {
                    // Temperature setpoints are stored as their two hex characters, and
                    // TempValueConversion turns them into display text.
                    timer.DHWSetTemp = e6DHWSetTemp;
                }

                if (!e7Zone1_2_OnOff.Equals("ff"))
                {
                    timer.Zone1_2_OnOff = GetZoneStatusOnOff(ESTIA_ZONE.ZONE_1, e7Zone1_2_OnOff);
                }

                if (!e8Zone1_2_Mode.Equals("ff"))
                {
                    timer.Zone1_2_Mode = GetZone1_2Mode(e8Zone1_2_Mode);
                }

                if (!e9HeatWaterTemp.Equals("ff"))
                {
                    timer.Zone1HeatWaterTemp = e9HeatWaterTemp;
                }

                if (!e10HeatWaterTemp.Equals("ff"))
                {
                    timer.Zone2HeatWaterTemp = e10HeatWaterTemp;
                }

                if (!e11CoolWaterTemp.Equals("ff"))
                {
                    timer.Zone1_2_CoolWaterTemp = e11CoolWaterTemp;
                }

                if (!e12HeatRoomTemp.Equals("ff"))
                {
                    timer.Zone1_2_HeatRoomTemp = e12HeatRoomTemp;
                }

                if (!e13CoolRoomTemp.Equals("ff"))
                {
                    timer.Zone1_2_CoolRoomTemp = e13CoolRoomTemp;
                }

                if (!e14MeritFeature.Equals("ff"))
                {
                    timer.MeritFeature = e14MeritFeature;
                }
            }
            catch (Exception exception)
            {
                Helper.Utility.HandleExceptionWithoutAlert(exception);
                return null;
            }

            return timer;
        }

        /// <summary>
        /// Parses value as hex and converts 0 to 254 to Celsius as (n - 32) / 2 with integer
        /// division, which truncates toward zero. Example: "4a" is 74 and (74 - 32) / 2 = 21,
        /// giving "21°C"; "2b" is 43 and gives "5°C"; "10" is 16 and gives "-8°C". Non-hex text, or
        /// "ff" (255), returns an empty string.
        /// </summary>
        public string TempValueConversion(string value)
        {
            string hexaConvertedTempValue = string.Empty;

            int decimalValue;
            if (int.TryParse(value, NumberStyles.HexNumber, CultureInfo.InvariantCulture, out decimalValue))
            {
                if (decimalValue >= 0 && decimalValue <= 254)
                {
                    hexaConvertedTempValue = ((decimalValue - 32) / 2).ToString("N0") + "°C";
                }
            }

            return hexaConvertedTempValue;
        }

        /// <summary>
        /// Picks the on and off flag values for the zone: zones 1 and 2 share ON and OFF, while DHW
        /// uses DHW_ON and DHW_OFF. It then tests the parsed hex byte. If all bits of the on value
        /// are set the result is on; otherwise, if all bits of the off value are set, it is off;
        /// otherwise it is NONE. A null, empty or non-hex status also returns NONE.
        /// </summary>
        private ESTIA_ZONE_STATUS GetZoneStatusOnOff(ESTIA_ZONE zone, string status)
        {
            var estiaZoneStatus = ESTIA_ZONE_STATUS.NONE;
            var estiaZoneOn = ESTIA_ZONE_STATUS.NONE;
            var estiaZoneOff = ESTIA_ZONE_STATUS.NONE;
            if (!string.IsNullOrEmpty(status))
            {
                switch (zone)
                {
                    case ESTIA_ZONE.ZONE_1:
                        estiaZoneOn = ESTIA_ZONE_STATUS.ON;
                        estiaZoneOff = ESTIA_ZONE_STATUS.OFF;
                        break;
                    case ESTIA_ZONE.ZONE_2:
                        estiaZoneOn = ESTIA_ZONE_STATUS.ON;
                        estiaZoneOff = ESTIA_ZONE_STATUS.OFF;
                        break;
                    case ESTIA_ZONE.DHW:
                        estiaZoneOn = ESTIA_ZONE_STATUS.DHW_ON;
                        estiaZoneOff = ESTIA_ZONE_STATUS.DHW_OFF;
                        break;
                }

                int decOpt;
                if (int.TryParse(status, NumberStyles.HexNumber, CultureInfo.InvariantCulture, out decOpt))
                {
                    if ((decOpt & (int)estiaZoneOn) == (int)estiaZoneOn)
                    {
                        estiaZoneStatus = estiaZoneOn;
                    }
                    else if ((decOpt & (int)estiaZoneOff) == (int)estiaZoneOff)
                    {
                        estiaZoneStatus = estiaZoneOff;
                    }
                }
            }

            return estiaZoneStatus;
        }

        /// <summary>
        /// Builds a combined flag value. HOTWATER is kept if its bits are present, then COOLING or
        /// HEATING is OR-ed in, with COOLING chosen when both bits are set. Non-hex input returns
        /// NONE.
        /// </summary>
        private ESTIA_ZONE_MODE GetZone1_2Mode(string zoneModeCondition)
        {
            var zoneMode = ESTIA_ZONE_MODE.NONE;

            int decOpt;
            if (int.TryParse(zoneModeCondition, NumberStyles.HexNumber, CultureInfo.InvariantCulture, out decOpt))
            {
                if ((decOpt & (int)ESTIA_ZONE_MODE.HOTWATER) == (int)ESTIA_ZONE_MODE.HOTWATER)
                {
                    zoneMode = ESTIA_ZONE_MODE.HOTWATER;
                }

                if ((decOpt & (int)ESTIA_ZONE_MODE.COOLING) == (int)ESTIA_ZONE_MODE.COOLING)
                {
                    zoneMode |= ESTIA_ZONE_MODE.COOLING;
                }
                else if ((decOpt & (int)ESTIA_ZONE_MODE.HEATING) == (int)ESTIA_ZONE_MODE.HEATING)
                {
                    zoneMode |= ESTIA_ZONE_MODE.HEATING;
                }
            }

            return zoneMode;
        }

    }

    public class EstiaReverseParseProgramData
    {
        public EstiaReverseParseProgramData()
        {
        }

        /// <summary>
        /// Returns an empty string for a null setting, for one whose CheckBoxIcon contains
        /// "uncheck", and when any step throws, after reporting the exception. Flag fields become
        /// two lowercase hex digits, which match the lowercase "ff" the parser tests for, and a
        /// zero flag becomes "ff". Temperature strings are copied as stored.
        /// </summary>
        public string GetConvertedProgramToStringData(ParsedEstiaProgramSetting data)
        {
            if (data == null || data.CheckBoxIcon.Contains("uncheck"))
            {
                return string.Empty;
            }

            try
            {
                var hourMin = data?.SlotTime?.Split('.');
                string hour = hourMin?[0].PadLeft(2, '0');
                // A SlotTime without minutes gets "00"; hour and minute are padded to two digits,
                // so the record keeps its 24 characters.
                string minute = hourMin.Length == 2 ? hourMin[1].PadLeft(2, '0') : "00";
                string e5DHWOnOff = (int)data.DHWOnOff == 0 ? "ff" : ((int)data.DHWOnOff).ToString("x2");
                string e6DHWSetTemp = string.IsNullOrEmpty(data.DHWSetTemp) ? "ff" : data.DHWSetTemp;
                string e7Zone1_2_OnOff = (int)data.Zone1_2_OnOff == 0 ? "ff" : ((int)data.Zone1_2_OnOff).ToString("x2");
                // A mode of OFF or OFFLINE is also written as "ff", so the parser reads it back as
                // an unset mode.
                string e8Zone1_2_Mode = ((int)data.Zone1_2_Mode == 0 || data.Zone1_2_Mode == ESTIA_ZONE_MODE.OFF || data.Zone1_2_Mode == ESTIA_ZONE_MODE.OFFLINE)
                                        ? "ff" : ((int)data.Zone1_2_Mode).ToString("x2");
                string e9HeatWaterTemp = string.IsNullOrEmpty(data.Zone1HeatWaterTemp) ? "ff" : data.Zone1HeatWaterTemp;
                string e10HeatWaterTemp = string.IsNullOrEmpty(data.Zone2HeatWaterTemp) ? "ff" : data.Zone2HeatWaterTemp;
                string e11CoolWaterTemp = string.IsNullOrEmpty(data.Zone1_2_CoolWaterTemp) ? "ff" : data.Zone1_2_CoolWaterTemp;
                string e12HeatRoomTemp = string.IsNullOrEmpty(data.Zone1_2_HeatRoomTemp) ? "ff" : data.Zone1_2_HeatRoomTemp;
                string e13CoolRoomTemp = string.IsNullOrEmpty(data.Zone1_2_CoolRoomTemp) ? "ff" : data.Zone1_2_CoolRoomTemp;
                // The merit field is always written as "ff", so a value read by GetParsedProgram
                // is not carried into the rebuilt record.
                string e14MeritFeature = "ff";

                // The twelve parts are joined with no separator, in the same order the parser
                // reads them.
                return hour + minute + e5DHWOnOff + e6DHWSetTemp + e7Zone1_2_OnOff + e8Zone1_2_Mode
                        + e9HeatWaterTemp + e10HeatWaterTemp + e11CoolWaterTemp + e12HeatRoomTemp + e13CoolRoomTemp + e14MeritFeature;
            }
            catch (Exception ex)
            {
                Helper.Utility.HandleExceptionWithoutAlert(ex);
                return string.Empty;
            }
        }

    }
}
