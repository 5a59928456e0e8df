/*
 * Tests the id, lamp, group and schedule rules of BluetoothService and Utils. The first class
 * works on private instances from Fresh, so its lists start empty and no other test sees them. The
 * second class joins the shared "app" collection because its rules read the app's singleton or
 * reach the simulated switches. It restores whatever it changes, either in finally blocks or by
 * writing empty work times.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using SwitchApp.Bluetooth;
using SwitchApp.Bluetooth.Events;
using SwitchApp.Devices;
using SwitchApp.Tools;
using Xunit;

namespace SwitchApp.Tests
{
	// BluetoothService's bookkeeping on an instance of its own (its private constructor): the app's singleton is not touched.
	public class BluetoothRulesTests
	{
		/// <summary>
		/// The true argument lets Activator use a non-public constructor, and each call builds a
		/// separate instance with its own id, lamp and group lists.
		/// </summary>
		internal static BluetoothService Fresh()
		{
			return (BluetoothService)Activator.CreateInstance(typeof(BluetoothService), true);
		}

		[Fact]
		public void GroupIdsAreTakenFromOneToNineAndAFreedIdComesBackFirst()
		{
			BluetoothService bluetooth = Fresh();
			bluetooth.IsInitializationComplete = true;
			// The asserts below show that the free group ids run from 1 to 9 and are handed out
			// lowest first.
			bluetooth.PopulateGroupIndexList();

			GroupDevice first = bluetooth.CreateGroupDevice();
			Assert.Equal(1, first.DeviceId);
			Assert.Equal("Groupe n°1", first.Name);
			// Asking for id 3 explicitly takes it from the free list, so the next two automatic
			// ids are 2 and then 4.
			bluetooth.CreateGroupDevice(3);  // a lamp says it is in group 3
			Assert.Equal(2, bluetooth.CreateGroupDevice().DeviceId);
			Assert.Equal(4, bluetooth.CreateGroupDevice().DeviceId);

			// Removing group 1 returns its id to the free list, where it is again the lowest.
			bluetooth.RemoveGroup(first);
			Assert.Equal(1, bluetooth.CreateGroupDevice().DeviceId);
			// CreateGroupDevice gives null once no id is left, so after this loop the groups hold
			// exactly 1 to 9 and GetGroupIndex reports -1.
			while (bluetooth.CreateGroupDevice() != null)
			{
			}
			Assert.Equal(Enumerable.Range(1, 9), bluetooth.GetGroups().Select(g => g.DeviceId).OrderBy(id => id));
			Assert.Equal(-1, bluetooth.GetGroupIndex());
		}

		[Fact]
		public void TheNextDeviceIdIsTheLowestFreeIdAbove32768()
		{
			BluetoothService bluetooth = Fresh();
			bluetooth.PopulateDeviceIndexList();
			// A second call gives the same id, so GetDeviceIndex reads the lowest free id without
			// taking it.
			Assert.Equal(32769, bluetooth.GetDeviceIndex());
			Assert.Equal(32769, bluetooth.GetDeviceIndex());
			Assert.Equal(34267, bluetooth.GetDeviceIndexList().Last());

			// Associated: the id is taken; dissociated: it is free again.
			bluetooth.RemoveIdFromDeviceIndexList(32769);
			Assert.Equal(32770, bluetooth.GetDeviceIndex());
			var lamp = new SingleDevice(32769, "LAMP_00AB");
			// Adding the lamp takes 32769 again, and RemoveDeviceDone both frees the id and sets
			// the lamp's DeviceId to -1.
			bluetooth.AddSingleDeviceById(lamp);
			bluetooth.RemoveDeviceDone(32769);
			Assert.Equal(32769, bluetooth.GetDeviceIndex());
			Assert.Equal(-1, lamp.DeviceId);
		}

		[Fact]
		public void ALampSeenAgainByItsUuidHashOrItsNameIsNotAddedTwice()
		{
			BluetoothService bluetooth = Fresh();
			// The trailing NUL characters are not kept in the stored name.
			bluetooth.AddSingleDeviceIfNotExisting(new SingleDevice(1111, -1, "LAMP_00AB\0\0", "", false));
			SingleDevice lamp = bluetooth.GetIlluminations().Single();
			Assert.Equal("LAMP_00AB", lamp.Name);

			// The same uuid hash with a new name renames the existing lamp, and a different hash
			// with that name matches it by name, so the list still holds one lamp with hash 1111.
			bluetooth.AddSingleDeviceIfNotExisting(new SingleDevice(1111, -1, "LAMP_Salon", "", false));
			bluetooth.AddSingleDeviceIfNotExisting(new SingleDevice(2222, -1, "LAMP_Salon", "", false));

			Assert.Same(lamp, bluetooth.GetIlluminations().Single());
			Assert.Equal("LAMP_Salon", lamp.Name);
			Assert.Equal(1111, lamp.UuidHash);
		}

		[Fact]
		public void ALampJoinsAGroupOnceAndTheAllLampsGroupIsNotRecorded()
		{
			BluetoothService bluetooth = Fresh();
			var lamp = new SingleDevice(32769, "LAMP_00AB") { PowerState = Device.PowerMode.On };
			bluetooth.AddSingleDeviceById(lamp);

			// Id 10 is accepted but neither added to the lamp's groups nor created as a group.
			Assert.True(bluetooth.ValidateAddDeviceToGroup(32769, 10, 0));
			Assert.Empty(lamp.Groups);
			Assert.Empty(bluetooth.GetGroups());

			Assert.True(bluetooth.ValidateAddDeviceToGroup(32769, 3, 0));
			// Adding the same lamp to group 3 a second time still succeeds and leaves one lamp in
			// the group.
			Assert.True(bluetooth.ValidateAddDeviceToGroup(32769, 3, 0));
			GroupDevice group = bluetooth.GetSelectedGroupDevice(3);
			Assert.Equal("Groupe n°3", group.Name);
			Assert.Same(lamp, group.SingleDevices().Single());
			Assert.Equal(3, lamp.Groups[0]);
			// The group reports powered because its one lamp was created with PowerState On.
			Assert.True(group.GetPowered());

			// 32770 was never added to this instance, so the request is refused.
			Assert.False(bluetooth.ValidateAddDeviceToGroup(32770, 4, 0));
		}

		[Fact]
		public void TimesOfAScheduleBecomeTwoPeriodsAndNoTimesNoSchedule()
		{
			// A slider range that starts the evening before (negative value) ends at midnight and starts again at midnight.
			Assert.Equal(new[] { new TimeSpan(22, 30, 0), TimeSpan.Zero, TimeSpan.Zero, new TimeSpan(6, 0, 0) },
				Utils.IntervalDefinition(-1.5, 6, "22:30", "6:00"));
			// Here both values are negative, so the whole range falls before midnight: 22:00 to
			// 23:30 becomes the first period and the second stays zero.
			Assert.Equal(new[] { new TimeSpan(22, 0, 0), new TimeSpan(23, 30, 0), TimeSpan.Zero, TimeSpan.Zero },
				Utils.IntervalDefinition(-2, -0.5, "22:00", "23:30"));

			// With empty first times the first period is zero and only the second pair is kept;
			// with every time empty there is no schedule at all.
			Assert.Equal(new[] { TimeSpan.Zero, TimeSpan.Zero, new TimeSpan(14, 0, 0), new TimeSpan(18, 30, 0) },
				Utils.IntervalDefinition("", "", "14:00", "18:30"));
			Assert.Null(Utils.IntervalDefinition("", "", "", ""));
		}

		[Fact]
		public void ReceivedSchedulesAreKeptByTheirTransform()
		{
			// The first array goes to the week list and the second to the special-days list.
			var daily = new DateTimingGroup(new byte[] { 0, 1, 0, 0x7f, 8, 0, 12, 30, 0, 0, 0, 0 });
			var special = new DateTimingGroup(new byte[] { 1, 0, 12, 24, 7, 5, 9, 0, 0, 0, 0, 0 });
			var schedules = Utils.TransformToSchedule(new List<DateTimingGroupEventArgs> { new DateTimingGroupEventArgs(daily), new DateTimingGroupEventArgs(special) });

			// The expected bytes equal the input from its third byte on, so the first two input
			// bytes are not part of the first ten bytes of the stored group.
			Assert.Equal(new byte[] { 0, 0x7f, 8, 0, 12, 30, 0, 0, 0, 0 }, schedules.WeekDateTimingGroups.Single().GetByteDateTimingGroup()[..10]);
			Assert.Equal(new byte[] { 12, 24, 7, 5, 9, 0, 0, 0, 0, 0 }, schedules.SpecialDaysDateTimingGroups.Single().GetByteDateTimingGroup()[..10]);
		}
	}

	// The rules that read the app's own flags or reach the switches run with the app.
	[Collection("app")]
	public class BluetoothRulesAppTests
	{
		[Fact]
		public void OnlyLampNamesAreAddedUnlessSuperAdmin()
		{
			// On its own, this fresh instance refuses a name such as BRIDGE1.
			BluetoothService bluetooth = BluetoothRulesTests.Fresh();
			bluetooth.AddSingleDeviceIfNotExisting(new SingleDevice(1111, -1, "BRIDGE1", "", false));
			Assert.Empty(bluetooth.GetIlluminations());

			AppHost.OnMain(() =>
			{
				// The flag is set on the singleton, not on the fresh instance, yet the fresh
				// instance now accepts the name; finally turns the flag off again for the other
				// tests in the collection.
				BluetoothService.GetInstance().IsSuperAdmin = true;
				try
				{
					bluetooth.AddSingleDeviceIfNotExisting(new SingleDevice(1111, -1, "BRIDGE1", "", false));
				}
				finally
				{
					BluetoothService.GetInstance().IsSuperAdmin = false;
				}
			});
			Assert.Equal("BRIDGE1", bluetooth.GetIlluminations().Single().Name);
		}

		[Fact]
		public void ARenameIsRefusedBeforeInitialisationForABlaNameAndForANonLampId()
		{
			BluetoothService bluetooth = BluetoothRulesTests.Fresh();
			var lamp = new SingleDevice(0, 34000, "LAMP_00AB", "00:02:5B:00:00:AB", true);
			// The rename is refused while IsInitializationComplete is false; after that, a "BLA_"
			// name and id 32768 are each refused.
			Assert.False(bluetooth.ChangeDeviceName(lamp, "Salon"));

			bluetooth.IsInitializationComplete = true;
			Assert.False(bluetooth.ChangeDeviceName(lamp, "BLA_Salon"));
			lamp.DeviceId = 32768;
			Assert.False(bluetooth.ChangeDeviceName(lamp, "Salon"));
		}

		[Fact]
		public void WorkTimesReachTheSwitchesWeekEntriesFirstThenSpecialDays()
		{
			// One lamp, in no group: the "all lamps" group reaches it alone (with several, MainActivity takes a second
			// lamp's answer to the last-but-one entry as the end and reports the write done before the last entry).
			AppHost.Bluetooth(1);
			BluetoothService bluetooth = BluetoothService.GetInstance();
			// If the lamp is already in a group, a new one-lamp network is built so that the lamp
			// is in none.
			if (bluetooth.GetIlluminations().Single(l => l.IsAssociated).Groups.Count > 0)
				AppHost.StartBluetooth(1);
			var all = new GroupDevice(10, "");
			// Times turns these eight numbers into 7:05, 9:00, 17:00 and 23:30.
			var special = new Dictionary<DateTime, TimeSpan[]> { [new DateTime(2031, 12, 24)] = Times(7, 5, 9, 0, 17, 0, 23, 30) };
			var week = new Dictionary<int, TimeSpan[]> { [31] = Times(8, 0, 12, 0, 14, 0, 18, 30) };
			try
			{
				Assert.True(Write(bluetooth, () => bluetooth.SetDeviceWorkTimeAllModes(all, special, week)));

				var found = new List<DateTimingGroup>();
				bool read = false;
				EventHandler<DateTimingGroupEventArgs> onFound = (s, e) => found.Add(e.DateTiming);
				EventHandler<GetDeviceWorkTimeFinishedEventArgs> onRead = (s, e) => read = true;
				// The handlers are attached before the read starts and removed afterwards, so they
				// collect only this read.
				bluetooth.DateTimingGroupFoundEvent += onFound;
				bluetooth.GetDeviceWorkTimeOk += onRead;
				AppHost.OnMain(() => bluetooth.GetWorkTime(all));
				AppHost.Wait(() => read, 60, "the work times read back");
				bluetooth.DateTimingGroupFoundEvent -= onFound;
				bluetooth.GetDeviceWorkTimeOk -= onRead;

				// Read-back order shows the week entry (id 0, month 0, date 31) before the special
				// day (12/24).
				Assert.Equal(new[] { 0, 1 }, found.Select(d => d.getDate_timing_id()));
				Assert.Equal(new[] { "0/31 8:0-12:0 14:0-18:30", "12/24 7:5-9:0 17:0-23:30" }, found.Select(d =>
					d.getDate_calendar_month() + "/" + d.getDate_calendar_date() + " " + d.getDate_timing_one_start() + "-" + d.getDate_timing_one_end()
					+ " " + d.getDate_timing_two_start() + "-" + d.getDate_timing_two_end()));
			}
			finally
			{
				// No lists: the switches' work times are reset.
				Write(bluetooth, () => bluetooth.SetDeviceWorkTimeAllModes(all, new Dictionary<DateTime, TimeSpan[]>(), new Dictionary<int, TimeSpan[]>()));
				Thread.Sleep(1500);  // the reset's second packet goes a second after the first
			}
		}

		/// <summary>
		/// Takes hour and minute pairs, so it needs at least eight numbers: 8, 0, 12, 0 gives 8:00
		/// and then 12:00.
		/// </summary>
		static TimeSpan[] Times(params int[] hm)
		{
			return Enumerable.Range(0, 4).Select(i => new TimeSpan(hm[2 * i], hm[2 * i + 1], 0)).ToArray();
		}

		// Sends work times as a page does (on the main thread) and waits until the switches have them.
		static bool Write(BluetoothService bluetooth, Func<bool> send)
		{
			// Stays null until SetDeviceWorkTimeOk fires, so Wait stops polling only once the
			// event has come, whether IsOk is true or false.
			bool? ok = null;
			EventHandler<SetDeviceWorkTimeFinishedEventArgs> onDone = (s, e) => ok = e.IsOk;
			bluetooth.SetDeviceWorkTimeOk += onDone;
			// The send runs on the main thread, as a page does, and must itself return true.
			AppHost.OnMain(() => Assert.True(send()));
			AppHost.Wait(() => ok, 60, "the work times written");
			bluetooth.SetDeviceWorkTimeOk -= onDone;
			return ok.Value;
		}
	}
}
