/*
 * Builds a horizontal row of mode buttons for a zone from a bound collection. Each mode gets one
 * 48 by 48 grid cell that holds an icon button and, when the mode is prohibited, a lock badge on
 * top. Three bindable properties drive the control: the command is cached when it is bound,
 * replacing the collection rebuilds every cell, and the visibility flag shows or hides the whole
 * control. A tap on a button runs the cached command with that button's mode model as its
 * parameter, so the command must be bound before the collection for taps to reach it.
 */
using System;
using System.Collections.ObjectModel;
using System.Windows.Input;
using SmartAC.common;
using SmartAC.Models.EstiaModels;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace SmartAC.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class EstiaModeButtons : ContentView
    {
        /// <summary>
        /// Holds the last non-null command bound to the control. Buttons copy it when they are
        /// created, so a later change reaches only buttons built after it.
        /// </summary>
        public ICommand CachedCommand;

        public EstiaModeButtons()
        {
            InitializeComponent();
        }

        public static readonly BindableProperty IsActionSheetVisibleProperty =
            BindableProperty.Create(
                nameof(IsActionSheetVisible),
                typeof(bool),
                typeof(EstiaModeButtons),
                false,
                BindingMode.OneWay,
                propertyChanged: IsActionSheetVisiblePropertyChanged);

        public bool IsActionSheetVisible
        {
            get => (bool)GetValue(IsActionSheetVisibleProperty);
            set => SetValue(IsActionSheetVisibleProperty, value);
        }

        /// <summary>
        /// Copies the flag onto the root view, so false hides the row and every button in it.
        /// </summary>
        private static void IsActionSheetVisiblePropertyChanged(BindableObject bindable, object oldValue, object newValue)
        {
            (bindable as EstiaModeButtons).rootContentView.IsVisible = (bool)newValue;
        }

        // View Model コマンド
        public static readonly BindableProperty ModeButtonClickedProperty =
            BindableProperty.Create(
                nameof(ModeButtonClicked),
                typeof(ICommand),
                typeof(EstiaModeButtons),
                null,
                BindingMode.TwoWay,
                propertyChanged: ModeButtonCommandUpdated);

        public ICommand ModeButtonClicked
        {
            get => (ICommand)GetValue(ModeButtonClickedProperty);
            set => SetValue(ModeButtonClickedProperty, value);
        }

        private static void ModeButtonCommandUpdated(BindableObject bindable, object oldValue, object newValue)
        {
            EstiaModeButtons estiaModeButtons = bindable as EstiaModeButtons;
            if (estiaModeButtons != null)
            {
                ICommand command = newValue as ICommand;
                // A null value leaves the earlier command cached rather than clearing it.
                if (command != null)
                {
                    estiaModeButtons.CachedCommand = command;
                }
            }
        }

        // Mode Button Models
        public static readonly BindableProperty ModeButtonsProperty =
            BindableProperty.Create(
                nameof(ModeButtons),
                typeof(ObservableCollection<EstiaModeButton>),
                typeof(EstiaModeButtons),
                null,
                BindingMode.OneWay,
                propertyChanged: OnModeButtonsChanged);

        public ObservableCollection<EstiaModeButton> ModeButtons
        {
            get => (ObservableCollection<EstiaModeButton>)GetValue(ModeButtonsProperty);
            set => SetValue(ModeButtonsProperty, value);
        }

        /// <summary>
        /// Runs only when the collection object itself is replaced. Adding to or editing the same
        /// collection causes no rebuild, because no collection-change event is subscribed. Each
        /// call clears all children and rebuilds them in collection order.
        /// </summary>
        private static void OnModeButtonsChanged(BindableObject bindable, object oldValue, object newValue)
        {
            EstiaModeButtons estiaModeButtons = bindable as EstiaModeButtons;

            if (estiaModeButtons?.buttonLayout != null)
            {
                if (estiaModeButtons.buttonLayout.Children.Count > 0)
                {
                    estiaModeButtons.buttonLayout.Children.Clear();
                }

                if (newValue is ObservableCollection<EstiaModeButton> collection)
                {
                    int num = collection.Count;

                    for (int i = 0; i < num; i++)
                    {
                        Grid grid = new Grid()
                        {
                            HorizontalOptions = LayoutOptions.Fill,
                            Padding = new Thickness(2.0)
                        };

                        // Remember, the row definition uses GridLength
                        grid.RowDefinitions.Add(new RowDefinition
                        {
                            Height = new GridLength(48)
                        });
                        // Remember, the column definition uses GridLength
                        grid.ColumnDefinitions.Add(new ColumnDefinition
                        {
                            Width = new GridLength(48)
                        });

                        // An active mode shows Icon. An inactive mode that is the current one
                        // shows IconWhenOff, and any other mode shows IconWhenInactive. For
                        // example, with IsActive false and IsCurrentMode true the result is
                        // IconWhenOff.
                        ImageButton imageButton = new ImageButton()
                        {
                            Source = collection[i].IsActive ? collection[i].Icon : collection[i].IsCurrentMode ? collection[i].IconWhenOff : collection[i].IconWhenInactive,
                            Command = estiaModeButtons.CachedCommand,
                            CommandParameter = collection[i],
                            BackgroundColor = Color.Transparent,
                            HorizontalOptions = LayoutOptions.CenterAndExpand
                        };
                        AddChild(grid, imageButton, 0, 0);

                        // Ver5.4 アイコンのカギ SOW65
                        Image imgIsProhibit = new Image()
                        {
                            Source = "lock_24",
                            WidthRequest = 16,
                            HeightRequest = 16,
                            HorizontalOptions = LayoutOptions.Start,
                            VerticalOptions = LayoutOptions.End,
                        };

                        // Off modes take their lock from IsOnOffProhibit and every other mode from
                        // IsModeProhibit. The badge goes into the same cell after the button, so
                        // it draws on top at the lower-left corner.
                        if (collection[i].Mode == Constants.ESTIA_ZONE_MODE.DHW_OFF || collection[i].Mode == Constants.ESTIA_ZONE_MODE.OFF)
                        {
                            // 機能スイッチ禁止解除
                            if (collection[i].IsOnOffProhibit)
                            {
                                AddChild(grid, imgIsProhibit, 0, 0);
                            }
                        }
                        else
                        {
                            // 機能モード禁止解除
                            if (collection[i].IsModeProhibit)
                            {
                                AddChild(grid, imgIsProhibit, 0, 0);
                            }
                        }

                        estiaModeButtons.buttonLayout.Children.Add(grid);

                        // A separator image follows each off mode, so the modes OFF then HEAT
                        // produce cell, separator, cell.
                        if (collection[i].Mode == Constants.ESTIA_ZONE_MODE.DHW_OFF || collection[i].Mode == Constants.ESTIA_ZONE_MODE.OFF)
                        {
                            Image image = new Image()
                            {
                                Source = "sep_wht_2x48"
                            };
                            estiaModeButtons.buttonLayout.Children.Add(image);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Places a view in a cell of the grid and adds it. A negative row or column, or a span
        /// below 1, makes it return without adding the view.
        /// </summary>
        private static void AddChild(Grid grid, View view, int column, int row, int columnspan = 1, int rowspan = 1)
        {
            if (row < 0 || column < 0 || rowspan <= 0 || columnspan <= 0)
            {
                return;
            }
            Grid.SetRow(view, row);
            Grid.SetRowSpan(view, rowspan);
            Grid.SetColumn(view, column);
            Grid.SetColumnSpan(view, columnspan);

            grid.Children.Add(view);
        }

        /// <summary>
        /// Setting the flag to false runs the visibility handler, which hides the root view.
        /// </summary>
        private void OnCancelButtonClicked(object sender, System.EventArgs e)
        {
            IsActionSheetVisible = false;
        }
    }
}
