/*
 * A reusable Xamarin.Forms view whose bindable properties drive a bottom sheet of mode buttons.
 * IsActionSheetVisible shows or hides the whole view. Assigning ModeButtons rebuilds the button
 * row with one icon and caption for each mode that is not active. Each new button takes the
 * command cached from ModeButtonClicked at build time, so the command must be bound before the
 * collection is assigned. The close button and the backdrop tap both set visibility to false, and
 * the two-way binding carries that value back to the source.
 */
using System;
using System.Collections.ObjectModel;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using SmartAC.Models.EstiaModels;
using System.Windows.Input;

namespace SmartAC.Views
{
    public partial class EstiaActionSheet : ContentView
    {
        /// <summary>
        /// Two-way binding lets a close from inside the sheet write false back to the bound source.
        /// </summary>
        public static readonly BindableProperty IsActionSheetVisibleProperty =
           BindableProperty.Create(nameof(IsActionSheetVisible), typeof(bool), typeof(EstiaActionSheet), false, BindingMode.TwoWay, null, IsActionSheetVisiblePropertyChanged, null, null, null);

        public static readonly BindableProperty ModeButtonClickedProperty =
           BindableProperty.Create(nameof(ModeButtonClicked), typeof(ICommand), typeof(EstiaActionSheet), defaultValue: null, defaultBindingMode: BindingMode.OneWay, null, ModeButtonCommandUpdated, null, null, null);

        public static readonly BindableProperty ModeButtonsProperty =
           BindableProperty.Create(nameof(ModeButtons), typeof(ObservableCollection<EstiaModeButton>), typeof(EstiaActionSheet), null, BindingMode.TwoWay, null, OnModeButtonsChanged, null, null, null);

        /// <summary>
        /// Holds the last non-null command. Buttons copy it only when they are built, so a later
        /// command change does not reach existing buttons until ModeButtons is assigned again.
        /// </summary>
        public ICommand CachedCommand;

        public EstiaActionSheet()
        {
            InitializeComponent();
        }
        public bool IsActionSheetVisible
        {
            get { return (bool)GetValue(IsActionSheetVisibleProperty); }
            set { SetValue(IsActionSheetVisibleProperty, value); }
        }

        private static void IsActionSheetVisiblePropertyChanged(BindableObject bindable, object oldValue, object newValue)
        {
            (bindable as EstiaActionSheet).rootContentView.IsVisible = (bool)newValue;
        }

        public ICommand ModeButtonClicked
        {
            get { return (ICommand)GetValue(ModeButtonClickedProperty); }
            set { SetValue(ModeButtonClickedProperty, value); }
        }

        private static void ModeButtonCommandUpdated(BindableObject bindable, object oldValue, object newValue)
        {
            if (bindable is EstiaActionSheet actionSheet)
            {
                // A null new value leaves the previously cached command in place.
                if (newValue is ICommand command)
                {
                    actionSheet.CachedCommand = command;
                }
            }
        }

        public ObservableCollection<EstiaModeButton> ModeButtons
        {
            get { return (ObservableCollection<EstiaModeButton>)GetValue(ModeButtonsProperty); }
            set { SetValue(ModeButtonsProperty, value); }
        }

        /// <summary>
        /// Runs only when a different collection instance is assigned. Adding or removing items in
        /// the same ObservableCollection does not rebuild the row, because nothing handles
        /// CollectionChanged.
        /// </summary>
        private static void OnModeButtonsChanged(BindableObject bindable, object oldValue, object newValue)
        {
            var actionSheet = bindable as EstiaActionSheet;
            // Skips the rebuild if the named layout has not been created yet.
            if (actionSheet?.buttonLayout != null)
            {
                if (actionSheet.buttonLayout.Children.Count > 0)
                {
                    // Clearing first keeps buttons from an earlier collection from piling up.
                    actionSheet.buttonLayout.Children.Clear();
                }
                var collection = newValue as ObservableCollection<EstiaModeButton>;
                if (collection != null)
                {
                    for (int i = 0; i < collection.Count; i++)
                    {
                        // Active modes are left out. For example, with three modes and one active,
                        // the row gets two buttons.
                        if (!collection[i].IsActive)
                        {
                            // The mode item itself is the command parameter, so the command
                            // receives the tapped mode.
                            var button = new ImageButton
                            {
                                Source = (ImageSource)collection[i].Icon,
                                Command = actionSheet.CachedCommand,
                                BackgroundColor = Color.Transparent,
                                CommandParameter = collection[i]
                            };
                            var label = new Label
                            {
                                Text = collection[i].Title,
                                HorizontalTextAlignment = TextAlignment.Center,
                                TextColor = Color.White,
                            };
                            var layout = new StackLayout
                            {
                                HorizontalOptions = LayoutOptions.Fill,
                                Spacing = 10,
                            };

                            layout.Children.Add(button);
                            layout.Children.Add(label);
                            actionSheet.buttonLayout.Children.Add(layout);
                        }
                    }
                }
            }
        }
        /// <summary>
        /// Handles both the close ImageButton click and the tap on the upper transparent area.
        /// </summary>
        void OnCancelButtonClicked(object sender, EventArgs e)
        {
            IsActionSheetVisible = false;
        }
    }
}
