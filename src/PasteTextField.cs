using System;
using AppKit;
using Foundation;

namespace PhotoEraser.Mac
{
	/// <summary>
	/// A path field that also takes a pasted path (Command-V) and enters it as if typed.
	/// </summary>
	[Register("PasteTextField")]
	public class PasteTextField : NSTextField
	{
		public PasteTextField(IntPtr handle) : base(handle)
		{
		}

		[Export("initWithCoder:")]
		public PasteTextField(NSCoder coder) : base(coder)
		{
		}

		public override bool PerformKeyEquivalent(NSEvent theEvent)
		{
			var pasted = NSPasteboard.GeneralPasteboard.GetStringForType(NSPasteboard.NSPasteboardTypeString);
			if (Editable && pasted != null && theEvent.CharactersIgnoringModifiers == "v"
				&& (theEvent.ModifierFlags & NSEventModifierMask.CommandKeyMask) != 0)
			{
				StringValue = pasted.Trim();
				PerformClick(this);
				return true;
			}
			return base.PerformKeyEquivalent(theEvent);
		}
	}
}
