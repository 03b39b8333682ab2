/*
 * Declares a COM-visible callback type that receives a DatabaseEngine instance.
 */
using System;

namespace Clarion.ASL
{
	using System.Runtime.InteropServices;

	[ComVisible(true)]
	[Serializable]
	public delegate void DatabaseEvent(DatabaseEngine db);
}
