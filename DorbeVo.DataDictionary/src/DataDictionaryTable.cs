using System;
using System.Collections;
using System.Collections.Generic;
using Clarion;

namespace DorbeVo.DataDictionary
{
    /// <summary>
    /// One table of a dictionary file: opens, creates and upgrades it, and writes records with
    /// the file's error turned into an exception. The accessor classes say which FILE, record,
    /// keys and fields it uses.
    /// </summary>
    public abstract class DataDictionaryTable
    {
        readonly DataDictionaryFile owner;
        string dataDictionaryName;

        protected DataDictionaryTable(DataDictionaryFile owner)
        {
            this.owner = owner;
        }

        /// <summary>The dictionary file the table belongs to.</summary>
        protected DataDictionaryFile Dictionary
        {
            get { return owner; }
        }

        /// <summary>The dictionary file's name, as last given to FileName.</summary>
        protected string DataDictionaryName
        {
            get { return dataDictionaryName; }
        }

        internal virtual string FileName
        {
            get { return DataFile.GetType().Name; }
            set { dataDictionaryName = value; }
        }

        protected abstract CGroup FilesRecord { get; }
        internal abstract CFile DataFile { get; }
        protected abstract AuditGroup Audit { get; }
        protected abstract CGroup NewRecord();
        protected abstract CGroup CloneFilesRecord();
        protected abstract void Assign(CGroup outRec, CGroup inRec);

        /// <summary>The layout of the table in older dictionaries, for DoUpgrade.</summary>
        protected virtual CFile OldFile
        {
            get { return null; }
        }

        protected void Assign(AuditGroup outRec, AuditGroup inRec)
        {
            if (outRec != null && inRec != null)
                outRec.___CLA_CopyFrom(inRec);
        }

        protected virtual void ClearRecord()
        {
            RTLProcs.CLEAR(FilesRecord);
        }

        /// <summary>Writes the rows a new table starts with.</summary>
        protected virtual void InitialiseTable()
        {
        }

        /// <summary>
        /// Opens the table; a table the file does not hold yet is created when createFile is set,
        /// and then given its first rows. Omitted arguments: create, and mode 34.
        /// </summary>
        internal virtual void OpenFile(bool __CLA___omitted_0, bool createFile, bool __CLA___omitted_1, byte openMode)
        {
            if (__CLA___omitted_0)
                createFile = true;
            if (__CLA___omitted_1)
                openMode = 34;
            RTLProcs.OPEN(DataFile, openMode);
            if (RTLProcs.ERRORCODE() == 2 && createFile)
            {
                RTLProcs.CREATE(DataFile);
                if (RTLProcs.ERRORCODE() != 0)
                    throw DataException("CREATE", false);
                RTLProcs.OPEN(DataFile, openMode);
                if (RTLProcs.ERRORCODE() != 0)
                    throw DataException("OPEN", false);
                InitialiseTable();
            }
            else if (RTLProcs.ERRORCODE() != 0)
                throw DataException("OPEN", false);
        }

        internal void Close()
        {
            RTLProcs.CLOSE(DataFile);
        }

        /// <summary>Throws when the table is missing or its record layout does not match.</summary>
        internal virtual void CheckFile()
        {
            RTLProcs.OPEN(DataFile, 64);
            if (RTLProcs.ERRORCODE() != 0)
                throw DataException("OPEN", false);
            RTLProcs.CLOSE(DataFile);
        }

        /// <summary>The structure version the table's layout on disk belongs to; 0 when unknown.</summary>
        internal virtual long WhatVersion()
        {
            return 0;
        }

        internal virtual void UpgradeFrom(int oldVer, string fileName)
        {
        }

        protected virtual void CopyUpgradeData(CGroup old)
        {
        }

        /// <summary>
        /// Builds the table anew in the working file from its rows in the older layout (OldFile) of
        /// the dictionary fileName.
        /// </summary>
        protected void DoUpgrade(string fileName)
        {
            CFile old = OldFile;
            old[PROP.NAME] = fileName + @"\!" + FileName;
            RTLProcs.OPEN(old, 64);
            if (RTLProcs.ERRORCODE() != 0)
                throw DataException("OPEN old", false);
            try
            {
                RTLProcs.REMOVE(DataFile);
                RTLProcs.CREATE(DataFile);
                if (RTLProcs.ERRORCODE() != 0)
                    throw DataException("CREATE", false);
                RTLProcs.OPEN(DataFile, 34);
                if (RTLProcs.ERRORCODE() != 0)
                    throw DataException("OPEN", false);
                try
                {
                    RTLProcs.SET(old);
                    while (true)
                    {
                        RTLProcs.NEXT(old);
                        if (RTLProcs.ERRORCODE() != 0)
                            break;
                        ClearRecord();
                        CopyUpgradeData(old.__CLA_GetRecord());
                        RTLProcs.ADD(DataFile);
                        if (RTLProcs.ERRORCODE() != 0)
                            throw DataException("ADD", true);
                    }
                }
                finally
                {
                    RTLProcs.CLOSE(DataFile);
                }
            }
            finally
            {
                RTLProcs.CLOSE(old);
            }
        }

        /// <summary>The exception for the file error of the operation just done.</summary>
        protected Exception DataException(string operation, bool recordError)
        {
            string message = FileName + ": " + operation;
            if (recordError)
                message += " (" + FilesRecord.GetType().DeclaringType.Name + ")";
            return new DataDictionaryFileException(DataDictionaryName, message,
                new System.Data.DataException("ERROR(" + RTLProcs.ERRORCODE() + ") " + RTLProcs.ERROR()));
        }

        /// <summary>Stamps a new row: created and modified now, by the logged in user, in the current version.</summary>
        protected void SetAuditForInsert(AuditGroup audit)
        {
            if (audit == null)
                return;
            SetAuditForUpdate(audit);
            audit.CreateDate = audit.ModifiedDate;
            audit.CreateTime = audit.ModifiedTime;
            audit.CreateUser = audit.ModifiedUser;
            audit.CreateVersionNumber = audit.ModifiedVersionNumber;
        }

        protected void SetAuditForUpdate(AuditGroup audit)
        {
            if (audit == null)
                return;
            audit.ModifiedDate = new ClaDate(RTLProcs.TODAY());
            audit.ModifiedTime = new ClaTime(RTLProcs.CLOCK());
            audit.ModifiedUser = Dictionary.curUser != null ? Dictionary.curUser.IdUser : new ClaString(16);
            audit.ModifiedVersionNumber = Convert.ToClaString(Dictionary.CurrentVersion);
        }

        /// <summary>Adds the record as a new row.</summary>
        public virtual void Insert(CGroup newRec)
        {
            Assign(FilesRecord, newRec);
            RTLProcs.ADD(DataFile);
            if (RTLProcs.ERRORCODE() != 0)
                throw DataException("ADD", true);
        }

        public int Records()
        {
            return RTLProcs.RECORDS(DataFile);
        }

        /// <summary>Every row in the order of the key.</summary>
        protected void Fetch(IList list, CKey key)
        {
            RTLProcs.SET(key);
            while (true)
            {
                RTLProcs.NEXT(DataFile);
                if (RTLProcs.ERRORCODE() != 0)
                    break;
                list.Add(CloneFilesRecord());
            }
        }

        /// <summary>Rows from the key value in the record buffer on, until stop says so.</summary>
        protected void Fetch(IList list, CKey key, Stopper stop, object stoppingInfo)
        {
            RTLProcs.SET(key, key);
            while (true)
            {
                RTLProcs.NEXT(DataFile);
                if (RTLProcs.ERRORCODE() != 0 || stop(stoppingInfo))
                    break;
                list.Add(CloneFilesRecord());
            }
        }

        /// <summary>Every row, last first in the order of the key.</summary>
        protected void FetchReverse(IList list, CKey key)
        {
            ArrayList all = new ArrayList();
            Fetch(all, key);
            for (int i = all.Count - 1; i >= 0; i--)
                list.Add(all[i]);
        }

        /// <summary>Runs code for id inside one transaction of the dictionary's tables.</summary>
        protected void TransactionedCode(object id, Action<object> code)
        {
            Dictionary.TransactionedCode(delegate { code(id); });
        }
    }

    /// <summary>A table whose rows have a unique id (IdKey).</summary>
    public abstract class IndexedDataDictionaryTable : DataDictionaryTable
    {
        protected IndexedDataDictionaryTable(DataDictionaryFile owner)
            : base(owner)
        {
        }

        protected abstract CKey IdKey { get; }
        protected abstract void SetId(CGroup record, object id);
        protected abstract object GetId(CGroup record);

        /// <summary>Reads the row of that id into the record buffer; false when there is none.</summary>
        protected bool GetRecord(object id)
        {
            SetId(FilesRecord, id);
            RTLProcs.GET(DataFile, IdKey);
            return RTLProcs.ERRORCODE() == 0;
        }

        /// <summary>A copy of the row of that id, or null.</summary>
        public CGroup GetById(object id)
        {
            return GetRecord(id) ? CloneFilesRecord() : null;
        }

        public void FetchById(CGroup record, object id)
        {
            if (GetRecord(id))
                Assign(record, FilesRecord);
        }

        public virtual bool RecordExist(object id)
        {
            return GetRecord(id);
        }

        /// <summary>Marks the row of that id as modified now.</summary>
        internal virtual void SetTimeStamp(object id)
        {
            if (Audit == null || !GetRecord(id))
                return;
            SetAuditForUpdate(Audit);
            RTLProcs.PUT(DataFile);
            if (RTLProcs.ERRORCODE() != 0)
                throw DataException("PUT", true);
        }

        /// <summary>Writes the record over the row with its id.</summary>
        public virtual void Update(CGroup rec)
        {
            if (!GetRecord(GetId(rec)))
                throw DataException("GET", true);
            Assign(FilesRecord, rec);
            RTLProcs.PUT(DataFile);
            if (RTLProcs.ERRORCODE() != 0)
                throw DataException("PUT", true);
        }

        /// <summary>Removes the row of that id and what hangs off it, in one transaction.</summary>
        public virtual void Delete(object id)
        {
            TransactionedCode(id, DoDelete);
        }

        void DoDelete(object id)
        {
            DeleteChildren(id);
            if (GetRecord(id))
            {
                RTLProcs.DELETE(DataFile);
                if (RTLProcs.ERRORCODE() != 0)
                    throw DataException("DELETE", true);
            }
        }

        /// <summary>Removes the comments and options of the item with that id.</summary>
        protected virtual void DeleteChildren(object id)
        {
            if (this != Dictionary.Comments)
                Dictionary.Comments.DeleteAll(id);
            if (this != Dictionary.Options)
                Dictionary.Options.DeleteAll(id);
        }
    }

    /// <summary>
    /// A table whose rows belong to a parent (ParentField) and are numbered within it
    /// (OrderField) through OrderKey.
    /// </summary>
    public abstract class OrderedDataDictionaryTable : IndexedDataDictionaryTable
    {
        /// <summary>Whether deleting a row renumbers the rows after it.</summary>
        protected bool moveRecords = true;

        protected OrderedDataDictionaryTable(DataDictionaryFile owner)
            : base(owner)
        {
        }

        protected abstract CKey OrderKey { get; }
        /// <summary>The row's number within its parent; none where the key orders the rows.</summary>
        protected virtual long OrderField
        {
            get { return 0; }
            set { }
        }

        /// <summary>The parent value in the record buffer; none where all rows are one list.</summary>
        protected virtual object ParentField
        {
            get { return null; }
            set { }
        }

        protected virtual object GetParentField(CGroup rec)
        {
            return null;
        }

        /// <summary>False where rows are kept in key order rather than numbered.</summary>
        protected virtual bool SequentialOrdering
        {
            get { return true; }
        }

        protected virtual bool ParentFieldEquals(object value)
        {
            return Same(ParentField, value);
        }

        protected virtual object CloneParent()
        {
            object parent = ParentField;
            ClaString s = parent as ClaString;
            return s != null ? new ClaString(s.GetBytes(), ClaString.EStringKind.Heap) : parent;
        }

        static bool Same(object a, object b)
        {
            return Text(a) == Text(b);
        }

        static string Text(object v)
        {
            if (v == null)
                return "";
            Type t = v.GetType();
            if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(KeyValuePair<,>))
                return Text(t.GetProperty("Key").GetValue(v, null)) + "\u0001" + Text(t.GetProperty("Value").GetValue(v, null));
            return v.ToString().TrimEnd(' ', '\0');
        }

        /// <summary>The rows of the parent in their order.</summary>
        protected void FetchByOrder(IList list, object parent)
        {
            ClearRecord();
            ParentField = parent;
            RTLProcs.SET(OrderKey, OrderKey);
            while (true)
            {
                RTLProcs.NEXT(DataFile);
                if (RTLProcs.ERRORCODE() != 0 || !ParentFieldEquals(parent))
                    break;
                list.Add(CloneFilesRecord());
            }
        }

        /// <summary>The number of rows of the parent.</summary>
        public int Records(object parent)
        {
            ArrayList rows = new ArrayList();
            FetchByOrder(rows, parent);
            return rows.Count;
        }

        /// <summary>True where the id is a row's id or, for a table without ids, a parent with rows.</summary>
        public override bool RecordExist(object id)
        {
            try
            {
                return base.RecordExist(id);
            }
            catch (NotImplementedException)
            {
                ClearRecord();
                ParentField = id;
                RTLProcs.SET(OrderKey, OrderKey);
                RTLProcs.NEXT(DataFile);
                return RTLProcs.ERRORCODE() == 0 && ParentFieldEquals(id);
            }
        }

        /// <summary>Adds the record at position (1 = first) among its parent's rows.</summary>
        public virtual void Insert(CGroup newRec, int position)
        {
            if (!SequentialOrdering)
            {
                Insert(newRec);
                return;
            }
            Dictionary.TransactionedCode(delegate
            {
                object parent = GetParentField(newRec);
                Renumber(parent, position, int.MaxValue, 1);
                Assign(FilesRecord, newRec);
                OrderField = position;
                RTLProcs.ADD(DataFile);
                if (RTLProcs.ERRORCODE() != 0)
                    throw DataException("ADD", true);
            });
        }

        /// <summary>Adds step to the order of the parent's rows numbered from..to.</summary>
        void Renumber(object parent, long from, long to, int step)
        {
            ArrayList rows = new ArrayList();
            FetchByOrder(rows, parent);
            if (step > 0)
                rows.Reverse();
            foreach (CGroup row in rows)
            {
                Assign(FilesRecord, row);
                long order = OrderField;
                if (order < from || order > to)
                    continue;
                RTLProcs.GET(DataFile, IdKey);
                if (RTLProcs.ERRORCODE() != 0)
                    throw DataException("GET", true);
                OrderField = order + step;
                RTLProcs.PUT(DataFile);
                if (RTLProcs.ERRORCODE() != 0)
                    throw DataException("PUT", true);
            }
        }

        public override void Delete(object id)
        {
            Delete(id, false);
        }

        /// <summary>Removes the row; the rows after it move up one unless noReorder is set.</summary>
        public void Delete(object id, bool noReorder)
        {
            moveRecords = !noReorder;
            TransactionedCode(id, DoDeleteOrderedRec);
        }

        protected void DoDeleteOrderedRec(object id)
        {
            if (!GetRecord(id))
                return;
            object parent = CloneParent();
            long order = SequentialOrdering ? OrderField : 0;
            DeleteCurrentChildren();
            GetRecord(id);
            RTLProcs.DELETE(DataFile);
            if (RTLProcs.ERRORCODE() != 0)
                throw DataException("DELETE", true);
            if (moveRecords && SequentialOrdering)
                Renumber(parent, order + 1, int.MaxValue, -1);
            moveRecords = true;
        }

        /// <summary>Removes what hangs off the row in the record buffer.</summary>
        protected virtual void DeleteCurrentChildren()
        {
            DeleteChildren(GetId(CloneFilesRecord()));
        }

        /// <summary>Removes every row of the parent and what hangs off them.</summary>
        internal virtual void DeleteAll(object id)
        {
            while (true)
            {
                ClearRecord();
                ParentField = id;
                RTLProcs.SET(OrderKey, OrderKey);
                RTLProcs.NEXT(DataFile);
                if (RTLProcs.ERRORCODE() != 0 || !ParentFieldEquals(id))
                    break;
                CGroup row = CloneFilesRecord();
                DeleteCurrentChildren();
                Assign(FilesRecord, row);
                RTLProcs.SET(OrderKey, OrderKey);
                RTLProcs.NEXT(DataFile);
                RTLProcs.DELETE(DataFile);
                if (RTLProcs.ERRORCODE() != 0)
                    throw DataException("DELETE", true);
            }
        }

        /// <summary>Moves the row to position (1 = first) among its own parent's rows.</summary>
        public void MoveTo(object id, int position)
        {
            // a row not written yet has no place to move from
            if (!GetRecord(id))
                return;
            MoveTo(id, CloneParent(), position);
        }

        /// <summary>Moves the row to position among the rows of newParent.</summary>
        public void MoveTo(object id, object newParent, int position)
        {
            Dictionary.TransactionedCode(delegate
            {
                if (!GetRecord(id))
                    return;
                object oldParent = CloneParent();
                long oldOrder = OrderField;
                CGroup row = CloneFilesRecord();
                Renumber(oldParent, oldOrder + 1, int.MaxValue, -1);
                Renumber(newParent, position, int.MaxValue, 1);
                if (!GetRecord(id))
                    throw DataException("GET", true);
                ParentField = newParent;
                OrderField = position;
                RTLProcs.PUT(DataFile);
                if (RTLProcs.ERRORCODE() != 0)
                    throw DataException("PUT", true);
            });
        }
    }
}
