using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using System.Threading;
using Com.Csr.Mesh;
using Messier16.Forms.Controls;
using SwitchApp.Bluetooth;
using SwitchApp.Bluetooth.Events;
using SwitchApp.Devices;
using SwitchApp.Page.CommandSwitch;
using SwitchApp.Page.General;
using SwitchApp.Service;
using Syncfusion.ListView.XForms;
using Xamarin.Forms;
using Xunit;

namespace SwitchApp.Tests
{
	// Jobs over the simulated mesh: the super-admin reset of a bridge, the clock set on leaving the initialisation,
	// the move to another bridge; and the protocol rules they rest on.
	[Collection("app")]
	public class MeshJobsTests
	{
		[Fact]
		public void TheSuperAdminResetsABridgeThenAssociatesRenamesAndReleasesIt()
		{
			// Three simulated switches; the test resets the first of them.
			AppHost.StartBluetooth(3);
			SimulatedSwitch bridge = SimulatedMesh.Switches[0];
			string lampName = bridge.Name;
			BluetoothService bluetooth = BluetoothService.GetInstance();
			// The bridge had been given another name.
			AppHost.OnMain(() => bluetooth.ChangeDeviceName(bluetooth.GetIlluminations().First(l => l.MacAddress == bridge.Address), "SALON"));
			// The rename must reach the bridge before the reset. Otherwise the name check below
			// could not tell a LAMP_ name restored by the reset from one never changed.
			AppHost.Wait(() => bluetooth.GetDevices().Any(d => d.Name == bridge.Name && d.Name.StartsWith("SALON")));
			try
			{
				Button reset = ResetBridge(bridge.Name);
				// The test takes the reset button coming back enabled as the end of the whole job.
				AppHost.Wait(() => reset.IsEnabled, 300);

				// Reset over GATT, associated again, renamed LAMP_ + the end of its MAC, then released with the others.
				Assert.Equal(lampName, bridge.Name);
				// Every switch has device id 0, the released state, not only the bridge.
				Assert.All(SimulatedMesh.Switches, s => Assert.Equal(0, s.DeviceId));
				Thread.Sleep(6500);  // the release is sent a second time 6 s later
			}
			finally
			{
				// As after a restart of the app: no super-admin flag, the periodic scan on again.
				AppHost.OnMain(() => SessionService.GetInstance().IsSuperAdmin = bluetooth.IsSuperAdmin = false);
				// Back on the selection page, so the next part logs in afresh.
				AppHost.ToSelection();
				AppHost.OnMain(() => BluetoothManager.BluetoothAdapter.StartScan());
			}

			// A bridge that restarts after its reset drops its link while the app waits: it is associated and released all the same.
			AppHost.StartBluetooth(3);
			// Read again after the restart rather than kept from the first half.
			bridge = SimulatedMesh.Switches[0];
			try
			{
				Button reset = ResetBridge(bridge.Name);
				// The link is cut only once the reset is done and the bridge is listed again, so
				// the drop falls in the wait that follows.
				AppHost.Wait(() => bridge.DeviceId == 0 && bluetooth.GetSingleDeviceByName(bridge.Name) != null, 120);  // reset, found again
				// Off for 300 ms, then on: this stands for the bridge restarting and dropping its
				// link.
				bridge.Powered = false;
				Thread.Sleep(300);
				bridge.Powered = true;
				AppHost.Wait(() => reset.IsEnabled, 300);

				Assert.All(SimulatedMesh.Switches, s => Assert.Equal(0, s.DeviceId));
				Thread.Sleep(6500);
			}
			finally
			{
				// Power is restored even when a wait failed, so the later tests of this collection
				// find the bridge up.
				bridge.Powered = true;
				AppHost.OnMain(() => SessionService.GetInstance().IsSuperAdmin = bluetooth.IsSuperAdmin = false);
				AppHost.ToSelection();
				AppHost.OnMain(() => BluetoothManager.BluetoothAdapter.StartScan());
			}
		}

		[Fact]
		public void LeavingTheInitialisationSetsTheSwitchesClocks()
		{
			AppHost.StartBluetooth(3);

			// A clock whose year is 2000 or earlier is taken as not yet set. Once set, it must be
			// within 5 s of the test's own clock.
			Assert.All(SimulatedMesh.Switches, s => Assert.InRange(AppHost.Wait(() => s.Clock.Year > 2000 ? s.Clock : (DateTime?)null).Value,
				DateTime.Now.AddSeconds(-5), DateTime.Now.AddSeconds(5)));
		}

		[Fact]
		public void WhenItsBridgeIsLostTheAppMovesToTheNextAndGoesOnSwitching()
		{
			SimulatedMesh.Build(3, 2);
			AppHost.ToSelection();
			AppHost.Choose(1);
			AppHost.Scan("12345678-A4;admin");
			OnOffPage onOff = AppHost.WaitPage<OnOffPage>(180);
			SimulatedSwitch lost = SimulatedMesh.Switches[0];
			using (var transcript = new Transcript())
			{
				try
				{
					// The app's bridge goes down while the app runs.
					lost.Powered = false;
					// The reconnection comes after the loss. Waiting for it first means the loss
					// line is already there to be checked.
					AppHost.Wait(() => transcript.Shows("[success] Connexion au bluetooth complete"));
					Assert.True(transcript.Shows("[loading] Connexion au bluetooth perdu"));

					var foreground = onOff.FindByName<StackLayout>("slForeground");
					// Tapping the foreground switches the group off. It can only reach the
					// remaining switches (Skip(1)) through the new bridge.
					AppHost.OnMain(() => foreground.GestureRecognizers.OfType<TapGestureRecognizer>().First().SendTapped(foreground));
					Assert.True(AppHost.Wait(() => SimulatedMesh.Switches.Skip(1).All(s => !s.IsOn)));
				}
				finally
				{
					lost.Powered = true;
				}
			}
		}

		// The schedule sent again when a lamp did not answer is 20 bytes long: three packets, which the lamp puts together.
		[Fact]
		public void AScheduleResentInThreePacketsReachesTheLampWhole()
		{
			AppHost.Bluetooth(3);
			BluetoothService bluetooth = BluetoothService.GetInstance();
			SimulatedSwitch lamp = SimulatedMesh.Switches[2];
			var read = new List<byte[]>();
			// Each read answer is kept as bytes, to compare with what was written.
			EventHandler<DateTimingGroupEventArgs> found = (sender, e) => read.Add(e.DateTiming.GetByteDateTimingGroup());
			bluetooth.DateTimingGroupFoundEvent += found;
			try
			{
				// Off before the send, so the first send is lost and only the resend can reach the
				// lamp.
				lamp.Powered = false;
				AppHost.OnMain(() => bluetooth.SetDeviceWorkTimeSchedulerMode(new GroupDevice(lamp.DeviceId, ""), new TimeSpan(8, 0, 0), new TimeSpan(12, 30, 0)));
				Thread.Sleep(1000);
				lamp.Powered = true;
				Thread.Sleep(6500);  // sent again 6 s after the first send

				AppHost.OnMain(() => bluetooth.GetWorkTime(new GroupDevice(lamp.DeviceId, "")));
				// Only the first 10 bytes are compared. 0 is the index, 127 (0x7f) is every day of
				// the week, then 8:00 to 12:30, and the second range is empty.
				Assert.Equal(new byte[] { 0, 127, 8, 0, 12, 30, 0, 0, 0, 0 }, AppHost.Wait(() => read.FirstOrDefault()).Take(10));
			}
			finally
			{
				bluetooth.DateTimingGroupFoundEvent -= found;
				lamp.Powered = true;
			}
		}

		// Every lamp of a group answers each step of a command sent to the group: the late answers must not crash the app.
		[Fact]
		public void TwoPeriodsWrittenToAllLampsReachThemWithoutCrashingTheApp()
		{
			AppHost.Bluetooth(3);
			BluetoothService bluetooth = BluetoothService.GetInstance();
			var all = new GroupDevice(10, "");
			var read = new List<DatePeriodGroup>();
			EventHandler<DatePeriodGroupEventArgs> found = (sender, e) => read.Add(e.DatePeriod);
			using (var transcript = new Transcript())
			{
				AppHost.OnMain(() => bluetooth.SetDeviceWorkPeriod(all, new List<DatePeriodGroup>
				{
					new DatePeriodGroup { StartDay = 1, StartMonth = 3, EndDay = 30, EndMonth = 6 },
					new DatePeriodGroup { StartDay = 1, StartMonth = 9, EndDay = 31, EndMonth = 10 },
				}));
				Thread.Sleep(5000);  // the second period goes 3 s after the first is answered
				// Subscribed only after the write, so the answers to the write's own steps are not
				// counted as reads.
				bluetooth.DatePeriodGroupFoundEvent += found;
				try
				{
					AppHost.OnMain(() => bluetooth.GetWorkPeriod(all));
					AppHost.Wait(() => read.Count == 2);
				}
				finally
				{
					bluetooth.DatePeriodGroupFoundEvent -= found;
				}

				Assert.Equal(new[] { "1/3-30/6", "1/9-31/10" }, read.Select(p => p.StartDay + "/" + p.StartMonth + "-" + p.EndDay + "/" + p.EndMonth));
				// The console line of a crash; none may appear since the transcript opened.
				Assert.False(transcript.Shows("FATAL EXCEPTION"));
			}
		}

		// Writes and resets that the lamp missed are sent again 6 s later: a period write up to five times, whatever the writes
		// before it lost; a period or schedule reset whole, not the last data written.
		[Fact]
		public void PeriodsAndResetsThatALampMissedReachItWhenSentAgain()
		{
			AppHost.Bluetooth(3);
			// No read left running: its next step goes 3 s after an answer.
			AppHost.Wait(() => DateTime.UtcNow - SimulatedMesh.LastRequest > TimeSpan.FromSeconds(4), 90, "a quiet network");
			BluetoothService bluetooth = BluetoothService.GetInstance();
			SimulatedSwitch lamp = SimulatedMesh.Switches[2];
			var group = new GroupDevice(lamp.DeviceId, "");
			try
			{
				lamp.Powered = false;
				AppHost.OnMain(() => bluetooth.SetDeviceWorkPeriod(group, new List<DatePeriodGroup> { new DatePeriodGroup { StartDay = 1, StartMonth = 3, EndDay = 31, EndMonth = 10 } }));
				// Covers the first send and its five resends 6 s apart (30 s), plus a margin. The
				// first write has used up all its tries before the second write.
				Thread.Sleep(38000);  // five resends, 6 s apart, all lost
				AppHost.OnMain(() => bluetooth.SetDeviceWorkPeriod(group, new List<DatePeriodGroup> { new DatePeriodGroup { StartDay = 2, StartMonth = 5, EndDay = 15, EndMonth = 8 } }));
				Thread.Sleep(1000);
				lamp.Powered = true;
				// A period is month then day for each end: 2 May to 15 August gives 5, 2, 8, 15.
				AppHost.Wait(() => lamp.Periods.Count == 1 && lamp.Periods[0].SequenceEqual(new byte[] { 5, 2, 8, 15 }), 15, "the period");
				// A schedule written afterwards shows the lamp answers again. Its third byte is
				// the start hour, 7.
				AppHost.OnMain(() => bluetooth.SetDeviceWorkTimeSchedulerMode(group, new TimeSpan(7, 0, 0), new TimeSpan(9, 0, 0)));
				AppHost.Wait(() => lamp.Schedules.Count == 1 && lamp.Schedules[0][2] == 7);

				lamp.Powered = false;
				// A null list of periods is a reset.
				AppHost.OnMain(() => bluetooth.SetDeviceWorkPeriod(group, null));
				Thread.Sleep(1500);
				lamp.Powered = true;
				// Only the reset resent whole empties the list; resending the period written last
				// would leave one.
				AppHost.Wait(() => lamp.Periods.Count == 0, 15, "the period reset");

				lamp.Powered = false;
				AppHost.OnMain(() => bluetooth.ResetDeviceWorkTime(group));
				Thread.Sleep(1500);
				lamp.Powered = true;
				AppHost.Wait(() => lamp.Schedules.Count == 0, 15, "the schedule reset");
			}
			finally
			{
				lamp.Powered = true;
			}
		}

		// The super-admin ticks the bridge of that name and resets it.
		static Button ResetBridge(string name)
		{
			AppHost.ToSelection();
			AppHost.Choose(1);
			AppHost.Scan("12345678-A4;superadmin");
			SuperAdminPage page = AppHost.WaitPage<SuperAdminPage>();
			var list = page.FindByName<SfListView>("lvDevice");
			// ItemsSource stays null until the devices are listed, so the wait also covers
			// loading.
			SingleDeviceItem row = AppHost.Wait(() => list.ItemsSource?.Cast<SingleDeviceItem>().FirstOrDefault(i => i.Device.Name == name));
			AppHost.OnMain(() => list.SendTapped(row));
			list.RowOf(row).FindByName<Checkbox>("cbDevice").Checked = true;
			Button reset = page.FindByName<Button>("btnReset");
			reset.SendClicked();
			// Returned so the caller can wait for the button to be enabled again.
			return reset;
		}

		// What the console shows while the transcript is open.
		sealed class Transcript : IDisposable
		{
			/// <summary>
			/// The console length when the transcript opens; only later lines count.
			/// </summary>
			readonly int from = AppHost.Lines.Count;

			/// <summary>
			/// Contains, not StartsWith: a line matches wherever the text sits in it.
			/// </summary>
			public bool Shows(string line) => AppHost.Lines.Skip(from).Any(l => l.Contains(line));

			public void Dispose() { }
		}
	}
}
