/*
 * Wraps a child DataView so it can be bound like a root list. The constructor climbs parent rows
 * from the first row of the given view to its topmost ancestor through the named relation, then
 * takes that ancestor's child view through the same relation. Every list, binding and sort member
 * afterwards forwards to that child view through DataViewAsList. Sorting also copies the resulting
 * sort string into the matching DataViewManager setting.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.ComponentModel;
using System.Collections;
using Clarion;

namespace Clarion.Windows.Forms
{
	public class RootDataView : IRootBindingListView, IBindingListView, IBindingList, IList, ICollection, IEnumerable
	{
		private System.Data.DataView m_rootDataView;
		private System.Collections.IList m_dataView;
		private string m_propertyName;
		private DataRowView m_rootDataRowView;

		/// <summary>
		/// Throws ArgumentNullException for a null view or for a null or empty relation name.
		/// Throws ArgumentException when no root child view is found, which includes an empty view.
		/// </summary>
		public RootDataView(System.Data.DataView dataView, string relationName)
		{
			if (dataView == null)
				throw new ArgumentNullException("dataView");
			if (string.IsNullOrEmpty(relationName))
				throw new ArgumentNullException("relationName");

			m_propertyName = relationName;
			m_dataView = dataView;

			m_rootDataRowView = null;
			m_rootDataView = null;
			if ((dataView != null) && (dataView.Count > 0))
			{
				// Climb parent rows from the first row. It stops at a row with no parent, a row
				// that is its own parent, or any cycle; a cycle clears oldRow.
				DataRow row = dataView[0].Row, lastRow = row, oldRow = null;
				HashSet<DataRow> visited = new HashSet<DataRow>();
				// With first row C, parent B and grandparent A, the loop visits C, B and A in
				// turn; GetParentRow on A returns null, so oldRow ends as A.
				while (lastRow != null)
				{
					if (!visited.Add(lastRow))
					{
						oldRow = null;
						break;
					}
					oldRow = lastRow;
					lastRow = lastRow.GetParentRow(m_propertyName);
					// A row that is its own parent ends the climb, with that row as oldRow.
					if (lastRow == oldRow)
						break;
					if (lastRow == row)
					{
						oldRow = null;
						break;
					}
				}
				if (oldRow != null)
				{
					// The handler is attached only around this edit round-trip. The code relies on
					// the BeginEdit/EndEdit pair to raise ListChanged on the view, and the handler
					// records the row view at the reported index. Detaching afterwards keeps later
					// changes from overwriting it.
					dataView.ListChanged += new ListChangedEventHandler(dataView_ListChanged);
					oldRow.BeginEdit();
					oldRow.EndEdit();
					dataView.ListChanged -= new ListChangedEventHandler(dataView_ListChanged);
				}
			}

			if (m_rootDataRowView != null)
			{
				// A DataRowView exposes each child relation as a property whose value is that
				// row's child DataView. Looking up the relation name therefore yields the root
				// row's children; a missing property leaves m_rootDataView null.
				PropertyDescriptor relationProp = TypeDescriptor.GetProperties(m_rootDataRowView)[m_propertyName];
				if (relationProp != null)
					m_rootDataView = relationProp.GetValue(m_rootDataRowView) as DataView;
			}

			if (m_rootDataView == null)
				throw new ArgumentException("dataView doesn't provide root datasource");
		}

		private void dataView_ListChanged(object sender, ListChangedEventArgs e)
		{
			// NewIndex indexes the view passed to the constructor; an item that is not a
			// DataRowView leaves the root row view null.
			m_rootDataRowView = m_dataView[e.NewIndex] as DataRowView;
		}

		#region IRootBindingListView Members

		string IRootBindingListView.RelationPropertyName
		{
			get { return m_propertyName; }
		}

		#endregion

		#region IBindingListView Members

		void IBindingListView.ApplySort(ListSortDescriptionCollection sorts)
		{
			DataViewAsList.ApplySort(sorts);
			// Writes the view's resulting Sort string to the manager's setting for the same table;
			// a view without a manager only sorts itself.
			if (m_rootDataView.DataViewManager != null)
			{
				System.Data.DataViewSetting setting = m_rootDataView.DataViewManager.DataViewSettings[m_rootDataView.Table];
				setting.Sort = m_rootDataView.Sort;
			}
		}

		string IBindingListView.Filter
		{
			get { return DataViewAsList.Filter; }
			set { DataViewAsList.Filter = value; }
		}

		void IBindingListView.RemoveFilter()
		{
			DataViewAsList.RemoveFilter();
		}

		ListSortDescriptionCollection IBindingListView.SortDescriptions
		{
			get { return DataViewAsList.SortDescriptions; }
		}

		bool IBindingListView.SupportsAdvancedSorting
		{
			get { return DataViewAsList.SupportsAdvancedSorting; }
		}

		bool IBindingListView.SupportsFiltering
		{
			get { return DataViewAsList.SupportsFiltering; }
		}

		#endregion

		#region IBindingList Members

		void IBindingList.AddIndex(PropertyDescriptor property)
		{
			DataViewAsList.AddIndex(property);
		}

		object IBindingList.AddNew()
		{
			return DataViewAsList.AddNew();
		}

		bool IBindingList.AllowEdit
		{
			get { return DataViewAsList.AllowEdit; }
		}

		bool IBindingList.AllowNew
		{
			get { return DataViewAsList.AllowNew; }
		}

		bool IBindingList.AllowRemove
		{
			get { return DataViewAsList.AllowRemove; }
		}

		void IBindingList.ApplySort(PropertyDescriptor property, ListSortDirection direction)
		{
			DataViewAsList.ApplySort(property, direction);
			// Same propagation as the ApplySort overload that takes sort descriptions.
			if (m_rootDataView.DataViewManager != null)
			{
				System.Data.DataViewSetting setting = m_rootDataView.DataViewManager.DataViewSettings[m_rootDataView.Table];
				setting.Sort = m_rootDataView.Sort;
			}
		}

		int IBindingList.Find(PropertyDescriptor property, object key)
		{
			return DataViewAsList.Find(property, key);
		}

		bool IBindingList.IsSorted
		{
			get { return DataViewAsList.IsSorted; }
		}

		event ListChangedEventHandler IBindingList.ListChanged
		{
			// Handlers subscribe directly to the child view, so notifications report that view's
			// indices.
			add { DataViewAsList.ListChanged += value; }
			remove { DataViewAsList.ListChanged -= value; }
		}

		void IBindingList.RemoveIndex(PropertyDescriptor property)
		{
			DataViewAsList.RemoveIndex(property);
		}

		void IBindingList.RemoveSort()
		{
			DataViewAsList.RemoveSort();
		}

		ListSortDirection IBindingList.SortDirection
		{
			get { return DataViewAsList.SortDirection; }
		}

		PropertyDescriptor IBindingList.SortProperty
		{
			get { return DataViewAsList.SortProperty; }
		}

		bool IBindingList.SupportsChangeNotification
		{
			get { return DataViewAsList.SupportsChangeNotification; }
		}

		bool IBindingList.SupportsSearching
		{
			get { return DataViewAsList.SupportsSearching; }
		}

		bool IBindingList.SupportsSorting
		{
			get { return DataViewAsList.SupportsSorting; }
		}

		#endregion

		#region IList Members

		int IList.Add(object value)
		{
			return DataViewAsList.Add(value);
		}

		void IList.Clear()
		{
			DataViewAsList.Clear();
		}

		bool IList.Contains(object value)
		{
			return DataViewAsList.Contains(value);
		}

		int IList.IndexOf(object value)
		{
			return DataViewAsList.IndexOf(value);
		}

		void IList.Insert(int index, object value)
		{
			DataViewAsList.Insert(index, value);
		}

		bool IList.IsFixedSize
		{
			get { return DataViewAsList.IsFixedSize; }
		}

		bool IList.IsReadOnly
		{
			get { return DataViewAsList.IsReadOnly; }
		}

		void IList.Remove(object value)
		{
			DataViewAsList.Remove(value);
		}

		void IList.RemoveAt(int index)
		{
			DataViewAsList.RemoveAt(index);
		}

		object IList.this[int index]
		{
			get
			{
				return DataViewAsList[index];
			}
			set
			{
				DataViewAsList[index] = value;
			}
		}

		#endregion

		#region ICollection Members

		void ICollection.CopyTo(Array array, int index)
		{
			DataViewAsList.CopyTo(array, index);
		}

		int ICollection.Count
		{
			get { return DataViewAsList.Count; }
		}

		bool ICollection.IsSynchronized
		{
			get { return DataViewAsList.IsSynchronized; }
		}

		object ICollection.SyncRoot
		{
			get { return DataViewAsList.SyncRoot; }
		}

		#endregion

		#region IEnumerable Members

		IEnumerator IEnumerable.GetEnumerator()
		{
			return DataViewAsList.GetEnumerator();
		}

		#endregion

		/// <summary>
		/// Every interface member goes through this property, which is non-null once the
		/// constructor succeeds.
		/// </summary>
		private IBindingListView DataViewAsList
		{
			get
			{
				return m_rootDataView;
			}
		}
	}
}
