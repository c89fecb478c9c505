// Stand-in for Apple's Foundation framework: attributed strings, the cache, the byte count
// formatter and Apple event descriptors.
using System;
using System.Collections.Generic;
using System.Linq;

namespace Foundation
{
	public struct NSRange
	{
		public NSRange (nint start, nint len) { Location = start; Length = len; }

		internal nint Location;
		internal nint Length;
	}

	/// <summary>Text with attributes kept per character.</summary>
	public class NSAttributedString : NSObject
	{
		internal string Text = "";
		internal List<NSDictionary> Attributes = new List<NSDictionary> ();

		internal NSAttributedString () { }

		internal NSAttributedString (string str) : this (str, new NSDictionary ()) { }

		public NSAttributedString (string str, NSDictionary attributes)
		{
			Text = str ?? "";
			Attributes = Enumerable.Repeat (attributes ?? new NSDictionary (), Text.Length).ToList ();
		}

		internal NSAttributedString (NSAttributedString other)
		{
			Text = other.Text;
			Attributes = new List<NSDictionary> (other.Attributes);
		}

		public string Value => Text;

		public nint Length => Text.Length;

		internal override string Description => Text;

		public NSObject GetAttribute (NSString attribute, nint location, out NSRange effectiveRange)
		{
			// The range always covers just the one character here, whereas Foundation returns the
			// whole run around location that has the same attributes.
			effectiveRange = new NSRange (location, 1);
			return location < Attributes.Count ? Attributes [(int)location].ObjectForKey (attribute) : null;
		}
	}

	public class NSMutableAttributedString : NSAttributedString
	{
		public NSMutableAttributedString () { }

		public NSMutableAttributedString (NSAttributedString other) : base (other) { }

		public void Append (NSAttributedString attrString)
		{
			Text += attrString.Text;
			Attributes.AddRange (attrString.Attributes);
		}

		public void AddAttribute (NSString attributeName, NSObject value, NSRange range)
		{
			for (var i = (int)range.Location; i < range.Location + range.Length; i++) {
				var attributes = new NSMutableDictionary (Attributes [i]);
				attributes.Add (attributeName, value);
				Attributes [i] = attributes;
			}
		}
	}

	/// <summary>Forgets its oldest entries past CountLimit.</summary>
	public class NSCache : NSObject
	{
		readonly NSMutableDictionary entries = new NSMutableDictionary ();

		public nuint CountLimit { get; set; }

		public NSObject ObjectForKey (NSObject key)
		{
			lock (entries)
				return entries.ObjectForKey (key);
		}

		public void SetObjectforKey (NSObject obj, NSObject key)
		{
			lock (entries) {
				entries.Add (key, obj);
				while (CountLimit > 0 && entries.Count > CountLimit)
					entries.Remove (entries.Keys [0]);
			}
		}
	}

	public enum NSByteCountFormatterCountStyle : long { File = 0 }

	public class NSByteCountFormatter : NSObject
	{
		/// <summary>Decimal units, as the Finder shows file sizes: "850 bytes", "12 KB", "3.4 MB".</summary>
		public static string Format (long byteCount, NSByteCountFormatterCountStyle countStyle)
		{
			// Zero gives "0 bytes" here, where Foundation's file style gives "Zero KB".
			if (byteCount < 1000)
				return byteCount == 1 ? "1 byte" : byteCount + " bytes";
			var units = new[] { "KB", "MB", "GB", "TB" };
			double size = byteCount;
			var unit = -1;
			while (size >= 1000 && unit < units.Length - 1) {
				size /= 1000;
				unit++;
			}
			var format = unit == 0 ? "0" : "0.#";
			return size.ToString (format, System.Globalization.CultureInfo.InvariantCulture) + " " + units [unit];
		}
	}

	public class NSAppleEventDescriptor : NSObject { }
}
