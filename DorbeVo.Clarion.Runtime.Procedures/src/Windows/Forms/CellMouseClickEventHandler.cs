using System;

namespace Clarion.Windows.Forms
{
	/// <summary>
	/// Represents the method that will handle cell mouse click events.
	/// </summary>
	public delegate void CellMouseClickEventHandler(Object sender, RowColumnEventArgs e);
}
