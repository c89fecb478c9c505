/*
 * Holds a width, height and colour fixed at construction; STYLE_MENU_STYLE is a shared preset of
 * 100 by 100 in light gray.
 */
using AppKit;

namespace PhotoEraser.Mac
{
	public class Style
	{
		private int _width;
		private int _height;
		private NSColor _color;

		public static Style STYLE_MENU_STYLE = new Style(100, 100, NSColor.LightGray);

		public Style(int imageWidth, int imageHeight, NSColor imageColor)
		{
			_width = imageWidth;
			_height = imageHeight;
			_color = imageColor;
		}

		public int Width
		{
			get
			{
				return _width;
			}
		}

		public int Height
		{
			get
			{
				return _height;
			}
		}


		public NSColor Color
		{
			get
			{
				return _color;
			}
		}


	}
}
