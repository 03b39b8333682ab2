/*
 * Acts as the root item of one dictionary file. It keeps a DataDictionaryFile for storage,
 * transactions and login, and a Win32Dictionary for upgrade, import, export and synchronisation.
 * Open must succeed before most members work, because PhysicalFile throws NotReadyException until
 * Open sets inited. After that, the category, user and version lists and the table, global and
 * pool containers are created empty and fill later through init callbacks that read the file.
 * Lookups by id or label walk pools, then globals, then tables, and the IDataDictionary members
 * build on them. A single search-and-replace iterator picks its branch from the filter, and the
 * nested descriptor classes route back into it.
 */
#region Using directives

using ICSharpCode.Core;
using ICSharpCode.SharpDevelop;
using ICSharpCode.SharpDevelop.Gui;
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Linq;
using System.Text;
using System.Windows.Forms;

using Clarion.Dct;

/// <remarks>
/// Code to handle and upward compatible way all data dictionary stuff
/// </remarks>

using DorbeVo.DataDictionary.Design;
#endregion

namespace DorbeVo.DataDictionary
{
    // dictionary level have all the items
    // if the parent is null, then the item is a child of the dictionary
    public class DDDataDictionary : FileContainer, IFieldContainer, IDataDictionary, IDataDictionaryProvider
    {
        #region members
        /// <summary>
        /// Callback applied to each field that DoRecalcOfControls finds while RecalculateControls
        /// runs. UpgradeV6 supplies UpdateAndSaveFieldControls here, but any method taking one
        /// DDField fits.
        /// </summary>
        public delegate void ControlCalculator(DDField field);
        /// <summary>
        /// Progress task shared by Open and the three list loaders. Open creates it on the first
        /// call and reuses it later. InitFilesList, InitGlobalsList and InitPoolsList begin
        /// subtasks on it, and Close and DoDispose finish or release it. Code that loads containers
        /// before Open has run would find it null.
        /// </summary>
        internal ProgressNotificationTaskInstance monitor;

        /// <summary>
        /// Assigned only in the internal constructor that takes a name. UpgradeV6, Synchronise,
        /// Import, CreateConversionProgram, ImportFromText, ExportToText and SaveAs all call
        /// through it.
        /// </summary>
        private Win32Dictionary win32Dict;
        /// <summary>
        /// Path of the open file. Open copies it from PhysicalFile and SaveAs replaces it with the
        /// new path. It stays null until then, which makes ToString return null and makes Equals
        /// defer to the base class.
        /// </summary>
        private string fName;
        /// <summary>
        /// Turns one table record into the right DDBaseFile subtype. Each of InitFilesList,
        /// InitGlobalsList and InitPoolsList passes its own anonymous maker, so one loader serves
        /// all three kinds.
        /// </summary>
        private delegate DDBaseFile Maker(Tables.Record r);

        /// <summary>
        /// Raised both for warnings relayed from win32Dict during UpgradeV6 and for changes items
        /// report through UpgradeCausedChange. The two sources pass different senders.
        /// </summary>
        internal EventHandler<DictionaryWarningEventArgs> DictionaryCausedWarning;
        /// <summary>
        /// True only while UpgradeV6 runs, and exposed as DoingUpgrade. It is reset in a finally
        /// block, so it reads false again even when the upgrade throws or returns early.
        /// </summary>
        private bool inConvert = false;
        /// <summary>
        /// Backing flag for WarningShown. The setter lets it go from false to true only once.
        /// </summary>
        private bool _WarningShown = false;
        /// <summary>
        /// Holds the arguments of RecalculateControls for DoRecalcOfControls. That method has to
        /// match the parameterless delegate TransactionedCode expects, so it cannot take them as
        /// parameters.
        /// </summary>
        private List<KeyValuePair<Guid, Guid>> recalcFieldList;
        private ControlCalculator recalcFunction;

        /// <summary>
        /// Storage backend, set near the end of a successful Open. Most members reach it through
        /// PhysicalFile, which checks inited first. StructureVersion, StructuresCheckedVersion,
        /// RecalculateControls, Close and SaveAs use the field directly.
        /// </summary>
        private DataDictionaryFile dctFile;
        /// <summary>
        /// Set true by Open once a file has been adopted and cleared by Close. It alone decides
        /// whether PhysicalFile throws.
        /// </summary>
        private bool inited;
        /// <summary>
        /// Fires when the IsDirty setter actually changes the flag. IsDirtyHandler also fires it
        /// for every change the file itself reports.
        /// </summary>
        public EventHandler IsDirtyChanged;
        #endregion

        /// <summary>
        /// Runs the base initialisation and then gives the item its fixed label. Auditing and
        /// touching are turned off around the label assignment and turned back on in reverse order,
        /// so the label is set without an audit entry or a touch.
        /// </summary>
        protected override void Initialize()
        {
            base.Initialize();
            SuspendTouching();  // no need to touch anything
            SuspendAudit();  // cant try to do an audit, really confuses the new dictionary
            SetLabel("Dictionary");  // all items need unique labels
            EnableAudit(); // from here on crank well up
            EnableTouching();
        }

        /// <summary>
        /// The private constructors chain here and pass a null parent, leaving win32Dict and the
        /// file unset. Only the internal constructor that takes a name creates the Win32Dictionary.
        /// </summary>
        private DDDataDictionary() : base(null) { }
        private DDDataDictionary(DataDictionaryItem parent) : this()
        { }
        private DDDataDictionary(Guid id, Audit auditDetails, DataDictionaryItem parent, string label)
            : this()
        { }
        /// <summary>
        /// Starts with a fresh Guid and an empty AuditGroup. No file is opened here, so Open has to
        /// follow before any member that goes through PhysicalFile. Open later calls Init with the
        /// id and audit stored in the file's dictionary record.
        /// </summary>
        internal DDDataDictionary(string name)
            : base(null, Guid.NewGuid(), new AuditGroup())
        {
            win32Dict = new Win32Dictionary(name);
        }

        #region IDataDictionary Members

        /// <summary>
        /// Null until Open succeeds. After a successful SaveAs it names the new path, and Equals
        /// and ToString are both based on it.
        /// </summary>
        public string FileName
        {
            get
            {
                return fName;
            }
        }

        /// <summary>
        /// Does nothing at dictionary level, whatever recordValid is.
        /// </summary>
        public override void CheckState(bool recordValid)
        {
        }
        #endregion

        #region support warnings
        /// <summary>
        /// Each count below asks the matching table of the open file for its record total rather
        /// than counting an in-memory list. Reading any of them before Open throws
        /// NotReadyException through PhysicalFile.
        /// </summary>
        public int CountOfTables
        {
            get { return PhysicalFile.Tables.Records(); }
        }

        public int CountOfFields
        {
            get { return PhysicalFile.Fields.Records(); }
        }

        public int CountOfKeys
        {
            get { return PhysicalFile.Keys.Records(); }
        }

        public int CountOfRelations
        {
            get { return PhysicalFile.Relations.Records(); }
        }

        public int CountOfTriggers
        {
            get { return PhysicalFile.Triggers.Records(); }
        }

        public int CountOfCategories
        {
            get { return PhysicalFile.Categories.Records(); }
        }

        public int CountOfComments
        {
            get { return PhysicalFile.Comments.Records(); }
        }

        public int CountOfAliases
        {
            get { return PhysicalFile.Aliases.Records(); }
        }
        #endregion

        #region conversion routines
        /// <summary>
        /// Passes win32Dict warnings on to DictionaryCausedWarning listeners with the original
        /// sender, so they see the Win32Dictionary as sender and not this dictionary. UpgradeV6
        /// subscribes it only for the length of the Win32 upgrade call.
        /// </summary>
        private void Win32WarningHandler(object sender, DictionaryWarningEventArgs args)
        {
            if (DictionaryCausedWarning != null)
            {
                DictionaryCausedWarning(sender, args);
            }
        }

        /// <summary>
        /// Lets items and dialogs tell that they are being touched by the upgrade path and not by a
        /// user edit. It reads true from the start of UpgradeV6 until its finally block.
        /// </summary>
        internal bool DoingUpgrade
        {
            get { return inConvert; }
        }

        /// <summary>
        /// One-way latch: false can become true, but once true the setter ignores every later
        /// assignment, including false. It records that a warning has already been shown during
        /// this dictionary's lifetime.
        /// </summary>
        internal bool WarningShown
        {
            get
            {
                return _WarningShown;
            }
            set
            {
                if (!_WarningShown)
                    _WarningShown = value;
            }
        }

        /// <summary>
        /// Fills empty WindowControls or ReportControls with the field's defaults and calls Update
        /// only if at least one was empty. A field with both strings set is left untouched and
        /// costs no write. Example: WindowControls set and ReportControls empty gives one
        /// assignment and one Update.
        /// </summary>
        internal void UpdateAndSaveFieldControls(DDField field)
        {
            bool bChanged = false;

            if (string.IsNullOrEmpty(field.WindowControls))
            {
                bChanged = true;
                field.WindowControls = field.DefaultWindowControls;
            }

            if (string.IsNullOrEmpty(field.ReportControls))
            {
                bChanged = true;
                field.ReportControls = field.DefaultReportControls;
            }

            if (bChanged)
            {
                field.Update();
            }
        }

        /// <summary>
        /// Upgrade pipeline. The Win32 side rewrites the file from backupFile and lists the fields
        /// that need their controls rebuilt. The result is opened read-write without the
        /// default-user notice, controls are recalculated, every field re-sets DerivedFromField,
        /// and the dictionary is saved. It returns false if win32Dict fails or the wait dialog was
        /// cancelled, and true otherwise.
        /// </summary>
        public bool UpgradeV6(string thisFile, string backupFile)
        {
            try
            {
                // Set first so DoingUpgrade reads true for everything below, including work done
                // inside Open, RecalculateControls and Save.
                inConvert = true;

                win32Dict.DictionaryCausedWarning += new EventHandler<DictionaryWarningEventArgs>(Win32WarningHandler);

                List<KeyValuePair<Guid, Guid>> fieldList;
                // Each pair holds a field id as Key and its table id as Value, which is how
                // DoRecalcOfControls reads them later.
                if (!win32Dict.Upgrade(backupFile, out fieldList))
                {
                    // The handler is detached on the failure path as well as the success path, so
                    // one upgrade leaves no subscription behind.
                    win32Dict.DictionaryCausedWarning -= Win32WarningHandler;
                    return false;
                }

                win32Dict.DictionaryCausedWarning -= Win32WarningHandler;

                // Checked before Open, so a cancel during the Win32 upgrade leaves the dictionary
                // unopened and returns false with inConvert still reset by the finally block.
                if (PleaseWaitDlg.ProcessCancelled)
                    return false;

                // readOnly false and warnUser false, so the default-user notice is skipped. Login
                // can still be required, and an InvalidLoginException from Open leaves this method
                // without the Close in the inner handler.
                Open(thisFile, false, true);

                // RecalculateControls saves on its own when the list has entries. A null or empty
                // list skips both the recalculation and that save.
                if (fieldList != null && fieldList.Count > 0)
                {
                    RecalculateControls(fieldList, UpdateAndSaveFieldControls);
                }

                try
                {
                    // Cancellation is polled once per container, not per field, so a cancel takes
                    // effect only between containers. The dictionary is closed before false is
                    // returned.
                    foreach (DDBaseFile fc in AllFieldContainers)
                    {
                        if (PleaseWaitDlg.ProcessCancelled)
                        {
                            Close();
                            return false;
                        }

                        foreach (DDField field in fc.AllFields)
                        {
                            // Assigning the property its own value runs the DerivedFromField
                            // setter once for every field, so any work that setter does happens
                            // across the whole dictionary before Save writes it.
                            field.DerivedFromField = field.DerivedFromField;
                        }
                    }

                    Save();
                }
                catch
                {
                    // Any exception from the field pass or the save closes the dictionary and is
                    // then rethrown unchanged. The finally block still clears inConvert.
                    Close();
                    throw;
                }
            }
            finally
            {
                inConvert = false;
            }

            return true;
        }

        /// <summary>
        /// Lets items report a change they made during an upgrade. Unlike warnings relayed from
        /// win32Dict, the event carries this dictionary as sender.
        /// </summary>
        public void UpgradeCausedChange(DataDictionaryItem item, string change, string cause)
        {
            if (DictionaryCausedWarning != null)
            {
                DictionaryCausedWarning(this, new DictionaryWarningEventArgs(item, change, cause));
            }
        }


        /// <summary>
        /// Runs inside the transaction RecalculateControls starts. For each pair the table is found
        /// first across the whole dictionary, then the field inside that table. A pair whose table
        /// or field no longer exists is skipped without notice.
        /// </summary>
        private void DoRecalcOfControls()
        {
            foreach (KeyValuePair<Guid, Guid> pairs in recalcFieldList)
            {
                // The Table kind resolves through FindContainer, so pools and globals can match
                // here as well as tables.
                DDBaseFile bf = DeepFind(pairs.Value, DictionaryItemType.Table) as DDBaseFile;
                if (bf != null)
                {
                    DDField field = bf.DeepFind(pairs.Key, DictionaryItemType.Field) as DDField;
                    if (field != null)
                        recalcFunction(field);
                }
            }
        }

        /// <summary>
        /// Stores the list and callback in fields because TransactionedCode takes a parameterless
        /// delegate. It runs the recalculation as one transaction and saves only when the list had
        /// entries. Example: an empty list still runs an empty transaction but skips Save.
        /// </summary>
        public void RecalculateControls(List<KeyValuePair<Guid, Guid>> fieldList, ControlCalculator calc)
        {
            recalcFieldList = fieldList;
            recalcFunction = calc;
            // Uses dctFile directly, without the PhysicalFile check, so it needs Open to have run
            // first.
            dctFile.TransactionedCode(DoRecalcOfControls);
            if (fieldList.Count > 0)
                Save();
        }


        /// <summary>
        /// The current user's id is passed through, so CurrentUser must resolve. That holds only
        /// after Open has set a user id that exists in Users. The changed list comes back as field
        /// and table id pairs.
        /// </summary>
        public bool Synchronise(out List<KeyValuePair<Guid, Guid>> changedList)
        {
            return win32Dict.Synchronise(CurrentUser.Id, out changedList);
        }

        /// <summary>
        /// Same requirement on CurrentUser as Synchronise, and the same kind of changed list.
        /// </summary>
        public bool Import(out List<KeyValuePair<Guid, Guid>> changedList)
        {
            return win32Dict.Import(CurrentUser.Id, out changedList);
        }

        /// <summary>
        /// Handled entirely by the Win32 side. This dictionary's lists and file are not touched
        /// here.
        /// </summary>
        public bool CreateConversionProgram()
        {
            return win32Dict.CreateConversionProgram();
        }

        /// <summary>
        /// Passes the current user's id, so a logged-in user has to resolve. A failure text comes
        /// back through errorMessage.
        /// </summary>
        public bool ImportFromText(string textFile, ref string errorMessage)
        {
            return win32Dict.ImportFromText(textFile, CurrentUser.Id, ref errorMessage);
        }

        /// <summary>
        /// quiet is forwarded unchanged. Failure text comes back through errorMessage and the
        /// result through the return value.
        /// </summary>
        public bool ExportToText(string destination, bool quiet, ref string errorMessage)
        {
            return win32Dict.ExportToText(destination, quiet, ref errorMessage);
        }

        #endregion

        /// <summary>
        /// Throws InvalidOperationException, not NotReadyException, when no file has been opened
        /// yet. It tests dctFile, which Close does not clear, and not inited.
        /// </summary>
        public int StructureVersion
        {
            get
            {
                if (dctFile == null)
                    throw new InvalidOperationException("File not Open");

                return dctFile.StructureVersion;
            }
        }
        /// <summary>
        /// Reads 0 before any file has been opened. The setter marks the dictionary dirty only when
        /// the value really changes, so writing the same number leaves IsDirty and its event alone.
        /// </summary>
        public int StructuresCheckedVersion
        {
            get
            {
                if (dctFile != null)
                    return dctFile.DictionaryOptions.StructuresCheckedVersion;
                return 0;
            }
            set
            {
                if (dctFile.DictionaryOptions.StructuresCheckedVersion != value)
                {
                    dctFile.DictionaryOptions.StructuresCheckedVersion = value;
                    IsDirty = true;
                }
            }
        }

        #region IDataDictionaryProvider Members
        
        /// <summary>
        /// Searches every item kind through the Unknown path of DeepFind. A miss returns null. A
        /// found item that is not an IDataDictionaryEntity makes the cast throw
        /// InvalidCastException.
        /// </summary>
        public IDataDictionaryEntity GetEntity(Guid entityId)
        {
            return (IDataDictionaryEntity)DeepFind(entityId, DictionaryItemType.Unknown);
        }

        #endregion

        #region find methods
        /// <summary>
        /// Resolves a typed name. Without a colon, it matches the label of a pool, global or table,
        /// ignoring case, and the first match wins. With a colon, the text before it is taken as a
        /// prefix and the rest as a label. The first container with that prefix is searched for a
        /// field and, if it is a table, then for a key. Example: "CUS:Name" looks for Name in the
        /// container whose prefix is CUS.
        /// </summary>
        public DataDictionaryItem Find(string itemName)
        {
            // The split is used only to count parts and read s[0]. The label is cut from the
            // original text, so "A:B:C" gives prefix A and label "B:C".
            string[] s = itemName.Split(':');
            if (s.Length == 1)
            {
                foreach (DDBaseFile bf in AllFieldContainers)
                {
                    if (bf.Label.Equals(itemName, StringComparison.CurrentCultureIgnoreCase))
                        return bf;
                }
            }
            else
            {
                DataDictionaryItem ddi = null;
                foreach (DDBaseFile bf in AllFieldContainers)
                {
                    if (bf.Prefix.Equals(s[0], StringComparison.CurrentCultureIgnoreCase))
                    {
                        string label = itemName.Substring(s[0].Length + 1);
                        ddi = bf.DeepFindAllFields(null, label);
                        if ((ddi == null) && (bf is DDFile))
                        {
                            DDFile f = bf as DDFile;
                            foreach (DDKey k in f.Keys)
                            {
                                if (k.Label.Equals(label, StringComparison.CurrentCultureIgnoreCase))
                                {
                                    ddi = k;
                                    break;
                                }
                            }
                        }
                        // Returns as soon as the first prefix match has been searched, even with
                        // null, so a later container sharing that prefix is never tried.
                        return ddi;
                    }
                }
            }
            return null;
        }

        /// <summary>
        /// Same as the three-argument overload with no hint. Field and key searches then fall back
        /// to scanning all containers.
        /// </summary>
        public override DataDictionaryItem DeepFind(Guid id, DictionaryItemType t)
        {
            return DeepFind(id, t, null);
        }

        /// <summary>
        /// Label lookup by kind. Fields try pools, then globals, then tables, and the first hit
        /// wins. Tables and keys ask each table in turn. Aliases come from FindTable and are kept
        /// only when the result is a DDAlias. Any other kind returns null, and the final as-cast
        /// also gives null for a match that is not a DDLabeledItem.
        /// </summary>
        public override DDLabeledItem DeepFind(string label, DictionaryItemType t)
        {
            DataDictionaryItem ddi = null;
            switch (t)
            {
                case DictionaryItemType.Field:
                    ddi = Pools.DeepFind(label, t);
                    if (ddi == null)
                    {
                        ddi = Globals.DeepFind(label, t);
                        if (ddi == null)
                            ddi = Tables.DeepFind(label, t);
                    }
                    break;
                case DictionaryItemType.Table:
                    foreach (DDFile f in Tables)
                    {
                        ddi = f.DeepFind(label, t);
                        if (ddi != null)
                            break;
                    }
                    break;
                case DictionaryItemType.Alias:
                    ddi = FindTable(label);
                    if ((ddi != null) && !(ddi is DDAlias))
                        ddi = null;
                    break;
                case DictionaryItemType.Key:
                    foreach (DDFile f in Tables)
                    {
                        ddi = f.DeepFind(label, DictionaryItemType.Key);
                        if (ddi != null)
                            break;
                    }
                    break;
            }

            return ddi as DDLabeledItem;
        }

        /// <summary>
        /// Asks each table in list order whether it holds the label as a parent, and returns the
        /// first table that answers with a file, or null if none does.
        /// </summary>
        public DDFile FindParent(string label, DictionaryItemType t)
        {
            foreach (DDFile f in Tables)
            {
                DDFile ff = f.IsParent(label, t);
                if (ff != null)
                    return ff;
            }
            return null;
        }

        /// <summary>
        /// Id lookup for one kind. Fields try pools, globals, the hint and then all tables, so the
        /// hint helps only once pools and globals have missed. Tables resolve through
        /// FindContainer. Keys try a DDFile hint first, then every container that is a DDFile.
        /// Triggers scan each table's triggers and then its data-only trigger. Any other kind
        /// returns null.
        /// </summary>
        private DataDictionaryItem DoDeepFind(Guid id, DictionaryItemType t, DataDictionaryItem hint)
        {
            DataDictionaryItem ddi = null;
            switch (t)
            {
                case DictionaryItemType.Field:
                    ddi = Pools.DeepFind(id, t);
                    if (ddi == null)
                    {
                        ddi = Globals.DeepFind(id, t);
                        if (ddi == null)
                        {
                            if (hint != null)
                                ddi = hint.DeepFind(id, t);

                            if (ddi == null)
                                ddi = Tables.DeepFind(id, t);
                        }
                    }
                    break;
                case DictionaryItemType.Table:
                    ddi = FindContainer(id);
                    break;
                case DictionaryItemType.Key:
                    DDFile f = null;
                    // A hint that is not a DDFile is ignored for keys, and a hint that misses
                    // still leads to the full scan below.
                    if ((hint != null) && (hint is DDFile))
                    {
                        f = hint as DDFile;
                        foreach (DDKey k in f.Keys)
                        {
                            if (k.Id == id)
                            {
                                ddi = k;
                                break;
                            }
                        }
                    }
                    // Full scan in AllFieldContainers order. Only entries that are DDFile are
                    // searched for keys.
                    if (ddi == null)
                    {
                        foreach (DDBaseFile bf in AllFieldContainers)
                        {
                            if (bf is DDFile)
                            {
                                f = bf as DDFile;
                                foreach (DDKey k in f.Keys)
                                {
                                    if (k.Id == id)
                                    {
                                        ddi = k;
                                        break;
                                    }
                                }
                            }
                            // The inner break leaves only the key loop, and this check stops the
                            // container loop as well.
                            if (ddi != null)
                                break;
                        }
                    }
                    break;
                case DictionaryItemType.Trigger:
                    foreach (DDFile file in Tables)
                    {
                        foreach (DDTrigger trigger in file.Triggers)
                        {
                            if (trigger.Id == id)
                            {
                                ddi = trigger;
                                break;
                            }
                        }
                        // A table's regular triggers are checked before its DataOnlyTrigger. This
                        // break stops the table loop once a trigger has been found.
                        if (ddi != null)
                            break;
                        if (file.DataOnlyTrigger.Id == id)
                        {
                            ddi = file.DataOnlyTrigger;
                            break;
                        }
                    }
                    break;
            }
            return ddi;
        }

        /// <summary>
        /// With Unknown, it tries containers by id, then the Relation, Category and User kinds
        /// through DoDeepFind, and last the base class lookup with the kind still Unknown. The
        /// first non-null result wins. Any other kind goes straight to DoDeepFind with the hint.
        /// </summary>
        public DataDictionaryItem DeepFind(Guid id, DictionaryItemType t, DataDictionaryItem hint)
        {
            if (t == DictionaryItemType.Unknown)
            {
                DataDictionaryItem ddi = DoDeepFind(id, DictionaryItemType.Table, hint);
                if (ddi == null)
                {
                    ddi = DoDeepFind(id, DictionaryItemType.Relation, hint);
                    if (ddi == null)
                    {
                        ddi = DoDeepFind(id, DictionaryItemType.Category, hint);
                        if (ddi == null)
                        {
                            ddi = DoDeepFind(id, DictionaryItemType.User, hint);
                            if (ddi == null)
                            {
                                ddi = base.DeepFind(id, t);
                            }
                        }
                    }
                }
                return ddi;
            }
            else
                return DoDeepFind(id, t, hint);
        }

        /// <summary>
        /// Each container is passed as its own parent to DeepFindAllFields. fieldDetails holds the
        /// first hit, or null when every container misses.
        /// </summary>
        private static bool FieldExistsWithin(UniqueDataDictionaryItemList<DDBaseFile> list, string name, out DDField fieldDetails)
        {
            fieldDetails = null;
            foreach (DDBaseFile f in list)
            {
                fieldDetails = f.DeepFindAllFields(f, name);
                if (fieldDetails != null)
                    return true;
            }
            return false;
        }

        /// <summary>
        /// The fixed order pools, globals, tables decides which field is reported when the same
        /// label exists in more than one place.
        /// </summary>
        public bool FieldExists(string name, out DDField fieldDetails)
        {
            fieldDetails = null;

            if (FieldExistsWithin(Pools, name, out fieldDetails))
                return true;

            if (FieldExistsWithin(Globals, name, out fieldDetails))
                return true;

            return FieldExistsWithin(Tables, name, out fieldDetails);
        }

        /// <summary>
        /// True when f is a different item from currentItem and its prefix equals the candidate,
        /// ignoring case under invariant rules. A container with a null prefix never clashes.
        /// Passing null for currentItem compares against every container.
        /// </summary>
        private bool Matches(DDBaseFile f, DDLabeledItem currentItem, string prefix)
        {
            return ((currentItem == null) || (f.Id != currentItem.Id)) && (f.Prefix != null) &&
                f.Prefix.Equals(prefix, StringComparison.InvariantCultureIgnoreCase);
        }
        
        /// <summary>
        /// Any clash returns false at once. Example: giving a table prefix CUS while an alias
        /// already uses cus returns false. Checking a table against its own current prefix returns
        /// true, because Matches skips its own id.
        /// </summary>
        public bool PrefixUnique(DDLabeledItem currentItem, string prefix)
        {
            foreach (DDPool p in Pools)
            {
                if (Matches(p, currentItem, prefix))
                    return false;
            }

            foreach (DDGlobal g in Globals)
            {
                if (Matches(g, currentItem, prefix))
                    return false;
            }

            foreach (DDBaseFile f in AllTablesAndAliases)
            {
                if (Matches(f, currentItem, prefix))
                    return false;
            }

            return true;
        }

        #endregion

        /// <summary>
        /// Visits pools, globals, tables with their aliases, categories, users and versions in that
        /// order. Each access to a list property may trigger its first load from the file.
        /// </summary>
        internal override void Visit(Visitor visitor, object info)
        {
            foreach (DDPool p in Pools)
                p.Visit(visitor, info);
            foreach (DDGlobal g in Globals)
                g.Visit(visitor, info);
            foreach (DDBaseFile f in AllTablesAndAliases)
                f.Visit(visitor, info);
            foreach (DDFileCategory c in Categories)
                c.Visit(visitor, info);
            foreach (DDUser u in Users)
                u.Visit(visitor, info);
            foreach (DDDictionaryVersion v in Versions)
                v.Visit(visitor, info);
        }

        #region lists handling
        /// <summary>
        /// Init callback of Categories. It reads every category record in the order Fetch returns
        /// them and wraps each as a DDFileCategory owned by this dictionary.
        /// </summary>
        private void InitCategories()
        {
            Categories.Record[] crds = null;
            PhysicalFile.Categories.Fetch(ref crds);
            foreach (Categories.Record r in crds)
            {
                fileCategories.Add(new DDFileCategory(this, r));
            }
        }

        /// <summary>
        /// Created empty on first access of Categories, with InitCategories as its callback.
        /// Records are read through that callback, not at Open.
        /// </summary>
        private UniqueDataDictionaryItemList<DDFileCategory> fileCategories;
        public UniqueDataDictionaryItemList<DDFileCategory> Categories
        {
            get
            {
                if (fileCategories == null)
                {
                    fileCategories = new UniqueDataDictionaryItemList<DDFileCategory>(this);
                    fileCategories.InitCallBack = InitCategories;
                }
                return fileCategories;
            }
        }

        /// <summary>
        /// Init callback of Users, reading records in name order. Tracking on the list is pushed
        /// off for the adds and popped back afterwards, so loading is kept out of whatever the list
        /// tracks.
        /// </summary>
        private void InitUsers()
        {
            Users.Record[] urds = null;
            PhysicalFile.Users.FetchByName(ref urds);
            listOfUsers.PushKeepTrack(false);
            foreach (Users.Record r in urds)
            {
                listOfUsers.Add(new DDUser(this, r));
            }
            listOfUsers.PopKeepTrack();
        }

        /// <summary>
        /// Backing list for Users, built on first access together with its InitUsers callback.
        /// </summary>
        private UniqueDataDictionaryItemList<DDUser> listOfUsers;
        protected DDUser _CurrentUser;
        public UniqueDataDictionaryItemList<DDUser> Users
        {
            get
            {
                if (listOfUsers == null)
                {
                    listOfUsers = new UniqueDataDictionaryItemList<DDUser>(this);
                    listOfUsers.InitCallBack = InitUsers;
                }
                return listOfUsers;
            }
        }

        /// <summary>
        /// Adds under the user's name as key. It uses the backing field directly, so Users must
        /// have been read at least once before, or listOfUsers is still null.
        /// </summary>
        public void AddUser(DDUser existingUser)
        {
            listOfUsers.Add(existingUser.Name, existingUser);
        }

        /// <summary>
        /// Looked up in Users by _CurrentUserId on every read, so it reflects the list and not a
        /// cached object. It is null while the id is empty. The setter stores only the id and needs
        /// a non-null user.
        /// </summary>
        public DDUser CurrentUser
        {
            get
            {
                if (_CurrentUserId != Guid.Empty)
                {
                    return Users[_CurrentUserId];
                }
                return null;
            }
            set
            {
                _CurrentUserId = value.Id;
            }
        }

        /// <summary>
        /// Filled by Open from the file's logged-in user record. The CurrentUserId property below
        /// reads and writes it without checks.
        /// </summary>
        private Guid _CurrentUserId = Guid.Empty;
        public Guid CurrentUserId
        {
            get
            {
                return _CurrentUserId;
            }
            set
            {
                _CurrentUserId = value;
            }
        }

        /// <summary>
        /// Init callback of Versions, reading records in version order with list tracking pushed
        /// off during the adds.
        /// </summary>
        private void InitVersions()
        {
            DictionaryVersions.Record[] vrds = null;
            PhysicalFile.DictionaryVersions.FetchByVersion(ref vrds);
            listOfVersions.PushKeepTrack(false);
            foreach (DictionaryVersions.Record r in vrds)
            {
                listOfVersions.Add(new DDDictionaryVersion(this, r));
            }
            listOfVersions.PopKeepTrack();
        }

        /// <summary>
        /// Internal so other types in the assembly can reach the list directly. Versions creates it
        /// on first access with InitVersions as its callback.
        /// </summary>
        internal DataDictionaryItemList<DDDictionaryVersion> listOfVersions;
        public DataDictionaryItemList<DDDictionaryVersion> Versions
        {
            get
            {
                if (listOfVersions == null)
                {
                    listOfVersions = new DataDictionaryItemList<DDDictionaryVersion>(this);
                    listOfVersions.InitCallBack = InitVersions;
                }
                return listOfVersions;
            }
        }

        /// <summary>
        /// Filled by Open from the file's current version. CurrentVersion resolves it through
        /// Versions on each read and returns null while it is empty.
        /// </summary>
        private Guid _CurrentVersionId;
        public DDDictionaryVersion CurrentVersion
        {
            get
            {
                if (_CurrentVersionId != Guid.Empty)
                {
                    return Versions[_CurrentVersionId];
                }
                return null;
            }
            set
            {
                _CurrentVersionId = value.Id;
            }
        }

        public Guid CurrentVersionId
        {
            get
            {
                return _CurrentVersionId;
            }
            set
            {
                _CurrentVersionId = value;
            }
        }

        /// <summary>
        /// Lazy sequence in the fixed order pools, globals, tables, without aliases. Every caller
        /// that stops at the first match therefore prefers a pool over a global over a table.
        /// </summary>
        public IEnumerable<DDBaseFile> AllFieldContainers
        {
            get
            {
                foreach (DDBaseFile f in Pools)
                    yield return f;
                foreach (DDBaseFile f in Globals)
                    yield return f;
                foreach (DDBaseFile f in Tables)
                    yield return f;
            }
        }

        /// <summary>
        /// The same three groups followed by aliases, grouped by their owning table in table order.
        /// LabelUnique relies on it to cover every labelled container.
        /// </summary>
        public IEnumerable<DDBaseFile> AllFieldContainersAndAliases
        {
            get
            {
                foreach (DDBaseFile f in Pools)
                    yield return f;
                foreach (DDBaseFile f in Globals)
                    yield return f;
                foreach (DDBaseFile f in Tables)
                    yield return f;
                foreach (DDBaseFile bf in Tables)
                {
                    DDFile f = bf as DDFile;
                    if (f != null)
                    {
                        foreach (DDFile alias in f.Aliases)
                            yield return alias;
                    }
                }
            }
        }

        /// <summary>
        /// All tables first, then a second pass over the tables that yields each one's aliases.
        /// This differs from TablesAndAliases, which puts each table's aliases right after it.
        /// </summary>
        public IEnumerable<DDFile> AllTablesAndAliases
        {
            get
            {
                DDFile f;
                foreach (DDBaseFile bf in Tables)
                {
                    f = bf as DDFile;
                    yield return f; 
                }
                foreach (DDBaseFile bf in Tables)
                {
                    f = bf as DDFile;
                    if (f != null)
                    {
                        foreach (DDFile alias in f.Aliases)
                            yield return alias;
                    }
                }
            }
        }

        /// <summary>
        /// Builds a new list on every read, with each table followed directly by its aliases.
        /// IsOwner is set false on the list, and entries of Tables that are not DDFile are left
        /// out.
        /// </summary>
        public UniqueDataDictionaryItemList<DDFile> TablesAndAliases
        {
            get
            {
                UniqueDataDictionaryItemList<DDFile> ti = new UniqueDataDictionaryItemList<DDFile>(this);
                ti.IsOwner = false;
                foreach (DDBaseFile bf in Tables)
                {
                    DDFile f = bf as DDFile;
                    if (f != null)
                    {
                        ti.Add(f);
                        foreach (DDFile alias in f.Aliases)
                        {
                            ti.Add(alias);
                        }
                    }
                }
                return ti;
            }
        }

        #endregion

        #region relationship routines
        /// <summary>
        /// Created empty on first access and never loaded from the file here. Relations enter only
        /// through AddRelation and leave through RemoveRelation, and GetRelationLazy searches only
        /// what has been added.
        /// </summary>
        private DataDictionaryItemList<DDRelation> allRelations;
        internal DataDictionaryItemList<DDRelation> RelationsPool
        {
            get
            {
                if (allRelations == null)
                {
                    allRelations = new DataDictionaryItemList<DDRelation>(this);
                }
                return allRelations;
            }
        }

        public void RemoveRelation(DDRelation relationship)
        {
            RelationsPool.Remove(relationship);
        }

        public void AddRelation(DDRelation relationship)
        {
            RelationsPool.Add(relationship);
        }

        /// <summary>
        /// Finds a relation of parentFile where childField appears among the parent mappings, then
        /// repeats the search through each alias. The alias step recurses, so aliases of aliases
        /// are searched too. Within one relation the mapping scan stops at the first mapping
        /// without a field, so mappings after it are not compared.
        /// </summary>
        internal DDRelation GetLookupRelation(DDFile parentFile, DDField childField)
        {
            foreach (DDRelation r in parentFile.Relations)
            {
                foreach (DDRelationMapping m in r.ParentMappings)
                {
                    if (m.Field == null)
                        break;
                    if (m.Field.Id == childField.Id)
                        return r;
                }
            }

            foreach (DDAlias d in parentFile.Aliases)
            {
                DDRelation r = GetLookupRelation(d, childField);
                if (r != null)
                    return r;
            }

            return null;
        }

        /// <summary>
        /// Searches RelationsPool regardless of direction. Asking for (A,B) matches a relation
        /// whose parent is A and child B, or whose parent is B and child A. The first match in pool
        /// order wins.
        /// </summary>
        internal DDRelation GetRelationLazy(Guid fileId1, Guid fileId2)
        {
            foreach (DDRelation r in RelationsPool)
            {
                if ((r.ParentFile.Id == fileId1 && r.ChildFile.Id == fileId2) ||
                    (r.ChildFile.Id == fileId1 && r.ParentFile.Id == fileId2))
                    return r;
            }
            return null;
        }

        /// <summary>
        /// Same direction-free match, but only when both ids name tables or aliases, and only among
        /// the first file's own relations. Each TablesAndAliases access here builds a fresh list,
        /// so one call builds it four times.
        /// </summary>
        public DDRelation GetRelation(Guid fileId1, Guid fileId2)
        {
            if (TablesAndAliases.Contains(fileId1) && TablesAndAliases.Contains(fileId2))
            {
                DDFile f1 = TablesAndAliases[fileId1];
                DDFile f2 = TablesAndAliases[fileId2];
                if ((f1 != null) && (f2 != null))
                {
                    foreach (DDRelation r in f1.Relations)
                    {
                        if ((r.ParentFile.Id == fileId1 && r.ChildFile.Id == fileId2) ||
                            (r.ChildFile.Id == fileId1 && r.ParentFile.Id == fileId2))
                            return r;
                    }
                }
            }
            return null;
        }
        #endregion

        #region IFieldContainer routines
        /// <summary>
        /// The dictionary has no prefix of its own: the prefix text is empty and HasPrefix is
        /// false, while ChildCanHavePrefix lets containers beneath it carry one.
        /// </summary>
        string IFieldContainer.FieldPrefix
        {
            get { return ""; }
        }

        bool IFieldContainer.ChildCanHavePrefix
        {
            get { return true; }
        }

        bool IFieldContainer.HasPrefix
        {
            get { return false; }
        }

        // used in validation to check for unique labels
        bool IFieldContainer.LabelUnique(DDLabeledItem currentItem, string label)
        {
            // Compares the label, ignoring case, with every pool, global, table and alias except
            // currentItem itself. Passing null for currentItem checks against all of them.
            // GetNewTable relies on this to pick a free table name.
            foreach (DDBaseFile f in AllFieldContainersAndAliases)
            {
                if ((currentItem == null || f.Id != currentItem.Id) &&
                    (f.Label.Equals(label, StringComparison.InvariantCultureIgnoreCase)))
                    return false;
            }
            return true;
        }

        /// <summary>
        /// This member and the field members below, through Size, throw NotImplementedException at
        /// dictionary level. Fields are reached through the pools, globals and tables instead.
        /// </summary>
        DataDictionaryItemList<DDField> IFieldContainer.FieldsThatTheFieldCanBeOver(DDField field)
        {
            throw new NotImplementedException();
        }

        UniqueDataDictionaryItemList<DDField> IFieldContainer.Fields
        {
            get { throw new NotImplementedException(); }
        }

        IEnumerable<DDField> IFieldContainer.AllFields
        {
            get { throw new NotImplementedException(); }
        }

        public int AllFieldsCount
        {
            get { throw new NotImplementedException(); }
        }

        public DDField DeepFindAllFields(IFieldContainer parent, string label)
        {
            throw new NotImplementedException();
        }

        public DDField DeepFindAllFields(Guid id)
        {
            throw new NotImplementedException();
        }

        void IFieldContainer.AddField(DDField fld)
        {
            throw new NotImplementedException();
        }

        public ulong Size
        {
            get { throw new NotImplementedException(); }
        }
        #endregion

        #region virtualized routines bound to the file
        /// <summary>
        /// Runs realCode within the open file's transaction handling. Before Open it throws
        /// NotReadyException, because it goes through PhysicalFile.
        /// </summary>
        public void TransactionedCode(ExecutingCode realCode)
        {
            PhysicalFile.TransactionedCode(realCode);
        }
        /// <summary>
        /// Guarded access point to the storage file. Open sets inited and Close clears it, so every
        /// member routed through here throws NotReadyException with this item's Name outside that
        /// window.
        /// </summary>
        internal DataDictionaryFile PhysicalFile
        {
            get
            {
                if (!inited)
                    throw new NotReadyException(Name);
                return dctFile;
            }
        }
        /// <summary>
        /// Tests inited first, so it returns false before Open and after Close instead of throwing.
        /// </summary>
        public bool IsOpen
        {
            get
            {
                return inited && PhysicalFile.IsOpen;
            }
        }
        /// <summary>
        /// Goes through PhysicalFile, so reading it before Open throws NotReadyException rather
        /// than returning false.
        /// </summary>
        public bool Logedin
        {
            get
            {
                return PhysicalFile.Logedin;
            }
        }
        // not open does an exception
        public void CheckReady()
        {
            // Goes through PhysicalFile first, so before Open the NotReadyException comes from
            // that check rather than from ThrowInvalidUse.
            PhysicalFile.ThrowInvalidUse();  // throws exception if not initied
        }
        /// <summary>
        /// The flag lives on the file. The setter raises IsDirtyChanged only when the value
        /// actually changes, and both getter and setter throw NotReadyException before Open.
        /// </summary>
        public bool IsDirty
        {
            get
            {
                return PhysicalFile.Dirty;
            }
            set
            {
                if (PhysicalFile.Dirty != value)
                {
                    PhysicalFile.Dirty = value;
                    DoIsDirtyChanged();
                }
            }
        }

        /// <summary>
        /// Shared by the IsDirty setter and the file's own event relay, so listeners are notified
        /// the same way from both sources.
        /// </summary>
        private void DoIsDirtyChanged()
        {
            if (IsDirtyChanged != null)
                IsDirtyChanged(this, EventArgs.Empty);
        }

        /// <summary>
        /// Hooked to the file's IsDirtyChanged in Open and unhooked in Close. It forwards with this
        /// dictionary as sender, whatever the file passed.
        /// </summary>
        private void IsDirtyHandler(object sender, EventArgs args)
        {
            DoIsDirtyChanged();
        }

        /// <summary>
        /// The CancelEventArgs is built with the saved flag as its Cancel value. It is true after a
        /// successful SaveAs or a confirmed save before going read-only, and false when the user
        /// declines that save.
        /// </summary>
        public event EventHandler<CancelEventArgs> DictionarySaved;
        private void OnDictionarySaved(bool saved)
        {
            if (DictionarySaved != null)
                DictionarySaved(this, new CancelEventArgs(saved));  // have to be able to cancel closing
        }

        /// <summary>
        /// The getter reads false whenever the dictionary is not open. The setter needs an open
        /// file and acts only on a real change. When a writable, dirty dictionary becomes
        /// read-only, the user is asked first: Yes saves and No keeps the file as it was. Either
        /// way IsDirty is cleared before the switch, and ReadOnlyChanged is raised with null
        /// arguments.
        /// </summary>
        public bool ReadOnly
        {
            get
            {
                return IsOpen && PhysicalFile.ReadOnly;
            }
            internal set
            {
                if (value != PhysicalFile.ReadOnly)
                {
                    if (!PhysicalFile.ReadOnly && IsDirty)  // we have to handle it ourselves or the file will be saved
                    {
                        DialogResult result = MessageBox.Show(WorkbenchSingleton.MainForm,
                                            String.Format(ResourceService.GetString("DorbeVo.DataDictionary.ChangeToReadOnly.Message"), FileName),
                                            ResourceService.GetString("DorbeVo.DataDictionary.ChangeToReadOnly.Title"),
                                            MessageBoxButtons.YesNo);
                        // DictionarySaved listeners hear the user's answer before the save itself
                        // runs.
                        OnDictionarySaved(result == DialogResult.Yes);
                        if (result == DialogResult.Yes)
                        {
                            PhysicalFile.Save();
                        }
                        IsDirty = false;  // don't want the file saved when opened again
                    }

                    PhysicalFile.ReadOnly = value;

                    if (ReadOnlyChanged != null)
                        ReadOnlyChanged(this, null);
                }
            }
        }

        public event EventHandler ReadOnlyChanged;
        #endregion

        #region realized file routines
        /// <summary>
        /// Upgrades the named file with a separate DataDictionaryFile and changes no state on any
        /// dictionary object, so it can run before any instance exists.
        /// </summary>
        internal static void Upgrade(string name, string bakFile)
        {
            DataDictionaryFile dctFile = new DataDictionaryFile();
            dctFile.Upgrade(name, bakFile);
        }
        // returns true if file opened, false if it did not
        internal bool Open(string name, bool readOnly, bool warnUser)  // name is never null
        {
            // The progress monitor is created on the first Open and reused on later calls. The
            // finally block below marks it done however Open ends.
            if (monitor == null)
            {
                monitor = new ProgressNotificationTaskInstance("Loading Dictionary...");
            }

            // Open shows message boxes and login dialogs, so a call from another thread is sent to
            // the workbench UI thread. That call's result is returned unchanged.
            if (WorkbenchSingleton.InvokeRequired)
            {
                return WorkbenchSingleton.SafeThreadFunction<string, bool, bool, bool>(Open, name, readOnly, warnUser);
            }

            try
            {
                // A local file object is used, and it becomes the dictionary's dctFile only
                // further down. A cancel, a failed login or an exception therefore leaves the
                // dictionary's current file untouched.
                DataDictionaryFile dctFile = new DataDictionaryFile();
                bool freeDictionary = false;

                // A leftover recover file is handled first. If it is still active, the file is
                // forced read-only. Otherwise the user chooses: Yes opens with freeDictionary set,
                // No opens normally, and Cancel returns false without opening anything.
                if (dctFile.RecoverFileExist(name))
                {
                    if (dctFile.RecoverFileActive(name))
                    {
                        // this means someone is still accessing this dict and we're going to have to open it read only            
                        readOnly = true;
                    }
                    else
                    {
                        DialogResult answer = MessageBox.Show(WorkbenchSingleton.MainForm,
                                        ResourceService.GetString("DorbeVo.DataDictionary.OpenFailed") + name,
                                        ResourceService.GetString("DorbeVo.DataDictionary.Error"),
                                        MessageBoxButtons.YesNoCancel);
                        if (answer == DialogResult.Yes)
                        {
                            freeDictionary = true;
                        }
                        else if (answer == DialogResult.Cancel)
                        {
                            return false;  // just didn't open 
                        }
                    }
                }

                // freeDictionary and readOnly reflect the recovery step above, so a caller's
                // writable request can turn into a read-only open here.
                dctFile.Open(name, freeDictionary, readOnly);

                if (dctFile.IsOpen)
                {
                    if (dctFile.LoginRequired)
                    {
                        // The default-user notice appears only when the caller asked for warnings
                        // and the InformUserOfDefaultUserName setting, which defaults to true, is
                        // on.
                        if (warnUser && PropertyService.Get<bool>("InformUserOfDefaultUserName", true))
                        {
                            using (DefaultUserWarningForm duwf = new DefaultUserWarningForm())
                            {
                                duwf.ShowDialog();
                            }
                        }

                        using (LoginForm loginForm = new LoginForm())
                        {
                            // Allows at most three submitted attempts: only an OK press uses one
                            // up, and any other dialog result stops asking at once. Example: two
                            // wrong passwords and then a right one log in on the third try, while
                            // Cancel after one failure leaves the session logged out.
                            int tryCount = 3;
                            while (tryCount > 0)
                            {
                                loginForm.ShowDialog();
                                if (loginForm.DialogResult == DialogResult.OK)
                                {
                                    tryCount--;
                                    if (dctFile.Login(loginForm.UserName, loginForm.Password))
                                        break;
                                }
                                else
                                {
                                    break;
                                }
                            }
                        }
                    }
                    // Checked for every file that opened, including one that asked for no login.
                    // Without a logged-in session the file is closed and InvalidLoginException
                    // thrown, and the dictionary keeps its previous state.
                    if (!dctFile.Logedin)
                    {
                        dctFile.Close();
                        throw new InvalidLoginException();
                    }
                }

                // The file is adopted and its dirty event hooked before inited is set, and
                // PhysicalFile keeps throwing until inited is set a few lines below.
                this.dctFile = dctFile;
                dctFile.IsDirtyChanged += new EventHandler(IsDirtyHandler);

                // User and version ids come from the file session. CurrentUser and CurrentVersion
                // resolve them through their lists on later reads.
                CurrentUserId = Convert.ToGuid(dctFile.CurrentUser.IdUser);
                CurrentVersionId = dctFile.CurrentVersion;

                // if we get to here the dict must be open
                inited = true;
                // First use of PhysicalFile, which is valid only now that inited is true.
                fName = PhysicalFile.FileName;

                // The dictionary's id and audit stored in its own record are handed to Init, so
                // identity comes from the file rather than from the Guid created in the
                // constructor.
                DictionaryTable.Record r = PhysicalFile.Dictionary.Fetch();
                Init(Convert.ToGuid(r.IdDict), r.Audit);

                // OnDisk is what lets DoUpdate write the dictionary record on later saves.
                OnDisk = true;
            }
            finally
            {
                // Runs whether Open succeeds, returns through Cancel, or throws during opening or
                // login.
                monitor.Done();
            }

            // Every path that reaches here has set inited, so this returns true. The Cancel answer
            // leaves through the earlier return false, and failures leave by exception.
            return inited;
        }

        public event EventHandler DictionaryClosed;
        /// <summary>
        /// Closes the file if it is still open and clears inited so PhysicalFile throws from then
        /// on. It raises DictionaryClosed with null arguments and then detaches the dirty relay
        /// from the file. Calling it before Open throws NotReadyException from its first line.
        /// </summary>
        internal void Close()
        {
            if (PhysicalFile.IsOpen)
                PhysicalFile.Close();
            inited = false;
            if (DictionaryClosed != null)
                DictionaryClosed(this, null);
            dctFile.IsDirtyChanged -= IsDirtyHandler;
            monitor.Done();
        }

        /// <summary>
        /// Flushes dictionary-level changes through Update when dirty, saves the file and lets the
        /// items record that they are saved. It throws NotReadyException before Open and otherwise
        /// returns true, so failures reach the caller only as exceptions.
        /// </summary>
        public bool Save()
        {
            if (inited)
            {
                // take in account changes in the properties
                if (IsDirty)
                {
                    Update();
                }
                PhysicalFile.Save();
                DataSaved();  // forces keyComps back to still on disk
                OnDisk = true;  // not really sure if this is needed?
            }
            else
                throw new NotReadyException(Name);
            return true;
        }

        /// <summary>
        /// Save the dictionary with a differnt name
        /// This is not undoable, under any way
        /// </summary>
        /// <param name="name">with file path please</param>
        /// <returns>true if successfull</returns>
        public bool SaveAs(string name)
        {
            // Same preparation as Save, but the file is written to a new path. There is no undo,
            // and afterwards fName, the Win32 side and DictionarySaved listeners all refer to the
            // new name.
            if (inited)
            {
                // Captured before the attempt so a failed save can reopen the old file with the
                // same read-only state.
                bool wasReadOnly = ReadOnly;
                try
                {
                    if (IsDirty)
                    {
                        Update();
                    }
                    PhysicalFile.SaveAs(name);
                    DataSaved();
                }
                catch (System.IO.IOException)
                {
                    // Only IOException is handled: the user is told, the previous path is reopened
                    // and false is returned. Other exceptions propagate with fName and the Win32
                    // name unchanged.
                    MessageBox.Show(WorkbenchSingleton.MainForm,
                        String.Format(ResourceService.GetString("DorbeVo.DataDictionary.SaveAs.Failed"), name),
                        ResourceService.GetString("DorbeVo.DataDictionary.SaveAs.Title"));
                    // Reopens through dctFile directly, not through Open, so no recovery prompt,
                    // login or progress runs. freeDictionary is false and the old read-only state
                    // is restored.
                    dctFile.Open(fName, false, wasReadOnly);
                    return false;
                }

                // Reached only when SaveAs succeeded. From here on FileName, ToString and Equals
                // all use the new path.
                fName = name;
                win32Dict.Renamed(fName);
                OnDictionarySaved(true);
            }
            else
                throw new NotReadyException(Name);
            return true;
        }
        #endregion

        #region dctFile only field routines
        /// <summary>
        /// Builds the dictionary's table record from its id and audit data. DoUpdate writes it
        /// through PhysicalFile.Dictionary.
        /// </summary>
        private DictionaryTable.Record ToRecord()
        {
            DictionaryTable.Record r = new DictionaryTable.Record();
            r.IdDict = Convert.ToClaString(Id);
            Audit.ToAuditGroup(r.Audit);
            return r;
        }

        protected override void DoDelete()
        {
            // The dictionary record is never deleted through the item machinery, so any delete
            // call throws.
            throw new InvalidOperationException();  // A dictionary cannot be deleted
        }

        protected override void DoInsert()
        {
            // Likewise no insert: the dictionary record already exists when the file is opened.
            throw new InvalidOperationException(); // A dictionary cannot be inserted
        }

        /// <summary>
        /// Writes only once OnDisk is true, which Open and Save set, so an update before then does
        /// nothing. When UpdateCommentsAndOptions reports a change, the dictionary is touched
        /// before the record is built, so the record includes that touch.
        /// </summary>
        protected override void DoUpdate()
        {
            if (OnDisk)
            {
                if (UpdateCommentsAndOptions())
                {
                    Touch(this);
                }
                DictionaryTable.Record r = ToRecord();
                PhysicalFile.Dictionary.Update(r);
            }
        }
        #endregion

        #region virtual methods
        /// <summary>
        /// No indexed table backs the dictionary item itself. Its single record is written through
        /// PhysicalFile.Dictionary in DoUpdate.
        /// </summary>
        protected internal override IndexedDataDictionaryTable Table
        {
            get { return null; }
        }

        /// <summary>
        /// Fetches every table record of one usage and wraps each through maker. It skips any the
        /// list already holds and moves progress on by one per record. It runs on the UI thread
        /// because it pumps messages with DoEvents while loading. Example: five records of usage 1
        /// take WorkDone from 0 to 5.
        /// </summary>
        private void InitFiles(UniqueDataDictionaryItemList<DDBaseFile> items, byte whichUsage, Maker maker)
        {
            if (WorkbenchSingleton.InvokeRequired)
            {
                // SafeThreadCall has no result here, so a caller on another thread just continues
                // once the UI thread has finished.
                WorkbenchSingleton.SafeThreadCall<UniqueDataDictionaryItemList<DDBaseFile>, byte, Maker>(InitFiles,items,whichUsage,maker);
            }
            else
            {
                // Tracking on the list is pushed off for the adds and popped back at the end.
                items.PushKeepTrack(false);
                int i = 0;
                monitor.WorkDone = i;
                Tables.Record[] trds = null;
                PhysicalFile.Tables.Fetch(ref trds, whichUsage);
                foreach (Tables.Record r in trds)
                {
                    i++;
                    monitor.WorkDone = i;
                    Application.DoEvents();
                    DDBaseFile f = maker(r);
                    // Only new items are added, so items already in the list when loading starts
                    // are not duplicated.
                    if (!items.Contains(f))
                    {
                        items.Add(f);
                    }
                }

                items.PopKeepTrack();
                monitor.Done();
                Application.DoEvents();
            }
        }

        /// <summary>
        /// Usage 0 selects ordinary tables. The same number sizes the progress task and filters the
        /// fetch, so the bar ends exactly full.
        /// </summary>
        internal override void InitFilesList(UniqueDataDictionaryItemList<DDBaseFile> list)
        {
            monitor.BeginTask("Loading Tables...", PhysicalFile.Tables.Records(0), false);
            InitFiles(list, 0, delegate(Tables.Record r) { return new DDFile(this, r); });
            monitor.Done();
        }
        internal override void InitGlobalsList(UniqueDataDictionaryItemList<DDBaseFile> list)
        {
            // Usage 1 selects global containers, which are wrapped as DDGlobal.
            monitor.BeginTask("Loading Globals...", PhysicalFile.Tables.Records(1), false);
            InitFiles(list, 1, delegate(Tables.Record r) { return new DDGlobal(this, r); });
            monitor.Done();
        }
        internal override void InitPoolsList(UniqueDataDictionaryItemList<DDBaseFile> list)
        {
            // Usage 2 selects pools, which are wrapped as DDPool.
            monitor.BeginTask("Loading Pools...", PhysicalFile.Tables.Records(2), false);
            InitFiles(list, 2, delegate(Tables.Record r) { return new DDPool(this, r); });
            monitor.Done();
        }

        /// <summary>
        /// Required by the base class. Removing a container needs no extra work at dictionary
        /// level.
        /// </summary>
        internal override void FileRemovedFromList(DDBaseFile f)
        {
            // nothing to do in this level, but keep the method
        }

        public override DictionaryItemType ItemType
        {
            get { return DictionaryItemType.DataDictionary; }
        }

        public override string TypeName
        {
            get { return "Dictionary"; }
        }
        #endregion

        #region IEquatable<DataDictionaryItem> Members
        protected override void AssignFrom(DataDictionaryItem itemCopied)
        {
            // Copying one dictionary onto another is not supported and always throws.
            throw new NotImplementedException();
        }
        #endregion

        #region For interface methods that should be in a separate interface, this will help in avoiding all control classes have to be accepting this type.
        /// <summary>
        /// Does nothing, so callers written for movable items can still be given a dictionary.
        /// </summary>
        public void MoveTo(DataDictionaryItem item, int pos) { }
        #endregion

        #region virtual methods that this level has to handle
        /// <summary>
        /// Empty at this level. Derived classes may override it.
        /// </summary>
        internal virtual void SaveMoveTo(DataDictionaryItem item, int oldIndex, int newIndex) { }

        public override int CompareTo(DataDictionaryItem other)
        {
            // Dictionaries cannot be ordered against other items, so any compare throws.
            throw new InvalidOperationException();
        }
        #endregion

        #region IEquatable<DataDictionaryItem> Members
        /// <summary>
        /// File name without folder or extension, for example C:\Data\Shop.dct gives Shop. It is
        /// null before Open.
        /// </summary>
        public override string ToString()
        {
            return System.IO.Path.GetFileNameWithoutExtension(FileName);
        }

        /// <summary>
        /// Two dictionaries are equal when this one has a name and both names match exactly, case
        /// included. Otherwise the base Equals decides.
        /// </summary>
        public override bool Equals(object obj)
        {
            DDDataDictionary d = obj as DDDataDictionary;
            if (d != null && FileName != null)
                return FileName.Equals(d.FileName);
            return base.Equals(obj);
        }

        public override int GetHashCode()
        {
            // must override this, as we override equals
            return base.GetHashCode();
        }
        #endregion

        #region IDataDictionary Members

        /// <summary>
        /// Explicit interface member that simply returns the public FileName.
        /// </summary>
        string IDataDictionary.FileName
        {
            get
            {
                return FileName;
            }
        }

        /// <summary>
        /// Counts tables only, so aliases, globals and pools alone do not make it true.
        /// </summary>
        public bool HasTables
        {
            get { return this.Tables.Count > 0; }
        }
        
        /// <summary>
        /// Exposes tables first, then the second pass of aliases, in AllTablesAndAliases order.
        /// </summary>
        IEnumerable<ITable> IDataDictionary.Tables
        {
            get
            {
                foreach (DDFile ddfile in AllTablesAndAliases)
                    yield return ddfile;
            }
        }

        /// <summary>
        /// Resolved through FindTable. Found means true and a null result means false.
        /// </summary>
        bool IDataDictionary.Contains(Guid tableId)
        {
            if (FindTable(tableId) == null)
                return false;

            return true;
        }

        /// <summary>
        /// Resolved through FindTable by name, with the same true and false rule.
        /// </summary>
        bool IDataDictionary.Contains(string tableName)
        {
            if (FindTable(tableName) == null)
                return false;

            return true;
        }

        /// <summary>
        /// Splits on commas, trims each name, drops empty entries and names FindTable cannot
        /// resolve, and keeps duplicates. Example: " Cust, ,Orders,Nope" gives Cust and Orders when
        /// Nope is not a table.
        /// </summary>
        IEnumerable<ITable> IDataDictionary.TablesFromString(string tablesStream)
        {
            List<ITable> tables = new List<ITable>();
            string[] tableNames = tablesStream.Split(',');
            foreach(string tableName in tableNames)
            {
                string tableToAdd = tableName.Trim();
                if (!string.IsNullOrEmpty(tableToAdd))
                {
                    ITable table = FindTable(tableToAdd);
                    if (table != null)
                    {
                        tables.Add(table);
                    }
                }
            }
            return tables;
        }

        /// <summary>
        /// Joins names with a bare comma and no spaces. An empty collection gives an empty string,
        /// and TablesFromString can read the result back.
        /// </summary>
        string IDataDictionary.TablesToString(IEnumerable<ITable> tablesCollection)
        {
            bool added = false;
            StringBuilder result = new StringBuilder();
            foreach (ITable table in tablesCollection)
            {
                if (added)
                    result.Append(",");
                result.Append(table.Name);
                added = true;
            }
            return result.ToString();
        }

        /// <summary>
        /// Writes every table and alias from the Tables member in order.
        /// </summary>
        string IDataDictionary.TablesToString()
        {
            return ((IDataDictionary)this).TablesToString(((IDataDictionary)this).Tables);
        }

        /// <summary>
        /// Same joining rule as TablesToString, using each column's Name.
        /// </summary>
        string IDataDictionary.ColumnsToString(IEnumerable<IColumn> columnsCollection)
        {
            bool added = false;
            StringBuilder result = new StringBuilder();
            foreach (IColumn column in columnsCollection)
            {
                if (added)
                    result.Append(",");
                result.Append(column.Name);
                added = true;
            }
            return result.ToString();
        }

        /// <summary>
        /// Empty entries are dropped before trimming and duplicates are removed, unlike the table
        /// version. Each name goes through Column, so it may use the PREFIX:label or Table.label
        /// form. Example: "CUS:Name,CUS:Name" gives one column.
        /// </summary>
        IEnumerable<IColumn> IDataDictionary.ColumnsFromString(string columnsStream)
        {
            List<IColumn> result = new List<IColumn>();
            string[] columnNames = columnsStream.Split(',');

            IColumn column = null;
            foreach (string columnName in columnNames)
            {
                if (!string.IsNullOrEmpty(columnName))
                {
                    column = ((IDataDictionary)this).Column(columnName.Trim());
                    if ((column != null) && (!result.Contains(column)))
                    {
                        result.Add(column);
                    }
                }
            }
            return result;
        }

        /// <summary>
        /// Accepts two forms. With a colon, the text before the first colon is matched, ignoring
        /// case, against the prefixes of tables and aliases, and the rest names a column of the
        /// first match. With a dot, tried only when the colon form found no table, the text before
        /// the first dot names a table through FindTable. A name with neither separator returns
        /// null.
        /// </summary>
        IColumn IDataDictionary.Column(string columnName)
        {
            if (string.IsNullOrEmpty(columnName))
                return null;

            string prefix = null;
            string[] dclarionColumnsArray = null;
            ITable table = null;
            IColumn column = null;

            if ((column == null) && (columnName.Contains(":")))
            {
                // At most two parts, so later colons stay in the column name. An empty prefix or
                // empty remainder skips the lookup.
                dclarionColumnsArray = columnName.Split(new char[] { ':' }, 2);
                prefix = dclarionColumnsArray[0];
                table = null;
                if (!string.IsNullOrEmpty(dclarionColumnsArray[1]) && (!string.IsNullOrEmpty(prefix)))
                {
                    foreach (DDFile file in AllTablesAndAliases)
                    {
                        if (file.Prefix.ToUpperInvariant() == prefix.ToUpperInvariant())
                        {
                            table = file;
                            break;
                        }
                    }
                    if ((table != null) && (!string.IsNullOrEmpty(dclarionColumnsArray[1])))
                        column = table.Column(dclarionColumnsArray[1]);
                }
            }
            // Reached when the colon form was not used or found no table. If it found a table but
            // no column, the dot form is not tried.
            if ((column == null) && (table == null) && (columnName.Contains(".")))
            {
                dclarionColumnsArray = columnName.Split(new char[] { '.' }, 2);
                table = FindTable(dclarionColumnsArray[0].Trim());
                if ((table != null) && (!string.IsNullOrEmpty(dclarionColumnsArray[1])))
                {
                    column = table.Column(dclarionColumnsArray[1]);
                }
            }
            return column;
        }

        /// <summary>
        /// Same joining rule as the table and column versions, using each key's Name.
        /// </summary>
        string IDataDictionary.KeysToString(IEnumerable<IKey> keysCollection)
        {
            bool added = false;
            StringBuilder result = new StringBuilder();
            foreach (IKey key in keysCollection)
            {
                if (added)
                    result.Append(",");
                result.Append(key.Name);
                added = true;
            }
            return result.ToString();
        }

        /// <summary>
        /// Indexer and both Table overloads simply forward to FindTable and return its result
        /// unchanged.
        /// </summary>
        ITable IDataDictionary.this[string tableName]
        {
            get { return FindTable(tableName); }
        }
        ITable IDataDictionary.Table(string tableName)
        {
            return FindTable(tableName);
        }

        ITable IDataDictionary.Table(Guid tableId)
        {
            return FindTable(tableId);
        }

        /// <summary>
        /// True as soon as any global container holds at least one field. Globals without fields do
        /// not count.
        /// </summary>
        public bool HasGlobalData
        {
            get
            {
                foreach (DDBaseFile g in Globals)
                {
                    if (g.Fields.Count > 0)
                        return true;
                }
                return false;
            }
        }

        /// <summary>
        /// Yields every field of every global container, container by container.
        /// </summary>
        IEnumerable<IVariable> IDataDictionary.GlobalData
        {
            get
            {
                foreach (DDBaseFile g in Globals)
                {
                    foreach (DDField field in g.Fields)
                    {
                        yield return field;
                    }
                }
            }
        }

        /// <summary>
        /// Label lookup is left to the Globals list. The cast throws InvalidCastException if that
        /// returns something that is not an IVariable.
        /// </summary>
        IVariable IDataDictionary.GlobalDataField(string fieldName)
        {
            return (IVariable)Globals.DeepFind(fieldName, DictionaryItemType.Field);
        }

        /// <summary>
        /// Label search asks each table in turn. The cast throws if the item found is not a DDKey.
        /// </summary>
        IKey IDataDictionary.FindKey(string keyName)
        {
            DDKey key = (DDKey)DeepFind(keyName, DictionaryItemType.Key);
            return key;
        }

        /// <summary>
        /// No hint is given, so every container that is a DDFile is scanned for the key id.
        /// </summary>
        IKey IDataDictionary.FindKey(Guid keyId)
        {
            DDKey key = (DDKey)DeepFind(keyId, DictionaryItemType.Key);
            return key;
        }

        /// <summary>
        /// Tries pools, then globals, then tables, and the first field with that label wins.
        /// </summary>
        IColumn IDataDictionary.FindColumn(string columnName)
        {
            DDField field = (DDField)DeepFind(columnName, DictionaryItemType.Field);
            return field;
        }

        /// <summary>
        /// Tries pools and globals before tables, with no hint.
        /// </summary>
        IColumn IDataDictionary.FindColumn(Guid columnId)
        {
            DDField field = (DDField)DeepFind(columnId, DictionaryItemType.Field);
            return field;
        }
        
        #endregion

        #region IDataDictionaryProvider Members

        /// <summary>
        /// The dictionary serves as its own provider.
        /// </summary>
        IDataDictionary IDataDictionaryProvider.DataDictionary
        {
            get { return this; }
        }

        #endregion

        #region ISearchable Members

        /// <summary>
        /// Built once on first request and then reused. Each entry holds this dictionary and sends
        /// its searches back here, and callers receive them in this order.
        /// </summary>
        ISearchableObject[] searchableObjectsList = null;
        public ISearchableObject[] GetSearchableObjects()
        {
            if (searchableObjectsList == null)
            {
                searchableObjectsList = new ISearchableObject[]
                    {
                        new SearchableObjectTables(this),
                        new SearchableObjectColumns(this),
                        new SearchableObjectPoolFields(this),
                        new SearchableObjectGlobalFields(this),
                        new SearchableObjectKeys(this),
                        new SearchableObjectKeyComponents(this),
                        new SearchableObjectRelations(this),
                        new SearchableObjectAllComments(this),
                        new SearchableObjectModifications(this),
                        new SearchableObjectComments(this),
                        new SearchableObjectUserOptions(this)
                    };
            }
            return searchableObjectsList;
        }
        
        /// <summary>
        /// A separate set of descriptor instances from the search-only list, also built once and
        /// reused.
        /// </summary>
        private ISearchableAndReplaceObject[] searchableAndReplaceObjectsObjectsList = null;
        public ISearchableAndReplaceObject[] GetSearchableAndReplaceObjects()
        {
            if (searchableAndReplaceObjectsObjectsList == null)
            {
                searchableAndReplaceObjectsObjectsList = new ISearchableAndReplaceObject[]{
                    new SearchableObjectTables(this),
                    new SearchableObjectColumns(this),
                    new SearchableObjectPoolFields(this),
                    new SearchableObjectGlobalFields(this),
                    new SearchableObjectKeys(this),
                    new SearchableObjectKeyComponents(this),
                    new SearchableObjectRelations(this),
                    new SearchableObjectAllComments(this),
                    new SearchableObjectModifications(this),
                    new SearchableObjectComments(this),
                    new SearchableObjectUserOptions(this),
                };
            }
            return searchableAndReplaceObjectsObjectsList;
        }
        #endregion

        #region Search methods helpers
        /// <summary>
        /// Folds the conditions left to right with no precedence. Each condition's own
        /// LogicOperation decides how the next one joins: Or joins with ||, and anything else joins
        /// with &amp;&amp;. The first condition joins a starting true with &amp;&amp;. Example: A
        /// (Or) B (And) C is evaluated as (A || B) &amp;&amp; C. Short-circuiting can leave a
        /// condition unevaluated. A cancel returns the result so far, and an empty list gives true.
        /// </summary>
        private bool EvaluateCondition(
            SearchCondition[] conditions,
            IPropertyConditionEvaluator conditionEvaluator,
            SearchCancelEventArgs e)
        {
            LogicOperation lastLogicOperation = LogicOperation.None;
            bool result = true;
            foreach (SearchCondition searchCondition in conditions)
            {
                if (e.Cancel)
                    break;

                if (lastLogicOperation == LogicOperation.None)
                {
                    result = result && conditionEvaluator.Evaluate(
                        searchCondition.SearchProperty,
                        searchCondition.SearchOperation,
                        searchCondition.SearchValue,
                        e);
                }
                else
                {
                    if (lastLogicOperation == LogicOperation.Or)
                    {
                        result = result || conditionEvaluator.Evaluate(
                            searchCondition.SearchProperty,
                            searchCondition.SearchOperation,
                            searchCondition.SearchValue,
                            e);
                    }
                    else
                    {
                        result = result && conditionEvaluator.Evaluate(
                            searchCondition.SearchProperty,
                            searchCondition.SearchOperation,
                            searchCondition.SearchValue,
                            e);
                    }
                }
                lastLogicOperation = searchCondition.LogicOperation;
            }
            return result;
        }

        /// <summary>
        /// Lazily yields each item whose conditions match. Evaluation happens only as the caller
        /// enumerates, so a cancel between items ends the sequence there.
        /// </summary>
        private IEnumerable<ISearchResult> SearchItems<T>(
            SearchFilter filter,
            SearchCancelEventArgs e,
            IEnumerable<T> items) where T : ISearchResult, IPropertyConditionEvaluator
        {
            bool itemMatchFlag = false;
            IPropertyConditionEvaluator conditionEvaluator = null;
            foreach (T item in items)
            {
                if (e.Cancel) break;

                itemMatchFlag = false;
                conditionEvaluator = item;
                itemMatchFlag = this.EvaluateCondition(filter.Conditions, conditionEvaluator, e);
                if (!itemMatchFlag) continue;
                yield return item;
            }
        }

        /// <summary>
        /// True when at least one item matches. BaseSearchAndReplace uses it to decide whether a
        /// parent is returned for a child search.
        /// </summary>
        private bool HasAnyValidateItem<T>(
            SearchFilter filter,
            SearchCancelEventArgs e,
            IEnumerable<T> items) where T : ISearchResult, IPropertyConditionEvaluator
        {
            return ValidateItems(filter, e, items, true);
        }

        /// <summary>
        /// With anyItems true it stops at the first matching item, and with false at the first
        /// failing one. The result is the last evaluated match, so an empty collection returns
        /// false in both modes and a cancel inside the loop forces false. Example: with items
        /// [fail, pass], anyItems true returns true after two evaluations and false returns false
        /// after one.
        /// </summary>
        private bool ValidateItems<T>(SearchFilter filter,
                                   SearchCancelEventArgs e,
                                   IEnumerable<T> items,
                                   bool anyItems) where T : ISearchResult, IPropertyConditionEvaluator
        {
            bool searchResult = false;
            if (!e.Cancel)
            {
                bool conditionsMatched = false;
                searchResult = true;
                IPropertyConditionEvaluator conditionEvaluator = null;
                foreach (T item in items)
                {
                    if (e.Cancel)
                    {
                        searchResult = false;
                        break;
                    }

                    conditionEvaluator = item;
                    conditionsMatched = this.EvaluateCondition(filter.Conditions, conditionEvaluator, e);
                    if (anyItems)
                    {
                        if (conditionsMatched) break;
                    }
                    else
                    {
                        if (!conditionsMatched) break;
                    }
                }
                searchResult = searchResult ? conditionsMatched : false;
            }
            return searchResult;
        }

        /// <summary>
        /// Leaves the replacement to the object's own IPropertyValueReplacer. The returned flag is
        /// not used by any caller in BaseSearchAndReplace.
        /// </summary>
        private bool ReplaceValue<T>(
            T objectToModify, 
            string propertyName, 
            string findWhat, 
            string newValue, 
            SearchCancelEventArgs e) where T : ISearchResult, IPropertyValueReplacer
        {
            IPropertyValueReplacer propertyReplacer = objectToModify;
            return propertyReplacer.Replace(
                propertyName, 
                findWhat, 
                newValue,
                e);
        }
        #endregion

        #region Search methods

        //Just search without replacing
        public IEnumerable<ISearchResult> Search(SearchFilter filter, SearchCancelEventArgs e)
        {
            // The replacement arguments are null and never read, because isSearchAndReplace is
            // false.
            return BaseSearchAndReplace(filter, null, null, null, false, e);
        }

        //Search and replace value into a String property
        public IEnumerable<ISearchResult> SearchAndReplace(
            SearchFilter filter,
            string propertyName,
            string findWhat,
            string newValue,
            SearchCancelEventArgs e)
        {
            // Replacement happens during enumeration, so nothing changes until the caller iterates
            // the results, and only items reached before a break or cancel are changed.
            return BaseSearchAndReplace(filter, propertyName, findWhat, newValue, true, e);
        }
        
        /// <summary>
        /// One iterator serves both searching and replacing. The filter's object name picks the
        /// family. With SearchOnChildren an item is returned when any entry of the named child
        /// collection matches, and otherwise the item itself must match. A replacement is always
        /// applied to the returned item, never to the child that matched. An unknown object or
        /// child name yields nothing.
        /// </summary>
        private IEnumerable<ISearchResult> BaseSearchAndReplace(
            SearchFilter filter,
            string propertyName,
            string findWhat,
            string newValue,
            bool isSearchAndReplace,
            SearchCancelEventArgs e)
        {
            // Being an iterator, this reset runs at the first MoveNext, not when Search is called,
            // so a Cancel set before enumeration starts is cleared.
            e.Cancel = false;
            //Tables
            if (filter.SearchableObjectName.Equals("Tables", StringComparison.OrdinalIgnoreCase))
            {
                if (filter.SearchOnChildren)
                {
                    //Colums
                    if (filter.ChildName.Equals("Columns", StringComparison.OrdinalIgnoreCase))
                    {
                        // Child searches under Tables walk tables only, not aliases. A table is
                        // returned when at least one of its columns meets the filter.
                        foreach (DDFile file in this.Tables)
                        {
                            if (e.Cancel) break;
                            if (!this.HasAnyValidateItem(filter, e, file.Fields)) continue;
                            if (isSearchAndReplace)
                            {
                                this.ReplaceValue(
                                    file,
                                    propertyName,
                                    findWhat,
                                    newValue,
                                    e);
                            }
                            yield return file;
                        }
                    }
                    //Keys
                    else if (filter.ChildName.Equals("Keys", StringComparison.OrdinalIgnoreCase))
                    {
                        // A table is returned when any of its keys meets the filter.
                        foreach (DDFile file in this.Tables)
                        {
                            if (e.Cancel) break;
                            if (!this.HasAnyValidateItem(filter, e, file.Keys)) continue;
                            if (isSearchAndReplace)
                            {
                                this.ReplaceValue(
                                    file,
                                    propertyName,
                                    findWhat,
                                    newValue,
                                    e);
                            }
                            yield return file;
                        }
                    }
                    //Relations
                    else if (filter.ChildName.Equals("Relations", StringComparison.OrdinalIgnoreCase))
                    {
                        // A table is returned when any relation in its Relations list meets the
                        // filter.
                        foreach (DDFile file in this.Tables)
                        {
                            if (e.Cancel) break;
                            if (!this.HasAnyValidateItem(filter, e, file.Relations)) continue;
                            if (isSearchAndReplace)
                            {
                                this.ReplaceValue(
                                    file,
                                    propertyName,
                                    findWhat,
                                    newValue,
                                    e);
                            }
                            yield return file;
                        }
                    }
                    //User Options
                    else if (filter.ChildName.Equals("UserOptions", StringComparison.OrdinalIgnoreCase))
                    {
                        // A table is returned when any of its user options meets the filter.
                        foreach (DDFile file in this.Tables)
                        {
                            if (e.Cancel) break;
                            if (!this.HasAnyValidateItem(filter, e, file.Options)) continue;
                            if (isSearchAndReplace)
                            {
                                this.ReplaceValue(
                                    file,
                                    propertyName,
                                    findWhat,
                                    newValue,
                                    e);
                            }
                            yield return file;
                        }
                    }
                    //Comments
                    else if (filter.ChildName.Equals("Comments", StringComparison.OrdinalIgnoreCase))
                    {
                        // A table is returned when any of its comments meets the filter.
                        foreach (DDFile file in this.Tables)
                        {
                            if (e.Cancel) break;
                            if (!this.HasAnyValidateItem(filter, e, file.Comments)) continue;
                            if (isSearchAndReplace)
                            {
                                this.ReplaceValue(
                                    file,
                                    propertyName,
                                    findWhat,
                                    newValue,
                                    e);
                            }
                            yield return file;
                        }
                    }
                }
                else
                {
                    // Without children, tables and aliases are tested themselves, tables first and
                    // then aliases.
                    foreach (DDFile file in this.SearchItems(filter, e, this.AllTablesAndAliases))
                    {
                        if (e.Cancel) break;
                        if (isSearchAndReplace)
                        {
                            this.ReplaceValue(
                                file,
                                propertyName,
                                findWhat,
                                newValue,
                                e);
                        }
                        yield return file;
                    }
                }
            }
            //Columns
            else if (filter.SearchableObjectName.Equals("Columns", StringComparison.OrdinalIgnoreCase))
            {
                if (filter.SearchOnChildren)
                {
                    //User Options
                    if (filter.ChildName.Equals("UserOptions", StringComparison.OrdinalIgnoreCase))
                    {
                        // Each column of each table is returned when any of its user options
                        // matches. Global and pool fields are not searched here.
                        foreach (DDFile file in this.Tables)
                        {
                            if (e.Cancel) break;
                            foreach (DDField field in file.Fields)
                            {
                                if (e.Cancel) break;
                                if (!this.HasAnyValidateItem(filter, e, field.Options)) continue;
                                if (isSearchAndReplace)
                                {
                                    this.ReplaceValue(
                                        field,
                                        propertyName,
                                        findWhat,
                                        newValue,
                                        e);
                                }
                                yield return field;
                            }
                        }
                    }

                    //Comments
                    else if (filter.ChildName.Equals("Comments", StringComparison.OrdinalIgnoreCase))
                    {
                        // Each column of each table is returned when any of its comments matches.
                        foreach (DDFile file in this.Tables)
                        {
                            if (e.Cancel) break;
                            foreach (DDField field in file.Fields)
                            {
                                if (e.Cancel) break;
                                if (!this.HasAnyValidateItem(filter, e, field.Comments)) continue;
                                if (isSearchAndReplace)
                                {
                                    this.ReplaceValue(
                                        field,
                                        propertyName,
                                        findWhat,
                                        newValue,
                                        e);
                                }
                                yield return field;
                            }
                        }
                    }
                }
                else
                {
                    // Direct column search. SearchItems yields matching fields as ISearchResult,
                    // and they are cast back to DDField.
                    foreach (DDFile file in this.Tables)
                    {
                        if (e.Cancel) break;
                        IEnumerable<DDField> fields = this.SearchItems(filter, e,file.Fields).Cast<DDField>();
                        foreach (DDField field in fields)
                        {
                            if (e.Cancel) break;
                            if (isSearchAndReplace)
                            {
                                this.ReplaceValue(
                                    field,
                                    propertyName,
                                    findWhat,
                                    newValue,
                                    e);
                            }
                            yield return field;
                        }
                    }
                }
            }
            //Global Fields
            else if (filter.SearchableObjectName.Equals("Global Fields", StringComparison.OrdinalIgnoreCase))
            {
                if (filter.SearchOnChildren)
                {
                    //User Options
                    if (filter.ChildName.Equals("UserOptions", StringComparison.OrdinalIgnoreCase))
                    {
                        // Same scheme as columns, applied to the fields of global containers.
                        foreach (DDBaseFile file in this.Globals)
                        {
                            if (e.Cancel) break;
                            foreach (DDField field in file.Fields)
                            {
                                if (e.Cancel) break;
                                if (!this.HasAnyValidateItem(filter, e, field.Options)) continue;
                                if (isSearchAndReplace)
                                {
                                    this.ReplaceValue(
                                        field,
                                        propertyName,
                                        findWhat,
                                        newValue,
                                        e);
                                }
                                yield return field;
                            }
                        }
                    }
                    //Comments
                    else if (filter.ChildName.Equals("Comments", StringComparison.OrdinalIgnoreCase))
                    {
                        foreach (DDBaseFile file in this.Globals)
                        {
                            if (e.Cancel) break;
                            foreach (DDField field in file.Fields)
                            {
                                if (e.Cancel) break;
                                if (!this.HasAnyValidateItem(filter, e, field.Comments)) continue;
                                if (isSearchAndReplace)
                                {
                                    this.ReplaceValue(
                                        field,
                                        propertyName,
                                        findWhat,
                                        newValue,
                                        e);
                                }
                                yield return field;
                            }
                        }
                    }
                }
                else
                {
                    // Direct field search over every global container in Globals order.
                    foreach (DDBaseFile file in this.Globals)
                    {
                        if (e.Cancel) break;
                        IEnumerable<DDField> fields = this.SearchItems(filter, e, file.Fields).Cast<DDField>();
                        foreach (DDField field in fields)
                        {
                            if (e.Cancel) break;
                            if (isSearchAndReplace)
                            {
                                this.ReplaceValue(
                                    field,
                                    propertyName,
                                    findWhat,
                                    newValue,
                                    e);
                            }
                            yield return field;
                        }
                    }
                }
            }
            //Pool Fields
            else if (filter.SearchableObjectName.Equals("Pool Fields", StringComparison.OrdinalIgnoreCase))
            {
                if (filter.SearchOnChildren)
                {
                    //User Options
                    if (filter.ChildName.Equals("UserOptions", StringComparison.OrdinalIgnoreCase))
                    {
                        // Same scheme again, applied to the fields of pools.
                        foreach (DDBaseFile file in this.Pools)
                        {
                            if (e.Cancel) break;
                            foreach (DDField field in file.Fields)
                            {
                                if (e.Cancel) break;
                                if (!this.HasAnyValidateItem(filter, e, field.Options)) continue;
                                if (isSearchAndReplace)
                                {
                                    this.ReplaceValue(
                                        field,
                                        propertyName,
                                        findWhat,
                                        newValue,
                                        e);
                                }
                                yield return field;
                            }
                        }
                    }
                    //Comments
                    else if (filter.ChildName.Equals("Comments", StringComparison.OrdinalIgnoreCase))
                    {
                        foreach (DDBaseFile file in this.Pools)
                        {
                            if (e.Cancel) break;
                            foreach (DDField field in file.Fields)
                            {
                                if (e.Cancel) break;
                                if (!this.HasAnyValidateItem(filter, e, field.Comments)) continue;
                                if (isSearchAndReplace)
                                {
                                    this.ReplaceValue(
                                        field,
                                        propertyName,
                                        findWhat,
                                        newValue,
                                        e);
                                }
                                yield return field;
                            }
                        }
                    }
                }
                else
                {
                    // Direct field search over every pool in Pools order.
                    foreach (DDBaseFile file in this.Pools)
                    {
                        if (e.Cancel) break;
                        IEnumerable<DDField> fields = this.SearchItems(filter, e, file.Fields).Cast<DDField>();
                        foreach (DDField field in fields)
                        {
                            if (e.Cancel) break;
                            if (isSearchAndReplace)
                            {
                                this.ReplaceValue(
                                    field,
                                    propertyName,
                                    findWhat,
                                    newValue,
                                    e);
                            }
                            yield return field;
                        }
                    }
                }
            }
            //Keys
            else if (filter.SearchableObjectName.Equals("Keys", StringComparison.OrdinalIgnoreCase))
            {
                if (filter.SearchOnChildren)
                {
                    //User Options
                    if (filter.ChildName.Equals("UserOptions", StringComparison.OrdinalIgnoreCase))
                    {
                        // Each key of each table is returned when any of its user options matches.
                        foreach (DDFile file in this.Tables)
                        {
                            if (e.Cancel) break;
                            foreach (DDKey key in file.Keys)
                            {
                                if (e.Cancel) break;
                                if (!this.HasAnyValidateItem(filter, e, key.Options)) continue;
                                if (isSearchAndReplace)
                                {
                                    this.ReplaceValue(
                                        key,
                                        propertyName,
                                        findWhat,
                                        newValue,
                                        e);
                                }
                                yield return key;
                            }
                        }
                    }
                    //Comments
                    else if (filter.ChildName.Equals("Comments", StringComparison.OrdinalIgnoreCase))
                    {
                        // Each key of each table is returned when any of its comments matches.
                        foreach (DDFile file in this.Tables)
                        {
                            if (e.Cancel) break;
                            foreach (DDKey key in file.Keys)
                            {
                                if (e.Cancel) break;
                                if (!this.HasAnyValidateItem(filter, e, key.Comments)) continue;
                                if (isSearchAndReplace)
                                {
                                    this.ReplaceValue(
                                        key,
                                        propertyName,
                                        findWhat,
                                        newValue,
                                        e);
                                }
                                yield return key;
                            }
                        }
                    }
                    //Key Components
                    else if (filter.ChildName.Equals("Key Components", StringComparison.OrdinalIgnoreCase))
                    {
                        // The child name here contains a space, as in the Keys descriptor's child
                        // names. A key is returned when any of its components matches.
                        foreach (DDFile file in this.Tables)
                        {
                            if (e.Cancel) break;
                            foreach (DDKey key in file.Keys)
                            {
                                if (e.Cancel) break;
                                if (!this.HasAnyValidateItem(filter, e, key.KeyComponents)) continue;
                                if (isSearchAndReplace)
                                {
                                    this.ReplaceValue(
                                        key,
                                        propertyName,
                                        findWhat,
                                        newValue,
                                        e);
                                }
                                yield return key;
                            }
                        }
                    }
                }
                else
                {
                    // Direct key search, table by table, with matches cast back to DDKey.
                    foreach (DDFile file in this.Tables)
                    {
                        if (e.Cancel) break;
                        IEnumerable<DDKey> keys = this.SearchItems(filter, e, file.Keys).Cast<DDKey>();
                        foreach (DDKey key in keys)
                        {
                            if (e.Cancel) break;
                            if (isSearchAndReplace)
                            {
                                this.ReplaceValue(
                                    key,
                                    propertyName,
                                    findWhat,
                                    newValue,
                                    e);
                            }
                            yield return key;
                        }
                    }
                }
            }
            //Relations
            else if (filter.SearchableObjectName.Equals("Relations", StringComparison.OrdinalIgnoreCase))
            {
                if (filter.SearchOnChildren)
                {
                    //User Options
                    if (filter.ChildName.Equals("UserOptions", StringComparison.OrdinalIgnoreCase))
                    {
                        // Walks the relations listed under every table and alias, keeping only
                        // those for which IsOneToMany holds for the file being walked, then checks
                        // their user options.
                        foreach (DDFile childFile in this.TablesAndAliases)
                        {
                            if (e.Cancel) break;
                            foreach (DDRelation relation in childFile.Relations)
                            {
                                if (e.Cancel) break;
                                if (!relation.IsOneToMany(childFile)) continue;
                                if (!this.HasAnyValidateItem(filter, e, relation.Options)) continue;
                                if (isSearchAndReplace)
                                {
                                    this.ReplaceValue(
                                        relation,
                                        propertyName,
                                        findWhat,
                                        newValue,
                                        e);
                                }
                                yield return relation;
                            }
                        }
                    }
                    //Comments
                    else if (filter.ChildName.Equals("Comments", StringComparison.OrdinalIgnoreCase))
                    {
                        // Same IsOneToMany rule, checking relation comments instead of options.
                        foreach (DDFile childFile in this.TablesAndAliases)
                        {
                            if (e.Cancel) break;
                            foreach (DDRelation relation in childFile.Relations)
                            {
                                if (e.Cancel) break;
                                if (!relation.IsOneToMany(childFile)) continue;
                                if (!this.HasAnyValidateItem(filter, e, relation.Comments)) continue;
                                if (isSearchAndReplace)
                                {
                                    this.ReplaceValue(
                                        relation,
                                        propertyName,
                                        findWhat,
                                        newValue,
                                        e);
                                }
                                yield return relation;
                            }
                        }
                    }
                }
                else
                {
                    foreach (DDFile file in this.TablesAndAliases)
                    {
                        if (e.Cancel) break;
                        // Here the filter runs before the IsOneToMany check, the reverse of the
                        // child branches. The same relations come out either way.
                        IEnumerable<DDRelation> relations = this.SearchItems(filter, e, file.Relations).Cast<DDRelation>();
                        foreach (DDRelation relation in relations)
                        {
                            if (e.Cancel) break;
                            if (!relation.IsOneToMany(file)) continue;
                            if (isSearchAndReplace)
                            {
                                this.ReplaceValue(
                                    relation,
                                    propertyName,
                                    findWhat,
                                    newValue,
                                    e);
                            }
                            yield return relation;
                        }
                    }
                }
            }
            //All Comments
            else if (filter.SearchableObjectName.Equals("All Comments", StringComparison.OrdinalIgnoreCase))
            {
                //All Tables search
                foreach (DDFile file in this.AllTablesAndAliases)
                {
                    if (e.Cancel) break;
                    // All Comments walks tables and aliases, then globals, then pools. It returns
                    // each container, field, key or relation whose comments match, so one table
                    // can appear once for itself and again through its children.
                    if (this.HasAnyValidateItem(filter, e, file.Comments))
                    {
                        if (isSearchAndReplace)
                        {
                            this.ReplaceValue(
                                file,
                                propertyName,
                                findWhat,
                                newValue,
                                e);
                        }
                        yield return file;
                    }
                    // Aliases contribute only their own comments and relations, never fields or
                    // keys.
                    if (!(file is DDAlias))
                    {
                        foreach (DDField field in file.Fields)
                        {
                            if (e.Cancel) break;
                            if (!this.HasAnyValidateItem(filter, e, field.Comments)) continue;
                            if (isSearchAndReplace)
                            {
                                this.ReplaceValue(
                                    field,
                                    propertyName,
                                    findWhat,
                                    newValue,
                                    e);
                            }
                            yield return field;
                        }
                        foreach (DDKey key in file.Keys)
                        {
                            if (e.Cancel) break;
                            if (!this.HasAnyValidateItem(filter, e, key.Comments)) continue;
                            if (isSearchAndReplace)
                            {
                                this.ReplaceValue(
                                    key,
                                    propertyName,
                                    findWhat,
                                    newValue,
                                    e);
                            }
                            yield return key;
                        }
                    }
                    foreach (DDRelation relation in file.Relations)
                    {
                        if (e.Cancel) break;
                        if (!relation.IsOneToMany(file)) continue;
                        if (!this.HasAnyValidateItem(filter, e, relation.Comments)) continue;
                        if (isSearchAndReplace)
                        {
                            this.ReplaceValue(
                                relation,
                                propertyName,
                                findWhat,
                                newValue,
                                e);
                        }
                        yield return relation;
                    }
                }
                // A cancel inside the table loop only breaks that loop. This stops the whole
                // iterator before the globals pass.
                if (e.Cancel) yield break;
                //Globals Search
                foreach (DDBaseFile file in this.Globals)
                {
                    if (e.Cancel) break;
                    if (this.HasAnyValidateItem(filter, e, file.Comments))
                    {
                        if (isSearchAndReplace)
                        {
                            this.ReplaceValue(
                                file,
                                propertyName,
                                findWhat,
                                newValue,
                                e);
                        }
                        yield return file;
                    }
                    foreach (DDField field in file.Fields)
                    {
                        if (e.Cancel) break;
                        if (!this.HasAnyValidateItem(filter, e, field.Comments)) continue;
                        if (isSearchAndReplace)
                        {
                            this.ReplaceValue(
                                field,
                                propertyName,
                                findWhat,
                                newValue,
                                e);
                        }
                        yield return field;
                    }
                }
                // Same stop before the pools pass.
                if (e.Cancel) yield break;
                //Pools Search
                foreach (DDBaseFile file in this.Pools)
                {
                    if (e.Cancel) break;
                    if (this.HasAnyValidateItem(filter, e, file.Comments))
                    {
                        if (isSearchAndReplace)
                        {
                            this.ReplaceValue(
                                file,
                                propertyName,
                                findWhat,
                                newValue,
                                e);
                        }
                        yield return file;
                    }
                    foreach (DDField field in file.Fields)
                    {
                        if (e.Cancel) break;
                        if (!this.HasAnyValidateItem(filter, e, field.Comments)) continue;
                        if (isSearchAndReplace)
                        {
                            this.ReplaceValue(
                                field,
                                propertyName,
                                findWhat,
                                newValue,
                                e);
                        }
                        yield return field;
                    }
                }
            }
            //Modifications
            else if (filter.SearchableObjectName.Equals("Modifications", StringComparison.OrdinalIgnoreCase))
            {
                //All Tables search
                foreach (DDFile file in this.SearchItems(filter, e, this.AllTablesAndAliases))
                {
                    // Modifications returns only items that match themselves. A table's fields,
                    // keys and relations are searched only when the table itself matched, and the
                    // same holds for globals and pools below.
                    if (e.Cancel) break;
                    if (isSearchAndReplace)
                    {
                        this.ReplaceValue(
                            file,
                            propertyName,
                            findWhat,
                            newValue,
                            e);
                    }
                    yield return file;
                    // For an alias, continue skips fields, keys and relations alike. This differs
                    // from the All Comments branch, which still walks alias relations.
                    if (file == null || file is DDAlias) continue;
                    foreach (DDField field in this.SearchItems(filter, e, file.Fields))
                    {
                        if (e.Cancel) break;
                        if (isSearchAndReplace)
                        {
                            this.ReplaceValue(
                                field,
                                propertyName,
                                findWhat,
                                newValue,
                                e);
                        }
                        yield return field;
                    }
                    foreach (DDKey key in this.SearchItems(filter, e, file.Keys))
                    {
                        if (e.Cancel) break;
                        if (isSearchAndReplace)
                        {
                            this.ReplaceValue(
                                key,
                                propertyName,
                                findWhat,
                                newValue,
                                e);
                        }
                        yield return key;
                    }
                    foreach (DDRelation relation in this.SearchItems(filter, e, file.Relations))
                    {
                        if (e.Cancel) break;
                        // The IsOneToMany filter is applied after matching, as in the direct
                        // relation search.
                        if (!relation.IsOneToMany(file)) continue;
                        if (isSearchAndReplace)
                        {
                            this.ReplaceValue(
                                relation,
                                propertyName,
                                findWhat,
                                newValue,
                                e);
                        }
                        yield return relation;
                    }
                }
                // Stops the iterator before globals if a cancel broke the table loop.
                if (e.Cancel) yield break;
                //Globals Search
                foreach (DDBaseFile file in this.SearchItems(filter, e, this.Globals))
                {
                    if (e.Cancel) break;
                    if (isSearchAndReplace)
                    {
                        this.ReplaceValue(
                            file,
                            propertyName,
                            findWhat,
                            newValue,
                            e);
                    }
                    yield return file;
                    foreach (DDField field in this.SearchItems(filter, e, file.Fields))
                    {
                        if (e.Cancel) break;
                        if (isSearchAndReplace)
                        {
                            this.ReplaceValue(
                                field,
                                propertyName,
                                findWhat,
                                newValue,
                                e);
                        }
                        yield return field;
                    }
                }
                // Stops the iterator before pools if a cancel broke the globals loop.
                if (e.Cancel) yield break;
                //Pools Search
                foreach (DDBaseFile file in this.SearchItems(filter, e, this.Pools))
                {
                    if (e.Cancel) break;
                    if (isSearchAndReplace)
                    {
                        this.ReplaceValue(
                            file,
                            propertyName,
                            findWhat,
                            newValue,
                            e);
                    }
                    yield return file;
                    foreach (DDField field in this.SearchItems(filter, e, file.Fields))
                    {
                        if (e.Cancel) break;
                        if (isSearchAndReplace)
                        {
                            this.ReplaceValue(
                                field,
                                propertyName,
                                findWhat,
                                newValue,
                                e);
                        }
                        yield return field;
                    }
                }
            }
        }

        /// <summary>
        /// Disposes the users list, the relations pool and the monitor if they were created, then
        /// defers to the base. Fields still null are skipped.
        /// </summary>
        protected override void DoDispose()
        {
            if (listOfUsers != null)
                listOfUsers.Dispose();
            if (allRelations != null)
                allRelations.Dispose();
            if (monitor != null)
                monitor.Dispose();
            base.DoDispose();
        }

        #endregion

        #region Search classes
        /// <summary>
        /// Support class to auxiliar in the Search method definition at the time to
        /// return the complete dictionary search description.
        /// For modularity and any future need.
        /// </summary>
        public abstract class BaseSearcheableObject : ISearchableAndReplaceObject
        {
            /// <summary>
            /// Every descriptor keeps the dictionary it was made for. Search and Replace ignore the
            /// descriptor's own name and pass the filter straight to the dictionary, which chooses
            /// its branch from the filter's object name.
            /// </summary>
            private DDDataDictionary dct;
            private string _Name = null;
            private bool _IsAChildrenOnly;
            private bool _AllowChildrenSearch;
            private bool _AllowSearchOnly;

            /// <summary>
            /// Each row of these arrays is a pair: the first entry names a property and the second
            /// is its caption. Subclasses build a new array on every call.
            /// </summary>
            protected abstract string[,] GetProperties();
            protected abstract string[] GetChildrenNames();
            protected abstract string[,] GetPropertiesToReplace();

            /// <summary>
            /// The name and three flags are stored unchanged and only exposed through the read-only
            /// properties below.
            /// </summary>
            protected BaseSearcheableObject(DDDataDictionary dct, string name, bool isAChildrenOnly, bool allowChildrenSearch, bool allowSearchOnly)
            {
                this.dct = dct;
                _Name = name;
                _IsAChildrenOnly = isAChildrenOnly;
                _AllowChildrenSearch = allowChildrenSearch;
                _AllowSearchOnly = allowSearchOnly;
            }

            #region ISearchableObject Members

            public string Name
            {
                get { return _Name; }
            }

            public bool IsAChildrenOnly
            {
                get { return _IsAChildrenOnly; }
            }

            public bool AllowChildrenSearch
            {
                get { return _AllowChildrenSearch; }
            }

            /// <summary>
            /// Computed on each read, so callers get a new array every time and may change it
            /// freely.
            /// </summary>
            public string[,] Properties
            {
                get { return GetProperties(); }
            }

            public string[] ChildrenNames
            {
                get { return GetChildrenNames(); }
            }

            /// <summary>
            /// Search-only call into the dictionary. The descriptor adds nothing to the filter.
            /// </summary>
            public IEnumerable<ISearchResult> Search(SearchFilter filter, SearchCancelEventArgs e)
            {
                return dct.Search(filter, e);
            }
            #endregion

            #region ISearchableAndReplaceObject Members

            public bool AllowSearchOnly
            {
                get { return _AllowSearchOnly; }
            }

            public string[,] PropertiesToReplace
            {
                get { return GetPropertiesToReplace(); }
            }

            /// <summary>
            /// Replacement runs while the returned sequence is enumerated, as in the dictionary's
            /// SearchAndReplace.
            /// </summary>
            public IEnumerable<ISearchResult> Replace(
                SearchFilter filter,
                string propertyName, 
                string findWhat, 
                string newValue,
                SearchCancelEventArgs e)
            {
                return dct.SearchAndReplace(filter, propertyName, findWhat, newValue, e);
            }

            #endregion
        }

        /// <summary>
        /// Support class to provide search descriptions for Tables.
        /// </summary>
        public class SearchableObjectTables : BaseSearcheableObject
        {
            /// <summary>
            /// Top-level and child-searchable. Its child names match the five child branches
            /// BaseSearchAndReplace handles under Tables.
            /// </summary>
            public SearchableObjectTables(DDDataDictionary dct)
                : base(dct, "Tables", false, true, false)
            {
            }

            protected override string[,] GetProperties()
            {
                // Thirteen searchable properties against eleven replaceable ones. The two dates
                // are search-only, and the driver is searched as FileDriverName but replaced
                // through FileDriver.
                return new string[13, 2]
                {
                    { "Label", "Name" },
                    { "Description", "Description"},
                    { "Prefix", "Prefix" },
                    { "FileDriverName", "Driver" },
                    { "DriverOptions", "Driver Options" },
                    { "OwnerName", "Owner" },
                    { "FullPathName", "Full Path" },
                    { "Create", "Create" },
                    { "Encrypt", "Encrypt" },
                    { "OEM", "OEM" },
                    { "Bindable", "Bindable" },
                    { "CreatedDate", "Created Date" },
                    { "ModifiedDate", "Modified Date" }
                };
            }

            protected override string[] GetChildrenNames()
            {
                return new string[] { "Columns", "Keys", "Relations", "Comments", "UserOptions" };
            }

            protected override string[,] GetPropertiesToReplace()
            {
                return new string[11, 2]
                {
                    { "Label", "Name" },
                    { "Description", "Description"},
                    { "Prefix", "Prefix" },
                    { "FileDriver", "Driver" },
                    { "DriverOptions", "Driver Options" },
                    { "OwnerName", "Owner" },
                    { "FullPathName", "Full Path" },
                    { "Create", "Create" },
                    { "Encrypt", "Encrypt" },
                    { "OEM", "OEM" },
                    { "Bindable", "Bindable" }
                };
            }
        }

        /// <summary>
        /// Support class to provide search descriptions for All Comments.
        /// </summary>
        public class SearchableObjectAllComments : BaseSearcheableObject
        {
            /// <summary>
            /// No child search and no children. Only the comment text can be replaced.
            /// </summary>
            public SearchableObjectAllComments(DDDataDictionary dct)
                : base(dct, "All Comments", false, false, false)
            {
            }

            protected override string[,] GetProperties()
            {
                return new string[3, 2]
                {
                    { "Details", "Comment" },
                    { "CreatedDate", "Created Date" },
                    { "ModifiedDate", "Modified Date" }
                };
            }

            protected override string[] GetChildrenNames()
            {
                return new string[0];
            }

            protected override string[,] GetPropertiesToReplace()
            {
                return new string[1, 2]
                {
                    { "Details", "Comment" }
                };
            }
        }

        /// <summary>
        /// Support class to provide search descriptions for Modifications.
        /// </summary>
        public class SearchableObjectModifications : BaseSearcheableObject
        {
            /// <summary>
            /// Marked search-only, and its replace list is empty, matching the date-only
            /// properties.
            /// </summary>
            public SearchableObjectModifications(DDDataDictionary dct)
                : base(dct, "Modifications", false, false, true)
            {
            }

            protected override string[,] GetProperties()
            {
                return new string[2, 2]
                {
                    { "CreatedDate", "Created Date" },
                    { "ModifiedDate", "Modified Date" }
                };
            }

            protected override string[] GetChildrenNames()
            {
                return new string[0];
            }

            protected override string[,] GetPropertiesToReplace()
            {
                // An array of 0 by 0, so nothing is offered for replacement.
                return new string[0, 0];
            }
        }

        /// <summary>
        /// Support class to provide search descriptions for Columns.
        /// </summary>
        public class SearchableObjectColumns : BaseSearcheableObject
        {
            /// <summary>
            /// Child-searchable through Comments and UserOptions, the two child names the Columns
            /// branch handles.
            /// </summary>
            public SearchableObjectColumns(DDDataDictionary dct)
                : base(dct, "Columns", false, true, true)
            {
            }

            protected override string[,] GetProperties()
            {
                // ParentPrefix and the dates can be searched but not replaced.
                // DerivedFromFieldName is searched while DerivedFromField is replaced.
                return new string[14, 2]
                {
                    { "Label", "Name" },
                    { "Description", "Description" },
                    { "DerivedFromFieldName", "Derived From Name" },
                    { "DataType", "Data Type" },
                    { "ParentPrefix", "Parent Prefix" },
                    { "ScreenPicture", "Screen Picture" },
                    { "PromptText", "Prompt" },
                    { "ColumnHeading", "Columns Header" },
                    { "Justification", "Justification" },
                    { "FlagImmediate", "HasImmediate" },
                    { "FlagPassword", "HasPassword" },
                    { "FlagReadOnly", "HasReadOnly" },
                    { "CreatedDate", "Created Date" },
                    { "ModifiedDate", "Modified Date" }
                };
            }

            protected override string[] GetChildrenNames()
            {
                return new string[] { "Comments", "UserOptions" };
            }

            protected override string[,] GetPropertiesToReplace()
            {
                return new string[11, 2]
                {
                    { "Label", "Name" },
                    { "Description", "Description" },
                    { "DerivedFromField", "Derived From Field" },
                    { "DataType", "Data Type" },
                    { "ScreenPicture", "Screen Picture" },
                    { "PromptText", "Prompt" },
                    { "ColumnHeading", "Columns Header" },
                    { "Justification", "Justification" },
                    { "FlagImmediate", "HasImmediate" },
                    { "FlagPassword", "HasPassword" },
                    { "FlagReadOnly", "HasReadOnly" }
                };
            }
        }

        /// <summary>
        /// Support class to provide search descriptions for Keys.
        /// </summary>
        public class SearchableObjectKeys : BaseSearcheableObject
        {
            /// <summary>
            /// Its three child names match the three child branches under Keys in
            /// BaseSearchAndReplace.
            /// </summary>
            public SearchableObjectKeys(DDDataDictionary dct)
                : base(dct, "Keys", false, true, false)
            {
            }

            protected override string[,] GetProperties()
            {
                // Fourteen searchable properties against twelve replaceable ones. Only the two
                // dates differ.
                return new string[14, 2] 
                {
                    { "Label", "Name" },
                    { "Description", "Description" },
                    { "ExternalName", "External Name" },
                    { "IsRowKey", "Is Row Key" },
                    { "IsRuntimeIndex", "Is Runtime Index" },
                    { "IsStaticIndex", "Is Static Index" },
                    { "IsOrder", "Is Order" },
                    { "AttributeUnique", "Require Unique Value" },
                    { "AttributePrimary", "Is Primary Key" },
                    { "AttributeAutoNum", "Is Auto Number" },
                    { "AttributeExclude", "Exclude Empty Key" },
                    { "AttributeCase", "Is Case Sensitive" },
                    { "CreatedDate", "Created Date" },
                    { "ModifiedDate", "Modified Date" }
                };
            }

            protected override string[] GetChildrenNames()
            {
                return new string[] { "Key Components", "Comments", "UserOptions" };
            }

            protected override string[,] GetPropertiesToReplace()
            {
                return new string[12, 2] 
                {
                    { "Label", "Name" },
                    { "Description", "Description" },
                    { "ExternalName", "External Name" },
                    { "IsRowKey", "Is Row Key" },
                    { "IsRuntimeIndex", "Is Runtime Index" },
                    { "IsStaticIndex", "Is Static Index" },
                    { "IsOrder", "Is Order" },
                    { "AttributeUnique", "Require Unique Value" },
                    { "AttributePrimary", "Is Primary Key" },
                    { "AttributeAutoNum", "Is Auto Number" },
                    { "AttributeExclude", "Exclude Empty Key" },
                    { "AttributeCase", "Is Case Sensitive" }
                };
            }
        }
        
        /// <summary>
        /// Support class to provide search descriptions for Key Components.
        /// </summary>
        public class SearchableObjectKeyComponents : BaseSearcheableObject
        {
            /// <summary>
            /// Marked as reachable only as a child. BaseSearchAndReplace uses this name only as a
            /// child of Keys.
            /// </summary>
            public SearchableObjectKeyComponents(DDDataDictionary dct)
                : base(dct, "Key Components", true, false, false)
            {
            }

            protected override string[,] GetProperties()
            {
                return new string[6, 2] {
                { "Ascending", "Is Ascending" },
                { "Label", "Column Name" },
                { "ColumnDataType", "Column Type" },
                { "ColumnDescription", "Column Description" },
                { "CreatedDate", "Created Date" },
                { "ModifiedDate", "Modified Date" } 
            };
            }

            protected override string[] GetChildrenNames()
            {
                return new string[] { "Comments", "UserOptions" };
            }

            protected override string[,] GetPropertiesToReplace()
            {
                return new string[1, 2]
                {
                    { "Ascending", "Is Ascending" }
                };
            }
        }

        /// <summary>
        /// Support class to provide search descriptions for Relations.
        /// </summary>
        public class SearchableObjectRelations : BaseSearcheableObject
        {
            /// <summary>
            /// Child-searchable through Comments and UserOptions, matching the Relations branch.
            /// </summary>
            public SearchableObjectRelations(DDDataDictionary dct)
                : base(dct, "Relations", false, true, false)
            {
            }

            protected override string[,] GetProperties()
            {
                // Property names are used exactly as written, including Created and Modified
                // rather than the CreatedDate and ModifiedDate used elsewhere.
                return new string[20, 2]{
                { "PrimaryKeyTableLabel", "Parent Key Table Label" },
                { "ForeingKeyTableLabel", "Child Key Table Label" },
                { "PrimaryKeyLabel", "Parent Key Label" },
                { "ForeingKeyLabel", "Child Key Label" },
                { "OnUpdateRestrict", "OnUpdateRestrict" },
                { "OnUpdateCascade", "OnUpdateCascade" },
                { "OnUpdateClear", "OnUpdateClear" },
                { "OnUpdateRestrictServer", "OnUpdateRestrictServer" },
                { "OnUpdateCascadeServer", "OnUpdateCascadeServer" },
                { "OnUpdateClearServer", "OnUpdateClearServer" },
                { "OnUpdateNone", "OnUpdateNone" },
                { "OnDeleteRestrict", "OnDeleteRestrict" },
                { "OnDeleteCascade", "OnDeleteCascade" },
                { "OnDeleteClear", "OnDeleteClear" },
                { "OnDeleteRestrictServer", "OnDeleteRestrictServer" },
                { "OnDeleteCascadeServer", "OnDeleteCascadeServer" },
                { "OnDeleteClearServer", "OnDeleteClearServer" },
                { "OnDeleteNone", "OnDeleteNone" },
                { "Created", "Created Date" },
                { "Modified", "Modified Date" } 
            };
            }

            protected override string[] GetChildrenNames()
            {
                return new string[] { "Comments", "UserOptions" };
            }

            protected override string[,] GetPropertiesToReplace()
            {
                // Replacement covers only the OnUpdate and OnDelete settings, not the individual
                // flags searched above.
                return new string[2, 2]
                {
                    { "OnUpdate", "OnUpdate" },
                    { "OnDelete", "OnDelete" },
                };
            }
        }

        /// <summary>
        /// Support class to provide search descriptions for Global Fields.
        /// </summary>
        public class SearchableObjectGlobalFields : BaseSearcheableObject
        {
            /// <summary>
            /// Search and replace lists are the same eleven properties. Here the name property is
            /// Name, not Label as for columns.
            /// </summary>
            public SearchableObjectGlobalFields(DDDataDictionary dct)
                : base(dct, "Global Fields", false, true, false)
            {
            }


            protected override string[,] GetProperties()
            {
                return new string[11, 2]
                {
                    { "Name", "Name" },
                    { "Description", "Description" },
                    { "DerivedFromFieldName", "Derived From Name" },
                    { "DataType", "Data Type" },
                    { "ScreenPicture", "Screen Picture" },
                    { "PromptText", "Prompt" },
                    { "ColumnHeading", "Columns Header" },
                    { "Justification", "Justification" },
                    { "FlagImmediate", "HasImmediate" },
                    { "FlagPassword", "HasPassword" },
                    { "FlagReadOnly", "HasReadOnly" }
                };
            }

            protected override string[] GetChildrenNames()
            {
                return new string[] { "Comments", "UserOptions" };
            }

            protected override string[,] GetPropertiesToReplace()
            {
                return new string[11, 2]
                {
                    { "Name", "Name" },
                    { "Description", "Description" },
                    { "DerivedFromFieldName", "Derived From Name" },
                    { "DataType", "Data Type" },
                    { "ScreenPicture", "Screen Picture" },
                    { "PromptText", "Prompt" },
                    { "ColumnHeading", "Columns Header" },
                    { "Justification", "Justification" },
                    { "FlagImmediate", "HasImmediate" },
                    { "FlagPassword", "HasPassword" },
                    { "FlagReadOnly", "HasReadOnly" }
                };
            }
        }

        /// <summary>
        /// Support class to provide search descriptions for Pool Fields.
        /// </summary>
        public class SearchableObjectPoolFields : BaseSearcheableObject
        {
            /// <summary>
            /// Same property lists as global fields, applied to pool fields.
            /// </summary>
            public SearchableObjectPoolFields(DDDataDictionary dct)
                : base(dct, "Pool Fields", false, true, false)
            {
            }

            protected override string[,] GetProperties()
            {
                return new string[11, 2]
                {
                    { "Name", "Name" },
                    { "Description", "Description" },
                    { "DerivedFromFieldName", "Derived From Name" },
                    { "DataType", "Data Type" },
                    { "ScreenPicture", "Screen Picture" },
                    { "PromptText", "Prompt" },
                    { "ColumnHeading", "Columns Header" },
                    { "Justification", "Justification" },
                    { "FlagImmediate", "HasImmediate" },
                    { "FlagPassword", "HasPassword" },
                    { "FlagReadOnly", "HasReadOnly" }
                };
            }

            protected override string[] GetChildrenNames()
            {
                return new string[] { "Comments", "UserOptions" };
            }

            protected override string[,] GetPropertiesToReplace()
            {
                return new string[11, 2]
                {
                    { "Name", "Name" },
                    { "Description", "Description" },
                    { "DerivedFromFieldName", "Derived From Name" },
                    { "DataType", "Data Type" },
                    { "ScreenPicture", "Screen Picture" },
                    { "PromptText", "Prompt" },
                    { "ColumnHeading", "Columns Header" },
                    { "Justification", "Justification" },
                    { "FlagImmediate", "HasImmediate" },
                    { "FlagPassword", "HasPassword" },
                    { "FlagReadOnly", "HasReadOnly" }
                };
            }
        }

        /// <summary>
        /// Support class to provide search descriptions for Comments.
        /// </summary>
        public class SearchableObjectComments : BaseSearcheableObject
        {
            /// <summary>
            /// Reachable only as a child. Its name is the Comments child name the branches check.
            /// </summary>
            public SearchableObjectComments(DDDataDictionary dct)
                : base(dct, "Comments", true, false, false)
            {
            }

            protected override string[,] GetProperties()
            {
                return new string[3, 2]
                {
                    { "Details", "Comment" },
                    { "CreatedDate", "Created Date" },
                    { "ModifiedDate", "Modified Date" }
                };
            }

            protected override string[] GetChildrenNames()
            {
                return new string[0];
            }

            protected override string[,] GetPropertiesToReplace()
            {
                return new string[1, 2]
                {
                    { "Details", "Comment" }
                };
            }
        }

        /// <summary>
        /// Support class to provide search descriptions for User Options.
        /// </summary>
        public class SearchableObjectUserOptions : BaseSearcheableObject
        {
            /// <summary>
            /// Reachable only as a child. Its name matches the UserOptions child name checked under
            /// tables, columns, globals, pools, keys and relations.
            /// </summary>
            public SearchableObjectUserOptions(DDDataDictionary dct)
                : base(dct, "UserOptions", true, false, false)
            {
            }

            protected override string[,] GetProperties()
            {
                return new string[4, 2]
                {
                    { "Property", "Label" },
                    { "Value", "Value" },
                    { "CreatedDate", "Created Date" },
                    { "ModifiedDate", "Modified Date" }
                };
            }

            protected override string[] GetChildrenNames()
            {
                return new string[0];
            }

            protected override string[,] GetPropertiesToReplace()
            {
                return new string[1, 2]
                {
                    { "Value", "Value" }
                };
            }
        }
        #endregion

        #region Custom methods to add tables and columns
        /// <summary>
        /// Add a new table with the columns specified
        /// </summary>
        /// <param name="tableName">Table name to add.</param>
        /// <param name="driverName">Driver name to be used.</param>
        /// <param name="driverOptions">Driver specific settings.</param>
        /// <param name="columnsNameSize">Columns with the name and size.</param>
        /// <returns>New file added.</returns>
        public DDFile AddTable(
            string tableName,
            string driverName,
            string driverOptions,
            Dictionary<string, uint> columnsNameSize)
        {
            // Appends at the end of the table list (positions count from 1). The label and prefix are made unique first, so
            // the requested name may come back with a number added.
            DDFile result = this.InsertTable(this.Tables.Count + 1, tableName, driverName, driverOptions, columnsNameSize);
            return result;
        }
        /// <summary>
        /// Add a new table with the columns specified
        /// </summary>
        /// <param name="index">Index to add the table.</param>
        /// <param name="tableName">Table name to add.</param>
        /// <param name="driverName">Driver name to be used.</param>
        /// <param name="driverOptions">Driver specific settings.</param>
        /// <param name="columnsNameSize">Columns with the name and size.</param>
        /// <returns>New file added.</returns>
        public DDFile InsertTable(
            int index,
            string tableName, 
            string driverName,
            string driverOptions, 
            Dictionary<string, uint> columnsNameSize)
        {
            // The table is built in full, with label, prefix, driver and columns, before being
            // placed in Tables at index.
            DDFile newFile = this.GetNewTable(tableName, driverName, driverOptions, columnsNameSize);
            this.Tables.Insert(index, newFile);
            return newFile;
        }
        /// <summary>
        /// Get a new table with the columns specified.
        /// This does not add the table to the dictionary's table list.
        /// </summary>
        /// <param name="tableName">Table name to add.</param>
        /// <param name="driverName">Driver name to be used.</param>
        /// <param name="driverOptions">Driver specific settings.</param>
        /// <param name="columnsNameSize">Columns with the name and size.</param>
        /// <returns>New file added.</returns>
        public DDFile GetNewTable(
            string tableName, 
            string driverName, 
            string driverOptions,
            Dictionary<string, uint> columnsNameSize)
        {
            // Picks a unique label by adding a number: the bare name first, then 2, 3 and so on.
            // Example: with Customer and Customer2 taken, the table becomes Customer3. The prefix
            // is chosen only after the label has been set.
            DDFile newFile = new DDFile(this);
            string uniqueName = tableName;
            int i = 1;
            // newFile is passed as the current item, so its own label never counts as a clash.
            while (!((IFieldContainer)this).LabelUnique(newFile, uniqueName))
            {
                i++;
                uniqueName = tableName + i.ToString();
            }
            newFile.Label = uniqueName;
            string uniquePrefix = newFile.GetUniquePrefix();
            newFile.Prefix = uniquePrefix;

            newFile.SetFileDriver(driverName);
            // An empty or null options string keeps whatever SetFileDriver left in place.
            if (!string.IsNullOrEmpty(driverOptions))
                newFile.DriverOptions = driverOptions;

            DDField newField = null;
            uint newSize;
            // Every column is created as a STRING field with the given character count, in the
            // order the Dictionary yields its keys. Example: Name mapped to 40 and City to 20
            // gives two string columns of 40 and 20 characters.
            foreach (string theKey in columnsNameSize.Keys)
            {
                newField = new DDField(newFile, FieldType.STRING);
                newField.Label = theKey;
                newSize = columnsNameSize[theKey];
                newField.Characters = newSize;
                newFile.AddField(newField);
            }

            return newFile;
        }

        /// <summary>
        /// Holds a single Ok flag in a reference type.
        /// </summary>
        private class parentOkResult
        {
            private bool ok;
            public bool Ok
            {
                get
                {
                    return ok;
                }
                set
                {
                    ok = value;
                }
            }
        }
        #endregion
    }
}
