/*
 * Links one field of a file in a relation to one key component of another file, and stores that
 * link as a row of the dictionary's Mappings table. The constructor fixes the key component, both
 * files and the primary flag. Field can change later through its setter, MapByName or MapByOrder,
 * and every change goes through the setter. When the linked field is removed the mapping clears
 * Field. DoInsert, DoUpdate and DoDelete build a Mappings.Record with ToRecord and write it
 * through DataDictionary.PhysicalFile.Mappings.
 */
using System;
using Clarion;

namespace DorbeVo.DataDictionary {
    /// <summary>
    /// This class represents a relation maps.
    /// </summary>
    public class DDRelationMapping : DataDictionaryItem, DorbeVo.DataDictionary.Design.IRelationMapping {
        protected override void AssignFrom(DataDictionaryItem itemCopied)
        {
            AssignDeclaredFields(typeof(DDRelationMapping), this, itemCopied);
        }

        
        /// <summary>
        /// Constructs a new DDRelationMapping from an existing Mappings record,
        /// this constructor is the main one.
        /// </summary>
        /// <param name="parent"></param>
        /// <param name="fieldFile"></param>
        /// <param name="keyFile"></param>
        /// <param name="keyComponent"></param>
        /// <param name="field"></param>
        /// <param name="primary"></param>
        public DDRelationMapping (DDRelation parent, Guid id, DDFile fieldFile, DDFile keyFile, 
            DDKeyComponent keyComponent, DDField field, bool primary) : base(parent, id) {
            // The key component is set outside the suspended block and is never reassigned; only
            // its ItemRemoved subscription is dropped later.
            component = keyComponent;

            // The Field setter calls Touch, so the initial values are assigned while touching is
            // suspended, and touching is enabled again right after.
            SuspendTouching ();
            Field = field;
            this.fieldFile = fieldFile;
            this.keyFile = keyFile;
            partOfPrimaryMapping = primary;
            EnableTouching ();
            component.ItemRemoved += new EventHandler<DataDictionaryEventArgs>(KeyComponent_ItemRemoved);
        }

        //
        // Properties
        //
        /// <summary>
        /// Returns the destination file's component item.
        /// </summary>
        public DDKeyComponent KeyComponent {
            get {
                return component;
            }
        }
        public DDField Field {
            get {
                return mappedField;
            }
            // The ItemRemoved subscription follows the current field: it is detached from the old
            // field and attached to the new one. The touch copy is taken before the change and
            // passed to Touch after it. Assigning the same field again does nothing.
            set {
                if(mappedField != value) {
                    DataDictionaryItem touchCopy = GetTouchCopy ();
                    if (mappedField != null)
                        mappedField.ItemRemoved -= new EventHandler<DataDictionaryEventArgs>(Field_ItemRemoved);
                    mappedField = value;
                    if (mappedField != null)
                        mappedField.ItemRemoved += new EventHandler<DataDictionaryEventArgs>(Field_ItemRemoved);
                    Touch (touchCopy);
                }
            }
        }

        /// <summary>
        /// Returns true if the mapping is part of the definition of the secondary file's primary key.
        /// </summary>
        public bool IsPrimaryMapping {
            get {
                return partOfPrimaryMapping;
            }
        }

        //
        // Privates
        //
        private DDKeyComponent component;
        private DDFile fieldFile;
        private DDFile keyFile;
        private DDField mappedField;
        private bool partOfPrimaryMapping;

        private DDRelation ParentRelation {
            get {
                return Parent as DDRelation;
            }
        }

        public override int CompareTo (DataDictionaryItem other) {
            // Mappings are ordered like their key components. Comparing with an item that is not a
            // DDRelationMapping throws InvalidCastException from the cast.
            DDRelationMapping otherMap = (DDRelationMapping)other;
            return KeyComponent.CompareTo (otherMap.KeyComponent);
        }

        //
        // Component and destination file's field's event handlers
        //
        #region EventHandlers
        private void Field_ItemRemoved (object sender, DataDictionaryEventArgs e)
        {
            // The subscription is released and the mapping drops its reference to the removed
            // field.
            mappedField.ItemRemoved -= new EventHandler<DataDictionaryEventArgs>(Field_ItemRemoved);
            // Clearing through the setter also calls Touch, as any other change of Field does.
            Field = null;
        }
        private void KeyComponent_ItemRemoved (object sender, DataDictionaryEventArgs e)
        {
            // Only the subscription is dropped. The component reference is kept, so KeyComponent,
            // ToString and CompareTo go on using it.
            component.ItemRemoved -= new EventHandler<DataDictionaryEventArgs>(KeyComponent_ItemRemoved);
        }
        #endregion
        public override DictionaryItemType ItemType {
            get {
                return DictionaryItemType.Unknown;
            }
        }
        public override string ToString() {
            string fieldName;
            // Produces "source -> key"; for example, a field named CustId mapped to key field Id
            // gives "CustId -> Id". With no field, the left side is the localized NoLink text in
            // angle brackets.
            if (Field != null)
                fieldName = Field.GetName (fieldFile);
            else
                fieldName = "<" + ICSharpCode.Core.ResourceService.GetString ("DorbeVo.DataDictionary.RelationEditor.NoLink") + ">";
            return fieldName + " -> " + KeyComponent.Field.GetName (keyFile);
        }
        public void MapByName(DDFile relFile, int len) {
            // Matches by label: the key component field's Label is looked up among relFile's
            // fields, and Field becomes whatever Find returns.
            Field = relFile.Fields.Find (KeyComponent.Field.Label);
        }
        public void MapByOrder(DDRelationMapping map) {
            // Copies the key component field of another mapping into Field; a null map clears the
            // link.
            if (map != null) {
                Field = map.KeyComponent.Field;
            } else {
                Field = null;
            }
        }
        internal bool SelectMappingField (UniqueDataDictionaryItemList<DDField> fieldList) {
            return false;
        }
        private Mappings.Record ToRecord () {
            Mappings.Record result = new Mappings.Record ();
            result.IdMapping = Convert.ToClaString (Id);
            // A missing field or key component is written as Guid.Empty rather than being left
            // unset.
            if(Field != null)
                result.IdField = Convert.ToClaString (Field.Id);
            else
                result.IdField = Convert.ToClaString (Guid.Empty);
            if (KeyComponent != null)
                result.IdKeyComponent = Convert.ToClaString (KeyComponent.Id);
            else
                result.IdKeyComponent = Convert.ToClaString (Guid.Empty);
            result.IdRelation = Convert.ToClaString (Parent.Id);
            // Stored as 0 when the mapping is part of the primary mapping, and as 1 otherwise.
            result.IsFromPrimaryFile = IsPrimaryMapping ? (byte)0 : (byte)1;
            return result;
        }
        protected override void DoDelete() {
            // The row is deleted by Id before OnRemoved is called.
            DataDictionary.PhysicalFile.Mappings.Delete (Convert.ToClaString (Id));
            OnRemoved ();
        }
        protected override void DoInsert () {
            Mappings.Record record = ToRecord ();
            DataDictionary.PhysicalFile.Mappings.Insert (record);
            // OnDisk is set only after Insert returns, so an Insert that throws leaves it
            // unchanged.
            OnDisk = true;
        }
        protected override void DoUpdate () {
            Mappings.Record record = ToRecord ();
            try {
                DataDictionary.PhysicalFile.Mappings.Update (record);
            }
            catch (InvalidOperationException) {
                // An InvalidOperationException from Update makes the same record be inserted
                // instead, which also sets OnDisk.
                DoInsert ();
            }
        }
        protected internal override IndexedDataDictionaryTable Table {
            get {
                // This is the same table that DoInsert, DoUpdate and DoDelete write to.
                return DataDictionary.PhysicalFile.Mappings;
            }
        }
        #region IRelationMapping implementation
        public override string TypeName {
            get {
                return "Mapping";
            }
        }
        DorbeVo.DataDictionary.Design.IColumn DorbeVo.DataDictionary.Design.IRelationMapping.TableColumn {
            get {
                // May be null when the mapping has no linked field.
                return Field;
            }
        }
        DorbeVo.DataDictionary.Design.IColumn DorbeVo.DataDictionary.Design.IRelationMapping.KeyComponentColumn {
            get {
                return KeyComponent.Field;
            }
        }
        #endregion
    }
}
