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

			Join(brushSizeStepper, brushSizeSlider, "{0}px", 1, 250, size => tool.BrushSize = size);
			Join(featherStepper, featherSlider, "{0}%", 0, 100, feather => tool.Feather = feather);

			alignedSwitch.IsOn = tool.IsAligned;
			alignedSwitch.Switched += (sender, isOn) => tool.IsAligned = isOn;
			resetSourceButton.Activated += (sender, e) => tool.ResetSource();

			brushSizeStepper.Value = 30;
			featherStepper.Value = 50;
		}

		static void Join(PERStepper stepper, PERSlider slider, string format, int min, int max, Action<int> setTool)
		{
			stepper.FormatString = format;
			stepper.MinValue = min;
			stepper.MaxValue = max;
			stepper.ValueChanded += (sender, e) => {
				slider.IntValue = stepper.Value;
				setTool(stepper.Value);
			};
			slider.Activated += (sender, e) => stepper.Value = slider.IntValue;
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
