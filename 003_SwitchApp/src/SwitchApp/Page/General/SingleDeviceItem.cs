/*
 * Pairs a Bluetooth device with a checked flag for a selectable list, and raises PropertyChanged
 * each time either property is set.
 */
using System.ComponentModel;
using System.Runtime.CompilerServices;
using SwitchApp.Bluetooth;

namespace SwitchApp.Page.General
{
    public class SingleDeviceItem : INotifyPropertyChanged
    {
        public SingleDeviceItem(BluetoothDevice device)
        {
            Device = device;
            // At construction no handler is attached yet, so the events from these setters reach
            // no one.
            IsChecked = false;
        }

        private BluetoothDevice device;
        public BluetoothDevice Device
        {
            get { return device; }
            set
            {
                device = value;
                OnPropertyChanged("Device");
            }
        }

        private bool isChecked;
        public bool IsChecked
        {
            get { return isChecked; }
            set
            { 
                isChecked = value;
                // The event fires even when the new value equals the old one.
                OnPropertyChanged("IsChecked");
            }
        }

        public event PropertyChangedEventHandler PropertyChanged;

        public void OnPropertyChanged(string name)
        {
            // Copying to a local keeps the null check and the invoke on the same delegate, even if
            // a handler is removed in between.
            var changed = PropertyChanged;
            if (changed != null)
            {
                changed.Invoke(this, new PropertyChangedEventArgs(name));
            }
        }
    }
}
