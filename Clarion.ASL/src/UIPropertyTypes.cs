/*
 * Property value kinds, numbered from 1 upward.
 */
using System;

namespace Clarion.ASL
{
	[Serializable]
	public enum UIPropertyTypes
	{
		PropTypeBoolean = 1,
		PropTypeInteger,
		PropTypeString,
		PropTypePointer,
		PropTypeRect
	}
}
