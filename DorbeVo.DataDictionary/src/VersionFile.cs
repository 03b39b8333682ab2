/*
 * Keeps the data dictionary's version in a small Version table whose records are read and written
 * strictly in order: the first record holds a structure number, and the next three hold a version,
 * sub-version and build. InitialiseTable writes 14 followed by 10, 0 and 11098. UpgradeFrom
 * rewrites the first record to 14 and then either appends or overwrites the three that follow.
 * Validate reads them back and throws a specific exception unless the first record is exactly 14.
 * All methods share the Version file's one record buffer, so each ADD or PUT stores whatever that
 * buffer holds at the time.
 */
using System;
using System.Collections;
using Clarion;
using Clarion.RTL;
using ICSharpCode.Core;
using DorbeVo.DataDictionary;

namespace DorbeVo.DataDictionary
{
    public class VersionFile:DataDictionaryTable
    {
        /// <summary>
        /// The Clarion file behind this table; its __CLA_CVar_Record is the single record buffer
        /// every method below reads and writes.
        /// </summary>
        [Clarion.ClaOffsetAttribute(1)] private Version file;
        /// <summary>
        /// minVer, minSubVer and minBuild are set by __CLA___ClaInit and are the values stored in
        /// records two to four on creation or upgrade.
        /// </summary>
        [Clarion.ClaOffsetAttribute(3)] private int minVer;
        [Clarion.ClaOffsetAttribute(4)] private int minSubVer;
        [Clarion.ClaOffsetAttribute(5)] private int minBuild;
        
        static VersionFile()
        {
            
        }
        
        /// <summary>
        /// Sets the three minimum fields first, then creates the Version file object that the
        /// overrides below return or use.
        /// </summary>
        public VersionFile(DataDictionaryFile owner):base(owner) { __CLA___ClaInit(); file = new Version(); }
        
        protected override CGroup FilesRecord
        {
            get
            {
            return file.__CLA_CVar_Record;
            }
            
        }
        internal override CFile DataFile
        {
            get
            {
            return file;
            }
            
        }
        protected override AuditGroup Audit
        {
            get
            {
            // The Version table has no audit group, so null is returned.
            return null;
            }
            
        }
        internal override String FileName
        {
            get
            {
            // The getter always returns the fixed name Version, whatever was last set.
            return "Version";
            }
            set
            {
            // The physical name is the given value with \!Version appended, e.g. Data.dct becomes
            // Data.dct\!Version; the base setter still receives the plain value.
            file[PROP.NAME] = (Object)(value + "\\!Version");
            base.FileName = value;
            }
            
        }
        internal int CurrentVersion
        {
            get
            {
            Boolean close = false;
            // A STATUS of zero is taken to mean the file is not open; only then is it opened here
            // and closed below, so a file the caller already opened stays open and is left
            // positioned by this read.
            close = RTLSupport.CastNumToBool(RTLProcs.CHOOSE(RTLProcs.STATUS((CFile)file) == 0));
            if (close)
          {   
                RTLProcs.OPEN((CFile)file, 18);
          }
            // SET then NEXT loads the first record, whose Version field is the structure number,
            // e.g. 14 after InitialiseTable.
            RTLProcs.SET((CFile)file);
            RTLProcs.NEXT((CFile)file);
            if (close)
          {   
                RTLProcs.CLOSE((CFile)file);
          }
            return file.__CLA_CVar_Record.Version;
            }
            
        }
        private void __CLA___ClaInit()
        {   
            // These become the three records after the structure record: 10, 0 and 11098.
            minVer = 10; minSubVer = 0; minBuild = 11098;
        }
        /// <summary>
        /// Appends three records in order, holding ver, subVer and build, by reusing the shared
        /// record buffer; the first failed ADD throws and leaves any records already added in
        /// place.
        /// </summary>
        [Clarion.NonProcAttribute]
        private void AddExtraRecords(int ver, int subVer, int build)
        {   
            file.__CLA_CVar_Record.Version = ver;
            RTLProcs.ADD((CFile)file);
            if (RTLSupport.CastNumToBool(RTLProcs.ERRORCODE()))
            {
                throw this.DataException("ADD 1", false);
            }
            
            file.__CLA_CVar_Record.Version = subVer;
            RTLProcs.ADD((CFile)file);
            if (RTLSupport.CastNumToBool(RTLProcs.ERRORCODE()))
            {
                throw this.DataException("ADD 2", false);
            }
            
            file.__CLA_CVar_Record.Version = build;
            RTLProcs.ADD((CFile)file);
            if (RTLSupport.CastNumToBool(RTLProcs.ERRORCODE()))
            {
                throw this.DataException("ADD 3", false);
            }
            
        }
        
        /// <summary>
        /// Overwrites the three records after the current position, so the caller must already have
        /// read the structure record: each NEXT moves one record forward and PUT rewrites the one
        /// just read. A missing record throws the NEXT error, and a failed write throws the PUT
        /// error.
        /// </summary>
        [Clarion.NonProcAttribute]
        private void UpdateRecords(int ver, int subVer, int build)
        {   
            RTLProcs.NEXT((CFile)file);
            if (RTLSupport.CastNumToBool(RTLProcs.ERRORCODE()))
            {
                throw new Clarion.RTL.InvalidClarionFileOperationException((CFile)file, "NEXT 1");
            }
            
            file.__CLA_CVar_Record.Version = ver;
            RTLProcs.PUT((CFile)file);
            if (RTLSupport.CastNumToBool(RTLProcs.ERRORCODE()))
            {
                throw this.DataException("PUT1", true);
            }
            
            RTLProcs.NEXT((CFile)file);
            if (RTLSupport.CastNumToBool(RTLProcs.ERRORCODE()))
            {
                throw new Clarion.RTL.InvalidClarionFileOperationException((CFile)file, "NEXT 2");
            }
            
            file.__CLA_CVar_Record.Version = subVer;
            RTLProcs.PUT((CFile)file);
            if (RTLSupport.CastNumToBool(RTLProcs.ERRORCODE()))
            {
                throw this.DataException("PUT2", true);
            }
            
            RTLProcs.NEXT((CFile)file);
            if (RTLSupport.CastNumToBool(RTLProcs.ERRORCODE()))
            {
                throw new Clarion.RTL.InvalidClarionFileOperationException((CFile)file, "NEXT 3");
            }
            
            file.__CLA_CVar_Record.Version = build;
            RTLProcs.PUT((CFile)file);
            if (RTLSupport.CastNumToBool(RTLProcs.ERRORCODE()))
            {
                throw this.DataException("PUT3", true);
            }
            
        }
        /// <summary>
        /// Fills a new table: record one gets structure number 14, then AddExtraRecords appends 10,
        /// 0 and 11098, giving four records.
        /// </summary>
        [Clarion.NonProcAttribute]
        protected override void InitialiseTable()
        {   
            file.__CLA_CVar_Record.Version = 14;
            RTLProcs.ADD((CFile)file);
            if (RTLSupport.CastNumToBool(RTLProcs.ERRORCODE()))
            {
                throw new Clarion.RTL.InvalidClarionFileOperationException((CFile)file, "ADD");
            }
            
            AddExtraRecords(minVer, minSubVer, minBuild);
        }
        /// <summary>
        /// Opens the file, rewrites record one to 14, then brings the remaining records to the
        /// minimum version by appending or overwriting. The CLOSE at the end is reached only when
        /// no step throws.
        /// </summary>
        [Clarion.NonProcAttribute]
        internal override void UpgradeFrom(int oldVer, String fileName)
        {   
            RTLProcs.OPEN((CFile)file, 18);
            if (RTLSupport.CastNumToBool(RTLProcs.ERRORCODE()))
            {
                throw new Clarion.RTL.InvalidClarionFileOperationException((CFile)file, "OPEN");
            }
            
            RTLProcs.SET((CFile)file);
            RTLProcs.NEXT((CFile)file);
            if (RTLSupport.CastNumToBool(RTLProcs.ERRORCODE()))
            {
                throw new Clarion.RTL.InvalidClarionFileOperationException((CFile)file, "NEXT");
            }
            
            file.__CLA_CVar_Record.Version = 14;
            RTLProcs.PUT((CFile)file);
            if (RTLSupport.CastNumToBool(RTLProcs.ERRORCODE()))
            {
                throw new Clarion.RTL.InvalidClarionFileOperationException((CFile)file, "PUT");
            }
            
            // RECORDS counts the file after the PUT; e.g. a file holding one record ends up as 14,
            // 10, 0, 11098, while a four-record file keeps its count and only has the values of
            // records two to four replaced.
            if (RTLProcs.RECORDS((CFile)file) == 1)
            {   
                AddExtraRecords(minVer, minSubVer, minBuild);
              }
            else
            {   
                UpdateRecords(minVer, minSubVer, minBuild);
            }
            RTLProcs.CLOSE((CFile)file);
        }
        /// <summary>
        /// Returns an empty Version record for the base class to fill.
        /// </summary>
        [Clarion.NonProcAttribute]
        protected override CGroup NewRecord()
        {
            return new Version.Record();
        }
        
        /// <summary>
        /// Copies the current buffer into a fresh record, so later reads into the buffer cannot
        /// change the returned value.
        /// </summary>
        [Clarion.NonProcAttribute]
        protected override CGroup CloneFilesRecord()
        {   
            Version.Record rec = new Version.Record();   
            this.Assign(rec, file.__CLA_CVar_Record);
            return rec;
        }
        
        /// <summary>
        /// Copies only the Version field from inputRec to outputRec.
        /// </summary>
        [Clarion.NonProcAttribute]
        internal void Assign(Version.Record outputRec, Version.Record inputRec)
        {   
            outputRec.Version = inputRec.Version;
        }
        /// <summary>
        /// Casts both generic groups to Version.Record and delegates to the typed overload.
        /// </summary>
        [Clarion.NonProcAttribute]
        protected override void Assign(CGroup outRec, [Clarion.ConstParam] CGroup  inRec)
        {   
            this.Assign((Version.Record)(object)RTLSupport.AsGROUP((object)outRec, typeof(Version.Record)), (Version.Record)(object)RTLSupport.AsGROUP((object)inRec, typeof(Version.Record)));
        }
        
        /// <summary>
        /// Reads every record from the start into an array, cloning each so later NEXT calls do not
        /// overwrite earlier entries. Error 33 ends the loop normally, and any other read error
        /// throws. An empty table yields an empty array when its first NEXT reports 33.
        /// </summary>
        [Clarion.NonProcAttribute]
        public void Fetch(ref Version.Record[] outRecs)
        {   
            ArrayList theRecs = new ArrayList();   
            RTLProcs.SET((CFile)file);
            while (true)
            {
                RTLProcs.NEXT((CFile)file);
                if (RTLSupport.CastNumToBool(RTLProcs.ERRORCODE()))
                {
                    if (RTLProcs.ERRORCODE() == 33)
                    {
                        break;
                    }
                    else
                    {   
                        throw new Clarion.RTL.InvalidClarionFileOperationException((CFile)file, "NEXT");
                    }
                    
                }
                theRecs.Add(file.__CLA_CVar_Record.__CLA____Clone());
            }   
            // ToArray with the buffer's runtime type builds a typed array, which is then cast to
            // Version.Record[].
            outRecs = (Version.Record[])(object)RTLSupport.AsGROUP((object)theRecs.ToArray(((object)file.__CLA_CVar_Record).GetType()), typeof(Version.Record[]));
        }
        
        /// <summary>
        /// Returns normally only when the first record holds structure number 14, and closes the
        /// file once it has been opened. An InvalidClarionFileOperationException on open becomes
        /// VeryOldVersionException; any other open failure becomes UnknownStructureException.
        /// </summary>
        [Clarion.NonProcAttribute]
        internal void Validate()
        {   
            int tempInt = 0;  
            int tempInt2 = 0;  
            int tempInt3 = 0;
            try
            {
                this.OpenFile(false, false, false, 64);
            }
            catch (InvalidClarionFileOperationException)
            {
                throw new VeryOldVersionException(this.DataDictionaryName);
            }
            catch (Exception)
            {
                throw new UnknownStructureException(this.DataDictionaryName, "Version");
            }
            
            try
            {
                RTLProcs.SET((CFile)file);
                RTLProcs.NEXT((CFile)file);
                // An empty file throws UnknownVersionException with a resource text.
                if (RTLSupport.CastNumToBool(RTLProcs.ERRORCODE()))
                {
                    throw new UnknownVersionException(this.DataDictionaryName, ResourceService.GetString("DorbeVo.DataDictionary.Exception.NoVersions"));   
                }
                  else if (14 > file.__CLA_CVar_Record.Version)
                  {
                      tempInt = file.__CLA_CVar_Record.Version;   
                      String tempStr;
                      // Structure 1 is reported as 7.0.0; otherwise the next three records are
                      // joined, e.g. 10, 0 and 11098 give 10.0.11098. The exception also gets the
                      // last Version read and the structure number.
                      if (tempInt == 1)
                      {
                          tempStr = "7.0.0";
                      }
                        else
                      {   
                          RTLProcs.NEXT((CFile)file);   
                          tempStr = file.__CLA_CVar_Record.Version.ToString();
                          RTLProcs.NEXT((CFile)file);   
                          tempStr += "." + file.__CLA_CVar_Record.Version.ToString();
                          RTLProcs.NEXT((CFile)file);   
                          tempStr += "." + file.__CLA_CVar_Record.Version.ToString();
                      }   
                      throw new OldVersionException(this.DataDictionaryName, tempStr, file.__CLA_CVar_Record.Version, tempInt);
                  }
                else if (14 < file.__CLA_CVar_Record.Version)
                {
                    RTLProcs.NEXT((CFile)file);   
                    tempInt = file.__CLA_CVar_Record.Version;
                    RTLProcs.NEXT((CFile)file);
                    if (!RTLSupport.CastNumToBool(RTLProcs.ERRORCODE()))
                    {
                        tempInt2 = file.__CLA_CVar_Record.Version;
                        RTLProcs.NEXT((CFile)file);
                        if (!RTLSupport.CastNumToBool(RTLProcs.ERRORCODE()))
                        {
                            tempInt3 = file.__CLA_CVar_Record.Version;
                        }   
                    }   
                    throw new NewerVersionException(this.DataDictionaryName, tempInt, tempInt2, tempInt3);
                }
            }
            finally
            {
                // Runs whether Validate returns or throws, including for the version exceptions
                // above.
                RTLProcs.CLOSE((CFile)file);
            }
        }
    }
}
