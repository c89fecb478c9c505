// Stand-in for Apple's AppKit framework: responders, views, events, tracking areas and layout
// constraints. Views hold their state and raise their events; nothing is rendered and
// constraints are stored, not solved.
using System;
using System.Collections.Generic;
using System.Linq;
using CoreAnimation;
using CoreGraphics;
using Foundation;

namespace AppKit
{
	public class NSResponder : NSObject
	{
		internal NSResponder () { }
		internal NSResponder (IntPtr handle) : base (handle) { }
		internal NSResponder (NSCoder coder) : base (coder) { }

		public virtual void MouseDown (NSEvent theEvent) { }
		public virtual void MouseDragged (NSEvent theEvent) { }
		public virtual void MouseUp (NSEvent theEvent) { }
		public virtual void MouseMoved (NSEvent theEvent) { }
		public virtual void MouseEntered (NSEvent theEvent) { }
		public virtual void MouseExited (NSEvent theEvent) { }
	}

	public class NSView : NSResponder
	{
		CGRect frame;
		bool hidden;
		bool wantsLayer;
		readonly List<NSView> subviews = new List<NSView> ();
		readonly List<NSLayoutConstraint> constraints = new List<NSLayoutConstraint> ();
		readonly List<NSTrackingArea> trackingAreas = new List<NSTrackingArea> ();
		internal NSWindow ContentWindow;

		public NSView () { }
		public NSView (IntPtr handle) : base (handle) { }
		public NSView (NSCoder coder) : base (coder) { }
		public NSView (CGRect frameRect) { frame = frameRect; }

		public virtual CGRect Frame {
			get => frame;
			set => frame = value;
		}

		public CGRect Bounds => new CGRect (0, 0, frame.Width, frame.Height);


		public virtual bool Hidden {
			get => hidden;
			set => hidden = value;
		}

		/// <summary>Hidden itself or inside a hidden view.</summary>
		public bool HiddenOrHasHiddenAncestor => hidden || (Superview?.HiddenOrHasHiddenAncestor ?? false);

		public bool WantsLayer {
			get => wantsLayer;
			set {
				wantsLayer = value;
				if (value && Layer == null)
					Layer = new CALayer ();
			}
		}

		public CALayer Layer { get; internal set; }

		public NSView Superview { get; private set; }

		public NSView[] Subviews => subviews.ToArray ();

		public NSWindow Window => ContentWindow ?? Superview?.Window;

		public void AddSubview (NSView aView)
		{
			aView.Superview?.subviews.Remove (aView);
			aView.Superview = this;
			subviews.Add (aView);
		}

		public virtual void RemoveFromSuperview ()
		{
			Superview?.subviews.Remove (this);
			Superview = null;
		}

		public bool TranslatesAutoresizingMaskIntoConstraints { get; set; } = true;

		public NSViewResizingMask AutoresizingMask { get; set; }

		public NSLayoutConstraint[] Constraints => constraints.ToArray ();

		public void AddConstraint (NSLayoutConstraint constraint) => constraints.Add (constraint);

		public void AddConstraints (NSLayoutConstraint[] constraints) => this.constraints.AddRange (constraints);

		/// <summary>
		/// Gives a zero size here, whereas AppKit's default reports no intrinsic metric (-1) on
		/// both axes.
		/// </summary>
		public virtual CGSize IntrinsicContentSize => CGSize.Empty;

		public void InvalidateIntrinsicContentSize () { }

		/// <summary>
		/// Does nothing here, so Layout is never called; AppKit would run a layout pass over the
		/// subtree.
		/// </summary>
		public void LayoutSubtreeIfNeeded () { }

		public virtual void Layout () { }

		public bool NeedsDisplay { get; set; }

		/// <summary>
		/// Draws only this view, whereas AppKit's display also draws its subviews.
		/// </summary>
		public void Display () => DrawRect (Bounds);

		public virtual void DrawRect (CGRect dirtyRect) { }

		public virtual bool IsFlipped => false;

		public NSFocusRingType FocusRingType { get; set; }

		public string ToolTip { get; set; }

		/// <summary>
		/// Always the whole bounds here; AppKit clips it to what its ancestors leave visible.
		/// </summary>
		public CGRect VisibleRect () => Bounds;

		public void ScrollPoint (CGPoint aPoint) { }

		public virtual bool PerformKeyEquivalent (NSEvent theEvent) => false;

		public virtual NSView HitTest (CGPoint aPoint)
		{
			if (hidden || !frame.Contains (aPoint))
				return null;
			var local = FromSuperview (aPoint);
			return subviews.AsEnumerable ().Reverse ().Select (v => v.HitTest (local)).FirstOrDefault (v => v != null) ?? this;
		}

		public void AddTrackingArea (NSTrackingArea trackingArea) => trackingAreas.Add (trackingArea);

		public NSTrackingArea[] TrackingAreas () => trackingAreas.ToArray ();

		CGPoint ToSuperview (CGPoint point)
		{
			var y = IsFlipped ? frame.Height - point.Y : point.Y;
			return new CGPoint (frame.X + point.X, Superview != null && Superview.IsFlipped ? frame.Y + frame.Height - y : frame.Y + y);
		}

		CGPoint FromSuperview (CGPoint point)
		{
			var y = Superview != null && Superview.IsFlipped ? frame.Height - (point.Y - frame.Y) : point.Y - frame.Y;
			return new CGPoint (point.X - frame.X, IsFlipped ? frame.Height - y : y);
		}

		/// <summary>Window coordinates are those of the view at the root of the chain.</summary>
		CGPoint ToWindow (CGPoint point)
		{
			for (var view = this; view.Superview != null; view = view.Superview)
				point = view.ToSuperview (point);
			return point;
		}

		CGPoint FromWindow (CGPoint point)
		{
			var chain = new List<NSView> ();
			for (var view = this; view.Superview != null; view = view.Superview)
				chain.Insert (0, view);
			foreach (var view in chain)
				point = view.FromSuperview (point);
			return point;
		}

		public CGPoint ConvertPointToView (CGPoint aPoint, NSView aView)
		{
			var inWindow = ToWindow (aPoint);
			return aView == null ? inWindow : aView.FromWindow (inWindow);
		}

		public CGPoint ConvertPointFromView (CGPoint aPoint, NSView aView) => FromWindow (aView == null ? aPoint : aView.ToWindow (aPoint));

		public CGRect ConvertRectToView (CGRect aRect, NSView aView)
		{
			var a = ConvertPointToView (aRect.Location, aView);
			var b = ConvertPointToView (new CGPoint (aRect.GetMaxX (), aRect.GetMaxY ()), aView);
			return new CGRect (nfloat.Min (a.X, b.X), nfloat.Min (a.Y, b.Y), nfloat.Abs (b.X - a.X), nfloat.Abs (b.Y - a.Y));
		}

		internal IEnumerable<NSView> SelfAndDescendants ()
		{
			yield return this;
			foreach (var descendant in subviews.ToList ().SelectMany (v => v.SelfAndDescendants ()))
				yield return descendant;
		}
	}

	public class NSEvent : NSObject
	{
		public NSEventType Type { get; private set; }
		public CGPoint LocationInWindow { get; private set; }
		public NSEventModifierMask ModifierFlags { get; private set; }
		public nint ClickCount { get; private set; }
		public ushort KeyCode { get; private set; }
		public string CharactersIgnoringModifiers { get; private set; }
		internal nint TrackingNumber { get; private set; }

		public NSTrackingArea TrackingArea => NSTrackingArea.WithNumber (TrackingNumber);

		/// <summary>An event a caller makes stands for the one the app is handling now.</summary>
		static NSEvent Current (NSEvent theEvent)
		{
			NSApplication.SharedApplication.CurrentEvent = theEvent;
			return theEvent;
		}

		/// <summary>
		/// Unlike AppKit, where making an event leaves the current event alone, each factory here
		/// also makes the new event the application's current event; the time, window number,
		/// context and pressure arguments are ignored.
		/// </summary>
		public static NSEvent MouseEvent (NSEventType type, CGPoint location, NSEventModifierMask flags, double time, nint wNum, NSGraphicsContext context, nint eNum, nint cCount, float pressure)
			=> Current (new NSEvent { Type = type, LocationInWindow = location, ModifierFlags = flags, ClickCount = cCount });

		public static NSEvent KeyEvent (NSEventType type, CGPoint location, NSEventModifierMask flags, double time, nint wNum, NSGraphicsContext context, string keys, string ukeys, bool isARepeat, ushort code)
			=> Current (new NSEvent { Type = type, LocationInWindow = location, ModifierFlags = flags, CharactersIgnoringModifiers = ukeys, KeyCode = code });

		public static NSEvent EnterExitEvent (NSEventType type, CGPoint location, NSEventModifierMask flags, double time, nint wNum, NSGraphicsContext context, nint eNum, nint tNum, IntPtr data)
			=> Current (new NSEvent { Type = type, LocationInWindow = location, ModifierFlags = flags, TrackingNumber = tNum });

		public static void RemoveMonitor (NSObject eventMonitor) { }
	}

	/// <summary>Its tracking number, which enter and exit events carry, is its Handle.</summary>
	public class NSTrackingArea : NSObject
	{
		static readonly List<WeakReference<NSTrackingArea>> areas = new List<WeakReference<NSTrackingArea>> ();

		/// <summary>
		/// Keeps only the owner here; AppKit also keeps the rect, options and user info.
		/// </summary>
		public NSTrackingArea (CGRect rect, NSTrackingAreaOptions options, NSObject owner, NSDictionary userInfo)
		{
			Owner = owner;
			lock (areas)
				areas.Add (new WeakReference<NSTrackingArea> (this));
		}

		public NSObject Owner { get; }

		internal static NSTrackingArea WithNumber (nint number)
		{
			lock (areas)
				return areas.Select (r => r.TryGetTarget (out var a) ? a : null).FirstOrDefault (a => a != null && a.Handle == number);
		}
	}

	public class NSLayoutConstraint : NSObject
	{
		public const float DefaultMultiplier = 1;

		/// <summary>
		/// Keeps only the first item and the constant here; AppKit also keeps both attributes, the
		/// relation, the second item and the multiplier.
		/// </summary>
		public static NSLayoutConstraint Create (NSObject view1, NSLayoutAttribute attribute1, NSLayoutRelation relation, NSObject view2, NSLayoutAttribute attribute2, nfloat multiplier, nfloat constant)
			=> new NSLayoutConstraint { FirstItem = view1, Constant = constant };

		public NSObject FirstItem { get; private set; }
		public nfloat Constant { get; set; }
	}

	public class NSScreen : NSObject
	{
		internal static NSScreen MainScreen { get; } = new NSScreen ();

		/// <summary>
		/// A fixed size here, whereas AppKit reports the real frame of the display.
		/// </summary>
		public CGRect Frame => new CGRect (0, 0, 1440, 900);

		/// <summary>The frame less the menu bar.</summary>
		public CGRect VisibleFrame => new CGRect (0, 0, 1440, 875);
	}
}
