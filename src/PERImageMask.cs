using System;
using System.Collections.Generic;
using System.Linq;
using CoreGraphics;
using PhotoEditor.Shared;
using SolneVo.Imaging;

namespace PhotoEraser.Mac
{
	/// <summary>
	/// The selection of the select and erase tool, one value per image pixel, x and y counted from
	/// the bottom left as the tools get them. Strokes paint round brushes; in erase mode they take
	/// the selection away.
	/// </summary>
	public class PERImageMask
	{
		readonly int _width;
		readonly int _height;
		readonly bool[,] _mask;
		readonly List<CGPoint> _path = new List<CGPoint>();
		bool _eraseMode;

		public PERImageMask(int width, int height)
		{
			_width = width;
			_height = height;
			_mask = new bool[width, height];
		}

		public void SetEraseMode(bool eraseMode)
		{
			_eraseMode = eraseMode;
		}

		/// <summary>
		/// Starts a new outline at the point and paints a brush of that diameter there.
		/// </summary>
		public void MoveToPoint(int x, int y, int size)
		{
			_path.Clear();
			_path.Add(new CGPoint(x, y));
			Stamp(x, y, size);
		}

		/// <summary>
		/// Paints a stroke of that diameter from the last point to this one.
		/// </summary>
		public void AddPathToPoint(int x, int y, int size)
		{
			var last = _path.Count > 0 ? _path[_path.Count - 1] : new CGPoint(x, y);
			int steps = (int)Math.Max(Math.Abs(x - last.X), Math.Abs(y - last.Y));
			for (int i = 1; i <= steps; i++)
				Stamp((int)Math.Round(last.X + (x - last.X) * i / steps), (int)Math.Round(last.Y + (y - last.Y) * i / steps), size);
			Stamp(x, y, size);
			_path.Add(new CGPoint(x, y));
		}

		/// <summary>
		/// Fills the outline traced since the last MoveToPoint, closed back to its start.
		/// </summary>
		public void FillPath()
		{
			for (int y = 0; y < _height; y++)
			{
				var crossings = new List<double>();
				for (int i = 0; i < _path.Count; i++)
				{
					var a = _path[i];
					var b = _path[(i + 1) % _path.Count];
					double scanY = y + 0.5;
					if ((a.Y <= scanY) != (b.Y <= scanY))
						crossings.Add(a.X + (scanY - a.Y) * (b.X - a.X) / (b.Y - a.Y));
				}
				crossings.Sort();
				for (int i = 0; i + 1 < crossings.Count; i += 2)
				{
					for (int x = Math.Max(0, (int)Math.Ceiling(crossings[i] - 0.5)); x <= Math.Min(_width - 1, (int)Math.Floor(crossings[i + 1] - 0.5)); x++)
						_mask[x, y] = !_eraseMode;
				}
			}
		}

		void Stamp(int centerX, int centerY, int size)
		{
			double radius = Math.Max(size, 1) / 2.0;
			int reach = (int)Math.Ceiling(radius);
			for (int y = Math.Max(0, centerY - reach); y <= Math.Min(_height - 1, centerY + reach); y++)
			{
				for (int x = Math.Max(0, centerX - reach); x <= Math.Min(_width - 1, centerX + reach); x++)
				{
					if ((x - centerX) * (x - centerX) + (y - centerY) * (y - centerY) <= radius * radius)
						_mask[x, y] = !_eraseMode;
				}
			}
		}

		public void Clear()
		{
			Array.Clear(_mask, 0, _mask.Length);
			_path.Clear();
		}

		public bool[,] ToBool()
		{
			return (bool[,])_mask.Clone();
		}

		public bool IsMaskEmpty
		{
			get { return !_mask.Cast<bool>().Any(selected => selected); }
		}

		/// <summary>
		/// The overlay the canvas shows over the photo: the selection in translucent red.
		/// </summary>
		public CGImage GetImage()
		{
			return Render(new byte[] { 128, 0, 0, 128 }, new byte[] { 0, 0, 0, 0 });
		}

		/// <summary>
		/// The selection as a grey image, white where selected.
		/// </summary>
		public CGImage GetGrayscaleImage()
		{
			return Render(new byte[] { 255, 255, 255, 255 }, new byte[] { 0, 0, 0, 255 });
		}

		/// <summary>
		/// Selects the pixels that are light in the grey image.
		/// </summary>
		public void SetGrayscaleImage(CGImage image)
		{
			var pixels = image.ToBGRA8(_width, _height);
			for (int y = 0; y < _height; y++)
			{
				for (int x = 0; x < _width; x++)
					_mask[x, y] = pixels[x, y].R + pixels[x, y].G + pixels[x, y].B >= 3 * 128;
			}
		}

		/// <summary>
		/// An image of the mask in two premultiplied RGBA colours.
		/// </summary>
		CGImage Render(byte[] selected, byte[] unselected)
		{
			var data = new byte[_width * _height * 4];
			for (int y = 0; y < _height; y++)
			{
				for (int x = 0; x < _width; x++)
					Array.Copy(_mask[x, y] ? selected : unselected, 0, data, ((_height - 1 - y) * _width + x) * 4, 4);
			}
			using (var context = CGBitmapContextExtensions.CreateRgbaBitmapContext(_width, _height, ref data))
				return context.ToImage();
		}
	}
}
