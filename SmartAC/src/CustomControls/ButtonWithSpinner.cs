/*
 * Wraps a Button and an ActivityIndicator in one grid cell, with the spinner drawn over the
 * button. Text, colour, image, command, parameter and corner radius are forwarded from their
 * change callbacks straight to the inner button. IsBusy and IsButtonEnabled both route through
 * UpdateState, so the button's enabled state always reflects both values together.
 */
using System.Windows.Input;
using Xamarin.Forms;

namespace SmartAC.CustomControls
{
    /// <summary>
    /// Button with a busy spinner: the button runs Command and is enabled by IsButtonEnabled, the spinner runs while IsBusy.
    /// </summary>
    public class ButtonWithSpinner : ContentView
    {
        /// <summary>
        /// Each forwarding callback runs only on a change, so until a value is set the inner button
        /// keeps its own default.
        /// </summary>
        public static readonly BindableProperty TextProperty =
            BindableProperty.Create(nameof(Text), typeof(string), typeof(ButtonWithSpinner), null,
                propertyChanged: (bindable, oldValue, newValue) => ((ButtonWithSpinner)bindable)._button.Text = (string)newValue);

        public static readonly BindableProperty TextColorProperty =
            BindableProperty.Create(nameof(TextColor), typeof(Color), typeof(ButtonWithSpinner), Color.Default,
                propertyChanged: (bindable, oldValue, newValue) => ((ButtonWithSpinner)bindable)._button.TextColor = (Color)newValue);

        public static readonly BindableProperty ImageSourceProperty =
            BindableProperty.Create(nameof(ImageSource), typeof(ImageSource), typeof(ButtonWithSpinner), null,
                propertyChanged: (bindable, oldValue, newValue) => ((ButtonWithSpinner)bindable)._button.ImageSource = (ImageSource)newValue);

        public static readonly BindableProperty CommandProperty =
            BindableProperty.Create(nameof(Command), typeof(ICommand), typeof(ButtonWithSpinner), null,
                propertyChanged: (bindable, oldValue, newValue) => ((ButtonWithSpinner)bindable)._button.Command = (ICommand)newValue);

        public static readonly BindableProperty CommandParameterProperty =
            BindableProperty.Create(nameof(CommandParameter), typeof(object), typeof(ButtonWithSpinner), null,
                propertyChanged: (bindable, oldValue, newValue) => ((ButtonWithSpinner)bindable)._button.CommandParameter = newValue);

        /// <summary>
        /// Setting IsBusy recomputes both the spinner and the button's enabled state.
        /// </summary>
        public static readonly BindableProperty IsBusyProperty =
            BindableProperty.Create(nameof(IsBusy), typeof(bool), typeof(ButtonWithSpinner), false,
                propertyChanged: (bindable, oldValue, newValue) => ((ButtonWithSpinner)bindable).UpdateState());

        /// <summary>
        /// Routed through UpdateState rather than straight to the button, so a busy control cannot
        /// be re-enabled by this property alone.
        /// </summary>
        public static readonly BindableProperty IsButtonEnabledProperty =
            BindableProperty.Create(nameof(IsButtonEnabled), typeof(bool), typeof(ButtonWithSpinner), true,
                propertyChanged: (bindable, oldValue, newValue) => ((ButtonWithSpinner)bindable).UpdateState());

        /// <summary>
        /// The default -1 is never pushed to the button, since the callback does not fire for an
        /// unchanged default.
        /// </summary>
        public static readonly BindableProperty CornerRadiusProperty =
            BindableProperty.Create(nameof(CornerRadius), typeof(int), typeof(ButtonWithSpinner), -1,
                propertyChanged: (bindable, oldValue, newValue) => ((ButtonWithSpinner)bindable)._button.CornerRadius = (int)newValue);

        readonly Button _button = new Button { BackgroundColor = Color.Transparent };
        /// <summary>
        /// Starts hidden and stopped, matching IsBusy's default of false.
        /// </summary>
        readonly ActivityIndicator _spinner = new ActivityIndicator { IsVisible = false, IsRunning = false };

        public ButtonWithSpinner()
        {
            // Both children share the single cell, so the spinner appears centred over the button
            // instead of beside it.
            Content = new Grid { Children = { _button, _spinner } };
        }

        public string Text
        {
            get => (string)GetValue(TextProperty);
            set => SetValue(TextProperty, value);
        }

        public Color TextColor
        {
            get => (Color)GetValue(TextColorProperty);
            set => SetValue(TextColorProperty, value);
        }

        public ImageSource ImageSource
        {
            get => (ImageSource)GetValue(ImageSourceProperty);
            set => SetValue(ImageSourceProperty, value);
        }

        public ICommand Command
        {
            get => (ICommand)GetValue(CommandProperty);
            set => SetValue(CommandProperty, value);
        }

        public object CommandParameter
        {
            get => GetValue(CommandParameterProperty);
            set => SetValue(CommandParameterProperty, value);
        }

        public bool IsBusy
        {
            get => (bool)GetValue(IsBusyProperty);
            set => SetValue(IsBusyProperty, value);
        }

        public bool IsButtonEnabled
        {
            get => (bool)GetValue(IsButtonEnabledProperty);
            set => SetValue(IsButtonEnabledProperty, value);
        }

        public int CornerRadius
        {
            get => (int)GetValue(CornerRadiusProperty);
            set => SetValue(CornerRadiusProperty, value);
        }

        /// <summary>
        /// While busy the spinner runs and the button takes no taps.
        /// </summary>
        void UpdateState()
        {
            // Visibility and animation follow the same flag, so a hidden spinner never keeps
            // running.
            _spinner.IsVisible = IsBusy;
            _spinner.IsRunning = IsBusy;
            // For example, with IsButtonEnabled true and IsBusy true the button is disabled; when
            // IsBusy returns to false it is enabled again, but while IsButtonEnabled is false it
            // stays disabled either way.
            _button.IsEnabled = IsButtonEnabled && !IsBusy;
        }
    }
}
