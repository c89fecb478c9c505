/*
 * Button cell that draws no highlight at all while isSelectable is true, and otherwise shows
 * pressing by recolouring its title.
 */
using System;
using AppKit;
using CoreGraphics;
using Foundation;

namespace PhotoEraser.Mac
{
    [Register("RecentOpenButtonCell")]
    public class RecentOpenButtonCell : NSButtonCell
    {
        public bool isSelectable = true;

        public RecentOpenButtonCell(IntPtr handle) : base(handle)
        {
        }

        public override void AwakeFromNib()
        {
            base.AwakeFromNib();
        }

        public override void Highlight(bool highlight, CGRect withFrame, NSView inView)
        {
            if (isSelectable)
            {
                // Returning before base means the default highlight is skipped as well.
                return;
            }

            PERConstants constants = PERConstants.sharedObject();
            if (highlight)
            {
                // Pressed colour while held, white on release, both applied through
                // PERConstants.colorButtonTitle.
                AttributedTitle = constants.colorButtonTitle(AttributedTitle, constants.helpButtonPressedColor);
            }
            else
            {
                AttributedTitle = constants.colorButtonTitle(AttributedTitle, NSColor.White);
            }
        }
    }
}
