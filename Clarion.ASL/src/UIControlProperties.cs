/*
 * Property codes that a binding is queried with; UINetBinding reads PropIID and PropName through
 * Property. Every member has an explicit value, so declaration order says nothing about numbering.
 */
using System;

namespace Clarion.ASL
{
	[Serializable]
	public enum UIControlProperties
	{
		PropWidth = 1,
		PropHeight = 2,
		PropRequest = 3,
		/// <summary>
		/// The toolbar codes 110 to 115 continue after PropNetFinished (109), even though they are
		/// declared among the low numbers.
		/// </summary>
		PropRedrawToolbar = 110,
		PropToolbarColor = 111,
		PropToolbarGradientFromColor = 112,
		PropToolbarGradientToColor = 113,
		PropToolbarHeight = 114,
		PropToolbarIconSize = 115,
		PropResponse = 4,
		PropState = 5,
		PropStateName = 6,
		PropThread = 7,
		PropVisible = 8,
		PropEnabled = 9,
		PropResizable = 10,
		PropCentered = 11,
		PropDesignMode = 12,
		PropIID = 13,
		PropCaption = 14,
		PropOriginalCaption = 15,
		PropName = 16,
		PropIsDirty = 17,
		PropIsValid = 18,
		PropHandle = 19,
		PropIsCanceled = 20,
		PropIsOpen = 21,
		PropMinWidth = 22,
		PropMinHeight = 23,
		PropMaxWidth = 24,
		PropMaxHeight = 25,
		/// <summary>
		/// No member uses 26 to 29 or 31, so a new code placed there won't collide with existing
		/// ones.
		/// </summary>
		PropRectangle = 30,
		PropInstance = 32,
		PropHost = 100,
		PropCommand = 101,
		PropClose = 102,
		PropRefresh = 103,
		PropUpdate = 104,
		PropFocus = 105,
		PropInvoke = 106,
		PropIconized = 107,
		PropNetReady = 108,
		PropNetFinished = 109,
		PropUnknown = -1
	}
}
