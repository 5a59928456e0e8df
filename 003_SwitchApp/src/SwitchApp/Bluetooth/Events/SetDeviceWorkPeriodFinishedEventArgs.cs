using System;
using SwitchApp.Bluetooth;
using SwitchApp.Devices;

namespace SwitchApp.Bluetooth.Events
{
    /// <summary>
    /// Event args for the event that is raised when SetDeviceWorkPeriodFinished
    /// </summary>
    public class SetDeviceWorkPeriodFinishedEventArgs : EventArgs
    {
        public GroupDevice Group { get; set; }

        public Boolean IsOk { get; set; }

        /// <summary>
        /// Pairs the group with a success flag; neither argument is checked, so Group may be null.
        /// </summary>
        public SetDeviceWorkPeriodFinishedEventArgs(GroupDevice group,Boolean isOk)
        {
            Group = group;
            IsOk = isOk;
        }

    }
}
