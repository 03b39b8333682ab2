using System; 

namespace Clarion.Windows.Forms
{
	/// <summary>
	/// Represents the method that will handle the <seealso cref="ListColumn"/> events.
	/// </summary>
	public delegate void ListColumnEventHandler(Object sender, ListColumnEventArgs e);

}
