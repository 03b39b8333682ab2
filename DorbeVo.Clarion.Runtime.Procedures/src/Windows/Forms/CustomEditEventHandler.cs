/*
 * Handler signature receiving the sender and a CustomEditEventArgs object.
 */
using System; 
using System.Windows.Forms;

namespace Clarion.Windows.Forms
{
	public delegate void CustomEditEventHandler(Object sender, CustomEditEventArgs e);

}
