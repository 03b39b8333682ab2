/*
 * A column that holds nested sub-columns under a shared caption, so headers form a tree. Its
 * width, depth, fixed state and data-column lists come from its SubColumns collection. Layout,
 * header painting and hit testing recurse into the sub-columns. RecalcLayout gives the caption one
 * header row and lays the sub-columns out beneath it.
 */
namespace Clarion.Windows.Forms
{
    using System.ComponentModel;
    using System.Drawing;
    using System.Collections.Generic;
    using System.Windows.Forms;
    using System;

    public class ListColumnGroup : BaseListColumn
    {
        #region Public properties

        /// <summary>
        /// Created lazily with the current owner list and this group as parent, so columns added
        /// later receive both.
        /// </summary>
        [Description(DescriptionAttribute.DescriptionValue.GridColumnGroup_SubColumnsDescr),
        DesignerSerializationVisibility(DesignerSerializationVisibility.Content),
        Editor("System.Windows.Forms.Design.CollectionEditor, System.Design", typeof(System.Drawing.Design.UITypeEditor)),
        Browsable(false),
        Category("Behavior")]
        public ListColumnCollection SubColumns
        {
            get 
            {
                if( m_subColumns == null )
                {
                    m_subColumns = new ListColumnCollection(OwnerListControl, this);
                }
                return m_subColumns; 
            }
        }

        // Width should be derived from sub-columns so hide in designer
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        [Browsable(false)]
        public override int Width
        {
            // Equals the width of the widest sub-column line. Setting it throws
            // NotSupportedException, so width changes only through the sub-columns.
            get { return SubColumns.Width; }
            set { throw new NotSupportedException(); }
        }

        /// <summary>
        /// Also passes the owner to sub-columns that already exist. A collection not yet created
        /// picks the owner up when the lazy getter builds it.
        /// </summary>
        [Browsable(false)]
        public override List OwnerListControl
        {
            get { return base.OwnerListControl; }
            internal set
            {
                base.OwnerListControl = value;
                if( m_subColumns != null )
                {
                    m_subColumns.OwnerListControl = value;
                }
            }
        }

        #endregion

        #region Constructors

        public ListColumnGroup()
        {
            m_subColumns = null;
        }

        public ListColumnGroup( List ownerList )
            : base( ownerList )
        {
            m_subColumns = null;
        }

        #endregion
        
        #region Public methods

        /// <summary>
        /// Disposes the sub-columns through the getter, which creates an empty collection first if
        /// none exists.
        /// </summary>
        public override void Dispose()
        {
            SubColumns.Dispose();
        }

        /// <summary>
        /// Copies the caption text, owner and caption rectangle, and clones each sub-column through
        /// its own Clone. Other base properties keep a new group's defaults.
        /// </summary>
        public override object Clone()
        {
            ListColumnGroup clone = new ListColumnGroup();

            // BaseListColumn properties
            clone.CaptionText = this.CaptionText;
            // The owner is set before SubColumns is first read, so the clone's lazily created
            // collection starts with that owner.
            clone.OwnerListControl = this.OwnerListControl;
            clone.CaptionBoundingRectangle = this.CaptionBoundingRectangle;
            foreach( BaseListColumn subColumn in this.SubColumns )
            {
                clone.SubColumns.Add( subColumn.Clone() as BaseListColumn );
            }
            return clone;
        }
        #endregion

        #region Internal methods

        /// <summary>
        /// Appends data columns to the last list in columnLines and starts a new list after each
        /// LastOnLine column that has a column following it. Nested groups recurse into the same
        /// structure. columnLines must already hold at least one list, or columnLines[Count-1]
        /// throws.
        /// </summary>
        internal void GetColumnLines( List<List<BaseDataListColumn>> columnLines )
        {
            for( int i = 0; i < SubColumns.Count; )
            {
                int j = i;
                bool lastOnLine = false;
                // line is read once per line of this group. Data columns after a nested group on
                // the same line therefore still go to the list that was last when the line began.
                List<BaseDataListColumn> line = columnLines[columnLines.Count-1];

                while( j < SubColumns.Count )
                {
                    if( lastOnLine )
                    {
                        // add another line
                        columnLines.Add(new List<BaseDataListColumn>());
                        break;
                    }

                    BaseListColumn column = SubColumns[j];
                    lastOnLine = column.LastOnLine;
                    j++;

                    BaseDataListColumn dataColumn = column as BaseDataListColumn;
                    if( dataColumn != null )
                    {
                        line.Add(dataColumn);
                    }

                    ListColumnGroup groupColumn = column as ListColumnGroup;
                    if( groupColumn != null )
                    {
                        groupColumn.GetColumnLines( columnLines );
                    }
                }

                i = j;
            }
        }

        /// <summary>
        /// Paints the group's own caption through the base class, then the sub-column headers from
        /// last to first. The ref flags carry the alternation state across all of them.
        /// </summary>
        internal override void PaintHeader( PaintEventArgs e, bool withStyles, ref bool styleAlternated, ref bool colorAlternated )
        {
            base.PaintHeader( e, withStyles, ref styleAlternated, ref colorAlternated );
            for( int i = SubColumns.Count-1; i >= 0; i-- )
            {
                BaseListColumn column = SubColumns[i];
                column.PaintHeader( e, withStyles, ref styleAlternated, ref colorAlternated );
            }
        }

        /// <summary>
        /// Adds one header row for the group's caption on top of the sub-columns' depth; the row
        /// depth is unchanged. For example, one line of (1,1) sub-columns gives (2,1).
        /// </summary>
        internal override void GetDepth( out int headerDepth, out int rowDepth )
        {
            SubColumns.GetDepth( out headerDepth, out rowDepth );
            headerDepth += 1;
        }

        /// <summary>
        /// The caption sits at x, as wide as the group and one header row high.
        /// </summary>
        internal override void RecalcLayout( Point x, int headerDepth, int rowDepth, int maxHeaderDepth, int maxRowDepth, int maxHeaderDepth1, int maxRowDepth1, int columnsRight )
        {
            CaptionBoundingRectangle = new Rectangle( x.X, x.Y, Width, OwnerListControl.HeaderHeight );

            if( LastOnLine || IsLastColumn )
            {
                Rectangle captionBounds = CaptionBoundingRectangle;
                // A group that ends a line, or is the last column, fills the space up to
                // columnsRight with a gap rectangle. For example, a caption right edge of 300 and
                // columnsRight of 420 give a gap 120 pixels wide starting at 300.
                if( captionBounds.Right < columnsRight )
                {
                    CaptionGapRectangle = new Rectangle( CaptionBoundingRectangle.Right, CaptionBoundingRectangle.Top, columnsRight-CaptionBoundingRectangle.Right, CaptionBoundingRectangle.Height );
                }
                else
                {
                    CaptionGapRectangle = Rectangle.Empty;
                }
            }
            else
            {
                CaptionGapRectangle = Rectangle.Empty;
            }

            x.Y += OwnerListControl.HeaderHeight;

            // Sub-columns start one header row lower, at depth headerDepth+1. Their final line
            // receives maxHeaderDepth1/maxRowDepth1, so it reaches the same overall depth as the
            // group's own line.
            SubColumns.LayoutColumns( x, headerDepth+1, rowDepth, maxHeaderDepth1, maxRowDepth1 );
        }

        /// <summary>
        /// Flattens the data columns in order; the group adds nothing itself, and each sub-column
        /// adds its own.
        /// </summary>
        internal override void FillColumnList( List<BaseDataListColumn> columns )
        {
            foreach( BaseListColumn subColumn in SubColumns )
            {
                subColumn.FillColumnList(columns);
            }
        }

        internal override BaseListColumn GetColumnFromPoint( Point p, out ListHitTestType hitTest, out int rowIndex )
        {
            BaseListColumn column = null;
            rowIndex = DefaultValues.InvalidRowIndex;
            hitTest = ListHitTestType.None;
            Rectangle headerDisplayBounds = HeaderDisplayRectangle;
            // The resize zone is the header's vertical span within 5 pixels either side of its
            // right edge. For example, an edge at 200 takes X from 196 to 204. It is tested before
            // the header rectangle, so points near the edge mean resize rather than header.
            if( Resizable && OwnerListControl.AllowResizeColumns 
                && (p.Y >= headerDisplayBounds.Top && p.Y < headerDisplayBounds.Bottom)
                && (p.X > (headerDisplayBounds.Right-5) && p.X < (headerDisplayBounds.Right+5))
                )
            {
                column = this;
                hitTest = ListHitTestType.Resize;
            }
            else if( headerDisplayBounds.Contains(p) )
            {
                column = this;
                hitTest = ListHitTestType.Header;
            }
            else
            {
                // Sub-columns are asked in order and the first one that returns a column wins.
                // Null is returned when none claims the point.
                foreach( BaseListColumn subColumn in SubColumns )
                {
                    column = subColumn.GetColumnFromPoint(p, out hitTest, out rowIndex);
                    if( column != null )
                    {
                        break;
                    }
                }
            }

            return column;
        }

        /// <summary>
        /// The group counts as fixed when the base class says so or when any sub-column is fixed.
        /// </summary>
        internal override bool GetFixed()
        {
            bool fixedColumn = base.GetFixed();
            if( fixedColumn == false )
            {
                foreach( BaseListColumn column in SubColumns )
                {
                    if( column.GetFixed() )
                    {
                        fixedColumn = true;
                        break;
                    }
                }
            }
            return fixedColumn;
        }

        /// <summary>
        /// Passes the value to every sub-column. Combined with GetFixedWidth, a single fixed
        /// sub-column pins the whole group.
        /// </summary>
        internal override void SetFixed( bool value )
        {
            base.SetFixed( value );
            foreach( BaseListColumn column in SubColumns )
            {
                column.SetFixed( value );
            }
        }
        #endregion

        #region Private data members

        private ListColumnCollection m_subColumns;

        #endregion
    }
}
