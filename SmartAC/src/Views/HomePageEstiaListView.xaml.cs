/*
 * Wraps a ListView that picks a header or child template for each row, and exposes bindable
 * properties through which a page supplies the items and the commands. Setting ItemsSource passes
 * the collection to the inner list. Selecting a row sets SelectedItem, and its change handler
 * mirrors the item back to the list and runs OnItemTapped. The row templates reach this control by
 * name to bind their power, add-unit and menu taps to the three command properties, so a tap does
 * nothing until the matching command is set.
 */
using System.Collections.ObjectModel;
using System.Windows.Input;
using SmartAC.Models.EstiaModels;
using Xamarin.Forms;

namespace SmartAC.Views
{
    public partial class HomePageEstiaListView : ContentView
    {
        /// <summary>
        /// Two-way by default; the change handler forwards each new collection to the inner list.
        /// </summary>
        public static readonly BindableProperty ItemsSourceProperty =
            BindableProperty.Create(nameof(ItemsSource), typeof(ObservableCollection<EstiaListItemModel>),
                typeof(HomePageEstiaListView), null, BindingMode.TwoWay, propertyChanged: ItemsSourcePropertyChanged);

        public static readonly BindableProperty SelectedItemProperty =
            BindableProperty.Create(nameof(SelectedItem), typeof(EstiaListItemModel), typeof(HomePageEstiaListView), null, BindingMode.TwoWay,
                propertyChanged: SelectedItemPropertyChanged);

        public static readonly BindableProperty OnItemTappedProperty =
            BindableProperty.Create(nameof(OnItemTapped), typeof(ICommand), typeof(HomePageEstiaListView), null, BindingMode.OneWay);

        /// <summary>
        /// Each row's power button runs this command with that row's item as parameter.
        /// </summary>
        public static readonly BindableProperty StatusButtonCommandProperty =
            BindableProperty.Create(nameof(StatusButtonCommand), typeof(ICommand), typeof(HomePageEstiaListView), null, BindingMode.OneWay);

        public static readonly BindableProperty AddAcCommandProperty =
            BindableProperty.Create(nameof(AddAcCommand), typeof(ICommand), typeof(HomePageEstiaListView), null, BindingMode.OneWay);

        public static readonly BindableProperty GroupContextMenuCommandProperty =
            BindableProperty.Create(nameof(GroupContextMenuCommand), typeof(ICommand), typeof(HomePageEstiaListView), null, BindingMode.OneWay);

        public HomePageEstiaListView()
        {
            InitializeComponent();
        }

        public ObservableCollection<EstiaListItemModel> ItemsSource
        {
            get => (ObservableCollection<EstiaListItemModel>)GetValue(ItemsSourceProperty);
            set => SetValue(ItemsSourceProperty, value);
        }

        /// <summary>
        /// Only a non-null collection is forwarded, so setting null leaves the inner list showing
        /// its previous collection.
        /// </summary>
        static void ItemsSourcePropertyChanged(BindableObject bindable, object oldValue, object newValue)
        {
            if (bindable is HomePageEstiaListView control)
            {
                if (newValue is ObservableCollection<EstiaListItemModel> source)
                {
                    control.listView.ItemsSource = source;
                }
            }
        }

        /// <summary>
        /// Routes the list's selection into SelectedItem so its change handler runs OnItemTapped; a
        /// deselection arrives as null and clears the selection.
        /// </summary>
        void OnItemSelected(object sender, SelectedItemChangedEventArgs e)
        {
            var item = (EstiaListItemModel)e.SelectedItem;
            this.SelectedItem = item;
        }

        public EstiaListItemModel SelectedItem
        {
            get => (EstiaListItemModel)GetValue(SelectedItemProperty);
            set => SetValue(SelectedItemProperty, value);
        }

        /// <summary>
        /// Writing listView.SelectedItem here raises ItemSelected again, which sets SelectedItem to
        /// the same item; a bindable property skips its change callback when the value is equal, so
        /// the round trip stops there and the command runs once.
        /// </summary>
        static void SelectedItemPropertyChanged(BindableObject bindable, object oldValue, object newValue)
        {
            if (bindable is HomePageEstiaListView control)
            {
                if (newValue is EstiaListItemModel item)
                {
                    control.listView.SelectedItem = item;
                    // The command gets the selected item; nothing runs when no command is bound or
                    // CanExecute returns false.
                    if (control?.GetValue(HomePageEstiaListView.OnItemTappedProperty) is ICommand execCommand)
                    {
                        if (execCommand.CanExecute(newValue))
                            execCommand.Execute(newValue);
                    }
                }
                else
                {
                    control.listView.SelectedItem = null;
                }
            }
        }

        public ICommand OnItemTapped
        {
            get => (ICommand)GetValue(OnItemTappedProperty);
            set => SetValue(OnItemTappedProperty, value);
        }

        public ICommand StatusButtonCommand
        {
            get => (ICommand)GetValue(StatusButtonCommandProperty);
            set => SetValue(StatusButtonCommandProperty, value);
        }

        public ICommand AddAcCommand
        {
            get => (ICommand)GetValue(AddAcCommandProperty);
            set => SetValue(AddAcCommandProperty, value);
        }

        public ICommand GroupContextMenuCommand
        {
            get => (ICommand)GetValue(GroupContextMenuCommandProperty);
            set => SetValue(GroupContextMenuCommandProperty, value);
        }
    }
}
