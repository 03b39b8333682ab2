/*
 * Handler signature receiving the sender and a GetDataCellPaintStyleEventArgs object.
 */
using System;

namespace Clarion.Windows.Forms
{
	public delegate void GetDataCellPaintStyleEventHandler(Object sender, GetDataCellPaintStyleEventArgs e);

}
