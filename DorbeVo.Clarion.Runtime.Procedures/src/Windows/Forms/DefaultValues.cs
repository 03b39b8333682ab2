/*
 * Compile-time defaults for list view options, sizes and placeholder text, gathered in one
 * internal static class. Because these are const fields, callers embed the values when they are
 * compiled.
 */
namespace Clarion.Windows.Forms
{
	internal static class DefaultValues
	{
		#region Public Constant Values

		/// <summary>
		/// The value -1 stands for "no style" and "no icon" selected.
		/// </summary>
		public const int NoStyle = -1;
		public const int NoIcon = -1;

		/// <summary>
		/// The value -1 marks a missing row or column, since it lies outside any zero-based index.
		/// </summary>
		public const int InvalidRowIndex = -1;
		public const int InvalidColumnIndex = -1;

		/// <summary>
		/// NoneString and NullValueText are display placeholders; EmptyString is the empty literal.
		/// </summary>
		public const string NoneString = "(none)";
		public const string EmptyString = "";

		public const string NullValueText = "(null)";

		public const bool VCR = true;
		public const bool VirtualMode = false;
		public const bool AllowAddRows = true;
		public const bool AllowDeleteRows = true;
		public const bool AllowEditRows = true;
		public const bool AllowResizeColumns = true;
		public const bool AllowDragColumns = false;
		public const bool EnableHeaderVisualStyles = true;
		public const bool AutogenerateColumns = true;
		public const bool SelectColumns = true;
		public const bool HighlightColumnHeaders = true;

		public const bool ShowTotals = false;

		public const bool HideSelection = false;

		/// <summary>
		/// A buffer size of zero matches VirtualMode being off by default.
		/// </summary>
		public const int VirtualModeBufferSize = 0;

		public const int IndentSize = 30;
		public const int ColumnWidth = 100;
		public const int CheckBoxColumnWidth = 50;
		public const int RowHeight = 20;

		#endregion
	}

}
