/*
 * Wraps native file-driver pointers in managed objects for the IDE. FileDriver holds one
 * IFileDriver pointer and treats two drivers as equal when their names match in any case.
 * FileDriverList takes native add and remove callbacks and raises them as .NET events, wrapping
 * each pointer in a new FileDriver, while FileDriverEnumerator walks the same native list.
 * FileDriverRegistry keeps one shared list for the process, and FileConverter builds a new one on
 * each access. Two static helpers enable or disable the main window, moving the call onto the UI
 * thread when needed.
 */
using System;
using System.Collections.Generic;
using DorbeVo.Clarion.FileIO;
using __Clarion;
using ICSharpCode.SharpDevelop;
using ICSharpCode.SharpDevelop.Gui;
using System.Runtime.InteropServices;

namespace Clarion.ASL
{
    partial class FileDriver : IASLFileDriver
    {
        /// <summary>
        /// The native pointer given to the constructor, stored as passed.
        /// </summary>
        private unsafe IFileDriver* driver;

        /// <summary>
        /// Delegate type for handing DisableFrame to Control.Invoke. The U1 marshaling matches the
        /// bool parameter of DisableFrame.
        /// </summary>
        private delegate void DisableFrameFunc([MarshalAs(UnmanagedType.U1)] bool on);

        /// <summary>
        /// on=true disables the main window. on=false re-enables it and brings it to the front.
        /// </summary>
        private static void DisableFrame([MarshalAs(UnmanagedType.U1)] bool on)
        {
            WorkbenchSingleton.MainForm.Enabled = (on == false);
            if (on == false)
                WorkbenchSingleton.MainForm.Activate();
        }

        /// <summary>
        /// Marshals to the UI thread when needed, because form state may only change there. Does
        /// nothing before the main form exists.
        /// </summary>
        private static void DisableIDEFrame([MarshalAs(UnmanagedType.U1)] bool on)
        {
            if (WorkbenchSingleton.MainForm != null)
            {
                if (WorkbenchSingleton.InvokeRequired)
                    WorkbenchSingleton.MainForm.Invoke(new DisableFrameFunc(FileDriver.DisableFrame), new object[] { on });
                else
                    FileDriver.DisableFrame(on);
            }
        }

        /// <summary>
        /// No null check is done, so the wrapper's members depend on the pointer being valid.
        /// </summary>
        public unsafe FileDriver(IFileDriver* d)
        {
            driver = d;
        }

        public override  string ToString()
        {
 	         return Name;
        }

        /// <summary>
        /// Drivers are equal when their names match, ignoring case. GetHashCode is overridden
        /// to match.
        /// </summary>
        [return: MarshalAs(UnmanagedType.U1)]
        public override bool Equals(object other)
        {
            // `as` gives null for null and for any other type, so those cases fall through to
            // reference equality in base.Equals.
            FileDriver fd = other as FileDriver;
            if (fd != null)
                return this.Name.Equals(fd.Name, StringComparison.InvariantCultureIgnoreCase);
            else
                return base.Equals(other);
        }

        public override int GetHashCode()
        {
            // Uses the same case-insensitive comparer as Equals, so names that differ only in case
            // hash alike.
            return StringComparer.InvariantCultureIgnoreCase.GetHashCode(this.Name);
        }

        public virtual bool IsSQLDriver
        {
            // Reports whether the driver supports FileAttribute.SQL.
            [return: MarshalAs(UnmanagedType.U1)] get { return Supports(FileAttribute.SQL); }
        }

        #region Disposal

        protected virtual void Dispose([MarshalAs(UnmanagedType.U1)] bool disposing)
        {
            // Cleanup runs only on the Dispose() path. A call with disposing=false does nothing.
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

    public partial class FileDriverEnumerator : System.Collections.IEnumerator, IDisposable
    {
        private unsafe IFileDriverList* list;
        private bool atStart;
        
        public unsafe FileDriverEnumerator(IFileDriverList* l)
        {
            list = l;
            // Reset sets atStart, so a new enumerator begins before the first driver.
            Reset();
        }

        #region Disposable

        /// <summary>
        /// Only drops the pointer; the list is not released here because the owning FileDriverList
        /// holds it.
        /// </summary>
        protected virtual unsafe void Dispose([MarshalAs(UnmanagedType.U1)] bool disposing)
        {
            if (disposing)
                list = null;
        }

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        #endregion

        #region IEnumerator Members

        public virtual void Reset()
        {
            atStart = true;
        }

        #endregion
    }
            
    public partial class FileDriverList : IFileDriverListCB, IDisposable
    {
        private FileDriverEnumerator enumerator;
        private unsafe IFileDriverList* list;
        private unsafe CFileDriverListCallBack* callback;

        #region Event raiser members

        public event DriverEvent FileDriverAdded;
        [System.Runtime.CompilerServices.SpecialName]
        protected void raise_FileDriverAdded(IASLFileDriver value0)
        {
            // The null check skips the call when the event has no subscribers.
            if (FileDriverAdded != null) FileDriverAdded(value0);
        }

        public event DriverEvent FileDriverRemoved;
        [System.Runtime.CompilerServices.SpecialName]
        protected void raise_FileDriverRemoved(IASLFileDriver value0)
        {
            if (FileDriverRemoved != null) FileDriverRemoved(value0);
        }

        #endregion

        #region IFileDriverListCB Members

        public virtual unsafe void DriverAdded(IFileDriver* driver)
        {
            // Each callback wraps the pointer in a new FileDriver. Handlers should compare drivers
            // with Equals, which matches by name, not by reference.
            IASLFileDriver fd = new FileDriver(driver);
            if (FileDriverAdded != null) FileDriverAdded(fd);
        }

        public virtual unsafe void DriverBeingRemoved(IFileDriver* driver)
        {
            // The handler gets a fresh wrapper, not the instance passed to FileDriverAdded.
            IASLFileDriver fd = new FileDriver(driver);
            if (FileDriverRemoved != null) FileDriverRemoved(fd);
        }

        #endregion

        public unsafe FileDriverEnumerator GetEnumerator()
        {
            // Each call returns a new enumerator over the same native list.
            return new FileDriverEnumerator(list);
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

    public class FileDriverRegistry
    {
        /// <summary>
        /// Filled on first access to the property and kept from then on.
        /// </summary>
        private static FileDriverList driverList = null;

        /// <summary>
        /// Cached for the process and shared, so callers must not dispose it.
        /// </summary>
        public static unsafe FileDriverList FileDriverList
        {
            get
            {
                if (driverList == null)
                    driverList = new FileDriverList(Win32ASL.ASL().QueryRegisteredFileDrivers());
                return driverList;
            }
        }
    }

    public class FileConverter
    {
        /// <summary>
        /// Unlike FileDriverRegistry, each access returns a fresh list owned by the caller.
        /// </summary>
        public static unsafe FileDriverList FileDriverList
        {
            get { return new FileDriverList(Win32ASL.ASL().QueryRegisteredFileDrivers()); }
        }
    }
}
