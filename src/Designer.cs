/*
 * Declares the nib-connected outlets for the about window and the splash view controller. Each
 * class gets a ReleaseDesignerOutlets method that disposes every non-null outlet and sets it to
 * null, so the native object is released and a second call does nothing. The about window
 * controller has no outlets, so its method is empty.
 */
using Foundation;

namespace PhotoEraser.Mac
{
	public partial class PERAboutWindow
	{
		[Outlet]
		AppKit.NSImageView applicationImage { get; set; }

		[Outlet]
		AppKit.NSTextField applicationInfoLabel { get; set; }

		[Outlet]
		AppKit.NSView bottomView { get; set; }

		[Outlet]
		AppKit.NSButton closeButton { get; set; }

		[Outlet]
		AppKit.NSButton linkButton { get; set; }

		[Outlet]
		AppKit.NSButton privacyLinkButton { get; set; }
		
		/// <summary>
		/// Each outlet is checked before disposal because any of them is null if it was not
		/// connected in the nib or was already released.
		/// </summary>
		void ReleaseDesignerOutlets ()
		{
			if (applicationImage != null) {
				applicationImage.Dispose ();
				applicationImage = null;
			}

			if (applicationInfoLabel != null) {
				applicationInfoLabel.Dispose ();
				applicationInfoLabel = null;
			}

			if (bottomView != null) {
				bottomView.Dispose ();
				bottomView = null;
			}

			if (closeButton != null) {
				closeButton.Dispose ();
				closeButton = null;
			}

			if (linkButton != null) {
				linkButton.Dispose ();
				linkButton = null;
			}

			if (privacyLinkButton != null) {
				privacyLinkButton.Dispose ();
				privacyLinkButton = null;
			}
		}
	}

	partial class PERAboutWindowController
	{		
		void ReleaseDesignerOutlets ()
		{
		}
	}

	partial class PERSplashViewController
	{
		[Outlet]
		AppKit.NSImageView splashImage { get; set; }
		
		void ReleaseDesignerOutlets ()
		{
			if (splashImage != null) {
				splashImage.Dispose ();
				splashImage = null;
			}
		}
	}
}
