/*
 * Connects the TableCategories data file to the ordered dictionary table base class. Each record
 * links a category id to a table id and also holds an Order and a Usage byte. The base class
 * reaches the file only through the keys, fields and record helpers overridden here. An item's
 * identity is its (category, table) pair, and its ordering group is its (category, usage) pair.
 * While DeleteAll runs, the inDeleteAll flag narrows that group to the category alone. During an
 * upgrade, older layouts are read through the V1 or V3 file classes and copied into the current
 * record.
 */
namespace DorbeVo.DataDictionary
{
    using ICSharpCode.Core;
    using Clarion;
    using Clarion.RefWraps;
    using System;
    using System.Collections;
    using System.Collections.Generic;
    using System.Data;

    public class TableCategoriesFile : OrderedDataDictionaryTable
    {
        [ClaOffset(1)]
        private TableCategories file;

        /// <summary>
        /// The layout version being upgraded from, set by UpgradeFrom. A value of 1 selects the V1
        /// classes, and any other value selects the V3 classes.
        /// </summary>
        [ClaOffset(8)]
        public int oldVersion;

        [ClaOffset(9)]
        private TableCategoriesV1 v1File;

        [ClaOffset(14)]
        private TableCategoriesV3 v3File;

        /// <summary>
        /// True only while DeleteAll runs. While it is set, ParentField, GetParentField and
        /// CloneParent use the category string alone instead of the (category, usage) pair.
        /// </summary>
        [ClaOffset(20)]
        public bool inDeleteAll;

        static TableCategoriesFile()
        {
        }

        public TableCategoriesFile(DataDictionaryFile owner) :
                base(owner)
        {
            this.ClaInit();
            this.file = new TableCategories();
        }

        protected override CKey IdKey
        {
            get
            {
                return this.file.ByTable;
            }
        }

        protected override CKey OrderKey
        {
            get
            {
                return this.file.ByCategory;
            }
        }

        /// <summary>
        /// Order is stored as an int, so the long value from the base class is narrowed when it is
        /// set.
        /// </summary>
        protected override long OrderField
        {
            get
            {
                return this.file.__CLA_CVar_Record.Order;
            }

            set
            {
                this.file.__CLA_CVar_Record.Order = (int)value;
            }
        }

        /// <summary>
        /// The value is returned boxed. For category "Main" and usage 2, it is the pair ("Main", 2)
        /// outside DeleteAll and just "Main" inside it.
        /// </summary>
        protected override object ParentField
        {
            get
            {
                if (this.inDeleteAll)
                {
                    return this.file.__CLA_CVar_Record.IdCategory;
                }

                return new KeyValuePair<ClaString, byte>(this.file.__CLA_CVar_Record.IdCategory, this.file.__CLA_CVar_Record.Usage);
            }

            // The setter needs the same shape the getter returns for the current inDeleteAll
            // state, because the unboxing cast to the pair type throws for any other object.
            set
            {
                KeyValuePair<ClaString, byte> f = default(KeyValuePair<ClaString, byte>);

                if (this.inDeleteAll)
                {
                    this.file.__CLA_CVar_Record.IdCategory.AssignString(RTLSupport.CastObjectToClaString(value, (ClaString.EStringKind)0));
                    return;
                }

                f = (KeyValuePair<ClaString, byte>)value;
                this.file.__CLA_CVar_Record.IdCategory.AssignString(f.Key);
                this.file.__CLA_CVar_Record.Usage = f.Value;
            }
        }

        protected override CGroup FilesRecord
        {
            get
            {
                return this.file.__CLA_CVar_Record;
            }
        }

        internal override CFile DataFile
        {
            get
            {
                return this.file;
            }
        }

        protected override AuditGroup Audit
        {
            get
            {
                return null;
            }
        }

        /// <summary>
        /// The getter always returns the fixed table name. The setter gives the data file the path
        /// plus a fixed suffix, so "C:\dict" becomes "C:\dict\!TableCategories", while the base
        /// class keeps "C:\dict".
        /// </summary>
        internal override string FileName
        {
            get
            {
                return "TableCategories";
            }

            set
            {
                this.file[PROP.NAME] = value + @"\!TableCategories";
                base.FileName = value;
            }
        }

        /// <summary>
        /// Each read creates a new old-format file object and also stores it in v1File or v3File.
        /// Version 1 gets the V1 layout, and every other value gets the V3 layout.
        /// </summary>
        protected override CFile OldFile
        {
            get
            {
                if (this.oldVersion == 1)
                {
                    this.v1File = new TableCategoriesV1();
                    return this.v1File;
                }

                this.v3File = new TableCategoriesV3();
                return this.v3File;
            }
        }

        private void ClaInit()
        {
            this.oldVersion = 0;
            this.inDeleteAll = false;
        }

        /// <summary>
        /// Expects id to be a (category, table) pair of ClaStrings, the shape GetId returns. The
        /// record is cast directly, so a record of any other type throws InvalidCastException.
        /// </summary>
        [NonProc]
        protected override void SetId(CGroup record, object id)
        {
            TableCategories.Record rec = default(TableCategories.Record);
            KeyValuePair<ClaString, ClaString> f = default(KeyValuePair<ClaString, ClaString>);

            rec = (TableCategories.Record)record;
            f = (KeyValuePair<ClaString, ClaString>)id;
            rec.IdCategory.AssignString(f.Key);
            rec.IdTable.AssignString(f.Value);
        }

        [NonProc]
        protected override object GetId(CGroup record)
        {
            TableCategories.Record rec = (TableCategories.Record)RTLSupport.AsGROUP(record, typeof(TableCategories.Record));
            if (RTLSupport.RefEqual(rec, null))
            {
                throw new System.ArgumentException("Record must be or type TableCategories.Record");
            }

            return new KeyValuePair<ClaString, ClaString>(rec.IdCategory, rec.IdTable);
        }

        [NonProc]
        protected override object CloneParent()
        {
            KeyValuePair<ClaString, byte> v = default(KeyValuePair<ClaString, byte>);
            KeyValuePair<ClaString, byte> f = default(KeyValuePair<ClaString, byte>);

            if (this.inDeleteAll)
            {
                return new ClaString(this.file.__CLA_CVar_Record.IdCategory.GetBytes(), (ClaString.EStringKind)0);
            }

            f = (KeyValuePair<ClaString, byte>)this.ParentField;
            v = new KeyValuePair<ClaString, byte>(
                new ClaString(f.Key.GetBytes(), (ClaString.EStringKind)0),
                f.Value);
            return v;
        }

        /// <summary>
        /// Reads the parent value from the given record instead of the file's current record, using
        /// the same inDeleteAll rule as ParentField.
        /// </summary>
        [NonProc]
        protected override object GetParentField(CGroup rec)
        {
            TableCategories.Record tmp = (TableCategories.Record)RTLSupport.AsGROUP(rec, typeof(TableCategories.Record));

            if (this.inDeleteAll)
            {
                return tmp.IdCategory;
            }

            // Usage is kept as a byte, so this pair has the same types as the one ParentField
            // holds: a string and a byte.
            return new KeyValuePair<ClaString, byte>(tmp.IdCategory, tmp.Usage);
        }

        [NonProc]
        protected override CGroup NewRecord()
        {
            return new TableCategories.Record();
        }

        /// <summary>
        /// Copies the file's current record buffer into a separate record object through the typed
        /// Assign.
        /// </summary>
        [NonProc]
        protected override CGroup CloneFilesRecord()
        {
            TableCategories.Record outputRec = new TableCategories.Record();
            this.Assign(outputRec, this.file.__CLA_CVar_Record);
            return outputRec;
        }

        [NonProc]
        internal void Assign(TableCategories.Record outputRec, [ConstParam] TableCategories.Record inputRec)
        {
            // Usage is copied along with the ids and the order.
            outputRec.IdCategory.AssignBytes(inputRec.IdCategory.GetBytes());
            outputRec.IdTable.AssignBytes(inputRec.IdTable.GetBytes());
            outputRec.Order = inputRec.Order;
            outputRec.Usage = inputRec.Usage;
        }

        /// <summary>
        /// Both arguments go through AsGROUP and are passed to the typed overload. If inRec
        /// converts to null, an ArgumentException is thrown.
        /// </summary>
        [NonProc]
        protected override void Assign(CGroup outRec, [ConstParam] CGroup inRec)
        {
            TableCategories.Record outputRec = (TableCategories.Record)RTLSupport.AsGROUP(inRec, typeof(TableCategories.Record));
            if (RTLSupport.RefEqual(outputRec, null))
            {
                throw new System.ArgumentException("inRec must be or type TableCategories.Record");
            }

            TableCategories.Record inputRec = (TableCategories.Record)RTLSupport.AsGROUP(inRec, typeof(TableCategories.Record));
            if (RTLSupport.RefEqual(inputRec, null))
            {
                throw new System.ArgumentException("inRec must be or type TableCategories.Record");
            }

            this.Assign(
                (TableCategories.Record)RTLSupport.AsGROUP(outRec, typeof(TableCategories.Record)),
                (TableCategories.Record)RTLSupport.AsGROUP(inRec, typeof(TableCategories.Record)));
        }

        /// <summary>
        /// Only versions up to 3 are upgraded; for a higher oldVer nothing changes. oldVersion is
        /// set before DoUpgrade because OldFile and CopyUpgradeData pick the layout from it.
        /// </summary>
        [NonProc]
        internal override void UpgradeFrom(int oldVer, string fileName)
        {
            if (oldVer <= 3)
            {
                this.oldVersion = oldVer;
                this.DoUpgrade(fileName);
            }
        }

        [NonProc]
        protected override void CopyUpgradeData(CGroup old)
        {
            // Only the ids are copied from either old layout, so Order and Usage both start at 0
            // in the upgraded record.
            this.file.__CLA_CVar_Record.Order = 0;
            this.file.__CLA_CVar_Record.Usage = 0;

            if (this.oldVersion == 1)
            {
                TableCategoriesV1.Record oldV1 = (TableCategoriesV1.Record)old;
                this.file.__CLA_CVar_Record.IdTable.AssignString(oldV1.IdTable);
                this.file.__CLA_CVar_Record.IdCategory.AssignString(oldV1.IdCategory);
                return;
            }

            TableCategoriesV3.Record oldV3 = (TableCategoriesV3.Record)old;
            this.file.__CLA_CVar_Record.IdTable.AssignString(oldV3.IdTable);
            this.file.__CLA_CVar_Record.IdCategory.AssignString(oldV3.IdCategory);
        }

        /// <summary>
        /// Passes the (category, type) pair, with type in the Usage position, to the base
        /// FetchByOrder, which fills a list. That list is converted into a TableCategories.Record
        /// array that replaces records.
        /// </summary>
        [NonProc]
        public void Fetch(ref TableCategories.Record[] records, [ClaType((EClaType)3)] ClaString category, byte type)
        {
            ArrayList refTmp = new ArrayList();
            this.FetchByOrder(refTmp, new KeyValuePair<ClaString, byte>(category, type));
            records = (TableCategories.Record[])RTLSupport.AsGROUP(refTmp.ToArray(typeof(TableCategories.Record)), typeof(TableCategories.Record[]));
        }

        /// <summary>
        /// Builds the (category, table) identity pair, the same shape GetId returns, and passes it
        /// to the base Delete.
        /// </summary>
        [NonProc]
        public virtual void Delete([ClaType((EClaType)3)] ClaString category, [ClaType((EClaType)3)] ClaString @file)
        {
            this.Delete(new KeyValuePair<ClaString, ClaString>(category, file));
        }

        /// <summary>
        /// inDeleteAll is raised around the base call, so every parent value read or set during the
        /// call is the category without its usage.
        /// </summary>
        [NonProc]
        internal override void DeleteAll(object id)
        {
            this.inDeleteAll = true;
            base.DeleteAll(id);
            this.inDeleteAll = false;
        }
    }
}
