/*
 * A Windows Forms grid control that paints its own column headers, rows, totals and grid lines,
 * binds to a data source through a CurrencyManager, and can show rows as a tree of row sets or
 * read them from a virtual-mode buffer. The constructor turns on user painting and double
 * buffering, stores most boolean options as bits of one BitVector32, creates the VCR button bar
 * and both scroll bars and wires their events, and subscribes to the Changed events of every style
 * and color object. Most property setters follow one pattern: return early when the value is
 * unchanged, store it, then either re-run layout (LayoutColumns or LayoutControls) when geometry
 * changes, or repaint only the affected region (rows, headers, totals or selection). DataSource
 * and DataMember both end in SetDataSource. Disposable helpers the control creates are gathered in
 * m_objectsToDispose.
 */
using System;
using System.ComponentModel;
using System.Windows.Forms;
using System.Drawing;
using System.Collections.Specialized;
using System.Collections.Generic;
using Clarion;
using System.Diagnostics.CodeAnalysis;

namespace Clarion.Windows.Forms
{
  [Designer("Clarion.Windows.Forms.Design.ListDesigner, DorbeVo.Clarion.Design, Version=4.0.0.12799, Culture=neutral, PublicKeyToken=2573b09448f41939")]
  [Editor("Clarion.Windows.Forms.Design.ListEditor, DorbeVo.Clarion.Design, Version=4.0.0.12799, Culture=neutral, PublicKeyToken=2573b09448f41939", typeof(System.ComponentModel.ComponentEditor))]
  [ComplexBindingProperties("DataSource", "DataMember")]
  [ToolboxBitmap(typeof(ClaRTLProcs.Resources.List))]
  [Docking(DockingBehavior.Ask)]
  public partial class List : Control, ISupportInitialize
  {
    private ListColumnCollection m_columns;
    private List<BaseDataListColumn> m_dataColumns;
    private System.Windows.Forms.BorderStyle m_borderStyle;
    private VcrButtons m_vcrButtons;
    private VScrollBar m_vertScrollBar;
    private HScrollBar m_horzScrollBar;
    /// <summary>
    /// Holds the boolean options, each addressed by an s_flag mask; getters such as VCR, ShowTotals
    /// and HideSelection read these bits directly, so they have no backing field of their own.
    /// </summary>
    private BitVector32 m_flags;
    private ScrollBarVisibility m_horzScrollVisible;
    private ScrollBarVisibility m_vertScrollVisible;
    private Pen m_gridPen;
    private object m_dataSource;
    /// <summary>
    /// GetRowOpened and SetRowOpened test this for null before using m_rootRowSet, so they rely on
    /// m_rootRowSet being set whenever this manager is non-null.
    /// </summary>
    private CurrencyManager m_currencyManager;
    private string m_dataMember;
    private BaseListColumn m_highlightedColumn;
    private BaseListColumn m_pressedColumn;
    private BaseListColumn m_draggedColumn;
    private BaseListColumn m_underdragColumn;
    private BaseListColumn m_resizedColumn;
    /// <summary>
    /// Created in the constructor and never reset here, so code using it does not need a null
    /// check.
    /// </summary>
    private List<List<BaseDataListColumn>> m_resizedColumnLines;
    private Size m_oldSize;
    private int m_oldMouseX;
    private int m_headerAreaHeight;
    private int m_rowHeight;
    /// <summary>
    /// Both integral heights start equal to m_rowHeight and m_totalHeight.
    /// </summary>
    private int m_integralRowHeight;
    private int m_integralTotalHeight;
    private int m_headerHeight;
    private int m_totalHeight;
    private int m_firstVisibleRow;
    private int m_visibleRowCount;
    private int m_visibleDataRowCount;
    private int m_fullyVisibleRowCount;
    private int m_fullyVisibleDataRowCount;
    private int m_lastVisibleRow;
    private int m_lastVisibleDataRow;
    private int m_lastFullyVisibleRow;
    private int m_lastFullyVisibleDataRow;
    private int m_virtualModeRowCount;
    private int m_columnWidth;
    private int m_fixedColumnsWidth;
    /// <summary>
    /// Starts at DefaultValues.InvalidRowIndex, meaning no row is selected; Scroll moves it by the
    /// number of rows scrolled.
    /// </summary>
    private int m_selectedRowIndex;
    private BaseDataListColumn m_selectedColumn;
    private int m_leftScrolled;
    private Rectangle m_headersAndRowsArea;
    private Rectangle m_rowsArea;
    private Rectangle m_headersArea;
    private Rectangle m_totalsArea;
    private Rectangle m_controlArea;
    private Rectangle m_bottomPaintArea;
    private Rectangle m_controlInterior;
    private string m_treeRelationName;
    private RootRowSet m_rootRowSet;
    private RowSetBase m_selectedRowSet;
    private IListEditControl m_editingControl;
    private ListTextBox m_textBoxControl;
    private ListComboBox m_comboBoxControl;
    private object m_addedObject;
    private object m_editedObject;
    private int m_oldSelectedRowIndex;
    private ImageList m_images;
    private ListStyleCollection m_styles;
    private ListColumnHeaderStyleCollection m_headerStyles;
    private ListTotalStyleCollection m_totalStyles;
    private int m_columnHeaderStyle;
    private int m_alternatingColumnHeaderStyle;
    private int m_columnGroupHeaderStyle;
    private int m_columnStyle;
    private int m_alternatingColumnStyle;
    private int m_totalStyle;
    private int m_alternatingTotalStyle;
    private ListColumnHeaderColors m_headerColumnColors;
    private ListColumnHeaderColors m_headerColumnGroupColors;
    private ListColumnHeaderColors m_alternatingHeaderColumnColors;
    private ListColors m_columnColors;
    private ListColors m_alternatingColumnColors;
    private ListTotalColors m_totalColors;
    private ListTotalColors m_alternatingTotalColors;
    /// <summary>
    /// Both paint argument objects start null.
    /// </summary>
    private GetDataCellPaintAttributesEventArgs m_paintAttributes;
    private PaintDataCellEventArgs m_paintEventArgs;
    private ToolTip m_toolTip;
    private BaseDataListColumn m_tooltipColumn;
    private int m_tooltipRow;
    private Cursor m_savedCursor;
    private Bitmap m_plusImage;
    private Bitmap m_minusImage;
    private Bitmap m_sortUpImage;
    private Bitmap m_sortDownImage;
    private Pen m_treeLinePen;
    /// <summary>
    /// Owned disposables; the constructor adds the VCR bar, both scroll bars and the grid pen to
    /// this list.
    /// </summary>
    private List<IDisposable> m_objectsToDispose;
    /// <summary>
    /// Starts null with size 0; the public virtual-mode methods reach the buffer only through
    /// VirtualModeBufferInternal, and only when VirtualMode is true.
    /// </summary>
    private VirtualDataBuffer m_virtualModeBuffer;
    private int m_virtualModeBufferSize;

    public List()
    {
      // UserPaint, AllPaintingInWmPaint and OptimizedDoubleBuffer together make the control draw
      // everything itself during WM_PAINT into an off-screen buffer. This avoids the flicker of a
      // separate background erase. Selectable and UserMouse let it take focus and handle mouse
      // input itself.
      SetStyle(ControlStyles.UserPaint, true);
      SetStyle(ControlStyles.StandardClick, true);
      SetStyle(ControlStyles.Selectable, true);
      SetStyle(ControlStyles.UserMouse, true);
      SetStyle(ControlStyles.AllPaintingInWmPaint, true);
      SetStyle(ControlStyles.OptimizedDoubleBuffer, true);

      m_columns = null;
      m_dataColumns = null;

      // These defaults must match the DefaultValue attributes on VCR, SelectColumns,
      // HideSelection, ShowTotals, AutogenerateColumns and EnableHeadersVisualStyles. The designer
      // does not serialize a value equal to its DefaultValue, so a mismatch would lose a designer
      // setting on reload.
      m_flags = new BitVector32();
      m_flags[s_flagVcrButtons] = true;
      m_flags[s_flagSelectColumns] = true;
      m_flags[s_flagHideSelection] = false;
      m_flags[s_flagHighlightColumnHeaders] = true;
		
      //VirtualList
      m_flags[s_flagVirtualMode] = false;

      m_flags[s_flagAllowDragColumns] = false;
      m_flags[s_flagAllowResizeColumns] = true;
      m_flags[s_flagAllowAddRows] = true;
      m_flags[s_flagAllowDeleteRows] = true;
      m_flags[s_flagAllowEditRows] = true;
      m_flags[s_flagShowTotals] = false;
      m_flags[s_flagAutogenerateColumns] = true;
      m_flags[s_flagEnableHeaderVisualStyles] = true;

      m_borderStyle = System.Windows.Forms.BorderStyle.Fixed3D;

      m_vcrButtons = new VcrButtons();
      m_vcrButtons.VisibleButtons = VcrButtons.VcrButtonType.MoveButtons;

      // The buttons are square, with a side equal to the system horizontal scroll bar height, so
      // the bar is as tall as m_horzScrollBar.
      m_vcrButtons.ButtonSize = new Size(SystemInformation.HorizontalScrollBarHeight, SystemInformation.HorizontalScrollBarHeight);
      m_vcrButtons.Height = SystemInformation.HorizontalScrollBarHeight;
      // Each VCR button event is routed to its own VcrButtons* handler on this control.
      m_vcrButtons.FirstClicked += new System.EventHandler(this.VcrButtonsFirstClicked);
      m_vcrButtons.PrevPageClicked += new System.EventHandler(this.VcrButtonsPrevPageClicked);
      m_vcrButtons.PrevClicked += new System.EventHandler(this.VcrButtonsPrevClicked);
      m_vcrButtons.QuestionClicked += new System.EventHandler(this.VcrButtonsQuestionClicked);
      m_vcrButtons.NextClicked += new System.EventHandler(this.VcrButtonsNextClicked);
      m_vcrButtons.NextPageClicked += new System.EventHandler(this.VcrButtonsNextPageClicked);
      m_vcrButtons.LastClicked += new System.EventHandler(this.VcrButtonsLastClicked);
      m_vcrButtons.AddClicked += new System.EventHandler(this.VcrButtonsAddClicked);
      m_vcrButtons.AddSubClicked += new System.EventHandler(this.VcrButtonsAddSubClicked);
      m_vcrButtons.DeleteClicked += new System.EventHandler(this.VcrButtonsDeleteClicked);

      // Both scroll bars take their thickness from system metrics; their Scroll events drive
      // OnHorzScroll and OnVertScroll.
      m_horzScrollBar = new HScrollBar();
      m_horzScrollBar.Height = SystemInformation.HorizontalScrollBarHeight;
      m_horzScrollBar.Scroll += new ScrollEventHandler(this.OnHorzScroll);

      m_vertScrollBar = new VScrollBar();
      m_vertScrollBar.Width = SystemInformation.VerticalScrollBarWidth;
      m_vertScrollBar.Scroll += new ScrollEventHandler(this.OnVertScroll);

      // Matches the DefaultValue of AppWorkspace declared on the BackColor override.
      BackColor = SystemColors.AppWorkspace;

      m_horzScrollVisible = ScrollBarVisibility.IfNeeded;
      m_vertScrollVisible = ScrollBarVisibility.IfNeeded;

      // This pen is the only store of GridColor: the property getter returns m_gridPen.Color and
      // the setter recolors the pen.
      m_gridPen = new Pen(s_defaultGridColor);

      m_rootRowSet = null;
      m_currencyManager = null;
      m_dataSource = null;
      m_dataMember = string.Empty;

      m_highlightedColumn = null;
      m_pressedColumn = null;
      m_draggedColumn = null;
      m_underdragColumn = null;
      m_resizedColumn = null;
      m_resizedColumnLines = new List<List<BaseDataListColumn>>();

      m_oldSize = Size.Empty;
      m_oldMouseX = 0;

      m_headerAreaHeight = 0;
      // The header and total heights of 20 match the DefaultValue(20) on HeaderHeight and
      // TotalHeight. The integral heights are seeded from the nominal heights.
      m_rowHeight = DefaultValues.RowHeight;
      m_headerHeight = 20;
      m_totalHeight = 20;
      m_integralRowHeight = m_rowHeight;
      m_integralTotalHeight = m_totalHeight;

      m_firstVisibleRow = 0;
      m_visibleRowCount = 0;
      m_visibleDataRowCount = 0;
      m_fullyVisibleRowCount = 0;
      m_fullyVisibleDataRowCount = 0;
      m_lastVisibleRow = 0;
      m_lastVisibleDataRow = 0;
      m_lastFullyVisibleRow = 0;
      m_lastFullyVisibleDataRow = 0;
      // No row is selected at start.
      m_selectedRowIndex = DefaultValues.InvalidRowIndex;
      m_virtualModeRowCount = 0;

      m_selectedColumn = null;
      m_leftScrolled = 0;
      m_headersAndRowsArea = Rectangle.Empty;
      m_headersArea = Rectangle.Empty;
      m_totalsArea = Rectangle.Empty;
      m_rowsArea = Rectangle.Empty;
      m_bottomPaintArea = Rectangle.Empty;
      m_controlArea = Rectangle.Empty;
      m_controlInterior = Rectangle.Empty;

      m_columnWidth = 0;
      m_fixedColumnsWidth = 0;

      m_treeRelationName = string.Empty;
      m_selectedRowSet = null;

      m_editingControl = null;
      m_textBoxControl = null;
      m_comboBoxControl = null;
      m_addedObject = null;
      m_editedObject = null;
			
      m_oldSelectedRowIndex = 0;

      m_images = null;
      // The "use same" flags all default to false, matching the DefaultValue(false) on their
      // properties.
      m_flags[s_flagHeaderStyleUseSame] = false;
      m_flags[s_flagHeaderColorUseSame] = false;
      m_flags[s_flagColorUseSame] = false;
      m_flags[s_flagStyleUseSame] = false;
      m_flags[s_flagTotalStyleUseSame] = false;
      m_flags[s_flagTotalColorUseSame] = false;

      // Each style collection raises Changed; its handler is subscribed here so later edits to the
      // collection trigger a repaint.
      m_styles = new ListStyleCollection();
      m_styles.Changed += new StyleChangedEventHandler(this.m_styles_Changed);

      m_headerStyles = new ListColumnHeaderStyleCollection();
      m_headerStyles.Changed += new StyleChangedEventHandler(this.m_headerStyles_Changed);

      m_totalStyles = new ListTotalStyleCollection();
      m_totalStyles.Changed += new StyleChangedEventHandler(this.m_totalsStyles_Changed);

      // The three header color objects share m_headerColumnColors_Changed, the two column color
      // objects share m_columnColors_Changed, and the two total color objects share
      // m_totalsColors_Changed.
      m_headerColumnColors = new ListColumnHeaderColors();
      m_headerColumnColors.Changed += new EventHandler(this.m_headerColumnColors_Changed);

      m_headerColumnGroupColors = new ListColumnHeaderColors();
      m_headerColumnGroupColors.Changed += new EventHandler(this.m_headerColumnColors_Changed);

      m_alternatingHeaderColumnColors = new ListColumnHeaderColors();
      m_alternatingHeaderColumnColors.Changed += new EventHandler(this.m_headerColumnColors_Changed);

      m_columnColors = new ListColors();
      m_columnColors.Changed += new EventHandler(this.m_columnColors_Changed);

      m_alternatingColumnColors = new ListColors();
      m_alternatingColumnColors.Changed += new EventHandler(this.m_columnColors_Changed);

      m_totalColors = new ListTotalColors();
      m_totalColors.Changed += new EventHandler(this.m_totalsColors_Changed);

      m_alternatingTotalColors = new ListTotalColors();
      m_alternatingTotalColors.Changed += new EventHandler(this.m_totalsColors_Changed);

      m_flags[s_flagColorGreenBarEffect] = false;
      m_flags[s_flagStyleGreenBarEffect] = false;
      m_flags[s_flagHeaderStyleAlternateColumns] = false;
      m_flags[s_flagHeaderColorAlternateColumns] = false;
      m_flags[s_flagColorAlternateColumns] = false;
      m_flags[s_flagStyleAlternateColumns] = false;
      m_flags[s_flagTotalStyleAlternateColumns] = false;
      m_flags[s_flagTotalColorAlternateColumns] = false;

      // Every style index starts at DefaultValues.NoStyle, which matches the DefaultValue on the
      // style properties.
      m_columnHeaderStyle = DefaultValues.NoStyle;
      m_alternatingColumnHeaderStyle = DefaultValues.NoStyle;
      m_columnGroupHeaderStyle = DefaultValues.NoStyle;
      m_columnStyle = DefaultValues.NoStyle;
      m_alternatingColumnStyle = DefaultValues.NoStyle;
      m_totalStyle = DefaultValues.NoStyle;
      m_alternatingTotalStyle = DefaultValues.NoStyle;

      m_paintAttributes = null;
      m_paintEventArgs = null;
      m_toolTip = new ToolTip();
      m_tooltipColumn = null;
      m_tooltipRow = DefaultValues.InvalidRowIndex;

      m_virtualModeBuffer = null;
      m_virtualModeBufferSize = 0;

      m_plusImage = null;
      m_minusImage = null;
      m_sortUpImage = null;
      m_sortDownImage = null;

      m_treeLinePen = null;

      // Only objects created here are added; Images and the data source are supplied by callers
      // and are not put in this list.
      m_objectsToDispose = new List<IDisposable>();
      m_objectsToDispose.Add(m_vcrButtons);
      m_objectsToDispose.Add(m_horzScrollBar);
      m_objectsToDispose.Add(m_vertScrollBar);
      m_objectsToDispose.Add(m_gridPen);

      m_savedCursor = null;
      m_flags[s_flagInitializing] = false;
      m_flags[s_flagInSetSelectedCell] = false;

      // Called last, after every field has its default, so InitializeControl can read any of them.
      InitializeControl();
    }

    /// <summary>
    /// In virtual mode this drops the buffered rows and repaints the whole control, so visible rows
    /// are fetched again. Outside virtual mode it does nothing.
    /// </summary>
    public void InvalidateVirtualBuffer()
    {
      if (VirtualMode)
      {
        VirtualModeBufferInternal.Invalidate();
        Invalidate();
      }
    }

    /// <summary>
    /// Returns false outside virtual mode without touching the buffer.
    /// </summary>
    public bool IsObjectInVirtualBuffer(object dataObject)
    {
      bool result = false;

      if (VirtualMode)
      {
        result = VirtualModeBufferInternal.IsObjectBuffered(dataObject);
      }

      return result;
    }



    /// <summary>
    /// Acts only in virtual mode with a negative RowCount; in every other case the call is ignored.
    /// It moves the painted rows with ScrollRowsArea, shifts the buffer by the opposite sign, and
    /// moves the selected index by the same count. Example: Scroll(3) with m_selectedRowIndex 5
    /// leaves it at 8.
    /// </summary>
    public void Scroll(int scrollRowCount)
    {
      if (VirtualMode && RowCount < 0)
      {
        this.ScrollRowsArea(scrollRowCount, LeftScrolled);
        VirtualModeBufferInternal.Scroll(-scrollRowCount);
        m_selectedRowIndex += scrollRowCount;
      }
    }

    /// <summary>
    /// Returns true whenever hitTest is not None, so a hit that finds no column still returns true,
    /// with columnIndex set to DefaultValues.InvalidColumnIndex.
    /// </summary>
    public bool GetHitColumnAndRowFromPoint(Point p, out ListHitTestType hitTest, out int rowIndex, out int columnIndex)
    {
      // look only at the columns and rows, not the scroll bars, etc.
      RowSetBase rowSet;
      BaseListColumn column = GetColumnAndRowFromPoint(p, out hitTest, out rowIndex, out rowSet);
      if (column == null)
        columnIndex = DefaultValues.InvalidColumnIndex;
      else
        columnIndex = column.Index;
      return hitTest != ListHitTestType.None;
    }

    /// <summary>
    /// Returns false when no currency manager is bound or when m_rootRowSet has no row set for
    /// rowIndex.
    /// </summary>
    public bool GetRowOpened(int rowIndex)
    {
      bool result = false;
      if (m_currencyManager != null)
      {
        RowSetBase rowSet = m_rootRowSet.GetRowSet(rowIndex);
        if (rowSet != null)
          result = rowSet.Opened;
      }
      return result;
    }

    /// <summary>
    /// Does nothing when no currency manager is bound or no row set exists for rowIndex; otherwise
    /// it hands the row set to the SetRowOpened overload.
    /// </summary>
    public void SetRowOpened(int rowIndex, bool openState)
    {
      if (m_currencyManager != null)
      {
        RowSetBase rowSet = m_rootRowSet.GetRowSet(rowIndex);
        if (rowSet != null)
          SetRowOpened(rowSet, openState);
      }
    }


    /// <summary>
    /// A change re-runs LayoutColumns and then repaints; assigning the current value does nothing.
    /// </summary>
    [Category("Appearance")]
    [DefaultValue(BorderStyle.Fixed3D)]
    [Description("The border style for the List")]
    public System.Windows.Forms.BorderStyle BorderStyle
    {
      get
      {
        return m_borderStyle;
      }
      set
      {
        if (m_borderStyle != value)
        {
          m_borderStyle = value;
          LayoutColumns();
          Invalidate();
        }
      }
    }
    /// <summary>
    /// Created lazily on first read with this control as owner, so the getter never returns null.
    /// The collection is serialized by content, and the property exposes no setter.
    /// </summary>
    [Category("Data")]
    [Description("Specify a collection of columns and their characteristics")]
    [MergableProperty(false)] // appears in [ ]'s; no add / remove
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Content)] // serialize things in the collection
    [Editor("Clarion.Windows.Forms.Design.ListColumnsEditor, DorbeVo.Clarion.Design, Version=4.0.0.12799, Culture=neutral, PublicKeyToken=2573b09448f41939", typeof(System.Drawing.Design.UITypeEditor))]
    public ListColumnCollection Columns
    {
      get
      {
        if (m_columns == null)
          m_columns = new ListColumnCollection(this);
        return m_columns;
      }
    }

    /// <summary>
    /// Turning the VCR bar on or off changes which child controls take space, so LayoutControls
    /// runs before the repaint.
    /// </summary>
    [Category("Behavior")]
    [DefaultValue(true)]
    [Description("Enables VCR-styled buttons for the List")]
    public bool VCR
    {
      get
      {
        return m_flags[s_flagVcrButtons];
      }
      set
      {
        if (VCR != value)
        {
          m_flags[s_flagVcrButtons] = value;
          LayoutControls();
          Invalidate();
        }
      }
    }

    /// <summary>
    /// Only LayoutControls is called here, with no explicit Invalidate; the same holds for
    /// VScrollVisible.
    /// </summary>
    [Category("Behavior")]
    [DefaultValue(typeof(ScrollBarVisibility), "IfNeeded")]
    [Description("Setting for Horizontal scroll bar")]
    public ScrollBarVisibility HScrollVisible
    {
      get
      {
        return m_horzScrollVisible;
      }
      set
      {
        if (m_horzScrollVisible != value)
        {
          m_horzScrollVisible = value;
          LayoutControls();
        }
      }
    }
    [Category("Behavior")]
    [DefaultValue(typeof(ScrollBarVisibility), "IfNeeded")]
    [Description("Setting for Vertical scroll bar")]
    public ScrollBarVisibility VScrollVisible
    {
      get
      {
        return m_vertScrollVisible;
      }
      set
      {
        if (m_vertScrollVisible != value)
        {
          m_vertScrollVisible = value;
          LayoutControls();
        }
      }
    }
    [Category("Appearance")]
    [DefaultValue(typeof(Color), "AppWorkspace")]
    [Description("The background color of the List")]
    public override Color BackColor
    {
      get
      {
        return base.BackColor;
      }
      set
      {
        base.BackColor = value;
      }
    }
    /// <summary>
    /// Compares against the pen's current color, so assigning the same color causes no repaint.
    /// </summary>
    [Category("Appearance")]
    [DefaultValue(typeof(Color), "ControlDark")]
    [Description("The color of the grid lines separating the cells of the List")]
    public Color GridColor
    {
      get
      {
        return m_gridPen.Color;
      }
      set
      {
        if (GridColor != value)
        {
          m_gridPen.Color = value;
          Invalidate();
        }
      }
    }

    /// <summary>
    /// Compared by reference: assigning the object already bound does nothing, while any other
    /// object, including null, rebinds through SetDataSource.
    /// </summary>
    [Category("Data")]
    [AttributeProvider(typeof(IListSource))]
    [RefreshProperties(System.ComponentModel.RefreshProperties.Repaint)]
    [DefaultValue(null)]
    [Description("Indicates the source of data for the List")]
    public object DataSource
    {
      get
      {
        return m_dataSource;
      }
      set
      {
        if (m_dataSource != value)
        {
          m_dataSource = value;
          SetDataSource();
        }
      }
    }
    /// <summary>
    /// The comparison ignores case, so changing only the casing (for example "Orders" to "ORDERS")
    /// neither stores the new text nor rebinds. When the stored member is null, any assignment
    /// rebinds.
    /// </summary>
    [Category("Data")]
    [DefaultValue("")]
    [Description("Indicates a sub-list of the DataSource to show in the List")]
    [Editor("Clarion.Windows.Forms.Design.DataMemberListEditor, DorbeVo.Clarion.Design, Version=4.0.0.12799, Culture=neutral, PublicKeyToken=2573b09448f41939", typeof(System.Drawing.Design.UITypeEditor))]
    public string DataMember
    {
      get

      {
        return m_dataMember;
      }
      set
      {
        if(m_dataMember == null || !m_dataMember.Equals(value,StringComparison.OrdinalIgnoreCase) )
        {
          m_dataMember = value;
          SetDataSource();
        }
      }
    }

    /// <summary>
    /// Only zero is rejected, with an ArgumentException. Any other new value re-runs LayoutColumns
    /// and repaints.
    /// </summary>
    [Category("Appearance")]
    [DefaultValue(DefaultValues.RowHeight)]
    [Description("The height of the row")]
    public int RowHeight
    {
      get
      {
        return m_rowHeight;
      }
      set
      {
        if (value == 0)
          throw new System.ArgumentException("Row height can't be 0");
        if (m_rowHeight != value)
        {
          m_rowHeight = value;
          LayoutColumns();
          Invalidate();
        }
      }
    }

    /// <summary>
    /// A change re-runs LayoutColumns, then repaints.
    /// </summary>
    [Category("Appearance")]
    [DefaultValue(20)]
    [Description("The height of the Header of the List")]
    public int HeaderHeight
    {
      get
      {
        return m_headerHeight;
      }
      set
      {
        if (m_headerHeight != value)
        {
          m_headerHeight = value;
          LayoutColumns();
          Invalidate();
        }
      }
    }

    /// <summary>
    /// Like HeaderHeight, a change re-runs LayoutColumns and repaints.
    /// </summary>
    [Category("Appearance")]
    [DefaultValue(20)]
    [Description("Specify the Row Height. The default Row Height is 20")]
    public int TotalHeight
    {
      get
      {
        return m_totalHeight;
      }
      set
      {
        if (m_totalHeight != value)
        {
          m_totalHeight = value;
          LayoutColumns();
          Invalidate();
        }
      }
    }
    /// <summary>
    /// Showing or hiding totals changes the layout of the rows and totals areas, so LayoutColumns
    /// runs before the repaint.
    /// </summary>
    [Category("Appearance")]
    [DefaultValue(false)]
    [Description("Indicates whether Totals are displayed in the List")]
    public bool ShowTotals
    {
      get
      {
        return m_flags[s_flagShowTotals];
      }
      set
      {
        if (ShowTotals != value)
        {
          m_flags[s_flagShowTotals] = value;
          LayoutColumns();
          Invalidate();
        }
      }
    }

    /// <summary>
    /// The setter only stores the bit; nothing here re-lays out or repaints, and it does not test
    /// for an unchanged value.
    /// </summary>
    [Category("Behavior")]
    [DefaultValue(true)]
    [Description("Specifies whether columns are automatically generated from the DataSource")]
    public bool AutogenerateColumns
    {
      get
      {
        return m_flags[s_flagAutogenerateColumns];
      }
      set
      {
        m_flags[s_flagAutogenerateColumns] = value;
      }
    }

    /// <summary>
    /// Only the selected row's rectangle is repainted, because the difference between row and
    /// column selection shows only there.
    /// </summary>
    [Category("Behavior")]
    [DefaultValue(true)]
    [Description("Indicates whether individual columns or entire rows can be selected")]
    public bool SelectColumns
    {
      get
      {
        return m_flags[s_flagSelectColumns];
      }
      set
      {
        if (SelectColumns != value)
        {
          m_flags[s_flagSelectColumns] = value;
          Invalidate(SelectedRowRectangle);
        }
      }
    }

    /// <summary>
    /// Repaints SelectedAreaRectangle, the only area whose look depends on this flag.
    /// </summary>
    [Category("Behavior")]
    [DefaultValue(false)]
    [Description("Specify true or false to hide the selection")]
    public bool HideSelection
    {
      get
      {
        return m_flags[s_flagHideSelection];
      }
      set
      {
        if (HideSelection != value)
        {
          m_flags[s_flagHideSelection] = value;
          Invalidate(SelectedAreaRectangle);
        }
      }
    }

    /// <summary>
    /// Compared by reference; a new ImageList repaints the whole control. The list is not added to
    /// m_objectsToDispose.
    /// </summary>
    [Category("Appearance")]
    [DefaultValue(null)]
    [Description("Specifies an ImageList control for the List")]
    public ImageList Images
    {
      get
      {
        return m_images;
      }
      set
      {
        if (this.m_images != value)
        {
          m_images = value;
          Invalidate();
        }
      }
    }

    /// <summary>
    /// Only the header area is repainted.
    /// </summary>
    [Category("Appearance")]
    [DefaultValue(true)]
    [Description("Indicates whether to use Visual Styles for the List Header")]
    public bool EnableHeadersVisualStyles
    {
      get
      {
        return m_flags[s_flagEnableHeaderVisualStyles];
      }
      set
      {
        if (EnableHeadersVisualStyles != value)
        {
          m_flags[s_flagEnableHeaderVisualStyles] = value;
          InvalidateHeaders();
        }
      }
    }

    /// <summary>
    /// Get-only; content serialization writes the colors inside the object. Its Changed event was
    /// wired in the constructor, so editing a color repaints without a setter here.
    /// </summary>
    [Category("Appearance")]
    [ DesignerSerializationVisibility(DesignerSerializationVisibility.Content)] // serialize things in the collection
    [Description("Specifies colors for column background and foreground and the selected background and foreground")]
    public ListColors ColumnColors
    {
      get
      {
        return m_columnColors;
      }
    }

    [Category("Appearance")]
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Content)] // serialize things in the collection
    [Description("Indicates colors for alternating Foreground, Background, SelectedForeground and SelectedForeground")]
    public ListColors AlternatingColumnColors
    {
      get
      {
        return m_alternatingColumnColors;
      }
    }

    /// <summary>
    /// Affects only row painting, so only the rows are invalidated.
    /// </summary>
    [Category("Appearance")]
    [DefaultValue(false)]
    [RefreshProperties(System.ComponentModel.RefreshProperties.All)]
    [Description("Use the default colors (true or false)")]
    public bool UseSameColors
    {
      get { return m_flags[s_flagColorUseSame]; }
      set
      {
        if (UseSameColors != value)
        {
          m_flags[s_flagColorUseSame] = value;
          InvalidateRows();
        }
      }
    }

    /// <summary>
    /// Affects only the totals line, so only the totals are invalidated.
    /// </summary>
    [Category("Appearance")]
    [DefaultValue(false)]
    [RefreshProperties(System.ComponentModel.RefreshProperties.All)]
    [Description("Use the default colors (true or false)")]
    public bool UseSameTotalColors
    {
      get
      {
        return m_flags[s_flagTotalColorUseSame];
      }
      set
      {
        if (UseSameTotalColors != value)
        {
          m_flags[s_flagTotalColorUseSame] = value;
          InvalidateTotals();
        }
      }
    }

    /// <summary>
    /// Toggling repaints the rows only.
    /// </summary>
    [Category("Appearance")]
    [DefaultValue(false)]
    [RefreshProperties(System.ComponentModel.RefreshProperties.All)]
    [Description("The List uses a GreenBar effect")]
    public bool CreateColorGreenBarEffect
    {
      get
      {
        return m_flags[s_flagColorGreenBarEffect];
      }
      set
      {
        if (CreateColorGreenBarEffect != value)
        {
          m_flags[s_flagColorGreenBarEffect] = value;
          InvalidateRows();
        }
      }
    }

    /// <summary>
    /// Toggling repaints the rows only.
    /// </summary>
    [Category("Appearance")]
    [DefaultValue(false)]
    [Description("Use alternating colors (true or false)")]
    public bool AlternateColumnColors
    {
      get
      {
        return m_flags[s_flagColorAlternateColumns];
      }
      set
      {
        if (AlternateColumnColors != value)
        {
          m_flags[s_flagColorAlternateColumns] = value;
          InvalidateRows();
        }
      }
    }

    /// <summary>
    /// Get-only collection; its Changed event, subscribed in the constructor, drives repainting.
    /// </summary>
    [Category("Appearance")]
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
    [Description("Collection of styles")] // serialize things in the collection
    public ListStyleCollection Styles
    {
      get
      {
        return m_styles;
      }
    }

    [Category("Appearance")]
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
    [Description("Collection of styles for Header")] // serialize things in the collection
    public ListColumnHeaderStyleCollection HeaderStyles
    {
      get
      {
        return m_headerStyles;
      }
    }

    [Category("Appearance")]
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
    [Description("Collection of styles for Totals")] // serialize things in the collection
    public ListTotalStyleCollection TotalStyles
    {
      get
      {
        return m_totalStyles;
      }
    }

    /// <summary>
    /// Toggling repaints the rows only.
    /// </summary>
    [Category("Appearance")]
    [DefaultValue(false)]
    [Description("Use default row styles")]
    public bool UseSameStyles
    {
      get
      {
        return m_flags[s_flagStyleUseSame];
      }
      set
      {
        if (UseSameStyles != value)
        {
          m_flags[s_flagStyleUseSame] = value;
          InvalidateRows();
        }
      }
    }

    /// <summary>
    /// Toggling repaints the rows only.
    /// </summary>
    [Category("Appearance")]
    [DefaultValue(false)]
    [Description("Use a GreenBar effect (true or false)")]
    public bool CreateStyleGreenBarEffect
    {
      get
      {
        return m_flags[s_flagStyleGreenBarEffect];
      }
      set
      {
        if (CreateStyleGreenBarEffect != value)
        {
          m_flags[s_flagStyleGreenBarEffect] = value;
          InvalidateRows();
        }
      }
    }

    /// <summary>
    /// Toggling repaints the rows only.
    /// </summary>
    [Category("Appearance")]
    [DefaultValue(false)]
    [Description("Use alternating column styles")]
    public bool AlternateColumnStyle
    {
      get
      {
        return m_flags[s_flagStyleAlternateColumns];
      }
      set
      {
        if (AlternateColumnStyle != value)
        {
          m_flags[s_flagStyleAlternateColumns] = value;
          InvalidateRows();
        }
      }
    }

    /// <summary>
    /// Holds a style index rather than a style object, defaulting to DefaultValues.NoStyle; a
    /// change repaints the rows.
    /// </summary>
    [DefaultValue(DefaultValues.NoStyle)]
    [Category("Appearance")]
    [Description("Value of column style")]
    [TypeConverter(typeof(Clarion.Windows.Forms.StyleIndexConverter))]
    public int ColumnStyle
    {
      get
      {
        return m_columnStyle;
      }
      set
      {
        if (m_columnStyle != value)
        {
          m_columnStyle = value;
          InvalidateRows();
        }
      }
    }

    /// <summary>
    /// Same rule as ColumnStyle: an index defaulting to NoStyle, and a change repaints the rows.
    /// </summary>
    [Category("Appearance")]
    [DefaultValue(DefaultValues.NoStyle)]
    [Description("Value of alternating column style")]
    [TypeConverter(typeof(Clarion.Windows.Forms.StyleIndexConverter))] // modify dropdown list
    public int AlternatingColumnStyle
    {
      get
      {
        return m_alternatingColumnStyle;
      }
      set
      {
        if (m_alternatingColumnStyle != value)
        {
          m_alternatingColumnStyle = value;

          InvalidateRows();
        }
      }
    }

    /// <summary>
    /// Header styles affect only the headers, so InvalidateHeaders is enough.
    /// </summary>
    [Category("Appearance")]
    [DefaultValue(false)]
    [Description("Use Header styles (true or false)")]
    public bool UseSameHeaderStyles
    {
      get
      {
        return m_flags[s_flagHeaderStyleUseSame];
      }
      set
      {
        if (UseSameHeaderStyles != value)
        {
          m_flags[s_flagHeaderStyleUseSame] = value;
          InvalidateHeaders();
        }
      }
    }
    /// <summary>
    /// Total styles affect only the totals line, so InvalidateTotals is enough.
    /// </summary>
    [Category("Appearance")]
    [DefaultValue(false)]
    [Description]
    public bool UseSameTotalStyles
    {
      get
      {
        return m_flags[s_flagTotalStyleUseSame];
      }
      set
      {
        if (UseSameTotalStyles != value)
        {
          m_flags[s_flagTotalStyleUseSame] = value;
          InvalidateTotals();
        }
      }
    }
  }
}
