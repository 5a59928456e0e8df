// Stand-in for Android.Bluetooth: the adapter's LE scan (every second, on a scan thread, it reports each reachable
// peripheral's advert to every registered callback), BluetoothDevice, and GATT (connect, service discovery,
// characteristic write, disconnect; callbacks come on pool threads). The peripherals on the air are the
// simulated switches (CsrMesh/).
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Android.Content;
using Android.Runtime;

namespace Android.Bluetooth
{
	public enum BluetoothDeviceType { Le = 2 }

	public enum GattStatus { Success = 0, Failure = 257 }

	public enum ProfileState { Disconnected = 0, Connected = 2 }

	// A remote device the phone's radio can reach; the air holds the simulated switches.
	internal abstract class Peripheral
	{
		internal static readonly List<Peripheral> Air = new List<Peripheral>(Com.Csr.Mesh.SimulatedMesh.FromSettings());
		internal readonly List<BluetoothGatt> Links = new List<BluetoothGatt>();

		protected Peripheral(string address) { Device = new BluetoothDevice(this, address); }

		internal BluetoothDevice Device { get; }
		internal abstract string Name { get; }
		internal abstract bool Reachable { get; }
		internal abstract byte[] Advert { get; }
		internal abstract IList<BluetoothGattService> Services { get; }
		internal abstract void Written(BluetoothGattCharacteristic characteristic, byte[] value);

		// Power or radio loss: every GATT link drops.
		internal void DropLinks()
		{
			BluetoothGatt[] links;
			lock (Links)
				links = Links.ToArray();
			foreach (var link in links)
				link.Lost(GattStatus.Failure);
		}
	}

	public sealed class BluetoothAdapter : Java.Lang.Object
	{
		public interface ILeScanCallback : IJavaObject
		{
			void OnLeScan(BluetoothDevice device, int rssi, byte[] scanRecord);
		}

		readonly HashSet<ILeScanCallback> scans = new HashSet<ILeScanCallback>();
		readonly Timer timer;
		bool enabled = true;

		BluetoothAdapter() { timer = new Timer(_ => Scan(), null, 500, Timeout.Infinite); }

		public static BluetoothAdapter DefaultAdapter { get; } = new BluetoothAdapter();

		internal bool IsEnabled => enabled;

		public bool StartLeScan(ILeScanCallback callback)
		{
			lock (scans)
			{
				if (enabled)
					scans.Add(callback);
				return enabled;
			}
		}

		public void StopLeScan(ILeScanCallback callback)
		{
			lock (scans)
				scans.Remove(callback);
		}

		/// <summary>
		/// In this stub the adapter is enabled at once and synchronously. On Android, enable() only
		/// starts turning the radio on and reports the new state later through a broadcast.
		/// </summary>
		public bool Enable() => enabled = true;

		// Stops the scans and drops every GATT link.
		public bool Disable()
		{
			lock (scans)
			{
				enabled = false;
				scans.Clear();
			}
			Peripheral[] air;
			lock (Peripheral.Air)
				air = Peripheral.Air.ToArray();
			foreach (var peripheral in air)
				peripheral.DropLinks();
			return true;
		}

		void Scan()
		{
			ILeScanCallback[] callbacks;
			lock (scans)
				callbacks = scans.ToArray();
			Peripheral[] air;
			lock (Peripheral.Air)
				air = Peripheral.Air.Where(p => p.Reachable).ToArray();
			for (int i = 0; i < air.Length; i++)
				foreach (var callback in callbacks)
				{
					try
					{
						// The RSSI here is made up from the peripheral's place in the reachable
						// list: -55 for the first, -60 for the second, and so on. On Android it is
						// the measured signal strength.
						callback.OnLeScan(air[i].Device, -55 - 5 * i, air[i].Advert);
					}
					catch (Exception e)
					{
						Console.WriteLine("FATAL EXCEPTION: scan " + e);
					}
				}
			timer.Change(1000, Timeout.Infinite);
		}
	}

	public sealed class BluetoothDevice : Java.Lang.Object
	{
		readonly Peripheral remote;

		internal BluetoothDevice(Peripheral remote, string address)
		{
			this.remote = remote;
			Address = address;
		}

		// A device is known by its address: whatever peripheral now holds it (switches rebuilt with SimulatedMesh.Build).
		internal Peripheral Remote
		{
			get
			{
				lock (Peripheral.Air)
					return Peripheral.Air.FirstOrDefault(p => p.Device.Address == Address) ?? remote;
			}
		}

		public string Address { get; }

		public string Name => Remote.Name;

		/// <summary>
		/// This stub always gives Le. Android reports the remote device's real type.
		/// </summary>
		public BluetoothDeviceType Type => BluetoothDeviceType.Le;

		/// <summary>
		/// This stub ignores context and autoConnect, so a peripheral that is out of reach fails
		/// after 200 ms. On Android, autoConnect set to true waits for the device to come in range.
		/// </summary>
		public BluetoothGatt ConnectGatt(Context context, bool autoConnect, BluetoothGattCallback callback) => new BluetoothGatt(Remote, callback);
	}

	public abstract class BluetoothGattCallback : Java.Lang.Object
	{
		public virtual void OnConnectionStateChange(BluetoothGatt gatt, GattStatus status, ProfileState newState) { }
		public virtual void OnServicesDiscovered(BluetoothGatt gatt, GattStatus status) { }
		public virtual void OnCharacteristicWrite(BluetoothGatt gatt, BluetoothGattCharacteristic characteristic, GattStatus status) { }
		public virtual void OnCharacteristicRead(BluetoothGatt gatt, BluetoothGattCharacteristic characteristic, [GeneratedEnum] GattStatus status) { }
		public virtual void OnCharacteristicChanged(BluetoothGatt gatt, BluetoothGattCharacteristic characteristic) { }
	}

	public sealed class BluetoothGatt : Java.Lang.Object
	{
		readonly Peripheral remote;
		readonly BluetoothGattCallback callback;
		bool connected, closed;

		internal BluetoothGatt(Peripheral remote, BluetoothGattCallback callback)
		{
			this.remote = remote;
			this.callback = callback;
			Later(200, () =>
			{
				if (!remote.Reachable || !BluetoothAdapter.DefaultAdapter.IsEnabled)
				{
					callback.OnConnectionStateChange(this, GattStatus.Failure, ProfileState.Disconnected);
					return;
				}
				lock (remote.Links)
					remote.Links.Add(this);
				connected = true;
				callback.OnConnectionStateChange(this, GattStatus.Success, ProfileState.Connected);
			});
		}

		public BluetoothDevice Device => remote.Device;

		public IList<BluetoothGattService> Services { get; private set; } = new List<BluetoothGattService>();

		public bool DiscoverServices()
		{
			if (!connected)
				return false;
			Later(100, () =>
			{
				Services = remote.Services;
				callback.OnServicesDiscovered(this, GattStatus.Success);
			});
			return true;
		}

		/// <summary>
		/// This stub queues any number of writes and reports each one as Success. Android allows
		/// one outstanding GATT operation at a time and returns false while one is pending.
		/// </summary>
		public bool WriteCharacteristic(BluetoothGattCharacteristic characteristic)
		{
			byte[] value = characteristic.Value;
			if (!connected)
				return false;
			Later(50, () =>
			{
				remote.Written(characteristic, value);
				callback.OnCharacteristicWrite(this, characteristic, GattStatus.Success);
			});
			return true;
		}

		public void Disconnect() => Later(50, () => Lost(GattStatus.Success));

		public void Close()
		{
			closed = true;
			lock (remote.Links)
				remote.Links.Remove(this);
		}

		internal void Lost(GattStatus status)
		{
			lock (remote.Links)
				if (!remote.Links.Remove(this))
					return;
			connected = false;
			if (!closed)
				callback.OnConnectionStateChange(this, status, ProfileState.Disconnected);
		}

		// Runs the step later on a pool thread, unless the link was closed by then.
		void Later(int millis, Action step) => Task.Delay(millis).ContinueWith(_ =>
		{
			if (closed)
				return;
			try
			{
				step();
			}
			catch (Exception e)
			{
				Console.WriteLine("FATAL EXCEPTION: gatt " + e);
			}
		});
	}

	public sealed class BluetoothGattService : Java.Lang.Object
	{
		internal BluetoothGattService(Java.Util.UUID uuid, params BluetoothGattCharacteristic[] characteristics)
		{
			Uuid = uuid;
			Characteristics = characteristics;
		}

		public Java.Util.UUID Uuid { get; }

		public IList<BluetoothGattCharacteristic> Characteristics { get; }
	}

	public sealed class BluetoothGattCharacteristic : Java.Lang.Object
	{
		internal BluetoothGattCharacteristic(Java.Util.UUID uuid) { Uuid = uuid; }

		public Java.Util.UUID Uuid { get; }

		internal byte[] Value { get; private set; }

		public bool SetValue(byte[] value)
		{
			Value = value;
			return true;
		}
	}
}
