/*
 * Mutable holder of four public int fields: X, Y, W and H.
 */
namespace Clarion.ASL
{
	public class UIRect
	{
		public int X;

		public int Y;

		public int W;

		public int H;
	}
}
