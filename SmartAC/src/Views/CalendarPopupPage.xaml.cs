/*
 * Shows a Syncfusion calendar in a popup, with its own month and year labels and arrow buttons
 * that step between months. The labels are set from the calendar's starting date in the
 * constructor, then kept in step by the MonthChanged handler or by UpdateYearAndMonthDisplayText
 * when other code navigates. When the user picks a date, the static GetTotalWeekDays widens it to
 * a seven-day SelectionRange, which is written to the view model's SelectedDays.
 */
using Rg.Plugins.Popup.Pages;
using SmartAC.Helper;
using SmartAC.ViewModels;
using Syncfusion.SfCalendar.XForms;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Globalization;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace SmartAC.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class CalendarPopupPage : PopupPage
    {
        /// <summary>
        /// Filled lazily by Calendar_SelectionChanged from the calendar's BindingContext on the
        /// first selection.
        /// </summary>
        private CalendarPopupPageViewModel viewModel;
        public CalendarPopupPage()
        {
            InitializeComponent();
            calendar.MonthViewSettings.DateSelectionColor = Color.FromHex("#2196F3");
            calendar.FirstDayofWeek = 1;
            int month = calendar.MoveToDate.Month;
            int Year = calendar.MoveToDate.Year;
            var viewModel = (CalendarPopupPageViewModel)BindingContext;
            if (viewModel != null)
            {
                viewModel.PopupPage = this;
            }

            // The invariant culture gives English month names whatever the device culture is.
            Month.Text = CultureInfo.InvariantCulture.DateTimeFormat.GetMonthName(month);
            this.Year.Text = Year.ToString();
            calendar.MonthChanged += Calendar_MonthChanged;
            calendar.SelectionChanged += Calendar_SelectionChanged;
            if (Device.RuntimePlatform == "Android")
            {
                Month.FontSize = 20;
                this.Year.FontSize = 20;
            }
        }     

        void Calendar_MonthChanged(object sender, MonthChangedEventArgs args)
        {
            Month.Text = CultureInfo.InvariantCulture.DateTimeFormat.GetMonthName(args.CurrentValue.Month);

            this.Year.Text = args.CurrentValue.Year.ToString();
        }
        public void UpdateYearAndMonthDisplayText(DateTime selectedDate)
        {
            // The work is queued to the main thread because it touches the calendar and labels, so
            // callers on background threads can use it.
            Device.BeginInvokeOnMainThread(() =>
            {
                calendar.NavigateTo(selectedDate);

                Month.Text = CultureInfo.InvariantCulture.DateTimeFormat.GetMonthName(selectedDate.Month);

                this.Year.Text = selectedDate.Year.ToString();
            });

        }

        private void Left_Clicked(object sender, EventArgs e)
        {
            calendar.Backward();
        }

        private void Right_Clicked(object sender, EventArgs e)
        {
            calendar.Forward();
        }
        protected override bool OnBackButtonPressed()
        {
            return base.OnBackButtonPressed();
        }
        protected override bool OnBackgroundClicked()
        {
            // Returning false keeps the popup open when the area outside it is tapped.
            return false;
        }
        private void Calendar_SelectionChanged(object sender, Syncfusion.SfCalendar.XForms.SelectionChangedEventArgs e)
        {
            if (viewModel == null)
            {
                viewModel = (sender as SfCalendar).BindingContext as CalendarPopupPageViewModel;
            }

            // Only the first added date is used, and the whole range built from it replaces
            // SelectedDays.
            viewModel.SelectedDays = GetTotalWeekDays(e.DateAdded[0]);
        }
        private readonly IList<int> weekNumbers = new List<int>();
        /// <summary>
        /// Each date is moved back by the integer value of its WeekDays member. If the day name
        /// does not parse, that value is the enum default.
        /// </summary>
        public static SelectionRange GetTotalWeekDays(DateTime startDateRange, DateTime? endDateRange = null)
        {
            if (endDateRange == null)
            {
                WeekDays startWeek;
                Enum.TryParse(startDateRange.DayOfWeek.ToString(), out startWeek);

                int checkStartDate = 0 - (int)startWeek;
                var startWeekRange = startDateRange.AddDays(checkStartDate);

                ObservableCollection<DateTime> sal = new ObservableCollection<DateTime>();
                for (int i = 0; i < 7; i++)
                {
                    sal.Add(startWeekRange.Date);
                    startWeekRange = startWeekRange.AddDays(1);
                }

                // With seven consecutive dates, the range spans six days. For example, if the
                // start date is the 10th and its WeekDays value is 3, the dates run from the 7th
                // to the 13th.
                return new SelectionRange(sal[0], sal[sal.Count - 1]);
            }
            else
            {
                WeekDays startWeek;
                Enum.TryParse(startDateRange.DayOfWeek.ToString(), out startWeek);


                ObservableCollection<DateTime> sal = new ObservableCollection<DateTime>();

                int checkStartDate = 0 - (int)startWeek;
                var startWeekRange = startDateRange.AddDays(checkStartDate);

                WeekDays endWeek;
                Enum.TryParse(endDateRange?.DayOfWeek.ToString(), out endWeek);

                int checkEndDate = 0 - (int)endWeek;
                var endWeekRange = endDateRange?.AddDays(checkEndDate);

                var diff = endWeekRange - startWeekRange;


                // The loop runs diff.Days + 1 times so both shifted ends are included. The range
                // stops at the shifted end date rather than at the end of its week. For example,
                // shifted dates of the 7th and the 21st give 15 dates.
                for (int i = 0; i < diff.Value.Days + 1; i++)
                {
                    sal.Add(startWeekRange.Date);
                    startWeekRange = startWeekRange.AddDays(1);
                }
                return new SelectionRange(sal[0], sal[sal.Count - 1]);
            }
        }
    }
}
