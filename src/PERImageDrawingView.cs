using System;
using System.Threading.Tasks;
using AppKit;
using CoreGraphics;
using Foundation;
using ImageIO;

namespace PhotoEraser.Mac
{
	/// <summary>
	/// The canvas: shows the photo fitted in its bounds with the selected tool's overlay, and hands
	/// the mouse to the selected tool in image pixels, origin bottom left. A finished clone stroke,
	/// crop or erase replaces Image with undo.
	/// </summary>
	[Register("PERImageDrawingView")]
	public class PERImageDrawingView : NSView
	{
		static PERImageDrawingView _sharedObject;

		public static PERImageDrawingView sharedObject()
		{
			if (_sharedObject == null)
				_sharedObject = new PERImageDrawingView();
			return _sharedObject;
		}

		CGImage _image;

		public PERCropTool CropTool { get; } = new PERCropTool();
		public PERSelectAndEraseTool SelectAndEraseTool { get; } = new PERSelectAndEraseTool();
		public PERCloneTool CloneTool { get; } = new PERCloneTool();
		public PERTool SelectedTool { get; set; }

		public NSUrl FilePath { get; private set; }
		public bool IsModified { get; private set; }

		PERImageDrawingView()
		{
			// The Erase button follows the selection: 1 when something is selected, 0 when not.
			NSNotificationCenter.DefaultCenter.AddObserver(new NSString(PERSelectAndEraseTool.kSelectionModifiedNotification), notification =>
				InvokeOnMainThread(() => NSNotificationCenter.DefaultCenter.PostNotificationName(
					PERSelectEraseSubpanelViewController.kButtonChangeStateNotification, new NSNumber(SelectAndEraseTool.IsSelectionEmpty ? 0 : 1))));
		}

		/// <summary>
		/// Setting it sizes the tools to the image and starts an empty selection.
		/// </summary>
		public CGImage Image
		{
			get { return _image; }
			set
			{
				_image = value;
				SelectAndEraseTool.SetSize((int)value.Width, (int)value.Height);
				CloneTool.Image = value;
				CropTool.ImageSize = new CGSize(value.Width, value.Height);
				CropTool.Reset();
				NeedsDisplay = true;
			}
		}

		public void setIsModified(bool isModified)
		{
			IsModified = isModified;
		}

		/// <summary>
		/// Opens the file as an unmodified image with no undo history; the clone source is chosen
		/// anew.
		/// </summary>
		public void SetImage(NSUrl url)
		{
			Image = CGImageSource.FromUrl(url).CreateImage(0, null);
			FilePath = url;
			IsModified = false;
			CloneTool.ResetSource();
			PERUndoRedoController.sharedObject().Reset();
		}

		void ReplaceImage(CGImage image)
		{
			PERUndoRedoController.sharedObject().AddUndoState(_image);
			Image = image;
			IsModified = true;
		}

		/// <summary>
		/// Fills the selection from its surroundings off the main thread, between InpaintStarted and
		/// InpaintFinished.
		/// </summary>
		public void Erase()
		{
			if (_image == null || SelectAndEraseTool.IsSelectionEmpty)
				return;
			NSNotificationCenter.DefaultCenter.PostNotificationName("InpaintStarted", null);
			var source = _image;
			Task.Run(() => {
				var erased = SelectAndEraseTool.Erase(source);
				BeginInvokeOnMainThread(() => {
					ReplaceImage(erased);
					NSNotificationCenter.DefaultCenter.PostNotificationName("InpaintFinished", null);
				});
			});
		}

		/// <summary>
		/// Cuts the image to the crop tool's rectangle, if one is drawn.
		/// </summary>
		public void Crop()
		{
			if (_image != null && !CropTool.CropRect.IsEmpty)
				ReplaceImage(CropTool.Crop(_image));
		}

		public nfloat ZoomScale
		{
			get { return _image == null ? 1 : nfloat.Min(Bounds.Width / _image.Width, Bounds.Height / _image.Height); }
		}

		/// <summary>
		/// Where the image is drawn: fitted and centred.
		/// </summary>
		CGRect ImageRect
		{
			get
			{
				var width = _image.Width * ZoomScale;
				var height = _image.Height * ZoomScale;
				return new CGRect((Bounds.Width - width) / 2, (Bounds.Height - height) / 2, width, height);
			}
		}

		CGPoint ImagePoint(NSEvent theEvent)
		{
			var point = ConvertPointFromView(theEvent.LocationInWindow, null);
			var rect = ImageRect;
			return new CGPoint((point.X - rect.X) / ZoomScale, (point.Y - rect.Y) / ZoomScale);
		}

		public override void MouseDown(NSEvent theEvent)
		{
			if (_image != null && SelectedTool != null)
				SelectedTool.MouseDown(ImagePoint(theEvent));
			NeedsDisplay = true;
		}

		public override void MouseDragged(NSEvent theEvent)
		{
			if (_image != null && SelectedTool != null)
				SelectedTool.MouseDragged(ImagePoint(theEvent));
			NeedsDisplay = true;
		}

		public override void MouseUp(NSEvent theEvent)
		{
			if (_image == null || SelectedTool == null)
				return;
			SelectedTool.MouseUp(ImagePoint(theEvent));
			if (SelectedTool == CloneTool && CloneTool.Image != _image)
				ReplaceImage(CloneTool.Image);
			NeedsDisplay = true;
		}

		public override void MouseMoved(NSEvent theEvent)
		{
			if (_image != null && SelectedTool != null)
				SelectedTool.Cursor(ImagePoint(theEvent), (float)ZoomScale).Set();
		}

		public override void DrawRect(CGRect dirtyRect)
		{
			if (_image == null)
				return;
			var context = NSGraphicsContext.CurrentContext.CGContext;
			context.DrawImage(ImageRect, _image);
			var overlay = SelectedTool?.MaskImage;
			if (overlay != null)
				context.DrawImage(ImageRect, overlay);
		}
	}
}
