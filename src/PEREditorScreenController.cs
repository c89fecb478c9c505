using System;
using AppKit;
using Foundation;

namespace PhotoEraser.Mac
{
	/// <summary>
	/// The editor screen: the canvas, the bar under it and the file browser below, which shows
	/// while IsBottomPanelVisible and follows the bar's file browser toggle.
	/// </summary>
	[Register("PEREditorScreenController")]
	public class PEREditorScreenController : NSViewController
	{
		/// <summary>
		/// Posted with 1 while the brush size slider is dragged and 0 when it is let go.
		/// </summary>
		public static string kImageShouldDrawnNotification = "ImageShouldDrawnNotification";

		public FileBrowserViewController fileBrowserControler = new FileBrowserViewController();

		public PEREditorScreenController(IntPtr handle) : base(handle)
		{
		}

		[Export("initWithCoder:")]
		public PEREditorScreenController(NSCoder coder) : base(coder)
		{
		}

		public PEREditorScreenController() : base("PEREditorScreen", NSBundle.MainBundle)
		{
		}

		public override void AwakeFromNib()
		{
			base.AwakeFromNib();
			Place(PERImageDrawingView.sharedObject(), imageContainer);
			Place(PERBottomBarView.sharedObject(), bottomBarContainer);
			Place(fileBrowserControler.View, bottomPanelContainer);

			NSNotificationCenter.DefaultCenter.AddObserver(new NSString(PERBottomBarView.kHideShowBottomPanelNotification),
				notification => IsBottomPanelVisible = ((NSNumber)notification.Object).Int32Value == 1);
		}

		static void Place(NSView view, NSView container)
		{
			view.Frame = container.Bounds;
			container.AddSubview(view);
			view.TranslatesAutoresizingMaskIntoConstraints = false;
			foreach (var edge in new[] { NSLayoutAttribute.Top, NSLayoutAttribute.Bottom, NSLayoutAttribute.Leading, NSLayoutAttribute.Trailing })
				container.AddConstraint(NSLayoutConstraint.Create(view, edge, NSLayoutRelation.Equal, container, edge, 1, 0));
		}

		public new PEREditorScreen View
		{
			get { return (PEREditorScreen)base.View; }
		}

		public bool IsBottomPanelVisible
		{
			get { return !fileBrowserControler.View.Hidden; }
			set
			{
				fileBrowserControler.View.Hidden = !value;
				PERBottomBarView.sharedObject().BottomPanelHideShowBtnStateUpdated(!value);
			}
		}

		/// <summary>
		/// Shows the opened image with the bar and the tools panel, which the main window hides
		/// while it loads the editor.
		/// </summary>
		public void OpenImage(NSUrl url)
		{
			PERImageDrawingView.sharedObject().NeedsDisplay = true;
			PERBottomBarView.sharedObject().Hidden = false;
			PERBottomBarView.sharedObject().ShowRightPanel();
		}

		[Outlet]
		NSView imageContainer { get; set; }

		[Outlet]
		NSView bottomBarContainer { get; set; }

		[Outlet]
		NSView bottomPanelContainer { get; set; }
	}
}
