/*
 * Rebuilds a one-row summary grid in code each time TotalEnergy changes. It clears the old
 * content, then picks a three- or four-column layout depending on whether an "EnergyCostFactor"
 * string is stored in the application properties, and adds a "Total" label, the energy value and,
 * when available, a cost label. The cost comes from GetEnergyCostValue, which multiplies the
 * stored factor by the energy. GetEnergyCostUnit reads a separate stored unit and falls back to
 * "EUR".
 */
using System;
using System.Globalization;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace SmartAC.CustomControls
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class CustomEnergySummary : Grid
    {
        private const int FONT_SIZE = 18;
        
        /// <summary>
        /// Defaults to null and binds two-way. The callback runs only when the value actually
        /// changes, so a new control stays empty until TotalEnergy is first set to a non-null
        /// value.
        /// </summary>
        public static readonly BindableProperty TotalEnergyProperty =
            BindableProperty.Create(
                "TotalEnergy",
                typeof(double?),
                typeof(CustomEnergySummary),
                null,
                BindingMode.TwoWay,
                propertyChanged: OnTotalEnergyChanged);

        public double? TotalEnergy
        {
            get { return (double?) GetValue(TotalEnergyProperty); }
            set { SetValue(TotalEnergyProperty, value); }
        }

        public CustomEnergySummary()
        {
            InitializeComponent();
        }

        private static void OnTotalEnergyChanged(BindableObject bindable, Object oldvalue, Object newvalue)
        {
            if (!(bindable is CustomEnergySummary energyData))
            {
                return;
            }

            // Clearing first makes each change replace the labels rather than stack new ones on
            // top of the old.
            if (energyData.Children.Count > 0)
            {
                energyData.Children.Clear();
            }

            // No rows are defined afterwards, so every label lands in the grid's single implicit
            // row 0.
            if (energyData.RowDefinitions.Count > 0)
            {
                energyData.RowDefinitions.Clear();
            }

            // A missing key leaves energyCostValue null, which is treated the same as an empty
            // factor.
            Application.Current.Properties.TryGetValue("EnergyCostFactor", out var energyCostValue);
            if (string.IsNullOrEmpty((string)energyCostValue))
            {
                // The outer star columns centre the content. Column 1 holds "Total", and the
                // energy value falls into column 2.
                energyData.ColumnDefinitions = new ColumnDefinitionCollection()
                {
                    new ColumnDefinition {Width = new GridLength(1, GridUnitType.Star)},
                    new ColumnDefinition {Width = new GridLength(100, GridUnitType.Absolute)},
                    new ColumnDefinition {Width = new GridLength(1, GridUnitType.Star)}
                };
            }
            else
            {
                // The extra 70-wide column 2 holds the energy value, and the cost goes into column
                // 3.
                energyData.ColumnDefinitions = new ColumnDefinitionCollection()
                {
                    new ColumnDefinition {Width = new GridLength(1, GridUnitType.Star)},
                    new ColumnDefinition {Width = new GridLength(100, GridUnitType.Absolute)},
                    new ColumnDefinition {Width = new GridLength(70, GridUnitType.Absolute)},
                    new ColumnDefinition {Width = new GridLength(1, GridUnitType.Star)}
                };
            }

            // newvalue is null when the total is cleared, which leaves the dash and an empty cost.
            var consumption = newvalue as double?;
            var consumptionValue = "-";
            var consumptionCost = "";
            if (consumption != null)
            {
                // For example, 1234.5 becomes "1,234.50" whatever the device culture.
                consumptionValue = consumption.Value.ToString("N2", CultureInfo.InvariantCulture);
                consumptionCost = GetEnergyCostValue(consumption.Value);
            }
            
            energyData.Children.Add(new Label { Text = "Total", FontAttributes = FontAttributes.Bold, FontSize = FONT_SIZE, HorizontalOptions = LayoutOptions.Start }, 1, 0);
            energyData.Children.Add(new Label { Text = consumptionValue, FontAttributes = FontAttributes.Bold, FontSize = FONT_SIZE, HorizontalOptions = LayoutOptions.Start, TextColor = Color.FromRgb(255, 0, 0) }, 2, 0);

            // The cost label is skipped when the factor is missing or cannot be parsed.
            if (!string.IsNullOrEmpty(consumptionCost))
            {
                energyData.Children.Add(new Label { Text = consumptionCost, FontAttributes = FontAttributes.Bold, FontSize = FONT_SIZE, HorizontalOptions = LayoutOptions.Start, TextColor = Color.FromRgb(255, 0, 0) }, 3, 0);
            }
        }

        public static string GetEnergyCostUnit()
        {
            Application.Current.Properties.TryGetValue("EnergyCostUnit", out var energyCostUnit);

            var unit = (string) energyCostUnit;
            return string.IsNullOrEmpty(unit) ? "EUR" : unit;
        }

        public static string GetEnergyCostValue(double energyValue)
        {
            Application.Current.Properties.TryGetValue("EnergyCostFactor", out var energyCostFactor);

            var costFactor = (string) energyCostFactor;
            if (string.IsNullOrEmpty(costFactor))
            {
                return "";
            }

            // This parse uses the current culture. For example, a factor of "0.25" with 12 units
            // gives 3, shown as "3.00".
            if (double.TryParse(costFactor, out var costFactorValue))
            {
                return Math.Round(costFactorValue * energyValue, 2).ToString("N2", CultureInfo.InvariantCulture);
            }

            return "";
        }
    }
}
