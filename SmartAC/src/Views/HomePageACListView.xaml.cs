/*
 * Wraps a ListView of HomeAcBindableGroup rows and exposes bindable properties that let a hosting
 * page supply the rows and the commands. A new ItemsSource is pushed into the inner listView. A
 * row selection flows from OnItemSelected into SelectedItem, whose change handler mirrors it back
 * onto the list and runs OnItemTapped. Each row's power button, add-unit image and context-menu
 * area bind to the other three commands, with the row item as parameter.
 */
using System.Collections.ObjectModel;
using System.Windows.Input;

using Xamarin.Forms;
using Xamarin.Forms.Xaml;

using SmartAC.Models.ACServices;

namespace SmartAC.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class HomePageACListView : ContentView
    {
        public static readonly BindableProperty ItemsSourceProperty = BindableProperty.Create(propertyName: "ItemsSource", returnType: typeof(ObservableCollection<HomeAcBindableGroup>), declaringType: typeof(HomePageACListView), defaultValue: null, defaultBindingMode: BindingMode.TwoWay, propertyChanged: ItemsSourcePropertyChanged);
        public ObservableCollection<HomeAcBindableGroup> ItemsSource { get => (ObservableCollection<HomeAcBindableGroup>)GetValue(ItemsSourceProperty); set => SetValue(ItemsSourceProperty, value); }


        /// <summary>
        /// Only a non-null ObservableCollection is copied into listView. Setting the property to
        /// null fails the pattern match, so the previous rows stay shown.
        /// </summary>
        static void ItemsSourcePropertyChanged(BindableObject bindable, object oldValue, object newValue)
        {
            HomePageACListView control = bindable as HomePageACListView;

            if (control != null)
            {
                if (newValue is ObservableCollection<HomeAcBindableGroup> list)
                    control.listView.ItemsSource = list;
            }
        }

        public static readonly BindableProperty SelectedItemProperty = BindableProperty.Create(propertyName: "SelectedItem", returnType: typeof(HomeAcBindableGroup), declaringType: typeof(HomePageACListView), defaultValue: null, defaultBindingMode: BindingMode.TwoWay, propertyChanged: SelectedItemPropertyChanged);

        public HomeAcBindableGroup SelectedItem { get => (HomeAcBindableGroup)GetValue(SelectedItemProperty); set => SetValue(SelectedItemProperty, value); }

        /// <summary>
        /// Routing list taps through SelectedItem gives taps and values bound from the page one
        /// shared path to the command.
        /// </summary>
        void OnItemSelected(object sender, SelectedItemChangedEventArgs e)
        {
            HomeAcBindableGroup item = (HomeAcBindableGroup)e.SelectedItem; SelectedItem = item;
        }
        /// <summary>
        /// The handler runs only when the stored value actually changes, so setting the same item
        /// again neither re-selects it nor re-runs the command.
        /// </summary>
        static void SelectedItemPropertyChanged(BindableObject bindable, object oldValue, object newValue)
        {
            HomePageACListView control = bindable as HomePageACListView;
            if (control != null)
            {
                if (newValue is HomeAcBindableGroup listItem)
                {
                    control.listView.SelectedItem = listItem;
                    // With no command bound, the selection is still mirrored onto the list and the
                    // method returns quietly.
                    ICommand itemTappedCommand = (ICommand)control?.GetValue(OnItemTappedProperty);
                    if (itemTappedCommand == null)
                        return;

                    // The selected item is both the CanExecute argument and the Execute argument.
                    if (itemTappedCommand.CanExecute(newValue))
                        itemTappedCommand.Execute(newValue);
                }
                else control.listView.SelectedItem = null;
            }
        }
        /// <summary>
        /// No binding mode is given, so the default OneWay applies. No change handler is needed
        /// because the command is read at the moment of selection.
        /// </summary>
        public static readonly BindableProperty OnItemTappedProperty = BindableProperty.Create(propertyName: nameof(OnItemTapped), returnType: typeof(ICommand), declaringType: typeof(HomePageACListView), (object)null, propertyChanged: null);

        public ICommand OnItemTapped { get => (ICommand)GetValue(OnItemTappedProperty); set => SetValue(OnItemTappedProperty, value); }

        /// <summary>
        /// The template binds each row's ButtonWithSpinner to this command, with the row item as
        /// CommandParameter.
        /// </summary>
        public static readonly BindableProperty StatusButtonCommandProperty = BindableProperty.Create(propertyName: nameof(StatusButtonCommand), returnType: typeof(ICommand), declaringType: typeof(HomePageACListView), (object)null, propertyChanged: null);

        public ICommand StatusButtonCommand { get => (ICommand)GetValue(StatusButtonCommandProperty); set => SetValue(StatusButtonCommandProperty, value); }

        /// <summary>
        /// The template binds the add_ac_48 image's tap to this command, passing the row item.
        /// </summary>
        public static readonly BindableProperty AddAcCommandProperty = BindableProperty.Create(propertyName: nameof(AddAcCommand), returnType: typeof(ICommand), declaringType: typeof(HomePageACListView), (object)null, propertyChanged: null);

        public ICommand AddAcCommand { get => (ICommand)GetValue(AddAcCommandProperty); set => SetValue(AddAcCommandProperty, value); }

        /// <summary>
        /// The template binds the tap on the trailing more_vert_new area to this command, passing
        /// the row item.
        /// </summary>
        public static readonly BindableProperty GroupContextMenuCommandProperty = BindableProperty.Create(propertyName: nameof(GroupContextMenuCommand), returnType: typeof(ICommand), declaringType: typeof(HomePageACListView), (object)null, propertyChanged: null);

        public ICommand GroupContextMenuCommand { get => (ICommand)GetValue(GroupContextMenuCommandProperty); set => SetValue(GroupContextMenuCommandProperty, value); }

        public HomePageACListView()
        {
            InitializeComponent();
        }
    }
}
