/*
 * Fills one recent-file tile loaded from a nib: name, info text, thumbnail, box border and
 * background colors, and an info panel whose height the expand button toggles. AwakeFromNib must
 * run before the color setters, because it turns on the layers that BackgroundColor writes into.
 * Text assigned through FileName or FileInfo is recolored white over its full length.
 */
using CoreAnimation;
using CoreGraphics;
using Foundation;
using System;
using System.Linq;
using AppKit;

namespace PhotoEraser.Mac
{
	[Register ("RecentFileBrowserInternalItemViewController")]
	public class RecentFileBrowserInternalItemViewController : NSViewController
    {

		NSAttributedString _fileName;
		NSAttributedString _fileInfo;
		NSImage _image;
		bool _imageInfoShowed;

		#region Constructors

		// Called when created from unmanaged code
		public RecentFileBrowserInternalItemViewController (IntPtr handle) : base (handle)
		{
			Initialize ();
		}
		
		// Called when created directly from a XIB file
		[Export ("initWithCoder:")]
		public RecentFileBrowserInternalItemViewController (NSCoder coder) : base (coder)
		{
			Initialize ();
		}
		
		// Call to load from the XIB/NIB file
		public RecentFileBrowserInternalItemViewController () : base ("RecentFileBrowserInternalItemView", NSBundle.MainBundle)
		{
			Initialize ();
		}
		
		// Shared initialization code
		void Initialize ()
		{
		}

		#endregion

		public override void AwakeFromNib ()
		{
			base.AwakeFromNib ();

			// Layer backing is enabled so that BackgroundColor can set imageInfoContainer.Layer
			// and the gradient below has a host layer.
			imageInfoContainer.WantsLayer = true;
			expandImageInfoBtnBackground.WantsLayer = true;
			// The gradient is sized to the host's bounds as they stand at this point.
			var expThumbGradient = new CAGradientLayer () {
				Frame = expandImageInfoBtnBackground.Layer.Bounds
			};

			var color1 = PERConstants.sharedObject ().HOME_SCREEN_RECENT_ITEM_BACKGROUND_COLOR.CGColor;
			var color2 = PERConstants.sharedObject ().HOME_SCREEN_RECENT_ITEM_BACKGROUND_COLOR.CGColor;

			// Both stops come from the same constant, so the strip is drawn in one color.
			expThumbGradient.Colors = new CGColor[] { color2, color2, color1 };

			expandImageInfoBtnBackground.Layer.AddSublayer (expThumbGradient);

			expandImageInfoBtn.Activated += ToggleImageInfo;
			// This one-shot timer marks both text fields for redraw 0.1 seconds after loading.
			NSTimer.CreateScheduledTimer (TimeSpan.FromSeconds (0.1), (a) => {
				fileinfo.NeedsDisplay = true;
				filename.NeedsDisplay = true;
			});
		}

		public new RecentFileBrowserInternalItemView View {
			get { return (RecentFileBrowserInternalItemView)base.View; }
		}

		public NSAttributedString FileName {
			get { return _fileName;}
			set { 
				var title = new NSMutableAttributedString (value);
				// Overrides any foreground color in the input, including the black passed in by
				// RecentFileBrowserItemView.
				title.AddAttribute (NSStringAttributeKey.ForegroundColor, NSColor.White, new NSRange (0, title.Length));
				_fileName = title;
				filename.AttributedStringValue = title;
			}
		}

		public NSAttributedString FileInfo {
			get { return _fileInfo;}
			set {
				// A null value is ignored, leaving the previous text and getter value in place.
				if (value != null) {
					var title = new NSMutableAttributedString (value);
					title.AddAttribute (NSStringAttributeKey.ForegroundColor, NSColor.White, new NSRange (0, title.Length));
					_fileInfo = title;
					fileinfo.AttributedStringValue = title;
				}
			}
		}

		public NSImage Image {
			
			get { return _image;}
			set { 
				
				_image = value;
				image.Image = value;
			}
		}

		public NSColor BorderColor {
			get {
				return box.BorderColor; 
			}
			set {
				box.BorderColor = value;
			}
		}

		public NSColor BackgroundColor {
			get {
				return box.FillColor; 
			}
			set {
				box.FillColor = value;
				// Relies on the layer enabled in AwakeFromNib.
				imageInfoContainer.Layer.BackgroundColor = value.CGColor;
			}
		}

		public bool ImageInfoShowed {
			get {
				return _imageInfoShowed; 
			}
			set {
				_imageInfoShowed = value;
				int expandedHeightConst = 150;

				var collapsedHeightConst = 68;

				// The info panel height switches between 150 points when shown and 68 when
				// collapsed. The constraint keeps its nib height until the first assignment.
				fileInfoHeight.Constant = value == true ? expandedHeightConst : collapsedHeightConst;
			}
		}

		void ToggleImageInfo (object sender, EventArgs e)
		{
			ImageInfoShowed = !ImageInfoShowed;
		}

		#region Designer generated code

		[Outlet]
		NSView background { get; set; }

		[Outlet]
		NSBox box { get; set; }

		[Outlet]
		NSButton expandImageInfoBtn { get; set; }

		[Outlet]
		NSView expandImageInfoBtnBackground { get; set; }

		[Outlet]
		NSTextField fileinfo { get; set; }

		[Outlet]
		NSLayoutConstraint fileInfoHeight { get; set; }

		[Outlet]
		NSTextField filename { get; set; }

		[Outlet]
		NSImageView image { get; set; }

		[Outlet]
		NSView imageInfoContainer { get; set; }
		
		void ReleaseDesignerOutlets ()
		{
			if (background != null) {
				background.Dispose ();
				background = null;
			}
			if (box != null) {
				box.Dispose ();
				box = null;
			}
			if (expandImageInfoBtn != null) {
				expandImageInfoBtn.Dispose ();
				expandImageInfoBtn = null;
			}
			if (expandImageInfoBtnBackground != null) {
				expandImageInfoBtnBackground.Dispose ();
				expandImageInfoBtnBackground = null;
			}
			if (fileinfo != null) {
				fileinfo.Dispose ();
				fileinfo = null;
			}
			if (fileInfoHeight != null) {
				fileInfoHeight.Dispose ();
				fileInfoHeight = null;
			}
			if (filename != null) {
				filename.Dispose ();
				filename = null;
			}
			if (image != null) {
				image.Dispose ();
				image = null;
			}
			if (imageInfoContainer != null) {
				imageInfoContainer.Dispose ();
				imageInfoContainer = null;
			}
		}

		#endregion
	}
}
