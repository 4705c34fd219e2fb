/*
 * Builds the row template for the C2DlistView list in code: each row is a ViewCell holding a
 * vertical stack, with a three-column grid on top and a separator image below it. The temperature
 * label sits in the middle column and a degree image in the right one, so the empty left column
 * keeps the label centered. Label text, color and font size, and whether the degree image and
 * separator show, all come from bindings on the row's item, so the bound data decides how each row
 * looks. The template is assigned after InitializeComponent, once the named list view exists.
 */
using Xamarin.Forms;
using SmartAC.Models;
using Polly;
using Microsoft.Azure.Devices.Client;
using SmartAC.Utility;
using SmartAC.Services;
using SmartAC.Helpers;
using Xamarin.Essentials;
using Acr.UserDialogs;

namespace SmartAC.Views
{
	public partial class OperationSettingsPage : ContentPage
	{
        #region Constructor

        public OperationSettingsPage ()
		{
			InitializeComponent ();
            // The factory runs each time the list view needs a new cell, so every cell gets its
            // own views rather than sharing one set.
            C2DlistView.ItemTemplate = new DataTemplate(() =>
            {
                Label label;
                Image imgDegree;
                ViewCell cvWrapper;
                Image bvSep;

                // Zero spacing keeps the separator directly under the grid with no gap between
                // them.
                StackLayout slWrapper = new StackLayout()
                {
                    Orientation = StackOrientation.Vertical,
                    BackgroundColor = Color.Transparent,
                    VerticalOptions = LayoutOptions.FillAndExpand,
                    Spacing = 0,
                    HorizontalOptions = LayoutOptions.FillAndExpand
                    
                };



                // child layout 1
                StackLayout childLayout1 = new StackLayout()
                {
                    Orientation = StackOrientation.Horizontal,
                    VerticalOptions = LayoutOptions.FillAndExpand,
                    BackgroundColor = Color.Transparent,
                    Spacing = 0,
                    HorizontalOptions = LayoutOptions.FillAndExpand,
                    Margin = new OnPlatform<Thickness>
                    {
                        iOS = new OnIdiom<Thickness>
                        {
                            Phone = new Thickness(0, 0, 0, 0),
                            Tablet = new Thickness(0, 0, 0, 0)
                        },
                        Android = new OnIdiom<Thickness>
                        {
                            Phone = new Thickness(0, 0, 0, 0),
                            Tablet = new Thickness(0, -20, 0, 0)
                        }
                    }
                };
                
                // child grid
                Grid childGrid = new Grid()
                {
                    ColumnSpacing = 0,
                    RowSpacing = 0,
                    HorizontalOptions = LayoutOptions.FillAndExpand,
                    VerticalOptions = LayoutOptions.Center,
                    
                    RowDefinitions =
                    {
                        new RowDefinition {Height = new GridLength(1, GridUnitType.Star)}
                    },
                    ColumnDefinitions =
                    {
                        new ColumnDefinition {Width = new GridLength(1, GridUnitType.Star)},
                        new ColumnDefinition {Width = new GridLength(1, GridUnitType.Star)},
                        new ColumnDefinition {Width = new GridLength(1, GridUnitType.Star)}
                    }
                };

                label = new Label();
                label.StyleId = "TempLabel"; ;
                // Binding paths are strings resolved against the row's item, so a path that
                // matches no property leaves the value at its default instead of throwing.
                label.SetBinding(Label.TextProperty, "Temperature");
                label.HorizontalOptions = LayoutOptions.CenterAndExpand;
                label.VerticalOptions = LayoutOptions.Center;
                label.VerticalTextAlignment = TextAlignment.Center;
                label.HorizontalTextAlignment = TextAlignment.Center;
                label.SetBinding(Label.TextColorProperty, "SelectedItemColor");
                label.SetBinding(Label.FontSizeProperty, "ItemFontSize");
                // iOS names the font directly, while Android names the font file followed by a
                // family after the '#'.
                label.FontFamily = new OnPlatform<string>
                {

                    iOS = "RobotoMono-Thin",
                    Android = "RobotoMono-Thin.ttf#monospace"
                };



                // Column 1 is the middle of three equal star columns, so the label stays centered
                // in the row whatever the screen width.
                childGrid.Children.Add(label, 1, 0);


                imgDegree = new Image();
                imgDegree.SetBinding(Image.IsVisibleProperty, "IsDegreeVisible");
                // The degree image is fixed; only its visibility changes from item to item.
                imgDegree.Source = "temp_c";
                imgDegree.HorizontalOptions = LayoutOptions.StartAndExpand;
                imgDegree.VerticalOptions = LayoutOptions.Start;
              
                // The top margin depends only on the device type: 30 on phones and 50 on tablets
                // on both platforms, which pushes the image down from the top of its cell.
                imgDegree.Margin = new OnPlatform<Thickness>
                {
                    iOS = new OnIdiom<Thickness>
                    {
                        Phone = new Thickness(0, 30, 0, 0),
                        Tablet = new Thickness(0, 50, 0, 0)
                    },
                    Android = new OnIdiom<Thickness>
                    {
                        Phone = new Thickness(0, 30, 0, 0),
                        Tablet = new Thickness(0, 50, 0, 0)
                    }
                };
                // Width and height take the same values for each platform and device type, so the
                // image is square, for example 28 by 28 on an Android phone and 80 by 80 on an iOS
                // tablet.
                imgDegree.WidthRequest = new OnPlatform<double>
                {
                    iOS = new OnIdiom<double> { Phone = 35, Tablet = 80 },
                    Android = new OnIdiom<double> { Phone = 28, Tablet = 55 }
                };
                imgDegree.HeightRequest = new OnPlatform<double>
                {
                    iOS = new OnIdiom<double> { Phone = 35, Tablet = 80 },
                    Android = new OnIdiom<double> { Phone = 28, Tablet = 55 }
                };
                childGrid.Children.Add(imgDegree, 2, 0);

                // On Android tablets the horizontal stack's top margin of -20 pulls the grid up;
                // every other case uses a zero margin.
                childLayout1.Children.Add(childGrid);


                slWrapper.Children.Add(childLayout1);

                bvSep = new Image()
                { 
                    Source = "sep_wht_320x1.png",
                    HeightRequest = 2,
                    HorizontalOptions = LayoutOptions.FillAndExpand,
                    VerticalOptions = LayoutOptions.End,
                    Margin = new Thickness(2, 2, 2, 2),
                    MinimumHeightRequest = 2

                };

                // The path must match the item's property name exactly as written, and binding it
                // per item lets single rows hide their separator.
                bvSep.SetBinding(VisualElement.IsVisibleProperty, "isSepratorVisible");

                slWrapper.Children.Add(bvSep);

                // The whole vertical stack becomes the cell's view, and this cell is what the list
                // shows as the row.
                cvWrapper = new ViewCell { View = slWrapper };
                
                return cvWrapper;
            });

           
        }
        #endregion 
    }
}
