// Stand-in for Apple's AppKit framework: the application, its delegate and windows, run for a
// user at a console. A window shown prints its title; each line typed performs the enabled menu
// item, or else the visible button of the front window, with that title; end of input asks the
// app to quit.
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Threading;
using CoreGraphics;
using Foundation;

namespace AppKit
{
	public class NSApplicationDelegate : NSObject
	{
		public virtual void WillFinishLaunching (NSNotification notification) { }
		public virtual void DidFinishLaunching (NSNotification notification) { }
		public virtual void DidBecomeActive (NSNotification notification) { }
		public virtual void WillResignActive (NSNotification notification) { }
		public virtual bool ApplicationShouldHandleReopen (NSApplication sender, bool hasVisibleWindows) => true;
		public virtual NSApplicationTerminateReply ApplicationShouldTerminate (NSApplication sender) => NSApplicationTerminateReply.Now;
		public virtual bool ApplicationShouldTerminateAfterLastWindowClosed (NSApplication sender) => false;
	}

	public class NSApplication : NSResponder
	{
		public const string WillTerminateNotification = "NSApplicationWillTerminateNotification";

		static NSApplication shared;
		readonly List<NSWindow> windows = new List<NSWindow> ();
		readonly Stack<bool> modalStops = new Stack<bool> ();
		bool active;
		bool terminated;

		public static NSApplication SharedApplication => shared ?? (shared = new NSApplication ());

		public static void Init () => _ = SharedApplication;

		/// <summary>Loads the main nib named in Info.plist, finishes launching and runs until the app quits.</summary>
		public static void Main (string[] args)
		{
			Init ();
			var nib = NSBundle.MainBundle.InfoDictionary.ObjectForKey (new NSString ("NSMainNibFile"));
			NSBundle.MainBundle.LoadNibNamed (nib.ToString (), SharedApplication, out _);
			SharedApplication.FinishLaunching ();
			SharedApplication.Run ();
		}

		[Outlet]
		public NSApplicationDelegate Delegate { get; internal set; }

		[Outlet]
		public NSMenu MainMenu { get; internal set; }

		public NSWindow MainWindow { get; private set; }
		public NSWindow KeyWindow { get; private set; }
		public NSWindow[] Windows => windows.ToArray ();
		public NSEvent CurrentEvent { get; internal set; }

		public void FinishLaunching ()
		{
			Delegate?.WillFinishLaunching (new NSNotification ("NSApplicationWillFinishLaunchingNotification", this));
			Delegate?.DidFinishLaunching (new NSNotification ("NSApplicationDidFinishLaunchingNotification", this));
			ActivateIgnoringOtherApps (true);
		}

		void Run ()
		{
			ConsoleInput.StartPump ();
			while (!terminated) {
				// Like a user who waits for the app, typed lines wait while a timer is due, the splash's say.
				if (NSRunLoop.RunOnce (TimeSpan.FromMilliseconds (50)) || NSRunLoop.HasTimers)
					continue;
				if (ConsoleInput.TryTake (out var line, out var ended))
					TheUser.Choose (line, KeyWindow, withMenus: true);
				else if (ended) {
					Terminate (this);
					terminated = true;
				}
			}
		}

		public void ActivateIgnoringOtherApps (bool flag)
		{
			if (active)
				return;
			active = true;
			Delegate?.DidBecomeActive (new NSNotification ("NSApplicationDidBecomeActiveNotification", this));
		}

		public void Deactivate ()
		{
			if (!active)
				return;
			Delegate?.WillResignActive (new NSNotification ("NSApplicationWillResignActiveNotification", this));
			active = false;
		}

		/// <summary>Shows the window and reads the console user's choices for it until StopModal.</summary>
		public nint RunModalForWindow (NSWindow theWindow)
		{
			modalStops.Push (false);
			Show (theWindow, main: false);
			while (!modalStops.Peek ()) {
				var line = ConsoleInput.ReadLine ();
				if (line == null)
					break;
				TheUser.Choose (line, theWindow, withMenus: false);
			}
			modalStops.Pop ();
			return (nint)(long)NSModalResponse.Stop;
		}

		public void StopModal ()
		{
			if (modalStops.Count > 0) {
				modalStops.Pop ();
				modalStops.Push (true);
			}
		}

		/// <summary>Asks the delegate; when it says now, posts WillTerminateNotification and the run loop ends.</summary>
		[Export ("terminate:")]
		public void Terminate (NSObject sender)
		{
			if ((Delegate?.ApplicationShouldTerminate (this) ?? NSApplicationTerminateReply.Now) != NSApplicationTerminateReply.Now)
				return;
			NSNotificationCenter.DefaultCenter.PostNotificationName (WillTerminateNotification, this);
			terminated = true;
		}

		internal void Show (NSWindow window, bool main)
		{
			if (!window.IsVisible)
				Console.WriteLine ("Window: " + window.Title);
			window.IsVisible = true;
			windows.Remove (window);
			windows.Add (window);
			KeyWindow = window;
			if (main)
				MainWindow = window;
		}

		internal void Hide (NSWindow window)
		{
			window.IsVisible = false;
			if (KeyWindow == window)
				KeyWindow = windows.LastOrDefault (w => w.IsVisible);
			if (MainWindow == window)
				MainWindow = null;
		}

		internal void Closed (NSWindow window)
		{
			Hide (window);
			windows.Remove (window);
			if (!windows.Any (w => w.IsVisible) && (Delegate?.ApplicationShouldTerminateAfterLastWindowClosed (this) ?? false))
				Terminate (this);
		}
	}

	public class NSWindow : NSResponder
	{
		NSView contentView;
		CGRect frame;

		public NSWindow (IntPtr handle) : base (handle) { ContentView = new NSView (); }
		public NSWindow (NSCoder coder) : base (coder) { ContentView = new NSView (); }

		public NSView ContentView {
			get => contentView;
			internal set {
				contentView = value;
				value.ContentWindow = this;
			}
		}

		public string Title { get; set; } = "";
		public NSToolbar Toolbar { get; internal set; }
		public CGRect Frame => frame;
		public NSScreen Screen => NSScreen.MainScreen;
		public NSObject WeakDelegate { get; set; }
		public NSAppearance Appearance { get; set; }
		public bool AcceptsMouseMovedEvents { get; set; }
		public bool IsOpaque { get; set; } = true;
		public bool HasShadow { get; set; } = true;
		public NSColor BackgroundColor { get; set; }
		public NSWindowStyle StyleMask { get; set; } = NSWindowStyle.Titled | NSWindowStyle.Closable;
		public bool IsVisible { get; internal set; }
		public NSResponder FirstResponder { get; private set; }

		public NSObject Delegate {
			get => WeakDelegate;
			set => WeakDelegate = value;
		}

		public bool MakeFirstResponder (NSResponder aResponder)
		{
			FirstResponder = aResponder;
			return true;
		}

		/// <summary>Also sizes the content view and tells the delegate (windowDidResize:).</summary>
		public void SetFrame (CGRect frameRect, bool display)
		{
			frame = frameRect;
			contentView.Frame = new CGRect (0, 0, frameRect.Width, frameRect.Height);
			Selectors.Send (WeakDelegate, "windowDidResize:", new NSNotification ("NSWindowDidResizeNotification", this));
		}

		public virtual void Center () { }

		public void MakeKeyAndOrderFront (NSObject sender) => NSApplication.SharedApplication.Show (this, main: true);

		public void OrderOut (NSObject sender) => NSApplication.SharedApplication.Hide (this);

		public virtual void Close () => NSApplication.SharedApplication.Closed (this);

		/// <summary>The close button: closes unless the delegate's windowShouldClose: says no.</summary>
		public void PerformClose (NSObject sender)
		{
			if (Selectors.Send (WeakDelegate, "windowShouldClose:", this) is bool shouldClose && !shouldClose)
				return;
			Close ();
		}
	}

	/// <summary>Sends Objective-C style actions to the methods exported under their selectors.</summary>
	static class Selectors
	{
		/// <summary>A click ends with the mouse up: that is the event being handled while its action is sent.</summary>
		internal static void Click () => NSEvent.MouseEvent (NSEventType.LeftMouseUp, CGPoint.Empty, 0, 0, 0, null, 0, 1, 0);

		/// <summary>A control's or menu item's action: its Activated handlers, then its nib action.</summary>
		internal static void Send (NSObject sender, EventHandler activated, NSObject target, string action)
		{
			activated?.Invoke (sender, EventArgs.Empty);
			if (action != null)
				Send (target, action, sender);
		}

		internal static object Send (NSObject target, string selector, NSObject sender)
		{
			const BindingFlags flags = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;
			for (var type = target?.GetType (); type != null; type = type.BaseType) {
				var method = type.GetMethods (flags).FirstOrDefault (m => m.GetCustomAttributes<ExportAttribute> ().Any (e => e.Selector == selector));
				if (method != null)
					return method.Invoke (target, method.GetParameters ().Length == 1 ? new object[] { sender } : null);
			}
			return null;
		}
	}

	/// <summary>Lines from standard input, read by one background reader while the app runs.</summary>
	static class ConsoleInput
	{
		static BlockingCollection<string> lines;

		/// <summary>Reads standard input itself: a reader blocked in Console.In would hold up the console's output.</summary>
		internal static void StartPump ()
		{
			lines = new BlockingCollection<string> ();
			var input = new System.IO.StreamReader (Console.OpenStandardInput ());
			new Thread (() => {
				string line;
				while ((line = input.ReadLine ()) != null)
					lines.Add (line);
				lines.CompleteAdding ();
			}) { IsBackground = true }.Start ();
		}

		/// <summary>The next line, waiting for it; null at the end of input.</summary>
		internal static string ReadLine ()
		{
			if (lines == null)
				return Console.In.ReadLine ();
			return lines.TryTake (out var line, Timeout.Infinite) ? line : null;
		}

		internal static bool TryTake (out string line, out bool ended)
		{
			ended = lines.IsCompleted;
			return lines.TryTake (out line);
		}
	}

	/// <summary>What the user at the console chooses by typing a title.</summary>
	static class TheUser
	{
		static IEnumerable<NSMenuItem> Items (NSMenu menu) => menu == null ? Enumerable.Empty<NSMenuItem> () : menu.Items.SelectMany (i => new[] { i }.Concat (Items (i.Submenu)));

		internal static void Choose (string line, NSWindow window, bool withMenus)
		{
			var title = line.Trim ();
			var item = withMenus ? Items (NSApplication.SharedApplication.MainMenu).FirstOrDefault (i => i.Title == title && i.Usable) : null;
			if (item != null) {
				item.Menu.PerformActionForItem (Array.IndexOf (item.Menu.Items, item));
				return;
			}
			var views = window == null ? Enumerable.Empty<NSView> () : window.ContentView.SelfAndDescendants ();
			if (window?.Toolbar != null && window.Toolbar.Visible)
				views = views.Concat (window.Toolbar.Items.Where (i => i.View != null).SelectMany (i => i.View.SelfAndDescendants ()));
			var button = views.OfType<NSButton> ().FirstOrDefault (b => b.Title == title && b.Enabled && !b.HiddenOrHasHiddenAncestor);
			if (button != null)
				button.PerformClick (null);
			else
				Console.WriteLine ($"Nothing titled \"{title}\" can be chosen now.");
		}
	}
}
