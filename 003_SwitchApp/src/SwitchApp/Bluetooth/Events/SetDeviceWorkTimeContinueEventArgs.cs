using System;
using SwitchApp.Devices;

namespace SwitchApp.Bluetooth.Events
{
    /// <summary>
    /// Event args for the event that is raised when SetDeviceWorkTimeContinue
    /// </summary>
    public class SetDeviceWorkTimeContinueEventArgs : EventArgs
    {
        public GroupDevice Group { get; set; }

        public Boolean IsOk { get; set; }

        /// <summary>
        /// Index is stored unchecked, so a negative or out-of-range value passes through.
        /// </summary>
        public int Index {get;set;}

        public SetDeviceWorkTimeContinueEventArgs(GroupDevice group,Boolean isOk,int index)
        {
            Group = group;
            IsOk = isOk;
            Index = index;
        }

    }
}
