using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Linq.Expressions;
using System.Reflection;

using Clarion;
using Clarion.RTL;

namespace LINQToFileProvider.QueryExtensions
{
    /// <summary>
    /// This class acts as a bridge between IQueryable best practices and a WinForms designer data provider.
    /// </summary>
    public class FileDataView<T> : CollectionBase, IFileDataView<T>, IBindingList, ITypedList
        where T : CGroup
    {
        #region Fields

        /// <summary>
        /// Underlying IQueryable.
        /// </summary>
        private IQueryable sourceQuery;

        /// <summary>
        /// An event to notify data changed.
        /// </summary>
        private ListChangedEventHandler onListChanged;

        /// <summary>
        /// An internal type descriptor for proper property listings in the WinForms designer.
        /// </summary>
        private CGroupTypeDescriptor descriptor;

        /// <summary>
        /// An auto-increment manager.
        /// </summary>
        private AutoIncrement.IAutoIncrementManager autoincManager;

        /// <summary>
        /// A validation manager.
        /// </summary>
        private Validation.IValidationManager validationManager;

        /// <summary>
        /// Current states of the records.
        /// </summary>
        private List<RecordState> recordStates = new List<RecordState>();

        /// <summary>
        /// Deleted records.
        /// </summary>
        private List<KeyValuePair<ClaString, CGroup>> deleted = new List<KeyValuePair<ClaString, CGroup>>();

        /// <summary>
        /// Inserted records.
        /// </summary>
        private Dictionary<CGroup, int> inserted = new Dictionary<CGroup, int>();

        /// <summary>
        /// Changed records.
        /// </summary>
        private Dictionary<RecordState, CGroup> changed = new Dictionary<RecordState, CGroup>();

        /// <summary>
        /// Temporary LOCAL list of the records because .NET strangely sychronizes both lists only on connecting BindingSource to DataGridView.
        /// </summary>
        private List<T> syncronized = new List<T>();

        /// <summary>
        /// Cached order operations.
        /// </summary>
        private Dictionary<string, Func<IEnumerable<T>, IOrderedEnumerable<T>>> cachedExpressions =
            new Dictionary<string, Func<IEnumerable<T>, IOrderedEnumerable<T>>>();

        /// <summary>
        /// Stores a sort direction per column.
        /// </summary>
        private Dictionary<string, ListSortDirection> columnSortDirections = new Dictionary<string, ListSortDirection>();

        /// <summary>
        /// A helper handler.
        /// </summary>
        private ListChangedEventArgs resetEvent = new ListChangedEventArgs(ListChangedType.Reset, -1);

        #endregion

        #region Construct

        /// <summary>
        /// Constructs the FileDataView
        /// </summary>
        /// <param name="sourceQuery">The underlying IQueryable.</param>
        /// <param name="records">Records.</param>
        internal FileDataView(IQueryable sourceQuery, IEnumerable<KeyValuePair<ClaString, CGroup>> records, AutoIncrement.IAutoIncrementManager autoincManager, Validation.IValidationManager validationManager)
        {
            this.autoincManager = autoincManager;

            this.validationManager = validationManager;

            this.sourceQuery = sourceQuery;

            this.Initialize(records, false);
        }

        /// <summary>
        /// Initializes the states of the records.
        /// </summary>
        /// <param name="records">Records.</param>
        internal void Initialize(IEnumerable<KeyValuePair<ClaString, CGroup>> records, bool notify)
        {
            // InnerList is cleared directly so no OnClear/OnClearComplete hooks run; ClearAll
            // resets the tracking lists by hand instead.
            InnerList.Clear();

            this.ClearAll();

            // The validator lookup is done only for the first record, and its result is applied to
            // every record, so all records are expected to share one runtime type.
            bool validatable = false;
            CGroup group = null;
            foreach (KeyValuePair<ClaString, CGroup> entity in records)
            {
                if (null == group && this.validationManager.HasValidator(entity.Value.GetType().ToString()))
                {
                    validatable = true;
                }
                group = entity.Value;

                if (validatable)
                {
                    group.__CLA___SetValidator(validationManager);
                }

                // Each loaded record reports its edits through OnRecordChanged, which is how
                // existing records get into the changed set.
                group.PropertyChanged += this.OnRecordChanged;
                this.InnerList.Add(group);
                this.syncronized.Add((T)group);
                // recordStates stays parallel to InnerList: entry i holds the stored position of
                // the record at list index i.
                this.recordStates.Add(new RecordState(entity.Key));
            }

            // The constructor passes false because no binding can be listening yet; a later reload
            // passes true so bound grids refresh.
            if (notify)
            {
                this.OnListChanged(this.resetEvent);
            }
        }

        #endregion

        internal IQueryable SourceQuery
        {
            get
            {
                return this.sourceQuery;
            }
        }

        /// <summary>
        /// Records an edit of an existing record so it can be saved later. Editing an auto-numbered
        /// field throws before anything is recorded.
        /// </summary>
        internal void OnRecordChanged(object sender, PropertyChangedEventArgs args)
        {
            CGroup entity = (CGroup)sender;

            // The position must be taken from InnerList because recordStates is indexed the same
            // way.
            int position = this.InnerList.IndexOf(entity);

            if (autoincManager.IsFieldAutoInc(typeof(T).ToString(), args.PropertyName))
            {
                throw new InvalidClarionOperationException("You can't modify field that was set for autoincrementing.");
            }

            // A record is tracked at most once. New records are skipped because they are saved as
            // insertions, which already carry all of their field values.
            if (changed.ContainsValue(entity) || inserted.ContainsKey(entity))
            {
                return; // Already being changed
            }

            RecordState recordState = this.recordStates[position];
            // The record is keyed by its RecordState, not its position, so a later sort does not
            // lose track of it.
            this.changed.Add(recordState, entity);
        }

        /// <summary>
        /// Commit is completed.
        /// </summary>
        /// <param name="insertedChanged">Changed positions of the inserted records.</param>
        public void OnCommitCompleted(Dictionary<int, ClaString> insertedChanged)
        {
            // After a commit, nothing is pending; only the states of newly saved records need
            // updating.
            deleted.Clear();
            changed.Clear();

            // Update states of the records
            foreach (KeyValuePair<int, ClaString> s in insertedChanged)
            {
                RecordState recordState = this.recordStates[s.Key];
                recordState.CurrentPosition = s.Value;

                CGroup entity = (CGroup)this.InnerList[s.Key];

                // Saved records are now existing ones, so their edits must reach OnRecordChanged
                // like loaded records.
                entity.PropertyChanged += new PropertyChangedEventHandler(this.OnRecordChanged);
            }

            this.inserted.Clear();
            this.OnListChanged(this.resetEvent);
        }

        #region IFileDataView

        /// <summary>
        /// Type of the records.
        /// </summary>
        public Type ListType
        {
            get
            {
                return typeof(T);
            }
        }

        /// <summary>
        /// Returns records for deletion.
        /// </summary>
        /// <returns>Records for deletion.</returns>
        public IEnumerable<KeyValuePair<ClaString, CGroup>> GetRecordsForDeletion()
        {
            return deleted;
        }

        /// <summary>
        /// Returns records for insertion.
        /// </summary>
        /// <returns>Records for insertion.</returns>
        public Dictionary<CGroup, int> GetRecordsForInsertion()
        {
            return inserted;
        }

        /// <summary>
        /// Returns changed records.
        /// </summary>
        /// <returns>Changed records.</returns>
        public IEnumerable<KeyValuePair<ClaString, CGroup>> GetChangedRecords()
        {
            // Positions are read from the RecordState when this is called, so they reflect any
            // updates made by OnCommitCompleted.
            List<KeyValuePair<ClaString, CGroup>> result = new List<KeyValuePair<ClaString, CGroup>>();
			
            foreach (KeyValuePair<RecordState, CGroup> c in changed)
            {
                result.Add(new KeyValuePair<ClaString, CGroup>(c.Key.CurrentPosition, c.Value));
            }

            return result;
        }

        /// <summary>
        /// Raises the ListChanged event.
        /// </summary>
        /// <param name="ev">A ListChangedEventArgs that contains the event data.</param>
        protected virtual void OnListChanged(ListChangedEventArgs ev)
        {
            if (onListChanged != null)
            {
                onListChanged(this, ev);
            }
        }

        /// <summary>
        /// Resets the states of the records after a call of IList.Clear method.
        /// </summary>
        protected override void OnClearComplete()
        {
            // Runs after IList.Clear, so all pending inserts, changes and deletes are discarded
            // rather than queued.
            this.ClearAll();

            this.OnListChanged(this.resetEvent);
        }

        /// <summary>
        /// Moves the stored indexes of pending inserts at or after a position.
        /// </summary>
        private void ShiftInserted(int from, int delta)
        {
            foreach (CGroup key in this.inserted.Keys.ToList())
            {
                if (this.inserted[key] >= from)
                {
                    this.inserted[key] += delta;
                }
            }
        }

        /// <summary>
        /// Clears the collection.
        /// </summary>
        private void ClearAll()
        {
            recordStates.Clear();
            deleted.Clear();
            inserted.Clear();
            changed.Clear();

            this.syncronized.Clear();
            this.columnSortDirections.Clear();
        }

        /// <summary>
        /// Registers the entity after a call of IList.Insert method.
        /// </summary>
        /// <param name="index">Inserted entity position.</param>
        /// <param name="value">Inserted entity.</param>
        protected override void OnInsertComplete(int index, object value)
        {
            CGroup entity = (CGroup)value;

            // A fresh state is inserted at the same index so recordStates stays parallel to
            // InnerList.
            this.recordStates.Insert(index, RecordState.NewState());
            // The value is the record's current index; inserts, removals and ApplySort keep it up to date.
            this.ShiftInserted(index, 1);
            this.inserted.Add(entity, index);
            this.syncronized.Add((T)value);

            bool validatable = false;
            if (this.validationManager.HasValidator(entity.GetType().ToString()))
            {
                entity.__CLA___SetValidator(validationManager);
                validatable = true;
            }

            // Types with auto-numbered fields need the change handler so edits to those fields are
            // rejected.
            if (autoincManager.ContainsAutoInc(typeof(T).ToString()))
            {
                validatable = true;
            }

            if (validatable)
            {
                // A new record that has neither a validator nor an auto-numbered field gets no
                // handler; its edits need no tracking because the whole record is inserted.
                entity.PropertyChanged += this.OnRecordChanged;
            }

            this.OnListChanged(new ListChangedEventArgs(ListChangedType.ItemAdded, index));
        }

        /// <summary>
        /// Registers the removal of the entity after a call of IList.Remove method.
        /// </summary>
        /// <param name="index">Position of the entity to be removed.</param>
        /// <param name="value">The entity to be removed.</param>
        protected override void OnRemoveComplete(int index, object value)
        {
            CGroup entity = (CGroup)value;

            // The record is removed from the sort source first, so it cannot reappear after a
            // later ApplySort.
            this.syncronized.Remove((T)value);

            this.ShiftInserted(index + 1, -1);

            // Just inserted case
            if (inserted.ContainsKey(entity))
            {
                inserted.Remove(entity);
                recordStates.RemoveAt(index);

                this.OnListChanged(new ListChangedEventArgs(ListChangedType.ItemDeleted, index));
                return;
            }

            // The state is read before RemoveAt, because the index refers to the list as it was
            // before removal.
            RecordState recordState = recordStates[index];
            deleted.Add(new KeyValuePair<ClaString, CGroup>(recordState.CurrentPosition, entity));
            recordStates.RemoveAt(index);

            // Remove record from changed if it exists there.
            if (changed.ContainsValue(entity))
            {
                this.changed.Remove(recordState);
            }

            this.OnListChanged(new ListChangedEventArgs(ListChangedType.ItemDeleted, index));
        }

        #endregion

        #region IBindingList

        /// <summary>
        /// Gets whether you can update items in the list.
        /// </summary>
        bool IBindingList.AllowEdit
        {
            get{ return true; }
        }

        /// <summary>
        /// Gets whether you can add items to the list using AddNew.
        /// </summary>
        bool IBindingList.AllowNew
        {
            get { return true; }
        }

        /// <summary>
        /// Gets whether you can remove items from the list, using Remove or RemoveAt.
        /// </summary>
        bool IBindingList.AllowRemove
        {
            get { return true; }
        }

        /// <summary>
        ///  Gets whether a ListChanged event is raised when the list changes or an item in the list changes.
        /// </summary>
        bool IBindingList.SupportsChangeNotification
        {
            get { return true; }
        }

        /// <summary>
        /// Gets whether the list supports searching using the Find method.
        /// </summary>
        bool IBindingList.SupportsSearching
        {
            get { return false; }
        }

        bool IBindingList.SupportsSorting
        {
            get { return true; }
        }

        /// <summary>
        /// Adds a new item to the list.
        /// </summary>
        /// <returns>The item that was added to the list.</returns>
        object IBindingList.AddNew()
        {
            // T must have a public parameterless constructor, or CreateInstance throws.
            object item = Activator.CreateInstance(typeof(T));
            this.List.Add(item);
            return item;
        }

        /// <summary>
        /// Gets whether the list is sorted.
        /// </summary>
        bool IBindingList.IsSorted
        {
            get { return true; }
        }

        /// <summary>
        /// Gets the direction of the sort.
        /// </summary>
        ListSortDirection IBindingList.SortDirection
        {
            get{ return ListSortDirection.Ascending; }
        }

        /// <summary>
        /// Gets the PropertyDescriptor that is being used for sorting.
        /// </summary>
        PropertyDescriptor IBindingList.SortProperty
        {
            get
            {
                if (this.InnerList != null && this.InnerList.Count > 0)
                {
                    return ((CGroup)InnerList[0]).GetDefaultProperty();
                }

                return null;
            }
        }

        /// <summary>
        /// Adds the PropertyDescriptor to the indexes used for searching.
        /// </summary>
        /// <param name="property">The PropertyDescriptor to add to the indexes used for searching.</param>
        void IBindingList.AddIndex(PropertyDescriptor property)
        {
            throw new NotSupportedException();
        }

        /// <summary>
        /// Sorts the list based on a PropertyDescriptor and a ListSortDirection.
        /// </summary>
        /// <param name="property">The PropertyDescriptor to sort by.</param>
        /// <param name="direction">One of the ListSortDirection values.</param>
        void IBindingList.ApplySort(PropertyDescriptor property, ListSortDirection direction)
        {
            // Only field descriptors from CGroupTypeDescriptor are expected; any other descriptor
            // type makes this cast throw.
            CFieldPropertyDescriptor field = (CFieldPropertyDescriptor)property;

            string fieldName = field.Name;

            // The sort direction alternates per column: the first sort on a field is ascending,
            // the next descending, and so on. The requested direction is not consulted.
            ListSortDirection nextDirection = ListSortDirection.Ascending;
            if (this.columnSortDirections.ContainsKey(fieldName))
            {
                nextDirection = this.columnSortDirections[fieldName];
            }
            else
            {
                this.columnSortDirections.Add(fieldName, nextDirection);
            }

            // Look into cache first
            string exprKey = typeof(T).GUID.ToString() + fieldName + nextDirection;
            Func<IEnumerable<T>, IOrderedEnumerable<T>> expr = null;
            if (this.cachedExpressions.ContainsKey(exprKey))
            {
                expr = this.cachedExpressions[exprKey];
            }
            else // No luck? build expression.
            {
                expr = BuildOrderBy(fieldName, nextDirection == ListSortDirection.Ascending);
                this.cachedExpressions.Add(exprKey, expr);
            }

            // Apply order
            IEnumerable<T> sorted = expr(this.syncronized);

            // Fix inner collections.
            ArrayList sortedGroups = new ArrayList();
            List<RecordState> updatedStates = new List<RecordState>();
            int newIndex = 0;
            foreach (T entity in sorted)
            {
                sortedGroups.Add(entity);
                // Each record's old index is looked up so its RecordState moves along with it.
                int oldIndex = this.InnerList.IndexOf(entity);

                RecordState recordState = this.recordStates[oldIndex];
                updatedStates.Add(recordState);

                if (this.inserted.ContainsKey(entity))
                {
                    // Pending inserts remember their new index so the insert map matches the
                    // reordered list.
                    this.inserted[entity] = newIndex;
                }

                newIndex++;
            }

            // Setup internal collections.
            this.InnerList.Clear();
            this.InnerList.AddRange(sortedGroups);

            this.recordStates.Clear();
            // Rebuilt in the sorted order, so recordStates stays parallel to InnerList.
            this.recordStates.AddRange(updatedStates);

            // Update direction.
            this.columnSortDirections[fieldName] = nextDirection == ListSortDirection.Ascending ? ListSortDirection.Descending : ListSortDirection.Ascending;

            this.OnListChanged(this.resetEvent);
        }

        public event ListChangedEventHandler ListChanged
        {
            add { this.onListChanged += value; }
            remove { this.onListChanged -= value; }
        }

        /// <summary>
        /// Helper method to build OrderBy expression.
        /// </summary>
        /// <param name="property">Property name.</param>
        /// <param name="ascending">Is ascending.</param>
        /// <returns>OrderBy expression as a delegate.</returns>
		private static Func<IEnumerable<T>, IOrderedEnumerable<T>> BuildOrderBy(string property, bool ascending)
		{
			ParameterExpression param1 = Expression.Parameter(typeof(T), "recordObject");
			ParameterExpression param2 = Expression.Parameter(typeof(IEnumerable<T>), "enumeratedRecord");
			Expression prop = Expression.PropertyOrField(param1, property);
			LambdaExpression func = Expression.Lambda(prop, param1);

			var expr =
				Expression.Call(typeof(Enumerable),
								ascending ? "OrderBy" : "OrderByDescending",
								new[] { typeof(T), func.Body.Type },
								param2, func);

			return Expression.Lambda<Func<IEnumerable<T>, IOrderedEnumerable<T>>>(expr, param2).Compile();
		}

        int IBindingList.Find(PropertyDescriptor property, object key)
        {
            throw new NotSupportedException();
        }

        /// <summary>
        /// Removes the PropertyDescriptor from the indexes used for searching.
        /// </summary>
        /// <param name="property">The PropertyDescriptor to remove from the indexes used for searching.</param>
        void IBindingList.RemoveIndex(PropertyDescriptor property)
        {
            throw new NotSupportedException();
        }

        /// <summary>
        /// Removes any sort applied with ApplySort.
        /// </summary>
        void IBindingList.RemoveSort()
        {
            throw new NotSupportedException();
        }

        #endregion
        
        #region ITypedList

        public string GetListName(PropertyDescriptor[] listAccessors)
        {
            return null;
        }

        /// <summary>
        /// The descriptor is built once, from a throwaway instance of T, and reused for every call.
        /// </summary>
        public PropertyDescriptorCollection GetItemProperties(PropertyDescriptor[] listAccessors)
        {
            if (this.descriptor == null)
            {
                T g = (T)Activator.CreateInstance(typeof(T));
                // The validating descriptor also lets the designer query errors through
                // IDataErrorInfo.
                this.descriptor = new CGroupTypeDescriptorValidator(typeof(T), g, validationManager);
            }

            return this.descriptor.GetProperties();
        }

        #endregion
    }
}
