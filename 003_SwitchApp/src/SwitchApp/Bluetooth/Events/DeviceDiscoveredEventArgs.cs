using System;

namespace SwitchApp.Bluetooth.Events
{
    /// <summary>
    /// Event args for the event that is raised when a bluetooth mesh device discovered 
    /// </summary>
    public class DeviceDiscoveredEventArgs : EventArgs
    {
        /// <summary>
        /// Holds the discovered device as given; null is not rejected.
        /// </summary>
        public BluetoothDevice Device { get; set; }

        public DeviceDiscoveredEventArgs(BluetoothDevice device)
        {
            Device = device;
        }
    }
}
