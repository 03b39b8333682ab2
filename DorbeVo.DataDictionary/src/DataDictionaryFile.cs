/*
 * Maps three data-dictionary tables (trigger code lines, triggers and users) onto Clarion files so
 * that the shared table base classes can read and write them. Each table class holds one file
 * object and reports its keys, record buffer, parent field and audit group to the base class
 * through overridden members. That record buffer is state shared by every method on the instance:
 * methods load key values into it, position with SET or GET, then move rows with NEXT, PUT, ADD or
 * DELETE, so each call overwrites whatever the previous call left there. Deleting a trigger also
 * removes its code lines and its field rows, and the users table adds an administrator row when it
 * is empty.
 */
using System;
using System.Collections.Generic;
using Clarion;
namespace DorbeVo.DataDictionary
{
    public partial class TriggerCodeFile :
        OrderedDataDictionaryTable
    {
        /// <summary>
        /// The file object whose record buffer is the working row for every member of this class;
        /// the overrides below expose that buffer and its keys to the ordered base table.
        /// </summary>
        [ClaOffset(1)]
        private TriggerCode @file;
        public TriggerCodeFile(global::DorbeVo.DataDictionary.DataDictionaryFile owner) 
            : base(owner)
        {
            __CLA___ClaInit();
            @file = new DorbeVo.DataDictionary.TriggerCode();
        }
        protected override CKey OrderKey
        {
            get
            {
                // Code lines of one trigger are read in ByTrigger order; the base class uses this
                // key together with OrderField (LineNumber) and ParentField (IdTrigger).
                return @file.@ByTrigger;
            }
        }
        protected override long OrderField
        {
            get
            {
                return @file.@__CLA_CVar_Record.@LineNumber;
            }
            set
            {
                // The long is narrowed to uint with an unchecked cast, so a negative value or one
                // above uint.MaxValue wraps instead of failing.
                @file.@__CLA_CVar_Record.@LineNumber = (uint)value;
            }
        }
        protected override Object ParentField
        {
            get
            {
                return @file.@__CLA_CVar_Record.@IdTrigger;
            }
            set
            {
                // The value goes through AsCLASTRING before assignment, so the parent id can be
                // passed in as any object that converts to a Clarion string.
                @file.@__CLA_CVar_Record.@IdTrigger.AssignString((ClaString)RTLSupport.AsCLASTRING(value));
            }
        }
        protected override CKey IdKey
        {
            get
            {
                // A code line is identified only by its trigger id plus its line number, so this
                // member, SetId and GetId all throw; callers must use the parent-based, ordered
                // operations.
                throw new NotImplementedException("Trigger Code does not have a single component unique key");
            }
        }
        protected override CGroup FilesRecord
        {
            get
            {
                return @file.@__CLA_CVar_Record;
            }
        }
        internal override CFile DataFile
        {
            get
            {
                return @file;
            }
        }
        protected override AuditGroup Audit
        {
            get
            {
                // Code lines carry no audit group, so null is returned here instead of a group
                // from the record.
                return null;
            }
        }
        internal override String FileName
        {
            get
            {
                // The getter returns the fixed table name whatever path was last set; the setter
                // passes the path to the base and to the file.
                return "TriggerCode";
            }
            set
            {
                @file[Clarion.PROP.NAME] =
                value + "\\!TriggerCode";
                base.FileName = value;
            }
        }
        private void __CLA___ClaInit()
        {
        }
        [NonProc]
        protected override Object GetParentField(CGroup rec)
        {
            // Reads the parent id from the record passed in, not from the file buffer, so it works
            // on records cloned earlier.
            DorbeVo.DataDictionary.TriggerCode.Record
            f =
            (DorbeVo.DataDictionary.TriggerCode.Record)
            RTLSupport.AsGROUP(rec, typeof(DorbeVo.DataDictionary.TriggerCode.Record));
            return f.@IdTrigger;
        }
        [NonProc]
        protected override void DeleteCurrentChildren()
        {
            // Code lines have no child rows, so there is nothing to delete.
            return ;
        }
        [NonProc]
        protected override void SetId(CGroup @record, Object id)
        {
            throw new NotImplementedException("Trigger Code does not have a unique ID");
        }
        [NonProc]
        protected override Object GetId(CGroup @record)
        {
            throw new NotImplementedException("Trigger Code cannot return a unique ID");
        }
        [NonProc]
        protected override CGroup NewRecord()
        {
            return (CGroup)(new DorbeVo.DataDictionary.TriggerCode.Record());
        }
        [NonProc]
        protected override CGroup CloneFilesRecord()
        {
            DorbeVo.DataDictionary.TriggerCode.Record
            f =
            (DorbeVo.DataDictionary.TriggerCode.Record)
            (new DorbeVo.DataDictionary.TriggerCode.Record());
            // Copies the current buffer into a fresh record, so later NEXT or GET calls on the
            // file cannot change the returned copy.
            Assign(f, @file.@__CLA_CVar_Record);
            return (CGroup)(f);
        }
        [NonProc]
        internal void Assign(DorbeVo.DataDictionary.TriggerCode.Record outputRec, [ConstParam] DorbeVo.DataDictionary.TriggerCode.Record inputRec)
        {
            // The trigger id is copied as raw bytes, keeping any padding intact, while the line
            // text is assigned as a string.
            outputRec.@IdTrigger.AssignBytes(inputRec.@IdTrigger.GetBytes());
            outputRec.@LineNumber = inputRec.@LineNumber;
            outputRec.@Line.AssignString(inputRec.@Line);
        }
        [NonProc]
        protected override void Assign(CGroup outRec, [ConstParam] CGroup inRec)
        {
            Assign(
            (DorbeVo.DataDictionary.TriggerCode.Record)
            RTLSupport.AsGROUP(outRec, typeof(DorbeVo.DataDictionary.TriggerCode.Record)),
            (DorbeVo.DataDictionary.TriggerCode.Record)
            RTLSupport.AsGROUP(inRec, typeof(DorbeVo.DataDictionary.TriggerCode.Record)));
        }
        [NonProc]
        public void Fetch(ref String linesOfCode, [ClaType(EClaType.CSTRING)]
        ClaString parentId)
        {
            System.Collections.ArrayList sq =
            new System.Collections.ArrayList();
            // Collects this trigger's code line records in the base class's LineNumber order.
            FetchByOrder((System.Collections.IList)sq, parentId);
            System.Text.StringBuilder @string =
            new System.Text.StringBuilder();
            System.Collections.IEnumerator
            records = sq.GetEnumerator();
            while (records.MoveNext())
            {
                DorbeVo.DataDictionary.TriggerCode.Record foo = (DorbeVo.DataDictionary.TriggerCode.Record)records.Current;
                // Each line loses its trailing spaces before AppendLine, so lines "a  " and "b"
                // give "a\nb\n" with the platform newline, every line ending in one, including the
                // last.
                @string.AppendLine(RTLProcs.CLIP((String)foo.@Line));
            }
            linesOfCode = (String)(@string.ToString());
        }
        [NonProc]
        public void Update([ClaType(EClaType.CSTRING)]
        ClaString IdTrigger, String triggerCode)
        {
            long n = 0L, nLinesOfCode = 0L;
            String operation = null;
            // Only "\r\n" splits lines; "a\r\nb\r\n" gives ["a", "b", ""], and a lone "\n" stays
            // inside its line.
            String[] linesOfCode = triggerCode.Split(new String[] { "\r\n" }, StringSplitOptions.None);
            // A final empty element comes from a trailing line break and is not stored, so the
            // example above yields two lines, and an empty triggerCode yields zero lines, which
            // deletes every stored line.
            if (RTLSupport.StringEqual(linesOfCode[linesOfCode.Length - 1], ""))
            {
                nLinesOfCode = linesOfCode.Length - 1;
            } else {
                nLinesOfCode = linesOfCode.Length;
            }
            n = 0L;
            @file.@__CLA_CVar_Record.@IdTrigger.AssignString(IdTrigger);
            @file.@__CLA_CVar_Record.@LineNumber = 0;
            RTLProcs.SET(@file.@ByTrigger, @file.@ByTrigger);
            while (true)
            {
                RTLProcs.NEXT(
                (CFile) @file);
                if (RTLSupport.CastNumToBool(RTLProcs.ERRORCODE()))
                {
                    // Error 33 ends the scan as the normal end of rows; any other error from NEXT
                    // throws.
                    if (RTLProcs.ERRORCODE() == 33)
                    {
                        break;
                    }
                    throw (new Clarion.RTL.InvalidClarionFileOperationException(@file, "NEXT"));
                }
                // The key holds rows of every trigger, so the first row that belongs to another
                // trigger ends the scan.
                if (RTLSupport.StringNotEqual((String)@file.@__CLA_CVar_Record.@IdTrigger, (String)IdTrigger))
                {
                    break;
                }
                // Existing rows are overwritten in key order and keep their stored LineNumber;
                // with three stored rows and two new lines, rows one and two are updated and row
                // three is deleted.
                if (nLinesOfCode > n)
                {
                    @file.@__CLA_CVar_Record.@Line.AssignString(linesOfCode[(int)n]);
                    RTLProcs.PUT(
                    (CFile) @file);
                    operation = "PUT";
                } else {
                    RTLProcs.DELETE(
                    (CFile) @file);
                    operation = "DELETE";
                }
                ++n;
                // Checked after n is advanced, so a failed PUT or DELETE still throws, naming the
                // operation that failed.
                if (RTLSupport.CastNumToBool(RTLProcs.ERRORCODE())) { throw (DataException(operation, true)); }
            }
            // The last NEXT may have loaded another trigger's row, so the id is written back
            // before new rows are added.
            @file.@__CLA_CVar_Record.@IdTrigger.AssignString(IdTrigger);
            for (; n < nLinesOfCode; n++)
            {
                // New rows continue numbering from n + 1; one stored row and lines ["a", "b"]
                // update row 1 and add LineNumber 2 holding "b".
                @file.@__CLA_CVar_Record.@LineNumber = (uint)(n + 1);
                @file.@__CLA_CVar_Record.@Line.AssignString(linesOfCode[(int)n]);
                RTLProcs.ADD(
                (CFile) @file);
                if (RTLSupport.CastNumToBool(RTLProcs.ERRORCODE())) { throw (DataException("ADD", false)); }
            }
        }
    }
    [global::Clarion.GlobalClass]
    public partial class GlobalTriggerFile
    {
        #region Class Constructor
        static GlobalTriggerFile()
        {
            // The static constructor registers thread start and finish handlers with the Clarion
            // thread support the first time the type is used; their bodies are empty here.
            global::Clarion.RTL.CThreadSupport.AddOnStartHandler(
                new EventHandler(__OnStartThread));
            global::Clarion.RTL.CThreadSupport.AddOnFinishHandler(
                new EventHandler(__OnFinishThread));
        }
        private static void __OnStartThread(object sender, EventArgs args)
        {
        }
        private static void __OnFinishThread(object sender, EventArgs args)
        {
        }
        public static void __InitThreadSupport()
        {
        }
        #endregion Class Constructor
    }
    public partial class TriggersFile :
        OrderedDataDictionaryTable
    {
        /// <summary>
        /// The file object for trigger headers; its buffer is shared by every member below,
        /// including TriggersExist and StopFetching.
        /// </summary>
        [ClaOffset(1)]
        private Triggers @file;
        public TriggersFile(global::DorbeVo.DataDictionary.DataDictionaryFile owner) 
            : base(owner)
        {
            __CLA___ClaInit();
            @file = new DorbeVo.DataDictionary.Triggers();
        }
        protected override CGroup FilesRecord
        {
            get
            {
                return @file.@__CLA_CVar_Record;
            }
        }
        internal override CFile DataFile
        {
            get
            {
                return @file;
            }
        }
        protected override AuditGroup Audit
        {
            get
            {
                // Unlike code lines, trigger records carry an audit group, which the base class
                // receives here.
                return @file.@__CLA_CVar_Record.@Audit;
            }
        }
        internal override String FileName
        {
            get
            {
                return "Triggers";
            }
            set
            {
                @file[Clarion.PROP.NAME] =
                value + "\\!Triggers";
                base.FileName = value;
            }
        }
        protected override CKey IdKey
        {
            get
            {
                return @file.@ById;
            }
        }
        protected override CKey OrderKey
        {
            get
            {
                // Triggers of one table are read in ByType order, with IdTable as the parent
                // field.
                return @file.@ByType;
            }
        }
        protected override Object ParentField
        {
            get
            {
                return @file.@__CLA_CVar_Record.@IdTable;
            }
            set
            {
                @file.@__CLA_CVar_Record.@IdTable.AssignString((ClaString)RTLSupport.AsCLASTRING(value));
            }
        }
        private void __CLA___ClaInit()
        {
        }
        [NonProc]
        protected override CGroup NewRecord()
        {
            return (CGroup)(new DorbeVo.DataDictionary.Triggers.Record());
        }
        [NonProc]
        protected override CGroup CloneFilesRecord()
        {
            DorbeVo.DataDictionary.Triggers.Record
            f =
            (DorbeVo.DataDictionary.Triggers.Record)
            (new DorbeVo.DataDictionary.Triggers.Record());
            Assign(f, @file.@__CLA_CVar_Record);
            return (CGroup)(f);
        }
        [NonProc]
        protected override void SetId(CGroup @record, Object id)
        {
            DorbeVo.DataDictionary.Triggers.Record
            f =
            (DorbeVo.DataDictionary.Triggers.Record)
            RTLSupport.AsGROUP(@record, typeof(DorbeVo.DataDictionary.Triggers.Record));
            // A null result from the record conversion is rejected with ArgumentException before
            // the id is written.
            if (RTLSupport.RefEqual(f, null))
            {
                throw (new ArgumentException("Record must be or type Triggers.Record"));
            }
            // The id is converted through AsCLASTRING, so any object that converts to a Clarion
            // string can be supplied.
            f.@IdTrigger.AssignString((ClaString)RTLSupport.AsCLASTRING(id));
        }
        [NonProc]
        protected override Object GetId(CGroup @record)
        {
            DorbeVo.DataDictionary.Triggers.Record
            f =
            (DorbeVo.DataDictionary.Triggers.Record)
            RTLSupport.AsGROUP(@record, typeof(DorbeVo.DataDictionary.Triggers.Record));
            if (RTLSupport.RefEqual(f, null))
            {
                throw (new ArgumentException("Record must be or type Triggers.Record"));
            }
            return f.@IdTrigger;
        }
        [NonProc]
        internal void Assign(DorbeVo.DataDictionary.Triggers.Record outputRec, [ConstParam] DorbeVo.DataDictionary.Triggers.Record inputRec)
        {
            // Both ids are copied as raw bytes, and the audit group is copied by the base class's
            // Assign.
            outputRec.@IdTrigger.AssignBytes(inputRec.@IdTrigger.GetBytes());
            outputRec.@IdTable.AssignBytes(inputRec.@IdTable.GetBytes());
            outputRec.@Type = inputRec.@Type;
            base.Assign(outputRec.@Audit, inputRec.@Audit);
        }
        [NonProc]
        protected override void Assign(CGroup outRec, [ConstParam] CGroup inRec)
        {
            Assign(
            (DorbeVo.DataDictionary.Triggers.Record)
            RTLSupport.AsGROUP(outRec, typeof(DorbeVo.DataDictionary.Triggers.Record)),
            (DorbeVo.DataDictionary.Triggers.Record)
            RTLSupport.AsGROUP(inRec, typeof(DorbeVo.DataDictionary.Triggers.Record)));
        }
        [NonProc]
        protected override void DeleteChildren(Object id)
        {
            KeyValuePair<ClaString, ClaString>
            knots =
            new KeyValuePair<ClaString, ClaString>();
            // The field rows to remove are keyed by the trigger id paired with a 16-character
            // string of NUL characters.
            knots = new KeyValuePair<ClaString, ClaString>(RTLSupport.CastObjectToClaString(id, ClaString.EStringKind.String), new ClaString(RTLProcs.ALL("\0", 16), ClaString.EStringKind.String));
            // Code lines and field rows are removed before the base class deletes its own
            // children, so no child row of the trigger is left behind.
            Dictionary.TriggerCode.DeleteAll(id);
            Dictionary.Fields.DeleteAll(knots);
            base.DeleteChildren(id);
        }
        [NonProc]
        protected override Object GetParentField(CGroup rec)
        {
            DorbeVo.DataDictionary.Triggers.Record
            f =
            (DorbeVo.DataDictionary.Triggers.Record)
            RTLSupport.AsGROUP(rec, typeof(DorbeVo.DataDictionary.Triggers.Record));
            return f.@IdTable;
        }
        [NonProc]
        public override void Delete(Object id)
        {
            // Forwards the id as a Clarion string with true to the two-argument Delete overload.
            Delete(RTLSupport.AsCLASTRING(id), true);
        }
        [NonProc]
        public Boolean StopFetching(Object stoppingInfo)
        {
            // Returns true, stopping the fetch, once the current buffer row belongs to a table
            // other than the one given.
            ClaString parentFile = (ClaString)RTLSupport.AsCLASTRING(stoppingInfo);
            return
                RTLSupport.StringNotEqual((String)@file.@__CLA_CVar_Record.@IdTable, (String)parentFile);
        }
        [NonProc]
        public void Fetch(ref DorbeVo.DataDictionary.Triggers.Record[] records, [ClaType(EClaType.CSTRING)]
        ClaString parentId)
        {
            System.Collections.ArrayList sq =
            new System.Collections.ArrayList();
            @file.@__CLA_CVar_Record.@IdTable.AssignString(parentId);
            // Type 0 with the parent id positions ByType at this table's first trigger, and
            // StopFetching then ends the read at the first row of another table.
            @file.@__CLA_CVar_Record.@Type = 0;
            Fetch(sq, @file.@ByType, new Stopper(StopFetching), parentId);
            
            // The collected records are turned into a typed array through AsGROUP, replacing
            // whatever array the caller passed in.
            records = (DorbeVo.DataDictionary.Triggers.Record[])(RTLSupport.AsGROUP(sq.ToArray(typeof(DorbeVo.DataDictionary.Triggers.Record)), typeof(DorbeVo.DataDictionary.Triggers.Record[])));
        }
        [NonProc]
        public Boolean TriggersExist([ClaType(EClaType.CSTRING)]
        ClaString forFile)
        {
            // Clears the buffer to its lowest values, then sets only the parent field, so the key
            // positions at the first trigger of forFile.
            RTLProcs.CLEAR(FilesRecord, (-1));
            ParentField = RTLSupport.CastRefClaStringToObject(forFile);
            RTLProcs.SET(OrderKey, OrderKey);
            while (true)
            {
                RTLProcs.NEXT(DataFile);
                // Any error from NEXT, including running out of rows, ends the search with false.
                if (RTLSupport.CastNumToBool(RTLProcs.ERRORCODE()))
                {
                    break;
                }
                if (ParentFieldEquals(forFile))
                {
                    // Rows of Type 0 do not count as triggers here; the first row for forFile with
                    // any other Type returns true.
                    if (@file.@__CLA_CVar_Record.@Type == 0) { continue; }
                    return true;
                } else {
                    // Rows are grouped by parent in key order, so the first row of another table
                    // means forFile has no further triggers.
                    break;
                }
            }
            return false;
        }
    }
    [global::Clarion.GlobalClass]
    public partial class GlobalUsersFile
    {
        #region Class Constructor
        static GlobalUsersFile()
        {
            // Registers this class's empty per-thread start and finish handlers when the type is
            // first used.
            global::Clarion.RTL.CThreadSupport.AddOnStartHandler(
                new EventHandler(__OnStartThread));
            global::Clarion.RTL.CThreadSupport.AddOnFinishHandler(
                new EventHandler(__OnFinishThread));
        }
        private static void __OnStartThread(object sender, EventArgs args)
        {
        }
        private static void __OnFinishThread(object sender, EventArgs args)
        {
        }
        public static void __InitThreadSupport()
        {
        }
        #endregion Class Constructor
    }
    public partial class UsersFile :
        IndexedDataDictionaryTable
    {
        /// <summary>
        /// The file object for users; every member below, including ValidUser and FirstUser, reads
        /// and writes its buffer.
        /// </summary>
        [ClaOffset(1)]
        private Users @file;
        public UsersFile(global::DorbeVo.DataDictionary.DataDictionaryFile owner) 
            : base(owner)
        {
            __CLA___ClaInit();
            @file = new DorbeVo.DataDictionary.Users();
        }
        private ClaString AdminGuidStr
        {
            get
            {
                ClaString
                returnValue =
                new ClaString(
                    16,
                    ClaString.EStringKind.String);
                // Built on each read as a 16-byte string from a fixed GUID, in the byte order
                // Guid.ToByteArray produces rather than the textual order.
                returnValue.AssignString(new Guid("820187E3-1144-4C43-81E1-D59CB3B8EBB3").
                    ToByteArray());
                return returnValue;
            }
        }
        protected override CGroup FilesRecord
        {
            get
            {
                return @file.@__CLA_CVar_Record;
            }
        }
        internal override CFile DataFile
        {
            get
            {
                return @file;
            }
        }
        protected override CKey IdKey
        {
            get
            {
                return @file.@ById;
            }
        }
        protected override AuditGroup Audit
        {
            get
            {
                return @file.@__CLA_CVar_Record.@Audit;
            }
        }
        internal override String FileName
        {
            get
            {
                return "Users";
            }
            set
            {
                @file[Clarion.PROP.NAME] =
                value + "\\!Users";
                base.FileName = value;
            }
        }
        internal Boolean LoginRequired
        {
            get
            {
                int records = 0;
                // With more than one user a login is always required.
                records = RTLProcs.RECORDS(
                (CFile) @file);
                if (records > 1) { return true; }
                if (records == 0)
                {
                    try
                    {
                        // An empty table is given its administrator row, and true is returned; any
                        // exception while adding it becomes NoUserRegisteredException naming the
                        // dictionary's file.
                        InitialiseTable();
                    }
                    catch (Exception)
                    {
                        throw (new NoUserRegisteredException(Dictionary.OriginalFileName));
                    }
                    return true;
                }
                RTLProcs.SET(
                (CFile) @file);
                // With exactly one user, that row is read in file order and a login is required
                // only when its password field is not blank.
                RTLProcs.NEXT(
                (CFile) @file);
                
                return RTLSupport.StringNotEqual((String)@file.@__CLA_CVar_Record.@Password, "");
            }
        }
        internal DorbeVo.DataDictionary.Users.Record FirstUser
        {
            get
            {
                // A new record is returned on each read, holding a copy of the first row in file
                // order.
                DorbeVo.DataDictionary.Users.Record
                returnValue =
                new DorbeVo.DataDictionary.Users.Record();
                RTLProcs.SET(
                (CFile) @file);
                RTLProcs.NEXT(
                (CFile) @file);
                Assign(returnValue, @file.@__CLA_CVar_Record);
                return returnValue;
            }
        }
        private void __CLA___ClaInit()
        {
        }
        [NonProc]
        protected override void InitialiseTable()
        {
            // Writes the fixed administrator id, name "Administrator", ReadOnly 0 and a blank
            // password into the buffer, then adds that row.
            @file.@__CLA_CVar_Record.@IdUser.AssignString(AdminGuidStr);
            @file.@__CLA_CVar_Record.@Name.AssignString("Administrator");
            @file.@__CLA_CVar_Record.@ReadOnly = 0;
            @file.@__CLA_CVar_Record.@Password.AssignString("");
            RTLProcs.ADD(
            (CFile) @file);
            if (RTLSupport.CastNumToBool(RTLProcs.ERRORCODE()))
            {
                // A failed ADD throws; LoginRequired turns that into its own exception.
                throw (DataException("Add Administrator", false));
            }
        }
        [NonProc]
        protected override CGroup NewRecord()
        {
            return (CGroup)(new DorbeVo.DataDictionary.Users.Record());
        }
        [NonProc]
        protected override CGroup CloneFilesRecord()
        {
            DorbeVo.DataDictionary.Users.Record
            f =
            (DorbeVo.DataDictionary.Users.Record)
            (new DorbeVo.DataDictionary.Users.Record());
            Assign(f, @file.@__CLA_CVar_Record);
            return (CGroup)(f);
        }
        [NonProc]
        protected override void SetId(CGroup @record, Object id)
        {
            DorbeVo.DataDictionary.Users.Record
            f =
            (DorbeVo.DataDictionary.Users.Record)
            RTLSupport.AsGROUP(@record, typeof(DorbeVo.DataDictionary.Users.Record));
            // A null result from the record conversion is rejected with ArgumentException.
            if (RTLSupport.RefEqual(f, null))
            {
                throw (new ArgumentException("Record must be or type Users.Record"));
            }
            f.@IdUser.AssignString((ClaString)RTLSupport.AsCLASTRING(id));
        }
        [NonProc]
        protected override Object GetId(CGroup @record)
        {
            DorbeVo.DataDictionary.Users.Record
            f =
            (DorbeVo.DataDictionary.Users.Record)
            RTLSupport.AsGROUP(@record, typeof(DorbeVo.DataDictionary.Users.Record));
            if (RTLSupport.RefEqual(f, null))
            {
                throw (new ArgumentException("Record must be or type Users.Record"));
            }
            return f.@IdUser;
        }
        [NonProc]
        protected override void Assign(CGroup outRec, [ConstParam] CGroup inRec)
        {
            Assign(
            (DorbeVo.DataDictionary.Users.Record)
            RTLSupport.AsGROUP(outRec, typeof(DorbeVo.DataDictionary.Users.Record)),
            (DorbeVo.DataDictionary.Users.Record)
            RTLSupport.AsGROUP(inRec, typeof(DorbeVo.DataDictionary.Users.Record)));
        }
        [NonProc]
        internal void Assign(DorbeVo.DataDictionary.Users.Record outputRec, DorbeVo.DataDictionary.Users.Record inputRec)
        {
            // The user id is copied as raw bytes; the other fields are copied by value or string,
            // and the audit group by the base class.
            outputRec.@IdUser.AssignBytes(inputRec.@IdUser.GetBytes());
            outputRec.@Order = inputRec.@Order;
            outputRec.@Name.AssignString(inputRec.@Name);
            outputRec.@Password.AssignString(inputRec.@Password);
            outputRec.@ReadOnly = inputRec.@ReadOnly;
            base.Assign(outputRec.@Audit, inputRec.@Audit);
        }
        [NonProc]
        internal Boolean ValidUser(String userName, String userPassword, DorbeVo.DataDictionary.Users.Record retRec)
        {
            // Looks the user up by name through ByName; a name that is not found returns false
            // without touching retRec.
            @file.@__CLA_CVar_Record.@Name.AssignString(userName);
            RTLProcs.GET(
            (CFile) @file, @file.@ByName);
            if (RTLSupport.CastNumToBool(RTLProcs.ERRORCODE()))
            {
                return false;
            }
            // Trailing whitespace is removed before the check, so a padded stored hash can still
            // be recognised and compared.
            String storedPassword = ((String)@file.@__CLA_CVar_Record.@Password).TrimEnd(null);
            // A stored hash is checked with HashedPasswordMatches; any other stored value is
            // compared directly with the given password as a Clarion string.
            if (DDUser.IsHashedPassword(storedPassword) ? !DDUser.HashedPasswordMatches(storedPassword, userPassword) : RTLSupport.StringNotEqual((String)@file.@__CLA_CVar_Record.@Password, userPassword)) { return false; }
            // Only on success is the matching row copied into retRec, which the caller must
            // supply.
            Assign(retRec, @file.@__CLA_CVar_Record);
            return true;
        }
        [NonProc]
        public void FetchByName(ref DorbeVo.DataDictionary.Users.Record[] records)
        {
            System.Collections.ArrayList sq =
            new System.Collections.ArrayList();
            
            // Reads every user in ByName order and turns the list into a typed array for the
            // caller.
            Fetch(sq, @file.@ByName);
            records = (DorbeVo.DataDictionary.Users.Record[])(RTLSupport.AsGROUP(sq.ToArray(typeof(DorbeVo.DataDictionary.Users.Record)), typeof(DorbeVo.DataDictionary.Users.Record[])));
        }
    }
    [global::Clarion.GlobalClass]
    public partial class GlobalVersionFile
    {
        #region Class Constructor
        static GlobalVersionFile()
        {
            // Registers this class's empty per-thread start and finish handlers when the type is
            // first used.
            global::Clarion.RTL.CThreadSupport.AddOnStartHandler(
                new EventHandler(__OnStartThread));
            global::Clarion.RTL.CThreadSupport.AddOnFinishHandler(
                new EventHandler(__OnFinishThread));
        }
        private static void __OnStartThread(object sender, EventArgs args)
        {
        }
        private static void __OnFinishThread(object sender, EventArgs args)
        {
        }
        public static void __InitThreadSupport()
        {
        }
        #endregion Class Constructor
    }
}
