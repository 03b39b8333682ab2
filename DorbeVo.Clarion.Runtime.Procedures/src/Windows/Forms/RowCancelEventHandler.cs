/*
 * Handler signature receiving the sender and a RowCancelEventArgs object.
 */
using System; 

namespace Clarion.Windows.Forms
{
	public delegate void RowCancelEventHandler(Object sender, RowCancelEventArgs e);

}
