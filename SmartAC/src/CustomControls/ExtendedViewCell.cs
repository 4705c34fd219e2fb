/*
 * A ViewCell with one bindable Color, SelectedBackgroundColor, which binds one-way. The cell only
 * stores this value and never applies it itself.
 */
using Xamarin.Forms;

namespace SmartAC.CustomControls
{
    public class ExtendedViewCell : ViewCell
    {
        /// <summary>
        /// Defaults to Color.Default, so code that reads the property can tell an unset colour from
        /// one set explicitly.
        /// </summary>
        public static readonly BindableProperty SelectedBackgroundColorProperty =
            BindableProperty.Create(
                    propertyName: "SelectedBackgroundColor",
                    returnType: typeof(Color),
                    declaringType: typeof(ExtendedViewCell),
                    defaultValue: Color.Default,
                    defaultBindingMode: BindingMode.OneWay,
                    propertyChanged: null
            );

        public Color SelectedBackgroundColor
        {
            get => (Color)GetValue(SelectedBackgroundColorProperty);
            set => SetValue(SelectedBackgroundColorProperty, value);
        }
    }
}
