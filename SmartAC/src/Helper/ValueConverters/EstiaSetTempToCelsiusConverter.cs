/*
 * Turns a hex-encoded set-temperature string into Celsius display text with integer scaling. Input
 * that does not parse, or is not a string, gives empty text, and conversion back is not supported.
 */
using Xamarin.Forms;
using System;
using SmartAC.Resx;
using System.Globalization;
using SmartAC.Models;

namespace SmartAC.Helper.ValueConverters
{
    public class EstiaSetTempToCelsiusConverter : IValueConverter
    {
        public EstiaSetTempToCelsiusConverter()
        {
        }

        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            try
            {
                return TempValueConversion((string)value);
            }
            catch
            {
                return string.Empty;
            }
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }

        private string TempValueConversion(string value)
        {
            string setTempValueText = string.Empty;
            int intValue;
            // Uses hex parsing with the invariant culture, so a "0x" prefix or non-hex characters
            // fail and leave the result empty.
            if (int.TryParse(value, NumberStyles.HexNumber, CultureInfo.InvariantCulture, out intValue))
            {
                // "FF" (255), larger values, and inputs such as "FFFFFFFF" that parse to a
                // negative int all fall outside the range and show "- °C".
                if (intValue >= 0 && intValue <= 254)
                {
                    // Integer division truncates toward zero. For example, "50" = 80 gives (80 -
                    // 32) / 2 = 24, shown as "24°C"; "21" = 33 gives "0°C"; "00" gives "-16°C".
                    setTempValueText = ((intValue - 32) / 2).ToString("N0") + "°C";
                }
                else
                {
                    setTempValueText = "- °C";
                }
            }
            return setTempValueText;
        }
    }
}
