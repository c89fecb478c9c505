/*
 * A slider cell draws its knob from a shared image and its bar as a thin rounded strip, while the
 * PERSlider subclass adds no behavior of its own.
 */
using Foundation;
using System;
using AppKit;
using CoreGraphics;

namespace PhotoEraser.Mac
{
	[Register("PERSlider")]
	public class PERSlider : NSSlider
	{
		[Export ("initWithFrame:")]
		public PERSlider (CGRect rect) : base (rect)
		{
			Initialize ();
		}

		public PERSlider (IntPtr handle) : base (handle)
		{
			Initialize ();
		}

		public PERSlider ()
		{
			Initialize ();
		}

		// Shared initialization code
		void Initialize ()
		{
		}
	}

	public class PERSliderCell : NSSliderCell
    {

		private NSImage _knobImage;
		
		public PERSliderCell ()
		{
			_knobImage = ImageResource.SharedInstance().SCROLLER_KNOB;
		}

		public override void DrawKnob (CGRect knobRect)
		{
			// The knobRect argument is ignored. The rect is recomputed for the control's flip
			// state and shrunk by 4 points per side, so a 20x20 knob draws as 12x12.
			var rect = KnobRectFlipped(this.ControlView.IsFlipped);
			rect = new CGRect (rect.X + 4, rect.Y + 4, rect.Width - 8, rect.Height - 8);

			_knobImage?.DrawInRect(rect, CGRect.Empty, NSCompositingOperation.SourceOver, 1);
		}
		
		public override void DrawBar (CGRect rect, bool flipped)
		{
			// Keeps the origin and width but forces the height to 4 points.
			rect = new CGRect (rect.X, rect.Y, rect.Width, 4);
			float radius = 2.5f;
			var progressBarBgPathCenter = NSBezierPath.FromRoundedRect (rect, radius, radius);
			PERConstants.sharedObject ().SCROLLER_PROGRESS_BACKGROUND_COLOR.SetFill ();
			progressBarBgPathCenter.Fill ();
		}

	    public double Value
	    {
	        // Maps the position onto 0..1: min 0, max 200 and value 50 give 0.25. Equal min and
	        // max divide by zero, giving NaN or infinity.
	        get { return (DoubleValue - MinValue) / (MaxValue - MinValue); }
	    }
	}
}
