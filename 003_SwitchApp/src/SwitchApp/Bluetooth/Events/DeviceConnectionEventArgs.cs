using System;

namespace SwitchApp.Bluetooth.Events
{
    /// <summary>
    /// Event args for the event that is raised bluetooth device connection changes
    /// </summary>
    public class DeviceConnectionEventArgs : EventArgs
    {
        public BluetoothDevice Device { get; set; }

        /// <summary>
        /// The constructor does not set this, so it stays null unless assigned.
        /// </summary>
        public string ErrorMessage { get; set; }

        public DeviceConnectionEventArgs(BluetoothDevice device)
        {
            Device = device;
        }

    }
}
