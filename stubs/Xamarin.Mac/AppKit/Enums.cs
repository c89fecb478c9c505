// Stand-in for Apple's AppKit framework: the enumerations and constants the app names.
using System;
using Foundation;

namespace AppKit
{
	public enum NSLayoutAttribute : long { NoAttribute = 0, Left, Right, Top, Bottom, Leading, Trailing, Width, Height, CenterX, CenterY }

	public enum NSLayoutRelation : long { LessThanOrEqual = -1, Equal = 0, GreaterThanOrEqual = 1 }

	public enum NSCellStateValue : long { Mixed = -1, Off = 0, On = 1 }

	public enum NSTextAlignment : ulong { Left = 0, Right = 1, Center = 2, Justified = 3, Natural = 4 }

	public enum NSImageScale : ulong { ProportionallyDown = 0, AxesIndependently, None, ProportionallyUpOrDown }

	public enum NSCellImagePosition : ulong { NoImage = 0, ImageOnly, ImageLeft, ImageRight, ImageBelow, ImageAbove, ImageOverlaps }

	public enum NSButtonType : ulong { MomentaryLightButton = 0, PushOnPushOff, Toggle, Switch, Radio, MomentaryChange, OnOff, MomentaryPushIn }

	[Flags]
	public enum NSEventModifierMask : ulong { ShiftKeyMask = 1 << 17, ControlKeyMask = 1 << 18, AlternateKeyMask = 1 << 19, CommandKeyMask = 1 << 20 }

	public enum NSEventType : ulong { LeftMouseDown = 1, LeftMouseUp = 2, MouseMoved = 5, LeftMouseDragged = 6, MouseEntered = 8, MouseExited = 9, KeyDown = 10, KeyUp = 11 }

	[Flags]
	public enum NSTrackingAreaOptions : ulong { MouseEnteredAndExited = 1, MouseMoved = 2, CursorUpdate = 4, ActiveWhenFirstResponder = 0x10, ActiveInKeyWindow = 0x20, ActiveInActiveApp = 0x40, ActiveAlways = 0x80 }

	public enum NSAlertStyle : ulong { Warning = 0, Informational = 1, Critical = 2 }

	public enum NSAlertButtonReturn : long { First = 1000, Second = 1001, Third = 1002 }

	public enum NSModalResponse : long { Cancel = 0, OK = 1, Stop = -1000 }

	public enum NSApplicationTerminateReply : ulong { Cancel = 0, Now = 1, Later = 2 }

	[Flags]
	public enum NSViewResizingMask : ulong { NotSizable = 0, MinXMargin = 1, WidthSizable = 2, MaxXMargin = 4, MinYMargin = 8, HeightSizable = 16, MaxYMargin = 32 }

	public enum NSFocusRingType : ulong { Default = 0, None = 1, Exterior = 2 }

	public enum NSTableViewSelectionHighlightStyle : long { None = -1, Regular = 0, SourceList = 1 }

	public enum NSProgressIndicatorStyle : ulong { Bar = 0, Spinning = 1 }

	[Flags]
	public enum NSWindowStyle : ulong { Borderless = 0, Titled = 1, Closable = 2, Miniaturizable = 4, Resizable = 8 }

	[Flags]
	public enum NSWorkspaceLaunchOptions : ulong { Default = 0x10000, Async = 0x10000, AllowingClassicStartup = 0x20000 }

	public enum NSUnderlineStyle : long { None = 0, Single = 1 }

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
		public string FontName { get; private set; }
		public nfloat PointSize { get; private set; }

		public static NSFont FromFontName (string fontName, nfloat fontSize) => new NSFont { FontName = fontName, PointSize = fontSize };
	}

	public class NSAppearance : NSObject
	{
		public static readonly NSString NameVibrantDark = new NSString ("NSAppearanceNameVibrantDark");

		public string Name { get; private set; }

		public static NSAppearance GetAppearance (NSString name) => new NSAppearance { Name = name };
	}
}
