/*
 * Handler signature receiving the sender and a CellCancelEventArgs before a cell edit.
 */
using System; 

namespace Clarion.Windows.Forms
{
	public delegate void BeforeCellEditEventHandler(Object sender, CellCancelEventArgs e);

}
