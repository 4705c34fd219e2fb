/*
 * Turns a swing mode from the binding into the file name of an icon for display. Swing on, the two
 * swivel states and the five fixed louver positions each return their own image, while null or
 * unlisted modes return an empty string, so no image is drawn.
 */
using System;
using System.Globalization;
using SmartAC.Resx;
using Xamarin.Forms;

namespace SmartAC.Helper.ValueConverters
{
    public class AcSwingModeImageBindingConverter : IValueConverter
    {
        /// <summary>
        /// The cast is repeated in every branch; the first matching member returns and later
        /// members are never compared.
        /// </summary>
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // Tested first, because unboxing null to the enum would throw NullReferenceException.
            if (value != null)
            {
                // Value must be an AcSwingMode; another non-null type throws InvalidCastException.
                if (((AcSwingMode)value) == AcSwingMode.On)
                {
                    return "swing_on_blk_40.png";
                }
                else if (((AcSwingMode)value) == AcSwingMode.Horizontal)
                {
                    // Horizontal uses the swivel_on icon, and VerticalAndHorizontal uses
                    // swivel_full, while plain On uses swing_on.
                    return "swivel_on_blk_40.png";
                }
                else if (((AcSwingMode)value) == AcSwingMode.VerticalAndHorizontal)
                {
                    return "swivel_full_blk_40.png";
                }
                else if (((AcSwingMode)value) == AcSwingMode.LouverPos1)
                {
                    // LouverPos1 to LouverPos5 map in order onto swing_1 to swing_5, so the digit
                    // in the file name equals the louver position.
                    return "swing_1_blk_40.png";
                }
                else if (((AcSwingMode)value) == AcSwingMode.LouverPos2)
                {
                    return "swing_2_blk_40.png";
                }
                else if (((AcSwingMode)value) == AcSwingMode.LouverPos3)
                {
                    return "swing_3_blk_40.png";
                }
                else if (((AcSwingMode)value) == AcSwingMode.LouverPos4)
                {
                    return "swing_4_blk_40.png";
                }
                else if (((AcSwingMode)value) == AcSwingMode.LouverPos5)
                {
                    return "swing_5_blk_40.png";
                }
                else
                {
                    // Unlisted swing modes, for example an off state, show no image.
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
