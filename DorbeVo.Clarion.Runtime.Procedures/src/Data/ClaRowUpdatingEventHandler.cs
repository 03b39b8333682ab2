/*
 * Handler signature receiving the sender and a ClaRowUpdatingEventArgs object.
 */
namespace Clarion.Data
{
	public delegate void ClaRowUpdatingEventHandler(object sender, ClaRowUpdatingEventArgs args);

}
