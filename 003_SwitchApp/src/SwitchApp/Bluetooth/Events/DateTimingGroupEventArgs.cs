using System;
using SwitchApp.Bluetooth;
namespace SwitchApp.Bluetooth.Events
{
    /// <summary>
    /// Event args for the event that is raised when OnDateTimingGroupChanged
    /// </summary>
    public class DateTimingGroupEventArgs : EventArgs
    {
        /// <summary>
        /// Holds the date timing as passed in; null is not rejected.
        /// </summary>
        public DateTimingGroup DateTiming { get; set; }

        public DateTimingGroupEventArgs(DateTimingGroup dateTiming)
        {
            DateTiming = dateTiming;
        }


    }
}
