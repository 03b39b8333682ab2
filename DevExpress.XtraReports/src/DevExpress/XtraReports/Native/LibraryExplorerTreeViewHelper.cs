using System.Drawing;

namespace DevExpress.XtraReports.Native
{
	/// <summary>
	/// Font helpers of the library explorer tree.
	/// </summary>
	public static class LibraryExplorerTreeViewHelper
	{
		/// <summary>The same font, bold or regular.</summary>
		public static Font SetBoldFont(Font font, bool bold) {
			return new Font(font, bold ? font.Style | FontStyle.Bold : font.Style & ~FontStyle.Bold);
		}
	}
}
