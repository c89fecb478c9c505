/*
 * Application delegate that brings up the main window, keeps the menu bar in step with the editor,
 * and decides whether the app may quit. At launch it either shows a splash, whose end is expected
 * to call splashDidEnd, or calls splashDidEnd at once. That call creates the one
 * MainWindowController and turns the menus on. Menu actions mostly forward to that controller's
 * window, while undo and redo are only posted as notifications for other observers. Most handlers
 * dereference mainWindowController without a null check, so they rely on splashDidEnd having run
 * first.
 */
using System;
using AppKit;
using Foundation;
using CoreGraphics;

namespace PhotoEraser.Mac
{
	[Register ("AppDelegate")]
	public class AppDelegate : NSApplicationDelegate
    {
		/// <summary>
		/// Set only in splashDidEnd and null until then. ApplicationShouldTerminate is the only
		/// member here that tolerates null, through its ?. operator.
		/// </summary>
		MainWindowController mainWindowController;
        /// <summary>
        /// Becomes true once the main window is shown.
        /// ApplicationShouldTerminateAfterLastWindowClosed returns it, so closing the last window
        /// while it is still false does not quit the app.
        /// </summary>
        private bool didSplash = false;

        public AppDelegate ()
        {
        }

        #region -----delegateMethods-----

        /// <summary>
        /// Runs after WillFinishLaunching. Shared helpers are obtained first, then the splash or
        /// window is shown, then menu titles are set and observers are added.
        /// </summary>
        public override void DidFinishLaunching (NSNotification notification)
        {
            // The shared BookmarkManager is obtained only when macAppStore is set. The returned
            // instance is not kept here.
            if (PERConstants.sharedObject().macAppStore)
                BookmarkManager.sharedInstance();

            // Obtained for every build, and the returned instance is likewise not kept.
            PreviewHelper.sharedInstance();

            // SolneVo starts with menus disabled and shows the splash, which opens the window
            // through splashDidEnd; every other brand opens the window now.
            if (PERConstants.sharedObject().brand == PERConstants.Brand.FOTOPHIRE)
            {
                // Menus are disabled before the splash, so nothing can be chosen until
                // splashDidEnd calls enableMenu.
                disableMenu();
                new PERSplashWindowController().ShowWindow(this);
            }
            else
                splashDidEnd();

            // Each title is replaced by the string ForKey returns for its key. Items not set in
            // this method keep their titles from the nib.
            menuBarButtonAbout.Title        = "uQy-DD-JDr.title".ForKey();
            menuBarButtonFile.Title         = "dMs-cI-mzQ.title".ForKey();
            menuBarButtonEdit.Title         = "W48-6f-4Dl.title".ForKey();
            menuBarButtonWindow.Title       = "Td7-aD-5lo.title".ForKey();

            menuButtonHome.Title            = "IAo-SY-fd9.title".ForKey();
            menuButtonOpen.Title            = "xAC-TI-PVi.title".ForKey();
            menuButtonSave.Title            = "pxx-59-PXV.title".ForKey();
            menuButtonAbout.Title           = "5kV-Vb-QxS.title".ForKey();

            subMenuButtonZoom.Title         = "R4o-n2-Eq4.title".ForKey();
            subMenuButtonMinimize.Title     = "OY7-WF-poV.title".ForKey();
            subMenuButtonBringAllToFront.Title = "LE2-aR-0XJ.title".ForKey();

            // Only this brand gets titles for the Activate and Update items. For other brands
            // those items keep whatever the nib holds.
            if (PERConstants.sharedObject().brand == PERConstants.Brand.PHOTOERASER)
            {
                menuButtonActivate.Title    = "Command_ActivateFullVersionText".ForKey();
                menuButtonUpdate.Title      = "Check for Updates...".ForKey();
            }

            menuButtonHide.Title            = "Olw-nP-bQN.title".ForKey();
            menuButtonHideOthers.Title      = "Vdr-fp-XzO.title".ForKey();
            menuButtonShowAll.Title         = "Kd2-mp-pUS.title".ForKey();
            menuButtonQuit.Title            = "4sb-4s-VLi.title".ForKey();
            menuButtonUndo.Title            = "dRJ-4n-Yzg.title".ForKey();
            menuButtonRedo.Title            = "6dh-zS-Vam.title".ForKey();

            // These observers are added only after the window exists on the non-SolneVo path; the
            // inpaint handlers dereference mainWindowController.
            NSNotificationCenter.DefaultCenter.AddObserver(new NSString("ShowMenuButtons"), onShowMenuButtons);
            NSNotificationCenter.DefaultCenter.AddObserver(new NSString("InpaintStarted"), onInpaintStarted);
            NSNotificationCenter.DefaultCenter.AddObserver(new NSString("InpaintFinished"), onInpaintFinished);
        }

        public override void WillFinishLaunching(NSNotification notification)
        {
            // These two standard AppKit defaults are written before the menus are built. They keep
            // the system from adding its dictation and character palette items to the Edit menu.
            NSUserDefaults.StandardUserDefaults.SetBool(true, "NSDisabledDictationMenuItem");
            NSUserDefaults.StandardUserDefaults.SetBool(true, "NSDisabledCharacterPaletteMenuItem");
        }

        public void splashDidEnd()
        {
            // Creating the controller loads the MainWindow nib, and its initialize makes it the
            // window's delegate.
            mainWindowController = new MainWindowController();
            // Forces the vibrant dark appearance whatever the system setting is.
            mainWindowController.Window.Appearance = NSAppearance.GetAppearance(NSAppearance.NameVibrantDark);
            mainWindowController.Window.MakeKeyAndOrderFront(this);
            // didSplash is set before enableMenu. A second call would replace mainWindowController
            // with a new window.
            didSplash = true;
            enableMenu();
        }

        private void onShowMenuButtons(NSNotification notification)
        {
            // The notification object must be an NSNumber, or the cast throws. A true value
            // disables Save and Home and false enables them; gotoHomeAction and
            // menuButtonOpenRecentAction both post true.
            var showMenuButtons = ((NSNumber)notification.Object).BoolValue;
            menuButtonSave.Enabled = !showMenuButtons;
            menuButtonHome.Enabled = !showMenuButtons;
        }

		private void onInpaintStarted(NSNotification  notification)
		{
			// Shows the activity indicator with the interface blocked and disables the four top
			// menus until InpaintFinished arrives. Nested starts are not counted, so one finish
			// re-enables everything.
			mainWindowController.Window.showActivity_blockInterface (true);
			disableMenu ();
		}

		private void onInpaintFinished(NSNotification notification)
		{
			mainWindowController.Window.hideActivity ();
			enableMenu ();
		}

        private void disableMenu()
        {
            // The chained assignment gives all four top-level items the same value. disableMenu
            // and enableMenu are the only writers of menuPhotoEraser.Enabled here, and
            // MainWindowController reads that value to refuse a close.
            menuPhotoEraser.Enabled = menuFile.Enabled = menuEdit.Enabled = menuWindow.Enabled = false;
        }

        private void enableMenu()
        {
            menuPhotoEraser.Enabled = menuFile.Enabled = menuEdit.Enabled = menuWindow.Enabled = true;
        }

        /// <summary>
        /// Called when the app is reopened, for example from its Dock icon. With no visible window,
        /// the existing main window is brought back and no new one is made.
        /// </summary>
        public override bool ApplicationShouldHandleReopen(NSApplication sender, bool hasVisibleWindows)
        {
            if (!hasVisibleWindows)
                mainWindowController.Window.MakeKeyAndOrderFront(sender);
            return true;
        }

        /// <summary>
        /// Returning Cancel stops the quit outright, so AppKit expects no later reply from this
        /// delegate.
        /// </summary>
        public override NSApplicationTerminateReply ApplicationShouldTerminate(NSApplication sender)
        {
            // No quits at once; Cancel, Yes and Error return to the editor and do not quit. Any
            // other result, or no main window yet, quits.
            switch (mainWindowController?.Window.ShouldSaveModifiedImage())
            {
                case MainWindow.ShouldSaveResult.NoNeedToSave:                    // Revert(close), then Close.
                    return NSApplicationTerminateReply.Now;
                case MainWindow.ShouldSaveResult.CanceledSave:
                case MainWindow.ShouldSaveResult.SuccefullySaved:
                case MainWindow.ShouldSaveResult.FailedToSave:                 // Back to Editor.
                    return NSApplicationTerminateReply.Cancel;
                default:
                    break;
            }

            return NSApplicationTerminateReply.Now;
        }

        public override void DidBecomeActive(NSNotification notification)
        {
            // Only this brand checks activation. The helper refreshes its state each time the app
            // comes to the front, and the Activate item is hidden once isActivated is true.
            if (PERConstants.sharedObject().brand == PERConstants.Brand.PHOTOERASER)
            {
                ActivationHelper.sharedObject().didBecomeActive();
                if (ActivationHelper.sharedObject().isActivated)
                    menuButtonActivate.Hidden = true;
                else
                    menuButtonActivate.Hidden = false;
            }
            // Posted for every brand, after the activation check, with a true NSNumber as the
            // object.
            NSNotificationCenter.DefaultCenter.PostNotificationName(new NSString("DidBecomeActive"),NSObject.FromObject(true));
        }

        public override void WillResignActive(NSNotification notification)
        {
            // Leaving the app closes the shared About window. The About and homepage actions make
            // the same call before they proceed.
            PERAboutWindow.closeSharedInstance();
        }

        public override bool ApplicationShouldTerminateAfterLastWindowClosed(NSApplication sender)
        {
            return didSplash;
        }

        #endregion

        /// <summary>
        /// Save, Home, Undo and Redo are disabled together whenever gotoHome or gotoHomeAction
        /// loads the home screen.
        /// </summary>
        public void gotoHome_disableMenuItems()
        {
            menuButtonSave.Enabled = menuButtonHome.Enabled = menuButtonUndo.Enabled = menuButtonRedo.Enabled = false;
        }

        /// <summary>
        /// MainWindowController uses this variant when a close request should return to the home
        /// screen. Unlike gotoHomeAction, it posts no ShowMenuButtons notification.
        /// </summary>
        public void gotoHome()
        {
            gotoHome_disableMenuItems();
            mainWindowController.Window.MakeKeyAndOrderFront(this);
            mainWindowController.Window.loadHomeScreenView();
        }

        void logDefaults()
        {
            NSUserDefaults userDefaults = NSUserDefaults.StandardUserDefaults;
            NSDictionary dict = userDefaults.ToDictionary();
            foreach (NSObject key in dict.Keys)
            {
            }
        }

        /// <summary>
        /// Removes, one by one, every key that appears in the standard defaults dictionary.
        /// </summary>
        void resetDefaults()
        {
            NSUserDefaults userDefaults = NSUserDefaults.StandardUserDefaults;
            NSDictionary dict = userDefaults.ToDictionary();
            foreach (NSString key in dict.Keys)
                userDefaults.RemoveObject(key.ToString());
        }

        #region -----menu Outlets-----

        /// <summary>
        /// These outlets are connected from the nib. menuPhotoEraser, menuButtonUndo and
        /// menuButtonRedo are public so other classes can reach them; MainWindowController reads
        /// menuPhotoEraser.Enabled.
        /// </summary>
        [Outlet]
		NSMenu menuBarButtonAbout { get; set; }
		[Outlet]
		NSMenu menuBarButtonFile { get; set; }
		[Outlet]
		NSMenu menuBarButtonEdit { get; set; }
		[Outlet]
		NSMenu menuBarButtonView { get; set; }
		[Outlet]
		NSMenu menuBarButtonWindow { get; set; }
		[Outlet]
		public NSMenuItem menuPhotoEraser { get; set; }
		[Outlet]
		NSMenuItem menuFile { get; set; }
		[Outlet]
		NSMenuItem menuEdit { get; set; }
		[Outlet]
		NSMenuItem menuWindow { get; set; }
		[Outlet]
		NSMenuItem menuButtonAbout { get; set; }
		[Outlet]
		NSMenuItem menuButtonHide { get; set; }
		[Outlet]
		NSMenuItem menuButtonHideOthers { get; set; }
		[Outlet]
		NSMenuItem menuButtonShowAll { get; set; }
		[Outlet]
		NSMenuItem menuButtonQuit { get; set; }
		[Outlet]
		NSMenuItem menuButtonHome { get; set; }
		[Outlet]
		NSMenuItem menuButtonHomePage { get; set; }
		[Outlet]
		NSMenuItem menuButtonOpen { get; set; }
		[Outlet]
		NSMenuItem menuButtonOpenRecent { get; set; }
		[Outlet]
		NSMenuItem menuButtonSave { get; set; }
		[Outlet]
		NSMenuItem menuButtonActivate { get; set; }
		[Outlet]
		NSMenuItem menuButtonUpdate { get; set; }
		[Outlet]
		public NSMenuItem menuButtonUndo { get; set; }
		[Outlet]
		public NSMenuItem menuButtonRedo { get; set; }
		[Outlet]
		NSMenuItem subMenuButtonBringAllToFront { get; set; }
		[Outlet]
		NSMenuItem subMenuButtonMinimize { get; set; }
		[Outlet]
		NSMenuItem subMenuButtonZoom { get; set; }

        /// <summary>
        /// Any open shared About window is closed first, then a new controller's window is centered
        /// and run modally. RunModalForWindow blocks this action until the modal session is
        /// stopped.
        /// </summary>
        [Action("gotoAboutpageAction:")]
        void gotoAboutpageAction(NSObject sender)
        {
            PERAboutWindow.closeSharedInstance();
            var aboutwindowcontroller = new PERAboutWindowController();
            aboutwindowcontroller.Window.centerWindow();
            NSApplication.SharedApplication.RunModalForWindow(aboutwindowcontroller.Window);
        }

        /// <summary>
        /// Disables the editing items, then posts ShowMenuButtons with true, which makes
        /// onShowMenuButtons disable Save and Home a second time. Finally it shows the home screen
        /// in the main window.
        /// </summary>
        [Action("gotoHomeAction:")]
        void gotoHomeAction(NSObject sender)
        {
            gotoHome_disableMenuItems();
            NSNotificationCenter.DefaultCenter.PostNotificationName(new NSString("ShowMenuButtons"), NSObject.FromObject(true));
            mainWindowController.Window.MakeKeyAndOrderFront(this);
            mainWindowController.Window.loadHomeScreenView();
        }

        [Action("gotoHomepageAction:")]
        void gotoHomepageAction(NSObject sender)
        {
            PERAboutWindow.closeSharedInstance();
            NSWorkspace.SharedWorkspace.OpenUrl(PERConstants.sharedObject().TELRANIX_URL);
        }

        [Action("gotoOpen:")]
        void gotoOpen(NSObject sender)
        {
            mainWindowController.Window.openFile(true);
        }

        /// <summary>
        /// Takes the same path as gotoHomeAction, except that Undo and Redo are left in their
        /// current state.
        /// </summary>
        [Action("menuButtonOpenRecentAction:")]
        void menuButtonOpenRecentAction(NSObject sender)
        {
            NSNotificationCenter.DefaultCenter.PostNotificationName(new NSString("ShowMenuButtons"), NSObject.FromObject(true));
            mainWindowController.Window.MakeKeyAndOrderFront(this);
            mainWindowController.Window.loadHomeScreenView();
        }

        /// <summary>
        /// Both this action and updateAction do nothing for other brands, even when their menu
        /// items are chosen.
        /// </summary>
        [Action("activateAction:")]
        void activateAction(NSObject sender)
        {
            if (PERConstants.sharedObject().brand == PERConstants.Brand.PHOTOERASER)
                ActivationHelper.sharedObject().requestActivation();
        }
        [Action("updateAction:")]
        void updateAction(NSObject sender)
        {
            if (PERConstants.sharedObject().brand == PERConstants.Brand.PHOTOERASER)
                ActivationHelper.sharedObject().updateEraserM();
        }
        [Action("menuButtonSaveAction:")]
        void menuButtonSaveAction(NSObject sender)
        {
            mainWindowController.Window.SaveFile();
        }

        [Action("undoAction:")]
        void undoAction(NSObject sender)
        {
            // Posted with a null object. The undo and redo work is done by whatever observes these
            // names.
            NSNotificationCenter.DefaultCenter.PostNotificationName("UndoNotification",null);
        }

        [Action("redoAction:")]
        void redoAction(NSObject sender)
        {
            NSNotificationCenter.DefaultCenter.PostNotificationName("RedoNotification", null);
        }
        #endregion

        /// <summary>
        /// Disposes each listed outlet that is non-null and sets it to null, so it cannot be
        /// disposed twice.
        /// </summary>
        void ReleaseDesignerOutlets ()
        {
            if (menuButtonSave != null)
            {
                menuButtonSave.Dispose();
                menuButtonSave = null;
            }
            if (menuButtonOpenRecent != null)
            {
                menuButtonOpenRecent.Dispose();
                menuButtonOpenRecent = null;
            }
            if (menuBarButtonAbout != null)
            {
                menuBarButtonAbout.Dispose();
                menuBarButtonAbout = null;
            }
            if (menuButtonAbout != null)
            {
                menuButtonAbout.Dispose();
                menuButtonAbout = null;
            }
            if (menuButtonHome != null)
            {
                menuButtonHome.Dispose();
                menuButtonHome = null;
            }
            if (menuButtonHomePage != null)
            {
                menuButtonHomePage.Dispose();
                menuButtonHomePage = null;
            }
            if (menuButtonOpen != null)
            {
                menuButtonOpen.Dispose();
                menuButtonOpen = null;
            }
            if (menuButtonQuit != null)
            {
                menuButtonQuit.Dispose();
                menuButtonQuit = null;
            }
            if (menuBarButtonWindow != null)
            {
                menuBarButtonWindow.Dispose();
                menuBarButtonWindow = null;
            }
            if (subMenuButtonBringAllToFront != null)
            {
                subMenuButtonBringAllToFront.Dispose();
                subMenuButtonBringAllToFront = null;
            }
            if (subMenuButtonMinimize != null)
            {
                subMenuButtonMinimize.Dispose();
                subMenuButtonMinimize = null;
            }
            if (subMenuButtonZoom != null)
            {
                subMenuButtonZoom.Dispose();
                subMenuButtonZoom = null;
            }

            if (menuButtonActivate != null)
            {
                menuButtonActivate.Dispose();
                menuButtonActivate = null;
            }

            if (menuButtonUpdate != null)
            {
                menuButtonUpdate.Dispose();
                menuButtonUpdate = null;
            }
        }
    }
}
