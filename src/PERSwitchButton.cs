using System;
using AppKit;
using Foundation;

namespace PhotoEraser.Mac
{
	/// <summary>
	/// An on/off switch: a click flips it and raises Switched with the new state; setting IsOn
	/// raises nothing.
	/// </summary>
	[Register("PERSwitchButton")]
	public class PERSwitchButton : NSButton
	{
		public event EventHandler<bool> Switched = (s, e) => { };

		public PERSwitchButton(IntPtr handle) : base(handle)
		{
			Initialize();
		}

		[Export("initWithCoder:")]
		public PERSwitchButton(NSCoder coder) : base(coder)
		{
			Initialize();
		}

		void Initialize()
		{
			SetButtonType(NSButtonType.Switch);
			Activated += (s, e) => Switched(this, IsOn);
		}

		public bool IsOn
		{
			get { return State == NSCellStateValue.On; }
			set { State = value ? NSCellStateValue.On : NSCellStateValue.Off; }
		}
	}
}
