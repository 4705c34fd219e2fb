/*
 * A TimePicker with one extra bindable string, ControlName, which defaults to "First" and binds
 * two-way. A page can tag each picker and read the tag back through bindings.
 */
using Xamarin.Forms;

namespace SmartAC.CustomControls
{
    public class CustomTimePicker : TimePicker
    {
        const string DEFAULT_VALUE_FIRST = "First";
        public static readonly BindableProperty ControlNameProperty =
            BindableProperty.Create(
                 propertyName: PROPERTY_NAME_CONTROL_NAME,
                 returnType: typeof(string),
                 declaringType: typeof(CustomTimePicker),
                 defaultValue: DEFAULT_VALUE_FIRST,
                 defaultBindingMode: BindingMode.TwoWay,
                 propertyChanged: null
                 );

        /// <summary>
        /// This constant is used above its declaration, which works because a const is a
        /// compile-time value rather than a static field initialised in order.
        /// </summary>
        const string PROPERTY_NAME_CONTROL_NAME = "ControlName";
        public string ControlName
        {
            get => (string)GetValue(ControlNameProperty);
            set => SetValue(ControlNameProperty, value);
        }
    }
}
