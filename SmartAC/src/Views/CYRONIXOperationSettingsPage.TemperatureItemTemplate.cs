/*
 * Builds in code the list cell for one temperature item. The cell is a ViewCell whose view is a
 * vertical stack. The top of the stack is a three-column grid with a temperature label in the
 * middle column and a degree image in the right column, and the separator image sits below it. All
 * shown content comes from bindings on the item in the cell's binding context: text, color, font
 * size and the visibility of the image and separator. OnPlatform and OnIdiom values choose fonts,
 * margins and image sizes for iOS or Android and for phone or tablet.
 */
using System.Collections.Generic;
using Xamarin.Forms;
using Xamarin.Forms.Internals;

namespace SmartAC.Views
{
    public partial class CYRONIXOperationSettingsPage : ContentPage
    {
        private sealed partial class TemperatureItemTemplate
        {
            /// <summary>
            /// Each call builds a new, separate tree of views, so no state is shared between cells.
            /// The result is typed as object and is always a ViewCell.
            /// </summary>
            internal object LoadDataTemplate()
            {
                var cell = new ViewCell();

                var tempLabel = new Label
                {
                    StyleId = "TempLabel",
                    HorizontalOptions = LayoutOptions.CenterAndExpand,
                    VerticalOptions = LayoutOptions.Center,
                    VerticalTextAlignment = TextAlignment.Center,
                    HorizontalTextAlignment = TextAlignment.Center,
                    FontFamily = new OnPlatform<string>
                    {
                        Platforms =
                        {
                            new On { Platform = new List<string> { "iOS" }, Value = "RobotoMono-Thin" },
                            new On { Platform = new List<string> { "Android" }, Value = "RobotoMono-Thin.ttf#monospace" }
                        }
                    }
                };
                // Column 1 is the middle of three equal star columns, which keeps the label
                // centered in the row.
                Grid.SetRow(tempLabel, 0);
                Grid.SetColumn(tempLabel, 1);
                // Text, color and font size are all read from the bound item, so a selected row
                // can change its look through its data alone.
                tempLabel.SetBinding(Label.TextProperty, "Temperature");
                tempLabel.SetBinding(Label.TextColorProperty, "SelectedItemColor");
                tempLabel.SetBinding(Label.FontSizeProperty, "SelectedItemFontSize");

                // The cell gets its own name scope, so "TempLabel" is registered once per cell and
                // repeated rows do not clash over the same name.
                var nameScope = new NameScope();
                NameScope.SetNameScope(cell, nameScope);
                ((INameScope)nameScope).RegisterName("TempLabel", tempLabel);

                // The image margins and sizes below vary by platform and idiom. For example, an
                // Android tablet gets a 40-unit top margin and a 55×55 size, while an iOS phone
                // gets 20 and 35×35.
                var degreeImage = new Image
                {
                    VerticalOptions = LayoutOptions.Start,
                    HorizontalOptions = LayoutOptions.StartAndExpand,
                    Source = (ImageSource)new ImageSourceConverter().ConvertFromInvariantString("temp_c"),
                    Margin = new OnPlatform<Thickness>
                    {
                        Platforms =
                        {
                            new On
                            {
                                // Only the top thickness is non-zero, which moves the degree image
                                // down from the top of its cell.
                                Platform = new List<string> { "iOS" },
                                Value = new OnIdiom<Thickness> { Phone = new Thickness(0, 20, 0, 0), Tablet = new Thickness(0, 30, 0, 0) }
                            },
                            new On
                            {
                                Platform = new List<string> { "Android" },
                                Value = new OnIdiom<Thickness> { Phone = new Thickness(0, 20, 0, 0), Tablet = new Thickness(0, 40, 0, 0) }
                            }
                        }
                    },
                    WidthRequest = new OnPlatform<double>
                    {
                        Platforms =
                        {
                            new On { Platform = new List<string> { "iOS" }, Value = new OnIdiom<double> { Phone = 35, Tablet = 80 } },
                            new On { Platform = new List<string> { "Android" }, Value = new OnIdiom<double> { Phone = 28, Tablet = 55 } }
                        }
                    },
                    HeightRequest = new OnPlatform<double>
                    {
                        Platforms =
                        {
                            new On { Platform = new List<string> { "iOS" }, Value = new OnIdiom<double> { Phone = 35, Tablet = 80 } },
                            new On { Platform = new List<string> { "Android" }, Value = new OnIdiom<double> { Phone = 28, Tablet = 55 } }
                        }
                    }
                };
                // Hiding the image through IsDegreeVisible does not remove its column, because the
                // column is a fixed star share. The label therefore stays centered.
                degreeImage.SetBinding(VisualElement.IsVisibleProperty, "IsDegreeVisible");
                Grid.SetRow(degreeImage, 0);
                Grid.SetColumn(degreeImage, 2);

                // One star row and three equal star columns. With a row 300 units wide, each
                // column gets 100 units, and the left column stays empty.
                var grid = new Grid
                {
                    ColumnSpacing = 0,
                    RowSpacing = 0,
                    HorizontalOptions = LayoutOptions.FillAndExpand,
                    VerticalOptions = LayoutOptions.Center,
                    RowDefinitions =
                    {
                        new RowDefinition { Height = new GridLength(1, GridUnitType.Star) }
                    },
                    ColumnDefinitions =
                    {
                        new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star) },
                        new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star) },
                        new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star) }
                    }
                };
                // Grid placement comes from the SetRow and SetColumn calls made earlier on each
                // child.
                grid.Children.Add(tempLabel);
                grid.Children.Add(degreeImage);

                // The row margin is zero for every platform and idiom. The only content of this
                // stack is the grid.
                var rowLayout = new StackLayout
                {
                    Orientation = StackOrientation.Horizontal,
                    VerticalOptions = LayoutOptions.FillAndExpand,
                    BackgroundColor = Color.Transparent,
                    Spacing = 0,
                    HorizontalOptions = LayoutOptions.FillAndExpand,
                    Margin = new OnPlatform<Thickness>
                    {
                        Platforms =
                        {
                            new On
                            {
                                Platform = new List<string> { "iOS" },
                                Value = new OnIdiom<Thickness> { Phone = new Thickness(0, 0, 0, 0), Tablet = new Thickness(0, 0, 0, 0) }
                            },
                            new On
                            {
                                Platform = new List<string> { "Android" },
                                Value = new OnIdiom<Thickness> { Phone = new Thickness(0, 0, 0, 0), Tablet = new Thickness(0, 0, 0, 0) }
                            }
                        }
                    }
                };
                rowLayout.Children.Add(grid);

                // HeightRequest and MinimumHeightRequest are both 2, which keeps the separator a
                // thin line. FillAndExpand stretches it across the full width of the cell.
                var separator = new Image
                {
                    Source = (ImageSource)new ImageSourceConverter().ConvertFromInvariantString("sep_wht_320x1.png"),
                    HeightRequest = 2,
                    HorizontalOptions = LayoutOptions.FillAndExpand,
                    VerticalOptions = LayoutOptions.End,
                    Margin = new Thickness(2, 2, 2, 2),
                    MinimumHeightRequest = 2
                };
                // Visibility follows the item's isSepratorVisible value, using that binding path
                // exactly as written.
                separator.SetBinding(VisualElement.IsVisibleProperty, "isSepratorVisible");

                var rootLayout = new StackLayout
                {
                    HorizontalOptions = LayoutOptions.FillAndExpand,
                    Orientation = StackOrientation.Vertical,
                    BackgroundColor = Color.Transparent,
                    VerticalOptions = LayoutOptions.FillAndExpand,
                    Spacing = 0
                };
                // Children are added in order, so the row sits above the separator in the vertical
                // stack.
                rootLayout.Children.Add(rowLayout);
                rootLayout.Children.Add(separator);

                // Setting the cell's View attaches the whole tree, and the cell is then handed
                // back to the caller.
                cell.View = rootLayout;
                return cell;
            }
        }
    }
}
