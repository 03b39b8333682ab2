/*
 * Paints the list's data cells, resolves mouse points to columns and rows, and moves the
 * selection, keyboard column focus, header sorting, navigation (VCR) button state and scroll
 * position of the List control. PaintCells seeds the shared PaintAttributes and
 * PaintDataCellEventArgs objects and hands off to the virtual-mode or tree-recursive painter;
 * PaintRow then calls FillPaintAttributes for every data column before painting cells, borders,
 * tree lines and gaps, so both objects are overwritten cell by cell and must be fully reassigned
 * each time. Selection changes go through SetSelectedCell, which ends editing, invalidates the old
 * and new areas, syncs the currency manager and calls MakeSelectionVisible. That in turn calls
 * SetFirstVisibleCell, which recomputes the visible-row counters and calls ScrollRowsArea to move
 * pixels with ScrollWindowEx. The sort and scroll handlers raise the control's own events
 * (OnScrollUp, OnScrollDown, OnNewSelection) only after their state is updated.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Runtime.InteropServices;
using System.Windows.Forms;

namespace Clarion.Windows.Forms
{
    public partial class List : Control, ISupportInitialize
    {
        #region Methods

        /// <summary>
        /// Fills PaintAttributes for one cell in three layers, each overriding the last: default
        /// list colors chosen by selection state, then the resolved ListStyle (font, colors,
        /// picture), then the resolved ListColors (colors only). So a column with both style and
        /// color ends up with the style's font and picture but the color set's background and
        /// foreground. The two ref flags carry column alternation across calls for one row; each
        /// flips only when the column takes part in styling or coloring.
        /// </summary>
        private void FillPaintAttributes(BaseDataListColumn column, ref bool colorAlternatedColumn,
                       ref bool styleAlternatedColumn)
        {
            // Stays null unless the column uses styles, in which case the style layer below is
            // skipped and the defaults stand.
            ListStyle listStyle = null;

            PaintAttributes.Column = column;
            PaintAttributes.Alignment = column.DataJustification;
            PaintAttributes.Font = Font;

            // The cell state must be known before any colors are chosen, because every layer picks
            // its selected or unselected pair from it.
            PaintAttributes.CellState = GetDataCellState(PaintAttributes.RowIndex, column);

            if ((PaintAttributes.CellState & ListDataCellState.Selected) == 0)
            {
                PaintAttributes.Foreground = ListColors.DefaultListColorForeground;
                PaintAttributes.Background = ListColors.DefaultListColorBackground;
            }
            else
            {
                PaintAttributes.Foreground = ListColors.DefaultListColorSelectedForeground;
                PaintAttributes.Background = ListColors.DefaultListColorSelectedBackground;
            }

            // The tree area keeps the unselected background even on a selected row, so tree lines
            // and boxes sit on the normal row color.
            PaintAttributes.TreeBackground = ListColors.DefaultListColorBackground;

            PaintAttributes.IconIndex = column.IconIndex;
            // PaintAttributes is shared by every cell, and Picture is only set again when a style
            // applies; resetting it here keeps an earlier cell's style picture from leaking into
            // this one.
            PaintAttributes.Picture = string.Empty;

            {
                int styleIndex;
                if (column.UseStyle)
                {
                    styleIndex = DefaultValues.NoStyle;
                    // With shared styles the list-level ColumnStyle and AlternatingColumnStyle are
                    // used; with the green-bar effect they alternate either across columns
                    // (AlternateColumnStyle, driven by the flag) or across rows. Without shared
                    // styles each column uses its own pair and alternates only by row.
                    if (UseSameStyles)
                    {
                        if (CreateStyleGreenBarEffect)
                        {
                            if (AlternateColumnStyle)
                            {
                                // PaintRow seeds the flag with RowAlternated, so on an alternated
                                // row the first styled column painted gets AlternatingColumnStyle
                                // and the next ColumnStyle, while on a plain row the order is
                                // reversed, giving a checkerboard.
                                if (styleAlternatedColumn)
                                {
                                    styleIndex = AlternatingColumnStyle;
                                }
                                else
                                {
                                    styleIndex = ColumnStyle;
                                }
                            }
                            else
                            {
                                if (PaintAttributes.RowAlternated)
                                {
                                    styleIndex = AlternatingColumnStyle;
                                }
                                else
                                {
                                    styleIndex = ColumnStyle;
                                }
                            }
                        }
                        else
                        {
                            styleIndex = ColumnStyle;
                        }
                    }
                    else
                    {
                        // The column-level green bar can only alternate by row; there is no
                        // per-column variant of column alternation here.
                        if ((column.CreateStyleGreenBarEffect) & PaintAttributes.RowAlternated)
                        {
                            styleIndex = column.AlternatingStyle;
                        }
                        else
                        {
                            styleIndex = column.Style;
                        }
                    }
                    // OnGetDataCellPaintStyle may swap the index before lookup; a null style from
                    // GetListStyle leaves the defaults in place.
                    listStyle = GetListStyle(OnGetDataCellPaintStyle(styleIndex));
                    // Flips only for columns that use styles, so unstyled columns do not break the
                    // alternation between styled neighbors.
                    styleAlternatedColumn = !styleAlternatedColumn;
                }
            }
            if (listStyle != null)
            {
                if ((PaintAttributes.CellState & ListDataCellState.Selected) == 0)
                {
                    PaintAttributes.Font = listStyle.Font;
                    PaintAttributes.Background = listStyle.Colors.Background;
                    PaintAttributes.Foreground = listStyle.Colors.Foreground;
                }
                else
                {
                    PaintAttributes.Font = listStyle.SelectedFont;
                    PaintAttributes.Background = listStyle.Colors.SelectedBackground;
                    PaintAttributes.Foreground = listStyle.Colors.SelectedForeground;
                }
                // As with the defaults, the tree background follows the unselected style
                // background regardless of selection.
                PaintAttributes.TreeBackground = listStyle.Colors.Background;
                PaintAttributes.Picture = listStyle.Picture;
            }

            {
                // The color layer mirrors the style layer's decision table, using the color
                // properties and the color alternation flag instead.
                ListColors listColors = null;
                if (column.UseColor)
                {
                    if (UseSameColors)
                    {
                        if (CreateColorGreenBarEffect)
                        {
                            if (AlternateColumnColors)
                            {
                                if (colorAlternatedColumn)
                                {
                                    listColors = AlternatingColumnColors;
                                }
                                else
                                {
                                    listColors = ColumnColors;
                                }
                            }
                            else
                            {
                                if (PaintAttributes.RowAlternated)
                                {
                                    listColors = AlternatingColumnColors;
                                }
                                else
                                {
                                    listColors = ColumnColors;
                                }
                            }
                        }
                        else
                        {
                            listColors = ColumnColors;
                        }
                    }
                    else
                    {
                        if ((column.CreateColorGreenBarEffect) & PaintAttributes.RowAlternated)
                        {
                            listColors = column.AlternatingColors;
                        }
                        else
                        {
                            listColors = column.Colors;
                        }
                    }
                    // OnGetDataCellPaintColors gets the chosen set and may replace it, including
                    // with null.
                    listColors = OnGetDataCellPaintColors(listColors);
                    colorAlternatedColumn = !colorAlternatedColumn;
                }
                // A null color set keeps whatever the style or default layer already assigned.
                if (listColors != null)
                {
                    if ((PaintAttributes.CellState & ListDataCellState.Selected) == 0)
                    {
                        PaintAttributes.Background = listColors.Background;
                        PaintAttributes.Foreground = listColors.Foreground;
                    }
                    else
                    {
                        PaintAttributes.Background = listColors.SelectedBackground;
                        PaintAttributes.Foreground = listColors.SelectedForeground;
                    }
                    PaintAttributes.TreeBackground = listColors.Background;
                }
            }
        }

        /// <summary>
        /// Paints one row whose top edge is at y. The row's tree node supplies the last-sibling,
        /// children and open state used for tree drawing. Columns are walked from last to first,
        /// and each cell is painted with the attributes FillPaintAttributes just computed.
        /// </summary>
        private void PaintRow(int y, RowSet rowSet)
        {
            Graphics graphics = PaintDataCellEventArgs.Graphics;

            // Seeding both flags from RowAlternated makes the column alternation pattern flip on
            // alternated rows.
            var colorState = PaintAttributes.RowAlternated;
            var styleState = PaintAttributes.RowAlternated;

            for (var i = DataColumns.Count - 1; i >= 0; i--)
            {
                var column = DataColumns[i];

                // Runs for every column, even ones outside the clip rectangle, so the alternation
                // flags advance the same way however much of the row is being repainted.
                FillPaintAttributes(column, ref colorState, ref styleState);

                var cellRect = column.GetDataCellDisplayRectangle(y);
                var gapRect = column.GetDataCellGapDisplayRectangle(y);

                // A column is skipped when neither its cell nor its gap touches the clip
                // rectangle.
                var hasCellRect = cellRect.IntersectsWith(PaintDataCellEventArgs.ClipRectangle);
                var hasGapRect = gapRect.IntersectsWith(PaintDataCellEventArgs.ClipRectangle);
                if (hasCellRect || hasGapRect)
                {
                    // The value is read only for columns that will be painted.
                    // OnGetDataCellPaintAttributes runs after it, so a handler can see and change
                    // the value as well as the colors.
                    PaintAttributes.Value = column.GetPropertyValue(PaintAttributes.DataObject);

                    OnGetDataCellPaintAttributes();

                    //logica la passo alla cella
                    if (hasCellRect)
                    {
                        Rectangle realR;
                        // Borders are drawn first; realR comes back as the inner area left after
                        // reserving the right and bottom grid pixels.
                        PaintDataCellBorders(graphics, column, cellRect, out realR);

                        // Copies the attributes before formatting; FormatDataValue reads
                        // PaintAttributes, not the event args.
                        PaintDataCellEventArgs.CopyFrom(PaintAttributes);
                        PaintDataCellEventArgs.FormattedValue = FormatDataValue();
                        PaintDataCellEventArgs.CellRectangle = realR;

                        // A true result from OnBeforePaintDataCell means the handler painted the
                        // cell, so both the default painting and OnAfterPaintDataCell are skipped;
                        // tree decorations are still drawn.
                        if (!OnBeforePaintDataCell())
                        {
                            column.PaintCellValue(PaintDataCellEventArgs);

                            OnAfterPaintDataCell();
                        }

                        // paint the tree stuff only if we can and column shows tree
                        var shouldPaintTree =
                          CanShowTree
                          & column.Tree &
                          column.ShowLevel;

                        if (shouldPaintTree)
                        {
                            // paint the vertical lines going to the 
                            if (column.ShowLines)
                            {
                                // x is the center of this level's indent slot. Example: cell left
                                // 10, Indent 16, Level 2 gives 10 + 8 + 32 = 50.
                                var x = cellRect.Left + (column.Indent / 2) + (PaintAttributes.Level * column.Indent);
                                var midy = (cellRect.Top + cellRect.Bottom) / 2;
                                // Top and bottom reach the full row band from y to y +
                                // IntegralRowHeight, so vertical lines join between rows even
                                // where the cell rectangle is shorter.
                                var top = Math.Min(cellRect.Top, y);
                                var bottom = Math.Max(cellRect.Bottom, y + IntegralRowHeight);

                                // The last child stops its line at mid-height, forming an L corner
                                // instead of continuing down to a sibling.
                                if (rowSet.IsLastRow)
                                {
                                    graphics.DrawLine(TreeLinePen, x, top, x, midy);
                                }
                                else
                                {
                                    graphics.DrawLine(TreeLinePen, x, top, x, bottom);
                                }
                                // A horizontal stub runs from the vertical line half an indent to
                                // the right, toward the node's content.
                                graphics.DrawLine(TreeLinePen, x, midy, x + (column.Indent / 2), midy);

                                // Each ancestor level sits one indent further left; an ancestor
                                // that still has siblings below gets its line continued through
                                // this row.
                                x -= column.Indent;

                                // paint the little vertical lines going up to the only child
                                var parentRowSet = rowSet.ParentRowSet as RowSet;
                                while (parentRowSet != null)
                                {
                                    if (!parentRowSet.IsLastRow)
                                    {
                                        graphics.DrawLine(TreeLinePen, x, top, x, bottom);
                                    }
                                    parentRowSet = parentRowSet.ParentRowSet as RowSet;
                                    x -= column.Indent;
                                }
                            }

                            // paint the tree node box with the plus or minus sign
                            if (column.ShowBoxes && rowSet.HasChild)
                            {
                                Bitmap bm;
                                if (rowSet.Opened)
                                {
                                    bm = MinusImage;
                                }
                                else
                                {
                                    bm = PlusImage;
                                }

                                var imageSize = bm.Size;
                                // Centers the plus or minus image in the level's indent slot and
                                // vertically in the cell. Example: Indent 16, image width 9 gives
                                // a horizontal offset of (16 - 9) / 2 = 3 with integer division.
                                var p = new Point(
                                  cellRect.Left + (column.Indent * PaintAttributes.Level) +
                                  ((column.Indent - imageSize.Width) / 2),
                                  cellRect.Top + ((cellRect.Height - imageSize.Height) / 2));
                                graphics.DrawImage(bm, p);
                            }
                        }
                    }

                    //logica la passo al bordo
                    if (hasGapRect)
                    {
                        Rectangle realR;
                        // The gap gets the same border treatment as the cell and is then filled
                        // with the cell's resolved background.
                        PaintDataCellBorders(graphics, column, gapRect, out realR);

                        using (Brush brush = new SolidBrush(PaintAttributes.Background))
                        {
                            graphics.FillRectangle(brush, realR);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Shrinks r by one pixel in width and height to reserve the right column and bottom row
        /// for grid lines, then gives each pixel back when its line is not drawn. Example: r is
        /// 100x20 at (0,0), so cellRect starts 99x19 and the right border is drawn at x = 99;
        /// without RightBorder the width returns to 100.
        /// </summary>
        private void PaintDataCellBorders(Graphics g, BaseDataListColumn column, Rectangle r, out Rectangle cellRect)
        {
            cellRect = new Rectangle(r.Left, r.Top, r.Width - 1, r.Height - 1);
            // Both lines are drawn from this copy, so a width given back by a missing right border
            // does not lengthen the underline.
            var rect = cellRect;
            if (column.RightBorder)
            {
                g.DrawLine(m_gridPen, rect.Right, rect.Top, rect.Right, rect.Bottom);
            }
            else
            {
                cellRect.Width++;
            }

            if (column.Underline)
            {
                g.DrawLine(m_gridPen, rect.Left, rect.Bottom, rect.Right, rect.Bottom);
            }
            else
            {
                cellRect.Height++;
            }
        }

        /// <summary>
        /// Only cells on the selected row get flags. On the selected column, editing gives Edited
        /// alone, with no Selected flag, so default colors apply under the editor. Focus gives
        /// Selected and Focused, and an unfocused list still shows Selected unless HideSelection is
        /// on. Other columns of that row are marked Selected only in full-row selection mode and
        /// when not editing.
        /// </summary>
        private ListDataCellState GetDataCellState(int rowIndex, BaseDataListColumn column)
        {
            var state = ListDataCellState.None;
            if (rowIndex == SelectedRowIndex)
            {
                if (column == SelectedColumn)
                {
                    if (InEditMode)
                    {
                        state |= ListDataCellState.Edited;
                    }
                    else if (Focused)
                    {
                        state |= ListDataCellState.Selected | ListDataCellState.Focused;
                    }
                    else if (!HideSelection)
                    {
                        state |= ListDataCellState.Selected;
                    }
                }
                else
                {
                    if (!SelectColumns && !InEditMode)
                    {
                        if (Focused || !HideSelection)
                        {
                            state |= ListDataCellState.Selected;
                        }
                    }
                }
            }
            return state;
        }

        /// <summary>
        /// The column's own picture takes precedence; the style picture from FillPaintAttributes is
        /// the fallback. OnFormatValue gets the raw value, the default text and the picture
        /// actually used, and its result is what gets painted.
        /// </summary>
        private string FormatDataValue()
        {
            object value = PaintAttributes.Value;
            var picture = PaintAttributes.Column.Picture;
            if (string.IsNullOrEmpty(picture))
            {
                picture = PaintAttributes.Picture;
            }

            var text = Utils.FormatDataValue(value, picture, PaintAttributes.Column);

            return OnFormatValue(PaintAttributes.RowIndex, PaintAttributes.Column, PaintAttributes.DataObject, value,
                                text, picture);
        }

        /// <summary>
        /// Resets alternation and the row index at the start of each paint, so the patterns always
        /// restart from the top of the painted set.
        /// </summary>
        private void PaintCells(PaintEventArgs e)
        {
            var graphics = e.Graphics;
            PaintDataCellEventArgs.Graphics = graphics;
            PaintDataCellEventArgs.ClipRectangle = e.ClipRectangle;

            PaintAttributes.RowAlternated = false;
            PaintAttributes.RowIndex = 0;

            // Virtual mode has its own painter and never touches the row-set tree.
            if (VirtualMode)
            {
                PaintCellsVirtualMode();
                return;
            }

            if (m_rootRowSet != null)
            {
                // y is passed by reference so the recursive walk can advance it row by row; with
                // no root row set nothing is painted.
                var y = RowsArea.Top;
                PaintCellsRecursive(ref y, 0, m_rootRowSet);
            }
        }

        /// <summary>
        /// Returns the column under p and reports, through the out parameters, what part was hit,
        /// the absolute row index and, in bound mode, the row's tree node. The first column whose
        /// GetColumnFromPoint returns non-null wins. Row data is filled in only for data columns,
        /// and only when the point is outside the totals area.
        /// </summary>
        private BaseListColumn GetColumnAndRowFromPoint(Point p, out ListHitTestType hitTest, out int rowIndex, out RowSetBase rowSet)
        {
            BaseListColumn listColumn = null;
            rowIndex = DefaultValues.InvalidRowIndex;
            var columnRowIndex = -1;
            rowSet = null;

            hitTest = ListHitTestType.None;

            if (m_controlArea.Contains(p))
            {
                foreach (BaseListColumn column in Columns)
                {
                    listColumn = column.GetColumnFromPoint(p, out hitTest, out columnRowIndex);
                    if (listColumn != null)
                    {
                        break;
                    }
                }
                var dataListColumn = listColumn as BaseDataListColumn;
                if (columnRowIndex >= 0 && dataListColumn != null)
                {
                    // GetColumnFromPoint reports a row relative to the first visible row; adding
                    // FirstVisibleRow makes it absolute.
                    columnRowIndex += FirstVisibleRow;

                    if (columnRowIndex >= 0)
                    {
                        // A negative RowCount skips the upper bound check.
                        if (columnRowIndex < RowCount || RowCount < 0)
                        {
                            if (TotalsArea.Contains(p))
                            {
                                hitTest = ListHitTestType.Total;
                            }
                            else
                            {
                                if (VirtualMode)
                                {
                                    hitTest = ListHitTestType.Data;
                                    rowIndex = columnRowIndex;
                                }
                                else
                                {
                                    if (m_rootRowSet != null)
                                    {
                                        rowSet = m_rootRowSet.GetRowSet(columnRowIndex);
                                        if (rowSet != null)
                                        {
                                            // Tree levels here are passed as one less than
                                            // rowSet.Level, together with whether the node has
                                            // children, so the column can tell a hit on the
                                            // expander box from a plain data hit.
                                            hitTest = dataListColumn.IsOverTreeNode(p.X, rowSet.Level - 1, rowSet.Count > 0);
                                            rowIndex = columnRowIndex;
                                        }
                                    }
                                }
                            }
                        }
                    }
                }
            }
            return listColumn;
        }

        /// <summary>
        /// Neighbors follow DataColumns order; null comes back at the end of the list, for a null
        /// column, or for a column not in the list.
        /// </summary>
        private BaseDataListColumn GetNextColumn(BaseDataListColumn column)
        {
            BaseDataListColumn nextColumn = null;
            if (column != null)
            {
                var curIndex = DataColumns.IndexOf(column);
                if (curIndex >= 0 && curIndex + 1 < DataColumns.Count)
                {
                    nextColumn = DataColumns[curIndex + 1];
                }
            }
            return nextColumn;
        }

        private BaseDataListColumn GetPrevColumn(BaseDataListColumn column)
        {
            BaseDataListColumn prevColumn = null;
            if (column != null)
            {
                var curIndex = DataColumns.IndexOf(column);
                if (curIndex >= 1)
                {
                    prevColumn = DataColumns[curIndex - 1];
                }
            }
            return prevColumn;
        }

        /// <summary>
        /// Skips read-only columns; the starting column itself is never returned, and null means no
        /// editable column follows.
        /// </summary>
        private BaseDataListColumn GetNextEditableColumn(BaseDataListColumn column)
        {
            var nextEditableColumn = column;
            do
            {
                nextEditableColumn = GetNextColumn(nextEditableColumn);
            } while (nextEditableColumn != null && nextEditableColumn.ReadOnly);
            return nextEditableColumn;
        }

        /// <summary>
        /// Mirror of GetNextEditableColumn, searching toward the start of DataColumns.
        /// </summary>
        private BaseDataListColumn GetPrevEditableColumn(BaseDataListColumn column)
        {
            var prevEditableColumn = column;
            do
            {
                prevEditableColumn = GetPrevColumn(prevEditableColumn);
            } while (prevEditableColumn != null && prevEditableColumn.ReadOnly);
            return prevEditableColumn;
        }

        /// <summary>
        /// Acts only on a change: clears the old column's Highlighted flag, sets the new one, and
        /// shows the new column's default tip when its Tooltip flag is on, clearing the tip
        /// otherwise, including when column is null.
        /// </summary>
        private void SetHighlightedColumn(BaseListColumn column)
        {
            if (column != m_highlightedColumn)
            {
                if (m_highlightedColumn != null)
                {
                    m_highlightedColumn.Highlighted = false;
                }
                m_highlightedColumn = column;
                if (m_highlightedColumn != null)
                {
                    m_highlightedColumn.Highlighted = true;
                }

                if (m_highlightedColumn != null && column.Tooltip)
                    m_toolTip.SetToolTip(this, column.DefaultColumnTip);
                else
                    m_toolTip.SetToolTip(this, null);
            }
        }

        /// <summary>
        /// When the pressed column is replaced while no column is being dragged, the previously
        /// pressed data column is used to re-sort a bound list. An advanced-sorting
        /// IBindingListView gets a multi-column sort; otherwise a plain IBindingList gets a
        /// single-column toggle.
        /// </summary>
        private void SetPressedColumn(BaseListColumn column)
        {
            if (column != m_pressedColumn)
            {
                if (m_pressedColumn != null)
                {
                    m_pressedColumn.Pressed = false;

                    var listColumn = m_pressedColumn as BaseDataListColumn;

                    if (m_draggedColumn == null && m_currencyManager != null
                      && listColumn != null && listColumn.PropertyDescriptor != null)
                    {
                        var bindingListView = m_currencyManager.List as IBindingListView;
                        var bindingList = m_currencyManager.List as IBindingList;
                        if (bindingListView != null && bindingListView.SupportsAdvancedSorting)
                        {
                            ListSortDescription[] sortDescriptors = null;

                            // Without Ctrl the sort is replaced by this column alone, turning
                            // Descending only if it is currently sorted Ascending anywhere in the
                            // descriptions, and Ascending otherwise.
                            if ((ModifierKeys & Keys.Control) == 0)
                            {
                                var sortDirection = ListSortDirection.Ascending;

                                if (bindingListView.SortDescriptions.Count > 0)
                                {
                                    ListSortDescription lsd = null;
                                    foreach (ListSortDescription tlsd in bindingListView.SortDescriptions)
                                    {
                                        if (tlsd.PropertyDescriptor.Equals(listColumn.PropertyDescriptor))
                                        {
                                            lsd = tlsd;
                                            break;
                                        }
                                    }

                                    if (lsd != null && lsd.SortDirection == ListSortDirection.Ascending)
                                    {
                                        sortDirection = ListSortDirection.Descending;
                                    }
                                }

                                sortDescriptors = new[] { new ListSortDescription(listColumn.PropertyDescriptor, sortDirection) };
                            }
                            else
                            {
                                // With Ctrl each press cycles this column through added ascending,
                                // then descending, then removed. Example: [A asc, B desc] with B
                                // pressed becomes [A asc]; pressing A then gives [A desc].
                                var lsdarr = new ListSortDescription[bindingListView.SortDescriptions.Count];
                                bindingListView.SortDescriptions.CopyTo(lsdarr, 0);
                                var sortDescs = new List<ListSortDescription>(lsdarr);

                                var index = sortDescs.FindIndex(
                                  sortDesc => sortDesc.PropertyDescriptor.Equals(listColumn.PropertyDescriptor));

                                if (index < 0)
                                {
                                    sortDescs.Add(new ListSortDescription(listColumn.PropertyDescriptor,
                                                                  ListSortDirection.Ascending));
                                }
                                else
                                {
                                    if (sortDescs[index].SortDirection ==
                                      ListSortDirection.Ascending)
                                    {
                                        sortDescs[index] =
                                          new ListSortDescription(listColumn.PropertyDescriptor,
                                                                  ListSortDirection.Descending);
                                    }
                                    else
                                    {
                                        sortDescs.RemoveAt(index);
                                    }
                                }

                                sortDescriptors = sortDescs.ToArray();
                            }

                            // Removing the last sort key clears the sort entirely, since an empty
                            // description set would otherwise be applied.
                            if (sortDescriptors == null || sortDescriptors.Length == 0)
                            {
                                bindingListView.RemoveSort();
                            }
                            else
                            {
                                bindingListView.ApplySort(new ListSortDescriptionCollection(sortDescriptors));
                            }
                        }
                        else if (bindingList != null && bindingList.SupportsSorting)
                        {
                            var direction = bindingList.SortDirection;
                            var prop = bindingList.SortProperty;

                            // A different column starts ascending; the same column toggles between
                            // the two directions.
                            if (prop == null || !prop.Equals(listColumn.PropertyDescriptor))
                            {
                                direction = ListSortDirection.Ascending;
                                prop = listColumn.PropertyDescriptor;
                            }
                            else if (direction == ListSortDirection.Ascending)
                            {
                                direction = ListSortDirection.Descending;
                            }
                            else
                            {
                                direction = ListSortDirection.Ascending;
                            }

                            bindingList.ApplySort(prop, direction);
                        }
                    }
                }

                m_pressedColumn = column;
                if (m_pressedColumn != null)
                {
                    m_pressedColumn.Pressed = true;
                }
            }
        }

        /// <summary>
        /// Moves the selection to rowIndex and column and returns false only when ending the
        /// current edit fails, in which case nothing changes. The flag blocks re-entry from events
        /// raised inside. rowIndex may be -1; with a negative RowCount the upper limit is the
        /// visible row count. An unchanged cell, an out-of-range row or a re-entrant call returns
        /// true without doing anything.
        /// </summary>
        private bool SetSelectedCell(int rowIndex, BaseDataListColumn column, bool raiseOnNewSelection)
        {
            var endEditResult = true;
            var isNewRowSelected = SelectedRowIndex != rowIndex;

            if (!m_flags[s_flagInSetSelectedCell] && rowIndex >= -1 &&
                (rowIndex < RowCount || (RowCount < 0 && rowIndex < m_visibleRowCount)))
            {
                if (isNewRowSelected || m_selectedColumn != column)
                {
                    m_flags[s_flagInSetSelectedCell] = true;
                    endEditResult = EndEdit(true);
                    if (endEditResult)
                    {
                        // SelectedAreaRectangle depends on the current selection, so invalidating
                        // before and after the assignment repaints both the old and the new area.
                        Invalidate(SelectedAreaRectangle);
                        m_selectedRowIndex = rowIndex;
                        m_selectedColumn = column;
                        Invalidate(SelectedAreaRectangle);
                        if (isNewRowSelected)
                        {
                            if (!VirtualMode)
                            {
                                // In bound mode the currency manager is moved to the selected
                                // row's data object, and only when it differs, to avoid a needless
                                // position change.
                                m_selectedRowSet = m_rootRowSet.GetRowSet(SelectedRowIndex);
                                var row = m_selectedRowSet as RowSet;
                                if (row != null)
                                {
                                    var crmlPos = m_currencyManager.List.IndexOf(row.DataObject);
                                    if (m_currencyManager.Position != crmlPos)
                                    {
                                        m_currencyManager.Position = crmlPos;
                                    }
                                }
                            }
                            // Virtual mode with an unknown row count skips scrolling the selection
                            // into view and refreshing the buttons.
                            if (!(VirtualMode & (RowCount < 0)))
                            {
                                MakeSelectionVisible();
                                UpdateVcrButtons();
                            }

                            if (raiseOnNewSelection)
                                OnNewSelection();
                        }
                    }
                    m_flags[s_flagInSetSelectedCell] = false;
                }
            }

            return endEditResult;
        }

        /// <summary>
        /// Level stays 0 in virtual mode, and both results stay default when the row has no tree
        /// node.
        /// </summary>
        private object GetRowDataObject(int rowIndex, out int level)
        {
            object dataObject = null;
            level = 0;
            if (VirtualMode)
            {
                dataObject = GetVirtualRowDataObject(rowIndex);
            }
            else
            {
                if (m_rootRowSet != null)
                {
                    var rs = m_rootRowSet.GetRowSet(rowIndex) as RowSet;
                    if (rs != null)
                    {
                        dataObject = rs.DataObject;
                        level = rs.Level;
                    }
                }
            }
            return dataObject;
        }

        private object GetVirtualRowDataObject(int rowIndex)
        {
            object dataObject;
            // While a new row is being added, the selected row shows the pending object instead of
            // the buffered one.
            if (IsAdding && rowIndex == SelectedRowIndex)
            {
                dataObject = m_addedObject;
            }
            else
            {
                dataObject = VirtualModeBufferInternal[rowIndex];
            }
            return dataObject;
        }

        /// <summary>
        /// Decides which navigation buttons exist. Move buttons are always shown. Virtual mode adds
        /// Add and Delete from the Allow flags alone, while bound mode also requires a writable
        /// IBindingList that permits the operation. Add-into appears only for an
        /// IRootBindingListView. Layout and enabled state are refreshed afterward because the
        /// button set changed.
        /// </summary>
        private void InitializeVcrButtons()
        {
            var visibleButtons = VcrButtons.VcrButtonType.MoveButtons;

            if (VirtualMode)
            {
                if (AllowAddRows)
                    visibleButtons |= VcrButtons.VcrButtonType.AddRecord;

                if (AllowDeleteRows)
                    visibleButtons |= VcrButtons.VcrButtonType.DeleteRecord;
            }
            else
            {
                if (m_currencyManager != null)
                {
                    var list = m_currencyManager.List;
                    var bindingList = list as IBindingList;

                    if (bindingList != null && !bindingList.IsReadOnly)
                    {
                        if (bindingList.AllowRemove && AllowDeleteRows)
                            visibleButtons |= VcrButtons.VcrButtonType.DeleteRecord;

                        if (bindingList.AllowNew && AllowAddRows)
                        {
                            visibleButtons |= VcrButtons.VcrButtonType.AddRecord;
                            if (list is IRootBindingListView)
                            {
                                visibleButtons |= VcrButtons.VcrButtonType.AddIntoRecord;
                            }
                        }
                    }
                }
            }

            m_vcrButtons.VisibleButtons = visibleButtons;
            LayoutControls();
            UpdateVcrButtons();
        }

        /// <summary>
        /// Nothing is enabled while editing. With a known row count, navigation follows the
        /// selected index; with an unknown count it follows the scrollbar. Example: RowCount 10
        /// with row 9 selected enables the backward buttons and disables the forward ones.
        /// </summary>
        private void UpdateVcrButtons()
        {
            var enabledButtons = VcrButtons.VcrButtonType.None;

            if (!IsEditing)
            {
                if (RowCount < 0 && m_vertScrollBar.Value > 0 || RowCount >= 0 && SelectedRowIndex > 0)
                    enabledButtons |= VcrButtons.VcrButtonType.FirstRecord
                      | VcrButtons.VcrButtonType.PreviousPage | VcrButtons.VcrButtonType.PreviousRecord;

                if (RowCount < 0 && m_vertScrollBar.Value < m_vertScrollBar.Maximum || RowCount >= 0 && SelectedRowIndex < RowCount - 1)
                    enabledButtons |= VcrButtons.VcrButtonType.NextRecord
                      | VcrButtons.VcrButtonType.NextPage | VcrButtons.VcrButtonType.LastRecord;

                if (VirtualMode)
                {
                    if (AllowAddRows)
                        enabledButtons |= VcrButtons.VcrButtonType.AddRecord;

                    // Delete needs a real selected row: below RowCount when the count is known, or
                    // below the visible row count when it is not.
                    if (AllowDeleteRows)
                    {
                        if (RowCount >= 0 && SelectedRowIndex >= 0 && SelectedRowIndex < RowCount)
                        {
                            enabledButtons |= VcrButtons.VcrButtonType.DeleteRecord;
                        }
                        else
                        {
                            if (RowCount < 0 && SelectedRowIndex >= 0 && SelectedRowIndex < VisibleRowCount)
                            {
                                enabledButtons |= VcrButtons.VcrButtonType.DeleteRecord;
                            }
                        }
                    }
                }
                else
                {
                    // In bound mode the add buttons are enabled whenever the list is writable;
                    // whether they are shown at all is decided in InitializeVcrButtons.
                    if (m_currencyManager != null && !m_currencyManager.List.IsReadOnly)
                    {
                        enabledButtons |= VcrButtons.VcrButtonType.AddRecord
                          | VcrButtons.VcrButtonType.AddIntoRecord;
                        if (SelectedRowIndex >= 0 && SelectedRowIndex < RowCount)
                            enabledButtons |= VcrButtons.VcrButtonType.DeleteRecord;
                    }
                }
            }
            m_vcrButtons.EnabledButtons = enabledButtons;
        }

        /// <summary>
        /// With a known row count the absolute index becomes an offset from the first visible row;
        /// a negative count uses the index as given. Example: top 30, FirstVisibleRow 20, row 23
        /// and row height 18 give y = 30 + 3 * 18 = 84.
        /// </summary>
        private Rectangle GetCellRectangle(int rowIndex, BaseDataListColumn column)
        {
            if (RowCount >= 0)
            {
                rowIndex -= FirstVisibleRow;
            }
            var y = RowsArea.Top + (rowIndex * IntegralRowHeight);
            return column.GetDataCellDisplayRectangle(y);
        }

        /// <summary>
        /// Empty when there is no selected column or row.
        /// </summary>
        private Rectangle SelectedCellRectangle
        {
            get
            {
                var r = Rectangle.Empty;
                if (SelectedColumn != null && SelectedRowIndex >= 0)
                {
                    r = GetCellRectangle(SelectedRowIndex, SelectedColumn);
                }
                return r;
            }
        }

        private Rectangle SelectedRowRectangle
        {
            get
            {
                return GetRowArea(SelectedRowIndex);
            }
        }

        /// <summary>
        /// Rows above the first visible row give an empty rectangle; rows below the view are not
        /// checked and lie past the rows area.
        /// </summary>
        private Rectangle GetRowArea(int rowIndex)
        {
            var r = Rectangle.Empty;
            if (rowIndex >= 0 && rowIndex >= FirstVisibleRow)
            {
                var rowArea = RowsArea;
                r = new Rectangle(rowArea.Left,
                                  RowsArea.Top + ((rowIndex - FirstVisibleRow) * IntegralRowHeight),
                                  RowsArea.Width, IntegralRowHeight);
            }
            return r;
        }

        /// <summary>
        /// Cell selection mode invalidates just the cell, while row selection invalidates the whole
        /// row band.
        /// </summary>
        private Rectangle SelectedAreaRectangle
        {
            get
            {
                var selectedArea = Rectangle.Empty;
                if (SelectColumns)
                {
                    selectedArea = SelectedCellRectangle;
                }
                else
                {
                    selectedArea = SelectedRowRectangle;
                }
                return selectedArea;
            }
        }

        /// <summary>
        /// Vertically, a row above the view becomes the first row and a row below the last fully
        /// visible row becomes the last fully visible one. Example: 10 fully visible rows with row
        /// 25 selected gives first row 16. Horizontally, only non-fixed columns are brought clear
        /// of the fixed area and the right edge.
        /// </summary>
        private void MakeSelectionVisible()
        {
            var newFirstVisibleRow = FirstVisibleRow;
            var newLeftScrolled = LeftScrolled;

            if (SelectedRowIndex < newFirstVisibleRow)
            {
                newFirstVisibleRow = SelectedRowIndex;
            }
            else if (SelectedRowIndex > m_lastFullyVisibleRow)
            {
                newFirstVisibleRow = SelectedRowIndex - m_fullyVisibleRowCount + 1;
            }

            if (SelectedColumn != null && !SelectedColumn.InternalFixed)
            {
                if (SelectedColumn.Left < FixedArea.Right)
                {
                    // Example: LeftScrolled 100, fixed area ending at 50, column left at 30 gives
                    // 80, moving the view 20 pixels to reveal the column.
                    newLeftScrolled = LeftScrolled - FixedArea.Right + SelectedColumn.Left;
                }
                else if (SelectedColumn.Right > RowsArea.Right)
                {
                    newLeftScrolled = LeftScrolled - RowsArea.Right + SelectedColumn.Right;
                }
            }

            SetFirstVisibleCell(newFirstVisibleRow, newLeftScrolled, true);
        }

        /// <summary>
        /// scrolledRowCount is old first row minus new first row, so a positive value moves the
        /// content down. dx is old offset minus new offset, and the stored offset changes only for
        /// a different, non-negative value. SW_INVALIDATE makes Windows invalidate the uncovered
        /// strips so they are repainted.
        /// </summary>
        private void ScrollRowsArea(int scrolledRowCount, int leftScrolled)
        {
            int dx = 0, dy = 0;
            dy = scrolledRowCount * IntegralRowHeight;
            if (LeftScrolled != leftScrolled && leftScrolled >= 0)
            {
                dx = LeftScrolled - leftScrolled;
                m_leftScrolled = leftScrolled;
            }

            // When both directions change, the header and totals move only horizontally while the
            // rows move both ways.
            if (dx != 0 && dy != 0)
            {
                // scroll header, visible cells, totals in one step
                var r = new NativeMethods.COMRECT(HeaderArea);
                var cr = new NativeMethods.RECT(HeaderArea);
                var rectUpdated = new NativeMethods.RECT();
                NativeMethods.ScrollWindowEx(new HandleRef(this, Handle), dx, 0, r, ref cr, NativeMethods.NullHandleRef, ref rectUpdated, NativeMethods.SW_INVALIDATE);

                r = new NativeMethods.COMRECT(RowsArea);
                cr = new NativeMethods.RECT(RowsArea);
                rectUpdated = new NativeMethods.RECT();
                NativeMethods.ScrollWindowEx(new HandleRef(this, Handle), dx, dy, r, ref cr, NativeMethods.NullHandleRef, ref rectUpdated, NativeMethods.SW_INVALIDATE);

                r = new NativeMethods.COMRECT(TotalsArea);
                cr = new NativeMethods.RECT(TotalsArea);
                rectUpdated = new NativeMethods.RECT();
                NativeMethods.ScrollWindowEx(new HandleRef(this, Handle), dx, 0, r, ref cr, NativeMethods.NullHandleRef, ref rectUpdated, NativeMethods.SW_INVALIDATE);
            }
            else if (dx == 0)
            {
                var r = new NativeMethods.COMRECT(RowsArea);
                var cr = new NativeMethods.RECT(RowsArea);
                var rectUpdated = new NativeMethods.RECT();
                NativeMethods.ScrollWindowEx(new HandleRef(this, Handle), 0, dy, r, ref cr, NativeMethods.NullHandleRef, ref rectUpdated, NativeMethods.SW_INVALIDATE);
            }
            else if (dy == 0)
            {
                // Horizontal-only scrolling moves the whole control area except the fixed columns
                // on the left, so fixed columns stay in place.
                var r = m_controlArea;
                Utils.LeftTrimRectangle(ref r, m_fixedColumnsWidth);
                var cr = new NativeMethods.COMRECT(r);
                var cr1 = new NativeMethods.RECT(r);
                var rectUpdated = new NativeMethods.RECT();
                NativeMethods.ScrollWindowEx(new HandleRef(this, Handle), dx, 0, cr, ref cr1, NativeMethods.NullHandleRef, ref rectUpdated, NativeMethods.SW_INVALIDATE);
            }

            // The editing control is a child window outside the scrolled pixels, so it is moved by
            // the same deltas to stay over its cell.
            if (InEditMode)
            {
                m_editingControl.Left += dx;
                m_editingControl.Top += dy;
            }
        }

        /// <summary>
        /// Clamps pos into the bar's range before assigning, since ScrollBar.Value rejects values
        /// outside Minimum and Maximum.
        /// </summary>
        private static void SetScrollbarPosition(ScrollBar bar, int pos)
        {
            if (pos < bar.Minimum)
                bar.Value = bar.Minimum;
            else if (pos > bar.Maximum)
                bar.Value = bar.Maximum;
            else
                bar.Value = pos;
        }

        private void SetFirstVisibleCell(int rowIndex, int leftScrolled, bool updateScrollBars)
        {
            var scrolledRowCount = rowIndex >= 0 ? FirstVisibleRow - rowIndex : 0;
            // A negative rowIndex never changes FirstVisibleRow, but the horizontal part still
            // goes through ScrollRowsArea. In that case scrolledRowCount is zero, so only the
            // horizontal part is scrolled and no scroll event is raised.
            if (scrolledRowCount != 0 && rowIndex >= 0)
            {
                FirstVisibleRow = rowIndex;

                // Example: first row 5, 8 visible rows and RowCount 10 give last visible row 12
                // and last visible data row 9.
                m_lastVisibleRow = FirstVisibleRow + m_visibleRowCount - 1;
                m_lastVisibleDataRow = Math.Min(RowCount - 1, m_lastVisibleRow);

                m_lastFullyVisibleRow = FirstVisibleRow + m_fullyVisibleRowCount - 1;
                m_lastFullyVisibleDataRow = Math.Min(RowCount - 1, m_lastFullyVisibleRow);

                // This is last minus first, plus one. Example: first 5, last data row 9 gives 5.
                m_visibleDataRowCount = Math.Max(0, m_lastVisibleDataRow - FirstVisibleRow + 1);
                m_fullyVisibleDataRowCount = Math.Max(0, m_lastFullyVisibleDataRow - FirstVisibleRow + 1);
            }

            ScrollRowsArea(scrolledRowCount, leftScrolled);

            // Only enabled bars are synced, to FirstVisibleRow and LeftScrolled after the scroll.
            if (updateScrollBars)
            {
                if (m_vertScrollBar.Enabled)
                {
                    SetScrollbarPosition(m_vertScrollBar, FirstVisibleRow);
                }
                if (m_horzScrollBar.Enabled)
                {
                    SetScrollbarPosition(m_horzScrollBar, LeftScrolled);
                }
            }

            // Events fire last, after all state is updated. Example: the first row moving from 10
            // to 7 gives a count of 3, raised as OnScrollUp(3).
            if (scrolledRowCount > 0)
            {
                OnScrollUp(scrolledRowCount);
            }
            else if (scrolledRowCount < 0)
            {
                OnScrollDown(-scrolledRowCount);
            }
        }
        #endregion Methods 
    }
}
