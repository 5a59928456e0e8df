// Plays the Android system: the main looper thread, MainActivity created and started on it (OnCreate), and the
// process kept alive while the app runs.
using System.Threading;
using Android.App;
using SwitchApp.Droid;

namespace Launcher
{
	public static class Program
	{
		public static void Main()
		{
			ActivityThread.Launch<MainActivity>();
			Thread.Sleep(Timeout.Infinite);
		}
	}
}
