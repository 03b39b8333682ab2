using System;

namespace Clarion.Windows.Forms
{
	/// <summary>
	/// Represents the method that will handle the <see cref="BindingListView.CustomEdit"/> event.
	/// </summary>
	public delegate bool CustomEditCallback(Object value, Boolean commit);

}
