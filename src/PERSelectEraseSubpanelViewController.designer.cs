using Foundation;

namespace PhotoEraser.Mac
{
	partial class PERSelectEraseSubpanelViewController
	{
		[Outlet]
		AppKit.NSView brushSliderMidPointView { get; set; }

		[Outlet]
		AppKit.NSButton buttonDone { get; set; }

		[Outlet]
		AppKit.NSView paintBrushSettingsContainer { get; set; }

		[Outlet]
		AppKit.NSLayoutConstraint paintBrushSettingsHeightConstraint { get; set; }

		[Outlet]
		PERSlider paintBrushSizeSlider { get; set; }

		[Outlet]
		PERStepper paintBrushSizeStepper { get; set; }

		[Outlet]
		AppKit.NSButton paintCutterModeBtn { get; set; }

		[Outlet]
		AppKit.NSView paintCutterModeContainer { get; set; }

		[Outlet]
		AppKit.NSLayoutConstraint paintCutterModeContainerHeightConstraint { get; set; }

		[Outlet]
		PERSwitchButton paintCutterModeCurveSwitch { get; set; }

		[Outlet]
		PERSwitchButton paintCutterModeRectangleSwitch { get; set; }

		[Outlet]
		PERSwitchButton paintCuttterModePolygonSwitch { get; set; }

		[Outlet]
		AppKit.NSButton paintDecModeBtn { get; set; }

		[Outlet]
		AppKit.NSButton paintIncModeBtn { get; set; }

		[Outlet]
		AppKit.NSTextField textFieldBrushSize { get; set; }
		
		void ReleaseDesignerOutlets ()
		{
			if (brushSliderMidPointView != null) {
				brushSliderMidPointView.Dispose ();
				brushSliderMidPointView = null;
			}

			if (buttonDone != null) {
				buttonDone.Dispose ();
				buttonDone = null;
			}

			if (paintBrushSettingsContainer != null) {
				paintBrushSettingsContainer.Dispose ();
				paintBrushSettingsContainer = null;
			}

			if (paintBrushSettingsHeightConstraint != null) {
				paintBrushSettingsHeightConstraint.Dispose ();
				paintBrushSettingsHeightConstraint = null;
			}

			if (paintBrushSizeSlider != null) {
				paintBrushSizeSlider.Dispose ();
				paintBrushSizeSlider = null;
			}

			if (paintBrushSizeStepper != null) {
				paintBrushSizeStepper.Dispose ();
				paintBrushSizeStepper = null;
			}

			if (paintCutterModeBtn != null) {
				paintCutterModeBtn.Dispose ();
				paintCutterModeBtn = null;
			}

			if (paintCutterModeContainer != null) {
				paintCutterModeContainer.Dispose ();
				paintCutterModeContainer = null;
			}

			if (paintCutterModeContainerHeightConstraint != null) {
				paintCutterModeContainerHeightConstraint.Dispose ();
				paintCutterModeContainerHeightConstraint = null;
			}

			if (paintCutterModeCurveSwitch != null) {
				paintCutterModeCurveSwitch.Dispose ();
				paintCutterModeCurveSwitch = null;
			}

			if (paintCutterModeRectangleSwitch != null) {
				paintCutterModeRectangleSwitch.Dispose ();
				paintCutterModeRectangleSwitch = null;
			}

			if (paintCuttterModePolygonSwitch != null) {
				paintCuttterModePolygonSwitch.Dispose ();
				paintCuttterModePolygonSwitch = null;
			}

			if (paintDecModeBtn != null) {
				paintDecModeBtn.Dispose ();
				paintDecModeBtn = null;
			}

			if (paintIncModeBtn != null) {
				paintIncModeBtn.Dispose ();
				paintIncModeBtn = null;
			}

			if (textFieldBrushSize != null) {
				textFieldBrushSize.Dispose ();
				textFieldBrushSize = null;
			}
		}
	}
}
