// Stand-in for the CSRmesh switches themselves (lamps / relays). Settings: SWITCH_LAMPS (default 3) lamps, the
// first SWITCH_BRIDGES (default 1) of them within the phone's range (their adverts reach the LE scan and they can be
// the bridge; the others are reached through the mesh), firmware SWITCH_FIRMWARE (major.minor, default 2.1).
// A lamp is named LAMP_xxxx (the last two bytes of its MAC), unassociated and on at first. It keeps what it is told
// (network and device id, on/off, four group slots per model, clock, schedules, period, name) and answers from it;
// a reset forgets the association, the groups, the schedules and the period.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Security.Cryptography;
using System.Text;
using Android.Bluetooth;
using Java.Util;

namespace Com.Csr.Mesh
{
	public static class SimulatedMesh
	{
		internal static object Gate => Peripheral.Air;

		// When the app last sent a request into the mesh (a test waits for a quiet network).
		public static DateTime LastRequest { get; internal set; }

		public static IReadOnlyList<SimulatedSwitch> Switches
		{
			get
			{
				lock (Gate)
					return Peripheral.Air.Select(p => ((SimulatedSwitch.Radio)p).Switch).ToList();
			}
		}

		// Replaces the switches with new factory-fresh ones.
		public static void Build(int lamps, int bridges)
		{
			lock (Gate)
			{
				Peripheral.Air.Clear();
				Peripheral.Air.AddRange(Create(lamps, bridges));
			}
		}

		internal static IEnumerable<Peripheral> FromSettings() => Create(Setting("SWITCH_LAMPS", 3), Setting("SWITCH_BRIDGES", 1));

		static IEnumerable<Peripheral> Create(int lamps, int bridges)
		{
			string[] firmware = (Environment.GetEnvironmentVariable("SWITCH_FIRMWARE") ?? "2.1").Split('.');
			return Enumerable.Range(0, lamps).Select(i => new SimulatedSwitch(i, i < bridges, int.Parse(firmware[0]), int.Parse(firmware[1])).radio).ToList();
		}

		static int Setting(string name, int fallback) => int.TryParse(Environment.GetEnvironmentVariable(name), out int value) ? value : fallback;
	}

	public sealed class SimulatedSwitch
	{
		internal sealed class Radio : Peripheral
		{
			internal Radio(SimulatedSwitch owner, string address) : base(address) { Switch = owner; }

			internal SimulatedSwitch Switch { get; }

			internal override string Name => Switch.Name;

			internal override bool Reachable => Switch.Reachable;

			// Flags, the 16-bit service UUID FEF1 (CSRmesh), the complete local name.
			internal override byte[] Advert
			{
				get
				{
					byte[] name = Encoding.ASCII.GetBytes(Switch.Name);
					return new byte[] { 2, 1, 6, 3, 3, 0xF1, 0xFE, (byte)(name.Length + 1), 9 }.Concat(name).ToArray();
				}
			}

			internal override IList<BluetoothGattService> Services => new[]
			{
				new BluetoothGattService(UUID.FromString("0000fef1-0000-1000-8000-00805f9b34fb")),
				new BluetoothGattService(UUID.FromString("0000fef2-0000-1000-8000-00805f9b34fb"), new BluetoothGattCharacteristic(ResetCharacteristic)),
			};

			// The reset code written to FEF2/FFF1 makes the switch forget its association.
			internal override void Written(BluetoothGattCharacteristic characteristic, byte[] value)
			{
				if (characteristic.Uuid == ResetCharacteristic && value != null && Encoding.ASCII.GetString(value) == "22792403")
					lock (SimulatedMesh.Gate)
						Switch.Forget();
			}
		}

		static readonly UUID ResetCharacteristic = UUID.FromString("0000fff1-0000-1000-8000-00805f9b34fb");
		internal readonly Radio radio;
		readonly bool inRange;
		readonly byte[] mac;
		readonly Dictionary<int, int[]> groups = new Dictionary<int, int[]> { [19] = new int[4], [DataModelApi.ModelNumber] = new int[4] };
		readonly List<byte[]> schedules = new List<byte[]>(), periods = new List<byte[]>();
		DateTime clock = new DateTime(2000, 1, 1), clockSetAt = DateTime.UtcNow;
		List<byte> received;
		int receivedCommand, receivedLength, receivedSeq;
		bool powered = true;

		internal SimulatedSwitch(int index, bool inRange, int firmwareMajor, int firmwareMinor)
		{
			this.inRange = inRange;
			byte[] seed = SHA256.HashData(Encoding.ASCII.GetBytes("switch " + index));
			mac = new byte[] { 0x00, 0x02, 0x5B, seed[0], seed[1], seed[2] };
			radio = new Radio(this, string.Join(":", mac.Select(b => b.ToString("X2"))));
			Uuid = UUID.FromString(new Guid(seed.AsSpan(16, 16)).ToString());
			UuidHash = BitConverter.ToInt32(SHA256.HashData(seed.AsSpan(16, 16).ToArray()), 0) & 0x7FFFFFFF;
			Name = "LAMP_" + Address.Substring(12, 2) + Address.Substring(15, 2);
			FirmwareMajor = firmwareMajor;
			FirmwareMinor = firmwareMinor;
		}

		public string Address => radio.Device.Address;

		public string Name { get; private set; }

		// 0 while unassociated.
		public int DeviceId { get; private set; }

		public bool IsOn { get; internal set; } = true;

		// The switch's clock, running since it was last set.
		public DateTime Clock => clock + (DateTime.UtcNow - clockSetAt);

		// Power loss drops the GATT links (e.g. the bridge link); the switch then neither advertises nor answers.
		public bool Powered
		{
			get => powered;
			set
			{
				powered = value;
				if (!value)
					radio.DropLinks();
			}
		}

		// What it keeps: schedule entries [month][day][h m of four times] and operating periods [start month][day][end month][day].
		public IReadOnlyList<byte[]> Schedules { get { lock (SimulatedMesh.Gate) return schedules.ToList(); } }
		public IReadOnlyList<byte[]> Periods { get { lock (SimulatedMesh.Gate) return periods.ToList(); } }

		internal BluetoothDevice Device => radio.Device;
		internal bool Reachable => powered && inRange;
		internal string Network { get; private set; }
		internal UUID Uuid { get; }
		internal int UuidHash { get; }
		internal int FirmwareMajor { get; }
		internal int FirmwareMinor { get; }

		// A message of the network for this device, for all (0), or for a group in its slots of `model`.
		internal bool Takes(string network, int id, int model) =>
			powered && Network != null && Network == network &&
			(id == 0 || id == DeviceId || groups.TryGetValue(model, out int[] slots) && slots.Contains(id));

		internal void Join(string network, int deviceId)
		{
			Network = network;
			DeviceId = deviceId;
		}

		internal void Forget()
		{
			Network = null;
			DeviceId = 0;
			foreach (int[] slots in groups.Values)
				Array.Clear(slots);
			schedules.Clear();
			periods.Clear();
			received = null;
		}

		internal bool SetGroup(int model, int index, int groupId)
		{
			if (!groups.TryGetValue(model, out int[] slots) || index < 0 || index >= slots.Length)
				return false;
			slots[index] = groupId;
			return true;
		}

		internal int? GetGroup(int model, int index) =>
			groups.TryGetValue(model, out int[] slots) && index >= 0 && index < slots.Length ? slots[index] : (int?)null;

		// Block data: [0][cmd][len][up to 7 bytes], then [seq][up to 9 bytes]. Once the command is whole, the answer
		// (code cmd+1) comes back in the same framing; null: no answer.
		internal byte[][] Receive(byte[] packet)
		{
			if (packet == null || packet.Length == 0)
				return null;
			if (packet[0] == 0 && packet.Length >= 3)
			{
				receivedCommand = packet[1];
				receivedLength = packet[2];
				receivedSeq = 1;
				received = packet.Skip(3).ToList();
			}
			else if (received != null && packet[0] == receivedSeq)
			{
				receivedSeq++;
				received.AddRange(packet.Skip(1));
			}
			else
				return null;
			if (received.Count < receivedLength)
				return null;
			byte[] payload = received.Take(receivedLength).ToArray();
			received = null;
			byte[] answer = Command(receivedCommand, payload);
			if (answer == null)
				return null;
			var frames = new List<byte[]> { new byte[] { 0, (byte)(receivedCommand + 1), (byte)answer.Length }.Concat(answer.Take(7)).ToArray() };
			for (int at = 7; at < answer.Length; at += 9)
				frames.Add(new[] { (byte)frames.Count }.Concat(answer.Skip(at).Take(9)).ToArray());
			return frames.ToArray();
		}

		byte[] Command(int command, byte[] p)
		{
			switch (command)
			{
				case 0x12:  // leave the network
					Forget();
					return null;
				case 0x14:
					return mac;
				case 0x16:
					return Status(SetClock(p));
				case 0x18:
					DateTime now = Clock;
					return new[] { (byte)(now.Year >> 8), (byte)now.Year, (byte)now.Month, (byte)now.Day, (byte)(((int)now.DayOfWeek + 6) % 7), (byte)now.Hour, (byte)now.Minute, (byte)now.Second };
				case 0x1c:
				case 0x1e:
					return Status(Store(schedules, command == 0x1c, p, 10));
				case 0x20:
				case 0x22:
					return Entry(schedules, p, 10);
				case 0x26:
					string name = Encoding.ASCII.GetString(p).TrimEnd('\0');
					if (name.Length > 0)
						Name = name;
					return Status(name.Length > 0);
				case 0x28:
				case 0x2a:
					return Status(Store(periods, command == 0x28, p, 4));
				case 0x2c:
				case 0x2e:
					return Entry(periods, p, 4);
				default:
					return null;
			}
		}

		static byte[] Status(bool ok) => new[] { ok ? (byte)0 : (byte)1 };

		// [year hi][year lo][month][day][day of week][hour][minute][second]
		bool SetClock(byte[] p)
		{
			try
			{
				clock = new DateTime(p[0] << 8 | p[1], p[2], p[3], p[5], p[6], p[7]);
				clockSetAt = DateTime.UtcNow;
				return true;
			}
			catch (Exception e) when (e is ArgumentException || e is IndexOutOfRangeException)
			{
				return false;
			}
		}

		// [position][more][entry]: the first command (0x1c, 0x28) starts the list again; an absent or all-zero
		// entry stores nothing (that is how a list is reset).
		static bool Store(List<byte[]> list, bool first, byte[] p, int size)
		{
			if (first)
				list.Clear();
			byte[] entry = new byte[size];
			Array.Copy(p, Math.Min(2, p.Length), entry, 0, Math.Clamp(p.Length - 2, 0, size));
			if (entry.All(b => b == 0))
				return p.Length > 0;
			if (p[0] > list.Count)
				return false;
			if (p[0] == list.Count)
				list.Add(entry);
			else
				list[p[0]] = entry;
			return true;
		}

		// [position][1 if there is an entry there][entry]
		static byte[] Entry(List<byte[]> list, byte[] p, int size)
		{
			int position = p.Length > 0 ? p[0] : 0;
			byte[] answer = new byte[2 + size];
			answer[0] = (byte)position;
			if (position < list.Count)
			{
				answer[1] = 1;
				list[position].CopyTo(answer, 2);
			}
			return answer;
		}
	}
}
