// Stand-in for Syncfusion's SfCalendar: shows one month as a button per day under its header view; a tap selects and raises SelectionChanged.
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Globalization;
using Xamarin.Forms;

namespace Syncfusion.SfCalendar.XForms
{
    public class SfCalendar : ContentView
    {
        public static readonly BindableProperty SelectedRangeProperty =
            BindableProperty.Create(nameof(SelectedRange), typeof(SelectionRange), typeof(SfCalendar), null, BindingMode.TwoWay,
                propertyChanged: (bindable, oldValue, newValue) => ((SfCalendar)bindable).ShowMonth());

        DateTime _moveToDate = DateTime.Today;
        View _headerView;
        int _firstDayofWeek;

        public SfCalendar()
        {
            ShowMonth();
        }

        public event EventHandler<MonthChangedEventArgs> MonthChanged;

        public event EventHandler<SelectionChangedEventArgs> SelectionChanged;

        public SelectionMode SelectionMode { get; set; } = SelectionMode.SingleSelection;

        public SelectionRange SelectedRange
        {
            get => (SelectionRange)GetValue(SelectedRangeProperty);
            set => SetValue(SelectedRangeProperty, value);
        }

        public View HeaderView
        {
            get => _headerView;
            set
            {
                _headerView = value;
                ShowMonth();
            }
        }

        public MonthViewSettings MonthViewSettings { get; set; } = new MonthViewSettings();

        /// <summary>
        /// The weekday of the first column, as a DayOfWeek number (1 = Monday).
        /// </summary>
        public int FirstDayofWeek
        {
            get => _firstDayofWeek;
            set
            {
                _firstDayofWeek = value;
                ShowMonth();
            }
        }

        /// <summary>
        /// A date of the month shown.
        /// </summary>
        public DateTime MoveToDate
        {
            get => _moveToDate;
            set
            {
                var monthChanged = value.Year != _moveToDate.Year || value.Month != _moveToDate.Month;
                _moveToDate = value;
                ShowMonth();
                if (monthChanged)
                {
                    MonthChanged?.Invoke(this, new MonthChangedEventArgs { CurrentValue = new DateTime(value.Year, value.Month, 1) });
                }
            }
        }

        public void NavigateTo(DateTime date)
        {
            MoveToDate = date;
        }

        public void Backward()
        {
            MoveToDate = new DateTime(MoveToDate.Year, MoveToDate.Month, 1).AddMonths(-1);
        }

        public void Forward()
        {
            MoveToDate = new DateTime(MoveToDate.Year, MoveToDate.Month, 1).AddMonths(1);
        }

        /// <summary>
        /// The user taps a day: it becomes the selection (in range mode a range of that one day) and SelectionChanged is raised.
        /// </summary>
        public void SelectDate(DateTime date)
        {
            // SelectionMode is not read here, so every tap replaces the selection with a range of
            // that one day; Syncfusion's calendar in range selection instead builds the range from
            // a first and a second tap.
            SelectedRange = new SelectionRange(date.Date, date.Date);
            SelectionChanged?.Invoke(this, new SelectionChangedEventArgs { DateAdded = new ReadOnlyCollection<DateTime>(new List<DateTime> { date.Date }) });
        }

        bool IsSelected(DateTime date)
        {
            var range = SelectedRange;
            return range != null && date >= range.StartDate.Date && date <= range.EndDate.Date;
        }

        void ShowMonth()
        {
            var page = new StackLayout { Spacing = 0 };
            if (_headerView != null)
            {
                (_headerView.Parent as StackLayout)?.Children.Remove(_headerView);
                page.Children.Add(_headerView);
            }
            var days = new Grid { ColumnSpacing = 0, RowSpacing = 0 };
            for (var column = 0; column < 7; column++)
            {
                days.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Star });
            }
            var first = new DateTime(_moveToDate.Year, _moveToDate.Month, 1);
            var offset = ((int)first.DayOfWeek - _firstDayofWeek % 7 + 7) % 7;
            for (var date = first; date.Month == first.Month; date = date.AddDays(1))
            {
                var day = date;
                var cell = offset + day.Day - 1;
                var text = CultureInfo.InvariantCulture.DateTimeFormat.GetAbbreviatedDayName(day.DayOfWeek) + " " + day.Day.ToString("00");
                var button = new Button
                {
                    Text = IsSelected(day) ? "[" + text + "]" : text,
                    BackgroundColor = IsSelected(day) ? MonthViewSettings.DateSelectionColor : Color.Transparent
                };
                button.Clicked += (sender, e) => SelectDate(day);
                days.Children.Add(button, cell % 7, cell / 7);
            }
            page.Children.Add(days);
            Content = page;
        }
    }
}
