/*
 * Holds the ordered columns that belong directly to a List control or to a ListColumnGroup, and
 * computes their layout over several lines. Columns flow left to right on one line up to a column
 * with LastOnLine set; the next column starts a new line below. GetDepth, LayoutColumns and Width
 * all walk that same grouping. Insert takes a column out of the collection it currently sits in
 * before placing it. The insert and remove hooks set the column's owner list and parent group,
 * then notify the owner list through ColumnListChanged.
 */
namespace Clarion.Windows.Forms
{
    using System;
    using System.Collections;
    using System.ComponentModel.Design.Serialization;
    using System.Drawing;

    [DesignerSerializer("Clarion.Windows.Forms.Design.ListColumnCollectionCodeDomSerializer, DorbeVo.Clarion.Design, Version=4.0.0.12799, Culture=neutral, PublicKeyToken=2573b09448f41939", "System.ComponentModel.Design.Serialization.CodeDomSerializer, System.Design, Version=2.0.0.0, Culture=neutral, PublicKeyToken=b03f5f7f11d50a3a")]
    public class ListColumnCollection : CollectionBase
    {
        // columns always have an owner List control. In the case of a column at the same level as the group,
        // the owner list control is the parent list control.
        private List m_ownerListControl;
        // this is the owner grid column if the columns are sub columns of a group
        private ListColumnGroup m_ownerColumnGroup;

        /// <summary>
        /// Null is rejected. The column's own Remove runs before it is appended, and the returned
        /// value is its new index.
        /// </summary>
        public int Add( BaseListColumn newColumn )
        {
            if( newColumn == null )
            {
                throw new ArgumentNullException( "newColumn" );
            }

            newColumn.Remove();

            return this.List.Add( newColumn );
        }

        /// <summary>
        /// Each element goes through Add in array order. A null element throws at that point, and
        /// the elements before it stay added.
        /// </summary>
        public void AddRange( BaseListColumn[] newColumns )
        {
            if( newColumns == null )
            {
                throw new ArgumentNullException("newColumns");
            }

            foreach( BaseListColumn newColumn in newColumns )
            {
                Add(newColumn);
            }
        }

        /// <summary>
        /// The collection that currently holds the column is found through its parent group's
        /// SubColumns, or through its owner list's Columns when it is top-level. The column is
        /// removed from there, then inserted at index.
        /// </summary>
        public void Insert(int index, BaseListColumn newColumn)
        {
            if( newColumn == null )
            {
                throw new ArgumentNullException( "newColumn" );
            }

            ListColumnCollection columnList = null;
            if( newColumn.ParentColumn != null )
            {
                columnList = newColumn.ParentColumn.SubColumns;
            }
            else if( newColumn.OwnerListControl != null )
            {
                columnList = newColumn.OwnerListControl.Columns;
            }

            if( columnList != null )
            {
                int oldIndex = columnList.IndexOf(newColumn);
                if( oldIndex >= 0 )
                {
                    // Moving forward within the same collection shifts the target left by one
                    // after the removal. For example, moving A from 0 to 3 in A,B,C,D lowers the
                    // index to 2, which gives B,C,A,D. Top-level collections match because both
                    // groups are null.
                    if( columnList.OwnerColumnGroup == this.OwnerColumnGroup && index > oldIndex )
                    {
                        index--;
                    }

                    columnList.RemoveAt(oldIndex);
                }
            }

            this.List.Insert(index, newColumn);
        }

        /// <summary>
        /// Nothing happens when beforeColumn is null, is not in this collection, or IsChildOf
        /// reports it as inside column. Column is passed as a group, or as null when it is not one.
        /// </summary>
        public void InsertBefore(BaseListColumn column, BaseListColumn beforeColumn)
        {
            if( beforeColumn != null && beforeColumn.IsChildOf(column as ListColumnGroup) == false )
            {
                int insertIndex = this.List.IndexOf(beforeColumn);
                if( insertIndex >= 0 )
                {
                    Insert(insertIndex, column);
                }
            }
        }

        /// <summary>
        /// A column that is not in this collection is ignored silently.
        /// </summary>
        public void Remove(BaseListColumn column)
        {
            int columnIndex = List.IndexOf(column);
            if( columnIndex >= 0 )
            {
                RemoveAt(columnIndex);
            }
        }

        public int IndexOf(BaseListColumn column)
        {
            return List.IndexOf( column );
        }

        /// <summary>
        /// Sums, line by line, the largest header depth and row depth among the line's columns. For
        /// example, A (1,1, LastOnLine), B (2,1) and C (1,3) give 1 + 2 = 3 header rows and 1 + 3 =
        /// 4 rows. An empty collection gives 0 and 0.
        /// </summary>
        public void GetDepth( out int headerHeight, out int rowHeight )
        {
            headerHeight = 0;
            rowHeight = 0;

            int i = 0;
            while( i < Count )
            {
                int maxIndex = i;
                int maxHeaderDepth = 0;
                int maxRowDepth = 0;
                bool lastOnLine = false;
                while( maxIndex < Count )
                {
                    // The flag is tested before the next column is read, so the column that set
                    // LastOnLine still belongs to the current line.
                    if( lastOnLine )
                    {
                        break;
                    }

                    BaseListColumn column = this[maxIndex];
                    int columnHeaderDepth;
                    int columnRowDepth;
                    column.GetDepth( out columnHeaderDepth, out columnRowDepth );
                    maxHeaderDepth = Math.Max(maxHeaderDepth, columnHeaderDepth);
                    maxRowDepth = Math.Max( maxRowDepth, columnRowDepth );
                    lastOnLine = column.LastOnLine;
                    maxIndex++;
                }

                headerHeight += maxHeaderDepth;
                rowHeight += maxRowDepth;
                i = maxIndex;
            }
        }

        /// <summary>
        /// Places each line's columns left to right from p and moves down between lines. Lines with
        /// more lines after them get depths of headerDepth1/rowDepth1 plus their own height. The
        /// final line receives headerDepth2/rowDepth2, so it reaches the overall depth the caller
        /// passes.
        /// </summary>
        public void LayoutColumns( Point p, int headerDepth1, int rowDepth1, int headerDepth2, int rowDepth2 )
        {
            int i = 0;
            // columnsRight is the right edge of the widest line. Columns ending a line use it to
            // size their caption gap.
            int columnsRight = p.X + this.Width;
            while( i < Count )
            {
                int maxHeaderHeight = 0;
                int maxRowHeight = 0;
                bool lastOnLine = false;
                int maxIndex = i;
                while( maxIndex < Count )
                {
                    if( lastOnLine )
                    {
                        break;
                    }

                    BaseListColumn column = this[maxIndex];
                    int columnHeaderHeight;
                    int columnRowHeight;
                    column.GetDepth( out columnHeaderHeight, out columnRowHeight );
                    maxHeaderHeight = Math.Max( maxHeaderHeight, columnHeaderHeight );
                    maxRowHeight = Math.Max( maxRowHeight, columnRowHeight );
                    lastOnLine = column.LastOnLine;
                    maxIndex++;
                }

                int maxHeaderDepth;
                int maxRowDepth;
                if( maxIndex < Count )
                {
                    maxHeaderDepth = headerDepth1 + maxHeaderHeight;
                    maxRowDepth = rowDepth1 + maxRowHeight;
                }
                else
                {
                    maxHeaderDepth = headerDepth2;
                    maxRowDepth = rowDepth2;
                }

                Point x = p;
                for( int j = i; j < maxIndex; j++ )
                {
                    BaseListColumn column = this[j];
                    column.RecalcLayout(x, headerDepth1, rowDepth1, maxHeaderDepth, maxRowDepth, headerDepth2, rowDepth2, columnsRight);
                    x.X += column.Width;
                }

                // Only header rows move p down, each OwnerListControl.HeaderHeight pixels high.
                // This needs an owner list, and row heights do not move p.
                p.Y += maxHeaderHeight * this.OwnerListControl.HeaderHeight;

                i = maxIndex;
                headerDepth1 += maxHeaderHeight;
                rowDepth1 += maxRowHeight;
            }
        }

        /// <summary>
        /// Disposes every column, which for groups recurses through their sub-columns, and then
        /// empties the collection.
        /// </summary>
        public void Dispose()
        {
            for( int i = 0; i < Count; i++ )
            {
                this[i].Dispose();
            }
            Clear();
        }

        public ListColumnGroup OwnerColumnGroup
        {
            get { return m_ownerColumnGroup; }
        }

        /// <summary>
        /// Read-only indexer; OnValidate ensures that only BaseListColumn objects are stored.
        /// </summary>
        public BaseListColumn this[int index]
        {
            get { return List[index] as BaseListColumn; }
        }

        /// <summary>
        /// Returns null for an empty collection instead of throwing.
        /// </summary>
        public BaseListColumn First
        {
            get
            {
                if( Count <= 0 )
                    return null;
                else
                    return this[0];
            }
        }

        /// <summary>
        /// Returns null for an empty collection instead of throwing.
        /// </summary>
        public BaseListColumn Last
        {
            get
            {
                if( Count <= 0 )
                    return null;
                else
                    return this[Count - 1];
            }
        }

        /// <summary>
        /// Returns the width of the widest line. For example, widths 50, 30 (LastOnLine) and 40
        /// give lines of 80 and 40, so 80. The final line counts even without LastOnLine.
        /// </summary>
        public int Width
        {
            get
            {
                int width = 0;
                int lineWidth = 0;
                foreach( BaseListColumn column in this )
                {
                    lineWidth += column.Width;
                    if( column.LastOnLine )
                    {
                        width = Math.Max(width, lineWidth);
                        lineWidth = 0;
                    }
                }

                width = Math.Max(width, lineWidth);
                return width;
            }
        }

        /// <summary>
        /// Walks from the last column to the first. Once any column reports fixed, it and every
        /// column before it are marked fixed, so the fixed columns form a leading run. For example,
        /// widths 20, 30, 40 with only index 1 fixed mark indexes 0 and 1 fixed, set index 2
        /// unfixed, and return 50.
        /// </summary>
        public int GetFixedWidth()
        {
            int width = 0;
            bool fixedColumn = false;
            for( int i = Count-1; i >= 0; i-- )
            {
                bool result = this[i].GetFixed();
                fixedColumn = fixedColumn ? true : result;
                this[i].SetFixed( fixedColumn );

                if( fixedColumn )
                {
                    width += this[i].Width;
                }
            }

            return width;
        }

        /// <summary>
        /// CollectionBase calls this before insert, set and remove, so anything that is not a
        /// column is rejected with ArgumentException.
        /// </summary>
        protected override void OnValidate( object value )
        {
            if( !(value is BaseListColumn) )
            {
                throw new ArgumentException("value is not a ListColumn");
            }

            base.OnValidate (value);
        }

        /// <summary>
        /// Gives the inserted column this collection's owner list and parent group before the owner
        /// is told the column list changed.
        /// </summary>
        protected override void OnInsertComplete( int index, object value )
        {
            ((BaseListColumn) value).OwnerListControl = this.m_ownerListControl;
            ((BaseListColumn) value).SetParentColumn( m_ownerColumnGroup );
            base.OnInsertComplete (index, value);
            if( m_ownerListControl != null )
            {
                m_ownerListControl.ColumnListChanged();
            }
        }

        /// <summary>
        /// Clears the removed column's parent group, then notifies the owner list.
        /// </summary>
        protected override void OnRemoveComplete( int index, object value )
        {
            ((BaseListColumn) value).SetParentColumn(null);
            base.OnRemove (index, value);
            if( m_ownerListControl != null )
            {
                m_ownerListControl.ColumnListChanged();
            }
        }

        /// <summary>
        /// A list-level collection has no owning group; the second constructor supplies one for a
        /// group's sub-columns.
        /// </summary>
        internal ListColumnCollection( List ownerListControl )
        {
            m_ownerListControl = ownerListControl;
            m_ownerColumnGroup = null;
        }

        internal ListColumnCollection( List ownerListControl, ListColumnGroup parentColumn )
            : this( ownerListControl )
        {
            m_ownerColumnGroup = parentColumn;
        }

        /// <summary>
        /// Setting the owner also passes it to every child column, and groups carry it further down
        /// to their own sub-columns.
        /// </summary>
        internal List OwnerListControl
        {
            get 
            {
                return m_ownerListControl; 
            }
            set 
            { 
                m_ownerListControl = value;
                foreach( BaseListColumn childColumn in this )
                {
                    childColumn.OwnerListControl = value;
                }
            }
        }

        internal void ClearAutogeneratedColumns()
        {
            int i = 0;
            while( i < Count )
            {
                BaseListColumn column = this[i];
                ListColumnGroup group = column as ListColumnGroup;
                if( group != null )
                {
                    group.SubColumns.ClearAutogeneratedColumns();
                    i++;
                }
                else
                {
                    BaseDataListColumn dataColumn = column as BaseDataListColumn;
                    if( dataColumn != null )
                    {
                        if( dataColumn.AutoGenerated )
                        {
                            RemoveAt(i);
                        }
                        else
                        {
                            i++;
                        }
                    }
                }
            }
        }
    }
}
