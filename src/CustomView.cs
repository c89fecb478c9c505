using System;
using AppKit;
using Foundation;
using CoreGraphics;

namespace PhotoEraser.Mac
{
	public class CustomView : NSView
	{
		// Called when created from unmanaged code
		public CustomView (IntPtr handle) : base (handle)
		{
			this.Initialize ();
		}

		// Called when created directly from a XIB file
		[Export ("initWithCoder:")]
		public CustomView (NSCoder coder) : base (coder)
		{
			this.Initialize ();
		}

		// Called when created programmatically
		[Export ("initWithFrame:")]
		public CustomView (CGRect frameRect) : base (frameRect)
		{
			this.Initialize ();
		}

		public CustomView ()
		{
			Initialize ();
		}

		// Shared initialization code
		private void Initialize ()
		{
		}

		public override void DrawRect (CGRect dirtyRect)
		{
			int padding = 2;
			int minSize = 50;
			base.DrawRect (dirtyRect);
			var rect = new CGRect(Bounds.X + padding, Bounds.Y + padding, Bounds.Width - padding * 2, Bounds.Height - padding * 2);
			// Skips drawing only when the inset rect is both shorter than 50 points and not
			// square.
			if (rect.Height < minSize && rect.Width != rect.Height) {
				return;
			}
			// Setting NeedsDisplay from inside DrawRect schedules another draw, so this view keeps
			// redrawing.
			NeedsDisplay = true;
			NSColor.White.SetStroke ();

			var circle = new NSBezierPath ();

			Console.WriteLine ("circle Rect: X= {0}, Y={1}, Width={2}, Height={3}", rect.X, rect.Y, rect.Width, rect.Height);

			// The oval is inscribed in the bounds inset by 2 points, whatever part is redrawn.
			circle.AppendPathWithOvalInRect (rect);
			circle.LineWidth = 2;

			circle.Stroke ();
		}
	}
}
