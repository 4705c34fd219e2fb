/*
 * Draws a row of equal-width tabs, one per item in ItemsSource, each a label above a thin bar.
 * Replacing ItemsSource triggers Rebuild, which recreates all tabs. Every styling property
 * triggers Refresh, which only repaints the existing tabs through ShowSelection. Tapping a tab
 * calls Select, which stores the index, repaints, and then runs ItemSelected with that index. The
 * selected index lives in _selectedIndex and is kept across rebuilds while it stays in range.
 */
using System.Collections;
using System.Windows.Input;
using Xamarin.Forms;

namespace SmartAC.CustomControls
{
    /// <summary>
    /// Row of tabs built from ItemsSource; a tapped tab becomes selected, shows the bar and runs ItemSelected with its index.
    /// </summary>
    public class RibbonView : ContentView
    {
        /// <summary>
        /// Only a new list assigned to the property rebuilds the tabs; adding or removing items in
        /// the same IList object does not, because the list itself is not observed.
        /// </summary>
        public static readonly BindableProperty ItemsSourceProperty =
            BindableProperty.Create(nameof(ItemsSource), typeof(IList), typeof(RibbonView), null, propertyChanged: Rebuild);

        public static readonly BindableProperty ItemSelectedProperty =
            BindableProperty.Create(nameof(ItemSelected), typeof(ICommand), typeof(RibbonView), null);

        /// <summary>
        /// The styling properties from here down repaint the existing tabs without recreating them.
        /// </summary>
        public static readonly BindableProperty BarColorProperty =
            BindableProperty.Create(nameof(BarColor), typeof(Color), typeof(RibbonView), Color.Accent, propertyChanged: Refresh);

        public static readonly BindableProperty BarHeightProperty =
            BindableProperty.Create(nameof(BarHeight), typeof(double), typeof(RibbonView), 2d, propertyChanged: Refresh);

        public static readonly BindableProperty BarMarginProperty =
            BindableProperty.Create(nameof(BarMargin), typeof(Thickness), typeof(RibbonView), default(Thickness), propertyChanged: Refresh);

        public static readonly BindableProperty TextColorProperty =
            BindableProperty.Create(nameof(TextColor), typeof(Color), typeof(RibbonView), Color.Default, propertyChanged: Refresh);

        public static readonly BindableProperty SelectedTextColorProperty =
            BindableProperty.Create(nameof(SelectedTextColor), typeof(Color), typeof(RibbonView), Color.Default, propertyChanged: Refresh);

        public static readonly BindableProperty SelectedBackgroundColorProperty =
            BindableProperty.Create(nameof(SelectedBackgroundColor), typeof(Color), typeof(RibbonView), Color.Transparent, propertyChanged: Refresh);

        public static readonly BindableProperty UnselectedBackgroundColorProperty =
            BindableProperty.Create(nameof(UnselectedBackgroundColor), typeof(Color), typeof(RibbonView), Color.Transparent, propertyChanged: Refresh);

        public static readonly BindableProperty FontSizeProperty =
            BindableProperty.Create(nameof(FontSize), typeof(double), typeof(RibbonView), 14d, propertyChanged: Refresh);

        public static readonly BindableProperty FontAttributesProperty =
            BindableProperty.Create(nameof(FontAttributes), typeof(FontAttributes), typeof(RibbonView), FontAttributes.None, propertyChanged: Refresh);

        public static readonly BindableProperty SpacingProperty =
            BindableProperty.Create(nameof(Spacing), typeof(double), typeof(RibbonView), 6d, propertyChanged: Refresh);

        /// <summary>
        /// One row, with one star-width column added per tab.
        /// </summary>
        readonly Grid _tabs = new Grid { RowSpacing = 0 };
        /// <summary>
        /// Starts at 0, so the first tab is selected until one is tapped.
        /// </summary>
        int _selectedIndex;

        public RibbonView()
        {
            Content = _tabs;
        }

        public IList ItemsSource
        {
            get => (IList)GetValue(ItemsSourceProperty);
            set => SetValue(ItemsSourceProperty, value);
        }

        /// <summary>
        /// Runs with the index (int) of the tapped tab.
        /// </summary>
        public ICommand ItemSelected
        {
            get => (ICommand)GetValue(ItemSelectedProperty);
            set => SetValue(ItemSelectedProperty, value);
        }

        public Color BarColor
        {
            get => (Color)GetValue(BarColorProperty);
            set => SetValue(BarColorProperty, value);
        }

        public double BarHeight
        {
            get => (double)GetValue(BarHeightProperty);
            set => SetValue(BarHeightProperty, value);
        }

        public Thickness BarMargin
        {
            get => (Thickness)GetValue(BarMarginProperty);
            set => SetValue(BarMarginProperty, value);
        }

        public Color TextColor
        {
            get => (Color)GetValue(TextColorProperty);
            set => SetValue(TextColorProperty, value);
        }

        public Color SelectedTextColor
        {
            get => (Color)GetValue(SelectedTextColorProperty);
            set => SetValue(SelectedTextColorProperty, value);
        }

        public Color SelectedBackgroundColor
        {
            get => (Color)GetValue(SelectedBackgroundColorProperty);
            set => SetValue(SelectedBackgroundColorProperty, value);
        }

        public Color UnselectedBackgroundColor
        {
            get => (Color)GetValue(UnselectedBackgroundColorProperty);
            set => SetValue(UnselectedBackgroundColorProperty, value);
        }

        public double FontSize
        {
            get => (double)GetValue(FontSizeProperty);
            set => SetValue(FontSizeProperty, value);
        }

        public FontAttributes FontAttributes
        {
            get => (FontAttributes)GetValue(FontAttributesProperty);
            set => SetValue(FontAttributesProperty, value);
        }

        public double Spacing
        {
            get => (double)GetValue(SpacingProperty);
            set => SetValue(SpacingProperty, value);
        }

        static void Rebuild(BindableObject bindable, object oldValue, object newValue)
        {
            var ribbon = (RibbonView)bindable;
            // Children and columns are both cleared, so a shorter list leaves no stale empty
            // columns.
            ribbon._tabs.Children.Clear();
            ribbon._tabs.ColumnDefinitions.Clear();
            var items = (IList)newValue;
            if (items == null)
            {
                return;
            }
            // Keeps the selection when it still fits. For example, index 4 with a new 3-item list
            // falls back to 0, and an empty list also resets it to 0 while building no tabs.
            if (ribbon._selectedIndex >= items.Count)
            {
                ribbon._selectedIndex = 0;
            }
            for (int i = 0; i < items.Count; i++)
            {
                // Copied to a local so each tap lambda captures its own index; capturing i would
                // give every tab the final loop value, items.Count.
                int index = i;
                // A null item gives a tab with no text.
                var label = new Label
                {
                    Text = items[i]?.ToString(),
                    HorizontalTextAlignment = TextAlignment.Center,
                    VerticalTextAlignment = TextAlignment.Center,
                    VerticalOptions = LayoutOptions.FillAndExpand,
                };
                // Only the label takes taps; it fills the tab's height above the bar.
                label.GestureRecognizers.Add(new TapGestureRecognizer { Command = new Command(() => ribbon.Select(index)) });
                // The label must stay at index 0 and the BoxView at index 1, because ShowSelection
                // casts the children by position.
                var tab = new StackLayout { Spacing = 0, Children = { label, new BoxView() } };
                ribbon._tabs.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Star });
                // Each tab goes into column i of row 0.
                ribbon._tabs.Children.Add(tab, i, 0);
            }
            // Applies the current colours, fonts and selection to the newly built tabs.
            ribbon.ShowSelection();
        }

        static void Refresh(BindableObject bindable, object oldValue, object newValue)
        {
            ((RibbonView)bindable).ShowSelection();
        }

        void Select(int index)
        {
            // The tab is repainted before the command runs, so the highlight moves even when
            // CanExecute refuses. Tapping the already-selected tab runs the command again.
            _selectedIndex = index;
            ShowSelection();
            if (ItemSelected?.CanExecute(index) == true)
            {
                ItemSelected.Execute(index);
            }
        }

        /// <summary>
        /// Colours every tab and shows the bar under the selected one only.
        /// </summary>
        void ShowSelection()
        {
            // The casts below depend on the structure Rebuild creates; any other child added to
            // _tabs would make them fail.
            _tabs.ColumnSpacing = Spacing;
            for (int i = 0; i < _tabs.Children.Count; i++)
            {
                bool selected = i == _selectedIndex;
                var tab = (StackLayout)_tabs.Children[i];
                var label = (Label)tab.Children[0];
                var bar = (BoxView)tab.Children[1];
                tab.BackgroundColor = selected ? SelectedBackgroundColor : UnselectedBackgroundColor;
                label.TextColor = selected ? SelectedTextColor : TextColor;
                label.FontSize = FontSize;
                label.FontAttributes = FontAttributes;
                bar.Color = BarColor;
                bar.HeightRequest = BarHeight;
                bar.Margin = BarMargin;
                // Every tab keeps its bar, but only the selected one is opaque, so all tabs have
                // the same height and labels do not shift when the selection moves.
                bar.Opacity = selected ? 1 : 0;
            }
        }
    }
}
