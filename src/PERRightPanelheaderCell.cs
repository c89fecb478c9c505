/*
 * Header row for a collapsible section of the right panel, whose subviews are built in code.
 * configureHeaderView adds a background image stretched over the whole view, a 25 by 25 disclosure
 * triangle showing the open or closed image, and a non-editable title label. Each is placed by
 * Auto Layout constraints against this view. Each call adds a new set of subviews and constraints
 * and leaves earlier ones in place.
 */
using System;
using CoreGraphics;
using Foundation;
using AppKit;

namespace PhotoEraser.Mac
{
	[Register ("PERRightPanelheaderCell")]
	public class PERRightPanelheaderCell : NSView
	{
        NSImageView backgroundImage;
		NSTextField headerTitle;
		NSImageView discloserTraingleImage;

		public PERRightPanelheaderCell (IntPtr handle) : base (handle)
		{
		}

		[Export ("initWithCoder:")]
		public PERRightPanelheaderCell (NSCoder coder) : base (coder) {
		}

		public PERRightPanelheaderCell ()
		{
		}

		/// <summary>
		/// The headerTitle parameter shadows the field of the same name, so the field is reached
		/// through this.headerTitle.
		/// </summary>
		public void configureHeaderView(string headerTitle, NSImage headerBackgroundImage, bool isOpen)
		{
			// Setting Size on the passed image resizes that NSImage object itself, so the caller's
			// image changes too; with ImageScaling None it is drawn at that size. The starting
			// frame is superseded by the four edge constraints below.
			backgroundImage = new NSImageView (Frame);
			backgroundImage.Image = headerBackgroundImage;
			backgroundImage.Image.Size = Frame.Size;
			backgroundImage.ImageScaling = NSImageScale.None;
			AddSubview (backgroundImage);
			backgroundImage.TranslatesAutoresizingMaskIntoConstraints = false;
			AddConstraint (NSLayoutConstraint.Create (backgroundImage, NSLayoutAttribute.Top, NSLayoutRelation.Equal, this, NSLayoutAttribute.Top, 1, 0));
			AddConstraint (NSLayoutConstraint.Create (backgroundImage, NSLayoutAttribute.Leading, NSLayoutRelation.Equal, this, NSLayoutAttribute.Leading, 1, 0));
			AddConstraint (NSLayoutConstraint.Create (backgroundImage, NSLayoutAttribute.Trailing, NSLayoutRelation.Equal, this, NSLayoutAttribute.Trailing, 1, 0));
			AddConstraint (NSLayoutConstraint.Create (backgroundImage, NSLayoutAttribute.Bottom, NSLayoutRelation.Equal, this, NSLayoutAttribute.Bottom, 1, 0));

			discloserTraingleImage = new NSImageView (new CGRect(5,25,25,25));
			if (isOpen)
				discloserTraingleImage.Image = ImageResource.SharedInstance().DISCLOSURE_OPEN;
			else
				discloserTraingleImage.Image = ImageResource.SharedInstance().DISCLOSURE_CLOSE;
			AddSubview (discloserTraingleImage);
			discloserTraingleImage.TranslatesAutoresizingMaskIntoConstraints = false;
			// Leading 5 and width 25 put the triangle from 5 to 30 points after the leading edge,
			// centered vertically. The rects passed to the constructors matter only until layout
			// runs.
			AddConstraint (NSLayoutConstraint.Create (discloserTraingleImage, NSLayoutAttribute.Leading, NSLayoutRelation.Equal, this, NSLayoutAttribute.Leading, 1, 5));
			AddConstraint (NSLayoutConstraint.Create (discloserTraingleImage, NSLayoutAttribute.CenterY, NSLayoutRelation.Equal, this, NSLayoutAttribute.CenterY, 1, 0));
			AddConstraint (NSLayoutConstraint.Create (discloserTraingleImage, NSLayoutAttribute.Width, NSLayoutRelation.Equal, null, NSLayoutAttribute.NoAttribute, 0, 25));
			AddConstraint (NSLayoutConstraint.Create (discloserTraingleImage, NSLayoutAttribute.Height, NSLayoutRelation.Equal, null, NSLayoutAttribute.NoAttribute, 0, 25));
			

			this.headerTitle = new NSTextField(new CGRect(35,25,250,30));
			this.headerTitle.AttributedStringValue = PERConstants.sharedObject().getAttrStringButtonTitleWhite(headerTitle, 15, NSColor.White, NSTextAlignment.Left);
            this.headerTitle.Bezeled = false;
            this.headerTitle.Editable = false;
            this.headerTitle.DrawsBackground = false;             
            AddSubview(this.headerTitle);
            this.headerTitle.TranslatesAutoresizingMaskIntoConstraints = false;
			// Leading 35 leaves a 5 point gap after the triangle (5 + 25 + 5). The title's center
			// is offset by 2 points from the view's center. Its fixed 250 by 30 size is added on
			// the label itself because those constraints involve no other view.
			AddConstraint (NSLayoutConstraint.Create (this.headerTitle, NSLayoutAttribute.Leading, NSLayoutRelation.Equal, this, NSLayoutAttribute.Leading, 1, 35));
			AddConstraint (NSLayoutConstraint.Create (this.headerTitle,NSLayoutAttribute.CenterY, NSLayoutRelation.Equal, this, NSLayoutAttribute.CenterY, 1, 2));
			this.headerTitle.AddConstraint (NSLayoutConstraint.Create (this.headerTitle, NSLayoutAttribute.Width, NSLayoutRelation.Equal, null, NSLayoutAttribute.NoAttribute, 0, 250));
			this.headerTitle.AddConstraint (NSLayoutConstraint.Create (this.headerTitle, NSLayoutAttribute.Height, NSLayoutRelation.Equal, null, NSLayoutAttribute.NoAttribute, 0, 30));
		}

		[Outlet]
		NSImageView CellBackgroundImage { get; set; }
		[Outlet]
		NSTextField headerLabel { get; set; }

		void ReleaseDesignerOutlets ()
		{
			if (headerLabel != null) {
				headerLabel.Dispose ();
				headerLabel = null;
			}
			if (CellBackgroundImage != null) {
				CellBackgroundImage.Dispose ();
				CellBackgroundImage = null;
			}
		}
	}
}
