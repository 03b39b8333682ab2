/*
 * Handler signature receiving the sender and a RowInitEventArgs object.
 */
namespace Clarion.Windows.Forms
{
	public delegate void RowInitEventHandler(object sender, RowInitEventArgs e);
}
