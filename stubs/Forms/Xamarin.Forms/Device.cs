// Stand-in for Xamarin.Forms: Device (main thread, platform, named sizes) and DependencyService ([assembly: Dependency]).
// The platform (Forms.Init in the Android stand-in) gives Device its main SynchronizationContext and its OS.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Threading;

[assembly: InternalsVisibleTo("Mono.Android")]
[assembly: InternalsVisibleTo("SwitchApp.Tests")]

namespace Xamarin.Forms
{
    public enum TargetPlatform { Other, iOS, Android }

    public enum NamedSize { Small, Medium, Large }

    public struct Font
    {
        NamedSize named;

        public static Font SystemFontOfSize(NamedSize size) => new Font { named = size };

        internal double Size(Type elementType) => Device.GetNamedSize(named, elementType);
    }

    public static class Device
    {
        // Set by the platform at start-up: the main looper's context (null: actions run inline) and the OS.
        internal static SynchronizationContext MainContext { get; set; }

        public static TargetPlatform OS { get; internal set; }

        public static void BeginInvokeOnMainThread(Action action)
        {
            var context = MainContext;
            if (context == null)
                action();
            else
                context.Post(_ => action(), null);
        }

        // Runs the action on the main thread and waits for it (inline when already there or when there is no main thread).
        internal static void RunOnMainThread(Action action)
        {
            var context = MainContext;
            if (context == null || SynchronizationContext.Current == context)
                action();
            else
                context.Send(_ => action(), null);
        }

        public static void OnPlatform(Action iOS = null, Action Android = null, Action WinPhone = null, Action Default = null)
        {
            var action = OS == TargetPlatform.iOS ? iOS : OS == TargetPlatform.Android ? Android : null;
            (action ?? Default)?.Invoke();
        }

        public static T OnPlatform<T>(T iOS, T Android, T WinPhone) => OS == TargetPlatform.Android ? Android : iOS;

        public static double GetNamedSize(NamedSize size, Type targetElementType)
        {
            return size == NamedSize.Small ? 14 : size == NamedSize.Medium ? 17 : 22;
        }
    }

    [AttributeUsage(AttributeTargets.Assembly, AllowMultiple = true)]
    public class DependencyAttribute : Attribute
    {
        public DependencyAttribute(Type implementorType)
        {
            Implementor = implementorType;
        }

        internal Type Implementor { get; }
    }

    public static class DependencyService
    {
        static readonly HashSet<Assembly> scanned = new HashSet<Assembly>();
        static readonly List<Type> implementors = new List<Type>();
        static readonly Dictionary<Type, object> instances = new Dictionary<Type, object>();

        // One instance per registered class, shared by every caller; null when no loaded assembly registers one for T.
        public static T Get<T>() where T : class
        {
            lock (implementors)
            {
                var type = Find(typeof(T));
                if (type == null)
                {
                    foreach (var assembly in AppDomain.CurrentDomain.GetAssemblies().Where(a => scanned.Add(a)))
                        try { implementors.AddRange(assembly.GetCustomAttributes<DependencyAttribute>().Select(d => d.Implementor)); }
                        catch (Exception) { }   // an assembly whose attributes cannot load registers nothing
                    type = Find(typeof(T));
                }
                if (type == null)
                    return null;
                if (!instances.TryGetValue(type, out var instance))
                    instances[type] = instance = Activator.CreateInstance(type, true);
                return (T)instance;
            }
        }

        static Type Find(Type wanted) => implementors.FirstOrDefault(wanted.IsAssignableFrom);
    }
}
