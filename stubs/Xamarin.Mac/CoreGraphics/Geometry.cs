// Stand-in for Apple's CoreGraphics framework: points, sizes, rectangles and affine transforms,
// with CoreGraphics' origin at the bottom left.
using System;

namespace CoreGraphics
{
	public struct CGPoint : IEquatable<CGPoint>
	{
		public static readonly CGPoint Empty;

		public nfloat X;
		public nfloat Y;

		public CGPoint (nfloat x, nfloat y) { X = x; Y = y; }
		public CGPoint (double x, double y) { X = (nfloat)x; Y = (nfloat)y; }

		public bool IsEmpty => X == 0 && Y == 0;

		public static bool operator == (CGPoint a, CGPoint b) => a.X == b.X && a.Y == b.Y;
		public static bool operator != (CGPoint a, CGPoint b) => !(a == b);
		public bool Equals (CGPoint other) => this == other;
		public override bool Equals (object obj) => obj is CGPoint p && this == p;
		public override int GetHashCode () => HashCode.Combine (X, Y);
		public override string ToString () => $"{{{X}, {Y}}}";
	}

	public struct CGSize : IEquatable<CGSize>
	{
		public static readonly CGSize Empty;

		public nfloat Width;
		public nfloat Height;

		public CGSize (nfloat width, nfloat height) { Width = width; Height = height; }
		public CGSize (double width, double height) { Width = (nfloat)width; Height = (nfloat)height; }

		internal bool IsEmpty => Width == 0 && Height == 0;

		public static bool operator == (CGSize a, CGSize b) => a.Width == b.Width && a.Height == b.Height;
		public static bool operator != (CGSize a, CGSize b) => !(a == b);
		public bool Equals (CGSize other) => this == other;
		public override bool Equals (object obj) => obj is CGSize s && this == s;
		public override int GetHashCode () => HashCode.Combine (Width, Height);
		public override string ToString () => $"{{{Width}, {Height}}}";
	}

	public struct CGRect
	{
		public static readonly CGRect Empty;

		internal CGPoint Location;
		public CGSize Size;

		public CGRect (nfloat x, nfloat y, nfloat width, nfloat height)
		{
			Location = new CGPoint (x, y);
			Size = new CGSize (width, height);
		}

		public CGRect (double x, double y, double width, double height) : this ((nfloat)x, (nfloat)y, (nfloat)width, (nfloat)height) { }

		public CGRect (CGPoint location, CGSize size) { Location = location; Size = size; }

		public static CGRect FromLTRB (nfloat left, nfloat top, nfloat right, nfloat bottom) => new CGRect (left, top, right - left, bottom - top);

		public nfloat X { get => Location.X; set => Location.X = value; }
		public nfloat Y { get => Location.Y; set => Location.Y = value; }
		public nfloat Width { get => Size.Width; set => Size.Width = value; }
		public nfloat Height { get => Size.Height; set => Size.Height = value; }

		internal nfloat GetMinX () => Width < 0 ? X + Width : X;
		internal nfloat GetMinY () => Height < 0 ? Y + Height : Y;
		internal nfloat GetMaxX () => Width < 0 ? X : X + Width;
		internal nfloat GetMaxY () => Height < 0 ? Y : Y + Height;
		public nfloat GetMidX () => X + Width / 2;
		public nfloat GetMidY () => Y + Height / 2;

		/// <summary>
		/// A negative width or height counts as empty here; CGRectIsEmpty is false for those and
		/// true only for zero sizes or the null rect.
		/// </summary>
		public bool IsEmpty => Width <= 0 || Height <= 0;

		public bool Contains (CGPoint point) => point.X >= GetMinX () && point.X < GetMaxX () && point.Y >= GetMinY () && point.Y < GetMaxY ();

		public static bool operator == (CGRect a, CGRect b) => a.Location == b.Location && a.Size == b.Size;
		public static bool operator != (CGRect a, CGRect b) => !(a == b);
		public override bool Equals (object obj) => obj is CGRect r && this == r;
		public override int GetHashCode () => HashCode.Combine (Location, Size);
	}

	/// <summary>Maps (x, y) to (xx*x + xy*y + x0, yx*x + yy*y + y0).</summary>
	public struct CGAffineTransform
	{
		internal nfloat xx, yx, xy, yy, x0, y0;

		public CGAffineTransform (nfloat xx, nfloat yx, nfloat xy, nfloat yy, nfloat x0, nfloat y0)
		{
			this.xx = xx; this.yx = yx; this.xy = xy; this.yy = yy; this.x0 = x0; this.y0 = y0;
		}

		internal static CGAffineTransform MakeIdentity () => new CGAffineTransform (1, 0, 0, 1, 0, 0);

		public static CGAffineTransform MakeRotation (nfloat angle)
		{
			var cos = (nfloat)Math.Cos (angle);
			var sin = (nfloat)Math.Sin (angle);
			return new CGAffineTransform (cos, sin, -sin, cos, 0, 0);
		}

		internal CGPoint TransformPoint (CGPoint point) => new CGPoint (xx * point.X + xy * point.Y + x0, yx * point.X + yy * point.Y + y0);

		/// <summary>The bounding box of the transformed corners.</summary>
		public CGRect TransformRect (CGRect rect)
		{
			var corners = new[] {
				TransformPoint (new CGPoint (rect.GetMinX (), rect.GetMinY ())), TransformPoint (new CGPoint (rect.GetMaxX (), rect.GetMinY ())),
				TransformPoint (new CGPoint (rect.GetMinX (), rect.GetMaxY ())), TransformPoint (new CGPoint (rect.GetMaxX (), rect.GetMaxY ())),
			};
			nfloat minX = nfloat.MaxValue, minY = nfloat.MaxValue, maxX = nfloat.MinValue, maxY = nfloat.MinValue;
			foreach (var c in corners) {
				minX = nfloat.Min (minX, c.X); minY = nfloat.Min (minY, c.Y);
				maxX = nfloat.Max (maxX, c.X); maxY = nfloat.Max (maxY, c.Y);
			}
			return new CGRect (minX, minY, maxX - minX, maxY - minY);
		}

		/// <summary>This transform followed by b.</summary>
		internal static CGAffineTransform Multiply (CGAffineTransform a, CGAffineTransform b) => new CGAffineTransform (
			a.xx * b.xx + a.yx * b.xy, a.xx * b.yx + a.yx * b.yy,
			a.xy * b.xx + a.yy * b.xy, a.xy * b.yx + a.yy * b.yy,
			a.x0 * b.xx + a.y0 * b.xy + b.x0, a.x0 * b.yx + a.y0 * b.yy + b.y0);
	}
}
