using System;
using SwitchApp.Bluetooth;

namespace SwitchApp.Bluetooth.Events
{
    /// <summary>
    /// Event args for the event that is raised when OnDatePeriodGroupChanged
    /// </summary>
    public class DatePeriodGroupEventArgs : EventArgs
    {
        /// <summary>
        /// Holds the date period as passed in; null is not rejected.
        /// </summary>
        public DatePeriodGroup DatePeriod { get; set; }

        public DatePeriodGroupEventArgs(DatePeriodGroup datePeriod)
        {
            DatePeriod = datePeriod;
        }
        

    }
}
