// Stand-in for Syncfusion.SfCalendar.XForms (15.x API): SfCalendar showing one month as six weeks of cells. Each cell is
// handed to OnMonthCellLoaded (to a handler as it subscribes, and to all when the shown month changes); the handler's
// MonthCell.View is kept. A tap on a date (SendTapped) selects it, moving to its month first when it is another one.
using System;
using System.Collections.Generic;
using System.Linq;
using Xamarin.Forms;

namespace Syncfusion.SfCalendar.XForms
{
    public enum ViewMode { MonthView }

    public enum SelectionMode { SingleSelection }

    public enum TransitionMode { Card }

    public class MonthViewSettings
    {
        public Color DateSelectionColor { get; set; }
        public Color DayHeaderTextColor { get; set; }
        public Color HeaderBackgroundColor { get; set; }
    }

    public class MonthCell : EventArgs
    {
        internal MonthCell(DateTime date)
        {
            Date = date;
        }

        public DateTime Date { get; }
        public View View { get; set; }
        public Color BorderColor { get; set; }
    }

    public class MonthEventParameters
    {
        public DateTime CurrentValue { get; internal set; }
    }

    public class MonthChangedEventArgs : EventArgs
    {
        public MonthEventParameters args { get; internal set; }
    }

    public class CalendarTappedEventArgs : EventArgs
    {
        public DateTime datetime { get; internal set; }
    }

    public class ViewModeChangedEventArgs : EventArgs
    {
        public SfCalendar Calendar { get; internal set; }
    }

    public class SfCalendar : View
    {
        List<MonthCell> cells = new List<MonthCell>();
        EventHandler<MonthCell> cellLoaded;
        DateTime month = new DateTime(DateTime.Today.Year, DateTime.Today.Month, 1);

        public SfCalendar()
        {
            LoadMonth();
        }

        public ViewMode ViewMode { get; set; }
        public SelectionMode SelectionMode { get; set; }
        public TransitionMode TransitionMode { get; set; }
        public MonthViewSettings MonthViewSettings { get; set; }
        /// <summary>
        /// These settings only hold their values, since nothing is drawn here; Syncfusion's
        /// calendar uses them to show its header, navigation buttons and inline events.
        /// </summary>
        public bool ShowNavigationButtons { get; set; }
        public bool ShowInlineEvents { get; set; }
        public bool ShowHeader { get; set; }
        public bool NavigateToMonthOnInActiveDatesSelection { get; set; }
        public DateTime MaxDate { get; set; } = DateTime.MaxValue;
        public double NavigationArrowThickness { get; set; }
        public double HeaderHeight { get; set; }
        public List<DateTime> SelectedDates { get; } = new List<DateTime>();

        public event EventHandler<MonthCell> OnMonthCellLoaded
        {
            add
            {
                cellLoaded += value;
                foreach (var cell in cells)
                    value(this, cell);
            }
            remove { cellLoaded -= value; }
        }

        public event EventHandler<MonthChangedEventArgs> MonthChanged;
        // Only the month view exists here, so the view mode never changes and this is never raised.
        public event EventHandler<ViewModeChangedEventArgs> OnViewModeChanged { add { } remove { } }
        public event EventHandler<CalendarTappedEventArgs> OnCalendarTapped;

        // User entry point: a tap on a date (not past MaxDate). A date outside the shown month moves the calendar to its month.
        public void SendTapped(DateTime date)
        {
            Device.RunOnMainThread(() =>
            {
                date = date.Date;
                if (!IsEnabled || date > MaxDate)
                    return;
                if (date.Month != month.Month || date.Year != month.Year)
                {
                    month = new DateTime(date.Year, date.Month, 1);
                    MonthChanged?.Invoke(this, new MonthChangedEventArgs { args = new MonthEventParameters { CurrentValue = month } });
                    LoadMonth();
                }
                SelectedDates.Clear();
                SelectedDates.Add(date);
                OnCalendarTapped?.Invoke(this, new CalendarTappedEventArgs { datetime = date });
            });
        }

        // Six weeks from the Monday on or before the first of the month.
        void LoadMonth()
        {
            var first = month.AddDays(-(((int)month.DayOfWeek + 6) % 7));
            cells = Enumerable.Range(0, 42).Select(i => new MonthCell(first.AddDays(i))).ToList();
            foreach (var cell in cells)
                cellLoaded?.Invoke(this, cell);
        }
    }
}
