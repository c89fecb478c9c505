// Stand-in for Apple's AppKit framework: images, bitmaps, colours, paths, transforms and the
// current graphics context, drawing real pixels through CoreGraphics' contexts.
using System;
using System.IO;
using CoreGraphics;
using Foundation;
using ImageIO;
using MobileCoreServices;
using SkiaSharp;

namespace AppKit
{
	public enum NSCompositingOperation : ulong { Copy = 1, SourceOver = 2, DestinationOut = 8 }

	public enum NSBitmapImageFileType : ulong { Jpeg = 3 }

	public class NSColor : NSObject
	{
		readonly CGColor color;

		NSColor (CGColor color) { this.color = color; }

		public static NSColor White { get; } = FromWhite (1, 1);
		public static NSColor Black { get; } = FromWhite (0, 1);
		public static NSColor Clear { get; } = FromWhite (0, 0);
		public static NSColor Red { get; } = FromRgba (1, 0, 0, 1);
		public static NSColor LightGray { get; } = FromWhite (2.0f / 3, 1);

		public static NSColor FromRgba (nfloat red, nfloat green, nfloat blue, nfloat alpha) => new NSColor (new CGColor ((double)red, (double)green, (double)blue, (double)alpha));

		public static NSColor FromWhite (nfloat white, nfloat alpha) => FromRgba (white, white, white, alpha);

		public static NSColor FromCGColor (CGColor color) => new NSColor (color);

		/// <summary>Paints by tiling the image from the origin of the context it is drawn in.</summary>
		public static NSColor FromPatternImage (NSImage image) => new NSColor (new CGColor (image.CGImage));

		public CGColor CGColor => color;

		public void SetStroke ()
		{
			var context = NSGraphicsContext.CurrentContext?.CGContext;
			if (context != null)
				context.StrokeColor = color;
		}

		public void SetFill ()
		{
			var context = NSGraphicsContext.CurrentContext?.CGContext;
			if (context != null)
				context.FillColor = color;
		}

		public void DrawSwatchInRect (CGRect rect)
		{
			using (var path = new SKPath ()) {
				path.AddRect (CGContext.ToSK (rect));
				NSGraphicsContext.CurrentContext?.CGContext.FillPath (path, color);
			}
		}

		public override bool Equals (object obj) => obj is NSColor other && other.color.R == color.R && other.color.G == color.G
			&& other.color.B == color.B && other.color.A == color.A && other.color.Pattern == color.Pattern;

		public override int GetHashCode () => HashCode.Combine (color.R, color.G, color.B, color.A);
	}

	public class NSColorSpace : NSObject
	{
		public static readonly NSString DeviceRGB = new NSString ("NSDeviceRGBColorSpace");
	}

	/// <summary>Holds its pixels as a CGImage (or shows a bitmap representation) and draws them at its point Size.</summary>
	public class NSImage : NSObject
	{
		CGImage image;
		NSBitmapImageRep representation;
		CGBitmapContext focus;
		NSGraphicsContext previousContext;

		/// <summary>A relative name is looked up in the bundle's resources.</summary>
		public NSImage (string fileName)
			: this (Load (Path.IsPathRooted (fileName) ? fileName : Path.Combine (NSBundle.MainBundle.ResourcePath, fileName)), CGSize.Empty)
		{
		}

		public NSImage (NSUrl url) : this (Load (url.Path), CGSize.Empty) { }

		public NSImage (NSData data) : this (Decode (data.Bytes), CGSize.Empty) { }

		/// <summary>An empty size means the image's pixel size.</summary>
		public NSImage (CGImage cgImage, CGSize size)
		{
			image = cgImage;
			Size = size.IsEmpty ? new CGSize (cgImage.Width, cgImage.Height) : size;
		}

		/// <summary>An empty, transparent image.</summary>
		public NSImage (CGSize aSize) { Size = aSize; }

		static CGImage Load (string path)
		{
			if (!File.Exists (path))
				throw new FileNotFoundException ("No image file here.", path);
			return Decode (File.ReadAllBytes (path));
		}

		static CGImage Decode (byte[] bytes)
		{
			var bitmap = ImageCodec.Decode (bytes) ?? throw new ArgumentException ("The data is not an image that can be decoded.");
			return new CGImage (bitmap);
		}

		/// <summary>The size it is drawn at; setting it leaves the pixels as they are.</summary>
		public CGSize Size { get; set; }

		public CGImage CGImage {
			get {
				if (representation != null)
					return representation.CGImage;
				if (image == null) {
					using (var blank = NSBitmapImageRep.CreateContext (Size))
						image = blank.ToImage ();
				}
				return image;
			}
		}

		public void AddRepresentation (NSBitmapImageRep imageRep)
		{
			representation = imageRep;
		}

		/// <summary>Makes a bitmap of Size pixels, holding what the image shows, the current context until UnlockFocus.</summary>
		public void LockFocus ()
		{
			var content = representation?.CGImage ?? image;
			focus = NSBitmapImageRep.CreateContext (Size);
			if (content != null)
				focus.DrawImage (new CGRect (CGPoint.Empty, Size), content);
			previousContext = NSGraphicsContext.CurrentContext;
			NSGraphicsContext.CurrentContext = new NSGraphicsContext (focus);
		}

		/// <summary>Keeps what was drawn as the image's pixels and brings back the previous current context.</summary>
		public void UnlockFocus ()
		{
			if (focus == null)
				return;
			image = focus.ToImage ();
			representation = null;
			focus.Dispose ();
			focus = null;
			NSGraphicsContext.CurrentContext = previousContext;
			previousContext = null;
		}

		public void Draw (CGRect rect)
		{
			DrawInRect (rect, CGRect.Empty, NSCompositingOperation.SourceOver, 1);
		}

		/// <summary>Draws the fromRect part (image points, origin bottom left; empty for all) unscaled at point.</summary>
		public void Draw (CGPoint point, CGRect fromRect, NSCompositingOperation op, nfloat delta)
		{
			DrawInRect (new CGRect (point, fromRect == CGRect.Empty ? Size : fromRect.Size), fromRect, op, delta);
		}

		/// <summary>Draws the srcRect part (image points, origin bottom left; empty for all) scaled into dstRect.</summary>
		public void DrawInRect (CGRect dstRect, CGRect srcRect, NSCompositingOperation operation, nfloat delta)
		{
			var context = NSGraphicsContext.CurrentContext?.CGContext;
			if (context == null)
				return;
			var pixels = CGImage;
			if (srcRect == CGRect.Empty)
				srcRect = new CGRect (CGPoint.Empty, Size);
			var scaleX = (double)pixels.Width / (double)Size.Width;
			var scaleY = (double)pixels.Height / (double)Size.Height;
			var source = SKRect.Create ((float)(srcRect.X * scaleX), (float)((Size.Height - srcRect.Y - srcRect.Height) * scaleY),
				(float)(srcRect.Width * scaleX), (float)(srcRect.Height * scaleY));
			context.DrawImage (pixels, source, dstRect, BlendMode (operation), delta);
		}

		static SKBlendMode BlendMode (NSCompositingOperation operation)
		{
			switch (operation) {
			case NSCompositingOperation.Copy: return SKBlendMode.Src;
			case NSCompositingOperation.DestinationOut: return SKBlendMode.DstOut;
			default: return SKBlendMode.SrcOver;
			}
		}
	}

	public class NSBitmapImageRep : NSObject
	{
		public static readonly NSString CompressionFactor = new NSString ("NSImageCompressionFactor");
		public static readonly NSString Progressive = new NSString ("NSImageProgressive");

		/// <summary>Always an 8-bit RGBA premultiplied bitmap of width × height, transparent at first.</summary>
		public NSBitmapImageRep (IntPtr planes, nint width, nint height, nint bps, nint spp, bool alpha, bool isPlanar, NSString colorSpaceName, nint rBytes, nint pBits)
		{
			Size = new CGSize (width, height);
			Context = CreateContext (Size);
		}

		internal CGBitmapContext Context { get; }

		/// <summary>A transparent bitmap context of the size in pixels.</summary>
		internal static CGBitmapContext CreateContext (CGSize size) =>
			new CGBitmapContext (null, (nint)Math.Round ((double)size.Width), (nint)Math.Round ((double)size.Height), 8, 0, CGColorSpace.CreateDeviceRGB (), CGImageAlphaInfo.PremultipliedLast);

		/// <summary>The size in points; setting it leaves the pixels as they are.</summary>
		public CGSize Size { get; set; }

		public CGImage CGImage => Context.ToImage ();

		/// <summary>The encoded JPEG file, its quality from CompressionFactor (0..1).</summary>
		public NSData RepresentationUsingTypeProperties (NSBitmapImageFileType storageType, NSDictionary properties)
		{
			var factor = properties?.ObjectForKey (CompressionFactor) as NSNumber;
			return new NSData (ImageCodec.Encode (CGImage, UTType.JPEG, factor == null ? 90 : (int)Math.Round (Math.Clamp (factor.DoubleValue, 0, 1) * 100)));
		}
	}

	public class NSGraphicsContext : NSObject
	{
		[ThreadStatic]
		static NSGraphicsContext current;

		internal NSGraphicsContext (CGContext context) { CGContext = context; }

		/// <summary>Where drawing goes on this thread; null draws nothing.</summary>
		public static NSGraphicsContext CurrentContext {
			get => current;
			set => current = value;
		}

		public static NSGraphicsContext FromBitmap (NSBitmapImageRep bitmapRep) => new NSGraphicsContext (bitmapRep.Context);

		public CGContext CGContext { get; }

		public CGContext GraphicsPort => CGContext;

		/// <summary>Saves the clip, CTM and colours.</summary>
		public void SaveGraphicsState ()
		{
			CGContext.SaveState ();
		}

		public void RestoreGraphicsState ()
		{
			CGContext.RestoreState ();
		}
	}

	public class NSAffineTransform : NSObject
	{
		public NSAffineTransform () { TransformStruct = CGAffineTransform.MakeIdentity (); }

		public CGAffineTransform TransformStruct { get; set; }

		/// <summary>Prepends a translation: it applies to points before the transform so far.</summary>
		public void Translate (nfloat deltaX, nfloat deltaY)
		{
			TransformStruct = CGAffineTransform.Multiply (new CGAffineTransform (1, 0, 0, 1, deltaX, deltaY), TransformStruct);
		}

		/// <summary>Prepends a counter-clockwise rotation: it applies to points before the transform so far.</summary>
		public void RotateByDegrees (nfloat angle)
		{
			TransformStruct = CGAffineTransform.Multiply (CGAffineTransform.MakeRotation (angle * (nfloat)Math.PI / 180), TransformStruct);
		}

		/// <summary>The transform then applies after this one.</summary>
		public void AppendTransform (NSAffineTransform transform)
		{
			TransformStruct = CGAffineTransform.Multiply (TransformStruct, transform.TransformStruct);
		}

		/// <summary>Concatenates onto the current context's CTM.</summary>
		public void Concat ()
		{
			NSGraphicsContext.CurrentContext?.CGContext.ConcatCTM (TransformStruct);
		}
	}

	public class NSBezierPath : NSObject
	{
		readonly SKPath path = new SKPath ();

		public nfloat LineWidth { get; set; } = 1;

		public static NSBezierPath FromRoundedRect (CGRect rect, nfloat xRadius, nfloat yRadius)
		{
			var roundedRect = new NSBezierPath ();
			roundedRect.path.AddRoundRect (CGContext.ToSK (rect), (float)xRadius, (float)yRadius);
			return roundedRect;
		}

		public void MoveTo (CGPoint point)
		{
			path.MoveTo ((float)point.X, (float)point.Y);
		}

		public void LineTo (CGPoint point)
		{
			path.LineTo ((float)point.X, (float)point.Y);
		}

		public void AppendPathWithOvalInRect (CGRect rect)
		{
			path.AddOval (CGContext.ToSK (rect));
		}

		/// <summary>With the current context's stroke colour.</summary>
		public void Stroke ()
		{
			var context = NSGraphicsContext.CurrentContext?.CGContext;
			context?.StrokePath (path, context.StrokeColor, LineWidth);
		}

		/// <summary>With the current context's fill colour.</summary>
		public void Fill ()
		{
			var context = NSGraphicsContext.CurrentContext?.CGContext;
			context?.FillPath (path, context.FillColor);
		}
	}

	/// <summary>Holds nothing: no pointer is shown here.</summary>
	public class NSCursor : NSObject
	{
		public NSCursor (NSImage newImage, CGPoint aPoint) { }

		public static NSCursor ArrowCursor { get; } = new NSCursor (null, CGPoint.Empty);

		public void Set () { }
	}
}
