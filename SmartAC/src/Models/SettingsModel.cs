/*
 * Bindable row for settings and temperature lists; each setter goes through Prism's SetProperty,
 * which stores the value and raises PropertyChanged only when it differs, so the view redraws just
 * the changed property.
 */
using Prism.Mvvm;
using Xamarin.Forms;

namespace SmartAC.Models
{
    /// <summary>
    /// One row of a settings or temperature list; in the temperature list the selected row is
    /// drawn larger and white.
    /// </summary>
    public class SettingsModel : BindableBase
    {
        /// <summary>
        /// Backing fields start at their defaults: temperature 0, null texts, the default color,
        /// font size 0 and both flags false.
        /// </summary>
        private int _temperature;
        private string _heading;
        private string _subheading;
        private Color _selectedItemColor;
        private double _selectedItemFontSize;
        private bool _isDegreeVisible;
        private bool _isSepratorVisible;

        public int Temperature
        {
            get { return _temperature; }
            set { SetProperty(ref _temperature, value); }
        }

        public string Heading
        {
            get { return _heading; }
            set { SetProperty(ref _heading, value); }
        }

        public string Subheading
        {
            get { return _subheading; }
            set { SetProperty(ref _subheading, value); }
        }

        /// <summary>
        /// Color and font size live on each row rather than on the list, so moving the selection
        /// means updating the previously selected row as well as the new one.
        /// </summary>
        public Color SelectedItemColor
        {
            get { return _selectedItemColor; }
            set { SetProperty(ref _selectedItemColor, value); }
        }

        public double SelectedItemFontSize
        {
            get { return _selectedItemFontSize; }
            set { SetProperty(ref _selectedItemFontSize, value); }
        }

        public bool IsDegreeVisible
        {
            get { return _isDegreeVisible; }
            set { SetProperty(ref _isDegreeVisible, value); }
        }

        public bool isSepratorVisible
        {
            get { return _isSepratorVisible; }
            set { SetProperty(ref _isSepratorVisible, value); }
        }
    }
}
