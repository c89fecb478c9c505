/*
 * Wraps the tile controller's view, pinned to all edges, and exposes fileName, fileInfo and icon
 * as exported key-value properties that pass each value on to that controller. Each setter
 * brackets the change with WillChangeValue and DidChangeValue, so observers and bindings on those
 * keys see it.
 */
using System;
using AppKit;
using Foundation;
using CoreGraphics;

namespace PhotoEraser.Mac
{
	[Register ("RecentFileBrowserItemView")]
	public class RecentFileBrowserItemView : NSView
    {
		
		RecentFileBrowserInternalItemViewController _internalViewController;
		RecentFileBrowserInternalItemView _internalView;
		string _fileName;
		NSAttributedString _fileInfo;
		NSImage _icon;

		#region Constructors

		// Called when created from unmanaged code
		public RecentFileBrowserItemView (IntPtr handle) : base (handle)
		{
			Initialize ();
		}
		
		// Called when created directly from a XIB file
		[Export ("initWithCoder:")]
		public RecentFileBrowserItemView (NSCoder coder) : base (coder)
		{
			Initialize ();
		}

		// Called when created programmatically
		[Export ("initWithFrame:")]
		public RecentFileBrowserItemView (CGRect frameRect) : base (frameRect)
		{
			Initialize ();
		}

		// Shared initialization code
		void Initialize ()
		{
			_internalViewController = new RecentFileBrowserInternalItemViewController ();
			// Reading View loads the nib and runs its AwakeFromNib, so the outlets and layer that
			// the color assignments below write into exist by then.
			_internalView = _internalViewController.View;

			AddSubview (_internalView);

			_internalView.TranslatesAutoresizingMaskIntoConstraints = false;
			AddConstraints (new []{
				NSLayoutConstraint.Create (_internalView, NSLayoutAttribute.Top , NSLayoutRelation.Equal, this, NSLayoutAttribute.Top , NSLayoutConstraint.DefaultMultiplier, 0),
				NSLayoutConstraint.Create (_internalView, NSLayoutAttribute.Trailing, NSLayoutRelation.Equal, this, NSLayoutAttribute.Trailing, NSLayoutConstraint.DefaultMultiplier, 0),
				NSLayoutConstraint.Create (_internalView, NSLayoutAttribute.Leading, NSLayoutRelation.Equal, this, NSLayoutAttribute.Leading, NSLayoutConstraint.DefaultMultiplier, 0),
				NSLayoutConstraint.Create (_internalView, NSLayoutAttribute.Bottom  , NSLayoutRelation.Equal, this, NSLayoutAttribute.Bottom  , NSLayoutConstraint.DefaultMultiplier, 0),
			});

			_internalViewController.BackgroundColor = PERConstants.sharedObject ().HOME_SCREEN_RECENT_ITEM_BACKGROUND_COLOR;
			_internalViewController.BorderColor = PERConstants.sharedObject ().HOME_SCREEN_RECENT_ITEM_BORDER_COLOR;
		}

		[Export ("fileName")]
		public string FileName {
			get { return _fileName;}
			set { 
				WillChangeValue ("fileName");
				_fileName = value;
				// The plain name becomes 13-point centered Helvetica-Bold text. The black color
				// given here is replaced by white inside the controller.
				_internalViewController.FileName = PERConstants.sharedObject()
                    .getAttrStringButtonTitleWhite (value, 13, NSColor.Black, NSTextAlignment.Center, "Helvetica-Bold");
				DidChangeValue ("fileName");
			}
		}

		[Export ("fileInfo")]
		public NSAttributedString FileInfo {
			get { return _fileInfo;}
			set {
				WillChangeValue ("fileInfo");
				_fileInfo = value;
				// The controller ignores null, so after assigning null this getter returns null
				// while the tile still shows the old info.
				_internalViewController.FileInfo = value;
				DidChangeValue ("fileInfo");
			}
		}

		[Export ("icon")]
		public NSImage Icon {
			get { return _icon;}
			set { 
				WillChangeValue ("icon");
				_icon = value;
				_internalViewController.Image = value;
				DidChangeValue ("icon");
			}
		}
		#endregion
	}
}
