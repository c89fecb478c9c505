// Stand-in for Apple's Foundation framework: strings, numbers, arrays, sets, dictionaries and
// data, with their implicit conversions, and XML property lists read and written through plist-cil.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using P = Claunia.PropertyList;

namespace Foundation
{
	public enum NSStringEncoding : ulong { UTF8 = 4 }

	public class NSString : NSObject
	{
		public static readonly NSString Empty = new NSString ("");

		internal string Value;

		public NSString (string str) { Value = str ?? ""; }

		public static implicit operator string (NSString str) => str?.Value;
		public static explicit operator NSString (string str) => str == null ? null : new NSString (str);


		public override string ToString () => Value;
		public override bool Equals (object obj) => obj is NSString other && other.Value == Value;
		public override int GetHashCode () => Value.GetHashCode ();

		public string[] PathComponents {
			get {
				// A trailing slash adds no component in this stub, so "/tmp/scratch/" gives "/",
				// "tmp" and "scratch", while Foundation ends that list with another "/".
				var parts = Value.Split ('/', StringSplitOptions.RemoveEmptyEntries).ToList ();
				if (Value.StartsWith ("/"))
					parts.Insert (0, "/");
				return parts.ToArray ();
			}
		}

		public NSString LastPathComponent => new NSString (PathComponents.LastOrDefault () ?? "");

		public NSString PathExtension {
			get {
				var last = LastPathComponent.Value;
				var dot = last.LastIndexOf ('.');
				return new NSString (dot > 0 ? last.Substring (dot + 1) : "");
			}
		}

		/// <summary>
		/// An empty receiver still gets a leading slash here, so "" plus "a.txt" gives "/a.txt",
		/// where Foundation gives "a.txt".
		/// </summary>
		public NSString AppendPathComponent (NSString str) => new NSString (Value.TrimEnd ('/') + "/" + str.Value.TrimStart ('/'));

		public NSString DeleteLastPathComponent ()
		{
			var trimmed = Value.Length > 1 ? Value.TrimEnd ('/') : Value;
			var slash = trimmed.LastIndexOf ('/');
			return new NSString (slash < 0 ? "" : slash == 0 ? "/" : trimmed.Substring (0, slash));
		}

		public bool HasPrefix (NSString prefix) => Value.StartsWith (prefix.Value, StringComparison.Ordinal);
	}

	public class NSMutableString : NSString
	{
		public NSMutableString () : base ("") { }
		public void Append (NSString str) { Value += str.Value; }
	}

	public static class NSUrlUtilities_NSString
	{
		/// <summary>Percent-escapes what may not stand in a URL, keeping its reserved characters.</summary>
		public static NSString CreateStringByAddingPercentEscapes (this NSString str, NSStringEncoding encoding)
		{
			var escaped = new System.Text.StringBuilder ();
			foreach (var b in System.Text.Encoding.UTF8.GetBytes (str.Value)) {
				var c = (char)b;
				if (b < 128 && (char.IsLetterOrDigit (c) || "-._~:/?#[]@!$&'()*+,;=".IndexOf (c) >= 0))
					escaped.Append (c);
				else
					escaped.AppendFormat ("%{0:X2}", b);
			}
			return new NSString (escaped.ToString ());
		}
	}

	public class NSNumber : NSObject
	{
		readonly double value;
		readonly bool isBool;
		readonly bool isInteger;

		public NSNumber (bool value) { this.value = value ? 1 : 0; isBool = true; }
		public NSNumber (int value) { this.value = value; isInteger = true; }
		internal NSNumber (long value) { this.value = value; isInteger = true; }
		public NSNumber (double value) { this.value = value; }

		public static implicit operator NSNumber (int value) => new NSNumber (value);

		public bool BoolValue => value != 0;
		public short Int16Value => (short)value;
		public int Int32Value => (int)value;
		internal long Int64Value => (long)value;
		internal ulong UInt64Value => (ulong)value;
		public nint NIntValue => (nint)value;
		public nuint NUIntValue => (nuint)value;
		internal double DoubleValue => value;

		internal bool IsBool => isBool;
		internal bool IsInteger => isInteger;

		public override bool Equals (object obj) => obj is NSNumber other && other.value == value;
		public override int GetHashCode () => value.GetHashCode ();
		internal override string Description => isBool ? (BoolValue ? "1" : "0") : value.ToString (System.Globalization.CultureInfo.InvariantCulture);
	}

	public class NSArray : NSObject, IEnumerable<NSObject>
	{
		internal readonly List<NSObject> Items;

		public NSArray () { Items = new List<NSObject> (); }
		internal NSArray (IEnumerable<NSObject> items) { Items = items.ToList (); }

		public static NSArray FromNSObjects (params NSObject[] items) => new NSArray (items);

		public nuint Count => (nuint)Items.Count;

		public T GetItem<T> (nuint index) where T : NSObject => (T)Items [(int)index];

		public IEnumerator<NSObject> GetEnumerator () => Items.GetEnumerator ();
		IEnumerator IEnumerable.GetEnumerator () => GetEnumerator ();
	}

	public class NSMutableArray : NSArray
	{
		public NSMutableArray () { }

		public void Add (NSObject obj) { Items.Add (obj); }
		public void AddObjects (NSObject[] objects) { Items.AddRange (objects); }
		public void Insert (NSObject obj, nint index) { Items.Insert ((int)index, obj); }
		public void RemoveObject (nint index) { Items.RemoveAt ((int)index); }
		public void RemoveLastObject () { Items.RemoveAt (Items.Count - 1); }
		public void RemoveAllObjects () { Items.Clear (); }
		/// <summary>
		/// A missing object gives nuint.MaxValue here, which is List.IndexOf's -1 cast, while
		/// Foundation returns NSNotFound, which is NSIntegerMax.
		/// </summary>
		public nuint IndexOf (NSObject obj) => (nuint)Items.IndexOf (obj);
	}

	public class NSMutableSet : NSObject, IEnumerable<NSObject>
	{
		readonly List<NSObject> items = new List<NSObject> ();

		public NSMutableSet (params NSObject[] objects)
		{
			foreach (var o in objects)
				Add (o);
		}

		public void Add (NSObject obj)
		{
			if (!items.Contains (obj))
				items.Add (obj);
		}

		public void Remove (NSObject obj) { items.Remove (obj); }

		public T[] ToArray<T> () where T : NSObject => items.Cast<T> ().ToArray ();

		public IEnumerator<NSObject> GetEnumerator () => items.GetEnumerator ();
		IEnumerator IEnumerable.GetEnumerator () => GetEnumerator ();
	}

	/// <summary>Keeps the order in which its keys were added.</summary>
	public class NSDictionary : NSObject
	{
		internal readonly List<KeyValuePair<NSObject, NSObject>> Pairs = new List<KeyValuePair<NSObject, NSObject>> ();

		public NSDictionary () { }

		public NSDictionary (NSDictionary other) { Pairs.AddRange (other.Pairs); }

		/// <summary>Reads a property list file; empty when the file can't be read.</summary>
		public NSDictionary (string path)
		{
			if ((PropertyList.Read (path) as NSDictionary) is NSDictionary read)
				Pairs.AddRange (read.Pairs);
		}

		public NSDictionary (object first, object second, params object[] args)
		{
			var all = new[] { first, second }.Concat (args).ToArray ();
			for (int i = 0; i + 1 < all.Length; i += 2)
				Set (FromObject (all [i]), FromObject (all [i + 1]));
		}

		public static NSDictionary FromFile (string path) => PropertyList.Read (path) as NSDictionary;

		internal nuint Count => (nuint)Pairs.Count;

		public NSObject[] Keys => Pairs.Select (p => p.Key).ToArray ();

		public NSObject ObjectForKey (NSObject key) => Pairs.FirstOrDefault (p => p.Key.Equals (key)).Value;

		public override NSObject ValueForKey (NSString key) => ObjectForKey (key);

		internal void Set (NSObject key, NSObject value)
		{
			var index = Pairs.FindIndex (p => p.Key.Equals (key));
			if (value == null) {
				if (index >= 0)
					Pairs.RemoveAt (index);
			} else if (index >= 0) {
				Pairs [index] = new KeyValuePair<NSObject, NSObject> (key, value);
			} else {
				Pairs.Add (new KeyValuePair<NSObject, NSObject> (key, value));
			}
		}

		/// <summary>
		/// The useAuxiliaryFile flag is ignored and the file is written in place, where Foundation
		/// writes a temporary file and renames it when the flag is true.
		/// </summary>
		public bool WriteToFile (string path, bool useAuxiliaryFile) => PropertyList.Write (this, path);
	}

	public class NSMutableDictionary : NSDictionary
	{
		public NSMutableDictionary () { }
		public NSMutableDictionary (NSDictionary other) : base (other) { }

		public static new NSMutableDictionary FromFile (string path)
		{
			var read = NSDictionary.FromFile (path);
			return read == null ? null : new NSMutableDictionary (read);
		}

		public void Add (NSObject key, NSObject value) { Set (key, value); }
		public void Remove (NSObject key) { Set (key, null); }
		public override void SetValueForKey (NSObject value, NSString key) { Set (key, value); }
	}

	public class NSIndexSet : NSObject
	{
		internal readonly SortedSet<nuint> Indexes = new SortedSet<nuint> ();

		internal NSIndexSet () { }

		public static NSIndexSet FromIndex (nint index)
		{
			var set = new NSIndexSet ();
			set.Indexes.Add ((nuint)index);
			return set;
		}

		internal nuint Count => (nuint)Indexes.Count;

		public override bool Equals (object obj) => obj is NSIndexSet other && other.Indexes.SetEquals (Indexes);
		public override int GetHashCode () => Indexes.Count;
	}

	public class NSData : NSObject
	{
		internal byte[] Bytes;

		internal NSData (byte[] bytes) { Bytes = bytes; }

		public static NSData FromFile (string path) => File.Exists (path) ? new NSData (File.ReadAllBytes (path)) : null;

		public nuint Length => (nuint)Bytes.Length;

		public bool Save (string file, bool auxiliaryFile)
		{
			try {
				var temp = file + ".tmp";
				File.WriteAllBytes (auxiliaryFile ? temp : file, Bytes);
				if (auxiliaryFile)
					File.Move (temp, file, true);
				return true;
			} catch (Exception) {
				return false;
			}
		}

		public bool Save (NSUrl url, bool auxiliaryFile, out NSError error)
		{
			var saved = Save (url.Path, auxiliaryFile);
			error = saved ? null : new NSError ();
			return saved;
		}
	}

	public class NSMutableData : NSData
	{
		public NSMutableData () : base (new byte[0]) { }
	}

	/// <summary>Converts between Foundation objects and XML property list files.</summary>
	static class PropertyList
	{
		internal static NSObject Read (string path)
		{
			try {
				return File.Exists (path) ? FromPlist (P.PropertyListParser.Parse (path)) : null;
			} catch (Exception) {
				return null;
			}
		}

		internal static bool Write (NSObject root, string path)
		{
			try {
				// Missing parent folders are created here, whereas Foundation's writeToFile fails
				// when the folder does not exist.
				Directory.CreateDirectory (Path.GetDirectoryName (path));
				P.PropertyListParser.SaveAsXml (ToPlist (root), new FileInfo (path));
				return true;
			} catch (Exception) {
				return false;
			}
		}

		static NSObject FromPlist (P.NSObject obj)
		{
			switch (obj) {
			case P.NSDictionary d:
				var dict = new NSMutableDictionary ();
				foreach (var pair in d)
					dict.Add (new NSString (pair.Key), FromPlist (pair.Value));
				return dict;
			case P.NSArray a:
				var array = new NSMutableArray ();
				array.AddObjects (a.Select (FromPlist).ToArray ());
				return array;
			case P.NSNumber n:
				return n.isBoolean () ? new NSNumber (n.ToBool ()) : n.isInteger () ? new NSNumber (n.ToLong ()) : new NSNumber (n.ToDouble ());
			case P.NSData data:
				return new NSData (data.Bytes);
			// Other plist values, dates among them, come back as an NSString of their text, where
			// Foundation gives an NSDate for a date.
			default:
				return new NSString (obj.ToString ());
			}
		}

		static P.NSObject ToPlist (NSObject obj)
		{
			switch (obj) {
			case NSDictionary d:
				var dict = new P.NSDictionary ();
				foreach (var pair in d.Pairs)
					dict.Add (pair.Key.ToString (), ToPlist (pair.Value));
				return dict;
			case NSArray a:
				return new P.NSArray (a.Select (ToPlist).ToArray ());
			case NSNumber n:
				return n.IsBool ? new P.NSNumber (n.BoolValue) : n.IsInteger ? new P.NSNumber (n.Int64Value) : new P.NSNumber (n.DoubleValue);
			case NSData data:
				return new P.NSData (data.Bytes);
			// Any other object is written as its ToString text, where Foundation's writeToFile
			// returns false when an object is not a property list type.
			default:
				return new P.NSString (obj.ToString ());
			}
		}
	}
}
