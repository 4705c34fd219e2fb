using System;
using System.Globalization;
using Xamarin.Forms;

namespace SmartAC.Helper.ValueConverters
{
    /// <summary>
    /// Margin of a row's content: none for a main row, indented for a child row.
    /// </summary>
    public class BoolToMarginConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return value is bool isMain && isMain ? new Thickness(0) : new Thickness(20, 0, 0, 0);
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}
