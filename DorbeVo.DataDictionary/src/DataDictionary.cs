/*
 * Keeps ordered, Guid-keyed lists of data dictionary items, tracks which items were added or
 * deleted since the last save, and writes those changes back through each item's Insert, Delete
 * and Update calls. AbstractDataDictionaryItemList holds the events and the changed flag.
 * BaseDataDictionaryItemList builds its collection lazily and does the add and remove bookkeeping.
 * DataDictionaryItemList adds public add, insert, subtraction and save operations. MappingsList
 * pairs relation mappings with fields by name or by position. Items signal their own removal
 * through ItemRemoved, which routes back into Remove, so one removal path serves both the list and
 * the item.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Data.SqlClient;
using System.Data.OleDb;
using System.Windows.Forms;
using System.Reflection;
using Microsoft.Win32;
using Clarion;
using DorbeVo.DataDictionary.Design;
namespace DorbeVo.DataDictionary
{
	public class AbstractDataDictionaryItemList
	{
		#region Members
		/// <summary>
		/// Item that owns this list. This base constructor never assigns it when copying;
		/// BaseDataDictionaryItemList sets it in Init.
		/// </summary>
		protected DataDictionaryItem parentItem;

		/// <summary>
		/// Dirty flag raised by add, remove and change notifications. Subclasses may veto setting
		/// it by overriding ListDetailsChanged.
		/// </summary>
		bool listDetailsChanged;

		/// <summary>
		/// When true, added items are told this list's parent is their container; lists that only
		/// reference items elsewhere should clear it.
		/// </summary>
		bool ownerOfItems = true;
		#endregion Members

		internal AbstractDataDictionaryItemList(DataDictionaryItem parent)
		{
			this.parentItem = parent;
		}

		/// <summary>
		/// Copies the other list's event subscriber delegates, so the new list notifies the same
		/// handlers as the source.
		/// </summary>
		protected AbstractDataDictionaryItemList(DataDictionaryItem parent, AbstractDataDictionaryItemList items)
		{
			this.ItemAdded = items.ItemAdded;
			this.ItemRemoved = items.ItemRemoved;
			this.ItemChanged = items.ItemChanged;
			this.ItemMoved = items.ItemMoved;
			this.ItemMoving = items.ItemMoving;
		}

		protected virtual bool ListDetailsChanged
		{
			get { return listDetailsChanged; }
			set { listDetailsChanged = value; }
		}

		/// <summary>
		/// Reads the field directly, so it reports the stored flag even when a subclass overrides
		/// the property.
		/// </summary>
		public bool ListChanged
		{
			get { return listDetailsChanged; }
		}

		/// <summary>
		/// Unhooks the item's change notifications before raising ItemRemoved, so a removed item no
		/// longer marks this list dirty.
		/// </summary>
		protected void OnItemRemoved(DataDictionaryItem item, int oldIndex)
		{
			this.ListDetailsChanged = true;
			item.ItemChanged -= OnItemChanged;
			if (ItemRemoved != null)
			{
				ItemRemoved(this, new DataDictionaryIndexedEventArgs(item, oldIndex));
			}
			OnContentChanged();
		}

		public event EventHandler<DataDictionaryIndexedEventArgs> ItemRemoved;

		public bool IsOwner
		{
			get { return this.ownerOfItems; }
			set { this.ownerOfItems = value; }
		}

		/// <summary>
		/// Subscribes to the item's ItemChanged so edits to a contained item bubble up as this
		/// list's ItemChanged and ContentChanged.
		/// </summary>
		protected void OnItemAdded(DataDictionaryItem item)
		{
			ListDetailsChanged = true;
			item.ItemChanged += OnItemChanged;
			if (IsOwner)
			{
				item.AddedToContainer(this.parentItem);
			}
			if (ItemAdded != null)
			{
				ItemAdded(this, new DataDictionaryEventArgs(item));
			}
			OnContentChanged();
		}

		public event EventHandler<DataDictionaryItemChangedEventArgs> ItemChanged;

		protected void OnItemChanged(object sender, DataDictionaryItemChangedEventArgs e)
		{
			this.ListDetailsChanged = true;
			if (ItemChanged != null)
			{
				ItemChanged(this, e);
			}
			OnContentChanged();
		}

		public event EventHandler<DataDictionaryEventArgs> ItemAdded;

		public event EventHandler<DataDictionaryItemMovingEventArgs> ItemMoving;

		/// <summary>
		/// Returns false when a handler cancels the move or reports it has already moved the item
		/// itself; the caller then leaves the collection alone.
		/// </summary>
		protected bool OnItemMoving(DataDictionaryItem item, int oldIndex, int newIndex)
		{
			if (ItemMoving != null)
			{
				DataDictionaryItemMovingEventArgs e = new DataDictionaryItemMovingEventArgs(item, oldIndex, newIndex);
				ItemMoving(this, e);
				if (e.Cancel || e.OperationAlreadyDone)
				{
					return false;
				}
			}
			return true;
		}

		public event EventHandler<DataDictionaryItemMovedEventArgs> ItemMoved;

		/// <summary>
		/// Used for items shifted aside by a move or insert; raises ContentChanged, unlike
		/// FinishItemMoved.
		/// </summary>
		protected void OnItemMoved(DataDictionaryItem item, int oldIndex, int newIndex)
		{
			item.OnMoved(oldIndex, newIndex);
			if (ItemMoved != null)
			{
				ItemMoved(this, new DataDictionaryItemMovedEventArgs(item, oldIndex, newIndex));
			}
			OnContentChanged();
		}

		/// <summary>
		/// Used once for the item actually moved, after its neighbours were reported, and raises no
		/// ContentChanged.
		/// </summary>
		protected void FinishItemMoved(DataDictionaryItem item, int oldIndex, int newIndex)
		{
			item.FinishMove(oldIndex, newIndex);
			if (ItemMoved != null)
			{
				ItemMoved(this, new DataDictionaryItemMovedEventArgs(item, oldIndex, newIndex));
			}
		}

		public event EventHandler ContentChanged;

		void OnContentChanged()
		{
			if (ContentChanged != null)
			{
				ContentChanged(this, EventArgs.Empty);
			}
		}
	}

	public abstract class BaseDataDictionaryItemList<T> : AbstractDataDictionaryItemList, IList<T>, IDisposable
		where T : DataDictionaryItem
	{
		#region List members
		GuidKeyedCollection<T> items;

		/// <summary>
		/// Items removed or added since the last ClearDeletedItems or ClearAddedItems, keyed by Id;
		/// only filled while track is true.
		/// </summary>
		Dictionary<Guid, T> deletedItems;
		Dictionary<Guid, T> addedItems;

		#region lazy loading

		public delegate void InitListCallBackHandler();

		InitListCallBackHandler initializationCallback;
		public InitListCallBackHandler InitCallBack { set { this.initializationCallback = value; } }

		/// <summary>
		/// Runs the loading callback at most once; it is nulled after the call so later ForceInit
		/// calls cannot reload.
		/// </summary>
		private void InitList()
		{
			if (this.initializationCallback != null)
			{
				this.initializationCallback();
				this.initializationCallback = null;
			}
		}

		bool initialized;

		/// <summary>
		/// Builds the collection on first use and wires its ItemRemoved to RemoveItemFromList
		/// before running the callback. Because items is already set, the callback can read List
		/// without re-entering this method.
		/// </summary>
		public void ForceInit()
		{
			if (this.items == null)
			{
				this.items = new GuidKeyedCollection<T>();
				this.items.ItemRemoved += this.RemoveItemFromList;
				InitList();
				initialized = true;
			}
		}

		public bool IsInited
		{
			get { return initialized; }
		}


		internal DataDictionaryItem Parent
		{
			get { return this.parentItem; }
		}
		#endregion lazy loading

		protected GuidKeyedCollection<T> List
		{
			get
			{
				this.ForceInit();
				return items;
			}
			set { items = value; }
		}

		private void Init(DataDictionaryItem parent)
		{
			this.deletedItems = new Dictionary<Guid, T>();
			this.addedItems = new Dictionary<Guid, T>();
			this.parentItem = parent;
		}

		internal BaseDataDictionaryItemList(DataDictionaryItem parent)
			: base(parent)
		{
			Init(parent);
		}

		protected BaseDataDictionaryItemList(DataDictionaryItem parent, BaseDataDictionaryItemList<T> items)
			: base(parent, items)
		{
			Init(parent);
		}
		#endregion List members



		public int Count
		{
			get { return List.Count; }
		}

		/// <summary>
		/// Checks every item first so the list is either emptied or left untouched; one item
		/// refusing CanBeRemoved blocks the whole removal.
		/// </summary>
		public virtual bool RemoveAll()
		{
			bool result = true;
			// see if all items can be removed first
			foreach (T dditem in List)
			{
				if (!dditem.CanBeRemoved())
				{
					result = false;
					break;
				}
			}

			// then remove them
			if (result)
			{
				while (List.Count > 0)
				{
					this.Remove(List[0]);
				}
			}
			return result;
		}

		public virtual bool Remove(T item)
		{
			if (item.CanBeRemoved())
			{
				RemoveIt(item);
				return true;
			}
			return false;
		}

		bool track = true;

		/// <summary>
		/// Only the setter is overridden: with tracking off the flag can never be set to true,
		/// though it can still be cleared.
		/// </summary>
		protected override bool ListDetailsChanged
		{
			set { base.ListDetailsChanged = value && track; }
		}

		/// <summary>
		/// An item added and then removed before saving cancels out: it leaves addedItems instead
		/// of entering deletedItems. For example, add X then remove X with nothing else pending
		/// leaves both sets empty and resets the dirty flag.
		/// </summary>
		private void RemoveIt(T dditem)
		{
			if (List.Contains(dditem.Id))
			{
				if (track)
				{
					if (addedItems.ContainsKey(dditem.Id))
					{
						addedItems.Remove(dditem.Id);
						if (addedItems.Count == 0 && deletedItems.Count == 0)
							ListDetailsChanged = false;
					}
					else
						deletedItems.Add(dditem.Id, dditem);
				}

				// The index is read before removal so handlers of ItemRemoved get the position the
				// item used to hold.
				int oldIndex = List.IndexOf(dditem);

				List.Remove(dditem);
				dditem.ItemRemoved -= RemoveItemFromList;
				if (parentItem != null && IsOwner) parentItem.ChildListTouched();
				this.OnItemRemoved(dditem, oldIndex);

			}
		}

		/// <summary>
		/// Handler for an item's own ItemRemoved and for the collection's; unsubscribes first so
		/// Remove does not get a second call for the same item.
		/// </summary>
		protected void RemoveItemFromList(object sender, DataDictionaryEventArgs args)
		{
			T item = sender as T;
			item.ItemRemoved -= RemoveItemFromList;
			Remove(item);
		}

		public int IndexOf(T item)
		{
			return List.IndexOf(item);
		}

		public T this[int index]
		{
			get { return List[index]; }
		}

		/// <summary>
		/// Wraps a missing Id in IdNotFoundException, passing the parent as DDLabeledItem when it
		/// is one, so the error can name the owner.
		/// </summary>
		public T this[Guid id]
		{
			get
			{
				try
				{
					return List[id];
				}
				catch (KeyNotFoundException e)
				{
					IdNotFoundException e2;
					if (this.Parent is DDLabeledItem)
					{
						e2 = new IdNotFoundException(this.Parent as DDLabeledItem, id, typeof(T), e);
					}
					else
					{
						e2 = new IdNotFoundException(this.Parent, id, typeof(T), e);
					}
					throw e2;
				}
			}
		}

		/// <summary>
		/// Moving to the current index does nothing. After the collection moves, each shifted
		/// neighbour is reported with its old and new index, then the moved item itself gets
		/// FinishItemMoved.
		/// </summary>
		public void MoveTo(int index, T item)
		{
			int oldIndex = List.IndexOf(item);
			if (oldIndex == index) return;

			if (OnItemMoving(item, oldIndex, index))
			{
				List.MoveTo(index, item);
				if (oldIndex < index)
				{
					for (int i = oldIndex; i < index - 1; i++)
						OnItemMoved(List[i], i + 1, i); // (new args for Moved(view only))
				}
				else
				{
					for (int i2 = oldIndex; i2 > index; i2--)
						OnItemMoved(List[i2], i2 - 1, i2);
				}
				FinishItemMoved(item, oldIndex, index); // put container in order (new args for Moved(record, too))
			}
		}

		/// <summary>
		/// A change is ignored while the list has pending modifications, so tracking cannot be
		/// switched off halfway through recorded changes.
		/// </summary>
		public bool KeepTrack
		{
			get { return track; }
			set
			{
				// cant change it while there have been modifications
				if (!ListDetailsChanged)
				{
					track = value;
				}
			}
		}

		List<bool> keeps;

		List<bool> Keeps
		{
			get
			{
				if (keeps == null)
					keeps = new List<bool>();
				return keeps;
			}
		}

		/// <summary>
		/// Saves the current setting on a stack; each call must be matched by PopKeepTrack, which
		/// restores it even if the set was refused.
		/// </summary>
		public void PushKeepTrack(bool value)
		{
			this.Keeps.Add(KeepTrack);
			KeepTrack = value;
		}

		public void PopKeepTrack()
		{
			int i = this.Keeps.Count - 1;
			KeepTrack = Keeps[i];
			Keeps.RemoveAt(i);
		}

		public void ClearDeletedItems()
		{
			deletedItems.Clear();
		}

		public bool HasDeletedItems
		{
			get { return deletedItems.Count > 0; }
		}

		public IEnumerable<T> DeletedItems
		{
			get { return deletedItems.Values; }
		}

		public void ClearAddedItems()
		{
			addedItems.Clear();
		}

		public IEnumerable<T> AddedItems
		{
			get { return addedItems.Values; }
		}

		/// <summary>
		/// Looks up a public constructor taking a DataDictionaryItem and calls it with this list's
		/// parent; returns null when T has none. The new item is not added here.
		/// </summary>
		protected T NewItem()
		{
			// check for this constructor
			Type itemType = typeof(T);
			Type[] cTypes = { typeof(DataDictionaryItem) };
			ConstructorInfo loadData = itemType.GetConstructor(cTypes);
			if (loadData != null)
			{
				parentItem.ChildListTouched();
				return (T)loadData.Invoke(new object[] { this.parentItem });
			}
			return null;
		}

		/// <summary>
		/// Hooks the item's own removal signal and records it as added only while tracking.
		/// </summary>
		private void FinishOffAddItem(T item)
		{
			item.ItemRemoved += RemoveItemFromList;
			if (track)
			{
				addedItems.Add(item.Id, item);
			}
		}

		protected void AddItem(T item)
		{
			List.Add(item);
			FinishOffAddItem(item);
		}

		/// <summary>
		/// After insertion every item from index+1 to the end is reported as moved down by one,
		/// last first, before ItemAdded fires for the new item.
		/// </summary>
		protected void InsertItem(int index, T item)
		{
			List.Insert(index, item);
			FinishOffAddItem(item);

			// need to put the list in the right order
			for (int i = List.Count - 1; i >= index + 1; i--)
			{
				T tmp = List[i];
				OnItemMoved(tmp, i - 1, i); // (new args for Moved(view only))
			}
			OnItemAdded(item);
		}

		public void Clear()
		{
			this.ClearInternal();
		}

		/// <summary>
		/// Walks from the end; the index is clamped to the current count each step because one
		/// removal can trigger others and shrink the list by more than one. Items that refuse
		/// removal stay and are skipped.
		/// </summary>
		protected virtual void ClearInternal()
		{
			if (items != null)
			{
				for (int i = List.Count - 1; i >= 0; i = Math.Min(i - 1, List.Count - 1))
				{
					T item = List[i];
					if (Equals(item, null))
					{
						continue;
					}
					RemoveItemFromList(item, null);
				}
			}
		}

		public T Find(Guid id)
		{
			return List.Find(id);
		}

		public bool Contains(Guid id)
		{
			return List.Contains(id);
		}

		public bool Contains(T item)
		{
			return Contains(item.Id);
		}

		/// <summary>
		/// Depth-first search through each child's own DeepFind; the first match in list order
		/// wins.
		/// </summary>
		internal DataDictionaryItem DeepFind(Guid id, DictionaryItemType t)
		{
			foreach (T child in List)
			{
				DataDictionaryItem item = child;
				DataDictionaryItem found = item.DeepFind(id, t);
				if (found != null) return found;
			}
			return null;
		}

		/// <summary>
		/// Casts every child to DDLabeledItem, so it expects a list of labelled items.
		/// </summary>
		internal DDLabeledItem DeepFind(string label, DictionaryItemType t)
		{
			foreach (T child in List)
			{
				DataDictionaryItem item = child;
				DDLabeledItem found = ((DDLabeledItem)item).DeepFind(label, t);
				if (found != null) return found;
			}
			return null;
		}

		/// <summary>
		/// Writes every item with a 1-based position, e.g. the third item gets Insert(3), then
		/// forgets pending adds and deletes.
		/// </summary>
		public void ToDisk()
		{
			for (int i = 0, max = this.Count; i < max; ++i)
			{
				T item = this[i];
				item.Insert(i + 1);
			}

			ClearDeletedItems();
			ClearAddedItems();
		}

		public T[] ToArray()
		{
			T[] array = new T[List.Count];
			int i = 0;
			foreach (T elem in List)
			{
				array[i] = elem;
				++i;
			}
			return array;
		}

		#region IList<T> Members

		public IEnumerator<T> GetEnumerator()
		{
			return List.GetEnumerator();
		}

		IEnumerator IEnumerable.GetEnumerator()
		{
			return List.GetEnumerator();
		}

		public bool IsReadOnly
		{
			get { return false; }
		}

		public void Add(T item)
		{
			List.Add(item);
		}

		public void CopyTo(T[] array, int arrayIndex)
		{
			List.CopyTo(array, arrayIndex);
		}

		T IList<T>.this[int index]
		{
			get { return List[index]; }
			set { List[index] = value; }
		}

		int IList<T>.IndexOf(T item)
		{
			return List.IndexOf(item);
		}

		public void Insert(int index, T item)
		{
			List.Insert(index, item);
		}

		public void RemoveAt(int index)
		{
			List.RemoveAt(index);
		}

		#endregion

		#region IDisposable

		/// <summary>
		/// Disposes each item and then the collection; a list never initialized has nothing to
		/// dispose.
		/// </summary>
		public void Dispose()
		{
			if (this.items != null)
			{
				foreach (T ddItem in items)
				{
					ddItem.Dispose();
				}
				items.Dispose();
			}
		}
		#endregion
	}

	public class DataDictionaryItemList<T> : BaseDataDictionaryItemList<T>
		where T : DataDictionaryItem
	{
		public DataDictionaryItemList(DataDictionaryItem parent)
			: base(parent)
		{
		}

		/// <summary>
		/// Items are put straight into the collection without events or tracking; a repeated Id
		/// keeps only the first item.
		/// </summary>
		public DataDictionaryItemList(DataDictionaryItem parent, params T[] items)
			: this(parent)
		{
			if (items != null)
			{
				// no duplicates in list
				foreach (T item in items)
				{
					if (!List.Contains(item.Id))
						List.Add(item);
				}
			}
		}

		public DataDictionaryItemList(DataDictionaryItem parent, DataDictionaryItemList<T> items)
			: this(parent, items, false)
		{
		}

		/// <summary>
		/// Tracking is off while filling so copied items are not recorded as added. With copy true
		/// each item is copied into the collection silently; otherwise a clone goes through Add and
		/// raises ItemAdded.
		/// </summary>
		public DataDictionaryItemList(DataDictionaryItem parent, DataDictionaryItemList<T> items, bool copy)
			: base(parent, items)
		{
			if (items != null)
			{
				PushKeepTrack(false);
				// no duplicates in list
				foreach (T item in items)
				{
					if (!List.Contains(item.Id))
					{
						if (copy)
                            List.Add((T)item.Copy(parent, false));
						else
							Add((T)item.Clone());
					}
				}
				PopKeepTrack();
			}
		}

		/// <summary>
		/// Ignores an item whose Id is already present, so duplicates never reach the collection or
		/// the added set.
		/// </summary>
		public void Add(T item)
		{
			if (!List.Contains(item.Id))
			{
				AddItem(item);
				OnItemAdded(item);
			}
		}

		public void Insert(int index, T newItem)
		{
			InsertItem(index - 1, newItem);
		}

		/// <summary>
		/// Returns null without changing the list when T lacks the expected constructor.
		/// </summary>
		public T New()
		{
			T item = NewItem();
			if (item != null)
			{
				AddItem(item);
				parentItem.ChildListTouched();
				OnItemAdded(item);
			}
			return item;
		}

		/// <summary>
		/// Keeps items whose Id is not in list2; a relation is dropped when either its parent or
		/// child file is in list2. A null list1 gives an empty list with no parent; a null list2
		/// returns list1 itself.
		/// </summary>
		public static DataDictionaryItemList<T> operator -(DataDictionaryItemList<T> list1, UniqueDataDictionaryItemList<DDFile> list2)
		{
			if (list1 == null)
			{
				return new DataDictionaryItemList<T>(null);
			}
			if (list2 == null)
			{
				return list1;
			}
			DataDictionaryItemList<T> result = new DataDictionaryItemList<T>(list1.Parent);
			foreach (T item1 in list1)
			{
				if (item1 is DDRelation)
				{
					DDRelation rel1 = item1 as DDRelation;
					if (!list2.Contains(rel1.ChildFile.Id) && !list2.Contains(rel1.ParentFile.Id))
					{
						result.Add(item1);
					}
				}
				else if (!list2.Contains(item1.Id))
				{
					result.Add(item1);
				}
			}
			return result;
		}

		/// <summary>
		/// Writes pending deletes, then adds at their 1-based positions, then updates touched
		/// items, and reports whether anything was written.
		/// </summary>
		internal bool UpateListToDisk()
		{
			bool globalChanges = false;

			// Delete whats gone
			if (this.HasDeletedItems)
			{
				foreach (T item in this.DeletedItems)
				{
					item.ItemRemoved -= RemoveItemFromList;
					// The collection's handlers are detached around Delete so the item's removal
					// signal during deletion does not re-enter this list, then attached again.
					this.List.RemoveEventHandlers(item);
					item.Delete();
                    this.List.AddEventHandlers(item);
					globalChanges = true;
				}
			}

			foreach (T item in this.AddedItems)
			{
				item.Insert(this.IndexOf(item) + 1);
				globalChanges = true;
			}

			foreach (T item in this.List)
			{
				if (item.Touched)
				{
					item.Update();
					globalChanges = true;
				}
			}

			this.ClearDeletedItems();
			this.ClearAddedItems();
			return globalChanges;
		}
	}

	public class MappingsList : DataDictionaryItemList<DDRelationMapping>
	{
		#region constructors

		internal MappingsList(DDRelation rel, DDRelationMapping[] mappingList)
			: base(rel, mappingList)
		{
		}

		internal MappingsList(DDRelation rel, MappingsList mappingList)
			: base(rel, mappingList)
		{
		}

		internal MappingsList(DDRelation rel)
			: base(rel)
		{
		}
		#endregion constructors

		// for use when we are mapped to the same file
		// in the OTHER way as the original file was mapped
		internal void MapByName(DDFile RelFile, int NumMaps)
		{
			// the parent field for each mapping may already be calculated because 
			// of an earlier search name
			foreach (DDRelationMapping mapping in List)
			{
				mapping.Field = null;
			}

			foreach (DDRelationMapping mapping in List)
			{
				mapping.MapByName(RelFile, NumMaps);
			}
		}

		/// <summary>
		/// Pairs mappings with the other list by position; mappings beyond the other list's count
		/// are mapped to null.
		/// </summary>
		internal void MapByOrder(MappingsList OtherMap)
		{
			short	i = 0;

			foreach (DDRelationMapping mapping in List)
			{
				if (OtherMap.Count > i)
				{
					mapping.MapByOrder(OtherMap.List[i]);
				}
				else
				{
					mapping.MapByOrder(null);
				}
				i++;
			}
		}

		/// <summary>
		/// Compares by reference, so only the very same field instance counts as a match.
		/// </summary>
		internal bool HasField(DDField fld)
		{
			foreach (DDRelationMapping rmap in this.List)
			{
				if (rmap.Field == fld)
				{
					return true;
				}
			}
			return false;
		}
	}
}
