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
            switch (value is AcMode mode ? mode : AcMode.Invalid)
            {
                case AcMode.Auto:
                    return Color.FromHex("#009483");
                case AcMode.Cool:
                    return Color.FromHex("#136EC7");
                case AcMode.Heat:
                    return Color.FromHex("#FF9550");
                case AcMode.Dry:
                    return Color.FromHex("#00B1C7");
                case AcMode.Fan:
                    return Color.FromHex("#109E16");
                default:
                    return Color.Transparent;
            }
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}
