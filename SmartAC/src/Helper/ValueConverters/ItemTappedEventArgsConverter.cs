using System;
using System.Globalization;
using Xamarin.Forms;

namespace SmartAC
{
    /// <summary>
    /// Gives the tapped item of a list's ItemTapped event, to pass it on as a command parameter.
    /// </summary>
    public class ItemTappedEventArgsConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return (value as ItemTappedEventArgs)?.Item;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}
