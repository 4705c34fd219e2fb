/*
 * Decodes one 16-character schedule slot string into a ParsedProgramSetting. The string is read as
 * eight two-character fields: hour, minute, status, mode, temperature, fan speed, merit feature
 * and swing. A field of "ff" is skipped and leaves its property unset. The merit field is decoded
 * before the temperature because an 8°C merit changes how the temperature byte is read.
 * ReverseParseProgramData writes the same layout back.
 */
using System;
using System.Globalization;
using System.Linq;
using SmartAC.Models.SchedulerModels;
using SmartAC.Resx;

namespace SmartAC.Helper
{
    public class ProgramsParser
    {
        public ProgramsParser()
        {
        }

        /// <summary>
        /// Null, empty or wrong-length input returns null, and so does any exception, which is
        /// logged. Example: "0830304216410141" gives SlotTime "08.30", status "30" (on), mode 42,
        /// temperature 0x16 = 22, fan 41, merit "01" (hi-power) and swing 41.
        /// </summary>
        public ParsedProgramSetting GetParsedProgram(string programData)
        {
            if (string.IsNullOrEmpty(programData) || programData?.Length != 16)
            {
                return null;
            }

            var parsedProgram = new ParsedProgramSetting();
            try
            {
                var hours = programData.Substring(0, 2);
                var minitues = programData.Substring(2, 2);
                var operationStatus = programData.Substring(4, 2);
                var mode = programData.Substring(6, 2);
                var temprature = programData.Substring(8, 2);
                var fanSpeed = programData.Substring(10, 2);
                var meritFeatures = programData.Substring(12, 2);
                var swingFeatures = programData.Substring(14, 2);

                // A non-numeric hour falls back to "00" and non-numeric minutes to "01", so
                // SlotTime always keeps the hh.mm shape.
                if (!hours.All(char.IsDigit))
                {
                    hours = "00";
                }
                if (!minitues.All(char.IsDigit))
                {
                    minitues = "01";
                }
                parsedProgram.SlotTime = hours + "." + minitues;

                if (!operationStatus.Equals("ff"))
                {
                    parsedProgram.Status = GetProgramStatus(operationStatus);
                }

                if (!mode.Equals("ff"))
                {
                    parsedProgram.Mode = GetProgramMode(mode);
                }

                if (!meritFeatures.Equals("ff"))
                {
                    parsedProgram.MeritFeatureSelected = GetProgramMeritSetting(meritFeatures);
                }

                // This block must run after the merit block, so MeritFeatureSelected already holds
                // the parsed icon path.
                if (!temprature.Equals("ff"))
                {
                    var is8DegreeSelected = parsedProgram.MeritFeatureSelected.Equals(Global.eightc_black_imagePath) == true;
                    parsedProgram.Temperature = GetProgramTemprature(temprature, is8DegreeSelected);
                }

                if (!fanSpeed.Equals("ff"))
                {
                    parsedProgram.FanMode = GetProgramFanspeed(fanSpeed);
                }

                if (!swingFeatures.Equals("ff"))
                {
                    parsedProgram.SwingMode = GetProgramAirSwing(swingFeatures);
                }
            }
            catch (Exception ex)
            {
                Utility.HandleExceptionWithoutAlert(ex);
                return null;
            }
            return parsedProgram;
        }

        #region Private Methods

        /// <summary>
        /// Any code other than "30", including an empty one, gives Off.
        /// </summary>
        private AcStatus GetProgramStatus(string operationStatus)
        {
            if (string.IsNullOrEmpty(operationStatus))
            {
                return AcStatus.Off;
            }
            else
            {
                if (operationStatus.Equals("30"))
                {
                    return AcStatus.On;
                }
                else
                {
                    return AcStatus.Off;
                }
            }
        }
        /// <summary>
        /// Only codes 41 to 45 are accepted. Enum.TryParse reads a numeric string as the underlying
        /// value, so "42" yields the member numbered 42.
        /// </summary>
        private AcMode GetProgramMode(string mode)
        {
            if (mode.Equals("41") || mode.Equals("42") || mode.Equals("43") || mode.Equals("44") || mode.Equals("45"))
            {
                Enum.TryParse(mode, out AcMode acMode);
                return acMode;
            }
            return AcMode.Invalid;
        }
        /// <summary>
        /// The field is hexadecimal: "16" is 22, and with 8°C selected "18" (24) becomes 8. A
        /// non-hex field returns "00", which ReverseParseProgramData later treats as unset and
        /// writes as "ff".
        /// </summary>
        private string GetProgramTemprature(string temprature, bool is8DegreeSelected = false)
        {
            try
            {
                int convertedTemp = int.Parse(temprature, NumberStyles.HexNumber);
                if (is8DegreeSelected)
                {
                    convertedTemp = convertedTemp - 16;
                }
                return convertedTemp.ToString() + AppResources.C;
            }
            catch (Exception)
            {
                return "00";
            }
        }
        /// <summary>
        /// Accepts 41 and 31 to 36, the same codes ReverseParseProgramData writes. Anything else is
        /// Invalid.
        /// </summary>
        private AcFanMode GetProgramFanspeed(string fanspeed)
        {
            if (fanspeed.Equals("41") || fanspeed.Equals("31") || fanspeed.Equals("32") || fanspeed.Equals("33") || fanspeed.Equals("34") || fanspeed.Equals("35") || fanspeed.Equals("36"))
            {
                Enum.TryParse(fanspeed, out AcFanMode fanMode);
                return fanMode;
            }
            return AcFanMode.Invalid;
        }
        /// <summary>
        /// Unlike the temperature, this field is read as decimal and cast straight to the enum, so
        /// "41" becomes value 41 and "4a" gives Invalid.
        /// </summary>
        private AcSwingMode GetProgramAirSwing(string airswing)
        {
            if (airswing.Contains("31"))
            {
                return AcSwingMode.NotUsed;
            }
            if (int.TryParse(airswing, out int swingMode))
            {
                return (AcSwingMode)swingMode;
            }
            return AcSwingMode.Invalid;
        }

        /// <summary>
        /// The first character wins: "2" or "3" there selects a fireplace icon whatever follows.
        /// Otherwise the second character picks the icon, with "a" or "A" meaning silent 1; "0a"
        /// gives the silent 1 path. Unknown codes return "ff".
        /// </summary>
        private string GetProgramMeritSetting(string meritSetting)
        {
            if (string.IsNullOrEmpty(meritSetting))
            {
                return "ff";
            }

            var firstValue = meritSetting.Substring(0, 1);
            var secondValue = meritSetting.Substring(1, 1);

            if (firstValue.Contains("2"))
            {
                return Global.firePlace1_black_imagePath;
            }
            else if (firstValue.Contains("3"))
            {
                return Global.firePlace2_black_imagePath;
            }

            if (secondValue.Contains("1"))
            {
                return Global.hipower_black_imagePath;
            }
            if (secondValue.Contains("2"))
            {
                return Global.silent2_black_imagePath;
            }
            if (secondValue.Contains("3"))
            {
                return Global.eco_black_imagePath;
            }
            if (secondValue.Contains("4"))
            {
                return Global.eightc_black_imagePath;
            }
            if (secondValue.Contains("6"))
            {
                return Global.floor_black_imagePath;
            }
            if (secondValue.ToUpper().Contains("A"))
            {
                return Global.silent1_black_imagePath;
            }
            return "ff";
        }
        #endregion
    }
}
