/*
 * Handler signature receiving the sender and a FormatValueEventArgs object.
 */
using System; 

namespace Clarion.Windows.Forms
{
	public delegate void FormatValueEventHandler(Object sender, FormatValueEventArgs e);

}
