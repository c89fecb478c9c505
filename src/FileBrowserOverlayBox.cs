/*
 * A layer-backed box whose every constructor, and AwakeFromNib, calls Initialize. Initialize only
 * turns on WantsLayer, so running it twice for a nib-loaded box just sets the same flag again.
 */
using System;
using Foundation;
using AppKit;
using PhotoEditor.Shared;

namespace PhotoEraser.Mac
{
	[Register ("FileBrowserOverlayBox")]
	public class FileBrowserOverlayBox : NSBox
	{
		public FileBrowserOverlayBox(IntPtr handle) : base(handle)
		{
			Initialize ();
		}

		[Export ("initWithCoder:")]
		public FileBrowserOverlayBox(NSCoder coder) : base(coder)
		{
			Initialize ();
		}

		[Export ("initWithFrame:")]
		public FileBrowserOverlayBox(CoreGraphics.CGRect frameRect) : base(frameRect)
		{
			Initialize ();
		}

		public FileBrowserOverlayBox()
		{
			Initialize ();
		}

		public override void AwakeFromNib()
		{
			base.AwakeFromNib();

			Initialize ();
		}

		void Initialize()
		{
			WantsLayer = true;
		}
	}
}
