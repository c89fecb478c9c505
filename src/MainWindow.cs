/*
 * Builds and drives the app's main editing window. AwakeFromNib styles the toolbar and menu,
 * builds a content view that holds the right panel, the bottom file browser and the editor, and
 * places a home screen view over it. The window then switches between the two with
 * loadHomeScreenView and loadMainWindowContent. Opening an image goes through openFile or a
 * recent-file item into SetSelectedImage. Saving goes through SaveFile and convertImageToType.
 * Before the image is replaced or the home screen is shown, ShouldSaveModifiedImage asks whether
 * to save pending edits. Panel toggles and undo/redo state arrive as NSNotificationCenter
 * notifications and are applied to layout constraints and buttons.
 */
using System;
using Foundation;
using AppKit;
using System.IO;
using ImageIO;
using MobileCoreServices;
using ObjCRuntime;
using CoreGraphics;

namespace PhotoEraser.Mac {
	public partial class MainWindow : NSWindow {

		//Result enum for shouldSaveModifiedImage()
		public enum ShouldSaveResult:int{
			/// <summary>
			/// ShouldSaveModifiedImage returns one of these. Callers go on for AlreadySaved,
			/// NoNeedToSave and SuccefullySaved, and stop for FailedToSave and CanceledSave.
			/// </summary>
			AlreadySaved = 0, NoNeedToSave = 1, SuccefullySaved = 2, FailedToSave = 3, CanceledSave = 4
		};

		//Constants used for notification observing
		public static string kUndoTappedNotification="UndoTappedNotification";
		/// <summary>
		/// The undo and redo toolbar buttons post these names with a null object, so observers
		/// learn only that a tap happened.
		/// </summary>
		public static string kRedoTappedNotification="RedoTappedNotification";

		//define instances
		NSView _mainContentView; //main view initialized in AwakeFromNib
		/// <summary>
		/// Home screen view, created in InitialiseContenViews and pinned to the same four edges as
		/// _mainContentView. Only its Hidden flag changes when the screens switch.
		/// </summary>
		public PERHomeScreen _homeScreenContentView;
		NSButton _rightPanelHideShowButton;
		NSButton _bottomPanelHideShowButton;
		//bottom panel controller and view
		FileBrowserViewController _bottomPanelViewController;
		/// <summary>
		/// View of the file browser controller. _bottomPanelHeightConstraint is attached to it, and
		/// the panel collapses by setting that constant to 0.
		/// </summary>
		FileBrowserView _bottomPanelView;

		//right panel contoller and view
		public PEROutlineViewController RightPanelViewController;
		/// <summary>
		/// View returned by RightPanelViewController. Hiding it also sets
		/// _rightPanelWidthConstraint to 0, so the space it used is released.
		/// </summary>
		NSView _rightPanelView;

		//main imageprocessing view
		PERImageDrawingView _middleView;

		//main bottom bar view
		PERBottomBarView _bottomBarView;

		//main bottom panel view
		public  PEREditorScreenController _editorViewController;

		//constraints
		NSLayoutConstraint _bottomPanelHeightConstraint;
		/// <summary>
		/// Fixed-width constraint on the right panel. HideShowRightPanel(bool) switches it between
		/// 0 and RIGHT_PANEL_WIDTH.
		/// </summary>
		NSLayoutConstraint _rightPanelWidthConstraint;

		/// <summary>
		/// Four constraints that pin _mainContentView to every edge of the window's ContentView.
		/// </summary>
		NSLayoutConstraint[] _mainWindowConstraints;

		/// <summary>
		/// The same four-edge pinning, applied to the home screen view.
		/// </summary>
		NSLayoutConstraint[] _homeScreenViewConstraints;

		/// <summary>
		/// Set only after SetSelectedImage opens an image successfully. It keeps the URL as chosen,
		/// before ValidateOpenImageURL rewrites it.
		/// </summary>
		public NSUrl selectedImageURL;

		/// <summary>
		/// Created on first use by GetActivityIndicator and reused after that.
		/// </summary>
		ActivityIndicator _activityIndicator; 

		#region Constructors

		// Called when created from unmanaged code
		public MainWindow (IntPtr handle) : base (handle)
		{
		}
		
		// Called when created directly from a XIB file
		[Export ("initWithCoder:")]
		public MainWindow (NSCoder coder) : base (coder)
		{
		}
		#endregion 

		/// <summary>
		/// Sets the window up once its nib is loaded. The call order matters because later steps
		/// read what earlier ones created.
		/// </summary>
		public override void AwakeFromNib() {
			
			// The base call runs first, so the nib outlets used below are connected before they
			// are styled.
			base.AwakeFromNib ();

			// The window title depends on the brand chosen in PERConstants.
			if (PERConstants.sharedObject ().brand == PERConstants.Brand.FOTOPHIRE) {
				Title = "solneVo Photo Eraser".ForKey();
			} else {
				Title = "Photo Eraser".ForKey();
			}

			//setup toolbar items and menu items
			setupToolbar ();
			// Menu items are styled here. Some of them are removed from mainMenu near the end of
			// this method.
			setupMenu ();

			//add views and other components related to the main content view
			InitialiseContenViews ();
			// Must run after InitialiseContenViews, because every panel is added to
			// _mainContentView, which that method creates.
			setupRightPanel ();
			// Runs after setupRightPanel because the bottom hide/show button's trailing edge is
			// constrained to _rightPanelView, which must already exist.
			setupFileBrowserPanel ();
			setupZoomControlPanel ();
			setupImageProcessingPanel ();
			// Added last of the content views, so the editor view sits above the panel views and
			// hide/show buttons in _mainContentView.
			setupEditorScreenView ();

			//load home screen view
			loadHomeScreenView ();

			//register observers
			registerObservers ();

			// The toolbar item at this index and the share, print and options menu items are
			// removed after setup. Their outlets stay non-null, so setupMenu can still style them
			// safely.
			toolBar.RemoveItem (8);
			mainMenu.RemoveItem (shareMenuItem);
			mainMenu.RemoveItem (printMenuItem);
			mainMenu.RemoveItem (OptionsMenuItem);

			// Lets the window deliver mouse-moved events to its views even when no button is
			// pressed.
			AcceptsMouseMovedEvents = true;
		}
		/// <summary>
		/// Creates the two full-window containers and refreshes the recent-files submenu from the
		/// shared recent-file list.
		/// </summary>
		void InitialiseContenViews()
		{
			// Starts with the content view's current frame, but the constraints below decide the
			// final size.
			_mainContentView=new NSView(ContentView.Frame);
			_mainContentView.TranslatesAutoresizingMaskIntoConstraints = false;
			_mainWindowConstraints = new NSLayoutConstraint[]
			{
				NSLayoutConstraint.Create(_mainContentView, NSLayoutAttribute.Top, NSLayoutRelation.Equal, ContentView, NSLayoutAttribute.Top, 1, 0),
				NSLayoutConstraint.Create(_mainContentView, NSLayoutAttribute.Trailing, NSLayoutRelation.Equal, ContentView, NSLayoutAttribute.Trailing, 1, 0),
				NSLayoutConstraint.Create(_mainContentView, NSLayoutAttribute.Leading, NSLayoutRelation.Equal, ContentView, NSLayoutAttribute.Leading, 1, 0),
				NSLayoutConstraint.Create(_mainContentView, NSLayoutAttribute.Bottom, NSLayoutRelation.Equal, ContentView, NSLayoutAttribute.Bottom, 1, 0)

			};
			// Fills the Open Recent submenu before any image is opened, so files from the shared
			// recent-file list are available from the start.
			updateOpenRecentFileSubMenu (PERRecentFileBrowserController.sharedObject ().RecentFilePathsArray);

			// Only the controller's View is kept. The controller is a local and is not stored
			// anywhere.
			var controller = new PERHomeScreenController();
			_homeScreenContentView=controller.View;
			_homeScreenContentView.TranslatesAutoresizingMaskIntoConstraints = false;
			_homeScreenViewConstraints = new NSLayoutConstraint[]
			{
				NSLayoutConstraint.Create(_homeScreenContentView, NSLayoutAttribute.Top, NSLayoutRelation.Equal, ContentView, NSLayoutAttribute.Top, 1, 0),
				NSLayoutConstraint.Create(_homeScreenContentView, NSLayoutAttribute.Trailing, NSLayoutRelation.Equal, ContentView, NSLayoutAttribute.Trailing, 1, 0),
				NSLayoutConstraint.Create(_homeScreenContentView, NSLayoutAttribute.Leading, NSLayoutRelation.Equal, ContentView, NSLayoutAttribute.Leading, 1, 0),
				NSLayoutConstraint.Create(_homeScreenContentView, NSLayoutAttribute.Bottom, NSLayoutRelation.Equal, ContentView, NSLayoutAttribute.Bottom, 1, 0)

			};
			// The main content view is added first and the home screen second, so when both are
			// visible the home screen draws on top.
			ContentView.AddSubview(_mainContentView);  
			ContentView.AddConstraints (_mainWindowConstraints);
			ContentView.AddSubview(_homeScreenContentView); 
			ContentView.AddConstraints (_homeScreenViewConstraints);
		}

		#region Screen Managment
		/// <summary>
		/// Shows the editing content and hides the home screen. It also hides the bottom panel,
		/// bottom bar and right panel views, leaving the editor view filling _mainContentView.
		/// </summary>
		public void loadMainWindowContent()
		{
			//hide the home screen view and show the main window content
			_mainContentView.Hidden=false;
			_homeScreenContentView.Hidden=true;
			_bottomPanelView.Hidden=true;
			_bottomBarView.Hidden=true;
			_rightPanelView.Hidden=true;
			Toolbar.Visible = true;

			// Broadcasts that the menu buttons should be hidden. loadHomeScreenView posts the same
			// name with true.
			NSNotificationCenter.DefaultCenter.PostNotificationName(new NSString("ShowMenuButtons"), NSObject.FromObject(false));
		}
		/// <summary>
		/// Returns to the home screen, but only after any unsaved work has been saved or
		/// deliberately discarded.
		/// </summary>
		public void loadHomeScreenView()
		{
			// A save that fails or is cancelled aborts the switch, so the user stays on the
			// current image.
			ShouldSaveResult ssmiResult = ShouldSaveModifiedImage ();
			if (ssmiResult == ShouldSaveResult.FailedToSave || ssmiResult == ShouldSaveResult.CanceledSave) {
				return;
			}
			// Broadcasts that the menu buttons should be shown on the home screen.
			NSNotificationCenter.DefaultCenter.PostNotificationName(new NSString("ShowMenuButtons"), NSObject.FromObject(true));
			//hide the main window and show the home screen view
			_mainContentView.Hidden=true;
			_homeScreenContentView.Hidden=false;

			// The toolbar is hidden on the home screen only; loadMainWindowContent shows it again.
			Toolbar.Visible = false;
		}
		#endregion
		#region setup needed components

		/// <summary>
		/// Replaces each toolbar button's cell with a fresh NSButtonCell and configures its images,
		/// title and key equivalent.
		/// </summary>
		void setupToolbar() {
			
			// The new cell replaces whatever cell came from the nib, so every property the buttons
			// need is set again below.
			saveBtn.Cell=new NSButtonCell();
			saveBtn.Cell.Image=ImageResource.SharedInstance().SAVE_MENU_ICON;
			((NSButtonCell)saveBtn.Cell).AlternateImage=ImageResource.SharedInstance().SAVE_MENU_ICON_SELECTED;
			((NSButtonCell)saveBtn.Cell).ImageScale=NSImageScale.ProportionallyDown;
			((NSButtonCell)saveBtn.Cell).ImagePosition=NSCellImagePosition.ImageLeft;
			((NSButtonCell)saveBtn.Cell).Title="SAVE".ForKey ();
			((NSButtonCell)saveBtn.Cell).State=NSCellStateValue.On;
			((NSButtonCell)saveBtn.Cell).Bordered=false;
			// MomentaryChange makes the button show its AlternateImage, the selected icon, while
			// it is pressed.
			saveBtn.SetButtonType(NSButtonType.MomentaryChange);
			saveBtn.Activated +=SaveBtn_Activated;

			undoBtn.Cell=new NSButtonCell();
			undoBtn.Cell.Image=ImageResource.SharedInstance().UNDO_MENU_ICON;
			((NSButtonCell)undoBtn.Cell).AlternateImage=ImageResource.SharedInstance().UNDO_MENU_ICON_SELECTED;
			((NSButtonCell)undoBtn.Cell).ImageScale=NSImageScale.ProportionallyDown;
			((NSButtonCell)undoBtn.Cell).ImagePosition=NSCellImagePosition.ImageOnly;
			((NSButtonCell)undoBtn.Cell).State=NSCellStateValue.On;
			((NSButtonCell)undoBtn.Cell).Bordered=false;
			// The title and tooltip strings pass through ForKey, the same localisation step used
			// for every user-facing string in this file.
			undoBtn.ToolTip="Undo (⌘ + Z)".ForKey ();
			// Command+Z triggers this button. The redo button uses the same key with Shift added,
			// and the modifier masks tell the two apart.
			undoBtn.KeyEquivalentModifierMask = NSEventModifierMask.CommandKeyMask;
			undoBtn.KeyEquivalent="z";
			undoBtn.SetButtonType(NSButtonType.MomentaryChange);
			// Undo starts disabled. updateUndoRedoButtonState enables it when the undo/redo
			// controller reports that an undo is available.
			undoBtn.Enabled=false;
			undoBtn.Activated +=UndoBtn_Activated;

			redoBtn.Cell=new NSButtonCell();
			redoBtn.Cell.Image=ImageResource.SharedInstance().REDO_MENU_ICON;
			((NSButtonCell)redoBtn.Cell).AlternateImage=ImageResource.SharedInstance().REDO_MENU_ICON_SELECTED;
			((NSButtonCell)redoBtn.Cell).ImageScale=NSImageScale.ProportionallyDown;
			((NSButtonCell)redoBtn.Cell).ImagePosition=NSCellImagePosition.ImageOnly;
			((NSButtonCell)redoBtn.Cell).State=NSCellStateValue.On;
			((NSButtonCell)redoBtn.Cell).Bordered=false;
			redoBtn.SetButtonType(NSButtonType.MomentaryChange);
			redoBtn.ToolTip="Redo (⌘ + Shift + Z)".ForKey();
			redoBtn.KeyEquivalentModifierMask=
				NSEventModifierMask.CommandKeyMask | NSEventModifierMask.ShiftKeyMask;
			redoBtn.KeyEquivalent="z";
			// Redo starts disabled for the same reason as undo.
			redoBtn.Enabled=false;
			redoBtn.Activated +=RedoBtn_Activated;


			// Stops users from rearranging the toolbar. Without this, a fixed index such as the
			// one removed in AwakeFromNib might not point to the expected item.
			Toolbar.AllowsUserCustomization = false;
		}

		/// <summary>
		/// Gives every popup and menu item a 25×25 icon, a localised title and, for some items, a
		/// Command-key shortcut.
		/// </summary>
		void setupMenu() {

			// The popup button shows its selected item, so selecting the header item makes the
			// button display MENU. menuTapped restores this after each choice.
			mainMenuPopupBtn.SelectItem(mainMenuItem);
			mainMenuItem.Image=ImageResource.SharedInstance().MENU;
			// Sizes the shared image in place. This assumes the icons returned by ImageResource
			// are not also used elsewhere at another size.
			mainMenuItem.Image.Size=new CGSize(25.0f, 25.0f);
			mainMenuItem.Title="MENU".ForKey();
			homeMenuItem.Image=ImageResource.SharedInstance().HOME;
			homeMenuItem.Image.Size=new CGSize(25.0f, 25.0f);
			homeMenuItem.Title="Home".ForKey();
			openMenuItem.Image=ImageResource.SharedInstance().OPEN_MENU_ICON;
			openMenuItem.Image.Size=new CGSize(25.0f, 25.0f);
			openMenuItem.Title="Open".ForKey ();
			openMenuItem.KeyEquivalentModifierMask=NSEventModifierMask.CommandKeyMask;
			openMenuItem.KeyEquivalent="o";
			openRecentFileMenuItem.Image=ImageResource.SharedInstance().OPEN_MENU_ICON;
			openRecentFileMenuItem.Image.Size=new CGSize(25.0f, 25.0f);
			openRecentFileMenuItem.Title="Open Recent File".ForKey();
			saveMenuItem.Image=ImageResource.SharedInstance().SAVE_MENU_ICON;
			saveMenuItem.Image.Size=new CGSize(25.0f, 25.0f);
			saveMenuItem.Title="Save".ForKey();
			saveMenuItem.KeyEquivalentModifierMask=NSEventModifierMask.CommandKeyMask;
			saveMenuItem.KeyEquivalent="s";
			printMenuItem.Image=ImageResource.SharedInstance().PRINT_MENU_ICON;
			printMenuItem.Image.Size=new CGSize(25.0f, 25.0f);
			printMenuItem.Title="Print".ForKey();
			printMenuItem.KeyEquivalentModifierMask=NSEventModifierMask.CommandKeyMask;
			printMenuItem.KeyEquivalent="p";
			shareMenuItem.Image=ImageResource.SharedInstance().SHARE_MENU_ICON;
			shareMenuItem.Image.Size=new CGSize(25.0f, 25.0f);
			shareMenuItem.Title="Share".ForKey();
			OptionsMenuItem.Image=ImageResource.SharedInstance().OPTIONS_MENU_ICON;
			OptionsMenuItem.Image.Size=new CGSize(25.0f, 25.0f);
			OptionsMenuItem.Title="Options".ForKey();
			helpMenuItem.Image=ImageResource.SharedInstance().HELP_ICON;
			helpMenuItem.Image.Size=new CGSize(25.0f, 25.0f);
			helpMenuItem.Title="Help...".ForKey();
			exitMenuItem.Image=ImageResource.SharedInstance().EXIT_MENU_ICON;
			exitMenuItem.Image.Size=new CGSize(25.0f, 25.0f);
			exitMenuItem.Title="Exit".ForKey();
			exitMenuItem.KeyEquivalentModifierMask=NSEventModifierMask.CommandKeyMask;
			exitMenuItem.KeyEquivalent="q";
			homePageMenuItem.Image=ImageResource.SharedInstance().HOMEPAGE;
			homePageMenuItem.Image.Size=new CGSize(25.0f, 25.0f);
			homePageMenuItem.Title="Homepage".ForKey();
			// The Check for Updates item is styled only for this brand. checkForUpdatesTapped
			// repeats the brand check before acting.
			if (PERConstants.sharedObject().brand == PERConstants.Brand.PHOTOERASER) {
				checkForUpdates.Image=ImageResource.SharedInstance().CHECK_FOR_UPDATES;
				checkForUpdates.Image.Size=new CGSize(25.0f, 25.0f);
				checkForUpdates.Title="Check for Updates".ForKey();
			}
			aboutMenuItem.Image=ImageResource.SharedInstance().ABOUT;
			aboutMenuItem.Image.Size=new CGSize(25.0f, 25.0f);
			aboutMenuItem.Title="About".ForKey();
			shareHeaderMenuItem.Image=ImageResource.SharedInstance().SHARE_MENU_ICON;
			shareHeaderMenuItem.Image.Size=new CGSize(25.0f, 25.0f);
			shareHeaderMenuItem.Title="Share".ForKey();
		}

		/// <summary>
		/// The right panel view must be created before its hide/show button, because both share the
		/// main content view's trailing edge.
		/// </summary>
		void setupRightPanel() {
			addRightPanelView();
			addRightPanelHideShowButton();
		}

		/// <summary>
		/// Creates the thin vertical toggle strip on the right edge of the main content view.
		/// </summary>
		void addRightPanelHideShowButton()
		{
			CGRect windowFrame=this._mainContentView.Frame;
			// The initial frame is replaced by the constraints added below. Only the width value
			// matters afterward.
			this._rightPanelHideShowButton=new NSButton(new CGRect(0, 0, PERConstants.sharedObject().HIDE_SHOW_BUTTON_WIDTH,
				windowFrame.Height));
			_rightPanelHideShowButton.Cell=new NSButtonCell{BackgroundColor = NSColor.FromCGColor(PERConstants.sharedObject().DARK_BACKGROUND_COLOR)};
			_rightPanelHideShowButton.Cell.Image=ImageResource.SharedInstance().SHOW_RIGHT_PANEL_ARROW;
			((NSButtonCell)_rightPanelHideShowButton.Cell).AlternateImage=ImageResource.SharedInstance()
				.HIDE_RIGHT_PANEL_ARROW;
			((NSButtonCell)_rightPanelHideShowButton.Cell).ImageScale=NSImageScale.ProportionallyDown;
			this._rightPanelHideShowButton.Cell.Bordered=false;
			this._rightPanelHideShowButton.Cell.State=NSCellStateValue.On;
			// Toggle mode flips the cell state on each click. hideShowRightPanel reads that state
			// to decide whether the panel is shown.
			this._rightPanelHideShowButton.SetButtonType(NSButtonType.Toggle);
			this._rightPanelHideShowButton.Activated +=hideShowRightPanel;

			this._mainContentView.AddSubview(this._rightPanelHideShowButton);
			this._rightPanelHideShowButton.TranslatesAutoresizingMaskIntoConstraints = false;

			this._mainContentView.AddConstraint(NSLayoutConstraint.Create(this._rightPanelHideShowButton, NSLayoutAttribute.Top, NSLayoutRelation.Equal, this._mainContentView, NSLayoutAttribute.Top, 1, 0));
			this._mainContentView.AddConstraint(NSLayoutConstraint.Create(this._rightPanelHideShowButton, NSLayoutAttribute.Bottom, NSLayoutRelation.Equal, this._mainContentView, NSLayoutAttribute.Bottom, 1, 0));
			// A constant of 1 places the button's trailing edge one point beyond the main view's
			// trailing edge.
			this._mainContentView.AddConstraint(NSLayoutConstraint.Create(this._rightPanelHideShowButton, NSLayoutAttribute.Trailing, NSLayoutRelation.Equal, this._mainContentView, NSLayoutAttribute.Trailing, 1, 1));
			// A width constraint with no second item and multiplier 0 fixes the width at
			// HIDE_SHOW_BUTTON_WIDTH.
			this._rightPanelHideShowButton.AddConstraint(NSLayoutConstraint.Create(this._rightPanelHideShowButton, NSLayoutAttribute.Width, NSLayoutRelation.Equal, null, NSLayoutAttribute.NoAttribute, 0, PERConstants.sharedObject().HIDE_SHOW_BUTTON_WIDTH));


		}
		/// <summary>
		/// Creates the outline panel with a frame at the right edge and fixes its width with a
		/// constraint that can be changed later.
		/// </summary>
		void addRightPanelView()
		{
			CGRect windowFrame=this._mainContentView.Frame;
			// For example, with a 1000-point-wide main view and a RIGHT_PANEL_WIDTH of 250, the
			// initial frame starts at x = 750 and fills the full height.
			var frame=new CGRect(windowFrame.Width-PERConstants.sharedObject().RIGHT_PANEL_WIDTH, 0,
				PERConstants.sharedObject().RIGHT_PANEL_WIDTH, windowFrame.Height);
			RightPanelViewController=new PEROutlineViewController(frame);
			this._rightPanelView=RightPanelViewController.getOutlineView();

			this._rightPanelView.TranslatesAutoresizingMaskIntoConstraints = false;	
			// A layer is needed before Layer.BorderWidth and BorderColor can be set.
			this._rightPanelView.WantsLayer=true;
			this._rightPanelView.Layer.BorderWidth=1f;
			this._rightPanelView.Layer.BorderColor=NSColor.Black.CGColor;
			this._mainContentView.AddSubview(this._rightPanelView);

			this._mainContentView.AddConstraint(NSLayoutConstraint.Create(this._rightPanelView, NSLayoutAttribute.Top, NSLayoutRelation.Equal, this._mainContentView, NSLayoutAttribute.Top, 1, 0));
			this._mainContentView.AddConstraint(NSLayoutConstraint.Create(this._rightPanelView, NSLayoutAttribute.Bottom, NSLayoutRelation.Equal, this._mainContentView, NSLayoutAttribute.Bottom, 1, 0));

			// Kept in a field so HideShowRightPanel(bool) can change its Constant later.
			this._rightPanelWidthConstraint = NSLayoutConstraint.Create(this._rightPanelView, NSLayoutAttribute.Width, NSLayoutRelation.Equal, null, NSLayoutAttribute.NoAttribute, 0, PERConstants.sharedObject().RIGHT_PANEL_WIDTH);
			this._rightPanelView.AddConstraint(this._rightPanelWidthConstraint);
		}

		/// <summary>
		/// The bottom panel must be created before its button. The button itself needs
		/// _rightPanelView, which setupRightPanel has already created.
		/// </summary>
		void setupFileBrowserPanel()
		{
			addBottomPanel();
			addBottomPanelHideShowButton();
		}
		/// <summary>
		/// Creates the horizontal toggle strip along the bottom of the main content view. It runs
		/// from the leading edge to the right panel.
		/// </summary>
		void addBottomPanelHideShowButton()
		{
			CGRect windowFrame=this._mainContentView.Frame;
			this._bottomPanelHideShowButton=new NSButton(new CGRect(0, 0, windowFrame.Width,
				PERConstants.sharedObject().HIDE_SHOW_BUTTON_WIDTH));
			_bottomPanelHideShowButton.Cell=new NSButtonCell{BackgroundColor = NSColor.FromCGColor(PERConstants.sharedObject().DARK_BACKGROUND_COLOR)};
			_bottomPanelHideShowButton.Cell.Image=ImageResource.SharedInstance().SHOW_BOTTOM_PANEL;
			((NSButtonCell)_bottomPanelHideShowButton.Cell).AlternateImage=ImageResource.SharedInstance()
				.HIDE_BOTTOM_PANEL;
			((NSButtonCell)_bottomPanelHideShowButton.Cell).ImageScale=NSImageScale.ProportionallyDown;
			this._bottomPanelHideShowButton.Cell.Bordered=false;
			this._bottomPanelHideShowButton.Cell.State=NSCellStateValue.On;
			// Toggle mode flips the cell state on each click. hideShowBottomPanel maps On to
			// shown.
			this._bottomPanelHideShowButton.SetButtonType(NSButtonType.Toggle);
			this._bottomPanelHideShowButton.Activated +=hideShowBottomPanel;

			this._mainContentView.AddSubview(this._bottomPanelHideShowButton);
			this._bottomPanelHideShowButton.TranslatesAutoresizingMaskIntoConstraints = false;

			this._mainContentView.AddConstraint(NSLayoutConstraint.Create(this._bottomPanelHideShowButton, NSLayoutAttribute.Leading, NSLayoutRelation.Equal, this._mainContentView, NSLayoutAttribute.Leading, 1, 0));
			// Ends one point past the right panel's leading edge, so the strip tracks the right
			// panel as its width changes.
			this._mainContentView.AddConstraint(NSLayoutConstraint.Create(this._bottomPanelHideShowButton, NSLayoutAttribute.Trailing, NSLayoutRelation.Equal, this._rightPanelView, NSLayoutAttribute.Leading, 1, 1));
			this._mainContentView.AddConstraint(NSLayoutConstraint.Create(this._bottomPanelHideShowButton, NSLayoutAttribute.Bottom, NSLayoutRelation.Equal, this._mainContentView, NSLayoutAttribute.Bottom, 1, 0));
			// Fixes the strip's height at HIDE_SHOW_BUTTON_WIDTH, the same value used for the
			// right strip's width.
			this._bottomPanelHideShowButton.AddConstraint(NSLayoutConstraint.Create(this._bottomPanelHideShowButton, NSLayoutAttribute.Height, NSLayoutRelation.Equal, null, NSLayoutAttribute.NoAttribute, 0, PERConstants.sharedObject().HIDE_SHOW_BUTTON_WIDTH));
		}
		/// <summary>
		/// Creates the file browser controller and attaches the height constraint that hiding and
		/// showing adjust.
		/// </summary>
		void addBottomPanel()
		{
			
			_bottomPanelViewController=new FileBrowserViewController();
			this._bottomPanelView=this._bottomPanelViewController.View;
			// HideShowBottomPanel collapses the panel by setting this constant to 0.
			this._bottomPanelHeightConstraint = NSLayoutConstraint.Create(this._bottomPanelView, NSLayoutAttribute.Height, NSLayoutRelation.Equal, null, NSLayoutAttribute.NoAttribute, 0, PERConstants.sharedObject().BOTTOM_PANEL_HEIGHT);
			this._bottomPanelView.AddConstraint(this._bottomPanelHeightConstraint);
		}

		/// <summary>
		/// Keeps a reference to the shared bottom bar view. loadMainWindowContent hides it through
		/// this field.
		/// </summary>
		void setupZoomControlPanel() {
			
			this._bottomBarView=PERBottomBarView.sharedObject();
		}

		/// <summary>
		/// Keeps a reference to the shared drawing view. EraseImage calls Erase on it.
		/// </summary>
		void setupImageProcessingPanel() {
			
			this._middleView=PERImageDrawingView.sharedObject();
		}

		/// <summary>
		/// Adds the editor controller's view and pins its left, right, top and bottom edges to the
		/// main content view, so it fills it.
		/// </summary>
		void setupEditorScreenView()
		{
			this._editorViewController=new PEREditorScreenController();
			this._mainContentView.AddSubview(this._editorViewController.View);
			this._editorViewController.View.TranslatesAutoresizingMaskIntoConstraints = false;
			this._mainContentView.AddConstraint(NSLayoutConstraint.Create(this._editorViewController.View, NSLayoutAttribute.Left, NSLayoutRelation.Equal, this._mainContentView, NSLayoutAttribute.Left, 1, 0));
			this._mainContentView.AddConstraint(NSLayoutConstraint.Create(this._editorViewController.View, NSLayoutAttribute.Right, NSLayoutRelation.Equal, this._mainContentView, NSLayoutAttribute.Right, 1, 0));
			this._mainContentView.AddConstraint(NSLayoutConstraint.Create(this._editorViewController.View, NSLayoutAttribute.Top, NSLayoutRelation.Equal, this._mainContentView, NSLayoutAttribute.Top, 1, 0));
			this._mainContentView.AddConstraint(NSLayoutConstraint.Create(this._editorViewController.View, NSLayoutAttribute.Bottom, NSLayoutRelation.Equal, this._mainContentView, NSLayoutAttribute.Bottom, 1, 0));

		}

		#endregion
		#region handling and registering notifications
		/// <summary>
		/// Connects notifications from the undo/redo controller, the erase subpanel and the bottom
		/// bar to the handlers below. These use the block-based AddObserver, and the returned
		/// observer tokens are not kept.
		/// </summary>
		void registerObservers() {
			NSNotificationCenter.DefaultCenter.AddObserver(new NSString(PERUndoRedoController.kUpdateUndoRedoBtnStateNotification),
				updateUndoRedoButtonState);
			NSNotificationCenter.DefaultCenter.AddObserver(new NSString(PERSelectEraseSubpanelViewController.kEraseNowNotification),
				EraseImage);
			NSNotificationCenter.DefaultCenter.AddObserver(new NSString(PERBottomBarView.kHideShowRightPanelNotification),
				HideShowRightPanel);
			NSNotificationCenter.DefaultCenter.AddObserver(new NSString(PERBottomBarView.kHideShowBottomPanelNotification),
				HideShowBottomPanel);
		}

		/// <summary>
		/// Handles the erase notification by erasing on the shared drawing view.
		/// </summary>
		void EraseImage(NSNotification notification) {
			this._middleView.Erase();
		}

		/// <summary>
		/// Asks the shared undo/redo controller what is available. It then marks both buttons for
		/// redraw, so their enabled look updates at once.
		/// </summary>
		void updateUndoRedoButtonState(NSNotification notification) {
			this.undoBtn.Enabled=PERUndoRedoController.sharedObject().CanUndo();
			this.undoBtn.NeedsDisplay=true;
			this.redoBtn.Enabled=PERUndoRedoController.sharedObject().CanRedo();
			this.redoBtn.NeedsDisplay=true;
		}
		/// <summary>
		/// Click handler for the right toggle strip. The button flips its own state before this
		/// runs.
		/// </summary>
		void hideShowRightPanel(object sender,EventArgs e)
		{
			// A button state of On means the panel is shown.
			this.HideShowRightPanel(_rightPanelHideShowButton.Cell.State != NSCellStateValue.On);
		}

		/// <summary>
		/// Click handler for the bottom toggle strip. After collapsing or expanding, it tells the
		/// bottom bar the outcome.
		/// </summary>
		void hideShowBottomPanel(object sender,EventArgs e)
		{
			this.HideShowBottomPanel(_bottomPanelHideShowButton.Cell.State == NSCellStateValue.On ? false : true);
			// Reports true when the height constant is 0, meaning the panel is collapsed, so the
			// bottom bar's own button can match.
			PERBottomBarView.sharedObject().BottomPanelHideShowBtnStateUpdated(this._bottomPanelHeightConstraint.Constant==0);
		}

		/// <summary>
		/// The toolbar save button goes through the same SaveFile path as the menu and the
		/// unsaved-changes alert.
		/// </summary>
		void SaveBtn_Activated(object sender, EventArgs e)
		{
			SaveFile();
		}
		void RedoBtn_Activated(object sender, EventArgs e)
		{
			NSNotificationCenter.DefaultCenter.PostNotificationName(kRedoTappedNotification, null);
		}
		void UndoBtn_Activated(object sender, EventArgs e)
		{
			NSNotificationCenter.DefaultCenter.PostNotificationName(kUndoTappedNotification, null);
		}
		/// <summary>
		/// Handles the bottom bar's right-panel notification. The object must be an NSNumber: 1
		/// shows the panel and any other value hides it.
		/// </summary>
		void HideShowRightPanel(NSNotification notification)
		{
			var currentState=(NSNumber)notification.Object;

			// The panel is changed first, then the strip's cell state is set to match. This keeps
			// later strip clicks toggling from the correct state.
			this.HideShowRightPanel(currentState.Equals((NSNumber)1)?false:true);
			if (currentState.Equals ((NSNumber)1)) {
				_rightPanelHideShowButton.Cell.State = NSCellStateValue.On;
			} else {
				_rightPanelHideShowButton.Cell.State = NSCellStateValue.Off;
			}
		}
		/// <summary>
		/// Hides the view and sets its width to 0, or shows it at RIGHT_PANEL_WIDTH. The bottom
		/// strip is pinned to the panel's leading edge, so it follows this change.
		/// </summary>
		void HideShowRightPanel(bool shouldHide) {
			_rightPanelView.Hidden=shouldHide;
			if (shouldHide) {
				_rightPanelWidthConstraint.Constant=0;
			} else {
				_rightPanelWidthConstraint.Constant=PERConstants.sharedObject().RIGHT_PANEL_WIDTH;
			}
		}
		/// <summary>
		/// Same contract as the right-panel notification handler: NSNumber 1 shows the bottom
		/// panel, anything else collapses it, and the strip's cell state is updated to match.
		/// </summary>
		void HideShowBottomPanel(NSNotification notification)
		{
			var currentState=(NSNumber)notification.Object;

			this.HideShowBottomPanel(currentState.Equals((NSNumber)1)?false:true);
			if (currentState.Equals ((NSNumber)1)) {
				_bottomPanelHideShowButton.Cell.State = NSCellStateValue.On;
			} else {
				_bottomPanelHideShowButton.Cell.State = NSCellStateValue.Off;
			}
		}
		/// <summary>
		/// Unlike the right panel, only the height constant changes here. The view's Hidden flag is
		/// left as it is.
		/// </summary>
		void HideShowBottomPanel(bool shouldHide) {
			if (shouldHide) {
				_bottomPanelHeightConstraint.Constant=0;
			} else {
				_bottomPanelHeightConstraint.Constant=PERConstants.sharedObject().BOTTOM_PANEL_HEIGHT;
			}

		}
		#endregion

		#region menu and toolbar actions

		/// <summary>
		/// RunModalForWindow blocks the rest of the app until the about window ends its modal
		/// session.
		/// </summary>
		partial void aboutTapped (NSObject sender)
		{
			var aboutController = new PERAboutWindowController();
			aboutController.Window.centerWindow();
			NSApplication.SharedApplication.RunModalForWindow(aboutController.Window);
		}

		/// <summary>
		/// Does nothing unless the brand matches, the same brand for which setupMenu styles this
		/// item.
		/// </summary>
		partial void checkForUpdatesTapped (NSObject sender)
		{
			if (PERConstants.sharedObject().brand == PERConstants.Brand.PHOTOERASER)
				ActivationHelper.sharedObject().updateEraserM();
		}

		partial void homePageTapped (NSObject sender)
		{
			NSWorkspace.SharedWorkspace.OpenUrl(PERConstants.sharedObject().TELRANIX_URL);
		}

		partial void importInFlickerTapped (NSObject sender)
		{
		}

		partial void importInGooglePhotoTapped (NSObject sender)
		{
		}

		/// <summary>
		/// Handles the main popup menu. Only a sender whose exact type is NSPopUpButton is handled;
		/// a subclass or menu item sender is ignored.
		/// </summary>
		partial void menuTapped (NSObject sender)
		{
			// The chosen item is read before the popup is reset to its header, so the selection is
			// not lost when the header is shown again.
			if (sender.GetType() == typeof(NSPopUpButton)) {
				NSMenuItem selectedItem=((NSPopUpButton)sender).SelectedItem;
				//keep the menu header shown on the popup button
				if (selectedItem != mainMenuItem) {
					((NSPopUpButton)sender).SelectItem(mainMenuItem);
				}
				// Only Open, Home, Save and Exit are handled here. Any other item chosen in the
				// popup does nothing in this method.
				if (selectedItem == openMenuItem) {
					// Passes true, so the open panel allows both files and folders.
					openFile(true);
				} else if (selectedItem == homeMenuItem) {
					loadHomeScreenView();
				} else if (selectedItem == saveMenuItem) {
					SaveFile();
				} else if (selectedItem == exitMenuItem) {
					NSApplication.SharedApplication.Terminate(this);
				}
			}
		}

		partial void sendAsPostCardTapped (NSObject sender)
		{
		}

		partial void shareOnFaceBookTapped (NSObject sender)
		{
		}

		partial void shareOnTwitterTapped (NSObject sender)
		{
		}

		partial void sharePopUpBtnTapped (NSObject sender)
		{
			((NSPopUpButton)sender).SelectItem(shareHeaderMenuItem);
		}

		partial void shareTapped (NSObject sender)
		{
		}

		#endregion

		#region handling content processing

		/// <summary>
		/// Shows an open panel for image files or folders and hands the first chosen URL to
		/// SetSelectedImage.
		/// </summary>
		public void openFile(bool canChooseFiles = true) {
			// Closes the shared about window first, so it does not stay above the open panel.
			PERAboutWindow.closeSharedInstance();

			// Asks about unsaved edits before the panel appears. SetSelectedImage asks again; if
			// this first call clears the modified flag, the second returns AlreadySaved with no
			// second alert.
			ShouldSaveResult ssmiResult = ShouldSaveModifiedImage ();
			if (ssmiResult == ShouldSaveResult.FailedToSave || ssmiResult == ShouldSaveResult.CanceledSave) {
				return;
			}

			NSOpenPanel openPanel = NSOpenPanel.OpenPanel;
			openPanel.FloatingPanel=true;
			openPanel.CanChooseDirectories = true;
			openPanel.CanChooseFiles = canChooseFiles;
			// File types are listed without dots. Folders are always selectable, and
			// CanChooseFiles can turn file picking off.
			openPanel.AllowedFileTypes=new string[]{"png","jpeg","jpg","gif","tif","tiff","ico","bmp"};
			var result = openPanel.RunModal ();
			try {
				// RunModal returns the OK response only when the user confirms. Cancel skips
				// straight past the try block.
				if (result == (int)NSModalResponse.OK && openPanel.Urls != null) {
					foreach (var url in openPanel.Urls) {
						//set url and open image
						SetSelectedImage(url);
						// Only the first selected URL is opened, even if the panel returns
						// several.
						break;
					}
				}

			} catch (Exception e) {
				Console.WriteLine (e.StackTrace);
			}
		}
		/// <summary>
		/// Opens a file, or a folder via an image the BookmarkManager picks from it, into the
		/// editor. Returns true only when an image was loaded.
		/// </summary>
		public bool SetSelectedImage(NSUrl url)
		{
			// Refuses to replace the current image if saving the pending edits failed or was
			// cancelled.
			ShouldSaveResult ssmiResult = ShouldSaveModifiedImage ();
			if (ssmiResult == ShouldSaveResult.FailedToSave || ssmiResult == ShouldSaveResult.CanceledSave) {
				return false;
			}
			NSUrl imageURL=null;
			NSUrl folderURL=null;
			bool isEditorConfigured = true;
			bool isMacStore = PERConstants.sharedObject().macAppStore;
			bool isDirectory = false;

			// FileExists fills isDirectory through ref. A path that does not exist leaves both
			// URLs null, and the method returns false further down with no alert.
			bool fileExists = NSFileManager.DefaultManager.FileExists(url.Path,ref isDirectory);
			if (fileExists && !isDirectory) {
				folderURL=url.RemoveLastPathComponent();
				imageURL=url;
				// For Mac App Store builds, the BookmarkManager decides whether the file browser
				// panel opens for this file. Other builds always show it.
				if (isMacStore) {
					isEditorConfigured = BookmarkManager.sharedInstance().shouldOpenBottomPanelWithFilePath(imageURL.Path);	
				}
			} else if(fileExists && isDirectory) {
				folderURL=url;
				// For a folder, the BookmarkManager chooses the image to open. It may return null,
				// and the next checks handle that case.
				imageURL=BookmarkManager.sharedInstance().imageURLWithFolderURL(folderURL);
				isEditorConfigured = true;
			}
			// In Mac App Store builds, the folder is bookmarked when the browser panel will show
			// it; otherwise only the image file is bookmarked.
			if (isMacStore) {
				if (fileExists && isEditorConfigured) {
					BookmarkManager.sharedInstance().saveBookmarkWithURL(folderURL);
				}
				else if(fileExists) {
					BookmarkManager.sharedInstance().saveBookmarkWithURL(imageURL);

				}	
			}

			// A folder with no image shows a warning and returns false without changing screens.
			if (isDirectory && imageURL == null) {
				NSAlert noImageAlert=new NSAlert {
					AlertStyle = NSAlertStyle.Warning,
					MessageText = "Warning".ForKey(),
					InformativeText = "Empty_Image_Folder_Warning".ForKey(),
				};
				noImageAlert.AddButton("Ok".ForKey());
				noImageAlert.RunModal();
				return false;
			}
			if (imageURL == null) {
				return false;
			}


			//check if the image exists at that specific url, it's possibily its name or location had been changed, or it had been removed from that directory
			if (NSFileManager.DefaultManager.FileExists(imageURL.Path))
			{
				// Switches to the editing content before loading, so the editor and drawing view
				// are visible.
				loadMainWindowContent ();
				if (isEditorConfigured) {
					this._editorViewController.IsBottomPanelVisible = true;
				} else {
					this._editorViewController.IsBottomPanelVisible = false;
				}
				// The validated URL is used to load, record and browse the image. The recent
				// thumbnail and selectedImageURL use the URL as chosen.
				NSUrl validatedImageURL=ValidateOpenImageURL(imageURL);
				PreviewHelper.sharedInstance().addRecentThumbWithPath(imageURL.Path);

				PERImageDrawingView.sharedObject().SetImage(validatedImageURL);
				PERRecentFileBrowserController.sharedObject().UpdateRecentFilesPaths(validatedImageURL.Path);
				// Rebuilds the Open Recent submenu right after the shared list is updated, so the
				// new path appears at once.
				updateOpenRecentFileSubMenu(PERRecentFileBrowserController.sharedObject().RecentFilePathsArray);
				if (isEditorConfigured) {
					// Selects the file in the browser by its folder and full path, but only when
					// the bottom panel is shown.
					this._editorViewController.fileBrowserControler.setSelectedFile(
						Path.GetDirectoryName(validatedImageURL.Path), validatedImageURL.Path);
				}

				this._editorViewController.OpenImage(validatedImageURL);
				// Clears the right panel's selection for the new image.
				this.RightPanelViewController.ResetSelection();
				selectedImageURL = imageURL;
				return true;
			}
			else
			{ //the image has been deleted or renamed

				NSAlert imageNotExistAlert=new NSAlert();
				imageNotExistAlert.AddButton("Ok".ForKey());
				imageNotExistAlert.MessageText="Failed to open file. This file has been either deleted or renamed.".ForKey();
				imageNotExistAlert.AlertStyle=NSAlertStyle.Informational;
				imageNotExistAlert.RunModal();
				return false;
			}
		}
		/// <summary>
		/// Each branch strips the URL's extension and appends the listed one. An extension that
		/// matches no branch returns the URL unchanged.
		/// </summary>
		NSUrl ValidateOpenImageURL(NSUrl url)
		{
			// The checks ignore case. ".tif" is tested before ".tiff", but a value ending in
			// ".tiff" never ends in ".tif", so the two stay separate.
			if (url.PathExtension.EndsWith (".png", StringComparison.CurrentCultureIgnoreCase)) {
				url = url.RemovePathExtension().AppendPathExtension(".png");
			} else if (url.PathExtension.EndsWith (".gif", StringComparison.CurrentCultureIgnoreCase)) {
				url = url.RemovePathExtension().AppendPathExtension(".gif");
			} else if (url.PathExtension.EndsWith (".jpeg", StringComparison.CurrentCultureIgnoreCase)) {
				url = url.RemovePathExtension().AppendPathExtension(".jpeg");
			} else if (url.PathExtension.EndsWith (".tif", StringComparison.CurrentCultureIgnoreCase)) {
				url = url.RemovePathExtension().AppendPathExtension(".tif");
			} else if (url.PathExtension.EndsWith (".tiff", StringComparison.CurrentCultureIgnoreCase)) {
				url = url.RemovePathExtension().AppendPathExtension(".tiff");
			} else if (url.PathExtension.EndsWith (".ico", StringComparison.CurrentCultureIgnoreCase)) {
				url = url.RemovePathExtension().AppendPathExtension(".ico");
			} else if (url.PathExtension.EndsWith (".bmp", StringComparison.CurrentCultureIgnoreCase)) {
				url = url.RemovePathExtension().AppendPathExtension(".bmp");
			} else if (url.PathExtension.EndsWith (".jpg", StringComparison.CurrentCultureIgnoreCase)) {
				url = url.RemovePathExtension().AppendPathExtension(".jpg");
			}
			return url;
		}
		/// <summary>
		/// Asks for a destination, encodes the drawing view's current image in the format of the
		/// chosen extension, and writes it. Returns true only after a successful write.
		/// </summary>
		public bool SaveFile()
			{
			// Closes the shared about window first, so it does not stay above the save panel.
			PERAboutWindow.closeSharedInstance();

			// With no image loaded, nothing is shown and the method returns false.
			CGImage image=PERImageDrawingView.sharedObject().Image;
			NSUrl url=PERImageDrawingView.sharedObject().FilePath;

			//if there is an image, ask the user the name and location of the file
			if(image!=null) { 
					if (PERConstants.sharedObject().brand == PERConstants.Brand.PHOTOERASER) {
						// For this brand, a user who has not activated is asked to activate before
						// the save panel appears. Saving continues either way.
						if (!ActivationHelper.sharedObject ().isActivated) {
							//This is perfect time to show a popup requesting Activtion information entry form from user who chooses to save the file.
							ActivationHelper.sharedObject ().requestActivation ();
						} 
					}

					NSSavePanel savePanel = NSSavePanel.SavePanel; 

					savePanel.FloatingPanel=true;

					savePanel.CanSelectHiddenExtension = true; 
					savePanel.CanCreateDirectories = true; 
					// These match the types the open panel accepts, and convertImageToType has an
					// encoder for each.
					savePanel.AllowedFileTypes=new string[]{"png","jpeg","jpg","gif","tif","tiff","ico","bmp"};
					savePanel.Title="Save As".ForKey();
					savePanel.DirectoryUrl=url.RemoveLastPathComponent();
					// The suggested name keeps the base name and extension and inserts a
					// brand-dependent suffix. For example, "beach.png" becomes the base "beach", a
					// suffix, then ".png".
					if(PERConstants.sharedObject().brand==PERConstants.Brand.FOTOPHIRE)
						savePanel.NameFieldStringValue=url.RemovePathExtension().LastPathComponent+"_fixed.".ForKey()+url.PathExtension;
					else
						savePanel.NameFieldStringValue=url.RemovePathExtension().LastPathComponent+"_Fotophire"+"."+url.PathExtension;
					var result=savePanel.RunModal();
					// Any response other than OK falls through and the method returns false.
					if (result == (int)NSModalResponse.OK) {
						//if successfull, save the image using native Image IO APIs
						//also save the file extension type itself as the file could be saved in various format types (example JPEG, TIFF, GIF, etc)
						String urlToSave = savePanel.Url.Path;
						NSError error=null;
						if (PERConstants.sharedObject().brand == PERConstants.Brand.PHOTOERASER) {
							// For this brand, a user who has not activated saves a watermarked
							// copy. The image in the drawing view is left unchanged.
							if (!ActivationHelper.sharedObject ().isActivated) {
								//if user hasn't activated, then make a copy watermarked of the original image to be saved
								image = ActivationHelper.sharedObject().watermarkImageWithImage(image);
							}
						}
						// The format comes from the chosen path's extension. An extension with no
						// encoder gives null, and the method returns false without writing.
						NSData dataToSave = convertImageToType(image, urlToSave);
						if (dataToSave != null) {
							
							// The second argument asks for an atomic write to savePanel.Url. On
							// failure, error is set and false is returned.
							if( dataToSave.Save(savePanel.Url,true, out error)) {
								//if user hasn't activated, then dont open the image
								if (PERConstants.sharedObject().brand == PERConstants.Brand.PHOTOERASER) {
									// After a save, the saved file is reloaded into the drawing
									// view. For this brand, that happens only when the user has
									// activated.
									if (ActivationHelper.sharedObject ().isActivated) {
										PERImageDrawingView.sharedObject().SetImage(savePanel.Url);
									}
								} else {
									PERImageDrawingView.sharedObject().SetImage(savePanel.Url);
								}
								// Tells the file browser to refresh so the new file is listed.
								NSNotificationCenter.DefaultCenter.PostNotificationName (FileBrowserViewController.Refresh,null);
								return true;
							}
						} 



					}
				}
				return false;

		}

		/// <summary>
		/// Encodes one image into memory with ImageIO. The format comes from the path's ending,
		/// compared without regard to case.
		/// </summary>
		private NSData convertImageToType(CGImage image,string url) {

			NSMutableData data = new NSMutableData();

			CGImageDestination dest=null;
			if (url.EndsWith(".png", StringComparison.CurrentCultureIgnoreCase)) {
			    // The count of 1 is the number of images this destination accepts; one is added
			    // below.
			    dest = CGImageDestination.Create(data, UTType.PNG, 1, null);
			} else if (url.EndsWith (".gif", StringComparison.CurrentCultureIgnoreCase)) {
				dest = CGImageDestination.Create(data, UTType.GIF, 1, null);
			} else if (url.EndsWith (".jpeg", StringComparison.CurrentCultureIgnoreCase) || url.EndsWith (".jpg", StringComparison.CurrentCultureIgnoreCase)) {
				dest = CGImageDestination.Create(data, UTType.JPEG, 1, null);
			} else if (url.EndsWith (".tif", StringComparison.CurrentCultureIgnoreCase)) {
				// ".tif" and ".tiff" both produce TIFF data.
				dest = CGImageDestination.Create(data, UTType.TIFF, 1, null);
			} else if (url.EndsWith (".tiff", StringComparison.CurrentCultureIgnoreCase)) {
				dest = CGImageDestination.Create(data, UTType.TIFF, 1, null);
			} else if (url.EndsWith (".ico", StringComparison.CurrentCultureIgnoreCase)) {
				dest = CGImageDestination.Create(data,UTType.ICO, 1, null);
			} else if (url.EndsWith (".bmp", StringComparison.CurrentCultureIgnoreCase)) {
				dest = CGImageDestination.Create(data, UTType.BMP, 1, null);
			}
			if (dest != null) {
				// The image is written into the data buffer only when Close finalises the
				// destination.
				dest.AddImage(image, (CGImageDestinationOptions)null);
				dest.Close();
			}
			else {
				// No encoder matched the extension, so null tells SaveFile to stop.
				return null;
			}
			return data;
		}

		//this pops up an alert asking the user if he/she wants to save the image
		public ShouldSaveResult ShouldSaveModifiedImage() {
			//if the image is modified, ask the user if he/she does want to save the image
			if (PERImageDrawingView.sharedObject().IsModified) {
				// Shown only when the drawing view reports unsaved changes. Otherwise AlreadySaved
				// is returned without any prompt.
				NSAlert noSaveAlert=new NSAlert {
					AlertStyle = NSAlertStyle.Warning,
					MessageText = "Save Warning".ForKey(),
					InformativeText = "The current work hasn't been saved.Do you want to save it?".ForKey()
				};
				// Buttons are added in this order, so RunModal returns 1000 for Save, 1001 for No
				// Thanks and 1002 for Cancel.
				noSaveAlert.AddButton("Save".ForKey());
				noSaveAlert.AddButton("No Thanks".ForKey());

				noSaveAlert.AddButton("Cancel".ForKey());

				var returnAlert=noSaveAlert.RunModal();
				// For example, choosing No Thanks returns 1001, which clears the modified flag so
				// that a later check, such as the one in SetSelectedImage, does not ask again.
				switch ((long)returnAlert)
				{    //the save button
					case 1000:{
							// Saving can still be cancelled inside the save panel. That returns
							// false, which maps to FailedToSave, and callers stop.
							if (this.SaveFile())
								return ShouldSaveResult.SuccefullySaved;
							else
							{
								return ShouldSaveResult.FailedToSave;

							}
						}
					//no thanks button
					case 1001:
						{
							// Clearing the flag discards the pending changes as far as later
							// checks are concerned.
							PERImageDrawingView.sharedObject().setIsModified(false);
							return ShouldSaveResult.NoNeedToSave;
						}

					// Any other response, including Cancel, ends here.
					default:
						{
							// Posts the same hide-menu-buttons message as loadMainWindowContent,
							// since the user stays on the current image.
							NSNotificationCenter.DefaultCenter.PostNotificationName(new NSString("ShowMenuButtons"), NSObject.FromObject(false));
							return ShouldSaveResult.CanceledSave;
						}
				}
			} else {
				return ShouldSaveResult.AlreadySaved;
			}
		}

		private void resetCursor(CGPoint location) {
		}
		#endregion





		#region Content Helper Methods
		/// <summary>
		/// One item per recent path, newest first, each opening its file.
		/// </summary>
		public void updateOpenRecentFileSubMenu(NSMutableArray recentFilePathsArray) {
			// The submenu is rebuilt from scratch on each call, so it always matches the list
			// passed in.
			openRecentFilesSubMenu.RemoveAllItems();
			foreach (NSString path in recentFilePathsArray) {
				var item = new NSMenuItem(path);
				// The foreach variable is scoped to each iteration, so every item's handler opens
				// its own path, even though all of them run later.
				item.Activated += (sender, e) => SetSelectedImage(NSUrl.FromFilename(path));
				openRecentFilesSubMenu.AddItem(item);
			}
		}
		#endregion

		#region Progress Bar Helper method
		/// <summary>
		/// Adds the shared indicator to the window and starts it. The block flag decides whether it
		/// covers the whole window.
		/// </summary>
		public void showActivity_blockInterface(bool block) {
			NSView view=ContentView;
			ActivityIndicator indicator=GetActivityIndicator();
			// centerActivity reads this flag right after to choose between a full-window overlay
			// and a small centered box.
			indicator.interactionEnabled=block;
			view.AddSubview(indicator);
			indicator.startAnimation();
			centerActivity();
		}   

		/// <summary>
		/// Sizes the indicator for the current content view. Calling it again after the window
		/// resizes lays the indicator out again.
		/// </summary>
		public void centerActivity() {
			NSView view=ContentView;
			ActivityIndicator activity=GetActivityIndicator();
			if (activity.interactionEnabled == true) {
				activity.Frame=new CGRect(0f, 0f, view.Frame.Size.Width, view.Frame.Size.Height);
			}
			else {
				// A 100×100 box centered in the view. For an 800×600 content view, the frame is
				// (350, 250, 100, 100).
				activity.Frame=
					new CGRect(view.Frame.Size.Width / 2 - 50f , view.Frame.Size.Height / 2 - 50f, 100, 100);
			}
		}

		/// <summary>
		/// Removes the indicator from its superview. It stays in _activityIndicator for the next
		/// showActivity_blockInterface call.
		/// </summary>
		public void hideActivity() {
			_activityIndicator.RemoveFromSuperview();
		}

		/// <summary>
		/// Creates the indicator on first use, so later show and center calls all work on the same
		/// instance.
		/// </summary>
		ActivityIndicator GetActivityIndicator()
		{
			if (_activityIndicator == null) {
				_activityIndicator = new ActivityIndicator();
			}
			return _activityIndicator;
		}

		#endregion
	}
}
