// Stand-in for Apple's CoreAnimation framework: layers hold their properties; nothing is composited.
using CoreGraphics;
using Foundation;
using System.Collections.Generic;

namespace CoreAnimation
{
	public class CALayer : NSObject
	{
		readonly List<CALayer> sublayers = new List<CALayer> ();

		public static readonly string GravityResizeAspectFill = "resizeAspectFill";

		public CGColor BackgroundColor { get; set; }
		public CGColor BorderColor { get; set; }
		public nfloat BorderWidth { get; set; }
		public CGRect Frame { get; set; }
		/// <summary>
		/// Derived from Frame and read-only here, whereas in CoreAnimation bounds is settable and
		/// frame follows from it.
		/// </summary>
		public CGRect Bounds => new CGRect (0, 0, Frame.Width, Frame.Height);
		public CGImage Contents { get; set; }
		public string ContentsGravity { get; set; }

		public void AddSublayer (CALayer layer) => sublayers.Add (layer);
	}

	public class CAGradientLayer : CALayer
	{
		public CGColor[] Colors { get; set; }
	}

	public static class CATransaction
	{
		public static bool DisableActions { get; set; }

		public static void Begin () { }

		public static void Commit () { }
	}
}
