// Stand-in for Xamarin.Forms.Platform.Android: Forms.Init, which gives Xamarin.Forms the main looper's thread and
// the platform, and FormsAppCompatActivity, the activity that hosts the application (nothing is rendered).
using System.Threading;
using Android.App;
using Android.Content;
using Android.OS;

namespace Xamarin.Forms
{
	public static class Forms
	{
		// The activity that initialised Forms.
		public static Context Context { get; private set; }

		// Called on the main looper by the activity's OnCreate.
		public static void Init(Context activity, Bundle bundle)
		{
			Context = activity;
			Device.MainContext = SynchronizationContext.Current;
			Device.OS = TargetPlatform.Android;
		}
	}
}

namespace Xamarin.Forms.Platform.Android
{
	public class FormsAppCompatActivity : Activity
	{
		public static int TabLayoutResource { get; set; }

		public static int ToolbarResource { get; set; }

		protected override void OnCreate(Bundle savedInstanceState)
		{
			base.OnCreate(savedInstanceState);
		}

		// The application's pages are already set up by its constructor: the platform starts it.
		protected void LoadApplication(Application application)
		{
			Application.Current = application;
			application.SendStart();
		}
	}
}
