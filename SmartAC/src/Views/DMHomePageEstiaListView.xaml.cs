/*
 * Wraps an inner ListView named listView and exposes its data, selection and row actions as
 * bindable properties. Setting ItemsSource pushes the collection into listView. A row picked in
 * listView flows through OnItemSelected into SelectedItem. The change callback for SelectedItem
 * then mirrors the value back onto listView and runs OnItemTapped with that item.
 */
using SmartAC.Models.EstiaModels;
using System.Collections.ObjectModel;
using System.Windows.Input;

using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace SmartAC.Views
{
	public partial class DMHomePageEstiaListView : ContentView
	{

		public DMHomePageEstiaListView()
		{
			// Builds listView from the markup; the change callbacks below dereference it.
			InitializeComponent();
		}

        /// <summary>
        /// TwoWay by default, so a binding on this property also receives values written to it
        /// here.
        /// </summary>
        public static readonly BindableProperty ItemsSourceProperty =
            BindableProperty.Create(nameof(ItemsSource), typeof(ObservableCollection<EstiaListItemModel>), typeof(DMHomePageEstiaListView),
                defaultBindingMode: BindingMode.TwoWay, propertyChanged: ItemsSourcePropertyChanged);

        public static readonly BindableProperty SelectedItemProperty =
            BindableProperty.Create(nameof(SelectedItem), typeof(EstiaListItemModel), typeof(DMHomePageEstiaListView),
                propertyChanged: SelectedItemPropertyChanged, defaultBindingMode: BindingMode.TwoWay);

        public static readonly BindableProperty OnItemTappedProperty =
            BindableProperty.Create(nameof(OnItemTapped), typeof(ICommand), typeof(DMHomePageEstiaListView),
                defaultBindingMode: BindingMode.OneWay);

        /// <summary>
        /// These command properties are never read in this class; the row templates bind to them by
        /// reference to this control and pass the row's item as the parameter.
        /// </summary>
        public static readonly BindableProperty StatusButtonCommandProperty =
            BindableProperty.Create(nameof(StatusButtonCommand), typeof(ICommand), typeof(DMHomePageEstiaListView),
                defaultBindingMode: BindingMode.OneWay);

        public static readonly BindableProperty AddAcCommandProperty =
            BindableProperty.Create(nameof(AddAcCommand), typeof(ICommand), typeof(DMHomePageEstiaListView),
                defaultBindingMode: BindingMode.OneWay);

        public static readonly BindableProperty GroupContextMenuCommandProperty =
            BindableProperty.Create(nameof(GroupContextMenuCommand), typeof(ICommand), typeof(DMHomePageEstiaListView),
                defaultBindingMode: BindingMode.OneWay);

        public ObservableCollection<EstiaListItemModel> ItemsSource
        {
            get => (ObservableCollection<EstiaListItemModel>)GetValue(ItemsSourceProperty);
            set => SetValue(ItemsSourceProperty, value);
        }

        private static void ItemsSourcePropertyChanged(BindableObject bindable,
            object oldValue, object newValue)
        {
            // A null or non-matching new value fails both patterns and is ignored, so listView
            // keeps showing the previous collection.
            if (bindable is DMHomePageEstiaListView homepageEstiaListView &&
                newValue is ObservableCollection<EstiaListItemModel> itemSource)
            {
                homepageEstiaListView.listView.ItemsSource = itemSource;
            }
        }

        private void OnItemSelected(object sender, SelectedItemChangedEventArgs e)
        {
            // When listView deselects, e.SelectedItem is null; the cast then yields null and
            // SelectedItem is cleared.
            var item = (EstiaListItemModel)e.SelectedItem;
            SelectedItem = item;
        }

        public EstiaListItemModel SelectedItem
        {
            get => (EstiaListItemModel)GetValue(SelectedItemProperty);
            set => SetValue(SelectedItemProperty, value);
        }

        /// <summary>
        /// Change callbacks run only when the value differs, so re-picking the already selected
        /// item does not run OnItemTapped again. Writing listView.SelectedItem raises
        /// OnItemSelected with the same item, and that second write stops there for the same
        /// reason.
        /// </summary>
        private static void SelectedItemPropertyChanged(BindableObject bindable, object oldValue, object newValue)
        {
            if (bindable is DMHomePageEstiaListView homepageEstiaListView)
            {
                if (newValue is EstiaListItemModel item)
                {
                    homepageEstiaListView.listView.SelectedItem = item;
                    var command = (ICommand)homepageEstiaListView.GetValue(OnItemTappedProperty);

                    // The command may be unset or refuse the item, in which case the row is still
                    // selected but nothing runs.
                    if (command != null && command.CanExecute(newValue))
                        command.Execute(newValue);

                    return;
                }
                else
                {
                    // A null value only clears the highlight in listView and never runs the tap
                    // command.
                    homepageEstiaListView.listView.SelectedItem = null;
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
