/*
 * Computes the on-screen layout of the List control, routes its scroll bar events, and runs the
 * add, edit, delete and checkbox-toggle flows for rows and cells. LayoutControls divides the
 * interior into the VCR button strip, scroll bars, header, rows and totals rectangles, and derives
 * the visible-row counts that later steps read. BeginEdit raises the before-edit events and then
 * hands the cell to a custom editor, toggles a checkbox column, or starts an editing control. When
 * an edit ends, OnEditEnd runs twice: with before=true to validate and post, then with
 * before=false to clean up and move on. m_editedObject and m_addedObject carry the current row
 * between those calls, and the lazy properties create images, a pen, the column list and the
 * virtual buffer on first use.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.ComponentModel.Design.Serialization;
using System.Collections.ObjectModel;
using System.Data;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Reflection;
using System.Windows.Forms;
using System.Collections;
using System.Collections.Specialized;
using System.Windows.Forms.VisualStyles;

namespace Clarion.Windows.Forms
{
    public partial class List : System.Windows.Forms.Control, ISupportInitialize
    {
        #region Helpers
        /// <summary>
        /// Default grid line colour, taken from the system ControlDark colour.
        /// </summary>
        private static readonly Color s_defaultGridColor = SystemColors.ControlDark;

        /// <summary>
        /// Static, so one renderer cache per element is shared by every List instance; it starts
        /// out null.
        /// </summary>
        private static Dictionary<VisualStyleElement, VisualStyleRenderer> s_renderers = null;

        #endregion
        #region Event Handling
        #region Event Keys

        // Events
        private static readonly object s_eventListColumnHeaderClicked = new object();
        /// <summary>
        /// Each key is a separate object instance, so keys compare unequal by reference and each
        /// one can identify a single event.
        /// </summary>
        private static readonly object s_eventListColumnResized = new object();
        private static readonly object s_eventError = new object();
        private static readonly object s_eventNewSelection = new object();
        private static readonly object s_eventScrollUp = new object();
        private static readonly object s_eventScrollDown = new object();
        private static readonly object s_eventPageUp = new object();
        private static readonly object s_eventPageDown = new object();
        private static readonly object s_eventScrollTop = new object();
        private static readonly object s_eventScrollBottom = new object();
        private static readonly object s_eventScrollDrag = new object();
        private static readonly object s_eventScrollTrack = new object();

        private static readonly object s_eventExpanding = new object();
        private static readonly object s_eventExpanded = new object();
        private static readonly object s_eventContracting = new object();
        private static readonly object s_eventContracted = new object();
        private static readonly object s_eventGetDataCellPaintStyle = new object();
        private static readonly object s_eventGetDataCellPaintColors = new object();
        private static readonly object s_eventGetDataCellPaintAttributes = new object();

        private static readonly object s_eventBeforePaintDataCell = new object();
        private static readonly object s_eventAfterPaintDataCell = new object();

        private static readonly object s_eventRowDataNeeded = new object();
        private static readonly object s_eventBeforeRowAdd = new object();
        private static readonly object s_eventAfterRowAdd = new object();
        private static readonly object s_eventBeforeRowDelete = new object();
        private static readonly object s_eventAfterRowDelete = new object();
        private static readonly object s_eventBeforeRowEdit = new object();
        private static readonly object s_eventAfterRowEdit = new object();
        private static readonly object s_eventBeforeCellEdit = new object();
        private static readonly object s_eventAfterCellEdit = new object();
        private static readonly object s_eventCancelRowEdit = new object();
        private static readonly object s_eventCancelRowAdd = new object();
        private static readonly object s_eventBeforeRowValidate = new object();
        private static readonly object s_eventAfterRowValidate = new object();
        private static readonly object s_eventBeforeCellValidate = new object();
        private static readonly object s_eventAfterCellValidate = new object();

        private static readonly object s_eventFormatValue = new object();
        private static readonly object s_eventGetTotalValue = new object();
        private static readonly object s_eventRowInit = new object();

        private static readonly object s_eventCellMouseClick = new object();

        private static readonly object s_eventCustomEdit = new object();
        #endregion

        #endregion

        #region Members

        /// <summary>
        /// CreateMask() with no argument returns bit 1, and each CreateMask(previous) returns the
        /// next bit up. The chain yields 29 masks, from 1 for s_flagVcrButtons to 1 &lt;&lt; 28 for
        /// s_flagInSetSelectedCell, which leaves three bits free in the 32-bit vector. Static
        /// initializers run in textual order, so each line must stay after the mask it builds on.
        /// Moving a line above its predecessor would pass 0 and reuse bit 1.
        /// </summary>
        private static readonly int s_flagVcrButtons = BitVector32.CreateMask();
        private static readonly int s_flagSelectColumns = BitVector32.CreateMask(s_flagVcrButtons);
        private static readonly int s_flagHideSelection = BitVector32.CreateMask(s_flagSelectColumns);
        private static readonly int s_flagAutogenerateColumns = BitVector32.CreateMask(s_flagHideSelection);
        private static readonly int s_flagEnableHeaderVisualStyles = BitVector32.CreateMask(s_flagAutogenerateColumns);
        private static readonly int s_flagHighlightColumnHeaders = BitVector32.CreateMask(s_flagEnableHeaderVisualStyles);

        private static readonly int s_flagVirtualMode = BitVector32.CreateMask(s_flagHighlightColumnHeaders);

        private static readonly int s_flagShowTotals = BitVector32.CreateMask(s_flagVirtualMode);

        private static readonly int s_flagAllowDragColumns = BitVector32.CreateMask(s_flagShowTotals);
        private static readonly int s_flagAllowResizeColumns = BitVector32.CreateMask(s_flagAllowDragColumns);

        private static readonly int s_flagAllowAddRows = BitVector32.CreateMask(s_flagAllowResizeColumns);
        private static readonly int s_flagAllowDeleteRows = BitVector32.CreateMask(s_flagAllowAddRows);
        private static readonly int s_flagAllowEditRows = BitVector32.CreateMask(s_flagAllowDeleteRows);

        private static readonly int s_flagHeaderStyleUseSame = BitVector32.CreateMask(s_flagAllowEditRows);
        private static readonly int s_flagHeaderColorUseSame = BitVector32.CreateMask(s_flagHeaderStyleUseSame);
        private static readonly int s_flagStyleUseSame = BitVector32.CreateMask(s_flagHeaderColorUseSame);
        private static readonly int s_flagColorUseSame = BitVector32.CreateMask(s_flagStyleUseSame);
        private static readonly int s_flagTotalStyleUseSame = BitVector32.CreateMask(s_flagColorUseSame);
        private static readonly int s_flagTotalColorUseSame = BitVector32.CreateMask(s_flagTotalStyleUseSame);

        private static readonly int s_flagColorGreenBarEffect = BitVector32.CreateMask(s_flagTotalColorUseSame);
        private static readonly int s_flagColorAlternateColumns = BitVector32.CreateMask(s_flagColorGreenBarEffect);
        private static readonly int s_flagStyleGreenBarEffect = BitVector32.CreateMask(s_flagColorAlternateColumns);
        private static readonly int s_flagStyleAlternateColumns = BitVector32.CreateMask(s_flagStyleGreenBarEffect);
        private static readonly int s_flagHeaderStyleAlternateColumns = BitVector32.CreateMask(s_flagStyleAlternateColumns);
        private static readonly int s_flagHeaderColorAlternateColumns = BitVector32.CreateMask(s_flagHeaderStyleAlternateColumns);
        private static readonly int s_flagTotalStyleAlternateColumns = BitVector32.CreateMask(s_flagHeaderColorAlternateColumns);
        private static readonly int s_flagTotalColorAlternateColumns = BitVector32.CreateMask(s_flagTotalStyleAlternateColumns);
        /// <summary>
        /// LayoutControls checks this bit first and does nothing while it is set.
        /// </summary>
        private static readonly int s_flagInitializing = BitVector32.CreateMask(s_flagTotalColorAlternateColumns);
        private static readonly int s_flagInSetSelectedCell = BitVector32.CreateMask(s_flagInitializing);

        #endregion

        #region Layout Algorythm and Scrolling

        /// <summary>
        /// Recomputes every layout rectangle and scroll bar state from the current size, flags and
        /// row count. Scroll handling, editing, adding and deleting call it again whenever the row
        /// count or visible range may have changed. Order matters: the VCR strip is taken out
        /// first, then the vertical bar, then the horizontal bar, then the header, rows and totals.
        /// </summary>
        private void LayoutControls()
        {
            if (m_flags[s_flagInitializing])
                return;

            // this is done b/c when the Form is minimized these are called and this code throws
            Form f = TopLevelControl as Form;
            if ((f != null) && (f.WindowState == FormWindowState.Minimized))
                return;

            // Insets BorderWidth on every side. For example, a 200×100 control with a border of 2
            // gives Rectangle(2, 2, 196, 96). m_controlArea starts equal to this and shrinks as
            // bars are taken out of it.
            m_controlInterior = new Rectangle(BorderWidth, BorderWidth,
                Width - (2 * BorderWidth), Height - (2 * BorderWidth));
            m_controlArea = m_controlInterior;

            if (VCR)
            {
                // The VCR strip is cut from the bottom and its buttons are placed just below the
                // reduced area. Setting Parent to null removes the buttons from this control's
                // children.
                m_controlArea.Height -= m_vcrButtons.Height;
                m_vcrButtons.Parent = this;
                m_vcrButtons.Location = new Point(m_controlArea.Left, m_controlArea.Bottom);
            }
            else
                m_vcrButtons.Parent = null;

            // Visible means the bar is laid out and shown; enabled means the content actually
            // overflows. A bar set to Always is shown but stays disabled when everything fits.
            bool vertScrollBarVisible = false;
            bool horzScrollBarVisible = false;

            bool vertScrollBarEnabled = false;
            bool horzScrollBarEnabled = false;

            if (m_vertScrollVisible != ScrollBarVisibility.Never)
            {
                vertScrollBarVisible = m_vertScrollVisible == ScrollBarVisibility.Always;

                // Whole rows that fit = (area height − header − totals height when ShowTotals) /
                // IntegralRowHeight, using integer division. For example, height 300, header 20,
                // no totals and row height 16 gives 280 / 16 = 17, so 18 or more rows turn the bar
                // on. A negative RowCount always turns it on.
                if ((RowCount < 0) || (RowCount > ((m_controlArea.Height - m_headerAreaHeight - (ShowTotals ? IntegralTotalHeight : 0))
                    / IntegralRowHeight)))
                {
                    vertScrollBarVisible = true;
                    vertScrollBarEnabled = true;
                }

                if (vertScrollBarVisible)
                    m_controlArea.Width -= m_vertScrollBar.Width;
            }

            // The total column width is compared with the width left after the vertical bar is
            // removed. A vertical bar can therefore push the columns into needing a horizontal
            // bar.
            if (m_horzScrollVisible != ScrollBarVisibility.Never)
            {
                horzScrollBarVisible = (m_horzScrollVisible == ScrollBarVisibility.Always);

                if (m_columnWidth > m_controlArea.Width)
                {
                    horzScrollBarVisible = true;
                    horzScrollBarEnabled = true;
                }

                // With VCR on, the horizontal bar shares the strip beside the VCR buttons, so no
                // more height is taken. Otherwise the area loses the bar's height. The vertical
                // check in IfNeeded mode is then repeated against the reduced height minus the
                // header.
                if (horzScrollBarVisible && !VCR)
                {
                    m_controlArea.Height -= m_horzScrollBar.Height;

                    if (!vertScrollBarVisible && (m_vertScrollVisible == ScrollBarVisibility.IfNeeded))
                    {
                        if ((RowCount < 0) || (RowCount > ((m_controlArea.Height - m_headerAreaHeight) / IntegralRowHeight)))
                        {
                            vertScrollBarVisible = true;
                            vertScrollBarEnabled = true;
                            m_controlArea.Width -= m_vertScrollBar.Width;
                        }
                    }
                }
            }

            // The vertical bar sits just right of the control area and spans its height, which by
            // now already excludes the horizontal bar or VCR strip.
            if (vertScrollBarVisible)
            {
                m_vertScrollBar.Parent = this;
                m_vertScrollBar.Location = new Point(m_controlArea.Right, m_controlArea.Top);
                m_vertScrollBar.Height = m_controlArea.Height;
                m_vertScrollBar.Enabled = vertScrollBarEnabled;
            }
            else
            {
                m_vertScrollBar.Parent = null;
                m_vertScrollBar.Enabled = false;
            }

            if (horzScrollBarVisible)
            {
                m_horzScrollBar.Parent = this;
                m_horzScrollBar.Enabled = horzScrollBarEnabled;

                // In VCR mode the horizontal bar starts at the right edge of the buttons and is
                // narrowed by their width.
                if (VCR)
                {
                    m_horzScrollBar.Location = new Point(m_controlArea.Left + m_vcrButtons.Width, m_controlArea.Bottom);
                    m_horzScrollBar.Width = m_controlArea.Width - m_vcrButtons.Width;
                }
                else
                {
                    m_horzScrollBar.Location = new Point(m_controlArea.Left, m_controlArea.Bottom);
                    m_horzScrollBar.Width = m_controlArea.Width;
                }
            }
            else
            {
                m_horzScrollBar.Parent = null;
                m_horzScrollBar.Enabled = false;
            }

            // m_bottomPaintArea covers a region no child control fills. With VCR and no horizontal
            // bar, it is the strip right of the buttons. With both bars, it is the corner square
            // under the vertical bar, sized from the system scroll bar metrics. Otherwise it is
            // empty.
            if (VCR && !horzScrollBarVisible)
                m_bottomPaintArea = new Rectangle(m_vcrButtons.Right, m_controlArea.Bottom,
                    m_controlInterior.Width - m_vcrButtons.Width, SystemInformation.HorizontalScrollBarHeight);
            else if (horzScrollBarVisible && (vertScrollBarVisible == true))
                m_bottomPaintArea = new Rectangle(m_controlArea.Right, m_controlArea.Bottom,
                    SystemInformation.VerticalScrollBarWidth, SystemInformation.HorizontalScrollBarHeight);
            else
                m_bottomPaintArea = Rectangle.Empty;

            // The header takes m_headerAreaHeight at the top and the rows take the remainder. The
            // rows rectangle reads HeaderArea, which returns the m_headersArea just assigned, so
            // these two lines must stay in this order.
            m_headersAndRowsArea = m_controlArea;
            m_headersArea = new Rectangle(m_headersAndRowsArea.Location, new Size(m_headersAndRowsArea.Width, m_headerAreaHeight));
            m_rowsArea = new Rectangle(m_headersAndRowsArea.Left, HeaderArea.Bottom, m_headersAndRowsArea.Width,
                m_headersAndRowsArea.Height - m_headerAreaHeight);

            // m_totalsArea is placed against RowsArea's bottom edge before m_rowsArea and
            // m_headersAndRowsArea are reduced by the same IntegralTotalHeight.
            if (ShowTotals)
            {
                m_totalsArea = new Rectangle(RowsArea.Left, RowsArea.Bottom - IntegralTotalHeight, RowsArea.Width,
                    IntegralTotalHeight);
                m_rowsArea.Height -= IntegralTotalHeight;
                m_headersAndRowsArea.Height -= IntegralTotalHeight;
            }
            else
                m_totalsArea = Rectangle.Empty;

            // Partly visible rows count as visible but not as fully visible. For example, a rows
            // height of 100 with row height 16 gives 6 full rows and a remainder of 4, so 7
            // visible. With FirstVisibleRow 10, the last fully visible row is 15 and the last
            // visible row is 16.
            m_fullyVisibleRowCount = RowsArea.Height / IntegralRowHeight;
            m_lastFullyVisibleRow = FirstVisibleRow + m_fullyVisibleRowCount - 1;
            if (RowsArea.Height % IntegralRowHeight == 0)
            {
                m_visibleRowCount = m_fullyVisibleRowCount;
                m_lastVisibleRow = m_lastFullyVisibleRow;
            }
            else
            {
                m_visibleRowCount = m_fullyVisibleRowCount + 1;
                m_lastVisibleRow = m_lastFullyVisibleRow + 1;
            }

            // Reading VirtualModeBufferInternal creates the buffer if it does not exist yet. It is
            // given the new visible count here because it only reads that value when first
            // created.
            if (VirtualMode)
                VirtualModeBufferInternal.VisibleRowCount = m_visibleRowCount;

            // A negative RowCount leaves the number of data rows unknown, so the data counts are
            // set equal to the screen counts. The vertical bar gets a fixed 0–100 range instead of
            // row indexes, and OnVertScroll interprets its moves separately.
            if (RowCount < 0)
            {
                m_lastVisibleDataRow = m_lastVisibleRow;
                m_lastFullyVisibleDataRow = m_lastFullyVisibleRow;
                m_visibleDataRowCount = m_visibleRowCount;
                m_fullyVisibleDataRowCount = m_fullyVisibleRowCount;

                if (vertScrollBarEnabled)
                {
                    m_vertScrollBar.Minimum = 0;
                    m_vertScrollBar.Maximum = 100;
                    m_vertScrollBar.LargeChange = 0;
                }
            }
            else
            {
                // A known count caps every figure at the last data row. For example, RowCount 12,
                // FirstVisibleRow 10 and last visible row 16 give a last visible data row of 11
                // and 2 visible data rows. Max keeps the counts at 0 once FirstVisibleRow is past
                // the data.
                m_lastVisibleDataRow = Math.Min(RowCount - 1, m_lastVisibleRow);
                m_lastFullyVisibleDataRow = Math.Min(RowCount - 1, m_lastFullyVisibleRow);

                m_visibleDataRowCount = Math.Max(0, m_lastVisibleDataRow - FirstVisibleRow + 1);
                m_fullyVisibleDataRowCount = Math.Max(0, m_lastFullyVisibleDataRow - FirstVisibleRow + 1);

                // ScrollBar can reach at most Maximum − LargeChange + 1, so the last page ends on
                // the last row. For example, 50 rows with 17 fully visible gives Maximum 49 and
                // LargeChange 17, and top rows from 0 to 33.
                if (vertScrollBarEnabled && (RowCount > 0) && (m_fullyVisibleRowCount >= 0))
                {
                    m_vertScrollBar.Maximum = RowCount - 1;
                    m_vertScrollBar.LargeChange = m_fullyVisibleRowCount;
                }
            }

            // The horizontal bar works in pixels. Its Value can reach m_columnWidth − width, which
            // is the offset that brings the right edge of the last column into view.
            if (horzScrollBarEnabled && (m_controlArea.Width >= 0))
            {
                m_horzScrollBar.Maximum = m_columnWidth - 1;
                m_horzScrollBar.LargeChange = m_controlArea.Width;
            }

        }

        /// <summary>
        /// With a known row count, the thumb value is a row index. It becomes the new first visible
        /// row while LeftScrolled keeps the horizontal offset.
        /// </summary>
        private void OnVertScroll(object sender, ScrollEventArgs e)
        {
            if (RowCount < 0)
            {
                // virtual
                int newValue = e.NewValue;  // store before call

                // Each kind of scroll is passed to its own handler. For the button and page kinds,
                // e.NewValue is then replaced by the bar's current Value, so ScrollBar, which
                // applies e.NewValue after this event, does not move the thumb on its own. Thumb
                // drag and track keep the position the event carried.
                switch (e.Type)
                {
                case ScrollEventType.SmallDecrement:
                    OnScrollUp(-1);
                    newValue = m_vertScrollBar.Value;
                    break;
                case ScrollEventType.SmallIncrement:
                    OnScrollDown(1);
                    newValue = m_vertScrollBar.Value;
                    break;
                case ScrollEventType.First:
                    OnScrollTop();
                    newValue = m_vertScrollBar.Value;
                    break;
                case ScrollEventType.Last:
                    OnScrollBottom();
                    newValue = m_vertScrollBar.Value;
                    break;
                case ScrollEventType.LargeDecrement:
                    OnPageUp();
                    newValue = m_vertScrollBar.Value;
                    break;
                case ScrollEventType.LargeIncrement:
                    OnPageDown();
                    newValue = m_vertScrollBar.Value;
                    break;
                case ScrollEventType.ThumbPosition:
                    OnScrollDrag();
                    break;
                case ScrollEventType.ThumbTrack:
                    OnScrollTrack();
                    break;
                }

                // restore
                e.NewValue = newValue;
            }
            else
                SetFirstVisibleCell(e.NewValue, LeftScrolled, false);

        }

        /// <summary>
        /// The horizontal pixel offset changes and the first visible row stays the same.
        /// </summary>
        private void OnHorzScroll(object sender, ScrollEventArgs e)
        {
            SetFirstVisibleCell(FirstVisibleRow, e.NewValue, false);
        }
        #endregion

        #region RowSetBase Class
        private abstract partial class RowSetBase : Collection<RowSet>
        {
            /// <summary>
            /// Starts as null in the constructor.
            /// </summary>
            private EventHandler m_eventHandler;
            /// <summary>
            /// Bit flags such as Opened, read and written through GetStateFlag and SetStateFlag,
            /// starting at State.None.
            /// </summary>
            private State m_state;
            /// <summary>
            /// The owning List control, passed in at construction.
            /// </summary>
            private List m_parentListControl;

            public abstract bool IsLastRow { get; }
            public abstract int Level { get; }
            public abstract int RowIndex { get; }
            public abstract IList NestedList { get; }

            /// <summary>
            /// Implemented by each derived row set to load its child row sets.
            /// </summary>
            protected abstract void Fill();

            public RowSetBase(List parentListControl)
            {
                m_state = State.None;
                m_parentListControl = parentListControl;
                m_eventHandler = null;
            }

            /// <summary>
            /// Assigning the current value does nothing. Opening also sets Filled to true, so an
            /// opened set has had its children loaded; closing leaves Filled as it is.
            /// </summary>
            public bool Opened
            {
                get
                {
                    return GetStateFlag(State.Opened);
                }
                set
                {
                    if (Opened != value)
                    {
                        SetStateFlag(State.Opened, value);

                        if (value)
                            Filled = true;
                    }
                }
            }
        }
        #endregion
        #region Editing

        /// <summary>
        /// Commits the row being added by calling EndEdit on m_addedObject when that object
        /// implements IEditableObject; otherwise it returns true and does nothing. If EndEdit
        /// throws, the result is false. OnError then decides whether to rethrow the exception, and
        /// throw; keeps its original stack trace.
        /// </summary>
        private bool PostRow()
        {
            bool result = true;
            try
            {
                IEditableObject ieo = m_addedObject as IEditableObject;

                if (ieo != null)
                    ieo.EndEdit();
            }
            catch (Exception e)
            {
                result = false;
                if (OnError(e))
                    throw;
            }

            return result;
        }

        /// <summary>
        /// Tab and Enter count as moving forward to the next editable column, and any other reason
        /// moves back to the previous one. e.Cancel is set to the inverse of what OnEditEnd
        /// returns.
        /// </summary>
        void m_editingControl_EditEnd(object sender, EndEditEventArgs e)
        {
            e.Cancel = !OnEditEnd(e.Before, e.Commit, ((e.EndEditReason == EndEditReason.Tab) || (e.EndEditReason == EndEditReason.Enter)));
        }

        /// <summary>
        /// Completion callback handed to custom editors through OnCustomEdit. On commit it writes
        /// the value through the selected column's PropertyDescriptor onto m_editedObject. It then
        /// runs the before phase and, only if that passes, the after phase as a forward move. Any
        /// exception, from SetValue or from an event handler, is swallowed and returns false
        /// without going through OnError.
        /// </summary>
        private bool OnCustomEndEdit(object value, bool commit)
        {
            bool result = false;

            try
            {
                if (commit)
                    SelectedColumn.PropertyDescriptor.SetValue(m_editedObject, value);

                if (OnEditEnd(true, commit, true))
                    result = OnEditEnd(false, commit, true);
            }
            catch (Exception)
            {
                result = false;
            }

            return result;
        }

        /// <summary>
        /// Runs one of two phases. before=true validates and commits or reverts the data object.
        /// before=false releases the editor, raises the after events and picks the next cell. A
        /// false result reports that validation or posting failed.
        /// </summary>
        private bool OnEditEnd(bool before, bool commit, bool selectNextColumn)
        {
            bool result = true;

            if (before)
            {
                // When adding and committing, the cell is validated first. The row is validated
                // and posted only when there is no further editable column in the direction of
                // travel, or when the next one is a checkbox column, which is toggled rather than
                // edited. OnAfterCellValidate runs even if row validation failed. Cancelling while
                // adding does nothing in this phase.
                if (IsAdding)
                {
                    if (commit)
                    {
                        if (OnBeforeCellValidate(SelectedRowIndex, SelectedColumn, m_editedObject))
                        {
                            BaseDataListColumn newColumn = null;

                            if (selectNextColumn)
                                newColumn = GetNextEditableColumn(SelectedColumn);
                            else
                                newColumn = GetPrevEditableColumn(SelectedColumn);

                            if ((newColumn == null) || (newColumn is CheckBoxListColumn))
                            {
                                if (OnBeforeRowValidate(SelectedRowIndex, m_editedObject))
                                {
                                    result = PostRow();
                                    OnAfterRowValidate(SelectedRowIndex, m_editedObject);
                                }
                                else
                                    result = false;
                            }

                            OnAfterCellValidate(SelectedRowIndex, SelectedColumn, m_editedObject);
                        }
                        else
                            result = false;
                    }
                }
                else if (m_selectedRowSet is RowSet)
                {
                    if (commit)
                    {
                        try
                        {
                            IEditableObject ieo = (m_selectedRowSet as RowSet).DataObject as IEditableObject;

                            if (ieo != null)
                                ieo.EndEdit();
                        }
                        catch (Exception e)
                        {
                            result = false;
                            if (OnError(e))
                                throw;
                        }
                    }
                    else
                    {
                        IEditableObject ieo = (m_selectedRowSet as RowSet).DataObject as IEditableObject;

                        if (ieo != null)
                            ieo.CancelEdit();
                    }
                }
            }
            else
            {
                // Clearing the control first makes InEditMode false, so the BeginEdit call below
                // starts a new editing control for the next column.
                m_editingControl = null;

                if (IsAdding)
                {
                    // A committed add moves to the next or previous editable column and keeps
                    // editing the same new row. When no such column is left, the row is complete.
                    // The row-edit and row-add events are raised, a known virtual row count goes
                    // up by one, m_addedObject is cleared and the row is repainted.
                    if (commit)
                    {
                        BaseDataListColumn column = null;

                        if (selectNextColumn)
                            column = GetNextEditableColumn(SelectedColumn);
                        else
                            column = GetPrevEditableColumn(SelectedColumn);

                        OnAfterCellEdit(SelectedRowIndex, SelectedColumn, m_editedObject);

                        if (column != null)
                        {
                            SetSelectedCell(SelectedRowIndex, column, true);
                            BeginEdit();
                        }
                        else
                        {
                            OnAfterRowEdit(SelectedRowIndex, m_editedObject);
                            m_editedObject = null;

                            if (VirtualMode && (RowCount >= 0))
                            {
                                m_virtualModeRowCount += 1;
                                m_virtualModeBuffer.RowCount = m_virtualModeRowCount;
                            }

                            OnAfterRowAdd(SelectedRowIndex, m_addedObject);
                            m_addedObject = null;
                            Invalidate(SelectedRowRectangle);
                        }
                    }
                    else
                    {
                        // The new object's index in its parent list is read before CancelEdit
                        // runs, and that index is passed to ICancelAddNew.CancelNew. When the
                        // selection is not a RowSet, the index stays −1 and no CancelNew call
                        // happens. Selection then returns to m_oldSelectedRowIndex, saved by
                        // AddNewRecord. The cancel-edit event is raised before the cancel-add
                        // event.
                        ICancelAddNew icna = null;
                        int index = -1;

                        if (m_selectedRowSet is RowSet)
                        {
                            icna = ((m_selectedRowSet as RowSet).ParentRowSet.NestedList as ICancelAddNew);
                            index = (m_selectedRowSet as RowSet).ParentRowSet.NestedList.IndexOf(m_addedObject);
                        }

                        IEditableObject ieo = m_addedObject as IEditableObject;

                        if (ieo != null)
                            ieo.CancelEdit();

                        if (icna != null)
                            icna.CancelNew(index);

                        m_addedObject = null;

                        LayoutControls();
                        SetSelectedCell(m_oldSelectedRowIndex, SelectedColumn, true);
                        Invalidate();

                        OnCancelRowEdit();
                        m_editedObject = null;
                        OnCancelRowAdd();
                    }
                }
                else
                {
                    // An existing row raises after-cell and after-row events on commit, or
                    // cancel-row-edit otherwise. Either way the edited object is cleared and no
                    // next column is selected.
                    if (commit)
                    {
                        OnAfterCellEdit(SelectedRowIndex, SelectedColumn, m_editedObject);
                        OnAfterRowEdit(SelectedRowIndex, m_editedObject);
                    }
                    else
                        OnCancelRowEdit();

                    m_editedObject = null;
                }
            }
            // Runs after both phases, so the VCR buttons reflect whether an edit or add is still
            // in progress.
            UpdateVcrButtons();

            return result;
        }

        /// <summary>
        /// Does nothing unless a writable column is selected and AllowEditRows is on. The data
        /// object comes from the virtual buffer at level 0, from the selected RowSet with its tree
        /// level, or is null. A column without a PropertyDescriptor is never edited.
        /// </summary>
        private void BeginEdit()
        {
            if ((SelectedColumn != null) && (SelectedColumn.ReadOnly == false) && (AllowEditRows))
            {
                int level;
                object obj;

                if (VirtualMode)
                {
                    level = 0;
                    obj = GetVirtualRowDataObject(SelectedRowIndex);
                }
                else if (m_selectedRowSet is RowSet)
                {
                    level = (m_selectedRowSet as RowSet).Level;
                    obj = (m_selectedRowSet as RowSet).DataObject;
                }
                else
                {
                    level = 0;
                    obj = null;
                }

                PropertyDescriptor prop = SelectedColumn.PropertyDescriptor;

                if (prop != null)
                {
                    // Before-row-edit fires only when no row edit is in progress, so moving
                    // between cells of one row does not restart it. Before-cell-edit fires for
                    // every cell, and either handler can veto the edit.
                    if (IsEditing || OnBeforeRowEdit(SelectedRowIndex, obj))
                    {
                        if (OnBeforeCellEdit(SelectedRowIndex, SelectedColumn, obj))
                        {
                            Rectangle rect = SelectedCellRectangle;

                            // For a tree column that shows levels, the editor rectangle is passed
                            // to Utils.LeftTrimRectangle with Indent × level. For example, Indent
                            // 16 at level 2 gives 32.
                            if ((m_selectedColumn.Tree) && (m_selectedColumn.ShowLevel) && (CanShowTree))
                            {
                                int indent = m_selectedColumn.Indent * level;
                                Utils.LeftTrimRectangle(ref rect, indent);
                            }

                            MakeSelectionVisible();

                            // m_editedObject is assigned, and IEditableObject.BeginEdit called,
                            // only at the start of a row edit, matching the guard on
                            // before-row-edit above.
                            if (!IsEditing)
                            {
                                m_editedObject = obj;

                                IEditableObject ieo = obj as IEditableObject;

                                if (ieo != null)
                                    ieo.BeginEdit();
                            }

                            UpdateVcrButtons();

                            // If OnCustomEdit returns true, a custom editor has taken the cell and
                            // will report back through OnCustomEndEdit. Otherwise a checkbox
                            // column is toggled at once, with no editor. A pending new row is
                            // posted first and m_addedObject cleared, then the edited object is
                            // released. Any other column gets an editing control unless one is
                            // already active.
                            if (!OnCustomEdit(SelectedRowIndex, SelectedColumn, obj, rect, OnCustomEndEdit))
                            {
                                if (m_selectedColumn is CheckBoxListColumn)
                                {
                                    if (IsAdding)
                                    {
                                        PostRow();
                                        m_addedObject = null;
                                    }
                                    CheckColumn(SelectedRowIndex, obj, m_selectedColumn as CheckBoxListColumn);
                                    m_editedObject = null;
                                }
                                else if (!InEditMode)
                                {
                                    m_editingControl = GetEditControl(m_selectedColumn);
                                    m_editingControl.BeginEdit(rect, obj, m_selectedColumn);
                                }
                            }
                            UpdateVcrButtons();
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Passes the end request to the active editing control and returns its result. When no
        /// control is editing, it returns true.
        /// </summary>
        private bool EndEdit(bool commit)
        {
            bool result = true;

            if (InEditMode)
            {
                result = m_editingControl.EndEdit(commit);
            }

            return result;
        }

        /// <summary>
        /// Deletes the selected row if that is allowed. A known count accepts indexes 0 to RowCount
        /// − 1; a negative count accepts only rows currently on screen, 0 to VisibleRowCount − 1.
        /// The before-delete event can veto. In virtual mode only a known RowCount is reduced, and
        /// the event handlers receive the data object.
        /// </summary>
        private void DeleteRecord()
        {
            int index = SelectedRowIndex;

            if (AllowDeleteRows)
            {
                if (((RowCount >= 0) && (index >= 0) && (index < RowCount)) ||
                    ((RowCount < 0) && (index >= 0) && (index < VisibleRowCount)))
                {
                    if (VirtualMode)
                    {
                        object dataObject = GetVirtualRowDataObject(index);

                        if (OnBeforeRowDelete(index, dataObject))
                        {
                            if (RowCount >= 0)
                                RowCount -= 1;

                            OnAfterRowDelete(index, dataObject);
                        }
                    }
                    else
                    {
                        IBindingList bindingList = m_currencyManager.List as IBindingList;

                        // Needs a binding list that allows removal and a RowSet selection.
                        // Descendants are removed before the row itself, then layout is redone.
                        // The selection is clamped to the new last row: deleting row 9 of 10
                        // leaves 9 rows and selects Math.Min(8, 9) = 8. The RowSet is then looked
                        // up again from the root.
                        if ((bindingList != null) && (bindingList.AllowRemove) && (m_selectedRowSet is RowSet))
                        {
                            RowSet selectedRowSet = m_selectedRowSet as RowSet;

                            object dataObject = selectedRowSet.DataObject;

                            if (OnBeforeRowDelete(index, dataObject))
                            {
                                DeleteRecursive(selectedRowSet);
                                selectedRowSet.ParentRowSet.NestedList.Remove(dataObject);
                                LayoutControls();
                                m_selectedRowIndex = Math.Min(RowCount - 1, index);

                                m_selectedRowSet = m_rootRowSet.GetRowSet(SelectedRowIndex);
                                MakeSelectionVisible();
                                Invalidate();
                                OnAfterRowDelete(index, dataObject);
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Setting Filled first makes sure an unopened node has its children loaded before they are
        /// removed. Children are visited from the last index down to 0, and each child's subtree is
        /// emptied before the child's own data object is removed from rowSet.NestedList.
        /// </summary>
        private void DeleteRecursive(RowSet rowSet)
        {
            rowSet.Filled = true;

            for (int i = rowSet.Count - 1; i >= 0; --i)
            {
                DeleteRecursive(rowSet[i]);
                rowSet.NestedList.Remove(rowSet[i].DataObject);
            }
        }

        /// <summary>
        /// Starts a new row. With into=true it becomes a child of the selected row; with into=false
        /// it becomes a sibling in the selected row's parent; with no RowSet selected it goes into
        /// the root. Outside virtual mode the list must be an IBindingList that allows new items
        /// and is not read-only.
        /// </summary>
        private void AddNewRecord(bool into)
        {
            IBindingList bindingList = VirtualMode ? null : m_currencyManager.List as IBindingList;

            if (AllowAddRows)
            {
                if (VirtualMode || ((bindingList != null) && (bindingList.AllowNew) && (bindingList.IsReadOnly == false)))
                {
                    BaseDataListColumn firstEditableColumn = null;

                    // The walk from DataColumns[0] through GetNextColumn stops at the first
                    // writable column. If none is found, no row is added.
                    if (DataColumns.Count > 0)
                    {
                        firstEditableColumn = DataColumns[0];

                        while (firstEditableColumn != null)
                        {
                            if (firstEditableColumn.ReadOnly == false)
                                break;

                            firstEditableColumn = GetNextColumn(firstEditableColumn);
                        }
                    }

                    if (firstEditableColumn != null)
                    {
                        m_addedObject = null;

                        // m_addedObject is reset first, and OnBeforeRowAdd can supply the new
                        // object through its out parameter or veto the add.
                        if (OnBeforeRowAdd(out m_addedObject))
                        {
                            if (VirtualMode)
                            {
                                // Continues only if IsAdding reports true after the handler. The
                                // old selection is saved for a cancel. With a negative count, the
                                // new row goes after the rows returned, capped at the last fully
                                // visible line: 5 returned with 17 fully visible gives 5, and 30
                                // returned gives 16. With a known count, it goes at
                                // m_virtualModeRowCount, one past the last row, and the count is
                                // raised only when the add commits.
                                if (IsAdding)
                                {
                                    m_oldSelectedRowIndex = SelectedRowIndex;
                                    LayoutControls();
                                    UpdateVcrButtons();

                                    if (RowCount < 0)
                                    {
                                        int newIndex = Math.Min(VirtualModeBufferInternal.RowsReturned, (FullyVisibleRowCount - 1));
                                        SetSelectedCell(newIndex, firstEditableColumn, true);
                                    }
                                    else
                                        SetSelectedCell(m_virtualModeRowCount, firstEditableColumn, true);

                                    Invalidate();
                                    BeginEdit();
                                }
                            }
                            else
                            {
                                RowSetBase dataRowSet;

                                if (!(m_selectedRowSet is RowSet))
                                    dataRowSet = m_rootRowSet;
                                else if (into)
                                    dataRowSet = m_selectedRowSet as RowSet;
                                else
                                    dataRowSet = (m_selectedRowSet as RowSet).ParentRowSet;

                                // Opening the target set ensures its children are loaded, then
                                // AddNew appends to its own nested list. The new row index is the
                                // set's RowIndex plus OpenedRowCount, minus one for non-root sets.
                                // For example, RowIndex 4 with OpenedRowCount 3 gives 6 for a
                                // nested set and 7 for the root.
                                dataRowSet.Opened = true;
                                bindingList = dataRowSet.NestedList as IBindingList;

                                if (bindingList != null)
                                {
                                    m_oldSelectedRowIndex = SelectedRowIndex;
                                    m_addedObject = bindingList.AddNew();
                                    var newRowIndex = dataRowSet.RowIndex + dataRowSet.OpenedRowCount;

                                    if (!(dataRowSet is RootRowSet))
                                        --newRowIndex;

                                    LayoutControls();

                                    SetSelectedCell(newRowIndex, firstEditableColumn, true);
                                    Invalidate();
                                    BeginEdit();
                                }
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Flips a boolean property on the row's data object. When the column has no descriptor, it
        /// looks the property up by DataPropertyName, ignoring case. A null or non-bool value
        /// counts as false and is written back as true. Only that cell is repainted.
        /// </summary>
        private void CheckColumn(int rowIndex, object dataObject, CheckBoxListColumn column)
        {
            if ((!column.ReadOnly && (AllowEditRows)))
            {
                PropertyDescriptor prop = column.PropertyDescriptor;

                if ((prop == null) && (!String.IsNullOrEmpty(column.DataPropertyName)))
                {
                    PropertyDescriptorCollection props = TypeDescriptor.GetProperties(dataObject);
                    prop = props.Find(column.DataPropertyName, true);
                }

                if (prop != null)
                {
                    object val = prop.GetValue(dataObject);
                    bool checkVal = false;

                    if ((val != null) && (val is bool))
                        checkVal = (bool)val;

                    prop.SetValue(dataObject, !checkVal);
                    Invalidate(GetCellRectangle(rowIndex, column));
                }
            }
        }

        #endregion
        #region Style and Color Methods

        /// <summary>
        /// Column colour changes repaint each section only while that section uses the shared
        /// colours. Style changes repaint their section unconditionally.
        /// </summary>
        void m_headerColumnColors_Changed(object sender, EventArgs e)
        {
            if (UseSameHeaderColors == true)
                InvalidateHeaders();
        }

        void m_columnColors_Changed(object sender, EventArgs e)
        {
            if (UseSameColors)
                InvalidateRows();
        }

        void m_totalsColors_Changed(object sender, EventArgs e)
        {
            if (UseSameTotalColors)
                InvalidateTotals();
        }

        void m_totalsStyles_Changed(object sender, StyleChangedEventArgs e)
        {
            InvalidateTotals();
        }

        void m_headerStyles_Changed(object sender, StyleChangedEventArgs e)
        {
            InvalidateHeaders();
        }

        void m_styles_Changed(object sender, StyleChangedEventArgs e)
        {
            InvalidateRows();
        }

        private Rectangle ControlRectangle
        {
            get
            {
                return m_controlInterior;
            }
        }

        private Rectangle RowsAndHeaderArea
        {
            get
            {
                return m_headersAndRowsArea;
            }
        }

        private Rectangle HeaderArea
        {
            get
            {
                return m_headersArea;
            }
        }

        /// <summary>
        /// Built on first access by letting each top-level column add its data columns through
        /// FillColumnList. It is then cached and rebuilt only while m_dataColumns is null.
        /// </summary>
        private List<BaseDataListColumn> DataColumns
        {
            get
            {
                if (m_dataColumns == null)
                {
                    m_dataColumns = new List<BaseDataListColumn>();
                    foreach (BaseListColumn column in Columns)
                    {
                        column.FillColumnList(m_dataColumns);
                    }
                }

                return m_dataColumns;
            }
        }

        /// <summary>
        /// True only when an editing control exists and reports that it is editing.
        /// </summary>
        private bool InEditMode
        {
            get
            {
                return (m_editingControl != null) && (m_editingControl.InEditMode);
            }
        }

        /// <summary>
        /// Loaded from resources once and made transparent. It is then added to m_objectsToDispose
        /// so it is released with the control rather than on each paint.
        /// </summary>
        private Bitmap PlusImage
        {
            get
            {
                if (m_plusImage == null)
                {
                    m_plusImage = ClaRTLProcs.Properties.Resources.PlusImage;
                    m_plusImage.MakeTransparent();
                    m_objectsToDispose.Add(m_plusImage);
                }

                return m_plusImage;
            }
        }

        private Bitmap MinusImage
        {
            get
            {
                if (m_minusImage == null)
                {
                    m_minusImage = ClaRTLProcs.Properties.Resources.MinusImage;
                    m_minusImage.MakeTransparent();
                    m_objectsToDispose.Add(m_minusImage);
                }

                return m_minusImage;
            }
        }

        /// <summary>
        /// A gray dotted pen, created once and registered for disposal.
        /// </summary>
        private Pen TreeLinePen
        {
            get
            {
                if (m_treeLinePen == null)
                {
                    m_treeLinePen = new Pen(Color.Gray);
                    m_treeLinePen.DashStyle = DashStyle.Dot;
                    m_objectsToDispose.Add(m_treeLinePen);
                }

                return m_treeLinePen;
            }
        }

        /// <summary>
        /// Created on first access and seeded with the current row count, first visible row, buffer
        /// size and visible row count. Later changes must be pushed to it explicitly, as
        /// LayoutControls does for VisibleRowCount.
        /// </summary>
        private VirtualDataBuffer VirtualModeBufferInternal
        {
            get
            {
                if (m_virtualModeBuffer == null)
                {
                    m_virtualModeBuffer = new VirtualDataBuffer(this);
                    m_virtualModeBuffer.RowCount = m_virtualModeRowCount;
                    m_virtualModeBuffer.FirstVisibleRow = FirstVisibleRow;
                    m_virtualModeBuffer.VirtualBufferSize = m_virtualModeBufferSize;
                    m_virtualModeBuffer.VisibleRowCount = VisibleRowCount;
                }

                return m_virtualModeBuffer;
            }
        }
        #endregion
    }
}
