/*
 * An image view that also paints its image into a layer-backed child view filling its frame, with
 * aspect-fill scaling, so the picture covers the whole view and is cropped rather than
 * letterboxed. Layout keeps the child sized to the frame, and setting Image updates both the base
 * image and the child layer.
 */
using System;
using AppKit;
using Foundation;
using CoreAnimation;

namespace PhotoEraser.Mac
{
	[Register ("ImageView")]
	public class ImageView : NSImageView
	{
		private NSView _internalView;

		public ImageView (IntPtr handle) : base (handle)
		{
			Initialize();
		}

		public ImageView (CoreGraphics.CGRect frame) : base (frame)
		{
			Initialize();
		}

		public ImageView (NSCoder coder) : base (coder)
		{
			Initialize();
		}

		public override void AwakeFromNib()
		{
			base.AwakeFromNib();
			// The constructor has already run Initialize; a second one would add another subview.
			if (_internalView == null)
				Initialize();

		}

		private void Initialize()
		{
			_internalView = new NSView ();
			_internalView.WantsLayer = true;
			AddSubview (_internalView);
		}
		public override void Layout ()
		{
			base.Layout ();
			_internalView.Frame = new CoreGraphics.CGRect(0,0,Frame.Size.Width,Frame.Size.Height);
		}

		[Outlet]
		public override NSImage Image {
			get {
				return base.Image;
			}
			set {
				// The update runs in a transaction with actions disabled, so the new contents and
				// gravity apply at once without the layer's implicit fade animation.
				CATransaction.Begin ();
				CATransaction.DisableActions = true;
				base.Image = value;
				_internalView.Layer.Contents = value?.CGImage;
				_internalView.Layer.ContentsGravity = CALayer.GravityResizeAspectFill;
				CATransaction.Commit ();
			}
		}
}
}
