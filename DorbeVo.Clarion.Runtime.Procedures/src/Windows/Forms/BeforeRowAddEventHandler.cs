using System; 

namespace Clarion.Windows.Forms
{
	/// <summary>
	/// Represents the method that will handle the <see cref="BindingListView.BeforeRowAdd"/> event.
	/// </summary>
	public delegate void BeforeRowAddEventHandler(Object sender, BeforeRowAddEventArgs e);

}
