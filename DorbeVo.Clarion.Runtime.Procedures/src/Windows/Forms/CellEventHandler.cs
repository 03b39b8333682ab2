/*
 * Handler signature receiving the sender and a CellEventArgs object.
 */
using System; 

namespace Clarion.Windows.Forms
{
	public delegate void CellEventHandler(Object sender, CellEventArgs e);

}
