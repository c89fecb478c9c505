/*
 * Holds a pair of integer offsets, U and V.
 */
namespace SolneVo.Imaging.ContentAware
{
	internal struct Offset
	{
		internal int U;
		internal int V;
	}
}
