/*
 * Declares a COM-visible callback type that receives an IASLFileDriver instance.
 */
using System;
using System.Runtime.InteropServices;

namespace Clarion.ASL
{
	[ComVisible(true)]
	[Serializable]
	public delegate void DriverEvent(IASLFileDriver driver);
}
