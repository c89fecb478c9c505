// Stand-in for Apple's CoreGraphics framework: colours, colour spaces and gradients, turned
// into SkiaSharp paints and shaders for drawing.
using System;
using System.Linq;
using SkiaSharp;

namespace CoreGraphics
{
	public class CGColorSpace
	{
		public static CGColorSpace CreateDeviceRGB () => new CGColorSpace ();
	}

	public enum CGImageAlphaInfo { PremultipliedLast = 1 }

	public enum CGInterpolationQuality { High = 4 }

	[Flags]
	public enum CGGradientDrawingOptions { DrawsBeforeStartLocation = 1 }

	/// <summary>An RGBA colour (components 0..1), or a pattern that tiles an image.</summary>
	public class CGColor
	{
		internal readonly double R, G, B, A;
		internal readonly CGImage Pattern;

		internal CGColor (double r, double g, double b, double a)
		{
			R = r; G = g; B = b; A = a;
		}

		internal CGColor (CGImage pattern) : this (0, 0, 0, 1) { Pattern = pattern; }

		internal SKColor ToSKColor () => new SKColor (ToByte (R), ToByte (G), ToByte (B), ToByte (A));

		static byte ToByte (double component) => (byte)Math.Round (Math.Clamp (component, 0, 1) * 255);

		/// <summary>A paint of this colour; a pattern's image is tiled upright from the user-space origin.</summary>
		internal SKPaint CreatePaint ()
		{
			var paint = new SKPaint { IsAntialias = true, Color = ToSKColor () };
			if (Pattern != null) {
				var upright = SKMatrix.CreateScale (1, -1).PostConcat (SKMatrix.CreateTranslation (0, Pattern.Bitmap.Height));
				paint.Shader = SKShader.CreateImage (Pattern.Image, SKShaderTileMode.Repeat, SKShaderTileMode.Repeat, upright);
			}
			return paint;
		}
	}

	public class CGGradient
	{
		readonly CGColor[] colors;
		readonly float[] locations;

		/// <summary>Without locations the colours are spread evenly from 0 to 1.</summary>
		public CGGradient (CGColorSpace colorspace, CGColor[] colors, nfloat[] locations)
		{
			this.colors = colors;
			this.locations = locations?.Select (l => (float)l).ToArray ()
				?? Enumerable.Range (0, colors.Length).Select (i => colors.Length == 1 ? 0f : (float)i / (colors.Length - 1)).ToArray ();
		}

		/// <summary>
		/// Makes a clamped shader through the factory; hard stops to transparent leave unpainted what
		/// lies past the end and, without DrawsBeforeStartLocation, before the start.
		/// </summary>
		internal SKShader CreateShader (CGGradientDrawingOptions options, Func<SKColor[], float[], SKShader> factory)
		{
			var skColors = colors.Select (c => c.ToSKColor ()).ToList ();
			var stops = locations.ToList ();
			if ((options & CGGradientDrawingOptions.DrawsBeforeStartLocation) == 0) {
				skColors.InsertRange (0, new[] { SKColors.Transparent, skColors [0] });
				stops.InsertRange (0, new[] { 0f, 0f });
			}
			skColors.AddRange (new[] { skColors [skColors.Count - 1], SKColors.Transparent });
			stops.AddRange (new[] { 1f, 1f });
			return factory (skColors.ToArray (), stops.ToArray ());
		}
	}
}
