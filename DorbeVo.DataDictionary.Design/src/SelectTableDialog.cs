/*
 * Lets the user pick a table from a data dictionary in a modal dialog. The static Select and
 * SelectJoin methods create the dialog and call Init to store the parent table and build the tree
 * models. They then show it, either directly or through an editor service, and read the result
 * from the selection properties after it closes. Picking in the Related Tables tree sets the
 * chosen relation, picking in the Tables tree sets the chosen table, and each pick clears the
 * other. Init must run before showing, because the Load and Shown handlers read what it set.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Runtime.CompilerServices;
using System.Windows.Forms;
using System.Windows.Forms.Design;

using DorbeVo.DataDictionary;

namespace DorbeVo.DataDictionary.Design
{
    public class SelectTableDialog : Form
    {
        /// <summary>
        /// Null means the dialog lists plain tables only.
        /// </summary>
        private ITable _ParentTable;

        /// <summary>
        /// Relation chosen in the Related Tables tree. Its selection handler sets it, and a Tables
        /// selection or Cancel clears it.
        /// </summary>
        private IRelation _RelationSelected;

        /// <summary>
        /// Plain table chosen in the Tables tree. Init also stores the caller's preselected table
        /// here, and Load uses it to find the node to select.
        /// </summary>
        private ITable _TableSelected;

        /// <summary>
        /// Designer container. Dispose releases it only when it is not null.
        /// </summary>
        private System.ComponentModel.IContainer components = null;
        private System.Windows.Forms.Button _CancelButton;
        private System.Windows.Forms.Button _SelectButton;
        private System.Windows.Forms.TabControl TabControl;
        private System.Windows.Forms.TabPage RelatedTablesTab;
        private System.Windows.Forms.TabPage TablesTab;
        private Aga.Controls.Tree.TreeViewAdv RelatedTablesTreeViewAdv;
        private Aga.Controls.Tree.TreeViewAdv TablesTreeViewAdv;
        private Aga.Controls.Tree.NodeControls.NodeIcon RelationNodeIcon;
        private Aga.Controls.Tree.NodeControls.NodeTextBox RelationNodeTextBox;
        private Aga.Controls.Tree.NodeControls.NodeIcon TableNodeIcon;
        private Aga.Controls.Tree.NodeControls.NodeTextBox TableNodeTextBox;
        private Aga.Controls.Tree.NodeControls.NodeIcon RelationNodeIconFileType;
        /// <summary>
        /// In InitializeComponent, locator1 is bound to the Tables tree and locator2 to the Related
        /// Tables tree as their TreeToSearch.
        /// </summary>
        private Aga.Controls.Tree.Locator locator2;
        private Aga.Controls.Tree.Locator locator1;

        /// <summary>
        /// Table at the far end of the selected relation, seen from the parent. If the relation is
        /// one-to-many from the parent's side, that table is Relation; otherwise it is Table. It is
        /// null unless both a relation and a parent are set.
        /// </summary>
        private ITable _RelatedTableSelected
        {
            get
            {
                if (this._RelationSelected != null && this._ParentTable != null)
                {
                    if (!this._RelationSelected.IsOneToMany(this._ParentTable))
                    {
                        return this._RelationSelected.Table;
                    }
                    return this._RelationSelected.Relation;
                }
                return null;
            }
        }

        /// <summary>
        /// Read by SelectJoin after the dialog closes, to get the relation's keys and column links.
        /// </summary>
        private IRelation RelationSelected
        {
            get { return _RelationSelected; }
        }

        /// <summary>
        /// Builds the controls only. Both tree models stay null and the relation value handlers
        /// stay unwired until Init runs.
        /// </summary>
        public SelectTableDialog()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Accepts even with nothing chosen. In that case callers read null from
        /// DialogResultSelected.
        /// </summary>
        private void SelectButton_Click(object sender, EventArgs e)
        {
            // The static Select methods check for OK once ShowDialog returns and then read
            // DialogResultSelected.
            DialogResult = DialogResult.OK;
            base.Close();
        }

        /// <summary>
        /// True only when a parent is given, a relation is chosen and no plain table is chosen.
        /// Without a parent this is always false.
        /// </summary>
        public bool IsRelatedTableSelected
        {
            get
            {
                if (this._ParentTable != null)
                {
                    if(_TableSelected != null)
                       return false;
                    return this._RelationSelected != null;
                }
                if (_TableSelected != null)
                {
                    return false;
                }
                return false;
            }
        }

        /// <summary>
        /// A plain table takes precedence over a relation. With no parent, only the Tables tree
        /// counts. The result is null when nothing is chosen.
        /// </summary>
        public ITable DialogResultSelected
        {
            get
            {
                if (this._ParentTable != null)
                {
                    if (_TableSelected != null)
                        return _TableSelected;
                    // Example: with parent P and a chosen relation that is one-to-many from P,
                    // this returns the relation's Relation table; with no relation chosen it
                    // returns null.
                    return this._RelatedTableSelected;
                }
                if (_TableSelected != null)
                    return _TableSelected;
                return null;
            }
        }

        /// <summary>
        /// InitializeComponent also sets _CancelButton.DialogResult to Cancel. After a cancel,
        /// Select returns the caller's selectedFile and SelectJoin returns null.
        /// </summary>
        private void CancelButton_Click(object sender, EventArgs e)
        {
            // Clears both choices, so the selection properties report nothing after a cancel.
            this._RelationSelected = null;
            this._TableSelected = null;
            DialogResult = DialogResult.Cancel;
            base.Close();
        }

        /// <summary>
        /// Shows the dialog directly as a modal window by passing a null editor service.
        /// </summary>
        public static ITable Select(IDataDictionary dct, IView templateSchema, ITable parentFile)
        {
            return Select((System.Windows.Forms.Design.IWindowsFormsEditorService)null, dct, templateSchema, parentFile);
        }

        /// <summary>
        /// When the schema has a primary table, it is passed as the preselected table. Otherwise
        /// the dialog opens with no parent, no omitted tables and no source tables.
        /// </summary>
        public static ITable Select(System.Windows.Forms.Design.IWindowsFormsEditorService formHost, IDataDictionary dct, IView templateSchema, ITable parentFile)
        {
            ITable t = null;
            if (templateSchema != null && templateSchema.PrimaryTable != null)
            {

                // Passing a null list means no tables are omitted. The schema's primary table
                // becomes the preselection, and no source list is given.
                List<ITable> list = null;
                t = SelectTableDialog.Select(formHost, dct, parentFile, list, null,templateSchema.PrimaryTable);
            }
            else
            {
                t = SelectTableDialog.Select(dct, null, null, null, null);
            }
            return t;
        }

        /// <summary>
        /// Shows the dialog directly, with no editor service.
        /// </summary>
        public static ViewJoin SelectJoin(IDataDictionary dct, IView templateSchema, ITable parentTable)
        {
            return SelectJoin((System.Windows.Forms.Design.IWindowsFormsEditorService)null, dct, templateSchema, parentTable);
        }

        /// <summary>
        /// Throws on a null dct. Returns null when the schema has no primary table or the dialog is
        /// not confirmed. A relation that is one-to-many from the parent joins by the relation key,
        /// and stays null if that key is missing. Any other relation joins by the table key, or by
        /// the bare table when that key is missing. A plain table always joins by table.
        /// </summary>
        public static ViewJoin SelectJoin(System.Windows.Forms.Design.IWindowsFormsEditorService formHost, IDataDictionary dct, IView templateSchema, ITable parentTable)
        {
            if (dct == null)
            {
                throw new System.ArgumentNullException("dct");
            }
            if (templateSchema != null && templateSchema.PrimaryTable != null)
            {
                // Example: a schema that joins tables A and B, with parent P, passes A, B and P as
                // the omitted tables to Init. Init hands them to the relation model and to the
                // Tables list.
                List<ITable> list = new List<ITable>();
                foreach (ITable item in templateSchema.JoinedTables)
                {
                    list.Add(item);
                }
                // The parent is omitted along with the joined tables, so it is never offered as a
                // join to itself.
                list.Add(parentTable);
                using (SelectTableDialog selectTableDialog = new SelectTableDialog())
                {
                    // No source list and no preselection are passed, so Load falls back to
                    // selecting the first top-level node of the visible tree.
                    selectTableDialog.Init(dct, parentTable, list, null, null);
                    if (formHost == null)
                    {
                        selectTableDialog.ShowDialog();
                    }
                    else
                    {
                        formHost.ShowDialog(selectTableDialog);
                    }
                    // Any other result skips to the final return null once the using block has
                    // disposed the dialog.
                    if (selectTableDialog.DialogResult == DialogResult.OK)
                    {
                        ViewJoin viewJoin = null;
                        // With a parent, this is true only when the relation tree holds the sole
                        // choice, so RelationSelected is non-null inside this branch.
                        if (selectTableDialog.IsRelatedTableSelected)
                        {
                            // Example: parent P with a relation that is one-to-many from P joins
                            // through RelationKey and RelationKeyColumnLinks. If RelationKey is
                            // null, the method returns null even though OK was pressed.
                            if (selectTableDialog.RelationSelected.IsOneToMany(parentTable))
                            {
                                if (selectTableDialog.RelationSelected.RelationKey != null)
                                {
                                    viewJoin = new ViewJoinByKey(selectTableDialog.RelationSelected.RelationKey, selectTableDialog.RelationSelected.RelationKeyColumnLinks);
                                }
                            }
                            else if (selectTableDialog.RelationSelected.TableKey != null)
                            {
                                viewJoin = new ViewJoinByKey(selectTableDialog.RelationSelected.TableKey, selectTableDialog.RelationSelected.TableKeyColumnLinks);
                            }
                            else
                            {
                                // Here the relation is not one-to-many from the parent, so Table
                                // is its far end.
                                viewJoin = new ViewJoinByTable(selectTableDialog.RelationSelected.Table,"");
                            }
                        }
                        else if (selectTableDialog._TableSelected != null)
                        {
                            viewJoin = new ViewJoinByTable(selectTableDialog._TableSelected,"");
                        }
                        // Pressing OK with nothing chosen also reaches this line with viewJoin
                        // still null.
                        return viewJoin;
                    }
                }
            }
            return null;
        }


        /// <summary>
        /// Convenience overload that shows the dialog directly, with no editor service.
        /// </summary>
        public static ITable Select(IDataDictionary dct, ITable parentFile, IEnumerable<ITable> omitedItems, IEnumerable<ITable> sourceItems, ITable selectedFile)
        {
            IWindowsFormsEditorService windowsFormsEditorService = null;
            return SelectTableDialog.Select(windowsFormsEditorService, dct, parentFile, omitedItems, sourceItems, selectedFile);
        }

        /// <summary>
        /// Throws on a null dct. Any result other than OK returns selectedFile unchanged, so
        /// cancelling keeps the caller's current value. When formHost is given, the dialog is shown
        /// through the editor service rather than directly.
        /// </summary>
        public static ITable Select(IWindowsFormsEditorService formHost, IDataDictionary dct, ITable parentFile, IEnumerable<ITable> omitedItems, IEnumerable<ITable> sourceItems, ITable selectedFile)
        {
            if (dct == null)
            {
                throw new ArgumentNullException("dct");
            }
            // Each call creates and disposes its own dialog, so no choice carries over from one
            // call to the next.
            using (SelectTableDialog selectTableDialog = new SelectTableDialog())
            {
                selectTableDialog.Init(dct, parentFile, omitedItems, sourceItems, selectedFile);
                if (formHost == null)
                {
                    selectTableDialog.ShowDialog();
                }
                else
                {
                    formHost.ShowDialog(selectTableDialog);
                }
                // Closing the window from its title bar also gives a result other than OK, so it
                // likewise returns selectedFile.
                if (selectTableDialog.DialogResult != DialogResult.OK)
                {
                    return selectedFile;
                }
                return selectTableDialog.DialogResultSelected;
            }

        }

        /// <summary>
        /// No parent is passed, so only the Tables tab is shown.
        /// </summary>
        public static ITable Select(IWin32Window formHost, IDataDictionary dct, ITable selectedFile)
        {
            if (dct == null)
            {
                throw new ArgumentNullException("dct");
            }
            using (SelectTableDialog selectTableDialog = new SelectTableDialog())
            {
                selectTableDialog.Init(dct, null, null, null, selectedFile);
                // Unlike the editor-service overloads, this passes formHost as the owner, so the
                // CenterParent start position centres the dialog over that window.
                if (formHost != null)
                {
                    selectTableDialog.ShowDialog(formHost);
                }
                else
                {
                    selectTableDialog.ShowDialog();
                }
                if (selectTableDialog.DialogResult != DialogResult.OK)
                {
                    return selectedFile;
                }
                return selectTableDialog.DialogResultSelected;
            }
        }

        /// <summary>
        /// Must run before the form loads, because Load and Shown read _ParentTable and both tree
        /// models. With no parent, the Related Tables tab is removed and the Tables tab lists every
        /// table except the omitted ones.
        /// </summary>
        public void Init(IDataDictionary dct, ITable parentFile, IEnumerable<ITable> omitedItems, IEnumerable<ITable> sourceItems, ITable selectedFile)
        {
            // Stored first because the relation handlers, Load, Shown and both selection
            // properties branch on it.
            this._ParentTable = parentFile;
            this.TableNodeIcon.ValueNeeded += new EventHandler<Aga.Controls.Tree.NodeControls.NodeControlValueEventArgs>(this.TableNodeIcon_ValueNeeded);
            if (this._ParentTable == null)
            {
                // Once this tab is removed, Tables is the only tab left and the three relation
                // value handlers are never wired.
                this.TabControl.TabPages.Remove(this.RelatedTablesTab);
                this.TablesTreeViewAdv.Model = new SelectTableTreeModel(dct, null, omitedItems, sourceItems);
            }
            else
            {
                this.RelationNodeIcon.ValueNeeded += new EventHandler<Aga.Controls.Tree.NodeControls.NodeControlValueEventArgs>(this.RelationNodeIcon_ValueNeeded);
                this.RelationNodeTextBox.ValueNeeded += new EventHandler<Aga.Controls.Tree.NodeControls.NodeControlValueEventArgs>(this.RelationNodeTextBox_ValueNeeded);
                this.RelationNodeIconFileType.ValueNeeded += new EventHandler<Aga.Controls.Tree.NodeControls.NodeControlValueEventArgs>(this.RelationNodeIconFileType_ValueNeeded);
                // The relation model receives only the caller's omitted tables, not the longer
                // list built below for the Tables tree.
                this.RelatedTablesTreeViewAdv.Model = new SelectRelationTreeModel(dct, parentFile, omitedItems);
                // With a parent, the Tables tab also leaves out the parent and each table at the
                // far end of its relations. That way a related table is offered only on the
                // Related Tables tab.
                List<ITable> list = new List<ITable>();
                if (omitedItems != null)
                {
                    list.AddRange(omitedItems);
                }
                list.Add(parentFile);
                foreach (IRelation relation in this._ParentTable.Relations)
                {
                    // Uses the same far-end rule as _RelatedTableSelected, so both tabs agree on
                    // which table a relation stands for.
                    if (relation.IsOneToMany(this._ParentTable))
                    {
                        list.Add(relation.Relation);
                    }
                    else
                    {
                        list.Add(relation.Table);
                    }
                }

                this.TablesTreeViewAdv.Model = new SelectTableTreeModel(dct, null, list, sourceItems);
            }
            // The preselection is applied later, by the Load handler.
            this._TableSelected = selectedFile;
        }

        private void TableNodeIcon_ValueNeeded(object sender, Aga.Controls.Tree.NodeControls.NodeControlValueEventArgs e)
        {
            ITable table = e.Node.Tag as ITable;
        }

        /// <summary>
        /// Shows the name of the far-end table for relation nodes. Any other node gets empty text.
        /// </summary>
        private void RelationNodeTextBox_ValueNeeded(object sender, Aga.Controls.Tree.NodeControls.NodeControlValueEventArgs e)
        {
            // The cast is safe to dereference here because Init wires this handler only when a
            // parent exists, and in that case it also sets a SelectRelationTreeModel.
            ITable parentTable = (this.RelatedTablesTreeViewAdv.Model as SelectRelationTreeModel).ParentTable;
            if (e.Node.Tag is IRelation)
            {
                IRelation relation = e.Node.Tag as IRelation;
                // Example: for a relation that is one-to-many from the parent, the node shows the
                // Relation table's name; otherwise it shows the Table's name.
                if (relation.IsOneToMany(parentTable))
                {
                    e.Value = relation.Relation.Name;
                    return;
                }
                e.Value = relation.Table.Name;
                return;

            }
            e.Value = "";
        }

        private void RelationNodeIconFileType_ValueNeeded(object sender, Aga.Controls.Tree.NodeControls.NodeControlValueEventArgs e)
        {
            ITable parentTable = (this.RelatedTablesTreeViewAdv.Model as SelectRelationTreeModel).ParentTable;
            if (e.Node.Tag is IRelation)
            {
                IRelation relation = e.Node.Tag as IRelation;
                if (parentTable == relation.Table)
                {
                    return;
                }
            }
            else
            {
                e.Value = "";
            }
        }

        private void RelationNodeIcon_ValueNeeded(object sender, Aga.Controls.Tree.NodeControls.NodeControlValueEventArgs e)
        {
            ITable parentTable = (this.RelatedTablesTreeViewAdv.Model as SelectRelationTreeModel).ParentTable;
            if (e.Node.Tag is IRelation)
            {
                IRelation relation = e.Node.Tag as IRelation;
                if (relation.IsOneToMany(parentTable))
                {
                    if (relation.Relation.IsAlias)
                    {
                        return;
                    }
                }
                else if (relation.Table.IsAlias)
                {
                    return;
                }
            }
            else
            {
                e.Value = "";
            }
        }

        /// <summary>
        /// Choosing in one tree clears the other tree's choice, so at most one of _RelationSelected
        /// and _TableSelected is set. IsRelatedTableSelected and DialogResultSelected depend on
        /// this.
        /// </summary>
        private void RelatedTablesTreeViewAdv_SelectionChanged(object sender, EventArgs e)
        {
            // Cleared before the new choice is read, so a relation and a table are never both set,
            // even when the new node carries no relation.
            this._TableSelected = null;
            if (this.RelatedTablesTreeViewAdv.SelectedNode != null)
            {
                // The as-cast gives null for a node whose tag is not an IRelation, so selecting
                // such a node leaves no choice at all.
                this._RelationSelected = this.RelatedTablesTreeViewAdv.SelectedNode.Tag as IRelation;
                return;
            }
            this._RelationSelected = null;
        }

        private void TablesTreeViewAdv_SelectionChanged(object sender, EventArgs e)
        {
            this._RelationSelected = null;
            if (this.TablesTreeViewAdv.SelectedNode != null)
            {
                // As in the relation handler, a node whose tag is not an ITable leaves
                // _TableSelected null.
                this._TableSelected = this.TablesTreeViewAdv.SelectedNode.Tag as ITable;
                return;
            }
            this._TableSelected = null;
        }

        /// <summary>
        /// Works on the tree of the first visible tab. It selects the preselected table by path, or
        /// the first top-level node if there is none. An empty tree gets no selection, but it still
        /// takes focus.
        /// </summary>
        private void SelectTableDialog_Load(object sender, EventArgs e)
        {
            Aga.Controls.Tree.TreeViewAdv treeViewAdv = null;
            // Mirrors Init: without a parent the Related Tables tab was removed, so the Tables
            // tree is the only one to work on.
            if (this._ParentTable == null)
            {
                treeViewAdv = this.TablesTreeViewAdv;
            }
            else
            {
                treeViewAdv = this.RelatedTablesTreeViewAdv;
            }
            if (treeViewAdv.Root != null && treeViewAdv.Root.Children.Count > 0)
            {
                // Both trees have ShowPlusMinus set to false, so nodes have no expand buttons.
                // Expanding everything here makes every node reachable.
                treeViewAdv.ExpandAll();
                if (this._TableSelected == null)
                {
                    treeViewAdv.SelectedNode = treeViewAdv.Root.Children[0];
                }
                else
                {
                    treeViewAdv.SelectedNode = treeViewAdv.FindNode(new Aga.Controls.Tree.TreePath(this._TableSelected));
                }
            }
            treeViewAdv.Select();
        }

        /// <summary>
        /// Only closes when a table is chosen, so double-clicking empty space leaves the dialog
        /// open.
        /// </summary>
        private void TablesTreeViewAdv_MouseDoubleClick(object sender, MouseEventArgs e)
        {
            if (this._TableSelected != null)
            {
                DialogResult = DialogResult.OK;
                base.Close();
            }
        }

        /// <summary>
        /// Only closes when a relation is chosen.
        /// </summary>
        private void RelatedTablesTreeViewAdv_MouseDoubleClick(object sender, MouseEventArgs e)
        {
            if (this._RelationSelected != null)
            {
                DialogResult = DialogResult.OK;
                base.Close();
            }
        }

        /// <summary>
        /// Runs after Load. The ItemCount checks keep an empty tree from indexing Root.Children[0].
        /// </summary>
        private void SelectTableDialog_Shown(object sender, EventArgs e)
        {
            // A choice already made, by Load or from the caller's preselection, ends this early.
            // Defaults are filled in only when both fields are empty.
            if (this._RelationSelected != null || this._TableSelected != null)
                return;
            if (this._ParentTable != null && this.RelatedTablesTreeViewAdv.ItemCount > 0)
            {
                this.RelatedTablesTreeViewAdv.SelectedNode = this.RelatedTablesTreeViewAdv.Root.Children[0];
            }
            if (this.TablesTreeViewAdv.ItemCount > 0)
            {
                this.TablesTreeViewAdv.SelectedNode = this.TablesTreeViewAdv.Root.Children[0];
            }
        }

        /// <summary>
        /// Releases the designer container when present, then lets the base Form dispose itself and
        /// its child controls.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Builds both tabs, each holding a locator and a tree, and wires the button, selection,
        /// double-click, Load and Shown handlers. The node value handlers are wired later, by Init.
        /// </summary>
        private void InitializeComponent()
        {
            this._SelectButton = new System.Windows.Forms.Button();
            this._CancelButton = new System.Windows.Forms.Button();
            this.TabControl = new System.Windows.Forms.TabControl();
            this.RelatedTablesTab = new System.Windows.Forms.TabPage();
            this.locator2 = new Aga.Controls.Tree.Locator();
            this.RelatedTablesTreeViewAdv = new Aga.Controls.Tree.TreeViewAdv();
            this.RelationNodeIcon = new Aga.Controls.Tree.NodeControls.NodeIcon();
            this.RelationNodeIconFileType = new Aga.Controls.Tree.NodeControls.NodeIcon();
            this.RelationNodeTextBox = new Aga.Controls.Tree.NodeControls.NodeTextBox();
            this.TablesTab = new System.Windows.Forms.TabPage();
            this.locator1 = new Aga.Controls.Tree.Locator();
            this.TablesTreeViewAdv = new Aga.Controls.Tree.TreeViewAdv();
            this.TableNodeIcon = new Aga.Controls.Tree.NodeControls.NodeIcon();
            this.TableNodeTextBox = new Aga.Controls.Tree.NodeControls.NodeTextBox();
            this.TabControl.SuspendLayout();
            this.RelatedTablesTab.SuspendLayout();
            this.TablesTab.SuspendLayout();
            this.SuspendLayout();
            // 
            // _SelectButton
            // 
            this._SelectButton.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this._SelectButton.Location = new System.Drawing.Point(197, 386);
            this._SelectButton.Margin = new System.Windows.Forms.Padding(4);
            this._SelectButton.Name = "_SelectButton";
            this._SelectButton.Size = new System.Drawing.Size(100, 28);
            this._SelectButton.TabIndex = 0;
            this._SelectButton.Text = "&Select";
            this._SelectButton.UseVisualStyleBackColor = true;
            this._SelectButton.Click += new System.EventHandler(this.SelectButton_Click);
            // 
            // _CancelButton
            // 
            this._CancelButton.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this._CancelButton.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this._CancelButton.Location = new System.Drawing.Point(308, 386);
            this._CancelButton.Margin = new System.Windows.Forms.Padding(4);
            this._CancelButton.Name = "_CancelButton";
            this._CancelButton.Size = new System.Drawing.Size(100, 28);
            this._CancelButton.TabIndex = 1;
            this._CancelButton.Text = "&Cancel";
            this._CancelButton.UseVisualStyleBackColor = true;
            this._CancelButton.Click += new System.EventHandler(this.CancelButton_Click);
            // 
            // TabControl
            // 
            this.TabControl.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.TabControl.Controls.Add(this.RelatedTablesTab);
            this.TabControl.Controls.Add(this.TablesTab);
            this.TabControl.Location = new System.Drawing.Point(5, 6);
            this.TabControl.Margin = new System.Windows.Forms.Padding(4);
            this.TabControl.Name = "TabControl";
            this.TabControl.SelectedIndex = 0;
            this.TabControl.Size = new System.Drawing.Size(413, 362);
            this.TabControl.TabIndex = 2;
            // 
            // RelatedTablesTab
            // 
            this.RelatedTablesTab.Controls.Add(this.locator2);
            this.RelatedTablesTab.Controls.Add(this.RelatedTablesTreeViewAdv);
            this.RelatedTablesTab.Location = new System.Drawing.Point(4, 25);
            this.RelatedTablesTab.Margin = new System.Windows.Forms.Padding(4);
            this.RelatedTablesTab.Name = "RelatedTablesTab";
            this.RelatedTablesTab.Padding = new System.Windows.Forms.Padding(4);
            this.RelatedTablesTab.Size = new System.Drawing.Size(405, 333);
            this.RelatedTablesTab.TabIndex = 0;
            this.RelatedTablesTab.Text = "Related Tables";
            this.RelatedTablesTab.UseVisualStyleBackColor = true;
            // 
            // locator2
            // 
            this.locator2.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.locator2.InString = true;
            this.locator2.Location = new System.Drawing.Point(4, 4);
            this.locator2.Margin = new System.Windows.Forms.Padding(0);
            this.locator2.Name = "locator2";
            this.locator2.Size = new System.Drawing.Size(395, 26);
            this.locator2.TabIndex = 1;
            this.locator2.TreeToSearch = this.RelatedTablesTreeViewAdv;
            // 
            // RelatedTablesTreeViewAdv
            // 
            this.RelatedTablesTreeViewAdv.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.RelatedTablesTreeViewAdv.BackColor = System.Drawing.SystemColors.Window;
            this.RelatedTablesTreeViewAdv.Cursor = System.Windows.Forms.Cursors.Default;
            this.RelatedTablesTreeViewAdv.DefaultToolTipProvider = null;
            this.RelatedTablesTreeViewAdv.DragDropMarkColor = System.Drawing.Color.Black;
            this.RelatedTablesTreeViewAdv.FullRowSelect = true;
            this.RelatedTablesTreeViewAdv.GoToLastWhenClickBelowLast = false;
            this.RelatedTablesTreeViewAdv.InactiveRowColor = System.Drawing.SystemColors.ControlLight;
            this.RelatedTablesTreeViewAdv.LineColor = System.Drawing.SystemColors.ControlDark;
            this.RelatedTablesTreeViewAdv.Location = new System.Drawing.Point(4, 34);
            this.RelatedTablesTreeViewAdv.Margin = new System.Windows.Forms.Padding(4);
            this.RelatedTablesTreeViewAdv.Model = null;
            this.RelatedTablesTreeViewAdv.Name = "RelatedTablesTreeViewAdv";
            this.RelatedTablesTreeViewAdv.NodeControls.Add(this.RelationNodeIcon);
            this.RelatedTablesTreeViewAdv.NodeControls.Add(this.RelationNodeIconFileType);
            this.RelatedTablesTreeViewAdv.NodeControls.Add(this.RelationNodeTextBox);
            this.RelatedTablesTreeViewAdv.SelectedNode = null;
            this.RelatedTablesTreeViewAdv.SelectedRowColor = System.Drawing.SystemColors.Highlight;
            this.RelatedTablesTreeViewAdv.ShowLines = false;
            this.RelatedTablesTreeViewAdv.ShowPlusMinus = false;
            this.RelatedTablesTreeViewAdv.Size = new System.Drawing.Size(397, 295);
            this.RelatedTablesTreeViewAdv.TabIndex = 0;
            this.RelatedTablesTreeViewAdv.MouseDoubleClick += new System.Windows.Forms.MouseEventHandler(this.RelatedTablesTreeViewAdv_MouseDoubleClick);
            this.RelatedTablesTreeViewAdv.SelectionChanged += new System.EventHandler(this.RelatedTablesTreeViewAdv_SelectionChanged);
            // 
            // RelationNodeIcon
            // 
            this.RelationNodeIcon.LeftMargin = 1;
            this.RelationNodeIcon.ParentColumn = null;
            this.RelationNodeIcon.VirtualMode = true;
            // 
            // RelationNodeIconFileType
            // 
            this.RelationNodeIconFileType.LeftMargin = 1;
            this.RelationNodeIconFileType.ParentColumn = null;
            this.RelationNodeIconFileType.VirtualMode = true;
            // 
            // RelationNodeTextBox
            // 
            this.RelationNodeTextBox.IncrementalSearchEnabled = true;
            this.RelationNodeTextBox.LeftMargin = 3;
            this.RelationNodeTextBox.ParentColumn = null;
            this.RelationNodeTextBox.VirtualMode = true;
            // 
            // TablesTab
            // 
            this.TablesTab.Controls.Add(this.locator1);
            this.TablesTab.Controls.Add(this.TablesTreeViewAdv);
            this.TablesTab.Location = new System.Drawing.Point(4, 25);
            this.TablesTab.Margin = new System.Windows.Forms.Padding(4);
            this.TablesTab.Name = "TablesTab";
            this.TablesTab.Padding = new System.Windows.Forms.Padding(4);
            this.TablesTab.Size = new System.Drawing.Size(405, 333);
            this.TablesTab.TabIndex = 1;
            this.TablesTab.Text = "Tables";
            this.TablesTab.UseVisualStyleBackColor = true;
            // 
            // locator1
            // 
            this.locator1.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.locator1.InString = true;
            this.locator1.Location = new System.Drawing.Point(4, 4);
            this.locator1.Margin = new System.Windows.Forms.Padding(0);
            this.locator1.Name = "locator1";
            this.locator1.Size = new System.Drawing.Size(395, 26);
            this.locator1.TabIndex = 1;
            this.locator1.TreeToSearch = this.TablesTreeViewAdv;
            // 
            // TablesTreeViewAdv
            // 
            this.TablesTreeViewAdv.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.TablesTreeViewAdv.BackColor = System.Drawing.SystemColors.Window;
            this.TablesTreeViewAdv.Cursor = System.Windows.Forms.Cursors.Default;
            this.TablesTreeViewAdv.DefaultToolTipProvider = null;
            this.TablesTreeViewAdv.DragDropMarkColor = System.Drawing.Color.Black;
            this.TablesTreeViewAdv.FullRowSelect = true;
            this.TablesTreeViewAdv.GoToLastWhenClickBelowLast = false;
            this.TablesTreeViewAdv.InactiveRowColor = System.Drawing.SystemColors.ControlLight;
            this.TablesTreeViewAdv.LineColor = System.Drawing.SystemColors.ControlDark;
            this.TablesTreeViewAdv.Location = new System.Drawing.Point(4, 34);
            this.TablesTreeViewAdv.Margin = new System.Windows.Forms.Padding(4);
            this.TablesTreeViewAdv.Model = null;
            this.TablesTreeViewAdv.Name = "TablesTreeViewAdv";
            this.TablesTreeViewAdv.NodeControls.Add(this.TableNodeIcon);
            this.TablesTreeViewAdv.NodeControls.Add(this.TableNodeTextBox);
            this.TablesTreeViewAdv.SelectedNode = null;
            this.TablesTreeViewAdv.SelectedRowColor = System.Drawing.SystemColors.Highlight;
            this.TablesTreeViewAdv.ShowLines = false;
            this.TablesTreeViewAdv.ShowPlusMinus = false;
            this.TablesTreeViewAdv.Size = new System.Drawing.Size(397, 295);
            this.TablesTreeViewAdv.TabIndex = 0;
            this.TablesTreeViewAdv.MouseDoubleClick += new System.Windows.Forms.MouseEventHandler(this.TablesTreeViewAdv_MouseDoubleClick);
            this.TablesTreeViewAdv.SelectionChanged += new System.EventHandler(this.TablesTreeViewAdv_SelectionChanged);
            // 
            // TableNodeIcon
            // 
            this.TableNodeIcon.LeftMargin = 1;
            this.TableNodeIcon.ParentColumn = null;
            this.TableNodeIcon.VirtualMode = true;
            // 
            // TableNodeTextBox
            // 
            this.TableNodeTextBox.DataPropertyName = "Label";
            this.TableNodeTextBox.IncrementalSearchEnabled = true;
            this.TableNodeTextBox.LeftMargin = 3;
            this.TableNodeTextBox.ParentColumn = null;
            // 
            // SelectTableDialog
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(8F, 16F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(424, 430);
            this.Controls.Add(this.TabControl);
            this.Controls.Add(this._CancelButton);
            this.Controls.Add(this._SelectButton);
            this.Margin = new System.Windows.Forms.Padding(4);
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "SelectTableDialog";
            this.ShowIcon = false;
            this.ShowInTaskbar = false;
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
            this.Text = "Select a Table";
            this.Load += new System.EventHandler(this.SelectTableDialog_Load);
            this.Shown += new System.EventHandler(this.SelectTableDialog_Shown);
            this.TabControl.ResumeLayout(false);
            this.RelatedTablesTab.ResumeLayout(false);
            this.TablesTab.ResumeLayout(false);
            this.ResumeLayout(false);
        }
    }
}
