/*
 * Handler signature receiving the sender and a ListScrollEventArgs object.
 */
using System;
using System.Windows.Forms;

namespace Clarion.Windows.Forms
{
	public delegate void ListScrollEventHandler(Object sender, ListScrollEventArgs e);

}
