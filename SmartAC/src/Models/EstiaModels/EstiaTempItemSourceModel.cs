/*
 * Backs one row of a temperature list in a Xamarin.Forms view and derives from Prism's
 * BindableBase. Subheading, color, font size and the degree and separator flags raise
 * PropertyChanged on every assignment, even when the value is unchanged, so a bound row restyles
 * in place. Heading, images, temperature and IsAutoList are plain properties, so a view only sees
 * the values they held when it read them.
 */
using Xamarin.Forms;
using Prism.Mvvm;
using SmartAC.common;

namespace SmartAC.Models.EstiaModels
{
    public class EstiaTempItemSourceModel : BindableBase
    {
        private string _subheading = "";
        /// <summary>
        /// This is #AARRGGBB hex, which gives white at about half opacity until SelectedItemColor
        /// is assigned.
        /// </summary>
        private Color _selectedItemColor = Color.FromHex("#7FFFFFFF");
        private double _selectedItemFontSize = Constants.fontsize;
        private bool _isDegreeVisible;
        private bool _isSepratorVisible;

        /// <summary>
        /// Plain auto-properties like this one send no notification, so a later change leaves a
        /// bound view showing the old value.
        /// </summary>
        public bool IsAutoList { get; set; }

        public string Heading { get; set; }

        public string Subheading
        {
            get => _subheading;
            set
            {
                _subheading = value;
                RaisePropertyChanged(nameof(Subheading));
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

        public Image Image { get; set; }

        public ImageSource ImageSeparator { get; set; }

        public string Temperature { get; set; }

        public double SelectedItemFontSize
        {
            get => _selectedItemFontSize;
            set
            {
                _selectedItemFontSize = value;
                RaisePropertyChanged(nameof(SelectedItemFontSize));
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

        public bool isSepratorVisible
        {
            get => _isSepratorVisible;
            set
            {
                _isSepratorVisible = value;
                RaisePropertyChanged(nameof(isSepratorVisible));
            }
        }
    }
}
