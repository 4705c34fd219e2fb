/*
 * One chart legend entry: a colour, its label and its value.
 */
using Xamarin.Forms;

namespace SmartAC.Models.EnergyModels
{
    public class EnergyLegendModel
    {
        public Color LegendColor { get; set; }
        public string Label { get; set; }
        public double Value { get; set; }
      
    }
 }
