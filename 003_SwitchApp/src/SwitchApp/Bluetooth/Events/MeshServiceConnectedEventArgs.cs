using System;

namespace SwitchApp.Bluetooth.Events
{
    /// <summary>
    /// Event args for the event that is raised when Mesh networking service is connected
    /// </summary>
    public class MeshServiceConnectedEventArgs : EventArgs
    {
        public Boolean IsConnected { get; set; }

        /// <summary>
        /// Stores the connection flag as passed; the constructor performs no checks.
        /// </summary>
        public MeshServiceConnectedEventArgs(Boolean isConnected)
        {
            IsConnected = isConnected;
        }
    }
}
