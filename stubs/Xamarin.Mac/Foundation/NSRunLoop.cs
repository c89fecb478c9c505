// Stand-in for Apple's Foundation framework: the main run loop with its timers and the work
// queued for the main thread, and the notification center.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;

namespace Foundation
{
	public class NSDate : NSObject
	{
		internal readonly DateTime Time;

		NSDate (DateTime time) { Time = time; }

		public static NSDate FromTimeIntervalSinceNow (double secs) => new NSDate (DateTime.UtcNow.AddSeconds (secs));
	}

	public class NSTimer : NSObject
	{
		internal DateTime FireTime;
		internal Action<NSTimer> Block;

		public static NSTimer CreateScheduledTimer (TimeSpan interval, Action<NSTimer> block)
		{
			var timer = new NSTimer { FireTime = DateTime.UtcNow + interval, Block = block };
			NSRunLoop.Add (timer);
			return timer;
		}
	}

	/// <summary>
	/// The one main run loop. The thread that runs it is the main thread; while no thread runs it,
	/// the calling thread counts as the main thread.
	/// </summary>
	public class NSRunLoop : NSObject
	{
		static readonly NSRunLoop main = new NSRunLoop ();
		static readonly object gate = new object ();
		static readonly List<NSTimer> timers = new List<NSTimer> ();
		static readonly Queue<Action> queue = new Queue<Action> ();
		static int runningThread;

		public static NSRunLoop Current => main;

		internal static void Add (NSTimer timer)
		{
			lock (gate) {
				timers.Add (timer);
				Monitor.PulseAll (gate);
			}
		}

		internal static bool HasTimers {
			get {
				lock (gate)
					return timers.Count > 0;
			}
		}

		internal static void InvokeOnMain (Action action, bool wait)
		{
			var thread = Thread.CurrentThread.ManagedThreadId;
			if (wait && (runningThread == 0 || runningThread == thread)) {
				action ();
				return;
			}
			using (var done = new ManualResetEventSlim ()) {
				lock (gate) {
					queue.Enqueue (() => {
						try {
							action ();
						} finally {
							if (wait)
								done.Set ();
						}
					});
					Monitor.PulseAll (gate);
				}
				if (wait)
					done.Wait ();
			}
		}

		/// <summary>Runs queued work and due timers until the date has passed.</summary>
		public void RunUntil (NSDate date)
		{
			while (RunOnce (date.Time - DateTime.UtcNow) || DateTime.UtcNow < date.Time) { }
		}

		/// <summary>Runs what is due, waiting at most maxWait for something; false when nothing ran.</summary>
		internal static bool RunOnce (TimeSpan maxWait)
		{
			var outer = runningThread;
			runningThread = Thread.CurrentThread.ManagedThreadId;
			try {
				var due = new List<Action> ();
				lock (gate) {
					var until = DateTime.UtcNow + (maxWait > TimeSpan.Zero ? maxWait : TimeSpan.Zero);
					while (queue.Count == 0 && !timers.Any (t => t.FireTime <= DateTime.UtcNow) && DateTime.UtcNow < until) {
						var next = timers.Count > 0 ? timers.Min (t => t.FireTime) : until;
						var wait = (next < until ? next : until) - DateTime.UtcNow;
						if (wait > TimeSpan.Zero)
							Monitor.Wait (gate, wait);
					}
					while (queue.Count > 0)
						due.Add (queue.Dequeue ());
					foreach (var timer in timers.Where (t => t.FireTime <= DateTime.UtcNow).OrderBy (t => t.FireTime).ToList ()) {
						timers.Remove (timer);
						due.Add (() => timer.Block (timer));
					}
				}
				foreach (var action in due)
					action ();
				return due.Count > 0;
			} finally {
				runningThread = outer;
			}
		}
	}

	public class NSNotification : NSObject
	{
		internal NSNotification (string name, NSObject obj) { Object = obj; }

		public NSObject Object { get; }
	}

	public class NSNotificationCenter : NSObject
	{
		public static NSNotificationCenter DefaultCenter { get; } = new NSNotificationCenter ();

		readonly List<(string Name, Action<NSNotification> Handler)> observers = new List<(string, Action<NSNotification>)> ();

		public NSObject AddObserver (NSString aName, Action<NSNotification> notify)
		{
			lock (observers)
				observers.Add ((aName, notify));
			return new NSObject ();
		}

		/// <summary>Calls every observer of the name at once, on the posting thread.</summary>
		public void PostNotificationName (string aName, NSObject anObject)
		{
			List<Action<NSNotification>> handlers;
			lock (observers)
				handlers = observers.Where (o => o.Name == aName).Select (o => o.Handler).ToList ();
			var notification = new NSNotification (aName, anObject);
			foreach (var handler in handlers)
				handler (notification);
		}

		public void PostNotificationName (NSString aName, NSObject anObject) => PostNotificationName ((string)aName, anObject);
	}
}
