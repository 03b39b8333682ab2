using System;
using System.Collections.Generic;

namespace DorbeVo.DataDictionary.Design
{
    /// <summary>
    /// Stores fields found in a source
    /// </summary>
    public class DataFieldList : IDataFieldList, IDisposable
    {
        /// <summary>
        /// True when this object created the list and may clear it on Dispose or replacement; false
        /// when the list was handed in through StoredData.
        /// </summary>
        bool autoClear;
        List<DataField> list;

        /// <summary>
        /// Creates a new, empty set of fields
        /// </summary>
        public DataFieldList()
        {
            list = new List<DataField>();
            autoClear = true;
        }

        /// <summary>
        /// Creates a new list of fields passing ownership for the list to this object
        /// </summary>
        /// <param name="storedData"></param>
        public DataFieldList(List<DataField> storedData)
        {
            if (storedData == null)
            {
                list = new List<DataField>();
                autoClear = true;
            }
            else
            {
                // The passed-in list is taken as-is, not copied, so outside changes to it bypass
                // ListChanged. autoClear stays at its default of false, so this object never
                // clears a list it was given.
                list = storedData;
                // Add the magic for managed fields
                foreach (DataField fld in list)
                {
                    AttachToChanged(fld);
                }
            }
        }

        // This is for controlles due to the design of CODEGEN/DATAMODEL
        private void AttachToChanged(DataField fld)
        {
            // Every nested level is wired to this list, so a property change deep inside a group
            // raises ListChanged at the top level.
            fld.PropertyChanged += new System.EventHandler(FieldPropertyChanged);
            if (fld.IsContainer)
            {
                fld.ContainedFields.ListChanged += new EventHandler(FieldPropertyChanged);
                foreach (DataField child in fld.ContainedFields.StoredData)
                {
                    AttachToChanged(child);
                }
            }
        }

        /// <summary>
        /// Returns true when this object is responsible for data 
        /// </summary>
        public bool OwnData
        {
            get { return autoClear; }
        }

        /// <summary>
        /// Externally visible list
        /// </summary>
        public List<DataField> StoredData
        {
            get { return list; }
            set
            {
                if (list != null)
                {
                    // Only the top-level PropertyChanged handlers are removed; handlers that
                    // AttachToChanged put on container lists and nested children stay in place.
                    foreach (DataField fld in list)
                    {
                        fld.PropertyChanged -= new System.EventHandler(FieldPropertyChanged);
                    }
                    // A list this object owns is cleared before being replaced; a list it was
                    // given is left as it is.
                    if (autoClear)
                    {
                        list.Clear();
                    }
                }
                // if soft stored, we cannot change it
                list = value;
                // After any assignment this object no longer owns the list, and the new items are
                // not attached to change events here.
                autoClear = false;
            }
        }

        /// <summary>
        /// Signal to anyone attached that something changed
        /// </summary>
        public event EventHandler ListChanged;

        private void OnListChanged()
        {
            if (ListChanged != null)
            {
                ListChanged(this, EventArgs.Empty);
            }
        }

        /// <summary>
        /// An (IDataField) property changed
        /// </summary>
        private void FieldPropertyChanged(object sender, EventArgs args)
        {
            OnListChanged();
        }

        /// <summary>
        /// Dispose all item
        /// </summary>
        public void Dispose()
        {
            // Dispose cannot run twice: list becomes null, and a second call throws
            // NullReferenceException in the loop.
            foreach (DataField fld in list)
            {
                fld.PropertyChanged -= new System.EventHandler(FieldPropertyChanged);
            }
            if (autoClear)
            {
                list.Clear();
            }
            list = null;
        }

        #region DataDictionary.IDataFieldList Members

        /// <summary>
        /// Find a specific entry
        /// </summary>
        public IDataField Field(Guid dataId)
        {
            return list.Find(f => f.Id.Equals(dataId));
        }

        /// <summary>
        /// Find a specific entry
        /// </summary>
        public IDataField Field(String name)
        {
            // Compares by Name, which is Label, using an ordinal, case-sensitive match. With
            // duplicate labels the first one in list order is returned, and a null name matches a
            // field with a null label.
            return list.Find(f => f.Name == name);
        }

        /// <summary>
        /// Attempt to get the field.
        /// </summary>
        /// <param name="name">Name of field.</param>
        /// <param name="dataField">Returned field.</param>
        /// <returns>True if field was found, otherwise false.</returns>
        public bool TryGetField(string name, out IDataField dataField)
        {
            dataField = null;
            try
            {
                dataField = list.Find(f => f.Name == name);
            }
            catch
            {
                dataField = null;
            }
            if (dataField == null)
            {
                return false;
            }
            return true;
        }

        /// <summary>
        /// Determine if a record with the given name exists.
        /// </summary>
        /// <param name="name">Name of the data element.</param>
        /// <returns>True if the field exists otherwise false.</returns>
        public bool Exists(string name)
        {
            try
            {
                if (list.Find(f => f.Name == name) != null)
                {
                    return true;
                }
                return false;
            }
            catch
            {
                return false;
            }
        }

        /// <summary>
        /// Number of records
        /// </summary>
        public Int32 Count
        {
            get { return this.StoredData.Count; }
        }

        /// <summary>
        /// Access list items
        /// </summary>
        public IEnumerable<IDataField> List
        {
            get
            {
                foreach (DataField fld in StoredData)
                {
                    yield return fld;
                }
            }
        }

        /// <summary>
        /// Add a new item to the collection
        /// </summary>
        public IDataField Add(IDataField data)
        {
            // Duplicates are detected by Id only; a field whose Id is already present is not added
            // and null is returned, with no event raised.
            for (Int32 n = 0; n < StoredData.Count; n++)
            {
                if (StoredData[n].Id == data.Id)
                {
                    return null;
                }
            }

            // The stored item is always a fresh DataField copied from data, never data itself, so
            // later edits to the argument do not reach the list.
            DataField newData = new DataField(data);

            list.Add(newData);
            // ListChanged is raised before the new item's handlers are attached, so listeners see
            // the new item in the list. Unlike the list constructor, the container's children are
            // not attached one by one here.
            OnListChanged();

            newData.PropertyChanged += new System.EventHandler(FieldPropertyChanged);
            if (newData.IsContainer)
            {
                newData.ContainedFields.ListChanged += new EventHandler(FieldPropertyChanged);
            }

            return newData;
        }

        /// <summary>
        /// Remove an entry
        /// </summary>
        public Boolean Remove(Guid dataId)
        {
            for (Int32 n = 0; n < StoredData.Count; n++)
            {
                if (StoredData[n].Id == dataId)
                {
                    DataField dataToDelete = list[n];
                    dataToDelete.PropertyChanged -= new System.EventHandler(FieldPropertyChanged);
                    if (dataToDelete.IsContainer)
                    {
                        dataToDelete.ContainedFields.ListChanged -= new EventHandler(FieldPropertyChanged);
                    }
                    list.RemoveAt(n);
                    OnListChanged();
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Insert a new item into the collection
        /// </summary>
        public IDataField Insert(Int32 index, IDataField data)
        {
            try
            {
                // Unlike Add, there is no duplicate-Id check here. An index outside 0..Count
                // throws ArgumentOutOfRangeException from List.Insert, which returns null, and the
                // failed copy is dropped with no event.
                DataField newData = new DataField(data);
                list.Insert(index, newData);
                OnListChanged();
                newData.PropertyChanged += new System.EventHandler(FieldPropertyChanged);
                if (newData.IsContainer)
                {
                    newData.ContainedFields.ListChanged += new EventHandler(FieldPropertyChanged);
                }
                return newData;
            }
            catch (ArgumentOutOfRangeException)
            {
                return null;
            }
        }

        /// <summary>
        /// Move a data item within the collection
        /// </summary>
        /// <param name="from">Where the items move from</param>
        /// <param name="to">Where the items move to</param>
        public Boolean Move(int from, int to)
        {
            try
            {
                // An invalid from throws before anything is removed, so a failed move leaves the
                // list unchanged.
                DataField fld = StoredData[from];
                if (to < 0 || to > list.Count)
                {
                    return false;
                }
                list.RemoveAt(from);
                // to is taken as a position in the list before removal. Example with items
                // A,B,C,D: Move(0,3) removes A, decrements to to 2, and gives B,C,A,D, so A lands
                // just before D. If to is beyond the shortened list, nothing is moved and false
                // is returned.
                if (from < to)
                {
                    to--;
                }
                list.Insert(to, fld);
                OnListChanged();
            }
            catch (ArgumentOutOfRangeException)
            {
                return false;
            }
            return true;
        }

        #endregion
    }
}
