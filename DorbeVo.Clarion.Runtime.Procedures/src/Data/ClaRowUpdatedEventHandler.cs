/*
 * Handler signature receiving the sender and a ClaRowUpdatedEventArgs object.
 */
namespace Clarion.Data
{
	public delegate void ClaRowUpdatedEventHandler(object sender, ClaRowUpdatedEventArgs args);

}
