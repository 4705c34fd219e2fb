/*
 * A WebView with two extra bindable properties, the string Uri and the flag IsPdf, both bound
 * one-way. The class only stores them: it registers no change callbacks and does not copy Uri into
 * WebView.Source. Any loading behaviour therefore comes from code that reads these values.
 */
using Xamarin.Forms;

namespace SmartAC.CustomControls
{
    public class CustomWebView : WebView
    {
        public CustomWebView()
        {
        }
        /// <summary>
        /// Defaults to null, so an unbound view has no Uri until one is set.
        /// </summary>
        public static readonly BindableProperty UriProperty =
            BindableProperty.Create(
                 propertyName: "Uri",
                 returnType: typeof(string),
                 declaringType: typeof(CustomWebView),
                 defaultValue: null,
                 defaultBindingMode: BindingMode.OneWay,
                 propertyChanged: null
                 );
        public string Uri
        {
            get => (string)GetValue(UriProperty);
            set => SetValue(UriProperty, value);
        }

        /// <summary>
        /// Defaults to true, so a view that never sets IsPdf still reports true.
        /// </summary>
        public static readonly BindableProperty IsPdfProperty =
            BindableProperty.Create(
                    propertyName: "IsPdf",
                    returnType: typeof(bool),
                    declaringType: typeof(CustomWebView),
                    defaultValue: true,
                    defaultBindingMode: BindingMode.OneWay,
                    propertyChanged: null
            );

        public bool IsPdf
        {
            get => (bool)GetValue(IsPdfProperty);
            set => SetValue(IsPdfProperty, value);
        }
    }
}
