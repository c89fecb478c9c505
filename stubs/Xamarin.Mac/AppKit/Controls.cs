// Stand-in for Apple's AppKit framework: cells, controls, menus and toolbars. They hold their
// state and send their actions; PerformClick and PerformActionForItem are how a caller acts as
// the user.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using CoreGraphics;
using Foundation;

namespace AppKit
{
	public class NSCell : NSObject
	{
		internal NSCell () { }
		internal NSCell (IntPtr handle) : base (handle) { }

		public NSAttributedString AttributedTitle { get; set; } = new NSAttributedString ("");

		public string Title {
			get => AttributedTitle.Value;
			set => AttributedTitle = new NSAttributedString (value);
		}

		public NSImage Image { get; set; }
		public NSCellStateValue State { get; set; }
		public bool Bordered { get; set; } = true;
		public NSView ControlView { get; internal set; }
		internal NSButtonType ButtonType = NSButtonType.MomentaryPushIn;
	}

	public class NSButtonCell : NSCell
	{
		public NSButtonCell () { }
		public NSButtonCell (IntPtr handle) : base (handle) { }

		public NSImage AlternateImage { get; set; }
		public NSImageScale ImageScale { get; set; }
		public NSCellImagePosition ImagePosition { get; set; }
		public NSColor BackgroundColor { get; set; }

		/// <summary>
		/// Draws nothing in this stub; AppKit's Highlight draws the cell in its highlighted or
		/// normal look.
		/// </summary>
		public virtual void Highlight (bool flag, CGRect withFrame, NSView inView) { }
	}

	public class NSSliderCell : NSCell
	{
		public double MinValue { get; set; }
		public double MaxValue { get; set; } = 1;
		public double DoubleValue { get; set; }

		/// <summary>
		/// Both draw nothing here, where AppKit draws the slider's knob and bar.
		/// </summary>
		public virtual void DrawKnob (CGRect knobRect) { }
		public virtual void DrawBar (CGRect aRect, bool flipped) { }

		/// <summary>A knob as high as the control, at the value's place along it.</summary>
		public CGRect KnobRectFlipped (bool flipped)
		{
			// The flipped argument is ignored here, so the rectangle is the same for flipped and
			// unflipped views, unlike AppKit.
			var bounds = ControlView?.Bounds ?? CGRect.Empty;
			var share = MaxValue > MinValue ? (DoubleValue - MinValue) / (MaxValue - MinValue) : 0;
			return new CGRect ((bounds.Width - bounds.Height) * share, 0, bounds.Height, bounds.Height);
		}
	}

	public class NSControl : NSView
	{
		NSCell cell;
		string stringValue = "";
		double doubleValue;
		NSAttributedString attributedValue;

		internal NSControl () { }
		internal NSControl (IntPtr handle) : base (handle) { }
		internal NSControl (NSCoder coder) : base (coder) { }
		internal NSControl (CGRect frameRect) : base (frameRect) { }

		public NSCell Cell {
			get => cell ?? (Cell = new NSButtonCell ());
			set {
				cell = value;
				cell.ControlView = this;
			}
		}

		public bool Enabled { get; set; } = true;

		public event EventHandler Activated;

		internal NSObject Target;
		internal string Action;

		public virtual string StringValue {
			get => stringValue;
			set {
				stringValue = value ?? "";
				attributedValue = null;
				double.TryParse (stringValue, NumberStyles.Float, CultureInfo.InvariantCulture, out doubleValue);
			}
		}

		public virtual double DoubleValue {
			get => doubleValue;
			set {
				doubleValue = value;
				stringValue = value.ToString (CultureInfo.InvariantCulture);
			}
		}

		public int IntValue {
			get => (int)Math.Round (DoubleValue);
			set => DoubleValue = value;
		}

		public float FloatValue {
			get => (float)DoubleValue;
			set => DoubleValue = value;
		}

		public NSAttributedString AttributedStringValue {
			get => attributedValue ?? new NSAttributedString (StringValue);
			set {
				StringValue = value.Value;
				attributedValue = value;
			}
		}

		/// <summary>Acts as a click that ends with the mouse up: the action is sent, if enabled.</summary>
		public virtual void PerformClick (NSObject sender)
		{
			if (!Enabled)
				return;
			Selectors.Click ();
			SendAction ();
		}

		internal void SendAction () => Selectors.Send (this, Activated, Target, Action);
	}

	public class NSButton : NSControl
	{
		internal NSButton () { }
		public NSButton (IntPtr handle) : base (handle) { }
		public NSButton (NSCoder coder) : base (coder) { }
		public NSButton (CGRect frameRect) : base (frameRect) { }

		public string Title {
			get => Cell.Title;
			set => Cell.Title = value;
		}

		public NSAttributedString AttributedTitle {
			get => Cell.AttributedTitle;
			set => Cell.AttributedTitle = value;
		}

		public NSImage Image {
			get => Cell.Image;
			set => Cell.Image = value;
		}

		public NSCellStateValue State {
			get => Cell.State;
			set => Cell.State = value;
		}

		public string KeyEquivalent { get; set; } = "";
		public NSEventModifierMask KeyEquivalentModifierMask { get; set; }
		public bool ShowsBorderOnlyWhileMouseInside { get; set; }

		public void SetButtonType (NSButtonType aType) => Cell.ButtonType = aType;

		/// <summary>Toggle and switch buttons flip their state, radio buttons turn on.</summary>
		public override void PerformClick (NSObject sender)
		{
			if (!Enabled)
				return;
			switch (Cell.ButtonType) {
			case NSButtonType.Toggle:
			case NSButtonType.Switch:
				State = State == NSCellStateValue.On ? NSCellStateValue.Off : NSCellStateValue.On;
				break;
			case NSButtonType.Radio:
				State = NSCellStateValue.On;
				break;
			}
			base.PerformClick (sender);
		}
	}

	public class NSTextField : NSControl
	{
		public NSTextField (IntPtr handle) : base (handle) { }
		public NSTextField (NSCoder coder) : base (coder) { }
		public NSTextField (CGRect frameRect) : base (frameRect) { }

		public NSColor TextColor { get; set; }
		public NSColor BackgroundColor { get; set; }
		/// <summary>
		/// Fields start not editable here, while AppKit makes a field created with a frame
		/// editable.
		/// </summary>
		public bool Editable { get; set; }
		public bool Bezeled { get; set; } = true;
		public bool DrawsBackground { get; set; }

		/// <summary>Nothing is typed into a field here, so editing never begins.</summary>
		public event EventHandler EditingBegan { add { } remove { } }
	}

	public class NSPopUpButton : NSButton
	{
		NSMenu menu;

		public NSPopUpButton (NSCoder coder) : base (coder) { Menu = new NSMenu (); }

		public NSMenu Menu {
			get => menu;
			internal set {
				menu = value;
				menu.PopUp = this;
			}
		}

		public NSMenuItem SelectedItem { get; private set; }

		public nint IndexOfSelectedItem => Array.IndexOf (Menu.Items, SelectedItem);

		public void SelectItem (NSMenuItem item)
		{
			SelectedItem = item;
			Title = item?.Title ?? "";
		}

		public void SelectItem (string title) => SelectItem (Menu.ItemWithTitle (title));

		public void SelectItem (nint index) => SelectItem (index >= 0 && index < Menu.Items.Length ? Menu.Items [index] : null);

		public void AddItems (string[] itemTitles)
		{
			foreach (var title in itemTitles)
				Menu.AddItem (new NSMenuItem (title));
			if (SelectedItem == null)
				SelectItem (0);
		}

		public void RemoveAllItems ()
		{
			Menu.RemoveAllItems ();
			SelectItem ((NSMenuItem)null);
		}

		public void SetTitle (string aString) => Title = aString;
	}

	public class NSSlider : NSControl
	{
		public NSSlider () { }
		public NSSlider (IntPtr handle) : base (handle) { }
		public NSSlider (NSCoder coder) : base (coder) { }
		public NSSlider (CGRect frameRect) : base (frameRect) { }

		public double MinValue { get; set; }
		public double MaxValue { get; set; } = 1;

		public override double DoubleValue {
			get => base.DoubleValue;
			set => base.DoubleValue = Math.Min (Math.Max (value, MinValue), MaxValue);
		}
	}

	public class NSImageView : NSControl
	{
		NSImage image;

		public NSImageView (IntPtr handle) : base (handle) { }
		public NSImageView (NSCoder coder) : base (coder) { }
		public NSImageView (CGRect frameRect) : base (frameRect) { }

		public virtual NSImage Image {
			get => image;
			set => image = value;
		}

		public NSImageScale ImageScaling { get; set; }
	}

	public class NSBox : NSView
	{
		public NSBox () { }
		public NSBox (IntPtr handle) : base (handle) { }
		public NSBox (NSCoder coder) : base (coder) { }
		public NSBox (CGRect frameRect) : base (frameRect) { }

		public NSColor BorderColor { get; set; }
		public NSColor FillColor { get; set; }
	}

	public class NSProgressIndicator : NSView
	{
		public NSProgressIndicatorStyle Style { get; set; }
		public bool Indeterminate { get; set; }
		public double MinValue { get; set; }
		/// <summary>
		/// MaxValue starts at 0 here, where AppKit's progress indicator starts at 100.
		/// </summary>
		public double MaxValue { get; set; }
		public double DoubleValue { get; set; }

		/// <summary>
		/// Both do nothing here; AppKit starts and stops the indicator's animation.
		/// </summary>
		public void StartAnimation (NSObject sender) { }
		public void StopAnimation (NSObject sender) { }
	}

	public class NSClipView : NSView
	{
		NSView documentView;

		public NSClipView (CGRect frameRect) : base (frameRect) { }

		public NSView DocumentView {
			get => documentView;
			set {
				documentView = value;
				AddSubview (value);
			}
		}
	}

	public class NSMenu : NSObject
	{
		readonly List<NSMenuItem> items = new List<NSMenuItem> ();

		public NSMenu () { }

		public string Title { get; set; } = "";

		public NSMenuItem[] Items => items.ToArray ();

		internal NSMenuItem SupermenuItem;
		internal NSPopUpButton PopUp;

		public void AddItem (NSMenuItem newItem)
		{
			newItem.Menu = this;
			items.Add (newItem);
		}

		public void RemoveItem (NSMenuItem item) => items.Remove (item);

		public void RemoveAllItems () => items.Clear ();

		public NSMenuItem ItemWithTitle (string aString) => items.FirstOrDefault (i => i.Title == aString);

		/// <summary>
		/// Chooses the item as the user would. In a pop-up button's menu it becomes the selection,
		/// and an item with no action of its own sends the button's.
		/// </summary>
		public void PerformActionForItem (nint index)
		{
			var item = items [(int)index];
			if (!item.Enabled)
				return;
			Selectors.Click ();
			PopUp?.SelectItem (item);
			if (PopUp != null && !item.HasAction)
				PopUp.SendAction ();
			else
				item.Perform ();
		}
	}

	public class NSMenuItem : NSObject
	{
		NSMenu submenu;

		public NSMenuItem () { }
		public NSMenuItem (string title) { Title = title; }

		public string Title { get; set; } = "";
		public NSImage Image { get; set; }
		public bool Enabled { get; set; } = true;
		public bool Hidden { get; set; }
		public string KeyEquivalent { get; set; } = "";
		public NSEventModifierMask KeyEquivalentModifierMask { get; set; }
		public NSMenu Menu { get; internal set; }

		public NSMenu Submenu {
			get => submenu;
			internal set {
				submenu = value;
				submenu.SupermenuItem = this;
			}
		}

		public event EventHandler Activated;

		internal NSObject Target;
		internal string Action;

		/// <summary>Enabled, shown, and inside enabled menus.</summary>
		internal bool Usable => Enabled && !Hidden && (Menu?.SupermenuItem?.Usable ?? true);

		internal bool HasAction => Activated != null || Action != null;

		internal void Perform () => Selectors.Send (this, Activated, Target, Action);
	}

	public class NSToolbar : NSObject
	{
		readonly List<NSToolbarItem> items = new List<NSToolbarItem> ();

		public bool Visible { get; set; } = true;
		public bool AllowsUserCustomization { get; set; }

		public NSToolbarItem[] Items => items.ToArray ();

		internal void AddItem (NSToolbarItem item) => items.Add (item);

		public void RemoveItem (nint index) => items.RemoveAt ((int)index);
	}

	public class NSToolbarItem : NSObject
	{
		public string Label { get; internal set; } = "";
		public NSView View { get; internal set; }
	}

	public class NSTableColumn : NSObject
	{
		/// <summary>
		/// The identifier is dropped in this stub; AppKit keeps it as the column's Identifier.
		/// </summary>
		public NSTableColumn (string identifier) { }

	}
}
