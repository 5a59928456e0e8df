/*
 * One labelled time range. Its begin and end are kept as text, and the getters parse the hour and
 * minute parts back out.
 */
using System;
using SwitchApp.ViewModel;

namespace SwitchApp.Class
{
    /// <summary>
    /// A time range of CalendarPage: Begin and End are "hh:mm", or "--:--" when not set
    /// </summary>
    public class ScheduleItem : BaseViewModel
    {
        private const string NoTime = "--:--";
        private string begin;
        private string end;

        public ScheduleItem(string label, string begin, string end)
        {
            Label = label;
            Begin = begin;
            End = end;
        }

        public string Label { get; private set; }

        public string Begin
        {
            get { return begin; }
            set { begin = value; RaisePropertyChanged(); }
        }

        public string End
        {
            get { return end; }
            set { end = value; RaisePropertyChanged(); }
        }

        /// <summary>
        /// Sets both ends to the unset text, raising two change notifications.
        /// </summary>
        public void clearDates()
        {
            Begin = NoTime;
            End = NoTime;
        }

        public int getBeginHour()
        {
            // Takes the part before ':' as hours, so "07:45" gives 7. On "--:--", Convert.ToInt32
            // throws FormatException, so call this only when the time is set.
            return Convert.ToInt32(Begin.Split(':')[0]);
        }

        public int getBeginMinutes()
        {
            // Same as for hours, taking the part after ':', so "07:45" gives 45.
            return Convert.ToInt32(Begin.Split(':')[1]);
        }

        public int getEndHour()
        {
            return Convert.ToInt32(End.Split(':')[0]);
        }

        public int getEndMinutes()
        {
            return Convert.ToInt32(End.Split(':')[1]);
        }
    }
}
