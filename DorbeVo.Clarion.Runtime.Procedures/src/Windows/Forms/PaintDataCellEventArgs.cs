/*
 * Carries everything one cell needs for painting: the row object, raw and formatted values,
 * column, state flags, colours, font, icon index and tree level. The PaintCellValue methods of the
 * columns read it: text columns draw FormattedValue, and the checkbox column reads the raw Value.
 * CopyFrom fills most fields in one step, but it leaves Graphics, both rectangles and
 * FormattedValue alone, so those must be set separately before painting or they keep the
 * constructor defaults. Handlers can only change CellPainted.
 */
namespace Clarion.Windows.Forms
{
    using System;
    using System.Drawing;

    /// <summary>
    /// Per-cell paint data. Only CellPainted can be set by handlers; everything else is filled
    /// internally.
    /// </summary>
    public class PaintDataCellEventArgs : EventArgs
    {
        #region Fields

        private object m_dataObject;
        private object m_value;
        private BaseDataListColumn m_column;
        private ListDataCellState m_cellState;
        private Alignment m_alignment;
        private Graphics m_graphics;
        private Rectangle m_clipRect;
        /// <summary>
        /// The bounds that columns paint into and draw the focus rectangle around; text columns
        /// trim a copy of it by the tree indent before using it.
        /// </summary>
        private Rectangle m_cellRect;
        private Color m_background;
        private Color m_treeBackground;
        private Color m_foreground;
        private Font m_font;
        /// <summary>
        /// Painting draws an icon only when this is at least 0 and less than the owner's image
        /// count.
        /// </summary>
        private int m_iconIndex;
        /// <summary>
        /// Tree depth of the row. Text columns shift their text by (Level + 1) * Indent, so level 0
        /// with Indent 16 is still indented 16 pixels.
        /// </summary>
        private int m_level;
        private string m_picture;
        /// <summary>
        /// Text that text columns draw; the checkbox column ignores it and decides its state from
        /// m_value instead.
        /// </summary>
        private string m_formattedValue;
        private bool m_cellPainted;
        
        #endregion fields
        
        #region Constructors

        /// <summary>
        /// Internal, so only this assembly creates instances, and CopyFrom lets one instance be
        /// refilled with new attributes.
        /// </summary>
        internal PaintDataCellEventArgs()
        {
            m_dataObject = null;
            m_value = null;
            m_column = null;
            m_cellState = ListDataCellState.None;
            m_alignment = Alignment.Left;
            m_graphics = null;
            m_cellRect = Rectangle.Empty;
            m_clipRect = Rectangle.Empty;
            m_background = Color.Empty;
            m_treeBackground = Color.Empty;
            m_foreground = Color.Empty;
            m_font = null;
            // -1 means no icon; painting draws icons only for non-negative indexes within the
            // image list.
            m_iconIndex = DefaultValues.NoIcon;
            m_level = 0;
            m_picture = string.Empty;
            // Starts empty rather than null, so a text column that paints before FormattedValue is
            // set draws an empty string.
            m_formattedValue = string.Empty;
            m_cellPainted = false;
        }
        #endregion
        
        #region Properties

        public object DataObject
        {
            get { return m_dataObject; }
            internal set { m_dataObject = value; }
        }

        public object Value
        {
            get { return m_value; }
            internal set { m_value = value; }
        }

        public BaseDataListColumn Column
        {
            get { return m_column; }
            internal set { m_column = value; }
        }

        public ListDataCellState CellState
        {
            get { return m_cellState; }
            internal set { m_cellState = value; }
        }

        public Alignment Alignment
        {
            get { return m_alignment; }
            internal set { m_alignment = value; }
        }

        public Graphics Graphics
        {
            get { return m_graphics; }
            internal set { m_graphics = value; }
        }

        public Rectangle ClipRectangle
        {
            get { return m_clipRect; }
            internal set { m_clipRect = value; }
        }

        public Rectangle CellRectangle
        {
            get { return m_cellRect; }
            internal set { m_cellRect = value; }
        }

        public Color Background
        {
            get { return m_background; }
            internal set { m_background = value; }
        }

        public Color TreeBackground
        {
            get { return m_treeBackground; }
            internal set { m_treeBackground = value; }
        }

        public Color Foreground
        {
            get { return m_foreground; }
            internal set { m_foreground = value; }
        }

        public Font Font
        {
            get { return m_font; }
            internal set { m_font = value; }
        }

        public int IconIndex
        {
            get { return m_iconIndex; }
            internal set { m_iconIndex = value; }
        }

        public int Level
        {
            get { return m_level; }
            internal set { m_level = value; }
        }

        public string FormattedValue
        {
            get { return m_formattedValue; }
            internal set { m_formattedValue = value; }
        }

        public string Picture
        {
            get { return m_picture; }
            internal set { m_picture = value; }
        }

        /// <summary>
        /// Set to true by a handler that has drawn the cell itself.
        /// </summary>
        public bool CellPainted
        {
            get { return m_cellPainted; }
            // This is the only public setter; every other property here can only be set
            // internally.
            set { m_cellPainted = value; }
        }
        #endregion

        #region Methods

        /// <summary>
        /// Copies the attribute values. Graphics, the rectangles, FormattedValue and CellPainted
        /// keep their current values.
        /// </summary>
        internal void CopyFrom( GetDataCellPaintAttributesEventArgs paintAttributes )
        {
            // Reference-type values such as the data object and Font are shared with the source
            // arguments, not duplicated.
            m_dataObject = paintAttributes.DataObject;
            m_value = paintAttributes.Value;
            m_column = paintAttributes.Column;
            m_cellState = paintAttributes.CellState;
            m_alignment = paintAttributes.Alignment;
            m_background = paintAttributes.Background;
            m_treeBackground = paintAttributes.TreeBackground;
            m_foreground = paintAttributes.Foreground;
            m_font = paintAttributes.Font;
            m_iconIndex = paintAttributes.IconIndex;
            m_level = paintAttributes.Level;
            m_picture = paintAttributes.Picture;
        }
        #endregion
    }
}
