/*
 * Table definition rows are mapped here onto the ordered dictionary table base: the overridden
 * keys, parent, record and id members tell the base class how to find, group, copy and identify a
 * row held in the single record buffer of the Tables file. Rows are grouped by their usage byte
 * and have no order field. Upgrading runs through UpgradeFrom, which stores the old version in
 * upgradeVer before calling DoUpgrade; OldFile and CopyUpgradeData both read that field to pick
 * the v9, v12 or v13 layout, so their bounds must stay in step. WhatVersion probes the file with
 * each old layout in turn, and deleting a table first clears its aliases, keys and fields.
 */
namespace DorbeVo.DataDictionary
{
    using ICSharpCode.Core;
    using Clarion;
    using Clarion.RefWraps;
    using System;
    using System.Collections;
    using System.Collections.Generic;
    using System.ComponentModel;
    using System.Data;

    /// <summary>
    /// Holds table definitions. Rows are identified by table id, grouped by the usage byte as their
    /// parent, and ordered through ByOrder.
    /// </summary>
    public class TablesFile : OrderedDataDictionaryTable
    {
        /// <summary>
        /// The current-layout file. Its record buffer __CLA_CVar_Record is shared by every property
        /// and method below, so a value read from it reflects whatever the last file operation
        /// loaded.
        /// </summary>
        [ClaOffset(1)]
        private Tables file;

        /// <summary>
        /// Version being upgraded from. It is 0 until UpgradeFrom sets it, and it is read by
        /// OldFile and CopyUpgradeData to choose the old layout.
        /// </summary>
        [ClaOffset(38)]
        private int upgradeVer;

        /// <summary>
        /// These hold the old-layout file that OldFile last created; each read of OldFile builds a
        /// fresh instance.
        /// </summary>
        [ClaOffset(39)]
        private Tablesv9 v9File;

        [ClaOffset(74)]
        private Tablesv12 v12File;

        [ClaOffset(108)]
        private Tablesv13 v13File;

        static TablesFile()
        {
        }

        public TablesFile(DataDictionaryFile owner) :
                base(owner)
        {
            // ClaInit runs before the file is created and resets upgradeVer to 0.
            this.ClaInit();
            this.file = new Tables();
        }

        protected override CKey OrderKey
        {
            get
            {
                // Ordered fetches, such as Fetch(ref records, type), walk this key.
                return this.file.ByOrder;
            }
        }

        protected override long OrderField
        {
            get
            {
                // This table has no order field, so reading one throws and setting one does
                // nothing. SequentialOrdering is false to go with this.
                throw new System.NotSupportedException();
            }

            set
            {
            }
        }

        protected override object ParentField
        {
            get
            {
                // The parent is just the usage byte, so the type passed to Fetch(ref records,
                // type) selects every table of that usage.
                return this.file.__CLA_CVar_Record.Usage;
            }

            set
            {
                // The value is converted with CastObjectToByte, so callers may pass any object
                // that converts to a byte.
                this.file.__CLA_CVar_Record.Usage = RTLSupport.CastObjectToByte(value);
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
                // ById is also the key Fetch(id) uses for a direct GET.
                return this.file.ById;
            }
        }

        protected override AuditGroup Audit
        {
            get
            {
                // Unlike the category links, table rows carry an audit group, taken from the live
                // record buffer.
                return this.file.__CLA_CVar_Record.Audit;
            }
        }

        internal override string FileName
        {
            get
            {
                return "Tables";
            }

            set
            {
                // The path gets the "\!Tables" suffix, while the getter always returns the bare
                // "Tables".
                this.file[PROP.NAME] = value + @"\!Tables";
                base.FileName = value;
            }
        }

        protected override CFile OldFile
        {
            get
            {
                // Versions below 10 use the v9 layout, 10 to 12 the v12 layout, and 13 the v13
                // layout. CopyUpgradeData must branch on the same bounds.
                if (this.upgradeVer < 10)
                {
                    // For example, upgradeVer 9 or 0 picks the v9 layout, 11 picks v12, and 13
                    // picks v13.
                    this.v9File = new Tablesv9();
                    return this.v9File;
                }

                if (this.upgradeVer < 13)
                {
                    this.v12File = new Tablesv12();
                    return this.v12File;
                }

                this.v13File = new Tablesv13();
                return this.v13File;
            }
        }

        protected override bool SequentialOrdering
        {
            get
            {
                return false;
            }
        }

        private void ClaInit()
        {
            this.upgradeVer = 0;
        }

        [NonProc]
        protected override bool ParentFieldEquals(object value)
        {
            // Compares the usage in the live buffer with the given value after converting it to a
            // byte, so a boxed int of the same number also matches.
            byte usage = 0;
            usage = RTLSupport.CastObjectToByte(value);

            return this.file.__CLA_CVar_Record.Usage == usage;
        }

        [NonProc]
        protected override object GetParentField(CGroup rec)
        {
            Tables.Record tmp = (Tables.Record)RTLSupport.AsGROUP(rec, typeof(Tables.Record));

            // Reads usage from the given record rather than from the shared buffer.
            return tmp.Usage;
        }

        [NonProc]
        protected override object CloneParent()
        {
            // Usage is a byte, so the boxed value returned here is its own copy and does not
            // change when the buffer is reused.
            return this.ParentField;
        }

        [NonProc]
        protected override CGroup NewRecord()
        {
            return new Tables.Record();
        }

        [NonProc]
        protected override CGroup CloneFilesRecord()
        {
            // The buffer is copied into a new record so that the caller's copy survives later
            // reads into the shared buffer.
            Tables.Record tmp = new Tables.Record();
            this.Assign(tmp, this.file.__CLA_CVar_Record);
            return tmp;
        }

        [NonProc]
        protected override void SetId(CGroup record, object id)
        {
            // The record is converted with AsGROUP, and a null result, meaning it is not a
            // Tables.Record, throws ArgumentException before the id is written.
            Tables.Record rec = (Tables.Record)RTLSupport.AsGROUP(record, typeof(Tables.Record));
            if (RTLSupport.RefEqual(rec, null))
            {
                throw new System.ArgumentException("Record must be or type Tables.Record");
            }

            // The id must convert to a ClaString; it becomes the table id.
            rec.IdTable.AssignString((ClaString)RTLSupport.AsCLASTRING(id));
        }

        [NonProc]
        protected override object GetId(CGroup record)
        {
            Tables.Record rec = (Tables.Record)RTLSupport.AsGROUP(record, typeof(Tables.Record));
            if (RTLSupport.RefEqual(rec, null))
            {
                throw new System.ArgumentException("Record must be or type Tables.Record");
            }

            // The table id alone is the row's identity, which is the form SetId and Delete(object)
            // take back.
            return rec.IdTable;
        }

        [NonProc]
        internal void Assign(Tables.Record outputRec, [ConstParam] Tables.Record inputRec)
        {
            // The id is copied as raw bytes, and the other text fields through AssignString.
            outputRec.IdTable.AssignBytes(inputRec.IdTable.GetBytes());
            outputRec.C6Ident = inputRec.C6Ident;
            outputRec.Usage = inputRec.Usage;
            outputRec.Name.AssignString(inputRec.Name);
            outputRec.Description.AssignString(inputRec.Description);
            outputRec.Prefix.AssignString(inputRec.Prefix);
            outputRec.IdDriver.AssignString(inputRec.IdDriver);
            outputRec.DriverOptions.AssignString(inputRec.DriverOptions);
            outputRec.OwnerName.AssignString(inputRec.OwnerName);
            outputRec.FullPathName.AssignString(inputRec.FullPathName);
            outputRec.Locale = inputRec.Locale;
            outputRec.CodePage = inputRec.CodePage;
            outputRec.TableAttributes.Create = inputRec.TableAttributes.Create;
            outputRec.TableAttributes.Reclaim = inputRec.TableAttributes.Reclaim;
            outputRec.TableAttributes.Encrypt = inputRec.TableAttributes.Encrypt;
            outputRec.TableAttributes.OEM = inputRec.TableAttributes.OEM;
            outputRec.TableAttributes.Threaded = inputRec.TableAttributes.Threaded;
            outputRec.TableAttributes.IsBindable = inputRec.TableAttributes.IsBindable;
            outputRec.DoNotAutoPopulate = inputRec.DoNotAutoPopulate;
            outputRec.Freeze = inputRec.Freeze;
            outputRec.GenerateLast = inputRec.GenerateLast;
            // The audit group is copied by the base class Assign rather than field by field.
            base.Assign(outputRec.Audit, inputRec.Audit);
        }

        [NonProc]
        protected override void Assign(CGroup outRec, [ConstParam] CGroup inRec)
        {
            // Both records are converted with AsGROUP and handed to the typed overload above.
            this.Assign(
                (Tables.Record)RTLSupport.AsGROUP(outRec, typeof(Tables.Record)),
                (Tables.Record)RTLSupport.AsGROUP(inRec, typeof(Tables.Record)));
        }

        [NonProc]
        internal override long WhatVersion()
        {
            Tablesv9 f = new Tablesv9();
            // Each probe opens the file under the dictionary's "\!Tables" name with mode 64 and
            // closes it straight away on success, so no handle is left open.
            f[PROP.NAME] = DataDictionaryName + @"\!Tables";
            // Each old layout is tried in turn, and the first one that opens without error gives
            // the version. If none opens, the result is 0.
            RTLProcs.OPEN(f, 64);
            if (RTLProcs.ERRORCODE() == 0)
            {
                RTLProcs.CLOSE(f);
                // For example, a file in the v12 layout fails to open as v9 and then opens as v12,
                // giving 12.
                return 9L;
            }

            Tablesv12 f2 = new Tablesv12();
            f2[PROP.NAME] = DataDictionaryName + @"\!Tables";
            RTLProcs.OPEN(f2, 64);
            if (RTLProcs.ERRORCODE() == 0)
            {
                RTLProcs.CLOSE(f2);
                return 12L;
            }

            Tablesv13 f3 = new Tablesv13();
            f3[PROP.NAME] = DataDictionaryName + @"\!Tables";
            RTLProcs.OPEN(f3, 64);
            if (RTLProcs.ERRORCODE() == 0)
            {
                RTLProcs.CLOSE(f3);
                return 13L;
            }

            // Zero tells UpgradeFrom that no known layout opened.
            return 0L;
        }

        [NonProc]
        internal override void UpgradeFrom(int oldVer, string fileName)
        {
            // Versions below 14 are upgraded. A version of 0, returned when no layout matched,
            // also falls into the v9 branch.
            if (oldVer < 14)
            {
                // upgradeVer must be set before DoUpgrade so that OldFile and CopyUpgradeData see
                // the same version.
                this.upgradeVer = oldVer;
                this.DoUpgrade(fileName);
            }
        }

        [NonProc]
        private void Copyv9UpgradeData(CGroup old)
        {
            // The cast throws InvalidCastException if the record is not of the v9 layout, which
            // happens when upgradeVer and OldFile disagree.
            Tablesv9.Record oldData = (Tablesv9.Record)old;
            this.file.__CLA_CVar_Record.IdTable.AssignString(oldData.IdTable);
            this.file.__CLA_CVar_Record.C6Ident = oldData.C6Ident;
            this.file.__CLA_CVar_Record.Usage = oldData.Usage;
            this.file.__CLA_CVar_Record.Name.AssignString(oldData.Name);
            this.file.__CLA_CVar_Record.Description.AssignString(oldData.Description);
            this.file.__CLA_CVar_Record.Prefix.AssignString(oldData.Prefix);
            this.file.__CLA_CVar_Record.IdDriver.AssignString(oldData.IdDriver);
            this.file.__CLA_CVar_Record.DriverOptions.AssignString(oldData.DriverOptions);
            this.file.__CLA_CVar_Record.OwnerName.AssignString(oldData.OwnerName);
            this.file.__CLA_CVar_Record.FullPathName.AssignString(oldData.FullPathName);
            // The v9 attribute group is copied field by field because its layout differs. Locale
            // and CodePage are absent and keep their prior values.
            this.file.__CLA_CVar_Record.TableAttributes.Create = oldData.TableAttributes.Create;
            this.file.__CLA_CVar_Record.TableAttributes.Reclaim = oldData.TableAttributes.Reclaim;
            this.file.__CLA_CVar_Record.TableAttributes.Encrypt = oldData.TableAttributes.Encrypt;
            this.file.__CLA_CVar_Record.TableAttributes.OEM = oldData.TableAttributes.OEM;
            this.file.__CLA_CVar_Record.TableAttributes.Threaded = oldData.TableAttributes.Threaded;
            this.file.__CLA_CVar_Record.TableAttributes.IsBindable = oldData.TableAttributes.IsBindable;
            this.file.__CLA_CVar_Record.DoNotAutoPopulate = oldData.DoNotAutoPopulate;
            this.file.__CLA_CVar_Record.Freeze = oldData.Freeze;
            this.file.__CLA_CVar_Record.GenerateLast = oldData.GenerateLast;
            RTLSupport.__CLA_CopyFrom(this.file.__CLA_CVar_Record.Audit, oldData.Audit);
        }

        [NonProc]
        private void Copyv12UpgradeData(CGroup old)
        {
            // Apart from locale, code page and the attribute group, the v12 fields map one to one
            // onto the current record.
            Tablesv12.Record oldData = (Tablesv12.Record)old;
            this.file.__CLA_CVar_Record.IdTable.AssignString(oldData.IdTable);
            this.file.__CLA_CVar_Record.C6Ident = oldData.C6Ident;
            this.file.__CLA_CVar_Record.Usage = oldData.Usage;
            this.file.__CLA_CVar_Record.Name.AssignString(oldData.Name);
            this.file.__CLA_CVar_Record.Description.AssignString(oldData.Description);
            this.file.__CLA_CVar_Record.Prefix.AssignString(oldData.Prefix);
            this.file.__CLA_CVar_Record.IdDriver.AssignString(oldData.IdDriver);
            this.file.__CLA_CVar_Record.DriverOptions.AssignString(oldData.DriverOptions);
            this.file.__CLA_CVar_Record.OwnerName.AssignString(oldData.OwnerName);
            this.file.__CLA_CVar_Record.FullPathName.AssignString(oldData.FullPathName);
            // The v12 layout has no locale or code page, so both are set to -1.
            this.file.__CLA_CVar_Record.Locale = -1;
            this.file.__CLA_CVar_Record.CodePage = -1;
            // Here the attribute group is copied whole with __CLA_CopyFrom, unlike the
            // field-by-field copy for v9.
            RTLSupport.__CLA_CopyFrom(this.file.__CLA_CVar_Record.TableAttributes, oldData.TableAttributes);
            this.file.__CLA_CVar_Record.DoNotAutoPopulate = oldData.DoNotAutoPopulate;
            this.file.__CLA_CVar_Record.Freeze = oldData.Freeze;
            this.file.__CLA_CVar_Record.GenerateLast = oldData.GenerateLast;
            RTLSupport.__CLA_CopyFrom(this.file.__CLA_CVar_Record.Audit, oldData.Audit);
        }

        [NonProc]
        private void Copyv13UpgradeData(CGroup old)
        {
            Tablesv13.Record oldData = (Tablesv13.Record)old;
            this.file.__CLA_CVar_Record.IdTable.AssignString(oldData.IdTable);
            this.file.__CLA_CVar_Record.C6Ident = oldData.C6Ident;
            this.file.__CLA_CVar_Record.Usage = oldData.Usage;
            this.file.__CLA_CVar_Record.Name.AssignString(oldData.Name);
            this.file.__CLA_CVar_Record.Description.AssignString(oldData.Description);
            this.file.__CLA_CVar_Record.Prefix.AssignString(oldData.Prefix);
            this.file.__CLA_CVar_Record.IdDriver.AssignString(oldData.IdDriver);
            this.file.__CLA_CVar_Record.DriverOptions.AssignString(oldData.DriverOptions);
            this.file.__CLA_CVar_Record.OwnerName.AssignString(oldData.OwnerName);
            this.file.__CLA_CVar_Record.FullPathName.AssignString(oldData.FullPathName);
            // The v13 layout carries locale and code page, so both are copied rather than set to
            // -1.
            this.file.__CLA_CVar_Record.Locale = oldData.Locale;
            this.file.__CLA_CVar_Record.CodePage = oldData.CodePage;
            RTLSupport.__CLA_CopyFrom(this.file.__CLA_CVar_Record.TableAttributes, oldData.TableAttributes);
            this.file.__CLA_CVar_Record.DoNotAutoPopulate = oldData.DoNotAutoPopulate;
            this.file.__CLA_CVar_Record.Freeze = oldData.Freeze;
            this.file.__CLA_CVar_Record.GenerateLast = oldData.GenerateLast;
            RTLSupport.__CLA_CopyFrom(this.file.__CLA_CVar_Record.Audit, oldData.Audit);
        }

        [NonProc]
        protected override void CopyUpgradeData(CGroup old)
        {
            // These bounds match OldFile: for example, upgradeVer 11 reads a v12 record and copies
            // it with Copyv12UpgradeData.
            if (this.upgradeVer < 10)
            {
                this.Copyv9UpgradeData(old);
                return;
            }

            if (this.upgradeVer < 13)
            {
                this.Copyv12UpgradeData(old);
                return;
            }

            this.Copyv13UpgradeData(old);
        }

        [NonProc]
        public void FetchByName(ref Tables.Record[] records)
        {
            ArrayList descTmp = new ArrayList();
            // The base Fetch gathers rows through the ByName key into the list, which is then
            // turned into a typed array; with no rows the array is empty.
            this.Fetch(descTmp, this.file.ByName);
            records = (Tables.Record[])RTLSupport.AsGROUP(descTmp.ToArray(typeof(Tables.Record)), typeof(Tables.Record[]));
        }

        [NonProc]
        public void Fetch(ref Tables.Record[] records, byte type)
        {
            ArrayList descTmp = new ArrayList();
            // The usage type is passed as the parent value, so only tables whose usage equals it
            // come back, in ByOrder order.
            this.FetchByOrder(descTmp, type);
            records = (Tables.Record[])RTLSupport.AsGROUP(descTmp.ToArray(typeof(Tables.Record)), typeof(Tables.Record[]));
        }

        [NonProc]
        internal Tables.Record Fetch([ClaType((EClaType)3)] ClaString id)
        {
            // The id is placed in the buffer's key field, then GET looks the row up through ById.
            this.file.__CLA_CVar_Record.IdTable.AssignString(id);
            RTLProcs.GET(this.file, this.file.ById);
            // Any error, such as a missing id, gives null. Otherwise the live record buffer is
            // returned, and the next file operation overwrites it.
            if (RTLSupport.CastNumToBool(RTLProcs.ERRORCODE()))
            {
                return null;
            }

            return this.file.__CLA_CVar_Record;
        }

        [NonProc]
        public override void Insert(CGroup newRec, int position)
        {
            // The position is ignored: tables are not kept in a sequential order, so a new row is
            // inserted without one.
            this.Insert(newRec);
        }

        [NonProc]
        public override void Delete(object id)
        {
            // The id is converted to a ClaString and passed, with true, to the two-argument
            // Delete.
            this.Delete((ClaString)RTLSupport.AsCLASTRING(id), true);
        }

        [NonProc]
        protected override void DeleteChildren(object id)
        {
            // The first part of the key is the table id, taken from the same object id the other
            // DeleteAll calls receive.
            KeyValuePair<ClaString, ClaString> tblKey = default(KeyValuePair<ClaString, ClaString>);
            // Fields are keyed by table id plus a 16-character all-"\0" second part, which is the
            // key passed to Fields.DeleteAll.
            tblKey = new KeyValuePair<ClaString, ClaString>((ClaString)RTLSupport.AsCLASTRING(id), new ClaString(RTLProcs.ALL("\0", 16), (ClaString.EStringKind)0));
            // Aliases, keys and fields of the table are deleted before the base class removes its
            // other dependants.
            Dictionary.Aliases.DeleteAll(id);
            // Keys are cleared by the plain table id, while fields need the pair key built above.
            this.Dictionary.Keys.DeleteAll(id);
            this.Dictionary.Fields.DeleteAll(tblKey);

            base.DeleteChildren(id);
        }
    }
}
