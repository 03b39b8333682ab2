/*
 * Event codes for UI controls. EventInvokerCPPBase registers these codes, and IUIEventInvoker
 * dispatches them. Values run from 0 to 15, then jump to 20 through 24, and EvFirst and EvLast
 * bound that whole span.
 */
using System;

namespace Clarion.ASL
{
	[Serializable]
	public enum UIControlEvents
	{
		EvWindowEvent,
		EvConnect,
		EvDisconnect,
		EvWindowOpened,
		EvCloseWindow,
		EvHideWindow,
		EvDisableWindow,
		EvCaptionChanged,
		EvNotifyNewSize,
		EvDesignModeSelectParent,
		EvIsDirtyChanged,
		EvIsValidChanged,
		EvSelectParent,
		EvActivateParent,
		EvShowHelp,
		EvWriteToOutput,
		/// <summary>
		/// Numbering restarts at 20, so 16 to 19 have no name, yet a loop from EvFirst to EvLast
		/// still visits them.
		/// </summary>
		EvStartGenMsgWindow = 20,
		EvSetGenMsgText,
		EvSetGenMsgTitle,
		EvCloseGenMsgWindow,
		EvHideGenMsgWindow,
		/// <summary>
		/// EvUnknown (-1) lies outside the EvFirst to EvLast range, and EvFirst is simply another
		/// name for EvWindowEvent (0).
		/// </summary>
		EvUnknown = -1,
		EvFirst = 0,
		EvLast = 24
	}
}
