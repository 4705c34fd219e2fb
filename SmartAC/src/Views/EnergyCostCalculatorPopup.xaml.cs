/*
 * Fills a currency picker with the distinct, sorted ISO currency codes of all specific cultures,
 * preselects the code saved under "EnergyCostUnit" (EUR if none), and restores the saved
 * "EnergyCostFactor" text into the cost entry. Later entry edits go to the view model's
 * EntryCostFactor, so BindingContext must be an EnergyCostCalculatorPopupViewModel.
 */
using SmartAC.ViewModels;
using System;
using System.Collections.Generic;
using System.Globalization;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace SmartAC.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class EnergyCostCalculatorPopup : ContentPage
    {
        public EnergyCostCalculatorPopup()
        {
            InitializeComponent();

            var currencies = new List<string>();
            CultureInfo[] cultures = CultureInfo.GetCultures(CultureTypes.SpecificCultures);
            foreach (var culture in cultures)
            {
                RegionInfo region = new RegionInfo(culture.Name);
                string currencySymbol = region.ISOCurrencySymbol;
                // Many cultures share a currency, so each code is added once; for example, several
                // euro-zone cultures all yield EUR.
                if (!currencies.Contains(currencySymbol))
                {
                    currencies.Add(currencySymbol);
                }
            }

            currencies.Sort();
            currencyPicker.ItemsSource = currencies;
          
            Application.Current.Properties.TryGetValue("EnergyCostUnit", out var costUnit);
            string savedEnergyUnit = (string)costUnit;
            if(string.IsNullOrEmpty(savedEnergyUnit))
            {
                savedEnergyUnit = "EUR";
            }
            // Codes are unique after deduplication, so at most one index matches; a saved code not
            // in the list leaves nothing selected.
            for (var i = 0; i < currencies.Count; i++)
            {
                if (currencies[i] == savedEnergyUnit)
                {
                    currencyPicker.SelectedIndex = i;  
                }
            }

            // Any exception while reading the factor is swallowed, leaving the entry text
            // unchanged.
            try
            {
                Application.Current.Properties.TryGetValue("EnergyCostFactor", out var costFactor);
                string savedEnergyFactor = (string)costFactor;
                if(!string.IsNullOrEmpty(savedEnergyFactor))
                {
                    costEntry.Text = savedEnergyFactor;
                }
            }
            catch(Exception)
            {
            }
        }

        void HandleCostEntryChanged(object sender, TextChangedEventArgs e)
        {
            // Empty or whitespace-only text is not forwarded, so clearing the entry keeps the view
            // model's previous factor.
            if (!string.IsNullOrWhiteSpace(e.NewTextValue))
            {
                ((EnergyCostCalculatorPopupViewModel)BindingContext).EntryCostFactor = e.NewTextValue;
            }
        }
    }
}
