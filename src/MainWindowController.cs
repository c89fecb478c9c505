/*
 * Window controller for the main editing window, loaded from the MainWindow nib. Every constructor
 * calls initialize, which makes the controller the window's delegate so that the exported
 * windowShouldClose and windowDidResize methods are called. initialize also adds any missing PER
 * settings. A close request is refused while the app menu is disabled and turned into a return to
 * the home screen while another view is shown.
 */
using System;
using AppKit;
using Foundation;

namespace PhotoEraser.Mac
{
	[Register ("MainWindowController")]
	public class MainWindowController : NSWindowController
    {
		public MainWindowController (IntPtr handle) : base (handle)
		{
            initialize();
        }

		[Export("initWithCoder:")]
		public MainWindowController (NSCoder coder) : base (coder)
		{
            initialize();
        }

		public MainWindowController () : base ("MainWindow")
		{
            initialize();
        }

		public override void AwakeFromNib ()
        {
			base.AwakeFromNib();
        }

        /// <summary>
        /// Hides the base Window to return it cast as MainWindow. The cast throws if the nib's
        /// window is of another class.
        /// </summary>
        public new MainWindow Window 
        {
			get { return (MainWindow) base.Window; }
		}

        private void initialize()
        {
            Window.WeakDelegate = this;
            PERSettings.SharedInstance.AddPERSettingVariablesIfNotExists();
        }

        public override void WindowDidLoad()
        {
            // Fills the visible frame of the window's screen, which leaves out the menu bar and
            // Dock.
            Window.SetFrame(Window.Screen.VisibleFrame, true);
        }

        [Export("windowShouldClose:")]
        bool windowShouldClose(NSObject sender)
        {
            // The app menu is disabled during inpainting and on the SolneVo splash path, so
            // closing is refused while it is off.
            if (!((AppDelegate)NSApplication.SharedApplication.Delegate).menuPhotoEraser.Enabled)
                return false;                            // Prevent close when activating.
            if (Window._homeScreenContentView.Hidden)
            {
                ((AppDelegate)NSApplication.SharedApplication.Delegate).gotoHome();
                return false;                            // Close HomeScreen go back to HomeScreen.
            }

            return true;                                 // Accept close.
        }

        [Export("windowDidResize:")]
        public void windowDidResize(NSNotification notification)
        {
            Window.centerActivity();
        }

		void ReleaseDesignerOutlets ()
		{
		}
	}
}
