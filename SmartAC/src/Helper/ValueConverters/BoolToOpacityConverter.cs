/*
 * Maps a bound bool to an opacity: false dims it to 0.5, while true or null gives 1.0; converting
 * back always returns 1.0.
 */
using System;
using System.Globalization;
using Xamarin.Forms;

namespace SmartAC.Helper.ValueConverters
{
    public class BoolToOpacityConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            if (value == null)
            {
                return 1.0;
            }

            // A non-null value that is not a bool throws an invalid-cast exception here, since
            // nothing catches it.
            return (bool?)value == false ? 0.5 : 1.0;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return 1.0;
        }
    }
}
