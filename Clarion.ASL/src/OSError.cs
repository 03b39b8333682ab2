/*
 * Wraps a pointer to a native OS error object; Dispose releases it through DoCleanup, while
 * Dispose(false) does nothing.
 */
using DorbeVo.Clarion.FileIO;
using __Clarion;
using System;
using System.Runtime.InteropServices;

namespace Clarion.ASL
{
    public partial class OSError : IDisposable
    {
        private unsafe IOSError* @base;

        /// <summary>
        /// The pointer is stored exactly as passed, with no null check.
        /// </summary>
        public unsafe OSError(IOSError* baseErr)
        {
            @base = baseErr;
        }

        #region IDisposable Members

        protected virtual void Dispose([MarshalAs(UnmanagedType.U1)] bool disposing)
        {
            if (disposing)
                DoCleanup();
        }

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        #endregion
    }
}
