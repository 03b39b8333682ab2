/*
 * Defines the argument objects a list control passes to its event handlers. Context such as row
 * index, data object, column and cell value is fixed at construction or by internal setters. The
 * handler writes results back through public setters: paint attributes, style index, colors,
 * formatted text, totals, Cancel, Rethrow or Opened. Row, column and cell arguments form two
 * inheritance chains, one on EventArgs and one on CancelEventArgs, and each level adds a column or
 * a value to the one below.
 */
using System;
using System.ComponentModel;
using Clarion.Windows.Forms;
using System.Drawing;

namespace Clarion.Windows.Forms
{
	/// <summary>
	/// Carries one cell's paint context and the attributes to paint it with. The context members
	/// have internal setters, so only this assembly fills them. Alignment, font, colors, icon index
	/// and picture are publicly settable, so a handler can override them.
	/// </summary>
	public sealed class GetDataCellPaintAttributesEventArgs
	{
		private int m_rowIndex;
		private object m_dataObject;
		private object m_value;
		private BaseDataListColumn m_column;
		private ListDataCellState m_cellState;
		private int m_level;
		private Alignment m_alignment;
		private System.Drawing.Font m_font;
		private System.Drawing.Color m_foreground;
		private System.Drawing.Color m_background;
		private System.Drawing.Color m_treeBackground;
		private int m_iconIndex;
		private string m_picture;
		private bool m_rowAlternated;

		public int RowIndex
		{
			get { return m_rowIndex; }
			internal set { m_rowIndex = value; }
		}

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

		public int Level
		{
			get { return m_level; }
			internal set { m_level = value; }
		}

		public bool RowAlternated
		{
			get { return m_rowAlternated; }
			internal set { m_rowAlternated = value; }
		}
		
		public Alignment Alignment
		{
			get { return m_alignment; }
			set { m_alignment = value; }
		}

		public System.Drawing.Font Font
		{
			get { return m_font; }
			set { m_font = value; }
		}

		public System.Drawing.Color Foreground
		{
			get { return m_foreground; }
			set { m_foreground = value; }
		}

		public System.Drawing.Color Background
		{
			get { return m_background; }
			set { m_background = value; }
		}

		public System.Drawing.Color TreeBackground
		{
			get { return m_treeBackground; }
			set { m_treeBackground = value; }
		}

		public int IconIndex
		{
			get { return m_iconIndex; }
			set { m_iconIndex = value; }
		}

		public string Picture
		{
			get { return m_picture; }
			set { m_picture = value; }
		}

		/// <summary>
		/// Starts every paint attribute at a neutral value: left alignment, null font, Color.Empty
		/// for all three colors, icon index 0 and an empty picture. The context stays zero, None or
		/// null until it is set internally.
		/// </summary>
		internal GetDataCellPaintAttributesEventArgs()
		{
			m_rowIndex = 0;
			m_dataObject = null;
			m_value = null;
			m_column = null;
			m_cellState = ListDataCellState.None;
			m_level = 0;
			m_alignment = Alignment.Left;
			m_font = null;
			m_foreground = System.Drawing.Color.Empty;
			m_background = System.Drawing.Color.Empty;
			m_treeBackground = System.Drawing.Color.Empty;
			m_iconIndex = 0;
			m_picture = string.Empty;
			m_rowAlternated = false;
		}
	}

	public class GetDataCellPaintStyleEventArgs : EventArgs
	{
		private object m_dataObject;
		private int m_rowIndex;
		private BaseDataListColumn m_column;
		private int m_styleIndex;

		/// <summary>
		/// defaultStyleIndex seeds StyleIndex, so a handler that leaves StyleIndex alone hands the
		/// default back unchanged; the other three values are read-only.
		/// </summary>
		public GetDataCellPaintStyleEventArgs(
			object	dataObject, 
			int		rowIndex,
			BaseDataListColumn	column, 
			int		defaultStyleIndex)
		{
			m_dataObject = dataObject;
			m_rowIndex = rowIndex;
			m_column = column;
			m_styleIndex = defaultStyleIndex;
		}

		public object DataObject
		{ get { return m_dataObject; } }

		public int RowIndex
		{ get { return m_rowIndex; } }

		public BaseDataListColumn Column
		{ get { return m_column; } }

		public int StyleIndex
		{ 
			get { return m_styleIndex; } 
			set { m_styleIndex = value; }
		}
	}

	public class GetDataCellPaintColorsEventArgs : EventArgs
	{
		private object m_dataObject;
		private int m_rowIndex;
		private BaseDataListColumn	m_column;
		private ListColors m_colors;

		public GetDataCellPaintColorsEventArgs(
			object	dataObject, 
			int		rowIndex,
			BaseDataListColumn	column, 
			ListColors	colors)
		{
			m_dataObject = dataObject;
			m_rowIndex = rowIndex;
			m_column = column;
			// Colors refers to a new ListColors built from the passed colors, not to the passed
			// instance itself. It has no setter, so handlers change colors through that object.
			m_colors = new ListColors(colors);
		}

		public object DataObject
		{ get { return m_dataObject; } }

		public int RowIndex
		{ get { return m_rowIndex; } }

		public BaseDataListColumn Column
		{ get { return m_column; } }

		public ListColors Colors
		{ get { return m_colors; } }
	}

	public class ListColumnEventArgs : EventArgs
	{
		private BaseListColumn m_column;

		public ListColumnEventArgs(BaseListColumn column)
		{
			m_column = column;
		}

		public BaseListColumn Column
		{ get { return m_column; } }
	}

	public class GetTotalValueEventArgs : EventArgs
	{
		private BaseDataListColumn m_column;
		private object m_totalValue;

		/// <summary>
		/// TotalValue starts null and stays null unless a handler assigns it.
		/// </summary>
		public GetTotalValueEventArgs(BaseDataListColumn column)
		{
			m_column = column;
			m_totalValue = null;
		}

		public BaseDataListColumn Column
		{
			get { return m_column; }
		}

		public object TotalValue
		{
			get { return m_totalValue; }
			set { m_totalValue = value; }
		}
	}

	// used internally
	internal class EndEditEventArgs : EventArgs
	{
		private bool m_commit;
		private bool m_cancel;
		private bool m_before;
		private EndEditReason m_endEditReason;

		/// <summary>
		/// Commit, Before and the end-edit reason are fixed here; Cancel is the only writable
		/// member and starts false.
		/// </summary>
		public EndEditEventArgs(bool commit, bool before, EndEditReason endEditReason)
		{
			m_commit = commit;
			m_cancel = false;
			m_before = before;
			m_endEditReason = endEditReason;
		}

		public bool Commit
		{ get { return m_commit; } }

		public bool Before
		{ get { return m_before; } }

		public bool Cancel
		{ 
			get	{ return m_cancel; }
			set { m_cancel = value; }
		}
 
		public EndEditReason EndEditReason
		{ get { return m_endEditReason; } }
	}

	public class ErrorEventArgs : EventArgs
	{
		private System.Exception m_exception;
		private bool m_rethrow;

		/// <summary>
		/// Rethrow starts false; the exception itself is read-only.
		/// </summary>
		public ErrorEventArgs(System.Exception ex)
		{
			m_exception = ex;
			m_rethrow = false;
		}

		public System.Exception Exception
		{
			get { return m_exception; }
		}

		public bool Rethrow
		{ 
			get { return m_rethrow; }
			set { m_rethrow = value; }
		}
	}

	public class StyleChangedEventArgs : EventArgs
	{
		private int m_styleIndex;
		private StyleChangedType m_styleChangedType;

		internal StyleChangedEventArgs(int styleIndex, StyleChangedType styleChangeType)
		{
			m_styleIndex = styleIndex;
			m_styleChangedType = styleChangeType;
		}

		public int StyleIndex
		{ get { return m_styleIndex; } }

		public StyleChangedType StyleChangeType
		{ get { return m_styleChangedType; } }
	}

	public class RowEventArgs : EventArgs
	{
		private int m_rowIndex;
		private object m_dataObject;

		/// <summary>
		/// Root of the non-cancelable row chain; RowColumnEventArgs and CellEventArgs each add one
		/// read-only member on top of it.
		/// </summary>
		internal RowEventArgs(int rowIndex, object dataObject)
		{
			m_rowIndex = rowIndex;
			m_dataObject = dataObject;
		}

		public int RowIndex
		{ get { return m_rowIndex; } }

		public object DataObject
		{ get { return m_dataObject; } }
	}

	public class RowColumnEventArgs : RowEventArgs
	{
		private BaseDataListColumn m_column;

		internal RowColumnEventArgs(int rowIndex, BaseDataListColumn column, object dataObject) :
						base(rowIndex, dataObject)
		{
			m_column = column;
		}

		public BaseDataListColumn Column
		{ get { return m_column; } }
	}

	public class RowCancelEventArgs : System.ComponentModel.CancelEventArgs
	{
		private int m_rowIndex;
		private object m_dataObject;

		/// <summary>
		/// The initial Cancel value passes through to CancelEventArgs, so a caller can raise a row
		/// event that starts out canceled.
		/// </summary>
		internal RowCancelEventArgs(int rowIndex, object dataObject, bool cancel) : 
						base(cancel)
		{
			m_rowIndex = rowIndex;
			m_dataObject = dataObject;
		}

		public int RowIndex
		{ get { return m_rowIndex; } }

		public object DataObject
		{ get { return m_dataObject; } }
	}

	public class RowColumnCancelEventArgs : RowCancelEventArgs
	{
		private BaseDataListColumn m_column;

		public RowColumnCancelEventArgs(int rowIndex, BaseDataListColumn column, object dataObject, bool cancel) :
						base(rowIndex, dataObject, cancel)
		{
			m_column = column;
		}

		public BaseDataListColumn Column
		{ get { return m_column; } }
	}

	public class CellCancelEventArgs : RowColumnCancelEventArgs
	{
		private object m_value;

		public CellCancelEventArgs(int rowIndex, BaseDataListColumn column, object dataObject, object value, bool cancel) :
						base(rowIndex, column, dataObject, cancel)
		{
			m_value = value;
		}

		public object Value
		{ get { return m_value; } }
	}

	public class CustomEditEventArgs : CellCancelEventArgs
	{
		private CustomEditCallback m_editCallback;
		private Rectangle m_rect;

		/// <summary>
		/// Adds the cell's rectangle and a CustomEditCallback to the cell context; both are
		/// read-only.
		/// </summary>
		internal CustomEditEventArgs(
			int rowIndex, 
			BaseDataListColumn column, 
			Rectangle rect,
			object dataObject, 
			object value, 
			CustomEditCallback editCallback, 
			bool cancel) :
						base(rowIndex, column, dataObject, value, cancel)
		{
			m_editCallback = editCallback;
			m_rect = rect;
		}

		public Rectangle Rectangle
		{ get { return m_rect; } }

		public CustomEditCallback Callback
		{ get { return m_editCallback; } }
	}

	public class CellEventArgs : RowColumnEventArgs
	{
		private object m_value;

		public CellEventArgs(int rowIndex, BaseDataListColumn column, object dataObject, object value) :
						base(rowIndex, column, dataObject)
		{
			m_value = value;
		}

		public object Value
		{ get { return m_value; } }
	}

	public class BeforeCellEditEventArgs : RowColumnCancelEventArgs
	{
		private object m_value;

		/// <summary>
		/// Unlike CellCancelEventArgs, this class gives Value a public setter, so a handler can
		/// replace the value before editing starts.
		/// </summary>
		public BeforeCellEditEventArgs(int rowIndex, BaseDataListColumn column, object dataObject, object value, bool cancel) :
						base(rowIndex, column, dataObject, cancel)
		{
			m_value = value;
		}

		public object Value
		{ 
			get { return m_value; } 
			set { m_value = value; }
		}
	}

	public class BeforeRowAddEventArgs : System.ComponentModel.CancelEventArgs
	{
		private object m_dataObject;

		/// <summary>
		/// DataObject starts null; a handler may supply the object to add through the public
		/// setter.
		/// </summary>
		internal BeforeRowAddEventArgs(bool cancel) :
						base(cancel)
		{
			m_dataObject = null;
		}

		public object DataObject
		{ 
			get { return m_dataObject; } 
			set { m_dataObject = value; }
		}
	}

	public class FormatValueEventArgs : CellEventArgs
	{
		private string m_picture;
		private string m_formattedValue;

		/// <summary>
		/// formattedValue seeds FormattedValue, which a handler may overwrite; picture stays
		/// read-only.
		/// </summary>
		public FormatValueEventArgs(
			int rowIndex, 
			BaseDataListColumn column, 
			object dataObject, 
			object value, 
			string formattedValue, 
			string picture) : 
					base(rowIndex, column, dataObject, value)
		{
			m_formattedValue = formattedValue;
			m_picture = picture;
		}

		public string FormattedValue
		{ 
			get { return m_formattedValue; } 
			set { m_formattedValue = value; }
		}

		public string Picture
		{ get { return m_picture; } }
	}

	public class ListScrollEventArgs : EventArgs
	{
		private int m_scrollChange;

		/// <summary>
		/// ScrollChange returns the value passed here, unchanged.
		/// </summary>
		internal ListScrollEventArgs(int scrollChange)
		{
			m_scrollChange = scrollChange;
		}

		public int ScrollChange
		{ get { return m_scrollChange; } }
	}

	public class RowInitEventArgs : EventArgs
	{
		private object m_dataObject;
		private bool m_opened;
		private int m_level;

		/// <summary>
		/// Level is fixed at construction. DataObject starts null and is settable only inside the
		/// assembly, while Opened starts false and is publicly settable.
		/// </summary>
		internal RowInitEventArgs(int level)
		{
			m_dataObject = null;
			m_opened = false;
			m_level = level;
		}

		public object DataObject
		{ 
			get { return m_dataObject; } 
			internal set { m_dataObject = value; }
		}

		public bool Opened
		{ 
			get { return m_opened; } 
			set { m_opened = value; }
		}

		public int Level
		{
			get { return m_level; }
		}
	}
}
