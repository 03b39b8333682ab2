/*
 * Base wrapper for a native property pointer. Only derived classes can construct it. Disposing
 * does nothing at this level, so any native cleanup must come from an override of Dispose(bool).
 */
using System;
using System.Runtime.InteropServices;
using __Clarion;

namespace Clarion.ASL
{
	public class UIProperty : IDisposable
	{
		protected unsafe ICWProperty* prop;

		protected unsafe UIProperty(ICWProperty* p)
		{
			prop = p;
		}

		/// <summary>
		/// Empty hook; Dispose() calls it with true and then suppresses finalization.
		/// </summary>
		protected virtual void Dispose([MarshalAs(UnmanagedType.U1)] bool disposing)
		{
		}

		public void Dispose()
		{
			Dispose(disposing: true);
			GC.SuppressFinalize(this);
		}
	}
}
