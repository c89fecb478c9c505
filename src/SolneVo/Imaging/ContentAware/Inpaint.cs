using System;
using System.Collections.Generic;
using SolneVo.Imaging.Utils;

namespace SolneVo.Imaging.ContentAware
{
	/// <summary>
	/// Content-aware fill: rebuilds the masked pixels of an image from patches of its known pixels, coarse to fine over
	/// an image pyramid, alternating PatchMatch searches and similarity-weighted patch votes at each level
	/// (Barnes et al. 2009, Wexler et al. 2007).
	/// </summary>
	public class Inpaint
	{
		const int EmIterations = 4;
		const int PatchMatchIterations = 3;

		/// <summary>
		/// The filled image once DoInpaint has run.
		/// </summary>
		public MaskedImage Target { get; private set; }

		/// <summary>
		/// Fills the masked pixels of target from square patches of the given radius; target itself is left as it is.
		/// With no whole patch of unmasked pixels to copy from, the result is the unchanged image.
		/// </summary>
		public void DoInpaint(MaskedImage target, int radius)
		{
			if (radius < 1)
				throw new ArgumentOutOfRangeException(nameof(radius));
			var levels = new List<MaskedImage> { new MaskedImage((Bgra8[,])target.Image.Clone(), target.Mask) };
			Target = levels[0];
			if (!Target.HasHole() || !Target.HasKnownPatch(radius))
				return;
			// Halve until no masked pixel lies farther than a patch width from the known ones.
			while (levels[levels.Count - 1].HoleDepth() > 2 * radius + 1)
			{
				MaskedImage next = levels[levels.Count - 1].Downsample();
				if (!next.HasKnownPatch(radius))
					break;
				levels.Add(next);
			}

			var random = new Random(1);
			NearestNeighborField field = null;
			for (int level = levels.Count - 1; level >= 0; level--)
			{
				field = new NearestNeighborField(levels[level], radius, random, field);
				if (level == levels.Count - 1)
					field.FillFromEdge(PatchMatchIterations);
				else
					field.Vote(false);
				for (int iteration = 0; iteration < EmIterations; iteration++)
				{
					field.Minimize(PatchMatchIterations);
					field.Vote(level == 0 && iteration == EmIterations - 1);
				}
			}
		}
	}
}
