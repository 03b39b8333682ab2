/*
 * A list column that reads one named property from each row object and keeps its own settings for
 * data, appearance, tree and totals. Each property setter checks that the value has changed,
 * stores it, and then repaints only the part of the owning list control that the setting affects.
 * RecalcLayout builds unscrolled rectangles for the caption, data cell, total and gap areas. The
 * display-rectangle accessors move those rectangles left by the owner's scroll amount, and
 * painting and hit testing use the moved rectangles. The total is computed on demand through the
 * owner and cached until it is reset.
 */
namespace Clarion.Windows.Forms {
	using System;
	using System.Collections.Generic;
    using System.ComponentModel;
    using System.Windows.Forms;
    using System.Drawing.Design;
    using System.Collections.Specialized;
    using System.Drawing;


    public class BaseDataListColumn : BaseListColumn {

        /// <summary>
        /// Both constructors call Initialize, so every field and flag default is set in one place.
        /// The parameterless constructor leaves the owner unset, which InvalidateRows,
        /// InvalidateTotal and the display-rectangle accessors check for.
        /// </summary>
        public BaseDataListColumn() {
            Initialize();
        }

        public BaseDataListColumn(List ownerList) : base(ownerList) {
            Initialize();
        }

		#region Properties
		[Description("Horizontal alignment of the data in the cells")]
		[Category("Data")]
		[DefaultValue(typeof(Alignment), "Left")]
        public Alignment DataJustification {
			get { return m_dataJustification; }
			set {
				if (m_dataJustification != value) {
					m_dataJustification = value;
					this.InvalidateCaption();
				}
			}
		}

		[Description("Horizontal alignment of the total in the total area")]
		[Category("Total")]
		[DefaultValue(typeof(Alignment), "Left")]
        public Alignment TotalJustification {
			get { return m_totalJustification; }
			set {
				if (m_totalJustification != value) {
					m_totalJustification = value;
					this.InvalidateTotal();
				}
			}
		}

        /// <summary>
        /// Turning this on or off repaints the whole column. Edits made inside Colors or
        /// AlternatingColors repaint rows only while this flag is on, as m_colors_Changed shows.
        /// </summary>
        [Description]
        [Category("Appearance")]
        [DefaultValue(false)]
        public bool UseColor
        {
			get { return m_flags[s_flagUseColor]; }
			set {
				if (this.UseColor != value) {
                    m_flags[s_flagUseColor] = value;
					this.InvalidateColumn();
				}
			}
		}

        /// <summary>
        /// Only the total area is repainted. PaintTotal reads this flag to decide whether total
        /// colors replace the style or default colors.
        /// </summary>
        [Description]
        [Category("Total")]
        [DefaultValue(false)]
        public bool UseTotalColor
        {
			get { return m_flags[s_flagUseTotalColor]; }
			set {
				if (this.UseTotalColor != value) {
                    m_flags[s_flagUseTotalColor] = value;
					this.InvalidateTotal();
				}
			}
		}

		[Category("Appearance")]
        [Description]
        [DefaultValue(false)]
        public bool CreateColorGreenBarEffect
        {
			get { return m_flags[s_flagColorGreenBarEffect]; }
			set {
				if (this.CreateColorGreenBarEffect != value) {
                    m_flags[s_flagColorGreenBarEffect] = value;
					this.InvalidateColumn();
				}
			}
		}

		/// <summary>
		/// There is no setter, and the designer serializes with Content visibility, which writes
		/// the members of the existing object instead of replacing it. The Changed handler attached
		/// in Initialize therefore stays on the same instance.
		/// </summary>
		[Description]
		[Category("Appearance")]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
        public ListColors Colors {
			get { return m_colors; }
		}

        [Description]
        [Category("Total")]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
        public ListTotalColors TotalColors
        {
            get { return m_totalColors; }
        }

        [Description]
        [Category("Appearance")]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
        public ListColors AlternatingColors
        {
            get { return m_alternatingColors; }
        }

        /// <summary>
        /// PaintCellValue and IsOverTreeNode apply tree behaviour only when this flag, ShowLevel
        /// and the owner's CanShowTree are all true.
        /// </summary>
        [Category("Tree")]
        [Description("Whether or not tree nodes can be shown")]
        [DefaultValue(false)]
        public bool Tree
        {
            get { return m_flags[s_flagIsTree]; }
            set
            {
                if (this.Tree != value)
                {
                    m_flags[s_flagIsTree] = value;
                    this.InvalidateRows();
                }
            }
        }

        /// <summary>
        /// Unlike the other tree flags, a change here invalidates rows through the owner's own
        /// InvalidateRows, not through this column's strip. It is hidden from the property grid.
        /// </summary>
        [Category("Tree")]
        [DefaultValue(false)]
        [Browsable(false)]
        [Description]
        public bool OneBasedTree
        {
            get { return m_flags[s_flagOneBasedTree]; }
            set {
                if (this.OneBasedTree != value) {
                    m_flags[s_flagOneBasedTree] = value;
                    if (this.OwnerListControl != null)
                        this.OwnerListControl.InvalidateRows();
                }
            }
        }

        [Category("Tree")]
        [Description("Whether or not to show lines for each level of the tree")]
        [DefaultValue(true)]
        public bool ShowLevel 
        {
            get { return m_flags[s_flagShowLevel]; }
            set 
            {
                if (this.ShowLevel != value) 
                {
                    m_flags[s_flagShowLevel] = value;
                    this.InvalidateRows();
                }
            }
        }

        [Category("Tree")]
        [Description("Whether or not to show lines for each level of the tree")]
        [DefaultValue(true)]
        public bool ShowLines
        {
            get { return m_flags[s_flagShowLines]; }
            set
            {
                if (this.ShowLines != value)
                {
                    m_flags[s_flagShowLines] = value;
                    this.InvalidateRows();
                }
            }
        }

        [Category("Tree")]
        [Description("Whether or not to show node boxes")]
        [DefaultValue(true)]
        public bool ShowBoxes
        {
            get { return m_flags[s_flagShowBoxes]; }
            set
            {
                if (this.ShowBoxes != value)
                {
                    m_flags[s_flagShowBoxes] = value;
                    this.InvalidateRows();
                }
            }
        }

        /// <summary>
        /// This is the pixel width of each tree level, used as (Level + 1) * Indent when painting
        /// and as level * Indent when hit testing. The setter accepts any int without checking its
        /// range.
        /// </summary>
        [Category("Tree")]
        [Description("The amount of offset to indent each new level of the tree")]
        [DefaultValue(DefaultValues.IndentSize)]
        public int Indent
        {
            get { return m_indent; }
            set
            {
                if (m_indent != value)
                {
                    m_indent = value;
                    this.InvalidateRows();
                }
            }
        }

		/// <summary>
		/// Null is stored as an empty string. Any change clears the cached descriptor, so the next
		/// read of PropertyDescriptor searches the owner's item properties again under the new
		/// name.
		/// </summary>
		[Description]
        [Category("Data")]
        [DefaultValue("")]
		[Editor("Clarion.Windows.Forms.Design.ListColumnDataPropertyNameEditor, DorbeVo.Clarion.Design, Version=4.0.0.12799, Culture=neutral, PublicKeyToken=2573b09448f41939", typeof(UITypeEditor))]
		[TypeConverter("Clarion.Windows.Forms.Design.DataMemberFieldConverter, DorbeVo.Clarion.Design, Version=4.0.0.12799, Culture=neutral, PublicKeyToken=2573b09448f41939")]
        public string DataPropertyName {
			get { return m_dataPropertyName; }
			set {
				if (m_dataPropertyName != value) {
					m_dataPropertyName = value;
					if (m_dataPropertyName == null)
						m_dataPropertyName = string.Empty;
					m_propertyDescriptor = null;
					this.InvalidateListControl();
				}
			}
		}

        /// <summary>
        /// Assignments go through WidthInternal, so a new width triggers a column re-layout and a
        /// full repaint of the owner.
        /// </summary>
        public override int Width {
            get { return this.WidthInternal;  }
            set { this.WidthInternal = value; }
        }
        
        /// <summary>
        /// The setter stores the flag directly, without comparing values or invalidating anything.
        /// </summary>
        [Description]
        [Category("Behavior")]
        [DefaultValue(false)]
        public bool ReadOnly
        {
            get { return m_flags[s_flagReadonly]; }
            set { m_flags[s_flagReadonly] = value; }
        }

        /// <summary>
        /// PaintTotal uses this as the format for a calculated total when the selected total style
        /// supplies no picture of its own.
        /// </summary>
        [Description("Set the Picture token for the data column")]
        [Category("Data")]
        [DefaultValue("")]
        [Editor(@"Clarion.Windows.Forms.Design.PictureStringUIEditor, DorbeVo.Clarion.Design, Version=4.0.0.12799, Culture=neutral, PublicKeyToken=2573b09448f41939", typeof(UITypeEditor))]
        public string Picture
        {
            get { return m_picture; }
            set
            {
                if (m_picture != value)
                {
                    m_picture = value;
                    InvalidateColumn();
                }
            }
        }

        [Description]
        [Category("Appearance")]
        [DefaultValue(IconMode.None)]
        public IconMode IconMode {
			get { return m_iconMode; }
			set {
				if (m_iconMode != value) {
                    m_iconMode = value;
					this.InvalidateColumn();
				}
			}
		}

        /// <summary>
        /// RelatedImageList points the designer at the owner's Images list, so the index converter
        /// can offer entries from it.
        /// </summary>
        [Description]
        [Category("Appearance")]
        [TypeConverter(typeof(ImageIndexConverter))]
        [RelatedImageList("OwnerListControl.Images")]
        [DefaultValue(DefaultValues.NoIcon)]
        public int IconIndex {
			get { return m_iconIndex; }
			set {
				if (m_iconIndex != value) {
					m_iconIndex = value;
					this.InvalidateColumn();
				}
			}
		}

        [Description]
        [Category("Appearance")]
        [DefaultValue(false)]
        public bool UseStyle
        {
            get { return m_flags[s_flagUseStyle]; }
            set
            {
                if (this.UseStyle != value)
                {
                    m_flags[s_flagUseStyle] = value;
                    this.InvalidateColumn();
                }
            }
        }

        [Description]
        [Category("Total")]
        [DefaultValue(false)]
        public bool UseTotalStyle
        {
            get { return m_flags[s_flagUseTotalStyle]; }
            set
            {
                if (this.UseTotalStyle != value)
                {
                    m_flags[s_flagUseTotalStyle] = value;
                    this.InvalidateTotal();
                }
            }
        }

        [Description]
        [Category("Appearance")]
        [DefaultValue(false)]
        public bool CreateStyleGreenBarEffect {
			get { return m_flags[s_flagStyleGreenBarEffect]; }
			set {
				if (this.CreateStyleGreenBarEffect != value) {
                    m_flags[s_flagStyleGreenBarEffect] = value;
					this.InvalidateColumn();
				}
			}
		}

		[Description]
        [Category("Appearance")]
		[DefaultValue(DefaultValues.NoStyle)]
		[TypeConverter(typeof(StyleIndexConverter))]
        public int Style {
			get { return m_style; }
			set {
				if (m_style != value) {
					m_style = value;
					this.InvalidateColumn();
				}
			}
		}

        [Description]
        [Category("Total")]
        [DefaultValue(DefaultValues.NoStyle)]
        [TypeConverter(typeof(TotalStyleIndexConverter))]
        public int TotalStyle
        {
            get { return m_totalStyle; }
            set
            {
                if (m_totalStyle != value)
                {
                    m_totalStyle = value;
                    this.InvalidateTotal();
                }
            }
        }

        /// <summary>
        /// Any change clears the cached total, so the next TotalValue read recomputes it. It also
        /// repaints the total area, which switches between the calculated value and TotalText.
        /// </summary>
        [Category("Total")]
        [Description]
        [DefaultValue(false)]
        public bool CalculateTotal
        {
            get { return m_flags[s_flagCalculateTotal]; }
            set
            {
                if (this.CalculateTotal != value)
                {
                    m_flags[s_flagCalculateTotal] = value;
                    m_totalValue = null;
                    this.InvalidateTotal();
                }
            }
        }

		[Description]
        [Category("Appearance")]
        [DefaultValue(DefaultValues.NoStyle)]
		[TypeConverter(typeof(StyleIndexConverter))]
		public int AlternatingStyle {
			get { return m_alternatingStyle; }
			set {
				if (m_alternatingStyle != value) {
					m_alternatingStyle = value;
					this.InvalidateColumn();
				}
			}
		}

        [Category("Data")]
        [Description]
        [DefaultValue(0)]
        public int DataIndent
        {
            get { return m_dataIndent; }
            set
            {
                if (m_dataIndent != value)
                {
                    m_dataIndent = value;
                    this.InvalidateRows();
                }
            }
        }

		/// <summary>
		/// The total area is repainted only when CalculateTotal is off, because PaintTotal shows
		/// TotalText only in that case.
		/// </summary>
		[Category("Total")]
		[Description]
        [DefaultValue("")]
		public string TotalText {
			get { return m_totalText; }
			set {
				if (m_totalText != value) {
					m_totalText = value;
                    if (!CalculateTotal)
					    this.InvalidateTotal();
				}
			}
		}
		#endregion //Properties

        /// <summary>
        /// The copy receives only the caption text, the owner and the caption rectangle. Every
        /// other setting takes the defaults from Initialize, and the data and total rectangles stay
        /// empty until RecalcLayout runs.
        /// </summary>
        public override object Clone() {
            BaseDataListColumn result = new BaseDataListColumn();
            result.CaptionText = this.CaptionText;
            result.OwnerListControl = this.OwnerListControl;
            result.CaptionBoundingRectangle = this.CaptionBoundingRectangle;
            return result;
        }

        #region Protected Methods
        /// <summary>
        /// Invalidates a strip below the header, from its left and bottom edges, as wide as the
        /// header and as tall as the whole control. For example, a header at (100, 0, 80, 20) in a
        /// 300-pixel-high control invalidates (100, 20, 80, 300).
        /// </summary>
        protected internal void InvalidateRows() {
            if (this.OwnerListControl != null) {
                Rectangle r = this.HeaderDisplayRectangle;
                r = new Rectangle(r.Left, r.Bottom, r.Width, this.OwnerListControl.Height);
                this.OwnerListControl.Invalidate(r);
            }
        }

        /// <summary>
        /// Uses the scroll-adjusted total rectangle, so the region invalidated matches where the
        /// total is painted.
        /// </summary>
        protected void InvalidateTotal() {
            if (this.OwnerListControl != null)
                this.OwnerListControl.Invalidate(TotalDisplayRectangle);
        }

        /// <summary>
        /// This and the next three rectangles are in layout coordinates as set by RecalcLayout.
        /// Callers get on-screen positions from the display accessors. The data cell rectangles are
        /// also relative to the row origin.
        /// </summary>
        protected Rectangle TotalBoundingRectangle {
            get { return m_totalBoundingRect;  }
            set { m_totalBoundingRect = value; }
        }

        protected Rectangle DataCellBoundingRectangle
        {
            get { return m_cellBoundingRect; }
            set { m_cellBoundingRect = value; }
        }

        protected Rectangle TotalGapRectangle
        {
            get { return m_totalGapRect;  }
            set { m_totalGapRect = value; }
        }

        protected Rectangle DataCellGapRectangle
        {
            get { return m_cellGapRect; }
            set { m_cellGapRect = value; }
        }

        /// <summary>
        /// Computes the total once through the owner and caches it. If the owner returns null, it
        /// is asked again on each read. When CalculateTotal is off this returns null, because the
        /// cache is filled only while the flag is on and is cleared every time the flag changes.
        /// The owner must be set when the flag is on.
        /// </summary>
        protected object TotalValue
        {
            get
            {
                if (this.CalculateTotal && m_totalValue == null)
                    m_totalValue = this.OwnerListControl.CalculateTotalValue(this);
                return m_totalValue;
            }
        }
		#endregion //Protected Methods


		#region Protected Overridden Methods
        /// <summary>
        /// Reacts only when this column uses its own styles, not the owner's shared ones. For a
        /// Changed event it repaints only if the index matches Style, or AlternatingStyle when the
        /// green-bar effect is on. For any other change type it repaints for any index at or below
        /// those values. For example, with Style 3, indexes 0 to 3 repaint and index 4 does not.
        /// </summary>
        protected override void StyleChanged(StyleChangedEventArgs e) {
			if (this.UseStyle == true && this.OwnerListControl.UseSameStyles == false) {
				if (e.StyleChangeType == StyleChangedType.Changed) {
					if (e.StyleIndex == this.Style ||
						(this.CreateStyleGreenBarEffect == true && e.StyleIndex == this.AlternatingStyle)) {
						this.InvalidateRows();
					}
				} else {
					if (e.StyleIndex <= this.Style ||
						(this.CreateStyleGreenBarEffect == true && e.StyleIndex <= this.AlternatingStyle)) {
						this.InvalidateRows();
					}
				}
            }
        }
		#endregion // Protected Overridden Methods

		#region Internal Methods
        /// <summary>
        /// Fills the cell background. When the row is selected and tree levels are shown, a left
        /// strip (Level + 1) * Indent wide is first filled with the tree background, and the normal
        /// background covers only the trimmed remainder. For example, level 2 with Indent 16 gives
        /// a 48-pixel tree strip. Both brushes are disposed by the using blocks.
        /// </summary>
        internal virtual void PaintCellValue(PaintDataCellEventArgs paintAttributes) {
            using (SolidBrush background = new SolidBrush(paintAttributes.Background)) {
                using (SolidBrush treeBackground = new SolidBrush(paintAttributes.TreeBackground)) {
                    Graphics g = paintAttributes.Graphics;

                    Rectangle r = paintAttributes.CellRectangle;
                    if ((paintAttributes.CellState & ListDataCellState.Selected) != 0
                        && this.Tree && this.ShowLevel && this.OwnerListControl.CanShowTree) {
                        int leftOffset = (paintAttributes.Level + 1) * this.Indent;
                        Rectangle swatch = r;
                        Utils.LeftTrimRectangle(ref r, leftOffset);
                        swatch.Width = leftOffset;
                        g.FillRectangle(treeBackground, swatch);
                    }
                    g.FillRectangle(background, r);
                }
            }
        }

        /// <summary>
        /// The two ref flags carry the alternation state from one column to the next. Each column
        /// that uses a total style or total color flips its flag after choosing, so the caller's
        /// sequence of calls decides which columns get the alternating choice.
        /// </summary>
        internal void PaintTotal(PaintEventArgs e, ref bool styleAlternated, ref bool colorAlternated) {
            Graphics g = e.Graphics;
            Rectangle cell = TotalDisplayRectangle;
            TextFormatFlags flags = TextFormatFlags.VerticalCenter;
            // Left alignment trims HeaderIndent from the left, right alignment removes it from the
            // width, and centered text uses the full rectangle.
            switch (this.TotalJustification) {
                case Alignment.Left:
                    flags |= TextFormatFlags.Left;
                    Utils.LeftTrimRectangle(ref cell, this.HeaderIndent);
                    break;
                case Alignment.Center:
                    flags |= TextFormatFlags.HorizontalCenter;
                    break;
                case Alignment.Right:
                    flags |= TextFormatFlags.Right;
                    cell.Width -= this.HeaderIndent;
                    break;
            }
            // These are the defaults when neither a total style nor total colors apply: the
            // owner's font and fore color on the system control color.
            Font font = this.OwnerListControl.Font;
            Color foreColor = this.OwnerListControl.ForeColor;
            Color backColor = SystemColors.Control;
            string pic = string.Empty;

            int colStyle;
            ListTotalStyle cs;
            if (UseTotalStyle) {
                colStyle = DefaultValues.NoStyle;
                // When the owner shares total styles, the alternating style is used only if the
                // owner enables alternation and the incoming flag is set. Otherwise the column's
                // own TotalStyle index is used.
                if (this.OwnerListControl.UseSameTotalStyles)
                {
                    if (this.OwnerListControl.AlternateColumnTotalStyle && styleAlternated)
                        colStyle = this.OwnerListControl.AlternatingColumnTotalStyle;
                    else
                        colStyle = this.OwnerListControl.ColumnTotalStyle;
                } else
                    colStyle = this.TotalStyle;
                cs = this.OwnerListControl.GetListColumnTotalsStyle(colStyle);
                // A null lookup result keeps the defaults, but the alternation flag is still
                // flipped below.
                if (cs != null) {
                    font = cs.Font;
                    foreColor = cs.Colors.Foreground;
                    backColor = cs.Colors.Background;
                    pic = cs.Picture;
                }
                styleAlternated = !styleAlternated;
            }
            ListTotalColors cc;
            // Total colors are applied after the style, so when both are on their foreground and
            // background override the style's colors while the style's font and picture stay.
            if (UseTotalColor) {
                if (this.OwnerListControl.UseSameTotalColors)
                {
                    if (this.OwnerListControl.AlternateColumnTotalColors && colorAlternated)
                        cc = this.OwnerListControl.AlternatingColumnTotalColors;
                    else
                        cc = this.OwnerListControl.ColumnTotalColors;
                } else
                    cc = this.TotalColors;
                if (cc != null) {
                    foreColor = cc.Foreground;
                    backColor = cc.Background;
                }
                colorAlternated = !colorAlternated;
            }
            // Always draw the border
            Utils.DrawBorder3D(g,
                TotalDisplayRectangle,
                Border3DStyle.RaisedInner, backColor);
            Utils.DrawBorder3D(g,
                this.TotalGapDisplayRectangle,
                Border3DStyle.RaisedInner, backColor);
            string data;
            if (CalculateTotal)
            {
                // A picture from the total style takes precedence, and the column's own Picture is
                // the fallback.
                if (String.IsNullOrEmpty(pic))
                    pic = this.Picture;
                data = Utils.FormatDataValue(TotalValue, pic, this);
            }
            else
            {
                data = TotalText;
            }
            TextRenderer.DrawText(g,
                data,
                font, cell,
                foreColor, flags);
        }

		#endregion // Internal Methods

		#region Virtual
		/// <summary>
		/// In virtual mode, or when no cached descriptor exists but a name is set, the property is
		/// searched on the row object itself, ignoring case. Otherwise the descriptor from the
		/// owner's item properties is used. If no property is found, including when the name is
		/// empty, the result is null.
		/// </summary>
		protected internal virtual object GetPropertyValue(object dataObject)
		{
			object value = null;
			PropertyDescriptor pd = this.PropertyDescriptor; 
			if (this.OwnerListControl.VirtualMode || (pd == null && !String.IsNullOrEmpty(DataPropertyName)))
			{
				PropertyDescriptorCollection pdc = TypeDescriptor.GetProperties(dataObject);
				if (pdc != null && pdc.Count > 0)
					pd = pdc.Find(this.DataPropertyName, true);
			}
			if (pd != null)
				value = pd.GetValue(dataObject);
			return value;
		}
		#endregion //Virtual

		#region Internal Properties
		/// <summary>
		/// This internal flag only records the state and causes no repaint.
		/// </summary>
		internal bool AutoGenerated
		{
			get { return m_flags[s_flagAutogenerated]; }
			set { m_flags[s_flagAutogenerated] = value; }
		}

        /// <summary>
        /// The rectangle is moved left by LeftScrolled only when it reaches past the right edge of
        /// the owner's fixed area and the column is not fixed. For example, with the fixed area's
        /// right edge at 100, a rectangle at x 150 with width 60, and LeftScrolled 40, it moves to
        /// x 110. A rectangle ending at or before 100 stays where it is.
        /// </summary>
        internal Rectangle TotalDisplayRectangle
        {
            get 
            {
                Rectangle r = this.TotalBoundingRectangle;
                if (this.OwnerListControl != null) {
					if (r.Right > this.OwnerListControl.FixedArea.Right
						&& this.InternalFixed == false)
						r.Offset(-this.OwnerListControl.LeftScrolled, 0);
				}
                return r;
            }
        }

		internal Rectangle TotalGapDisplayRectangle {
			get {
				Rectangle r = this.TotalGapRectangle;
				if (this.OwnerListControl != null) {
					if (r.Right > this.OwnerListControl.FixedArea.Right
						&& this.InternalFixed == false)
						r.Offset(-this.OwnerListControl.LeftScrolled, 0);
				}
				return r;
			}
		}

		/// <summary>
		/// Applies the same horizontal scroll rule as TotalDisplayRectangle and also moves the
		/// rectangle down by y to the wanted row. Without an owner, neither offset is applied.
		/// </summary>
		internal Rectangle GetDataCellDisplayRectangle(int y) {
			Rectangle r = this.DataCellBoundingRectangle;
			if (this.OwnerListControl != null) {
				if (r.Right > this.OwnerListControl.FixedArea.Right
					&& this.InternalFixed == false)
					r.Offset(-this.OwnerListControl.LeftScrolled, y);
				else
					r.Offset(0, y);
			}
			return r;
		}

		internal Rectangle GetDataCellGapDisplayRectangle(int y) {
			Rectangle r = this.DataCellGapRectangle;
			if (this.OwnerListControl != null) {
				if (r.Right > this.OwnerListControl.FixedArea.Right
					&& this.InternalFixed == false)
					r.Offset(-this.OwnerListControl.LeftScrolled, y);
				else
					r.Offset(0, y);
			}
			return r;
		}

		/// <summary>
		/// Searches the owner's item properties by DataPropertyName, ignoring case, and caches the
		/// match. If nothing is found, the cache stays null and the search runs again on each read.
		/// The setter lets callers assign a descriptor directly.
		/// </summary>
		internal PropertyDescriptor PropertyDescriptor
		{
			get
			{
                if (m_propertyDescriptor == null && this.OwnerListControl != null) {
                    PropertyDescriptorCollection pdc = this.OwnerListControl.GetItemProperties();
                    if (pdc != null) {
                        m_propertyDescriptor = pdc.Find(DataPropertyName, true);
                    }
                }
                return m_propertyDescriptor;
			}
			set { m_propertyDescriptor = value; }
		}

        /// <summary>
        /// A real change makes the owner lay out all columns again and repaint itself entirely.
        /// Setting the same value does nothing, and no range check is made.
        /// </summary>
        internal int WidthInternal
        {
            get { return m_width; }
            set
            {
                if (m_width != value) {
                    m_width = value;
                    if (this.OwnerListControl != null) {
                        this.OwnerListControl.LayoutColumns();
                        this.OwnerListControl.Invalidate();
                    }
                }
            }
        }
		#endregion //Internal Properites

        #region Internal Methods
		/// <summary>
		/// The expander area for a node is the Indent-wide band starting at the caption's left edge
		/// plus level * Indent. For example, with the caption at 10, level 2 and Indent 16, that
		/// band starts at 42: x of 58 or more gives Data, 42 to 57 gives TreeNode only when the
		/// node has children, and anything less gives None. When tree display is off, the result is
		/// always Data.
		/// </summary>
		internal ListHitTestType IsOverTreeNode(int x, int level, bool hasChildren)
        {
            ListHitTestType hitTest = ListHitTestType.None;
            
            if (Tree && this.ShowLevel && this.OwnerListControl.CanShowTree)
            {
                int left = this.CaptionBoundingRectangle.Left + level * Indent;

                if (x >= left + Indent)
                    hitTest = ListHitTestType.Data;
                else if (x >= left)
                {
                    // Make sure it has child nodes
                    if (hasChildren)
                        hitTest = ListHitTestType.TreeNode;
                }
            }
            else
                hitTest = ListHitTestType.Data;

            return hitTest;
        }

        /// <summary>
        /// Lets callers drop the cached total, so the next TotalValue read asks the owner again.
        /// </summary>
        internal void ResetTotalValue()
        {
            m_totalValue = null;
        }

        /// <summary>
        /// The caption starts at x.Y and spans (maxHeaderDepth - headerDepth) header heights. The
        /// data cell top is rowDepth * RowHeight inside a row, with height (maxRowDepth - rowDepth)
        /// * RowHeight. For example, rowDepth 1, maxRowDepth 2 and RowHeight 18 give top 18 and
        /// height 18. The total follows the same pattern, offset from TotalsArea.Top.
        /// </summary>
        internal override void RecalcLayout(Point x,
                                          int headerDepth,
                                          int rowDepth,
                                          int maxHeaderDepth,
                                          int maxRowDepth,
                                          int maxHeaderDepth1,
                                          int maxRowDepth1,
                                          int columnsRight) {

            this.CaptionBoundingRectangle =
                new Rectangle(x.X,
                              x.Y,
                              this.Width,
                              (maxHeaderDepth - headerDepth) * this.OwnerListControl.HeaderHeight);
            this.DataCellBoundingRectangle = new Rectangle(x.X,
                            rowDepth * this.OwnerListControl.RowHeight,
                            this.Width,
                            (maxRowDepth - rowDepth) * this.OwnerListControl.RowHeight);
            this.TotalBoundingRectangle = new Rectangle(x.X,
                            this.OwnerListControl.TotalsArea.Top + rowDepth * this.OwnerListControl.TotalHeight,
                            this.Width,
                            (maxRowDepth - rowDepth) * this.OwnerListControl.TotalHeight);
            // Only a column that ends a line gets gap rectangles, which stretch it to columnsRight
            // with the same top and height. For example, a right edge at 300 with columnsRight 420
            // gives 120-pixel gaps. All other cases reset the gaps to empty so stale values do not
            // remain.
            if (this.LastOnLine || this.IsLastColumn) {
                if (this.CaptionBoundingRectangle.Right < columnsRight) {
                    this.CaptionGapRectangle = new Rectangle(this.CaptionBoundingRectangle.Right,
                        this.CaptionBoundingRectangle.Top,
                        columnsRight - this.CaptionBoundingRectangle.Right,
                        this.CaptionBoundingRectangle.Height);
                    this.DataCellGapRectangle = new Rectangle(this.DataCellBoundingRectangle.Right,
                        this.DataCellBoundingRectangle.Top,
                        columnsRight - this.DataCellBoundingRectangle.Right,
                        this.DataCellBoundingRectangle.Height);
                    this.TotalGapRectangle = new Rectangle(this.TotalBoundingRectangle.Right,
                        this.TotalBoundingRectangle.Top,
                        columnsRight - this.TotalBoundingRectangle.Right,
                        this.TotalBoundingRectangle.Height);
                } else {
                    this.CaptionGapRectangle = Rectangle.Empty;
                    this.DataCellGapRectangle = Rectangle.Empty;
                    this.TotalGapRectangle = Rectangle.Empty;
                }
            } else {
                this.CaptionGapRectangle = Rectangle.Empty;
                this.DataCellGapRectangle = Rectangle.Empty;
                this.TotalGapRectangle = Rectangle.Empty;
            }
        }

        /// <summary>
        /// A data column is a leaf, so it adds only itself.
        /// </summary>
        internal override void FillColumnList(List<BaseDataListColumn> columns) {
            columns.Add(this);
        }

        /// <summary>
        /// The resize test comes first, so a point inside the header but within 5 pixels of its
        /// right edge, on either side, reports Resize instead of Header. When nothing is hit, the
        /// method returns null with rowIndex left invalid.
        /// </summary>
        internal override BaseListColumn GetColumnFromPoint(Point p, out ListHitTestType hitTest, out int rowIndex) {
            BaseListColumn result = null;
            rowIndex = DefaultValues.InvalidRowIndex;
            hitTest = ListHitTestType.None;
            Rectangle columnRectangle = this.HeaderDisplayRectangle;
            if (this.Resizable && this.OwnerListControl.AllowResizeColumns && 
                p.Y >= columnRectangle.Top && p.Y < columnRectangle.Bottom &&
                p.X > columnRectangle.Right - 5 && p.X < columnRectangle.Right + 5) {
                result = this;
                hitTest = ListHitTestType.Resize;
            } else if (columnRectangle.Contains(p)) {
                result = this;
                hitTest = ListHitTestType.Header;
            } else {
				int rem;
				// Splits the offset from the top of the rows area into a row number and a position
				// inside the row. For example, a top of 40, an IntegralRowHeight of 18 and p.Y of
				// 95 give row 3 with remainder 1. Above the area, DivRem truncates toward zero and
				// gives a negative remainder, which fails the test for a cell rectangle whose top
				// is 0 or more.
				int rowIdx = Math.DivRem(p.Y - this.OwnerListControl.RowsArea.Top, this.OwnerListControl.IntegralRowHeight, out rem);
				Rectangle r = this.GetDataCellDisplayRectangle(0);
				if (r.Contains(p.X, rem)) {
                    result = this;
                    hitTest = ListHitTestType.Data;
                    rowIndex = rowIdx;
                }
            }
            return result;
        }
        #endregion //Internal Methods

        #region Private Stuff

        /// <summary>
        /// Every flag is set explicitly. ShowLevel, ShowLines and ShowBoxes start true to match
        /// their DefaultValue attributes. This is the only place the color objects are created and
        /// their Changed handlers attached, which is why those properties have no setters.
        /// </summary>
        private void Initialize() {
            m_flags = new BitVector32();
            m_flags[s_flagUseColor] = false;
            m_flags[s_flagColorGreenBarEffect] = false;
            m_flags[s_flagStyleGreenBarEffect] = false;
            m_flags[s_flagUseStyle] = false;
            m_flags[s_flagUseTotalColor] = false;
            m_flags[s_flagUseTotalStyle] = false;
            m_flags[s_flagIsTree] = false;
            m_flags[s_flagOneBasedTree] = false;
            m_flags[s_flagShowLevel] = true;
            m_flags[s_flagShowLines] = true;
            m_flags[s_flagShowBoxes] = true;
            m_flags[s_flagAutogenerated] = false;
            m_flags[s_flagReadonly] = false;
            m_flags[s_flagCalculateTotal] = false;

            m_width = DefaultValues.ColumnWidth;
            m_colors = new ListColors();
            m_colors.Changed += new EventHandler(m_colors_Changed);
            m_alternatingColors = new ListColors();
            m_alternatingColors.Changed += new EventHandler(m_colors_Changed);
            m_totalColors = new ListTotalColors();
            m_totalColors.Changed += new EventHandler(m_totalsColors_Changed);
            m_style = DefaultValues.NoStyle;
            m_alternatingStyle = DefaultValues.NoStyle;
            m_totalStyle = DefaultValues.NoStyle;
            m_dataPropertyName = "";
            m_picture = "";

            m_dataJustification = Alignment.Left;
            m_totalJustification = Alignment.Left;
            m_propertyDescriptor = null;
            m_indent = DefaultValues.IndentSize;
            m_iconMode = Clarion.Windows.Forms.IconMode.None;
            m_iconIndex = DefaultValues.NoIcon;
            m_dataIndent = 0;
            m_totalBoundingRect = Rectangle.Empty;
            m_cellBoundingRect = Rectangle.Empty;
            m_totalGapRect = Rectangle.Empty;
            m_cellGapRect = Rectangle.Empty;
            m_totalValue = null;
            m_totalText = String.Empty;
        }

        /// <summary>
        /// Shared by both row color objects. Edits repaint only while UseColor is on.
        /// </summary>
        private void m_colors_Changed(object sender, EventArgs e) {
            if (this.UseColor)
                this.InvalidateRows();
        }

        /// <summary>
        /// Total color edits repaint the total area only while UseTotalColor is on.
        /// </summary>
        private void m_totalsColors_Changed(object sender, EventArgs e) {
            if (this.UseTotalColor)
                this.InvalidateTotal();
        }
        #endregion //Private Stuff

		#region Class-wide Data Members
		/// <summary>
		/// Each CreateMask call takes the next bit after the previous mask. Static initializers run
		/// in textual order, so each previous mask is already set. The 14 flags fit in the 32 bits
		/// of the BitVector32, and a new flag should chain from s_flagCalculateTotal.
		/// </summary>
		private static readonly int s_flagUseColor = BitVector32.CreateMask();
		private static readonly int s_flagUseStyle = BitVector32.CreateMask(s_flagUseColor);
		private static readonly int s_flagUseTotalColor = BitVector32.CreateMask(s_flagUseStyle);
		private static readonly int s_flagUseTotalStyle = BitVector32.CreateMask(s_flagUseTotalColor);
		private static readonly int s_flagColorGreenBarEffect = BitVector32.CreateMask(s_flagUseTotalStyle);
		private static readonly int s_flagStyleGreenBarEffect = BitVector32.CreateMask(s_flagColorGreenBarEffect);
        private static readonly int s_flagIsTree = BitVector32.CreateMask(s_flagStyleGreenBarEffect);
        private static readonly int s_flagOneBasedTree = BitVector32.CreateMask(s_flagIsTree);
        private static readonly int s_flagShowLevel = BitVector32.CreateMask(s_flagOneBasedTree);
        private static readonly int s_flagShowLines = BitVector32.CreateMask(s_flagShowLevel);
        private static readonly int s_flagShowBoxes = BitVector32.CreateMask(s_flagShowLines);
		private static readonly int s_flagAutogenerated = BitVector32.CreateMask(s_flagShowBoxes);
		private static readonly int s_flagReadonly = BitVector32.CreateMask(s_flagAutogenerated);
		private static readonly int s_flagCalculateTotal = BitVector32.CreateMask(s_flagReadonly);
		#endregion

        #region Data
        /// <summary>
        /// Holds every boolean option of the column, indexed by the masks above.
        /// </summary>
        private BitVector32 m_flags;
		private int m_width;
		private ListColors m_colors;
        private ListColors m_alternatingColors;
        private ListTotalColors m_totalColors;
		private int m_style;
		private int m_alternatingStyle;
        private int m_totalStyle;
        private string m_dataPropertyName;
        private Alignment m_dataJustification;
        private Alignment m_totalJustification;
        /// <summary>
        /// A lazily filled cache for PropertyDescriptor, cleared whenever DataPropertyName changes.
        /// </summary>
        private PropertyDescriptor m_propertyDescriptor;
        private int m_indent;
        private string m_picture;

		private IconMode m_iconMode;
        private int m_iconIndex;

        private int m_dataIndent;

        /// <summary>
        /// These rectangles are filled by RecalcLayout and stay empty until the column is laid out.
        /// </summary>
        private Rectangle m_cellBoundingRect;
        private Rectangle m_totalBoundingRect;
        private Rectangle m_cellGapRect;
        private Rectangle m_totalGapRect;

        /// <summary>
        /// The cached total: null means not yet computed, or cleared by CalculateTotal or
        /// ResetTotalValue.
        /// </summary>
        private object m_totalValue;
        private string m_totalText;
        #endregion
    }
}
