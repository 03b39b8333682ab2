using System;

namespace Clarion.Windows.Forms
{
	/// <summary>
	/// Represents the method that will handle the <see cref="BindingListView.GetDataCellPaintColors"/> event.
	/// </summary>
	public delegate void GetDataCellPaintColorsEventHandler(Object sender, GetDataCellPaintColorsEventArgs e);

}
