using System;
using SwitchApp.Devices;

namespace SwitchApp.Bluetooth.Events
{
    /// <summary>
    /// Event args for the event that is raised when bluetooth device name changed
    /// </summary>
    public class SingleDeviceNameChangedEventArgs : EventArgs
    {
        public SingleDevice Device { get; set; }

        public bool IsCmdOk { get; set; }

        /// <summary>
        /// Device and the command outcome travel together; neither is validated here.
        /// </summary>
        public SingleDeviceNameChangedEventArgs(SingleDevice device, bool isCmdOk)
        {
            Device = device;
            IsCmdOk = isCmdOk;
        }
    }
}
