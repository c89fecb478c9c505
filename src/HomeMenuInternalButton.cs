using System;
using AppKit;
using Foundation;

namespace PhotoEraser.Mac
{
	/// <summary>
	/// Root view of the HomeMenuInternalButton nib; its controller casts its View to this type.
	/// </summary>
	[Register("HomeMenuInternalButton")]
	public class HomeMenuInternalButton : NSView
	{
		public HomeMenuInternalButton(IntPtr handle) : base(handle)
		{
		}

		[Export("initWithCoder:")]
		public HomeMenuInternalButton(NSCoder coder) : base(coder)
		{
		}
	}
}
