using System;

namespace Clarion.Windows.Forms
{
	/// <summary>
	/// Represents the method that will handle the <see cref="BindingListView.GetTotalValue"/> event.
	/// </summary>
	public delegate void GetTotalValueEventHandler(Object sender, GetTotalValueEventArgs e);

}
