using System;

namespace Clarion.Windows.Forms
{
	/// <summary>
	/// Represents the method that will handle the <see cref="BindingListView.RowDataNeeded"/> event.
	/// </summary>
	public delegate void RowDataNeededEventHandler(Object sender, RowDataNeededEventArgs e);

}
