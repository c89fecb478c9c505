using System;
using System.CodeDom.Compiler;
using Foundation;
using AppKit;


namespace PhotoEraser.Mac
{
	[Register ("MainWindow")]
	partial class MainWindow
	{
		[Outlet]
		NSMenuItem aboutMenuItem { get; set; }

		[Outlet]
		NSMenuItem checkForUpdates { get; set; }

		[Outlet]
		NSMenuItem exitMenuItem { get; set; }

		[Outlet]
		NSMenuItem helpMenuItem { get; set; }

		[Outlet]
		NSMenuItem homeMenuItem { get; set; }

		[Outlet]
		NSMenuItem homePageMenuItem { get; set; }

		[Outlet]
		NSMenuItem importInFlickerMenuItem { get; set; }

		[Outlet]
		NSMenuItem importInFlickerShareMenuItem { get; set; }

		[Outlet]
		NSMenuItem importInGooglePhotosMenuItem { get; set; }

		[Outlet]
		NSMenuItem importInGoogleShareMenuItem { get; set; }

		[Outlet]
		NSMenu mainMenu { get; set; }

		[Outlet]
		NSMenuItem mainMenuItem { get; set; }

		[Outlet]
		NSPopUpButton mainMenuPopupBtn { get; set; }

		[Outlet]
		NSMenuItem openMenuItem { get; set; }

		[Outlet]
		NSMenuItem openRecentFileMenuItem { get; set; }

		[Outlet]
		NSMenu openRecentFilesSubMenu { get; set; }

		[Outlet]
		NSMenuItem OptionsMenuItem { get; set; }

		[Outlet]
		NSMenuItem printMenuItem { get; set; }

		[Outlet]
		NSButton redoBtn { get; set; }

		[Outlet]
		NSButton saveBtn { get; set; }

		[Outlet]
		NSMenuItem saveMenuItem { get; set; }

		[Outlet]
		NSMenuItem sendAsPostcardMenuItem { get; set; }

		[Outlet]
		NSMenuItem sendAsPostcardShareMenuItem { get; set; }

		[Outlet]
		NSToolbarItem shareBtn { get; set; }

		[Outlet]
		NSMenuItem shareHeaderMenuItem { get; set; }

		[Outlet]
		NSMenu shareMenu { get; set; }

		[Outlet]
		NSMenuItem shareMenuItem { get; set; }

		[Outlet]
		NSMenuItem shareOnFacebookMenuItem { get; set; }

		[Outlet]
		NSMenuItem shareOnFacebookShareMenuItem { get; set; }

		[Outlet]
		NSMenuItem shareOnTwitterMenuItem { get; set; }

		[Outlet]
		NSMenuItem shareOnTwitterShareMenuItem { get; set; }

		[Outlet]
		NSPopUpButton sharePopUpButton { get; set; }

		[Outlet]
		NSToolbar toolBar { get; set; }

		[Outlet]
		NSButton undoBtn { get; set; }
		
		[Action ("aboutTapped:")]
		partial void aboutTapped (Foundation.NSObject sender);

		[Action ("checkForUpdatesTapped:")]
		partial void checkForUpdatesTapped (Foundation.NSObject sender);

		[Action ("homePageTapped:")]
		partial void homePageTapped (Foundation.NSObject sender);

		[Action ("importInFlickerTapped:")]
		partial void importInFlickerTapped (Foundation.NSObject sender);

		[Action ("importInGooglePhotoTapped:")]
		partial void importInGooglePhotoTapped (Foundation.NSObject sender);

		[Action ("menuTapped:")]
		partial void menuTapped (Foundation.NSObject sender);

		[Action ("sendAsPostCardTapped:")]
		partial void sendAsPostCardTapped (Foundation.NSObject sender);

		[Action ("shareOnFaceBookTapped:")]
		partial void shareOnFaceBookTapped (Foundation.NSObject sender);

		[Action ("shareOnTwitterTapped:")]
		partial void shareOnTwitterTapped (Foundation.NSObject sender);

		[Action ("sharePopUpBtnTapped:")]
		partial void sharePopUpBtnTapped (Foundation.NSObject sender);

		[Action ("shareTapped:")]
		partial void shareTapped (Foundation.NSObject sender);
		
		void ReleaseDesignerOutlets ()
		{
			if (toolBar != null) {
				toolBar.Dispose ();
				toolBar = null;
			}

			if (mainMenu != null) {
				mainMenu.Dispose ();
				mainMenu = null;
			}

			if (aboutMenuItem != null) {
				aboutMenuItem.Dispose ();
				aboutMenuItem = null;
			}

			if (checkForUpdates != null) {
				checkForUpdates.Dispose ();
				checkForUpdates = null;
			}

			if (exitMenuItem != null) {
				exitMenuItem.Dispose ();
				exitMenuItem = null;
			}

			if (helpMenuItem != null) {
				helpMenuItem.Dispose ();
				helpMenuItem = null;
			}

			if (homeMenuItem != null) {
				homeMenuItem.Dispose ();
				homeMenuItem = null;
			}

			if (homePageMenuItem != null) {
				homePageMenuItem.Dispose ();
				homePageMenuItem = null;
			}
			
			if (importInFlickerMenuItem != null) {
				importInFlickerMenuItem.Dispose ();
				importInFlickerMenuItem = null;
			}

			if (importInFlickerShareMenuItem != null) {
				importInFlickerShareMenuItem.Dispose ();
				importInFlickerShareMenuItem = null;
			}

			if (importInGooglePhotosMenuItem != null) {
				importInGooglePhotosMenuItem.Dispose ();
				importInGooglePhotosMenuItem = null;
			}
			
			if (importInGoogleShareMenuItem != null) {
				importInGoogleShareMenuItem.Dispose ();
				importInGoogleShareMenuItem = null;
			}

			if (mainMenuItem != null) {
				mainMenuItem.Dispose ();
				mainMenuItem = null;
			}

			if (mainMenuPopupBtn != null) {
				mainMenuPopupBtn.Dispose ();
				mainMenuPopupBtn = null;
			}

			if (openMenuItem != null) {
				openMenuItem.Dispose ();
				openMenuItem = null;
			}

			if (openRecentFileMenuItem != null) {
				openRecentFileMenuItem.Dispose ();
				openRecentFileMenuItem = null;
			}

			if (openRecentFilesSubMenu != null) {
				openRecentFilesSubMenu.Dispose ();
				openRecentFilesSubMenu = null;
			}

			if (OptionsMenuItem != null) {
				OptionsMenuItem.Dispose ();
				OptionsMenuItem = null;
			}

			if (printMenuItem != null) {
				printMenuItem.Dispose ();
				printMenuItem = null;
			}

			if (redoBtn != null) {
				redoBtn.Dispose ();
				redoBtn = null;
			}

			if (saveBtn != null) {
				saveBtn.Dispose ();
				saveBtn = null;
			}

			if (saveMenuItem != null) {
				saveMenuItem.Dispose ();
				saveMenuItem = null;
			}

			if (sendAsPostcardMenuItem != null) {
				sendAsPostcardMenuItem.Dispose ();
				sendAsPostcardMenuItem = null;
			}

			if (sendAsPostcardShareMenuItem != null) {
				sendAsPostcardShareMenuItem.Dispose ();
				sendAsPostcardShareMenuItem = null;
			}

			if (shareBtn != null) {
				shareBtn.Dispose ();
				shareBtn = null;
			}

			if (shareHeaderMenuItem != null) {
				shareHeaderMenuItem.Dispose ();
				shareHeaderMenuItem = null;
			}

			if (shareMenu != null) {
				shareMenu.Dispose ();
				shareMenu = null;
			}

			if (shareMenuItem != null) {
				shareMenuItem.Dispose ();
				shareMenuItem = null;
			}

			if (shareOnFacebookMenuItem != null) {
				shareOnFacebookMenuItem.Dispose ();
				shareOnFacebookMenuItem = null;
			}

			if (shareOnFacebookShareMenuItem != null) {
				shareOnFacebookShareMenuItem.Dispose ();
				shareOnFacebookShareMenuItem = null;
			}

			if (shareOnTwitterMenuItem != null) {
				shareOnTwitterMenuItem.Dispose ();
				shareOnTwitterMenuItem = null;
			}

			if (shareOnTwitterShareMenuItem != null) {
				shareOnTwitterShareMenuItem.Dispose ();
				shareOnTwitterShareMenuItem = null;
			}

			if (sharePopUpButton != null) {
				sharePopUpButton.Dispose ();
				sharePopUpButton = null;
			}

			if (undoBtn != null) {
				undoBtn.Dispose ();
				undoBtn = null;
			}
		}
	}
}
