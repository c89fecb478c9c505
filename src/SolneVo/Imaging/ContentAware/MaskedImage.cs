using System;
using SolneVo.Imaging.Utils;

namespace SolneVo.Imaging.ContentAware
{
	/// <summary>
	/// An image, indexed [x, y], with a mask of the same size marking the pixels to be filled (true).
	/// While inpainting runs, the masked pixels hold the current estimate of the fill.
	/// </summary>
	public class MaskedImage
	{
		public MaskedImage(Bgra8[,] image, bool[,] mask)
		{
			if (image.GetLength(0) != mask.GetLength(0) || image.GetLength(1) != mask.GetLength(1))
				throw new ArgumentException("The mask must have the size of the image.", nameof(mask));
			Image = image;
			Mask = mask;
		}

		public Bgra8[,] Image { get; }

		internal bool[,] Mask { get; }

		internal int Width => Image.GetLength(0);

		internal int Height => Image.GetLength(1);

		internal bool HasHole()
		{
			foreach (bool masked in Mask)
				if (masked)
					return true;
			return false;
		}

		/// <summary>
		/// Whether the patch of the given radius centred at (x, y) lies inside the image and has no masked pixel.
		/// </summary>
		internal bool IsKnownPatch(int x, int y, int radius)
		{
			if (x < radius || y < radius || x >= Width - radius || y >= Height - radius)
				return false;
			for (int v = y - radius; v <= y + radius; v++)
				for (int u = x - radius; u <= x + radius; u++)
					if (Mask[u, v])
						return false;
			return true;
		}

		internal bool HasKnownPatch(int radius)
		{
			for (int y = radius; y < Height - radius; y++)
				for (int x = radius; x < Width - radius; x++)
					if (IsKnownPatch(x, y, radius))
						return true;
			return false;
		}

		/// <summary>
		/// Half-size copy: each pixel is the mean of its 2x2 block, masked when any pixel of the block is.
		/// </summary>
		internal MaskedImage Downsample()
		{
			int width = (Width + 1) / 2, height = (Height + 1) / 2;
			var image = new Bgra8[width, height];
			var mask = new bool[width, height];
			for (int y = 0; y < height; y++)
				for (int x = 0; x < width; x++)
				{
					int b = 0, g = 0, r = 0, a = 0, n = 0;
					for (int v = 2 * y; v < Math.Min(2 * y + 2, Height); v++)
						for (int u = 2 * x; u < Math.Min(2 * x + 2, Width); u++)
						{
							Bgra8 c = Image[u, v];
							b += c.B; g += c.G; r += c.R; a += c.A;
							n++;
							mask[x, y] |= Mask[u, v];
						}
					image[x, y] = new Bgra8 { B = (byte)((b + n / 2) / n), G = (byte)((g + n / 2) / n), R = (byte)((r + n / 2) / n), A = (byte)((a + n / 2) / n) };
				}
			return new MaskedImage(image, mask);
		}

		/// <summary>
		/// The largest number of steps, to any of the 8 neighbours, from a masked pixel to the nearest unmasked one.
		/// </summary>
		internal int HoleDepth()
		{
			int far = Width + Height, depth = 0;
			var steps = new int[Width, Height];
			int At(int u, int v) => u >= 0 && v >= 0 && u < Width && v < Height ? steps[u, v] : far;
			// Distance transform: a forward and a backward raster scan, each looking at the four neighbours it has visited.
			for (int pass = 0; pass < 2; pass++)
				for (int n = 0; n < Width * Height; n++)
				{
					int s = pass == 0 ? 1 : -1, k = pass == 0 ? n : Width * Height - 1 - n, x = k % Width, y = k / Width;
					if (!Mask[x, y])
						continue;
					int fewest = Math.Min(Math.Min(At(x - s, y), At(x - 1, y - s)), Math.Min(At(x, y - s), At(x + 1, y - s)));
					steps[x, y] = Math.Min(pass == 0 ? far : steps[x, y], fewest + 1);
					if (pass == 1)
						depth = Math.Max(depth, steps[x, y]);
				}
			return depth;
		}
	}
}
