/*
 * Holds the native INetEvent pointer handed to its constructor.
 */
using __Clarion;

namespace Clarion.ASL
{
	public class UINetEvent
	{
		private unsafe INetEvent* Ev;

		public unsafe UINetEvent(INetEvent* ev)
		{
			Ev = ev;
		}
	}
}
