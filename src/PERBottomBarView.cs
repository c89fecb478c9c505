using System;
using AppKit;
using CoreGraphics;
using Foundation;

namespace PhotoEraser.Mac
{
	/// <summary>
	/// The bar under the canvas: toggles for the tools panel on the right and the file browser
	/// below, each posting its notification with 1 when the panel is to be shown and 0 when hidden.
	/// </summary>
	[Register("PERBottomBarView")]
	public class PERBottomBarView : NSView
	{
		public static string kHideShowRightPanelNotification = "HideShowRightPanelNotification";
		public static string kHideShowBottomPanelNotification = "HideShowBottomPanelNotification";

		static PERBottomBarView _sharedObject;

		public static PERBottomBarView sharedObject()
		{
			if (_sharedObject == null)
				_sharedObject = new PERBottomBarView();
			return _sharedObject;
		}

		readonly NSButton _rightPanelButton;
		readonly NSButton _bottomPanelButton;

		PERBottomBarView() : base(new CGRect(0, 0, 600, 30))
		{
			var images = ImageResource.SharedInstance();
			_bottomPanelButton = AddToggle(0, images.BOTTOM_PANEL_HIDE, images.BOTTOM_PANEL_SHOW, kHideShowBottomPanelNotification);
			_rightPanelButton = AddToggle(40, images.RIGHT_PANEL_HIDE, images.RIGHT_PANEL_SHOW, kHideShowRightPanelNotification);
		}

		NSButton AddToggle(nfloat x, NSImage image, NSImage alternateImage, string notification)
		{
			var button = new NSButton(new CGRect(x, 0, 30, 30));
			button.Image = image;
			((NSButtonCell)button.Cell).AlternateImage = alternateImage;
			button.Cell.Bordered = false;
			button.SetButtonType(NSButtonType.Toggle);
			button.State = NSCellStateValue.On;
			button.Activated += (sender, e) => Post(notification, button.State == NSCellStateValue.On);
			AddSubview(button);
			return button;
		}

		static void Post(string notification, bool shown)
		{
			NSNotificationCenter.DefaultCenter.PostNotificationName(notification, new NSNumber(shown ? 1 : 0));
		}

		/// <summary>
		/// Turns the tools panel toggle on and tells the panel to show.
		/// </summary>
		public void ShowRightPanel()
		{
			_rightPanelButton.State = NSCellStateValue.On;
			Post(kHideShowRightPanelNotification, true);
		}

		/// <summary>
		/// Keeps the file browser toggle in step when the panel was shown or hidden elsewhere.
		/// </summary>
		public void BottomPanelHideShowBtnStateUpdated(bool isHidden)
		{
			_bottomPanelButton.State = isHidden ? NSCellStateValue.Off : NSCellStateValue.On;
		}
	}
}
