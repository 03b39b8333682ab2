using System;

namespace Clarion.Windows.Forms
{
	/// <summary>
	/// Represents the method that will handle the <see cref="BindingListView.StyleChanged"/> event.
	/// </summary>
	internal delegate void StyleChangedEventHandler(Object sender, StyleChangedEventArgs e);

}
