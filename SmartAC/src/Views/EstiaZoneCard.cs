/*
 * Builds a framed card for one EstiaZoneModel, which also becomes the card's BindingContext.
 * Title, background and lock visibility are read from the model once, here. Icon, temperature and
 * mode are bound by property name, so only those three follow later changes that the model raises.
 * EstiaZoneContainer makes one card per zone and passes the card to its tap command.
 */
using SmartAC.common;
using SmartAC.Models.EstiaModels;
using Xamarin.Forms;

namespace SmartAC.Views
{
    /// <summary>
    /// One zone (zone 1, zone 2 or hot water) of the operation page: title, icon, temperature and mode.
    /// </summary>
    public class EstiaZoneCard : Frame
    {
        /// <summary>
        /// The zone this card shows; the zone tap command reads it.
        /// </summary>
        public Constants.ESTIA_ZONE ZoneType { get; }

        public EstiaZoneCard(EstiaZoneModel zone)
        {
            ZoneType = zone.Zone;
            BindingContext = zone;
            Padding = new Thickness(4);
            CornerRadius = 6;
            HasShadow = false;
            BorderColor = Color.White;
            // IsActive is read once, so a changed highlight shows only on a newly built card.
            // Active zones get white at alpha 0.3 over the page, and other zones get no fill.
            BackgroundColor = zone.IsActive ? Color.FromRgba(255, 255, 255, 0.3) : Color.Transparent;

            Label title = new Label() { Text = zone.Title, TextColor = Color.White, HorizontalTextAlignment = TextAlignment.Center };
            Image icon = new Image() { WidthRequest = 16, HeightRequest = 16, HorizontalOptions = LayoutOptions.Center };
            icon.SetBinding(Image.SourceProperty, nameof(EstiaZoneModel.Icon));
            Label temp = new Label() { TextColor = Color.White, FontSize = 20, HorizontalTextAlignment = TextAlignment.Center };
            temp.SetBinding(Label.TextProperty, nameof(EstiaZoneModel.Temp));
            Label mode = new Label() { TextColor = Color.White, HorizontalTextAlignment = TextAlignment.Center };
            mode.SetBinding(Label.TextProperty, nameof(EstiaZoneModel.Mode));
            Image prohibit = new Image()
            {
                Source = "lock_24",
                WidthRequest = 16,
                HeightRequest = 16,
                HorizontalOptions = LayoutOptions.Start,
                IsVisible = zone.IsProhibit
            };

            Content = new StackLayout()
            {
                Spacing = 2,
                Children = { title, icon, temp, mode, prohibit }
            };
        }
    }
}
