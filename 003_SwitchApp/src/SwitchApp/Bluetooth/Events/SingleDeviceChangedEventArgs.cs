using System;
using SwitchApp.Devices;

namespace SwitchApp.Bluetooth.Events
{
    /// <summary>
    /// Event args for the event that is raised when light state changed
    /// </summary>
    public class SingleDeviceChangedEventArgs : EventArgs
    {
        public SingleDevice Device { get; set; }

        /// <summary>
        /// Holds the changed device as given; null is not rejected.
        /// </summary>
        public SingleDeviceChangedEventArgs(SingleDevice device)
        {
            Device = device;
        }


    }
}
