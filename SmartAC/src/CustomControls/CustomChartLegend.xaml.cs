/*
 * Builds a legend grid in code each time the Legends property is assigned. The change handler
 * clears all children and rows and picks a three- or four-column layout depending on whether an
 * "EnergyCostFactor" entry exists in Application.Current.Properties. It then adds a header row,
 * one row per legend item, and a bold total row. GetEnergyCostUnit and GetEnergyCostValue read the
 * same application properties to fill the cost column. The handler does not subscribe to
 * CollectionChanged, so adding items to an already assigned collection does not rebuild the grid;
 * only assigning Legends again does.
 */
using SmartAC.Models.EnergyModels;
using System;
using System.Collections.ObjectModel;
using System.Globalization;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace SmartAC.CustomControls
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class CustomChartLegend : Grid
    {
        /// <summary>
        /// Used for the header and item rows; the total row uses a fixed size of 16 instead.
        /// </summary>
        private const int FONT_SIZE = 14;

        public CustomChartLegend()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Default value is null and OnLegendsChanged is the propertyChanged callback, so all
        /// layout work happens only when this property receives a new value.
        /// </summary>
        public static readonly BindableProperty LegendsProperty = BindableProperty.Create("Legends",
            typeof(ObservableCollection<EnergyLegendModel>), typeof(CustomChartLegend), null,
            BindingMode.OneWay, null,
            OnLegendsChanged);

        public ObservableCollection<EnergyLegendModel> Legends
        {
            get { return (ObservableCollection<EnergyLegendModel>)GetValue(LegendsProperty); }
            set { SetValue(LegendsProperty, value); }
        }

        private static void OnLegendsChanged(BindableObject bindable, object oldvalue, object newvalue)
        {
            CustomChartLegend chartLegend = bindable as CustomChartLegend;
            if (chartLegend != null)
            {
                // Children, rows and columns are all reset before rebuilding, so repeated
                // assignments replace the legend instead of stacking new rows under old ones.
                if (chartLegend.Children.Count > 0)
                {
                    chartLegend.Children.Clear();
                }
                if (chartLegend.RowDefinitions.Count > 0)
                {
                    chartLegend.RowDefinitions.Clear();
                }
                // If the key is missing, TryGetValue leaves the object null and the cast yields
                // null, so the empty check below covers both an absent and an empty factor.
                Application.Current.Properties.TryGetValue("EnergyCostFactor", out object energyCostFactorObj);
                var energyCostFactor = (string)energyCostFactorObj;
                // Column layout is swatch, name (100 wide), kWh, and optionally cost. Without a
                // factor the kWh column takes the remaining star width; with one it is fixed at 70
                // and the cost column takes the rest.
                if(string.IsNullOrEmpty(energyCostFactor))
                {
                    chartLegend.ColumnDefinitions = new ColumnDefinitionCollection()
                    {
                        new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star) },
                        new ColumnDefinition { Width = new GridLength(100, GridUnitType.Absolute) },
                        new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star) }
                    };
                }
                else
                {
                    chartLegend.ColumnDefinitions = new ColumnDefinitionCollection()
                    {
                        new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star) },
                        new ColumnDefinition { Width = new GridLength(100, GridUnitType.Absolute) },
                        new ColumnDefinition { Width = new GridLength(70, GridUnitType.Absolute) },
                        new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star) }
                    };
                }

                // A null Legends leaves only the freshly set columns, with no header or rows.
                if (newvalue is ObservableCollection<EnergyLegendModel> chartLegendModel)
                {

                    chartLegend.Children.Add(new Label
                    {
                        Text = "kWh",
                        TextColor = Color.FromRgb(255, 0, 0),
                        FontSize = FONT_SIZE,
                        VerticalOptions = LayoutOptions.Start,
                        HorizontalOptions = LayoutOptions.Start
                    }, 2, 0);

                    // This tests only whether the factor string is non-empty, so an unparsable
                    // factor still shows the cost header, while the per-item and total cost cells
                    // come out empty.
                    if (!string.IsNullOrEmpty(energyCostFactor))
                    {
                        chartLegend.Children.Add(new Label
                        {
                            Text = GetEnergyCostUnit(),
                            TextColor = Color.FromRgb(255, 0, 0),
                            FontSize = FONT_SIZE,
                            VerticalOptions = LayoutOptions.Start,
                            HorizontalOptions = LayoutOptions.Start
                        }, 3, 0);
                    }
                    // Row 0 holds the header, and the counter is incremented before each item is
                    // placed, so items start at row 1; two items land in rows 1 and 2 and the
                    // total in row 3.
                    int row = 0;
                    // Sums the unrounded values, so the total can differ from the sum of the shown
                    // figures: 1.004 + 1.004 displays 1.00 twice but a total of 2.01.
                    double total = 0;
                    foreach (EnergyLegendModel legend in chartLegendModel)
                    {
                        // The top margin of 6 pushes the swatch down, and End alignment places it
                        // against the name column.
                        var legendColor = new BoxView
                        {
                            Color = legend.LegendColor,
                            HeightRequest = 8,
                            Margin = new Thickness(0, 6, 0, 0),
                            HorizontalOptions = LayoutOptions.End,
                            VerticalOptions = LayoutOptions.Start,
                        };
                        var label = new Label
                        {
                            Text = legend.Label,
                            FontSize = FONT_SIZE,
                            VerticalOptions = LayoutOptions.Start,
                            HorizontalOptions = LayoutOptions.Start
                        };
                        // Invariant "N2" formats independently of device culture: 1234.5 becomes
                        // "1,234.50".
                        var labelValue = new Label
                        {
                            Text = legend.Value.ToString("N2", CultureInfo.InvariantCulture),
                            FontSize = FONT_SIZE,
                            VerticalOptions = LayoutOptions.Start,
                            HorizontalOptions = LayoutOptions.Start
                        };
                        total += legend.Value;
                        row++;
                        chartLegend.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
                        chartLegend.Children.Add(legendColor, 0, row);
                        chartLegend.Children.Add(label, 1, row);
                        chartLegend.Children.Add(labelValue, 2, row);
                        // The factor is re-read and re-parsed for every item; an empty result
                        // means no usable factor, and the cost cell is then skipped.
                        var eneryCostLabel= GetEnergyCostValue(legend.Value);
                        if(!string.IsNullOrEmpty(eneryCostLabel))
                        {
                            var labelEnegryCost = new Label
                            {
                                Text = eneryCostLabel,
                                FontSize = FONT_SIZE,
                                VerticalOptions = LayoutOptions.Start,
                                HorizontalOptions = LayoutOptions.Start
                            };
                            chartLegend.Children.Add(labelEnegryCost, 3, row);
                        }                     
                    }
                    // The total row goes after the last item; with an empty collection it sits at
                    // row 1 and shows 0.00.
                    row++;
                    chartLegend.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });

                    chartLegend.Children.Add(new Label
                    {
                        Text = "Total",
                        FontAttributes = FontAttributes.Bold,
                        FontSize = 16,
                        VerticalOptions = LayoutOptions.Start,
                        HorizontalOptions = LayoutOptions.Start
                    }, 1, row);
                    chartLegend.Children.Add(new Label
                    {
                        Text = total.ToString("N2", CultureInfo.InvariantCulture),
                        FontAttributes = FontAttributes.Bold,
                        FontSize = 16,
                        TextColor = Color.FromRgb(255, 0, 0),
                        VerticalOptions = LayoutOptions.Start,
                        HorizontalOptions = LayoutOptions.Start,
                    }, 2, row);
                    if (!string.IsNullOrEmpty(energyCostFactor))
                    {
                        // Cost is computed from the unrounded total, so it may not equal the sum
                        // of the per-item rounded costs shown above it.
                        chartLegend.Children.Add(new Label
                        {
                            Text = GetEnergyCostValue(total),
                            FontAttributes = FontAttributes.Bold,
                            FontSize = 16,
                            TextColor = Color.FromRgb(255, 0, 0),
                            VerticalOptions = LayoutOptions.Start,
                            HorizontalOptions = LayoutOptions.Start
                        }, 3, row);
                    }
                }
            }
        }

        /// <summary>
        /// Returns without adding anything when an index is negative or a span is zero or less.
        /// Otherwise it sets the attached row, column and span values before adding the view, so
        /// the grid places the view from the start.
        /// </summary>
        public static void AddChild(Grid grid, View view, int column, int row, int columnspan = 1, int rowspan = 1)
        {
            if (row < 0 || column < 0 || rowspan <= 0 || columnspan <= 0)
            {
                return;
            }
            SetRow(view, row);
            SetRowSpan(view, rowspan);
            SetColumn(view, column);
            SetColumnSpan(view, columnspan);
            grid.Children.Add(view);
        }

        /// <summary>
        /// Falls back to "EUR" when the unit key is missing or empty.
        /// </summary>
        public static string GetEnergyCostUnit()
        {
            Application.Current.Properties.TryGetValue("EnergyCostUnit", out object energyCostUnitObj);
            var energyCostUnit = (string)energyCostUnitObj;
            if (string.IsNullOrEmpty(energyCostUnit))
                return "EUR";
            return energyCostUnit;
        }

        /// <summary>
        /// Returns an empty string when the factor is absent, empty or unparsable, which callers
        /// treat as "no cost".
        /// </summary>
        public static string GetEnergyCostValue(double energyValue)
        {
            Application.Current.Properties.TryGetValue("EnergyCostFactor", out object energyCostFactorObj);
            var energyCostFactor = (string)energyCostFactorObj;
            if (string.IsNullOrEmpty(energyCostFactor))
                return "";
            // Parsing uses the current culture, while the output below uses the invariant culture.
            // With factor "0.25" and 12.345 kWh: 3.08625 rounds to 3.09 and is formatted as
            // "3.09".
            if(double.TryParse(energyCostFactor, out double costFactor))
            {
                return (Math.Round((costFactor*energyValue),2)).ToString("N2", CultureInfo.InvariantCulture);
            }
            return "";
        }
    }
}
