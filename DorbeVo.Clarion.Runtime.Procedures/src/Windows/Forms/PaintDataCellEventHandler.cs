/*
 * Handler signature receiving the sender and a PaintDataCellEventArgs object.
 */
using System; 

namespace Clarion.Windows.Forms
{
	public delegate void PaintDataCellEventHandler(Object sender, PaintDataCellEventArgs e);

}
