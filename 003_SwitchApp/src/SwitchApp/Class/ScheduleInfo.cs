/*
 * Groups the week and special-day timing lists, which the constructor creates empty and which are
 * never replaced, with the chosen calendar mode.
 */
using System.Collections.Generic;
using SwitchApp.Bluetooth;

namespace SwitchApp.Class
{
    public class ScheduleInfo
    {
        public ScheduleInfo()
        {
            WeekDateTimingGroups = new List<DateTimingGroup>();
            SpecialDaysDateTimingGroups = new List<DateTimingGroup>();
        }

        public List<DateTimingGroup> WeekDateTimingGroups { get; private set; }

        public List<DateTimingGroup> SpecialDaysDateTimingGroups { get; private set; }

        public CalendarMode CalendarModeSelected { get; set; }
    }
}
