using System;

namespace Clarion.Windows.Forms
{
	/// <summary>
	/// Specifies the state of a <see cref="ListDataCell"/>.
	/// </summary>
	[Flags()]
	public enum ListDataCellState
	{
		/// <summary>
		/// The cell has no current state.
		/// </summary>
		None = 0,

		/// <summary>
		/// The cell is currently selected.
		/// </summary>
		Selected = 1,

		/// <summary>
		/// The cell currently has the input focus.
		/// </summary>
		Focused = 2,

		/// <summary>
		/// The cell is currently in edit mode.
		/// </summary>
		Edited = 4
	}

}
