/*
 * One country row of a selectable list. Category, title and id are plain properties. IsSelected
 * goes through SetProperty, so a bound radio mark redraws when it changes.
 */
using Prism.Mvvm;

namespace SmartAC.Models
{
    /// <summary>
    /// One country in the country list; IsSelected shows its radio mark.
    /// </summary>
    public class CountryOptions : BindableBase
    {
        /// <summary>
        /// Leaves Title null, Id 0 and IsSelected false.
        /// </summary>
        public CountryOptions(CountryCategory category)
        {
            Category = category;
        }

        public CountryOptions(CountryCategory category, string title, int id, bool isSelected)
        {
            Category = category;
            Title = title;
            Id = id;
            IsSelected = isSelected;
        }

        public CountryCategory Category { get; set; }

        public string Title { get; set; }

        public int Id { get; set; }

        private bool isSelected;
        public bool IsSelected
        {
            get { return isSelected; }
            set { SetProperty(ref isSelected, value); }
        }
    }
}
