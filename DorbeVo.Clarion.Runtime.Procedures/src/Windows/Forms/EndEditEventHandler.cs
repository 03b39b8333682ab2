/*
 * Internal handler signature receiving the sender and an EndEditEventArgs object.
 */
using System;

namespace Clarion.Windows.Forms
{
	internal delegate void EndEditEventHandler(Object sender, EndEditEventArgs args);

}
