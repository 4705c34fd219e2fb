using System;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using Rg.Plugins.Popup.Pages;
using SmartAC.ViewModels;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace SmartAC.Views
{
    /// <summary>
    /// Popup for choosing the year, month and day of the energy view; the columns shown follow the view model's PickerType.
    /// </summary>
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class CustomDatePickerPopupPage : PopupPage
    {
        private CustomDatePickerPopupPageViewModel viewModel;
        private bool isShowingSelectedDate;

        public CustomDatePickerPopupPage()
        {
            InitializeComponent();
            YearPicker.ItemsSource = Enumerable.Range(DateTime.Now.Year - 10, 11).Select(year => year.ToString()).ToList();
            MonthPicker.ItemsSource = Enum.GetNames(typeof(EnergyMonthEnum));
            DayPicker.ItemsSource = Enumerable.Range(1, 31).Select(day => day.ToString("00")).ToList();
            ShowSelectedDate();
        }

        protected override void OnBindingContextChanged()
        {
            base.OnBindingContextChanged();
            if (viewModel != null)
            {
                viewModel.PropertyChanged -= ViewModel_PropertyChanged;
            }
            viewModel = BindingContext as CustomDatePickerPopupPageViewModel;
            if (viewModel != null)
            {
                viewModel.PropertyChanged += ViewModel_PropertyChanged;
            }
            ShowSelectedDate();
        }

        private void ViewModel_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName == nameof(CustomDatePickerPopupPageViewModel.SelectedDate))
            {
                ShowSelectedDate();
            }
        }

        /// <summary>
        /// Shows the view model's date parts (year, "Jan".."Dec", "01".."31") in the pickers.
        /// </summary>
        private void ShowSelectedDate()
        {
            var selectedDate = viewModel?.SelectedDate;
            if (selectedDate == null || YearPicker?.ItemsSource == null)
            {
                return;
            }
            isShowingSelectedDate = true;
            Picker[] pickers = { YearPicker, MonthPicker, DayPicker };
            for (int i = 0; i < pickers.Length && i < selectedDate.Count; i++)
            {
                pickers[i].SelectedItem = selectedDate[i]?.ToString();
            }
            ShowDaysOfMonth();
            isShowingSelectedDate = false;
        }

        /// <summary>
        /// Offers only the days of the chosen year and month; a day past the month's end becomes its last day.
        /// </summary>
        private void ShowDaysOfMonth()
        {
            if (!int.TryParse(YearPicker.SelectedItem as string, out int year) || !Enum.TryParse(MonthPicker.SelectedItem as string, out EnergyMonthEnum month))
            {
                return;
            }
            int days = DateTime.DaysInMonth(year, (int)month);
            if (DayPicker.ItemsSource.Count != days)
            {
                var day = DayPicker.SelectedItem as string;
                DayPicker.ItemsSource = Enumerable.Range(1, days).Select(d => d.ToString("00")).ToList();
                DayPicker.SelectedItem = int.TryParse(day, out int chosen) ? Math.Min(chosen, days).ToString("00") : null;
            }
        }

        /// <summary>
        /// A pick gives the view model a new date of year, month and day, the hidden columns included, so that the view model
        /// never fills a day from an earlier month; a part not in the list keeps its value.
        /// </summary>
        private void Picker_SelectedIndexChanged(object sender, EventArgs e)
        {
            if (isShowingSelectedDate || viewModel?.SelectedDate == null)
            {
                return;
            }
            isShowingSelectedDate = true;
            ShowDaysOfMonth();
            isShowingSelectedDate = false;
            var selectedDate = new ObservableCollection<object>();
            Picker[] pickers = { YearPicker, MonthPicker, DayPicker };
            for (int i = 0; i < pickers.Length; i++)
            {
                selectedDate.Add(pickers[i].SelectedItem ?? (i < viewModel.SelectedDate.Count ? viewModel.SelectedDate[i] : null));
            }
            viewModel.SelectedDate = selectedDate;
        }
    }
}
