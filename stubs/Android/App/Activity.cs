// Stand-in for Android.App / Android.Content / Android.Views / Android.Util: Context (BindService answered later on
// the main looper with the service's binder; runtime permissions), Intent, Service, Activity, and ActivityThread,
// the stand-in system's entry that starts the main looper thread and an activity on it. Nothing is drawn.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using Android.App;
using Android.Content.PM;
using Android.Content.Res;
using Android.OS;
using Android.Runtime;
using Android.Util;
using Android.Views;

namespace Android.Content
{
	[Flags]
	public enum Bind { AutoCreate = 1 }

	public interface IServiceConnection : IJavaObject
	{
		void OnServiceConnected(ComponentName name, IBinder service);
		void OnServiceDisconnected(ComponentName name);
	}

	public sealed class ComponentName : Java.Lang.Object
	{
		internal ComponentName() { }
	}

	public class Intent : Java.Lang.Object
	{
		public Intent(Context packageContext, Type type) { Component = type; }

		internal Type Component { get; }
	}

	public abstract class Context : Java.Lang.Object
	{
		static readonly Resources resources = new Resources();
		static readonly Dictionary<Type, IBinder> boundServices = new Dictionary<Type, IBinder>();
		internal static readonly HashSet<string> GrantedPermissions = new HashSet<string>();

		protected Context() { }

		protected Context(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer) { }

		public Resources Resources => resources;

		// The system creates the service once and keeps it; every bind is answered after the current message,
		// on the main looper, with the binder its OnBind gave.
		public bool BindService(Intent service, IServiceConnection conn, Bind flags)
		{
			Looper.MainLooper.Enqueue(null, null, () =>
			{
				if (!boundServices.TryGetValue(service.Component, out IBinder binder))
					boundServices[service.Component] = binder = ((Service)Activator.CreateInstance(service.Component)).OnBind(service);
				conn.OnServiceConnected(new ComponentName(), binder);
			}, 0);
			return true;
		}

		// The service stays alive (nothing else binds it here).
		public void UnbindService(IServiceConnection conn) { }

		public Permission CheckSelfPermission(string permission)
		{
			lock (GrantedPermissions)
				return GrantedPermissions.Contains(permission) ? Permission.Granted : Permission.Denied;
		}
	}
}

namespace Android.Content.PM
{
	[Flags]
	public enum ConfigChanges { Orientation = 128, ScreenSize = 1024 }

	public enum ScreenOrientation { Portrait = 1 }

	public enum Permission { Denied = -1, Granted = 0 }
}

namespace Android.Content.Res
{
	public sealed class Resources : Java.Lang.Object
	{
		public DisplayMetrics DisplayMetrics { get; } = new DisplayMetrics();
	}
}

namespace Android.Util
{
	// A 1080 x 1920 phone at density 3 (360 x 640 dp).
	public sealed class DisplayMetrics : Java.Lang.Object
	{
		public int WidthPixels => 1080;
		public int HeightPixels => 1920;
		public float Density => 3f;
	}
}

namespace Android.Views
{
	[Flags]
	public enum WindowManagerFlags { KeepScreenOn = 128 }

	public sealed class Window : Java.Lang.Object
	{
		public void AddFlags(WindowManagerFlags flags) { }
	}
}

namespace Android.App
{
	[AttributeUsage(AttributeTargets.Class)]
	public sealed class ActivityAttribute : Attribute
	{
		public string Label { get; set; }
		public string Icon { get; set; }
		public string Theme { get; set; }
		public bool MainLauncher { get; set; }
		public ConfigChanges ConfigurationChanges { get; set; }
	}

	public abstract class Service : Android.Content.Context
	{
		protected Service() { }

		protected Service(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer) { }

		public abstract IBinder OnBind(Android.Content.Intent intent);
	}

	public class Activity : Android.Content.Context
	{
		public Window Window { get; } = new Window();

		public ScreenOrientation RequestedOrientation { get; set; }

		protected virtual void OnCreate(Bundle savedInstanceState) { }

		internal void PerformCreate(Bundle savedInstanceState) => OnCreate(savedInstanceState);

		public void Finish()
		{
			Console.WriteLine("[Android] " + GetType().Name + " finishes");
		}

		// The stand-in system shows no dialog: the user grants every permission asked for.
		public void RequestPermissions(string[] permissions, int requestCode)
		{
			Console.WriteLine("[Android] permission dialog: " + string.Join(", ", permissions) + ": granted");
			lock (GrantedPermissions)
				GrantedPermissions.UnionWith(permissions);
			Looper.MainLooper.Enqueue(null, null, () => OnRequestPermissionsResult(requestCode, permissions, permissions.Select(p => Permission.Granted).ToArray()), 0);
		}

		public virtual void OnRequestPermissionsResult(int requestCode, string[] permissions, [GeneratedEnum] Permission[] grantResults) { }
	}

	// The stand-in system's start of the app: prepares the main looper on a new (background) thread, creates the
	// activity there and calls OnCreate(null), then loops. Returns the activity once OnCreate has returned (its first
	// await); the caller keeps the process alive.
	public static class ActivityThread
	{
		public static T Launch<T>() where T : Activity, new()
		{
			T activity = null;
			using (var created = new ManualResetEventSlim())
			{
				new Thread(() =>
				{
					Looper.PrepareMainLooper();
					Looper.MainLooper.Enqueue(null, null, () =>
					{
						try
						{
							activity = new T();
							activity.PerformCreate(null);
						}
						finally
						{
							created.Set();
						}
					}, 0);
					Looper.Loop();
				}) { IsBackground = true, Name = "main" }.Start();
				created.Wait();
			}
			return activity;
		}
	}
}
