/*
 * One pixel as four bytes in blue, green, red, alpha order.
 */
namespace SolneVo.Imaging.Utils
{
	public struct Bgra8
	{
		public byte B;
		public byte G;
		public byte R;
		public byte A;
	}
}
