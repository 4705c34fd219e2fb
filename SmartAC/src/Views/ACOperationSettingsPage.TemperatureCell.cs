/*
 * Builds, in code, the list cell that shows one temperature value. The cell has a centered label
 * bound to the temperature text, colour and font size, a degree image in the column to its right,
 * and a bound separator line underneath. Fonts, margins and image sizes are chosen when the cell
 * is built, using the platform and idiom helpers that read Device.RuntimePlatform and
 * Device.Idiom. The cell gets its own name scope so the label can be found by name.
 */
using Xamarin.Forms;
using Xamarin.Forms.Internals;
using Xamarin.Forms.Xaml;


namespace SmartAC.Views
{
    public partial class ACOperationSettingsPage : ContentPage
    {
        /// <summary>
        /// Each call returns a fresh cell. All bound values come from the item set as the cell's
        /// BindingContext, through the paths named in the SetBinding calls.
        /// </summary>
        private static ViewCell CreateTemperatureItemCell()
        {
            var tempLabel = new Label
            {
                StyleId = "TempLabel",
                HorizontalOptions = LayoutOptions.CenterAndExpand,
                VerticalOptions = LayoutOptions.Center,
                VerticalTextAlignment = TextAlignment.Center,
                HorizontalTextAlignment = TextAlignment.Center,
                FontFamily = ByPlatform("RobotoMono-Thin", "RobotoMono-Thin.ttf#monospace")
            };
            // Column 1 is the middle of three equal star columns, so the label stays centred in
            // the row while the degree image sits in column 2 to its right.
            Grid.SetRow(tempLabel, 0);
            Grid.SetColumn(tempLabel, 1);
            tempLabel.SetBinding(Label.TextProperty, "Temperature");
            tempLabel.SetBinding(Label.TextColorProperty, "SelectedItemColor");
            tempLabel.SetBinding(Label.FontSizeProperty, "SelectedItemFontSize");

            var degreeImage = new Image
            {
                VerticalOptions = LayoutOptions.Start,
                HorizontalOptions = LayoutOptions.StartAndExpand,
                Source = "temp_c",
                Margin = ByPlatformAndIdiom(
                    new Thickness(0, 20, 0, 0), new Thickness(0, 30, 0, 0),
                    new Thickness(0, 20, 0, 0), new Thickness(0, 40, 0, 0)),
                WidthRequest = ByPlatformAndIdiom(35d, 80d, 28d, 55d),
                HeightRequest = ByPlatformAndIdiom(35d, 80d, 28d, 55d)
            };
            degreeImage.SetBinding(VisualElement.IsVisibleProperty, "IsDegreeVisible");
            Grid.SetRow(degreeImage, 0);
            Grid.SetColumn(degreeImage, 2);

            var grid = new Grid
            {
                ColumnSpacing = 0,
                RowSpacing = 0,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalOptions = LayoutOptions.Center
            };
            // One star row and three star columns, so each column takes a third of the grid's
            // width.
            grid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Star });
            grid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Star });
            grid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Star });
            grid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Star });
            grid.Children.Add(tempLabel);
            grid.Children.Add(degreeImage);

            var rowLayout = new StackLayout
            {
                Orientation = StackOrientation.Horizontal,
                VerticalOptions = LayoutOptions.FillAndExpand,
                BackgroundColor = Color.Transparent,
                Spacing = 0,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                Margin = new Thickness(0)
            };
            rowLayout.Children.Add(grid);

            var separator = new Image
            {
                Source = "sep_wht_320x1.png",
                HeightRequest = 2,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalOptions = LayoutOptions.End,
                Margin = new Thickness(2, 2, 2, 2),
                MinimumHeightRequest = 2
            };
            // The separator's visibility is bound per item, so an item can hide its line under the
            // row.
            separator.SetBinding(VisualElement.IsVisibleProperty, "isSepratorVisible");

            var cellLayout = new StackLayout
            {
                HorizontalOptions = LayoutOptions.FillAndExpand,
                Orientation = StackOrientation.Vertical,
                BackgroundColor = Color.Transparent,
                VerticalOptions = LayoutOptions.FillAndExpand,
                Spacing = 0
            };
            cellLayout.Children.Add(rowLayout);
            cellLayout.Children.Add(separator);

            var cell = new ViewCell { View = cellLayout };

            // Registering the label under "TempLabel", the same text as its StyleId, lets code
            // look it up by name within this cell's own scope.
            var nameScope = new NameScope();
            NameScope.SetNameScope(cell, nameScope);
            ((INameScope)nameScope).RegisterName("TempLabel", tempLabel);

            return cell;
        }

        /// <summary>
        /// Only iOS and Android are matched. Every other platform gets default(T), which is null
        /// for reference types and zero for numbers.
        /// </summary>
        private static T ByPlatform<T>(T ios, T android)
        {
            switch (Device.RuntimePlatform)
            {
                case Device.iOS:
                    return ios;
                case Device.Android:
                    return android;
                default:
                    return default(T);
            }
        }

        /// <summary>
        /// Picks the pair for the current platform first, then lets ByIdiom choose between phone
        /// and tablet.
        /// </summary>
        private static T ByPlatformAndIdiom<T>(T iosPhone, T iosTablet, T androidPhone, T androidTablet)
        {
            switch (Device.RuntimePlatform)
            {
                case Device.iOS:
                    return ByIdiom(iosPhone, iosTablet);
                case Device.Android:
                    return ByIdiom(androidPhone, androidTablet);
                default:
                    return default(T);
            }
        }

        /// <summary>
        /// Only Phone and Tablet are matched, and any other idiom gets default(T). For example,
        /// ByIdiom(35d, 80d) returns 80 on a tablet.
        /// </summary>
        private static T ByIdiom<T>(T phone, T tablet)
        {
            switch (Device.Idiom)
            {
                case TargetIdiom.Phone:
                    return phone;
                case TargetIdiom.Tablet:
                    return tablet;
                default:
                    return default(T);
            }
        }
    }
}
