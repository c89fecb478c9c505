/*
 * Shows a splash image in a nib-loaded AppKit window by filling its image-view outlet from the
 * shared image resource once the nib has loaded.
 */
using System;
using Foundation;
using AppKit;

namespace PhotoEraser.Mac
{
	[Register("PERSplashWindow")]
	public class PERSplashWindow : NSWindow
	{
		public PERSplashWindow (IntPtr handle) : base (handle)
		{
		}

		[Export("initWithCoder:")]
		public PERSplashWindow (NSCoder coder) : base (coder)
		{
		}

		public override void AwakeFromNib ()
		{
			base.AwakeFromNib ();
			// Done here, not in the constructors, because outlets such as splashImage are
			// connected only by the time AwakeFromNib runs.
			this.splashImage.Image = ImageResource.SharedInstance ().SPLASH_SCREEN_IMAGE;
		}

		[Outlet]
		NSImageView splashImage { get; set; }

		void ReleaseDesignerOutlets ()
		{
			// The null check lets this run more than once.
			if (splashImage != null) {
				splashImage.Dispose ();
				splashImage = null;
			}
		}
	}
}
