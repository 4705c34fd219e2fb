/*
 * A Xamarin.Forms view that shows a scrolling list of temperature rows, or a static label in its
 * place, depending on bound state. Each bindable property's change callback pushes its value onto
 * a named child control: ItemsSource and SelectedItem go to listView, and SwitchAutoClicked
 * becomes the switchAuto command. Tapping a row runs the OnTempItemSelected command, then restyles
 * every row so that rows matching SelectedItem's temperature are large and white and the rest are
 * dimmed. IsDisableListView and SwitchAutoStatus decide whether listView or staticTempLayout is
 * visible, while IsProhibit and IsZoneStatusOn decide whether the list takes input. The static
 * fontsize, set in the constructor, sizes the rows.
 */
using Prism.Services;
using SmartAC.Helper;
using SmartAC.Helper.ValueConverters;
using SmartAC.Models.EstiaModels;
using SmartAC.ViewModels;
using System;
using System.Collections.ObjectModel;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.PlatformConfiguration;
using Xamarin.Forms.Xaml;

namespace SmartAC.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class EstiaTempListView : ContentView
    {
        public double calculatedlistviewheight;
        public double calculatedlistviewWidth;
        /// <summary>
        /// Command run with the tapped row; while it is null, tapping a row neither runs anything
        /// nor restyles the list.
        /// </summary>
        public static readonly BindableProperty OnTempItemSelectedProperty =
       BindableProperty.Create(nameof(OnTempItemSelected), typeof(System.Windows.Input.ICommand), typeof(EstiaTempListView), null);

        /// <summary>
        /// Two-way collection of rows; the change callback hands it to listView, so it must be set
        /// for any rows to appear.
        /// </summary>
        public static readonly BindableProperty ItemsSourceProperty =
              BindableProperty.Create(nameof(ItemsSource), typeof(ObservableCollection<EstiaTempItemSourceModel>), typeof(EstiaTempListView), null, BindingMode.TwoWay, null, OnItemsSourceChanged);

        /// <summary>
        /// Two-way; after a tap, UpdateListviewBySelectedItem reads this value, not the tapped row,
        /// to decide which rows to highlight.
        /// </summary>
        public static readonly BindableProperty SelectedItemProperty =
                       BindableProperty.Create(nameof(SelectedItem), typeof(EstiaTempItemSourceModel), typeof(EstiaTempListView), null, BindingMode.TwoWay, null,
                       SelectedItemPropertyChanged);

        /// <summary>
        /// Default false; true replaces the list with a "-" label and stops SwitchAutoStatus
        /// changes from changing the layout.
        /// </summary>
        public static readonly BindableProperty IsDisableListViewProperty = BindableProperty.Create(nameof(IsDisableListView), typeof(bool), typeof(EstiaTempListView), false, BindingMode.TwoWay, null,
                        IsDisableListViewPropertyChanged);

        public static readonly BindableProperty IsProhibitProperty =
                        BindableProperty.Create(nameof(IsProhibit), typeof(bool), typeof(EstiaTempListView), false, BindingMode.TwoWay, null,
                        IsProhibitPropertyChanged);

        /// <summary>
        /// Defaults to true, so the list starts enabled unless IsProhibit is set.
        /// </summary>
        public static readonly BindableProperty IsZoneStatusOnProperty =
                       BindableProperty.Create(nameof(IsZoneStatusOn), typeof(bool), typeof(EstiaTempListView), true, BindingMode.TwoWay, null,
                       IsZoneStatusOnPropertyChanged);

        /// <summary>
        /// The change callback does not run for the DISABLE default, so the layout from the XAML
        /// stays until a different status is bound.
        /// </summary>
        public static readonly BindableProperty SwitchAutoStatusProperty =
                       BindableProperty.Create(nameof(SwitchAutoStatus), typeof(EstiaSwitchAutoStatusEnum), typeof(EstiaTempListView), EstiaSwitchAutoStatusEnum.DISABLE, BindingMode.TwoWay, null,
                       SwitchAutoStatusPropertyChanged);

        /// <summary>
        /// One-way command passed straight to the switchAuto control.
        /// </summary>
        public static readonly BindableProperty SwitchAutoClickedProperty =
                BindableProperty.Create(nameof(SwitchAutoClicked), typeof(System.Windows.Input.ICommand), typeof(EstiaTempListView), null, BindingMode.OneWay, null,
                SwitchAutoCommandUpdated);

        public EstiaTempListView()
        {
            InitializeComponent();
            // Row sizing depends on device idiom; other idioms leave the shared static fontsize at
            // its previous value, which is 0 if no phone or tablet instance was built. Example: a
            // phone with ScreenHeight 800 gives 800 / 17 ≈ 47.06 and a row height of (int)117.6 =
            // 117.
            if (Device.Idiom == TargetIdiom.Phone)
            {
                fontsize = App.ScreenHeight / 17;
            }
            else if (Device.Idiom == TargetIdiom.Tablet)
            {
                fontsize = App.ScreenHeight / 12.5;
            }
            // Rows are two and a half times the font size, truncated to int because RowHeight is
            // an int.
            listView.RowHeight = (int)(fontsize * 2.5);
        }

        private void OnItemSelected(object sender, SelectedItemChangedEventArgs e)
        {
            var selectedItem = (EstiaTempItemSourceModel)e.SelectedItem;
            // While the auto switch is ON, a tap on an auto row does nothing; any other tap goes
            // on to the command.
            if (!(selectedItem.IsAutoList && SwitchAutoStatus == EstiaSwitchAutoStatusEnum.ON))
            {
                var command = OnTempItemSelected;
                if (command is null)
                    return;
                if (command.CanExecute(selectedItem))
                    command.Execute(selectedItem);
                // Queued on the main thread, so the restyle runs after this handler returns and
                // can see a SelectedItem the command may have changed.
                Device.BeginInvokeOnMainThread(() => UpdateListviewBySelectedItem(SelectedItem));
            }
        }

        private void UpdateListviewBySelectedItem(EstiaTempItemSourceModel selectedItem)
        {
            // With no selection or no rows, nothing is restyled or scrolled.
            if (selectedItem != null && ItemsSource != null)
            {
                foreach (var item in ItemsSource)
                {
                    // Rows match by Temperature value, not by reference, so every row with the
                    // same temperature is highlighted.
                    if (item.Temperature == selectedItem.Temperature)
                    {
                        // Auto rows keep their own Subheading and degree visibility; only numeric
                        // rows get the degree unit.
                        if (!item.IsAutoList)
                        {
                            item.Subheading = Resx.AppResources.C;
                            item.IsDegreeVisible = true;
                        }
                        // The highlighted row is larger on tablets: with ScreenHeight 800 it is
                        // 800 / 7.5 ≈ 106.7 on a tablet and 800 / 10.5 ≈ 76.2 elsewhere.
                        if (Device.Idiom == TargetIdiom.Tablet)
                        {
                            item.SelectedItemFontSize = App.ScreenHeight / 7.5;
                        }
                        else
                        {
                            item.SelectedItemFontSize = App.ScreenHeight / 10.5;
                        }
                        item.SelectedItemColor = Color.White;
                    }
                    else
                    {
                        // Rows that do not match go back to white at about half opacity, the base
                        // font size, and no subheading or degree, which undoes any earlier
                        // highlight.
                        item.SelectedItemColor = Color.FromHex("#7FFFFFFF");
                        item.SelectedItemFontSize = fontsize;
                        item.IsDegreeVisible = false;
                        item.Subheading = String.Empty;
                    }
                }
                // Scrolls with animation so the selected row sits in the middle of the list.
                Device.BeginInvokeOnMainThread(() => listView.ScrollTo(selectedItem, ScrollToPosition.Center, true));
            }
        }

        public System.Windows.Input.ICommand OnTempItemSelected
        {
            get => (System.Windows.Input.ICommand)GetValue(OnTempItemSelectedProperty);
            set => SetValue(OnTempItemSelectedProperty, value);
        }

        public ObservableCollection<EstiaTempItemSourceModel> ItemsSource
        {
            get => (ObservableCollection<EstiaTempItemSourceModel>)GetValue(ItemsSourceProperty);
            set => SetValue(ItemsSourceProperty, value);
        }

        /// <summary>
        /// A null new value fails the type test, so listView keeps showing the previous collection.
        /// </summary>
        private static void OnItemsSourceChanged(BindableObject bindable, object oldValue, object newValue)
        {
            if (bindable is EstiaTempListView control && newValue is ObservableCollection<EstiaTempItemSourceModel> newValueresult)
            {
                control.listView.ItemsSource = newValueresult;
            }
        }

        public EstiaTempItemSourceModel SelectedItem
        {
            get => (EstiaTempItemSourceModel)GetValue(SelectedItemProperty);
            set => SetValue(SelectedItemProperty, value);

        }

        /// <summary>
        /// Only a non-null model is passed on; clearing SelectedItem leaves listView's selection as
        /// it was.
        /// </summary>
        private static void SelectedItemPropertyChanged(BindableObject bindable, object oldValue, object newValue)
        {
            if (bindable is EstiaTempListView control)
            {
                if (newValue is EstiaTempItemSourceModel model)
                {
                    control.listView.SelectedItem = model;
                }
            }
        }

        public bool IsDisableListView
        {
            get => (bool)GetValue(IsDisableListViewProperty);
            set => SetValue(IsDisableListViewProperty, value);
        }

        /// <summary>
        /// The UI change is queued on the main thread because the binding can change from any
        /// thread. Disabling hides the list and the auto switch and shows "-". Enabling rebuilds
        /// the layout from the current SwitchAutoStatus.
        /// </summary>
        private static void IsDisableListViewPropertyChanged(BindableObject bindable, object oldValue, object newValue)
        {
            if (bindable is EstiaTempListView control && newValue is bool newStatus)
            {
                Device.BeginInvokeOnMainThread(() =>
                {
                    if (newStatus)
                    {
                        control.listView.IsVisible = false;
                        control.staticTempLayout.IsVisible = true;
                        control.TempLabel.Text = "-";
                        control.switchAuto.IsVisible = false;
                    }
                    else
                    {
                        control.UpdateListViewBySwitchAutoStatus(control, control.SwitchAutoStatus);
                    }
                });
            }
        }

        public bool IsProhibit
        {
            get => (bool)GetValue(IsProhibitProperty);
            set => SetValue(IsProhibitProperty, value);
        }

        /// <summary>
        /// Shows the prohibit image and locks the list. Setting it back to false enables the list
        /// again without checking IsZoneStatusOn.
        /// </summary>
        private static void IsProhibitPropertyChanged(BindableObject bindable, object oldValue, object newValue)
        {
            var control = (EstiaTempListView)bindable;
            if ((bool)newValue)
            {
                control.zoneProhibitImage.IsVisible = true;
                control.listView.IsEnabled = false;
            }
            else
            {
                control.zoneProhibitImage.IsVisible = false;
                control.listView.IsEnabled = true;
            }
        }

        public bool IsZoneStatusOn
        {
            get => (bool)GetValue(IsZoneStatusOnProperty);
            set => SetValue(IsZoneStatusOnProperty, value);
        }

        /// <summary>
        /// IsProhibit takes precedence, so a zone turned on stays locked while prohibited.
        /// Otherwise the list is enabled only while the zone is on.
        /// </summary>
        private static void IsZoneStatusOnPropertyChanged(BindableObject bindable, object oldValue, object newValue)
        {
            var control = (EstiaTempListView)bindable;
            if (control.IsProhibit)
            {
                control.listView.IsEnabled = false;
            }
            else
            {
                if ((bool)newValue)
                {
                    control.listView.IsEnabled = true;
                }
                else
                {
                    control.listView.IsEnabled = false;
                }
            }
        }

        public EstiaSwitchAutoStatusEnum SwitchAutoStatus
        {
            get => (EstiaSwitchAutoStatusEnum)GetValue(SwitchAutoStatusProperty);
            set => SetValue(SwitchAutoStatusProperty, value);
        }

        /// <summary>
        /// Shared by all instances and overwritten by each constructor; unselected rows use it as
        /// their font size.
        /// </summary>
        public static double fontsize;

        /// <summary>
        /// Ignored while the list is disabled; the status is applied later, when IsDisableListView
        /// turns false.
        /// </summary>
        private static void SwitchAutoStatusPropertyChanged(BindableObject bindable, object oldValue, object newValue)
        {
            if (bindable is EstiaTempListView control && newValue is EstiaSwitchAutoStatusEnum newStatus && !control.IsDisableListView)
            {
                control.UpdateListViewBySwitchAutoStatus(control, newStatus);
            }
        }

        /// <summary>
        /// Maps each auto status to a switch image and to the list or the static label. In every
        /// branch TempLabel reads "Auto", so that label stands for auto mode whenever it is
        /// visible.
        /// </summary>
        private void UpdateListViewBySwitchAutoStatus(EstiaTempListView control, EstiaSwitchAutoStatusEnum newStatus)
        {
            switch (newStatus)
            {
                // Only this branch sets Opacity to 1; the other branches leave the opacity as it
                // was.
                case EstiaSwitchAutoStatusEnum.ON:
                    {
                        control.switchAuto.Source = "sw_on_A";
                        control.switchAuto.IsVisible = true;
                        control.switchAuto.Opacity = 1;
                        control.listView.IsVisible = false;
                        control.staticTempLayout.IsVisible = true;
                        control.TempLabel.Text = "Auto";
                        break;
                    }
                // With auto off, the list can be chosen from and the static label is hidden.
                case EstiaSwitchAutoStatusEnum.OFF:
                    {
                        control.switchAuto.Source = "sw_off_A";
                        control.switchAuto.IsVisible = true;
                        control.listView.IsVisible = true;
                        control.staticTempLayout.IsVisible = false;
                        control.TempLabel.Text = "Auto";
                        break;
                    }
                // Locked auto-on state: the same layout as ON, but with the lock image.
                case EstiaSwitchAutoStatusEnum.PROHIBIT_ON:
                    {
                        control.switchAuto.Source = "sw_on_A_lock";
                        control.switchAuto.IsVisible = true;
                        control.listView.IsVisible = false;
                        control.staticTempLayout.IsVisible = true;
                        control.TempLabel.Text = "Auto";
                        break;
                    }
                case EstiaSwitchAutoStatusEnum.PROHIBIT_OFF:
                    {
                        control.switchAuto.Source = "sw_off_A_lock";
                        control.switchAuto.IsVisible = true;
                        control.listView.IsVisible = true;
                        control.staticTempLayout.IsVisible = false;
                        control.TempLabel.Text = "Auto";
                        break;
                    }
                // The greyed switch image is shown while the list stays visible and usable.
                case EstiaSwitchAutoStatusEnum.GRAYOUT:
                    {
                        control.switchAuto.Source = "sw_off_A_dis";
                        control.switchAuto.IsVisible = true;
                        control.listView.IsVisible = true;
                        control.staticTempLayout.IsVisible = false;
                        control.TempLabel.Text = "Auto";
                        break;
                    }
                // Any other value, such as DISABLE, hides the switch and the static label and
                // shows the list.
                default:
                    {
                        control.switchAuto.IsVisible = false;
                        control.staticTempLayout.IsVisible = false;
                        control.listView.IsVisible = true;
                        control.TempLabel.Text = "Auto";
                        break;
                    }
            }
        }

        public System.Windows.Input.ICommand SwitchAutoClicked
        {
            get => (System.Windows.Input.ICommand)GetValue(SwitchAutoClickedProperty);
            set => SetValue(SwitchAutoClickedProperty, value);
        }

        /// <summary>
        /// A null command is not passed on, so the switch keeps its previous command.
        /// </summary>
        private static void SwitchAutoCommandUpdated(BindableObject bindable, object oldValue, object newValue)
        {
            if (bindable is EstiaTempListView control && newValue is System.Windows.Input.ICommand command)
            {
                control.switchAuto.Command = command;
            }
        }
    }
}
