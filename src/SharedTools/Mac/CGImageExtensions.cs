/*
 * Copies a CGImage's pixel width and height into two int ref arguments.
 */
using CoreGraphics;

namespace SharedTools.Mac
{
	public static class CGImageExtensions
	{
		public static void GetSize(this CGImage image, ref int width, ref int height)
		{
			width = (int)image.Width;
			height = (int)image.Height;
		}
	}
}
