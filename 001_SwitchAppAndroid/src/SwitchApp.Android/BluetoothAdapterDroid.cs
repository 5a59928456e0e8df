/*
 * Supplies the shared Bluetooth code with an Android IBluetoothAdapter, which the assembly
 * attribute registers with Xamarin.Forms' DependencyService. Every member forwards its arguments
 * to the MainActivity instance read at the moment of the call. The adapter therefore holds no
 * state of its own, and each operation works only while that activity exists. Boolean results are
 * passed back from the activity, except for ResetMesh.
 */
using System;
using System.Collections.Generic;
using SwitchApp.Bluetooth;
using SwitchApp.Devices;

[assembly: Xamarin.Forms.Dependency(typeof(SwitchApp.Droid.BluetoothAdapterDroid))]
namespace SwitchApp.Droid
{
    /// <summary>
    /// IBluetoothAdapter asked by BluetoothManager: the work is done by the running MainActivity
    /// </summary>
    public class BluetoothAdapterDroid : IBluetoothAdapter
    {
        /// <summary>
        /// Read anew on each access rather than stored, so calls follow whichever activity
        /// MainActivity.Activity holds at that moment. If it is null, every member throws
        /// NullReferenceException; if it holds an activity of another type, the cast throws
        /// InvalidCastException.
        /// </summary>
        private static MainActivity Activity { get { return (MainActivity)MainActivity.Activity; } }

        public bool InitAdapter(String network) { return Activity.StartScanBLE(network); }
        public bool DeinitAdapter() { return Activity.StopScanBLE(); }
        public bool ConnectToDevice(BluetoothDevice device, String network) { return Activity.ConnectToDevice(device, network); }
        public bool DisconnectDevice(BluetoothDevice device) { return Activity.DisconnectDevice(device); }
        public bool DisconnectDevice() { return Activity.DisconnectDevice(); }
        public bool AssociateDevice(SingleDevice device) { return Activity.AssociateDevice(device); }
        public bool RemoveDevice(SingleDevice device) { return Activity.RemoveDevice(device); }
        public bool ChangeDeviceLightPower(Device device) { return Activity.SetLightPower(device); }
        public bool AddDeviceToGroup(SingleDevice device, GroupDevice group) { return Activity.AddDeviceToGroup(device, group); }
        public bool RemoveDeviceFromGroup(SingleDevice device, GroupDevice group) { return Activity.RemoveDeviceFromGroup(device, group); }
        public bool ChangeDeviceName(SingleDevice device) { return Activity.ChangeDeviceName(device); }
        public bool GetWorkTime(GroupDevice device) { return Activity.GetWorkTime(device); }
        public bool GetWorkPeriod(GroupDevice device) { return Activity.GetWorkPeriod(device); }
        public bool SetDeviceWorkTime(List<DateTimingGroup> dateTimingGroups) { return Activity.SetDeviceWorkTime(dateTimingGroups); }
        public bool SetDeviceWorkPeriod(List<DatePeriodGroup> datePeriod) { return Activity.SetDeviceWorkPeriod(datePeriod); }
        public bool ResetDeviceWorkTime(int deviceId) { return Activity.ResetDeviceWorkTime(deviceId); }
        public bool ResetDeviceWorkPeriod(int deviceId) { return Activity.ResetDeviceWorkPeriod(deviceId); }
        /// <summary>
        /// Reports true once the activity call returns without throwing; no result is taken from
        /// it.
        /// </summary>
        public bool ResetMesh() { Activity.ResetMesh(); return true; }
        /// <summary>
        /// The shared BluetoothDevice carries its platform object in NativeDevice. It must hold an
        /// Android.Bluetooth.BluetoothDevice, or the cast throws before the activity is reached.
        /// </summary>
        public void StartReset(byte[] byteArray, BluetoothDevice device) { Activity.StartReset(byteArray, (Android.Bluetooth.BluetoothDevice)device.NativeDevice); }
        public void SetNextDeviceId(int deviceId) { Activity.SetNextDeviceId(deviceId); }
        public void SetDiscoverDevices(Boolean isDiscoverable) { Activity.SetDiscoverDevices(isDiscoverable); }
        public void SetDeviceSystemTime(int deviceId) { Activity.SetDeviceSystemTime(deviceId); }
        /// <summary>
        /// Disposes the activity first and only then asks it to finish, both on the instance read
        /// through Activity.
        /// </summary>
        public void CloseApplication() { Activity.Dispose(); Activity.Finish(); }
        public void RefreshAllLightState() { Activity.RefreshAllLightState(); }
        public void RestartBluetooth() { Activity.RestartBluetooth(); }
        public void StopScan() { Activity.StopScan(); }
        public void StartScan() { Activity.StartScan(); }
        public void GetFirmwareVersion(int deviceId) { Activity.GetFirmwareVersion(deviceId); }
        public void GetMacAddress(int deviceId) { Activity.GetMacAddress(deviceId); }
    }
}
