/*
 * Builds the Xamarin.Forms cells for a list of selectable options in code rather than XAML, each
 * factory returning a freshly built ViewCell typed as object. Option cells show a green circle
 * marker and a title, and group header cells show a bold name above a styled divider. The Title,
 * Name and IsSelected bindings resolve against whatever BindingContext each cell receives. The
 * divider style comes from FindStaticResource, which searches the page's resources before the
 * application's.
 */
using Xamarin.Forms;
using Xamarin.Forms.Internals;

namespace SmartAC.Views
{
    public partial class ACOperationSettingsPage : ContentPage
    {
        private object CreateOptionSeparatorCell()
        {
            // An empty Grid at half a unit of height, so the row acts as a thin spacer with no
            // content of its own.
            var separator = new Grid();
            var cell = new ViewCell();
            cell.Height = 0.5;
            cell.View = separator;
            return cell;
        }

        private object CreateOptionCell()
        {
            var uncheckbox = new Label();
            var checkbox = new Label();
            var markGrid = new Grid();
            var titleLabel = new Label();
            var layout = new StackLayout();
            var cell = new ViewCell();

            var nameScope = new NameScope();
            // Registering both marker labels in a scope owned by this cell lets each cell instance
            // resolve "uncheckbox" and "checkbox" to its own labels without clashing with other
            // cells.
            NameScope.SetNameScope(cell, nameScope);
            ((INameScope)nameScope).RegisterName("uncheckbox", uncheckbox);
            // The name is copied into StyleId only if nothing has set one yet.
            if (uncheckbox.StyleId == null)
            {
                uncheckbox.StyleId = "uncheckbox";
            }
            ((INameScope)nameScope).RegisterName("checkbox", checkbox);
            if (checkbox.StyleId == null)
            {
                checkbox.StyleId = "checkbox";
            }

            layout.Orientation = StackOrientation.Horizontal;
            layout.HorizontalOptions = LayoutOptions.FillAndExpand;
            layout.VerticalOptions = LayoutOptions.Center;

            // Both markers go into this one Grid with no rows or columns defined, so they share
            // the same cell and the filled dot is drawn on top of the hollow ring.
            markGrid.HorizontalOptions = LayoutOptions.Start;
            markGrid.Margin = new Thickness(20.0, 5.0, 0.0, 5.0);

            uncheckbox.Text = "○";
            uncheckbox.FontSize = 25.0;
            uncheckbox.TextColor = Color.Green;
            uncheckbox.VerticalTextAlignment = TextAlignment.Center;
            markGrid.Children.Add(uncheckbox);

            checkbox.Text = "●";
            checkbox.FontSize = 25.0;
            checkbox.TextColor = Color.Green;
            // When IsSelected is false the dot is hidden and only the ring shows, which is how
            // selection is displayed.
            checkbox.SetBinding(VisualElement.IsVisibleProperty, new Binding("IsSelected"));
            checkbox.VerticalTextAlignment = TextAlignment.Center;
            markGrid.Children.Add(checkbox);

            layout.Children.Add(markGrid);

            titleLabel.Margin = new Thickness(14.0, 10.0);
            titleLabel.SetBinding(Label.TextProperty, new Binding("Title"));
            titleLabel.FontSize = Device.GetNamedSize(NamedSize.Large, typeof(Label));
            titleLabel.VerticalTextAlignment = TextAlignment.Center;
            titleLabel.HorizontalOptions = LayoutOptions.Start;
            layout.Children.Add(titleLabel);

            cell.View = layout;
            return cell;
        }

        private object CreateGroupSeparatorCell()
        {
            // Built the same way as the option separator, so both separators look identical.
            var separator = new Grid();
            var cell = new ViewCell();
            cell.Height = 0.5;
            cell.View = separator;
            return cell;
        }

        private object CreateGroupHeaderCell()
        {
            var nameLabel = new Label();
            var divider = new BoxView();
            var layout = new StackLayout();
            var cell = new ViewCell();

            layout.HorizontalOptions = LayoutOptions.FillAndExpand;
            layout.VerticalOptions = LayoutOptions.Center;

            nameLabel.Margin = new Thickness(14.0, 10.0);
            nameLabel.SetBinding(Label.TextProperty, new Binding("Name"));
            nameLabel.FontSize = Device.GetNamedSize(NamedSize.Medium, typeof(Label));
            nameLabel.VerticalTextAlignment = TextAlignment.Center;
            nameLabel.HorizontalOptions = LayoutOptions.Start;
            nameLabel.TextColor = Color.Black;
            nameLabel.FontAttributes = FontAttributes.Bold;
            layout.Children.Add(nameLabel);

            // If the key is found nowhere, FindStaticResource returns null, the cast yields null
            // and the divider gets no explicit style.
            divider.Style = FindStaticResource("BoxViewStyle") as Style;
            layout.Children.Add(divider);

            cell.View = layout;
            return cell;
        }

        private object FindStaticResource(string key)
        {
            object value;
            // Page resources are checked first, so a page entry with the same key overrides the
            // application's.
            if (Resources != null && Resources.TryGetValue(key, out value))
            {
                return value;
            }
            if (Application.Current != null && Application.Current.Resources != null && Application.Current.Resources.TryGetValue(key, out value))
            {
                return value;
            }
            return null;
        }
    }
}
