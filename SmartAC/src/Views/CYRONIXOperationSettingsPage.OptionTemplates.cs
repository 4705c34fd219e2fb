/*
 * Builds the row templates for the page's two lists: option rows with a round selection mark and a
 * title, command rows with a bold name above a styled divider line, and a separator template for
 * each list. Each template builds fresh views for every cell and binds them by property name to
 * that row's item, so option items need IsSelected and Title, and command items need Name.
 */
using SmartAC.Helper;
using SmartAC.Translate;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace SmartAC.Views
{
	public partial class CYRONIXOperationSettingsPage : ContentPage
	{
		private DataTemplate CreateOptionSeparatorTemplate()
		{
			// Empty cell with a height of half a unit, so only a thin gap shows between rows.
			return new DataTemplate(() => new ViewCell
			{
				Height = 0.5,
				View = new Grid()
			});
		}

		private DataTemplate CreateOptionTemplate()
		{
			return new DataTemplate(() =>
			{
				var uncheckbox = new Label
				{
					StyleId = "uncheckbox",
					Text = "○",
					FontSize = 25,
					TextColor = Color.Green,
					VerticalTextAlignment = TextAlignment.Center
				};

				// The filled mark sits in the same grid cell as the hollow one and covers it only
				// while IsSelected is true, so a selected row shows a filled circle.
				var checkbox = new Label
				{
					StyleId = "checkbox",
					Text = "●",
					FontSize = 25,
					TextColor = Color.Green,
					VerticalTextAlignment = TextAlignment.Center
				};
				checkbox.SetBinding(VisualElement.IsVisibleProperty, "IsSelected");

				var markGrid = new Grid
				{
					HorizontalOptions = LayoutOptions.Start,
					Margin = new Thickness(20, 5, 0, 5)
				};
				markGrid.Children.Add(uncheckbox);
				markGrid.Children.Add(checkbox);

				var titleLabel = new Label
				{
					Margin = new Thickness(14, 10),
					FontSize = Device.GetNamedSize(NamedSize.Large, typeof(Label)),
					VerticalTextAlignment = TextAlignment.Center,
					HorizontalOptions = LayoutOptions.Start
				};
				titleLabel.SetBinding(Label.TextProperty, "Title");

				var layout = new StackLayout
				{
					Orientation = StackOrientation.Horizontal,
					HorizontalOptions = LayoutOptions.FillAndExpand,
					VerticalOptions = LayoutOptions.Center
				};
				layout.Children.Add(markGrid);
				layout.Children.Add(titleLabel);

				return new ViewCell { View = layout };
			});
		}

		private DataTemplate CreateCommandSeparatorTemplate()
		{
			return new DataTemplate(() => new ViewCell
			{
				Height = 0.5,
				View = new Grid()
			});
		}

		private DataTemplate CreateCommandTemplate()
		{
			return new DataTemplate(() =>
			{
				var nameLabel = new Label
				{
					Margin = new Thickness(14, 10),
					FontSize = Device.GetNamedSize(NamedSize.Medium, typeof(Label)),
					VerticalTextAlignment = TextAlignment.Center,
					HorizontalOptions = LayoutOptions.Start,
					TextColor = Color.Black,
					FontAttributes = FontAttributes.Bold
				};
				nameLabel.SetBinding(Label.TextProperty, "Name");

				// The style lookup runs each time a cell is created, so a missing key fails only
				// when the list renders.
				var line = new BoxView
				{
					Style = FindStyle("BoxViewStyle")
				};

				var layout = new StackLayout
				{
					HorizontalOptions = LayoutOptions.FillAndExpand,
					VerticalOptions = LayoutOptions.Center
				};
				layout.Children.Add(nameLabel);
				layout.Children.Add(line);

				return new ViewCell { View = layout };
			});
		}

		private Style FindStyle(string key)
		{
			// Page resources win over application resources; if the key is in neither, the
			// application indexer throws.
			if (Resources != null && Resources.TryGetValue(key, out var value))
			{
				return (Style)value;
			}
			return (Style)Application.Current.Resources[key];
		}
	}
}
