/*
 * Single-instance about window. AwakeFromNib closes any earlier instance, records this one in a
 * static field, paints a white background and fills in the image, version text and bottom buttons.
 * Hovering over the close button swaps its image through a tracking area, and the link buttons
 * open localized URLs with the workspace. closeWindow tears everything down, clears the static
 * reference, disposes the window and ends the modal session. It is the shared exit path for the
 * close button and closeSharedInstance.
 */
using System;
using Foundation;
using AppKit;
using CoreAnimation;
using CoreGraphics;

namespace PhotoEraser.Mac
{
	[Register("PERAboutWindow")]
    public partial class PERAboutWindow : NSWindow
    {
        NSObject _monitor;
        NSTrackingArea _closeButtonTrackingArea;
        static PERAboutWindow _sharedInstance;

        public PERAboutWindow(IntPtr handle)
            : base(handle)
        {
        }

        [Export("initWithCoder:")]
        public PERAboutWindow(NSCoder coder)
            : base(coder)
        {
        }

        public override void AwakeFromNib()
        {
            base.AwakeFromNib();

            // Closing the previous instance first keeps at most one about window referenced by the
            // static field.
            closeSharedInstance();
            _sharedInstance = this;

            // The view needs a layer before a layer background color can be set.
            ContentView.WantsLayer = true;
            ContentView.Layer.BackgroundColor = NSColor.White.CGColor;
            Title = "About Window Title".ForKey();

            configureApplicationImage();
            configureApplicationInfoLabel();
            configureBottomView();
        }

        NSEvent mouseEventHandler(NSEvent mouseEvent)
        {
            closeWindow();

            return mouseEvent;
        }

        public override void MouseEntered(NSEvent theEvent)
        {
            // The window owns the tracking area, so enter and exit events for it arrive here; the
            // check limits the image swap to the close button's area.
            if (theEvent.TrackingArea == _closeButtonTrackingArea)
            {
                closeButton.Image = new NSImage("images/x-highlighted.png");
            }
        }

        public override void MouseExited(NSEvent theEvent)
        {
            if (theEvent.TrackingArea == _closeButtonTrackingArea)
            {
                closeButton.Image = new NSImage("images/x-normal.png");
            }
        }

        private void configureApplicationImage()
        {
            applicationImage.ImageScaling = NSImageScale.ProportionallyUpOrDown;
            applicationImage.Image = ImageResource.SharedInstance().ABOUT_PHOTO_ERASER;
        }

        private void configureApplicationInfoLabel()
        {
            // CFBundleVersion is the build version from the app's Info.plist.
            NSObject objVersion = NSBundle.MainBundle.InfoDictionary.ObjectForKey(NSObject.FromObject("CFBundleVersion"));

            applicationInfoLabel.StringValue = string.Format("Version {0}".ForKey(), ((objVersion).ToString())) + "\n" + "© 2016 Telranix".ForKey() + ".\n" + "All rights reserved.".ForKey();
            applicationInfoLabel.TextColor = NSColor.White;
        }

        private void configureBottomView()
        {

            closeButton.Activated += CloseButton_Activated;
            linkButton.Activated += linkButton_Activated;
            privacyLinkButton.Activated += privacyLinkButton_Activated;
            closeButton.Image = new NSImage("images/x-normal.png");

            // ActiveAlways delivers enter and exit events even when the app is inactive. The area
            // covers the button's bounds at this moment and does not follow later resizes.
            _closeButtonTrackingArea = new NSTrackingArea(closeButton.Bounds, NSTrackingAreaOptions.ActiveAlways | NSTrackingAreaOptions.MouseEnteredAndExited, this, null);
            closeButton.AddTrackingArea(_closeButtonTrackingArea);


        }

        private void setButtonTextColor(NSButton button, NSString title, NSColor color)
        {
            var paragraphStyle = new NSMutableParagraphStyle();
            paragraphStyle.Alignment = NSTextAlignment.Left;
            NSDictionary attrDict = new NSDictionary(
                                        NSStringAttributeKey.ForegroundColor, 
                                        color,
                                        NSStringAttributeKey.ParagraphStyle,
                                        paragraphStyle,
                                        NSStringAttributeKey.UnderlineColor,
                                        color,
                                        NSStringAttributeKey.UnderlineStyle,
                                        NSUnderlineStyle.Single);
            NSAttributedString attTitle = new NSAttributedString((string)title, attrDict);
            button.AttributedTitle = attTitle;
       }

        private void linkButton_Activated(object sender, EventArgs e)
        {
            NSWorkspace.SharedWorkspace.OpenUrl(NSUrl.FromString("Command_HomepageURL".ForKey()));
        }

        private void privacyLinkButton_Activated(object sender, EventArgs e)
        {
            NSWorkspace.SharedWorkspace.OpenUrl(NSUrl.FromString("Command_PrivacyURL".ForKey()));
        }

        private void CloseButton_Activated(object sender, EventArgs e)
        {
            closeWindow();
        }

        private void closeWindowNotificationReceived(NSNotification notification)
        {
            closeWindow();
        }

        /// <summary>
        /// Order matters here. The delegate is cleared before closing so no delegate callbacks
        /// reach a window being torn down. The static reference is cleared before Dispose so
        /// closeSharedInstance cannot reach a disposed object. StopModal ends the application's
        /// modal session, and GC.Collect forces collection of the released managed wrappers.
        /// </summary>
        public void closeWindow()
        {
            if (_monitor != null)
            {
                NSEvent.RemoveMonitor(_monitor);
                _monitor = null;
            }
			Delegate = null;
            OrderOut(this);
            Close();

            applicationImage.Image = null;    
			_sharedInstance = null;
            Dispose();

            NSApplication.SharedApplication.StopModal();
            GC.Collect();
        }

        public void centerWindow()
        {
            var window = this;
            var screen = this.Screen;
            // Centres the window using the screen size only: a 1440x900 screen and a 400x300
            // window give an origin of (520, 300).
            nfloat x = (screen.Frame.Size.Width / 2f) - (window.Frame.Size.Width / 2f);
            nfloat y = (screen.Frame.Size.Height / 2f) - (window.Frame.Size.Height / 2f);
            CGRect rect = new CGRect(x, y, window.Frame.Size.Width, window.Frame.Size.Height);
            window.SetFrame(rect, false);
        }

        /// <summary>
        /// Does nothing when no instance is recorded.
        /// </summary>
        public static void closeSharedInstance()
        {
            if (_sharedInstance != null)
            {
                _sharedInstance.closeWindow();
            }
        }
    }
}
