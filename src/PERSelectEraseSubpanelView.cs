using System;
using AppKit;
using Foundation;

namespace PhotoEraser.Mac
{
	/// <summary>
	/// Plain NSView used as the root view of the select and erase panel.
	/// </summary>
	[Register("PERSelectEraseSubpanelView")]
	public class PERSelectEraseSubpanelView : NSView
	{
		public PERSelectEraseSubpanelView(IntPtr handle) : base(handle)
		{
		}

		[Export("initWithCoder:")]
		public PERSelectEraseSubpanelView(NSCoder coder) : base(coder)
		{
		}
	}
}
