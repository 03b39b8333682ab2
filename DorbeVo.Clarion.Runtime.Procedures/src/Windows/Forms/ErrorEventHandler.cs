using System;

namespace Clarion.Windows.Forms
{
	/// <summary>
	/// Represents the method that will handle error events.
	/// </summary>
	public delegate void ErrorEventHandler(Object sender, ErrorEventArgs e);

}
