/*
 * Paints a data column's values as check box glyphs centered in the cell, and starts such columns
 * at a check box default width. A DBNull value draws the mixed state and a boolean true draws
 * checked. Anything else, including false, null or a value of another type, draws unchecked.
 * Edited cells get only their background.
 */
namespace Clarion.Windows.Forms
{
    using System.Drawing;
    using System.Windows.Forms.VisualStyles;
    using System.Windows.Forms;
    using System;

    public class CheckBoxListColumn : BaseDataListColumn
    {
        #region Constructors

        /// <summary>
        /// Both constructors set the starting width through WidthInternal to
        /// DefaultValues.CheckBoxColumnWidth.
        /// </summary>
        public CheckBoxListColumn()
        {
            WidthInternal = DefaultValues.CheckBoxColumnWidth;
        }

        public CheckBoxListColumn( List ownerList )
            : base( ownerList )
        {
            WidthInternal = DefaultValues.CheckBoxColumnWidth;
        }

        #endregion
        
        #region Internal Methods

        internal override void PaintCellValue( PaintDataCellEventArgs paintAttributes )
        {
            Graphics g = paintAttributes.Graphics;
            Rectangle cellBounds = paintAttributes.CellRectangle;

            if( (paintAttributes.CellState & ListDataCellState.Edited) != 0 )
            {
                using( Brush backgroundBrush = new SolidBrush(paintAttributes.Background) )
                {
                    g.FillRectangle(backgroundBrush, cellBounds);
                }
            }
            else
            {
                object objValue = paintAttributes.Value;

                // The base background is painted before the glyph so the glyph appears on top.
                base.PaintCellValue(paintAttributes);

                CheckBoxState cbState;
                if( objValue is DBNull )
                {
                    cbState = CheckBoxState.MixedNormal;
                }
                else if( objValue is bool && (bool) objValue )
                {
                    cbState = CheckBoxState.CheckedNormal;
                }
                else
                {
                    cbState = CheckBoxState.UncheckedNormal;
                }

                Size cbSize = CheckBoxRenderer.GetGlyphSize(g, cbState);
                Point cbLoc = new Point();
                // The glyph is centered with integer division. For example, a cell at X 40 and 60
                // wide with a 13-pixel glyph gives 40 + (60 - 13) / 2 = 63.
                cbLoc.X = cellBounds.X + (cellBounds.Width - cbSize.Width) / 2;
                cbLoc.Y = cellBounds.Y + (cellBounds.Height - cbSize.Height) / 2;

                CheckBoxRenderer.DrawCheckBox(g, cbLoc, cbState);

                // Unlike the text columns, the focus rectangle uses the full, unindented cell
                // rectangle.
                if( (paintAttributes.CellState & ListDataCellState.Focused) != 0 )
                {
                    ControlPaint.DrawFocusRectangle(paintAttributes.Graphics, paintAttributes.CellRectangle, 
                                                    Color.Empty, paintAttributes.Background);
                }
            }
        }

        #endregion
    }
}
