/*
 * Acts as one shared hub between the app's screens and BluetoothManager.BluetoothAdapter for a
 * mesh of lamps. It keeps an in-memory model of scanned Bluetooth devices, single lamps and lamp
 * groups, plus pools of free single-device and group ids, each guarded by its own Mutex. Commands
 * such as association, grouping, power, renaming and schedules are forwarded to the adapter. Most
 * of them are refused until initialization is flagged complete. Adapter callbacks (the Done,
 * Finished, Found and Set methods) update the model and report changes through the public events.
 * The id pools must be filled with PopulateDeviceIndexList and PopulateGroupIndexList before ids
 * are handed out.
 */
using Acr.UserDialogs;
using PCLStorage;
using SwitchApp.Bluetooth.Events;
using SwitchApp.Constant;
using SwitchApp.Devices;
using SwitchApp.Localization;
using System;
using System.Diagnostics;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;

namespace SwitchApp.Bluetooth
{
	public class BluetoothService
	{
		/// <summary>
		/// Every event starts with an empty delegate, so the Raise methods can invoke it directly
		/// without a null check, even when nothing has subscribed.
		/// </summary>
		public event EventHandler<DeviceDiscoveredEventArgs> DeviceDiscovered = delegate {};

		public event EventHandler<SingleDeviceAssociatedEventArgs> SingleDeviceAssociated = delegate {};

		public event EventHandler<SingleDeviceDiscoveredEventArgs> SingleDeviceDiscovered = delegate {};

		public event EventHandler<SingleDeviceChangedEventArgs> SingleDeviceChanged = delegate {};

		public event EventHandler<GroupDeviceDiscoveredEventArgs> GroupDeviceDiscovered = delegate {};

		public event EventHandler<AssociationProgressEventArgs> AssociationProgress = delegate {};

		public event EventHandler<MeshServiceConnectedEventArgs> MeshServiceConnected = delegate {};

		public event EventHandler<EventArgs> InitializationComplete = delegate {};

		public event EventHandler<DeviceDisAssociatedEventArgs> DeviceDisAssociated = delegate {};

		public event EventHandler<GroupDeviceDiscoveredEventArgs> GroupDeviceChanged = delegate {};

		public event EventHandler<SingleDeviceNameChangedEventArgs> SingleDeviceNameChanged = delegate {};

		public event EventHandler<DateTimingGroupEventArgs> DateTimingGroupFoundEvent = delegate {};

		public event EventHandler<DatePeriodGroupEventArgs> DatePeriodGroupFoundEvent = delegate {};

		public event EventHandler<GetDeviceWorkTimeFinishedEventArgs> GetDeviceWorkTimeOk = delegate {};

		public event EventHandler<GetDeviceWorkPeriodFinishedEventArgs> GetDeviceWorkPeriodOk = delegate {};

		public event EventHandler<SetDeviceWorkTimeFinishedEventArgs> SetDeviceWorkTimeOk = delegate {};

		public event EventHandler<SetDeviceWorkTimeFinishedEventArgs> SetDeviceWorkPeriodOk = delegate { };

		public event EventHandler<SetDeviceWorkTimeContinueEventArgs> SetDeviceWorkTimeContinueDelegate = delegate {};

		/// <summary>
		/// Mesh network value passed to the adapter by ConnectDevice; it is replaced by SetNetwork
		/// and by Reset.
		/// </summary>
		private string _network = string.Empty;

		/// <summary>
		/// Bluetooth devices found by scanning, as added by AddDevice; the MergeBluetoothData
		/// methods match their names and MAC addresses against _singleDevices.
		/// </summary>
		private List<BluetoothDevice> _devices = new List<BluetoothDevice>();

		private List<SingleDevice> _singleDevices = new List<SingleDevice>();

		private List<GroupDevice> _groupDevices = new List<GroupDevice>();

		/// <summary>
		/// Pool of free single-device ids, kept sorted ascending; ids leave it when handed out and
		/// come back when a device is disassociated.
		/// </summary>
		private List<int> _deviceIndexList = new List<int>();

		/// <summary>
		/// Pool of free group ids, kept sorted ascending; GetGroupIndex takes the lowest one and
		/// RemoveGroup gives it back.
		/// </summary>
		private List<int> _groupIndexList = new List<int>();

		private bool _isDeviceConnected = false;

		private static BluetoothService _instance;

		private int _firmwareVersion = 0;

		/// <summary>
		/// Ids above this value are treated as single devices; ids below it are treated as groups,
		/// as seen in ChangeDeviceLightPower and ChangeDeviceName.
		/// </summary>
		private const int _baseDeviceIndex = 32768;

		private const int _maxDeviceIndex = 1500;

		/// <summary>
		/// Upper bound, not included, of the group id pool, so groups get ids 1 to 9;
		/// CreateGroupDevice also caps the group count at this value.
		/// </summary>
		private const int _maxGroupIndex = 10;

		/// <summary>
		/// Group id that stands for every lamp at once; it equals _maxGroupIndex, so it is never
		/// handed out from the pool.
		/// </summary>
		private const int _allDevicesGroup = 10;

		private bool _isInitializationComplete = false;

		/// <summary>
		/// Each Mutex guards the collection it is named after. System.Threading.Mutex is owned by a
		/// thread, so every ReleaseMutex must run on the thread that called WaitOne.
		/// </summary>
		private Mutex _mySingleDeviceMutex = new Mutex();

		private Mutex _myDeviceMutex = new Mutex();

		private Mutex _myGroupMutex = new Mutex();

		private Mutex _myDeviceIndexMutex = new Mutex();

		private Mutex _myGroupIndexMutex = new Mutex();

		private Mutex _connectionMutex = new Mutex();

		/// <summary>
		/// Holds one pending rename between ChangeDeviceName and ChangeDeviceNameDone; a second
		/// rename request overwrites it.
		/// </summary>
		private SingleDevice _singleDeviceForChange = null;

		/// <summary>
		/// Last schedule and period reported by the adapter; DateTimingGroupFound and
		/// DatePeriodGroupFound use them to skip repeated reports.
		/// </summary>
		private DateTimingGroup _lastDateTimingGroup = null;

		private DatePeriodGroup _lastDatePeriodGroup = null;

		public bool IsDateSysPossible { get; set; }

		public bool IsSuperAdmin { get; set; }

		/// <summary>
		/// Private, so the only way to get an instance is GetInstance, which creates it on first
		/// call and returns the same object afterwards.
		/// </summary>
		private BluetoothService()
		{
			_isInitializationComplete = false;
			// Starts true; AddDeviceToGroup is the only code here that sets it back to false.
			IsDateSysPossible = true;
		}

		/// <summary>
		/// The setter raises InitializationComplete each time it is given true, even if it was
		/// already true. Reset writes the field directly, so clearing the flag there raises
		/// nothing.
		/// </summary>
		public bool IsInitializationComplete
		{
			get
			{
				return _isInitializationComplete;
			}
			set
			{
				_isInitializationComplete = value;

				if (_isInitializationComplete)
				{
					InitializationComplete.Invoke(this, new EventArgs());
				}
			}
		}

		/// <summary>
		/// Returns true as soon as any known single device reports power, whether or not it is
		/// associated or grouped; an empty list gives false.
		/// </summary>
		public bool IsAllGroupPowered()
		{
			bool isPowered = false;
			foreach (SingleDevice device in _singleDevices)
			{
				if(device.GetPowered())
				{
					isPowered = true;
					break;
				}	
			}

			return isPowered;
		}

		/// <summary>
		/// Returns the list object itself, not a copy, so callers see every later pop and return.
		/// </summary>
		public List<int> GetGroupIndexList()
		{
			return _groupIndexList;
		}

		/// <summary>
		/// Pops the lowest free group id, since the pool is kept sorted. Returns -1 when the pool
		/// is empty, so callers must check for -1 before using the value.
		/// </summary>
		public int GetGroupIndex()
		{
			_myGroupIndexMutex.WaitOne();
			int ret = -1;
			if (_groupIndexList.Count > 0)
			{
				ret = _groupIndexList[0];
				_groupIndexList.RemoveAt(0);
			}
			_myGroupIndexMutex.ReleaseMutex();
			return ret;
		}

		public GroupDevice GetSelectedGroupDevice(int deviceId)
		{
			_myGroupMutex.WaitOne();
			GroupDevice group = _groupDevices.Find(g => g.DeviceId == deviceId);
			_myGroupMutex.ReleaseMutex();

			return group;
		}

		/// <summary>
		/// Refills the pool with 1 to 9. Group 0 and _allDevicesGroup (10) stay out of it.
		/// </summary>
		public void PopulateGroupIndexList()
		{
			_myGroupIndexMutex.WaitOne();
			_groupIndexList.Clear();
			for (int i = 1; i < _maxGroupIndex; i++)
			{
				_groupIndexList.Add(i);
			}
			_myGroupIndexMutex.ReleaseMutex();
		}

		public void RemoveIdFromGroupIndexList(int id)
		{
			_myGroupIndexMutex.WaitOne();
			if (_groupIndexList.Contains(id))
			{
				_groupIndexList.Remove(id);
			}
			_myGroupIndexMutex.ReleaseMutex();
		}

		/// <summary>
		/// Re-sorts after adding so GetGroupIndex keeps handing out the lowest free id; an id
		/// already in the pool is ignored.
		/// </summary>
		public void AddIdInGroupIndexList(int id)
		{
			_myGroupIndexMutex.WaitOne();
			if (!_groupIndexList.Contains(id))
			{
				_groupIndexList.Add(id);
				_groupIndexList.Sort();
			}
			_myGroupIndexMutex.ReleaseMutex();
		}

		public List<int> GetDeviceIndexList()
		{
			return _deviceIndexList;
		}

		/// <summary>
		/// Peeks at the lowest free device id but, unlike GetGroupIndex, leaves it in the pool; it
		/// gives -1 when the pool is empty.
		/// </summary>
		public int GetDeviceIndex()
		{
			_myDeviceIndexMutex.WaitOne();
			int ret = -1;
			if (_deviceIndexList.Count > 0)
			{
				ret = _deviceIndexList[0];
			}
			_myDeviceIndexMutex.ReleaseMutex();
			return ret;
		}

		/// <summary>
		/// Fills the pool with base + 1 up to base + 1499, that is 32769 to 34267, for 1499 ids in
		/// total.
		/// </summary>
		public void PopulateDeviceIndexList()
		{
			_myDeviceIndexMutex.WaitOne();
			_deviceIndexList.Clear();
			for (int i = 1; i < _maxDeviceIndex; ++i)
			{
				int id = _baseDeviceIndex;
				id += i;
				_deviceIndexList.Add(id);
			}
			_deviceIndexList.Sort();
			_myDeviceIndexMutex.ReleaseMutex();
		}

		/// <summary>
		/// Removing an id that is not in the pool does nothing, so the call can be repeated.
		/// </summary>
		public void RemoveIdFromDeviceIndexList(int id)
		{
			_myDeviceIndexMutex.WaitOne();
			if (_deviceIndexList.Contains(id))
			{
				_deviceIndexList.Remove(id);
			}
			_myDeviceIndexMutex.ReleaseMutex();
		}

		public void AddIdInDeviceIndexList(int id)
		{
			_myDeviceIndexMutex.WaitOne();
			if (!_deviceIndexList.Contains(id))
			{
				_deviceIndexList.Add(id);
				_deviceIndexList.Sort();
			}
			_myDeviceIndexMutex.ReleaseMutex();
		}

		public List<BluetoothDevice> GetDevices()
		{
			return _devices;
		}

		/// <summary>
		/// The bounds check is done before the mutex is taken; indexes at or past Count give null
		/// instead of throwing.
		/// </summary>
		public BluetoothDevice GetDevice(int index)
		{
			if (index < _devices.Count)
			{
				_myDeviceMutex.WaitOne();
				BluetoothDevice device = _devices[index];
				_myDeviceMutex.ReleaseMutex();

				return device;
			}

			return null;
		}

		/// <summary>
		/// Looks up a single device by DeviceId under the mutex; gives null when none matches.
		/// </summary>
		public SingleDevice GetIlluminations(int deviceId)
		{
			_mySingleDeviceMutex.WaitOne();
			SingleDevice device = _singleDevices.Find(s => s.DeviceId == deviceId);
			_mySingleDeviceMutex.ReleaseMutex();

			return device;
		}

		/// <summary>
		/// Returns the live list without taking the mutex; the MergeBluetoothData methods call it
		/// while they already hold _mySingleDeviceMutex.
		/// </summary>
		public List<SingleDevice> GetIlluminations()
		{
			return _singleDevices;
		}

		public List<GroupDevice> GetGroups()
		{
			return _groupDevices;
		}

		public void SetNetwork(string network)
		{
			_network = network;
		}

		public static BluetoothService GetInstance()
		{
			if (_instance == null)
			{
				_instance = new BluetoothService();
			}

			return _instance;
		}

		public bool IsDeviceConnected()
		{
			return _isDeviceConnected;
		}

		/// <summary>
		/// Clears the lamp, group and id pool state, but keeps _devices. It then restarts the
		/// adapter with the new network after a 2 second pause between stop and start. The pools
		/// are left empty, so they must be filled again before new ids are handed out.
		/// </summary>
		public async Task Reset(string network)
		{
			_network = network;
			_isDeviceConnected = false;
			_isInitializationComplete = false;
			_singleDevices.Clear();
			_groupDevices.Clear();
			_deviceIndexList.Clear();
			_groupIndexList.Clear();

			StopBluetooth();
			await Task.Delay(2000);
			StartBluetooth(network);
		}

		/// <summary>
		/// Adds the device under the mutex and raises DeviceDiscovered after releasing it, so
		/// handlers can call back into the list.
		/// </summary>
		public void AddDevice(BluetoothDevice device)
		{
			_myDeviceMutex.WaitOne();
			_devices.Add(device);
			_myDeviceMutex.ReleaseMutex();
			RaiseAddDiscoveredDevice(new DeviceDiscoveredEventArgs(device));
		}

		public void RaiseAddDiscoveredDevice(DeviceDiscoveredEventArgs arg)
		{
			DeviceDiscovered(this, arg);
		}

		/// <summary>
		/// Handles a scanned lamp. A name that is not null is kept only if it contains "LAMP_" in
		/// any letter case, unless the user is super admin. A known lamp is found first by
		/// UuidHash, then by name. If that lamp already holds an id above the base, it is taken out
		/// of its group and made unassociated, and its id goes back to the pool. An unknown lamp is
		/// added.
		/// </summary>
		public void AddSingleDeviceIfNotExisting(SingleDevice singleDevice)
		{
			//  Check if we have a valid name
			if (singleDevice.Name == null || singleDevice.Name.ToUpper().Contains("LAMP_") || GetInstance().IsSuperAdmin)
			{
				//  Remove chars like '\0'
				while (singleDevice.Name != null && singleDevice.Name.EndsWith("\0"))
				{
					// Each pass trims one trailing '\0', so "LAMP_1\0\0" becomes "LAMP_1" after
					// two passes.
					singleDevice.Name = singleDevice.Name.Substring(0, singleDevice.Name.Length - 1);
				}
			}
			else
			{
				return;
			}

			SingleDevice device = GetSingleDeviceByUuidHash(singleDevice.UuidHash);

			//update name, if not default
			if (device != null && singleDevice.Name != null)
			{
				device.Name = singleDevice.Name;
			}

			if (device == null)
			{
				// Name lookup is the fallback when the UuidHash is new; a null name matches a
				// stored device whose Name is also null.
				device = GetSingleDeviceByName(singleDevice.Name);
			}

			if (device != null) //  Device exists
			{
				// Only devices that still hold an assigned id (above 32768) are reset; a match
				// with id -1 is left as it is.
				if (device.DeviceId > _baseDeviceIndex)
				{
					// Replaces only a default name: a device with id 32770 named "lamp_32770"
					// upper-cases to "LAMP_32770" and takes the scanned name.
					if(device.Name.ToUpper() == "LAMP_" + device.DeviceId)
					{
						device.Name = singleDevice.Name;
					}

					// The single-device lock is taken before the group lock, and it is held while
					// the device leaves its group and its group map is cleared.
					_mySingleDeviceMutex.WaitOne();
					//  If this device is in a group - remove because we will reset it
					if (device.Groups.Count > 0)
					{
						// Only the first entry of device.Groups is used; its Value is taken as the
						// group's DeviceId.
						KeyValuePair<int, int> groupKey = device.Groups.First<KeyValuePair<int, int>>();
						_myGroupMutex.WaitOne();
						GroupDevice groupDevice = _groupDevices.Find(g => g.DeviceId == groupKey.Value);
						groupDevice.RemoveDevice(device);
						_myGroupMutex.ReleaseMutex();
					}

					device.Groups.Clear();
					_mySingleDeviceMutex.ReleaseMutex();

					AddIdInDeviceIndexList(device.DeviceId);
					// The freed id is handed back to the adapter as its next id to assign, so the
					// next association can reuse it.
					BluetoothManager.BluetoothAdapter.SetNextDeviceId(device.DeviceId);

					device.UuidHash = singleDevice.UuidHash;
					// -1 marks the device as holding no mesh id; RemoveDeviceDone uses the same
					// marker.
					device.DeviceId = -1;

					device.IsAssociated = false;

					RaiseDeviceDisAssociated(new DeviceDisAssociatedEventArgs(device));
					RaiseChangedSingleDevice(new SingleDeviceChangedEventArgs(device));
				}
			}
			else //  Need to add new device
			{
				//  Adds a new device into the items list and uuid hash list
				AddSingleDeviceByUuidHash(singleDevice);
			}
		}

		/// <summary>
		/// Inserts or updates a lamp keyed by DeviceId. For a known id only IsAssociated and
		/// PowerState are copied over, and the change event carries the incoming object. Events are
		/// raised while _mySingleDeviceMutex is held, so handlers run under that lock.
		/// </summary>
		public void AddSingleDeviceById(SingleDevice singleDevice)
		{
			_mySingleDeviceMutex.WaitOne();


			//  Remove chars like '\0'
			while (singleDevice.Name.EndsWith("\0"))
			{
				// Unlike AddSingleDeviceIfNotExisting, there is no null check here, so the
				// incoming Name must not be null.
				singleDevice.Name = singleDevice.Name.Substring(0, singleDevice.Name.Length - 1);
			}


			SingleDevice device= _singleDevices.Find(s => s.DeviceId == singleDevice.DeviceId);
			if (device == null)
			{
				_singleDevices.Add(singleDevice);
				RaiseAddDiscoveredSingleDevice(new SingleDeviceDiscoveredEventArgs(singleDevice));
			}
			else
			{
				device.IsAssociated = singleDevice.IsAssociated;
				device.PowerState = singleDevice.PowerState;
				RaiseChangedSingleDevice(new SingleDeviceChangedEventArgs(singleDevice));
			}

			_mySingleDeviceMutex.ReleaseMutex();
		}

		public void RaiseAddAssociatedSingleDevice(SingleDeviceAssociatedEventArgs arg)
		{
			SingleDeviceAssociated(this, arg);
		}

		/// <summary>
		/// Same insert-or-update as AddSingleDeviceById, but keyed by UuidHash;
		/// AddSingleDeviceIfNotExisting uses it for lamps that are not yet known.
		/// </summary>
		public void AddSingleDeviceByUuidHash(SingleDevice singleDevice)
		{
			_mySingleDeviceMutex.WaitOne();
			SingleDevice device = _singleDevices.Find(s => s.UuidHash == singleDevice.UuidHash);
			if (device == null)
			{
				_singleDevices.Add(singleDevice);
				RaiseAddDiscoveredSingleDevice(new SingleDeviceDiscoveredEventArgs(singleDevice));
			}
			else
			{
				device.IsAssociated = singleDevice.IsAssociated;
				device.PowerState = singleDevice.PowerState;
				RaiseChangedSingleDevice(new SingleDeviceChangedEventArgs(singleDevice));
			}

			_mySingleDeviceMutex.ReleaseMutex();
		}

		public void RaiseAddDiscoveredSingleDevice(SingleDeviceDiscoveredEventArgs arg)
		{
			SingleDeviceDiscovered(this, arg);
		}

		public void RaiseChangedSingleDevice(SingleDeviceChangedEventArgs arg)
		{
			SingleDeviceChanged(this, arg);
		}

		/// <summary>
		/// Stores the reported version on the matching lamp. Within this class it is the only
		/// caller of RaiseAddAssociatedSingleDevice, so SingleDeviceAssociated fires once a
		/// firmware reply arrives. An unknown id does nothing.
		/// </summary>
		public void SetFirmwareVersion(int deviceId, int minor, int major)
		{
			_mySingleDeviceMutex.WaitOne();
			SingleDevice device = _singleDevices.Find(s => s.DeviceId == deviceId);

			if (device != null)
			{
				device.MinorVersion = minor;
				device.MajorVersion = major;

				RaiseChangedSingleDevice(new SingleDeviceChangedEventArgs(device));
				RaiseAddAssociatedSingleDevice(new SingleDeviceAssociatedEventArgs(device));
			}
			_mySingleDeviceMutex.ReleaseMutex();
		}

		public void GetFirmwareVersion(int deviceId)
		{
			BluetoothManager.BluetoothAdapter.GetFirmwareVersion(deviceId);
		}

		public void GetMacAddress(int deviceId)
		{
			BluetoothManager.BluetoothAdapter.GetMacAddress(deviceId);
		}

		/// <summary>
		/// Keeps groups sorted by Name with string.CompareTo after each insert, so GetGroups lists
		/// them in name order.
		/// </summary>
		public void AddGroupDevice(GroupDevice groupDevice)
		{
			_myGroupMutex.WaitOne();
			_groupDevices.Add(groupDevice);
			_groupDevices.Sort((item1, item2) => item1.Name.CompareTo(item2.Name));
			_myGroupMutex.ReleaseMutex();

			RaiseAddDiscoveredGroupDevice(new GroupDeviceDiscoveredEventArgs(groupDevice));
		}

		public void RaiseAddDiscoveredGroupDevice(GroupDeviceDiscoveredEventArgs arg)
		{
			GroupDeviceDiscovered(this, arg);
		}

		public void SetAssociationProgress(int progress)
		{
			RaiseAssociationProgress(new AssociationProgressEventArgs(progress));
		}

		public void RaiseAssociationProgress(AssociationProgressEventArgs arg)
		{
			AssociationProgress(this, arg);
		}

		/// <summary>
		/// The flag returned by IsDeviceConnected follows the last reported state, and the event
		/// carries that same value.
		/// </summary>
		public void SetMeshServiceConnected(bool isConnected)
		{
			if (isConnected)
			{
				_isDeviceConnected = true;
			}
			else
			{
				_isDeviceConnected = false;
			}

			RaiseMeshServiceConnected(new MeshServiceConnectedEventArgs(isConnected));
		}

		public void RaiseMeshServiceConnected(MeshServiceConnectedEventArgs arg)
		{
			MeshServiceConnected(this, arg);
		}

		public SingleDevice GetSingleDeviceByUuidHash(int uuidHash)
		{
			_mySingleDeviceMutex.WaitOne();
			SingleDevice device = _singleDevices.Find(s => s.UuidHash == uuidHash);
			_mySingleDeviceMutex.ReleaseMutex();

			return device;
		}

		public SingleDevice GetSingleDeviceByName(string name)
		{
			_mySingleDeviceMutex.WaitOne();
			SingleDevice device = _singleDevices.Find(s => s.Name == name);
			_mySingleDeviceMutex.ReleaseMutex();

			return device;
		}

		public SingleDevice GetSingleDeviceById(int deviceId)
		{
			_mySingleDeviceMutex.WaitOne();
			SingleDevice device = _singleDevices.Find(s => s.DeviceId == deviceId);
			_mySingleDeviceMutex.ReleaseMutex();

			return device;
		}

		public bool StartBluetooth(string network)
		{
			return BluetoothManager.BluetoothAdapter.InitAdapter(network);
		}

		public bool StopBluetooth()
		{
			return BluetoothManager.BluetoothAdapter.DeinitAdapter();
		}

		public bool ConnectDevice(BluetoothDevice device)
		{
			return BluetoothManager.BluetoothAdapter.ConnectToDevice(device, _network);
		}

		public bool DisconnectDevice(BluetoothDevice device)
		{
			return BluetoothManager.BluetoothAdapter.DisconnectDevice(device);
		}

		public bool DisconnectDevice()
		{
			return BluetoothManager.BluetoothAdapter.DisconnectDevice();
		}

		/// <summary>
		/// Acts as a toggle: an associated lamp is sent a remove command and any other lamp an
		/// associate command. It is refused before initialization completes unless the user is
		/// super admin. The adapter's return value is passed back.
		/// </summary>
		public bool AssociateDevice(SingleDevice device)
		{
			if (!_isInitializationComplete && !GetInstance().IsSuperAdmin)
			{
				return false;
			}

			if (device.IsAssociated)
			{
				return BluetoothManager.BluetoothAdapter.RemoveDevice(device);
			}
			else
			{
				return BluetoothManager.BluetoothAdapter.AssociateDevice(device);
			}
		}

		/// <summary>
		/// Callback after a removal: the lamp's id goes back to the pool and is replaced by -1.
		/// Lamps at or below the base id are left unchanged.
		/// </summary>
		public void RemoveDeviceDone(int deviceId)
		{

			SingleDevice device = GetIlluminations(deviceId);
			if (device.DeviceId > _baseDeviceIndex)
			{
				AddIdInDeviceIndexList(deviceId);

				device.DeviceId = -1;

				RaiseDeviceDisAssociated(new DeviceDisAssociatedEventArgs(device));
			}
		}

		public void RaiseDeviceDisAssociated(DeviceDisAssociatedEventArgs arg)
		{
			DeviceDisAssociated(this, arg);
		}

		/// <summary>
		/// Returns true as soon as the work is queued, not when it is done. The background task
		/// clears the lamp's work time, waits 3 seconds, then sends the group command. device and
		/// group are captured, so later changes to the caller's objects show up in the task.
		/// </summary>
		public bool AddDeviceToGroup(SingleDevice device, GroupDevice group)
		{
			if (!_isInitializationComplete)
			{
				return false;
			}

			IsDateSysPossible = false;

			Task.Factory.StartNew(async () =>
			{
				SingleDevice deviceTmp = device;
				GroupDevice groupTmp = group;
				BluetoothManager.BluetoothAdapter.ResetDeviceWorkTime(deviceTmp.DeviceId);
				await Task.Delay(3000);
				BluetoothManager.BluetoothAdapter.AddDeviceToGroup(deviceTmp, groupTmp);
			});
			return true;

		}

		/// <summary>
		/// Applies a confirmed group membership to the local model. Group 0 and the all-devices
		/// group are accepted without any change. A missing group is created under the given id,
		/// which also takes that id out of the pool. It returns false only when the lamp id is
		/// unknown.
		/// </summary>
		public bool ValidateAddDeviceToGroup(int deviceId, int groupId, int index)
		{
			if (groupId == 0 || groupId == _allDevicesGroup)
				return true;
			SingleDevice device = GetIlluminations(deviceId);
			GroupDevice group = GetSelectedGroupDevice(groupId);
			if (group == null)
			{
				group = CreateGroupDevice(groupId);
			}
			if (device != null && group != null)
			{
				if (!device.BelongToGroup(groupId))
				{
					//Update group device state if device is ON
					if (device.GetPowered())
					{
						// A group counts as ON if any member that joins it is powered. Joining
						// never sets the group OFF.
						group.PowerState = Device.PowerMode.ON;
					}

					// The lamp records the group id together with the index, and the group records
					// the lamp; both change events are then raised.
					device.AddGroup(groupId, index);
					group.AddDevice(device);
					RaiseChangedGroupDevice(new GroupDeviceDiscoveredEventArgs(group));
					RaiseChangedSingleDevice(new SingleDeviceChangedEventArgs(device));
				}
				//  Group already added, if it's done, it's ok                
				return true;
			}
			return false;
		}

		public void RaiseChangedGroupDevice(GroupDeviceDiscoveredEventArgs arg)
		{
			GroupDeviceChanged(this, arg);
		}

		/// <summary>
		/// Returns true once queued. In the background the lamp's work time is cleared, then after
		/// 3 seconds the remove command is sent; the lamp leaves the local group only if the
		/// adapter returns true.
		/// </summary>
		public bool RemoveDeviceFromGroup(SingleDevice device, GroupDevice group)
		{
			if (!_isInitializationComplete)
			{
				return false;
			}
			Task.Factory.StartNew(async () =>
			{
				SingleDevice deviceTmp = device;
				GroupDevice groupTmp = group;
				BluetoothManager.BluetoothAdapter.ResetDeviceWorkTime(deviceTmp.DeviceId);
				await Task.Delay(3000);
				if (BluetoothManager.BluetoothAdapter.RemoveDeviceFromGroup(deviceTmp, groupTmp))
				{
					groupTmp.RemoveDevice(deviceTmp);
				}
			});
			return true;
		}

		public bool RemoveGroup(GroupDevice group)
		{

			// Iterates over a copy because the queued removals later take lamps out of the group's
			// own collection. The result is false only when initialization is incomplete, and then
			// it fails on the first lamp before anything is queued.
			foreach (SingleDevice device in group.SingleDevices().ToList<SingleDevice>())
			{
				if (!RemoveDeviceFromGroup(device, group))
				{
					return false;
				}
			}

			// The id goes back to the pool and the group is dropped locally right away, while the
			// queued removals may still be running.
			AddIdInGroupIndexList(group.DeviceId);
			_myGroupMutex.WaitOne();
			_groupDevices.Remove(group);
			_myGroupMutex.ReleaseMutex();

			return true;
		}

		/// <summary>
		/// Brings the group in line with the selection: lamps not selected are removed first, then
		/// new lamps are added. It stops at the first refusal, which happens only before
		/// initialization completes, so the group is not changed in that case.
		/// </summary>
		public bool UpdateDeviceGroup(List<SingleDevice> selectedDevices, GroupDevice group)
		{
			//  Remove the devices which was deselected
			foreach (SingleDevice device in group.SingleDevices().ToList<SingleDevice>())
			{
				if (!selectedDevices.Contains(device))
				{
					if (!RemoveDeviceFromGroup(device, group))
					{
						return false;
					}
				}
			}

			foreach (SingleDevice device in selectedDevices)
			{
				if (!group.SingleDevices().Contains(device))
				{
					//Add the devices which was selected
					if (!AddDeviceToGroup(device, group))
					{
						return false;
					}
					// Membership is recorded locally at once, before the queued add command has
					// run.
					group.AddDevice(device);
				}
			}
			return true;
		}

		/// <summary>
		/// Needs initialization, fewer than 10 groups and a free id. For example, with the pool [2,
		/// 5] the new group gets id 2 and a name from the localized template with 2. Gives null in
		/// any other case.
		/// </summary>
		public GroupDevice CreateGroupDevice()
		{
			if (!_isInitializationComplete)
			{
				return null;
			}

			if (_groupDevices.Count < _maxGroupIndex)
			{
				int groupIndex = GetGroupIndex();
				if (groupIndex != -1)
				{
					string name = string.Format(LocalizedStrings.General_GroupNameTemplate, groupIndex);
					GroupDevice group = new GroupDevice(groupIndex, name);
					AddGroupDevice(group);
					return group;
				}
			}

			return null;
		}

		/// <summary>
		/// Gives back the existing group with that id if there is one. Otherwise it takes the id
		/// out of the pool and creates the group. Unlike the overload with no arguments it has no
		/// initialization check, because ValidateAddDeviceToGroup uses it.
		/// </summary>
		public GroupDevice CreateGroupDevice(int groupId)
		{
			_myGroupMutex.WaitOne();
			GroupDevice group = _groupDevices.Find(g => g.DeviceId == groupId);
			_myGroupMutex.ReleaseMutex();

			if(group != null)
			{
				return group;
			}

			_myGroupIndexMutex.WaitOne();
			_groupIndexList.Remove(groupId);
			_myGroupIndexMutex.ReleaseMutex();

			string name = string.Format(LocalizedStrings.General_GroupNameTemplate, groupId);
			GroupDevice groupDevice = new GroupDevice(groupId, name);
			AddGroupDevice(groupDevice);

			return groupDevice;
		}

		public bool ChangeDeviceLightPower(Device device)
		{
			if (!_isInitializationComplete)
			{
				return false;
			}
			//Create GroupDevice because BluetoothAdapter works only with GroupDevice
			Device devicePower = new GroupDevice(device.DeviceId, device.Name);
			// The adapter is given the state the device holds before the toggle below.
			devicePower.PowerState = device.PowerState;

			if (device.DeviceId == _allDevicesGroup) //Group "All" has no id, its id is 0
			{
				devicePower.DeviceId = 0;
			}

			if (BluetoothManager.BluetoothAdapter.ChangeDeviceLightPower(devicePower))
			{

				// Toggles after the adapter accepts: any state other than OFF becomes OFF and OFF
				// becomes ON.
				device.PowerState = device.PowerState != Device.PowerMode.OFF ? Device.PowerMode.OFF : Device.PowerMode.ON;

				// The new state is copied down: the all-devices group updates every associated
				// lamp, and other ids below the base update their group's members. A single lamp
				// (id above the base) updates only itself.
				if (device.DeviceId == _allDevicesGroup)
				{
					//  Change all SingleDevices
					foreach (SingleDevice s in _singleDevices.FindAll(s => s.IsAssociated))
					{
						s.PowerState = device.PowerState;
					}
				}
				else if (device.DeviceId < _baseDeviceIndex)
				{
					//  Change all SingleDevices from the group
					GroupDevice g = (GroupDevice)device;
					foreach (SingleDevice d in g.SingleDevices())
					{
						d.PowerState = device.PowerState;
					}
				}

				return true;
			}
			return false;
		}

		/// <summary>
		/// Maps a reported power value to a mode: 0 gives OFF and any other value gives ON. It
		/// returns true after initialization even when the id is unknown.
		/// </summary>
		public bool SetDeviceLightPowerState(int deviceId, int powerState)
		{
			if(!_isInitializationComplete)
			{
				return false;
			}
			_mySingleDeviceMutex.WaitOne();
			SingleDevice device = _singleDevices.Find(s => s.DeviceId == deviceId);
			_mySingleDeviceMutex.ReleaseMutex();

			if (device != null)
			{
				if (powerState == 0)
				{
					device.PowerState = Device.PowerMode.OFF;
				}
				else
				{
					device.PowerState = Device.PowerMode.ON;
				}
			}
			return true;
		}

		/// <summary>
		/// Refused before initialization unless the user is super admin. It is also refused for
		/// names of 7 or more characters whose first three characters are "BLA". Otherwise the
		/// rename is staged in _singleDeviceForChange and sent to the adapter, only for lamps with
		/// ids above the base. The real rename happens in ChangeDeviceNameDone.
		/// </summary>
		public bool ChangeDeviceName(SingleDevice device, string newName)
		{
			if ((!_isInitializationComplete && !GetInstance().IsSuperAdmin) ||
				(newName.Length >= 7 && newName.Substring(0, 3).Contains("BLA")))
			{
				return false;
			}

			_singleDeviceForChange = new SingleDevice(device);
			_singleDeviceForChange.Name = newName;
			_singleDeviceForChange.MacAddress = device.MacAddress;
			if (device.DeviceId > _baseDeviceIndex && BluetoothManager.BluetoothAdapter.ChangeDeviceName(_singleDeviceForChange))
			{
				return true;
			}
			return false;
		}

		/// <summary>
		/// Completes the staged rename when the reply's id matches it. On success both the scanned
		/// device with the same MAC and the lamp get the new name, and the staged copy is cleared.
		/// On failure it is kept. The event is raised in both cases and carries isCmdOk.
		/// </summary>
		public void ChangeDeviceNameDone(int deviceId, bool isCmdOk)
		{
			SingleDevice singleDevice = GetIlluminations(deviceId);
			if (_singleDeviceForChange.DeviceId == deviceId && singleDevice != null)
			{
				if (isCmdOk)
				{
					BluetoothDevice device;
					_myDeviceMutex.WaitOne();
					device = _devices.Find(d => d.MacAddress == singleDevice.MacAddress);
					_myDeviceMutex.ReleaseMutex();

					if (device != null)
					{
						device.Name = _singleDeviceForChange.Name;
					}

					singleDevice.Name = _singleDeviceForChange.Name;
					_singleDeviceForChange = null;
				}
				RaiseSingleDeviceNameChanged(new SingleDeviceNameChangedEventArgs(singleDevice, isCmdOk));
			}
		}

		public void RaiseSingleDeviceNameChanged(SingleDeviceNameChangedEventArgs arg)
		{
			SingleDeviceNameChanged(this, arg);
		}

		/// <summary>
		/// Expects a 17-character MAC such as "00:11:22:33:44:55". The substrings at 12 and 15 are
		/// the last two octets, so the suffix is "4455". Lock order is devices first, then single
		/// devices.
		/// </summary>
		public void MergeBluetoothData(string macAddress, bool isIOS = false)
		{

			string macAddressPart1 = macAddress.Substring(12, 2);
			string macAddressPart2 = macAddress.Substring(15, 2);

			_myDeviceMutex.WaitOne();
			_mySingleDeviceMutex.WaitOne();
			if (isIOS)
			{
				// On iOS the scanned device is matched by a name containing the MAC suffix, and it
				// then gets the full MAC stored on it.
				BluetoothDevice device = GetDevices().Find(d => d.Name.Contains(macAddressPart1 + macAddressPart2));
				SingleDevice singleDevice = GetIlluminations().Find(i => i.MacAddress == macAddress);
				if (device != null && singleDevice != null && singleDevice.Name != device.Name)
				{
					// Only default names are replaced, either "LAMP_" plus the id or "LAMP_" plus
					// the suffix, but the change event is raised whenever the names differ.
					if (singleDevice.Name.ToUpper() == "LAMP_" + singleDevice.DeviceId || 
						singleDevice.Name.ToUpper() == "LAMP_" + macAddressPart1  + macAddressPart2)
					{
						singleDevice.Name = device.Name;
					}
					device.MacAddress = macAddress;
					RaiseChangedSingleDevice(new SingleDeviceChangedEventArgs(singleDevice));
				}
				//  Set the name of the new device
				else if (singleDevice != null && singleDevice.Name.ToUpper() == "LAMP_" + singleDevice.DeviceId)
				{
					singleDevice.Name = "LAMP_" + macAddressPart1 + macAddressPart2;
					RaiseChangedSingleDevice(new SingleDeviceChangedEventArgs(singleDevice));
				}
			}
			else
			{
				// Outside iOS the scanned device must carry exactly the same MAC string.
				BluetoothDevice device = GetDevices().Find(d => d.MacAddress == macAddress);
				SingleDevice singleDevice = GetIlluminations().Find(i => i.MacAddress == macAddress);
				if (device != null && singleDevice != null && singleDevice.Name != device.Name)
				{
					if (singleDevice.Name.ToUpper() == "LAMP_" + singleDevice.DeviceId ||
						singleDevice.Name.ToUpper() == "LAMP_" + macAddressPart1 + macAddressPart2)
					{
						singleDevice.Name = device.Name;
					}
					RaiseChangedSingleDevice(new SingleDeviceChangedEventArgs(singleDevice));
				}
				//  Set the name of the new device
				else if (singleDevice != null && singleDevice.Name.ToUpper() == "LAMP_" + singleDevice.DeviceId)
				{
					singleDevice.Name = "LAMP_" + macAddressPart1 + macAddressPart2;
					RaiseChangedSingleDevice(new SingleDeviceChangedEventArgs(singleDevice));
				}
			}
			_mySingleDeviceMutex.ReleaseMutex();
			_myDeviceMutex.ReleaseMutex();
		}

		/// <summary>
		/// Copies the scanned device's name onto the lamp whenever the two names differ, not only
		/// when the lamp has a default name. On iOS it matches by MAC suffix and skips MACs that
		/// are not exactly 17 characters. Only _myDeviceMutex is taken.
		/// </summary>
		public void MergeBluetoothData(SingleDevice singleDevice, bool isIOS = false)
		{
			//  Check if the device is still associated
			_myDeviceMutex.WaitOne();
			if (isIOS)
			{
				if (singleDevice.MacAddress != null && singleDevice.MacAddress.Length == 17)
				{
					string macAddressPart1 = singleDevice.MacAddress.Substring(12, 2);
					string macAddressPart2 = singleDevice.MacAddress.Substring(15, 2);

					BluetoothDevice device = GetDevices().Find(d => d.Name.Contains(macAddressPart1 + macAddressPart2));

					if (device != null && singleDevice != null && singleDevice.Name != device.Name)
					{
						//  Set the name 
						singleDevice.Name = device.Name;
						device.MacAddress = singleDevice.MacAddress;
						RaiseChangedSingleDevice(new SingleDeviceChangedEventArgs(singleDevice));
					}
				}
			}
			else
			{
				BluetoothDevice device = GetDevices().Find(d => d.MacAddress == singleDevice.MacAddress);

				if (device != null && singleDevice != null && singleDevice.Name != device.Name)
				{
					//  Set the name 
					singleDevice.Name = device.Name;
					RaiseChangedSingleDevice(new SingleDeviceChangedEventArgs(singleDevice));
				}
			}
			_myDeviceMutex.ReleaseMutex();
		}

		/// <summary>
		/// Does something only on iOS for names of at least 4 characters. The last four characters
		/// are turned into "XX:YY" form, so "LAMP_4455" gives "44:55". This is matched against
		/// characters 12 to 16 of each lamp's MAC, and the first match takes the scanned device's
		/// name.
		/// </summary>
		public void MergeBluetoothDataByName(string name, bool isIOS = false)
		{

			_myDeviceMutex.WaitOne();
			_mySingleDeviceMutex.WaitOne();
			if (isIOS && name.Length >= 4)
			{
				BluetoothDevice device = GetDevices().Find(d => d.Name == name);
				string macAddressPart = name.Substring(name.Length - 4, 2) + ":" + name.Substring(name.Length - 2, 2);
				SingleDevice singleDevice = null;

				foreach (var item in _singleDevices)
				{
					if (item.MacAddress != null && item.MacAddress.Length >= 17 && item.MacAddress.Substring(12, 5).Equals(macAddressPart))
					{
						singleDevice = item;
						break;
					}
				}

				if (device != null && singleDevice != null && singleDevice.Name != device.Name)
				{
					singleDevice.Name = device.Name;
					RaiseChangedSingleDevice(new SingleDeviceChangedEventArgs(singleDevice));
				}
			}
			_mySingleDeviceMutex.ReleaseMutex();
			_myDeviceMutex.ReleaseMutex();
		}

		public void GetWorkTime(GroupDevice device)
		{
			BluetoothManager.BluetoothAdapter.GetWorkTime(device);
		}

		public void GetWorkPeriod(GroupDevice device)
		{
			BluetoothManager.BluetoothAdapter.GetWorkPeriod(device);
		}

		/// <summary>
		/// Raises the event only when the reported schedule differs from the last one by the !=
		/// operator. The same report arriving twice in a row raises it once.
		/// </summary>
		public void DateTimingGroupFound(DateTimingGroup dateTimingGroup)
		{
			if (_lastDateTimingGroup == null)
			{
				_lastDateTimingGroup = dateTimingGroup;
				RaiseDateTimingGroupFound(new DateTimingGroupEventArgs(dateTimingGroup));
			}
			else
			{
				if (_lastDateTimingGroup != dateTimingGroup)
				{
					_lastDateTimingGroup = dateTimingGroup;
					RaiseDateTimingGroupFound(new DateTimingGroupEventArgs(dateTimingGroup));
				}
			}
		}

		public void RaiseDateTimingGroupFound(DateTimingGroupEventArgs arg)
		{
			DateTimingGroupFoundEvent(this, arg);
		}

		/// <summary>
		/// Same repeat filter as DateTimingGroupFound, applied to work periods.
		/// </summary>
		public void DatePeriodGroupFound(DatePeriodGroup datePeriodGroup)
		{
			if (_lastDatePeriodGroup == null)
			{
				_lastDatePeriodGroup = datePeriodGroup;
				RaiseDatePeriodGroupFound(new DatePeriodGroupEventArgs(datePeriodGroup));
			}
			else
			{
				if (_lastDatePeriodGroup != datePeriodGroup)
				{
					_lastDatePeriodGroup = datePeriodGroup;
					RaiseDatePeriodGroupFound(new DatePeriodGroupEventArgs(datePeriodGroup));
				}
			}
		}

		public void RaiseDatePeriodGroupFound(DatePeriodGroupEventArgs arg)
		{
			DatePeriodGroupFoundEvent(this, arg);
		}

		/// <summary>
		/// Raises the event for known groups and for the all-devices group. For the all-devices
		/// group the event's group may be null, since that id is not normally stored.
		/// </summary>
		public void GetDeviceWorkTimeFinished(int deviceId, bool isOk)
		{
			_myGroupMutex.WaitOne();
			GroupDevice group = _groupDevices.Find(g => g.DeviceId == deviceId);
			_myGroupMutex.ReleaseMutex();

			if (group != null || deviceId == _allDevicesGroup)
			{
				RaiseGetDeviceWorkTimeOk(new GetDeviceWorkTimeFinishedEventArgs(group, isOk));
			}
		}

		public void RaiseGetDeviceWorkTimeOk(GetDeviceWorkTimeFinishedEventArgs arg)
		{
			GetDeviceWorkTimeOk(this, arg);
		}

		public void GetDeviceWorkPeriodFinished(int deviceId, bool isOk)
		{
			_myGroupMutex.WaitOne();
			GroupDevice group = _groupDevices.Find(g => g.DeviceId == deviceId);
			_myGroupMutex.ReleaseMutex();

			if (group != null || deviceId == _allDevicesGroup)
			{
				RaiseGetDeviceWorkPeriodOk(new GetDeviceWorkPeriodFinishedEventArgs(group, isOk));
			}
		}
		public void RaiseGetDeviceWorkPeriodOk(GetDeviceWorkPeriodFinishedEventArgs arg)
		{
			GetDeviceWorkPeriodOk(this, arg);
		}

		/// <summary>
		/// The all-devices group is reported with a fresh GroupDevice that has an empty name. Any
		/// other reply is reported only if its group is known and contains the lamp. The mutex is
		/// released on every path before the event is raised.
		/// </summary>
		public void SetDeviceWorkTimeFinished(int deviceId, int currentGroupId, bool isOk)
        {
			if(currentGroupId == _allDevicesGroup)
			{
				GroupDevice allDevices = new GroupDevice(currentGroupId, "");
				RaiseSetDeviceWorkTimeOk(new SetDeviceWorkTimeFinishedEventArgs(allDevices, isOk));
				return;
			}

			_myGroupMutex.WaitOne();
			GroupDevice group = _groupDevices.Find(g => g.DeviceId == currentGroupId);
			if (group != null)
			{
				SingleDevice device = group.SingleDevices().Find(s => s.DeviceId == deviceId);
				_myGroupMutex.ReleaseMutex();
				if (device != null)
				{
					RaiseSetDeviceWorkTimeOk(new SetDeviceWorkTimeFinishedEventArgs(group, isOk));
				}
			}
			else
			{
				_myGroupMutex.ReleaseMutex();
			}
		}

		public void RaiseSetDeviceWorkTimeOk(SetDeviceWorkTimeFinishedEventArgs arg)
		{
			SetDeviceWorkTimeOk(this, arg);
		}

		public void SetDeviceWorkPeriodFinished(int deviceId, int currentGroupId, bool isOk)
		{
			if (currentGroupId == _allDevicesGroup)
			{
				GroupDevice allDevices = new GroupDevice(currentGroupId, "");
				RaiseSetDeviceWorkPeriodOk(new SetDeviceWorkTimeFinishedEventArgs(allDevices, isOk));
				return;
			}

			// A group id at or above the base that equals the lamp id means the lamp itself was
			// the target. It is wrapped in a temporary GroupDevice for the event.
			if (currentGroupId >= _baseDeviceIndex && deviceId == currentGroupId)
			{
				GroupDevice allDevices = new GroupDevice(currentGroupId, "");
				RaiseSetDeviceWorkPeriodOk(new SetDeviceWorkTimeFinishedEventArgs(allDevices, isOk));
				return;
			}

			_myGroupMutex.WaitOne();
			GroupDevice group = _groupDevices.Find(g => g.DeviceId == currentGroupId);
			if (group != null)
			{
				SingleDevice device = group.SingleDevices().Find(s => s.DeviceId == deviceId);
				_myGroupMutex.ReleaseMutex();
				if (device != null)
				{
					RaiseSetDeviceWorkPeriodOk(new SetDeviceWorkTimeFinishedEventArgs(group, isOk));
				}
			}
			else
			{
				_myGroupMutex.ReleaseMutex();
			}
		}

		public void RaiseSetDeviceWorkPeriodOk(SetDeviceWorkTimeFinishedEventArgs arg)
		{
			SetDeviceWorkPeriodOk(this, arg);
		}

		/// <summary>
		/// Same filtering as SetDeviceWorkTimeFinished; the event also passes on the index from the
		/// adapter.
		/// </summary>
		public void SetDeviceWorkTimeContinue(int deviceId, int currentGroupId, bool isOk, int index)
		{
			if (currentGroupId == _allDevicesGroup)
			{
				GroupDevice allDevices = new GroupDevice(currentGroupId, "");
				RaiseSetDeviceWorkTimeContinue(new SetDeviceWorkTimeContinueEventArgs(allDevices, isOk, index));
				return;
			}

			_myGroupMutex.WaitOne();
			GroupDevice group = _groupDevices.Find(g => g.DeviceId == currentGroupId);
			if (group != null)
			{
				SingleDevice device = group.SingleDevices().Find(s => s.DeviceId == deviceId);
				_myGroupMutex.ReleaseMutex();
				if (device != null)
				{
					RaiseSetDeviceWorkTimeContinue(new SetDeviceWorkTimeContinueEventArgs(group, isOk, index));
				}
			}
			else
			{
				_myGroupMutex.ReleaseMutex();
			}
		}

		public void RaiseSetDeviceWorkTimeContinue(SetDeviceWorkTimeContinueEventArgs arg)
		{
			SetDeviceWorkTimeContinueDelegate(this, arg);
		}

		/// <summary>
		/// Sends one daily on/off window. Times are built from Hours and Minutes without zero
		/// padding, so 7:05 is sent as "7:5". The second window is fixed at "00:00". Any exception
		/// gives false and breaks into an attached debugger.
		/// </summary>
		public bool SetDeviceWorkTimeSchedulerMode(GroupDevice group, TimeSpan startDate, TimeSpan endDate)
		{
			try
			{
				DateTimingGroup scheduler = new DateTimingGroup();
				scheduler.setDate_calendar_date((int)Constants.DateValue.Daily);
				scheduler.setDate_timing_one_start((startDate.Hours).ToString() + ":" + (startDate.Minutes).ToString());
				scheduler.setDate_timing_one_end((endDate.Hours).ToString() + ":" + (endDate.Minutes).ToString());
				scheduler.setDate_timing_two_start("00:00");
				scheduler.setDate_timing_two_end("00:00");

				scheduler.setDate_timing_Group_id(group.DeviceId);
				List<DateTimingGroup> datas = new List<DateTimingGroup>();
				datas.Add(scheduler);

				if (datas.Count > 0)
				{
					BluetoothManager.BluetoothAdapter.SetDeviceWorkTime(datas);
				}
				else
				{
					BluetoothManager.BluetoothAdapter.ResetDeviceWorkTime(group.DeviceId);
				}
				return true;
			}
			catch (Exception e)
			{
				if (Debugger.IsAttached)
				{
					Debugger.Break();
				}
				return false;
			}
		}


		/// <summary>
		/// Sends one timer entry per dated record, numbered from 0 in list order, so duplicate
		/// dates are allowed. Each TimeSpan array needs at least four items: the first and second
		/// window's start and end. A shorter array throws and gives false. An empty list clears the
		/// group's work time instead.
		/// </summary>
		public bool SetDeviceWorkTimeSpecialDaysMode(GroupDevice group, List<KeyValuePair<DateTime, TimeSpan[]>> programmedSchedules)
		{
			try
			{
				int idTiming = 0;
				List<DateTimingGroup> datas = new List<DateTimingGroup>();
				DateTimingGroup scheduler;
				foreach (KeyValuePair<DateTime, TimeSpan[]> record in programmedSchedules)
				{
					scheduler = new DateTimingGroup();
					scheduler.setDate_timing_id(idTiming);
					scheduler.setDate_calendar_date(record.Key.Day);
					scheduler.setDate_calendar_month(record.Key.Month);
					scheduler.setDate_calendar_year(record.Key.Year);
					// "hh\\:mm" pads hours and minutes to two digits and drops any whole days, so
					// 7:05 becomes "07:05".
					scheduler.setDate_timing_one_start(record.Value[0].ToString("hh\\:mm"));
					scheduler.setDate_timing_one_end(record.Value[1].ToString("hh\\:mm"));
					scheduler.setDate_timing_two_start(record.Value[2].ToString("hh\\:mm"));
					scheduler.setDate_timing_two_end(record.Value[3].ToString("hh\\:mm"));


					scheduler.setDate_timing_Group_id(group.DeviceId);
					datas.Add(scheduler);
					idTiming++;
				}

				if (datas.Count > 0)
				{
					BluetoothManager.BluetoothAdapter.SetDeviceWorkTime(datas);
				}
				else
				{
					BluetoothManager.BluetoothAdapter.ResetDeviceWorkTime(group.DeviceId);
				}
				return true;
			}
			catch (Exception e)
			{
				if (Debugger.IsAttached)
				{
					Debugger.Break();
				}
				return false;
			}
		}

		/// <summary>
		/// Same as the list overload, but the entries come in dictionary enumeration order and each
		/// date appears only once.
		/// </summary>
		public bool SetDeviceWorkTimeSpecialDaysMode(GroupDevice group, Dictionary<DateTime, TimeSpan[]> programmedSchedules)
		{
			try
			{
				int idTiming = 0;
				List<DateTimingGroup> datas = new List<DateTimingGroup>();
				DateTimingGroup scheduler;
				foreach (KeyValuePair<DateTime, TimeSpan[]> record in programmedSchedules)
				{
					scheduler = new DateTimingGroup();
					scheduler.setDate_timing_id(idTiming);
					scheduler.setDate_calendar_date(record.Key.Day);
					scheduler.setDate_calendar_month(record.Key.Month);
					scheduler.setDate_calendar_year(record.Key.Year);
					scheduler.setDate_timing_one_start(record.Value[0].ToString("hh\\:mm"));
					scheduler.setDate_timing_one_end(record.Value[1].ToString("hh\\:mm"));
					scheduler.setDate_timing_two_start(record.Value[2].ToString("hh\\:mm"));
					scheduler.setDate_timing_two_end(record.Value[3].ToString("hh\\:mm"));


					scheduler.setDate_timing_Group_id(group.DeviceId);
					datas.Add(scheduler);
					idTiming++;
				}

				if (datas.Count > 0)
				{
					BluetoothManager.BluetoothAdapter.SetDeviceWorkTime(datas);
				}
				else
				{
					BluetoothManager.BluetoothAdapter.ResetDeviceWorkTime(group.DeviceId);
				}
				return true;
			}
			catch (Exception e)
			{
				if (Debugger.IsAttached)
				{
					Debugger.Break();
				}
				return false;
			}
		}

		/// <summary>
		/// Weekly entries come first and carry their key as the calendar date with month and year
		/// 0. Dated entries follow, and the timer ids keep counting across both. With two weekly
		/// entries and one dated entry the ids are 0 and 1 for weekly and 2 for dated. If both are
		/// empty, the group's work time is cleared.
		/// </summary>
		public bool SetDeviceWorkTimeAllModes(GroupDevice group, Dictionary<DateTime, TimeSpan[]> programmedSchedules, Dictionary<int, TimeSpan[]> programmedWeekSchedules)
		{
			try
			{
				int idTiming = 0;
				List<DateTimingGroup> datas = new List<DateTimingGroup>();
				DateTimingGroup scheduler;
				foreach (KeyValuePair<int, TimeSpan[]> record in programmedWeekSchedules)
				{
					scheduler = new DateTimingGroup();
					scheduler.setDate_timing_id(idTiming);
					scheduler.setDate_calendar_date(record.Key);
					scheduler.setDate_calendar_month(0);
					scheduler.setDate_calendar_year(0);
					scheduler.setDate_timing_one_start(record.Value[0].ToString("hh\\:mm"));
					scheduler.setDate_timing_one_end(record.Value[1].ToString("hh\\:mm"));
					scheduler.setDate_timing_two_start(record.Value[2].ToString("hh\\:mm"));
					scheduler.setDate_timing_two_end(record.Value[3].ToString("hh\\:mm"));

					scheduler.setDate_timing_Group_id(group.DeviceId);
					datas.Add(scheduler);
					idTiming++;
				}

				foreach (KeyValuePair<DateTime, TimeSpan[]> record in programmedSchedules)
				{
					scheduler = new DateTimingGroup();
					scheduler.setDate_timing_id(idTiming);
					scheduler.setDate_calendar_date(record.Key.Day);
					scheduler.setDate_calendar_month(record.Key.Month);
					scheduler.setDate_calendar_year(record.Key.Year);
					scheduler.setDate_timing_one_start(record.Value[0].ToString("hh\\:mm"));
					scheduler.setDate_timing_one_end(record.Value[1].ToString("hh\\:mm"));
					scheduler.setDate_timing_two_start(record.Value[2].ToString("hh\\:mm"));
					scheduler.setDate_timing_two_end(record.Value[3].ToString("hh\\:mm"));

					scheduler.setDate_timing_Group_id(group.DeviceId);
					datas.Add(scheduler);
					idTiming++;
				}

				if (datas.Count > 0)
				{
					BluetoothManager.BluetoothAdapter.SetDeviceWorkTime(datas);
				}
				else
				{
					BluetoothManager.BluetoothAdapter.ResetDeviceWorkTime(group.DeviceId);
				}
				return true;
			}
			catch (Exception e)
			{
				if (Debugger.IsAttached)
				{
					Debugger.Break();
				}
				return false;
			}
		}

		/// <summary>
		/// List version of SetDeviceWorkTimeAllModes, with the same order and numbering; duplicate
		/// keys are sent as separate entries.
		/// </summary>
		public bool SetDeviceWorkTimeAllModes(GroupDevice group, List<KeyValuePair<DateTime, TimeSpan[]>> programmedSchedules, List<KeyValuePair<int, TimeSpan[]>> programmedWeekSchedules)
		{
			try
			{
				int idTiming = 0;
				List<DateTimingGroup> datas = new List<DateTimingGroup>();
				DateTimingGroup scheduler;
				foreach (KeyValuePair<int, TimeSpan[]> record in programmedWeekSchedules)
				{
					scheduler = new DateTimingGroup();
					scheduler.setDate_timing_id(idTiming);
					scheduler.setDate_calendar_date(record.Key);
					scheduler.setDate_calendar_month(0);
					scheduler.setDate_calendar_year(0);
					scheduler.setDate_timing_one_start(record.Value[0].ToString("hh\\:mm"));
					scheduler.setDate_timing_one_end(record.Value[1].ToString("hh\\:mm"));
					scheduler.setDate_timing_two_start(record.Value[2].ToString("hh\\:mm"));
					scheduler.setDate_timing_two_end(record.Value[3].ToString("hh\\:mm"));

					scheduler.setDate_timing_Group_id(group.DeviceId);
					datas.Add(scheduler);
					idTiming++;
				}

				foreach (KeyValuePair<DateTime, TimeSpan[]> record in programmedSchedules)
				{
					scheduler = new DateTimingGroup();
					scheduler.setDate_timing_id(idTiming);
					scheduler.setDate_calendar_date(record.Key.Day);
					scheduler.setDate_calendar_month(record.Key.Month);
					scheduler.setDate_calendar_year(record.Key.Year);
					scheduler.setDate_timing_one_start(record.Value[0].ToString("hh\\:mm"));
					scheduler.setDate_timing_one_end(record.Value[1].ToString("hh\\:mm"));
					scheduler.setDate_timing_two_start(record.Value[2].ToString("hh\\:mm"));
					scheduler.setDate_timing_two_end(record.Value[3].ToString("hh\\:mm"));

					scheduler.setDate_timing_Group_id(group.DeviceId);
					datas.Add(scheduler);
					idTiming++;
				}

				if (datas.Count > 0)
				{
					BluetoothManager.BluetoothAdapter.SetDeviceWorkTime(datas);
				}
				else
				{
					BluetoothManager.BluetoothAdapter.ResetDeviceWorkTime(group.DeviceId);
				}
				return true;
			}
			catch (Exception e)
			{
				if (Debugger.IsAttached)
				{
					Debugger.Break();
				}
				return false;
			}
		}

		/// <summary>
		/// Copies the start and end day and month of each period into new entries numbered from 0
		/// for the group. A null or empty list clears the group's work periods instead.
		/// </summary>
		public bool SetDeviceWorkPeriod(GroupDevice group, List<DatePeriodGroup> datas)
		{
			try
			{
				if (datas != null)
				{
					int idWorkPeriod = 0;
					List<DatePeriodGroup> workPeriods = new List<DatePeriodGroup>();
					DatePeriodGroup workPeriod;
					foreach (DatePeriodGroup data in datas)
					{
						workPeriod = new DatePeriodGroup();
						workPeriod.setDate_timing_id(idWorkPeriod);
						workPeriod.StartDay = data.StartDay;
						workPeriod.StartMonth = data.StartMonth;
						workPeriod.EndDay = data.EndDay;
						workPeriod.EndMonth = data.EndMonth;

						workPeriod.setDate_timing_Group_id(group.DeviceId);
						workPeriods.Add(workPeriod);
						idWorkPeriod++;
					}

					if (workPeriods.Count > 0)
					{
						BluetoothManager.BluetoothAdapter.SetDeviceWorkPeriod(workPeriods);
					}
					else
					{
						BluetoothManager.BluetoothAdapter.ResetDeviceWorkPeriod(group.DeviceId);
					}
				}
				else
				{
					BluetoothManager.BluetoothAdapter.ResetDeviceWorkPeriod(group.DeviceId);
				}
				return true;
			}
			catch (Exception e)
			{
				if (Debugger.IsAttached)
				{
					Debugger.Break();
				}
				return false;
			}
		}

		public bool ResetDeviceWorkPeriod(int deviceId)
		{
			return BluetoothManager.BluetoothAdapter.ResetDeviceWorkPeriod(deviceId);
		}

		public bool ResetDeviceWorkTime(GroupDevice group)
		{
			return BluetoothManager.BluetoothAdapter.ResetDeviceWorkTime(group.DeviceId);
		}

		/// <summary>
		/// Sends work-time and work-period resets to id 0, waiting 6 seconds after each. It then
		/// drops every local group, deletes groups.xml from local storage if it exists, and clears
		/// each lamp's group map. The group id pool is not refilled here. The existence check and
		/// file lookup block on .Result.
		/// </summary>
		public async Task<bool> ResetMesh()
		{
			//  All Groups
			GroupDevice allGroups = new GroupDevice(0,"AllGroups");
			BluetoothManager.BluetoothAdapter.ResetDeviceWorkTime(allGroups.DeviceId);
			await Task.Delay(6000);
			BluetoothManager.BluetoothAdapter.ResetDeviceWorkPeriod(allGroups.DeviceId);
			await Task.Delay(6000);

			//  Clear the groups
			_groupDevices.Clear();
			IFolder rootFolder = FileSystem.Current.LocalStorage;
			if (rootFolder.CheckExistsAsync("groups.xml").Result == ExistenceCheckResult.FileExists)
			{
				IFile fileGroup = rootFolder.GetFileAsync("groups.xml").Result;
				await fileGroup.DeleteAsync();
			}

			//  Clear group in SingleDevice
			foreach (SingleDevice singleDevice in _singleDevices)
			{
				singleDevice.Groups.Clear();
			}

			return true;
		}

		/// <summary>
		/// Same sequence as ResetMesh(), but both resets go to the given id. The local clean-up
		/// still removes every group and every lamp's group map.
		/// </summary>
		public async Task<bool> ResetMesh(int DeviceId)
		{
			//  Single device groups
			GroupDevice allGroups = new GroupDevice(0, "AllGroups");
			BluetoothManager.BluetoothAdapter.ResetDeviceWorkTime(DeviceId);
			await Task.Delay(6000);
			BluetoothManager.BluetoothAdapter.ResetDeviceWorkPeriod(DeviceId);
			await Task.Delay(6000);

			//  Clear the groups
			_groupDevices.Clear();
			IFolder rootFolder = FileSystem.Current.LocalStorage;
			if (rootFolder.CheckExistsAsync("groups.xml").Result == ExistenceCheckResult.FileExists)
			{
				IFile fileGroup = rootFolder.GetFileAsync("groups.xml").Result;
				await fileGroup.DeleteAsync();
			}

			//  Clear group in SingleDevice
			foreach (SingleDevice singleDevice in _singleDevices)
			{
				singleDevice.Groups.Clear();
			}

			return true;
		}

		public void SetDiscoverDevices(bool isDiscoverable)
		{
			BluetoothManager.BluetoothAdapter.SetDiscoverDevices(isDiscoverable);
		}

		public void SynchronizeGroupSystemTime(GroupDevice group)
		{
			BluetoothManager.BluetoothAdapter.SetDeviceSystemTime(group.DeviceId);
		}

		public void CloseApplication()
		{
			BluetoothManager.BluetoothAdapter.CloseApplication();
		}

		public void ResetBridge()
		{
			BluetoothManager.BluetoothAdapter.ResetMesh();
		}

		public void RefreshAllLightState()
		{
			BluetoothManager.BluetoothAdapter.RefreshAllLightState();
		}

		public void DiplayError()
		{
			UserDialogs.Instance.ShowError(LocalizedStrings.Crash_ErrorMessage, 2000);
		}

		/// <summary>
		/// Shows the connection-lost loading dialog only after initialization. The UI call is
		/// posted to the main thread, and the mutex only keeps the check and the posting from
		/// running at the same time as ConnectBLE.
		/// </summary>
		public void DisconnectBLE()
		{
			_connectionMutex.WaitOne();
			if (IsInitializationComplete)
			{
				Xamarin.Forms.Device.BeginInvokeOnMainThread(() =>
				{
					UserDialogs.Instance.Loading(LocalizedStrings.BluetoothService_ConnectionLost, null, null, true);
				});
			}
			_connectionMutex.ReleaseMutex();
		}

		/// <summary>
		/// Counterpart of DisconnectBLE: after initialization it shows a success message for 2000
		/// ms on the main thread, under the same mutex.
		/// </summary>
		public void ConnectBLE()
		{
			_connectionMutex.WaitOne();
			if (IsInitializationComplete)
			{
				Xamarin.Forms.Device.BeginInvokeOnMainThread(() =>
				{
					UserDialogs.Instance.ShowSuccess(LocalizedStrings.BluetoothService_ConnectionDone, 2000);
				});
			}
			_connectionMutex.ReleaseMutex();
		}
	}
}
