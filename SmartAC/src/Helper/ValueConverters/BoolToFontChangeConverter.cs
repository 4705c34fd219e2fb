using System;
using System.Globalization;
using Xamarin.Forms;

namespace SmartAC.Helper.ValueConverters
{
    /// <summary>
    /// Font size of a list row: larger for a main row (group header or single unit), smaller for a child row.
    /// </summary>
    public class BoolToFontChangeConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return value is bool isMain && isMain ? 17d : 15d;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}
