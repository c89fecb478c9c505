// Stand-in for Apple's CoreGraphics framework: drawing contexts that draw into RGBA bitmaps
// through SkiaSharp, with CoreGraphics' bottom-left origin, clips, masks and gradients.
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using SkiaSharp;

namespace CoreGraphics
{
	public class CGContext : IDisposable
	{
		/// <summary>What SaveState keeps besides the canvas' own clip and matrix.</summary>
		class State
		{
			public CGColor FillColor = new CGColor (0, 0, 0, 1);
			public CGColor StrokeColor = new CGColor (0, 0, 0, 1);
			public CGInterpolationQuality InterpolationQuality;
			/// <summary>Each mask image with the matrix that draws it upright into its rect.</summary>
			public List<(SKImage Image, SKMatrix Matrix, SKRect Rect)> Masks = new List<(SKImage, SKMatrix, SKRect)> ();

			public State Copy () => new State { FillColor = FillColor, StrokeColor = StrokeColor, InterpolationQuality = InterpolationQuality, Masks = new List<(SKImage, SKMatrix, SKRect)> (Masks) };
		}

		readonly SKCanvas canvas;
		readonly SKPath path = new SKPath ();
		readonly Stack<State> saved = new Stack<State> ();
		State state = new State ();

		/// <summary>Draws into the bitmap with the y axis flipped, so user space has its origin at the bottom left.</summary>
		internal CGContext (SKBitmap bitmap)
		{
			Bitmap = bitmap;
			canvas = new SKCanvas (bitmap);
			var flip = new SKMatrix (1, 0, 0, 0, -1, bitmap.Height, 0, 0, 1);
			canvas.SetMatrix (in flip);
		}

		internal SKBitmap Bitmap { get; }

		internal CGColor FillColor { get => state.FillColor; set => state.FillColor = value; }
		internal CGColor StrokeColor { get => state.StrokeColor; set => state.StrokeColor = value; }

		public CGInterpolationQuality InterpolationQuality {
			get => state.InterpolationQuality;
			set => state.InterpolationQuality = value;
		}

		SKSamplingOptions Sampling => state.InterpolationQuality == CGInterpolationQuality.High ? new SKSamplingOptions (SKFilterMode.Linear, SKMipmapMode.Linear)
			: new SKSamplingOptions (SKFilterMode.Linear);

		internal void SaveState ()
		{
			canvas.Save ();
			saved.Push (state.Copy ());
		}

		internal void RestoreState ()
		{
			if (saved.Count == 0)
				return;
			canvas.Restore ();
			state = saved.Pop ();
		}

		/// <summary>The transform applies to points before the current CTM.</summary>
		internal void ConcatCTM (CGAffineTransform transform)
		{
			var matrix = new SKMatrix ((float)transform.xx, (float)transform.xy, (float)transform.x0, (float)transform.yx, (float)transform.yy, (float)transform.y0, 0, 0, 1);
			canvas.Concat (in matrix);
		}

		internal static SKRect ToSK (CGRect rect) => SKRect.Create ((float)rect.X, (float)rect.Y, (float)rect.Width, (float)rect.Height);

		static SKPoint ToSK (CGPoint point) => new SKPoint ((float)point.X, (float)point.Y);

		/// <summary>Maps (0, 0, width, height) with row 0 on top onto the rect upright in user space.</summary>
		static SKMatrix Upright (CGRect rect) => SKMatrix.CreateTranslation ((float)rect.X, (float)(rect.Y + rect.Height)).PreConcat (SKMatrix.CreateScale (1, -1));

		/// <summary>Runs the drawing; under masks it goes through a layer that each mask's alpha then cuts.</summary>
		void Draw (Action<SKCanvas> draw)
		{
			if (state.Masks.Count == 0) {
				draw (canvas);
				return;
			}
			canvas.SaveLayer ();
			draw (canvas);
			using (var paint = new SKPaint { BlendMode = SKBlendMode.DstIn }) {
				foreach (var mask in state.Masks) {
					canvas.Save ();
					canvas.SetMatrix (in mask.Matrix);
					canvas.DrawImage (mask.Image, mask.Rect, Sampling, paint);
					canvas.Restore ();
				}
			}
			canvas.Restore ();
		}

		internal void FillPath (SKPath path, CGColor color)
		{
			using (var paint = color.CreatePaint ())
				Draw (c => c.DrawPath (path, paint));
		}

		internal void StrokePath (SKPath path, CGColor color, nfloat lineWidth)
		{
			using (var paint = color.CreatePaint ()) {
				paint.Style = SKPaintStyle.Stroke;
				paint.StrokeWidth = (float)lineWidth;
				Draw (c => c.DrawPath (path, paint));
			}
		}

		/// <summary>Draws the source part (pixels, row 0 on top) of the image upright into rect; an empty image draws nothing.</summary>
		internal void DrawImage (CGImage image, SKRect source, CGRect rect, SKBlendMode blendMode, nfloat alpha)
		{
			if (image.Image == null)
				return;
			using (var paint = new SKPaint { BlendMode = blendMode, Color = SKColors.White.WithAlpha ((byte)Math.Round (Math.Clamp ((double)alpha, 0, 1) * 255)) }) {
				Draw (c => {
					c.Save ();
					var upright = Upright (rect);
					c.Concat (in upright);
					c.DrawImage (image.Image, source, SKRect.Create ((float)rect.Width, (float)rect.Height), Sampling, paint);
					c.Restore ();
				});
			}
		}

		public void DrawImage (CGRect rect, CGImage image)
		{
			DrawImage (image, SKRect.Create (image.Bitmap.Width, image.Bitmap.Height), rect, SKBlendMode.SrcOver, 1);
		}

		/// <summary>Limits drawing to rect, weighted by the mask's alpha scaled into it, until the state is restored.</summary>
		public void ClipToMask (CGRect rect, CGImage mask)
		{
			canvas.ClipRect (ToSK (rect), SKClipOperation.Intersect, true);
			state.Masks.Add ((mask.Image, canvas.TotalMatrix.PreConcat (Upright (rect)), SKRect.Create ((float)rect.Width, (float)rect.Height)));
		}

		public void AddEllipseInRect (CGRect rect)
		{
			path.AddOval (ToSK (rect));
		}

		/// <summary>Intersects the clip with the current path and clears it; an empty path leaves the clip as it is.</summary>
		public void Clip ()
		{
			if (path.IsEmpty)
				return;
			canvas.ClipPath (path, SKClipOperation.Intersect, true);
			path.Reset ();
		}

		void DrawGradient (SKShader shader)
		{
			using (var paint = new SKPaint { IsAntialias = true, Shader = shader })
				Draw (c => c.DrawPaint (paint));
		}

		public void DrawLinearGradient (CGGradient gradient, CGPoint startPoint, CGPoint endPoint, CGGradientDrawingOptions options)
		{
			DrawGradient (gradient.CreateShader (options, (colors, stops) =>
				SKShader.CreateLinearGradient (ToSK (startPoint), ToSK (endPoint), colors, stops, SKShaderTileMode.Clamp)));
		}

		public void DrawRadialGradient (CGGradient gradient, CGPoint startCenter, nfloat startRadius, CGPoint endCenter, nfloat endRadius, CGGradientDrawingOptions options)
		{
			DrawGradient (gradient.CreateShader (options, (colors, stops) =>
				SKShader.CreateTwoPointConicalGradient (ToSK (startCenter), (float)startRadius, ToSK (endCenter), (float)endRadius, colors, stops, SKShaderTileMode.Clamp)));
		}

		public void Dispose ()
		{
			canvas.Dispose ();
			path.Dispose ();
			Bitmap.Dispose ();
		}
	}

	/// <summary>An 8-bit RGBA premultiplied bitmap; row 0 in memory is the top row of the picture.</summary>
	public class CGBitmapContext : CGContext
	{
		/// <summary>With data the context draws straight into that array, whose bytes are the starting picture.</summary>
		public CGBitmapContext (byte[] data, nint width, nint height, nint bitsPerComponent, nint bytesPerRow, CGColorSpace colorSpace, CGImageAlphaInfo bitmapInfo)
			: base (CreateBitmap (data, (int)width, (int)height, (int)bytesPerRow))
		{
		}

		static SKBitmap CreateBitmap (byte[] data, int width, int height, int bytesPerRow)
		{
			var info = new SKImageInfo (width, height, SKColorType.Rgba8888, SKAlphaType.Premul);
			var rowBytes = bytesPerRow > 0 ? bytesPerRow : info.RowBytes;
			if (data == null) {
				var own = new SKBitmap (info, rowBytes);
				own.Erase (SKColors.Transparent);
				return own;
			}
			if (data.Length < rowBytes * height)
				throw new ArgumentException ("The data is smaller than bytesPerRow × height.", nameof (data));
			var pin = GCHandle.Alloc (data, GCHandleType.Pinned);
			var bitmap = new SKBitmap ();
			bitmap.InstallPixels (info, pin.AddrOfPinnedObject (), rowBytes, (address, context) => pin.Free ());
			return bitmap;
		}

		/// <summary>A copy of the picture as it is now.</summary>
		public CGImage ToImage () => new CGImage (Bitmap.Copy ());
	}
}
