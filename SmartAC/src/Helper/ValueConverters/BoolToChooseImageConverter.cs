using System;
using System.Globalization;
using Xamarin.Forms;

namespace SmartAC.Helper.ValueConverters
{
    /// <summary>
    /// Check-box image of a selectable row: "check" when ticked, "uncheck" otherwise.
    /// </summary>
    public class BoolToChooseImageConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return ImageSource.FromFile(value is bool isChecked && isChecked ? "check" : "uncheck");
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}
