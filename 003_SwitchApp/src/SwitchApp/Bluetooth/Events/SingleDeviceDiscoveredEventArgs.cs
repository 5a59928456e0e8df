using System;
using SwitchApp.Devices;

namespace SwitchApp.Bluetooth.Events
{
    /// <summary>
    ///  Event args for the event that is raised when new Mesh light discovered
    /// </summary>
    public class SingleDeviceDiscoveredEventArgs : EventArgs
    {
        public SingleDevice Device { get; set; }

        /// <summary>
        /// Holds the discovered device as given; null is not rejected.
        /// </summary>
        public SingleDeviceDiscoveredEventArgs(SingleDevice device)
        {
            Device = device;
        }
    }
}
