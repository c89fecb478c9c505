// Stand-in for Apple's AppKit framework: alerts and open and save panels for a user at a console,
// the workspace, which prints what it would open or launch, and the general pasteboard.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using CoreGraphics;
using Foundation;

namespace AppKit
{
	/// <summary>Prints its texts and numbered buttons and reads the choice, a number or a title; the first button at the end of input.</summary>
	public class NSAlert : NSObject
	{
		readonly List<NSButton> buttons = new List<NSButton> ();

		public NSAlertStyle AlertStyle { get; set; }
		public string MessageText { get; set; } = "";
		public string InformativeText { get; set; } = "";

		public NSButton AddButton (string title)
		{
			var button = new NSButton { Title = title };
			buttons.Add (button);
			return button;
		}

		public nint RunModal ()
		{
			if (buttons.Count == 0)
				AddButton ("OK");
			Console.WriteLine (MessageText);
			if (InformativeText.Length > 0)
				Console.WriteLine (InformativeText);
			for (var i = 0; i < buttons.Count; i++)
				Console.WriteLine ($"  {i + 1}. {buttons [i].Title}");
			while (true) {
				var line = ConsoleInput.ReadLine ()?.Trim ();
				if (line == null)
					return (nint)(long)NSAlertButtonReturn.First;
				var chosen = int.TryParse (line, out var number) ? number - 1 : buttons.FindIndex (b => b.Title == line);
				if (chosen >= 0 && chosen < buttons.Count)
					return (nint)(long)NSAlertButtonReturn.First + chosen;
				Console.WriteLine ($"Choose 1 to {buttons.Count}.");
			}
		}
	}

	/// <summary>Prints its title and reads a path; a bare name joins the panel's directory; an empty line or the end of input cancels.</summary>
	public class NSSavePanel : NSObject
	{
		public static NSSavePanel SavePanel => new NSSavePanel ();

		public bool FloatingPanel { get; set; }
		public bool CanSelectHiddenExtension { get; set; }
		public bool CanCreateDirectories { get; set; }
		public string[] AllowedFileTypes { get; set; }
		public string Title { get; set; } = "";
		public NSUrl DirectoryUrl { get; set; }
		public string NameFieldStringValue { get; set; } = "";
		public NSUrl Url { get; private set; }

		internal virtual string Prompt => $"{(Title.Length > 0 ? Title : "Save")}: a path (suggested: {NameFieldStringValue}), or an empty line to cancel";

		internal virtual bool Accepts (string path) => true;

		public nint RunModal ()
		{
			Console.WriteLine (Prompt);
			Url = null;
			string line;
			while (!string.IsNullOrWhiteSpace (line = ConsoleInput.ReadLine ())) {
				var path = Path.Combine (DirectoryUrl?.Path ?? Directory.GetCurrentDirectory (), line.Trim ());
				if (Accepts (path)) {
					Url = NSUrl.FromFilename (path);
					return (nint)(long)NSModalResponse.OK;
				}
				Console.WriteLine ($"{path} can't be chosen here.");
			}
			return (nint)(long)NSModalResponse.Cancel;
		}
	}

	public class NSOpenPanel : NSSavePanel
	{
		public static NSOpenPanel OpenPanel => new NSOpenPanel ();

		public bool CanChooseFiles { get; set; } = true;
		public bool CanChooseDirectories { get; set; }

		public NSUrl[] Urls => Url == null ? new NSUrl[0] : new[] { Url };

		internal override string Prompt => $"{(Title.Length > 0 ? Title : "Open")}: the path of a{(CanChooseFiles ? " file" : "")}{(CanChooseFiles && CanChooseDirectories ? " or" : "")}{(CanChooseDirectories ? " folder" : "")} to open, or an empty line to cancel";

		/// <summary>A folder where folders may be chosen, or a file of the allowed types where files may be.</summary>
		internal override bool Accepts (string path)
		{
			if (Directory.Exists (path))
				return CanChooseDirectories;
			var extension = Path.GetExtension (path).TrimStart ('.');
			return CanChooseFiles && (AllowedFileTypes == null || AllowedFileTypes.Any (t => string.Equals (t, extension, StringComparison.OrdinalIgnoreCase)));
		}
	}

	/// <summary>Prints what it would open or launch and reports success.</summary>
	public class NSWorkspace : NSObject
	{
		public static NSWorkspace SharedWorkspace { get; } = new NSWorkspace ();

		public bool OpenUrl (NSUrl url)
		{
			Console.WriteLine ("Open: " + url.AbsoluteString);
			return true;
		}

		public NSImage IconForFile (string fullPath) => new NSImage (new CGSize (32, 32));

		public bool LaunchApp (string bundleIdentifier, NSWorkspaceLaunchOptions options, NSAppleEventDescriptor descriptor, IntPtr identifier)
		{
			Console.WriteLine ("Launch: " + bundleIdentifier);
			return true;
		}

		public bool LaunchApplication (NSUrl url, NSWorkspaceLaunchOptions options, NSDictionary configuration, NSError error)
		{
			Console.WriteLine ("Launch: " + url.Path);
			return true;
		}
	}

	public class NSPasteboard : NSObject
	{
		public static readonly NSString NSPasteboardTypeString = new NSString ("public.utf8-plain-text");

		public static NSPasteboard GeneralPasteboard { get; } = new NSPasteboard ();

		readonly NSMutableDictionary contents = new NSMutableDictionary ();


		public bool SetStringForType (string str, string dataType)
		{
			contents.Add (new NSString (dataType), new NSString (str));
			return true;
		}

		public string GetStringForType (string dataType) => contents.ObjectForKey (new NSString (dataType))?.ToString ();
	}
}
