/*
 * An NSView subclass registered as PERCropSubpanelView for the crop panel's nib; both native
 * constructors run an empty Initialize.
 */
using System;

using Foundation;
using AppKit;
using CoreGraphics;

namespace PhotoEraser.Mac
{
	[Register ("PERCropSubpanelView")]
	public class PERCropSubpanelView : NSView
	{
		public PERCropSubpanelView (IntPtr handle) : base (handle)
		{
			Initialize ();
		}
		
		[Export ("initWithCoder:")]
		public PERCropSubpanelView (NSCoder coder) : base (coder)
		{
			Initialize ();
		}

		void Initialize ()
		{
		}
	}
}
