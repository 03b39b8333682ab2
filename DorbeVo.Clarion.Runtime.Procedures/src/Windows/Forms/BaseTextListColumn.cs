/*
 * Holds the null-display settings and the cell painting shared by text-based data columns of the
 * list control. Changing either null setting repaints the rows. Painting does one of two things.
 * While a cell is being edited, it only fills the background. Otherwise it draws the base
 * background, then the formatted text placed for alignment, tree level and an optional icon, and
 * finally a focus rectangle. The combo and entry columns derive from this class and inherit this
 * painting as it is.
 */
namespace Clarion.Windows.Forms
{
    using System.ComponentModel;
    using System.Drawing;
    using System.Windows.Forms;
    using System;

    public abstract class BaseTextListColumn : BaseDataListColumn
    {
        #region Public properties

        /// <summary>
        /// Chooses how null cell values are presented. Only a real change calls InvalidateRows, so
        /// assigning the current value again causes no repaint.
        /// </summary>
        [Category("Data"),   // localizable
        Description(DescriptionAttribute.DescriptionValue.TextListColumn_ShowNullsAsDescr),
        DefaultValue(ListColumnShowNulls.NullValueText)]
        public ListColumnShowNulls ShowNullsAs
        {
            get { return m_showNullsAs; }
            set
            {
                if( m_showNullsAs != value )
                {
                    m_showNullsAs = value;
                    InvalidateRows();
                }
            }
        }

        /// <summary>
        /// Text kept for null cells. As with ShowNullsAs, only a different value triggers
        /// InvalidateRows.
        /// </summary>
        [Category("Data"),   // localizable
        Description(DescriptionAttribute.DescriptionValue.TextListColumn_NullValueTextDescr),
        DefaultValue(DefaultValues.NullValueText)]
        public string NullValueText
        {
            get { return m_nullValueText; }
            set
            {
                if( m_nullValueText != value )
                {
                    m_nullValueText = value;
                    InvalidateRows();
                }
            }
        }

        #endregion

        #region Constructors

        /// <summary>
        /// Both constructors run Initialize, so designer-created and list-created columns start
        /// with the same null settings. These match the DefaultValue attributes above, so the
        /// designer does not serialize them while they are unchanged.
        /// </summary>
        public BaseTextListColumn() 
        {
            Initialize();
        }

        public BaseTextListColumn( List ownerList ) 
            : base( ownerList )
        {
            Initialize();
        }

        #endregion
        
        #region Internal Methods

        /// <summary>
        /// An edited cell gets only its background filled; no text, icon or focus rectangle is
        /// drawn over it.
        /// </summary>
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
                // The base background is painted first so that the text and icon below land on top
                // of it.
                base.PaintCellValue( paintAttributes );

                // EndEllipsis shortens text that does not fit with an ellipsis, and VerticalCenter
                // centers it in the row height.
                TextFormatFlags textFlags = TextFormatFlags.EndEllipsis | TextFormatFlags.VerticalCenter;
                Rectangle textBounds = cellBounds;
                switch( paintAttributes.Alignment )
                {
                    // Left alignment passes DataIndent to Utils.LeftTrimRectangle. Right alignment
                    // shortens the width by DataIndent so the text stops that far from the right
                    // edge. Centered text keeps the whole cell.
                    case Alignment.Left:
                        textFlags |= TextFormatFlags.Left;
                        Utils.LeftTrimRectangle( ref textBounds, DataIndent );
                        break;
                    case Alignment.Center:
                        textFlags |= TextFormatFlags.HorizontalCenter;
                        break;
                    case Alignment.Right:
                        textFlags |= TextFormatFlags.Right;
                        textBounds.Width -= DataIndent;
                        break;
                }
                // The tree indent is (Level + 1) * Indent; for example, level 2 with Indent 16
                // gives 48 pixels. Both rectangles are trimmed, so the icon clip and the focus
                // rectangle also start after the indent.
                if( Tree && ShowLevel && OwnerListControl.CanShowTree )
                {
                    int treeIndent = (paintAttributes.Level + 1) * Indent;
                    Utils.LeftTrimRectangle( ref textBounds, treeIndent );
                    Utils.LeftTrimRectangle( ref cellBounds, treeIndent );
                }


                // An icon is looked up only when IconMode is not None, the owner has an image list
                // and IconIndex is inside its range. An image that is not a Bitmap makes the cast
                // give null, and then no icon is drawn.
                Bitmap icon = null;
                if( IconMode != IconMode.None && OwnerListControl.Images != null && paintAttributes.IconIndex >= 0 && paintAttributes.IconIndex < OwnerListControl.Images.Images.Count )
                {
                    icon = OwnerListControl.Images.Images[paintAttributes.IconIndex] as Bitmap;
                }

                Point iconPos = Point.Empty;
                if( icon != null )
                {
                    // The icon sits at the left of the already indented text area and is centered
                    // vertically. For example, top 10, bottom 30 and image height 16 give Y = (10
                    // + 30 - 16) / 2 = 12. The text area is then trimmed by the image width so the
                    // text follows the icon.
                    iconPos.X = textBounds.Left;
                    iconPos.Y = (textBounds.Top + textBounds.Bottom - OwnerListControl.Images.ImageSize.Height) / 2;
                    
                    Utils.LeftTrimRectangle( ref textBounds, OwnerListControl.Images.ImageSize.Width );
                }

                // A transparent text background keeps the base-painted background visible behind
                // the text.
                TextRenderer.DrawText( g, paintAttributes.FormattedValue, paintAttributes.Font, 
                                       textBounds, paintAttributes.Foreground, Color.Transparent, 
                                       textFlags );

                if( icon != null )
                {
                    // The graphics state is saved so the clip set below, which keeps the icon
                    // inside the indented cell, is undone by Restore before later painting.
                    System.Drawing.Drawing2D.GraphicsState state = g.Save();

                    if( IconMode == IconMode.Transparent )
                    {
                        icon.MakeTransparent();
                    }
                    g.SetClip( cellBounds, System.Drawing.Drawing2D.CombineMode.Replace );
                    g.DrawImage( icon, iconPos );

                    g.Restore( state );
                    icon.Dispose();
                }

                // The focus rectangle is drawn last, over the indented cell bounds, so it sits on
                // top of the text and the icon.
                if( (paintAttributes.CellState & ListDataCellState.Focused) != 0 )
                {
                    ControlPaint.DrawFocusRectangle( g, cellBounds, Color.Empty, paintAttributes.Background );
                }
            }
        }

        #endregion



        #region Private Methods
        
        #region Utilities

        /// <summary>
        /// Gives both null settings their declared defaults; both constructors call it.
        /// </summary>
        private void Initialize()
        {
            m_showNullsAs = ListColumnShowNulls.NullValueText;
            m_nullValueText = DefaultValues.NullValueText;
        }

        #endregion

        #endregion
        
        #region Private data members

        private ListColumnShowNulls m_showNullsAs;
        private string m_nullValueText;

        #endregion
    }
}
