/*
 * Reasons an edit ended; MouseClick, value zero, is the default.
 */
namespace Clarion.Windows.Forms
{
	internal enum EndEditReason
	{
		MouseClick, Escape, Enter, Tab, ShiftTab
	}

}
