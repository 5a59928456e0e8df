using System;
using System.Collections.Generic;
using SwitchApp.Devices;

namespace SwitchApp.Bluetooth
{
    /// <summary>
    /// Interface for Bluetooth Adapter to be implemented in each OS bluetooth implementation.
    /// </summary>
    public interface IBluetoothAdapter
    {
        /// <summary>
        /// Used to init bluetooth adapter.
        /// </summary>
        /// <returns>
        /// Return true if function success and Android bluetookth connected.
        /// Return false if function fail and Android bluetookth not connected.
        /// </returns>
        bool InitAdapter(String network);

        /// <summary>
        /// De-Init the bluetooth Adapter.
        /// </summary>
        /// <returns>
        /// Return true if function success.
        /// Return false if function fail.
        /// </returns>
        bool DeinitAdapter();

        /// <summary>
        /// Used to connect to device by a bluetooth device.
        /// </summary>
        /// <returns>
        /// Return true if function success and Android connected to the device.
        /// Return false if function fail and Android bluetookth not connected.
        /// </returns>
        bool ConnectToDevice(BluetoothDevice device, String network);

        /// <summary>
        /// Used to disconnect device by a bluetooth device.
        /// </summary>
        /// <returns>
        /// Return true if function success and device disconnected.
        /// Return false if function fail.
        /// </returns>
        bool DisconnectDevice(BluetoothDevice device);

        /// <summary>
        /// Used to disconnect connected device.
        /// </summary>
        /// <returns>
        /// Return true if function success and device disconnected.
        /// Return false if function fail.
        /// </returns>
        bool DisconnectDevice();

        /// <summary>
        /// Associate a CSR device for the first time.
        /// If it's success user can connect and control the device.
        /// </summary>
        /// <param name="device">Device to be associate.</param>
        /// <returns>
        /// Return true if device get added.
        /// Return false if device don't get added or already added before.
        /// </returns>
        bool AssociateDevice(SingleDevice device);

        /// <summary>
        /// Used to remove associated device.
        /// </summary>
        /// <param name="device">Device to be removed.</param>
        /// <returns>
        /// Return true if function success and device have been removed.
        /// Return false if function fail.
        /// </returns>
        bool RemoveDevice(SingleDevice device);

        /// <summary>
        /// Used to change light power for device.
        /// </summary>
        /// <param name="device">Associated device to set light power.</param>
        /// <returns>
        /// Return true if function success and light power have been changed.
        /// Return false if function fail.
        /// </returns>
        bool ChangeDeviceLightPower(Device device);

        /// <summary>
        /// Used to add device to group.
        /// </summary>
        /// <param name="device">Device to add.</param>
        /// <param name="group">Group to add to.</param>
        /// <returns>
        /// Return true if function success and device have been added to group.
        /// Return false if function fail.
        /// </returns>
        bool AddDeviceToGroup(SingleDevice device, GroupDevice group);

        /// <summary>
        /// Used to remove device from group.
        /// </summary>
        /// <param name="device">Device to remove.</param>
        /// <param name="group">Group to remove from.</param>
        /// <returns>
        /// Return true if function success and device have been removed from group.
        /// Return false if function fail.
        /// </returns>
        bool RemoveDeviceFromGroup(SingleDevice device, GroupDevice group);

        /// <summary>
        /// Used to change device name.
        /// </summary>
        /// <param name="device">Device to change name for.</param>
        /// <returns>
        /// Return true if function success and device name have been changed.
        /// Return false if function fail.
        /// </returns>
        bool ChangeDeviceName(SingleDevice device);

        /// <summary>
        /// Get the group device possible schuedule.
        /// </summary>
        /// <param name="device">Group device to get the schedule from.</param>
        /// <returns>
        /// Return true if function success.
        /// Return false if function fail.
        /// </returns>
        bool GetWorkTime(GroupDevice device);

        /// <summary>
        /// Get the group device datetiming info.
        /// </summary>
        /// <param name="device">Group device to get the date periods from.</param>
        /// <returns>
        /// Return true if function success.
        /// Return false if function fail.
        /// </returns>
        bool GetWorkPeriod(GroupDevice device);

        /// <summary>
        /// Used to change the group device datetiminggroup
        /// </summary>
        /// <param name="dateTimingGroups">Date timings to set.</param>
        /// <returns>
        /// Return true if function success.
        /// Return false if function fail.
        /// </returns>
        bool SetDeviceWorkTime(List<DateTimingGroup> dateTimingGroups);

        /// <summary>
        /// Used to change the group device dateperiodgroup
        /// </summary>
        /// <param name="datePeriod">Date periods to set.</param>
        /// <returns>
        /// Return true if function success.
        /// Return false if function fail.
        /// </returns>
        bool SetDeviceWorkPeriod(List<DatePeriodGroup> datePeriod);

        /// <summary>
        /// Used to reset the group device schedule
        /// </summary>
        /// <returns>
        /// Return true if function success.
        /// Return false if function fail.
        /// </returns>
        bool ResetDeviceWorkTime(int deviceId);

        /// <summary>
        /// Used to reset the group device date periods
        /// </summary>
        /// <returns>
        /// Return true if function success.
        /// Return false if function fail.
        /// </returns>
        bool ResetDeviceWorkPeriod(int deviceId);

        /// <summary>
        /// Used to reset mesh network.
        /// </summary>
        /// <returns>
        /// Return true if function success and mesh network get reseted.
        /// Return false if function fail.
        /// </returns>
        bool ResetMesh();

        /// <summary>
        /// Used to start resetting the device.
        /// </summary>
        /// <param name="byteArray">datetiminggroup</param>
        /// <param name="device">associateddevice</param>
        void StartReset(byte[] byteArray, BluetoothDevice device);



        /// <summary>
        /// Used to change next device id.
        /// </summary>
        /// <param name="deviceId">Id of the new device .</param>
        void SetNextDeviceId(int deviceId);

        /// <summary>
        /// Used to set discover device.
        /// </summary>
        /// <param name="isDiscoverable">Boolean specifying whether disoverable.</param>
        void SetDiscoverDevices(Boolean isDiscoverable);

        /// <summary>
        /// Used to set device system time.
        /// </summary>
        /// <param name="deviceId">Device id to set system time for.</param>
        void SetDeviceSystemTime(int deviceId);

        /// <summary>
        /// Used to close the application.
        /// </summary>
        void CloseApplication();

        /// <summary>
        /// Used to refresh all light state.
        /// </summary>
        void RefreshAllLightState();

        /// <summary>
        /// Used to restart bluetooth adapter.
        /// </summary>
        void RestartBluetooth();

        /// <summary>
        /// Used to stop discovering device.
        /// </summary>
        void StopScan();

        /// <summary>
        /// Used to start discovering device.
        /// </summary>
        void StartScan();

        /// <summary>
        /// Used to get device firmware version.
        /// </summary>
        /// <param name="deviceId">Device id to get firmware version.</param>
        void GetFirmwareVersion(int deviceId);

        /// <summary>
        /// Used to get device mac address.
        /// </summary>
        /// <param name="deviceId">Device id to get mac address.</param>
        void GetMacAddress(int deviceId);
    }
}
