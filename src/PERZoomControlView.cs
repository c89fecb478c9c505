using System;
using AppKit;
using CoreGraphics;

namespace PhotoEraser.Mac
{
	/// <summary>
	/// The preview of the image visibility window: the image it was made with, centred and drawn
	/// at ZoomScale, which starts at the scale that fits the view.
	/// </summary>
	public class PERZoomControlView : NSView
	{
		readonly CGImage _image;
		float? _zoomScale;

		public PERZoomControlView(CGImage image)
		{
			_image = image;
		}

		public float ZoomScale
		{
			get { return _zoomScale ?? (float)nfloat.Min(Frame.Width / _image.Width, Frame.Height / _image.Height); }
			set
			{
				_zoomScale = value;
				NeedsDisplay = true;
			}
		}

		public override void DrawRect(CGRect dirtyRect)
		{
			var width = _image.Width * ZoomScale;
			var height = _image.Height * ZoomScale;
			NSGraphicsContext.CurrentContext.CGContext.DrawImage(new CGRect((Bounds.Width - width) / 2, (Bounds.Height - height) / 2, width, height), _image);
		}
	}
}
