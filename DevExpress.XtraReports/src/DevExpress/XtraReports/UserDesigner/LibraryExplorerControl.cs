/*
 * A Windows Forms user control that shows the report library of a ReportLibraryManager as a tree
 * and lets the user open, remove, rename, copy, paste and add reports through a context menu, a
 * double-click or events raised by the tree. Assigning ReportLibraryManager subscribes to its
 * library and collection change events, and each of them rebuilds the whole tree through
 * BuildNodes. Opening goes through OpenItem, which asks the manager to open the item in the editor
 * and then records it as the opened item so its node is drawn bold. A selection change pushes the
 * selected item into the manager's property grid, and the context menu's items are shown or hidden
 * again each time it opens.
 */
#region Using directives
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using DevExpress.XtraReports.UI;
using DevExpress.XtraReports.Design;
using System.IO;
using DevExpress.XtraReports.Design.Commands;
using DevExpress.XtraEditors;
using System.Reflection;
using System.ComponentModel;
using DevExpress.XtraReports.Wizard;
using System.Drawing;
#endregion

namespace DevExpress.XtraReports.UserDesigner
{
    public class LibraryExplorerControl : UserControl, IDesignControl {
        LibraryExplorerTreeView treeView;
        /// <summary>
        /// The item last opened without error; its node, when present in the tree, is the one drawn
        /// in bold.
        /// </summary>
        ReportLibraryItem openedItem;
        ReportLibraryItem OpenedItem {
            get { return openedItem; }
            // Skips work when the same item is assigned again, otherwise removes bold from the old
            // node before bolding the new one; either lookup yields null for a null item or an
            // item with no node, and that step is then skipped.
            set {
                if(openedItem != value) {
                    LibraryItemNode pastNode = GetNodeByLibraryItem(openedItem);
                    if(pastNode != null)
                        pastNode.SetBoldFont(false);
                    openedItem = value;
                    LibraryItemNode node = GetNodeByLibraryItem(openedItem);
                    if(node != null)
                        node.SetBoldFont(true);
                }
            }
        }

        ReportLibraryManager reportLibraryManager;
        public ReportLibraryManager ReportLibraryManager {
            get { return reportLibraryManager; }
            set {
                // The old manager is unsubscribed before the switch so its events stop rebuilding
                // this tree, and the equality check keeps the same manager from being subscribed
                // twice.
                if(value != reportLibraryManager) {
                    if(reportLibraryManager != null) {
                        reportLibraryManager.ReportLibraryChanged -= new EventHandler(reportLibraryManager_ReportLibraryChanged);
                        reportLibraryManager.ReportCollectionChanged -= new EventHandler(reportLibraryManager_ReportCollectionChanged);
                    }
                    reportLibraryManager = value;
                    if(reportLibraryManager != null) {
                        reportLibraryManager.ReportLibraryChanged += new EventHandler(reportLibraryManager_ReportLibraryChanged);
                        reportLibraryManager.ReportCollectionChanged += new EventHandler(reportLibraryManager_ReportCollectionChanged);
                    }
                }
            }
        }
        void reportLibraryManager_ReportCollectionChanged(object sender, EventArgs e) {
            BuildNodes();
        }
        void reportLibraryManager_ReportLibraryChanged(object sender, EventArgs e) {
            BuildNodes();
        }
        XRDesignPanel xrDesignPanel;
        public XRDesignPanel XRDesignPanel {
            get { return xrDesignPanel; }
            set { xrDesignPanel = value; }
        }

        /// <summary>
        /// InitializeComponent must run first because InitializeControls assigns contextMenu, which
        /// is only created there.
        /// </summary>
        public LibraryExplorerControl() {
            InitializeComponent();
            InitializeControls();
        }

        /// <summary>
        /// The tree is built in code rather than by the designer, filled into the whole control,
        /// and its selection, double-click, open and remove events are routed to the same paths the
        /// menu uses.
        /// </summary>
        private void InitializeControls() {
            treeView = new LibraryExplorerTreeView();
            treeView.Name = "libraryExplorerTreeView1";
            treeView.Dock = DockStyle.Fill;
            Controls.Add(treeView);
            treeView.AfterSelect += new TreeViewEventHandler(treeView_AfterSelect);
            treeView.DoubleClick += new EventHandler(treeView_DoubleClick);
            treeView.OpeningLibraryItem += new ReportLibraryItemEventHandler(treeView_OpeningLibraryItem);
            treeView.RemovingLibraryItem += new ReportLibraryItemEventHandler(treeView_RemovingLibraryItem);
            ContextMenuStrip = contextMenu;
        }


        /// <summary>
        /// Clears and recreates the tree from scratch, adding one child of the root per library
        /// item in the library's order; with no manager or no library only the empty root is left,
        /// and the root is expanded so the items are visible.
        /// </summary>
        public void BuildNodes() {
            treeView.Nodes.Clear();
            treeView.CreateRootNode();
            if(this.ReportLibraryManager != null && this.ReportLibraryManager.ReportLibrary != null) {
                foreach(ReportLibraryItem item in this.ReportLibraryManager.ReportLibrary.LibraryItems) {
                    treeView.AddNewNode(item);
                }
            }
            treeView.RootLibraryNode.Expand();
            SetVisibleButtons();
        }
        
        /// <summary>
        /// Searches only the root's direct children, comparing items with ==, so a null item or an
        /// item with no node yields null.
        /// </summary>
        private LibraryItemNode GetNodeByLibraryItem(ReportLibraryItem item) {
            if(item != null)
                foreach(LibraryItemNode node in treeView.RootLibraryNode.Nodes)
                    if(node.LibraryItem == item)
                        return node;
            return null;
        }
        /// <summary>
        /// Does nothing when the item has no node; otherwise selects it, which raises AfterSelect,
        /// and gives the tree the focus.
        /// </summary>
        public void SelectReportLibraryItem(DevExpress.XtraReports.UI.ReportLibraryItem item) {
            LibraryItemNode node = GetNodeByLibraryItem(item);
            if(node != null) {
                treeView.SelectedNode = node;
                treeView.Focus();
            }
        }

        /// <summary>
        /// Starts label editing on the item's node so the user can rename it; an item with no node
        /// is ignored.
        /// </summary>
        public void StartEditItemName(ReportLibraryItem item) {
            LibraryItemNode node = GetNodeByLibraryItem(item);
            if(node != null)
                treeView.BeginEditNode(node);
        }

        void treeView_RemovingLibraryItem(object sender, ReportLibraryItemEventArgs eventArgs) {
            RemoveItem(eventArgs.LibraryItem);
        }
        void treeView_OpeningLibraryItem(object sender, ReportLibraryItemEventArgs eventArgs) {
            OpenItem(eventArgs.LibraryItem);
        }

        void treeView_DoubleClick(object sender, EventArgs e) {
            OpenSelectedItem();
        }

        /// <summary>
        /// The as cast yields null for any node that is not a LibraryItemNode, and the property
        /// grid is then left unchanged.
        /// </summary>
        void treeView_AfterSelect(object sender, TreeViewEventArgs e) {
            SelectLibraryItemInPropertyGrid(e.Node as LibraryItemNode);
            SetVisibleButtons();
        }

        private void buttonsPanel_OpenReportLabelClick(object sender, EventArgs e) {
            OpenSelectedItem();
        }

        private void buttonsPanel_RemoveReportLabelClick(object sender, EventArgs e) {
            RemoveSelectedItem();
        }

        /// <summary>
        /// New reports are added through the design panel held by the manager.
        /// </summary>
        private void buttonsPanel_AddReportLabelClick(object sender, EventArgs e) {
            ReportLibraryManager.XRDesignPanel.AddNewReportToLibrary();
        }

        private void openToolStripMenuItem_Click(object sender, EventArgs e) {
            OpenSelectedItem();
        }

        private void removeToolStripMenuItem_Click(object sender, EventArgs e) {
            RemoveSelectedItem();
        }

        private void renameToolStripMenuItem_Click(object sender, EventArgs e) {
            treeView.EditSelectedReportName();
        }

        private void addNewToolStripMenuItem_Click(object sender, EventArgs e) {
            ReportLibraryManager.XRDesignPanel.AddNewReportToLibrary();
        }

        private void addWithWizardToolStripMenuItem_Click(object sender, EventArgs e) {
            ReportLibraryManager.XRDesignPanel.AddNewReportToLibraryWithWizard();
        }

        private void addExistingToolStripMenuItem_Click(object sender, EventArgs e) {
            ReportLibraryManager.XRDesignPanel.AddExistingReportToLibrary();
        }

        /// <summary>
        /// Menu visibility is recomputed just before the menu appears, so it reflects the current
        /// selection, library and clipboard.
        /// </summary>
        private void contextMenu_Opening(object sender, CancelEventArgs e) {
            SetMenuItemsVisibility();
        }

        private void newLibraryToolStripMenuItem_Click(object sender, EventArgs e) {
            ReportLibraryManager.XRDesignPanel.NewReportLibrary();
        }

        private void openLibraryToolStripMenuItem_Click(object sender, EventArgs e) {
            ReportLibraryManager.XRDesignPanel.OpenReportLibraryFile();
        }

        private void saveLibraryToolStripMenuItem_Click(object sender, EventArgs e) {
            ReportLibraryManager.XRDesignPanel.SaveReportLibrary();
        }

        private void SelectLibraryItemInPropertyGrid(LibraryItemNode node) {
            if(node != null)
                this.ReportLibraryManager.ShowObjectInPropertyGrid(node.LibraryItem);
        }
        
        public void SelectCurrentLibraryItemInPropertyGrid() {
            if(treeView.SelectedLibraryItemNode != null)
                SelectLibraryItemInPropertyGrid(treeView.SelectedLibraryItemNode);
        }

        /// <summary>
        /// Opens nothing when no report item is selected.
        /// </summary>
        public void OpenSelectedItem() {
            if(treeView.SelectedReportLibraryItem != null)
                OpenItem(treeView.SelectedReportLibraryItem);
        }
        /// <summary>
        /// OpenedItem is only updated after the manager opens the item without throwing; on an
        /// exception its message is shown and the bold node stays where it was.
        /// </summary>
        private void OpenItem(ReportLibraryItem item) {
            try {
                ReportLibraryManager.OpenLibraryItemInEditor(item);
                this.OpenedItem = item;
            }
            catch(Exception ex) {
                XtraMessageBox.Show(ex.Message, "Error on opening report", MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
        }
        private void RemoveSelectedItem() {
            if(treeView.SelectedReportLibraryItem != null)
                RemoveItem(treeView.SelectedReportLibraryItem);
        }
        /// <summary>
        /// The item is removed only when the user answers Yes; any other answer leaves the library
        /// unchanged.
        /// </summary>
        private void RemoveItem(ReportLibraryItem item) {
            if(XtraMessageBox.Show("Do you want to remove the report from the library?", "Removing",
               MessageBoxButtons.YesNo, MessageBoxIcon.Warning) == DialogResult.Yes)
                ReportLibraryManager.RemoveReport(item);
        }

        protected override void OnGotFocus(EventArgs e) {
            base.OnGotFocus(e);
        }
        private void SetVisibleButtons() {
        }

        /// <summary>
        /// Example: library loaded and a report selected shows Open, Remove, Rename and Copy and
        /// hides the rest; library loaded and nothing selected shows the add items, Paste, the
        /// separator and the three library items, with Paste enabled only when the clipboard holds
        /// a report; no library shows only the library items, with Save disabled.
        /// </summary>
        void SetMenuItemsVisibility() {
            bool isReportLibExists = ReportLibraryManager.ReportLibrary != null;
            bool isClipboardExist = ReportLibraryManager.IsReportInClipboard();
            bool isNodeSelected = treeView.SelectedReportLibraryItem != null;

            bool isObjectVisible = isReportLibExists && isNodeSelected;
            // Any selection that is not a report item, including none, counts as the root being
            // selected.
            bool isRootNodeSelected = !isNodeSelected;

            openToolStripMenuItem.Visible = isObjectVisible;
            removeToolStripMenuItem.Visible = isObjectVisible;
            renameToolStripMenuItem.Visible = isObjectVisible;
            copyReportToolStripMenuItem.Visible = isObjectVisible;

            addNewToolStripMenuItem.Visible = isRootNodeSelected && isReportLibExists;
            addWithWizardToolStripMenuItem.Visible = isRootNodeSelected && isReportLibExists;
            addExistingToolStripMenuItem.Visible = isRootNodeSelected && isReportLibExists;
            pasteReportToolStripMenuItem.Visible = isRootNodeSelected && isReportLibExists;
            pasteReportToolStripMenuItem.Enabled = isClipboardExist;
            toolStripSeparator2.Visible = isRootNodeSelected && isReportLibExists;

            saveLibraryToolStripMenuItem.Visible = isRootNodeSelected;
            openLibraryToolStripMenuItem.Visible = isRootNodeSelected;
            newLibraryToolStripMenuItem.Visible = isRootNodeSelected;

            saveLibraryToolStripMenuItem.Enabled = isReportLibExists;


        }

        #region Help Topic
        /// <summary>
        /// F1 opens a help topic named after the runtime type, with '.' and the nested-type '+'
        /// replaced by '_'; for example DevExpress.XtraReports.UserDesigner.LibraryExplorerControl
        /// becomes DevExpress_XtraReports_UserDesigner_LibraryExplorerControl.htm.
        /// </summary>
        protected override bool ProcessCmdKey(ref Message msg, Keys keyData) {
            if(keyData == Keys.F1) {
                string topic = GetType().FullName.Replace('.', '_') + ".htm";
                topic = topic.Replace('+', '_');

                Assembly assm = Assembly.GetEntryAssembly();
                FileInfo fi = new FileInfo(assm.Location);

                // The help file is looked for in the entry assembly's folder, and F1 is reported
                // as handled even when the file is missing.
                string filename = Path.Combine(fi.DirectoryName, "ClarionRW.chm");
                if(File.Exists(filename))
                    Help.ShowHelp(this, filename, HelpNavigator.Topic, topic);
                return true;
            }
            return base.ProcessCmdKey(ref msg, keyData);
        }
        #endregion
        /// <summary>
        /// Paste is only enabled by SetMenuItemsVisibility when the manager reports a report on the
        /// clipboard.
        /// </summary>
        private void pasteReportToolStripMenuItem_Click(object sender, EventArgs e) {
            ReportLibraryManager.PasteReport();
        }
        /// <summary>
        /// Copies nothing when no report item is selected.
        /// </summary>
        private void CopySelectedItem() {
            if(treeView.SelectedReportLibraryItem != null)
                ReportLibraryManager.CopyReport(treeView.SelectedReportLibraryItem);
        }
        private void copyReportToolStripMenuItem_Click(object sender, EventArgs e) {
            CopySelectedItem();
        }

        #region Component Designer generated code
        private IContainer components = null;
        private ContextMenuStrip contextMenu;
        private ToolStripMenuItem openToolStripMenuItem;
        private ToolStripMenuItem removeToolStripMenuItem;
        private ToolStripMenuItem renameToolStripMenuItem;
        private ToolStripSeparator toolStripSeparator1;
        private ToolStripMenuItem addNewToolStripMenuItem;
        private ToolStripMenuItem addWithWizardToolStripMenuItem;
        private ToolStripMenuItem addExistingToolStripMenuItem;
        private ToolStripSeparator toolStripSeparator2;
        private ToolStripMenuItem saveLibraryToolStripMenuItem;
        private ToolStripMenuItem openLibraryToolStripMenuItem;
        private ToolStripMenuItem newLibraryToolStripMenuItem;
        private ToolStripMenuItem copyReportToolStripMenuItem;
        private ToolStripMenuItem pasteReportToolStripMenuItem;

        /// <summary>
        /// Disposing components also disposes the context menu, since it was created with that
        /// container.
        /// </summary>
        protected override void Dispose(bool disposing) {
            if(disposing && (components != null))
                components.Dispose();
            base.Dispose(disposing);
        }

        /// <summary>
        /// The order of the AddRange call sets the order of the menu; toolStripSeparator1 starts
        /// hidden and SetMenuItemsVisibility does not change it.
        /// </summary>
        private void InitializeComponent() {
            this.components = new Container();
            ComponentResourceManager resources = new ComponentResourceManager(typeof(LibraryExplorerControl));
            this.contextMenu = new ContextMenuStrip(this.components);
            this.openToolStripMenuItem = new ToolStripMenuItem();
            this.removeToolStripMenuItem = new ToolStripMenuItem();
            this.renameToolStripMenuItem = new ToolStripMenuItem();
            this.toolStripSeparator1 = new ToolStripSeparator();
            this.addNewToolStripMenuItem = new ToolStripMenuItem();
            this.addWithWizardToolStripMenuItem = new ToolStripMenuItem();
            this.addExistingToolStripMenuItem = new ToolStripMenuItem();
            this.toolStripSeparator2 = new ToolStripSeparator();
            this.saveLibraryToolStripMenuItem = new ToolStripMenuItem();
            this.openLibraryToolStripMenuItem = new ToolStripMenuItem();
            this.newLibraryToolStripMenuItem = new ToolStripMenuItem();
            this.copyReportToolStripMenuItem = new ToolStripMenuItem();
            this.pasteReportToolStripMenuItem = new ToolStripMenuItem();
            this.contextMenu.SuspendLayout();
            this.SuspendLayout();
            // 
            // contextMenu
            // 
            this.contextMenu.Items.AddRange(new ToolStripItem[] {
                this.openToolStripMenuItem,
                this.removeToolStripMenuItem,
                this.renameToolStripMenuItem,
                this.copyReportToolStripMenuItem,
                this.toolStripSeparator1,
                this.addNewToolStripMenuItem,
                this.addWithWizardToolStripMenuItem,
                this.addExistingToolStripMenuItem,
                this.pasteReportToolStripMenuItem,
                this.toolStripSeparator2,
                this.saveLibraryToolStripMenuItem,
                this.openLibraryToolStripMenuItem,
                this.newLibraryToolStripMenuItem});
            this.contextMenu.Name = "contextMenu";
            this.contextMenu.Size = new Size(162, 280);
            this.contextMenu.Opening += new CancelEventHandler(this.contextMenu_Opening);
            // 
            // openToolStripMenuItem
            // 
            this.openToolStripMenuItem.Name = "openToolStripMenuItem";
            this.openToolStripMenuItem.ShowShortcutKeys = false;
            this.openToolStripMenuItem.Size = new Size(161, 22);
            this.openToolStripMenuItem.Text = "Open";
            this.openToolStripMenuItem.Click += new EventHandler(this.openToolStripMenuItem_Click);
            // 
            // removeToolStripMenuItem
            // 
            this.removeToolStripMenuItem.Image = ((Image)(resources.GetObject("removeToolStripMenuItem.Image")));
            this.removeToolStripMenuItem.Name = "removeToolStripMenuItem";
            this.removeToolStripMenuItem.Size = new Size(161, 22);
            this.removeToolStripMenuItem.Text = "Remove";
            this.removeToolStripMenuItem.Click += new EventHandler(this.removeToolStripMenuItem_Click);
            // 
            // renameToolStripMenuItem
            // 
            this.renameToolStripMenuItem.Name = "renameToolStripMenuItem";
            this.renameToolStripMenuItem.Size = new Size(161, 22);
            this.renameToolStripMenuItem.Text = "Rename";
            this.renameToolStripMenuItem.Click += new EventHandler(this.renameToolStripMenuItem_Click);
            // 
            // toolStripSeparator1
            // 
            this.toolStripSeparator1.Name = "toolStripSeparator1";
            this.toolStripSeparator1.Size = new Size(158, 6);
            this.toolStripSeparator1.Visible = false;
            // 
            // addNewToolStripMenuItem
            // 
            this.addNewToolStripMenuItem.Image = ((Image)(resources.GetObject("addNewToolStripMenuItem.Image")));
            this.addNewToolStripMenuItem.Name = "addNewToolStripMenuItem";
            this.addNewToolStripMenuItem.Size = new Size(161, 22);
            this.addNewToolStripMenuItem.Text = "Add new report";
            this.addNewToolStripMenuItem.Click += new EventHandler(this.addNewToolStripMenuItem_Click);
            // 
            // addWithWizardToolStripMenuItem
            // 
            this.addWithWizardToolStripMenuItem.Image = ((Image)(resources.GetObject("addWithWizardToolStripMenuItem.Image")));
            this.addWithWizardToolStripMenuItem.Name = "addWithWizardToolStripMenuItem";
            this.addWithWizardToolStripMenuItem.Size = new Size(161, 22);
            this.addWithWizardToolStripMenuItem.Text = "Add with wizard";
            this.addWithWizardToolStripMenuItem.Click += new EventHandler(this.addWithWizardToolStripMenuItem_Click);
            // 
            // addExistingToolStripMenuItem
            // 
            this.addExistingToolStripMenuItem.Image = ((Image)(resources.GetObject("addExistingToolStripMenuItem.Image")));
            this.addExistingToolStripMenuItem.Name = "addExistingToolStripMenuItem";
            this.addExistingToolStripMenuItem.Size = new Size(161, 22);
            this.addExistingToolStripMenuItem.Text = "Add Existing";
            this.addExistingToolStripMenuItem.Click += new EventHandler(this.addExistingToolStripMenuItem_Click);
            // 
            // toolStripSeparator2
            // 
            this.toolStripSeparator2.Name = "toolStripSeparator2";
            this.toolStripSeparator2.Size = new Size(158, 6);
            // 
            // saveLibraryToolStripMenuItem
            // 
            this.saveLibraryToolStripMenuItem.Image = ((Image)(resources.GetObject("saveLibraryToolStripMenuItem.Image")));
            this.saveLibraryToolStripMenuItem.Name = "saveLibraryToolStripMenuItem";
            this.saveLibraryToolStripMenuItem.Size = new Size(161, 22);
            this.saveLibraryToolStripMenuItem.Text = "Save Library";
            this.saveLibraryToolStripMenuItem.Click += new EventHandler(this.saveLibraryToolStripMenuItem_Click);
            // 
            // openLibraryToolStripMenuItem
            // 
            this.openLibraryToolStripMenuItem.Image = ((Image)(resources.GetObject("openLibraryToolStripMenuItem.Image")));
            this.openLibraryToolStripMenuItem.Name = "openLibraryToolStripMenuItem";
            this.openLibraryToolStripMenuItem.Size = new Size(161, 22);
            this.openLibraryToolStripMenuItem.Text = "Open Library";
            this.openLibraryToolStripMenuItem.Click += new EventHandler(this.openLibraryToolStripMenuItem_Click);
            // 
            // newLibraryToolStripMenuItem
            // 
            this.newLibraryToolStripMenuItem.Image = ((Image)(resources.GetObject("newLibraryToolStripMenuItem.Image")));
            this.newLibraryToolStripMenuItem.Name = "newLibraryToolStripMenuItem";
            this.newLibraryToolStripMenuItem.Size = new Size(161, 22);
            this.newLibraryToolStripMenuItem.Text = "New Library";
            this.newLibraryToolStripMenuItem.Click += new EventHandler(this.newLibraryToolStripMenuItem_Click);
            // 
            // copyReportToolStripMenuItem
            // 
            this.copyReportToolStripMenuItem.Name = "copyReportToolStripMenuItem";
            this.copyReportToolStripMenuItem.Size = new Size(161, 22);
            this.copyReportToolStripMenuItem.Text = "Copy Report";
            this.copyReportToolStripMenuItem.Click += new EventHandler(this.copyReportToolStripMenuItem_Click);
            // 
            // pasteReportToolStripMenuItem
            // 
            this.pasteReportToolStripMenuItem.Name = "pasteReportToolStripMenuItem";
            this.pasteReportToolStripMenuItem.Size = new Size(161, 22);
            this.pasteReportToolStripMenuItem.Text = "Paste Report";
            this.pasteReportToolStripMenuItem.Click += new EventHandler(this.pasteReportToolStripMenuItem_Click);
            // 
            // LibraryExplorerControl
            // 
            this.AutoScaleDimensions = new SizeF(6F, 13F);
            this.AutoScaleMode = AutoScaleMode.Font;
            this.Name = "LibraryExplorerControl";
            this.Size = new Size(256, 262);
            this.contextMenu.ResumeLayout(false);
            this.ResumeLayout(false);
        }
        #endregion
    }
}
