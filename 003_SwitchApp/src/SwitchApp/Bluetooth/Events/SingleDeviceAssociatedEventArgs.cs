using System;
using SwitchApp.Devices;

namespace SwitchApp.Bluetooth.Events
{
    /// <summary>
    ///  Event args for the event that is raised when a mesh device got associated
    /// </summary>
    public class SingleDeviceAssociatedEventArgs : EventArgs
    {
        public SingleDevice Device { get; set; }

        /// <summary>
        /// Holds the associated device as given; null is not rejected.
        /// </summary>
        public SingleDeviceAssociatedEventArgs(SingleDevice device)
        {
            Device = device;
        }
    }
}
