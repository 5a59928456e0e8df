// Stand-in for Xamarin.Android's Android.Runtime (JNIEnv, JValue, IJavaObject, RegisterAttribute). There is no
// JVM: JNIEnv keeps the handle tables (managed peers, held weakly, and the simulated Java objects behind handles),
// maps class and method names + signatures to ids, and dispatches Call*Method to the simulated Java classes
// (CSR's library, in CsrMesh/). A handle with no managed peer gets one of the type registered for its Java class.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Threading;

namespace Android.Runtime
{
	public interface IJavaObject : IDisposable
	{
		IntPtr Handle { get; }
	}

	public enum JniHandleOwnership { DoNotTransfer = 0, TransferLocalRef = 1, TransferGlobalRef = 2 }

	[AttributeUsage(AttributeTargets.Class | AttributeTargets.Interface | AttributeTargets.Constructor | AttributeTargets.Method | AttributeTargets.Property | AttributeTargets.Field)]
	public sealed class RegisterAttribute : Attribute
	{
		public RegisterAttribute(string name) { Name = name; }
		/// <summary>
		/// This stub drops signature and connector and keeps only the name. Mono.Android's
		/// RegisterAttribute stores both as properties.
		/// </summary>
		public RegisterAttribute(string name, string signature, string connector) { Name = name; }
		public string Name { get; }
		public bool DoNotGenerateAcw { get; set; }
	}

	[AttributeUsage(AttributeTargets.Parameter | AttributeTargets.ReturnValue)]
	public sealed class GeneratedEnumAttribute : Attribute { }

	public struct JValue
	{
		readonly long j;
		readonly IntPtr l;

		public JValue(bool value) { j = value ? 1 : 0; l = IntPtr.Zero; }
		public JValue(int value) { j = value; l = IntPtr.Zero; }
		public JValue(long value) { j = value; l = IntPtr.Zero; }
		public JValue(IntPtr value) { j = 0; l = value; }
		public JValue(IJavaObject value) { j = 0; l = value == null ? IntPtr.Zero : value.Handle; }

		internal int I => (int)j;
		internal long J => j;
		internal bool Z => j != 0;
		internal IntPtr L => l;
	}

	// An object on the simulated Java side, named by its Java class.
	internal abstract class JavaInstance
	{
		protected JavaInstance(string javaClass)
		{
			JavaClass = javaClass;
			Handle = JNIEnv.AddJava(this);
		}

		internal string JavaClass { get; }
		internal IntPtr Handle { get; }

		// method = name + signature, e.g. "setTTL(I)V"; returns the value, an IntPtr handle for objects.
		internal abstract object Call(string method, JValue[] args);
	}

	public static class JNINativeWrapper
	{
		/// <summary>
		/// This stub returns the delegate unchanged. Xamarin.Android returns a wrapper that catches
		/// managed exceptions thrown across the JNI boundary and passes them to the runtime's
		/// unhandled-exception handling.
		/// </summary>
		public static Delegate CreateDelegate(Delegate dlg) => dlg;
	}

	public static class JNIEnv
	{
		// The simulated Java classes: "<init>"+signature makes an instance, any other name is a static method.
		static readonly Dictionary<string, Func<string, JValue[], object>> classes = new Dictionary<string, Func<string, JValue[], object>>
		{
			["com/csr/mesh/MeshService"] = Com.Csr.Mesh.MeshServiceJava.Static,
			["com/csr/mesh/MeshService$LocalBinder"] = Com.Csr.Mesh.MeshServiceJava.BinderStatic,
		};

		static readonly object gate = new object();
		static long lastHandle;
		static int peersAdded;
		static readonly Dictionary<IntPtr, WeakReference<IJavaObject>> peers = new Dictionary<IntPtr, WeakReference<IJavaObject>>();
		static readonly Dictionary<IntPtr, object> java = new Dictionary<IntPtr, object>();
		static readonly Dictionary<string, IntPtr> ids = new Dictionary<string, IntPtr>();
		static readonly Dictionary<IntPtr, (string Class, string Name, string Sig)> members = new Dictionary<IntPtr, (string, string, string)>();

		internal static IntPtr NewHandle() => (IntPtr)Interlocked.Increment(ref lastHandle);

		internal static void AddPeer(IJavaObject peer)
		{
			lock (gate)
			{
				peers[peer.Handle] = new WeakReference<IJavaObject>(peer);
				if (++peersAdded % 4096 == 0)
					foreach (var dead in peers.Where(p => !p.Value.TryGetTarget(out _)).Select(p => p.Key).ToList())
						peers.Remove(dead);
			}
		}

		internal static IntPtr AddJava(object value)
		{
			IntPtr handle = NewHandle();
			lock (gate)
				java[handle] = value;
			return handle;
		}

		// The simulated Java object (JavaInstance, string, byte[]) behind a handle, else its managed peer.
		internal static T Java<T>(IntPtr handle) where T : class
		{
			lock (gate)
				return java.TryGetValue(handle, out object value) ? value as T : PeerOrNull(handle) as T;
		}

		static IJavaObject PeerOrNull(IntPtr handle) => peers.TryGetValue(handle, out var weak) && weak.TryGetTarget(out var peer) ? peer : null;

		internal static T Peer<T>(IntPtr handle) where T : class, IJavaObject
		{
			if (handle == IntPtr.Zero)
				return null;
			lock (gate)
				if (PeerOrNull(handle) is IJavaObject peer)
					return (T)peer;
			var instance = Java<JavaInstance>(handle) ?? throw new Java.Lang.Exception("java.lang.NullPointerException: no object behind handle " + handle);
			Type type = AppDomain.CurrentDomain.GetAssemblies()
				.Where(a => a == typeof(JNIEnv).Assembly || a.GetReferencedAssemblies().Any(n => n.Name == "Mono.Android"))
				.SelectMany(a => a.GetTypes())
				.First(t => typeof(T).IsAssignableFrom(t) && t.GetCustomAttribute<RegisterAttribute>(false)?.Name == instance.JavaClass);
			return (T)Activator.CreateInstance(type, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null,
				new object[] { handle, JniHandleOwnership.DoNotTransfer }, null);
		}

		static IntPtr Id(string key, string cls, string name, string sig)
		{
			lock (gate)
			{
				if (!ids.TryGetValue(key, out IntPtr id))
				{
					ids[key] = id = NewHandle();
					members[id] = (cls, name, sig);
				}
				return id;
			}
		}

		static string ClassName(IntPtr cls)
		{
			lock (gate)
				return members[cls].Class;
		}

		/// <summary>
		/// This stub gives an id to any class name, whether or not a simulated class exists; an
		/// unknown class only fails when one of its static methods is called. Xamarin.Android
		/// throws when the class cannot be found.
		/// </summary>
		public static IntPtr FindClass(string classname, ref IntPtr cachedJniClassHandle)
		{
			if (cachedJniClassHandle == IntPtr.Zero)
				cachedJniClassHandle = Id(classname, classname, null, null);
			return cachedJniClassHandle;
		}

		/// <summary>
		/// This stub hands out an id for any name and signature; a method that does not exist fails
		/// only when it is called. JNI's GetMethodID raises NoSuchMethodError at lookup.
		/// </summary>
		public static IntPtr GetMethodID(IntPtr kls, string name, string signature)
		{
			string cls = ClassName(kls);
			return Id(cls + "." + name + signature, cls, name, signature);
		}

		public static IntPtr GetStaticMethodID(IntPtr kls, string name, string signature) => GetMethodID(kls, name, signature);

		public static string GetJniName(Type type)
		{
			for (Type t = type; t != null; t = t.BaseType)
				if (t.GetCustomAttribute<RegisterAttribute>(false) is RegisterAttribute register)
					return register.Name;
			return null;
		}

		static unsafe JValue[] Args(string sig, JValue* values)
		{
			int count = 0;
			for (int i = 1; sig[i] != ')'; i++)
			{
				if (sig[i] == '[')
					continue;
				if (sig[i] == 'L')
					i = sig.IndexOf(';', i);
				count++;
			}
			var args = new JValue[count];
			for (int i = 0; i < count; i++)
				args[i] = values[i];
			return args;
		}

		static unsafe object Call(IntPtr jobject, IntPtr jmethod, JValue* args)
		{
			var method = members[jmethod];
			var target = Java<JavaInstance>(jobject) ?? throw new Java.Lang.Exception("java.lang.NullPointerException: " + method.Name);
			return target.Call(method.Name + method.Sig, Args(method.Sig, args));
		}

		static unsafe object CallStatic(IntPtr jmethod, JValue* args)
		{
			var method = members[jmethod];
			if (!classes.TryGetValue(method.Class, out var javaClass))
				throw new Java.Lang.Exception("java.lang.NoClassDefFoundError: " + method.Class);
			return javaClass(method.Name + method.Sig, Args(method.Sig, args));
		}

		public static unsafe IntPtr StartCreateInstance(IntPtr jclass, IntPtr constructorId, JValue* constructorParameters) =>
			((JavaInstance)CallStatic(constructorId, constructorParameters)).Handle;

		public static unsafe IntPtr StartCreateInstance(IntPtr jclass, IntPtr constructorId) => StartCreateInstance(jclass, constructorId, null);

		public static unsafe IntPtr StartCreateInstance(Type type, string jniCtorSignature, JValue* constructorParameters)
		{
			IntPtr cls = IntPtr.Zero;
			cls = FindClass(GetJniName(type), ref cls);
			return StartCreateInstance(cls, GetMethodID(cls, "<init>", jniCtorSignature), constructorParameters);
		}

		public static unsafe IntPtr StartCreateInstance(Type type, string jniCtorSignature) => StartCreateInstance(type, jniCtorSignature, null);

		/// <summary>
		/// Each FinishCreateInstance overload does nothing in this stub, because the simulated
		/// object is already built by StartCreateInstance. In Xamarin.Android, Start only allocates
		/// the Java object and Finish runs its constructor.
		/// </summary>
		public static void FinishCreateInstance(IntPtr instance, string jniCtorSignature) { }
		public static void FinishCreateInstance(IntPtr instance, IntPtr jclass, IntPtr constructorId) { }
		public static unsafe void FinishCreateInstance(IntPtr instance, string jniCtorSignature, JValue* constructorParameters) { }
		public static unsafe void FinishCreateInstance(IntPtr instance, IntPtr jclass, IntPtr constructorId, JValue* constructorParameters) { }

		public static unsafe void CallVoidMethod(IntPtr jobject, IntPtr jmethod, JValue* parms) => Call(jobject, jmethod, parms);
		public static unsafe void CallVoidMethod(IntPtr jobject, IntPtr jmethod) => Call(jobject, jmethod, null);
		public static unsafe int CallIntMethod(IntPtr jobject, IntPtr jmethod, JValue* parms) => (int)Call(jobject, jmethod, parms);
		public static unsafe int CallIntMethod(IntPtr jobject, IntPtr jmethod) => (int)Call(jobject, jmethod, null);
		public static unsafe short CallShortMethod(IntPtr jobject, IntPtr jmethod) => (short)Call(jobject, jmethod, null);
		public static unsafe bool CallBooleanMethod(IntPtr jobject, IntPtr jmethod, JValue* parms) => (bool)Call(jobject, jmethod, parms);
		public static unsafe IntPtr CallObjectMethod(IntPtr jobject, IntPtr jmethod, JValue* parms) => (IntPtr)Call(jobject, jmethod, parms);
		public static unsafe IntPtr CallObjectMethod(IntPtr jobject, IntPtr jmethod) => (IntPtr)Call(jobject, jmethod, null);
		public static unsafe IntPtr CallNonvirtualObjectMethod(IntPtr jobject, IntPtr jclass, IntPtr jmethod) => (IntPtr)Call(jobject, jmethod, null);
		public static unsafe long CallStaticLongMethod(IntPtr jclass, IntPtr jmethod, JValue* parms) => (long)CallStatic(jmethod, parms);
		public static unsafe int CallStaticIntMethod(IntPtr jclass, IntPtr jmethod, JValue* parms) => (int)CallStatic(jmethod, parms);

		public static IntPtr NewString(string text) => text == null ? IntPtr.Zero : AddJava(text);

		public static IntPtr NewArray(byte[] array) => array == null ? IntPtr.Zero : AddJava(array.Clone());

		public static void CopyArray(IntPtr src, byte[] dest) => Array.Copy(Java<byte[]>(src), dest, dest.Length);

		public static void DeleteLocalRef(IntPtr handle)
		{
			lock (gate)
				if (java.TryGetValue(handle, out object value) && (value is string || value is byte[]))
					java.Remove(handle);
		}

		/// <summary>
		/// This stub returns the object's own handle. Xamarin.Android creates a new JNI local
		/// reference that the caller then owns.
		/// </summary>
		public static IntPtr ToLocalJniHandle(IJavaObject value) => value == null ? IntPtr.Zero : value.Handle;
	}
}
