/*
 * Full-screen transparent splash window controller. WindowDidLoad sizes the window to the screen
 * frame and clears every background, so only the splash content shows. AwakeFromNib starts a 1.5
 * second timer that closes the window and tells the application delegate the splash has ended.
 */
using System;
using Foundation;
using AppKit;
using CoreAnimation;
using CoreGraphics;

namespace PhotoEraser.Mac
{
    [Register("PERSplashWindowController")]
    public class PERSplashWindowController : NSWindowController
    {
        public PERSplashWindowController(IntPtr handle) : base(handle)
        {
        }

        [Export("initWithCoder:")]
        public PERSplashWindowController(NSCoder coder) : base(coder)
        {
        }

        public PERSplashWindowController() : base("PERSplashWindow")
        {
        }

        public override void AwakeFromNib()
        {
            base.AwakeFromNib();
            NSTimer.CreateScheduledTimer(TimeSpan.FromSeconds(1.5),
                a => {
                    // The application delegate is cast to AppDelegate, so this throws if a
                    // delegate of another class is installed.
                    Close();
                    ((AppDelegate)NSApplication.SharedApplication.Delegate).splashDidEnd();
                });
        }

        public override void WindowDidLoad()
        {
            this.Window.SetFrame(this.Window.Screen.Frame, true);
            this.Window.IsOpaque = false;
            this.Window.BackgroundColor = NSColor.Clear;
            this.Window.ContentView.WantsLayer = true;
            this.Window.ContentView.Layer.BackgroundColor = NSColor.Clear.CGColor;

        }
    }
}
