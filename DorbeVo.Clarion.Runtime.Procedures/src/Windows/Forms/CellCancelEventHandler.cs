using System;

namespace Clarion.Windows.Forms
{
	/// <summary>
	/// Represents the method that will handle cancellable cell events.
	/// </summary>
	public delegate void CellCancelEventHandler(Object sender, CellCancelEventArgs e);
}
