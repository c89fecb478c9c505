// Stand-in for Apple's CoreGraphics framework: an immutable bitmap image, kept as a SkiaSharp
// bitmap whose row 0 is the top row of the picture.
using SkiaSharp;

namespace CoreGraphics
{
	public class CGImage
	{
		SKImage image;

		/// <summary>Takes over the bitmap, which must be RGBA8888 premultiplied, and makes it immutable.</summary>
		internal CGImage (SKBitmap bitmap)
		{
			bitmap.SetImmutable ();
			Bitmap = bitmap;
		}

		internal SKBitmap Bitmap { get; }

		/// <summary>The same pixels as an SKImage, for drawing.</summary>
		internal SKImage Image => image = image ?? SKImage.FromBitmap (Bitmap);

		public nint Width => Bitmap.Width;
		public nint Height => Bitmap.Height;
	}
}
