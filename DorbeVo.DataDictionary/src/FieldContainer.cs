/*
 * Holds the child fields of one data dictionary item, the owner. It creates their list on first
 * use and keeps a running total size of the children through list and field events. It also works
 * out the prefix text that child labels are qualified with, and loads child records from the
 * physical fields file. Loading goes InitFields, then AddField, which recurses into each nested
 * container record. After that, the NewField, RemovedField, SizeChanged and DataTypeChanged
 * handlers keep the total in step, and the Size setter reports each change through SizeHasChanged.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using Clarion;
using FieldType = DorbeVo.DataDictionary.Design.FieldType;
using IColumn = DorbeVo.DataDictionary.Design.IColumn;

namespace DorbeVo.DataDictionary
{
    internal class FieldContainer : IDisposable
    {
        /// <summary>
        /// Copied into the list only when InternalFields first creates it, so it must be set before
        /// the first access to the fields.
        /// </summary>
        private BaseDataDictionaryItemList<DDField>.InitListCallBackHandler cb;
        private UniqueDataDictionaryItemList<DDField> list;
        /// <summary>
        /// True only while the current list was made by this container and carries the NewField and
        /// RemovedField handlers; the setter unhooks them only in that case.
        /// </summary>
        private bool listOwnCreated;
        IFieldContainer parentContainer;
        Dictionary<string, string> childPrefixes;
        DDLabeledItem owner;
        string containerPrefix;
        /// <summary>
        /// Can be true with an empty containerPrefix when the parent container has a prefix.
        /// </summary>
        bool containerHasPrefix;
        bool childrenCanHavePrefix;
        /// <summary>
        /// Sum of FieldSize over children whose DataType is not Related, kept current by the event
        /// handlers below.
        /// </summary>
        ulong sz;

        internal BaseDataDictionaryItemList<DDField>.InitListCallBackHandler InitCallBack
        {
            set { cb = value; }
        }

        /// <summary>
        /// The getter creates the list on first access and hooks its add and remove events, so the
        /// size total starts counting from the first added child.
        /// </summary>
        private UniqueDataDictionaryItemList<DDField> InternalFields
        {
            get
            {
                if (list == null)
                {
                    list = new UniqueDataDictionaryItemList<DDField>(owner);
                    list.InitCallBack = cb;
                    list.ItemAdded += NewField;
                    list.ItemRemoved += RemovedField;
                    listOwnCreated = true;
                }
                return list;
            }
            // When replacing a self-created list, its handlers are removed and its schema cleared;
            // a list assigned here gets no handlers, so its adds and removes do not change Size.
            set
            {
                if (list != null && listOwnCreated)
                {
                    list.ItemAdded -= NewField;
                    list.ItemRemoved -= RemovedField;
                    if (list.Schema != null)
                        list.Schema = null;
                    listOwnCreated = false;
                }

                list = value;
            }
        }

        /// <summary>
        /// Make a FieldContainer from a parent and owner.
        /// </summary>
        /// <param name="parent">The <see cref="IFieldContainer"/> this one
        /// is inside of, if any.</param>
        /// <param name="owner">The <see cref="DDLabeledItem"/> this container
        /// will be attached to.</param>
        /// <param name="prefix">The prefix of the container</param>
        internal FieldContainer(IFieldContainer parent, DDLabeledItem owner, string prefix)
            : this(parent, owner, prefix, false)
        {
        }

        /// <summary>
        /// Make a FieldContainer from a parent and owner.
        /// </summary>
        /// <param name="parent">The <see cref="IFieldContainer"/> this one
        /// is inside of, if any.</param>
        /// <param name="owner">The <see cref="DDLabeledItem"/> this container
        /// will be attached to.</param>
        /// <param name="prefix">The prefix of the container</param>
        /// <param name="childrenCanHavePrefix">true if the container's children
        /// can have <see cref="Prefix"/>es</param>
        internal FieldContainer(IFieldContainer parent, DDLabeledItem owner, string prefix, bool childrenCanHavePrefix)
        {
            this.parentContainer = parent;
            this.childPrefixes = new Dictionary<string, string>();
            this.owner = owner;
            this.containerPrefix = prefix;
            // For example, prefix "" inside a parent whose HasPrefix is true still gives
            // containerHasPrefix true; prefix "" with no parent gives false.
            this.containerHasPrefix = !string.IsNullOrEmpty(containerPrefix) ||
                (parent != null && parent.HasPrefix);
            this.sz = 0;
            this.childrenCanHavePrefix = childrenCanHavePrefix;
        }

        /// <summary>
        /// Takes over the prefix state of other and rebuilds the children as copies owned by this
        /// container's owner. Adding each copy to Fields raises NewField when the list was created
        /// here.
        /// </summary>
        internal void Init(FieldContainer other, bool quiet)
        {
            this.childPrefixes = new Dictionary<string, string>();
            this.containerPrefix = other.Prefix;
            this.containerHasPrefix = other.HasPrefix;
            // The size starts at zero, and each child added afterwards raises NewField, which
            // adds its size. As a result, the copy's total becomes the sum of the children's sizes.
            this.sz = 0;

            foreach (var f in other.Fields)
            {
                this.Fields.Add((DDField)f.Copy(owner, quiet));
            }
        }

        internal string Prefix
        {
            get { return this.containerPrefix; }
            set
            {
                // A non-empty value throws InvalidPrefixException when the parent container does
                // not allow child prefixes. The owner's touch copy is taken before the change and
                // passed to Touch after it. Unlike the constructor, this setter derives
                // containerHasPrefix from the new value alone, so an empty value clears it even
                // under a prefixed parent.
                if (this.containerPrefix != value)
                {
                    DataDictionaryItem oldOwner = null;
                    if (!String.IsNullOrEmpty(value))
                    {
                        if (parentContainer != null &&
                            !parentContainer.ChildCanHavePrefix)
                        {
                            throw new InvalidPrefixException(owner);
                        }
                    }
                    if (owner != null)
                        oldOwner = owner.GetTouchCopy();
                    this.containerPrefix = value;
                    this.containerHasPrefix = !string.IsNullOrEmpty(containerPrefix);
                    if (owner != null)
                        owner.Touch(oldOwner);
                }
            }
        }

        /// <summary>
        /// Is set true if this container has a Prefix set in the file, even if it is empty,
        /// and false otherwise.
        /// </summary>
        /// <remarks>This is a little different than the normal meaning of HasPrefix because
        /// if the parent is PRE()'d then we have a prefix even if we do not specify one.</remarks>
        internal bool HasPrefix
        {
            get { return this.containerHasPrefix; }
            set
            {
                if (this.containerHasPrefix != value)
                {
                    // Requires a non-null owner, since both touch calls use it without a check.
                    var oldOwner = owner.GetTouchCopy();
                    this.containerHasPrefix = value;
                    owner.Touch(oldOwner);
                }
            }
        }

        internal string FieldPrefix
        {
            get
            {
                // With no parent container: owner label "CUS" and no prefix gives "CUS."; prefix
                // "CUS" gives "CUS:"; containerHasPrefix true with an empty prefix gives "".
                if (parentContainer == null)
                {
                    if (!containerHasPrefix && owner != null)
                        return owner.Label + ".";
                    else if (containerPrefix == String.Empty)
                        return String.Empty;
                    else
                        return containerPrefix + ":";
                }
                else if (parentContainer.HasPrefix)
                {
                    // Under a prefixed parent the prefixes chain, e.g. parent FieldPrefix "A:" and
                    // own prefix "B" gives "A:B:"; without an own prefix the parent's text is used
                    // unchanged.
                    if (containerHasPrefix && containerPrefix != String.Empty)
                        return parentContainer.FieldPrefix + containerPrefix + ":";
                    else
                        return parentContainer.FieldPrefix;
                }
                else
                {
                    // Under a parent without a prefix, only this container's own prefix counts;
                    // otherwise the owner's ParentPrefix followed by "." is used.
                    if (containerHasPrefix && containerPrefix != String.Empty)
                        return containerPrefix + ":";
                    else if (owner == null)
                        return String.Empty;
                    else
                        return owner.ParentPrefix + ".";
                }
            }
        }

        internal bool ChildCanHavePrefix
        {
            get { return childrenCanHavePrefix; }
        }

        /// <summary>
        /// An empty label is always reported unique. The item with currentItem's Id is skipped so
        /// it does not clash with itself. Labels compare case-insensitively with the invariant
        /// culture. Nested container fields are searched only when this container HasPrefix.
        /// </summary>
        internal bool LabelUnique(DDLabeledItem currentItem, string label)
        {
            if (label != String.Empty)
            {
                foreach (var field in InternalFields)
                {
                    if (currentItem == null || field.Id != currentItem.Id)
                    {
                        if (field.Label.Equals(label,
                                StringComparison.InvariantCultureIgnoreCase))
                            return false;
                        else if (field is DDContainerField && HasPrefix &&
                            !((DDContainerField)field).LabelUnique(currentItem, label))
                            return false;
                    }
                }
            }
            return true;
        }

        /// <summary>
        /// Only fields before the given field in list order are candidates, because the loop stops
        /// when it reaches that field. Related and BlobPointer fields are excluded, and with
        /// sizeLimited a candidate must be at least as large as the field. If the field is not in
        /// the list, every child is a candidate.
        /// </summary>
        internal DataDictionaryItemList<DDField> FieldsThatTheFieldCanBeOver(DDField field, bool sizeLimited)
        {
            DataDictionaryItemList<DDField> list = new DataDictionaryItemList<DDField>(owner);
            foreach (var thisField in InternalFields)
            {
                if (thisField.Id == field.Id)
                    break;
                else if (thisField.DataType != FieldType.Related &&
                    thisField.DataType != FieldType.BlobPointer &&
                        (thisField.FieldSize >= field.FieldSize || !sizeLimited))
                {
                    list.Add(thisField);
                }
            }
            return list;
        }

        internal DataDictionaryItemList<DDField> FieldsThatTheFieldCanBeOver(DDField field)
        {
            return FieldsThatTheFieldCanBeOver(field, true);
        }

        internal UniqueDataDictionaryItemList<DDField> Fields
        {
            get { return InternalFields; }
        }

        /// <summary>
        /// Skips top-level children that have an OverField set, but nested containers contribute
        /// all of their AllFields, including their own fields that sit over others.
        /// </summary>
        internal IEnumerable<IColumn> NetFields
        {
            get
            {
                foreach (var f in InternalFields)
                {
                    if (f.OverField == null)
                    {
                        yield return f;
                        if (f is IFieldContainer)
                        {
                            foreach (var lp in ((IFieldContainer)f).AllFields)
                            {
                                yield return lp;
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Depth-first pre-order: each container is yielded before its descendants.
        /// </summary>
        internal IEnumerable<DDField> AllFields
        {
            get
            {
                foreach (var f in InternalFields)
                {
                    yield return f;
                    if (f is IFieldContainer)
                    {
                        foreach (var lp in ((IFieldContainer)f).AllFields)
                        {
                            yield return lp;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Counts the same fields AllFields yields: direct children plus each nested container's
        /// recursive count.
        /// </summary>
        public int AllFieldsCount
        {
            get
            {
                int count = 0;

                count = InternalFields.Count;
                foreach (var f in InternalFields)
                {
                    if (f is IFieldContainer)
                    {
                        count += ((IFieldContainer)f).AllFieldsCount;
                    }
                }

                return count;
            }
        }

        /// <summary>
        /// Returns the first match in AllFields order. A match is either an exact GetName(parent)
        /// result or a label that equals case-insensitively under the current culture; a container
        /// is tested before its children are searched.
        /// </summary>
        internal DDField DeepFindAllFields(IFieldContainer parent, string label)
        {
            DDField field = null;

            foreach (var f in InternalFields)
            {
                if (f.GetName(parent) == label || f.Label.Equals(label, StringComparison.CurrentCultureIgnoreCase))
                {
                    field = f;
                    break;
                }
                else if (f is IFieldContainer)
                {
                    field = ((IFieldContainer)f).DeepFindAllFields(parent, label);
                    if (field != null)
                        break;
                }
            }

            return field;
        }

        internal DDField DeepFindAllFields(Guid id)
        {
            DDField field = null;

            foreach (var f in InternalFields)
            {
                if (f.Id == id)
                {
                    field = f;
                    break;
                }
                else if (f is IFieldContainer)
                {
                    field = ((IFieldContainer)f).DeepFindAllFields(id);
                    if (field != null)
                        break;
                }
            }

            return field;
        }

        public event EventHandler<PropertyChangedEventArgs<ulong>> SizeHasChanged;

        /// <summary>
        /// ForceInit runs the list's init callback first so that lazily loaded children have been
        /// added, and counted into sz, before the total is read.
        /// </summary>
        public ulong Size
        {
            get
            {
                InternalFields.ForceInit();
                return sz;
            }
            // The event carries old and new values and is raised before sz is stored, so handlers
            // reading Size during it still see the old total.
            set
            {
                if (sz != value)
                {
                    if (SizeHasChanged != null)
                        SizeHasChanged(this, new PropertyChangedEventArgs<ulong>(sz, value));
                    sz = value;
                }
            }
        }

        /// <summary>
        /// A record becomes a container field only when its type is GROUP, QUEUE or VIEW and its
        /// Reference is 0. The field is added to items before its children are fetched. Children
        /// are looked up by the record's (IdParent, IdField) pair and added recursively with the
        /// new container as their parent.
        /// </summary>
        private static void AddField(Fields.Record r, DDBaseFile file, DataDictionaryItem parent, FieldsFile fields, UniqueDataDictionaryItemList<DDField> items)
        {
            DDField field;
            if (DDContainerField.IsValidContainerType((int)r.DataType) && r.Reference == 0)
                field = new DDContainerField(parent, r);
            else
                field = new DDField(parent, r);
            items.Add(field);

            if (field is DDContainerField)
            {
                DDContainerField cf = (DDContainerField)field;
                Fields.Record[] fs = null;
                // Keep-track is pushed off for the bulk load and popped afterwards, so each
                // nesting level restores the setting it found.
                cf.Fields.PushKeepTrack(false);
                var fieldIndex = new KeyValuePair<ClaString, ClaString>(r.IdParent, r.IdField);
                fields.Fetch(ref fs, fieldIndex);

                foreach (var ff in fs)
                {
                    AddField(ff, file, field, fields, cf.Fields);
                }
                cf.Fields.PopKeepTrack();
            }
        }

        /// <summary>
        /// Top-level records are fetched with the parent's Id paired with the null guid, which
        /// separates them from nested records keyed by their containing field.
        /// </summary>
        internal static void InitFields(DataDictionaryItem parent, UniqueDataDictionaryItemList<DDField> items)
        {
            if (parent == null)
                throw new ArgumentNullException("parent");
            DDBaseFile file = parent as DDBaseFile;
            FieldsFile fields = parent.DataDictionary.PhysicalFile.Fields;
            Fields.Record[] fs = null;
            var id = new KeyValuePair<ClaString, ClaString>(Convert.ToClaString(parent.Id), Convert.nullGuid);
            fields.Fetch(ref fs, id);
            items.PushKeepTrack(false);
            foreach (var f in fs)
            {
                AddField(f, file, file, fields, items);
            }
            items.PopKeepTrack();
        }

        /// <summary>
        /// Compares by reference and recurses through nested containers, so a field at any depth is
        /// found.
        /// </summary>
        public static bool FieldIsInThisContainer(IFieldContainer container, DDField field)
        {
            foreach (DDField f in container.Fields)
            {
                if (f == field)
                    return true;
                IFieldContainer temp = f as IFieldContainer;
                if (temp != null && FieldIsInThisContainer(temp, field))
                    return true;
            }
            return false;
        }

        /// <summary>
        /// Subscribing here lets later size and type changes of the child adjust the total; Related
        /// fields add nothing.
        /// </summary>
        private void NewField(object sender, DataDictionaryEventArgs e)
        {
            var newField = (DDField)e.Item;
            newField.SizeHasChanged += this.SizeChanged;
            newField.DataTypeHasChanged += DataTypeChanged;
            if (newField.DataType != FieldType.Related)
                Size += newField.FieldSize;
        }

        private void RemovedField(object sender, DataDictionaryEventArgs e)
        {
            // Events raised by a list other than the current one are ignored, so an unhooked or
            // replaced list cannot change the total.
            if (sender == list)
            {
                var oldField = (DDField)e.Item;
                oldField.SizeHasChanged -= this.SizeChanged;
                oldField.DataTypeHasChanged -= DataTypeChanged;
                if (oldField.DataType != FieldType.Related)
                    Size -= oldField.FieldSize;
                oldField.ClearParentEventHandlers();
            }
        }

        private void SizeChanged(object sender, PropertyChangedEventArgs<ulong> e)
        {
            var field = (DDField)sender;
            if (field.DataType != FieldType.Related)
            {
                // For example, sz 30 with a child growing from 10 to 14 gives 34; assigning
                // through Size raises SizeHasChanged.
                Size = sz + e.Current - e.Old;
            }
        }

        /// <summary>
        /// A field leaving Related starts counting its FieldSize, and a field becoming Related
        /// stops counting it; other type changes leave the total alone.
        /// </summary>
        private void DataTypeChanged(object sender, PropertyChangedEventArgs<FieldType> e)
        {
            var field = (DDField)sender;
            if (e.Old == FieldType.Related)
                Size += field.FieldSize;
            else if (e.Current == FieldType.Related)
                Size -= field.FieldSize;
        }

        /// <summary>
        /// Asks each direct child in order to search itself and its descendants for a Field with
        /// that label, returning the first hit or null.
        /// </summary>
        public DDLabeledItem DeepFind(string label)
        {
            DDLabeledItem item = null;

            foreach (var field in InternalFields)
            {
                item = field.DeepFind(label, DictionaryItemType.Field);
                if (item != null)
                    break;
            }

            return item;
        }

        #region IDisposable Members

        public void Dispose()
        {
            // Nothing is disposed when the list was never created or assigned.
            if (list != null) list.Dispose();
        }

        #endregion
    }
}
