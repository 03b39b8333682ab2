/*
 * Base class that loads a native library by file name and frees it on cleanup. The constructor
 * first tries the folder of the assembly defining Win32DLL. It then falls back to a bare-name load
 * while the current directory points at the executing assembly's folder, and throws if both
 * attempts fail.
 */
using System;
using System.Runtime.InteropServices;
using DorbeVo.Clarion.FileIO;
using __Clarion;

namespace Clarion.ASL
{
    public partial class Win32DLL : IDisposable
    {
        private const uint SEM_FAILCRITICALERRORS = 0x0001;
        private const uint SEM_NOOPENFILEERRORBOX = 0x8000;

        /// <summary>
        /// Clears the handle after freeing it, so a second call finds null and does nothing.
        /// </summary>
        protected virtual unsafe void DoCleanup()
        {
            HINSTANCE__* tmp = h;
            if (tmp != null)
                global::Module1.FreeLibrary(tmp);
            h = null;
        }

        [return: MarshalAs(UnmanagedType.U1)]
        protected unsafe bool IsLoaded()
        {
            return h != null;
        }

        public unsafe Win32DLL(sbyte* name)
        {
            // Suppresses the system's critical-error and missing-file message boxes during the
            // load; the previous mode is restored right after.
            uint oldMode = global::Module1.SetErrorMode(SEM_NOOPENFILEERRORBOX | SEM_FAILCRITICALERRORS);
            string filename = System.Reflection.Assembly.GetAssembly(typeof(Win32DLL)).Location;
            filename = System.IO.Path.Combine(System.IO.Path.GetDirectoryName(filename), new string(name));
            IntPtr src = Marshal.StringToHGlobalAnsi(filename);
            sbyte* stringPtr = (sbyte*)src.ToPointer();
            this.h = global::Module1.LoadLibraryA(stringPtr);
            Marshal.FreeHGlobal(src);
            global::Module1.SetErrorMode(oldMode);
            if (this.h == null)
            {
                string assemFolder = System.Reflection.Assembly.GetExecutingAssembly().Location;
                // GetDirectoryName already returns a rooted path, so Combine yields it unchanged:
                // for C:\app\x.dll the root C:\ is dropped and C:\app remains.
                assemFolder = System.IO.Path.Combine(System.IO.Path.GetPathRoot(assemFolder), System.IO.Path.GetDirectoryName(assemFolder));
                string currentDir = System.IO.Directory.GetCurrentDirectory();
                try
                {
                    System.IO.Directory.SetCurrentDirectory(assemFolder);
                    oldMode = global::Module1.SetErrorMode(SEM_NOOPENFILEERRORBOX | SEM_FAILCRITICALERRORS);
                    // A bare name lets the system search order apply while the current directory
                    // is the assembly folder.
                    this.h = global::Module1.LoadLibraryA(name);
                    global::Module1.SetErrorMode(oldMode);
                    if (this.h == null)
                        throw new System.IO.FileLoadException(this.OSError(), assemFolder + "\\" + new string(name));
                }
                finally
                {
                    // Runs even when the load throws, so the process current directory is always
                    // restored.
                    System.IO.Directory.SetCurrentDirectory(currentDir);
                }
            }
        }

        #region Disposable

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

        private unsafe HINSTANCE__* h;
    }
}
