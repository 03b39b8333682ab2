/*
 * Wraps three Clarion data files behind table classes that plug into a shared base through
 * overridden properties for the record buffer, file handle, keys and audit group: a header file
 * read from its first row, a keyed options file and a version history file. Each class owns one
 * file object whose record buffer is where every SET, NEXT, GET, ADD and PUT below reads or
 * writes, so fields are loaded into that buffer before a write and read from it after a read.
 * Typed Assign overloads copy records field by field, and CloneFilesRecord uses them to snapshot
 * the buffer. ERRORCODE is checked right after each ADD, PUT, NEXT, PREVIOUS and CREATE and raises
 * an exception, while a failed GET on the options file falls back to a zero value or an insert.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using Clarion;

namespace DorbeVo.DataDictionary
{
    /// <summary>
    /// Empty class that carries only the GlobalClass attribute; the same holds for the other Global
    /// classes in this file.
    /// </summary>
    [GlobalClass]
    public class GlobalDataDictionaryTable
    {
    }

    [GlobalClass]
    public class GlobalDictionaryFile
    {
    }

    /// <summary>
    /// Header table whose reads always take the first row in file order, holding a dictionary id
    /// and its audit stamps.
    /// </summary>
    public class DictionaryFile : DataDictionaryTable
    {

        /// <summary>
        /// File object whose __CLA_CVar_Record is the one buffer that every read and write in this
        /// class goes through.
        /// </summary>
        [ClaOffset(1)]
        private DictionaryTable file;

        public DictionaryFile(DataDictionaryFile owner) : base(owner)
        {
            __CLA___ClaInit();
            file = new DictionaryTable();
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
                return file.__CLA_CVar_Record.Audit;
            }
        }

        /// <summary>
        /// The getter returns a fixed name, while the setter builds the physical file name from the
        /// value passed in.
        /// </summary>
        internal override string FileName
        {
            get
            {
                return "Version";
            }
            set
            {
                // The value is treated as a folder, so setting "Dict" names the file
                // "Dict\!Dictionary", while the base keeps the plain folder value.
                this.file[PROP.NAME] = value + @"\!Dictionary";
                base.FileName = value;
            }
        }

        private void __CLA___ClaInit()
        {
        }

        [NonProc]
        protected override CGroup NewRecord()
        {
            return new DictionaryTable.Record();
        }

        [NonProc]
        protected override CGroup CloneFilesRecord()
        {
            DictionaryTable.Record tmpRec;
            tmpRec = new DictionaryTable.Record();
          // Copies the live buffer into a new record, so the caller gets a snapshot that later
          // reads into the buffer will not overwrite.
          this.Assign(tmpRec, this.file.__CLA_CVar_Record); 
            return tmpRec;
        }

        [NonProc]
        internal void Assign(DictionaryTable.Record outputRec, DictionaryTable.Record inputRec)
        {    
           // The id is copied as raw bytes and the audit fields go through the base Assign, so
           // both parts of the record are carried across.
           outputRec.IdDict.AssignBytes(inputRec.IdDict.GetBytes());
           base.Assign(outputRec.Audit,inputRec.Audit);
        }

        [NonProc]
        protected override void Assign(CGroup outRec, [ConstParam()] CGroup inRec)
        {
            // Both groups are cast to the typed record through AsGROUP, and the work is then
            // passed to the typed overload.
            Assign(((DictionaryTable.Record)RTLSupport.AsGROUP(outRec,typeof(DictionaryTable.Record))), ((DictionaryTable.Record)RTLSupport.AsGROUP(inRec,typeof(DictionaryTable.Record))));
        }

        /// <summary>
        /// A new dictionary file starts with its header row: a new id, stamped now.
        /// </summary>
        [NonProc]
        protected override void InitialiseTable()
        {
            // Clearing the buffer first keeps fields left over from an earlier read out of the new
            // header row.
            RTLProcs.CLEAR(file.__CLA_CVar_Record);
            file.__CLA_CVar_Record.IdDict = Convert.ToClaString(Guid.NewGuid());
            SetAuditForInsert(Audit);
            RTLProcs.ADD(file);
            // If the ADD fails, a DataException naming the operation is raised, so no new header
            // row is reported as added.
            if (RTLSupport.CastNumToBool(RTLProcs.ERRORCODE()))
            {
                throw DataException("ADD", false);
            }
        }

        [NonProc]
        public void GetRec()
        {

          // SET with no key followed by NEXT reads the first record in file order; on an empty
          // file NEXT fails and the exception names the file and NEXT.
          RTLProcs.SET(file);
          RTLProcs.NEXT(file);
          if (RTLSupport.CastNumToBool(RTLProcs.ERRORCODE()))
          {
            throw new Clarion.RTL.InvalidClarionFileOperationException(this.file, "NEXT");
          }
        }

        [NonProc]
        public DictionaryTable.Record Fetch()
        {
            // Returns the buffer itself, not a copy, so a later GetRec or Update replaces what the
            // caller holds; use CloneFilesRecord for a copy.
            GetRec();
            return this.file.__CLA_CVar_Record;
        }

        [NonProc]
        public void Update(DictionaryTable.Record rec)
        {
            
            // rec is copied aside before GetRec because GetRec reloads the buffer; if rec is the
            // buffer returned by Fetch, reading first would wipe the caller's changes.
            DictionaryTable.Record tmpRec = new DictionaryTable.Record();
            Assign(tmpRec, rec);
            GetRec();
            Assign(this.file.__CLA_CVar_Record, tmpRec);
            RTLProcs.PUT(file);
            if (RTLSupport.CastNumToBool(RTLProcs.ERRORCODE()))
            {
              throw DataException("PUT", true);
            }
            // The dictionary is flagged as dirty only after the PUT has succeeded.
            Dictionary.Dirty = true;
        }

        [NonProc]
        public void SetTimeStamp(object id)
        {      
            // Rereads the header row, stamps its audit group for an update and writes it back,
            // leaving the other fields as stored.
            GetRec();
            SetAuditForUpdate(Audit);
            RTLProcs.PUT(file);
            if (RTLSupport.CastNumToBool(RTLProcs.ERRORCODE()))
            {
                throw DataException("PUT", true);
            }   
        }
    }

    [GlobalClass]
    public class GlobalDictionaryOptionsFile
    {
    }

    /// <summary>
    /// Name and value table keyed by the Id string, where the same ById key serves as both the
    /// order key and the id key.
    /// </summary>
    public class DictionaryOptionsFile : OrderedDataDictionaryTable
    {

        [ClaOffset(1)]
        private DictionaryOptions file;

        public DictionaryOptionsFile(DataDictionaryFile owner) : base(owner)
        {
            __CLA___ClaInit();
            file = new DictionaryOptions();
        }

        protected override CKey OrderKey
        {
            get
            {
                return this.file.ById;
            }
        }

        /// <summary>
        /// The order value is the Id text read as a number, and setting 7 stores the text "7".
        /// </summary>
        protected override long OrderField
        {
            get
            {
                return RTLSupport.CastStringToLong(this.file.__CLA_CVar_Record.Id);
            }
            set
            {
                this.file.__CLA_CVar_Record.Id.AssignString(new ClaString(value.ToString()));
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

        protected override CKey IdKey
        {
            get
            {
                return this.file.ById;
            }
        }

        /// <summary>
        /// No audit group is exposed for this file, so the base receives null.
        /// </summary>
        protected override AuditGroup Audit
        {
            get
            {
                return null;
            }
        }

        internal override string FileName
        {
            get
            {
                return "DictionaryOptions";
            }
            set
            {
                this.file[PROP.NAME] = value + @"\!DictionaryOptions";
                base.FileName = value;
            }
        }

        /// <summary>
        /// Reads or writes the option row whose Id is "StructuresChecked", with the value stored as
        /// text in OptionValue.
        /// </summary>
        public int StructuresCheckedVersion
        {
          get
          {
            // A failed GET by key means the row is missing and reads as 0, while a stored "13"
            // reads as 13.
            this.file.__CLA_CVar_Record.Id.AssignString("StructuresChecked");
            RTLProcs.GET(file, this.file.ById);
            if (RTLSupport.CastNumToBool(RTLProcs.ERRORCODE()))
            {
              return 0;
            }
            else
            {
              return (int)RTLSupport.CastStringToLong(this.file.__CLA_CVar_Record.OptionValue);
            }
          }
          set
          {
            // On a failed GET the row is added from the buffer as it stands, with Id already set,
            // and the PUT that follows writes the value.
            this.file.__CLA_CVar_Record.Id.AssignString("StructuresChecked");
            RTLProcs.GET(file, this.file.ById);
            if (RTLSupport.CastNumToBool(RTLProcs.ERRORCODE()))
            {
              RTLProcs.ADD(file);
              if (RTLSupport.CastNumToBool(RTLProcs.ERRORCODE()))
              {
                throw new Clarion.RTL.InvalidClarionFileOperationException(this.DataFile, "ADD");
              }                  
            }      
            // The number is stored as decimal text, so 14 becomes "14".
            this.file.__CLA_CVar_Record.OptionValue.AssignString(new ClaString(value.ToString()));
            RTLProcs.PUT(file);
            if (RTLSupport.CastNumToBool(RTLProcs.ERRORCODE()))
            {
              throw new Clarion.RTL.InvalidClarionFileOperationException(this.DataFile, "PUT");
            }       
          }
        }


        private void __CLA___ClaInit()
        {
        }

        /// <summary>
        /// Omitted arguments default to createFile true and openMode 34, and the base is always
        /// called with createFile true and the chosen mode, with both omitted flags false.
        /// </summary>
        [NonProc]
        internal override void OpenFile(bool __CLA___omitted_0, [ParamType(EParamType.Ref)] bool createFile, bool __CLA___omitted_1, [ParamType(EParamType.Ref)] byte openMode)
        {
            if (__CLA___omitted_0)
            {
                createFile = true;
            }
            if (__CLA___omitted_1)
            {
                openMode = 34;
            }
            base.OpenFile(false, true, false, openMode);
        }

          
        [NonProc]
        protected override CGroup NewRecord()
        {
            return new DictionaryOptions.Record();
        }

        [NonProc]
        protected override CGroup CloneFilesRecord()
        {
            DictionaryOptions.Record tmpRec;
            tmpRec = new DictionaryOptions.Record();
            this.Assign(tmpRec, this.file.__CLA_CVar_Record);
            return tmpRec;
        }

        [NonProc]
        protected override void SetId(CGroup record, object id)
        {
            // If the cast through AsGROUP yields null, the record is of another type and an
            // ArgumentException is raised before any field is touched.
            DictionaryOptions.Record tmpRec = ((DictionaryOptions.Record)RTLSupport.AsGROUP(record, typeof(DictionaryOptions.Record)));
            if (RTLSupport.RefEqual(tmpRec, null))
            {
                throw new ArgumentException("Record must be or type DictionaryOptions.Record");
            }
            // The id object is turned into a ClaString and stored as the row's Id.
            tmpRec.Id.AssignString((ClaString)RTLSupport.AsCLASTRING(id));
        }

        [NonProc]
        protected override object GetId(CGroup record)
        {
            DictionaryOptions.Record tmpRec = ((DictionaryOptions.Record)RTLSupport.AsGROUP(record, typeof(DictionaryOptions.Record)));
            if (RTLSupport.RefEqual(tmpRec, null))
            {
                throw new ArgumentException("Record must be or type DictionaryOptions.Record");
            }
            // Returns the record's Id field object itself, not a copy of its text.
            return tmpRec.Id;
        }

        [NonProc]
        internal void Assign(DictionaryOptions.Record outputRec, [ConstParam()] DictionaryOptions.Record inputRec)
        {
            // Both fields are copied as strings: the key and the value.
            outputRec.Id.AssignString(inputRec.Id);
            outputRec.OptionValue.AssignString(inputRec.OptionValue);
      }

        [NonProc]
        protected override void Assign(CGroup outRec, [ConstParam()] CGroup inRec)
        {
          Assign(((DictionaryOptions.Record)RTLSupport.AsGROUP(outRec, typeof(DictionaryOptions.Record))), ((DictionaryOptions.Record)RTLSupport.AsGROUP(inRec, typeof(DictionaryOptions.Record))));
        }

        /// <summary>
        /// For oldVer below 13 the options file is created: 12 runs CREATE, while 13 or higher does
        /// nothing. A failed CREATE throws.
        /// </summary>
        [NonProc]
        internal override void UpgradeFrom(int oldVer, string fileName)
        {
          if (oldVer < 13)
          {
            RTLProcs.CREATE(file);
            if (RTLSupport.CastNumToBool(RTLProcs.ERRORCODE()))
            {
              throw new Clarion.RTL.InvalidClarionFileOperationException(this.DataFile, "CREATE");
            }  
          }
        }

    }

    [GlobalClass]
    public class GlobalDictionaryVersionsFile
    {
    }

    /// <summary>
    /// Version history table ordered by VersionNumber and identified by IdDictVersion, with no
    /// parent grouping.
    /// </summary>
    public class DictionaryVersionsFile : OrderedDataDictionaryTable
    {

        [ClaOffset(1)]
        private DictionaryVersions file;

        public DictionaryVersionsFile(DataDictionaryFile owner) : base(owner)
        {
            __CLA___ClaInit();
            file = new DictionaryVersions();
        }

        /// <summary>
        /// Builds a new 16-character string on each get, filled with the 16 bytes of a fixed Guid
        /// in Guid.ToByteArray order.
        /// </summary>
        private ClaString VersionOneGuidStr
        {
            get
            {
                ClaString guidStr = new ClaString(16, ClaString.EStringKind.String);
                guidStr.AssignString(new System.Guid("11013C1F-998A-42BF-A3D3-24F0DA5A205C").ToByteArray());
                return guidStr;
            } 
        }

        protected override CKey OrderKey
        {
            get
            {
                return this.file.ByVersionNumber;
            }
        }

        /// <summary>
        /// Returns an empty string and drops anything assigned, so every row has the same empty
        /// parent.
        /// </summary>
        protected override object ParentField
        {
            get
            {
                return "";
            }
            set
            {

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

        protected override CKey IdKey
        {
            get
            {
                return this.file.ById;
            }
        }

        protected override AuditGroup Audit
        {
            get
            {
                return this.file.__CLA_CVar_Record.Audit;
            }
        }

        internal override string FileName
        {
            get
            {
                return "DictionaryVersions";
            }
            set
            {
                this.file[PROP.NAME] = value + @"\!DictionaryVersions";
                base.FileName = value;
            }
        }

        /// <summary>
        /// An empty file is first seeded with version 1, so the getter always has a row to read.
        /// </summary>
        internal ClaString LastVersion
        {
            get
            {
                if(RTLProcs.RECORDS(file) == 0)
                {
                    InitialiseTable();
                }
                // SET on ByVersionNumber followed by PREVIOUS reads from the end of the key, so
                // with versions 1, 2 and 3 the id of version 3 comes back.
                RTLProcs.SET(this.file.ByVersionNumber);
                RTLProcs.PREVIOUS(this.file);
                if (!RTLSupport.CastNumToBool(RTLProcs.ERRORCODE()))
                {
                    // Returns the buffer's field itself, and the next read into the buffer changes
                    // it.
                    return this.file.__CLA_CVar_Record.IdDictVersion;
                }
                else
                {
                    throw DataException("No Version Data", false);
                }
            }
        }

        private void __CLA___ClaInit()
        {
        }

        [NonProc]
        protected override void InitialiseTable()
        {
            // Seeds the first row with the fixed id, number 1, a description and insert audit
            // stamps.
            this.file.__CLA_CVar_Record.IdDictVersion.AssignString(VersionOneGuidStr);
            this.file.__CLA_CVar_Record.VersionNumber = 1;
            this.file.__CLA_CVar_Record.Description.AssignString("Initial Version");
            SetAuditForInsert(this.file.__CLA_CVar_Record.Audit);

            RTLProcs.ADD(file);
            if (RTLSupport.CastNumToBool(RTLProcs.ERRORCODE()))
            {
                // A failed ADD raises a DataException that names this operation.
                throw DataException("ADD Initial Version", false);
            }
        }

        [NonProc]
        protected override object GetParentField(CGroup rec)
        {
            return "";
        }

        [NonProc]
        protected override CGroup NewRecord()
        {
            return new DictionaryVersions.Record();
        }

        [NonProc]
        protected override CGroup CloneFilesRecord()
        {
            DictionaryVersions.Record tmpRec;
            tmpRec = new DictionaryVersions.Record();
            this.Assign(tmpRec, this.file.__CLA_CVar_Record);
            return tmpRec;
        }

        [NonProc]
        protected override void SetId(CGroup record, object id)
        {
            DictionaryVersions.Record tmpRec = ((DictionaryVersions.Record)RTLSupport.AsGROUP(record, typeof(DictionaryVersions.Record)));
            if (RTLSupport.RefEqual(tmpRec, null))
            {
                throw new ArgumentException("Record must be or type DictionaryVersions.Record");
            }
            tmpRec.IdDictVersion.AssignString((ClaString)RTLSupport.AsCLASTRING(id));
        }

        [NonProc]
        protected override object GetId(CGroup record)
        {
            DictionaryVersions.Record tmpRec = ((DictionaryVersions.Record)RTLSupport.AsGROUP(record, typeof(DictionaryVersions.Record)));
            if (RTLSupport.RefEqual(tmpRec, null))
            {
                throw new ArgumentException("Record must be or type DictionaryVersions.Record");
            }
            return tmpRec.IdDictVersion;
        }

        [NonProc]
        internal void Assign(DictionaryVersions.Record outputRec, [ConstParam()] DictionaryVersions.Record inputRec)
        {
            // The id is copied as raw bytes, while the number, the description and the audit group
            // are copied field by field.
            outputRec.IdDictVersion.AssignBytes(inputRec.IdDictVersion.GetBytes());
            outputRec.VersionNumber = inputRec.VersionNumber;
            outputRec.Description.AssignString(inputRec.Description);
            base.Assign(outputRec.Audit, inputRec.Audit);
        }

        [NonProc]
        protected override void Assign(CGroup outRec, [ConstParam()] CGroup inRec)
        {
            // Each argument is cast and checked on its own, so the exception message names whether
            // inRec or outRec has the wrong type.
            DictionaryVersions.Record tmpInRec = ((DictionaryVersions.Record)RTLSupport.AsGROUP(inRec, typeof(DictionaryVersions.Record)));
            if (RTLSupport.RefEqual(tmpInRec, null))
            {
                throw new ArgumentException("inRec must be or type DictionaryVersions.Record");
            }
            DictionaryVersions.Record tmpOutRec = ((DictionaryVersions.Record)RTLSupport.AsGROUP(outRec, typeof(DictionaryVersions.Record)));
            if (RTLSupport.RefEqual(tmpOutRec, null))
            {
                throw new ArgumentException("outRec must be or type DictionaryVersions.Record");
            }
            Assign(tmpOutRec, tmpInRec);
        }

        /// <summary>
        /// Hands an ArrayList and the ByVersionNumber key to the base FetchReverse, then converts
        /// the result to a typed array.
        /// </summary>
        [NonProc]
        public void FetchByVersion(ref DictionaryVersions.Record[] records)
        {
            ArrayList records1 = new ArrayList();
            FetchReverse(records1, this.file.ByVersionNumber);
            // The caller's array reference is replaced with a new array, not filled in place.
            records = ((DictionaryVersions.Record[])RTLSupport.AsGROUP(records1.ToArray(typeof(DictionaryVersions.Record)), typeof(DictionaryVersions.Record[])));
        }
    }

    [GlobalClass]
    public class GlobalFieldsFile
    {
    }
}
