// Stand-in for Syncfusion's calendar event arguments and settings: the members the calendar popup reads and sets.
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using Xamarin.Forms;

namespace Syncfusion.SfCalendar.XForms
{
    public enum SelectionMode
    {
        SingleSelection,
        MultiSelection,
        RangeSelection
    }

    public class MonthChangedEventArgs : EventArgs
    {
        public DateTime CurrentValue { get; set; }
    }

    public class SelectionChangedEventArgs : EventArgs
    {
        public ReadOnlyCollection<DateTime> DateAdded { get; set; } = new ReadOnlyCollection<DateTime>(new List<DateTime>());
    }

    public class MonthViewSettings
    {
        public Color DateSelectionColor { get; set; } = Color.Default;
    }
}
