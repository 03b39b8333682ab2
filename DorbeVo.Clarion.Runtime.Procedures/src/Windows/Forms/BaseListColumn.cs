/*
 * Abstract base for one column header in the List control, which may sit either in the control's
 * top-level Columns collection or in a ListColumnGroup's SubColumns. Header options are packed
 * into a BitVector32. Mouse-driven states (highlighted, pressed, under a dragged column) are held
 * in a ColumnState value. Most setters repaint only the header rectangle, or redo the owner's
 * column layout when the header arrangement changes. PaintHeader picks the font and colors from
 * the owner's header styles and header colors, then draws the background, any sort indicator, the
 * caption and a drag overlay. Subclasses supply Width, cloning, hit testing, layout and the
 * caption rectangles behind every display rectangle.
 */
using System;
using System.Collections.Specialized;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows.Forms;
using System.Drawing;
using System.Globalization;
using System.Windows.Forms.VisualStyles;

namespace Clarion.Windows.Forms
{
    /// <summary>
    /// Base column classs
    /// </summary>
    [Serializable]
	[DefaultProperty("CaptionText")]
    public abstract class BaseListColumn : IDisposable, ICloneable
	{
        #region Class Data

        /// <summary>
        /// Each CreateMask call returns the bit after the one passed in, so these nine flags hold
        /// the distinct single bits 1, 2, 4 … 256 of m_flags, starting with 1 for the right border.
        /// </summary>
        private static readonly int s_flagRightBorder = BitVector32.CreateMask();
        private static readonly int s_flagUnderline = BitVector32.CreateMask(s_flagRightBorder);
        private static readonly int s_flagResizable = BitVector32.CreateMask(s_flagUnderline);
        private static readonly int s_flagFixed = BitVector32.CreateMask(s_flagResizable);
        /// <summary>
        /// Kept apart from s_flagFixed: the public Fixed property reads the fixed flag, but
        /// scrolling offsets and the Fixed setter's change check read this one, which SetFixed can
        /// set on its own.
        /// </summary>
        private static readonly int s_flagFixedInternal = BitVector32.CreateMask(s_flagFixed);
        private static readonly int s_flagLastOnLine = BitVector32.CreateMask(s_flagFixedInternal);
        private static readonly int s_flagUseHeaderColors = BitVector32.CreateMask(s_flagLastOnLine);
        private static readonly int s_flagUseHeaderStyle = BitVector32.CreateMask(s_flagUseHeaderColors);
        private static readonly int s_flagShowToolTip = BitVector32.CreateMask(s_flagUseHeaderStyle);

        /// <summary>
        /// Starts at DefaultValues.ColumnWidth and is only read and written through OldWidth; this
        /// class never uses it for layout.
        /// </summary>
        int m_oldWidth;
        BitVector32 m_flags;
        string m_captionText;
        /// <summary>
        /// Holds the Highlighted, Pressed and UnderDraggedColumn bits, which are set and cleared
        /// one at a time with | and &amp; ~.
        /// </summary>
        ColumnState m_state;
        ListColumnGroup m_parentColumn;
        Alignment m_headerAlignment;
        /// <summary>
        /// Null until an owner is given; every invalidation helper below does nothing while it is
        /// null.
        /// </summary>
        List m_ownerListControl;
        /// <summary>
        /// Unscrolled rectangles in the owner's coordinates; the HeaderDisplayRectangle and
        /// HeaderGapDisplayRectangle getters shift them by the scroll offset before use.
        /// </summary>
        Rectangle m_captionBoundingRect;
        Rectangle m_captionGapRect;
        ListColumnHeaderColors m_headerColors;
        int m_headerStyle;
        string m_tooltip;
		int m_headerIndent;

        #endregion

        #region Constructors

        /// <summary>
        /// Sets the defaults the property DefaultValue attributes declare: right border and
        /// resizing on, every other flag off, header centered, no header style and empty caption
        /// and tip.
        /// </summary>
        public BaseListColumn()
        {
            m_parentColumn = null;
            m_captionText = string.Empty;
            m_flags[s_flagRightBorder] = true;
            m_flags[s_flagUnderline] = false;
            m_flags[s_flagResizable] = true;
            m_flags[s_flagUseHeaderStyle] = false;
            m_flags[s_flagUseHeaderColors] = false;
            m_flags[s_flagShowToolTip] = false;
            m_flags[s_flagFixed] = false;
            m_flags[s_flagFixedInternal] = false;
            m_flags[s_flagLastOnLine] = false;
            m_state = ColumnState.None;
            m_ownerListControl = null;
            m_headerAlignment = Alignment.Center;
            m_oldWidth = DefaultValues.ColumnWidth;
            m_headerColors = new ListColumnHeaderColors();
            // The column's own header colors repaint this header whenever any of their values
            // change.
            m_headerColors.Changed += new EventHandler(m_headerColors_Changed);
            m_headerStyle = DefaultValues.NoStyle;
            m_tooltip = string.Empty;
			m_headerIndent = 0;
            m_captionBoundingRect = Rectangle.Empty;
            m_captionGapRect = Rectangle.Empty;
        }

        /// <summary>
        /// ownerList must not be null, since its Styles and HeaderStyles are subscribed to at once;
        /// the field is set directly, so no collection membership changes here.
        /// </summary>
        public BaseListColumn(List ownerList)
            : this()
        {
            m_ownerListControl = ownerList;
            m_ownerListControl.Styles.Changed += new StyleChangedEventHandler(Styles_Changed);
            m_ownerListControl.HeaderStyles.Changed += new StyleChangedEventHandler(HeaderStyles_Changed);
        }

        #endregion

        #region Public Properties

        /// <summary>
        /// Gets or sets text on header.
        /// </summary>
        [DefaultValue("")]
        [Description()]
        [Category("Header")]
        public string CaptionText
        {
            get { return m_captionText; }
            set
            {
                // The caption is repainted only on a real change, so assigning the same text costs
                // nothing.
                if (m_captionText != value)
                {
                    m_captionText = value;
                    this.InvalidateCaption();
                }
            }
        }

        /// <summary>
        /// Indicates whether to use the column header colors rather than
        /// the list control colors.
        /// </summary>
        /// <seealso cref="List.UseSameHeaderColors"/>
        [DefaultValue(false)]
        [Description()]
        [Category("Header")]
        public bool UseHeaderColors
        {
            get { return m_flags[s_flagUseHeaderColors]; }
            set
            {
                if (UseHeaderColors != value)
                {
                    m_flags[s_flagUseHeaderColors] = value;
                    // If the owner uses shared, alternating header colors, every header is
                    // repainted, because PaintHeader flips the alternation only for columns with
                    // this flag set, so changing it moves the colors of all data columns after
                    // this one; otherwise only this caption changes.
                    if (OwnerListControl != null)
                        if (OwnerListControl.UseSameHeaderColors && OwnerListControl.AlternateColumnHeaderColors)
                            this.InvalidateListControlHeaders();
                        else
                            this.InvalidateCaption();
                }
            }
        }

        /// <summary>
        /// Gets and sets column's header colors.
        /// </summary>
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
        [Category("Header")]
        [Description()]
        public ListColumnHeaderColors HeaderColors
        {
            get { return m_headerColors; }
        }

        /// <summary>
        /// Gets and sets column's header text justification.
        /// </summary>
        [Description()]
        [DefaultValue(Alignment.Center)]
        [Category("Header")]
        public Alignment HeaderTextJustification
        {
            get { return m_headerAlignment; }
            set
            {
                if (m_headerAlignment != value)
                {
                    m_headerAlignment = value;
                    this.InvalidateCaption();
                }
            }
        }

        /// <summary>
        /// Gets and sets width of column.
        /// </summary>
        [Description()]
        [Category("Appearance")]
		[DefaultValue(DefaultValues.ColumnWidth)]
        public abstract int Width { get; set; }


        /// <summary>
        /// Gets and sets value indicating whether to paint a right border.
        /// </summary>
        [Description()]
        [Category("Appearance")]
        [DefaultValue(true)]
        public bool RightBorder
        {
            get
            {
                // The last child of a group shows its parent's border setting, so a group's right
                // edge looks the same whether drawn by the group or by its last child.
                if (IsLastColumn && ParentColumn != null)
                    return ParentColumn.RightBorder;
                else
                    return m_flags[s_flagRightBorder];
            }
            set
            {
                // Compares against the effective value, so for a last child with a parent the own
                // flag is written only when the request differs from the parent's setting.
                if (RightBorder != value)
                {
                    m_flags[s_flagRightBorder] = value;
                    this.InvalidateListControl();
                }
            }
        }

        /// <summary>
        /// Gets and sets value indicating whether the column can be resized.
        /// </summary>
        [Category("Behavior")]
        [DefaultValue(true)]
        [Description()]
        public bool Resizable
        {
            get
            {
                return m_flags[s_flagResizable];
            }
            set
            {
                m_flags[s_flagResizable] = value;
            }
        }

        /// <summary>
        /// Gets and sets the value indicating whether column should have an underline.
        /// </summary>
        [DefaultValue(false)]
        [Description()]
        [Category("Appearance")]
        public bool Underline
        {
            get
            {
                // The effective value is this column's flag ORed with the parent's effective
                // value, so underlining a group underlines every column below it, however deep.
                bool b = m_flags[s_flagUnderline];
                if (ParentColumn != null)
                    b |= ParentColumn.Underline;
                return b;
            }
            set
            {
                // The previous effective value is taken before the write; the control is repainted
                // when it differs from the requested own value, not from the new effective value.
                bool b = Underline;
                m_flags[s_flagUnderline] = value;
                if (b != value)
                {
                    this.InvalidateListControl();
                }
            }
        }

        /// <summary>
        /// Gets or sets whether this column and its children are fixed horizontally when
        /// the list control scrolls horizontally.
        /// </summary>
        [Browsable(true)]
        [Category("Behavior")]
        [DefaultValue(false)]
        [Description()]
        public bool Fixed
        {
            get { return m_flags[s_flagFixed]; }
            set
            {
                // The public flag is always stored, but layout is redone only when the internal
                // flag, which may have been set apart through SetFixed, differs from the new
                // value.
                m_flags[s_flagFixed] = value;
                if (InternalFixed != value)
                {
                    m_flags[s_flagFixedInternal] = value;
                    if (this.OwnerListControl != null)
                    {
                        // Fixed columns stay in place while the rest scroll, so the column
                        // positions must be recomputed before repainting.
                        this.OwnerListControl.LayoutColumns();
                        this.OwnerListControl.Invalidate();
                    }
                }
            }
        }

        /// <summary>
        /// Gets or sets a value indicating whether the column is the last column on
        /// its top-level column block.  This determines wheter a break will occur following
        /// the column.
        /// </summary>
        [Browsable(true)]
        [Description()]
        [Category("Appearance")]
        [DefaultValue(false)]
        public bool LastOnLine
        {
            get
            {
                return m_flags[s_flagLastOnLine];
            }
            set
            {
                // A line break after this column changes where later columns sit, so a change
                // forces a new layout and a full repaint.
                if (m_flags[s_flagLastOnLine] != value)
                {
                    m_flags[s_flagLastOnLine] = value;
                    if (OwnerListControl != null)
                    {
                        OwnerListControl.LayoutColumns();
                        OwnerListControl.Invalidate();
                    }
                }
            }
        }

        /// <summary>
        /// Specifies that the columns header style will be used.
        /// </summary>
        /// <seealso cref="List.UseSameHeaderStyles"/>
        [DefaultValue(false)]
        [Description()]
        [Category("Header")]
        public bool UseHeaderStyle
        {
            get { return m_flags[s_flagUseHeaderStyle]; }
            set
            {
                if (UseHeaderStyle != value)
                {
                    m_flags[s_flagUseHeaderStyle] = value;
                    // Same rule as UseHeaderColors: with shared, alternating styles, changing
                    // which columns take part in the style alternation shifts the style of later
                    // headers, so all headers are repainted.
                    if (OwnerListControl != null)
                        if (OwnerListControl.UseSameHeaderStyles && OwnerListControl.AlternateColumnHeaderStyle)
                            this.InvalidateListControlHeaders();
                        else
                            this.InvalidateCaption();
                }
            }
        }

        /// <summary>
        /// The index of the <see cref="ListColumnHeaderStyle"/> in the <see cref="List"/>
        /// control's HeaderStyle list of styles to use when drawing this columns header.
        /// </summary>
        [Category("Header")]
        [TypeConverter(typeof(HeaderStyleIndexConverter))]
        [Description()]
        [DefaultValue(DefaultValues.NoStyle)]
        public int HeaderStyle
        {
            get { return m_headerStyle; }
            set
            {
                // The value is an index into the owner's header style list, turned into a style
                // through GetListColumnHeaderStyle during painting; it is not checked against the
                // list's size here.
                if (m_headerStyle != value)
                {
                    m_headerStyle = value;
                    this.InvalidateCaption();
                }
            }
        }

        /// <summary>
        /// Indicates whether to show a tooltip on the column.
        /// </summary>
        /// <seealso cref="List.UseColumnsForColumnTips"/>
        /// <seealso cref="BaseListColumn.DefaultColumnTip"/>
        [Description()]
        [DefaultValue(false)]
        [Category("Behavior")]
        public bool Tooltip
        {
            get { return m_flags[s_flagShowToolTip]; }
            set
            {
                // Stored only; this class never reads it and repaints nothing when it changes.
                m_flags[s_flagShowToolTip] = value;
            }
        }

        /// <summary>
        /// Gets and sets the string tip to use if the owner List indicates to use
        /// the column definition to generate tooltip strings.
        /// </summary>
        /// <seealso cref="List.UseColumnsForColumnTips"/>
        [Description()]
        [Category("Behavior")]
        [DefaultValue("")]
        public string DefaultColumnTip
        {
            get { return m_tooltip; }
            set
            {
                // Stored only; as with Tooltip, nothing is repainted.
                m_tooltip = value;
            }
        }

		/// <summary>
		/// Pixels kept clear beside the caption text: taken from the left for left-aligned headers
		/// and from the right for right-aligned ones; centered headers ignore it.
		/// </summary>
		[Description()]
		[Category("Header")]
		[DefaultValue(0)]
		public int HeaderIndent
		{
			get { return m_headerIndent; }
			set
			{
				if (m_headerIndent != value)
				{
					m_headerIndent = value;
					this.InvalidateCaption();
				}
			}
		}

        #endregion

        #region Miscellaneous Public Properties

		/// <summary>
		/// Gets or sets the parent column of this column.
		/// </summary>
        [Browsable(false)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public ListColumnGroup ParentColumn
        {
            get { return m_parentColumn; }
            set
            {
                // Moves the column between containers: it leaves the old one (the owner's
                // top-level Columns when there was no parent, or the old parent's SubColumns) and
                // joins the new one the same way; with no owner and no parent, nothing is removed
                // or added.
                if (object.ReferenceEquals(m_parentColumn, value) == false)
                {
                    if (m_parentColumn == null)
                    {
                        if (m_ownerListControl != null)
                            m_ownerListControl.Columns.Remove(this);
                    }
                    else
                        m_parentColumn.SubColumns.Remove(this);

                    m_parentColumn = value;

                    if (m_parentColumn == null)
                    {
                        if (m_ownerListControl != null)
                            m_ownerListControl.Columns.Add(this);
                    }
                    else
                        m_parentColumn.SubColumns.Add(this);
                }
            }
        }

        /// <summary>
        /// Gets the <see cref="List"/> control that owns this column.
        /// </summary>
        [Browsable(false)]
        public virtual List OwnerListControl
        {
            get { return m_ownerListControl; }
            internal set
            {
                // Unsubscribing with a new delegate instance works because delegate removal
                // matches on target and method, so handlers are never attached twice to the same
                // owner.
                if (object.ReferenceEquals(m_ownerListControl, value) == false)
                {
                    if (m_ownerListControl != null)
                    {
                        m_ownerListControl.Styles.Changed -= new StyleChangedEventHandler(Styles_Changed);
                        m_ownerListControl.HeaderStyles.Changed -= new StyleChangedEventHandler(HeaderStyles_Changed);
                    }

                    m_ownerListControl = value;

                    if (m_ownerListControl != null)
                    {
                        m_ownerListControl.Styles.Changed += new StyleChangedEventHandler(Styles_Changed);
                        m_ownerListControl.HeaderStyles.Changed += new StyleChangedEventHandler(HeaderStyles_Changed);
                    }
                }
            }
        }

        /// <summary>
        /// Gets the zero based index of this column.  Each block of
        /// columns (parent group to child group) have their own index values.
        /// </summary>
        [Browsable(false)]
        public int Index
        {
            get
            {
                // Indexes are local to the sibling collection, so two columns in different groups
                // can both be 0; -1 means the column belongs to neither a parent nor an owner.
                int l = -1;
                if (this.ParentColumn != null)
                    l = this.ParentColumn.SubColumns.IndexOf(this);
                else if (this.OwnerListControl != null)
                    l = this.OwnerListControl.Columns.IndexOf(this);

                return l;
            }
        }
        
        #endregion

        #region Public Methods

        /// <summary>
        /// If the column belongs to a parent then it will be removed from
        /// the parent, otherwise the column will be removed from the
        /// list control.
        /// </summary>
        public void Remove()
        {
            // Only membership changes: the column keeps its parent and owner references.
            if (this.ParentColumn != null)
                this.ParentColumn.SubColumns.Remove(this);
            else if (this.OwnerListControl != null)
                this.OwnerListControl.Columns.Remove(this);
        }

        /// <summary>
        /// Inserts <see cref="BaseListColumn"/> before the specified
        /// column within the list control or within the specified parent
        /// column group.
        /// </summary>
        /// <param name="beforeColumn">Column to insert before.</param>
        public void InsertBefore(BaseListColumn beforeColumn)
        {
            // The new column joins beforeColumn's collection, its parent's SubColumns or else the
            // owner's top-level Columns; a null beforeColumn, or one in neither, leaves everything
            // unchanged.
            if (beforeColumn != null)
            {
                if (beforeColumn.ParentColumn != null)
                    beforeColumn.ParentColumn.SubColumns.InsertBefore(this, beforeColumn);
                else if (beforeColumn.OwnerListControl != null)
                    beforeColumn.OwnerListControl.Columns.InsertBefore(this, beforeColumn);
            }
        }

        /// <summary>
        /// Determines if the current column is the child of the
        /// specified column group.
        /// </summary>
        /// <param name="columnGroup">Column group in question.</param>
        /// <returns>True if its a child.</returns>
        public bool IsChildOf(ListColumnGroup columnGroup)
        {
            // Walks every ancestor, not just the direct parent, so a column three groups down is a
            // child of all three groups; a null group or a top-level column gives false.
            bool rls = false;
         
            for (ListColumnGroup p = this.ParentColumn; p != null; p = p.ParentColumn)
            {
                if (object.ReferenceEquals(p, columnGroup))
                {
                    rls = true;
                    break;
                }
            }

            return rls;
        }

		public override string ToString()
		{
            // For a column captioned "Name" this gives "Caption = Name".
            return string.Format(CultureInfo.CurrentCulture, "Caption = {0}", CaptionText);
		}

        public virtual void Dispose()
        {
        }

        #endregion
        
        #region Cloning

		public abstract object Clone();

        #endregion

        #region Overridables

        protected virtual void HeaderStyleChanged( StyleChangedEventArgs e )
        {
            // Only columns that draw their own header style react; when the owner forces shared
            // styles, a change to one indexed style doesn't affect this header through this path.
            if (this.UseHeaderStyle && !this.OwnerListControl.UseSameHeaderStyles)
            {
                // A change to a single item matters only if it is this column's style index.
                if (e.StyleChangeType == StyleChangedType.Item)
                {
                    if (e.StyleIndex == this.HeaderStyle)
                        this.InvalidateCaption();
                }
                else
                {
                    // Any other kind of change at an index at or below this column's style index
                    // repaints the caption; for example, with HeaderStyle 3, changes at 0 to 3
                    // repaint it and a change at 5 does not.
                    if (e.StyleIndex <= this.HeaderStyle)
                        this.InvalidateCaption();
                }
            }
        }

        protected virtual void StyleChanged( StyleChangedEventArgs e )
        {
        }

        #endregion

        #region Parent API Methods

        /// <summary>
        /// Overrides return the column under p, together with the kind of hit and a row index, for
        /// mouse handling in the owner.
        /// </summary>
        internal abstract BaseListColumn GetColumnFromPoint(Point p, out ListHitTestType hitTest, out int rowIndex);

        internal abstract void RecalcLayout(Point x, int headerDepth, int rowDepth, int maxHeaderDepth, int maxRowDepth, int maxHeaderDepth1, int maxRowDepth1, int columnsRight);

        /// <summary>
        /// Overrides add the data columns reachable from this column to the given list.
        /// </summary>
        internal abstract void FillColumnList(System.Collections.Generic.List<BaseDataListColumn> columns);

        #endregion

        #region Protected methods

        /// <summary>
        /// Unscrolled bounds of the header; subclasses set these during layout, and all display
        /// rectangles here derive from them.
        /// </summary>
        protected Rectangle CaptionBoundingRectangle
        {
            get { return m_captionBoundingRect; }
            set { m_captionBoundingRect = value; }
        }
        protected Rectangle CaptionGapRectangle
        {
            get { return m_captionGapRect; }
            set { m_captionGapRect = value; }
        }

        /// <summary>
        /// Invalidates the header display rectangle so that the header will be drawn.
        /// </summary>
        protected internal void InvalidateCaption()
        {
            // Uses the scrolled display rectangle, so the repainted area matches where the header
            // is drawn now.
            if (this.OwnerListControl != null)
                this.OwnerListControl.Invalidate( this.HeaderDisplayRectangle );
        }

        /// <summary>
        /// Invalidates the owner listcontrol.
        /// </summary>
        protected internal void InvalidateListControl()
        {
            if (this.OwnerListControl != null)
                this.OwnerListControl.Invalidate(false);
        }

        /// <summary>
        /// Repaints every column header, used when a change can shift the alternation of colors or
        /// styles across headers.
        /// </summary>
        protected internal void InvalidateListControlHeaders()
        {
            if (this.OwnerListControl != null)
                this.OwnerListControl.InvalidateHeaders();
        }

        /// <summary>
        /// Indicates that the whole column needs repaints.  Note: This will
        /// invalidate the complete height of the client area of the owning list control.
        /// </summary>
        protected internal void InvalidateColumn()
        {
            if (this.OwnerListControl != null)
            {
                // Keeps the header's left and width but stretches it to the bottom of the owner;
                // for a header at top 0 on a control 300 high, the rectangle becomes 300 high.
                Rectangle rect = this.HeaderDisplayRectangle;
                rect.Height = this.OwnerListControl.Height - rect.Top;
                this.OwnerListControl.Invalidate(rect);
            }
        }

        #endregion

        #region Internal methods

        internal virtual void GetDepth(out int headerDepth, out int rowDepth)
        {
            // A plain column takes one header level and one row level; overrides report deeper
            // layouts.
            headerDepth = 1;
            rowDepth = 1;
        }

        /// <summary>
        /// The two ref flags carry the style and color alternation from one header to the next, so
        /// the owner must paint data column headers in display order and pass the same variables
        /// through the whole pass.
        /// </summary>
        internal virtual void PaintHeader(PaintEventArgs e, bool useVisualStyles, ref bool styleAlternated, ref bool colorAlternated)
        {
            Graphics g = e.Graphics;
            Rectangle displayRectangle = this.HeaderDisplayRectangle;

            // Text is always centered vertically; the horizontal flag and the indent trimming
            // depend on the justification.
            TextFormatFlags captionFlags = TextFormatFlags.VerticalCenter;
            switch (this.HeaderTextJustification)
            {
                case Alignment.Left:
					Utils.LeftTrimRectangle(ref displayRectangle, this.HeaderIndent);
                    break;
                case Alignment.Center:
                    captionFlags |= TextFormatFlags.HorizontalCenter;
                    break;
                case Alignment.Right:
                    captionFlags |= TextFormatFlags.Right;
                    displayRectangle.Width -= this.HeaderIndent;
                    break;
            }

            // Shifts the text one pixel right and down so a pressed header looks pushed in; the
            // background is still drawn at the unshifted rectangle.
            if (this.Pressed)
                displayRectangle.Offset(1, 1);

            // Defaults used when no header style or header colors apply: the owner's font and text
            // color on the system control color.
            Font captionFont = this.OwnerListControl.Font;
            Color captionColor = this.OwnerListControl.ForeColor;
            Color bgColor = SystemColors.Control;
            int headerStyle = DefaultValues.NoStyle;
            ListColumnHeaderStyle headerStyleDef;
            if (this.UseHeaderStyle)
            {
				headerStyle = DefaultValues.NoStyle;
				// Groups take the shared group style and never alternate; data columns with shared
				// styles alternate between two owner styles when alternation is on.
				if (this is ListColumnGroup)
				{
					if (this.OwnerListControl.UseSameHeaderStyles)
						headerStyle = this.OwnerListControl.ColumnGroupHeaderStyle;
					else
						headerStyle = this.HeaderStyle;
				}
				else
				{
					if (this.OwnerListControl.UseSameHeaderStyles)
					{
						if (this.OwnerListControl.AlternateColumnHeaderStyle && styleAlternated)
							headerStyle = this.OwnerListControl.AlternatingColumnHeaderStyle;
						else
							headerStyle = this.OwnerListControl.ColumnHeaderStyle;
					}
					else
						headerStyle = this.HeaderStyle;
				}

                headerStyleDef = this.OwnerListControl.GetListColumnHeaderStyle(headerStyle);
                // An index that yields no style definition leaves the owner's font and colors in
                // place.
                if (headerStyleDef != null)
                {
                    if (this.Highlighted)
                    {
                        captionFont = headerStyleDef.HighlightedFont;
                        captionColor = headerStyleDef.HeaderColors.HighlightedForeground;
                        bgColor = headerStyleDef.HeaderColors.HighlightedBackground;
                    }
                    else
                    {
                        captionFont = headerStyleDef.Font;
                        captionColor = headerStyleDef.HeaderColors.Foreground;
                        bgColor = headerStyleDef.HeaderColors.Background;
                    }
                }

                // Only data columns flip the flag, so groups never break the alternation of the
                // data column headers around them.
                if (this is BaseDataListColumn)
                    styleAlternated = !styleAlternated;
            }
            
            ListColumnHeaderColors headerColor;
            // Resolved after the style, so when both apply the header colors replace the style's
            // colors but the style's font is kept.
            if (this.UseHeaderColors)
            {
                if (this is ListColumnGroup)
                {
                    if (this.OwnerListControl.UseSameHeaderColors)
                        headerColor = this.OwnerListControl.ColumnGroupHeaderColors;
                    else
                        headerColor = this.HeaderColors;
                }
                else
                {
                    if (this.OwnerListControl.UseSameHeaderColors)
                    {
                        if (this.OwnerListControl.AlternateColumnHeaderColors && colorAlternated)
                            headerColor = this.OwnerListControl.AlternatingColumnHeaderColors;
                        else
                            headerColor = this.OwnerListControl.ColumnHeaderColors;
                    }
                    else
                        headerColor = this.HeaderColors;
                }

                if (headerColor != null)
                {
                    if (this.Highlighted)
                    {
                        captionColor = headerColor.HighlightedForeground;
                        bgColor = headerColor.HighlightedBackground;
                    }
                    else
                    {
                        captionColor = headerColor.Foreground;
                        bgColor = headerColor.Background;
                    }
                }

                // Flipped only by data columns with UseHeaderColors, so columns without it don't
                // take part in the color alternation.
                if (this is BaseDataListColumn)
                    colorAlternated = !colorAlternated;
            }
            
            // The visual style background uses the Pressed or Hot element, which is why bgColor is
            // not used on this path.
            if (useVisualStyles)
            {
                VisualStyleRenderer rdr = null;
                if (this.Pressed)
                    rdr = List.GetVisualStyleRenderer(VisualStyleElement.Header.Item.Pressed);
                else if (this.Highlighted)
                    rdr = List.GetVisualStyleRenderer(VisualStyleElement.Header.Item.Hot);
                else
                    rdr = List.GetVisualStyleRenderer(VisualStyleElement.Header.Item.Normal);

                // Both the caption and the gap rectangles get the same background, so the header
                // looks continuous across the gap.
                rdr.DrawBackground(g, this.HeaderDisplayRectangle);
                rdr.DrawBackground(g, this.HeaderGapDisplayRectangle);
            }
            else
            {
                Border3DStyle border3DStyle = this.Pressed ? Border3DStyle.SunkenOuter : Border3DStyle.RaisedInner;
                Utils.DrawBorder3D(g, this.HeaderDisplayRectangle, border3DStyle, bgColor);
                Utils.DrawBorder3D(g, this.HeaderGapDisplayRectangle, border3DStyle, bgColor);
            }

            // draw the sort arrows.
            BaseDataListColumn ccol = this as BaseDataListColumn;
            // Sort marks are drawn only for data columns bound to a property.
            if (ccol != null)
            {
                if (ccol.PropertyDescriptor != null)
                {
                    // draw sort stuff.
                    IBindingList blist = this.OwnerListControl.BindingList;
                    IBindingListView blview = blist as IBindingListView;
                    bool blistSorted = false;
                    int blistSortNumber = -1;
                    ListSortDirection sortdirection = ListSortDirection.Ascending;
                    // When multi-column sorting is supported, the column's position in
                    // SortDescriptions is found and the simple SortProperty test in the else
                    // branch is skipped.
                    if (blview != null && blview.SupportsAdvancedSorting)
                    {
                        if (blist.IsSorted)
                        {
                            for (int i=0; i < blview.SortDescriptions.Count; i++)
                            {
                                if (blview.SortDescriptions[i].PropertyDescriptor.Equals(ccol.PropertyDescriptor))
                                {
                                    blistSorted = true;
                                    // A sort number is recorded only when several sort
                                    // descriptions exist; with a single sort, only the arrow is
                                    // drawn.
                                    if (blview.SortDescriptions.Count > 1)
                                    {
                                        blistSortNumber = i;
                                    }
                                    sortdirection = blview.SortDescriptions[i].SortDirection;
                                    break;
                                }
                            }
						}
                    }
                    else if (blist != null)
                    {
                        // A plain IBindingList can sort on one property, so the column is sorted
                        // exactly when that property equals the column's descriptor.
                        if (blist.SupportsSorting && blist.IsSorted)
                        {
                            if (blist.SortProperty != null)
                            {
                                if (blist.SortProperty.Equals(ccol.PropertyDescriptor))
                                {
                                    blistSorted = true;
                                    sortdirection = blist.SortDirection;
                                }
                            }
                        }
                    }

                    if (blistSorted)
                    {
                        Image img;
                        if (sortdirection == ListSortDirection.Ascending)
                            img = this.OwnerListControl.SortUpImage;
                        else
                            img = this.OwnerListControl.SortDownImage;
                        // Reserves a quarter more than the image width as padding: a 16-pixel
                        // arrow takes 20 pixels.
                        int imgWidth = img.Width * 5 / 4;

                        // The caption rectangle loses the reserved width, so the caption drawn
                        // later never overlaps the arrow at its right.
                        displayRectangle.Width -= imgWidth;

                        // Centers the image vertically: with Top 0, Bottom 20 and a 16-pixel
                        // image, imgTop is 2.
                        int imgTop = (displayRectangle.Bottom + displayRectangle.Top - img.Height) / 2;
                        Rectangle imgRect = new Rectangle(displayRectangle.Right, imgTop, imgWidth, img.Height);
                        
                        g.DrawImage(img, imgRect.Location);

                        if (blistSortNumber >= 0)
                        {
                            Font f2 = new Font(captionFont.Name, 8.0f);
                            try
                            {
                                // The zero-based sort position is drawn in red, 16 pixels left of
                                // the arrow's spot.
                                imgRect.Offset(-16, 0);
                                TextRenderer.DrawText(g, blistSortNumber.ToString(), f2, imgRect, Color.Red);
                            }
                            finally
                            {
                                if (f2 != null) f2.Dispose();
                            }
                        }
                    }
                }
            }

            // Drawn after the background and the arrow so the text is on top, in the rectangle
            // shrunk by the indent and any sort arrow.
            TextRenderer.DrawText(g, this.CaptionText, captionFont, displayRectangle, captionColor, captionFlags);

            // A half-transparent highlight color, alpha 127 of 255, is laid over the whole header
            // to mark where a dragged column would drop.
            if (this.UnderDraggedColumn)
            {
                // paint opaque rectangle over header.
                Color bgColor2 = Color.FromArgb(127, SystemColors.Highlight);
                Brush br = new SolidBrush(bgColor2);
                try
                {
                    g.FillRectangle(br, this.HeaderDisplayRectangle);
                }
                finally
                {
                    if (br != null) ((IDisposable)br).Dispose();
                }
            }
        }
        
        /// <summary>
        /// Sets only the reference; unlike the ParentColumn setter, it adds the column to no
        /// collection and removes it from none.
        /// </summary>
        internal void SetParentColumn(ListColumnGroup parentColumn)
        {
            m_parentColumn = parentColumn;
        }

        internal bool Highlighted
        {
            get
            {
                // Reports false whenever the owner has header highlighting off, even if the state
                // bit was set earlier; the owner must not be null.
                bool rls = false;
                if (this.OwnerListControl.HighlightColumnHeaders)
                    rls = ((m_state & ColumnState.Highlighted) != 0);
                return rls;
            }
            set
            {
                // When highlighting is off the setter changes nothing, so turning it on later
                // cannot bring back an old highlight.
                if (this.Highlighted != value)
                {
                    if (this.OwnerListControl.HighlightColumnHeaders)
                    {
                        if (value)
                            m_state |= ColumnState.Highlighted;
                        else
                            m_state &= ~ColumnState.Highlighted;

                        this.OwnerListControl.Invalidate(this.HeaderDisplayRectangle);
                    }
                }
            }
        }

        internal bool Pressed
        {
            get
            {
                // Unlike Highlighted, this bit is read no matter the owner's settings; the setter
                // needs a non-null owner to repaint.
                return ((m_state & ColumnState.Pressed) != 0);
            }
            set
            {
                if (this.Pressed != value)
                {
                    if (value)
                        m_state |= ColumnState.Pressed;
                    else
                        m_state &= ~ColumnState.Pressed;

                    this.OwnerListControl.Invalidate(this.HeaderDisplayRectangle);
                }
            }
        }

        internal bool UnderDraggedColumn
        {
            get
            {
                // Read by PaintHeader to draw the drop overlay; setting it repaints only this
                // header and needs a non-null owner.
                return ((m_state & ColumnState.UnderDraggedColumn) != 0);
            }
            set
            {
                if (this.UnderDraggedColumn != value)
                {
                    if (value)
                        m_state |= ColumnState.UnderDraggedColumn;
                    else
                        m_state &= ~ColumnState.UnderDraggedColumn;

                    this.OwnerListControl.Invalidate( this.HeaderDisplayRectangle );
                }
            }
        }

        internal bool InternalFixed
        {
            get
            {
                // This internal flag, not Fixed, decides whether the header scrolls with the view.
                return m_flags[s_flagFixedInternal];
            }
        }

        internal virtual bool GetFixed()
        {
            return this.Fixed;
        }

        /// <summary>
        /// Sets only the internal flag, with no new layout or repaint, so Fixed and InternalFixed
        /// can then differ.
        /// </summary>
        internal virtual void SetFixed(bool value)
        {
            m_flags[s_flagFixedInternal] = value;
        }

        /// <summary>
        /// Gets the rectangle used to draw the header's caption.  This value
        /// takes into account the offset (scrolled position) of the caption.
        /// </summary>
        /// <returns>Rectangle that defines the bounds of the caption.</returns>
        internal Rectangle HeaderDisplayRectangle
        {
            get
            {
                Rectangle headerRect = this.CaptionBoundingRectangle;

                if (this.OwnerListControl != null)
                {
                    // Only headers lying past the fixed area and not internally fixed move: with
                    // FixedArea.Right 100, bounds 150 to 230 and LeftScrolled 40, the result runs
                    // from 110 to 190, while a header ending at 80 stays put.
                    if (headerRect.Right > this.OwnerListControl.FixedArea.Right && !this.InternalFixed)
                        headerRect.Offset(-this.OwnerListControl.LeftScrolled, 0);
                }

                return headerRect;
            }
        }

        /// <summary>
        /// Gets the rectangle used to draw the header's gap.  This value
        /// takes into account the offset (scrolled position) of the caption.
        /// </summary>
        /// <returns>Rectangle that defines the bounds of the gap.</returns>
        internal Rectangle HeaderGapDisplayRectangle
        {
            get
            {
                Rectangle headerRect = this.CaptionGapRectangle;

                if (this.OwnerListControl != null)
                {
                    // Same scroll rule as HeaderDisplayRectangle, tested against the gap's own
                    // right edge.
                    if (headerRect.Right > this.OwnerListControl.FixedArea.Right && !this.InternalFixed)
                        headerRect.Offset(-this.OwnerListControl.LeftScrolled, 0);
                }

                return headerRect;
            }
        }

        /// <summary>
        /// Gets the left edge of the columns display/caption rectangle.
        /// </summary>
        internal int Left
        {
            // Scrolled positions, so they match what is on screen rather than the layout bounds.
            get { return HeaderDisplayRectangle.Left; }
        }

        /// <summary>
        /// Gets the right edge of the columns display/caption rectangle.
        /// </summary>
        internal int Right
        {
            get { return HeaderDisplayRectangle.Right; }
        }

        /// <summary>
        /// Gets a value that indicates whether the column is the first column in its collection of
        /// siblings.
        /// </summary>
        internal bool IsFirstColumn
        {
            get
            {
                // A child is compared with its group's first sub-column; a top-level column with
                // the owner's first column; a column with neither is never first.
                if (this.ParentColumn != null)
                    return object.ReferenceEquals(this.ParentColumn.SubColumns.First, this);

                return this.OwnerListControl != null && object.ReferenceEquals(this.OwnerListControl.Columns.First, this);
            }
        }

        /// <summary>
        /// Gets a value that indicates whether the column is the last column in its collection of
        /// siblings.
        /// </summary>
        internal bool IsLastColumn
        {
            get
            {
                // Used by RightBorder to let a group's last child take the group's border setting.
                if (this.ParentColumn != null)
                    return object.ReferenceEquals(this.ParentColumn.SubColumns.Last, this);

                return this.OwnerListControl != null && object.ReferenceEquals(this.OwnerListControl.Columns.Last,this);
            }
        }
        
        /// <summary>
        /// Used by List control to hide columns when a resize action occurs.
        /// </summary>
        internal int OldWidth
        {
            get { return m_oldWidth; }
            set { m_oldWidth = value; }
        }

        #endregion

        #region Private event handlers

        /// <summary>
        /// Attached in the parameterless constructor, so the column's own header colors always
        /// repaint it, with or without an owner.
        /// </summary>
        private void m_headerColors_Changed(object sender, EventArgs e)
        {
            this.InvalidateCaption();
        }

        private void HeaderStyles_Changed(object sender, StyleChangedEventArgs e)
        {
            // Forwarded to the overridable method so subclasses can change how they react to
            // header style changes.
            HeaderStyleChanged( e );
        }

        private void Styles_Changed(object sender, StyleChangedEventArgs e)
        {
            // The base StyleChanged does nothing; only subclasses that override it react to
            // changes in the owner's general styles.
            StyleChanged( e );
        }
        #endregion      
	}
}
