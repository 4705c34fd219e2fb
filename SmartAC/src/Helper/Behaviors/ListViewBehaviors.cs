/*
 * Attached properties let XAML bind a selection command and a two-way selected item to a ListView.
 * Setting Command1 hooks the list's ItemSelected event to OnItemSelected. That handler writes the
 * new selection into SelectedItem and then runs the command. Setting SelectedItem from the view
 * model pushes the value into the ListView. The list only reports its selection back to
 * SelectedItem while a Command1 is set, because the handler is hooked only then.
 */
using System.Windows.Input;
using Xamarin.Forms;

namespace SmartAC.Helper.Behaviors
{
    /// <summary>
    /// Attached properties for a ListView: SelectedItem follows the list's selection and Command1 runs with the selected item.
    /// </summary>
    public static class ListViewBehaviors
    {
        public static readonly BindableProperty Command1Property =
            BindableProperty.CreateAttached("Command1", typeof(ICommand), typeof(ListViewBehaviors), null,
                propertyChanged: OnCommand1Changed);

        public static readonly BindableProperty SelectedItemProperty =
            BindableProperty.CreateAttached("SelectedItem", typeof(object), typeof(ListViewBehaviors), null,
                BindingMode.TwoWay, propertyChanged: OnSelectedItemChanged);

        public static ICommand GetCommand1(BindableObject view) => (ICommand)view.GetValue(Command1Property);

        public static void SetCommand1(BindableObject view, ICommand value) => view.SetValue(Command1Property, value);

        public static object GetSelectedItem(BindableObject view) => view.GetValue(SelectedItemProperty);

        public static void SetSelectedItem(BindableObject view, object value) => view.SetValue(SelectedItemProperty, value);

        static void OnCommand1Changed(BindableObject bindable, object oldValue, object newValue)
        {
            if (bindable is ListView listView)
            {
                // Removing the handler first keeps exactly one subscription when the command is
                // replaced. A null command leaves the event unhooked.
                listView.ItemSelected -= OnItemSelected;
                if (newValue != null)
                {
                    listView.ItemSelected += OnItemSelected;
                }
            }
        }

        static void OnSelectedItemChanged(BindableObject bindable, object oldValue, object newValue)
        {
            // The comparison stops a loop: a selection in the list sets SelectedItem, which would
            // otherwise assign the same item back.
            if (bindable is ListView listView && listView.SelectedItem != newValue)
            {
                listView.SelectedItem = newValue;
            }
        }

        static void OnItemSelected(object sender, SelectedItemChangedEventArgs e)
        {
            var listView = (ListView)sender;
            SetSelectedItem(listView, e.SelectedItem);
            var command = GetCommand1(listView);
            // Deselecting, which gives a null item, still clears SelectedItem but runs no command.
            if (e.SelectedItem != null && command != null && command.CanExecute(e.SelectedItem))
            {
                command.Execute(e.SelectedItem);
            }
        }
    }
}
