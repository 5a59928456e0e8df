// Stand-in for CSR's Java class com.csr.mesh.MeshService and its LocalBinder, reached through JNIEnv from the
// Xamarin binding (002_ComCsrMesh/MeshService.cs): the bridge link (a GATT connection to a switch), the LE scan
// forwarded to the app's callback, association, the mesh requests of the model APIs, and the messages it posts
// to the app's Handler with the extras CSR's library gives them.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using Android.Bluetooth;
using Android.OS;
using Android.Runtime;

namespace Com.Csr.Mesh
{
	internal sealed class MeshServiceJava : JavaInstance
	{
		const int LeConnected = 1, LeDisconnected = 2, LeDisconnectComplete = 3, DeviceAppearance = 100, DeviceDiscovered = 101,
			DeviceAssociated = 102, Timeout = 201, AssociatingDevice = 217;
		const int TimeoutMillis = 500, AppearanceMillis = 2000;

		sealed class LocalBinderJava : JavaInstance
		{
			readonly MeshServiceJava service;

			internal LocalBinderJava(MeshServiceJava service) : base("com/csr/mesh/MeshService$LocalBinder") { this.service = service; }

			internal override object Call(string method, JValue[] args) =>
				method == "getService()Lcom/csr/mesh/MeshService;" ? service.Handle : throw NoSuchMethod(method);
		}

		sealed class ScanForwarder : Java.Lang.Object, BluetoothAdapter.ILeScanCallback
		{
			readonly MeshServiceJava service;

			internal ScanForwarder(MeshServiceJava service) { this.service = service; }

			public void OnLeScan(BluetoothDevice device, int rssi, byte[] scanRecord) => service.leScanCallback?.OnLeScan(device, rssi, scanRecord);
		}

		sealed class BridgeCallback : BluetoothGattCallback
		{
			readonly MeshServiceJava service;

			internal BridgeCallback(MeshServiceJava service) { this.service = service; }

			public override void OnConnectionStateChange(BluetoothGatt gatt, GattStatus status, ProfileState newState) => service.LinkChanged(gatt, newState);
		}

		// The started service, through which the model APIs send.
		internal static MeshServiceJava Started { get; private set; }

		readonly LocalBinderJava binder;
		readonly ScanForwarder forwarder;
		readonly Timer appearances;
		Handler handler;
		BluetoothAdapter.ILeScanCallback leScanCallback;
		string network;
		int lastRequest, nextDeviceId = 0x8001;
		bool discovery, disconnecting, completePending;
		BluetoothGatt link;
		SimulatedSwitch bridge;

		MeshServiceJava() : base("com/csr/mesh/MeshService")
		{
			binder = new LocalBinderJava(this);
			forwarder = new ScanForwarder(this);
			appearances = new Timer(_ => Appear(), null, AppearanceMillis, AppearanceMillis);
			Started = this;
		}

		internal static object Static(string method, JValue[] args) => method == "<init>()V" ? new MeshServiceJava() : throw NoSuchMethod(method);

		internal static object BinderStatic(string method, JValue[] args) =>
			method == "<init>(Lcom/csr/mesh/MeshService;)V" ? new LocalBinderJava(JNIEnv.Java<MeshServiceJava>(args[0].L)) : throw NoSuchMethod(method);

		static Java.Lang.Exception NoSuchMethod(string method) => new Java.Lang.Exception("java.lang.NoSuchMethodError: " + method);

		internal override object Call(string method, JValue[] args)
		{
			switch (method)
			{
				case "onBind(Landroid/content/Intent;)Landroid/os/IBinder;":
					return binder.Handle;
				case "setHandler(Landroid/os/Handler;)V":
					handler = JNIEnv.Java<Handler>(args[0].L);
					return null;
				case "setLeScanCallback(Landroid/bluetooth/BluetoothAdapter$LeScanCallback;)V":
					leScanCallback = JNIEnv.Java<BluetoothAdapter.ILeScanCallback>(args[0].L);
					return null;
				case "setNetworkPassPhrase(Ljava/lang/String;)V":
					network = JNIEnv.Java<string>(args[0].L);
					return null;
				case "setDeviceDiscoveryFilterEnabled(Z)V":
					discovery = args[0].Z;
					return null;
				case "setTTL(I)V":
				case "setMeshListeningMode(ZZ)V":  // neither changes anything in the simulated mesh
					return null;
				case "setNextDeviceId(I)V":
					nextDeviceId = args[0].I;
					return null;
				case "setContinuousLeScanEnabled(Z)V":
					if (args[0].Z)
						BluetoothAdapter.DefaultAdapter.StartLeScan(forwarder);
					else
						BluetoothAdapter.DefaultAdapter.StopLeScan(forwarder);
					return null;
				case "processMeshAdvert(Landroid/bluetooth/BluetoothDevice;[BI)Z":  // true for a CSRmesh advert; mesh traffic comes through the bridge
					byte[] record = JNIEnv.Java<byte[]>(args[1].L);
					return record != null && record.Length > 6 && record[5] == 0xF1 && record[6] == 0xFE;
				case "autoConnect(IJJI)V":
					// CSR's library takes the strongest switch it hears: here the first one in range.
					lock (SimulatedMesh.Gate)
						Connect(SimulatedMesh.Switches.FirstOrDefault(s => s.Reachable));
					return null;
				case "connectBridge(Landroid/bluetooth/BluetoothDevice;)V":
					lock (SimulatedMesh.Gate)
						Connect(SimulatedMesh.Switches.FirstOrDefault(s => s.Address == JNIEnv.Java<BluetoothDevice>(args[0].L)?.Address));
					return null;
				case "disconnectBridge()V":
					DisconnectBridge();
					return null;
				case "associateDevice(IJZ)I":
					return Associate(args[0].I);
				default:
					throw NoSuchMethod(method);
			}
		}

		void Connect(SimulatedSwitch target)
		{
			if (link == null && target != null)
				link = target.Device.ConnectGatt(null, false, new BridgeCallback(this));
		}

		// Link lost (or closed on request): LE_DISCONNECTED, then LE_DISCONNECT_COMPLETE once disconnectBridge is called.
		void LinkChanged(BluetoothGatt gatt, ProfileState state)
		{
			lock (SimulatedMesh.Gate)
			{
				if (gatt != link)
					return;
				if (state == ProfileState.Connected)
				{
					bridge = SimulatedMesh.Switches.First(s => s.Device == gatt.Device);
					Post(LeConnected, Extras(("DEVICEADDRESS", bridge.Address)), 0);
					appearances.Change(300, AppearanceMillis);  // the bridge hears the unassociated switches at once
					return;
				}
				gatt.Close();
				link = null;
				if (bridge == null)
					return;
				Post(LeDisconnected, Extras(("NUMCONNECTIONS", 0), ("DEVICEADDRESS", bridge.Address)), 0);
				bridge = null;
				completePending = !disconnecting;
				if (disconnecting)
					Post(LeDisconnectComplete, null, 0);
				disconnecting = false;
			}
		}

		void DisconnectBridge()
		{
			lock (SimulatedMesh.Gate)
			{
				if (bridge != null)
				{
					disconnecting = true;
					link.Disconnect();
				}
				else if (link != null)
				{
					link.Close();
					link = null;
				}
				else if (completePending)
				{
					completePending = false;
					Post(LeDisconnectComplete, null, 0);
				}
			}
		}

		// While discovery is on, the unassociated switches make themselves known through the bridge.
		void Appear()
		{
			lock (SimulatedMesh.Gate)
			{
				if (bridge == null || !discovery)
					return;
				foreach (var s in SimulatedMesh.Switches.Where(s => s.Powered && s.Network == null))
				{
					Post(DeviceAppearance, Extras(("SHORTNAME", s.Name), ("UUIDHASH31", s.UuidHash)), 0);
					var discovered = Extras(("UUIDHASH31", s.UuidHash));
					discovered.PutParcelable("UUID", new ParcelUuid(s.Uuid));
					Post(DeviceDiscovered, discovered, 0);
				}
			}
		}

		// Progress 18..90 every 300 ms, then DEVICE_ASSOCIATED with the next device id; an unknown hash times out.
		int Associate(int uuidHash)
		{
			lock (SimulatedMesh.Gate)
			{
				int request = ++lastRequest;
				var target = bridge == null ? null : SimulatedMesh.Switches.FirstOrDefault(s => s.Powered && s.Network == null && s.UuidHash == uuidHash);
				if (target == null)
				{
					Post(Timeout, Extras(("EXPECTEDMESSAGE", DeviceAssociated), ("UUIDHASH31", uuidHash), ("MESHREQUESTID", request)), TimeoutMillis);
					return request;
				}
				target.Join(network, nextDeviceId++);
				for (int step = 1; step <= 5; step++)
					Post(AssociatingDevice, Extras(("PROGRESSINFO", 18 * step), ("MESHREQUESTID", request)), 300 * step);
				Post(DeviceAssociated, Extras(("DEVICEID", target.DeviceId), ("UUIDHASH31", uuidHash), ("MESHREQUESTID", request)), 1800);
				return request;
			}
		}

		// Sends a request to `id` (a device, a group held in a switch's slots of `model`, 0 for all; model -1: no
		// groups) through the bridge. Each switch of the network that takes it acts and gives its answers (message
		// `what`), which come 100 ms later, 150 ms apart from one switch to the next and 20 ms apart within one.
		// A request `expecting` an answer that gets none times out.
		internal int Request(int id, int model, int what, bool expecting, Func<SimulatedSwitch, IEnumerable<Bundle>> act)
		{
			lock (SimulatedMesh.Gate)
			{
				int request = ++lastRequest, answers = 0;
				SimulatedMesh.LastRequest = DateTime.UtcNow;
				var takers = bridge == null ? new List<SimulatedSwitch>() : SimulatedMesh.Switches.Where(s => s.Takes(network, id, model)).ToList();
				for (int k = 0; k < takers.Count; k++)
				{
					int i = 0;
					foreach (var answer in act(takers[k]).ToList())
					{
						answer.PutInt("DEVICEID", takers[k].DeviceId);
						answer.PutInt("MESHREQUESTID", request);
						Post(what, answer, 100 + 150 * k + 20 * i++);
						answers++;
					}
				}
				if (answers == 0 && expecting)
					Post(Timeout, Extras(("EXPECTEDMESSAGE", what), ("DEVICEID", id), ("MESHREQUESTID", request)), TimeoutMillis);
				return request;
			}
		}

		internal static Bundle Extras(params (string Key, object Value)[] extras)
		{
			var bundle = new Bundle();
			foreach (var (key, value) in extras)
			{
				if (value is int i)
					bundle.PutInt(key, i);
				else if (value is sbyte b)
					bundle.PutByte(key, b);
				else if (value is byte[] bytes)
					bundle.PutByteArray(key, bytes);
				else
					bundle.PutString(key, (string)value);
			}
			return bundle;
		}

		void Post(int what, Bundle extras, long delayMillis)
		{
			Handler target = handler;
			if (target == null)
				return;
			var msg = Message.Obtain(target, what);
			if (extras != null)
				msg.Data = extras;
			target.SendMessageDelayed(msg, delayMillis);
		}
	}
}
