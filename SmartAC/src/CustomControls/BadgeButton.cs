/*
 * Lays an image button and a rounded badge over each other in one grid cell, with the badge in the
 * top-right corner. Each bindable property's change callback forwards its new value straight to
 * the matching inner control. BadgeText goes through ShowBadge, which sets the text and the
 * badge's visibility together.
 */
using System.Windows.Input;
using Xamarin.Forms;

namespace SmartAC.CustomControls
{
    /// <summary>
    /// Image button that runs Command, with a round badge label in its top-right corner; an empty badge text hides the badge.
    /// </summary>
    public class BadgeButton : ContentView
    {
        /// <summary>
        /// Change callbacks fire only when a value changes, so a null default never reaches the
        /// inner button, which starts without an image.
        /// </summary>
        public static readonly BindableProperty ImageSourceProperty =
            BindableProperty.Create(nameof(ImageSource), typeof(ImageSource), typeof(BadgeButton), null,
                propertyChanged: (bindable, oldValue, newValue) => ((BadgeButton)bindable)._button.Source = (ImageSource)newValue);

        public static readonly BindableProperty CommandProperty =
            BindableProperty.Create(nameof(Command), typeof(ICommand), typeof(BadgeButton), null,
                propertyChanged: (bindable, oldValue, newValue) => ((BadgeButton)bindable)._button.Command = (ICommand)newValue);

        public static readonly BindableProperty BadgeTextProperty =
            BindableProperty.Create(nameof(BadgeText), typeof(string), typeof(BadgeButton), null,
                propertyChanged: (bindable, oldValue, newValue) => ((BadgeButton)bindable).ShowBadge());

        /// <summary>
        /// The default Red matches the Frame's starting colour, because the callback does not fire
        /// while the property keeps its default.
        /// </summary>
        public static readonly BindableProperty BadgeBackgroundColorProperty =
            BindableProperty.Create(nameof(BadgeBackgroundColor), typeof(Color), typeof(BadgeButton), Color.Red,
                propertyChanged: (bindable, oldValue, newValue) => ((BadgeButton)bindable)._badge.BackgroundColor = (Color)newValue);

        /// <summary>
        /// The default 10 matches the label's starting FontSize for the same reason.
        /// </summary>
        public static readonly BindableProperty BadgeFontSizeProperty =
            BindableProperty.Create(nameof(BadgeFontSize), typeof(double), typeof(BadgeButton), 10d,
                propertyChanged: (bindable, oldValue, newValue) => ((BadgeButton)bindable)._badgeLabel.FontSize = (double)newValue);

        readonly ImageButton _button = new ImageButton { BackgroundColor = Color.Transparent };
        readonly Label _badgeLabel = new Label { TextColor = Color.White, FontSize = 10, HorizontalTextAlignment = TextAlignment.Center };
        /// <summary>
        /// Built in the constructor because it wraps _badgeLabel; field initializers have already
        /// run by then.
        /// </summary>
        readonly Frame _badge;

        public BadgeButton()
        {
            _badge = new Frame
            {
                Content = _badgeLabel,
                BackgroundColor = Color.Red,
                CornerRadius = 8,
                Padding = new Thickness(4, 0),
                HasShadow = false,
                HorizontalOptions = LayoutOptions.End,
                VerticalOptions = LayoutOptions.Start,
                IsVisible = false,
            };
            // With no rows or columns defined, both children share one cell. The later child, the
            // badge, is drawn on top, and its End/Start options pin it to the top-right corner.
            Content = new Grid { Children = { _button, _badge } };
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

        public string BadgeText
        {
            get => (string)GetValue(BadgeTextProperty);
            set => SetValue(BadgeTextProperty, value);
        }

        public Color BadgeBackgroundColor
        {
            get => (Color)GetValue(BadgeBackgroundColorProperty);
            set => SetValue(BadgeBackgroundColorProperty, value);
        }

        public double BadgeFontSize
        {
            get => (double)GetValue(BadgeFontSizeProperty);
            set => SetValue(BadgeFontSizeProperty, value);
        }

        void ShowBadge()
        {
            // The text is copied even when the badge will be hidden. For example, "3" shows the
            // badge, while null or "" hides it.
            _badgeLabel.Text = BadgeText;
            _badge.IsVisible = !string.IsNullOrEmpty(BadgeText);
        }
    }
}
