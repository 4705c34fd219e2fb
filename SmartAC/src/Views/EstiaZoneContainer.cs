/*
 * Turns a bound collection of EstiaZoneModel into a one-row grid of EstiaZoneCard views, one
 * equal-width column per zone. Setting Zones to a new collection drops all cards and columns and
 * builds them again. Each card gets a tap handler that forwards the card to the ZoneCardClicked
 * command.
 */
using System.Collections.ObjectModel;
using System.Windows.Input;
using SmartAC.Models.EstiaModels;
using Xamarin.Forms;

namespace SmartAC.Views
{
    /// <summary>
    /// Lays the zones of the operation page side by side, one EstiaZoneCard per column.
    /// A tap on a card runs ZoneCardClicked with the card as parameter.
    /// </summary>
    public class EstiaZoneContainer : Grid
    {
        /// <summary>
        /// The rebuild runs only when the property gets a different collection. Items added to or
        /// removed from the same collection leave the cards as they are, since no CollectionChanged
        /// handler is attached.
        /// </summary>
        public static readonly BindableProperty ZonesProperty =
            BindableProperty.Create(
                nameof(Zones),
                typeof(ObservableCollection<EstiaZoneModel>),
                typeof(EstiaZoneContainer),
                null,
                BindingMode.OneWay,
                propertyChanged: OnZonesChanged);

        public ObservableCollection<EstiaZoneModel> Zones
        {
            get => (ObservableCollection<EstiaZoneModel>)GetValue(ZonesProperty);
            set => SetValue(ZonesProperty, value);
        }

        public static readonly BindableProperty ZoneCardClickedProperty =
            BindableProperty.Create(
                nameof(ZoneCardClicked),
                typeof(ICommand),
                typeof(EstiaZoneContainer),
                null);

        public ICommand ZoneCardClicked
        {
            get => (ICommand)GetValue(ZoneCardClickedProperty);
            set => SetValue(ZoneCardClickedProperty, value);
        }

        /// <summary>
        /// Rebuilds the cards when the collection is replaced (the view model replaces it on every refresh).
        /// </summary>
        private static void OnZonesChanged(BindableObject bindable, object oldValue, object newValue)
        {
            EstiaZoneContainer container = bindable as EstiaZoneContainer;
            container.Children.Clear();
            container.ColumnDefinitions.Clear();
            if (newValue is ObservableCollection<EstiaZoneModel> zones)
            {
                for (int i = 0; i < zones.Count; i++)
                {
                    // Star widths share the grid equally, so three zones get a third each.
                    container.ColumnDefinitions.Add(new ColumnDefinition() { Width = GridLength.Star });
                    EstiaZoneCard card = new EstiaZoneCard(zones[i]);
                    TapGestureRecognizer tap = new TapGestureRecognizer();
                    // The handler reads ZoneCardClicked at tap time, so a command bound after the
                    // cards were built still gets taps. A null command, or CanExecute returning
                    // false, makes the tap do nothing.
                    tap.Tapped += (sender, e) =>
                    {
                        if (container.ZoneCardClicked?.CanExecute(card) == true)
                        {
                            container.ZoneCardClicked.Execute(card);
                        }
                    };
                    card.GestureRecognizers.Add(tap);
                    container.Children.Add(card, i, 0);
                }
            }
        }
    }
}
