/*
 * Moves pixels between a CGImage and a Bgra8 array through an 8-bit premultiplied RGBA bitmap
 * context whose bytes start at the top row. ToBGRA8 draws the image stretched to width by height
 * and undoes the premultiplication; GetImage premultiplies each colour by alpha, rounding down,
 * and turns the bytes into an image.
 */
using CoreGraphics;
using PhotoEditor.Shared;
using SolneVo.Imaging.Utils;

namespace SolneVo.Imaging
{
	/// <summary>
	/// Pixels of a CGImage as Bgra8[x, y], y counted from the bottom as in CoreGraphics, and back.
	/// </summary>
	public static class ImageConversion
	{
		public static Bgra8[,] ToBGRA8(this CGImage image, int width, int height)
		{
			byte[] data = null;
			using (var context = CGBitmapContextExtensions.CreateRgbaBitmapContext(width, height, ref data))
				context.DrawImage(new CGRect(0, 0, width, height), image);
			var pixels = new Bgra8[width, height];
			for (int y = 0; y < height; y++)
			{
				for (int x = 0; x < width; x++)
				{
					// For height 4, y = 0 (the bottom row) reads byte row 3.
					int i = ((height - 1 - y) * width + x) * 4;
					byte a = data[i + 3];
					pixels[x, y] = new Bgra8 { R = Unpremultiply(data[i], a), G = Unpremultiply(data[i + 1], a), B = Unpremultiply(data[i + 2], a), A = a };
				}
			}
			return pixels;
		}

		public static CGImage GetImage(this Bgra8[,] pixels, int width, int height)
		{
			var data = new byte[width * height * 4];
			for (int y = 0; y < height; y++)
			{
				for (int x = 0; x < width; x++)
				{
					int i = ((height - 1 - y) * width + x) * 4;
					var p = pixels[x, y];
					data[i] = (byte)(p.R * p.A / 255);
					data[i + 1] = (byte)(p.G * p.A / 255);
					data[i + 2] = (byte)(p.B * p.A / 255);
					data[i + 3] = p.A;
				}
			}
			using (var context = CGBitmapContextExtensions.CreateRgbaBitmapContext(width, height, ref data))
				return context.ToImage();
		}

		static byte Unpremultiply(byte value, byte alpha)
		{
			// Zero alpha gives black; value 64 at alpha 128 gives 127.
			return alpha == 0 ? (byte)0 : (byte)(value * 255 / alpha);
		}
	}
}
