// Stand-in for Xamarin.Android's Java.Lang / Java.Util bindings: Java.Lang.Object (every instance has a
// unique non-zero Handle, mapped back to it by JNIEnv), IRunnable, Exception, java.util.UUID and java.util.Locale
// (the phone's language is the process's culture).
using System;
using Android.Runtime;

namespace Java.Lang
{
	public class Object : IJavaObject
	{
		public Object() { SetHandle(JNIEnv.NewHandle(), JniHandleOwnership.DoNotTransfer); }

		public Object(IntPtr handle, JniHandleOwnership transfer)
		{
			if (handle != IntPtr.Zero)
				SetHandle(handle, transfer);
		}

		public IntPtr Handle { get; private set; }

		protected virtual IntPtr ThresholdClass => IntPtr.Zero;

		protected virtual Type ThresholdType => typeof(Object);

		protected void SetHandle(IntPtr value, JniHandleOwnership transfer)
		{
			Handle = value;
			JNIEnv.AddPeer(this);
		}

		/// <summary>
		/// Dispose does nothing in this stub. In Xamarin.Android it releases the object's JNI
		/// reference.
		/// </summary>
		public void Dispose() { }

		public static T GetObject<T>(IntPtr handle, JniHandleOwnership transfer) where T : class, IJavaObject => JNIEnv.Peer<T>(handle);

		public static T GetObject<T>(IntPtr jnienv, IntPtr handle, JniHandleOwnership transfer) where T : class, IJavaObject => JNIEnv.Peer<T>(handle);
	}

	public interface IRunnable : IJavaObject
	{
		void Run();
	}

	public class Exception : System.Exception
	{
		public Exception(string message) : base(message) { }
	}
}

namespace Java.Util
{
	public sealed class UUID : Java.Lang.Object
	{
		readonly string text;

		UUID(string text) { this.text = text.ToLowerInvariant(); }

		public static UUID FromString(string name) => new UUID(Guid.Parse(name).ToString());

		public override string ToString() => text;
	}

	public sealed class Locale : Java.Lang.Object
	{
		readonly string name;

		Locale(string name) { this.name = name; }

		public static Locale Default => new Locale(System.Globalization.CultureInfo.CurrentCulture.Name.Replace('-', '_'));

		public override string ToString() => name;
	}
}
