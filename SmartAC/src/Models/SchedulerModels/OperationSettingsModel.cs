/*
 * One temperature row whose look the view model changes at run time. Each styling setter stores
 * the value and raises PropertyChanged with the property's name, so a bound row restyles itself.
 * Temperature is a plain property and raises nothing.
 */
using Prism.Mvvm;
using Xamarin.Forms;

namespace SmartAC.Models.SchedulerModels
{
    /// <summary>
    /// One row of a schedule slot's temperature list; the styling properties notify the view of changes.
    /// </summary>
    public class OperationSettingsModel : BindableBase
    {
        private double _itemFontSize;
        /// <summary>
        /// Starting colour, used until the view model assigns another one.
        /// </summary>
        private Color _selectedItemColor = Color.FromHex("#7FFFFFFF");
        private bool _isSepratorVisible;
        private bool _isDegreeVisible;
        private double _degreeFontSize;

        /// <summary>
        /// Raises no change notice, so it should be set before the row is bound.
        /// </summary>
        public int Temperature { get; set; }

        public double ItemFontSize
        {
            get => _itemFontSize;
            // Unlike SetProperty, these setters raise the event even when the value has not
            // changed.
            set
            {
                _itemFontSize = value;
                RaisePropertyChanged(nameof(ItemFontSize));
            }
        }

        public Color SelectedItemColor
        {
            get => _selectedItemColor;
            set
            {
                _selectedItemColor = value;
                RaisePropertyChanged(nameof(SelectedItemColor));
            }
        }

        /// <summary>
        /// The name starts with a lower-case i, and bindings must spell it exactly this way.
        /// </summary>
        public bool isSepratorVisible
        {
            get => _isSepratorVisible;
            set
            {
                _isSepratorVisible = value;
                RaisePropertyChanged(nameof(isSepratorVisible));
            }
        }

        public bool IsDegreeVisible
        {
            get => _isDegreeVisible;
            set
            {
                _isDegreeVisible = value;
                RaisePropertyChanged(nameof(IsDegreeVisible));
            }
        }

        public double DegreeFontSize
        {
            get => _degreeFontSize;
            set
            {
                _degreeFontSize = value;
                RaisePropertyChanged(nameof(DegreeFontSize));
            }
        }
    }
}
