// Stand-in for Apple's ImageIO framework: reads image files (PNG, JPEG, GIF, BMP, ICO and WebP
// through SkiaSharp, TIFF through ImageSharp) and writes PNG, JPEG, GIF, TIFF, BMP and ICO.
using System;
using System.IO;
using CoreGraphics;
using Foundation;
using MobileCoreServices;
using SixLabors.ImageSharp;
using SixLabors.ImageSharp.Formats.Bmp;
using SixLabors.ImageSharp.Formats.Gif;
using SixLabors.ImageSharp.Formats.Tiff;
using SixLabors.ImageSharp.Metadata.Profiles.Exif;
using SixLabors.ImageSharp.PixelFormats;
using SkiaSharp;

namespace ImageIO
{
	public class CGImageOptions { }

	public class CGImageThumbnailOptions : CGImageOptions
	{
		public bool CreateThumbnailFromImageAlways { get; set; }
		public int? MaxPixelSize { get; set; }
	}

	public class CGImageDestinationOptions { }

	public class CGImageSource
	{
		readonly byte[] data;
		readonly int width, height, orientation;

		CGImageSource (byte[] data, int width, int height, int orientation)
		{
			this.data = data;
			this.width = width;
			this.height = height;
			this.orientation = orientation;
		}

		/// <summary>Null when the file can't be read or isn't an image this stand-in decodes.</summary>
		public static CGImageSource FromUrl (NSUrl url)
		{
			byte[] data;
			try {
				data = File.ReadAllBytes (url.Path);
			} catch (Exception) {
				return null;
			}
			var header = ImageCodec.Identify (data);
			return header == null ? null : new CGImageSource (data, header.Value.Width, header.Value.Height, header.Value.Orientation);
		}

		/// <summary>The full picture as stored, without its orientation applied; null when it can't be decoded.</summary>
		public CGImage CreateImage (int index, CGImageOptions options)
		{
			var bitmap = ImageCodec.Decode (data);
			return bitmap == null ? null : new CGImage (bitmap);
		}

		/// <summary>The picture scaled down so its longer side is at most MaxPixelSize, without its orientation applied.</summary>
		public CGImage CreateThumbnail (int index, CGImageThumbnailOptions options)
		{
			var bitmap = ImageCodec.Decode (data);
			if (bitmap == null)
				return null;
			var longer = Math.Max (bitmap.Width, bitmap.Height);
			if (options?.MaxPixelSize is int max && max > 0 && longer > max) {
				var scale = (double)max / longer;
				var info = bitmap.Info.WithSize (Math.Max (1, (int)Math.Round (bitmap.Width * scale)), Math.Max (1, (int)Math.Round (bitmap.Height * scale)));
				var scaled = bitmap.Resize (info, new SKSamplingOptions (SKFilterMode.Linear, SKMipmapMode.Linear));
				bitmap.Dispose ();
				bitmap = scaled;
			}
			return new CGImage (bitmap);
		}

		/// <summary>PixelWidth, PixelHeight and the EXIF Orientation (1 when the file has none).</summary>
		public NSDictionary CopyProperties (CGImageOptions options, int imageIndex)
		{
			var properties = new NSMutableDictionary ();
			properties.Add (new NSString ("PixelWidth"), new NSNumber (width));
			properties.Add (new NSString ("PixelHeight"), new NSNumber (height));
			properties.Add (new NSString ("Orientation"), new NSNumber (orientation));
			return properties;
		}
	}

	public class CGImageDestination
	{
		readonly NSMutableData data;
		readonly string typeIdentifier;
		CGImage image;

		CGImageDestination (NSMutableData data, string typeIdentifier)
		{
			this.data = data;
			this.typeIdentifier = typeIdentifier;
		}

		/// <summary>Null for a type this stand-in can't write.</summary>
		public static CGImageDestination Create (NSMutableData data, string typeIdentifier, int imageCount, CGImageDestinationOptions options = null)
		{
			return ImageCodec.CanEncode (typeIdentifier) ? new CGImageDestination (data, typeIdentifier) : null;
		}

		/// <summary>Each file holds one picture: the last one added.</summary>
		public void AddImage (CGImage image, CGImageDestinationOptions options = null)
		{
			this.image = image;
		}

		/// <summary>Writes the encoded picture into the data.</summary>
		public bool Close ()
		{
			var encoded = image == null ? null : ImageCodec.Encode (image, typeIdentifier, 90);
			if (encoded == null)
				return false;
			data.Bytes = encoded;
			return true;
		}
	}

	/// <summary>Decodes and encodes pictures as RGBA8888 premultiplied SkiaSharp bitmaps.</summary>
	static class ImageCodec
	{
		/// <summary>The size and EXIF orientation from the file's header; null when it isn't a known image.</summary>
		internal static (int Width, int Height, int Orientation)? Identify (byte[] data)
		{
			using (var skData = SKData.CreateCopy (data))
			using (var codec = SKCodec.Create (skData)) {
				if (codec != null)
					return (codec.Info.Width, codec.Info.Height, (int)codec.EncodedOrigin);
			}
			try {
				// A TIFF keeps its orientation in the frame's tags, which ImageSharp only reads on a full load.
				using (var image = SixLabors.ImageSharp.Image.Load (data)) {
					var exif = image.Metadata.ExifProfile ?? image.Frames.RootFrame.Metadata.ExifProfile;
					var orientation = exif?.GetValue (ExifTag.Orientation)?.Value ?? 1;
					return (image.Width, image.Height, orientation >= 1 && orientation <= 8 ? orientation : 1);
				}
			} catch (Exception) {
				return null;
			}
		}

		/// <summary>The picture as stored (first frame, no orientation applied); null when it can't be decoded.</summary>
		internal static SKBitmap Decode (byte[] data)
		{
			using (var skData = SKData.CreateCopy (data))
			using (var codec = SKCodec.Create (skData)) {
				if (codec != null)
					return SKBitmap.Decode (codec, new SKImageInfo (codec.Info.Width, codec.Info.Height, SKColorType.Rgba8888, SKAlphaType.Premul));
			}
			try {
				using (var image = SixLabors.ImageSharp.Image.Load<Rgba32> (data)) {
					var pixels = new byte [image.Width * image.Height * 4];
					image.CopyPixelDataTo (pixels);
					using (var straight = SKImage.FromPixelCopy (new SKImageInfo (image.Width, image.Height, SKColorType.Rgba8888, SKAlphaType.Unpremul), pixels))
						return Convert (straight, SKAlphaType.Premul);
				}
			} catch (Exception) {
				return null;
			}
		}

		/// <summary>Copies the picture into a new RGBA8888 bitmap of the alpha type.</summary>
		static SKBitmap Convert (SKImage image, SKAlphaType alphaType)
		{
			var bitmap = new SKBitmap (new SKImageInfo (image.Width, image.Height, SKColorType.Rgba8888, alphaType));
			using (var pixels = bitmap.PeekPixels ())
				image.ReadPixels (pixels);
			return bitmap;
		}

		internal static bool CanEncode (string typeIdentifier) =>
			typeIdentifier == UTType.PNG || typeIdentifier == UTType.JPEG || typeIdentifier == UTType.GIF
			|| typeIdentifier == UTType.TIFF || typeIdentifier == UTType.BMP || typeIdentifier == UTType.ICO;

		/// <summary>
		/// The file bytes of the picture in the type, or null for a type it can't write. JPEG is
		/// opaque (transparent parts come out black) at the quality, 0..100; TIFF keeps no alpha.
		/// </summary>
		internal static byte[] Encode (CGImage image, string typeIdentifier, int quality)
		{
			if (typeIdentifier == UTType.PNG)
				return image.Image.Encode (SKEncodedImageFormat.Png, 100).ToArray ();
			if (typeIdentifier == UTType.JPEG)
				return image.Image.Encode (SKEncodedImageFormat.Jpeg, quality).ToArray ();
			if (typeIdentifier == UTType.ICO)
				return WrapInIco (image, image.Image.Encode (SKEncodedImageFormat.Png, 100).ToArray ());
			if (typeIdentifier == UTType.GIF)
				return EncodeWithImageSharp (image, new GifEncoder ());
			if (typeIdentifier == UTType.TIFF)
				return EncodeWithImageSharp (image, new TiffEncoder ());
			if (typeIdentifier == UTType.BMP)
				return EncodeWithImageSharp (image, new BmpEncoder { BitsPerPixel = BmpBitsPerPixel.Pixel32, SupportTransparency = true });
			return null;
		}

		static byte[] EncodeWithImageSharp (CGImage image, SixLabors.ImageSharp.Formats.IImageEncoder encoder)
		{
			using (var straight = Convert (image.Image, SKAlphaType.Unpremul))
			using (var picture = SixLabors.ImageSharp.Image.LoadPixelData<Rgba32> (straight.Bytes, straight.Width, straight.Height))
			using (var stream = new MemoryStream ()) {
				picture.Save (stream, encoder);
				return stream.ToArray ();
			}
		}

		/// <summary>An ICO file holding the PNG as its one image (ICONDIR, one ICONDIRENTRY, the PNG).</summary>
		static byte[] WrapInIco (CGImage image, byte[] png)
		{
			using (var stream = new MemoryStream ())
			using (var writer = new BinaryWriter (stream)) {
				writer.Write ((ushort)0);
				writer.Write ((ushort)1);
				writer.Write ((ushort)1);
				writer.Write ((byte)(image.Width >= 256 ? 0 : image.Width));
				writer.Write ((byte)(image.Height >= 256 ? 0 : image.Height));
				writer.Write ((byte)0);
				writer.Write ((byte)0);
				writer.Write ((ushort)1);
				writer.Write ((ushort)32);
				writer.Write ((uint)png.Length);
				writer.Write ((uint)22);
				writer.Write (png);
				writer.Flush ();
				return stream.ToArray ();
			}
		}
	}
}
