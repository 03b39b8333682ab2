/*
 * Keeps a tree of row sets that mirrors a bound list and, for each item, a nested list read from
 * the property named by the control's TreeRelationName, and counts opened rows so a flat visible
 * row index maps to a node and back. Row sets fill lazily, follow IBindingList.ListChanged to stay
 * in step with their sources, and pass row count changes up to the root, whose RowCountChanged
 * event reports them. VirtualDataBuffer keeps a sliding window of data objects around the visible
 * rows, shifts its slots on scroll, and asks the control for missing rows through OnRowDataNeeded,
 * handing it a DataBuffer view over the slots to fill. The color classes hold foreground and
 * background pairs, raise Changed only on a real change, and give the designer Reset and
 * ShouldSerialize methods against fixed system-color defaults.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.ComponentModel.Design;
using System.Drawing;
using System.Drawing.Design;
using System.Windows.Forms;
using System.Windows.Forms.Design;


namespace Clarion.Windows.Forms
{
	public partial class List : System.Windows.Forms.Control, ISupportInitialize
	{
		abstract partial class RowSetBase : Collection<RowSet>
		{
			/// <summary>
			/// Bits combine in m_state; Filled is read and written through GetStateFlag and
			/// SetStateFlag.
			/// </summary>
			[Flags]
			enum State
			{
				None =		0,
				Opened =	1,
				Filled =	2
			}

			/// <summary>
			/// Counts rows shown beneath this set, and only while it is opened. RowSet adds one for
			/// its own row, so a closed child counts 1. Example: an opened root with children A, B,
			/// C, where only A is opened and holds two closed children, gives 1 + (1 + 1 + 1) + 1 =
			/// 5.
			/// </summary>
			public virtual int OpenedRowCount
			{
				get
				{
					int rowCount = 0;
					if (Opened)
					{
						foreach (RowSet childRowSet in this)
						{
							rowCount += childRowSet.OpenedRowCount;
						}
					}
					return rowCount;
				}
			}
			/// <summary>
			/// Maps a zero-based index among visible rows to its set and returns null when the
			/// index is negative or past the last row. The local copy is what the recursion counts
			/// down.
			/// </summary>
			public RowSetBase GetRowSet(int rowIndex)
			{
				return GetRowSetRecursive(ref rowIndex);
			}
			public bool Filled
			{
				get { return GetStateFlag(State.Filled); }
				// Acts only on a change: true fills the children and false removes them. The flag
				// is set before Fill runs, so a read of Filled during Fill already returns true
				// and does not fill again.
				set
				{
					if (Filled != value)
					{
						SetStateFlag(State.Filled, value);
						if (value)
						{
							Fill();
						}
						else
						{
							Clear();
						}
					}
				}

			}

			public event EventHandler RowCountChanged
			{
				add { m_eventHandler += value; }
				remove { m_eventHandler -= value; }
			}

			/// <summary>
			/// Each child uses one index for its own row, then its descendants use the next ones if
			/// it is opened, and rowIndex is left reduced by every row passed over so the caller
			/// goes on from there. Example: children A (opened, holding a1 and a2) and B with index
			/// 3: A takes 0, a1 and a2 take 1 and 2, and B is returned.
			/// </summary>
			protected RowSetBase GetRowSetRecursive(ref int rowIndex)
			{
				RowSetBase rowSetFromChild = null;
				if (rowIndex >= 0)
				{
					foreach (RowSetBase childRowSet in this)
					{
						if (rowIndex == 0)
						{
							return childRowSet;
						}
						rowIndex--;
						if (childRowSet.Opened)
						{
							rowSetFromChild = childRowSet.GetRowSetRecursive(ref rowIndex);
							if (rowSetFromChild != null)
							{
								return rowSetFromChild;
							}
						}
					}
				}
				return null;
			}

			protected List ParentListControl { get { return m_parentListControl; }}

			/// <summary>
			/// RowSet overrides this to pass the call to its parent, so a change anywhere in the
			/// tree raises RowCountChanged on the root.
			/// </summary>
			public virtual void OnRowCountChanged()
			{
				if (m_eventHandler != null)
				{
					m_eventHandler(this, EventArgs.Empty);
				}
			}

			void SetStateFlag(State flag, bool value)
			{
				if (value)
				{
					m_state |= flag;
				}
				else
				{
					m_state &= ~flag;
				}
			}

			bool GetStateFlag(State flag)
			{
				return ((m_state & flag) != 0);
			}
		}
		/// <summary>
		/// Top of the tree, holding the bound list itself; it has no row of its own and is opened
		/// from the start.
		/// </summary>
		class RootRowSet : RowSetBase
		{
			public RootRowSet(List parentListControl, IList list) : base(parentListControl)
			{
				m_list = list;
				// Opened lets OpenedRowCount count the children, and lets each child work out its
				// RowIndex, which is -1 while the parent is closed.
				Opened = true;
				IBindingList bindingList = m_list as IBindingList;
				if (bindingList != null)
				{
					// Only an IBindingList reports changes; a plain IList is read by Fill and
					// otherwise only on a rebuild of the set.
					bindingList.ListChanged += bindingList_ListChanged;
				}
			}

			public override int Level { get { return 0; } }
			public override bool IsLastRow
			{
				get { return true; }
			}

			/// <summary>
			/// With -1 here the first top-level row works out to -1 + 1 + 0 = 0.
			/// </summary>
			public override int RowIndex
			{
				get { return -1; }
			}

			public override IList NestedList
			{
				get
				{
					return m_list;
				}
			}

			/// <summary>
			/// One RowInitEventArgs is reused for every item, so Opened is reset to false before
			/// each OnRowInit call; a handler that sets it to true makes that row start opened.
			/// </summary>
			protected override void Fill()
			{
				RowInitEventArgs e = new RowInitEventArgs(Level + 1);
				foreach (object dataObject in m_list)
				{
					e.DataObject = dataObject;
					e.Opened = false;
					ParentListControl.OnRowInit(e);
					RowSet newRowSet = new RowSet(this, ParentListControl, dataObject);
					newRowSet.Opened = e.Opened;
					Add(newRowSet);
				}
			}

			/// <summary>
			/// Keeps the child rows in the same order as the source list.
			/// </summary>
			void bindingList_ListChanged(object sender, ListChangedEventArgs e)
			{
				switch (e.ListChangedType)
				{
					case ListChangedType.ItemAdded:
						// A row is inserted only while the source holds more items than this set
						// has rows. It is built without OnRowInit, and when nothing is inserted no
						// change is raised.
						if (m_list.Count > Count)
						{
							Insert(e.NewIndex, new RowSet(this, ParentListControl, m_list[e.NewIndex]));
							OnRowCountChanged();
						}
						break;
					case ListChangedType.ItemDeleted:
						if (e.NewIndex < Count)
						{
							// After the removal, every later row gets the object now at its
							// position in the source, so row i always holds m_list[i]. Example:
							// deleting index 1 of [a, b, c] leaves rows [a, c], and row 1 is set
							// to c again from the source.
							RemoveAt(e.NewIndex);
							for (int rowIndex = e.NewIndex; rowIndex < Count; rowIndex++)
							{
								this[rowIndex].DataObject = m_list[rowIndex];
							}
						}
						OnRowCountChanged();
						break;
					// Rebuilds every row, so OnRowInit runs again and the opened state of each row
					// is whatever the handler sets.
					case ListChangedType.Reset:
						Clear();
						Fill();
						OnRowCountChanged();
						break;
				}
			}

			IList m_list;
		}
		/// <summary>
		/// One row of the tree: a data object plus the rows built from its nested list, which are
		/// filled on demand.
		/// </summary>
		class RowSet : RowSetBase
		{
			public RowSet(RowSetBase parentRowSet, List parentListControl, object dataRowView)
				: base(parentListControl)
			{
				m_parentRowSet = parentRowSet;
				m_dataObject = dataRowView;
				m_list = null;
			}

			public object DataObject
			{
				get { return m_dataObject; }
				set { m_dataObject = value; }
			}
			/// <summary>
			/// Reading this fills the children as a side effect, so asking whether a row can expand
			/// loads its nested list.
			/// </summary>
			public bool HasChild
			{
				get
				{
					Filled = true;
					return Count > 0;
				}
			}
			public RowSetBase ParentRowSet { get { return m_parentRowSet; } }
			public override int Level { get { return m_parentRowSet.Level + 1; } }
			/// <summary>
			/// == is a reference comparison here, since only Equals is overridden, so a sibling
			/// holding an equal data object is not taken for the last row.
			/// </summary>
			public override bool IsLastRow
			{
				get { return ParentRowSet[ParentRowSet.Count - 1] == this; }
			}

			/// <summary>
			/// Its own row plus the opened rows beneath it.
			/// </summary>
			public override int OpenedRowCount
			{
				get
				{
					return base.OpenedRowCount + 1;
				}
			}
			/// <summary>
			/// Parent's index plus one, plus the visible rows of every earlier sibling. Example:
			/// root children A (opened, two closed children) and B give B = -1 + 1 + 3 = 3, the
			/// same index GetRowSet maps to B. Returns -1 when the parent itself is closed.
			/// </summary>
			public override int RowIndex
			{
				get
				{
					int rowIndex = -1;
					if (ParentRowSet.Opened)
					{
						rowIndex = ParentRowSet.RowIndex + 1;
						int index = ParentRowSet.IndexOf(this);
						for (int i = 0; i < index; i++)
						{
							rowIndex += ParentRowSet[i].OpenedRowCount;
						}
					}
					return rowIndex;
				}
			}

			public override IList NestedList
			{
				get
				{
					return m_list;
				}
			}

			/// <summary>
			/// Two rows are equal when their data objects are equal. Collection.IndexOf, used by
			/// RowIndex, goes through this Equals, so it finds the first sibling whose data object
			/// equals this one's.
			/// </summary>
			public override bool Equals(object obj)
			{
				bool b;
				RowSet set = obj as RowSet;
				if (set != null)
				{
					b = m_dataObject.Equals(set.DataObject);
				}
				else
				{
					b = base.Equals(obj);
				}
				return b;
			}

			public override int GetHashCode()
			{
				return m_dataObject.GetHashCode();
			}

			/// <summary>
			/// The first fill looks up, by TypeDescriptor, the property named by TreeRelationName
			/// on the data object and keeps its value as the nested list when it is an IList; with
			/// no such property or a non-list value the row has no children. The list is kept, so a
			/// later Filled = true only rebuilds rows.
			/// </summary>
			protected override void Fill()
			{
				if (m_list == null)
				{
					PropertyDescriptor nestedBrowseProperty = System.ComponentModel.TypeDescriptor.GetProperties(m_dataObject)[ParentListControl.TreeRelationName];
					if (nestedBrowseProperty != null)
					{
						m_list = nestedBrowseProperty.GetValue(m_dataObject) as IList;
					    IBindingList childBindingList = m_list as IBindingList;
						if (childBindingList != null)
						{
							childBindingList.ListChanged += childView_ListChanged;
						}
					}
				}
				if (m_list != null)
				{
					RowInitEventArgs e = new RowInitEventArgs(Level + 1);
					foreach (object dataObject in m_list)
					{
						e.DataObject = dataObject;
						e.Opened = false;
						ParentListControl.OnRowInit(e);
						RowSet newRowSet = new RowSet(this, ParentListControl, dataObject);
						newRowSet.Opened = e.Opened;
						Add(newRowSet);
					}
				}
			}

			public override void OnRowCountChanged()
			{
				ParentRowSet.OnRowCountChanged();
			}

			/// <summary>
			/// Same handling as the root's, except that ItemAdded raises a change even when no row
			/// is inserted.
			/// </summary>
			void childView_ListChanged(object sender, ListChangedEventArgs e)
			{
				switch (e.ListChangedType)
				{
					case ListChangedType.ItemAdded:
						if (m_list.Count > Count)
						{
							Insert(e.NewIndex, new RowSet(this, ParentListControl, m_list[e.NewIndex]));
						}
						OnRowCountChanged();
						break;
					case ListChangedType.ItemDeleted:
						if (e.NewIndex < Count)
						{
							RemoveAt(e.NewIndex);
							for (int rowIndex = e.NewIndex; rowIndex < Count; rowIndex++)
							{
								this[rowIndex].DataObject = m_list[rowIndex];
							}
						}
						OnRowCountChanged();
						break;
					case ListChangedType.Reset:
						// The open state is captured before the rebuild and written back after it,
						// so the row keeps it across a reset.
						bool opened = Opened;
						IBindingList resetBindingList = m_list as IBindingList;
						if (resetBindingList != null)
						{
							// Unsubscribing and dropping the list makes Fill read the property
							// again and subscribe to whatever list it returns now, and keeps a
							// list that comes back the same from being subscribed twice.
							resetBindingList.ListChanged -= childView_ListChanged;
						}
						m_list = null;
						Clear();
						Fill();
						OnRowCountChanged();
						Opened = opened;
						break;
				}
			}

			object m_dataObject;
			RowSetBase m_parentRowSet;
			IList m_list;
		}
		/// <summary>
		/// Holds BufferSize slots: VirtualBufferSize slots before the first visible row, the
		/// visible rows, and VirtualBufferSize after. With a known row count, slot s holds row
		/// FirstVisibleRow - VirtualBufferSize + s. Only slots m_upperValidBound through
		/// m_bottomValidBound hold current data, and -1 in both means none do. A negative RowCount
		/// switches to a mode where slots are the visible rows themselves, starting at slot 0.
		/// </summary>
		class VirtualDataBuffer
		{
			/// <summary>
			/// A fixed-size view over the slots from FirstIndex up to but not including LastIndex
			/// of the backing list; OnRowDataNeeded fills it by zero-based index, and any call that
			/// would change its size throws.
			/// </summary>
			private class DataBuffer : IList
			{
				public DataBuffer(IList list)
				{
					m_list = list;
					m_firstIndex = -1;
					m_lastIndex = -1;
					m_readOnly = false;
				}
				public int FirstIndex
				{
					get { return m_firstIndex; }
					set { m_firstIndex = value; }
				}
				public int LastIndex
				{
					get { return m_lastIndex; }
					set { m_lastIndex = value; }
				}
				int IList.Add(object value)
				{
					throw new NotSupportedException();
				}
				void IList.Clear()
				{
					throw new NotSupportedException();
				}
				bool IList.Contains(object value)
				{
					return m_list.Contains(value);
				}
				/// <summary>
				/// The search covers the whole backing list, so the result is made relative to
				/// FirstIndex and can fall outside 0 to Count - 1 for an object held in another
				/// slot.
				/// </summary>
				int IList.IndexOf(object value)
				{
					int index = m_list.IndexOf(value);
					if (index > -1)
					{
						index -= m_firstIndex;
					}
					return index;
				}
				void IList.Insert(int index, object value)
				{
					throw new NotSupportedException();
				}
				bool IList.IsFixedSize { get { return true; } }
				bool IList.IsReadOnly { get { return IsReadOnly; } }
				void IList.Remove(object value)
				{
					throw new NotSupportedException();
				}
				void IList.RemoveAt(int index)
				{
					throw new NotSupportedException();
				}

				/// <summary>
				/// Index 0 is backing slot FirstIndex; indexes outside the view throw before the
				/// backing list is touched.
				/// </summary>
				object IList.this[int index]
				{
					get
					{
						if (index < 0 || index >= Count)
						{
							throw new ArgumentOutOfRangeException("index");
						}
						return m_list[m_firstIndex + index];
					}
					set
					{
						if (index < 0 || index >= Count)
						{
							throw new ArgumentOutOfRangeException("index");
						}
						m_list[m_firstIndex + index] = value;
					}
				}
				void ICollection.CopyTo(Array array, int index)
				{
					throw new NotSupportedException();
				}
				/// <summary>
				/// LastIndex is exclusive: FirstIndex 5 and LastIndex 8 give 3 slots, 5 to 7. A
				/// reversed pair gives 0.
				/// </summary>
				public int Count
				{
					get
					{
						int count = 0;
						if (m_lastIndex >= m_firstIndex)
						{
							count = m_lastIndex - m_firstIndex;
						}
						return count;
					}
				}
				int ICollection.Count { get { return Count; } }
				public bool IsReadOnly
				{
					get { return m_readOnly; }
					set { m_readOnly = value; }
				}
				bool ICollection.IsSynchronized { get { return m_list.IsSynchronized; } }
				object ICollection.SyncRoot { get { return m_list.SyncRoot; } }

				IEnumerator IEnumerable.GetEnumerator()
				{
					return new BufferEnumerator(this);
				}

				/// <summary>
				/// Walks through the list's own indexer and Count, so enumeration sees the same
				/// slice as the view; Current before the first MoveNext throws.
				/// </summary>
				private class BufferEnumerator : IEnumerator
				{
					public BufferEnumerator(IList buffer)
					{
						m_buffer = buffer;
						m_index = -1;
					}

					object IEnumerator.Current
					{
						get
						{
							if (m_index < 0)
							{
								throw new InvalidOperationException();
							}
							return m_buffer[m_index];
						}
					}

					bool IEnumerator.MoveNext()
					{
						m_index++;
						return m_index < m_buffer.Count;
					}

					void IEnumerator.Reset()
					{
						m_index = -1;
					}

					private IList m_buffer;
					private int m_index;
				}

				private IList m_list;
				private int m_firstIndex;
				private int m_lastIndex;
				private bool m_readOnly;
			}

			/// <summary>
			/// Both bounds start at -1, so nothing counts as loaded, and the backing list stays
			/// empty until VisibleRowCount or VirtualBufferSize grows it.
			/// </summary>
			public VirtualDataBuffer(List listControl)
			{
				m_listControl = listControl;
				m_buffer = new ArrayList();
				m_eventBuffer = new DataBuffer(m_buffer);
				m_upperValidBound = -1;
				m_bottomValidBound = -1;
				m_firstVisibleRow = 0;
				m_visibleRowCount = 0;
				m_bufferSize = 0;
				m_returnRowCount = 0;
			}
			/// <summary>
			/// Marks every slot stale without clearing it, so the next read fetches again.
			/// </summary>
			public void Invalidate()
			{
				m_upperValidBound = -1;
				m_bottomValidBound = -1;
				m_returnRowCount = 0;
			}
			/// <summary>
			/// Searches only the valid slots; a -1 upper bound starts the search at slot 0 and a -1
			/// bottom bound runs it to the end. Example: bounds 2 and 6 search 5 slots from slot 2.
			/// </summary>
			public bool IsObjectBuffered(object dataObject)
			{
				bool ret = false;
				if (m_upperValidBound >= 0 || m_bottomValidBound >= 0)
				{
					int index = 0;
					if (m_upperValidBound >= 0)
					{
						index = m_upperValidBound;
					}

					int count = 0;
					if (m_bottomValidBound < 0)
					{
						count = m_buffer.Count - index;
					}
					else
					{
						count = m_bottomValidBound - index + 1;
					}
					ret = (m_buffer.IndexOf(dataObject, index, count) >= 0);
				}
				return ret;
			}
			public object this[int rowIndex]
			{
				get
				{
					int rowCount = 0;
					object dataObject;
					// With an unknown row count, only indexes below VisibleRowCount are allowed
					// and the index is the slot itself.
					if (RowCount < 0)
					{
						if ((rowIndex < 0) || (rowIndex > (VisibleRowCount - 1)))
						{
							throw new ArgumentOutOfRangeException("rowIndex is out of range");
						}
						// Nothing loaded yet: the control is asked for the visible rows from slot
						// 0, the bottom bound is taken from LastIndex after the call, and the
						// reported count becomes RowsReturned.
						if ((m_upperValidBound < 0) && (m_bottomValidBound < 0))
						{
							m_eventBuffer.FirstIndex = 0;
							m_eventBuffer.LastIndex = VisibleRowCount;
							m_eventBuffer.IsReadOnly = false;
							m_listControl.OnRowDataNeeded(0, 0, m_eventBuffer, out rowCount);
							m_upperValidBound = 0;
							m_bottomValidBound = m_eventBuffer.LastIndex - 1;
							m_returnRowCount = rowCount;
						}
						else if (rowIndex < m_upperValidBound)
						{
							m_eventBuffer.FirstIndex = 0;
							m_eventBuffer.LastIndex = m_upperValidBound;
							m_eventBuffer.IsReadOnly = false;
							m_listControl.OnRowDataNeeded(0, 0, m_eventBuffer, out rowCount);
							m_upperValidBound = 0;
						}
						else if (rowIndex > m_bottomValidBound)
						{
							// An index below the loaded range fills from the slot after it to the
							// end of the visible rows, and RowsReturned grows by the rows
							// reported, capped at VisibleRowCount. Example: 10 returned, 5 more
							// and 12 visible give 12.
							m_eventBuffer.FirstIndex = m_bottomValidBound + 1;
							m_eventBuffer.LastIndex = VisibleRowCount;
							m_eventBuffer.IsReadOnly = false;
							m_listControl.OnRowDataNeeded(m_eventBuffer.FirstIndex, m_eventBuffer.FirstIndex, m_eventBuffer, out rowCount);
							m_bottomValidBound = m_eventBuffer.LastIndex - 1;
							m_returnRowCount = Math.Min(VisibleRowCount, m_returnRowCount + rowCount);
						}
						dataObject = m_buffer[rowIndex];
					}
					else
					{
						if ((rowIndex < 0) || (rowIndex > (RowCount - 1)))
						{
							throw new ArgumentOutOfRangeException("rowIndex is out of range");
						}
						// The slot that holds the row. Example: FirstVisibleRow 100 and
						// VirtualBufferSize 10 put row 95 in slot 5.
						int delta = (rowIndex - FirstVisibleRow) + VirtualBufferSize;
						// A row outside the buffer is read with the first visible row moved by
						// the shift, so the slots stay in step with the rows asked for; it is
						// moved back once the row is read.
						int shift = 0;
						// Example: row 85 with FirstVisibleRow 100 and VirtualBufferSize 10 gives
						// delta -5, so the window moves to start at row 95 and slot 0 then holds
						// row 85.
						if (delta < 0)
						{
							shift = delta;
							delta = 0;
						}
						else if (delta > (m_buffer.Count - 1))
						{
							// Past the end, the shift equals the overshoot, which leaves
							// the row in the last slot. Example: 30 slots and delta 32 scrolls by
							// 3, after which the row is at slot 29.
							shift = delta - m_buffer.Count + 1;
							delta = m_buffer.Count - 1;
						}
						FirstVisibleRow += shift;
						// The fetch starts at the slot for row 0 when that is inside the window,
						// since rows before 0 do not exist. Example: FirstVisibleRow 3 and
						// VirtualBufferSize 10 put row 0 in slot 7, so slots 0 to 6 are not
						// requested and firstRowIndex is 7 + 3 - 10 = 0.
						if (delta < m_upperValidBound)
						{
							m_eventBuffer.FirstIndex = Math.Max(0, -FirstVisibleRow + VirtualBufferSize);
							m_eventBuffer.LastIndex = Math.Min(m_upperValidBound, (RowCount - FirstVisibleRow) + (2 * VirtualBufferSize));
							m_eventBuffer.IsReadOnly = false;
							int firstRowIndex = (m_eventBuffer.FirstIndex + FirstVisibleRow) - VirtualBufferSize;
							// The first requested row is passed both as an absolute index and
							// relative to the first visible row, which is negative for rows above
							// it.
							m_listControl.OnRowDataNeeded(firstRowIndex, firstRowIndex - FirstVisibleRow, m_eventBuffer, out rowCount);
							m_upperValidBound = m_eventBuffer.FirstIndex;
							if (m_bottomValidBound >= 0)
							{
								m_bottomValidBound = Math.Max(m_bottomValidBound, m_eventBuffer.LastIndex);
							}
							else
							{
								m_bottomValidBound = m_eventBuffer.LastIndex - 1;
							}
						}
						else if (delta > m_bottomValidBound)
						{
							m_eventBuffer.FirstIndex = Math.Max(m_bottomValidBound + 1, -FirstVisibleRow + VirtualBufferSize);
							m_eventBuffer.LastIndex = Math.Min(BufferSize, (RowCount - FirstVisibleRow) + (2 * VirtualBufferSize));
							m_eventBuffer.IsReadOnly = false;
							int firstRowIndex = (m_eventBuffer.FirstIndex + FirstVisibleRow) - VirtualBufferSize;
							m_listControl.OnRowDataNeeded(firstRowIndex, firstRowIndex - FirstVisibleRow, m_eventBuffer, out rowCount);
							if (m_upperValidBound >= 0)
							{
								m_upperValidBound = Math.Min(m_upperValidBound, m_eventBuffer.FirstIndex);
							}
							else
							{
								m_upperValidBound = m_eventBuffer.FirstIndex;
							}
							m_bottomValidBound = m_eventBuffer.LastIndex - 1;
						}
						dataObject = m_buffer[delta];
						m_returnRowCount = rowCount;
						FirstVisibleRow -= shift;
					}
					return dataObject;
				}
			}
			/// <summary>
			/// The slot contents are shifted before the new value is stored, so each loaded row
			/// stays in the slot for its index. Example: going from 100 to 103 calls Scroll(3), and
			/// what was in slot 3 moves to slot 0.
			/// </summary>
			public int FirstVisibleRow
			{
				get
				{
					return m_firstVisibleRow;
				}
				set
				{
					if (m_firstVisibleRow != value)
					{
						int scrollSize = m_firstVisibleRow - value;
						Scroll(-scrollSize);
						m_firstVisibleRow = value;
					}
				}
			}
			/// <summary>
			/// The buffer only grows, and the bottom bound is pulled back within the new last slot.
			/// </summary>
			public int VisibleRowCount
			{
				get
				{
					return m_visibleRowCount;
				}
				set
				{
					if (value < 0)
					{
						throw new ArgumentException("VisibleRowCount can't be negative");
					}
					if (m_visibleRowCount != value)
					{
						m_visibleRowCount = value;
						CreateBuffer();
						if (m_bottomValidBound > -1)
						{
							m_bottomValidBound = Math.Min(m_bottomValidBound, BufferSize - 1);
						}
					}
				}
			}
			/// <summary>
			/// Changing the margin moves the visible rows to other slots, so the contents shift by
			/// the difference after the buffer has grown. Example: 10 to 15 calls Scroll(-5), and
			/// the first visible row moves from slot 10 to slot 15.
			/// </summary>
			public int VirtualBufferSize
			{
				get
				{
					return m_bufferSize;
				}
				set
				{
					if (value < 0)
					{
						throw new ArgumentException("VirtualBufferSize can't be negative");
					}
					if (m_bufferSize != value)
					{
						int scrollSize = m_bufferSize - value;
						m_bufferSize = value;
						CreateBuffer();
						Scroll(scrollSize);
					}
				}
			}
			/// <summary>
			/// A negative value selects the unknown-count mode of the indexer; setting it does not
			/// invalidate the slots.
			/// </summary>
			public int RowCount
			{
				get
				{
					return m_rowCount;
				}
				set
				{
					m_rowCount = value;
				}
			}
			/// <summary>
			/// The row held in the first valid slot, clamped to 0, or -1 when nothing is loaded.
			/// Example: upper bound 4, FirstVisibleRow 100 and VirtualBufferSize 10 give 94.
			/// </summary>
			public int FirstBufferedRowIndex
			{
				get
				{
					int firstRowIndex = -1;
					if (m_upperValidBound >= 0 || m_bottomValidBound >= 0)
					{
						firstRowIndex = Math.Max(0, Math.Max(m_upperValidBound, 0) + FirstVisibleRow - VirtualBufferSize);
					}
					return firstRowIndex;
				}
			}
			/// <summary>
			/// The same row relative to the first visible row; the example above gives -6.
			/// </summary>
			public int FirstBufferedRowVisibleIndex
			{
				get
				{
					int firstRowVisibleIndex = FirstBufferedRowIndex;
					if (firstRowVisibleIndex >= 0)
					{
						firstRowVisibleIndex -= FirstVisibleRow;
					}
					return firstRowVisibleIndex;
				}
			}
			public int RowsReturned
			{
				get
				{
					return m_returnRowCount;
				}
			}
			/// <summary>
			/// A read-only view of the valid slots, or an empty one when none are valid. It is the
			/// same object the indexer hands to OnRowDataNeeded, so a later row read moves its
			/// bounds.
			/// </summary>
			public IList GetBuffer()
			{
				m_eventBuffer.IsReadOnly = true;
				m_eventBuffer.FirstIndex = 0;
				m_eventBuffer.LastIndex = 0;
				if (m_upperValidBound >= 0 || m_bottomValidBound >= 0)
				{
					if (m_upperValidBound >= 0)
					{
						m_eventBuffer.FirstIndex = m_upperValidBound;
					}
					m_eventBuffer.LastIndex = m_eventBuffer.FirstIndex;
					if (m_bottomValidBound >= 0)
					{
						m_eventBuffer.LastIndex = m_bottomValidBound + 1;
					}
					else
					{
						m_eventBuffer.LastIndex = m_buffer.Count;
					}
				}
				return m_eventBuffer;
			}
			/// <summary>
			/// A positive size moves contents toward slot 0 and a negative one toward the end, and
			/// the valid bounds move with them. A shift as large as the buffer, or one that pushes
			/// the whole valid range out, invalidates everything. Example: 30 slots all valid and
			/// Scroll(5) leave slots 0 to 24 valid with what was in 5 to 29.
			/// </summary>
			public void Scroll(int scrollSize)
			{
				if (m_upperValidBound >= 0 || m_bottomValidBound >= 0)
				{
					int index;
					if (scrollSize < 0)
					{
						if (scrollSize > -BufferSize)
						{
							// Copying from the end downward reads each source slot before it is
							// overwritten; the upward loop below does the same for the other
							// direction.
							for (index = BufferSize - 1; index >= -scrollSize; index--)
							{
								m_buffer[index] = m_buffer[index + scrollSize];
							}
							m_upperValidBound += -scrollSize;
							m_bottomValidBound = Math.Min(BufferSize - 1, m_bottomValidBound - scrollSize);
							m_returnRowCount = Math.Min(VisibleRowCount, m_returnRowCount - scrollSize);
							if (m_upperValidBound > (BufferSize - 1))
							{
								m_upperValidBound = -1;
								m_bottomValidBound = -1;
							}
						}
						else
						{
							m_upperValidBound = -1;
							m_bottomValidBound = -1;
							m_returnRowCount = 0;
						}
					}
					else if (scrollSize > 0)
					{
						if (scrollSize < BufferSize)
						{
							for (index = 0; index < (BufferSize - scrollSize); index++)
							{
								m_buffer[index] = m_buffer[index + scrollSize];
							}
							m_upperValidBound = Math.Max(0, m_upperValidBound - scrollSize);
							m_bottomValidBound -= scrollSize;
							m_returnRowCount = Math.Max(0, m_returnRowCount - scrollSize);
							if (m_bottomValidBound < 0)
							{
								m_upperValidBound = -1;
								m_bottomValidBound = -1;
							}
						}
						else
						{
							m_upperValidBound = -1;
							m_bottomValidBound = -1;
							m_returnRowCount = 0;
						}
					}
				}
			}

			/// <summary>
			/// Pads with nulls and never removes slots, so the backing list can be longer than
			/// BufferSize.
			/// </summary>
			private void CreateBuffer()
			{
				while (BufferSize > m_buffer.Count)
				{
					m_buffer.Add(null);
				}
			}

			/// <summary>
			/// Example: 20 visible rows and a margin of 5 give 30 slots.
			/// </summary>
			private int BufferSize { get { return m_visibleRowCount + 2 * m_bufferSize; } }

			private List m_listControl;
			private DataBuffer m_eventBuffer;
			private ArrayList m_buffer;
			private int m_rowCount;
			private int m_firstVisibleRow;
			private int m_visibleRowCount;
			private int m_bufferSize;
			/// <summary>
			/// Inclusive slot range of current data; -1 means no bound.
			/// </summary>
			private int m_upperValidBound;
			private int m_bottomValidBound;
			/// <summary>
			/// Rows the control reported through OnRowDataNeeded, as adjusted by scrolling.
			/// </summary>
			private int m_returnRowCount;
		}
	}

	#region Colors

	/// <summary>
	/// Setters go through SetColorValue so Changed fires only on a real change. The designer finds
	/// ResetX and ShouldSerializeX by name, and here the base always serializes and resets nothing.
	/// </summary>
	[TypeConverter(typeof(ListColorsTypeConverter))]
	public class BaseListColors
	{
		/// <summary>
		/// No handler is attached yet, so the color assignments made while constructing raise
		/// nothing.
		/// </summary>
		internal BaseListColors()
		{
			m_changed = null;

			Foreground = Color.Empty;
			Background = Color.Empty;
		}

		[NotifyParentProperty(true)]
		public Color Foreground
		{
			get { return m_foreground; }
			set { SetColorValue(ref m_foreground, value); }
		}
		[NotifyParentProperty(true)]
		public Color Background
		{
			get { return m_background; }
			set { SetColorValue(ref m_background, value); }
		}

		protected virtual void ResetForeground() { }
		protected virtual void ResetBackground() { }

		protected virtual bool ShouldSerializeForeground() { return true; }
		protected virtual bool ShouldSerializeBackground() { return true; }

		public override string ToString()
		{
			return string.Format("Foreground = {0}, Background = {1}", GetColorName(m_foreground), GetColorName(m_background));
		}
		internal event EventHandler Changed
		{
			add { m_changed += value; }
			remove { m_changed -= value; }
		}

		/// <summary>
		/// Color equality also compares how a color was made, so a named color and the same ARGB
		/// value count as different and raise Changed.
		/// </summary>
		protected void SetColorValue(ref Color color, Color value)
		{
			if (color != value)
			{
				color = value;
				OnChanged();
			}
		}

		protected void OnChanged()
		{
			if (m_changed != null)
			{
				m_changed(this, EventArgs.Empty);
			}
		}
		/// <summary>
		/// An empty color is shown as "Empty" and any other through Color's TypeConverter; with no
		/// converter the result is null.
		/// </summary>
		protected static string GetColorName(Color color)
		{
			string s = null;
			if (color.IsEmpty)
			{
				s = "Empty";
			}
			else
			{
				TypeConverter colorTypeConverter = TypeDescriptor.GetConverter(typeof(Color));
				if (colorTypeConverter != null)
				{
					s = colorTypeConverter.ConvertToString(color);
				}
			}
			return s;
		}

		private Color m_foreground;
		private Color m_background;
		private EventHandler m_changed;
	}

	/// <summary>
	/// Colors of the totals row, with system-color defaults that Reset restores and that are left
	/// out of serialization.
	/// </summary>
	public class ListTotalColors : BaseListColors
	{
		/// <summary>
		/// The system colors are read once, when the type is first used.
		/// </summary>
		internal static readonly Color DefaultBackground = System.Drawing.SystemColors.Control;
		internal static readonly Color DefaultForeground = System.Drawing.SystemColors.WindowText;

		public ListTotalColors()
		{
			Foreground = DefaultForeground;
			Background = DefaultBackground;
		}

		protected override void ResetBackground() { Background = DefaultBackground; }

		protected override void ResetForeground() { Foreground = DefaultForeground; }

		protected override bool ShouldSerializeBackground() { return Background != DefaultBackground; }

		protected override bool ShouldSerializeForeground() { return Foreground != DefaultForeground; }
	}

	/// <summary>
	/// Adds a highlighted pair to the base pair, each with its own default, Reset and
	/// ShouldSerialize.
	/// </summary>
	public class ListColumnHeaderColors : BaseListColors
	{
		internal static readonly Color DefaultHeaderBackground = System.Drawing.SystemColors.Control;
		internal static readonly Color DefaultHeaderForeground = System.Drawing.SystemColors.WindowText;
		internal static readonly Color DefaultHighlightedHeaderBackground = System.Drawing.SystemColors.Control;
		internal static readonly Color DefaultHighlightedHeaderForeground = System.Drawing.SystemColors.WindowText;

		private Color m_highlightedBackground;
		private Color m_highlightedForeground;

		internal ListColumnHeaderColors() 
		{
			Foreground = DefaultHeaderForeground;
			Background = DefaultHeaderBackground;

			HighlightedForeground = DefaultHighlightedHeaderForeground;
			HighlightedBackground = DefaultHighlightedHeaderBackground;
		}

		[NotifyParentProperty(true)]
		public Color HighlightedForeground
		{
			get { return m_highlightedForeground; }
			set { SetColorValue(ref m_highlightedForeground, value); }
		}
		[NotifyParentProperty(true)]
		public Color HighlightedBackground
		{
			get { return m_highlightedBackground; }
			set { SetColorValue(ref m_highlightedBackground, value); }
		}

		public override string ToString()
		{
			return string.Format("Foreground = {0}, Background = {1}, Highlighted Foreground = {2}, Highlighted Background = {3}",
				GetColorName(Foreground),
				GetColorName(Background),
				GetColorName(HighlightedForeground),
				GetColorName(HighlightedBackground));
		}

		protected override void ResetBackground() { Background = DefaultHeaderBackground; }

		protected override void ResetForeground() { Foreground = DefaultHeaderForeground; }

		protected virtual void ResetHighlightedBackground() { HighlightedBackground = DefaultHighlightedHeaderBackground; }

		protected virtual void ResetHighlightedForeground() { HighlightedForeground = DefaultHighlightedHeaderForeground; }

		protected override bool ShouldSerializeBackground() { return Background != DefaultHeaderBackground; }

		protected override bool ShouldSerializeForeground() { return Foreground != DefaultHeaderForeground; }

		protected virtual bool ShouldSerializeHighlightedBackground() { return HighlightedBackground != DefaultHighlightedHeaderBackground; }

		protected virtual bool ShouldSerializeHighlightedForeground() { return HighlightedForeground != DefaultHighlightedHeaderForeground; }
	}

	/// <summary>
	/// Adds a selected pair to the base pair, with defaults from the window and highlight system
	/// colors.
	/// </summary>
	public class ListColors : BaseListColors
	{
		internal static readonly Color DefaultListColorBackground = System.Drawing.SystemColors.Window;
		internal static readonly Color DefaultListColorForeground = System.Drawing.SystemColors.WindowText;
		internal static readonly Color DefaultListColorSelectedBackground = System.Drawing.SystemColors.Highlight;
		internal static readonly Color DefaultListColorSelectedForeground = System.Drawing.SystemColors.HighlightText;

		private Color m_selectedForeground;
		private Color m_selectedBackground;

		internal ListColors()
		{
			Foreground = DefaultListColorForeground;
			Background = DefaultListColorBackground;

			SelectedForeground = DefaultListColorSelectedForeground;
			SelectedBackground = DefaultListColorSelectedBackground;
		}
		/// <summary>
		/// Copies the four colors; handlers attached to Changed on the source are not carried over.
		/// </summary>
		internal ListColors(ListColors colors)
		{
			Foreground = colors.Foreground;
			Background = colors.Background;

			SelectedForeground = colors.SelectedForeground;
			SelectedBackground = colors.SelectedBackground;
		}

		[NotifyParentProperty(true)]
		public Color SelectedForeground
		{
			get { return m_selectedForeground; }
			set { SetColorValue(ref m_selectedForeground, value); }
		}
		[NotifyParentProperty(true)]
		public Color SelectedBackground
		{
			get { return m_selectedBackground; }
			set { SetColorValue(ref m_selectedBackground, value); }
		}

		public override string ToString()
		{
			return string.Format("Foreground = {0}, Background = {1}, Selected Foreground = {2}, Selected Background = {3}",
				GetColorName(Foreground),
				GetColorName(Background),
				GetColorName(SelectedForeground),
				GetColorName(SelectedBackground));
		}

		protected override void ResetBackground() { Background = DefaultListColorBackground; }

		protected override void ResetForeground() { Foreground = DefaultListColorForeground; }

		protected virtual void ResetSelectedBackground() { SelectedBackground = DefaultListColorSelectedBackground; }

		protected virtual void ResetSelectedForeground() { SelectedForeground = DefaultListColorSelectedForeground; }

		protected override bool ShouldSerializeBackground() { return Background != DefaultListColorBackground; }

		protected override bool ShouldSerializeForeground() { return Foreground != DefaultListColorForeground; }

		protected virtual bool ShouldSerializeSelectedBackground() { return SelectedBackground != DefaultListColorSelectedBackground; }

		protected virtual bool ShouldSerializeSelectedForeground() { return SelectedForeground != DefaultListColorSelectedForeground; }
	}

	#endregion
}
