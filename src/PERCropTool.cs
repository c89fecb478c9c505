using System;
using AppKit;
using CoreGraphics;
using PhotoEditor.Shared;

namespace PhotoEraser.Mac
{
	/// <summary>
	/// Tool that drags a crop rectangle over the image, in image pixels, kept inside the image and
	/// to the ratio of the chosen format: Custom is free, Original keeps the photo's, the others
	/// turn with the orientation.
	/// </summary>
	public class PERCropTool : PERTool
	{
		CGPoint _start;

		public CropFormat Format { get; set; }
		public CropOrientation Orientation { get; set; }
		public CGSize ImageSize { get; set; }
		public CGRect CropRect { get; private set; }

		public override void Reset()
		{
			CropRect = CGRect.Empty;
		}

		public override void MouseDown(CGPoint point)
		{
			_start = Inside(point);
			CropRect = new CGRect(_start, CGSize.Empty);
		}

		public override void MouseDragged(CGPoint point)
		{
			CropRect = RectangleTo(Inside(point));
		}

		public override void MouseUp(CGPoint point)
		{
			CropRect = RectangleTo(Inside(point));
		}

		CGPoint Inside(CGPoint point)
		{
			return new CGPoint(nfloat.Clamp(point.X, 0, ImageSize.Width), nfloat.Clamp(point.Y, 0, ImageSize.Height));
		}

		/// <summary>
		/// The rectangle from the drag's start towards the point, shrunk on one side to the ratio.
		/// </summary>
		CGRect RectangleTo(CGPoint point)
		{
			var width = nfloat.Abs(point.X - _start.X);
			var height = nfloat.Abs(point.Y - _start.Y);
			var ratio = Ratio();
			if (ratio > 0 && height > 0)
			{
				if (width / height > ratio)
					width = height * ratio;
				else
					height = width / ratio;
			}
			return new CGRect(point.X < _start.X ? _start.X - width : _start.X, point.Y < _start.Y ? _start.Y - height : _start.Y, width, height);
		}

		/// <summary>
		/// Width to height; 0 for no ratio.
		/// </summary>
		nfloat Ratio()
		{
			if (Format == CropFormat.Custom)
				return 0;
			if (Format == CropFormat.Original)
				return ImageSize.Width / ImageSize.Height;
			var name = Format.ToString().Substring("Format".Length).Split('_');
			nfloat a = int.Parse(name[0]), b = int.Parse(name[1]);
			var landscape = nfloat.Max(a, b) / nfloat.Min(a, b);
			return Orientation == CropOrientation.Landscape ? landscape : 1 / landscape;
		}

		/// <summary>
		/// The part of the image inside the crop rectangle, to whole pixels.
		/// </summary>
		public CGImage Crop(CGImage image)
		{
			var x = (int)Math.Round((double)CropRect.X);
			var y = (int)Math.Round((double)CropRect.Y);
			var width = Math.Max(1, (int)Math.Round((double)CropRect.Width));
			var height = Math.Max(1, (int)Math.Round((double)CropRect.Height));
			using (var context = CGBitmapContextExtensions.CreateRgbaBitmapContext(width, height))
			{
				context.DrawImage(new CGRect(-x, -y, image.Width, image.Height), image);
				return context.ToImage();
			}
		}

		/// <summary>
		/// Shades the image outside the crop rectangle.
		/// </summary>
		public override CGImage MaskImage
		{
			get
			{
				int width = (int)ImageSize.Width, height = (int)ImageSize.Height;
				var data = new byte[width * height * 4];
				for (int y = 0; y < height; y++)
				{
					for (int x = 0; x < width; x++)
					{
						if (!CropRect.IsEmpty && !CropRect.Contains(new CGPoint(x + 0.5, y + 0.5)))
							data[((height - 1 - y) * width + x) * 4 + 3] = 128;
					}
				}
				using (var context = CGBitmapContextExtensions.CreateRgbaBitmapContext(width, height, ref data))
					return context.ToImage();
			}
		}

		public override NSCursor Cursor(CGPoint location, float zoomScale)
		{
			return NSCursor.ArrowCursor;
		}
	}
}
