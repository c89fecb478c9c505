/*
 * Defines an AppKit view registered for native lookup; both native constructors, by handle and
 * from an archive, route through one shared Initialize step.
 */
using System;
using AppKit;
using CoreGraphics;
using Foundation;

namespace PhotoEraser.Mac
{
	[Register ("CropViewInternal")]
	public class CropViewInternal : NSView
	{
		#region Constructors
		public CropViewInternal (IntPtr handle) : base (handle)
		{
			Initialize ();
		}

		[Export ("initWithCoder:")]
		public CropViewInternal (NSCoder coder) : base (coder)
		{
			Initialize ();
		}
     

		void Initialize () {
		}
        #endregion
    }
      
}
