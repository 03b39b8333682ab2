/*
 * Models one key, index or order of a dictionary file, together with the ordered list of key
 * components it holds, and keeps it in step with the physical Keys table. FromRecord loads the
 * attributes from a Keys.Record and ToRecord builds the record that DoInsert and DoUpdate write
 * back. Each public setter takes a touch copy before it changes a value and calls Touch
 * afterwards. Components load lazily: the constructors store InitKeyComponent as a callback, and
 * the KeyComponents getter creates the list and hands it that callback. The same state is rendered
 * as display text, a Clarion declaration and XML, and is checked against or adapted to a new file
 * driver.
 */
#region Using directives

using System;
using System.Collections.Generic;
using System.Text;
using System.ComponentModel;
using System.Linq;

using Clarion.ASL;
using ICSharpCode.Core;
using DorbeVo.DataDictionary.Design;

#endregion

namespace DorbeVo.DataDictionary
{
    /// <summary>
    /// Represents a K element in the data dictionary
    /// </summary>
    public class DDKey : DDLabeledItem, IKey
    {
        /// <summary>
        /// Passes typeof(DDKey) so that AssignDeclaredFields works from the fields this class
        /// declares, taking their values from itemCopied.
        /// </summary>
        protected override void AssignFrom(DataDictionaryItem itemCopied)
        {
            AssignDeclaredFields(typeof(DDKey), this, itemCopied);
        }

        /// <summary>
        /// Shared by every key: the resource format string is looked up on the first
        /// StatisticsInformation read and reused after that.
        /// </summary>
        private static string _StatisticsInformationDDKey;

        /// <summary>
        /// Held only until KeyComponents creates the list. The getter copies it into the new list
        /// once and never reads it again.
        /// </summary>
        private BaseDataDictionaryItemList<DDKeyComponent>.InitListCallBackHandler _InitKeyComponentsCallBack;

        /// <summary>
        /// Stays null until KeyComponents is first read. Code that uses this field directly sees
        /// that lazy state, which is why DoDispose checks it for null.
        /// </summary>
        private DataDictionaryItemList<DDKeyComponent> components;
        /// <summary>
        /// Has no setter. It is filled only by FromRecord and written back unchanged by ToRecord.
        /// </summary>
        private uint _C6Ident;
        private string name;                           // own name of the key
        private string shortDescription;               // description of the key
        private KeyType type;                          // key type
        /// <summary>
        /// A public delegate field, not an event. Any code can invoke or replace it, and the
        /// KeyType setter invokes it only after a real change has been touched.
        /// </summary>
        public EventHandler KeyTypeChanged;
        private bool unique;                           // true if on disk version is unique
        private bool primary;                          // true if on disk version is the primary key
        /// <summary>
        /// True means case-sensitive. When it is false, Struct emits NOCASE and ToXML writes
        /// nocase="true".
        /// </summary>
        private bool caseAttribute;                    // was NOCASE omitted in the DCT?
        private bool autoNumber;                       // is AUTOINC in the DCT?
        private bool exclude;                          // OPT specified in the DCT?
        private bool dontAutoPopulate;                 // indicates that an index shouldn't be built
        private PopulationOrderType orderOfPopulation;  // indicates the order with which the key should be populated within indexes

        /// <summary>
        /// Constructs a new key
        /// </summary>
        public DDKey(DataDictionaryItem parent)
            : base(parent)
        {
			// The callback must be in place before anything reads KeyComponents, because the
			// getter copies it only at the moment it creates the list.
			InitKeyComponentsCallBack = InitKeyComponent;
            // If the owning file's driver does not support KEY, the new item starts as an Order.
            // The assignment goes through the KeyType setter, so it is touched like any other
            // edit.
            if (File.FileDriver.Base.Supports(Design.KeyType.Key) == false)
            {
                KeyType = KeyType.Order;
            }
        }

        #region For DCT
        /// <summary>
        /// Constructs a new key updated from the disk
        /// </summary>
        public DDKey(DataDictionaryItem parent, Keys.Record record)
            : base(parent, Convert.ToGuid(record.IdKey), record.Audit)
        {
			// The callback is set before FromRecord, whose write-back of a label corrected by an
			// upgrade reads KeyComponents. The components still load only the first time
			// KeyComponents is read.
			InitKeyComponentsCallBack = InitKeyComponent;
            // FromRecord ends by setting OnDisk, so a key built from a record counts as already
            // stored and later Update calls write to it.
            FromRecord(record);
        }
        #endregion

        /// <summary>
        /// Reading this property forces the components to load, because the count is taken from
        /// KeyComponents.
        /// </summary>
        public override string StatisticsInformation
        {
            get
            {
				if (_StatisticsInformationDDKey == null)
				{
					_StatisticsInformationDDKey = global::ICSharpCode.Core.ResourceService.GetString("DorbeVo.DataDictionary.AuditViewer.Statistics.DDKey");
				}
                return string.Format(_StatisticsInformationDDKey, this.KeyComponents.Count);
            }
        }

        /// <summary>
        /// Runs as the list's init callback. It fetches every component record whose key id is this
        /// key's Id and adds a DDKeyComponent for each one while tracking is switched off. Records
        /// whose references cannot be resolved are dropped and reported as upgrade changes.
        /// </summary>
        private void InitKeyComponent()
        {
            KeyComponents.Record[] recordList = null;
            // Fetch fills recordList through the ref parameter, using this key's Id converted to a
            // Clarion string as the match.
            DataDictionary.PhysicalFile.KeyComponents.Fetch(ref recordList, Convert.ToClaString(this.Id));
            using (Tracer tracer = new Tracer(this, "Loading key components for ", false))
            {
                // PushKeepTrack(false) and PopKeepTrack bracket the load, so adding the stored
                // components is not tracked as an edit. Pop restores whatever tracking state was
                // in force before.
                components.PushKeepTrack(false);
                // offSet counts the dropped records, so the message names each record's original
                // position. For example, if record 2 of 3 throws, Count is 1 and offSet is 1, so
                // the message says "Key component 2 removed". If record 3 also throws, it reports
                // 1 + 2 = 3.
                int offSet = 0;
                foreach (KeyComponents.Record record in recordList)
                {
                    try
                    {
                        components.Add(new DDKeyComponent(this, record));
                    }
                    catch (IdNotFoundException)
                    {
                        ++offSet;
                        DataDictionary.UpgradeCausedChange(this, "Key component " + (components.Count + offSet) + " removed", "Key component could not be found");
                    }
                }
                components.PopKeepTrack();

                // The handlers are attached after the loop. The loaded components therefore do not
                // trigger DoItemChanged here, and their ItemChanged is not subscribed by
                // ComponentAdded; only components added later are.
                components.ItemAdded += ComponentAdded;
                components.ItemRemoved += ComponentRemoved;
            }

        }
		
		/// <summary>
		/// Write-only. A value set after KeyComponents has already created the list has no effect
		/// on that list.
		/// </summary>
		public BaseDataDictionaryItemList<DDKeyComponent>.InitListCallBackHandler InitKeyComponentsCallBack
        {
			set
			{
				_InitKeyComponentsCallBack = value;
			}
        }
        /// <summary>
        /// Returns a list of the key components in this key
        /// </summary>
        public DataDictionaryItemList<DDKeyComponent> KeyComponents
        {
            get
            {
                // The list is created on first access. The stored callback, if any, becomes its
                // InitCallBack, so the component records are fetched by the list rather than by
                // the constructor.
                if (components == null)
                {
					components = new DataDictionaryItemList<DDKeyComponent>(this);
					if (_InitKeyComponentsCallBack != null)
					{
							components.InitCallBack = _InitKeyComponentsCallBack;
					}
                }
                return components;
            }
        }

        /// <summary>
        /// Subscribes to the new component's ItemChanged, so later edits to that component mark
        /// this key as changed too. Adding a component counts as a change in itself.
        /// </summary>
        private void ComponentAdded(object sender, DataDictionaryEventArgs e)
        {
            e.Item.ItemChanged += Item_ItemChanged;
            DoItemChanged(null);
        }

        private void Item_ItemChanged(object sender, DataDictionaryItemChangedEventArgs e)
        {
            DoItemChanged(null);
        }

        /// <summary>
        /// Raises the key's change first and then disposes the removed component. A component that
        /// has been taken out of the list should not be used again.
        /// </summary>
        private void ComponentRemoved(object sender, DataDictionaryIndexedEventArgs e)
        {
            DoItemChanged(null);
            e.Item.Dispose();
        }

        /// <summary>
        /// Rejects FString only when the parent table has a driver and that driver is an SQL
        /// driver. Any type passes when ParentTable or its FileDriver is null.
        /// </summary>
        internal bool TypeAllowedInKey(DorbeVo.DataDictionary.Design.FieldType type)
        {
            if (type == DorbeVo.DataDictionary.Design.FieldType.FString && this.ParentTable != null && this.ParentTable.FileDriver != null && this.ParentTable.FileDriver.IsSQLDriver == true)
            {
                return false;
            }

            return true;
        }
		
		

        #region Properties

        /// <summary>
        /// A field is refused if it is already a component of this key, if it is an array
        /// (Dimension1 above 1), or if its type fails TypeAllowedInKey. A Dimension1 of 0 or 1
        /// passes.
        /// </summary>
        public bool FieldAllowedInKey(DDField field)
        {
            if (FieldIsUsed(field))
                return false;
            if (field.Dimension1 > 1)
                return false;
            if (TypeAllowedInKey(field.DataType) == false)
                return false;

            return true;
        }
#region C6Ident
        public uint C6Ident
        {
            get { return _C6Ident; }
        }
        #endregion

        /// <summary>
        /// Gives the 1-based position of this key in the parent file's Keys list. It is 0 if the
        /// key is not in that list, because IndexOf returns -1. ToRecord stores this value and
        /// CompareTo sorts by it.
        /// </summary>
        public int Order
        {
            get { return (Parent as DDFile).Keys.IndexOf(this) + 1; }
        }

        /// <summary>
        /// Keys sort by their position in the parent file, not by label or type.
        /// </summary>
        public override int CompareTo(DataDictionaryItem other)
        {
            DDKey otherKey = other as DDKey;
            return this.Order.CompareTo(otherKey.Order);
        }

        #region ExternalName
        /// <summary>
        /// Every setter in this class follows one pattern. Nothing happens when the value is equal.
        /// Otherwise a touch copy is taken before the assignment and handed to Touch afterwards, so
        /// Touch sees both the old and the new state.
        /// </summary>
        public string ExternalName
        {
            get { return name; }
            set
            {
                if (name != value)
                {
                    DataDictionaryItem copyBeforeTouching = GetTouchCopy();
                    name = value;
                    Touch(copyBeforeTouching);
                }
            }
        }
        #endregion

        #region Description
        public string Description
        {
            get { return shortDescription; }
            set
            {
                if (shortDescription != value)
                {
                    DataDictionaryItem copyBeforeTouching = GetTouchCopy();
                    shortDescription = value;
                    Touch(copyBeforeTouching);
                }
            }
        }
        #endregion

        #region KeyType
        /// <summary>
        /// The handler is invoked after Touch, so a listener already sees the item in its changed
        /// state.
        /// </summary>
        public KeyType KeyType
        {
            get { return type; }
            set
            {
                if (type != value)
                {
                    DataDictionaryItem copyBeforeTouching = GetTouchCopy();
                    type = value;
                    Touch(copyBeforeTouching);
                    if (KeyTypeChanged != null)
                    {
                        KeyTypeChanged(this, EventArgs.Empty);
                    }
                }
            }
        }

        /// <summary>
        /// Each of these four flags compares KeyType with a single enum value, so at most one of
        /// them is true at a time.
        /// </summary>
        public bool IsRowKey
        {
            get { return KeyType == KeyType.Key; }
        }

        public bool IsRuntimeIndex
        {
            get { return KeyType == KeyType.DynamicIndex; }
        }

        public bool IsStaticIndex
        {
            get { return KeyType == KeyType.Index; }
        }

        public bool IsOrder
        {
            get { return KeyType == KeyType.Order; }
        }
        #endregion

        #region AttributeUnique
        /// <summary>
        /// Turning unique off also clears AttributePrimary, so a primary key is never left marked
        /// non-unique. That inner assignment runs through the AttributePrimary setter and takes its
        /// own touch copy inside this one.
        /// </summary>
        public bool AttributeUnique
        {
            get { return unique; }
            set
            {
                if (unique != value)
                {
                    DataDictionaryItem copyBeforeTouching = GetTouchCopy();
                    unique = value;
                    if (!unique)
                    {
                        AttributePrimary = false;
                    }
                    Touch(copyBeforeTouching);
                }
            }
        }
        #endregion

        #region AttributePrimary
        /// <summary>
        /// Setting primary to true does not set unique. The two are tied only in the other
        /// direction, by the AttributeUnique setter.
        /// </summary>
        public bool AttributePrimary
        {
            get { return primary; }
            set
            {
                if (primary != value)
                {
                    DataDictionaryItem copyBeforeTouching = GetTouchCopy();
                    primary = value;

                    Touch(copyBeforeTouching);
                }
            }
        }
        #endregion

        #region AttributeCase
        public bool AttributeCase
        {
            get { return caseAttribute; }
            set
            {
                if (caseAttribute != value)
                {
                    DataDictionaryItem copyBeforeTouching = GetTouchCopy();
                    caseAttribute = value;
                    Touch(copyBeforeTouching);
                }
            }
        }
        #endregion

        #region AttributeAutoNum
        public bool AttributeAutoNum
        {
            get { return autoNumber; }
            set
            {
                if (autoNumber != value)
                {
                    DataDictionaryItem copyBeforeTouching = GetTouchCopy();
                    autoNumber = value;
                    Touch(copyBeforeTouching);
                }
            }
        }
        #endregion

        #region AttributeExclude
        /// <summary>
        /// Maps to OPT in Struct, "Exclude Nulls" in ToString and opt="true" in ToXML.
        /// </summary>
        public bool AttributeExclude
        {
            get { return exclude; }
            set
            {
                if (exclude != value)
                {
                    DataDictionaryItem copyBeforeTouching = GetTouchCopy();
                    exclude = value;
                    Touch(copyBeforeTouching);
                }
            }
        }
        #endregion

        #region DoNotAutoPopulate
        /// <summary>
        /// Only stored, written to the record and exposed through IKey. Nothing in this class acts
        /// on it.
        /// </summary>
        public bool DoNotAutoPopulate
        {
            get
            {
                return dontAutoPopulate;
            }
            set
            {
                if (dontAutoPopulate != value)
                {
                    DataDictionaryItem copyBeforeTouching = GetTouchCopy();
                    dontAutoPopulate = value;
                    Touch(copyBeforeTouching);
                }
            }
        }
        /// <summary>
        /// Cast to a byte in ToRecord and cast back from the record's byte in FromRecord, so its
        /// values must fit in a byte.
        /// </summary>
        public PopulationOrderType PopulationOrder
        {
            get
            {
                return orderOfPopulation;
            }
            set
            {
                if (orderOfPopulation != value)
                {
                    DataDictionaryItem copyBeforeTouching = GetTouchCopy();
                    orderOfPopulation = value;
                    Touch(copyBeforeTouching);
                }
            }
        }
        #endregion

        #endregion

        #region Property Overrides
        /// <summary>
        /// The fixed type name used for every key, whatever its KeyType.
        /// </summary>
        public override string TypeName
        {
            get { return "Key"; }
        }

        public override DictionaryItemType ItemType
        {
            get { return DictionaryItemType.Key; }
        }
        #endregion

        #region Cloning and Copying
        /// <summary>
        /// base.Clone supplies the copied attributes. The component list is then rebuilt so that
        /// the clone does not share this key's list, with touching suspended and tracking off while
        /// it is filled.
        /// </summary>
        public override DataDictionaryItem Clone()
        {
            DDKey toReturn = base.Clone() as DDKey;

            // now we need to duplicate components list
            toReturn.SuspendTouching();
            // The clone gets its own list before the loop, so toReturn.KeyComponents returns this
            // new list instead of lazily creating another.
            toReturn.components = new DataDictionaryItemList<DDKeyComponent>(toReturn);
            toReturn.components.ItemAdded += ComponentAdded;
            toReturn.components.ItemRemoved += ComponentRemoved;
            toReturn.components.PushKeepTrack(false);
            // Reading this key's KeyComponents loads its stored components if needed. Each one is
            // cloned, so the two keys hold separate component objects.
            foreach (DDKeyComponent keyComponent in KeyComponents)
            {
                toReturn.KeyComponents.Add(keyComponent.Clone() as DDKeyComponent);
            }
            toReturn.components.PopKeepTrack();

            toReturn.EnableTouching();

            return toReturn;
        }

        /// <summary>
        /// Compares the two component lists pair by pair on component Id and Ascending. For
        /// example, [A asc, B asc] against [A asc, B desc] differs at index 1, and a different
        /// count differs at once. Only when they differ is this list cleared and refilled from the
        /// copied key; identical lists are left untouched.
        /// </summary>
        protected override void CopyReferences(DataDictionaryItem itemCopied)
        {
            // if the components are different
            DDKey keyCopied = itemCopied as DDKey;
            bool keysAreDifferent = components.Count != keyCopied.components.Count;
            if (!keysAreDifferent)
            {
                for (int counter = 0; counter < components.Count; ++counter)
                {
                    if (components[counter].Id != keyCopied.components[counter].Id
                        || components[counter].Ascending != keyCopied.components[counter].Ascending)
                    {
                        keysAreDifferent = true;
                        break;
                    }
                }
            }

            if (keysAreDifferent)
            {
                // Any difference replaces the whole list rather than patching single entries.
                components.RemoveAll();

                // add back all new ones
                foreach (DDKeyComponent keyComponent in keyCopied.components)
                {
                    // break the connections to the original key component's file and field
                    // have to do this because of the circular reference (at least in debug mode)
                    DDField previousField = keyComponent.Field;
                    keyComponent.Field = null;
                    keyComponent.Field = previousField;

                    // These are the copied key's own component objects, not clones, so after this
                    // step both keys refer to the same instances.
                    KeyComponents.Add(keyComponent);
                }
            }

            base.CopyReferences(itemCopied);
        }

        /// <summary>
        /// With the same parent, the new key's list is built from this key's components. With
        /// another parent, new components are created whose fields are looked up in the target
        /// file, because the original fields belong to the source file.
        /// </summary>
        public override DataDictionaryItem Copy(DataDictionaryItem parent, bool quiet)
        {
            DDKey toReturn = base.Copy(parent, quiet) as DDKey;
            toReturn.SuspendTouching();

            if (parent == this.Parent)
            {
                toReturn.components = new DataDictionaryItemList<DDKeyComponent>(toReturn, KeyComponents, true);
            }
            else
            {
                toReturn.components = new DataDictionaryItemList<DDKeyComponent>(toReturn);

                // if the parent is not the same, then we have to create new components that point to the target file

                // make a copy of the key components
                DDFile parentAsFile = parent as DDFile;

                foreach (DDKeyComponent keyComponent in KeyComponents)
                {
                    // The field is matched by Label, since fields in a different file have their
                    // own Ids. If the lookup yields nothing that is a DDField, the new component's
                    // Field is null.
                    DDField field = parentAsFile.DeepFind(keyComponent.Field.Label, DictionaryItemType.Field) as DDField;
                    DDKeyComponent newKeyComponent = new DDKeyComponent(toReturn);
                    // Touching is suspended while the new component is set up, so assigning Field
                    // and Ascending is not recorded as an edit.
                    newKeyComponent.SuspendTouching();
                    newKeyComponent.Field = field;
                    newKeyComponent.Ascending = keyComponent.Ascending;

                    toReturn.components.Add(newKeyComponent);

                    newKeyComponent.EnableTouching();
                }
            }

            toReturn.EnableTouching();

            return toReturn;
        }
        #endregion


        #region Loading and Saving
        /// <summary>
        /// Touching is suspended, so the setters used while loading are not recorded as edits. In
        /// upgrade mode the stored name is validated as a label; if it is rejected it is kept as
        /// the external name (when none is set) and the label becomes "Key_" plus the name. Outside
        /// upgrade the label is set without any check.
        /// </summary>
        private void FromRecord(Keys.Record record)
        {
            bool corrected = false;
            SuspendTouching();

            // Trailing blanks are dropped from the stored external name before use. The later
            // check for an empty ExternalName depends on this trimmed value.
            ExternalName = record.ExternalName.ToString().TrimEnd();

            if (DataDictionary.DoingUpgrade)
            {
                try
                {
                    Label = record.Name.ToString();
                }
                catch (InvalidClarionLabelException ex)
                {
                    // This runs only when ExternalName is still empty. The stored name is kept
                    // as the external name, and a name-change note is recorded.
                    if (string.IsNullOrEmpty(ExternalName))
                    {
                        ExternalName = record.Name.ToString().TrimEnd();
                        DataDictionary.UpgradeCausedChange(this, String.Format(global::ICSharpCode.Core.ResourceService.GetString("DorbeVo.DataDictionary.Change.NameChanged"), ExternalName), ex.Message);
                    }

                    // For a stored name N, the label becomes "Key_" + N, and both this change and
                    // any name change are reported through UpgradeCausedChange.
                    Label = "Key_" + record.Name.ToString();
                    DataDictionary.UpgradeCausedChange(this, String.Format(global::ICSharpCode.Core.ResourceService.GetString("DorbeVo.DataDictionary.Change.LabelChanged"), Label), ex.Message);
                    // Marks the label as changed on load, which triggers the write-back at the end
                    // of FromRecord.
                    corrected = true;
                }
            }
            else
            {
                SetLabelNoCheck(record.Name.ToString());
            }

            _C6Ident = record.C6Ident;
            Description = record.Description.ToString().TrimEnd();

            // and the rest
            type = (KeyType)record.KeyType;
            unique = Convert.ToBool(record.AttributeUnique);
            primary = Convert.ToBool(record.AttributePrimary);
            caseAttribute = Convert.ToBool(record.AttributeCase);
            autoNumber = Convert.ToBool(record.AttributeAutoNum);
            exclude = Convert.ToBool(record.AttributeExclude);
            dontAutoPopulate = Convert.ToBool(record.DoNotAutoPopulate);
            orderOfPopulation = (PopulationOrderType)record.PopulationOrder;

            // Touching is re-enabled before the possible Update below, so the write-back behaves
            // like a normal edit.
            EnableTouching();

            // OnDisk is set before the Update below, since until then DoUpdate writes nothing.
            OnDisk = true;

            // Only a label corrected during upgrade is written back, and never into a read-only
            // dictionary.
            if (corrected && !DataDictionary.ReadOnly)
            {
                Update();
            }
        }
        /// <summary>
        /// Builds the record from the backing fields, the parent's Id and the audit data. Order is
        /// computed at the moment of the call, so the record stores the key's current 1-based
        /// position in its file.
        /// </summary>
        private Keys.Record ToRecord()
        {
            Keys.Record record = new Keys.Record();
            record.IdKey = Convert.ToClaString(Id);
            record.IdTable = Convert.ToClaString(Parent.Id);
            record.Name = Convert.ToClaString(Label);
			record.C6Ident = C6Ident;
            record.ExternalName = Convert.ToClaString(name);
            record.Description = Convert.ToClaString(shortDescription);
            record.KeyType = (byte)type;
            record.AttributeUnique = Convert.ToByte(unique);
            record.AttributePrimary = Convert.ToByte(primary);
            record.AttributeCase = Convert.ToByte(caseAttribute);
            record.AttributeAutoNum = Convert.ToByte(autoNumber);
            record.AttributeExclude = Convert.ToByte(exclude);
            record.DoNotAutoPopulate = Convert.ToByte(dontAutoPopulate);
            record.PopulationOrder = (byte)PopulationOrder;
            record.Order = Order;
            Audit.ToAuditGroup(record.Audit);

            return record;
        }

        /// <summary>
        /// Deletes the key record by its Id and then signals removal through OnRemoved.
        /// </summary>
        protected override void DoDelete()
        {
            DataDictionary.PhysicalFile.Keys.Delete(Convert.ToClaString(Id));
            OnRemoved();
        }


        /// <summary>
        /// Writes the key record at insertPosition first, then its comments and options, then the
        /// component list. OnDisk is set last, so DoUpdate writes nothing for this key until all of
        /// these steps have run.
        /// </summary>
        protected override void DoInsert()
        {
            Keys.Record record = this.ToRecord();
            DataDictionary.PhysicalFile.Keys.Insert(record, insertPosition);
            InsertCommentsAndOptions();
            KeyComponents.ToDisk();

            OnDisk = true;
        }

        protected internal override IndexedDataDictionaryTable Table
        {
            get
            {
                return DataDictionary.PhysicalFile.Keys;
            }
        }

        /// <summary>
        /// Does nothing until the key is on disk. If the comments and options or the component list
        /// report a change, Touch(this) runs before ToRecord, so whatever Touch updates on this
        /// item is captured in the record that is written.
        /// </summary>
        protected override void DoUpdate()
        {
            if (OnDisk)
            {
                if (UpdateCommentsAndOptions())
                    Touch(this);

                if (this.KeyComponents.UpateListToDisk())
                    Touch(this);

                Keys.Record record = ToRecord();
                DataDictionary.PhysicalFile.Keys.Update(record);
            }
        }
        #endregion

        /// <summary>
        /// Null when the parent is not a DDFile. TypeAllowedInKey and GetRelation rely on that to
        /// skip their checks.
        /// </summary>
        public DDFile ParentTable
        {
            get
            {
                return Parent as DDFile;
            }
        }


        #region DeepFind and DeepFindAddId Functions
        /// <summary>
        /// Looks for the Id in order: this key, then the base search, then the components. The last
        /// step reads KeyComponents and so loads the stored components if they are not loaded yet.
        /// </summary>
        public override DataDictionaryItem DeepFind(Guid id, DictionaryItemType t)
        {
            // do the base
            if (id == Id)
                return this;

            // now look in KeyComponents
            DataDictionaryItem itemFound = base.DeepFind(id, t);
            if (itemFound != null)
            {
                return itemFound;
            }

            return KeyComponents.DeepFind(id, t);
        }


        /// <summary>
        /// The visitor sees the key before its components, and the components in list order.
        /// </summary>
        internal override void Visit(Visitor visitor, object info)
        {
            base.Visit(visitor, info);

            foreach (DDKeyComponent component in this.KeyComponents)
            {
                component.Visit(visitor, info);
            }
        }
        #endregion

        #region Key Components

        /// <summary>
        /// Compares by field Id, not by label, and skips components that have no field assigned.
        /// </summary>
        internal bool FieldIsUsed(DDField field)
        {
            foreach (DDKeyComponent keyComponent in KeyComponents)
            {
                if (keyComponent.Field != null && keyComponent.Field.Id == field.Id)
                    return true;
            }

            return false;
        }



        public bool IsInRelation()
        {
            return GetRelation() != null;
        }
        
        /// <summary>
        /// Returns the first relation of the parent file that uses this key as its child key or its
        /// parent key, compared by Id. It returns null when there is no parent file, when that file
        /// has no DataDictionary, or when no relation matches.
        /// </summary>
        public DDRelation GetRelation()
        {
            if (ParentTable == null || ParentTable.DataDictionary == null)
                return null;

            foreach (DDRelation relation in ParentTable.Relations)
            {
                if ((relation.ChildKey != null && relation.ChildKey.Id == Id)
                    || (relation.ParentKey != null && relation.ParentKey.Id == Id))
                    return relation;
            }
            return null;
        }
        #endregion

        /// <summary>
        /// Every key type except DynamicIndex must have at least one component. Otherwise an
        /// InvalidItemException naming KeyComponents is thrown before the base checks run.
        /// </summary>
        public override void CheckState(bool recordValid)
        {
            if (this.KeyType != KeyType.DynamicIndex && KeyComponents.Count == 0)
            {
                throw new InvalidItemException(this, ResourceService.GetString("DorbeVo.DataDictionary.Keys.Exception.MustHaveComponents"), "KeyComponents");
            }
            base.CheckState(recordValid);
        }

        /// <summary>
        /// Builds display text whose parts are chosen by the flags. For example, key ByName with
        /// Name ascending and Date descending, type Key, with label, components and key type, gives
        /// "ByName (Name,-Date) - KEY". Primary is written before Unique, and a key that is both
        /// shows both.
        /// </summary>
        public string ToString(bool withLabel, bool withPrefix, bool withKeyType, bool withComponents, bool withUnique, bool withPrimary, bool withOtherAttributes, bool withDescription)
        {
            StringBuilder builder = new StringBuilder();
            if (withLabel)
            {
                if (withPrefix)
                {
                    builder.Append(ParentPrefix);
                }
                builder.Append(Label);
            }

            // The parentheses appear only when there are components. The separating space is added
            // only when a label was written before them.
            if (withComponents && this.KeyComponents.Count > 0)
            {
                if (withLabel)
                {
                    builder.Append(" ");
                }

                builder.Append("(");
                bool notFirst = false;
                foreach (DDKeyComponent keyComponent in this.KeyComponents)
                {
                    if (notFirst)
                        builder.Append(',');
                    else
                        notFirst = true;
                    if (!keyComponent.Ascending)
                        builder.Append('-');
                    builder.Append(keyComponent.Field.Label);
                }
                builder.Append(")");
            }

            // Both Index and DynamicIndex are shown as INDEX. The " - " separator is written even
            // when nothing precedes it.
            if (withKeyType)
            {
                builder.Append(" - ");
                switch (KeyType)
                {
                    case KeyType.Key:
                        builder.Append("KEY");
                        break;
                    case KeyType.Index:
                    case KeyType.DynamicIndex:
                        builder.Append("INDEX");
                        break;
                    case KeyType.Order:
                        builder.Append("ORDER");
                        break;
                }
            }

            if (withPrimary && primary)
            {
                builder.Append(" - Primary");
            }

            if (withUnique && AttributeUnique)
            {
                builder.Append(" - Unique");
            }

            if (withOtherAttributes)
            {
                if (AttributeAutoNum)
                {
                    builder.Append(" - Auto Number");
                }

                if (AttributeCase)
                {
                    builder.Append(" - Case Sensitive");
                }

                if (AttributeExclude)
                {
                    builder.Append(" - Exclude Nulls");
                }
            }

            if (withDescription && !string.IsNullOrEmpty(this.Description))
            {
                builder.Append(" - ");
                builder.Append(this.Description);
            }

            return builder.ToString();
        }

        #region To Code Strings

        /// <summary>
        /// Uses the field prefix form; see the three-argument overload.
        /// </summary>
        protected StringBuilder Struct(string label, int indent)
        {
            return Struct(label, indent, true);
        }

        /// <summary>
        /// Produces a Clarion KEY or INDEX declaration; an Order yields an empty builder.
        /// Components are separated by commas, with '-' before descending ones and written with or
        /// without the field prefix. PRIMARY or DUP, NAME, NOCASE and OPT follow. With a null or
        /// empty label, the text starts at the keyword.
        /// </summary>
        protected StringBuilder Struct(string label, int indent, bool withPrefix)
        {
            StringBuilder builder = null;

            if (string.IsNullOrEmpty(label))
            {
                builder = new StringBuilder();
            }
            else
            {
                // A non-empty label only decides that the line starts with this key's own Label,
                // padded to the indent column.
                builder = new StringBuilder(this.Label);

                // An indent of 0 means column 22, and a label too long for the column still gets
                // one space. For example, "ByName" (6 characters) is followed by 16 spaces, so KEY
                // starts at column 22. A 30-character label moves KEY to column 31.
                if (indent == 0)
                    indent = 22;

                if (indent < builder.Length + 1)
                {
                    indent = builder.Length + 1;
                }
                builder.Append(' ', indent - builder.Length);
            }

            switch (type)
            {
                case KeyType.Key:
                    builder.Append("KEY");
                    break;
                case KeyType.Index:
                case KeyType.DynamicIndex:
                    builder.Append("INDEX");
                    break;
                // Any other type returns a fresh empty builder, discarding a label already
                // written, so an Order produces no declaration text.
                default:
                    return new StringBuilder();
            }

            if (this.KeyComponents.Count > 0)
            {
                builder.Append('(');
                bool notFirst = false;
                foreach (DDKeyComponent keyComponent in this.KeyComponents)
                {
                    if (notFirst)
                        builder.Append(',');
                    else
                        notFirst = true;
                    if (!keyComponent.Ascending)
                        builder.Append('-');
                    if (withPrefix)
                    {
                        builder.Append(keyComponent.Field.ToString());
                    }
                    else
                    {
                        builder.Append(keyComponent.Field.Label);
                    }
                }
                builder.Append(')');
            }

            // Only a KEY gets PRIMARY or DUP, and PRIMARY takes the place of DUP. A non-unique,
            // non-primary KEY gets ",DUP", and an INDEX gets neither.
            if (primary && type == KeyType.Key)
            {
                builder.Append(',');
                builder.Append("PRIMARY");
            }
            else if (!unique && type == KeyType.Key)
            {
                builder.Append(',');
                builder.Append("DUP");
            }

            // AsQuotedString builds the quoted form of the external name placed inside NAME(...).
            if (!string.IsNullOrEmpty(ExternalName))
            {
                builder.Append(",NAME(");
                builder.Append(AsQuotedString(ExternalName));
                builder.Append(')');
            }

            // NOCASE is emitted when the key is not case-sensitive.
            if (!caseAttribute && type != KeyType.Order)
            {
                builder.Append(',');
                builder.Append("NOCASE");
            }

            if (this.AttributeExclude && type != KeyType.Order)
            {
                builder.Append(',');
                builder.Append("OPT");
            }

            return builder;
        }

        /// <summary>
        /// format and withId are not used; the key's own Label is always the label passed on.
        /// </summary>
        public override string ToDetailedString(int indent, DictionaryItemClipboardFormat format, bool withId)
        {
            return ToDetailedString(this.Label, indent, format);
        }

        /// <summary>
        /// The description is appended after " !", Clarion's comment marker, and the line is ended
        /// with a newline.
        /// </summary>
        private string ToDetailedString(string label, int indent, DictionaryItemClipboardFormat format)
        {
            StringBuilder builder = Struct(label, indent);
            if (!string.IsNullOrEmpty(this.Description))
            {
                builder.Append(" !");
                builder.Append(this.Description);
            }

            builder.AppendLine();
            return builder.ToString();
        }

        /// <summary>
        /// Orders are skipped entirely. type is written as the enum name, so a dynamic index
        /// appears as DynamicIndex, not INDEX. Descending components simply omit the ascending
        /// attribute, and duplicates="true" is written only for a key that is neither primary nor
        /// unique.
        /// </summary>
        internal void ToXML(System.Xml.XmlWriter writer)
        {
            if (type == KeyType.Order)
            {
                return;
            }

            writer.WriteStartElement("Key");
            writer.WriteAttributeString("label", Label);
            writer.WriteAttributeString("version", "1");
            writer.WriteAttributeString("compatible", "1");
            writer.WriteAttributeString("type", type.ToString());

            if (primary)
            {
                writer.WriteAttributeString("primary", "true");
            }
            else if(!unique)
            {
                writer.WriteAttributeString("duplicates", "true");
            }

            if(!caseAttribute)
            {
                writer.WriteAttributeString("nocase", "true");
            }
            if (this.AttributeExclude)
            {
                writer.WriteAttributeString("opt", "true");
            }

            if (!String.IsNullOrEmpty(ExternalName))
            {
                writer.WriteAttributeString("name", this.ExternalName);
            }

            foreach (DDKeyComponent kc in this.KeyComponents)
            {
                writer.WriteStartElement("Field");
                writer.WriteAttributeString("label", kc.Field.Label);

                if (kc.Ascending)
                {
                    writer.WriteAttributeString("ascending", "true");
                }

                writer.WriteEndElement();
            }

            writer.WriteEndElement();
        }
        #endregion


        /// <summary>
        /// Reports, without changing anything, what DriverChangedTo would do to this key under
        /// newDriver. It follows the same decision tree, so the two methods must be kept in step. A
        /// driver with Keys of 0 produces no report.
        /// </summary>
        internal override void DriverChangeEffects(ItemDeleteSideEffectsEventArgs e, FileDriver newDriver)
        {
            if(newDriver.Keys == 0)
            {
                return;
            }

            KeyType newType = KeyType;

            switch(KeyType)
            {
                // A dynamic index has no fallback type: if the driver lacks it, the only effect
                // reported is deletion.
                case KeyType.DynamicIndex:
                    if (!newDriver.Base.Supports(Design.KeyType.DynamicIndex))
                    {
                        e.Add(this, ResourceService.GetString("DorbeVo.DataDictionary.KeyComponent.Key.Delete"));
                        return;
                    }
                    break;
                // An unsupported Index falls back to Key, and an unsupported Key falls back to
                // Index. If neither is supported, deletion is reported. An Order is not in the
                // switch and keeps its type.
                case KeyType.Index:
                    if (!newDriver.Base.Supports(Design.KeyType.Index))
                    {
                        // Exception to what the driver sees, clarion uses columns to make index unique, driver does not care
                        
                        if (!newDriver.Base.Supports(Design.KeyType.Key))
                        {
                            e.Add(this, ResourceService.GetString("DorbeVo.DataDictionary.KeyComponent.Key.Delete"));
                            return;
                        }
                        else
                        {
                            e.Add(this, string.Format(ResourceService.GetString("DorbeVo.DataDictionary.DriverChanged.Key.TypeChanged"), KeyType.Key));
                            newType = KeyType.Key;
                        }
                    }
                    break;
                case KeyType.Key:
                    if (!newDriver.Base.Supports(Design.KeyType.Key))
                    {
                        if (!newDriver.Base.Supports(Design.KeyType.Index))
                        {
                            e.Add(this, ResourceService.GetString("DorbeVo.DataDictionary.KeyComponent.Key.Delete"));
                            return;
                        }
                        else
                        {
                            e.Add(this, string.Format(ResourceService.GetString("DorbeVo.DataDictionary.DriverChanged.Key.TypeChanged"), KeyType.Index));
                            newType = KeyType.Index;
                        }
                    }
                    break;
            }

            // The attribute checks use newType, the type the key would have after the fallback
            // above.
            if(!AttributeCase && !newDriver.Base.Supports(newType, Clarion.ASL.KeyAttribute.Case))
            {
                e.Add(this, string.Format(ResourceService.GetString("DorbeVo.DataDictionary.DriverChanged.Key.AttributeChanged"), "NOCASE"));
            }
            if(!AttributeUnique && !newDriver.Base.Supports(newType, Clarion.ASL.KeyAttribute.Unique))
            {
                e.Add(this, string.Format(ResourceService.GetString("DorbeVo.DataDictionary.DriverChanged.Key.AttributeChanged"), "DUP"));
            }
            if(AttributePrimary && !newDriver.Base.Supports(newType, Clarion.ASL.KeyAttribute.Primary))
            {
                e.Add(this, string.Format(ResourceService.GetString("DorbeVo.DataDictionary.DriverChanged.Key.AttributeChanged"), "PRIMARY"));
            }
            // The direction checks form an else-if chain, so at most one rule applies. With no
            // AscendMix support, components that differ from the first are flagged. For example,
            // [A asc, B desc, C asc] reports B as becoming Ascending.
            if(!newDriver.Base.Supports(newType, Clarion.ASL.KeyAttribute.Ascending))
            {
                foreach(DDKeyComponent component in KeyComponents)
                {
                    if(!component.Ascending)
                    {
                        e.Add(this, string.Format(ResourceService.GetString("DorbeVo.DataDictionary.DriverChanged.KeyComponent.OrderChanged"), component.Field.Name, "Ascending"));
                    }
                }
            }
            else if(!newDriver.Base.Supports(newType, Clarion.ASL.KeyAttribute.Descending))
            {
                foreach(DDKeyComponent component in KeyComponents)
                {
                    if(component.Ascending)
                    {
                        e.Add(this, string.Format(ResourceService.GetString("DorbeVo.DataDictionary.DriverChanged.KeyComponent.OrderChanged"), component.Field.Name, "Descending"));
                    }
                }
            }
            else if(!newDriver.Base.Supports(newType, Clarion.ASL.KeyAttribute.AscendMix) && KeyComponents.Count > 1)
            {
                DDKeyComponent first = KeyComponents[0];
                
                for(int index = 1; index < KeyComponents.Count; ++index)
                {
                    DDKeyComponent component = KeyComponents[index];
                    if(component.Ascending != first.Ascending)
                    {
                        e.Add(this, string.Format(ResourceService.GetString("DorbeVo.DataDictionary.DriverChanged.KeyComponent.OrderChanged"), component.Field.Name, (first.Ascending ? "Ascending" : "Descending")));
                    }
                }
            }
        }

        /// <summary>
        /// Applies the plan described by DriverChangeEffects. It either deletes the key and
        /// returns, or changes its type through the KeyType setter (touch plus KeyTypeChanged),
        /// then adjusts attributes and directions and finally updates the key.
        /// </summary>
        internal override void DriverChangedTo(FileDriver newDriver)
        {
            if(newDriver.Keys == 0)
            {
                return;
            }

            KeyType newType = KeyType;

            switch(KeyType)
            {
                case KeyType.DynamicIndex:
                    if (!newDriver.Base.Supports(Design.KeyType.DynamicIndex))
                    {
                        Delete();
                        return;
                    }
                    break;
                case KeyType.Index:
                    if (!newDriver.Base.Supports(Design.KeyType.Index))
                    {
                        // Exception to what the driver sees, Clarion uses columns to make index unique, driver does not care
                        
                        if (!newDriver.Base.Supports(Design.KeyType.Key))
                        {
                            Delete();
                            return;
                        }
                        else
                        {
                            KeyType = newType = KeyType.Key;
                        }
                    }
                    break;
                case KeyType.Key:
                    if (!newDriver.Base.Supports(Design.KeyType.Key))
                    {
                        if (!newDriver.Base.Supports(Design.KeyType.Index))
                        {
                            Delete();
                            return;
                        }
                        else
                        {
                            KeyType = newType = KeyType.Index;
                        }
                    }
                    break;
            }

            // These checks use newType, the type the key has after the switch, as
            // DriverChangeEffects does.
            if(!AttributeCase && !newDriver.Base.Supports(newType, Clarion.ASL.KeyAttribute.Case))
            {
                // Making the key case-sensitive drops NOCASE.
                AttributeCase = true;
            }
            if(!AttributeUnique && !newDriver.Base.Supports(newType, Clarion.ASL.KeyAttribute.Unique))
            {
                // Setting unique to true leaves primary as it is; primary is cleared separately by
                // the next check when it is not supported.
                AttributeUnique = true;
            }
            if(AttributePrimary && !newDriver.Base.Supports(newType, Clarion.ASL.KeyAttribute.Primary))
            {
                AttributePrimary = false;
            }
            if(!newDriver.Base.Supports(newType, Clarion.ASL.KeyAttribute.Ascending))
            {
                foreach(DDKeyComponent component in KeyComponents)
                {
                    if(!component.Ascending)
                    {
                        // Each changed component is written through its own Update as soon as it
                        // changes.
                        component.Ascending = true;
                        component.Update();
                    }
                }
            }
            else if(!newDriver.Base.Supports(newType, Clarion.ASL.KeyAttribute.Descending))
            {
                foreach(DDKeyComponent component in KeyComponents)
                {
                    if(component.Ascending)
                    {
                        component.Ascending = false;
                        component.Update();
                    }
                }
            }
            else if(!newDriver.Base.Supports(newType, Clarion.ASL.KeyAttribute.AscendMix) && KeyComponents.Count > 1)
            {
                DDKeyComponent first = KeyComponents[0];
                
                for(int index = 1; index < KeyComponents.Count; ++index)
                {
                    DDKeyComponent component = KeyComponents[index];
                    if(component.Ascending != first.Ascending)
                    {
                        // Every component is aligned to the first one's direction. For example,
                        // [desc, asc, desc] turns the second component into descending.
                        component.Ascending = first.Ascending;
                        component.Update();
                    }
                }
            }

            // Persists the key's new type and attributes; DoUpdate also writes the component list
            // when the key is on disk.
            Update();
        }

        #region IKey Members

        /// <summary>
        /// The explicit IKey members expose this key through the interface, mostly by forwarding to
        /// the public members. IsCaseSensitive maps to AttributeCase, ExcludesNulls to
        /// AttributeExclude and AutoNumber to AttributeAutoNum.
        /// </summary>
        ITable IKey.Table
        {
            get { return ParentTable; }
        }

        string INamedEntity.Name
        {
            get { return Name; }
        }

        string IKey.Label
        {
            get { return Label; }
        }

        string IKey.ExternalName
        {
            get { return ExternalName; }
        }

        bool IKey.DoNotAutoPopulate
        {
            get { return DoNotAutoPopulate; }
        }

        KeyType IKey.KeyType
        {
            get { return KeyType; }
        }

        bool IKey.AutoNumber
        {
            get { return AttributeAutoNum; }
        }

        bool IKey.IsCaseSensitive
        {
            get { return AttributeCase; }
        }

        bool IKey.ExcludesNulls
        {
            get { return AttributeExclude; }
        }

        bool IKey.Primary
        {
            get { return AttributePrimary; }
        }

        bool IKey.Unique
        {
            get { return AttributeUnique; }
        }

        /// <summary>
        /// Matches the field Name with exact string equality and skips components that have no
        /// field.
        /// </summary>
        bool IKey.Contains(string columnName)
        {
            foreach (DDKeyComponent component in KeyComponents)
            {
                if (component.Field != null && component.Field.Name == columnName)
                {
                    return true;
                }
            }
            return false;
        }

        bool IKey.Contains(IColumn column)
        {
            foreach (DDKeyComponent component in KeyComponents)
            {
                if (component.Field != null && component.Field.Id == column.Id)
                {
                    return true;
                }
            }
            return false;
        }

        bool IKey.Contains(Guid columnId)
        {
            foreach (DDKeyComponent component in KeyComponents)
            {
                if (component.Field != null && component.Field.Id == columnId)
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Returns the first component whose field Name equals componentName, or null when none
        /// does.
        /// </summary>
        IKeyComponent IKey.Component(string componentName)
        {
            foreach (DDKeyComponent component in KeyComponents)
            {
                if (component.Field != null && component.Field.Name == componentName)
                {
                    return component;
                }
            }
            return null;
        }

        /// <summary>
        /// Looks up by the component's own Id, whereas Contains(Guid) and IndexOf(Guid) match the
        /// field's Id.
        /// </summary>
        IKeyComponent IKey.Component(Guid componentId)
        {
            if (KeyComponents.Contains(componentId))
            {
                return KeyComponents[componentId];
            }
            return null;
        }

        /// <summary>
        /// An index at or past the end returns null instead of throwing.
        /// </summary>
        IKeyComponent IKey.Component(int componentIndex)
        {
            if (KeyComponents.Count > componentIndex)
            {
                return KeyComponents[componentIndex];
            }
            return null;
        }

        int IKey.ComponentsCount
        {
            get
            {
                return KeyComponents.Count;
            }
        }

        /// <summary>
        /// Returns the 0-based position of the first component whose field Id equals columnId, or
        /// -1 when none does. Order, by contrast, is 1-based.
        /// </summary>
        int IKey.IndexOf(Guid columnId)
        {
            int resultIndex = -1;
            int index = -1;

            foreach (DDKeyComponent component in KeyComponents)
            {
                index++;
                if (component.Field != null && component.Field.Id == columnId)
                {
                    resultIndex = index;
                    break;
                }
            }

            return resultIndex;
        }

        /// <summary>
        /// Resolves the name to a component and then searches by that component's column Id,
        /// returning -1 when the name is not found.
        /// </summary>
        int IKey.IndexOf(string columnName)
        {
            IKeyComponent component = (this as IKey).Component(columnName);

            if (component != null)
            {
                return (this as IKey).IndexOf(component.Column.Id);
            }
            else
            {
                return -1;
            }

        }

        /// <summary>
        /// Matching is by column Id, so any component over the same field gives the same index.
        /// </summary>
        int IKey.IndexOf(IKeyComponent keyComponent)
        {
            return (this as IKey).IndexOf(keyComponent.Column.Id);
        }


        /// <summary>
        /// The iterator runs lazily over the live list, so a caller that enumerates it sees the
        /// components as they are at that moment.
        /// </summary>
        IEnumerable<IKeyComponent> IKey.Components
        {
            get
            {
                // to support IKeys and IEnumerable<IKeyComponents>
                foreach (DDKeyComponent component in KeyComponents)
                {
                    yield return component;
                }
            }
        }

        /// <summary>
        /// Yields each component's Field as it is, including null for a component without a field.
        /// </summary>
        IEnumerable<IColumn> IKey.ComponentsColumn
        {
            get
            {
                // to support IKeys and IEnumerable<IKeyComponents>
                foreach (DDKeyComponent component in KeyComponents)
                {
                    yield return component.Field;
                }
            }
        }

        /// <summary>
        /// Parses a comma-separated list of names into components. Each trimmed name is tried
        /// directly, then as the text after its first ':', then, if it contains '.', as the text
        /// after the first '.' provided the part before it equals File.Name. Unresolved names are
        /// dropped, as are repeats. For example, "Cus:Name, Orders.Date, Name" on file Orders with
        /// fields Name and Date gives [Name, Date].
        /// </summary>
        IEnumerable<IKeyComponent> IKey.ComponentsFromString(string componentsStream)
        {
            List<IKeyComponent> components = new List<IKeyComponent>();

            string[] componentsCollection = componentsStream.Split(',');

            foreach (string componentName in componentsCollection)
            {
                string newComponentName = componentName.Trim();
                if (string.IsNullOrEmpty(newComponentName))
                {
                    continue;
                }

                IKeyComponent keyComponent = (this as IKey).Component(newComponentName);

                if (keyComponent == null && newComponentName.Contains(":"))
                {
                    // one to many expression
                    newComponentName = newComponentName.Split(new char[] { ':' }, 2)[1];

                    if (string.IsNullOrEmpty(newComponentName))
                    {
                        continue;
                    }

                    keyComponent = (this as IKey).Component(newComponentName);
                }
                if (keyComponent == null && newComponentName.Contains("."))
                {
                    // split the expression into the file and the column
                    string[] fileAndComponent = newComponentName.Split(new char[] { '.' }, 2);

                    // Only the file part is trimmed before it is compared with File.Name exactly.
                    // A different file name drops the entry.
                    if(fileAndComponent[0].Trim() != File.Name)
                    {
                        continue;
                    }

                    newComponentName = fileAndComponent[1];

                    if (string.IsNullOrEmpty(newComponentName))
                    {
                        continue;
                    }

                    keyComponent = (this as IKey).Component(newComponentName);
                }

                // Components already collected are skipped, so each appears once, in the order it
                // first occurs.
                if (keyComponent != null && !components.Contains(keyComponent))
                {
                    components.Add(keyComponent);
                }
            }

            return components;
        }

        /// <summary>
        /// Joins the column names with ',' and no spaces. Direction marks are not written, so
        /// ComponentsFromString can read the result back.
        /// </summary>
        string IKey.ComponentsToString(IEnumerable<IKeyComponent> componentsCollection)
        {
            bool notFirst = false;

            StringBuilder builder = new StringBuilder();
            foreach (IKeyComponent keyComponent in componentsCollection)
            {
                if (notFirst)
                {
                    builder.Append(',');
                }
                builder.Append(keyComponent.Column.Name);
                notFirst = true;
            }
            return builder.ToString();
        }

        string IKey.ComponentsToString()
        {
            return (this as IKey).ComponentsToString((this as IKey).Components);
        }

        bool IKey.IsInRelation()
        {
            return IsInRelation();
        }


        /// <summary>
        /// The four Struct-based members differ only in two ways. The label forms start with the
        /// padded label and the statement forms start at the keyword; the NoPrefix forms write
        /// field labels instead of Field.ToString().
        /// </summary>
        string IKey.KeyStructNoPrefix
        {
            get
            {
                StringBuilder builder = Struct(this.Label, 0, false);
                return builder.ToString();
            }
        }

        string IKey.KeyStruct
        {
            get
            {
                StringBuilder builder = Struct(this.Label, 0);
                return builder.ToString();
            }
        }

        string IKey.KeyStatementNoPrefix
        {
            get
            {
                StringBuilder builder = Struct(null, 0, false);
                return builder.ToString();
            }
        }

        string IKey.KeyStatement
        {
            get
            {
                StringBuilder builder = Struct(null, 0);
                return builder.ToString();
            }
        }

        /// <summary>
        /// Returns -1 when the key is not auto-numbered or when AutoNumberComponent finds no
        /// component; otherwise it returns that component's 0-based index.
        /// </summary>
        int IKey.AutoNumberComponentIndex
        {
            get
            {
                if (AttributeAutoNum)
                {
                    IKeyComponent component = (this as IKey).AutoNumberComponent;

                    if (component != null)
                    {
                        return (this as IKey).IndexOf(component);
                    }
                }

                return -1;
            }
        }

        /// <summary>
        /// For an auto-numbered key outside any relation, the last component is chosen, for example
        /// Seq in (CustId, Seq). Inside a relation, the first component whose field is not
        /// validated InFile is chosen. The result is null when no component qualifies or the key is
        /// not auto-numbered.
        /// </summary>
        IKeyComponent IKey.AutoNumberComponent
        {
            get
            {
                if (AttributeAutoNum)
                {
                    if ((this as IKey).IsInRelation()) //If key is in a relation, AutoNumber field cannot be ForeignKey
                    {
                        foreach (DDKeyComponent keyComponent in KeyComponents)
                        {
                            if (keyComponent.Field.ValidityChecks != FieldValidationType.InFile)
                            {
                                return keyComponent;
                            }
                        }
                    }
                    else if (KeyComponents.Count > 0)
                    {
                        return KeyComponents[KeyComponents.Count - 1];
                    }
                }
                return null;
            }
        }

        #endregion

        #region Disposal

        /// <summary>
        /// Handlers are removed and the list is disposed only if it was ever created, so disposing
        /// never forces the components to load.
        /// </summary>
        protected override void DoDispose()
        {
            if (components != null)
            {
                components.ItemAdded -= ComponentAdded;
                components.ItemRemoved -= ComponentRemoved;
                components.Dispose();
            }

            base.DoDispose();
        }

        #endregion
    }
}
