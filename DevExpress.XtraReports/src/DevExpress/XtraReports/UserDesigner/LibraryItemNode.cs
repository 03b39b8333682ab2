/*
 * A tree node that shows a ReportLibraryItem's name and updates its own text whenever the item
 * raises NameChanged.
 */
using System;
using System.Windows.Forms;
using DevExpress.XtraReports.Services;
using DevExpress.XtraReports.Native;
using DevExpress.XtraReports.UI;

namespace DevExpress.XtraReports.UserDesigner
{
	public class LibraryItemNode : TreeNode
	{
		ReportLibraryItem libraryItem;

		public LibraryItemNode() {
		}

		public ReportLibraryItem LibraryItem { get { return libraryItem; } }

		public LibraryItemNode(ReportLibraryItem libraryItem) {
			this.libraryItem = libraryItem;
			// With a null item, as from the parameterless constructor, the text stays empty and no
			// event is hooked.
			if(libraryItem != null) {
				this.Text = libraryItem.Name;
				libraryItem.NameChanged += new System.EventHandler(libraryItem_NameChanged);
			}
		}

		private void libraryItem_NameChanged(object sender, EventArgs e) {
			this.Text = libraryItem.Name;
		}

		public void SetBoldFont(bool bold) {
			this.NodeFont = LibraryExplorerTreeViewHelper.SetBoldFont(this.NodeFont, bold);
			// Setting the text to empty and back makes the tree measure the label again, so the
			// new font width fits.
			string text = this.Text;
			this.Text = String.Empty;
			this.Text = text;
		}
	}
}
