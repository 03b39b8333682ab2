/*
 * Provides a tree of report library items in which keys and mouse actions let the user rename,
 * open or remove the selected item. The tree holds one root node, from CreateRootNode, and
 * AddNewNode hangs a LibraryItemNode under it for each item. Renaming uses a TextBoxEditor placed
 * over the node's bounds: ShowEditor creates it on demand, and AcceptChanges or HideEditor end the
 * edit and dispose it. Return and Delete do not change the tree themselves; they raise
 * OpeningLibraryItem or RemovingLibraryItem for the selected item, and the subscribers act on it.
 */
using System;
using System.Drawing;
using System.Drawing.Design;
using System.Windows.Forms;
using DevExpress.XtraReports.Services;
using DevExpress.XtraReports.Native;
using DevExpress.XtraReports.UI;

namespace DevExpress.XtraReports.UserDesigner
{
	public class LibraryExplorerTreeView : TreeView
	{
		/// <summary>
		/// Set only while an edit is in progress: ShowEditor creates it lazily, and HideEditor
		/// disposes it and sets it back to null.
		/// </summary>
		TextBoxEditor editorTextBox;

		public event ReportLibraryItemEventHandler OpeningLibraryItem;
		public event ReportLibraryItemEventHandler RemovingLibraryItem;

		public TreeNode RootLibraryNode {
			// AddNewNode reads this property, so CreateRootNode must run before any item is added.
			get { return Nodes.Count > 0 ? Nodes[0] : null; }
		}

		ReportLibraryManager reportLibraryManager;
		public ReportLibraryManager ReportLibraryManager {
			get { return reportLibraryManager; }
			set { reportLibraryManager = value; }
		}

		public LibraryItemNode SelectedLibraryItemNode {
			get { return SelectedNode != null && SelectedNode is LibraryItemNode ? (LibraryItemNode)SelectedNode : null; }
		}

		public ReportLibraryItem SelectedReportLibraryItem {
			get { return SelectedLibraryItemNode != null ? SelectedLibraryItemNode.LibraryItem : null; }
		}

		public LibraryExplorerTreeView() :
			base()
		{
			this.InitializeComponent();
			// The whole control is bold, but the root node is set back to Regular and item nodes
			// clone the root's font, so labels start regular.
			this.Font = new Font(this.Font.FontFamily, this.Font.Size, FontStyle.Bold);
		}

		public TreeNode CreateRootNode() {
			TreeNode rootNode = new TreeNode("Library");
			rootNode.NodeFont = new Font(this.Font.FontFamily, this.Font.Size, FontStyle.Regular);
			Nodes.Add(rootNode);
			return rootNode;
		}

		public LibraryItemNode AddNewNode(ReportLibraryItem libraryItem) {
			LibraryItemNode itemNode = new LibraryItemNode(libraryItem);
			RootLibraryNode.Nodes.Add(itemNode);
			// Each item gets its own copy of the root's font, so SetBoldFont on one node does not
			// touch the others.
			itemNode.NodeFont = (Font)RootLibraryNode.NodeFont.Clone();
			return itemNode;
		}

		private void InitializeComponent() {
			this.SuspendLayout();
			this.ShowNodeToolTips = true;
			this.ResumeLayout(false);
		}

		/// <summary>
		/// While the editor is visible, every key goes to the base class, so F2, Return, Escape and
		/// Delete reach the text box. Handled keys return true even when no item is selected, so
		/// they are consumed either way.
		/// </summary>
		protected override bool ProcessCmdKey(ref Message msg, Keys keyData) {
			bool res = false;

			if(!this.IsEditorShown())
				switch(keyData) {
					case Keys.F2:
						if(SelectedLibraryItemNode != null)
							ShowEditor(SelectedLibraryItemNode);
						res = true;
						break;
					case Keys.Return:
						RaiseOpeningLibraryItem();
						res = true;
						break;
					case Keys.Escape:
						HideEditor();
						res = true;
						break;
					case Keys.Delete:
						RaiseRemovingLibraryItem();
						res = true;
						break;
					case Keys.F1:
						// This type gives the topic
						// "DevExpress_XtraReports_UserDesigner_LibraryExplorerTreeView.htm"; a '+'
						// from a nested type name also becomes '_'.
						string topicName = this.GetType().FullName.Replace('.', '_') + ".htm";
						topicName = topicName.Replace('+', '_');
						System.Reflection.Assembly thisExe;
						thisExe = System.Reflection.Assembly.GetEntryAssembly();
						System.IO.FileInfo file = new System.IO.FileInfo(thisExe.Location);
						string chmFile = System.IO.Path.Combine(file.DirectoryName, "ClarionRW.chm");
						// Help opens only when the file sits beside the entry assembly; otherwise
						// F1 is swallowed silently.
						if(System.IO.File.Exists(chmFile))
							Help.ShowHelp(this, chmFile, HelpNavigator.Topic, topicName);
						res = true;
						break;
					default:
						res = base.ProcessCmdKey(ref msg, keyData);
						break;
				}
			else
				res = base.ProcessCmdKey(ref msg, keyData);
			return res;
		}

		TextBoxEditor CreateEditingTextBox() {
			TextBoxEditor textBoxEditor = new TextBoxEditor();
			textBoxEditor.Parent = this;
			textBoxEditor.AcceptEditing += new System.EventHandler(textBox_AcceptEditing);
			textBoxEditor.CancelEditing += new System.EventHandler(textBox_CancelEditing);
			textBoxEditor.Font = LibraryExplorerTreeViewHelper.SetBoldFont(this.Font, false);
			return textBoxEditor;
		}

		void textBox_CancelEditing(object sender, EventArgs e) {
			HideEditor();
		}

		void textBox_AcceptEditing(object sender, EventArgs e) {
			AcceptChanges();
		}

		public void BeginEditNode(TreeNode node) {
			SelectedNode = node;
			if(node is LibraryItemNode)
				ShowEditor((LibraryItemNode)node);
		}

		private void ShowEditor(LibraryItemNode editingNode) {
			if(editorTextBox == null)
				editorTextBox = CreateEditingTextBox();
			editorTextBox.Item = editingNode.LibraryItem;
			editorTextBox.Location = editingNode.Bounds.Location;
			// The editor stretches from the node's left edge to the control's right edge, less 2
			// pixels.
			editorTextBox.Width = this.Width - editingNode.Bounds.Location.X - 2;
			editorTextBox.Visible = true;
			editorTextBox.Select();
			editorTextBox.Focus();
		}

		private void HideEditor() {
			if(editorTextBox != null) {
				editorTextBox.Visible = false;
				// The editor is disposed rather than hidden, so the next ShowEditor builds a new
				// one.
				editorTextBox.Dispose();
				editorTextBox = null;
			}
			// Focus returns to the tree so its key handling works again.
			this.Focus();
		}

		bool AcceptChanges() {
			if(IsEditorShown()) {
				// The editor applies its changes before HideEditor disposes it, so this order is
				// required.
				editorTextBox.AcceptChanges();
				HideEditor();
			}
			return true;
		}

		private bool IsEditorShown() {
			return editorTextBox != null && editorTextBox.Visible;
		}

		protected override void Dispose(bool disposing) {
			base.Dispose(disposing);
			if(disposing && editorTextBox != null)
				editorTextBox.Dispose();
		}

		public void EditSelectedReportName() {
			if(SelectedLibraryItemNode != null)
				ShowEditor(SelectedLibraryItemNode);
		}

		/// <summary>
		/// A click on empty space sets SelectedNode to null, which clears the selection.
		/// </summary>
		protected override void OnMouseDown(MouseEventArgs e) {
			base.OnMouseDown(e);
			TreeNode node = this.GetNodeAt(e.X, e.Y);
			SelectedNode = node;
		}

		protected override void OnMouseUp(MouseEventArgs e) {
			base.OnMouseUp(e);
			// Releasing any mouse button commits an edit that is in progress.
			AcceptChanges();
		}

		private void RaiseOpeningLibraryItem() {
			// Nothing is raised when the root node is selected or no node is selected.
			if(SelectedLibraryItemNode != null)
				OnOpeningLibraryItem(new ReportLibraryItemEventArgs(SelectedReportLibraryItem));
		}
		protected void OnOpeningLibraryItem(ReportLibraryItemEventArgs eventArgs) {
			if (OpeningLibraryItem != null) {
				OpeningLibraryItem(this, eventArgs);
			}
		}

		private void RaiseRemovingLibraryItem() {
			if(SelectedLibraryItemNode != null)
				OnRemovingLibraryItem(new ReportLibraryItemEventArgs(SelectedReportLibraryItem));
		}
		protected void OnRemovingLibraryItem(ReportLibraryItemEventArgs eventArgs) {
			if (RemovingLibraryItem != null) {
				RemovingLibraryItem(this, eventArgs);
			}
		}
	}
}
