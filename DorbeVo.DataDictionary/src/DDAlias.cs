/*
 * Models an alias of a dictionary file: a DDFile whose Parent is the aliased file. It takes that
 * file's keys, field container, driver and storage flags, and keeps its own id, label, prefix,
 * description and audit. The record constructor attaches the alias to the aliased file and then
 * loads its own columns from an Aliases.Record. ToRecord serialises those columns back in DoInsert
 * and DoUpdate, and OnDisk decides whether an update writes anything. Searches fall back from the
 * alias to the real file, and clipboard or ICloneable copies become a plain DDFile built from the
 * real file.
 */
using System;
using System.Collections.Generic;
using DorbeVo.DataDictionary.Design;
using Encoding = System.Text.Encoding;
using ICSharpCode.Core;

namespace DorbeVo.DataDictionary
{
    /// <summary>
    ///  DDAlias class
    /// </summary>
    public class DDAlias : DDFile, IAlias
    {
        #region Private Fields
        /// <summary>
        /// Parent-supplied initialisers, kept here so InitAliasFields and InitAliasKeys can call
        /// them only when they have been set.
        /// </summary>
        private BaseDataDictionaryItemList<DDField>.InitListCallBackHandler _AliasInitFieldsCallBack;
        private BaseDataDictionaryItemList<DDKey>.InitListCallBackHandler _AliasInitKeysCallBack;
        #endregion

        #region Properties

        private UniqueDataDictionaryItemList<DDAlias> Aliases
        {
            get
            {
                return null;
            }
        }

        /// <summary>
        /// Sets the callback delegate to the parent method which will initialise the field list.
        /// </summary>
        /// <value>The init fields call back.</value>
        public override BaseDataDictionaryItemList<DDField>.InitListCallBackHandler InitFieldsCallBack
        {
            set
            {
                _AliasInitFieldsCallBack = value;
                // The parent delegate is stored aside and the base initialiser is pointed at
                // InitAliasFields, so field list initialisation goes through the alias and does
                // nothing while no delegate is set.
                InitialiseFieldList = InitAliasFields;
            }
        }


        /// <summary>
        /// Sets the callback delegate to the parent method which will initialise the Key list.
        /// </summary>
        /// <value>The init keys call back.</value>
        public override BaseDataDictionaryItemList<DDKey>.InitListCallBackHandler InitKeysCallBack
        {
            set
            {
                _AliasInitKeysCallBack = value;
                // Same wrapping as for fields, but assigned through the base property setter
                // rather than InitialiseFieldList.
                base.InitKeysCallBack = InitAliasKeys;
            }
        }

        private void InitAliasFields()
        {
            if (_AliasInitFieldsCallBack != null)
                _AliasInitFieldsCallBack();
        }

        private void InitAliasKeys()
        {
            if (_AliasInitKeysCallBack != null)
                _AliasInitKeysCallBack();
        }

        #endregion

        #region Constructors

        /// <summary>
        /// Initializes a new instance of the <see cref="T:DDAlias"/> class.
        /// </summary>
        /// <param name="aliasedFile">The file this alias refers to.</param>
        public DDAlias(DDFile aliasedFile)
            : base(aliasedFile)
        {
            // Goes through the AliasedFile setter, which adds this alias to the file's Aliases
            // list only if Parent is not already that file.
            AliasedFile = aliasedFile;
        }

        #endregion

        #region DataDictionaryFile Constructors

        /// <summary>
        ///  Initializes a new instance of the <see cref="T:DDAlias"/> class.
        /// </summary>
        /// <param name="aliasedFile">The aliased file.</param>
        /// <param name="record">The @record.</param>
        public DDAlias(DDFile aliasedFile, Aliases.Record record)
            : base(aliasedFile, record.IdAlias.ToGuid(), record.Audit)
        {
            // Rejects a missing file before AliasedFile and FromRecord run; the record's id and
            // audit group have already been handed to the base constructor.
            if(aliasedFile == null)
                throw new InvalidOperationException("Parameter aliasesFile is null.");

            AliasedFile = aliasedFile;
            // Runs after AliasedFile is assigned, because loading reads DataDictionary flags such
            // as DoingUpgrade and ReadOnly.
            FromRecord(record);
        }


        #endregion

        #region Statistics
        /// <summary>
        /// Format string fetched from resources on first read and then shared by every alias.
        /// </summary>
        private static string _StatisticsInformationDDAlias;
        public override string StatisticsInformation
        {
            get
            {
                if (_StatisticsInformationDDAlias == null)
                    _StatisticsInformationDDAlias = ResourceService.GetString("DorbeVo.DataDictionary.AuditViewer.Statistics.DDAlias");
                // Field and key counts come from the aliased file's container and key list, since
                // FC and Keys pass through to it.
                return String.Format(_StatisticsInformationDDAlias,
                                           FC.AllFieldsCount,
                                           Keys.Count, RelationsCount, Triggers.Count);
            }
        }

        #endregion

        #region DeepFind

        /// <summary>
        /// Search order is this alias's own id, then the base search, then the real file; a null
        /// result means none of the three matched.
        /// </summary>
        public override DataDictionaryItem DeepFind(Guid id, DictionaryItemType t)
        {
            if(id == Id)
                return this;
            DataDictionaryItem res = base.DeepFind(id, t);
            if(res != null)
                return res;
            return RealFile.DeepFind(id, t, false);
        }

        #endregion


        #region IAliasProperties

        /// <summary>
        /// Gets or sets the aliased file.
        /// </summary>
        /// <value>The aliased file.</value>
        public DDFile AliasedFile
        {
            // Throws InvalidCastException if Parent is set to something other than a DDFile.
            get { return (DDFile)Parent; }
            // Moving the alias removes it from the old file's Aliases list and adds it to the new
            // one before Parent changes; assigning the same file does nothing, and assigning null
            // only detaches it.
            set
            {
                if(Parent != value)
                {
                    if(Parent != null)
                        AliasedFile.Aliases.Remove(this);
                    if(value != null)
                        value.Aliases.Add(this);
                    Parent = value;
                }
            }
        }
        #endregion IAliasProperties


        #region IFileProperties

        /// <summary>
        /// Gets the real file.
        /// </summary>
        /// <value>The real file.</value>
        public override DDFile RealFile
        {
            get { return AliasedFile; }
        }

        public override int Order
        {
            // One-based position in the aliased file's list, e.g. the third alias gives 3; an
            // alias missing from the list gives 0. ToRecord writes this value as the record order.
            get { return AliasedFile.Aliases.IndexOf(this) + 1;}
        }

        /// <summary>
        /// Gets or sets the keys bound to this file.
        /// </summary>
        /// <value>The keys.</value>
        public override UniqueDataDictionaryItemList<DDKey> Keys
        {
            get
            {
                // With no aliased file, each read returns a new empty list owned by this alias, so
                // anything added to it is lost.
                if(AliasedFile == null)
                    return new UniqueDataDictionaryItemList<DDKey>(this);
                return AliasedFile.Keys;
            }
        }

        internal override FieldContainer FC
        {
            get
            {
                // As with Keys, a detached alias gets a fresh empty container on every read.
                if(AliasedFile == null)
                    return new FieldContainer(null, this, string.Empty);
                return AliasedFile.FC;
            }
            // Replaces the aliased file's own container, so the file and all of its aliases see
            // the change.
            set { AliasedFile.FC = value; }
        }

        public override string FieldPrefix
        {
            get
            {
                // The alias's own prefix plus a colon, e.g. prefix "CUS2" gives "CUS2:".
                return Prefix + ":";
            }
        }

        public override string Prefix
        {
            get
            {
                return base.Prefix;
            }
            set { SetPrefix(value); }
        }

        public override bool HasPrefix
        {
            // Tests the alias's own prefix, not the aliased file's.
            get { return !string.IsNullOrEmpty(base.Prefix); }
        }

        #endregion IFileProperties

        #region Cloning

        public override DataDictionaryItem Clone()
        {
            DDAlias clone = (DDAlias)base.Clone();
            // Parent is assigned directly rather than through AliasedFile, so the clone is not
            // added to the file's Aliases list.
            clone.Parent = AliasedFile;
            return clone;
        }

        public override DataDictionaryItem Copy(DataDictionaryItem parent, bool quiet)
        {
            DDAlias clone = (DDAlias)base.Copy(parent, quiet);
            // The setter registers the copy in the new parent's Aliases list; the parent must be a
            // DDFile or the cast throws.
            clone.AliasedFile = (DDFile)parent;
            return clone;
        }

        public DDFile CopyForDataPad()
        {
            // A real DDFile built from the aliased file and carrying this alias's id, prefix and
            // label.
            DDFile clone = RealFile.Copy(Id, Prefix, Label);
            return clone;
        }

        #endregion

        /// <summary>
        /// Gets the type of the item.
        /// </summary>
        /// <value>The type of the item.</value>
        public override DictionaryItemType ItemType
        {
            get { return DictionaryItemType.Alias; }
        }

        public string GetUniqueLabel()
        {
            string preLabel;
            try
            {
                // Reading Name throws when Parent is null or not a DDFile; the catch then falls
                // back to the bare "Alias" stem.
                preLabel = ((DDFile)Parent).Name + "Alias";
            }
            catch
            {
                preLabel = "Alias";
            }

            string label = preLabel;
            int count = 2;
            // Numbering starts at 2, e.g. file "Customer" tries "CustomerAlias", then
            // "CustomerAlias2", "CustomerAlias3" until LabelUnique accepts one.
            while(!LabelUnique(label))
                label = preLabel + (count++);
            return label;
        }

        #region Implement DataDictionaryEntity

        /// <summary>
        /// Gets a brief description of the item type, for UI purposes
        /// </summary>
        /// <value>The name of the type.</value>
        public override string TypeName
        {
            get { return "Alias"; }
        }


        #endregion

        #region Stub DataDictionaryEntity Methods

        #region Parsing

        /// <summary>
        /// Populates the item from the specified record.
        /// </summary>
        /// <param name="record">The record.</param>
        private void FromRecord(Aliases.Record record)
        {
            bool upgradeChange = false;

            // The property loads below are bracketed by SuspendTouching and EnableTouching, which
            // keeps loading apart from touching.
            SuspendTouching();
            // During an upgrade the checking setters run. An invalid Clarion label becomes
            // "Alias_" plus the stored name, is reported through UpgradeCausedChange, and is
            // flagged so it gets written back.
            if(DataDictionary.DoingUpgrade)
            {
                Prefix = record.Prefix.ToString().TrimEnd();
                try
                {
                    Label = record.Name.ToString();
                }
                catch(InvalidClarionLabelException e)
                {
                    Label = "Alias_" + record.Name.ToString();
                    DataDictionary.UpgradeCausedChange(this,
                        string.Format(ResourceService.GetString("DorbeVo.DataDictionary.Change.LabelChanged"), Label),
                        e.Message);
                    upgradeChange = true;
                }
            }
            else
            {
                // Outside an upgrade the stored prefix and label are taken as they are, without
                // the checking setters.
                SetPrefixNoCheck(record.Prefix.ToString().TrimEnd());
                SetLabelNoCheck(record.Name.ToString());
            }
            // TrimEnd strips the trailing padding of the fixed-width text fields.
            Description      = record.Description.ToString().TrimEnd();
            _C6Ident         = record.C6Ident;
            EnableTouching();

            // OnDisk is set before the Update below, since until then DoUpdate writes nothing.
            OnDisk = true;

            // Only a label rewritten during an upgrade, in a dictionary that is not read-only, is
            // written straight back.
            if(upgradeChange && !DataDictionary.ReadOnly)
            {
                Update();
            }
        }


        /// <summary>
        /// Sets all properties of the Aliases.Record object from the properties of this class.
        /// </summary>
        /// <returns>Aliases.Record.</returns>
        private Aliases.Record ToRecord()
        {
            Aliases.Record record = new Aliases.Record();
            // Order is recomputed from the alias's current position each time a record is built.
            record.Order         = Order;
            record.Name          = Convert.ToClaString(Label);
            record.Prefix        = Convert.ToClaString(Prefix);
            record.Description   = Convert.ToClaString(Description);
            record.C6Ident       = C6Ident;
            record.IdAlias       = Convert.ToClaString(Id);
            record.IdTable       = Convert.ToClaString(AliasedFile.Id);
            // The audit creator/modifier ids and times are copied into the record's audit group.
            Audit.ToAuditGroup(record.Audit);
            return record;
        }

        #endregion Parsing

        #region Database


        protected override void DoDelete()
        {
            // The row is deleted by the alias id in Clarion string form before the removal is
            // signalled.
            DataDictionary.PhysicalFile.Aliases.Delete(Id.ToClaString());
            OnRemoved();
        }

        protected override void DoInsert()
        {
            Aliases.Record record = ToRecord();
            // insertPosition decides where the row goes among the stored aliases; comments and
            // options are written after the row.
            DataDictionary.PhysicalFile.Aliases.Insert(record, insertPosition);
            InsertCommentsAndOptions();
            // Set only after the insert, so later DoUpdate calls write to disk.
            OnDisk = true;
        }

        protected override void DoUpdate()
        {
            if(OnDisk)
            {
                // Comments and options are saved first; if they changed, the audit is touched
                // before ToRecord so the record carries the new modifier.
                if(UpdateCommentsAndOptions())
                    Touch(this);

                Aliases.Record record = ToRecord();
                DataDictionary.PhysicalFile.Aliases.Update(record);
            }
        }

        #endregion Database

        #endregion Stub DataDictionaryEntity Methods

        public override string ToString()
        {
            return Label;
        }

        /// <summary>
        /// Returns A DictionaryItemClipboardFormat object containing a detailed string representation of the item.
        /// For use in Dictionary Items clipboard and Data Pad drag and drop
        /// </summary>
        /// <param name="indent">The indent.</param>
        /// <param name="format">The format.</param>
        /// <param name="withIndent"></param>
        /// <returns></returns>
        public override string ToDetailedString(int indent, DictionaryItemClipboardFormat format, bool withIndent)
        {
            // The data-pad copy is serialised under the alias's label, so the clipboard text
            // describes a full file.
            DDFile dataPadFile = CopyForDataPad();
            return dataPadFile.ToClipBoard(Label, indent, format, false, null);
        }

        #region Passthroughs

        #region FileDrivers

        /// <summary>
        /// These passthroughs read the aliased file directly, with no detached-alias fallback as in
        /// Keys and FC.
        /// </summary>
        public override FileDriver FileDriver
        {
            get { return AliasedFile.FileDriver; }
        }
        public override string DriverOptions
        {
            get { return AliasedFile.DriverOptions; }
        }

        #endregion
        #region Access To Properties of Aliased File

        public override string OwnerName
        {
            get { return AliasedFile.OwnerName; }
        }

        public override bool Create
        {
            get { return AliasedFile.Create; }
        }

        public override bool Reclaim
        {
            get { return AliasedFile.Reclaim; }
        }

        public override bool Encrypt
        {
            get { return AliasedFile.Encrypt; }
        }

        public override bool OEM
        {
            get { return AliasedFile.OEM; }
        }

        public override bool IsBindable
        {
            get { return AliasedFile.IsBindable; }
        }

        #endregion

        #endregion

        #region Design API

        string INamedEntity.Name
        {
            get { return Name; }
        }

        string ITable.Prefix
        {
            get { return Prefix; }
        }

        IColumn ITable.this[string columnName]
        {
            // Looks the column up by name with the field-type search; the cast to DDField throws
            // if something other than a field comes back.
            get { return (DDField)Fields.DeepFind(columnName, DictionaryItemType.Field); }
        }

        IColumn ITable.Column(string columnName)
        {
            return (DDField)Fields.DeepFind(columnName, DictionaryItemType.Field);
        }

        IEnumerable<IColumn> ITable.Columns
        {
            get
            {
                // Yields lazily, so the field list is read only when the caller enumerates it.
                foreach(DDField field in Fields)
                    yield return field;
            }
        }

        IEnumerable<IKey> ITable.Keys
        {
            get
            {
                foreach(DDKey key in Keys)
                    yield return key;
            }
        }

        IKey ITable.PrimaryKey
        {
            get
            {
                // Returns the first key marked primary, or null when no key has AttributePrimary
                // set.
                foreach (DDKey key in Keys)
                    if (key.AttributePrimary)
                        return key;
                return null;
            }
        }

        IEnumerable<IRelation> ITable.Relations
        {
            get
            {
                foreach(DDRelation relation in Relations)
                    yield return relation;
            }
        }

        ITable ITable.AliasedTable
        {
            get { return AliasedFile; }
        }

        object ICloneable.Clone()
        {
            // Returns the data-pad DDFile copy, so callers cloning through ICloneable get a file,
            // not a DDAlias.
            return CopyForDataPad();
        }

        string IIdEntity.Description
        {
            get { return Description; }
        }

        #endregion
    }
}
