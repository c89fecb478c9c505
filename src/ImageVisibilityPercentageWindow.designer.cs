// WARNING
//
// This file has been generated automatically by Visual Studio from the outlets and
// actions declared in your storyboard file.
// Manual changes to this file will not be maintained.
//
using System.Linq;
using Foundation;
using AppKit;

namespace PhotoEraser.Mac
{
	partial class ImageVisibilityPercentageWindow
	{
		[Outlet]
		AppKit.NSView customViewOnSliderImageView { get; set; }

		[Outlet]
		AppKit.NSButton doneBtn { get; set; }

		[Outlet]
		AppKit.NSImageView percentageImageView { get; set; }

		[Outlet]
		AppKit.NSSlider percentageSlider { get; set; }

		void ReleaseDesignerOutlets ()
		{
			if (customViewOnSliderImageView != null) {
				customViewOnSliderImageView.Dispose ();
				customViewOnSliderImageView = null;
			}

			if (percentageImageView != null) {
				percentageImageView.Dispose ();
				percentageImageView = null;
			}

			if (percentageSlider != null) {
				percentageSlider.Dispose ();
				percentageSlider = null;
			}

			if (doneBtn != null) {
				doneBtn.Dispose ();
				doneBtn = null;
			}
		}
	}
}
