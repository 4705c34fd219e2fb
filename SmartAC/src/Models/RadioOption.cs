using System.Globalization;
using Prism.Mvvm;

namespace SmartAC.Models
{
    /// <summary>
    /// One choice of a radio list; the title is the value as text, e.g. 0.5 gives "0.5" and 1.0
    /// gives "1".
    /// </summary>
    public class RadioOption : BindableBase
    {
        private bool _isSelected;

        public RadioOption(RadioCategory category)
        {
            Category = category;
        }

        public RadioOption(RadioCategory category, double value, bool isSelected)
        {
            Category = category;
            Title = value.ToString(CultureInfo.InvariantCulture);
            _isSelected = isSelected;
        }

        public RadioCategory Category { get; set; }

        public string Title { get; set; }

        public bool IsSelected
        {
            get { return _isSelected; }
            set { SetProperty(ref _isSelected, value); }
        }
    }
}
