using System;
using AppKit;
using CoreGraphics;
using Foundation;

namespace PhotoEraser.Mac
{
	/// <summary>
	/// Shared brand, store flag, links, sizes and colours, and the attributed titles the panels
	/// use. brand and macAppStore are public fields so that a test may set them; nothing in the app
	/// does.
	/// </summary>
	public class PERConstants
	{
		public enum Brand { PHOTOERASER, FOTOPHIRE, WS }

		static PERConstants _sharedObject;

		public static PERConstants sharedObject()
		{
			if (_sharedObject == null)
				_sharedObject = new PERConstants();
			return _sharedObject;
		}

		public Brand brand = Brand.FOTOPHIRE;
		public bool macAppStore = false;

		public NSUrl TELRANIX_URL = NSUrl.FromString("Command_HomepageURL".ForKey());
		public NSUrl TELRANIX_SUPPORT_URL = NSUrl.FromString("https://www.example.com/support");
		public NSUrl TELRANIX_COMMUNITYSUPPORT_URL = NSUrl.FromString("https://www.example.com/community");

		public nfloat RIGHT_PANEL_WIDTH = 300;
		public nfloat BOTTOM_PANEL_HEIGHT = 150;
		public nfloat HIDE_SHOW_BUTTON_WIDTH = 20;
		public int RECENT_FILES_THRESHOLD_COUNT = 10;

		public CGColor DARK_BACKGROUND_COLOR = NSColor.FromRgba(0.16f, 0.16f, 0.17f, 1).CGColor;
		public NSColor HOME_SCREEN_BACKGROUND_COLOR = NSColor.FromRgba(0.2f, 0.2f, 0.21f, 1);
		public NSColor HOME_SCREEN_RECENT_ITEM_BACKGROUND_COLOR = NSColor.FromRgba(0.26f, 0.26f, 0.27f, 1);
		public NSColor HOME_SCREEN_RECENT_ITEM_BORDER_COLOR = NSColor.FromRgba(0.4f, 0.4f, 0.41f, 1);
		public NSColor SCROLLER_PROGRESS_BACKGROUND_COLOR = NSColor.FromRgba(0.55f, 0.55f, 0.56f, 1);
		public NSColor helpButtonPressedColor = NSColor.FromRgba(0.3373f, 0.6157f, 0.898f, 1);

		/// <summary>
		/// The title in the given font, size, colour and alignment.
		/// </summary>
		public NSAttributedString getAttrStringButtonTitleWhite(string title, nfloat fontSize, NSColor color, NSTextAlignment alignment, string fontName = "Helvetica Neue")
		{
			var paragraph = new NSMutableParagraphStyle { Alignment = alignment };
			return new NSAttributedString(title, new NSDictionary(
				NSStringAttributeKey.Font, NSFont.FromFontName(fontName, fontSize),
				NSStringAttributeKey.ForegroundColor, color,
				NSStringAttributeKey.ParagraphStyle, paragraph));
		}

		/// <summary>
		/// The same title with every character in the given colour.
		/// </summary>
		public NSAttributedString colorButtonTitle(NSAttributedString title, NSColor color)
		{
			var colored = new NSMutableAttributedString(title);
			colored.AddAttribute(NSStringAttributeKey.ForegroundColor, color, new NSRange(0, colored.Length));
			return colored;
		}

		/// <summary>
		/// The button's frame at the given height, centred across its superview.
		/// </summary>
		public CGRect centeredButtonFrame(NSButton button, nfloat height)
		{
			var width = button.Superview.Frame.Width;
			return new CGRect((width - button.Frame.Width) / 2, button.Frame.Y, button.Frame.Width, height);
		}
	}
}
