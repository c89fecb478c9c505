// WARNING
//
// This file has been generated automatically by Visual Studio from the outlets and
// actions declared in your storyboard file.
// Manual changes to this file will not be maintained.
//
using System;
using System.Linq;
using Foundation;
using AppKit;

namespace PhotoEraser.Mac
{
	partial class FileBrowserViewController
	{
		[Outlet]
		AppKit.NSButton addToFavButton { get; set; }

		[Outlet]
		AppKit.NSPopUpButton favoriteListButton { get; set; }

		[Outlet]
		AppKit.NSLayoutConstraint pathLeadingConstraint { get; set; }

		[Outlet]
		AppKit.NSButton fileBackButton { get; set; }

		[Outlet]
		AppKit.NSButton fileForwardButton { get; set; }

		[Outlet]
		AppKit.NSButton fileOpenButton { get; set; }

		[Outlet]
		AppKit.NSButton fileUpButton { get; set; }

		[Outlet]
		AppKit.NSButton folderRefreshButton { get; set; }

		[Outlet]
		AppKit.NSView pathBackgroundView { get; set; }

		[Outlet]
		PhotoEraser.Mac.PasteTextField pathLabel { get; set; }

		[Action ("pathEntered:")]
		partial void pathEntered (Foundation.NSObject sender);
		
		void ReleaseDesignerOutlets ()
		{
			if (addToFavButton != null) {
				addToFavButton.Dispose ();
				addToFavButton = null;
			}

			if (favoriteListButton != null) {
				favoriteListButton.Dispose ();
				favoriteListButton = null;
			}

			if (fileBackButton != null) {
				fileBackButton.Dispose ();
				fileBackButton = null;
			}

			if (fileForwardButton != null) {
				fileForwardButton.Dispose ();
				fileForwardButton = null;
			}

			if (fileOpenButton != null) {
				fileOpenButton.Dispose ();
				fileOpenButton = null;
			}

			if (fileUpButton != null) {
				fileUpButton.Dispose ();
				fileUpButton = null;
			}

			if (folderRefreshButton != null) {
				folderRefreshButton.Dispose ();
				folderRefreshButton = null;
			}

			if (pathBackgroundView != null) {
				pathBackgroundView.Dispose ();
				pathBackgroundView = null;
			}

			if (pathLabel != null) {
				pathLabel.Dispose ();
				pathLabel = null;
			}

			if (pathLeadingConstraint != null) {
				pathLeadingConstraint.Dispose ();
				pathLeadingConstraint = null;
			}
		}
	}
}
