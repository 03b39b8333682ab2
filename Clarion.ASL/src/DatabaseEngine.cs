/*
 * Managed wrappers over native data dictionary objects. DatabaseEngineRegistry asks the support
 * library for the registered dictionaries and wraps the native list in a DatabaseEngineList, which
 * also serves as the callback target: the native side calls DatabaseAdded or DatabaseBeingRemoved,
 * and each call becomes a .NET event carrying a DatabaseEngine. Each class follows the dispose
 * pattern, releasing native state only on an explicit Dispose, while Dispose(false) does nothing.
 */
using System;
using System.Collections.Generic;
using DorbeVo.Clarion.FileIO;
using __Clarion;

namespace Clarion.ASL
{
    public partial class DatabaseEngine : IDisposable
    {
        private unsafe IDataDictionary* dd;

        #region Disposable

        protected virtual void Dispose([System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)] bool disposing)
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

    public partial class DatabaseEngineEnumerator : System.Collections.IEnumerator
    {
        private unsafe IDDList* list;
        private bool atStart;

        /// <summary>
        /// Reset runs here so a new enumerator begins in the start state; the list pointer is
        /// stored as given and shared with its owner.
        /// </summary>
        public unsafe DatabaseEngineEnumerator(IDDList* l)
        {
            list = l;
            Reset();
        }

        #region IEnumerator Members

        public virtual void Reset()
        {
            atStart = true;
        }

        #endregion
    }

    public partial class DatabaseEngineList : IDatabaseEngineListCB, IDisposable
    {
        private DatabaseEngineEnumerator enumerator;
        private unsafe IDDList* list;
        private unsafe CDatabaseEngineListCallBack* callback;

        #region Event raiser members

        public event DatabaseEvent DatabaseEngineAdded;
        [System.Runtime.CompilerServices.SpecialName]
        protected void raise_DatabaseEngineAdded(DatabaseEngine value0)
        {
            if (DatabaseEngineAdded != null) DatabaseEngineAdded(value0);
        }

        public event DatabaseEvent DatabaseEngineRemoved;
        [System.Runtime.CompilerServices.SpecialName]
        protected void raise_DatabaseEngineRemoved(DatabaseEngine value0)
        {
            if (DatabaseEngineRemoved != null) DatabaseEngineRemoved(value0);
        }

        #endregion

        #region IDatabaseEngineListCB Members

        public virtual unsafe void DatabaseAdded(IDataDictionary* db)
        {
            // A fresh wrapper is built for each notification, so handlers cannot match it by
            // reference against wrappers from earlier calls; with no subscribers the wrapper is
            // simply dropped.
            DatabaseEngine db2 = new DatabaseEngine(db);
            if (DatabaseEngineAdded != null) DatabaseEngineAdded(db2);
        }

        public virtual unsafe void DatabaseBeingRemoved(IDataDictionary* db)
        {
            DatabaseEngine db2 = new DatabaseEngine(db);
            if (DatabaseEngineRemoved != null) DatabaseEngineRemoved(db2);
        }

        #endregion

        /// <summary>
        /// Each call yields an independent enumerator over the same native list.
        /// </summary>
        public unsafe DatabaseEngineEnumerator GetEnumerator()
        {
            return new DatabaseEngineEnumerator(list);
        }

        #region Disposable

        protected virtual void Dispose([System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)] bool disposing)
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

    public class DatabaseEngineRegistry
    {
        public static unsafe DatabaseEngineList DatabaseEngineList
        {
            // Builds a new list on every access and needs Win32ASL.Init to have run, since ASL()
            // returns null before that.
            get { return new DatabaseEngineList(Win32ASL.ASL().QueryRegisteredDDs()); }
        }
    }
}
