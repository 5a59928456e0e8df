// Stand-in for Android.OS: the main Looper (a thread running a time-ordered queue, with a SynchronizationContext
// that posts to it), Handler (posts run later on its looper, RemoveCallbacks cancels them, messages go to
// HandleMessage), Message, Bundle with Java's typed getters, Binder, ParcelUuid.
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Threading;
using Android.Runtime;
using Java.Lang;

namespace Android.OS
{
	public sealed class Looper
	{
		sealed class Entry
		{
			internal long When;
			internal Handler Target;
			internal object Key;
			internal Action Run;
		}

		sealed class LooperContext : SynchronizationContext
		{
			readonly Looper looper;

			internal LooperContext(Looper looper) { this.looper = looper; }

			public override void Post(SendOrPostCallback d, object state) => looper.Enqueue(null, null, () => d(state), 0);

			public override void Send(SendOrPostCallback d, object state)
			{
				if (MyLooper() == looper)
				{
					d(state);
					return;
				}
				System.Exception error = null;
				using (var done = new ManualResetEventSlim())
				{
					looper.Enqueue(null, null, () => { try { d(state); } catch (System.Exception e) { error = e; } finally { done.Set(); } }, 0);
					done.Wait();
				}
				if (error != null)
					throw error;
			}

			public override SynchronizationContext CreateCopy() => this;
		}

		[ThreadStatic] static Looper current;
		static readonly Stopwatch clock = Stopwatch.StartNew();
		readonly List<Entry> queue = new List<Entry>();

		Looper() { }

		public static Looper MainLooper { get; private set; }

		public static Looper MyLooper() => current;

		public static void PrepareMainLooper()
		{
			MainLooper = current = new Looper();
			SynchronizationContext.SetSynchronizationContext(new LooperContext(current));
		}

		// Runs the queue on the calling thread for ever. An uncaught exception is printed and the loop goes on.
		public static void Loop()
		{
			Looper looper = current;
			while (true)
			{
				Entry next;
				lock (looper.queue)
				{
					while (looper.queue.Count == 0 || looper.queue[0].When > clock.ElapsedMilliseconds)
						Monitor.Wait(looper.queue, looper.queue.Count == 0 ? Timeout.Infinite : (int)Math.Max(1, looper.queue[0].When - clock.ElapsedMilliseconds));
					next = looper.queue[0];
					looper.queue.RemoveAt(0);
				}
				// This stub prints an exception thrown by a queued step and keeps looping. On
				// Android an uncaught exception on the main looper ends the process.
				try
				{
					next.Run();
				}
				catch (System.Exception e)
				{
					Console.WriteLine("FATAL EXCEPTION: main " + e);
				}
			}
		}

		internal bool Enqueue(Handler target, object key, Action run, long delayMillis)
		{
			lock (queue)
			{
				var entry = new Entry { When = clock.ElapsedMilliseconds + Math.Max(0, delayMillis), Target = target, Key = key, Run = run };
				int at = queue.FindLastIndex(e => e.When <= entry.When) + 1;
				queue.Insert(at, entry);
				Monitor.PulseAll(queue);
			}
			return true;
		}

		internal void Remove(Handler target, Func<object, bool> key)
		{
			lock (queue)
				queue.RemoveAll(e => e.Target == target && key(e.Key));
		}
	}

	public class Handler : Java.Lang.Object
	{
		readonly Looper looper;

		public Handler() : this(Looper.MyLooper() ?? throw new Java.Lang.Exception("Can't create handler inside thread that has not called Looper.prepare()")) { }

		public Handler(Looper looper) { this.looper = looper; }

		public virtual void HandleMessage(Message msg) { }

		public bool PostDelayed(IRunnable r, long delayMillis) => looper.Enqueue(this, r, r.Run, delayMillis);

		public bool PostDelayed(Action action, long delayMillis) => looper.Enqueue(this, action, action, delayMillis);

		public void RemoveCallbacks(IRunnable r) => looper.Remove(this, k => k == r);

		public void RemoveCallbacks(Action action) => looper.Remove(this, k => Equals(k, action));

		public void RemoveCallbacksAndMessages(Java.Lang.Object token) => looper.Remove(this, k => token == null || k == token);

		/// <summary>
		/// This stub never sets msg.Target to this handler. Android's sendMessageDelayed sets the
		/// message's target to the handler that sends it.
		/// </summary>
		public bool SendMessageDelayed(Message msg, long delayMillis) => looper.Enqueue(this, msg, () => HandleMessage(msg), delayMillis);
	}

	public sealed class Message : Java.Lang.Object
	{
		Bundle data;

		public int What { get; set; }

		public Bundle Data
		{
			get => data ?? (data = new Bundle());
			set => data = value;
		}

		public Handler Target { get; private set; }

		/// <summary>
		/// This stub always makes a new Message. Android takes one from a recycled pool when it
		/// can.
		/// </summary>
		public static Message Obtain(Handler h, int what) => new Message { Target = h, What = what };
	}

	public sealed class Bundle : Java.Lang.Object
	{
		readonly Dictionary<string, object> values = new Dictionary<string, object>();

		public bool ContainsKey(string key) => values.ContainsKey(key);

		object Get(string key) => values.TryGetValue(key, out object value) ? value : null;

		public void PutInt(string key, int value) => values[key] = value;
		public void PutByte(string key, sbyte value) => values[key] = value;
		public void PutString(string key, string value) => values[key] = value;
		public void PutByteArray(string key, byte[] value) => values[key] = value;
		public void PutParcelable(string key, IParcelable value) => values[key] = value;

		// As in Java, a value of another type reads as the default.
		public int GetInt(string key) => Get(key) is int value ? value : 0;
		public sbyte GetByte(string key) => Get(key) is sbyte value ? value : (sbyte)0;
		public string GetString(string key) => Get(key) as string;
		public byte[] GetByteArray(string key) => Get(key) as byte[];
		public IParcelable GetParcelable(string key) => Get(key) as IParcelable;
	}

	public interface IBinder : IJavaObject { }

	public class Binder : Java.Lang.Object, IBinder
	{
		protected Binder(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer) { }
	}

	public interface IParcelable : IJavaObject { }

	public sealed class ParcelUuid : Java.Lang.Object, IParcelable
	{
		public ParcelUuid(Java.Util.UUID uuid) { Uuid = uuid; }

		public Java.Util.UUID Uuid { get; }
	}
}
