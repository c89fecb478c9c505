// Stand-in for Apple's AppKit framework: view and window controllers and the nib loader, which
// reads Resources/<name>.xib (Interface Builder's XML, only the elements and attributes the
// app's nibs use), makes its objects, sets outlets, actions and bindings, then wakes them.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Xml.Linq;
using CoreGraphics;
using Foundation;
using ObjCRuntime;

namespace AppKit
{
	public class NSViewController : NSResponder
	{
		readonly string nibName;
		NSView view;
		bool loading;

		public NSViewController () { }
		public NSViewController (IntPtr handle) : base (handle) { }
		public NSViewController (NSCoder coder) : base (coder) { }
		public NSViewController (string nibNameOrNull, NSBundle nibBundleOrNull) { nibName = nibNameOrNull; }

		/// <summary>Loads the nib, with this controller as its File's Owner, on first use.</summary>
		[Outlet]
		public NSView View {
			get {
				if (view == null && nibName != null && !loading) {
					loading = true;
					NSBundle.MainBundle.LoadNibNamed (nibName, this, out _);
				}
				// When the nib leaves the view outlet unset, this returns null, whereas AppKit
				// raises an exception on loading the view.
				return view;
			}
			set => view = value;
		}
	}

	public class NSWindowController : NSResponder
	{
		readonly string windowNibName;
		NSWindow window;
		bool loading;

		public NSWindowController (IntPtr handle) : base (handle) { }
		public NSWindowController (NSCoder coder) : base (coder) { }
		public NSWindowController (string windowNibName) { this.windowNibName = windowNibName; }

		/// <summary>Loads the nib, with this controller as its File's Owner, on first use, then calls WindowDidLoad.</summary>
		[Outlet]
		public NSWindow Window {
			get {
				if (window == null && windowNibName != null && !loading) {
					loading = true;
					NSBundle.MainBundle.LoadNibNamed (windowNibName, this, out _);
					WindowDidLoad ();
				}
				return window;
			}
			set => window = value;
		}

		public virtual void WindowDidLoad () { }

		public void ShowWindow (NSObject sender) => Window.MakeKeyAndOrderFront (sender);

		public void Close () => Window.Close ();
	}

	sealed class Nib
	{
		static readonly Dictionary<string, Type> elementTypes = new Dictionary<string, Type> {
			["view"] = typeof (NSView), ["customView"] = typeof (NSView),
			["button"] = typeof (NSButton), ["textField"] = typeof (NSTextField), ["popUpButton"] = typeof (NSPopUpButton),
			["menu"] = typeof (NSMenu), ["menuItem"] = typeof (NSMenuItem), ["toolbar"] = typeof (NSToolbar),
			["toolbarItem"] = typeof (NSToolbarItem), ["imageView"] = typeof (NSImageView), ["slider"] = typeof (NSSlider),
			["box"] = typeof (NSBox), ["collectionView"] = typeof (NSCollectionView), ["collectionViewItem"] = typeof (NSCollectionViewItem),
			["arrayController"] = typeof (NSArrayController), ["constraint"] = typeof (NSLayoutConstraint),
		};

		static readonly Dictionary<string, XDocument> documents = new Dictionary<string, XDocument> ();

		readonly XDocument document;
		readonly NSObject owner;
		readonly Dictionary<string, NSObject> objects = new Dictionary<string, NSObject> ();
		readonly List<(NSObject Object, XElement Element)> built = new List<(NSObject, XElement)> ();

		Nib (XDocument document, NSObject owner)
		{
			this.document = document;
			this.owner = owner;
		}

		/// <summary>
		/// Reads the nib's XML source text, which is parsed once per name and kept, whereas AppKit
		/// loads compiled nib files from the bundle.
		/// </summary>
		internal static NSArray Load (string name, NSObject owner)
		{
			XDocument document;
			lock (documents) {
				if (!documents.TryGetValue (name, out document))
					documents [name] = document = XDocument.Load (Path.Combine (NSBundle.MainBundle.ResourcePath, name + ".xib"));
			}
			var nib = new Nib (document, owner);
			var roots = document.Root.Element ("objects").Elements ().Where (e => !((string)e.Attribute ("id")).StartsWith ("-")).ToList ();
			var topLevel = roots.Select (nib.Build).ToArray ();
			nib.Connect (document.Root.Element ("objects").Elements ().Where (e => (string)e.Attribute ("id") == "-2"));
			nib.Wake ();
			owner?.AwakeFromNib ();
			return NSArray.FromNSObjects (topLevel);
		}

		/// <summary>A fresh copy of a collection view's item prototype and its view.</summary>
		internal static NSCollectionViewItem Copy (NSCollectionViewItem prototype)
		{
			var (document, element, owner) = prototype.Template;
			var viewId = (string)element.Element ("connections")?.Elements ("outlet").First (o => (string)o.Attribute ("property") == "view").Attribute ("destination");
			var nib = new Nib (document, owner);
			var item = (NSCollectionViewItem)nib.Build (element);
			nib.Build (document.Descendants ().First (e => (string)e.Attribute ("id") == viewId));
			nib.Connect (Enumerable.Empty<XElement> ());
			nib.Wake ();
			return item;
		}

		NSObject Resolve (string id)
		{
			switch (id) {
			case "-2":
				return owner;
			default:
				return objects.TryGetValue (id, out var found) ? found : null;
			}
		}

		NSObject Build (XElement element)
		{
			var type = (string)element.Attribute ("customClass") is string custom ? Class.Lookup (custom) : elementTypes [element.Name.LocalName];
			var obj = element.Name.LocalName == "constraint"
				? NSLayoutConstraint.Create (null, 0, 0, null, 0, 1, Number (element, "constant"))
				: Construct (type);
			if ((string)element.Attribute ("id") is string id)
				objects [id] = obj;
			built.Add ((obj, element));
			if (obj is NSCollectionViewItem item)
				item.Template = (document, element, owner);
			Configure (obj, element);
			return obj;
		}

		/// <summary>As a nib does: initWithCoder: where the class has it, else the handle or plain constructor.</summary>
		static NSObject Construct (Type type)
		{
			const BindingFlags flags = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic;
			var coder = type.GetConstructor (flags, null, new[] { typeof (NSCoder) }, null);
			if (coder != null)
				return (NSObject)coder.Invoke (new object[] { new NSCoder () });
			var handle = type.GetConstructor (flags, null, new[] { typeof (IntPtr) }, null);
			if (handle != null)
				return (NSObject)handle.Invoke (new object[] { IntPtr.Zero });
			return (NSObject)Activator.CreateInstance (type, true);
		}

		static nfloat Number (XElement element, string attribute) => (nfloat)double.Parse ((string)element.Attribute (attribute) ?? "0", CultureInfo.InvariantCulture);

		void Configure (NSObject obj, XElement element)
		{
			var title = (string)element.Attribute ("title");
			switch (obj) {
			case NSWindow window:
				window.Title = title ?? "";
				break;
			case NSMenu menu:
				menu.Title = title ?? "";
				break;
			case NSMenuItem menuItem:
				menuItem.Title = title ?? "";
				menuItem.Enabled = (string)element.Attribute ("enabled") != "NO";
				break;
			case NSToolbarItem toolbarItem:
				toolbarItem.Label = (string)element.Attribute ("label") ?? "";
				break;
			case NSSlider slider:
				slider.MinValue = Number (element, "minValue");
				slider.MaxValue = Number (element, "maxValue");
				slider.DoubleValue = Number (element, "doubleValue");
				break;
			case NSButton button:
				button.Title = title ?? "";
				var buttonType = (string)element.Attribute ("type");
				if (buttonType != null)
					button.SetButtonType ((NSButtonType)Enum.Parse (typeof (NSButtonType), buttonType, true));
				break;
			}

			foreach (var child in element.Elements ()) {
				var key = (string)child.Attribute ("key");
				switch (child.Name.LocalName) {
				case "rect" when obj is NSView v:
					v.Frame = Rect (child);
					break;
				case "rect" when obj is NSWindow w:
					w.SetFrame (Rect (child), false);
					break;
				case "size" when obj is NSCollectionView collection:
					collection.MinItemSize = new CGSize (Number (child, "width"), Number (child, "height"));
					break;
				case "subviews":
					foreach (var sub in child.Elements ())
						((NSView)obj).AddSubview ((NSView)Build (sub));
					break;
				case "constraints":
					foreach (var constraint in child.Elements ())
						((NSView)obj).AddConstraint ((NSLayoutConstraint)Build (constraint));
					break;
				case "items" when obj is NSMenu menu:
					foreach (var item in child.Elements ())
						menu.AddItem ((NSMenuItem)Build (item));
					break;
				case "items" when obj is NSToolbar toolbar:
					foreach (var item in child.Elements ())
						toolbar.AddItem ((NSToolbarItem)Build (item));
					break;
				case "connections":
					break;
				default:
					var part = Build (child);
					switch (key) {
					case "contentView":
						((NSWindow)obj).ContentView = (NSView)part;
						break;
					case "toolbar":
						((NSWindow)obj).Toolbar = (NSToolbar)part;
						break;
					case "submenu":
						((NSMenuItem)obj).Submenu = (NSMenu)part;
						break;
					case "menu":
						((NSPopUpButton)obj).Menu = (NSMenu)part;
						((NSPopUpButton)obj).SelectItem (0);
						break;
					case "view":
						((NSToolbarItem)obj).View = (NSView)part;
						break;
					default:
						throw new InvalidDataException ($"<{child.Name.LocalName} key=\"{key}\"> has no place in <{element.Name.LocalName}>.");
					}
					break;
				}
			}
		}

		static CGRect Rect (XElement rect) => new CGRect (Number (rect, "x"), Number (rect, "y"), Number (rect, "width"), Number (rect, "height"));

		void Connect (IEnumerable<XElement> extra)
		{
			foreach (var (obj, element) in built.Select (b => (b.Object, b.Element)).Concat (extra.Select (e => (Resolve ("-2"), e))).ToList ()) {
				if (obj == null)
					continue;
				foreach (var connection in element.Element ("connections")?.Elements () ?? Enumerable.Empty<XElement> ()) {
					var destination = Resolve ((string)connection.Attribute ("destination") ?? (string)connection.Attribute ("target"));
					switch (connection.Name.LocalName) {
					case "outlet":
						SetOutlet (obj, (string)connection.Attribute ("property"), destination);
						break;
					case "action" when obj is NSControl control:
						control.Target = destination;
						control.Action = (string)connection.Attribute ("selector");
						break;
					case "action" when obj is NSMenuItem item:
						item.Target = destination;
						item.Action = (string)connection.Attribute ("selector");
						break;
					case "binding":
						obj.Bind ((string)connection.Attribute ("name"), destination, (string)connection.Attribute ("keyPath"));
						break;
					}
				}
			}
		}

		void Wake ()
		{
			foreach (var (obj, _) in built)
				obj.AwakeFromNib ();
		}

		static void SetOutlet (NSObject obj, string name, NSObject value)
		{
			const BindingFlags flags = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;
			for (var type = obj.GetType (); type != null; type = type.BaseType) {
				var outlets = type.GetProperties (flags).Where (p => p.IsDefined (typeof (OutletAttribute)) && p.CanWrite).ToList ();
				var property = outlets.FirstOrDefault (p => p.Name == name) ?? outlets.FirstOrDefault (p => string.Equals (p.Name, name, StringComparison.OrdinalIgnoreCase));
				if (property != null) {
					property.SetValue (obj, value);
					return;
				}
			}
			throw new InvalidDataException ($"{obj.GetType ().Name} has no outlet {name}.");
		}
	}
}

namespace Foundation
{
	public partial class NSBundle
	{
		/// <summary>
		/// Always returns true here and lets a missing or malformed file throw, whereas AppKit
		/// returns false when the nib can't be loaded.
		/// </summary>
		public bool LoadNibNamed (string nibName, NSObject owner, out NSArray topLevelObjects)
		{
			topLevelObjects = AppKit.Nib.Load (nibName, owner);
			return true;
		}
	}
}

namespace ObjCRuntime
{
	/// <summary>Finds the managed type registered under an Objective-C class name.</summary>
	internal static class Class
	{
		static readonly Dictionary<string, Type> registered = new Dictionary<string, Type> ();

		internal static Type Lookup (string name)
		{
			lock (registered) {
				if (!registered.TryGetValue (name, out var type)) {
					type = Assemblies ().SelectMany (a => a.GetTypes ())
						.FirstOrDefault (t => t.GetCustomAttribute<RegisterAttribute> (false)?.Name == name)
						?? throw new TypeLoadException ($"No class is registered as {name}.");
					registered [name] = type;
				}
				return type;
			}
		}

		/// <summary>This assembly and those beside the app that use it.</summary>
		static IEnumerable<Assembly> Assemblies ()
		{
			var self = typeof (NSObject).Assembly;
			yield return self;
			foreach (var file in Directory.GetFiles (AppContext.BaseDirectory, "*.dll")) {
				Assembly assembly;
				try {
					assembly = Assembly.LoadFrom (file);
				} catch (BadImageFormatException) {
					continue;
				}
				if (assembly.GetReferencedAssemblies ().Any (r => r.Name == self.GetName ().Name))
					yield return assembly;
			}
		}
	}
}
