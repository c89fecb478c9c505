/*
 * Window controller that loads the about window from the nib named PERAboutWindow. It exposes the
 * window already cast to PERAboutWindow, and the cast throws if the nib's window is another class.
 */
using System;
using Foundation;
using AppKit;

namespace PhotoEraser.Mac
{
    [Register("PERAboutWindowController")]
    public partial class PERAboutWindowController : NSWindowController
    {
        public PERAboutWindowController(IntPtr handle) : base(handle)
        {
        }

        [Export("initWithCoder:")]
        public PERAboutWindowController(NSCoder coder) : base(coder)
        {
        }

        public PERAboutWindowController() : base("PERAboutWindow")
        {
        }

        public override void AwakeFromNib()
        {
            base.AwakeFromNib();
        }

        public new PERAboutWindow Window { get { return (PERAboutWindow)base.Window; } }
    }
}
