using System;

namespace SwitchApp.Bluetooth.Events
{
    /// <summary>
    /// Event args for the event that is raised when a mesh device association has progress
    /// </summary>
    public class AssociationProgressEventArgs : EventArgs
    {
        /// <summary>
        /// Progress is stored as reported; no range is enforced here.
        /// </summary>
        public int Progress { get; set; }

        public AssociationProgressEventArgs(int progress)
        {
            Progress = progress;
        }
    }
}
