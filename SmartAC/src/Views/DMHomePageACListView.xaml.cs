/*
 * Wraps a ListView of HomeAcBindableGroup rows and exposes bindable properties through which a
 * host page supplies the items, the selection and the commands. The row template binds its power
 * button, add-unit icon and menu to this view's command properties by referencing the root
 * element, and passes each row's item as the command parameter. A row selection goes from the
 * list's ItemSelected event into SelectedItem. SelectedItem's change handler pushes the item back
 * to the list and then runs OnItemTapped.
 */
using System;
using System.Collections.ObjectModel;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using SmartAC.Models.ACServices;
using System.Windows.Input;
using SmartAC.CustomControls;

namespace SmartAC.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class DMHomePageACListView : ContentView
    {
        /// <summary>
        /// The change callback copies each new collection straight into the inner list's
        /// ItemsSource.
        /// </summary>
        public static readonly BindableProperty ItemsSourceProperty = BindableProperty.Create(propertyName: nameof(ItemsSource), returnType: typeof(ObservableCollection<HomeAcBindableGroup>), declaringType: typeof(DMHomePageACListView), defaultValue: null, defaultBindingMode: BindingMode.TwoWay, propertyChanged: ItemsSourcePropertyChanged);
        /// <summary>
        /// TwoWay by default so that a row picked in the list reaches the host's bound property.
        /// </summary>
        public static readonly BindableProperty SelectedItemProperty = BindableProperty.Create(propertyName: nameof(SelectedItem), returnType: typeof(HomeAcBindableGroup), declaringType: typeof(DMHomePageACListView), defaultValue: null, defaultBindingMode: BindingMode.TwoWay, propertyChanged: SelectedItemPropertyChanged);
        public static readonly BindableProperty OnItemTappedProperty = BindableProperty.Create(propertyName: nameof(OnItemTapped), returnType: typeof(ICommand), declaringType: typeof(DMHomePageACListView), defaultValue: null, defaultBindingMode: BindingMode.OneWay);
        /// <summary>
        /// Read only by the row template's bindings, which pass the row's HomeAcBindableGroup as
        /// the parameter.
        /// </summary>
        public static readonly BindableProperty StatusButtonCommandProperty = BindableProperty.Create(propertyName: nameof(StatusButtonCommand), returnType: typeof(ICommand), declaringType: typeof(DMHomePageACListView), defaultValue: null, defaultBindingMode: BindingMode.OneWay);
        public static readonly BindableProperty AddAcCommandProperty = BindableProperty.Create(propertyName: nameof(AddAcCommand), returnType: typeof(ICommand), declaringType: typeof(DMHomePageACListView), defaultValue: null, defaultBindingMode: BindingMode.OneWay);
        public static readonly BindableProperty GroupContextMenuCommandProperty = BindableProperty.Create(propertyName: nameof(GroupContextMenuCommand), returnType: typeof(ICommand), declaringType: typeof(DMHomePageACListView), defaultValue: null, defaultBindingMode: BindingMode.OneWay);

        public DMHomePageACListView()
        {
            InitializeComponent();
        }

        public ObservableCollection<HomeAcBindableGroup> ItemsSource
        {
            get { return (ObservableCollection<HomeAcBindableGroup>)GetValue(ItemsSourceProperty); }
            set { SetValue(ItemsSourceProperty, value); }
        }

        static void ItemsSourcePropertyChanged(BindableObject bindable, object oldValue, object newValue)
        {
            var control = bindable as DMHomePageACListView;
            if (control != null)
            {
                // A null or differently typed value fails this match, so the list keeps its
                // previous items rather than being cleared.
                if (newValue is ObservableCollection<HomeAcBindableGroup> itmes)
                {
                    control.listView.ItemsSource = itmes;
                }
            }
        }

        void OnItemSelected(System.Object sender, SelectedItemChangedEventArgs e)
        {
            // When the list's selection is cleared, e.SelectedItem is null, so SelectedItem also
            // becomes null.
            var itemSelected = (HomeAcBindableGroup)e.SelectedItem;
            SelectedItem = itemSelected;
        }

        public HomeAcBindableGroup SelectedItem
        {
            get { return (HomeAcBindableGroup)GetValue(SelectedItemProperty); }
            set { SetValue(SelectedItemProperty, value); }
        }
        static void SelectedItemPropertyChanged(BindableObject bindable, object oldValue, object newValue)
        {
            var control = bindable as DMHomePageACListView;
            if (control != null)
            {
                // The callback runs only when the value actually changes. Tapping the row that is
                // already selected therefore does not run OnItemTapped again.
                if (newValue is HomeAcBindableGroup itemSeleced)
                {
                    // This raises ItemSelected, which writes the same item back to SelectedItem.
                    // Because the value is unchanged, this callback does not fire again, so there
                    // is no loop.
                    control.listView.SelectedItem = itemSeleced;
                    if (control?.GetValue(OnItemTappedProperty) is ICommand onItemtapsCommand)
                    {
                        // The tapped row is handed to the command both for the CanExecute check
                        // and for Execute.
                        if (onItemtapsCommand.CanExecute(newValue))
                            onItemtapsCommand.Execute(newValue);
                    }
                }
                else
                {
                    // A null or non-group value removes the highlight from the list without
                    // running any command.
                    control.listView.SelectedItem = null;
                }
            }
        }

        public ICommand OnItemTapped
        {
            get { return (ICommand)GetValue(OnItemTappedProperty); }
            set { SetValue(OnItemTappedProperty, value); }
        }

        public ICommand StatusButtonCommand
        {
            get { return (ICommand)GetValue(StatusButtonCommandProperty); }
            set { SetValue(StatusButtonCommandProperty, value); }
        }

        public ICommand AddAcCommand
        {
            get { return (ICommand)GetValue(AddAcCommandProperty); }
            set { SetValue(AddAcCommandProperty, value); }
        }

        public ICommand GroupContextMenuCommand
        {
            get { return (ICommand)GetValue(GroupContextMenuCommandProperty); }
            set { SetValue(GroupContextMenuCommandProperty, value); }
        }
    }
}
