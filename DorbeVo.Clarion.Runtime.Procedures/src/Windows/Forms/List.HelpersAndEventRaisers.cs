/*
 * Implements the list control's internal helpers, its event plumbing and its resize and paint
 * hooks. Layout starts in LayoutColumns, which turns column depths and row heights into cached
 * area sizes and then re-clamps the scroll position; ColumnListChanged and OnResize both route
 * through it. Edit controls and sort images are created lazily, reused, and recorded in
 * m_objectsToDispose so Dispose can release them. Each OnX raiser looks up its delegate in the
 * Events list under the same static key its public event uses. Before-style raisers return true to
 * mean "go ahead", and a handler can turn that to false by setting Cancel.
 */
using System;
using System.CodeDom;
using System.CodeDom.Compiler;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.ComponentModel.Design;
using System.ComponentModel.Design.Serialization;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Drawing.Text;
using System.Windows.Forms;
using System.Windows.Forms.VisualStyles;
using ClaRTLProcs.Properties;

namespace Clarion.Windows.Forms
{
    using System.Windows.Forms;

    public partial class List : Control, ISupportInitialize
    {
        #region Nonpublic classes and definitions

        #region Visual Style Elements

        /// <summary>
        /// Returns one renderer per visual style element, caching it in a static dictionary shared
        /// by every List instance. The dictionary is created on first use, and a renderer built for
        /// an element is reused on every later call for that same element.
        /// </summary>
        internal static VisualStyleRenderer GetVisualStyleRenderer(VisualStyleElement vse)
        {
            // We assume we're in a styles situation
            if (s_renderers == null)
            {
                s_renderers = new Dictionary<VisualStyleElement, VisualStyleRenderer>();
            }

            VisualStyleRenderer vsr = null;
            // On a cache miss the renderer is built and stored, so later calls for the same
            // element skip construction.
            if (!s_renderers.TryGetValue(vse, out vsr))
            {
                vsr = new VisualStyleRenderer(vse);
                s_renderers.Add(vse, vsr);
            }
            return vsr;
        }

        #endregion

        #region Internal helper methods

        /// <summary>
        /// Called when the set of columns changes. While the initializing flag is set it does
        /// nothing, so changes made during initialization are not laid out here.
        /// </summary>
        internal void ColumnListChanged()
        {
            if (!m_flags[s_flagInitializing])
            {
                // Clears m_dataColumns before the relayout runs.
                m_dataColumns = null;
                LayoutColumns();
                // Horizontal scroll goes back to the far left because the old offset may not fit
                // the new set of columns.
                m_leftScrolled = 0;
                Invalidate();
            }
        }

        internal void InvalidateHeaders()
        {
            Invalidate(HeaderArea);
        }

        internal void InvalidateRows()
        {
            Invalidate(RowsArea);
        }

        internal void InvalidateTotals()
        {
            Invalidate(TotalsArea);
        }

        /// <summary>
        /// Looks up a row style by index. Any index outside 0..Count-1, including a negative one,
        /// returns null instead of throwing, so callers must handle null.
        /// </summary>
        internal ListStyle GetListStyle(int index)
        {
            ListStyle ret = null;
            if (index >= 0 && index < Styles.Count)
            {
                ret = Styles[index];
            }
            return ret;
        }

        /// <summary>
        /// Same bounds rule as GetListStyle, applied to HeaderStyles: an out-of-range index returns
        /// null.
        /// </summary>
        internal ListColumnHeaderStyle GetListColumnHeaderStyle(int index)
        {
            ListColumnHeaderStyle ret = null;
            if (index >= 0 && index < HeaderStyles.Count)
            {
                ret = HeaderStyles[index];
            }
            return ret;
        }

        /// <summary>
        /// Same bounds rule, applied to TotalStyles.
        /// </summary>
        internal ListTotalStyle GetListColumnTotalsStyle(int index)
        {
            ListTotalStyle ret = null;
            if (index >= 0 && index < TotalStyles.Count)
            {
                ret = TotalStyles[index];
            }
            return ret;
        }

        internal string TreeRelationName
        {
            get { return m_treeRelationName; }
            set { m_treeRelationName = value; }
        }

        /// <summary>
        /// True only when a tree relation name is set and the bound list implements
        /// IRootBindingListView; both conditions are needed to show the tree.
        /// </summary>
        internal bool CanShowTree
        {
            get
            {
                return ((!String.IsNullOrEmpty(TreeRelationName)) && (m_currencyManager.List is IRootBindingListView));
            }
        }

        /// <summary>
        /// Null when no currency manager is attached or when its list does not implement
        /// IBindingList.
        /// </summary>
        internal IBindingList BindingList
        {
            get
            {
                IBindingList ret = null;
                if (m_currencyManager != null)
                {
                    ret = m_currencyManager.List as IBindingList;
                }
                return ret;
            }
        }

        /// <summary>
        /// Returns the bound item's property descriptors. It returns null in virtual mode, where
        /// rows come from RowDataNeeded and not from a currency manager, and null when nothing is
        /// bound.
        /// </summary>
        internal PropertyDescriptorCollection GetItemProperties()
        {
            if (!VirtualMode && m_currencyManager != null)
                return m_currencyManager.GetItemProperties();
            return null;
        }

        /// <summary>
        /// Returns the in-place editor for a column and sets its picture. Entry columns share one
        /// text box and combo box columns share one combo box; each is created on first need, wired
        /// once to EditEnd, and added to m_objectsToDispose. Any other column type gets null, and
        /// then no picture is assigned.
        /// </summary>
        internal IListEditControl GetEditControl(BaseDataListColumn column)
        {
            IListEditControl rc = null;
            if (column is EntryListColumn)
            {
                if (m_textBoxControl == null)
                {
                    m_textBoxControl = new ListTextBox(this);
                    m_objectsToDispose.Add(m_textBoxControl);
                    // The handler is attached only when the control is created, so reusing the
                    // control never attaches EditEnd twice.
                    m_textBoxControl.EditEnd += m_editingControl_EditEnd;
                }
                rc = m_textBoxControl;
            }
            else if (column is ComboBoxListColumn)
            {
                if (m_comboBoxControl == null)
                {
                    m_comboBoxControl = new ListComboBox(this);
                    m_objectsToDispose.Add(m_comboBoxControl);
                    m_comboBoxControl.EditEnd += m_editingControl_EditEnd;
                }
                ComboBoxListColumn comboColumn = column as ComboBoxListColumn;
                // The combo box is reused across columns, so every setting a column depends on is
                // reapplied on each call.
                m_comboBoxControl.DropDownStyle = ComboBoxStyle.DropDownList;
                m_comboBoxControl.DisplayMember = null; // changing data source doesn't reset these properties
                m_comboBoxControl.ValueMember = null;
                // Parented before it is bound: an unparented combo box has no binding context
                // and gets no items from its data source.
                m_comboBoxControl.Parent = this;
                m_comboBoxControl.DataSource = comboColumn.DataSource;
                m_comboBoxControl.DisplayMember = comboColumn.DisplayMember;
                m_comboBoxControl.ValueMember = comboColumn.ValueMember;
                rc = m_comboBoxControl;
            }
            // The picture is resolved only when an editor was found. A column's own Picture always
            // wins; only an empty one falls back to a token chosen from the bound property's type.
            if (rc != null)
            {
                string picture = column.Picture;
                if (string.IsNullOrEmpty(picture))
                {
                    // The descriptor is looked up by the column's DataPropertyName. It is null in
                    // virtual mode, when nothing is bound, or when no property has that name, and
                    // each of those cases falls through to the string token.
                    PropertyDescriptor pd = GetItemProperties() != null ? GetItemProperties()[column.DataPropertyName] : null;
                    if (pd != null)
                    {
                        Type propertyType = pd.PropertyType;
                        // float and double get one token. The built-in integer types, decimal and
                        // ClaDecimal get a second. DateTime and ClaDate get a third, and ClaTime
                        // gets its own. Every other type, string and ClaString included, gets the
                        // same token as the no-descriptor case.
                        if (propertyType == typeof(float))
                        {
                            picture = "@E12.1";
                        }
                        else if (propertyType == typeof(double))
                        {
                            picture = "@E12.1";
                        }
                        else if (propertyType == typeof(byte))
                        {
                            picture = "@N20";
                        }
                        else if (propertyType == typeof(sbyte))
                        {
                            picture = "@N20";
                        }
                        else if (propertyType == typeof(short))
                        {
                            picture = "@N20";
                        }
                        else if (propertyType == typeof(ushort))
                        {
                            picture = "@N20";
                        }
                        else if (propertyType == typeof(int))
                        {
                            picture = "@N20";
                        }
                        else if (propertyType == typeof(uint))
                        {
                            picture = "@N20";
                        }
                        else if (propertyType == typeof(long))
                        {
                            picture = "@N20";
                        }
                        else if (propertyType == typeof(ulong))
                        {
                            picture = "@N20";
                        }
                        else if (propertyType == typeof(decimal))
                        {
                            picture = "@N20";
                        }
                        else if (propertyType == typeof(ClaDecimal))
                        {
                            picture = "@N20";
                        }
                        else if (propertyType == typeof(DateTime))
                        {
                            picture = "@D1";
                        }
                        else if (propertyType == typeof(ClaDate))
                        {
                            picture = "@D1";
                        }
                        else if (propertyType == typeof(ClaTime))
                        {
                            picture = "@T4";
                        }
                        else if (propertyType == typeof(string))
                        {
                            picture = "@S20";
                        }
                        else if (propertyType == typeof(ClaString))
                        {
                            picture = "@S20";
                        }
                        else
                            picture = "@S20";
                    }
                    else
                        picture = "@S20";
                }
                rc.Picture = picture;
            }
            return rc;
        }

        /// <summary>
        /// Border thickness in pixels for the current BorderStyle: 1 for FixedSingle; for Fixed3D,
        /// 1 when visual styles render and the system 3D border width otherwise; 0 for anything
        /// else.
        /// </summary>
        internal int BorderWidth
        {
            get
            {
                switch (BorderStyle)
                {
                    case BorderStyle.FixedSingle:
                        return 1;
                    case BorderStyle.Fixed3D:
                        return (Application.RenderWithVisualStyles ? 1 : SystemInformation.Border3DSize.Width);
                }
                return 0;
            }
        }

        internal int LeftScrolled
        {
            get { return m_leftScrolled; }
        }

        /// <summary>
        /// Recomputes the cached layout from the column tree. Header, row and total heights scale
        /// with depth; for example, a header depth of 2 with HeaderHeight 20 gives a 40-pixel
        /// header area. It does nothing while initializing, and ends by re-clamping the scroll
        /// position.
        /// </summary>
        internal void LayoutColumns()
        {
            if (m_flags[s_flagInitializing])
                return;

            // make sure we can assign grid indicies and get counts
            int headerDepth, rowDepth;
            Columns.GetDepth(out headerDepth, out rowDepth);
            // Caches the total and fixed column widths; the scroll clamp below and FixedArea read
            // these.
            m_columnWidth = Columns.Width;
            m_fixedColumnsWidth = Columns.GetFixedWidth();

            // pre-calculate some common needed height stuff
            m_headerAreaHeight = headerDepth * HeaderHeight;
            m_integralRowHeight = rowDepth * RowHeight;
            m_integralTotalHeight = rowDepth * TotalHeight;

            // LayoutControls runs before HeaderArea is read, so the columns are positioned from
            // the header location as it stands after that call.
            LayoutControls();

            Point loc = HeaderArea.Location;
            Columns.LayoutColumns(loc, 0, 0, headerDepth, rowDepth);

            // make sure the scolled state is still OK
            int leftScrolled = LeftScrolled;
            // Keeps the horizontal offset from scrolling past the last column. For example, with
            // columns 500 wide, a 400-wide view and an offset of 150, 550 > 500, so the offset
            // becomes 100. Columns narrower than the view give an offset of 0.
            if ((leftScrolled + m_headersAndRowsArea.Width) > m_columnWidth)
            {
                leftScrolled = Math.Max(0, m_columnWidth - m_headersAndRowsArea.Width);
            }
            // Reapplies the current first row together with the clamped offset, so the view
            // matches the new layout.
            SetFirstVisibleCell(FirstVisibleRow, leftScrolled, true);
        }

        /// <summary>
        /// Delegates to OnGetTotalValue; the result is null unless a GetTotalValue handler supplies
        /// a value.
        /// </summary>
        internal object CalculateTotalValue(BaseDataListColumn column)
        {
            return OnGetTotalValue(column);
        }

        internal Rectangle RowsArea
        {
            get { return m_rowsArea; }
        }

        internal Rectangle TotalsArea
        {
            get { return m_totalsArea; }
        }

        /// <summary>
        /// Height of one logical row, which spans rowDepth physical lines. Before LayoutColumns has
        /// run, or when the row depth is 0, the cached value is 0, and plain RowHeight is returned
        /// so callers never divide or step by zero.
        /// </summary>
        internal int IntegralRowHeight
        {
            get
            {
                if (m_integralRowHeight != 0)
                    return m_integralRowHeight;
                return RowHeight;
            }
        }

        /// <summary>
        /// Same fallback as IntegralRowHeight, applied to total rows: plain TotalHeight when the
        /// cached value is 0.
        /// </summary>
        internal int IntegralTotalHeight
        {
            get
            {
                if (m_integralTotalHeight != 0)
                    return m_integralTotalHeight;
                return TotalHeight;
            }
        }

        /// <summary>
        /// The control area narrowed to the width of the fixed columns, keeping its position and
        /// height.
        /// </summary>
        internal Rectangle FixedArea
        {
            get
            {
                Rectangle area = m_controlArea;
                area.Width = m_fixedColumnsWidth;
                return area;
            }
        }

        /// <summary>
        /// The sort-up arrow is loaded once, made transparent for its default transparent color,
        /// and registered for disposal; later calls return the same bitmap.
        /// </summary>
        internal Bitmap SortUpImage
        {
            get
            {
                if (m_sortUpImage == null)
                {
                    m_sortUpImage = Resources.SortUp;
                    m_sortUpImage.MakeTransparent();
                    m_objectsToDispose.Add(m_sortUpImage);
                }
                return m_sortUpImage;
            }
        }

        /// <summary>
        /// Same lazy load, transparency and disposal registration as SortUpImage, for the sort-down
        /// arrow.
        /// </summary>
        internal Bitmap SortDownImage
        {
            get
            {
                if (m_sortDownImage == null)
                {
                    m_sortDownImage = Resources.SortDown;
                    m_sortDownImage.MakeTransparent();
                    m_objectsToDispose.Add(m_sortDownImage);
                }
                return m_sortDownImage;
            }
        }

        /// <summary>
        /// One reused args instance for cell paint attributes. OnGetDataCellPaintStyle and
        /// OnGetDataCellPaintColors read the row, column and data object from it, so it must be
        /// filled in for the current cell before either of them is called.
        /// </summary>
        protected GetDataCellPaintAttributesEventArgs PaintAttributes
        {
            get
            {
                if (m_paintAttributes == null)
                {
                    m_paintAttributes = new GetDataCellPaintAttributesEventArgs();
                }
                return m_paintAttributes;
            }
        }

        /// <summary>
        /// One reused args instance shared by the before- and after-cell paint events, so both
        /// events see the same object for a cell.
        /// </summary>
        protected PaintDataCellEventArgs PaintDataCellEventArgs
        {
            get
            {
                if (m_paintEventArgs == null)
                {
                    m_paintEventArgs = new PaintDataCellEventArgs();
                }
                return m_paintEventArgs;
            }
        }

        #endregion

        #region Raise events

        protected virtual void OnColumnHeaderClick(BaseListColumn column)
        {
            ListColumnEventHandler eh = Events[s_eventListColumnHeaderClicked] as ListColumnEventHandler;
            if (eh != null)
            {
                eh(this, new ListColumnEventArgs(column));
            }
        }

        protected virtual void OnColumnResized(BaseListColumn column)
        {
            ListColumnEventHandler eh = Events[s_eventListColumnResized] as ListColumnEventHandler;
            if (eh != null)
            {
                eh(this, new ListColumnEventArgs(column));
            }
        }

        /// <summary>
        /// Gives an Error handler the exception. The result is the handler's Rethrow choice, and
        /// false when no handler is attached.
        /// </summary>
        protected virtual bool OnError(Exception ex)
        {
            bool ret = false;
            ErrorEventHandler eh = Events[s_eventError] as ErrorEventHandler;
            if (eh != null)
            {
                ErrorEventArgs e = new ErrorEventArgs(ex);
                eh(this, e);
                ret = e.Rethrow;
            }
            return ret;
        }

        protected virtual void OnNewSelection()
        {
            EventHandler eh = Events[s_eventNewSelection] as EventHandler;
            if (eh != null)
            {
                eh(this, EventArgs.Empty);
            }
        }

        protected virtual void OnScrollUp(int scrollChange)
        {
            ListScrollEventHandler eh = Events[s_eventScrollUp] as ListScrollEventHandler;
            if (eh != null)
            {
                eh(this, new ListScrollEventArgs(scrollChange));
            }
        }

        protected virtual void OnScrollDown(int scrollChange)
        {
            ListScrollEventHandler eh = Events[s_eventScrollDown] as ListScrollEventHandler;
            if (eh != null)
            {
                eh(this, new ListScrollEventArgs(scrollChange));
            }
        }

        protected virtual void OnPageUp()
        {
            EventHandler eh = Events[s_eventPageUp] as EventHandler;
            if (eh != null)
            {
                eh(this, EventArgs.Empty);
            }
        }

        protected virtual void OnPageDown()
        {
            EventHandler eh = Events[s_eventPageDown] as EventHandler;
            if (eh != null)
            {
                eh(this, EventArgs.Empty);
            }
        }

        protected virtual void OnScrollTop()
        {
            EventHandler eh = Events[s_eventScrollTop] as EventHandler;
            if (eh != null)
            {
                eh(this, EventArgs.Empty);
            }
        }

        protected virtual void OnScrollBottom()
        {
            EventHandler eh = Events[s_eventScrollBottom] as EventHandler;
            if (eh != null)
            {
                eh(this, EventArgs.Empty);
            }
        }

        protected virtual void OnScrollDrag()
        {
            EventHandler eh = Events[s_eventScrollDrag] as EventHandler;
            if (eh != null)
            {
                eh(this, EventArgs.Empty);
            }
        }

        protected virtual void OnScrollTrack()
        {
            EventHandler eh = Events[s_eventScrollTrack] as EventHandler;
            if (eh != null)
            {
                eh(this, EventArgs.Empty);
            }
        }

        /// <summary>
        /// Returns true to let expansion proceed. The result is false only when a handler sets
        /// Cancel; with no handler it is true.
        /// </summary>
        protected virtual bool OnExpanding()
        {
            bool ret = false;
            CancelEventHandler eh = Events[s_eventExpanding] as CancelEventHandler;
            if (eh != null)
            {
                CancelEventArgs e = new CancelEventArgs(ret);
                eh(this, e);
                ret = e.Cancel;
            }
            return !ret;
        }

        protected virtual void OnExpanded()
        {
            EventHandler eh = Events[s_eventExpanded] as EventHandler;
            if (eh != null)
            {
                eh(this, EventArgs.Empty);
            }
        }

        /// <summary>
        /// Same convention as OnExpanding: true lets contraction proceed unless a handler cancels.
        /// </summary>
        protected virtual bool OnContracting()
        {
            bool ret = false;
            CancelEventHandler eh = Events[s_eventContracting] as CancelEventHandler;
            if (eh != null)
            {
                CancelEventArgs e = new CancelEventArgs(ret);
                eh(this, e);
                ret = e.Cancel;
            }
            return !ret;
        }

        protected virtual void OnContracted()
        {
            EventHandler eh = Events[s_eventContracted] as EventHandler;
            if (eh != null)
            {
                eh(this, EventArgs.Empty);
            }
        }

        /// <summary>
        /// Lets a handler replace the style index for the cell described by PaintAttributes.
        /// Without a handler, the default index comes back unchanged.
        /// </summary>
        protected virtual int OnGetDataCellPaintStyle(int defaultStyleIndex)
        {
            int styleIndex = defaultStyleIndex;
            GetDataCellPaintStyleEventHandler eh = Events[s_eventGetDataCellPaintStyle] as GetDataCellPaintStyleEventHandler;
            if (eh != null)
            {
                GetDataCellPaintStyleEventArgs e = new GetDataCellPaintStyleEventArgs(PaintAttributes.DataObject,
                    PaintAttributes.RowIndex, PaintAttributes.Column, styleIndex);
                eh(this, e);
                styleIndex = e.StyleIndex;
            }
            return styleIndex;
        }

        /// <summary>
        /// Lets a handler replace the colors for the cell described by PaintAttributes. Without a
        /// handler, defaultColors is returned.
        /// </summary>
        protected virtual ListColors OnGetDataCellPaintColors(ListColors defaultColors)
        {
            ListColors colors = defaultColors;
            GetDataCellPaintColorsEventHandler eh = Events[s_eventGetDataCellPaintColors] as GetDataCellPaintColorsEventHandler;
            if (eh != null)
            {
                GetDataCellPaintColorsEventArgs e = new GetDataCellPaintColorsEventArgs(PaintAttributes.DataObject,
                    PaintAttributes.RowIndex, PaintAttributes.Column, defaultColors);
                eh(this, e);
                colors = e.Colors;
            }
            return colors;
        }

        /// <summary>
        /// Passes the shared PaintAttributes instance itself, so a handler's changes are what the
        /// paint code reads next.
        /// </summary>
        protected virtual void OnGetDataCellPaintAttributes()
        {
            GetDataCellPaintAttributesEventHandler eh = Events[s_eventGetDataCellPaintAttributes] as GetDataCellPaintAttributesEventHandler;
            if (eh != null)
            {
                eh(this, PaintAttributes);
            }
        }

        /// <summary>
        /// Returns the handler's FormattedValue when one is attached; otherwise the formatted text
        /// passed in comes back unchanged.
        /// </summary>
        protected virtual string OnFormatValue(int rowIndex, BaseDataListColumn column,
            object dataObject, object value, string formattedValue, string picture)
        {
            FormatValueEventHandler eh = Events[s_eventFormatValue] as FormatValueEventHandler;
            if (eh != null)
            {
                FormatValueEventArgs e = new FormatValueEventArgs(rowIndex, column, dataObject, value,
                    formattedValue, picture);
                eh(this, e);
                formattedValue = e.FormattedValue;
            }
            return formattedValue;
        }

        /// <summary>
        /// True means a handler reports that it painted the cell itself; with no handler the result
        /// is false.
        /// </summary>
        protected virtual bool OnBeforePaintDataCell()
        {
            bool ret = false;
            PaintDataCellEventHandler eh = Events[s_eventBeforePaintDataCell] as PaintDataCellEventHandler;
            if (eh != null)
            {
                eh(this, PaintDataCellEventArgs);
                // The flag is read from the shared args instance after the handler runs.
                ret = PaintDataCellEventArgs.CellPainted;
            }
            return ret;
        }

        protected virtual void OnAfterPaintDataCell()
        {
            PaintDataCellEventHandler eh = Events[s_eventAfterPaintDataCell] as PaintDataCellEventHandler;
            if (eh != null)
            {
                eh(this, PaintDataCellEventArgs);
            }
        }

        /// <summary>
        /// Asks a handler to fill buffer with rows starting at rowIndex. rowsReturned is 0 when no
        /// handler is attached, so the caller sees an empty fetch rather than an unassigned count.
        /// </summary>
        protected virtual void OnRowDataNeeded(int rowIndex, int visibleRowIndex, IList buffer,
            out int rowsReturned)
        {
            rowsReturned = 0;
            RowDataNeededEventHandler eh = Events[s_eventRowDataNeeded] as RowDataNeededEventHandler;
            if (eh != null)
            {
                RowDataNeededEventArgs e = new RowDataNeededEventArgs(rowIndex, visibleRowIndex, buffer);
                eh(this, e);
                rowsReturned = e.RowCountReturned;
            }
        }

        /// <summary>
        /// Lets a handler cancel a row add or supply the object to add. dataObject is null unless a
        /// handler sets it, and the result is true unless the handler cancels.
        /// </summary>
        protected virtual bool OnBeforeRowAdd(out object dataObject)
        {
            bool ret = false;
            dataObject = null;
            BeforeRowAddEventHandler eh = Events[s_eventBeforeRowAdd] as BeforeRowAddEventHandler;
            if (eh != null)
            {
                BeforeRowAddEventArgs e = new BeforeRowAddEventArgs(ret);
                eh(this, e);
                ret = e.Cancel;
                dataObject = e.DataObject;
            }
            return !ret;
        }

        protected virtual void OnAfterRowAdd(int rowIndex, object dataObject)
        {
            RowEventHandler eh = Events[s_eventAfterRowAdd] as RowEventHandler;
            if (eh != null)
            {
                eh(this, new RowEventArgs(rowIndex, dataObject));
            }
        }

        /// <summary>
        /// True lets the delete proceed; any attached handler can set Cancel to stop it.
        /// </summary>
        protected virtual bool OnBeforeRowDelete(int rowIndex, object dataObject)
        {
            bool ret = false;
            RowCancelEventHandler eh = Events[s_eventBeforeRowDelete] as RowCancelEventHandler;
            if (eh != null)
            {
                RowCancelEventArgs e = new RowCancelEventArgs(rowIndex, dataObject, ret);
                eh(this, e);
                ret = e.Cancel;
            }
            return !ret;
        }

        protected virtual void OnAfterRowDelete(int rowIndex, object dataObject)
        {
            RowEventHandler eh = Events[s_eventAfterRowDelete] as RowEventHandler;
            if (eh != null)
            {
                eh(this, new RowEventArgs(rowIndex, dataObject));
            }
        }

        /// <summary>
        /// Same cancel convention as OnBeforeRowDelete, applied to starting a row edit.
        /// </summary>
        protected virtual bool OnBeforeRowEdit(int rowIndex, object dataObject)
        {
            bool ret = false;
            RowCancelEventHandler eh = Events[s_eventBeforeRowEdit] as RowCancelEventHandler;
            if (eh != null)
            {
                RowCancelEventArgs e = new RowCancelEventArgs(rowIndex, dataObject, ret);
                eh(this, e);
                ret = e.Cancel;
            }
            return !ret;
        }

        protected virtual void OnAfterRowEdit(int rowIndex, object dataObject)
        {
            RowEventHandler eh = Events[s_eventAfterRowEdit] as RowEventHandler;
            if (eh != null)
            {
                eh(this, new RowEventArgs(rowIndex, dataObject));
            }
        }

        /// <summary>
        /// The cell's current value is read from the column only when a handler is attached, so no
        /// property read happens otherwise. The result is true unless the handler cancels.
        /// </summary>
        protected virtual bool OnBeforeCellEdit(int rowIndex, BaseDataListColumn column, object dataObject)
        {
            bool ret = false;
            BeforeCellEditEventHandler eh = Events[s_eventBeforeCellEdit] as BeforeCellEditEventHandler;
            if (eh != null)
            {
                object value = column.GetPropertyValue(dataObject);
                CellCancelEventArgs e = new CellCancelEventArgs(rowIndex, column, dataObject, value, ret);
                eh(this, e);
                ret = e.Cancel;
            }
            return !ret;
        }

        /// <summary>
        /// Reads the cell value after the edit, so the handler receives the value as it now stands.
        /// </summary>
        protected virtual void OnAfterCellEdit(int rowIndex, BaseDataListColumn column, object dataObject)
        {
            CellEventHandler eh = Events[s_eventAfterCellEdit] as CellEventHandler;
            if (eh != null)
            {
                object value = column.GetPropertyValue(dataObject);
                eh(this, new CellEventArgs(rowIndex, column, dataObject, value));
            }
        }

        protected virtual void OnCancelRowEdit()
        {
            EventHandler eh = Events[s_eventCancelRowEdit] as EventHandler;
            if (eh != null)
            {
                eh(this, EventArgs.Empty);
            }
        }

        protected virtual void OnCancelRowAdd()
        {
            EventHandler eh = Events[s_eventCancelRowAdd] as EventHandler;
            if (eh != null)
            {
                eh(this, EventArgs.Empty);
            }
        }

        /// <summary>
        /// Same cancel convention, applied to row validation: true unless a handler cancels.
        /// </summary>
        protected virtual bool OnBeforeRowValidate(int rowIndex, object dataObject)
        {
            bool ret = false;
            RowCancelEventHandler eh = Events[s_eventBeforeRowValidate] as RowCancelEventHandler;
            if (eh != null)
            {
                RowCancelEventArgs e = new RowCancelEventArgs(rowIndex, dataObject, ret);
                eh(this, e);
                ret = e.Cancel;
            }
            return !ret;
        }

        protected virtual void OnAfterRowValidate(int rowIndex, object dataObject)
        {
            RowEventHandler eh = Events[s_eventAfterRowValidate] as RowEventHandler;
            if (eh != null)
            {
                eh(this, new RowEventArgs(rowIndex, dataObject));
            }
        }

        /// <summary>
        /// Same cancel convention, applied to cell validation, with the current value read through
        /// the column.
        /// </summary>
        protected virtual bool OnBeforeCellValidate(int rowIndex, BaseDataListColumn column, object dataObject)
        {
            bool ret = false;
            CellCancelEventHandler eh = Events[s_eventBeforeCellValidate] as CellCancelEventHandler;
            if (eh != null)
            {
                object value = column.GetPropertyValue(dataObject);
                CellCancelEventArgs e = new CellCancelEventArgs(rowIndex, column, dataObject, value, ret);
                eh(this, e);
                ret = e.Cancel;
            }
            return !ret;
        }

        protected virtual void OnAfterCellValidate(int rowIndex, BaseDataListColumn column, object dataObject)
        {
            CellEventHandler eh = Events[s_eventAfterCellValidate] as CellEventHandler;
            if (eh != null)
            {
                object value = column.GetPropertyValue(dataObject);
                eh(this, new CellEventArgs(rowIndex, column, dataObject, value));
            }
        }

        /// <summary>
        /// Null without a handler, so totals stay empty unless GetTotalValue supplies a value.
        /// </summary>
        protected virtual object OnGetTotalValue(BaseDataListColumn column)
        {
            object ret = null;
            GetTotalValueEventHandler eh = Events[s_eventGetTotalValue] as GetTotalValueEventHandler;
            if (eh != null)
            {
                GetTotalValueEventArgs e = new GetTotalValueEventArgs(column);
                eh(this, e);
                ret = e.TotalValue;
            }
            return ret;
        }

        protected virtual void OnRowInit(RowInitEventArgs args)
        {
            RowInitEventHandler eh = Events[s_eventRowInit] as RowInitEventHandler;
            if (eh != null)
            {
                eh(this, args);
            }
        }

        protected virtual void OnCellMouseClick(RowColumnEventArgs args)
        {
            CellMouseClickEventHandler eh = Events[s_eventCellMouseClick] as CellMouseClickEventHandler;
            if (eh != null)
            {
                eh(this, args);
            }
        }

        /// <summary>
        /// Unlike the other Before-style raisers, this one returns false when no handler is
        /// attached: custom editing happens only when a handler exists and leaves Cancel false. The
        /// handler receives the cell rectangle and the callback to report its edit through.
        /// </summary>
        protected virtual bool OnCustomEdit(int rowIndex, BaseDataListColumn column, object dataObject, Rectangle rect, CustomEditCallback editCallback)
        {
            bool ret = false;
            var handler = Events[s_eventCustomEdit] as CustomEditEventHandler;
            if (handler != null)
            {
                object value = column.GetPropertyValue(dataObject);
                var eventArgs = new CustomEditEventArgs(rowIndex, column, rect, dataObject, value, editCallback, true);
                handler(this, eventArgs);
                ret = !eventArgs.Cancel;
            }
            return ret;
        }

        #endregion

        #endregion

        #region Event Handlers

        /// <summary>
        /// Each public event stores its delegate in Events under a static key, and the matching OnX
        /// method reads that same key back.
        /// </summary>
        [Category("Data")]
        [Description("Occurs when a row being edited is cancelled")]
        public event EventHandler CancelRowEdit
        {
            add { Events.AddHandler(s_eventCancelRowEdit, value); }
            remove { Events.RemoveHandler(s_eventCancelRowEdit, value); }
        }

        [Category("Data")]
        [Description("Occurs when a row being added is cancelled")]
        public event EventHandler CancelRowAdd
        {
            add { Events.AddHandler(s_eventCancelRowAdd, value); }
            remove { Events.RemoveHandler(s_eventCancelRowAdd, value); }
        }

        [Category("Data")]
        [Description("Occurs before a row is validated")]
        public event RowCancelEventHandler BeforeRowValidate
        {
            add { Events.AddHandler(s_eventBeforeRowValidate, value); }
            remove { Events.RemoveHandler(s_eventBeforeRowValidate, value); }
        }

        [Category("Data")]
        [Description("Occurs after a row is validated")]
        public event RowEventHandler AfterRowValidate
        {
            add { Events.AddHandler(s_eventAfterRowValidate, value); }
            remove { Events.RemoveHandler(s_eventAfterRowValidate, value); }
        }

        [Category("Data")]
        [Description("Occurs before a cell is validated")]
        public event CellCancelEventHandler BeforeCellValidate
        {
            add { Events.AddHandler(s_eventBeforeCellValidate, value); }
            remove { Events.RemoveHandler(s_eventBeforeCellValidate, value); }
        }

        [Category("Data")]
        [Description("Occurs after a cell is validated")]
        public event CellEventHandler AfterCellValidate
        {
            add { Events.AddHandler(s_eventAfterCellValidate, value); }
            remove { Events.RemoveHandler(s_eventAfterCellValidate, value); }
        }

        [Category("Data")]
        [Description("Occurs when a row is being formatted to its assigned Picture token")]
        public event FormatValueEventHandler FormatValue
        {
            add { Events.AddHandler(s_eventFormatValue, value); }
            remove { Events.RemoveHandler(s_eventFormatValue, value); }
        }

        [Category("Data")]
        [Description("Occurs when a Total is calculated")]
        public event GetTotalValueEventHandler GetTotalValue
        {
            add { Events.AddHandler(s_eventGetTotalValue, value); }
            remove { Events.RemoveHandler(s_eventGetTotalValue, value); }
        }

        [Category("Data")]
        [Description("Event is raised when a row is initialized")]
        public event RowInitEventHandler RowInit
        {
            add { Events.AddHandler(s_eventRowInit, value); }
            remove { Events.RemoveHandler(s_eventRowInit, value); }
        }

        [Category("Behavior")]
        [Description]
        public event CellMouseClickEventHandler CellMouseClick
        {
            add { Events.AddHandler(s_eventCellMouseClick, value); }
            remove { Events.RemoveHandler(s_eventCellMouseClick, value); }
        }

        [Category("Behavior")]
        [Description]
        public event CustomEditEventHandler CustomEdit
        {
            add { Events.AddHandler(s_eventCustomEdit, value); }
            remove { Events.RemoveHandler(s_eventCustomEdit, value); }
        }

        #endregion

        #region IDisposable Members

        /// <summary>
        /// When disposing, releases the columns and everything recorded in m_objectsToDispose, such
        /// as the edit controls and sort images. Clearing the list afterwards means a second call
        /// does not dispose those objects again.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                Columns.Dispose();
                foreach (IDisposable item in m_objectsToDispose)
                {
                    item.Dispose();
                }
                m_objectsToDispose.Clear();
            }
            base.Dispose(disposing);
        }

        #endregion

        #region Overridables / Event Triggers

        protected override Size DefaultSize
        {
            get
            {
                return new Size(200, 150);
            }
        }

        /// <summary>
        /// Paints headers, then cells, then totals, and the border last, so the border is drawn
        /// over anything the other passes left near the edges.
        /// </summary>
        protected override void OnPaint(PaintEventArgs e)
        {
            base.OnPaint(e);
            PaintHeaders(e);
            PaintCells(e);
            PaintTotals(e);
            PaintBorder(e);
        }

        /// <summary>
        /// Relays out for the new size, then repairs painting and scrolling relative to the size
        /// recorded at the previous resize. On the first resize m_oldSize is empty, so only the
        /// relayout and the record of the current size happen.
        /// </summary>
        protected override void OnResize(EventArgs e)
        {
            // Saves the bottom paint area as it was before LayoutColumns runs; that earlier area
            // is what gets invalidated when the control grows taller.
            Rectangle saveBottomPaintArea = m_bottomPaintArea;
            LayoutColumns();
            base.OnResize(e);
            if (!m_oldSize.IsEmpty)
            {
                // These start from the values LayoutColumns just set, and are adjusted below
                // before being reapplied.
                int leftScrolled = LeftScrolled; // original
                int firstVisibleRow = FirstVisibleRow; // original
                if (Width < m_oldSize.Width)
                {
                    // Make sure wash borders repainted, could be active in a grid situation
                    if (BorderWidth > 0)
                    {
                        // When the control narrows, the strip where the new right border sits is
                        // repainted.
                        Invalidate(new Rectangle(Width - BorderWidth, 0, BorderWidth, Height));
                    }
                }
                else if (Width > m_oldSize.Width)
                {
                    // Make sure wash borders repainted, could be active in a grid situation
                    if (BorderWidth > 0)
                    {
                        // When the control widens, the old right border is repainted, since it now
                        // lies inside the control. For example, growing from 300 to 400 wide with
                        // a 1-pixel border repaints x = 299, width 1.
                        Invalidate(new Rectangle(m_oldSize.Width - BorderWidth, 0, BorderWidth, Height));
                    }

                    // make sure the scolled state is still OK
                    if ((leftScrolled + m_headersAndRowsArea.Width) > m_columnWidth)
                    {
                        // Clamps the offset the same way LayoutColumns does, so widening never
                        // leaves blank space past the last column.
                        leftScrolled = Math.Max(0, m_columnWidth - m_headersAndRowsArea.Width);
                    }
                }
                // When the control gets shorter, the new bottom border, the bottom paint area and
                // the totals band are repainted at their new positions.
                if (Height < m_oldSize.Height)
                {
                    // Make sure wash borders repainted, could be active in a grid situation
                    if (BorderWidth > 0)
                    {
                        Invalidate(new Rectangle(0, Height - BorderWidth, Width, BorderWidth));
                    }
                    if (!m_bottomPaintArea.IsEmpty)
                    {
                        Invalidate(m_bottomPaintArea);
                    }
                    if (ShowTotals)
                    {
                        InvalidateTotals();
                    }
                }
                else if (Height > m_oldSize.Height)
                {
                    // Make sure wash borders repainted, could be active in a grid situation
                    if (BorderWidth > 0)
                    {
                        // When the control gets taller, the strip where the old bottom border was
                        // is repainted.
                        Invalidate(new Rectangle(0, m_oldSize.Height - BorderWidth, Width, BorderWidth));
                    }
                    if (!saveBottomPaintArea.IsEmpty)
                    {
                        Invalidate(saveBottomPaintArea);
                    }
                    // Pulls the first row back so the rows shown fill the view when it can. For
                    // example, with 100 rows, 20 fully visible and a first row of 90, 110 > 100,
                    // so the first row becomes 80. With fewer rows than fit, it becomes 0.
                    if ((firstVisibleRow + m_fullyVisibleRowCount) > RowCount)
                    {
                        firstVisibleRow = Math.Max(0, RowCount - m_fullyVisibleRowCount);
                    }
                    if (ShowTotals)
                    {
                        // Extends the totals rectangle upward by the height gained, so the band
                        // between the old and the new totals position is repainted too.
                        Invalidate(new Rectangle(TotalsArea.Left, TotalsArea.Top - (Height - m_oldSize.Height),
                            TotalsArea.Width, TotalsArea.Height + (Height - m_oldSize.Height)));
                    }
                }
                // Applies both clamped scroll values with one call after all the size cases have
                // been handled.
                SetFirstVisibleCell(firstVisibleRow, leftScrolled, true);
            }
            // Recorded on every resize, including the first, so the next resize compares against
            // this size.
            m_oldSize = Size; // update old size no matter what
        }

        #endregion
    }
}
