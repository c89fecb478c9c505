// Stand-in for Apple's Foundation framework: the root object with key-value coding through
// [Export] names, key-value observing, and the main-thread calls, working for real on .NET.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Threading;

namespace Foundation
{
	[AttributeUsage (AttributeTargets.Class)]
	public sealed class RegisterAttribute : Attribute
	{
		public RegisterAttribute (string name) { Name = name; }
		internal string Name { get; }
	}

	[AttributeUsage (AttributeTargets.Method | AttributeTargets.Property | AttributeTargets.Constructor, AllowMultiple = true)]
	public class ExportAttribute : Attribute
	{
		public ExportAttribute (string selector) { Selector = selector; }
		internal string Selector { get; }
	}

	public sealed class ActionAttribute : ExportAttribute
	{
		public ActionAttribute (string selector) : base (selector) { }
	}

	[AttributeUsage (AttributeTargets.Property)]
	public sealed class OutletAttribute : Attribute { }

	/// <summary>Handed to the initWithCoder: constructors of objects a nib makes.</summary>
	public class NSCoder : NSObject { }

	[Flags]
	public enum NSKeyValueObservingOptions : ulong { New = 1, Old = 2 }

	public class NSObject : IDisposable
	{
		static long lastHandle;

		class Observation
		{
			public NSObject Observer;
			public Action Callback;
			public string KeyPath;
			public NSKeyValueObservingOptions Options;
			public IntPtr Context;
		}

		List<Observation> observations;
		Dictionary<string, NSObject> oldValues;
		Dictionary<string, (NSObject, string)> bindings;

		/// <summary>
		/// Each object gets the next value of a shared counter as its handle, where Xamarin.Mac
		/// holds the pointer to a native Objective-C object.
		/// </summary>
		public NSObject () { Handle = (IntPtr)Interlocked.Increment (ref lastHandle); }
		/// <summary>
		/// The handle argument is ignored, so the object gets a new counter handle; in Xamarin.Mac
		/// this constructor wraps the native object at that handle.
		/// </summary>
		internal NSObject (IntPtr handle) : this () { }
		internal NSObject (NSCoder coder) : this () { }

		public IntPtr Handle { get; }

		public virtual void AwakeFromNib () { }

		/// <summary>
		/// An empty body in this stub; in Xamarin.Mac, Dispose releases the managed object's
		/// reference to its native object.
		/// </summary>
		public void Dispose () { }

		internal virtual string Description => string.Format ("<{0}: 0x{1:x}>", GetType ().Name, (long)Handle);

		public override string ToString () => Description;

		#region Key-value coding

		static readonly Dictionary<(Type, string), MemberInfo> members = new Dictionary<(Type, string), MemberInfo> ();

		static MemberInfo FindMember (Type type, string key)
		{
			lock (members) {
				if (members.TryGetValue ((type, key), out var found))
					return found;
				const BindingFlags flags = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic;
				for (var t = type; t != null && found == null; t = t.BaseType) {
					found = t.GetProperties (flags | BindingFlags.DeclaredOnly).FirstOrDefault (p => p.GetCustomAttributes<ExportAttribute> ().Any (e => e.Selector == key))
						?? (MemberInfo)t.GetMethods (flags | BindingFlags.DeclaredOnly).FirstOrDefault (m => m.GetParameters ().Length == 0 && m.GetCustomAttributes<ExportAttribute> ().Any (e => e.Selector == key));
				}
				found = found ?? type.GetProperty (key, flags) ?? type.GetProperty (char.ToUpperInvariant (key [0]) + key.Substring (1), flags);
				members [(type, key)] = found;
				return found;
			}
		}

		public virtual NSObject ValueForKey (NSString key)
		{
			switch (FindMember (GetType (), key)) {
			case PropertyInfo p:
				return FromObject (p.GetValue (this));
			case MethodInfo m:
				return FromObject (m.Invoke (this, null));
			default:
				throw new InvalidOperationException ($"{GetType ().Name} is not key value coding-compliant for the key {key}.");
			}
		}

		public virtual void SetValueForKey (NSObject value, NSString key)
		{
			if (!(FindMember (GetType (), key) is PropertyInfo p) || !p.CanWrite)
				throw new InvalidOperationException ($"{GetType ().Name} is not key value coding-compliant for the key {key}.");
			p.SetValue (this, ToManaged (value, p.PropertyType));
		}

		internal NSObject ValueForKeyPath (NSString keyPath)
		{
			NSObject current = this;
			foreach (var key in ((string)keyPath).Split ('.')) {
				if (current == null)
					return null;
				current = current.ValueForKey (new NSString (key));
			}
			return current;
		}

		internal static object ToManaged (NSObject value, Type type)
		{
			if (value == null || type.IsInstanceOfType (value))
				return value;
			if (type == typeof (string))
				return value.ToString ();
			if (value is NSNumber number) {
				if (type == typeof (bool))
					return number.BoolValue;
				if (type == typeof (nfloat))
					return (nfloat)number.DoubleValue;
				if (type == typeof (nint))
					return (nint)number.Int64Value;
				if (type == typeof (nuint))
					return (nuint)number.UInt64Value;
				return Convert.ChangeType (number.DoubleValue, type.IsEnum ? Enum.GetUnderlyingType (type) : type);
			}
			if (type == typeof (NSAttributedString) && value is NSString text)
				return new NSAttributedString (text);
			throw new InvalidCastException ($"{value.GetType ().Name} can't be set where {type.Name} is expected.");
		}

		public static NSObject FromObject (object obj)
		{
			switch (obj) {
			case null:
				return null;
			case NSObject o:
				return o;
			case string s:
				return new NSString (s);
			case bool b:
				return new NSNumber (b);
			case Enum e:
				return new NSNumber (Convert.ToInt64 (e));
			case nfloat f:
				return new NSNumber ((double)f);
			case nint n:
				return new NSNumber ((long)n);
			case nuint n:
				return new NSNumber ((long)n);
			case IConvertible c:
				return new NSNumber (c.ToDouble (null));
			default:
				throw new ArgumentException ($"{obj.GetType ().Name} has no Foundation counterpart.");
			}
		}

		#endregion

		#region Key-value observing

		public void AddObserver (NSObject observer, NSString keyPath, NSKeyValueObservingOptions options, IntPtr context)
		{
			AddObservation (new Observation { Observer = observer, KeyPath = keyPath, Options = options, Context = context });
		}

		public void AddObserver (NSObject observer, string keyPath, NSKeyValueObservingOptions options, IntPtr context)
		{
			AddObserver (observer, new NSString (keyPath), options, context);
		}

		/// <summary>Lets the stand-in itself follow a key, as bindings do.</summary>
		internal void AddObserver (string keyPath, Action callback)
		{
			AddObservation (new Observation { Callback = callback, KeyPath = keyPath });
		}

		void AddObservation (Observation observation)
		{
			(observations = observations ?? new List<Observation> ()).Add (observation);
		}

		/// <summary>A nib's binding: the key takes the value at the key path, now and whenever its first key changes.</summary>
		internal void Bind (string binding, NSObject observable, string keyPath)
		{
			(bindings = bindings ?? new Dictionary<string, (NSObject, string)> ()) [binding] = (observable, keyPath);
			void Apply ()
			{
				var value = observable.ValueForKeyPath (new NSString (keyPath));
				if (value != null)
					SetValueForKey (value, new NSString (binding));
			}
			observable.AddObserver (keyPath.Split ('.') [0], Apply);
			Apply ();
		}

		/// <summary>The object and key path a binding of this object follows, if it has one.</summary>
		internal (NSObject Observable, string KeyPath) BindingOf (string binding) => bindings != null && bindings.TryGetValue (binding, out var b) ? b : (null, null);

		public virtual void ObserveValue (NSString keyPath, NSObject ofObject, NSDictionary change, IntPtr context) { }

		public virtual void WillChangeValue (string forKey)
		{
			if (observations != null && observations.Any (o => o.KeyPath == forKey && (o.Options & NSKeyValueObservingOptions.Old) != 0))
				(oldValues = oldValues ?? new Dictionary<string, NSObject> ()) [forKey] = ValueForKey (new NSString (forKey));
		}

		public virtual void DidChangeValue (string forKey)
		{
			NSObject old = null;
			oldValues?.Remove (forKey, out old);
			if (observations == null)
				return;
			foreach (var o in observations.Where (o => o.KeyPath == forKey).ToList ()) {
				if (o.Callback != null) {
					o.Callback ();
					continue;
				}
				var change = new NSMutableDictionary ();
				change.Add (new NSString ("kind"), new NSNumber (1));
				if ((o.Options & NSKeyValueObservingOptions.New) != 0)
					change.Add (new NSString ("new"), ValueForKey (new NSString (forKey)) ?? NSNull.Null);
				if ((o.Options & NSKeyValueObservingOptions.Old) != 0)
					change.Add (new NSString ("old"), old ?? NSNull.Null);
				o.Observer.ObserveValue (new NSString (forKey), this, change, o.Context);
			}
		}

		#endregion

		#region Main thread

		/// <summary>
		/// When no thread is running the run loop, the action runs at once on the calling thread;
		/// Xamarin.Mac always runs it on the process's main thread.
		/// </summary>
		public void InvokeOnMainThread (Action action) => NSRunLoop.InvokeOnMain (action, wait: true);

		public void BeginInvokeOnMainThread (Action action) => NSRunLoop.InvokeOnMain (action, wait: false);

		/// <summary>Runs the action on the main run loop after the delay in seconds.</summary>
		public void Invoke (Action action, double delay)
		{
			NSTimer.CreateScheduledTimer (TimeSpan.FromSeconds (delay), t => action ());
		}

		#endregion
	}

	internal sealed class NSNull : NSObject
	{
		public static readonly NSNull Null = new NSNull ();
		NSNull () { }
	}
}
