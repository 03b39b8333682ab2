using System;
using System.ComponentModel;
using DorbeVo.DataDictionary.Design;
using Clarion;
using ICSharpCode.Core;
using System.Collections.Generic;
using System.Reflection;

namespace DorbeVo.DataDictionary
{
    /// <summary>
    /// Class for Data Dictionary's Relation.
    /// </summary>
    public class DDRelation : DDLabeledItem, IRelation
    {
        protected override void AssignFrom(DataDictionaryItem itemCopied)
        {
            AssignDeclaredFields(typeof(DDRelation), this, itemCopied);
        }

        // Fields
        private DDFile parentDDFile;
        private DDFile childDDFile;
        private DDKey parentDDKey;
        private DDKey childDDKey;
        private MappingsList listOfParentMappings;
        private MappingsList listOfChildMappings;
        private RelationRIActionType _OnDelete;
        private RelationRIActionType _OnUpdate;


        /// <summary>
        /// Initializes a new instance of the <see cref="DDRelation"/> class.
        /// </summary>
        /// <param name="parent">The parent.</param>
        public DDRelation(DDDataDictionary parent)
            : base(parent)
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="DDRelation"/> class.
        /// </summary>
        /// <param name="parent">The parent.</param>
        /// <param name="record">The record.</param>
        public DDRelation(DDDataDictionary parent, Relations.Record record)
            : base(parent, Convert.ToGuid(record.IdRelation), record.Audit)
        {
            // Touching is suspended while the record is loaded, so setting files, keys and
            // constraints from disk does not mark the relation as changed.
            SuspendTouching();
            this.FromRecord(record);
            // Both mapping lists are built here, right after the keys are loaded from the record,
            // so that they are filled from the stored mappings and not later from whatever state
            // the keys are in at first access.
            this.ChildMappings.ForceInit();
            this.ParentMappings.ForceInit();
            EnableTouching();
        }

        /// <summary>
        /// DataDictionaryItem Name is Label
        /// </summary>
        public override string Name
        {
            get
            {
                return Label;
            }
        }

        /// <summary>
        /// Sets the label.
        /// </summary>
        private void SetLabel()
        {
            if (ParentFile != null && ChildFile != null)
            {
                // With parent "Customer" and child "Order", for example, the label is "Customer
                // <->> Order".
                SetLabelNoCheck(ParentFile.Label + " <->> " + ChildFile.Label);
            }
        }

        /// <summary>
        /// Compares this instance to another instance of <see cref="DataDictionaryItem"/>
        /// </summary>
        /// <param name="other">The item to compare.</param>
        /// <returns>
        ///   <br>-1 - Item 'other' is less than the current instance</br>
        ///   <br>0 - Item 'other' is equal to the current instance</br>
        ///   <br>1 - Item 'other' is greater than the current instance</br>
        /// </returns>
        public override int CompareTo(DataDictionaryItem other)
        {
            // The cast throws for anything that is not a DDRelation. Ordering is by parent label
            // and then by child label, and it needs both files to be non-null.
            DDRelation otherRelation = (DDRelation)other;

            int value = parentDDFile.Label.CompareTo(otherRelation.parentDDFile.Label);
            if (value == 0)
            {
                value = childDDFile.Label.CompareTo(otherRelation.childDDFile.Label);
            }
            return value;
        }

        /// <summary>
        /// Removes the event handlers.
        /// </summary>
        private void RemoveEventHandlers()
        {
            if (ParentFile != null)
            {
                ParentFile.ItemRemoved -= new EventHandler<DataDictionaryEventArgs>(this.FileRemoved);
                ParentFile.ItemRemovedSideEffectsEvent -= File_ItemRemovedSideEffects;
            }
            if (ChildFile != null)
            {
                ChildFile.ItemRemoved -= new EventHandler<DataDictionaryEventArgs>(this.FileRemoved);
                ChildFile.ItemRemovedSideEffectsEvent -= File_ItemRemovedSideEffects;
            }
            if (ParentKey != null)
            {
                // FileRemoved is also what AddKeyEvents attaches to keys, so removing a key
                // deletes the relation in the same way removing a file does.
                ParentKey.ItemRemoved -= new EventHandler<DataDictionaryEventArgs>(this.FileRemoved);
                ParentKey.ItemRemovedSideEffectsEvent -= File_ItemRemovedSideEffects;
            }
            if (ChildKey != null)
            {
                ChildKey.ItemRemoved -= new EventHandler<DataDictionaryEventArgs>(this.FileRemoved);
                ChildKey.ItemRemovedSideEffectsEvent -= File_ItemRemovedSideEffects;
            }

        }

        /// <summary>
        /// Files the removed.
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="e">The <see cref="DataDictionaryEventArgs"/> instance containing the event data.</param>
        private void FileRemoved(object sender, DataDictionaryEventArgs e)
        {
            // Handlers are removed before Delete so that removing further keys or files during the
            // delete cannot run this handler again for the same relation.
            this.RemoveEventHandlers();
            this.Delete();
        }

        /// <summary>
        /// Fires when file is being removed.
        /// Must list any dependencies and mark them to be removed.
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="e">The <see cref="DorbeVo.DataDictionary.ItemDeleteSideEffectsEventArgs"/> instance containing the event data.</param>
        void File_ItemRemovedSideEffects(object sender, ItemDeleteSideEffectsEventArgs e)
        {
            // The relation registers itself as a dependent item that will be removed along with
            // the file or key, and then adds its own side effects.
            e.Add(this, ResourceService.GetString("DorbeVo.DataDictionary.Relation.File.Delete"));
            DoRemoveSideEffects(e);
        }

        private void ParentKeyComponents_ItemAdded(object sender, DataDictionaryEventArgs e)
        {
            DDKeyComponent keycomponent = (DDKeyComponent)e.Item;
            if (keycomponent != null)
            {
                // For a parent mapping the field file is ChildFile and the key file is ParentFile,
                // matching the argument order used in RedoMappings. The new mapping starts with a
                // null field, which means it is not yet mapped.
                var map = new DDRelationMapping(this, Guid.NewGuid(), ChildFile, ParentFile, keycomponent, null, true);
                ParentMappings.Add(map);
            }

        }

        private void ParentKeyComponents_ItemMoved(object sender, DataDictionaryItemMovedEventArgs e)
        {
            if (ParentMappings != null)
            {
                // The mapping list is assumed to stay index-aligned with the key's components, so
                // the event's index picks the matching mapping.
                DDRelationMapping m = ParentMappings[e.Index];
                ParentMappings.MoveTo(e.NewIndex, m);
            }
        }

        private void ParentKeyComponents_ItemRemoved(object sender, DataDictionaryIndexedEventArgs e)
        {
            if (ParentMappings != null)
            {
                DDRelationMapping m = ParentMappings[e.Index];
                ParentMappings.Remove(m);
            }
        }


        private void ChildKeyComponents_ItemAdded(object sender, DataDictionaryEventArgs e)
        {
            DDKeyComponent keycomponent = (DDKeyComponent)e.Item;
            if (keycomponent != null)
            {
                var map = new DDRelationMapping(this, Guid.NewGuid(), ParentFile, ChildFile, keycomponent, null, false);
                ChildMappings.Add(map);
            }
        }

        private void ChildKeyComponents_ItemMoved(object sender, DataDictionaryItemMovedEventArgs e)
        {
            // Unlike the parent handlers, these do not check for null. Reading ChildMappings
            // builds the list lazily if it does not exist yet.
            DDRelationMapping m = ChildMappings[e.Index];
            ChildMappings.MoveTo(e.NewIndex, m);
        }

        private void ChildKeyComponents_ItemRemoved(object sender, DataDictionaryIndexedEventArgs e)
        {
            DDRelationMapping m = ChildMappings[e.Index];
            ChildMappings.Remove(m);
        }

        /// <summary>
        /// Handlers are removed from the old file before the field is reassigned, so a file that is
        /// no longer referenced cannot delete this relation. The label is rebuilt at the end, and
        /// it is only set once both files are present.
        /// </summary>
        private void SetupFile(ref DDFile file, DDFile value)
        {
            if (file != null)
            {
                file.ItemRemoved -= new EventHandler<DataDictionaryEventArgs>(this.FileRemoved);
                file.ItemRemovedSideEffectsEvent -= File_ItemRemovedSideEffects;
            }
            file = value;
            if (file != null)
            {
                file.ItemRemoved += new EventHandler<DataDictionaryEventArgs>(this.FileRemoved);
                file.ItemRemovedSideEffectsEvent += File_ItemRemovedSideEffects;
            }
            if (this.FileHasChanged != null)
            {
                this.FileHasChanged(this, null);
            }
            SetLabel();
        }


        /// <summary>
        /// The parent DDFile. aka Primary
        /// </summary>
        public DDFile ParentFile
        {
            get
            {
                return parentDDFile;
            }
            set
            {
                // Changing the parent file always clears the parent key, because a key from the
                // old file cannot belong to the new one. Touching is suspended so the key reset
                // and the file change count as a single touch against the copy taken first.
                if ((parentDDFile) != value)
                {
                    DataDictionaryItem copy = GetTouchCopy();
                    SuspendTouching();
                    this.ParentKey = null;
                    this.SetupFile(ref parentDDFile, value);
                    EnableTouching();
                    Touch(copy);
                }
            }
        }


        /// <summary>
        /// Occurs when the file has changed.
        /// </summary>
        public event EventHandler FileHasChanged;

        /// <summary>
        /// The child file. aka Foreign File
        /// </summary>
        public DDFile ChildFile
        {
            get
            {
                return childDDFile;
            }
            set
            {
                // The child side mirrors the parent setter: the child key is cleared before the
                // file changes, and both steps make up a single touch.
                if ((childDDFile) != value)
                {
                    DataDictionaryItem copy = GetTouchCopy();
                    SuspendTouching();
                    this.ChildKey = null;
                    this.SetupFile(ref childDDFile, value);
                    EnableTouching();
                    Touch(copy);
                }
            }
        }


        private void AddKeyEvents(DDKey key, EventHandler<DataDictionaryEventArgs> addfunc,
                                                EventHandler<DataDictionaryIndexedEventArgs> removefunc,
                                                EventHandler<DataDictionaryItemMovedEventArgs> movefunc)
        {
            // ForceInit runs before the handlers are attached, presumably so the component list is
            // loaded and its initial load does not raise ItemAdded into this relation.
            key.KeyComponents.ForceInit();
            key.KeyComponents.ItemAdded += addfunc;
            key.KeyComponents.ItemRemoved += removefunc;
            key.KeyComponents.ItemMoved += movefunc;
            key.ItemRemoved += new EventHandler<DataDictionaryEventArgs>(this.FileRemoved);
            key.ItemRemovedSideEffectsEvent += File_ItemRemovedSideEffects;
        }
        /// <summary>
        /// The file argument is not used. Both mapping lists are rebuilt whichever key changed, so
        /// every mapping gets a new Guid and any field mapping already chosen is lost.
        /// </summary>
        private void ProcessKey(DDKey value, ref DDKey key, DDFile file,
                                 EventHandler<DataDictionaryEventArgs> addfunc,
                                 EventHandler<DataDictionaryIndexedEventArgs> removefunc,
                                 EventHandler<DataDictionaryItemMovedEventArgs> movefunc)
        {
            DataDictionaryItem copy = GetTouchCopy();
            SuspendTouching();
            if (key != null)
            {
                key.KeyComponents.ItemAdded -= addfunc;
                key.KeyComponents.ItemRemoved -= removefunc;
                key.KeyComponents.ItemMoved -= movefunc;
                key.ItemRemoved -= new EventHandler<DataDictionaryEventArgs>(this.FileRemoved);
                key.ItemRemovedSideEffectsEvent -= File_ItemRemovedSideEffects;
            }
            // The new key must be assigned before RedoMappings, because the rebuild reads
            // ParentKey and ChildKey through the properties.
            key = value;

            // list of ParentMappings needs to be built regardless if key is null
            this.RedoMappings(this.ParentMappings, this.ParentKey, this.ChildFile, this.ParentFile, true);

            // list of ChildMappings needs to be built regardless if key is null
            this.RedoMappings(this.ChildMappings, this.ChildKey, this.ParentFile, this.ChildFile, false);

            if (key != null)
            {
                this.AddKeyEvents(key, addfunc, removefunc, movefunc);
            }
            else
            {
                // When either key is cleared, the OnDelete and OnUpdate rules are reset to None.
                this.ClearConstraints();
            }
            if (this.KeyHasChanged != null)
            {
                this.KeyHasChanged(this, null);
            }

            EnableTouching();
            Touch(copy);
        }

        /// <summary>
        /// Occurs when the key has changed.
        /// </summary>
        public event EventHandler KeyHasChanged;


        /// <summary>
        /// The Primary Key. aka Parent Key
        /// </summary>
        public DDKey ParentKey
        {
            get
            {
                return parentDDKey;
            }
            set
            {
                if (parentDDKey != value)
                {
                    ProcessKey(value, ref parentDDKey, ParentFile,
                            new EventHandler<DataDictionaryEventArgs>(ParentKeyComponents_ItemAdded),
                            new EventHandler<DataDictionaryIndexedEventArgs>(ParentKeyComponents_ItemRemoved),
                            new EventHandler<DataDictionaryItemMovedEventArgs>(ParentKeyComponents_ItemMoved));
                }
            }
        }


        /// <summary>
        /// The Foreign Key. aka Child Key
        /// </summary>
        public DDKey ChildKey
        {
            get
            {
                return childDDKey;
            }
            set
            {
                if (childDDKey != value)
                {
                    ProcessKey(value, ref childDDKey, ChildFile,
                            new EventHandler<DataDictionaryEventArgs>(ChildKeyComponents_ItemAdded),
                            new EventHandler<DataDictionaryIndexedEventArgs>(ChildKeyComponents_ItemRemoved),
                            new EventHandler<DataDictionaryItemMovedEventArgs>(ChildKeyComponents_ItemMoved));
                }
            }
        }

        private void MappingChanged(object sender, DataDictionaryItemChangedEventArgs e)
        {
            DoItemChanged(null);
        }

        private void MappingItemAdded(object sender, DataDictionaryEventArgs e)
        {
            DDRelationMapping map = (DDRelationMapping)e.Item;
            map.ItemChanged += new EventHandler<DataDictionaryItemChangedEventArgs>(this.MappingChanged);
        }

        private void MappingItemRemoved(object sender, DataDictionaryIndexedEventArgs e)
        {
            DDRelationMapping map = (DDRelationMapping)e.Item;
            map.ItemChanged -= new EventHandler<DataDictionaryItemChangedEventArgs>(this.MappingChanged);
        }


        /// <summary>
        /// Loads and adds all the mappings from DataDictionary into our list.
        /// </summary>
        DDRelationMapping[] LoadRelationMapping(bool isFromPrimaryMapping)
        {
            List<DDRelationMapping> tempMap = new List<DDRelationMapping>();
            DDRelationMapping tempDDRelationMap = null;
            Mappings.Record temp = null;
            byte MappingsType;
            DDKey relationKey = null;
            DDFile fieldFile = null; //file from which fields are based
            DDFile keyFile = null; //file from which keys are based
            if (isFromPrimaryMapping)
            {
                MappingsType = 0;  //Primary
                relationKey = ParentKey;
                fieldFile = ParentFile;
                keyFile = ChildFile;
            }
            else
            {
                MappingsType = 1;  //Foreign
                relationKey = ChildKey;
                fieldFile = ChildFile;
                keyFile = ParentFile;
            }
            // When any of the key, field file or key file is missing, the result is an empty array
            // and not null.
            if (relationKey != null && fieldFile != null && keyFile != null)
            {
                //The parent tab and child tab need to point to different objects. Loading the parent object twice was causing issues.
                foreach (DDKeyComponent tempDDKeyComponent in relationKey.KeyComponents)
                {
                    DDField tempDDField = null;
                    // The stored mapping is looked up by relation id, side (0 = primary, 1 =
                    // foreign) and key component id. When none is stored, a mapping is created
                    // with a new Guid and no field.
                    if (this.DataDictionary.PhysicalFile.Mappings.Fetch(ref temp, Convert.ToClaString(this.Id), MappingsType, Convert.ToClaString(tempDDKeyComponent.Id)))
                    {
                        if (!Convert.IsNullGuid(temp.IdField))
                        {
                            // The field is searched in keyFile, which is the opposite side's file:
                            // parent mappings point at child fields and child mappings point at
                            // parent fields.
                            tempDDField = keyFile.DeepFindAllFields(Convert.ToGuid(temp.IdField));
                        }
                        tempDDRelationMap = new DDRelationMapping(this, Convert.ToGuid(temp.IdMapping), keyFile, fieldFile, tempDDKeyComponent, tempDDField, isFromPrimaryMapping);
                    }
                    else
                    {
                        tempDDRelationMap = new DDRelationMapping(this, Guid.NewGuid(), keyFile, fieldFile, tempDDKeyComponent, null, isFromPrimaryMapping);
                    }
                    // LoadRelationMapping already subscribes MappingChanged here. Any mapping that
                    // later raises ItemAdded on the list is subscribed again through
                    // MappingItemAdded.
                    tempDDRelationMap.ItemChanged += MappingChanged;
                    tempMap.Add(tempDDRelationMap);
                }
            }
            return tempMap.ToArray();
        }

        /// <summary>
        /// Removes all the items in the list and builds it again with 
        /// the key we specify.
        /// </summary>
        /// <param name="maps">The list of mappings to rebuild</param>
        /// <param name="key">The key whose components are mapped</param>
        /// <param name="fieldFile">The file that the fields are based off</param>
        /// <param name="keyFile">The file that the key is based off</param>
        /// <param name="primaryMapping">Whether the mappings are primary mappings</param>
        void RedoMappings(MappingsList maps, DDKey key, DDFile fieldFile, DDFile keyFile, bool primaryMapping)
        {
            // Every existing mapping is discarded, including any field choices made on it. A null
            // key or a key with no components leaves the list empty.
            maps.RemoveAll();
            if (key != null && key.KeyComponents.Count > 0)
            {
                DDRelationMapping map = null;
                for (int i = 0; i < key.KeyComponents.Count; i++)
                {
                    map = new DDRelationMapping(this, Guid.NewGuid(), fieldFile, keyFile, key.KeyComponents[i], null, primaryMapping);
                    maps.Add(map);
                }
            }
        }

        /// <summary>
        /// Sets up list with parameter 'isPrimaryMapping'
        /// Did to reduce redundant code.
        /// </summary>
        MappingsList SetupMappingList(bool isFromPrimaryMapping)
        {
            DDRelationMapping[] mappings = LoadRelationMapping(isFromPrimaryMapping);
            MappingsList tmpMappingList = new MappingsList(this, mappings);
            tmpMappingList.ItemRemoved += MappingItemRemoved;
            tmpMappingList.ItemAdded += MappingItemAdded;
            return tmpMappingList;
        }

        /// <summary>
        /// Creates a list with all the parent mappings and fields they reference.
        /// </summary>
        public MappingsList ParentMappings
        {
            get
            {
                if (listOfParentMappings == null)
                {
                    listOfParentMappings = SetupMappingList(true);
                }
                return listOfParentMappings;
            }
        }

        /// <summary>
        /// Creates a list with all the child mappings and fields they reference
        /// </summary>
        public MappingsList ChildMappings
        {
            get
            {
                if (listOfChildMappings == null)
                {
                    listOfChildMappings = SetupMappingList(false);
                }
                return listOfChildMappings;
            }
        }

        /// <summary>
        /// Maps each mapping by the fields name.
        /// </summary>
        public void MapByName()
        {
            if (ParentFile != null)
            {
                // Each side's mappings are matched against the other side's file by name. The
                // opposite list's count is passed along, and MapByName decides how it uses it.
                ChildMappings.MapByName(ParentFile, ParentMappings.Count);
            }
            if (ChildFile != null)
            {
                ParentMappings.MapByName(ChildFile, ChildMappings.Count);
            }
        }

        /// <summary>
        /// Explicitly maps the mappings
        /// </summary>
        public void MapByOrder()
        {
            // Child mappings are matched first, taking the parent list as the reference, and then
            // parent mappings take the child list.
            ChildMappings.MapByOrder(ParentMappings);
            ParentMappings.MapByOrder(ChildMappings);
        }


        public Guid IdRelation
        {
            get
            {
                return this.Id;
            }
        }

        /// <summary>
        /// Clears the constraints.
        /// </summary>
        void ClearConstraints()
        {
            OnDelete = RelationRIActionType.None;
            OnUpdate = RelationRIActionType.None;
        }


        /// <summary>
        /// Raised after OnDelete changes and before Touch. OnUpdateChanged follows the same order.
        /// </summary>
        public event EventHandler OnDeleteChanged;

        public RelationRIActionType OnDelete
        {
            get
            {
                return _OnDelete;
            }
            set
            {
                if (_OnDelete != value)
                {
                    DataDictionaryItem copy = GetTouchCopy();
                    _OnDelete = value;
                    if (this.OnDeleteChanged != null)
                    {
                        this.OnDeleteChanged(this, null);
                    }
                    Touch(copy);
                }
            }
        }

        /// <summary>
        /// Occurs when the OnUpdate constraint changes.
        /// </summary>
        public event EventHandler OnUpdateChanged;

        /// <summary>
        /// Gets and sets Update Constraint.
        /// </summary>
        public RelationRIActionType OnUpdate
        {
            get
            {
                return _OnUpdate;
            }
            set
            {
                if (_OnUpdate != value)
                {
                    DataDictionaryItem copy = GetTouchCopy();
                    _OnUpdate = value;
                    if (this.OnUpdateChanged != null)
                    {
                        this.OnUpdateChanged(this, null);
                    }
                    Touch(copy);
                }
            }
        }

        /// <summary>
        /// Converts a RelationType to a string with the underlying description attribute.
        /// </summary>
        /// <param name="t">RelationType</param>
        /// <returns>Description of the RelationType t</returns>
        public static string TypeToName(RelationType t)
        {
            // Returns the DescriptionAttribute text of the enum member, or the member name when
            // the member has no description. For a value that is not a defined member, ToString
            // gives a number, and that number is returned as it is.
            MemberInfo[] memInfo = typeof(RelationType).GetMember(t.ToString());
            if (memInfo != null && memInfo.Length > 0)
            {
                object[] attrs = memInfo[0].GetCustomAttributes(typeof(DescriptionAttribute), false);
                if (attrs != null && attrs.Length > 0)
                {
                    return ((DescriptionAttribute)attrs[0]).Description;
                }
            }
            return t.ToString();
        }

        public override DictionaryItemType ItemType
        {
            get
            {
                return DictionaryItemType.Relation;
            }
        }



        public override string TypeName
        {
            get
            {
                return "Relationship";
            }
        }

        private void SetupMappingChangeEvents(MappingsList list)
        {
            foreach (DDRelationMapping tempRelationMap in list)
            {
                tempRelationMap.ItemChanged += MappingChanged;
            }
        }


        /// <summary>
        /// Creates a deep copy of this item (catching all refs properly)
        /// </summary>
        /// <returns>A copy of this item</returns>
        public override DataDictionaryItem Clone()
        {
            // The mapping lists are copied into new MappingsList objects owned by the copy, and
            // MappingChanged is hooked to the copy's mappings, so that changes raised through the
            // copy reach the copy. Touching is suspended while this is done.
            DDRelation myCopy = (DDRelation)base.Clone();
            myCopy.SuspendTouching();
            myCopy.listOfChildMappings = new MappingsList(myCopy, this.ChildMappings);
            myCopy.SetupMappingChangeEvents(myCopy.listOfChildMappings);
            myCopy.listOfParentMappings = new MappingsList(myCopy, this.ParentMappings);
            myCopy.SetupMappingChangeEvents(myCopy.listOfParentMappings);
            myCopy.EnableTouching();
            return myCopy;
        }

        /// <summary>
        /// Copies the references of 'itemCopied' to the current instance.
        /// </summary>
        /// <param name="itemCopied">The item from which the references should be copied.</param>
        protected override void CopyReferences(DataDictionaryItem itemCopied)
        {
            DDRelation relation = (DDRelation)itemCopied;
            // The parent file is set before the parent key, and the child file before the child
            // key, because setting a file clears its key. Assigning the mapping lists directly
            // afterwards replaces the lists that ProcessKey rebuilt with the copied item's own
            // lists.
            this.ParentFile = relation.ParentFile;
            this.ParentKey = relation.ParentKey;
            this.ChildFile = relation.ChildFile;
            this.ChildKey = relation.ChildKey;
            this.listOfChildMappings = relation.listOfChildMappings;
            this.listOfParentMappings = relation.listOfParentMappings;
            base.CopyReferences(itemCopied);
        }

        /// <summary>
        /// Both files rebuild their relation lists, so that the relation being removed is dropped
        /// from them before the base side effects run.
        /// </summary>
        internal override void DoRemoveSideEffects(ItemDeleteSideEffectsEventArgs deleteArgs)
        {
            if (parentDDFile != null)
            {
                parentDDFile.InitRelations();
            }
            if (childDDFile != null)
            {
                childDDFile.InitRelations();
            }
            base.DoRemoveSideEffects(deleteArgs);
        }

        /// <summary>
        /// Attaches the key component handlers for keys that FromRecord assigned directly. Calling
        /// it twice attaches every handler twice.
        /// </summary>
        internal void InitKeyEvents()
        {
            if (childDDKey != null)
                AddKeyEvents(childDDKey,
                    new EventHandler<DataDictionaryEventArgs>(ChildKeyComponents_ItemAdded),
                    new EventHandler<DataDictionaryIndexedEventArgs>(ChildKeyComponents_ItemRemoved),
                    new EventHandler<DataDictionaryItemMovedEventArgs>(ChildKeyComponents_ItemMoved));
            if (parentDDKey != null)
                AddKeyEvents(parentDDKey,
                    new EventHandler<DataDictionaryEventArgs>(ParentKeyComponents_ItemAdded),
                    new EventHandler<DataDictionaryIndexedEventArgs>(ParentKeyComponents_ItemRemoved),
                    new EventHandler<DataDictionaryItemMovedEventArgs>(ParentKeyComponents_ItemMoved));

        }

        void FromRecord(Relations.Record record)
        {
            using (new Tracer(this, "Loading relationship", false))
            {
                // remove unknown files,aliases, and keys
                // remove entire relationship if any are unknown

                try
                {
                    // Child and parent files are set up through SetupFile so the removal handlers
                    // are attached. An alias id, when present, replaces the table just set with
                    // the alias found in that table's Aliases.
                    SetupFile(ref childDDFile, (DDFile)Parent.DataDictionary.Tables[Convert.ToGuid(record.IdForeignTable)]);
                    if (!Convert.IsNullGuid(record.IdForeignAlias))
                    {
                        SetupFile(ref childDDFile, ChildFile.Aliases[Convert.ToGuid(record.IdForeignAlias)]);
                    }
                    SetupFile(ref parentDDFile, (DDFile)Parent.DataDictionary.Tables[Convert.ToGuid(record.IdPrimaryTable)]);
                    if (!Convert.IsNullGuid(record.IdPrimaryAlias))
                    {
                        SetupFile(ref parentDDFile, ParentFile.Aliases[Convert.ToGuid(record.IdPrimaryAlias)]);
                    }
                    if (!Convert.IsNullGuid(record.IdForeignKey))
                    {
                        // Keys are assigned to the fields directly, not through the properties, so
                        // ProcessKey does not run during load and rebuild the mappings with new
                        // ids. Key component events are attached later by InitKeyEvents.
                        childDDKey = childDDFile.Keys[Convert.ToGuid(record.IdForeignKey)];
                    }
                    if (!Convert.IsNullGuid(record.IdPrimaryKey))
                    {
                        parentDDKey = parentDDFile.Keys[Convert.ToGuid(record.IdPrimaryKey)];
                    }
                    // The stored byte is cast through int to the enum. A value outside the enum's
                    // defined members is kept as it is, without any check.
                    OnDelete = (RelationRIActionType)(int)record.OnDelete;
                    OnUpdate = (RelationRIActionType)(int)record.OnUpdate;
                }
                catch (IdNotFoundException)
                {
                    // A missing table, alias or key ends the load. Each side's label is looked up
                    // again on its own, so the message can name whichever side still exists and
                    // say "Unknown" for the other.
                    string tParent = "Unknown";
                    try
                    {
                        var tParentFile = Parent.DataDictionary.Tables[Convert.ToGuid(record.IdPrimaryTable)];
                        if (!Convert.IsNullGuid(record.IdPrimaryAlias))
                            tParent = ((DDFile)tParentFile).Aliases[Convert.ToGuid(record.IdPrimaryAlias)].Label;
                        else
                            tParent = tParentFile.Label;
                    }
                    catch (IdNotFoundException)
                    {
                        // Ignore file not found, report relation has been removed
                    }
                    string tChild = "Unknown";
                    try
                    {
                        var tChildFile = Parent.DataDictionary.Tables[Convert.ToGuid(record.IdForeignTable)];
                        if (!Convert.IsNullGuid(record.IdForeignAlias))
                            tChild = ((DDFile)tChildFile).Aliases[Convert.ToGuid(record.IdForeignAlias)].Label;
                        else
                            tChild = tChildFile.Label;
                    }
                    catch (IdNotFoundException)
                    {
                        // Ignore file not found, report relation has been removed
                    }
                    // The relation is deleted and the dictionary marked dirty only when the
                    // dictionary is writable. The exception is rethrown in both cases, so the
                    // caller still sees that the load failed.
                    if (!this.DataDictionary.ReadOnly)
                    {
                        this.DataDictionary.UpgradeCausedChange(this, "Relationship between " + tParent + " and " + tChild + " has been removed", "Corrupt Relationship");
                        this.Delete();
                        this.DataDictionary.IsDirty = true;
                    }
                    throw;
                }
            }
            // OnDisk is set only when the load succeeds, because the catch block always rethrows.
            OnDisk = true;
        }


        Relations.Record ToRecord()
        {
            Relations.Record record = new Relations.Record();
            record.IdRelation = Convert.ToClaString(IdRelation);
            // An alias is stored as its aliased table id together with its own id. A plain table
            // gets the null guid as its alias id. This method requires both files to be non-null.
            if (ParentFile is DDAlias)
            {
                record.IdPrimaryTable = Convert.ToClaString(((DDAlias)ParentFile).AliasedFile.Id);
                record.IdPrimaryAlias = Convert.ToClaString(ParentFile.Id);
            }
            else
            {
                record.IdPrimaryTable = Convert.ToClaString(ParentFile.Id);
                record.IdPrimaryAlias = Convert.nullGuid;
            }
            if (ChildFile is DDAlias)
            {
                record.IdForeignTable = Convert.ToClaString(((DDAlias)ChildFile).AliasedFile.Id);
                record.IdForeignAlias = Convert.ToClaString(ChildFile.Id);
            }
            else
            {
                record.IdForeignTable = Convert.ToClaString(ChildFile.Id);
                record.IdForeignAlias = Convert.nullGuid;
            }
            record.IdPrimaryKey = ParentKey == null ? Convert.nullGuid : Convert.ToClaString(ParentKey.Id);
            record.IdForeignKey = ChildKey == null ? Convert.nullGuid : Convert.ToClaString(ChildKey.Id);
            // The enum is narrowed to a byte for storage, so its values must fit in the range
            // 0–255.
            record.OnDelete = (byte)OnDelete;
            record.OnUpdate = (byte)OnUpdate;
            Audit.ToAuditGroup(record.Audit);
            return record;
        }

        #region Data
        protected override void DoDelete()
        {
            DataDictionary.PhysicalFile.Relations.Delete(Convert.ToClaString(IdRelation));
            OnRemoved();
        }

        protected override void DoInsert()
        {
            Relations.Record r = ToRecord();
            DataDictionary.PhysicalFile.Relations.Insert(r);
            InsertCommentsAndOptions();
            // Mappings are written after the relation record has been inserted.
            ParentMappings.ToDisk();
            ChildMappings.ToDisk();
            DataSaved();
            OnDisk = true;
        }

        protected override void DoUpdate()
        {
            // An item that was never inserted is not updated here.
            if (OnDisk)
            {
                // UpdateCommentsAndOptions runs both before and after the mapping writes. Any step
                // that reports a change touches the item before the relation record itself is
                // updated.
                if (UpdateCommentsAndOptions())
                    Touch(this);

                if (ParentMappings.UpateListToDisk())
                    Touch(this);

                if (ChildMappings.UpateListToDisk())
                    Touch(this);

                if (UpdateCommentsAndOptions())
                    Touch(this);

                Relations.Record r = ToRecord();
                DataDictionary.PhysicalFile.Relations.Update(r);
                DataSaved();
            }
        }

        protected internal override IndexedDataDictionaryTable Table
        {
            get
            {
                return DataDictionary.PhysicalFile.Relations;
            }
        }
        #endregion Data

        public override DataDictionaryItem DeepFind(Guid id, DictionaryItemType t)
        {
            if (id == this.Id)
            {
                return this;
            }
            // The search order is: the relation itself, then the base item, then parent mappings,
            // then child mappings. The first match found wins.
            DataDictionaryItem ret = base.DeepFind(id, t);
            if (ret != null)
            {
                return ret;
            }
            ret = ParentMappings.DeepFind(id, t);
            if (ret != null)
            {
                return ret;
            }
            return ChildMappings.DeepFind(id, t);
        }



        public bool IsFieldUsed(DDField field)
        {
            // A field counts as used only if it is a component of one of the two keys. Fields that
            // appear only in mappings are not checked.
            if ((ChildKey != null && ChildKey.FieldIsUsed(field)) || (ParentKey != null && ParentKey.FieldIsUsed(field)))
            {
                return true;
            }
            return false;
        }

        public override void CheckState(bool recordValid)
        {
            if (ParentFile == null)
            {
                // This resource key says "MustHaveChildFile" even though the check is on
                // ParentFile. The property name passed with it is "ParentFile".
                throw new InvalidItemException(this, ResourceService.GetString("DorbeVo.DataDictionary.Relationship.Exception.MustHaveChildFile"), "ParentFile");
            }
            if (ChildFile == null)
            {
                throw new InvalidItemException(this, ResourceService.GetString("DorbeVo.DataDictionary.Relationship.Exception.MustHaveChildFile"), "ChildFile");
            }
            // A relation is valid with only one of the two keys set.
            if (ParentKey == null && ChildKey == null)
            {
                throw new InvalidItemException(this, ResourceService.GetString("DorbeVo.DataDictionary.Relationship.Exception.MustHaveAKey"), "ParentKey");
            }
            // The relation passes if either side has at least one mapping and that side's first
            // mapping has a field. Only the first mapping on each side is looked at.
            if (ParentMappings.Count == 0 || ParentMappings[0].Field == null)
            {
                if (ChildMappings.Count == 0 || ChildMappings[0].Field == null)
                {
                    throw new InvalidItemException(this, ResourceService.GetString("DorbeVo.DataDictionary.Relationship.Exception.MustHaveAMapping"), "ChildMappings");
                }
            }

            base.CheckState(recordValid);
        }

        /// <summary>
        /// Determines whether [is one to many] [the specified file1].
        /// </summary>
        /// <param name="file1">The file1.</param>
        /// <param name="file2">The file2.</param>
        /// <returns>
        ///   <c>true</c> if [is one to many] [the specified file1]; otherwise, <c>false</c>.
        /// </returns>
        public static bool IsOneToMany(DDFile file1, DDFile file2)
        {
            // Only file1's relation list is searched. The result is true when file1 is the parent
            // and false when it is the child, and the first matching relation decides.
            foreach (DDRelation r in file1.Relations)
            {
                if (r.ParentFile == file1 && r.ChildFile == file2)
                {
                    return true;
                }
                else if (r.ChildFile == file1 && r.ParentFile == file2)
                {
                    return false;
                }
            }
            // It throws when no relation between the two files is found in file1's list. Callers
            // can use Exists to check first.
            throw new InvalidOperationException("files are not related");
        }

        public static bool Exists(DDFile file1, DDFile file2)
        {
            foreach (DDRelation r in file1.Relations)
            {
                if (r.ParentFile == file1 && r.ChildFile == file2 || r.ChildFile == file1 && r.ParentFile == file2)
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Indicates whether the requesting file is the one-to-many side of <paramref name="requestingTable"/>.
        /// </summary>
        /// <param name="requestingTable">The requesting table.</param>
        /// <returns>
        /// <c>true</c> if [is one to many] [the specified file1]; otherwise, <c>false</c>.
        /// </returns>
        public bool IsOneToMany(DDFile requestingTable)
        {
            // The comparison is by Name, not by reference, so different files that share a name
            // compare as equal. It requires ParentFile to be non-null.
            return this.ParentFile.Name == requestingTable.Name;
        }

        #region IRelation Members



        /// <summary>
        /// Indicates whether the <paramref name="requestingTableName"/> is the one-to-many side of a relation.
        /// </summary>
        /// <param name="requestingTableName">Name of the requesting table.</param>
        /// <returns>
        /// true if [is one to many] [the specified file1 name]; otherwise, false.
        /// </returns>
        public bool IsOneToMany(string requestingTableName)
        {
            return this.ParentFile.Name == requestingTableName;
        }

        bool IRelation.IsOneToMany(ITable requestingTable)
        {
            return this.IsOneToMany(requestingTable.Name);
        }

        ITable IRelation.Table
        {
            get { return this.ParentFile; }
        }

        IKey IRelation.TableKey
        {
            get { return ParentKey; }
        }

        System.Collections.Generic.IEnumerable<DorbeVo.DataDictionary.Design.IColumn> IRelation.TableKeyColumnLinks
        {
            get
            {
                // Each mapping's field is yielded as it is, so mappings that are not yet mapped
                // produce null entries.
                foreach (var mapping in this.ParentMappings)
                {
                    yield return mapping.Field;
                }
            }
        }

        IColumn IRelation.TableKeyColumnLink(IColumn tableKeyColumn)
        {
            DDKeyComponent keyComponent = null;
            // The lookup matches key components by field name, ignoring case. When several match,
            // the last one wins. It then returns the field of the mapping for that component, or
            // null when nothing matches. ChildKey must be non-null.
            foreach (DDKeyComponent component in ParentKey.KeyComponents)
            {
                if (component.Field.Name.Equals(tableKeyColumn.Name, StringComparison.OrdinalIgnoreCase))
                {
                    keyComponent = component;
                }
            }
            if (keyComponent != null)
            {
                foreach (DDRelationMapping map in ParentMappings)
                {
                    if (map.KeyComponent.Id == keyComponent.Id)
                    {
                        return map.Field;
                    }
                }
            }
            return null;
        }


        ITable IRelation.Relation
        {
            get { return ChildFile; }
        }

        IKey IRelation.RelationKey
        {
            get { return ChildKey; }
        }

        System.Collections.Generic.IEnumerable<DorbeVo.DataDictionary.Design.IColumn> IRelation.RelationKeyColumnLinks
        {
            get
            {
                foreach (var mapping in this.ChildMappings)
                {
                    yield return mapping.Field;
                }
            }
        }

        IColumn IRelation.RelationKeyColumnLink(IColumn relationKeyColumn)
        {
            DDKeyComponent keyComponent = null;
            // This mirrors TableKeyColumnLink, using the child key and child mappings. It throws
            // when ChildKey is null.
            foreach (DDKeyComponent component in ChildKey.KeyComponents)
            {
                if (component.Field.Name.Equals(relationKeyColumn.Name, StringComparison.OrdinalIgnoreCase))
                {
                    keyComponent = component;
                }
            }
            if (keyComponent != null)
            {
                foreach (DDRelationMapping map in ChildMappings)
                {
                    if (map.KeyComponent.Id == keyComponent.Id)
                    {
                        return map.Field;
                    }
                }
            }
            return null;
        }

        RelationRIActionType IRelation.DeleteConstraint
        {
            get { return this.OnDelete; }
        }

        RelationRIActionType IRelation.UpdateConstraint
        {
            get { return this.OnUpdate; }
        }

        System.Collections.Generic.IEnumerable<IRelationMapping> IRelation.TableMappings
        {
            get
            {
                foreach (IRelationMapping map in this.ParentMappings)
                {
                    yield return map;
                }
            }
        }

        System.Collections.Generic.IEnumerable<IRelationMapping> IRelation.RelationMappings
        {
            get
            {
                foreach (IRelationMapping map in this.ChildMappings)
                {
                    yield return map;
                }
            }
        }

        string IIdEntity.Description
        {
            get
            {
                return string.Empty;
            }
        }

        /// <summary>
        /// Shared static, empty instances are returned for every relation, so callers must not add
        /// to them.
        /// </summary>
        static Dictionary<string, string> emptyList = new Dictionary<string, string>();
        IEnumerable<KeyValuePair<string, string>> IDataDictionaryEntity.UserOptions
        {
            get
            {
                return emptyList;
            }
        }

        string IDataDictionaryEntity.UserOption(string optionName)
        {
            return null;
        }

        static List<IDataDictionaryComment> emptyComments = new List<IDataDictionaryComment>();
        IEnumerable<IDataDictionaryComment> IDataDictionaryEntity.Comments
        {
            get
            {
                return emptyComments;
            }
        }

        DateTime IDataDictionaryAudit.DateCreated
        {
            // Both audit dates throw whenever they are read through this interface.
            get { throw new Exception("The method or operation is not implemented."); }
        }

        DateTime IDataDictionaryAudit.DateChanged
        {
            get { throw new Exception("The method or operation is not implemented."); }
        }
        #endregion


        protected override void DoDispose()
        {
            // Handlers are detached on dispose, so files and keys no longer keep this relation
            // alive or delete it.
            this.RemoveEventHandlers();
            base.DoDispose();
        }

        /// <summary>
        /// The primary key's table label
        /// </summary>
        public string PrimaryKeyTableLabel
        {
            get
            {
                if (this.ParentFile != null)
                {
                    return this.ParentFile.Label;
                }
                return string.Empty;
            }
        }

        /// <summary>
        /// The primary key label
        /// </summary>
        public string PrimaryKeyLabel
        {
            get
            {
                
                if (this.ParentKey != null)
                {
                    return this.ParentKey.Label;
                }
                return string.Empty;
            }

        }

        /// <summary>
        /// The foreign key table label
        /// </summary>
        public string ForeingKeyTableLabel
        {
            get
            {
                if (this.ChildFile != null)
                {
                    return this.ChildFile.Label;
                }
                return string.Empty;
            }
        }

        /// <summary>
        /// The foreign key label
        /// </summary>
        public string ForeingKeyLabel
        {
            get
            {
                if (this.ChildKey != null)
                {
                    return this.ChildKey.Label;
                }
                return string.Empty;
            }
        }




        #region OnUpdate Properties

        /// <summary>
        /// Gets a value indicating whether [on update restrict].
        /// </summary>
        /// <value>
        /// 	<c>true</c> if [on update restrict]; otherwise, <c>false</c>.
        /// </value>
        public bool OnUpdateRestrict
        {
            get { return this.OnUpdate == RelationRIActionType.Restrict; }
        }

        /// <summary>
        /// Gets a value indicating whether [on update cascade].
        /// </summary>
        /// <value>
        /// 	<c>true</c> if [on update cascade]; otherwise, <c>false</c>.
        /// </value>
        public bool OnUpdateCascade
        {
            get { return this.OnUpdate == RelationRIActionType.Cascade; }
        }

        /// <summary>
        /// Gets a value indicating whether [on update clear].
        /// </summary>
        /// <value>
        /// 	<c>true</c> if [on update clear]; otherwise, <c>false</c>.
        /// </value>
        public bool OnUpdateClear
        {
            get { return this.OnUpdate == RelationRIActionType.Clear; }
        }

        /// <summary>
        /// Gets a value indicating whether [on update none].
        /// </summary>
        /// <value>
        /// 	<c>true</c> if [on update none]; otherwise, <c>false</c>.
        /// </value>
        public bool OnUpdateNone
        {
            get { return this.OnUpdate == RelationRIActionType.None; }
        }

        /// <summary>
        /// Gets a value indicating whether [on update restrict server].
        /// </summary>
        /// <value>
        /// 	<c>true</c> if [on update restrict server]; otherwise, <c>false</c>.
        /// </value>
        public bool OnUpdateRestrictServer
        {
            get { return this.OnUpdate == RelationRIActionType.RestrictServer; }
        }

        /// <summary>
        /// Gets a value indicating whether [on update cascade server].
        /// </summary>
        /// <value>
        /// 	<c>true</c> if [on update cascade server]; otherwise, <c>false</c>.
        /// </value>
        public bool OnUpdateCascadeServer
        {
            get { return this.OnUpdate == RelationRIActionType.CascadeServer; }
        }

        /// <summary>
        /// Gets a value indicating whether [on update clear server].
        /// </summary>
        /// <value>
        /// 	<c>true</c> if [on update clear server]; otherwise, <c>false</c>.
        /// </value>
        public bool OnUpdateClearServer
        {
            get { return this.OnUpdate == RelationRIActionType.ClearServer; }
        }

        #endregion OnUpdate Properties




        #region OnDelete Properties

        /// <summary>
        /// Gets a value indicating whether [on delete restrict].
        /// </summary>
        /// <value>
        /// 	<c>true</c> if [on delete restrict]; otherwise, <c>false</c>.
        /// </value>
        public bool OnDeleteRestrict
        {
            get { return this.OnDelete == RelationRIActionType.Restrict; }
        }

        /// <summary>
        /// Gets a value indicating whether [on delete cascade].
        /// </summary>
        /// <value>
        /// 	<c>true</c> if [on delete cascade]; otherwise, <c>false</c>.
        /// </value>
        public bool OnDeleteCascade
        {
            get { return this.OnDelete == RelationRIActionType.Cascade; }
        }

        /// <summary>
        /// Gets a value indicating whether [on delete clear].
        /// </summary>
        /// <value>
        /// 	<c>true</c> if [on delete clear]; otherwise, <c>false</c>.
        /// </value>
        public bool OnDeleteClear
        {
            get { return this.OnDelete == RelationRIActionType.Clear; }
        }

        /// <summary>
        /// Gets a value indicating whether [on delete none].
        /// </summary>
        /// <value>
        /// 	<c>true</c> if [on delete none]; otherwise, <c>false</c>.
        /// </value>
        public bool OnDeleteNone
        {
            get { return this.OnDelete == RelationRIActionType.None; }
        }

        /// <summary>
        /// Gets a value indicating whether [on delete restrict server].
        /// </summary>
        /// <value>
        /// 	<c>true</c> if [on delete restrict server]; otherwise, <c>false</c>.
        /// </value>
        public bool OnDeleteRestrictServer
        {
            get { return this.OnDelete == RelationRIActionType.RestrictServer; }
        }

        /// <summary>
        /// Gets a value indicating whether [on delete cascade server].
        /// </summary>
        /// <value>
        /// 	<c>true</c> if [on delete cascade server]; otherwise, <c>false</c>.
        /// </value>
        public bool OnDeleteCascadeServer
        {
            get { return this.OnDelete == RelationRIActionType.CascadeServer; }
        }

        /// <summary>
        /// Gets a value indicating whether [on delete clear server].
        /// </summary>
        /// <value>
        /// 	<c>true</c> if [on delete clear server]; otherwise, <c>false</c>.
        /// </value>
        public bool OnDeleteClearServer
        {
            get { return this.OnDelete == RelationRIActionType.ClearServer; }
        }

        #endregion OnDelete Properties
    }
}
