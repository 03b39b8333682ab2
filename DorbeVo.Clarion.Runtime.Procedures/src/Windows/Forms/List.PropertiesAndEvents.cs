/*
 * Holds the designer-facing properties and events of the List control. Appearance settings live
 * either as bits in the shared m_flags set or in integer style fields; most of their setters
 * compare first and redraw only the header or total area. Data and selection properties keep local
 * fields in step with VirtualModeBufferInternal whenever VirtualMode is on, and selection changes
 * are routed through SetSelectedCell. The events keep no delegate fields of their own: each one
 * adds and removes handlers in the inherited Events list under a static key.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Drawing.Design;
using System.Windows.Forms;

namespace Clarion.Windows.Forms
{
    public partial class List : Control, ISupportInitialize
	{
		/// <summary>
		/// Stored as a bit in m_flags rather than a field; the setter reads through the getter so
		/// that assigning the current value skips a needless header repaint.
		/// </summary>
		[Description("Use alternate Header style")]
		[Category("Appearance")]
		[DefaultValue(false)]
		public bool AlternateColumnHeaderStyle
		{
			get
            {
				// Each flag getter returns false for a bit that was never set, so the
				// DefaultValue(false) here holds only if the flag set starts cleared.
				return m_flags[s_flagHeaderStyleAlternateColumns];
			}
			set
            {
				if (AlternateColumnHeaderStyle != value)
                {
					m_flags[s_flagHeaderStyleAlternateColumns] = value;
					InvalidateHeaders();
				}
            }
		}

		/// <summary>
		/// Mirrors AlternateColumnHeaderStyle for the totals area, so only totals are invalidated,
		/// not headers.
		/// </summary>
		[Description("Use alternate Total style")]
		[Category("Appearance")]
		[DefaultValue(false)]
		public bool AlternateColumnTotalStyle
		{
			get
            {
				return m_flags[s_flagTotalStyleAlternateColumns];
			}
			set
            {
				if (AlternateColumnTotalStyle != value)
                {
					m_flags[s_flagTotalStyleAlternateColumns] = value;
					InvalidateTotals();
				}
			}
		}

		/// <summary>
		/// An integer style index shown in the property grid through HeaderStyleIndexConverter; the
		/// list stores whatever integer it receives and does not check the range here.
		/// </summary>
		[Description("Value of Column Header style")]
		[Category("Appearance")]
		[TypeConverter(typeof(HeaderStyleIndexConverter))]
		[DefaultValue(DefaultValues.NoStyle)]
		public int ColumnHeaderStyle
		{
			get
            {
				return m_columnHeaderStyle;
			}
			set
			{
				if (m_columnHeaderStyle != value)
				{
					m_columnHeaderStyle = value;
					// Only headers are repainted, because the style index affects nothing else in
					// this control's setters.
					InvalidateHeaders();
				}
			}
		}

		/// <summary>
		/// Backed by m_totalStyle and edited through TotalStyleIndexConverter; a change redraws the
		/// totals area only.
		/// </summary>
		[Description("Value of Column style")]
		[Category("Appearance")]
		[TypeConverter(typeof(TotalStyleIndexConverter))]
		[DefaultValue(DefaultValues.NoStyle)]
		public int ColumnTotalStyle
		{
			get
            {
				return m_totalStyle;
			}
			set
            {
				if (m_totalStyle != value)
                {
					m_totalStyle = value;
					InvalidateTotals();
				}
            }
		}

		/// <summary>
		/// Group header style shares the header invalidation path, so changing it repaints all
		/// headers and not just the group row.
		/// </summary>
		[Description("Value of Group header style")]
		[Category("Appearance")]
		[TypeConverter(typeof(HeaderStyleIndexConverter))]
		[DefaultValue(DefaultValues.NoStyle)]
		public int ColumnGroupHeaderStyle
		{
			get
            {
				return m_columnGroupHeaderStyle;
			}
			set
            {
				if (m_columnGroupHeaderStyle != value)
                {
					m_columnGroupHeaderStyle = value;
					InvalidateHeaders();
				}
			}
		}

		/// <summary>
		/// Paired with AlternateColumnHeaderStyle, which is the separate boolean flag stored in
		/// m_flags.
		/// </summary>
		[Description("Value of alternate Column Header style")]
		[Category("Appearance")]
		[TypeConverter(typeof(HeaderStyleIndexConverter))]
		[DefaultValue(DefaultValues.NoStyle)]
		public int AlternatingColumnHeaderStyle
		{
			get
            {
				return m_alternatingColumnHeaderStyle;
			}
			set
            {
				if (m_alternatingColumnHeaderStyle != value)
                {
					m_alternatingColumnHeaderStyle = value;
					InvalidateHeaders();
				}
			}
		}

		/// <summary>
		/// Alternate total style index; like the other style setters it redraws only when the
		/// stored value actually changes.
		/// </summary>
		[Description("Value of alternate Total style")]
		[Category("Appearance")]
		[TypeConverter(typeof(TotalStyleIndexConverter))]
		[DefaultValue(DefaultValues.NoStyle)]
		public int AlternatingColumnTotalStyle
		{
			get
            {
				return m_alternatingTotalStyle;
			}
			set
			{
				if (m_alternatingTotalStyle != value)
				{
					m_alternatingTotalStyle = value;
					InvalidateTotals();
				}
			}
		}

		/// <summary>
		/// Another m_flags bit; the getter comparison keeps repeated assignments from repainting
		/// the headers.
		/// </summary>
		[Description("Use default Header colors")]
		[Category("Appearance")]
		[DefaultValue(false)]
		public bool UseSameHeaderColors
		{
			get
			{
				return m_flags[s_flagHeaderColorUseSame];
			}
			set
            {
				if (UseSameHeaderColors != value)
			    {
					m_flags[s_flagHeaderColorUseSame] = value;
					InvalidateHeaders();
				}
			}
		}

		/// <summary>
		/// Header color alternation flag; it is separate from the header style alternation flag, so
		/// the two can be switched on independently.
		/// </summary>
		[Description("Use alternate Header colors (true or false)")]
		[Category("Appearance")]
		[DefaultValue(false)]
		public bool AlternateColumnHeaderColors
		{
			get
            {
				return m_flags[s_flagHeaderColorAlternateColumns];
			}
			set
			{
				if (AlternateColumnHeaderColors != value)
				{
					m_flags[s_flagHeaderColorAlternateColumns] = value;
					InvalidateHeaders();
				}
			}
        }

		[Description("Use alternate Total colors (true or false)")]
		[Category("Appearance")]
		[DefaultValue(false)]
		public bool AlternateColumnTotalColors
		{
			get
            {
				return m_flags[s_flagTotalColorAlternateColumns];
			}
			set
            {
				if (AlternateColumnTotalColors != value)
                {
					m_flags[s_flagTotalColorAlternateColumns] = value;
					InvalidateTotals();
				}
			}
		}

		/// <summary>
		/// Read-only property; Content serialization makes the designer write the members of the
		/// returned object instead of replacing it. Edits made through that object do not pass
		/// through a setter here, so no invalidation is triggered at this level.
		/// </summary>
		[Description("Header colors for Foreground, Background, HighlightedForeground and HighlightedBackground")]
		[Category("Appearance")]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
		public ListColumnHeaderColors ColumnHeaderColors
		{
			get
            {
				return m_headerColumnColors;
			}
        }

		/// <summary>
		/// Same pattern as ColumnHeaderColors: a fixed object whose members the designer
		/// serializes.
		/// </summary>
		[Description("Colors for Foreground, Background, HighlightedForeground and HighlightedBackground for Total columns")]
		[Category("Appearance")]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
		public ListTotalColors ColumnTotalColors
		{
			get
			{
				return m_totalColors;
			}
		}

		[Description("Group Header colors for Foreground, Background, HighlightedForeground and HighlightedBackground")]
		[Category("Appearance")]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
		public ListColumnHeaderColors ColumnGroupHeaderColors
		{
			get
            {
				return m_headerColumnGroupColors;
			}
        }

		[Description("Alternate Header colors for Foreground, Background, HighlightedForeground and HighlightedBackground")]
		[Category("Appearance")]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
		public ListColumnHeaderColors AlternatingColumnHeaderColors
		{
			get
            {
				return m_alternatingHeaderColumnColors;
			}
        }

		[Description("Alternate Total colors for Foreground, Background, HighlightedForeground and HighlightedBackground")]
		[Category("Appearance")]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
		public ListTotalColors AlternatingColumnTotalColors
		{
			get
            {
				return m_alternatingTotalColors;
			}
        }

		/// <summary>
		/// Defaults to true, unlike most of the flags above.
		/// </summary>
		[Description("Use Highlighted Header (true or false)")]
		[Category("Appearance")]
		[DefaultValue(true)]
		public bool HighlightColumnHeaders
		{
			get
            {
				return m_flags[s_flagHighlightColumnHeaders];
			}
			set
            {
				if (HighlightColumnHeaders != value)
                {
					m_flags[s_flagHighlightColumnHeaders] = value;
					// Only the caption of the currently highlighted column is redrawn; when no
					// column is highlighted, toggling the flag repaints nothing until the next
					// natural redraw.
					if (m_highlightedColumn != null)
                    {
						m_highlightedColumn.InvalidateCaption();
					}
				}
			}
		}

		/// <summary>
		/// Switching modes rebuilds the control through InitializeControl. When the mode turns on,
		/// the current view state is pushed into the virtual buffer so that it starts in sync with
		/// what is on screen.
		/// </summary>
		[Description("Specifies if the List uses virtual mode (true or false)")]
		[Category("Data")]
		[DefaultValue(false)]
		public bool VirtualMode
		{
			get
            {
				return m_flags[s_flagVirtualMode];
			}
			set
			{
				if (VirtualMode != value)
				{
					// The flag must be set before InitializeControl runs and before the copy
					// below, because RowCount and FirstVisibleRow branch on VirtualMode.
					m_flags[s_flagVirtualMode] = value;
					InitializeControl();

					if (VirtualMode == true)
					{
						VirtualModeBufferInternal.FirstVisibleRow = FirstVisibleRow;
						// The flag is already on at this point, so RowCount reads
						// m_virtualModeRowCount (plus one while adding) rather than the root row
						// set count.
						VirtualModeBufferInternal.RowCount = RowCount;
						// The buffer size is taken from the cached field, which is why the
						// VirtualModeBufferSize setter stores the value even while virtual mode is
						// off.
						VirtualModeBufferInternal.VirtualBufferSize = m_virtualModeBufferSize;
						VirtualModeBufferInternal.VisibleRowCount = VisibleRowCount;
					}
				}
			}
		}

		/// <summary>
		/// The getter reports the buffer's own size while virtual mode is on and the cached field
		/// otherwise. The setter always caches the value and has no change check, so every
		/// assignment is pushed to the buffer while virtual mode is active.
		/// </summary>
		[Description("Specifies an integer value for number of rows in the virtual buffer")]
		[Category("Data")]
		[DefaultValue(0)]
		public int VirtualModeBufferSize
		{
			get
            {
				if (VirtualMode)
                {
					return VirtualModeBufferInternal.VirtualBufferSize;
				}
				return m_virtualModeBufferSize;
            }
			set
            {
				m_virtualModeBufferSize = value;
				if (VirtualMode)
                {
					VirtualModeBufferInternal.VirtualBufferSize = value;
				}
			}
		}

		/// <summary>
		/// Turning dragging off also abandons any drag in progress, so no column is left marked as
		/// the drop target.
		/// </summary>
		[Description("Indicates whether the control allows columns to be dragged")]
		[Category("Behavior")]
		[DefaultValue(false)]
		public bool AllowDragColumns
		{
			get
            {
				return m_flags[s_flagAllowDragColumns];
			}
			set
			{
				if (AllowDragColumns != value)
				{
					m_flags[s_flagAllowDragColumns] = value;
					if (AllowDragColumns == false)
                    {
						// The column under the drag carries its own UnderDraggedColumn flag, which
						// is cleared before the reference is dropped; the dragged column itself
						// only needs its reference cleared.
						if (m_underdragColumn != null)
                        {
							m_underdragColumn.UnderDraggedColumn = false;
							m_underdragColumn = null;
						}
						m_draggedColumn = null;
					}
				}
			}
		}

		/// <summary>
		/// Turning resizing off in the middle of a resize finishes that resize instead of
		/// discarding it: ColumnResized handlers still see the column, and then the resize state
		/// and guide lines are cleared.
		/// </summary>
		[Description("Indicates whether columns can be resized")]
		[Category("Behavior")]
		[DefaultValue(true)]
		public bool AllowResizeColumns
		{
			get
            {
				return m_flags[s_flagAllowResizeColumns];
			}
			set
			{
				if (AllowResizeColumns != value)
				{
					m_flags[s_flagAllowResizeColumns] = value;
					if ((AllowResizeColumns == false) && (m_resizedColumn != null))
					{
						// The handler is raised before m_resizedColumn is nulled, since the column
						// reference is what gets passed to it.
						this.OnColumnResized(m_resizedColumn);
						m_resizedColumn = null;
						m_resizedColumnLines.Clear();
					}
				}
			}
		}

		/// <summary>
		/// The add, delete and edit permissions each rebuild the VCR buttons so that the button set
		/// follows the new permission.
		/// </summary>
		[Description("Indicates if pressing Insert key or VCR insert button adds a new row")]
		[Category("Behavior")]
		[DefaultValue(true)]
		public bool AllowAddRows
		{
			get
            {
				return m_flags[s_flagAllowAddRows];
			}
			set
            {
				if (AllowAddRows != value)
				{
					m_flags[s_flagAllowAddRows] = value;
					InitializeVcrButtons();
				}
			}
		}

		[Description("Indicates if pressing Delete key or VCR delete button deletes the selected row")]
		[Category("Behavior")]
		[DefaultValue(true)]
		public bool AllowDeleteRows
		{
			get
            {
				return m_flags[s_flagAllowDeleteRows];
			}
			set
            {
				if (AllowDeleteRows != value)
                {
					m_flags[s_flagAllowDeleteRows] = value;
					InitializeVcrButtons();
				}
			}
		}

		[Description("Indicates if pressing Enter key or a mouse-click enables the cell to be edited")]
		[Category("Behavior")]
		[DefaultValue(true)]
		public bool AllowEditRows
		{
			get
            {
				return m_flags[s_flagAllowEditRows];
			}
			set
			{
				if (AllowEditRows != value)
				{
					m_flags[s_flagAllowEditRows] = value;
					InitializeVcrButtons();
				}
			}
		}

		/// <summary>
		/// With a negative RowCount the value is passed through unclamped, and false is given as
		/// the third argument. Otherwise it is clamped to the range 0 to RowCount-1; for example,
		/// with 10 rows a value of 15 becomes 9 and a value of -3 becomes 0. With 0 rows the
		/// clamping yields -1.
		/// </summary>
		[Browsable(false)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public int SelectedRowIndex
		{
			get
            {
				return m_selectedRowIndex;
			}
			set
			{
				if (RowCount < 0)
				{
					// Keeps the current column, so setting only the row never changes which column
					// is selected.
					SetSelectedCell(value, SelectedColumn, false);
				}
				else
				{
					if (value < 0)
					{
						value = 0;
					}

					if (value >= RowCount)
					{
						value = RowCount - 1;
					}

					SetSelectedCell(value, SelectedColumn, true);
				}
            }
		}

		/// <summary>
		/// Row index relative to the top of the view; with FirstVisibleRow 20 and SelectedRowIndex
		/// 23 it reads 3, and writing 5 selects row 25, which SelectedRowIndex then clamps.
		/// </summary>
		[Browsable(false)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public int SelectedVisibleRowIndex
		{
			get
            {
				return (SelectedRowIndex - FirstVisibleRow);
			}
			set
			{
				SelectedRowIndex = value + FirstVisibleRow;
			}
		}

		/// <summary>
		/// Null is accepted as a value. A column owned by a different List throws
		/// ArgumentException, and the selected row is left as it was.
		/// </summary>
		[Browsable(false)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public BaseDataListColumn SelectedColumn
		{
			get
            {
				return m_selectedColumn;
			}
			set
			{
				if ((value == null) || (value.OwnerListControl == this))
				{
					SetSelectedCell(SelectedRowIndex, value, true);
				}
				else
				{
					throw new System.ArgumentException("Can't select column not belonging to this List control");
				}
			}
		}

		/// <summary>
		/// In virtual mode the data object is fetched by row index. Otherwise it comes from the
		/// selected row set, but only when that set is a RowSet; any other type, or no selection,
		/// gives null.
		/// </summary>
		[Browsable(false)]
		public object SelectedData
		{
			get
			{
                object ret = null;
                if (VirtualMode == true)
                {
                    ret = GetVirtualRowDataObject(SelectedRowIndex);
                }
                else
                {
					RowSet listRowSet = m_selectedRowSet as RowSet;
					if (listRowSet != null)
                    {
                        ret = listRowSet.DataObject;
                    }
                }
				return ret;
            }
		}

		[Browsable(false)]
		public int VisibleRowCount
		{
			get
            {
				return m_visibleRowCount;
			}
		}

		[Browsable(false)]
		public int FullyVisibleRowCount
		{
			get
            {
				return m_fullyVisibleRowCount;
			}
		}

		/// <summary>
		/// The setter is internal and has no change check; in virtual mode it also moves the
		/// buffer's first visible row so that the buffer follows scrolling.
		/// </summary>
		[Browsable(false)]
		public int FirstVisibleRow
		{
			get
            {
				return m_firstVisibleRow;
			}
			internal set
			{
				m_firstVisibleRow = value;
				if (VirtualMode == true)
				{
					VirtualModeBufferInternal.FirstVisibleRow = value;
				}
			}
		}

		[Browsable(false)]
		public int LastVisibleRow
		{
			get
            {
				return m_lastVisibleRow;
			}
		}

		[Browsable(false)]
		public int LastFullyVisibleRow
		{
			get
            {
				return m_lastFullyVisibleRow;
			}
		}

		/// <summary>
		/// In virtual mode the stored count is returned, plus one while a row is being added, so
		/// the pending new row is counted; for example, 50 rows become 51 while adding. A negative
		/// stored count is returned unchanged. Outside virtual mode the root row set's opened row
		/// count is used, or 0 when there is no root row set.
		/// </summary>
		[Browsable(false)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public int RowCount
		{
			get
            {
				int ret = 0;
				if (VirtualMode)
				{
					ret = m_virtualModeRowCount;
					if ((ret >= 0) && (IsAdding == true))
					{
						++ret;
					}
                }
				else if (m_rootRowSet != null)
                {
					ret = m_rootRowSet.OpenedRowCount;
				}
				return ret;
            }
			// Only virtual mode honours assignments; outside it the value is ignored. The value is
			// also ignored while a row is being added, because the getter is then adding one to
			// the stored count.
			set
			{
				if (VirtualMode)
				{
					if ((m_virtualModeRowCount != value) && (IsAdding == false))
					{
						m_virtualModeRowCount = value;
						VirtualModeBufferInternal.RowCount = value;
						// Re-selects a valid cell after the count changes. For example, row 40
						// selected with a new count of 30 becomes row 29. With a negative count
						// the row is instead capped to the buffer's visible row count minus one.
						int row = Math.Max(0, SelectedRowIndex);
						if (RowCount < 0)
						{
							row = Math.Min(row, VirtualModeBufferInternal.VisibleRowCount - 1);
						}
						else
						{
							row = Math.Min(row, RowCount - 1);
						}

						// Falls back to the first data column so that a cell still gets selected
						// when no column was selected before; with no data columns the column
						// stays null.
						BaseDataListColumn column = m_selectedColumn;
						if ((column == null) && (DataColumns.Count > 0))
						{
							column = DataColumns[0];
						}
						SetSelectedCell(row, column, true);

						// Layout is redone before the VCR buttons are updated and the control is
						// repainted, since the scroll range and button states depend on the new
						// count.
						LayoutControls();

						UpdateVcrButtons();

						Invalidate();
					}
				}
			}
		}

		/// <summary>
		/// Converts between the scroll bar value and a position scaled to the row range. With an
		/// unknown (negative) count the raw bar value is used. When every row fits fully in view
		/// the getter returns 0 and the setter does nothing.
		/// </summary>
		[Browsable(false)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public int VScrollPos
		{
			get
            {
				int ret = 0;
				if (RowCount < 0)
				{
					ret = m_vertScrollBar.Value;
				}
				else if (m_fullyVisibleRowCount < RowCount)
				{
					ret = m_vertScrollBar.Value;
					// t1 is the size of the bar's range. For example, with Minimum 0 and Maximum
					// 99, t1 is 100; with 10 fully visible rows and a bar value of 45, the result
					// is 45*99/90 = 49 after integer division.
					int t1 = m_vertScrollBar.Maximum - m_vertScrollBar.Minimum + 1;
					ret = (ret * (t1 - 1)) / (t1 - m_fullyVisibleRowCount);
				}
				return ret;
			}
			set
			{
				if (RowCount < 0)
				{
					m_vertScrollBar.Value = value;
					UpdateVcrButtons();
				}
				else if (m_fullyVisibleRowCount < RowCount)
				{
					int t1 = m_vertScrollBar.Maximum - m_vertScrollBar.Minimum + 1;
					// Inverse of the getter's scaling; writing 49 with the same numbers gives
					// 49*90/99 = 44, so integer truncation can make a round trip land one step
					// off.
					m_vertScrollBar.Value = (value * (t1 - m_fullyVisibleRowCount)) / (t1 - 1);
				}
			}
		}

		/// <summary>
		/// Hidden from the property grid, the code editor, data binding and designer serialization;
		/// the value is still passed straight to the base control.
		/// </summary>
		[Bindable(false)]
		[EditorBrowsable(EditorBrowsableState.Never)]
		[Browsable(false)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public override string Text
		{
			get
            {
				return base.Text;
			}
			set
            {
				base.Text = value;
			}
		}

		/// <summary>
		/// The background image properties are hidden in the same way and simply delegate to the
		/// base Control.
		/// </summary>
		[Browsable(false)]
		[EditorBrowsable(EditorBrowsableState.Never)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public override Image BackgroundImage
		{
			get
            {
				return base.BackgroundImage;
			}
			set
            {
				base.BackgroundImage = value;
			}
		}

		[Browsable(false)]
		[EditorBrowsable(EditorBrowsableState.Never)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public override ImageLayout BackgroundImageLayout
		{
			get
            {
				return base.BackgroundImageLayout;
			}
			set
            {
				base.BackgroundImageLayout = value;
			}
		}

		/// <summary>
		/// Null outside virtual mode; inside it, it is whatever list the buffer's GetBuffer
		/// returns.
		/// </summary>
		[Browsable(false)]
		public System.Collections.IList VirtualModeBuffer
		{
			get
            {
				System.Collections.IList ret = null;
				if (VirtualMode == true)
				{
					ret = VirtualModeBufferInternal.GetBuffer();
				}
				return ret;
			}
		}

		/// <summary>
		/// -1 means virtual mode is off, not that the buffer is empty.
		/// </summary>
		[Browsable(false)]
		public int FirstBufferedRowIndex
		{
			get
            {
				int ret = -1;
				if (VirtualMode == true)
				{
					ret = VirtualModeBufferInternal.FirstBufferedRowIndex;
				}
				return ret;
			}
		}

		[Browsable(false)]
		public int FirstBufferedRowVisibleIndex
		{
			get
            {
				int ret = -1;
				if (VirtualMode == true)
				{
					ret = VirtualModeBufferInternal.FirstBufferedRowVisibleIndex;
				}
				return ret;
			}
		}

		/// <summary>
		/// Editing and adding are both inferred from whether the matching object reference is set;
		/// there are no separate flags.
		/// </summary>
		[Browsable(false)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public bool IsEditing
		{
			get
            {
				return (m_editedObject != null);
			}
		}

		/// <summary>
		/// Besides reporting state, IsAdding changes what RowCount returns and blocks the RowCount
		/// setter.
		/// </summary>
		[Browsable(false)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public bool IsAdding
		{
			get
            {
				return (m_addedObject != null);
			}
		}

        /// <summary>
        /// Handlers are kept in the inherited Events list under static keys. Adding the same
        /// delegate twice registers it twice, and removing a delegate that was never added has no
        /// effect.
        /// </summary>
        [Description("Occurs when a user clicks a column header")]
        public event ListColumnEventHandler ColumnHeaderClicked
        {
            add
            {
                Events.AddHandler(s_eventListColumnHeaderClicked, value);
            }
            remove
            {
                Events.RemoveHandler(s_eventListColumnHeaderClicked, value);
            }
        }

        [Description("Occurs a column is resized")]
        public event ListColumnEventHandler ColumnResized
        {
            add
            {
                Events.AddHandler(s_eventListColumnResized, value);
            }
            remove
            {
                Events.RemoveHandler(s_eventListColumnResized, value);
            }
        }

        [Description("Raised when any data error occurs")]
        public event ErrorEventHandler Error
        {
            add
            {
                Events.AddHandler(s_eventError, value);
            }
            remove
            {
                Events.RemoveHandler(s_eventError, value);
            }
        }

        [Category("Data")]
        [Description("The current selection in the list has changed (the highlight bar has moved up or down)")]
        public event EventHandler NewSelection
        {
            add
            {
                Events.AddHandler(s_eventNewSelection, value);
            }
            remove
            {
                Events.RemoveHandler(s_eventNewSelection, value);
            }
        }

        [Category("Scroll")]
        [Description("The user pressed the up arrow")]
        public event ListScrollEventHandler ScrollUp
        {
            add
            {
                Events.AddHandler(s_eventScrollUp, value);
            }
            remove
            {
                Events.RemoveHandler(s_eventScrollUp, value);
            }
        }

        [Category("Scroll")]
        [Description("The user pressed the down arrow")]
        public event ListScrollEventHandler ScrollDown
        {
            add
            {
                Events.AddHandler(s_eventScrollDown, value);
            }
            remove
            {
                Events.RemoveHandler(s_eventScrollDown, value);
            }
        }

        [Description("The user pressed PGUP")]
        [Category("Scroll")]
        public event EventHandler PageUp
        {
            add
            {
                Events.AddHandler(s_eventPageUp, value);
            }
            remove
            {
                Events.RemoveHandler(s_eventPageUp, value);
            }
        }

        [Category("Scroll")]
        [Description("The user pressed PGDN")]
        public event EventHandler PageDown
        {
            add
            {
                Events.AddHandler(s_eventPageDown, value);
            }
            remove
            {
                Events.RemoveHandler(s_eventPageDown, value);
            }
        }

        [Category("Scroll")]
        [Description("The user pressed CTRL+PGUP")]
        public event EventHandler ScrollTop
        {
            add
            {
                Events.AddHandler(s_eventScrollTop, value);
            }
            remove
            {
                Events.RemoveHandler(s_eventScrollTop, value);
            }
        }

        [Description("The user pressed CTRL+PGDN")]
        [Category("Scroll")]
        public event EventHandler ScrollBottom
        {
            add
            {
                Events.AddHandler(s_eventScrollBottom, value);
            }
            remove
            {
                Events.RemoveHandler(s_eventScrollBottom, value);
            }
        }

        [Description("The user moved the scroll bar's \"thumb\"")]
        [Category("Scroll")]
        public event EventHandler ScrollDrag
        {
            add
            {
                Events.AddHandler(s_eventScrollDrag, value);
            }
            remove
            {
                Events.RemoveHandler(s_eventScrollDrag, value);
            }
        }

        [Category("Scroll")]
        [Description("The user is moving the scroll bar's \"thumb\"")]
        public event EventHandler ScrollTrack
        {
            add
            {
                Events.AddHandler(s_eventScrollTrack, value);
            }
            remove
            {
                Events.RemoveHandler(s_eventScrollTrack, value);
            }
        }

        /// <summary>
        /// Uses CancelEventArgs, so handlers receive a Cancel flag before the node is expanded;
        /// Expanded is the notification that follows.
        /// </summary>
        [Category("Tree")]
        [Description("The user has clicked on a tree expansion box")]
        public event CancelEventHandler Expanding
        {
            add
            {
                Events.AddHandler(s_eventExpanding, value);
            }
            remove
            {
                Events.RemoveHandler(s_eventExpanding, value);
            }
        }

        [Category("Tree")]
        [Description("The user has clicked on a tree expansion box. Occurs after the node is expanded.")]
        public event EventHandler Expanded
        {
            add
            {
                Events.AddHandler(s_eventExpanded, value);
            }
            remove
            {
                Events.RemoveHandler(s_eventExpanded, value);
            }
        }

        /// <summary>
        /// Cancelable counterpart to Contracted, raised before the node is collapsed.
        /// </summary>
        [Description("The user has clicked on a tree contraction box. Occurs before the node is expanded.")]
        [Category("Tree")]
        public event CancelEventHandler Contracting
        {
            add
            {
                Events.AddHandler(s_eventContracting, value);
            }
            remove
            {
                Events.RemoveHandler(s_eventContracting, value);
            }
        }

        [Category("Tree")]
        [Description("The user has clicked on a tree contraction box")]
        public event EventHandler Contracted
        {
            add
            {
                Events.AddHandler(s_eventContracted, value);
            }
            remove
            {
                Events.RemoveHandler(s_eventContracted, value);
            }
        }

        /// <summary>
        /// The three GetDataCellPaint events share the Display category and have empty
        /// descriptions; each is stored under its own key.
        /// </summary>
        [Category("Display")]
        [Description("")]
        public event GetDataCellPaintStyleEventHandler GetDataCellPaintStyle
        {
            add
            {
                Events.AddHandler(s_eventGetDataCellPaintStyle, value);
            }
            remove
            {
                Events.RemoveHandler(s_eventGetDataCellPaintStyle, value);
            }
        }

        [Description("")]
        [Category("Display")]
        public event GetDataCellPaintColorsEventHandler GetDataCellPaintColors
        {
            add
            {
                Events.AddHandler(s_eventGetDataCellPaintColors, value);
            }
            remove
            {
                Events.RemoveHandler(s_eventGetDataCellPaintColors, value);
            }
        }

        [Description("")]
        [Category("Display")]
        public event GetDataCellPaintAttributesEventHandler GetDataCellPaintAttributes
        {
            add
            {
                Events.AddHandler(s_eventGetDataCellPaintAttributes, value);
            }
            remove
            {
                Events.RemoveHandler(s_eventGetDataCellPaintAttributes, value);
            }
        }

        /// <summary>
        /// BeforePaintDataCell and AfterPaintDataCell share PaintDataCellEventHandler but use
        /// separate keys, so handlers attach to one phase only.
        /// </summary>
        [Category("Display")]
        [Description("Event raised to perform cell level painting before any cell painting has occurred")]
        public event PaintDataCellEventHandler BeforePaintDataCell
        {
            add
            {
                Events.AddHandler(s_eventBeforePaintDataCell, value);
            }
            remove
            {
                Events.RemoveHandler(s_eventBeforePaintDataCell, value);
            }
        }

        [Category("Display")]
        [Description("Event raised to perform cell level painting after all cell painting has occurred")]
        public event PaintDataCellEventHandler AfterPaintDataCell
        {
            add
            {
                Events.AddHandler(s_eventAfterPaintDataCell, value);
            }
            remove
            {
                Events.RemoveHandler(s_eventAfterPaintDataCell, value);
            }
        }

        /// <summary>
        /// Relevant only when VirtualMode is true, per its description; the buffer properties above
        /// report defaults otherwise.
        /// </summary>
        [Category("Data")]
        [Description("Event raised when VirtualMode is true, and the user scrolls the List past the last available row")]
        public event RowDataNeededEventHandler RowDataNeeded
        {
            add
            {
                Events.AddHandler(s_eventRowDataNeeded, value);
            }
            remove
            {
                Events.RemoveHandler(s_eventRowDataNeeded, value);
            }
        }

        [Category("Data")]
        [Description("Occurs before a new row is added to the List")]
        public event BeforeRowAddEventHandler BeforeRowAdd
        {
            add
            {
                Events.AddHandler(s_eventBeforeRowAdd, value);
            }
            remove
            {
                Events.RemoveHandler(s_eventBeforeRowAdd, value);
            }
        }

        [Category("Data")]
        [Description("Occurs after a new row is added to the List")]
        public event RowEventHandler AfterRowAdd
        {
            add
            {
                Events.AddHandler(s_eventAfterRowAdd, value);
            }
            remove
            {
                Events.RemoveHandler(s_eventAfterRowAdd, value);
            }
        }

        /// <summary>
        /// The row delete and row edit Before events use RowCancelEventHandler, while the matching
        /// After events use plain RowEventHandler and carry no cancel flag.
        /// </summary>
        [Category("Data")]
        [Description("Occurs before a row is deleted")]
        public event RowCancelEventHandler BeforeRowDelete
        {
            add
            {
                Events.AddHandler(s_eventBeforeRowDelete, value);
            }
            remove
            {
                Events.RemoveHandler(s_eventBeforeRowDelete, value);
            }
        }

        [Description("Occurs after a row is deleted")]
        [Category("Data")]
        public event RowEventHandler AfterRowDelete
        {
            add
            {
                Events.AddHandler(s_eventAfterRowDelete, value);
            }
            remove
            {
                Events.RemoveHandler(s_eventAfterRowDelete, value);
            }
        }

        [Category("Data")]
        [Description("Occurs before a row is edited")]
        public event RowCancelEventHandler BeforeRowEdit
        {
            add
            {
                Events.AddHandler(s_eventBeforeRowEdit, value);
            }
            remove
            {
                Events.RemoveHandler(s_eventBeforeRowEdit, value);
            }
        }

        [Category("Data")]
        [Description("Occurs after a row is edited")]
        public event RowEventHandler AfterRowEdit
        {
            add
            {
                Events.AddHandler(s_eventAfterRowEdit, value);
            }
            remove
            {
                Events.RemoveHandler(s_eventAfterRowEdit, value);
            }
        }

        /// <summary>
        /// Cell edit events follow the same before and after pairing as the row events, with their
        /// own handler types.
        /// </summary>
        [Category("Data")]
        [Description("Occurs before a cell is edited")]
        public event BeforeCellEditEventHandler BeforeCellEdit
        {
            add
            {
                Events.AddHandler(s_eventBeforeCellEdit, value);
            }
            remove
            {
                Events.RemoveHandler(s_eventBeforeCellEdit, value);
            }
        }

        [Category("Data")]
        [Description("Occurs after a cell is edited")]
        public event CellEventHandler AfterCellEdit
        {
            add
            {
                Events.AddHandler(s_eventAfterCellEdit, value);
            }
            remove
            {
                Events.RemoveHandler(s_eventAfterCellEdit, value);
            }
        }
	}
}
