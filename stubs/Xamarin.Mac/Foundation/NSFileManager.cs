// Stand-in for Apple's Foundation framework: URLs with bookmark data, the file manager on
// System.IO, the main bundle of the app's output folder, and the user defaults file.
using System;
using System.IO;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;

namespace Foundation
{
	public enum NSSearchPathDirectory : ulong { ApplicationSupportDirectory = 14 }

	[Flags]
	public enum NSSearchPathDomain : ulong { User = 1 }

	[Flags]
	public enum NSUrlBookmarkCreationOptions : ulong { WithSecurityScope = 1 << 11 }

	[Flags]
	public enum NSUrlBookmarkResolutionOptions : ulong { WithSecurityScope = 1 << 10 }

	/// <summary>
	/// Carries no domain, code or message in this stub, unlike the Foundation class.
	/// </summary>
	public class NSError : NSObject { }

	public class NSUrl : NSObject
	{
		readonly string absolute;

		public NSUrl (string urlString) { absolute = urlString; }

		/// <summary>A file URL for the path.</summary>
		public NSUrl (string path, bool isDir)
		{
			absolute = "file://" + new NSString (System.IO.Path.GetFullPath (path)).CreateStringByAddingPercentEscapes (NSStringEncoding.UTF8);
		}

		public static NSUrl FromFilename (string url) => new NSUrl (url, false);

		public static NSUrl FromString (string s) => new NSUrl (s);

		internal string AbsoluteString => absolute;

		public string Path {
			get {
				var path = absolute.StartsWith ("file://") ? absolute.Substring (7) : new Uri (absolute).AbsolutePath;
				path = Uri.UnescapeDataString (path);
				return path.Length > 1 ? path.TrimEnd ('/') : path;
			}
		}

		public string RelativePath => Path;

		public string LastPathComponent => new NSString (Path).LastPathComponent;

		public string PathExtension => new NSString (Path).PathExtension;

		public NSUrl RemoveLastPathComponent () => FromFilename (new NSString (Path).DeleteLastPathComponent ());

		public NSUrl RemovePathExtension ()
		{
			var extension = PathExtension;
			return FromFilename (extension.Length == 0 ? Path : Path.Substring (0, Path.Length - extension.Length - 1));
		}

		public NSUrl AppendPathExtension (string extension) => FromFilename (Path + "." + extension);


		/// <summary>Bookmark data is the path's bytes; it resolves while the path exists.</summary>
		public NSData CreateBookmarkData (NSUrlBookmarkCreationOptions options, string[] resourceValues, NSUrl relativeUrl, out NSError error)
		{
			error = null;
			return new NSData (Encoding.UTF8.GetBytes (Path));
		}

		public static NSUrl FromBookmarkData (NSData data, NSUrlBookmarkResolutionOptions options, NSUrl relativeToUrl, out bool isStale, out NSError error)
		{
			isStale = false;
			error = null;
			var path = data == null ? null : Encoding.UTF8.GetString (data.Bytes);
			if (path != null && (File.Exists (path) || Directory.Exists (path)))
				return FromFilename (path);
			error = new NSError ();
			return null;
		}

		/// <summary>The security scope is always granted here.</summary>
		public bool StartAccessingSecurityScopedResource () => true;
	}

	public class NSFileAttributes
	{
		public ulong? Size { get; internal set; }
	}

	public class NSFileManager : NSObject
	{
		public static NSFileManager DefaultManager { get; } = new NSFileManager ();

		public bool FileExists (string path) => File.Exists (path) || Directory.Exists (path);

		public bool FileExists (string path, ref bool isDirectory)
		{
			isDirectory = Directory.Exists (path);
			return isDirectory || File.Exists (path);
		}

		public bool IsReadableFile (string path)
		{
			try {
				if (Directory.Exists (path))
					Directory.EnumerateFileSystemEntries (path).Any ();
				else
					File.OpenRead (path).Dispose ();
				return true;
			} catch (Exception) {
				return false;
			}
		}

		public bool CreateDirectory (string path, bool createIntermediates, NSDictionary attributes)
		{
			if (!createIntermediates && !Directory.Exists (System.IO.Path.GetDirectoryName (path)))
				return false;
			// The attributes argument is ignored, and true comes back even when
			// createIntermediates is false and the directory already exists, where Foundation
			// returns false.
			Directory.CreateDirectory (path);
			return true;
		}

		public NSUrl[] GetUrls (NSSearchPathDirectory directory, NSSearchPathDomain domains)
		{
			// The directory and domains arguments are ignored, so every call returns
			// ~/Library/Application Support.
			var home = Environment.GetFolderPath (Environment.SpecialFolder.UserProfile);
			return new[] { NSUrl.FromFilename (System.IO.Path.Combine (home, "Library", "Application Support")) };
		}

		public NSFileAttributes GetAttributes (string path)
		{
			var info = new FileInfo (path);
			// A directory gives null here, because FileInfo only finds files, while Foundation
			// returns attributes for directories too.
			return info.Exists ? new NSFileAttributes { Size = (ulong)info.Length } : null;
		}

		public bool Remove (string path, out NSError error)
		{
			error = null;
			try {
				if (Directory.Exists (path))
					Directory.Delete (path, true);
				else if (File.Exists (path))
					File.Delete (path);
				else
					error = new NSError ();
			} catch (Exception) {
				error = new NSError ();
			}
			return error == null;
		}

		public string[] GetDirectoryContent (string path, out NSError error)
		{
			error = null;
			try {
				return Directory.GetFileSystemEntries (path).Select (System.IO.Path.GetFileName).ToArray ();
			} catch (Exception) {
				error = new NSError ();
				return null;
			}
		}
	}

	/// <summary>The app's output folder; its resources are in Resources/.</summary>
	public partial class NSBundle : NSObject
	{
		NSDictionary infoDictionary;
		NSDictionary strings;

		public static NSBundle MainBundle { get; } = new NSBundle ();

		public string BundlePath => AppContext.BaseDirectory.TrimEnd ('/');

		public string ResourcePath => System.IO.Path.Combine (BundlePath, "Resources");

		public NSDictionary InfoDictionary => infoDictionary = infoDictionary ?? new NSDictionary (System.IO.Path.Combine (ResourcePath, "Info.plist"));

		/// <summary>The value from en.lproj/Localizable.strings, or the key itself when it has none.</summary>
		public string LocalizedString (string key, string comment)
		{
			if (strings == null) {
				var table = new NSMutableDictionary ();
				var file = System.IO.Path.Combine (ResourcePath, "en.lproj", "Localizable.strings");
				if (File.Exists (file)) {
					foreach (Match m in Regex.Matches (File.ReadAllText (file), "\"((?:[^\"\\\\]|\\\\.)*)\"\\s*=\\s*\"((?:[^\"\\\\]|\\\\.)*)\"\\s*;"))
						table.Add (new NSString (Regex.Unescape (m.Groups [1].Value)), new NSString (Regex.Unescape (m.Groups [2].Value)));
				}
				strings = table;
			}
			return strings.ObjectForKey (new NSString (key))?.ToString () ?? key;
		}
	}

	/// <summary>Kept in ~/Library/Preferences/&lt;CFBundleIdentifier&gt;.plist, shared by every instance.</summary>
	public class NSUserDefaults : NSObject
	{
		static NSMutableDictionary values;

		public static NSUserDefaults StandardUserDefaults { get; } = new NSUserDefaults ();

		static string FilePath {
			get {
				var home = Environment.GetFolderPath (Environment.SpecialFolder.UserProfile);
				var id = NSBundle.MainBundle.InfoDictionary.ObjectForKey (new NSString ("CFBundleIdentifier"));
				return Path.Combine (home, "Library", "Preferences", id + ".plist");
			}
		}

		static NSMutableDictionary Values => values = values ?? NSMutableDictionary.FromFile (FilePath) ?? new NSMutableDictionary ();

		public void SetBool (bool value, string defaultName) => Values.Add (new NSString (defaultName), new NSNumber (value));

		public override NSObject ValueForKey (NSString key) => Values.ObjectForKey (key);

		/// <summary>Keeps a copy of a collection, as the real defaults do.</summary>
		public override void SetValueForKey (NSObject value, NSString key)
		{
			Values.SetValueForKey (value is NSArray array ? new NSArray (array) : value is NSDictionary dict ? new NSDictionary (dict) : value, key);
		}

		public NSObject[] ArrayForKey (string defaultName) => (Values.ObjectForKey (new NSString (defaultName)) as NSArray)?.ToArray ();

		public void RemoveObject (string defaultName) => Values.Remove (new NSString (defaultName));

		public NSDictionary ToDictionary () => new NSDictionary (Values);

		public bool Synchronize () => Values.WriteToFile (FilePath, true);
	}
}
