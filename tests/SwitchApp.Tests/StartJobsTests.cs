/*
 * Drives the app's start-up paths through the shared AppHost: choosing entries on the selection
 * list, writing or corrupting the saved profile file, and scanning QR codes. After each step it
 * checks the page shown, the SessionService and BluetoothService singletons, and the menu entries.
 * The xUnit collection "app" keeps these tests from running in parallel with the others on the one
 * app instance, and several tests put the profile back at the end so later tests find an admin
 * setup. Dispose checks the console lines written since the test began for a FATAL line. The
 * Connect, WaitLine, MenuTargets and Help helpers wrap steps that repeat.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Com.Csr.Mesh;
using Newtonsoft.Json.Linq;
using Rg.Plugins.Popup.Services;
using SwitchApp.Bluetooth;
using SwitchApp.Class;
using SwitchApp.Localization;
using SwitchApp.Page.CommandSwitch;
using SwitchApp.Page.General;
using SwitchApp.Page.ManageIllumination;
using SwitchApp.Page.Menu;
using SwitchApp.Service;
using Syncfusion.ListView.XForms;
using Xamarin.Forms;
using Xunit;

namespace SwitchApp.Tests
{
	// The start of the app: splash, selection, QR code, initialisation, the main page's menu, help and first-launch notice.
	[Collection("app")]
	public class StartJobsTests : IDisposable
	{
		/// <summary>
		/// The role follows the ';'; tests scan this code last to leave the app with an admin
		/// profile.
		/// </summary>
		const string AdminCode = "12345678-A4;admin";
		/// <summary>
		/// The saved profile that selection entry 0 reads.
		/// </summary>
		static readonly string ProfileFile = Path.Combine(AppHost.Storage, "profile.json");
		/// <summary>
		/// xUnit builds a new instance for each test, so this marks the console's length when that
		/// test starts, and Dispose looks only at lines after it.
		/// </summary>
		readonly int start = AppHost.Lines.Count;

		// No test crashes the main looper (a phone would close the app).
		public void Dispose() => Assert.DoesNotContain(AppHost.Lines.Skip(start), l => l.StartsWith("FATAL"));

		[Fact]
		public void TheAppStartsWithTheSplashThenTheSelection()
		{
			// These are the first two page lines in the whole log, not since start, so the check
			// holds whatever order the tests run in.
			IEnumerable<string> pages = AppHost.Lines.Where(l => l.StartsWith("[page] ")).Take(2);

			Assert.Equal(new[] { "[page] " + typeof(SplashPage).FullName, "[page] " + typeof(SelectionPage).FullName }, pages);
			Assert.Equal(3, ((SfListView)AppHost.ToSelection().Content).ItemsSource.Cast<object>().Count());
		}

		[Fact]
		public void TheSavedProfileLeadsToInitialisationWithItsNetworkAndRole()
		{
			AppHost.Bluetooth();
			foreach (bool admin in new[] { false, true })  // the admin profile last: the app is left as it was
			{
				// The JSON is built by hand, for example {"IsAdmin":false,"Network":"12345678S"};
				// ToLower turns "False" into the JSON literal false.
				File.WriteAllText(ProfileFile, "{\"IsAdmin\":" + admin.ToString().ToLower() + ",\"Network\":\"12345678S\"}");
				AppHost.Settle();
				AppHost.ToSelection();
				AppHost.OnMain(() => SessionService.GetInstance().ScanInitMode = true);  // as at the app's start
				AppHost.Choose(0);
				AppHost.WaitPage<InitialisationPage>();

				Assert.Equal("12345678S", SessionService.GetInstance().Network);
				Assert.Equal(admin, SessionService.GetInstance().IsAdmin);
				OnOffPage onOff = AppHost.Initialised();
				Assert.Equal(3, onOff.FindByName<SfListView>("lvIlluminations").ItemsSource.Cast<object>().Count());
				// The menu has 6 targets for an admin and 2 for a user.
				Assert.Equal(admin ? 6 : 2, MenuTargets().Count);
			}
		}

		[Fact]
		public void WithoutAUsableProfileAndForAnotherAccessPointTheSelectionLeadsToTheQrCode()
		{
			// Kept so the profile can be restored at the end; null means there was no file.
			string saved = File.Exists(ProfileFile) ? File.ReadAllText(ProfileFile) : null;
			// A file that parses to a null profile: the app deletes it, as the next assertion
			// checks.
			File.WriteAllText(ProfileFile, "null");
			AppHost.ToSelection();
			AppHost.Choose(0);
			AppHost.WaitPage<ScanQrCodePage>();
			Assert.False(File.Exists(ProfileFile));

			File.WriteAllText(ProfileFile, "{\"IsAdmin\":tr");  // cut short
			AppHost.ToSelection();
			AppHost.Choose(0);
			AppHost.WaitPage<ScanQrCodePage>();
			Assert.False(File.Exists(ProfileFile));

			// The file is now gone, so a missing profile also leads to the QR page.
			AppHost.ToSelection();
			AppHost.Choose(0);
			AppHost.WaitPage<ScanQrCodePage>();

			AppHost.ToSelection();
			// Entry 1 leads to the QR page whatever the profile.
			AppHost.Choose(1);
			AppHost.WaitPage<ScanQrCodePage>();
			if (saved != null)
				File.WriteAllText(ProfileFile, saved);  // the app is left as it was
		}

		[Fact]
		public void TheDemoOpensTheMainPageWithItsGroups()
		{
			OnOffPage onOff = AppHost.StartDemo();

			// Wait retries until the lambda gives a non-null list; the ?. keeps it null while
			// ItemsSource is unset.
			List<OnOffGroupItem> rows = AppHost.Wait(() => onOff.FindByName<SfListView>("lvGroupes").ItemsSource?.Cast<OnOffGroupItem>().ToList());
			Assert.Equal(SessionService.SessionType.Demo, SessionService.GetInstance().Type);
			Assert.All(SessionService.GetInstance().GetGroups(), group => Assert.Contains(rows, row => row.UnderlyingDevice == group));
		}

		[Fact]
		public void BadQrCodesShowTheErrorAndStay()
		{
			AppHost.ToSelection();
			AppHost.Choose(1);
			ScanQrCodePage page = AppHost.WaitPage<ScanQrCodePage>();

			// too short; wrong checksum; wrong checksum before a role mark
			foreach (string code in new[] { "12345678", "12345678-A5", "12345678-B4;admin" })
			{
				// Errors logged before this point are skipped, so an identical line from an
				// earlier code can't satisfy the wait.
				int before = AppHost.Lines.Count;
				AppHost.Scan(code);
				WaitLine("[error] " + LocalizedStrings.QrCodePage_BadCode, before);
				// The same page instance stays shown; no navigation happened.
				Assert.Same(page, AppHost.Shown);
			}
		}

		[Fact]
		public void AQrCodeWithoutRoleSavesAUserProfileAndInitialises()
		{
			AppHost.Bluetooth();
			Connect("12345678-A4");

			JObject profile = JObject.Parse(File.ReadAllText(ProfileFile));
			// The code "12345678-A4" is saved with the Network "12345678S".
			Assert.Equal("12345678S", (string)profile["Network"]);
			Assert.False((bool)profile["IsAdmin"]);
			Assert.False(SessionService.GetInstance().IsAdmin);

			Connect(AdminCode);  // the app is left as it was
		}

		[Fact]
		public void ASuperAdminQrCodeOpensTheSuperAdminPageOnlyOnce()
		{
			// With no file, the next assertion shows the super-admin code writes no profile.
			File.Delete(ProfileFile);
			AppHost.ToSelection();
			AppHost.Choose(1);
			AppHost.Scan("12345678-A4;superadmin");
			AppHost.WaitPage<SuperAdminPage>();

			Assert.False(File.Exists(ProfileFile));
			Assert.True(SessionService.GetInstance().IsSuperAdmin && BluetoothService.GetInstance().IsSuperAdmin);
			// The connection comes after the page; this waits longer, with 60 as Wait's limit.
			AppHost.Wait(() => BluetoothService.GetInstance().IsDeviceConnected(), 60);

			// The next code is read for itself: its role only.
			Connect(AdminCode);
			Assert.False(SessionService.GetInstance().IsSuperAdmin || BluetoothService.GetInstance().IsSuperAdmin);
		}

		[Fact]
		public void AnAdminQrCodeInitialisesTheNetworkAndAssociatesTheLamps()
		{
			SimulatedMesh.Build(3, 1);
			InitialisationPage init = Connect(AdminCode);

			// Every simulated switch has been given a non-zero device id.
			Assert.All(SimulatedMesh.Switches, s => Assert.NotEqual(0, s.DeviceId));
			// The initialisation page shows the same three lamps as total and as associated.
			Assert.Equal(3, BluetoothService.GetInstance().GetIlluminations().Count(l => l.IsAssociated));
			Assert.Equal("3", init.FindByName<Label>("lblTotalValue").Text);
			Assert.Equal("3", init.FindByName<Label>("lblAssociated").Text);
			Assert.True((bool)JObject.Parse(File.ReadAllText(ProfileFile))["IsAdmin"]);
			Assert.Equal(6, MenuTargets().Count);
		}

		[Fact]
		public void EachMenuItemOpensItsPage()
		{
			AppHost.Bluetooth();
			// InitialisationPage and LogicService are skipped; each other target must end with a
			// shown page of exactly that type.
			foreach (Type target in MenuTargets().Where(t => t != typeof(InitialisationPage) && t != typeof(LogicService)))
			{
				AppHost.Menu(target);
				AppHost.Wait(() => AppHost.Shown.GetType() == target);
			}

		}

		[Fact]
		public void TheInfoButtonShowsTheHelpOfTheShownScreen()
		{
			AppHost.StartDemo();
			// The image name carries the screen's number and the language code.
			Assert.Equal("help_01_en.png", Help());  // the phone here has no language: English

			AppHost.Menu(typeof(ListIlluminationsPage));
			AppHost.WaitPage<ListIlluminationsPage>();
			Assert.Equal("help_03_en.png", Help());
		}

		[Fact]
		public void TheFirstVisitOfTheMainPageShowsTheNoticeOnce()
		{
			// The launch.xml marker; deleting it makes the next visit through entry 2 a first
			// visit.
			string launch = Path.Combine(AppHost.Storage, "launch.xml");
			File.Delete(launch);
			AppHost.ToSelection();
			AppHost.Choose(2);
			FirstLaunchPage notice = AppHost.WaitPage<FirstLaunchPage>();
			// The marker is written as soon as the notice shows, before it is validated.
			Assert.True(File.Exists(launch));

			notice.FindByName<Button>("btnValidate").SendClicked();
			AppHost.WaitPage<OnOffPage>();
			AppHost.StartDemo();
			// A second start shows no notice, so the popup stack stays empty.
			Assert.Empty(PopupNavigation.PopupStack);
		}

		// The user scans a code on the QR page of the selection: initialisation, then the main page.
		static InitialisationPage Connect(string code)
		{
			// Entry 1 opens the QR page, whose scan leads to initialisation and then to the main
			// page.
			AppHost.ToSelection();
			AppHost.Choose(1);
			AppHost.Scan(code);
			InitialisationPage init = AppHost.WaitPage<InitialisationPage>();
			// A longer limit than the default, since initialisation runs before the main page
			// appears.
			AppHost.WaitPage<OnOffPage>(180);
			return init;
		}

		// A console line (dialog, toast) written after the first `before` lines.
		static void WaitLine(string line, int before) => AppHost.Wait(() => AppHost.Lines.Skip(before).Contains(line));

		/// <summary>
		/// The menu's target types, read on the main thread.
		/// </summary>
		static List<Type> MenuTargets()
		{
			List<Type> targets = null;
			AppHost.OnMain(() => targets = AppHost.MenuPage.LvMasterPageItems.ItemsSource.Cast<MasterPageItem>().Select(i => i.TargetType).ToList());
			// This holds the list only if OnMain has run the action before it returns.
			return targets;
		}

		// The user taps the info button: the help image of the shown screen, then back (the button is back too).
		static string Help()
		{
			var main = (MasterDetailPage)Application.Current.MainPage;
			Xamarin.Forms.Page screen = AppHost.Shown;
			// Toolbar item 1 is the info button; while help is shown, only one item remains.
			main.ToolbarItems[1].SendClicked();
			InformationPage info = AppHost.WaitPage<InformationPage>();
			Assert.Single(main.ToolbarItems);
			string image = info.FindByName<Image>("imgHelp").Source.ToString();

			// Going back restores the screen and both toolbar items.
			AppHost.OnMain(() => NavigationService.GetInstance().NavigateBack());
			AppHost.Wait(() => AppHost.Shown == screen);
			Assert.Equal(2, main.ToolbarItems.Count);
			return image;
		}
	}
}
