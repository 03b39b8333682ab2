/*
 * Icon display mode; None, value zero, is the default.
 */
namespace Clarion.Windows.Forms
{
	public enum IconMode
	{
		None = 0,
		Normal = 1,
		Transparent = 2
	}

}
