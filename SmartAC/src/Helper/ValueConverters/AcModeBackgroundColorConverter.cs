using System;
using System.Globalization;
using Xamarin.Forms;

namespace SmartAC.Helper.ValueConverters
{
    /// <summary>
    /// Background colour of an operating mode, the same colours the schedule bars use.
    /// </summary>
    public class AcModeBackgroundColorConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return DrawControls.FillAcModeColor(value is AcMode mode ? mode : AcMode.Invalid);
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}
