/*
 * Handler signature receiving the sender and a RowEventArgs object.
 */
using System; 

namespace Clarion.Windows.Forms
{
	public delegate void RowEventHandler(Object sender, RowEventArgs e);

}
