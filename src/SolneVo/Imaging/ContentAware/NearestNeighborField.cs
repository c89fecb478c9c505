using System;
using System.Collections.Generic;
using SolneVo.Imaging.Utils;

namespace SolneVo.Imaging.ContentAware
{
	/// <summary>
	/// PatchMatch nearest-neighbour field (Barnes et al. 2009) of a masked image onto itself: for every patch that
	/// overlaps the hole it keeps the centre of the most similar patch made of known pixels only, found by propagation
	/// and random search, and it fills the hole from those matches.
	/// </summary>
	internal class NearestNeighborField
	{
		readonly MaskedImage image;
		readonly int radius;
		readonly Random random;
		// The field covers the box [left, left + width) x [top, top + height) around the hole; cells are [x - left, y - top].
		readonly int left, top, width, height;
		readonly bool[,] overlapsHole;
		readonly Offset[,] match;
		readonly int[,] distance;
		// While the hole is filled from its edge: the pixels not filled yet, which distances leave out.
		bool[,] unfilled;

		/// <summary>
		/// Starts from the matches of the field of the half-size level, doubled, where it has usable ones, else from
		/// random matches.
		/// </summary>
		internal NearestNeighborField(MaskedImage image, int radius, Random random, NearestNeighborField coarser)
		{
			this.image = image;
			this.radius = radius;
			this.random = random;
			int minX = image.Width, minY = image.Height, maxX = -1, maxY = -1;
			for (int y = 0; y < image.Height; y++)
				for (int x = 0; x < image.Width; x++)
					if (image.Mask[x, y])
					{
						minX = Math.Min(minX, x); maxX = Math.Max(maxX, x);
						minY = Math.Min(minY, y); maxY = Math.Max(maxY, y);
					}
			left = Math.Max(minX - radius, 0);
			top = Math.Max(minY - radius, 0);
			width = Math.Min(maxX + radius, image.Width - 1) - left + 1;
			height = Math.Min(maxY + radius, image.Height - 1) - top + 1;
			overlapsHole = new bool[width, height];
			match = new Offset[width, height];
			distance = new int[width, height];
			for (int y = minY; y <= maxY; y++)
				for (int x = minX; x <= maxX; x++)
					if (image.Mask[x, y])
						for (int v = Math.Max(y - radius, top); v <= Math.Min(y + radius, top + height - 1); v++)
							for (int u = Math.Max(x - radius, left); u <= Math.Min(x + radius, left + width - 1); u++)
								overlapsHole[u - left, v - top] = true;
			for (int j = 0; j < height; j++)
				for (int i = 0; i < width; i++)
					if (overlapsHole[i, j])
					{
						var upsampled = coarser?.Upsampled(left + i, top + j);
						if (upsampled.HasValue && image.IsKnownPatch(upsampled.Value.Match.U, upsampled.Value.Match.V, radius))
							(match[i, j], distance[i, j]) = upsampled.Value;
						else
							(match[i, j], distance[i, j]) = (RandomSource(left + i, top + j), int.MaxValue);
					}
		}

		/// <summary>
		/// For pixel (x, y) of the level of twice the size: the doubled match of the cell under it, with its distance,
		/// if that cell overlaps the hole.
		/// </summary>
		(Offset Match, int Distance)? Upsampled(int x, int y)
		{
			int i = x / 2 - left, j = y / 2 - top;
			if (i < 0 || j < 0 || i >= width || j >= height || !overlapsHole[i, j])
				return null;
			return (new Offset { U = 2 * match[i, j].U + x % 2, V = 2 * match[i, j].V + y % 2 }, distance[i, j]);
		}

		/// <summary>
		/// A random known patch, looked for in windows doubling in size around (x, y), so that nearby ones come first.
		/// </summary>
		Offset RandomSource(int x, int y)
		{
			for (int r = 1; ; r = Math.Min(2 * r, Math.Max(image.Width, image.Height)))
			{
				int u = x + random.Next(-r, r + 1), v = y + random.Next(-r, r + 1);
				if (image.IsKnownPatch(u, v, radius))
					return new Offset { U = u, V = v };
			}
		}

		/// <summary>
		/// Recomputes the distances against the current image and runs PatchMatch iterations, alternating the scan direction.
		/// </summary>
		internal void Minimize(int iterations)
		{
			for (int j = 0; j < height; j++)
				for (int i = 0; i < width; i++)
					if (overlapsHole[i, j])
						distance[i, j] = Distance(left + i, top + j, match[i, j].U, match[i, j].V, int.MaxValue);
			for (int iteration = 0; iteration < iterations; iteration++)
				for (int n = 0; n < width * height; n++)
				{
					int k = iteration % 2 == 0 ? n : width * height - 1 - n, i = k % width, j = k / width;
					if (overlapsHole[i, j])
						Improve(i, j);
				}
		}

		/// <summary>
		/// One PatchMatch step for the patch at cell (i, j): propagation tries the matches of the 8 neighbouring cells,
		/// moved back by the step to them, and random search tries spots in windows halving in size around the best match.
		/// </summary>
		void Improve(int i, int j)
		{
			for (int dj = -1; dj <= 1; dj++)
				for (int di = -1; di <= 1; di++)
				{
					int ni = i + di, nj = j + dj;
					if ((di != 0 || dj != 0) && ni >= 0 && nj >= 0 && ni < width && nj < height && overlapsHole[ni, nj])
						Try(i, j, match[ni, nj].U - di, match[ni, nj].V - dj);
				}
			for (int r = Math.Max(image.Width, image.Height); r >= 1; r /= 2)
				Try(i, j, match[i, j].U + random.Next(-r, r + 1), match[i, j].V + random.Next(-r, r + 1));
		}

		/// <summary>
		/// Takes (u, v) as the match of cell (i, j) if it is a known patch closer than the current match.
		/// </summary>
		void Try(int i, int j, int u, int v)
		{
			if (u == match[i, j].U && v == match[i, j].V || !image.IsKnownPatch(u, v, radius))
				return;
			int d = Distance(left + i, top + j, u, v, distance[i, j]);
			if (d < distance[i, j])
			{
				distance[i, j] = d;
				match[i, j] = new Offset { U = u, V = v };
			}
		}

		/// <summary>
		/// Sum of squared colour differences between the patch at (x, y) and the known patch at (u, v), leaving out
		/// pixels outside the image or not filled yet and scaled up to a whole patch. Gives up returning bound once it is reached.
		/// </summary>
		int Distance(int x, int y, int u, int v, int bound)
		{
			Bgra8[,] pixels = image.Image;
			int x0 = Math.Max(-radius, -x), x1 = Math.Min(radius, image.Width - 1 - x);
			int y0 = Math.Max(-radius, -y), y1 = Math.Min(radius, image.Height - 1 - y);
			long area = (2 * radius + 1) * (2 * radius + 1), inside = (x1 - x0 + 1) * (y1 - y0 + 1), count = 0, sum = 0;
			for (int dy = y0; dy <= y1; dy++)
			{
				for (int dx = x0; dx <= x1; dx++)
				{
					if (unfilled != null && unfilled[x + dx, y + dy])
						continue;
					Bgra8 a = pixels[x + dx, y + dy], b = pixels[u + dx, v + dy];
					int db = a.B - b.B, dg = a.G - b.G, dr = a.R - b.R;
					sum += db * db + dg * dg + dr * dr;
					count++;
				}
				if (sum * area >= bound * inside)
					return bound;
			}
			return count == 0 ? bound : (int)(sum * area / count);
		}

		/// <summary>
		/// Gives the hole a first fill from its edge inwards, pixel by pixel, always next one whose patch has the most
		/// known or filled pixels: it takes the centre of the best match of its patch, compared on those pixels only.
		/// </summary>
		internal void FillFromEdge(int iterations)
		{
			unfilled = (bool[,])image.Mask.Clone();
			Minimize(iterations);
			// Unfilled pixels by the number of known or filled pixels in their patch; entries left behind when
			// that number grew are skipped.
			var filledAround = new int[width, height];
			var waiting = new Stack<(int X, int Y)>[(2 * radius + 1) * (2 * radius + 1) + 1];
			for (int n = 0; n < waiting.Length; n++)
				waiting[n] = new Stack<(int X, int Y)>();
			for (int y = top; y < top + height; y++)
				for (int x = left; x < left + width; x++)
					if (unfilled[x, y])
					{
						filledAround[x - left, y - top] = FilledAround(x, y);
						waiting[filledAround[x - left, y - top]].Push((x, y));
					}
			int most = waiting.Length - 1;
			while (true)
			{
				while (most > 0 && waiting[most].Count == 0)
					most--;
				if (most == 0)
					break;
				var (x, y) = waiting[most].Pop();
				int i = x - left, j = y - top;
				if (!unfilled[x, y] || filledAround[i, j] != most)
					continue;
				distance[i, j] = Distance(x, y, match[i, j].U, match[i, j].V, int.MaxValue);
				for (int iteration = 0; iteration < iterations; iteration++)
					Improve(i, j);
				image.Image[x, y] = image.Image[match[i, j].U, match[i, j].V];
				unfilled[x, y] = false;
				for (int v = Math.Max(y - radius, 0); v <= Math.Min(y + radius, image.Height - 1); v++)
					for (int u = Math.Max(x - radius, 0); u <= Math.Min(x + radius, image.Width - 1); u++)
						if (unfilled[u, v])
						{
							int filled = ++filledAround[u - left, v - top];
							waiting[filled].Push((u, v));
							most = Math.Max(most, filled);
						}
			}
			unfilled = null;
		}

		int FilledAround(int x, int y)
		{
			int filled = 0;
			for (int v = Math.Max(y - radius, 0); v <= Math.Min(y + radius, image.Height - 1); v++)
				for (int u = Math.Max(x - radius, 0); u <= Math.Min(x + radius, image.Width - 1); u++)
					if (!unfilled[u, v])
						filled++;
			return filled;
		}

		/// <summary>
		/// Rebuilds every masked pixel from the values that the matches of all patches covering it put there: their mean
		/// weighted by similarity, exp(-distance / (2 * 75th percentile of the distances + 1)) as in Wexler et al. 2007,
		/// or with keepBest the value from the closest match alone, which leaves no blurred edges.
		/// </summary>
		internal void Vote(bool keepBest)
		{
			var sorted = new int[width * height];
			int count = 0;
			for (int j = 0; j < height; j++)
				for (int i = 0; i < width; i++)
					if (overlapsHole[i, j])
						sorted[count++] = distance[i, j];
			Array.Sort(sorted, 0, count);
			double scale = 2.0 * sorted[count * 3 / 4] + 1;

			// Per masked pixel: the least distance of the patches covering it, the value put there by that patch's
			// match, and the weighted sums of blue, green, red and the weights.
			var least = new int[width, height];
			var nearest = new Bgra8[width, height];
			var sums = new double[width, height, 4];
			for (int j = 0; j < height; j++)
				for (int i = 0; i < width; i++)
					least[i, j] = int.MaxValue;
			for (int pass = 0; pass < (keepBest ? 1 : 2); pass++)
				for (int j = 0; j < height; j++)
					for (int i = 0; i < width; i++)
					{
						if (!overlapsHole[i, j])
							continue;
						for (int dy = -radius; dy <= radius; dy++)
							for (int dx = -radius; dx <= radius; dx++)
							{
								int x = left + i + dx, y = top + j + dy, vi = i + dx, vj = j + dy;
								if (x < 0 || y < 0 || x >= image.Width || y >= image.Height || !image.Mask[x, y])
									continue;
								Bgra8 c = image.Image[match[i, j].U + dx, match[i, j].V + dy];
								if (pass == 0 && distance[i, j] <= least[vi, vj])
								{
									least[vi, vj] = distance[i, j];
									nearest[vi, vj] = c;
								}
								else if (pass == 1)
								{
									// Scaled by the best vote's weight, so that the weights cannot all underflow to zero.
									double weight = Math.Exp((least[vi, vj] - distance[i, j]) / scale);
									sums[vi, vj, 0] += weight * c.B;
									sums[vi, vj, 1] += weight * c.G;
									sums[vi, vj, 2] += weight * c.R;
									sums[vi, vj, 3] += weight;
								}
							}
					}
			for (int j = 0; j < height; j++)
				for (int i = 0; i < width; i++)
					if (image.Mask[left + i, top + j])
					{
						Bgra8 c = nearest[i, j];
						if (!keepBest)
						{
							c.B = (byte)Math.Round(sums[i, j, 0] / sums[i, j, 3]);
							c.G = (byte)Math.Round(sums[i, j, 1] / sums[i, j, 3]);
							c.R = (byte)Math.Round(sums[i, j, 2] / sums[i, j, 3]);
						}
						c.A = 255;
						image.Image[left + i, top + j] = c;
					}
		}
	}
}
