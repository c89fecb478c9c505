using Foundation;

namespace PhotoEraser.Mac
{
	partial class PERCropSubpanelViewController
	{
		[Outlet]
		PERSlider angleSlider { get; set; }

		[Outlet]
		PERStepper angleStepper { get; set; }

		[Outlet]
		AppKit.NSButton buttonCrop { get; set; }

		[Outlet]
		AppKit.NSButton buttonDone { get; set; }

		[Outlet]
		AppKit.NSPopUpButton FormatMenu { get; set; }

		[Outlet]
		AppKit.NSTextField labelFormatMenu { get; set; }

		[Outlet]
		AppKit.NSTextField labelOrientation { get; set; }

		[Outlet]
		PERSwitchButton switchLandscapeOrientation { get; set; }

		[Outlet]
		PERSwitchButton switchPortraitOrientation { get; set; }
		
		void ReleaseDesignerOutlets ()
		{
			if (angleSlider != null) {
				angleSlider.Dispose ();
				angleSlider = null;
			}

			if (angleStepper != null) {
				angleStepper.Dispose ();
				angleStepper = null;
			}

			if (buttonDone != null) {
				buttonDone.Dispose ();
				buttonDone = null;
			}

			if (FormatMenu != null) {
				FormatMenu.Dispose ();
				FormatMenu = null;
			}

			if (labelFormatMenu != null) {
				labelFormatMenu.Dispose ();
				labelFormatMenu = null;
			}

			if (labelOrientation != null) {
				labelOrientation.Dispose ();
				labelOrientation = null;
			}

			if (switchLandscapeOrientation != null) {
				switchLandscapeOrientation.Dispose ();
				switchLandscapeOrientation = null;
			}

			if (switchPortraitOrientation != null) {
				switchPortraitOrientation.Dispose ();
				switchPortraitOrientation = null;
			}

			if (buttonCrop != null) {
				buttonCrop.Dispose ();
				buttonCrop = null;
			}
		}
	}
}
