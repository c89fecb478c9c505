using CoreGraphics;

namespace PhotoEditor.Shared
{
	/// <summary>
	/// 8-bit RGBA bitmap contexts, premultiplied, the first bytes holding the top row.
	/// </summary>
	public static class CGBitmapContextExtensions
	{
		public static CGBitmapContext CreateRgbaBitmapContext(int width, int height)
		{
			byte[] data = null;
			return CreateRgbaBitmapContext(width, height, ref data);
		}

		/// <summary>
		/// Draws into data, which is made when null.
		/// </summary>
		public static CGBitmapContext CreateRgbaBitmapContext(int width, int height, ref byte[] data)
		{
			if (data == null)
				data = new byte[width * height * 4];
			return new CGBitmapContext(data, width, height, 8, width * 4, CGColorSpace.CreateDeviceRGB(), CGImageAlphaInfo.PremultipliedLast);
		}
	}
}
