/*
 * Turns a zone mode value into an image resource name for a binding. The name comes from a fixed
 * table, and any value that is missing, null or not unboxable as the mode enum gives an empty
 * string; conversion back is not supported.
 */
using Xamarin.Forms;
using System;
using System.Collections.Generic;
using System.Globalization;
using SmartAC.Resx;
using SmartAC.common;

namespace SmartAC.Helper.ValueConverters
{
    public class EstiaModeImageBindingConverter : IValueConverter
    {
        /// <summary>
        /// Some keys are combined flag values: heating or cooling together with hot water shows the
        /// plain heating or cooling image. Any value not present as a key takes the empty-string
        /// path.
        /// </summary>
        private Dictionary<Constants.ESTIA_ZONE_MODE, string> EstiaModeDictionary = new Dictionary<Constants.ESTIA_ZONE_MODE, string>()
        {
            { Constants.ESTIA_ZONE_MODE.DHW_ON, "hot_w_on_list_24_ESTIA" },
            { Constants.ESTIA_ZONE_MODE.DHW_OFF, "off_40" },
            { Constants.ESTIA_ZONE_MODE.NONE, "off_40" },
            { Constants.ESTIA_ZONE_MODE.OFF, "off_40" },
            { Constants.ESTIA_ZONE_MODE.HOTWATER, "hot_w_on_list_24_ESTIA" },
            { Constants.ESTIA_ZONE_MODE.HEATING, "heat_on_list_24" },
            { Constants.ESTIA_ZONE_MODE.COOLING, "cool_on_list_24" },
            { Constants.ESTIA_ZONE_MODE.HEATING | Constants.ESTIA_ZONE_MODE.HOTWATER, "heat_on_list_24" },
            { Constants.ESTIA_ZONE_MODE.COOLING | Constants.ESTIA_ZONE_MODE.HOTWATER, "cool_on_list_24" }
        };

        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            try
            {
                // Unboxing needs the boxed value to be the enum or its underlying integer type;
                // cast failures and missing keys both end in the catch below.
                return EstiaModeDictionary[(Constants.ESTIA_ZONE_MODE)value];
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
    }
}
