/*
 * Handler signature receiving the sender and a GetDataCellPaintAttributesEventArgs object.
 */
using System; 

namespace Clarion.Windows.Forms
{
	public delegate void GetDataCellPaintAttributesEventHandler(Object sender, GetDataCellPaintAttributesEventArgs e);

}
