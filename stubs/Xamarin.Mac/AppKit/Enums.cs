// Stand-in for Apple's AppKit framework: the enumerations and constants the app names.
using System;
using Foundation;

namespace AppKit
{
	public enum NSLayoutAttribute : long { NoAttribute = 0, Left, Right, Top, Bottom, Leading, Trailing, Width, Height, CenterY }

	public enum NSLayoutRelation : long { Equal = 0 }

	public enum NSCellStateValue : long { Off = 0, On = 1 }

	public enum NSTextAlignment : ulong { Left = 0, Center = 2 }

	public enum NSImageScale : ulong { ProportionallyDown = 0, None = 2, ProportionallyUpOrDown }

	public enum NSCellImagePosition : ulong { ImageOnly = 1, ImageLeft }

	public enum NSButtonType : ulong { Toggle = 2, Switch, Radio, MomentaryChange, MomentaryPushIn = 7 }

	[Flags]
	public enum NSEventModifierMask : ulong { ShiftKeyMask = 1 << 17, CommandKeyMask = 1 << 20 }

	public enum NSEventType : ulong { LeftMouseDown = 1, LeftMouseUp = 2, LeftMouseDragged = 6, MouseEntered = 8, MouseExited = 9, KeyDown = 10 }

	[Flags]
	public enum NSTrackingAreaOptions : ulong { MouseEnteredAndExited = 1, ActiveAlways = 0x80 }

	public enum NSAlertStyle : ulong { Warning = 0, Informational = 1 }

	public enum NSAlertButtonReturn : long { First = 1000 }

	public enum NSModalResponse : long { Cancel = 0, OK = 1, Stop = -1000 }

	public enum NSApplicationTerminateReply : ulong { Cancel = 0, Now = 1 }

	[Flags]
	public enum NSViewResizingMask : ulong { WidthSizable = 2, HeightSizable = 16 }

	public enum NSFocusRingType : ulong { None = 1 }

	public enum NSTableViewSelectionHighlightStyle : long { None = -1 }

	public enum NSProgressIndicatorStyle : ulong { Spinning = 1 }

	[Flags]
	public enum NSWindowStyle : ulong { Borderless = 0, Titled = 1, Closable = 2 }

	[Flags]
	public enum NSWorkspaceLaunchOptions : ulong { Async = 0x10000, AllowingClassicStartup = 0x20000 }

	public enum NSUnderlineStyle : long { Single = 1 }

	public static class NSStringAttributeKey
	{
		public static readonly NSString ForegroundColor = new NSString ("NSColor");
		public static readonly NSString Font = new NSString ("NSFont");
		public static readonly NSString ParagraphStyle = new NSString ("NSParagraphStyle");
		public static readonly NSString UnderlineColor = new NSString ("NSUnderlineColor");
		public static readonly NSString UnderlineStyle = new NSString ("NSUnderline");
	}

	public class NSParagraphStyle : NSObject
	{
		public NSTextAlignment Alignment { get; set; }
	}

	public class NSMutableParagraphStyle : NSParagraphStyle { }

	public class NSFont : NSObject
	{

		/// <summary>
		/// Any name and size give a new, empty font in this stub, unlike AppKit, which returns null
		/// when it has no font of that name.
		/// </summary>
		public static NSFont FromFontName (string fontName, nfloat fontSize) => new NSFont ();
	}

	public class NSAppearance : NSObject
	{
		public static readonly NSString NameVibrantDark = new NSString ("NSAppearanceNameVibrantDark");


		public static NSAppearance GetAppearance (NSString name) => new NSAppearance ();
	}
}
