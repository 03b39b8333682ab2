/*
 * Wraps each of the dictionary's Clarion data files (aliases, categories, comments, options,
 * relations) in a table class that hands its file, record buffer, keys and typed column accessors
 * to shared base classes. The base classes work through these overrides: FilesRecord is the file's
 * live record buffer, CloneFilesRecord copies that buffer into a new record, and SetId, GetId,
 * ParentField and OrderField reach columns through the concrete record type. The ordered tables
 * fetch one parent's rows through FetchByOrder, while RelationsFile scans its whole file with SET
 * and NEXT. Setting FileName points the Clarion file at a folder before the base stores the name.
 * TableList is a Clarion-style queue whose entries each hold one table object.
 */
using System;
using System.Collections;
using Clarion;

namespace DorbeVo.DataDictionary
{
    /// <summary>
    /// Alternate names of tables: ordered within the aliased table (IdTable).
    /// </summary>
    public class AliasesFile : OrderedDataDictionaryTable
    {
        /// <summary>
        /// The Clarion file object; its __CLA_CVar_Record is the one record buffer that reads fill
        /// and writes take, so the properties below all read or write that shared buffer.
        /// </summary>
        private Aliases file;

        public AliasesFile(DataDictionaryFile owner)
            : base(owner)
        {
            this.file = new Aliases();
        }

        protected override CKey OrderKey
        {
            get { return this.file.ByOrder; }
        }

        /// <summary>
        /// The column holds an int, so the setter keeps only the int part of the long that the base
        /// passes in.
        /// </summary>
        protected override long OrderField
        {
            get { return this.file.__CLA_CVar_Record.Order; }
            set { this.file.__CLA_CVar_Record.Order = (int)value; }
        }

        protected override object ParentField
        {
            get { return this.file.__CLA_CVar_Record.IdTable; }
            // The parent id is turned into a Clarion string and assigned into the buffer's
            // existing IdTable field.
            set { this.file.__CLA_CVar_Record.IdTable.AssignString((ClaString)RTLSupport.AsCLASTRING(value)); }
        }

        /// <summary>
        /// Reads the parent from any record passed in, not only from the live buffer.
        /// </summary>
        protected override object GetParentField(CGroup rec)
        {
            return ((Aliases.Record)rec).IdTable;
        }

        protected override CGroup FilesRecord
        {
            get { return this.file.__CLA_CVar_Record; }
        }

        internal override CFile DataFile
        {
            get { return this.file; }
        }

        protected override CKey IdKey
        {
            get { return this.file.ById; }
        }

        protected override AuditGroup Audit
        {
            get { return this.file.__CLA_CVar_Record.Audit; }
        }

        internal override string FileName
        {
            get { return "Aliases"; }
            // The Clarion file's name becomes the given value, a backslash and "!Aliases"; the
            // plain value then goes to the base, and the getter keeps returning the fixed table
            // name.
            set
            {
                this.file[PROP.NAME] = value + @"\!Aliases";
                base.FileName = value;
            }
        }

        protected override CGroup NewRecord()
        {
            return new Aliases.Record();
        }

        /// <summary>
        /// Copies the live buffer into a new record, so the row keeps its values after the next
        /// read overwrites the buffer.
        /// </summary>
        protected override CGroup CloneFilesRecord()
        {
            Aliases.Record r = new Aliases.Record();
            Assign(r, this.file.__CLA_CVar_Record);
            return r;
        }

        /// <summary>
        /// The id is written into the IdAlias column of the given record, not the live buffer.
        /// </summary>
        protected override void SetId(CGroup record, object id)
        {
            ((Aliases.Record)record).IdAlias.AssignString((ClaString)RTLSupport.AsCLASTRING(id));
        }

        protected override object GetId(CGroup record)
        {
            return ((Aliases.Record)record).IdAlias;
        }

        /// <summary>
        /// Copies the Clarion group field by field; CloneFilesRecord relies on this.
        /// </summary>
        protected override void Assign(CGroup outRec, CGroup inRec)
        {
            outRec.___CLA_CopyFrom(inRec);
        }

        /// <summary>The rows of the parent in their order.</summary>
        public void Fetch(ref Aliases.Record[] records, ClaString parentId)
        {
            // FetchByOrder fills an untyped list, which is then turned into a typed array; if
            // nothing is fetched the result is an empty array, never null.
            ArrayList tmp = new ArrayList();
            FetchByOrder(tmp, parentId);
            records = (Aliases.Record[])tmp.ToArray(typeof(Aliases.Record));
        }

    }

    /// <summary>
    /// Category names for tables, in one list ordered by Order.
    /// </summary>
    public class CategoriesFile : OrderedDataDictionaryTable
    {
        private Categories file;

        public CategoriesFile(DataDictionaryFile owner)
            : base(owner)
        {
            this.file = new Categories();
        }

        protected override CKey OrderKey
        {
            get { return this.file.ByOrder; }
        }

        protected override long OrderField
        {
            get { return this.file.__CLA_CVar_Record.Order; }
            set { this.file.__CLA_CVar_Record.Order = (int)value; }
        }

        /// <summary>All rows are one list: there is no parent.</summary>
        protected override object ParentField
        {
            // With no parent the getter returns null and the setter ignores its value, so every
            // category belongs to the same single list.
            get { return null; }
            set { }
        }

        protected override object GetParentField(CGroup rec)
        {
            // Null for every record, matching ParentField, so no record is ever told apart by
            // parent.
            return null;
        }

        protected override CGroup FilesRecord
        {
            get { return this.file.__CLA_CVar_Record; }
        }

        internal override CFile DataFile
        {
            get { return this.file; }
        }

        protected override CKey IdKey
        {
            get { return this.file.ById; }
        }

        protected override AuditGroup Audit
        {
            get { return this.file.__CLA_CVar_Record.Audit; }
        }

        internal override string FileName
        {
            get { return "Categories"; }
            set
            {
                this.file[PROP.NAME] = value + @"\!Categories";
                base.FileName = value;
            }
        }

        protected override CGroup NewRecord()
        {
            return new Categories.Record();
        }

        protected override CGroup CloneFilesRecord()
        {
            Categories.Record r = new Categories.Record();
            Assign(r, this.file.__CLA_CVar_Record);
            return r;
        }

        protected override void SetId(CGroup record, object id)
        {
            ((Categories.Record)record).IdCategory.AssignString((ClaString)RTLSupport.AsCLASTRING(id));
        }

        protected override object GetId(CGroup record)
        {
            return ((Categories.Record)record).IdCategory;
        }

        protected override void Assign(CGroup outRec, CGroup inRec)
        {
            outRec.___CLA_CopyFrom(inRec);
        }

        /// <summary>All rows in their order.</summary>
        public void Fetch(ref Categories.Record[] records)
        {
            ArrayList tmp = new ArrayList();
            // Null as the parent id asks for the one list that all categories share.
            FetchByOrder(tmp, null);
            records = (Categories.Record[])tmp.ToArray(typeof(Categories.Record));
        }

    }

    /// <summary>
    /// Comments of the dictionary, its tables and fields, ordered within their parent item.
    /// </summary>
    public class CommentsFile : OrderedDataDictionaryTable
    {
        private Comments file;

        public CommentsFile(DataDictionaryFile owner)
            : base(owner)
        {
            this.file = new Comments();
        }

        protected override CKey OrderKey
        {
            get { return this.file.ByOrder; }
        }

        protected override long OrderField
        {
            get { return this.file.__CLA_CVar_Record.Order; }
            set { this.file.__CLA_CVar_Record.Order = (int)value; }
        }

        protected override object ParentField
        {
            // IdParent can name the dictionary, a table or a field, so one parent column serves
            // every kind of commented item.
            get { return this.file.__CLA_CVar_Record.IdParent; }
            set { this.file.__CLA_CVar_Record.IdParent.AssignString((ClaString)RTLSupport.AsCLASTRING(value)); }
        }

        protected override object GetParentField(CGroup rec)
        {
            return ((Comments.Record)rec).IdParent;
        }

        protected override CGroup FilesRecord
        {
            get { return this.file.__CLA_CVar_Record; }
        }

        internal override CFile DataFile
        {
            get { return this.file; }
        }

        protected override CKey IdKey
        {
            get { return this.file.ById; }
        }

        protected override AuditGroup Audit
        {
            get { return this.file.__CLA_CVar_Record.Audit; }
        }

        internal override string FileName
        {
            get { return "Comments"; }
            set
            {
                this.file[PROP.NAME] = value + @"\!Comments";
                base.FileName = value;
            }
        }

        protected override CGroup NewRecord()
        {
            return new Comments.Record();
        }

        /// <summary>
        /// A separate copy of the buffer, for the same reason as in the other tables: the buffer is
        /// reused by each read.
        /// </summary>
        protected override CGroup CloneFilesRecord()
        {
            Comments.Record r = new Comments.Record();
            Assign(r, this.file.__CLA_CVar_Record);
            return r;
        }

        protected override void SetId(CGroup record, object id)
        {
            ((Comments.Record)record).IdComment.AssignString((ClaString)RTLSupport.AsCLASTRING(id));
        }

        protected override object GetId(CGroup record)
        {
            return ((Comments.Record)record).IdComment;
        }

        protected override void Assign(CGroup outRec, CGroup inRec)
        {
            outRec.___CLA_CopyFrom(inRec);
        }

        /// <summary>The rows of the parent in their order.</summary>
        public void Fetch(ref Comments.Record[] records, ClaString parentId)
        {
            // parentId is the IdParent value of the item whose comments are wanted.
            ArrayList tmp = new ArrayList();
            FetchByOrder(tmp, parentId);
            records = (Comments.Record[])tmp.ToArray(typeof(Comments.Record));
        }

    }

    /// <summary>
    /// Options (name and value) of any item, ordered within their parent item.
    /// </summary>
    public class OptionsFile : OrderedDataDictionaryTable
    {
        private Options file;

        public OptionsFile(DataDictionaryFile owner)
            : base(owner)
        {
            this.file = new Options();
        }

        protected override CKey OrderKey
        {
            get { return this.file.ByOrder; }
        }

        protected override long OrderField
        {
            get { return this.file.__CLA_CVar_Record.Order; }
            set { this.file.__CLA_CVar_Record.Order = (int)value; }
        }

        protected override object ParentField
        {
            // Same parent column as in CommentsFile; options of any item are kept apart only by
            // this id.
            get { return this.file.__CLA_CVar_Record.IdParent; }
            set { this.file.__CLA_CVar_Record.IdParent.AssignString((ClaString)RTLSupport.AsCLASTRING(value)); }
        }

        protected override object GetParentField(CGroup rec)
        {
            return ((Options.Record)rec).IdParent;
        }

        protected override CGroup FilesRecord
        {
            get { return this.file.__CLA_CVar_Record; }
        }

        internal override CFile DataFile
        {
            get { return this.file; }
        }

        protected override CKey IdKey
        {
            get { return this.file.ById; }
        }

        /// <summary>
        /// Options rows carry no audit group, so the base gets null for this table.
        /// </summary>
        protected override AuditGroup Audit
        {
            get { return null; }
        }

        internal override string FileName
        {
            get { return "Options"; }
            set
            {
                this.file[PROP.NAME] = value + @"\!Options";
                base.FileName = value;
            }
        }

        protected override CGroup NewRecord()
        {
            return new Options.Record();
        }

        /// <summary>
        /// Copies the whole row, the option's value included.
        /// </summary>
        protected override CGroup CloneFilesRecord()
        {
            Options.Record r = new Options.Record();
            Assign(r, this.file.__CLA_CVar_Record);
            return r;
        }

        protected override void SetId(CGroup record, object id)
        {
            ((Options.Record)record).IdOption.AssignString((ClaString)RTLSupport.AsCLASTRING(id));
        }

        protected override object GetId(CGroup record)
        {
            return ((Options.Record)record).IdOption;
        }

        protected override void Assign(CGroup outRec, CGroup inRec)
        {
            outRec.___CLA_CopyFrom(inRec);
        }

        /// <summary>The rows of the parent in their order.</summary>
        public void Fetch(ref Options.Record[] records, ClaString parentId)
        {
            ArrayList tmp = new ArrayList();
            // Rows come back in the order given by the ByOrder key for this parent.
            FetchByOrder(tmp, parentId);
            records = (Options.Record[])tmp.ToArray(typeof(Options.Record));
        }

        /// <summary>The longest value an option row holds.</summary>
        public int MaxValueLength
        {
            // Measures the buffer size of the OptionValue column, which is the capacity of that
            // column rather than the length of any stored value.
            get { return this.file.__CLA_CVar_Record.OptionValue.GetBufferSize(); }
        }

    }

    /// <summary>
    /// Relations between tables (or their aliases), each with the keys on both sides.
    /// </summary>
    public class RelationsFile : IndexedDataDictionaryTable
    {
        private Relations file;

        /// <summary>
        /// Relations are indexed only, so this class has no order or parent overrides.
        /// </summary>
        public RelationsFile(DataDictionaryFile owner)
            : base(owner)
        {
            this.file = new Relations();
        }

        protected override CGroup FilesRecord
        {
            get { return this.file.__CLA_CVar_Record; }
        }

        internal override CFile DataFile
        {
            get { return this.file; }
        }

        protected override CKey IdKey
        {
            get { return this.file.ById; }
        }

        protected override AuditGroup Audit
        {
            get { return this.file.__CLA_CVar_Record.Audit; }
        }

        internal override string FileName
        {
            get { return "Relations"; }
            set
            {
                this.file[PROP.NAME] = value + @"\!Relations";
                base.FileName = value;
            }
        }

        protected override CGroup NewRecord()
        {
            return new Relations.Record();
        }

        protected override CGroup CloneFilesRecord()
        {
            Relations.Record r = new Relations.Record();
            Assign(r, this.file.__CLA_CVar_Record);
            return r;
        }

        protected override void SetId(CGroup record, object id)
        {
            ((Relations.Record)record).IdRelation.AssignString((ClaString)RTLSupport.AsCLASTRING(id));
        }

        /// <summary>
        /// IdRelation is the id that DeleteChildren receives and passes on to the mappings.
        /// </summary>
        protected override object GetId(CGroup record)
        {
            return ((Relations.Record)record).IdRelation;
        }

        protected override void Assign(CGroup outRec, CGroup inRec)
        {
            outRec.___CLA_CopyFrom(inRec);
        }

        /// <summary>
        /// The relations where the table is the parent (parentFile) or the child. A table's own
        /// relations name it with no alias; with aliasOrCopy set, relations naming it as the
        /// alias count too.
        /// </summary>
        public void Fetch(ref Relations.Record[] records, ClaString tableId, bool parentFile, bool aliasOrCopy)
        {
            // Matches are collected in an untyped list and converted to a typed array at the end.
            ArrayList tmp = new ArrayList();
            string id = tableId.ToString();
            // SET with no key starts a sequential read of the whole file; each NEXT then fills the
            // live buffer with the following record.
            RTLProcs.SET(this.file);
            while (true)
            {
                RTLProcs.NEXT(this.file);
                // A nonzero ERRORCODE ends the scan, whether at end of file or on a read error;
                // rows gathered up to then are still returned.
                if (RTLProcs.ERRORCODE() != 0)
                    break;
                Relations.Record r = this.file.__CLA_CVar_Record;
                // parentFile picks the primary side of the relation, otherwise the foreign side;
                // the table and alias are always taken from the same side.
                ClaString table = parentFile ? r.IdPrimaryTable : r.IdForeignTable;
                ClaString alias = parentFile ? r.IdPrimaryAlias : r.IdForeignAlias;
                // Example with id T: a row whose table is T and whose alias is a null GUID matches
                // in both modes, while a row whose alias is T (and table is something else)
                // matches only when aliasOrCopy is true.
                bool found = aliasOrCopy
                    ? table.ToString() == id || alias.ToString() == id
                    : table.ToString() == id && Convert.IsNullGuid(alias);
                // The buffer is cloned because the next NEXT overwrites it; adding the buffer
                // itself would leave every list entry referring to the same last record.
                if (found)
                    tmp.Add(CloneFilesRecord());
            }
            records = (Relations.Record[])tmp.ToArray(typeof(Relations.Record));
        }

        /// <summary>The mappings go with the relation.</summary>
        protected override void DeleteChildren(object id)
        {
            // The relation's mappings are deleted by its id before the base removes the relation's
            // other children.
            Dictionary.Mappings.DeleteAll(id);
            base.DeleteChildren(id);
        }
    }

    /// <summary>The dictionary's tables in the order they are opened, closed and upgraded (a QUEUE).</summary>
    public class TableList : CQueue
    {
        /// <summary>
        /// A queue entry holding a reference to a table object.
        /// </summary>
        public class Record : IQRecord
        {
            public DataDictionaryTable table;
            private int auxKey;

            /// <summary>
            /// Every pair of entries compares equal, so no field orders this queue.
            /// </summary>
            public int __CLA___Compare(IQRecord rec, int nFld)
            {
                return 0;
            }

            public IQRecord __CLA___Clone()
            {
                Record r = new Record();
                r.__CLA___CopyFrom(this);
                return r;
            }

            /// <summary>
            /// Only the table reference is copied; auxKey is not, so a clone starts with an aux key
            /// of 0.
            /// </summary>
            public void __CLA___CopyFrom(IQRecord rec)
            {
                table = ((Record)rec).table;
            }

            /// <summary>
            /// The aux key is stored and returned unchanged for the queue's own use.
            /// </summary>
            public void __CLA___SetAuxKey(int key) { auxKey = key; }
            public int __CLA___GetAuxKey() { return auxKey; }
        }

        /// <summary>
        /// The queue's record buffer, which callers fill before adding an entry and read after
        /// fetching one.
        /// </summary>
        public readonly Record __CLA_RECORD = new Record();

        public TableList()
        {
            // The queue works through m_rec, so pointing it at __CLA_RECORD makes that field the
            // buffer for every queue operation.
            m_rec = __CLA_RECORD;
        }
    }
}
