/*
 * Gives shared code one IBluetoothAdapter entry point by forwarding every call, with its arguments
 * unchanged, to the platform implementation that Xamarin.Forms DependencyService resolves for
 * IBluetoothAdapter. The implementation is looked up again on every call rather than kept in a
 * field, so whatever is registered at call time receives the call. Boolean results come straight
 * back from that implementation, while void members return nothing, so their outcome is not
 * reported through this class. No state is kept here.
 */
using System.Collections.Generic;

using Xamarin.Forms;
using SwitchApp.Devices;

namespace SwitchApp.Bluetooth
{
	/// <summary>
	/// Every member is virtual, so a subclass can replace the forwarding for single operations
	/// while the rest still reach the platform implementation.
	/// </summary>
	public class BluetoothAdapter : IBluetoothAdapter
	{
		/// <summary>
		/// Returns the platform's bool unchanged, and the network string is passed on without any
		/// check here.
		/// </summary>
		public virtual bool InitAdapter(string network)
		{
			return DependencyService.Get<IBluetoothAdapter>().InitAdapter(network);
		}

		public virtual bool DeinitAdapter()
		{
			return DependencyService.Get<IBluetoothAdapter>().DeinitAdapter();
		}

		public virtual bool ConnectToDevice(BluetoothDevice device, string network)
		{
			return DependencyService.Get<IBluetoothAdapter>().ConnectToDevice(device, network);
		}

		public virtual bool DisconnectDevice(BluetoothDevice device)
		{
			return DependencyService.Get<IBluetoothAdapter>().DisconnectDevice(device);
		}

		/// <summary>
		/// This parameterless overload is forwarded separately from the device overload above, and
		/// which connection it affects is left to the platform implementation.
		/// </summary>
		public virtual bool DisconnectDevice()
		{
			return DependencyService.Get<IBluetoothAdapter>().DisconnectDevice();
		}

		public virtual bool AssociateDevice(SingleDevice device)
		{
			return DependencyService.Get<IBluetoothAdapter>().AssociateDevice(device);
		}

		public virtual bool RemoveDevice(SingleDevice device)
		{
			return DependencyService.Get<IBluetoothAdapter>().RemoveDevice(device);
		}

		public virtual bool ChangeDeviceLightPower(SwitchApp.Devices.Device device)
		{
			return DependencyService.Get<IBluetoothAdapter>().ChangeDeviceLightPower(device);
		}

		public virtual bool AddDeviceToGroup(SingleDevice device, GroupDevice group)
		{
			return DependencyService.Get<IBluetoothAdapter>().AddDeviceToGroup(device, group);
		}

		public virtual bool RemoveDeviceFromGroup(SingleDevice device, GroupDevice group)
		{
			return DependencyService.Get<IBluetoothAdapter>().RemoveDeviceFromGroup(device, group);
		}

		public virtual bool ChangeDeviceName(SingleDevice device)
		{
			return DependencyService.Get<IBluetoothAdapter>().ChangeDeviceName(device);
		}

		public virtual bool GetWorkTime(GroupDevice device)
		{
			return DependencyService.Get<IBluetoothAdapter>().GetWorkTime(device);
		}

		public virtual bool GetWorkPeriod(GroupDevice device)
		{
			return DependencyService.Get<IBluetoothAdapter>().GetWorkPeriod(device);
		}

		/// <summary>
		/// The list is handed over as the same reference, so the platform code sees any later
		/// changes the caller makes to it.
		/// </summary>
		public virtual bool SetDeviceWorkTime(List<DateTimingGroup> dateTimingGroups)
		{
			return DependencyService.Get<IBluetoothAdapter>().SetDeviceWorkTime(dateTimingGroups);
		}

		public virtual bool SetDeviceWorkPeriod(List<DatePeriodGroup> datePeriod)
		{
			return DependencyService.Get<IBluetoothAdapter>().SetDeviceWorkPeriod(datePeriod);
		}

		public virtual bool ResetDeviceWorkPeriod(int deviceId)
		{
			return DependencyService.Get<IBluetoothAdapter>().ResetDeviceWorkPeriod(deviceId);
		}

		public virtual bool ResetDeviceWorkTime(int deviceId)
		{
			return DependencyService.Get<IBluetoothAdapter>().ResetDeviceWorkTime(deviceId);
		}

		public virtual bool ResetMesh()
		{
			return DependencyService.Get<IBluetoothAdapter>().ResetMesh();
		}

		/// <summary>
		/// Void, so whether the reset started is not reported here, and the byte array reference is
		/// forwarded as is.
		/// </summary>
		public virtual void StartReset(byte[] byteArray, BluetoothDevice device)
		{
			DependencyService.Get<IBluetoothAdapter>().StartReset(byteArray, device);
		}

		public virtual void SetNextDeviceId(int deviceId)
		{
			DependencyService.Get<IBluetoothAdapter>().SetNextDeviceId(deviceId);
		}

		public virtual void SetDiscoverDevices(bool isDiscoverable)
		{
			DependencyService.Get<IBluetoothAdapter>().SetDiscoverDevices(isDiscoverable);
		}

		public virtual void SetDeviceSystemTime(int deviceId)
		{
			DependencyService.Get<IBluetoothAdapter>().SetDeviceSystemTime(deviceId);
		}

        public virtual void CloseApplication()
        {
            DependencyService.Get<IBluetoothAdapter>().CloseApplication();
        }

        public virtual void RefreshAllLightState()
		{
			DependencyService.Get<IBluetoothAdapter>().RefreshAllLightState();
		}

		public virtual void RestartBluetooth()
		{
			DependencyService.Get<IBluetoothAdapter>().RestartBluetooth();
		}

		public virtual void StopScan()
		{
			DependencyService.Get<IBluetoothAdapter>().StopScan();
		}

		public virtual void StartScan()
		{
			DependencyService.Get<IBluetoothAdapter>().StartScan();
		}

		/// <summary>
		/// Both queries return void, so any firmware version or MAC address they obtain cannot come
		/// back through these calls.
		/// </summary>
		public virtual void GetFirmwareVersion(int deviceId)
		{
			DependencyService.Get<IBluetoothAdapter>().GetFirmwareVersion(deviceId);
		}

		public virtual void GetMacAddress(int deviceId)
		{
			DependencyService.Get<IBluetoothAdapter>().GetMacAddress(deviceId);
		}
	}
}
