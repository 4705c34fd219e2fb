using System;
using System.Globalization;
using Xamarin.Forms;

namespace SmartAC.Helper.ValueConverters
{
    /// <summary>
    /// Converts a schedule slot time "HH.mm" (e.g. "07.30") to the TimeSpan a TimePicker shows, and back.
    /// Text that does not parse shows as 00:00.
    /// </summary>
    public class SlotTimeToTimeSpanConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            var parts = (value as string)?.Split('.');
            if (parts != null && parts.Length == 2
                && int.TryParse(parts[0], NumberStyles.None, CultureInfo.InvariantCulture, out int hours)
                && int.TryParse(parts[1], NumberStyles.None, CultureInfo.InvariantCulture, out int minutes)
                && hours < 24 && minutes < 60)
            {
                return new TimeSpan(hours, minutes, 0);
            }
            return TimeSpan.Zero;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            var time = value is TimeSpan span ? span : TimeSpan.Zero;
            return time.Hours.ToString("00", CultureInfo.InvariantCulture) + "." + time.Minutes.ToString("00", CultureInfo.InvariantCulture);
        }
    }
}
