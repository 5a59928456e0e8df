using System;
using SwitchApp.Devices;

namespace SwitchApp.Bluetooth.Events
{
    /// <summary>
    /// Event args for the event that is raised when Mesh device got disassociated
    /// </summary>
    public class DeviceDisAssociatedEventArgs : EventArgs
    {
        /// <summary>
        /// Holds the disassociated device as given; null is not rejected.
        /// </summary>
        public SingleDevice Device { get; set; }

        public DeviceDisAssociatedEventArgs(SingleDevice device)
        {
            Device = device;
        }

    }
}
