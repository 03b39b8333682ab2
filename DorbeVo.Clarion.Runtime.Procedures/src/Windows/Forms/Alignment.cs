/*
 * Horizontal alignment choices; Left, value zero, is the default.
 */
namespace Clarion.Windows.Forms
{
	public enum Alignment
	{
		Left, Center, Right
	}

}
