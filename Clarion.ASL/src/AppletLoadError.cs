/*
 * Error codes that IASLInit.Error receives alongside the name of an applet that failed to load.
 */
using System;
using System.Runtime.InteropServices;

namespace Clarion.ASL
{
	[ComVisible(true)]
	[Serializable]
	public enum AppletLoadError
	{
		DLLNotLoaded,
		NoEntryPoint
	}
}
