using System;
using System.Globalization;
using Xamarin.Forms;

namespace SmartAC.Helper.ValueConverters
{
    /// <summary>
    /// Height from a width: the width times the ratio given as ConverterParameter (1 when none is given).
    /// </summary>
    public class WidthToHeightConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            var width = value == null ? 0 : System.Convert.ToDouble(value, CultureInfo.InvariantCulture);
            var ratio = parameter == null ? 1 : System.Convert.ToDouble(parameter, CultureInfo.InvariantCulture);
            return width * ratio;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}
