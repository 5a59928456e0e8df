using System;
using System.Collections.Concurrent;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Text;
using System.Threading;
using Android.App;
using Com.Csr.Mesh;
using Rg.Plugins.Popup.Services;
using SwitchApp.Bluetooth;
using SwitchApp.Droid;
using SwitchApp.Page.CommandSwitch;
using SwitchApp.Class;
using SwitchApp.Page.General;
using SwitchApp.Page.Menu;
using SwitchApp.Service;
using Syncfusion.ListView.XForms;
using Xamarin.Forms;
using Xunit;
using ZXing;
using ZXing.Common;
using ZXing.Net.Mobile.Forms;

namespace SwitchApp.Tests
{
	// The tests that run the app share it: one app per test process, started as the launcher starts it.
	[CollectionDefinition("app")]
	public class AppCollection : ICollectionFixture<AppHost>
	{
	}

	public class AppHost
	{
		/// <summary>
		/// One folder per test process, so two test runs at once never share the app's files.
		/// </summary>
		public static readonly string Storage = Path.Combine(Path.GetTempPath(), "switchapp-tests-" + Environment.ProcessId);

		public AppHost()
		{
			// The folder, the notice file and the variable are all in place before the launch,
			// because the app is launched only once per process.
			Directory.CreateDirectory(Storage);
			// The first-launch notice was seen before (its own test asks for it again).
			File.WriteAllText(Path.Combine(Storage, "launch.xml"), "");
			Environment.SetEnvironmentVariable("SWITCHAPP_STORAGE", Storage);
			// Wrapped before the launch, so the lines written while the app starts are kept in
			// Lines too.
			Console.SetOut(new ConsoleLog(Console.Out));
			ActivityThread.Launch<MainActivity>();
			WaitPage<SelectionPage>();
		}

		// Back to the selection page, as the app's own navigation does it (popups left open are closed).
		public static SelectionPage ToSelection()
		{
			OnMain(() =>
			{
				// Popups go first; otherwise Shown would report the top popup and the wait below
				// would not end.
				while (PopupNavigation.PopupStack.Count > 0)
					PopupNavigation.PopAsync(false);
				NavigationService.GetInstance().NavigateTo(NavigationService.NavigablePage.Selection);
			});
			return WaitPage<SelectionPage>();
		}

		// The user taps a choice of the selection page: 0 saved profile, 1 another access point, 2 demo.
		public static void Choose(int choice)
		{
			SelectionPage selection = WaitPage<SelectionPage>();
			OnMain(() =>
			{
				var list = (SfListView)selection.Content;
				// The choice is an index into the list's ItemsSource order; an index past its end
				// throws.
				list.SendTapped(list.ItemsSource.Cast<object>().ElementAt(choice));
			});
		}

		public static OnOffPage StartDemo()
		{
			ToSelection();
			Choose(2);
			return WaitPage<OnOffPage>();
		}

		// The camera of the QR code page sees a code.
		public static void Scan(string code)
		{
			ScanQrCodePage page = WaitPage<ScanQrCodePage>();
			var frame = new BarcodeWriterPixelData { Format = BarcodeFormat.QR_CODE, Options = new EncodingOptions { Width = 240, Height = 240 } }.Write(code);
			// The scanner view is waited for because it only appears in slScanner some time after
			// the page shows.
			ZXingScannerView scanner = Wait(() => page.FindByName<StackLayout>("slScanner").Children.OfType<ZXingScannerView>().FirstOrDefault());
			scanner.SendFrame(frame.Pixels, frame.Width, frame.Height);
		}

		// New switches, then the user connects with an admin QR code: initialisation associates the lamps.
		public static OnOffPage StartBluetooth(int lamps = 3)
		{
			Settle();
			SimulatedMesh.Build(lamps, 1);
			ToSelection();
			Choose(1);
			Scan("12345678-A4;admin");
			// 180 seconds rather than the usual 60, because every lamp is associated before the
			// main page comes.
			return WaitPage<OnOffPage>(180);
		}

		// The app goes on querying the network for a few seconds after its main page shows (until ten ids in a row
		// time out): a new initialisation started meanwhile would run beside that query. A person's pause is longer:
		// wait for a quiet network.
		public static void Settle()
		{
			// Quiet means the last request to the mesh was more than 2 seconds ago; this gives up
			// after 90 seconds.
			Wait(() => DateTime.UtcNow - SimulatedMesh.LastRequest > TimeSpan.FromSeconds(2), 90, "a quiet network");
		}

		// The main page, as the admin, over a network of that many associated lamps: the current one if it is such (left for
		// the demo or not), else a new one.
		public static OnOffPage Bluetooth(int lamps = 3)
		{
			BluetoothService bluetooth = BluetoothService.GetInstance();
			bool ready = false, demo = false;
			// All of these must hold to reuse the running network; if any one fails, everything is
			// built again from scratch.
			OnMain(() => ready = SessionService.GetInstance().Type != SessionService.SessionType.NotSet && SessionService.GetInstance().IsAdmin && !bluetooth.IsSuperAdmin
				&& bluetooth.IsInitializationComplete && SimulatedMesh.Switches.Count == lamps
				&& bluetooth.GetIlluminations().Count(l => l.IsAssociated) == lamps && PopupNavigation.PopupStack.Count == 0);
			OnMain(() => demo = SessionService.GetInstance().Type == SessionService.SessionType.Demo);
			if (!ready)
				return StartBluetooth(lamps);
			if (!demo)
			{
				OnMain(() => NavigationService.GetInstance().NavigateTo(NavigationService.NavigablePage.Main));
				return WaitPage<OnOffPage>();
			}
			// Back from the demo as a person does: the saved (admin) profile.
			ToSelection();
			Choose(0);
			return Initialised();
		}

		// The page on screen: the top popup, else the innermost page of the main page.
		public static Xamarin.Forms.Page Shown
		{
			get
			{
				Xamarin.Forms.Page page = PopupNavigation.PopupStack.LastOrDefault();
				if (page != null)
					return page;
				for (page = Application.Current?.MainPage; page != null;)
				{
					// Goes down through MasterDetailPage.Detail and NavigationPage.CurrentPage
					// until the page is neither; the result is null only when there is no
					// MainPage.
					var next = (page as MasterDetailPage)?.Detail ?? (page as NavigationPage)?.CurrentPage;
					if (next == null)
						return page;
					page = next;
				}
				return null;
			}
		}

		public static T WaitPage<T>(int seconds = 60) where T : Xamarin.Forms.Page
		{
			// When another page shows, the cast gives null, so the wait goes on.
			return Wait(() => Shown as T, seconds, "page " + typeof(T).Name);
		}

		// Polls the probe (on the main thread) until it gives a value.
		public static T Wait<T>(Func<T> probe, int seconds = 30, string what = null)
		{
			var watch = Stopwatch.StartNew();
			while (true)
			{
				T value = default(T);
				// The value is read straight after this call, so this relies on the probe having
				// run by the time RunOnMainThread returns.
				Device.RunOnMainThread(() => value = probe());
				if (!Equals(value, default(T)))
					return value;
				// The time is checked after each probe, so even a zero timeout probes at least
				// once.
				if (watch.Elapsed.TotalSeconds > seconds)
					throw new TimeoutException("waited for " + (what ?? "a condition"));
				Thread.Sleep(50);
			}
		}

		public static void OnMain(Action action)
		{
			Device.RunOnMainThread(action);
		}

		/// <summary>
		/// Throws when MainPage is not a MasterDetailPage.
		/// </summary>
		public static MenuPage MenuPage => (MenuPage)((MasterDetailPage)Application.Current.MainPage).Master;

		// The user opens the menu and picks the item that leads to the target.
		public static void Menu(Type target)
		{
			ListView items = MenuPage.LvMasterPageItems;
			// Setting SelectedItem stands for the user's tap. First throws when no menu item leads
			// to that target.
			items.SelectedItem = items.ItemsSource.Cast<MasterPageItem>().First(i => i.TargetType == target);
		}

		// The main page after an initialisation page, once that page's lamp animation has ended its round (when it
		// stops it looks at the session type: a demo started meanwhile would be sent to the main page again).
		public static OnOffPage Initialised()
		{
			OnOffPage page = WaitPage<OnOffPage>(60);
			// A fixed wait for the animation's round to end; nothing is polled here.
			Thread.Sleep(1500);
			return page;
		}

		// What the console showed (pages, dialogs, toasts) since the last Listen().
		public static string Said => string.Join("\n", Lines.Skip(listenedFrom));

		/// <summary>
		/// Said shows only the lines that come after this mark.
		/// </summary>
		public static void Listen() => listenedFrom = Lines.Count;

		static int listenedFrom;

		// The console lines of the run (pages shown, dialogs, toasts), in order.
		public static readonly ConcurrentQueue<string> Lines = new ConcurrentQueue<string>();

		/// <summary>
		/// Only WriteLine(string) lands in Lines; text written one character at a time reaches the
		/// console alone.
		/// </summary>
		sealed class ConsoleLog : TextWriter
		{
			readonly TextWriter console;

			public ConsoleLog(TextWriter console)
			{
				this.console = console;
			}

			public override Encoding Encoding => console.Encoding;

			public override void Write(char value) => console.Write(value);

			public override void WriteLine(string value)
			{
				Lines.Enqueue(value);
				console.WriteLine(value);
			}
		}
	}
}
