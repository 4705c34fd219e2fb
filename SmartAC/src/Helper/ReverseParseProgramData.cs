/*
 * Encodes a ParsedProgramSetting back into the 16-character slot string that ProgramsParser reads.
 * The fields keep the same order, two characters each: hour, minute, status, mode, temperature,
 * fan, merit and swing. Each field has its own encoder, and values with no mapping become "ff".
 * The merit code is computed before the temperature because an 8°C merit adds 16 to the
 * temperature byte.
 */
using System;
using System.Linq;
using SmartAC.Models.SchedulerModels;
using SmartAC.Resx;

namespace SmartAC.Helper
{
    public class ReverseParseProgramData
    {
        public ReverseParseProgramData()
        {
        }
        /// <summary>
        /// Null data, an unchecked slot, or any exception (which is logged) yields an empty string.
        /// Example: slot "8.5", on, cool, "22°C", auto fan, hi-power icon and swing 41 give "0805"
        /// "30" "42" "16" "41" "01" "41".
        /// </summary>
        public string GetConvertedProgramToStringData(ParsedProgramSetting data)
        {
            if (data == null || data.CheckBoxIcon.Contains(Global._isUnchecked))
            {
                return string.Empty;
            }
            try
            {
                var splittedSlot = data?.SlotTime?.Split(new[] { '.' });
                var convertedSlotHour = splittedSlot?[0].PadLeft(2, '0');
                // A slot time without a dot gets "00" as minutes; both parts are padded to two digits.
                var convertedSlotMinutes = splittedSlot.Length == 2 ? splittedSlot[1].PadLeft(2, '0') : "00";

                var convertedStatus = GetProgramStatus(data.Status);
                // An off slot writes only time and status, then five "ff" fields: 2 + 2 + 2 + 10
                // characters keeps the length at 16.
                if (convertedStatus == Convert.ToString(31))
                {
                    return convertedSlotHour + convertedSlotMinutes + convertedStatus + "ffffffffff";
                }
                var convertedMode = GetModeValue(data.Mode);
                var convertedMeritData = GetMeritData(data.MeritFeatureSelected);
                // The merit code is held as an object, so ToString yields the string that
                // GetTemperature checks against "04".
                var convertedTemp = GetTemperature(data.Temperature, convertedMeritData.ToString());
                var convertedFanSpeed = GetFanSpeedData(data.FanMode);
                var convertedSwingMode = GetAirSwingData(data.SwingMode);

                return convertedSlotHour + convertedSlotMinutes + convertedStatus + convertedMode + convertedTemp + convertedFanSpeed + convertedMeritData + convertedSwingMode;
            }
            catch (Exception ex)
            {
                Utility.HandleExceptionWithoutAlert(ex);
                return string.Empty;
            }
        }

        #region Private Methods

        /// <summary>
        /// Any status other than On is written as "31".
        /// </summary>
        private string GetProgramStatus(AcStatus status)
        {
            var convertedStatus = "ff";
            if (status == AcStatus.On)
            {
                convertedStatus = Convert.ToString(30);
            }
            else
            {
                convertedStatus = Convert.ToString(31);
            }
            return convertedStatus;
        }

        /// <summary>
        /// These codes stay within the 41 to 45 range ProgramsParser accepts. Any other mode gives
        /// "ff".
        /// </summary>
        private string GetModeValue(AcMode mode)
        {
            if (mode == AcMode.Auto)
            {
                return Convert.ToString(41);
            }
            else if (mode == AcMode.Cool)
            {
                return Convert.ToString(42);
            }
            else if (mode == AcMode.Dry)
            {
                return Convert.ToString(44);
            }
            else if (mode == AcMode.Heat)
            {
                return Convert.ToString(43);
            }
            else if (mode == AcMode.Fan)
            {
                return Convert.ToString(45);
            }
            return "ff";
        }

        /// <summary>
        /// Empty, "0", text containing "00", or a parse failure counts as unset and gives "ff".
        /// Merit "04" adds 16 before hex formatting: "8°C" becomes 24 and is written "18". Without
        /// it, 8 is written "08" because a single hex digit gets a leading zero.
        /// </summary>
        private string GetTemperature(string temperature, string selectedMerit)
        {
            try
            {
                if (string.IsNullOrEmpty(temperature) || temperature.Contains("00") || temperature == "0")
                {
                    return "ff";
                }
                int convertedTemp = 0;
                if (temperature.Contains("°"))
                {
                    convertedTemp = Convert.ToInt32(temperature.Split(new[] { '°' })[0]);
                }
                else
                {
                    var tempString = temperature?.Length > 2 ? temperature?.Substring(0, 2) : temperature;
                    convertedTemp = Convert.ToInt32(tempString);
                }

                if (selectedMerit.Equals("04"))
                {
                    convertedTemp = convertedTemp + 16;
                }
                var convertedTempValue = convertedTemp.ToString("X");
                if (convertedTempValue?.Length != 2)
                {
                    return "0" + convertedTempValue;
                }
                return convertedTempValue;
            }
            catch (Exception ex)
            {
                Utility.HandleExceptionWithoutAlert(ex);
                return "ff";
            }
        }

        private string GetFanSpeedData(AcFanMode fanMode)
        {
            if (fanMode == AcFanMode.Auto)
            {
                return Convert.ToString(41);
            }
            else if (fanMode == AcFanMode.Quite)
            {
                return Convert.ToString(31);
            }
            else if (fanMode == AcFanMode.FanSpeed1)
            {
                return Convert.ToString(32);
            }
            else if (fanMode == AcFanMode.FanSpeed2)
            {
                return Convert.ToString(33);
            }
            else if (fanMode == AcFanMode.FanSpeed3)
            {
                return Convert.ToString(34);
            }
            else if (fanMode == AcFanMode.FanSpeed4)
            {
                return Convert.ToString(35);
            }
            else if (fanMode == AcFanMode.FanSpeed5)
            {
                return Convert.ToString(36);
            }
            return "ff";
        }

        /// <summary>
        /// The tokens are tested in a fixed order and the first match wins. Silent 1 becomes "0A"
        /// because 10 formats as hex "A". No match, empty input, or the "ff" that ProgramsParser
        /// leaves all give "00".
        /// </summary>
        private object GetMeritData(string meritFeatureSelected)
        {
            if (string.IsNullOrEmpty(meritFeatureSelected))
            {
                return "00";
            }
            else if (meritFeatureSelected.Contains(Global._isFirePlace1))
            {
                return Convert.ToString(2.ToString() + 0.ToString());
            }
            else if (meritFeatureSelected.Contains(Global._isFirePlace2))
            {
                return Convert.ToString(3.ToString() + 0.ToString());
            }
            else if (meritFeatureSelected.Contains(Global._isHipower))
            {
                return Convert.ToString(0.ToString() + 1.ToString());
            }
            else if (meritFeatureSelected.Contains(Global._isSilent2))
            {
                return Convert.ToString(0.ToString() + 2.ToString());
            }
            else if (meritFeatureSelected.Contains(Global._isEco))
            {
                return Convert.ToString(0.ToString() + 3.ToString());
            }
            else if (meritFeatureSelected.Contains(Global._is8c))
            {
                return Convert.ToString(0.ToString() + 4.ToString());
            }
            else if (meritFeatureSelected.Contains(Global._isFloor))
            {
                return Convert.ToString(0.ToString() + 6.ToString());
            }
            else if (meritFeatureSelected.Contains(Global._isSilent1))
            {
                return Convert.ToString(0.ToString() + 10.ToString("X"));
            }

            return "00";
        }

        /// <summary>
        /// NotUsed or value 0 is written as "31", which ProgramsParser reads back as NotUsed. Any
        /// other value is written in decimal, so 41 becomes "41".
        /// </summary>
        private object GetAirSwingData(AcSwingMode swingMode)
        {
            if (swingMode == AcSwingMode.NotUsed || ((int)swingMode == Convert.ToInt32(0)))
            {
                return Convert.ToString(31);
            }
            return Convert.ToString((int)swingMode);
        }
        #endregion
    }
}
