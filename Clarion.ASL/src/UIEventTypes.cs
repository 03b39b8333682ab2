/*
 * Payload shapes for events, numbered from 0 upward, with EvTypeError at -1.
 */
using System;

namespace Clarion.ASL
{
	[Serializable]
	public enum UIEventTypes
	{
		EvTypeVoid,
		EvTypeLong,
		EvTypeLong2,
		EvTypeString,
		EvTypeString2,
		EvTypeLongString,
		EvTypeBinding,
		EvTypeError = -1
	}
}
