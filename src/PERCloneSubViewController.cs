using System;
using AppKit;
using CoreGraphics;
using Foundation;

namespace PhotoEraser.Mac
{
	/// <summary>
	/// The cloning tool's panel: brush size, feather and aligned go to the canvas's clone tool,
	/// reset source makes the next click choose a new source.
	/// </summary>
	[Register("PERCloneSubViewController")]
	public class PERCloneSubViewController : NSViewController
	{
		static PERCloneSubViewController _sharedObject;

		public static PERCloneSubViewController sharedObject()
		{
			if (_sharedObject == null)
				_sharedObject = new PERCloneSubViewController();
			return _sharedObject;
		}

		public PERCloneSubViewController(IntPtr handle) : base(handle)
		{
		}

		[Export("initWithCoder:")]
		public PERCloneSubViewController(NSCoder coder) : base(coder)
		{
		}

		public PERCloneSubViewController() : base("PERCloneSubView", NSBundle.MainBundle)
		{
		}

		public void SetFrame(CGRect frame)
		{
			View.Frame = frame;
		}

		/// <summary>
		/// Each stepper sets its slider and the tool; each slider sets its stepper. The starting
		/// values are set last, so they reach the tool.
		/// </summary>
		public override void AwakeFromNib()
		{
			base.AwakeFromNib();
			var tool = PERImageDrawingView.sharedObject().CloneTool;

			labelBrushSize.StringValue = "Brush Size".ForKey();
			labelFeather.StringValue = "Feather".ForKey();
			alignedSwitch.Title = "Aligned".ForKey();
			resetSourceButton.Title = "Reset Source".ForKey();

			brushSizeStepper.FormatString = "{0}px";
			brushSizeStepper.MinValue = 1;
			brushSizeStepper.MaxValue = 250;
			brushSizeStepper.ValueChanded += (sender, e) => {
				brushSizeSlider.IntValue = brushSizeStepper.Value;
				tool.BrushSize = brushSizeStepper.Value;
			};
			brushSizeSlider.Activated += (sender, e) => brushSizeStepper.Value = brushSizeSlider.IntValue;

			featherStepper.FormatString = "{0}%";
			featherStepper.MinValue = 0;
			featherStepper.MaxValue = 100;
			featherStepper.ValueChanded += (sender, e) => {
				featherSlider.IntValue = featherStepper.Value;
				tool.Feather = featherStepper.Value;
			};
			featherSlider.Activated += (sender, e) => featherStepper.Value = featherSlider.IntValue;

			alignedSwitch.IsOn = tool.IsAligned;
			alignedSwitch.Switched += (sender, isOn) => tool.IsAligned = isOn;
			resetSourceButton.Activated += (sender, e) => tool.ResetSource();

			brushSizeStepper.Value = 30;
			featherStepper.Value = 50;
		}

		[Outlet]
		NSTextField labelBrushSize { get; set; }

		[Outlet]
		PERSlider brushSizeSlider { get; set; }

		[Outlet]
		PERStepper brushSizeStepper { get; set; }

		[Outlet]
		NSTextField labelFeather { get; set; }

		[Outlet]
		PERSlider featherSlider { get; set; }

		[Outlet]
		PERStepper featherStepper { get; set; }

		[Outlet]
		PERSwitchButton alignedSwitch { get; set; }

		[Outlet]
		NSButton resetSourceButton { get; set; }
	}
}
