/*
 * Turns a fan mode from the binding into the file name of an icon for an image source. Each of the
 * five fan speeds picks its own numbered flow icon, auto and quiet have their own icons, and null
 * or any other mode gives an empty string, so no image is drawn.
 */
using System;
using System.Globalization;
using SmartAC.Resx;
using Xamarin.Forms;

namespace SmartAC.Helper.ValueConverters
{
    public class AcFanModeImageBindingConverter : IValueConverter
    {
        /// <summary>
        /// Each branch casts again and compares against one enum member; the first match returns at
        /// once.
        /// </summary>
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // Checked before any cast, because unboxing null to the enum would throw
            // NullReferenceException.
            if (value != null)
            {
                // Value must be an AcFanMode; any other non-null type throws InvalidCastException
                // rather than returning an empty string.
                if (((AcFanMode)value) == AcFanMode.FanSpeed1)
                {
                    // FanSpeed1 to FanSpeed5 map in order onto flow_5_1 to flow_5_5, so the digit
                    // after "flow_5_" equals the speed number.
                    return "flow_5_1_blk_40.png";
                }
                else if (((AcFanMode)value) == AcFanMode.FanSpeed2)
                {
                    return "flow_5_2_blk_40.png";
                }
                else if (((AcFanMode)value) == AcFanMode.FanSpeed3)
                {
                    return "flow_5_3_blk_40.png";
                }
                else if (((AcFanMode)value) == AcFanMode.FanSpeed4)
                {
                    return "flow_5_4_blk_40.png";
                }
                else if (((AcFanMode)value) == AcFanMode.FanSpeed5)
                {
                    return "flow_5_5_blk_40.png";
                }
                else if (((AcFanMode)value) == AcFanMode.Auto)
                {
                    return "func_icon_auto_blk_40.png";
                }
                else if (((AcFanMode)value) == AcFanMode.Quite)
                {
                    return "func_icon_quite_blk_40.png";
                }
                else
                {
                    // Unlisted fan modes get an empty image source, so nothing is shown.
                    return "";
                }
            }
            else
            {
                // Null gives the same empty result as an unlisted mode.
                return "";
            }
        }
        /// <summary>
        /// One-way converter; binding back is not supported.
        /// </summary>
        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}
