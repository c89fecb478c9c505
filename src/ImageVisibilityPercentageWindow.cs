/*
 * Shows a zoom preview of the shared drawing view's image with a slider. AwakeFromNib puts a
 * PERZoomControlView for that image inside percentageImageView and starts the slider at its zoom
 * scale. Each slider action sets the zoom scale from the slider. Done posts a close notification
 * for other code to act on. convertImageToType encodes a CGImage into bytes in a format chosen by
 * file extension.
 */
using System;
using System.Linq;
using Foundation;
using AppKit;
using CoreGraphics;
using System.IO;
using ImageIO;
using MobileCoreServices;

namespace PhotoEraser.Mac
{
	[Register ("ImageVisibilityPercentageWindow")]
	public partial class ImageVisibilityPercentageWindow : NSWindow
	{
		#region - Variables
        /// <summary>
        /// Posted with no object by DoneBtnClicked; the window does not close itself.
        /// </summary>
        public static string kCloseImageSliderPanelNotification = @"CloseImageSliderPanelNotification";
        private PERImageDrawingView drawingView;
		private PERZoomControlView zoomview;
		private PERConstants constants;
		public static float lastUpdatedSliderValue;
		#endregion

		#region - Constructors
		// Called when created from unmanaged code
		public ImageVisibilityPercentageWindow (IntPtr handle) : base (handle)
		{
		}
		
		// Called when created directly from a XIB file
		[Export ("initWithCoder:")]
		public ImageVisibilityPercentageWindow (NSCoder coder) : base (coder)
		{
		}
		#endregion

		#region - Public Methods
		public override void AwakeFromNib ()
		{
			base.AwakeFromNib ();
			drawingView = PERImageDrawingView.sharedObject ();
			constants = PERConstants.sharedObject ();
			var image = drawingView.Image;
			// With no image loaded, zoomview stays null and the slider is left unset; sliderMoved
			// then has no view to update and does nothing.
			if (image != null) {
				zoomview = new PERZoomControlView (image);
				// The zoom view fills the image view, using its frame size at origin zero.
				zoomview.Frame = new CGRect (0, 0, percentageImageView.Frame.Width, percentageImageView.Frame.Height);
				percentageImageView.AddSubview (zoomview);
				percentageSlider.DoubleValue = zoomview.ZoomScale;
			}
		}

		/// <summary>
		/// Left empty, so calls to Center leave the window where it is.
		/// </summary>
		public override void Center ()
		{
		}

		[Export ("sliderMoved:")]
		void SliderMoved (NSObject sender)
		{
			// The slider's action forwards to sliderMoved, which other code can also call
			// directly.
			sliderMoved ();
		}

		public void sliderMoved ()
		{
			if (zoomview != null)
				zoomview.ZoomScale = percentageSlider.FloatValue;
		}

		/// <summary>
		/// Picks the output format from the path's extension, ignoring case. An extension not
		/// listed here yields no destination and returns empty data.
		/// </summary>
		NSData convertImageToType (CGImage image, string url)
		{
			var data = new NSMutableData ();
			CGImageDestination destination = null;
			// Each destination holds one image. A path ending ".jpeg2000" does not end in ".jpeg",
			// so it reaches its own branch rather than JPEG.
			if (url.EndsWith (".png", StringComparison.OrdinalIgnoreCase)) {
				destination = CGImageDestination.Create (data, UTType.PNG, 1);
			} else if (url.EndsWith (".gif", StringComparison.OrdinalIgnoreCase)) {
				destination = CGImageDestination.Create (data, UTType.GIF, 1);
			} else if (url.EndsWith (".jpeg", StringComparison.OrdinalIgnoreCase) || url.EndsWith (".jpg", StringComparison.OrdinalIgnoreCase)) {
				destination = CGImageDestination.Create (data, UTType.JPEG, 1);
			} else if (url.EndsWith (".jpeg2000", StringComparison.OrdinalIgnoreCase)) {
				destination = CGImageDestination.Create (data, UTType.JPEG2000, 1);
			} else if (url.EndsWith (".tif", StringComparison.OrdinalIgnoreCase)) {
				destination = CGImageDestination.Create (data, UTType.TIFF, 1);
			} else if (url.EndsWith (".tiff", StringComparison.OrdinalIgnoreCase)) {
				destination = CGImageDestination.Create (data, UTType.TIFF, 1);
			} else if (url.EndsWith (".ico", StringComparison.OrdinalIgnoreCase)) {
				destination = CGImageDestination.Create (data, UTType.ICO, 1);
			} else if (url.EndsWith (".bmp", StringComparison.OrdinalIgnoreCase)) {
				destination = CGImageDestination.Create (data, UTType.BMP, 1);
			}
			// The image must be added before Close, which writes the encoded bytes into data.
			if (destination != null) {
				destination.AddImage (image);
				destination.Close ();
			}
			return data;
		}

		[Export ("doneBtnClicked:")]
		void DoneBtnClicked (NSObject sender)
		{
			NSNotificationCenter.DefaultCenter.PostNotificationName (kCloseImageSliderPanelNotification, null);
		}
		#endregion
	}
}
