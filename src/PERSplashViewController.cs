/*
 * Controller for the splash view. On load it shows the splash image from the shared image
 * resources, then on a timer makes the hosting window borderless with a shadow.
 */
using System;
using Foundation;
using AppKit;

namespace PhotoEraser.Mac
{
    [Register ("PERSplashViewController")]
    public partial class PERSplashViewController : NSViewController
    {
        public PERSplashViewController (IntPtr handle) : base (handle)
        {
        }

        [Export ("initWithCoder:")]
        public PERSplashViewController (NSCoder coder) : base (coder)
        {
        }

        #region NSViewController Methods 
        public override void AwakeFromNib ()
        {
            base.AwakeFromNib ();

            splashImage.Image = ImageResource.SharedInstance ().SPLASH_SCREEN_IMAGE;
           
            // The 0.01 second timer defers the window changes to a later run-loop pass after nib
            // loading, when View.Window is set; the image is unhidden at the same moment.
            NSTimer.CreateScheduledTimer (TimeSpan.FromSeconds (0.01),
                a => {
                    View.Window.StyleMask = NSWindowStyle.Borderless;
                    View.Window.HasShadow = true;
                    splashImage.Hidden = false;
                });
        }
        #endregion
    }
}
