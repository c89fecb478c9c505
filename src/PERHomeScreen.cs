/*
 * Draws and runs the home screen, made of a 469×472 background image pinned to the top-right, a
 * tab row and a bottom pane. The tab row has Open, Recent Files, Tutorials and Help, and the
 * bottom pane switches between the recent-files browser and a help panel of link buttons.
 * PERHomeScreenController reads base.View, which loads the nib and fires AwakeFromNib. It then
 * calls loadRecentFilesSubview and loadHelpSubview, and calls updateUI on every read of its View.
 * Hover feedback comes from tracking areas owned by this view. MouseEntered and MouseExited find
 * the hovered button by comparing the event's area with the stored fields, and MouseExited also
 * reads _currentVissibleView.
 */
using System;
using System.Drawing;
using Foundation;
using AppKit;
using CoreGraphics;

namespace PhotoEraser.Mac
{
    public partial class PERHomeScreen : NSView
    {
        /// <summary>
        /// The home page, about, tech support and community support areas are created in
        /// loadHelpSubview, and the open, recent file and help areas in AwakeFromNib; the mouse
        /// handlers match events against these fields by reference.
        /// </summary>
        NSTrackingArea homePageBtnTrackingArea;
        NSTrackingArea aboutBtnTrackingArea;
        NSTrackingArea openBtnTrackingArea;
        NSTrackingArea recentFileBtnTrackingArea;
        NSTrackingArea helpBtnTrackingArea;
        NSTrackingArea techSupportBtnTrackingArea;
        NSTrackingArea commSupportBtnTrackingArea;

        /// <summary>
        /// Identifies which bottom pane is showing.
        /// </summary>
        private enum HOME_SCREEN_VISIBLE_VIEW_OPTIONS
        {
            RECENT_FILE_VIEW,
            HELP_VIEW
        }

        /// <summary>
        /// Each array holds the constraints that pin one pane inside bottomContentView; they are
        /// built and added once by the matching load method.
        /// </summary>
        NSLayoutConstraint[] _helpSubviewConstraint;
        NSLayoutConstraint[] _recentFilesSubviewConstraint;
        /// <summary>
        /// Comes from the shared recent-file browser controller and stays null until
        /// loadRecentFilesSubview runs. RecentTabBtnClicked and HelpTabBtnClicked both dereference
        /// it, so updateUI must not run before that method.
        /// </summary>
        NSView _recentFilesCollectionView;
        /// <summary>
        /// Until a tab handler sets it, this holds RECENT_FILE_VIEW, the enum's default.
        /// MouseExited reads it so that the button matching the showing pane keeps its On state.
        /// </summary>
        HOME_SCREEN_VISIBLE_VIEW_OPTIONS _currentVissibleView;
        /// <summary>
        /// Set while an open request waits on its timer. Further Open tab clicks in that time
        /// return at once instead of queuing more calls to openFile.
        /// </summary>
        bool openTabInProgress = false;

        /// <summary>
        /// The help pane's link titles are built with fontSize - 4, which is 25.
        /// </summary>
        private int fontSize = 29;

        #region Constructors

        // Called when created from unmanaged code
        public PERHomeScreen(IntPtr handle) : base(handle)
        {
            Initialize();
        }
        // Called when created directly from a XIB file
        [Export("initWithCoder:")]
        public PERHomeScreen(NSCoder coder) : base(coder)
        {
            Initialize();
        }
        // Shared initialization code
        void Initialize()
        {
        }

        #endregion

        public override void DrawRect(CGRect dirtyRect)
        {
            var currentContext = NSGraphicsContext.CurrentContext;
            var context = currentContext.GraphicsPort;

            // The image rect is anchored to the frame's far corner. For a 1000×700 frame it is
            // (531, 228, 469, 472), so the image's right edge meets the view's right edge and,
            // with AppKit's default bottom-left origin, its top edge meets the top. A frame
            // narrower or shorter than the image gives negative origins, and the image is clipped.
            ImageResource.SharedInstance().HOME_SCREEN_BACKGROUND.Draw(new CGRect(
            Frame.Size.Width - 469, Frame.Size.Height - 472,
            469, 472));
        }
        public override void AwakeFromNib()
        {
            base.AwakeFromNib();

            // Only notifications posted on the default center under exactly the name
            // DidBecomeActive reach didBecomeActive.
            NSNotificationCenter.DefaultCenter.AddObserver(
            new NSString("DidBecomeActive"),
            didBecomeActive);
            // The view has no Layer until it is layer-backed, so this must come before the
            // background color is set on Layer.
            WantsLayer = true;
            Layer.BackgroundColor = PERConstants.sharedObject().HOME_SCREEN_BACKGROUND_COLOR.CGColor;

            // The hover highlights of the Open, Recent Files and Help buttons come through these.
            openBtnTrackingArea = new NSTrackingArea(openBtn.Bounds, NSTrackingAreaOptions.MouseEnteredAndExited | NSTrackingAreaOptions.ActiveAlways, this, null);
            // Each rect is the button's Bounds at awake time and does not follow later resizes.
            // Because this view is the owner, the enter and exit events arrive at this class's
            // MouseEntered and MouseExited rather than at the button.
            openBtn.AddTrackingArea(openBtnTrackingArea);
            recentFileBtnTrackingArea = new NSTrackingArea(recentFileBtn.Bounds, NSTrackingAreaOptions.MouseEnteredAndExited | NSTrackingAreaOptions.ActiveAlways, this, null);
            recentFileBtn.AddTrackingArea(recentFileBtnTrackingArea);
            helpBtnTrackingArea = new NSTrackingArea(helpBtn.Bounds, NSTrackingAreaOptions.MouseEnteredAndExited | NSTrackingAreaOptions.ActiveAlways, this, null);
            helpBtn.AddTrackingArea(helpBtnTrackingArea);
        }

        /// <summary>
        /// Runs each time the controller's View getter is read. Each tab's handler is taken off
        /// before it is added, so a click runs it once however often this runs.
        /// </summary>
        public void updateUI()
        {
            photoEraserTitle.StringValue = "solneVo Photo Eraser".ForKey();
            // 0.8980392 is 229/255, so the title is drawn in an opaque light gray with equal red,
            // green and blue.
            photoEraserTitle.TextColor = NSColor.FromRgba(0.8980392f, 0.8980392f, 0.8980392f, 1.0f);

            // Open is the only tab marked not selectable. It starts an action instead of switching
            // panes, but DeactivateTabButtons still clears its IsSelected along with the others.
            openTabBtn.isSelectable = false;
            openTabBtn.Title = "Open...".ForKey();
            openTabBtn.Clicked -= OpenTabBtnClicked;
            openTabBtn.Clicked += OpenTabBtnClicked;

            recentTabBtn.isSelectable = true;
            recentTabBtn.Title = "Recent Files".ForKey();
            recentTabBtn.Clicked -= RecentTabBtnClicked;
            recentTabBtn.Clicked += RecentTabBtnClicked;

            tutorialsTabBtn.isSelectable = true;
            tutorialsTabBtn.Title = "Tutorials".ForKey();
            tutorialsTabBtn.Clicked -= TutorialsTabBtnClicked;
            tutorialsTabBtn.Clicked += TutorialsTabBtnClicked;

            helpTabBtn.isSelectable = true;
            helpTabBtn.Title = "Help".ForKey();
            helpTabBtn.Clicked -= HelpTabBtnClicked;
            helpTabBtn.Clicked += HelpTabBtnClicked;

            // Calling the handler directly with null arguments resets the bottom pane to recent
            // files on every read of the controller's View. The handler only clears the other
            // tabs, so the next line selects this one.
            RecentTabBtnClicked(null, null);
            recentTabBtn.IsSelected = true;
        }

        public void didBecomeActive(NSNotification notification)
        {
        }

        void OpenTabBtnClicked(object sender, EventArgs e)
        {
            if (openTabInProgress)
            {
                return;
            }

            openTabInProgress = true;
            // The one-shot timer runs openFile 0.1 s later from the run loop, not inside the click
            // handler. The cast needs the view to be inside a MainWindow. The flag is cleared only
            // after openFile returns.
            NSTimer.CreateScheduledTimer(TimeSpan.FromSeconds(0.1), a =>
            {
                ((MainWindow)Window).openFile(true);
                openTabInProgress = false;
            });
        }
        void RecentTabBtnClicked(object sender, EventArgs e)
        {
            // Clears the other tabs' selection first, then hides the help pane and shows recent
            // files. Recording the pane matters because MouseExited uses it to keep recentFileBtn
            // highlighted.
            DeactivateTabButtons(recentTabBtn);
            helpView.Hidden = true;
            _recentFilesCollectionView.Hidden = false;
            _currentVissibleView = HOME_SCREEN_VISIBLE_VIEW_OPTIONS.RECENT_FILE_VIEW;
        }

        void TutorialsTabBtnClicked(object sender, EventArgs e)
        {
            // Only the tab selection changes here. The pane that was showing stays visible, and
            // _currentVissibleView keeps its old value.
            DeactivateTabButtons(tutorialsTabBtn);
        }

        void HelpTabBtnClicked(object sender, EventArgs e)
        {
            DeactivateTabButtons(helpTabBtn);

            // The two panes fill the same bottomContentView, so one must be hidden before the
            // other is shown. Otherwise the help view would be drawn over the recent-files view.
            _recentFilesCollectionView.Hidden = true;

            helpView.Hidden = false;
            _currentVissibleView = HOME_SCREEN_VISIBLE_VIEW_OPTIONS.HELP_VIEW;
        }

        /// <summary>
        /// The comparison is by reference, so passing a button that is not one of the four tabs,
        /// including null, clears all of them.
        /// </summary>
        void DeactivateTabButtons(HomeMenuButton withoutTabButton)
        {
            if (withoutTabButton != openTabBtn)
            {
                openTabBtn.IsSelected = false;
            }
            if (withoutTabButton != recentTabBtn)
            {
                recentTabBtn.IsSelected = false;
            }
            if (withoutTabButton != tutorialsTabBtn)
            {
                tutorialsTabBtn.IsSelected = false;
            }
            if (withoutTabButton != helpTabBtn)
            {
                helpTabBtn.IsSelected = false;
            }
        }

        /// <summary>
        /// The link buttons hand their address from the shared constants to NSWorkspace, which
        /// opens it in the system's default handler for that URL.
        /// </summary>
        void HomePageBtn_Activated(object sender, EventArgs e)
        {
            NSWorkspace.SharedWorkspace.OpenUrl(PERConstants.sharedObject().TELRANIX_URL);
        }

        void TechSupportBtn_Activated(object sender, EventArgs e)
        {
            NSWorkspace.SharedWorkspace.OpenUrl(PERConstants.sharedObject().TELRANIX_SUPPORT_URL);
        }

        void CommSupportBtn_Activated(object sender, EventArgs e)
        {
            NSWorkspace.SharedWorkspace.OpenUrl(PERConstants.sharedObject().TELRANIX_COMMUNITYSUPPORT_URL);
        }

        void CheckForUpdatesBtn_Activated(object sender, EventArgs e)
        {
        }

        void ActivateFullBtn_Activated(object sender, EventArgs e)
        {
        }

        void CommentsSuggestionsBtn_Activated(object sender, EventArgs e)
        {

        }

        void OptionsBtn_Activated(object sender, EventArgs e)
        {
            // The cell is forced On. In this file nothing else touches optionsBtn.
            optionsBtn.Cell.State = NSCellStateValue.On;
        }

        void AboutBtn_Activated(object sender, EventArgs e)
        {
            var aboutWindowController = new PERAboutWindowController();
            aboutWindowController.Window.centerWindow();
            // RunModalForWindow runs a modal event loop for the about window. This handler does
            // not return until that modal session is stopped.
            NSApplication.SharedApplication.RunModalForWindow(aboutWindowController.Window);
        }

        /// <summary>
        /// There are two hover styles. The four help-pane link buttons keep their cell Off and
        /// switch to the pressed title color and the selected image. The Open, Recent Files and
        /// Help buttons show hover only by turning their cell On.
        /// </summary>
        public override void MouseEntered(NSEvent theEvent)
        {
            PERConstants constants = PERConstants.sharedObject();

            if (theEvent.TrackingArea == homePageBtnTrackingArea)
            {
                homePageBtn.Cell.State = NSCellStateValue.Off;
                homePageBtn.AttributedTitle = constants.colorButtonTitle(homePageBtn.AttributedTitle, constants.helpButtonPressedColor);
                homePageBtn.Image = ImageResource.SharedInstance().HOMEPAGE_SELECTED;
            }
            else if (theEvent.TrackingArea == aboutBtnTrackingArea)
            {
                aboutBtn.Cell.State = NSCellStateValue.Off;
                aboutBtn.AttributedTitle = constants.colorButtonTitle(aboutBtn.AttributedTitle, constants.helpButtonPressedColor);
                aboutBtn.Image = ImageResource.SharedInstance().ABOUT_SELECTED;
            }
            else if (theEvent.TrackingArea == openBtnTrackingArea)
            {
                openBtn.Cell.State = NSCellStateValue.On;
            }
            else if (theEvent.TrackingArea == recentFileBtnTrackingArea)
            {
                recentFileBtn.Cell.State = NSCellStateValue.On;
            }
            else if (theEvent.TrackingArea == helpBtnTrackingArea)
            {
                helpBtn.Cell.State = NSCellStateValue.On;
            }
            else if (theEvent.TrackingArea == techSupportBtnTrackingArea)
            {
                techSupportBtn.Cell.State = NSCellStateValue.Off;
                techSupportBtn.AttributedTitle = constants.colorButtonTitle(techSupportBtn.AttributedTitle, constants.helpButtonPressedColor);
                techSupportBtn.Image = ImageResource.SharedInstance().TECHNICAL_SUPPORT_SELECTED;
            }
            else if (theEvent.TrackingArea == commSupportBtnTrackingArea)
            {
                commSupportBtn.Cell.State = NSCellStateValue.Off;
                commSupportBtn.AttributedTitle = constants.colorButtonTitle(commSupportBtn.AttributedTitle, constants.helpButtonPressedColor);
                commSupportBtn.Image = ImageResource.SharedInstance().COMMUNITY_SUPPORT_SELECTED;
            }
        }

        /// <summary>
        /// This undoes MouseEntered. Link buttons get their white title and image back, and Open is
        /// always turned Off. Recent Files and Help are turned Off only when their pane is not the
        /// one showing. For example, while HELP_VIEW is current, leaving helpBtn keeps it On.
        /// </summary>
        public override void MouseExited(NSEvent theEvent)
        {
            PERConstants constants = PERConstants.sharedObject();

            if (theEvent.TrackingArea == homePageBtnTrackingArea)
            {
                homePageBtn.AttributedTitle = constants.colorButtonTitle(homePageBtn.AttributedTitle, NSColor.White);
                homePageBtn.Image = ImageResource.SharedInstance().HOMEPAGE_WHITE;
            }
            else if (theEvent.TrackingArea == aboutBtnTrackingArea)
            {
                aboutBtn.AttributedTitle = constants.colorButtonTitle(aboutBtn.AttributedTitle, NSColor.White);
                aboutBtn.Image = ImageResource.SharedInstance().ABOUT_WHITE;
            }
            else if (theEvent.TrackingArea == openBtnTrackingArea)
            {
                openBtn.Cell.State = NSCellStateValue.Off;
            }
            else if (theEvent.TrackingArea == techSupportBtnTrackingArea)
            {
                techSupportBtn.AttributedTitle = constants.colorButtonTitle(techSupportBtn.AttributedTitle, NSColor.White);
                techSupportBtn.Image = ImageResource.SharedInstance().TECHNICAL_SUPPORT_WHITE;
            }
            else if (theEvent.TrackingArea == commSupportBtnTrackingArea)
            {
                commSupportBtn.AttributedTitle = constants.colorButtonTitle(commSupportBtn.AttributedTitle, NSColor.White);
                commSupportBtn.Image = ImageResource.SharedInstance().COMMUNITY_SUPPORT_WHITE;
            }
            else if (_currentVissibleView != HOME_SCREEN_VISIBLE_VIEW_OPTIONS.RECENT_FILE_VIEW && theEvent.TrackingArea == recentFileBtnTrackingArea)
            {
                recentFileBtn.Cell.State = NSCellStateValue.Off;
            }
            else if (_currentVissibleView != HOME_SCREEN_VISIBLE_VIEW_OPTIONS.HELP_VIEW && theEvent.TrackingArea == helpBtnTrackingArea)
            {
                helpBtn.Cell.State = NSCellStateValue.Off;
            }
        }

        #region Help View

        /// <summary>
        /// Expected to run once per view, as the controller's Initialize does. A repeat call would
        /// add more constraints, a second tracking area and a second Activated handler per button,
        /// so one click would open a link twice.
        /// </summary>
        public void loadHelpSubview()
        {
            bottomContentView.AddSubview(helpView);
            // Without this, the autoresizing mask would become constraints that conflict with the
            // four edge constraints below.
            helpView.TranslatesAutoresizingMaskIntoConstraints = false;

            // Pinning all four edges to bottomContentView with multiplier 1 and constant 0 makes
            // the help view fill it exactly.
            _helpSubviewConstraint = new NSLayoutConstraint[]
            {
                            NSLayoutConstraint.Create(helpView, NSLayoutAttribute.Leading, NSLayoutRelation.Equal, bottomContentView, NSLayoutAttribute.Leading, 1, 0),
                            NSLayoutConstraint.Create(helpView, NSLayoutAttribute.Trailing, NSLayoutRelation.Equal, bottomContentView, NSLayoutAttribute.Trailing, 1, 0),
                            NSLayoutConstraint.Create(helpView, NSLayoutAttribute.Bottom, NSLayoutRelation.Equal, bottomContentView, NSLayoutAttribute.Bottom, 1, 0),
                            NSLayoutConstraint.Create(helpView, NSLayoutAttribute.Top, NSLayoutRelation.Equal, bottomContentView, NSLayoutAttribute.Top, 1, 0),
            };

            bottomContentView.AddConstraints(_helpSubviewConstraint);

            // Assigning a new cell discards the nib's cell, title and image. SetButtonType comes
            // after this so that the toggle type lands on the new cell instead of the replaced
            // one.
            homePageBtn.Cell = new NSButtonCell
            {
                Image = ImageResource.SharedInstance().HOMEPAGE_WHITE,
                ImagePosition = NSCellImagePosition.ImageLeft,
                ImageScale = NSImageScale.ProportionallyDown,
                Bordered = false,
                AttributedTitle = PERConstants.sharedObject().getAttrStringButtonTitleWhite(
                    "Homepage".ForKey(), fontSize - 4, NSColor.White,
                    NSTextAlignment.Left)
            };
            // Created after the cell swap from the button's current Bounds. MouseEntered and
            // MouseExited recognise this button only through this field.
            homePageBtnTrackingArea = new NSTrackingArea(
                homePageBtn.Bounds,
                NSTrackingAreaOptions.MouseEnteredAndExited | NSTrackingAreaOptions.ActiveAlways,
                this,
                null
            );
            homePageBtn.AddTrackingArea(homePageBtnTrackingArea);
            homePageBtn.SetButtonType(NSButtonType.Toggle);
            homePageBtn.Activated += HomePageBtn_Activated;

            // Built the same way as the home page button: a borderless cell with the image on the
            // left, a white title, a tracking area, the toggle type and an Activated handler.
            techSupportBtn.Cell = new NSButtonCell
            {
                Image = ImageResource.SharedInstance().TECHNICAL_SUPPORT_WHITE,
                ImagePosition = NSCellImagePosition.ImageLeft,
                ImageScale = NSImageScale.ProportionallyDown,
                Bordered = false,
                AttributedTitle = PERConstants.sharedObject().getAttrStringButtonTitleWhite(
                    "Command_TechnicalSupportText".ForKey(), fontSize - 4, NSColor.White,
                    NSTextAlignment.Left)
            };
            techSupportBtnTrackingArea = new NSTrackingArea(
                techSupportBtn.Bounds,
                NSTrackingAreaOptions.MouseEnteredAndExited | NSTrackingAreaOptions.ActiveAlways,
                this,
                null
            );
            techSupportBtn.AddTrackingArea(techSupportBtnTrackingArea);
            techSupportBtn.SetButtonType(NSButtonType.Toggle);
            techSupportBtn.Activated += TechSupportBtn_Activated;

            commSupportBtn.Cell = new NSButtonCell
            {
                Image = ImageResource.SharedInstance().COMMUNITY_SUPPORT_WHITE,
                ImagePosition = NSCellImagePosition.ImageLeft,
                ImageScale = NSImageScale.ProportionallyDown,
                Bordered = false,
                AttributedTitle = PERConstants.sharedObject().getAttrStringButtonTitleWhite(
                    "Command_CommunitySupportText".ForKey(), fontSize - 4, NSColor.White,
                    NSTextAlignment.Left)
            };
            commSupportBtnTrackingArea = new NSTrackingArea(
                commSupportBtn.Bounds,
                NSTrackingAreaOptions.MouseEnteredAndExited | NSTrackingAreaOptions.ActiveAlways,
                this,
                null
            );
            commSupportBtn.AddTrackingArea(commSupportBtnTrackingArea);
            commSupportBtn.SetButtonType(NSButtonType.Toggle);
            commSupportBtn.Activated += CommSupportBtn_Activated;

            aboutBtn.Cell = new NSButtonCell
            {
                Image = ImageResource.SharedInstance().ABOUT_WHITE,
                ImagePosition = NSCellImagePosition.ImageLeft,
                ImageScale = NSImageScale.ProportionallyDown,
                Bordered = false,
                AttributedTitle = PERConstants.sharedObject().getAttrStringButtonTitleWhite(
                    "About".ForKey(), fontSize - 4, NSColor.White,
                    NSTextAlignment.Left)
            };
            aboutBtnTrackingArea = new NSTrackingArea(
                aboutBtn.Bounds,
                NSTrackingAreaOptions.MouseEnteredAndExited | NSTrackingAreaOptions.ActiveAlways,
                this,
                null
            );
            aboutBtn.AddTrackingArea(aboutBtnTrackingArea);
            aboutBtn.SetButtonType(NSButtonType.Toggle);
            aboutBtn.Activated += AboutBtn_Activated;
        }
        #endregion



        #region Recent Files View

        public void loadRecentFilesSubview()
        {
            // The recent-files pane is the view of the shared browser controller, moved into
            // bottomContentView here.
            _recentFilesCollectionView = PERRecentFileBrowserController.sharedObject().View;
            bottomContentView.AddSubview(_recentFilesCollectionView);
            _recentFilesCollectionView.TranslatesAutoresizingMaskIntoConstraints = false;

            // Unlike the help view, this one is pinned only to leading, trailing and top, with a
            // fixed height of 340. The height constraint has no second item, so the multiplier is
            // 0 and the constant alone sets the value. In a 500-point-tall bottomContentView it
            // covers the top 340 points and leaves 160 empty below it.
            _recentFilesSubviewConstraint = new NSLayoutConstraint[]
            {
                            NSLayoutConstraint.Create(_recentFilesCollectionView, NSLayoutAttribute.Leading, NSLayoutRelation.Equal, bottomContentView, NSLayoutAttribute.Leading, 1, 0),
                            NSLayoutConstraint.Create(_recentFilesCollectionView, NSLayoutAttribute.Trailing, NSLayoutRelation.Equal, bottomContentView, NSLayoutAttribute.Trailing, 1, 0),
                            NSLayoutConstraint.Create(_recentFilesCollectionView, NSLayoutAttribute.Top, NSLayoutRelation.Equal, bottomContentView, NSLayoutAttribute.Top, 1, 0),
                            NSLayoutConstraint.Create(_recentFilesCollectionView, NSLayoutAttribute.Height, NSLayoutRelation.Equal, null, NSLayoutAttribute.NoAttribute, 0, 340)
            };

            bottomContentView.AddConstraints(_recentFilesSubviewConstraint);
        }
        #endregion

    }
}
