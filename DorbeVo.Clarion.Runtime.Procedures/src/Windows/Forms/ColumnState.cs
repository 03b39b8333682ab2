using System;

namespace Clarion.Windows.Forms
{
	/// <summary>
	/// Represents the state of a <see cref="ListColumn"/>.
	/// </summary>
	[Flags()]
	internal enum ColumnState
	{
		/// <summary>
		/// The column has no current state.
		/// </summary>
		None = 0,

		/// <summary>
		/// The column header is highlighted.
		/// </summary>
		Highlighted = 1,

		/// <summary>
		/// The column header is pressed.
		/// </summary>
		Pressed = 2,

		/// <summary>
		/// The column is currently being dragged.
		/// </summary>
		UnderDraggedColumn = 4
	}

}
