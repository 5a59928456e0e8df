using System;
using SwitchApp.Devices;

namespace SwitchApp.Bluetooth.Events
{
    /// <summary>
    /// Event args for the event that is raised when a bluetooth mesh group device discovered 
    /// </summary>
    public class GroupDeviceDiscoveredEventArgs : EventArgs
    {
        public GroupDevice Group { get; set; }

        /// <summary>
        /// Holds the discovered group as given; null is not rejected.
        /// </summary>
        public GroupDeviceDiscoveredEventArgs(GroupDevice group)
        {
            Group = group;
        }
    }
}
