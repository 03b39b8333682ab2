/*
 * Callback for reporting applet load failures, either as an AppletLoadError code or as a free-text
 * cause; both return a one-byte bool.
 */
using System.Runtime.InteropServices;

namespace Clarion.ASL
{
	public interface IASLInit
	{
		[return: MarshalAs(UnmanagedType.U1)]
		bool Error(string applet, AppletLoadError code);

		[return: MarshalAs(UnmanagedType.U1)]
		bool Error(string applet, string cause);
	}
}
