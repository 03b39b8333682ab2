/*
 * Groups fields drawn from other structures under one name, without a table of its own. Inserts
 * and updates are not stored but passed on to FieldChanged subscribers. Moves go to the base first
 * and are then announced through FieldMoved, and a delete removes the field from its own parent
 * container. Setting Schema also passes the value to the field list, the database members throw,
 * and only fields stored in the dictionary appear in the detailed text.
 */
using System;
using System.Collections.Generic;
using System.Text;
using DorbeVo.DataDictionary.Design;

namespace DorbeVo.DataDictionary.Schema
{
    /// <summary>
    /// A list of fields taken from various structures.
    /// This itself can only have fiedls on it - so INested and IFile are not implemented.
    /// </summary>
    public class FieldList : DDBaseFile
    {
        bool localData;
        IFieldContainer parentContainer;
        public FieldList(IFieldContainer parent, FileSchema schema, string name, bool local)
            : base(null)
        {
            localData = local;
            parentContainer = parent;
            SetLabelNoCheck(name);
            InitialiseFieldList = null;
            // Set last, through the override that also hands the schema to Fields when Fields
            // exists.
            Schema = schema;
        }

        public bool IsLocal
        {
            get { return localData; }
        }

        public override string FieldPrefix
        {
            get { return String.Empty; }
        }

        public override bool ChildCanHavePrefix
        {
            get { return true; }
        }

        /// <summary>
        /// Does nothing, because FieldPrefix is always empty.
        /// </summary>
        public override void CreateUniquePrefix()
        {
        }

        public override int Order
        {
            get { return 1; }
        }

        #region Parent Container Change Event Handler
        internal override void InsertField(DDField fld)
        {
            // Just pass to the managed field container UpdateField
            UpdateField(fld);
        }

        public event EventHandler<DataDictionaryItemChangedEventArgs> FieldChanged;
        /// <summary>
        /// The same field is passed as both event arguments; when there are no subscribers, the
        /// change is simply dropped.
        /// </summary>
        internal override void UpdateField(DDField fld)
        {
            if (FieldChanged != null)
                FieldChanged.Invoke(this, new DataDictionaryItemChangedEventArgs(fld, fld));
        }

        internal override void DeleteField(DDField fld)
        {
            // Removes the field from its own parent, which must be an IFieldContainer, rather than
            // from this list.
            IFieldContainer parent = (IFieldContainer)fld.Parent;
            parent.Fields.Remove(fld);
        }

        #endregion

        #region Move Field Event handler
        public event EventHandler<FieldMovedEventArgs> FieldMoved;
        public override void MoveTo(DataDictionaryItem item, DataDictionaryItem parent, int pos)
        {
            // The base move runs first, so FieldMoved handlers see the field already at its new
            // position; parent must be an IFieldContainer for the cast to succeed.
            base.MoveTo(item, parent, pos);
            if (FieldMoved != null)
                FieldMoved.Invoke(this, new FieldMovedEventArgs(item, (IFieldContainer)parent, pos));
        }
        #endregion


        public override FileSchema Schema
        {
            set
            {
                base.Schema = value;
                // Fields may still be null when this runs, so it is checked before the schema is
                // passed on.
                if (Fields != null) Fields.Schema = value;
            }
        }

        public override DictionaryItemType ItemType
        {
            get { return DictionaryItemType.Unknown; }
        }

        #region Database Methods
        public override string TypeName
        {
            get { return "FieldList"; }
        }

        protected override void AssignFrom(DataDictionaryItem itemCopied)
        {
            throw new NotImplementedException();
        }

        protected override void DoDelete()
        {
            throw new NotImplementedException();
        }

        protected override void DoInsert()
        {
            throw new NotImplementedException();
        }

        protected override void DoUpdate()
        {
            throw new NotImplementedException();
        }

        protected internal override IndexedDataDictionaryTable Table
        {
            get { throw new InvalidOperationException(); }
        }
        #endregion

        public override string ToDetailedString(int indent, DictionaryItemClipboardFormat format, bool withId)
        {
            UniqueDataDictionaryItemList<DDField> flds = Fields;
            StringBuilder str = new StringBuilder();
            foreach (DDField f in flds)
            {
                // Fields stored anywhere other than the dictionary are skipped, so a list with no
                // dictionary fields yields an empty string.
                if (f.Location == DataStorageLocation.Dictionary)
                {
                    str.Append(f.ToDetailedString(indent, format, withId));
                }
            }
            return str.ToString();
        }
    }
}
