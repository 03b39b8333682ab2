/*
 * Edits the column tree of a List control at design time: top-level columns sit under a fixed root
 * node, and groups hold their own sub-columns. The constructor that takes the list reads the
 * designer host and change service from the list's site, opens one transaction and builds the
 * tree. Toolbar, Delete key and drag-drop handlers then change both the tree and the columns,
 * wrapped in change notifications on the list's Columns property. The property grid edits the
 * selected column, and a change-service handler copies caption edits back to node text.
 * m_treeNodes, the column-to-node map, is shared by filling, adding, deleting and caption updates.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Drawing;
using System.Windows.Forms;
using Clarion.Windows.Forms.Design;
using System.ComponentModel.Design;
using System.ComponentModel;
using System.Reflection;

namespace Clarion.Windows.Forms.Design
{
    /// <summary>
    /// The List-taking constructor has to be used before the form is shown, because the Shown and
    /// FormClosed handlers use the change service, transaction and list that it sets.
    /// </summary>
    public class ListComponentEditor : Form
    {
        /// <summary>
        /// Its Columns collection holds the top-level columns, in the same order as the root node's
        /// children.
        /// </summary>
        private List m_listControl;
        /// <summary>
        /// Found by its name, ListColumns. Its Tag is never set, so checks on Tag type treat the
        /// root as neither a group nor a data column.
        /// </summary>
        private TreeNode m_mainTreeNode;
        IDesignerHost m_designerHost;
        IComponentChangeService m_changeService;
        DesignerTransaction m_transaction;
        /// <summary>
        /// Maps each column shown in the tree to its node. FillTree and AddNewColumn add entries
        /// and DestroyColumn removes them. Drag-drop moves the same node objects instead of
        /// recreating them, so their entries stay valid.
        /// </summary>
        Dictionary<BaseListColumn, TreeNode> m_treeNodes;
        /// <summary>
        /// Maps a column type to its index in columnsImages. It is used for new nodes and for the
        /// nodes built by FillTree.
        /// </summary>
        Dictionary<Type, int> m_imageIndexes;
        /// <summary>
        /// These four Type fields are compared by reference with exact types in AddNewColumn, and
        /// the image map is keyed by GetType(), so a subclass of one of them does not match.
        /// </summary>
        Type m_entryListColumnType;
        Type m_comboBoxListColumnType;
        Type m_checkBoxListColumnType;
        Type m_listColumnGroupType;

        private System.ComponentModel.IContainer components;
        private System.Windows.Forms.SplitContainer splitContainer1;
        private System.Windows.Forms.Button btnOk;
        private System.Windows.Forms.Button btnCancel;
        private System.Windows.Forms.TreeView columnsTreeView;
        private System.Windows.Forms.ToolStrip columnsToolStrip;
        private VisualHint.SmartPropertyGrid.PropertyGridSV columnPropertyGrid;
        private System.Windows.Forms.ToolStripButton btnAddGroup;
        private System.Windows.Forms.ToolStripSeparator toolStripSeparator1;
        private System.Windows.Forms.ToolStripButton btnDelete;
        private System.Windows.Forms.ToolStripSeparator toolStripSeparator2;
        private System.Windows.Forms.ToolStripButton btnMoveLeft;
        private System.Windows.Forms.ToolStripButton btnMoveRight;
        private System.Windows.Forms.ImageList columnsImages;
        private System.Windows.Forms.ToolStripSplitButton btnAddColumn;

        public ListComponentEditor()
        {
            InitializeComponent();
            this.m_entryListColumnType = typeof(EntryListColumn);
            this.m_comboBoxListColumnType = typeof(ComboBoxListColumn);
            this.m_checkBoxListColumnType = typeof(CheckBoxListColumn);
            this.m_listColumnGroupType = typeof(ListColumnGroup);
            this.m_treeNodes = new Dictionary<BaseListColumn, TreeNode>();
            // The root is found by the name set in InitializeComponent, so this must run after it.
            this.m_mainTreeNode = this.columnsTreeView.Nodes["ListColumns"];
            this.columnsTreeView.SelectedNode = m_mainTreeNode;

            this.m_imageIndexes = new Dictionary<Type, int>();
            this.columnsImages.Images.Add(Dorbevo.Clarion.Design.Properties.Resources.EntryListColumn);
            this.columnsImages.Images.Add(Dorbevo.Clarion.Design.Properties.Resources.ComboBoxListColumn);
            this.columnsImages.Images.Add(Dorbevo.Clarion.Design.Properties.Resources.CheckBoxListColumn);
            // These indexes assume the resource image stream holds exactly three images, 0 to 2.
            // The three Adds then land at 3, 4 and 5 in call order, so reordering them breaks this
            // map. Groups share image 1 with the root node.
            this.m_imageIndexes.Add(this.m_listColumnGroupType, 1);
            this.m_imageIndexes.Add(this.m_entryListColumnType, 3);
            this.m_imageIndexes.Add(this.m_comboBoxListColumnType, 4);
            this.m_imageIndexes.Add(this.m_checkBoxListColumnType, 5);

            // Only these drop-down items add data columns. Each stores its column Type in Tag,
            // which btnAddColumn_Click reads back. The split button's own face gets no handler
            // here or in InitializeComponent.
            ToolStripItem item = btnAddColumn.DropDownItems.Add(m_entryListColumnType.Name);
            item.Tag = m_entryListColumnType;
            item.Image = Dorbevo.Clarion.Design.Properties.Resources.EntryListColumn;
            item.Click += new EventHandler(btnAddColumn_Click);

            item = btnAddColumn.DropDownItems.Add(m_comboBoxListColumnType.Name);
            item.Tag = m_comboBoxListColumnType;
            item.Image = Dorbevo.Clarion.Design.Properties.Resources.ComboBoxListColumn;
            item.Click += new EventHandler(btnAddColumn_Click);

            item = btnAddColumn.DropDownItems.Add(m_checkBoxListColumnType.Name);
            item.Tag = m_checkBoxListColumnType;
            item.Image = Dorbevo.Clarion.Design.Properties.Resources.CheckBoxListColumn;
            item.Click += new EventHandler(btnAddColumn_Click);
        }

        public ListComponentEditor(List listControl)
            : this()
        {
            this.m_listControl = listControl;
            // Requires a sited list control, since both services come from its designer site.
            this.m_designerHost = m_listControl.Site.GetService(typeof(IDesignerHost)) as IDesignerHost;
            // The change service comes from the host rather than the site. It carries both the
            // notifications sent by this form and the caption handler attached in Shown.
            this.m_changeService = m_designerHost.GetService(typeof(IComponentChangeService)) as IComponentChangeService;
            // Gives the grid a site backed by the designer host, so editors in the grid can reach
            // designer services.
            this.columnPropertyGrid.Site = new PropertyGridSite(m_designerHost, columnPropertyGrid);
            // One designer transaction spans the whole dialog. FormClosed commits it on OK and
            // cancels it otherwise, and cancelling undoes every column change made while the
            // dialog was open.
            this.m_transaction = m_designerHost.CreateTransaction();
            // FillTree relies on m_treeNodes and m_imageIndexes, which the chained parameterless
            // constructor created before this body runs.
            FillTree(this.m_listControl.Columns, this.m_mainTreeNode);
            m_mainTreeNode.ExpandAll();
        }

        /// <summary>
        /// Keeps tree node text in step with CaptionText edits made in the property grid. The
        /// list-level notifications raised in this class carry the list as component, so the column
        /// null check stops them first.
        /// </summary>
        void m_changeService_ComponentChanged(object sender, ComponentChangedEventArgs e)
        {
            BaseListColumn column = e.Component as BaseListColumn;
            TreeNode node;

            if (column != null &&
                e.Member.Name.Equals("CaptionText", StringComparison.OrdinalIgnoreCase) &&
                this.m_treeNodes.TryGetValue(column, out node))
            {
                node.Text = e.NewValue.ToString();                
            }
        }

        /// <summary>
        /// Adds one node per column under parentNode in collection order, recursing into each
        /// group's SubColumns, so a node's Index equals its column's index in the owning
        /// collection. MoveColumn, AddNewColumn and the drag-drop handler depend on that equality.
        /// </summary>
        private void FillTree(ListColumnCollection columns, TreeNode parentNode)
        {
            TreeNode node;
            ListColumnGroup group;
            int imageIndex;

            foreach (BaseListColumn column in columns)
            {
                node = new TreeNode();
                // The text starts as the caption. Later caption edits reach the node through
                // m_changeService_ComponentChanged.
                node.Text = column.CaptionText;
                node.Tag = column;
                parentNode.Nodes.Add(node);
                // Each column instance may appear only once. Add throws on a duplicate.
                this.m_treeNodes.Add(column, node);

                group = column as ListColumnGroup;
                if (group != null)
                {
                    FillTree(group.SubColumns, node);
                }

                // Types missing from the map keep the tree's default image 0.
                if (m_imageIndexes.TryGetValue(column.GetType(), out imageIndex))
                {
                    node.ImageIndex = imageIndex;
                    node.SelectedImageIndex = imageIndex;
                }
            }
        }

        /// <summary>
        /// Runs for every selection change, including ones made in code by setting SelectedNode, so
        /// the toolbar and grid follow the current node.
        /// </summary>
        private void ColumnNodesTreeViewAfterSelect(object sender, TreeViewEventArgs e)
        {
            UpdateControlState();
            // The root's Tag is null, so selecting the root leaves the grid with no object.
            BaseListColumn column = e.Node.Tag as BaseListColumn;
            this.columnPropertyGrid.SelectedObject = column;

            if (column is BaseDataListColumn)
            {
                Type columnType = column.GetType();
                PropertyInfo propertyInfo = columnType.GetProperty("AutoGenerated", BindingFlags.Instance | BindingFlags.NonPublic);

                this.columnPropertyGrid.Enabled = (propertyInfo == null) || (!((bool)propertyInfo.GetValue(column, null)));
            }
        }

        /// <summary>
        /// Sets the toolbar from the selection. With none, every button is off. On the root, only
        /// the two add buttons are on. On any column, delete and add are on, and each move button
        /// is on only when a sibling exists on that side. For the last of three siblings, at index
        /// 2, left is on and right is off.
        /// </summary>
        private void UpdateControlState()
        {
            TreeNode node = this.columnsTreeView.SelectedNode;
            if (node == null)
            {
                this.btnDelete.Enabled = false;
                this.btnMoveLeft.Enabled = false;
                this.btnMoveRight.Enabled = false;
                this.btnAddColumn.Enabled = false;
                this.btnAddGroup.Enabled = false;
            }
            else if (node == this.m_mainTreeNode)
            {
                this.btnDelete.Enabled = false;
                this.btnMoveLeft.Enabled = false;
                this.btnMoveRight.Enabled = false;
                this.btnAddColumn.Enabled = true;
                this.btnAddGroup.Enabled = true;
            }
            else
            {
                this.btnDelete.Enabled = true;
                this.btnMoveLeft.Enabled = (node.Index > 0);
                // Parent is never null here, because every node but the root hangs under the root.
                this.btnMoveRight.Enabled = (node.Index < node.Parent.Nodes.Count - 1);
                this.btnAddColumn.Enabled = true;
                this.btnAddGroup.Enabled = true;
            }
        }

        private void btnAddGroup_Click(object sender, EventArgs e)
        {
            // Passes 1 directly, the same index that m_imageIndexes holds for groups and that the
            // root uses.
            AddNewColumn(m_listColumnGroupType, 1);
        }

        private void btnAddColumn_Click(object sender, EventArgs e)
        {
            ToolStripItem item = sender as ToolStripItem;
            if (item != null)
            {
                // The starting 2 never survives, because TryGetValue sets it to 0 when the type is
                // missing. A known type gives 3, 4 or 5, and an unknown one gives 0.
                int imageIndex = 2;
                Type componentType = item.Tag as Type;

                if (componentType != null)
                {
                    this.m_imageIndexes.TryGetValue(componentType, out imageIndex);
                    AddNewColumn(componentType, imageIndex);
                }
            }
        }

        /// <summary>
        /// Placement rule. A selected group gets the new column appended to its sub-columns. A
        /// selected data column gets it right after itself in the same parent. The root gets it
        /// appended to the top level. componentType must be one of the four known types.
        /// </summary>
        private void AddNewColumn(Type componentType, int imageIndex)
        {
            // With no selection, nothing is created and no change notifications are sent.
            TreeNode node = this.columnsTreeView.SelectedNode;
            if (node != null)
            {
                BaseListColumn column = null;

                if (componentType == m_entryListColumnType)
                {
                    column = new EntryListColumn();
                }
                else if (componentType == m_checkBoxListColumnType)
                {
                    column = new CheckBoxListColumn();
                }
                else if (componentType == m_listColumnGroupType)
                {
                    column = new ListColumnGroup();
                }
                else if (componentType == m_comboBoxListColumnType)
                {
                    column = new ComboBoxListColumn();
                }

                PropertyDescriptor pd = TypeDescriptor.GetProperties(m_listControl)["Columns"];
                // Every edit to the columns is wrapped in OnComponentChanging and
                // OnComponentChanged on the list's Columns property, so the designer records it
                // inside the transaction.
                this.m_changeService.OnComponentChanging(m_listControl, pd);

                // The default caption is the type name, for example "EntryListColumn".
                column.CaptionText = componentType.Name;

                TreeNode newNode = new TreeNode();
                newNode.ImageIndex = imageIndex;
                newNode.SelectedImageIndex = imageIndex;
                newNode.Tag = column;
                newNode.Text = column.CaptionText;

                if (node.Tag is ListColumnGroup)
                {
                    ListColumnGroup parent = node.Tag as ListColumnGroup;
                    parent.SubColumns.Add(column);
                    node.Nodes.Add(newNode);
                    node.Expand();
                }
                else if (node.Tag is BaseDataListColumn)
                {
                    TreeNode nodeParent = node.Parent;
                    if (nodeParent == this.m_mainTreeNode)
                    {
                        int index = node.Index;
                        // Tree order mirrors collection order, so both use the same index. A
                        // selection at index 2 puts the new column at 3.
                        this.m_mainTreeNode.Nodes.Insert(index + 1, newNode);
                        m_listControl.Columns.Insert(index + 1, column);
                        this.m_mainTreeNode.Expand();                        
                    }
                    else
                    {
                        // Inside a group, the new column goes into that group's SubColumns right
                        // after the selected sibling, at the same index as the new node. For
                        // example, selecting index 0 puts it at 1 in both.
                        int index = node.Index;
                        nodeParent.Nodes.Insert(index + 1, newNode);

                        ListColumnGroup groupParent = nodeParent.Tag as ListColumnGroup;

                        if (groupParent != null)
                        {
                            groupParent.SubColumns.Insert(index + 1, column);
                        }
                        nodeParent.Expand();                        
                    }
                }
                else
                {
                    // With the root selected, the column is appended at the end of both the
                    // top-level collection and the root's children, so their counts stay equal.
                    this.m_listControl.Columns.Add(column);
                    this.m_mainTreeNode.Nodes.Add(newNode);
                    this.m_mainTreeNode.Expand();
                }

                // Registration lets caption edits and deletion find this node. DestroyColumn
                // throws for columns that were never registered.
                this.m_treeNodes.Add(column, newNode);
                // Setting SelectedNode raises AfterSelect, which loads the new column into the
                // grid and refreshes the toolbar.
                this.columnsTreeView.SelectedNode = newNode;

                // Old and new values are passed as null. The notification only marks the list's
                // Columns member as changed within the open transaction.
                this.m_changeService.OnComponentChanged(m_listControl, pd, null, null);
            }
        }

        private void btnDelete_Click(object sender, EventArgs e)
        {
            DeleteColumn();
        }

        private void columnsTreeView_KeyDown(object sender, KeyEventArgs e)
        {
            if (e.KeyCode == Keys.Delete)
            {
                DeleteColumn();
            }
        }

        /// <summary>
        /// Needs a selection other than the root and a Yes answer, and No is the default button.
        /// Deleting a group also removes its whole subtree.
        /// </summary>
        private void DeleteColumn()
        {
            TreeNode node = this.columnsTreeView.SelectedNode;
            if (node != null && node != this.m_mainTreeNode &&
                MessageBox.Show("Delete this column?", "Warning", MessageBoxButtons.YesNo, MessageBoxIcon.Exclamation, MessageBoxDefaultButton.Button2) == DialogResult.Yes)
            {
                // Selection after the delete falls to the next sibling, else the previous one,
                // else the parent group or root.
                TreeNode nextSelected = node.NextNode;
                if (nextSelected == null)
                {
                    nextSelected = node.PrevNode;
                }
                if (nextSelected == null)
                {
                    nextSelected = node.Parent;
                }

                BaseListColumn column = node.Tag as BaseListColumn;
                PropertyDescriptor pd = TypeDescriptor.GetProperties(m_listControl)["Columns"];
                this.m_changeService.OnComponentChanging(m_listControl, pd);

                ListColumnCollection columns = this.m_listControl.Columns;
                // A nested node's column lives in its parent group's SubColumns, not in the list's
                // top-level collection.
                if (node.Parent != this.m_mainTreeNode)
                {
                    ListColumnGroup group = node.Parent.Tag as ListColumnGroup;
                    columns = group.SubColumns;
                }

                // DestroyColumn detaches the node, after which NextNode and PrevNode no longer
                // point at its old siblings, which is why nextSelected is chosen first.
                DestroyColumn(columns, column);

                this.m_changeService.OnComponentChanged(m_listControl, pd, null, null);
                this.columnsTreeView.SelectedNode = nextSelected;
            }
        }

        /// <summary>
        /// Removes a column, and for a group all its descendants depth-first, from the tree, the
        /// node map and the owning collection. Taking Last each time while Count is above zero
        /// empties the group as removals shrink it.
        /// </summary>
        private void DestroyColumn(ListColumnCollection columns, BaseListColumn column)
        {
            ListColumnGroup group = column as ListColumnGroup;
            if (group != null)
            {
                while (group.SubColumns.Count > 0)
                {
                    DestroyColumn(group.SubColumns, group.SubColumns.Last);
                }
            }

            TreeNode node = this.m_treeNodes[column];
            node.Remove();
            this.m_treeNodes.Remove(column);
            // In a recursive call for a group, columns is that group's SubColumns, so each nested
            // call lowers by one the Count that the outer while loop tests. For example, a group
            // with two sub-columns runs the loop twice, removing the second and then the first.
            columns.Remove(column);
        }

        private void btnMoveLeft_Click(object sender, EventArgs e)
        {
            MoveColumn(this.columnsTreeView.SelectedNode, -1);
        }

        private void btnMoveRight_Click(object sender, EventArgs e)
        {
            MoveColumn(this.columnsTreeView.SelectedNode, 1);
        }

        /// <summary>
        /// Swaps a node with its neighbour, shift -1 or +1, in both the tree and the matching
        /// collection. It relies on their orders being equal.
        /// </summary>
        private void MoveColumn(TreeNode node, int shift)
        {
            // Does nothing with no selection or on the root. The range check also stops the first
            // node moving left and the last node moving right.
            if (node != null && node != this.m_mainTreeNode)
            {
                int oldIndex = node.Index;
                int newIndex = oldIndex + shift;
                TreeNode parentNode = node.Parent;

                if (parentNode != null && 0 <= newIndex && newIndex < parentNode.Nodes.Count)
                {
                    // With three items, moving index 1 right removes it, giving [0,2], then
                    // inserts it at 2, giving [0,2,1].
                    parentNode.Nodes.RemoveAt(oldIndex);
                    parentNode.Nodes.Insert(newIndex, node);
                    // Removing the node cleared the selection, so it is reselected.
                    this.columnsTreeView.SelectedNode = node;

                    ListColumnCollection columns = this.m_listControl.Columns;
                    if (parentNode != this.m_mainTreeNode)
                    {
                        ListColumnGroup group = parentNode.Tag as ListColumnGroup;
                        columns = group.SubColumns;
                    }

                    PropertyDescriptor pd = TypeDescriptor.GetProperties(m_listControl)["Columns"];
                    // The tree has already been reordered, so only the collection change falls
                    // between OnComponentChanging and OnComponentChanged.
                    this.m_changeService.OnComponentChanging(m_listControl, pd);

                    // The collection index equals the tree index read before the tree move.
                    BaseListColumn column = columns[oldIndex];
                    columns.RemoveAt(oldIndex);
                    columns.Insert(newIndex, column);

                    this.m_changeService.OnComponentChanged(m_listControl, pd, null, null);
                }
            }
        }

        /// <summary>
        /// The caption handler is removed before commit or cancel, so changes raised while the
        /// transaction ends do not touch this form's tree.
        /// </summary>
        private void ListComponentEditor_FormClosed(object sender, FormClosedEventArgs e)
        {
            this.m_changeService.ComponentChanged -= new ComponentChangedEventHandler(m_changeService_ComponentChanged);
            // Only btnOk sets OK. Cancel from btnCancel, or closing the window another way,
            // cancels the transaction and undoes the edits.
            if (this.DialogResult == DialogResult.OK)
            {
                this.m_transaction.Commit();
            }
            else
            {
                this.m_transaction.Cancel();
            }
            // Repaints the list after commit or cancel so it shows the final columns.
            this.m_listControl.Invalidate();
        }

        private void ListComponentEditor_Shown(object sender, EventArgs e)
        {
            // The caption handler is attached only from Shown until FormClosed. Any other place
            // that attaches it needs a matching detach, or the change service keeps a reference to
            // the closed form.
            this.m_changeService.ComponentChanged += new ComponentChangedEventHandler(m_changeService_ComponentChanged);
        }

        private void columnsTreeView_ItemDrag(object sender, ItemDragEventArgs e)
        {
            // The root cannot be dragged.
            if (e.Item != m_mainTreeNode)
                DoDragDrop(e.Item, DragDropEffects.Move);
        }

        /// <summary>
        /// Accepts only a TreeNode payload that is not the root, and anything else gets no effect.
        /// No DragOver handler is attached, so this effect holds while the drag moves over the
        /// tree.
        /// </summary>
        private void columnsTreeView_DragEnter(object sender, DragEventArgs e)
        {
            if (e.Data.GetDataPresent(typeof(TreeNode)) && e.Data.GetData(typeof(TreeNode)) != m_mainTreeNode)
            {
                e.Effect = DragDropEffects.Move;
            }
            else
            {
                e.Effect = DragDropEffects.None;
            }
        }

        /// <summary>
        /// Moves the dragged column according to the node under the drop point, which is the root,
        /// a group or a data column. Each case raises change notifications and then updates the
        /// tree, so the tree keeps matching the columns.
        /// </summary>
        private void columnsTreeView_DragDrop(object sender, DragEventArgs e)
        {
            TreeNode node = e.Data.GetData(typeof(TreeNode)) as TreeNode;

            if (node != null && node != m_mainTreeNode)
            {
                BaseListColumn baseColumn = node.Tag as BaseListColumn;
                // The old parent is captured before any change, because it is needed after the
                // column is detached.
                ListColumnGroup parent = baseColumn.ParentColumn;
                Point point = new Point(e.X, e.Y);
                // DragEventArgs gives screen coordinates, and GetNodeAt expects client
                // coordinates.
                Point clientPoint = this.columnsTreeView.PointToClient(point);
                TreeNode targetNode = this.columnsTreeView.GetNodeAt(clientPoint);

                e.Effect = DragDropEffects.Move;

                // A drop outside any node, or onto the dragged node itself, changes nothing.
                if (targetNode == null || node == targetNode)
                {
                    e.Effect = DragDropEffects.None;
                    return;
                }

                // Dropping on the root moves the column to the top level. Dropping a top-level
                // column there does nothing.
                if (targetNode == this.m_mainTreeNode)
                {
                    if (node.Parent != this.m_mainTreeNode)
                    {
                        PropertyDescriptor pd = TypeDescriptor.GetProperties(this.m_listControl)["Columns"];

                        this.m_changeService.OnComponentChanging(this.m_listControl, pd);
                        // This branch changes the column only through the ParentColumn setter,
                        // with no Remove or Insert of its own, and the node goes to the end of the
                        // root's children.
                        baseColumn.ParentColumn = null;
                        this.m_changeService.OnComponentChanged(this.m_listControl, pd, null, null);

                        node.Remove();
                        m_mainTreeNode.Nodes.Add(node);
                        this.columnsTreeView.SelectedNode = node;
                    }
                }
                else if (targetNode.Tag is ListColumnGroup)
                {
                    // Dropping on a group moves the column into that group. Dropping it on its
                    // current parent does nothing.
                    if (targetNode != node.Parent && !IsParentOf(node, targetNode))
                    {
                        PropertyDescriptor pd = TypeDescriptor.GetProperties(this.m_listControl)["Columns"];

                        this.m_changeService.OnComponentChanging(this.m_listControl, pd);

                        ListColumnGroup newParent = targetNode.Tag as ListColumnGroup;
                        // As in the root case, only the setter is used here, and the node is
                        // appended at the end of the group's children.
                        baseColumn.ParentColumn = newParent;

                        this.m_changeService.OnComponentChanged(this.m_listControl, pd, null, null);

                        node.Remove();
                        targetNode.Nodes.Add(node);
                        this.columnsTreeView.SelectedNode = node;
                    }
                }
                else if (targetNode.Tag is BaseDataListColumn)
                {
                    // Dropping a column onto itself or onto one of its own descendants is refused.
                    if (!IsParentOf(node, targetNode))
                    {
                        PropertyDescriptor pd = TypeDescriptor.GetProperties(this.m_listControl)["Columns"];

                        this.m_changeService.OnComponentChanging(this.m_listControl, pd);

                        TreeNode targetNodeParent = targetNode.Parent;

                        // The column first leaves its old collection, chosen from the dragged
                        // node's parent. A nested column is removed through the parent group
                        // captured earlier.
                        if (node.Parent == this.m_mainTreeNode)
                        {
                            this.m_listControl.Columns.Remove(baseColumn);
                        }
                        else
                        {
                            parent.SubColumns.Remove(baseColumn);
                        }

                        BaseDataListColumn targetBaseColumn = targetNode.Tag as BaseDataListColumn;

                        // The target index is read before the dragged node is removed. Within one
                        // parent [A,B,C], dropping A on C gives [B,C,A], and dropping C on A gives
                        // [C,A,B]. The collection uses the same index, so both orders stay equal.
                        int targetIndex = targetNode.Index;

                        node.Remove();

                        if (targetNodeParent == this.m_mainTreeNode)
                        {
                            this.m_listControl.Columns.Insert(targetIndex, baseColumn);
                        }
                        else
                        {
                            // A target below the root is inside a group, and that group receives
                            // the column.
                            ListColumnGroup newParent = targetBaseColumn.ParentColumn;
                            newParent.SubColumns.Insert(targetIndex, baseColumn);
                        }

                        // The tree insert comes after the notification and reuses targetIndex, so
                        // the node lands at the same position as the column.
                        this.m_changeService.OnComponentChanged(this.m_listControl, pd, null, null);

                        targetNodeParent.Nodes.Insert(targetIndex, node);
                        this.columnsTreeView.SelectedNode = node;
                    }
                    else
                    {
                        e.Effect = DragDropEffects.None;
                    }
                }
                else
                {
                    // Any other target, meaning a node whose Tag is neither a group nor a data
                    // column, is refused.
                    e.Effect = DragDropEffects.None;
                }
            }
        }

        /// <summary>
        /// True when node1 is node2 itself or any ancestor of node2.
        /// </summary>
        private bool IsParentOf(TreeNode node1, TreeNode node2)
        {
            bool isparent = false;
            TreeNode node = node2;

            // Walks from node2 up through Parent until past the top. With root, group G and its
            // child C, IsParentOf(G, C) is true, IsParentOf(C, G) is false and IsParentOf(C, C) is
            // true.
            for (; node != null; node = node.Parent)
            {
                if (node == node1)
                {
                    isparent = true;
                    break;
                }
            }
            return isparent;
        }

        /// <summary>
        /// The components container owns columnsImages, which InitializeComponent created with it,
        /// so the image list is disposed here along with the form.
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
        /// Builds the layout, with the tree and toolstrip on the left of a split container, the
        /// column grid on the right, and OK and Cancel below. It names the root node ListColumns
        /// with image 1, loads the first images from the resource stream, and wires the tree,
        /// toolbar button and form handlers. The add-column drop-down items are wired in the
        /// constructor instead. btnOk's DialogResult of OK is what FormClosed checks.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            System.Windows.Forms.TreeNode treeNode1 = new System.Windows.Forms.TreeNode("List Columns", 1, 1);
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(ListComponentEditor));
            this.splitContainer1 = new System.Windows.Forms.SplitContainer();
            this.columnsTreeView = new System.Windows.Forms.TreeView();
            this.columnsImages = new System.Windows.Forms.ImageList(this.components);
            this.columnsToolStrip = new System.Windows.Forms.ToolStrip();
            this.btnAddGroup = new System.Windows.Forms.ToolStripButton();
            this.btnAddColumn = new System.Windows.Forms.ToolStripSplitButton();
            this.toolStripSeparator1 = new System.Windows.Forms.ToolStripSeparator();
            this.btnDelete = new System.Windows.Forms.ToolStripButton();
            this.toolStripSeparator2 = new System.Windows.Forms.ToolStripSeparator();
            this.btnMoveLeft = new System.Windows.Forms.ToolStripButton();
            this.btnMoveRight = new System.Windows.Forms.ToolStripButton();
            this.columnPropertyGrid = new VisualHint.SmartPropertyGrid.PropertyGridSV();
            this.btnOk = new System.Windows.Forms.Button();
            this.btnCancel = new System.Windows.Forms.Button();
            this.splitContainer1.Panel1.SuspendLayout();
            this.splitContainer1.Panel2.SuspendLayout();
            this.splitContainer1.SuspendLayout();
            this.columnsToolStrip.SuspendLayout();
            this.SuspendLayout();
            // 
            // splitContainer1
            // 
            this.splitContainer1.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom)
                        | System.Windows.Forms.AnchorStyles.Left)
                        | System.Windows.Forms.AnchorStyles.Right)));
            this.splitContainer1.Location = new System.Drawing.Point(16, 16);
            this.splitContainer1.Name = "splitContainer1";
            // 
            // splitContainer1.Panel1
            // 
            this.splitContainer1.Panel1.Controls.Add(this.columnsTreeView);
            this.splitContainer1.Panel1.Controls.Add(this.columnsToolStrip);
            // 
            // splitContainer1.Panel2
            // 
            this.splitContainer1.Panel2.Controls.Add(this.columnPropertyGrid);
            this.splitContainer1.Size = new System.Drawing.Size(500, 336);
            this.splitContainer1.SplitterDistance = 223;
            this.splitContainer1.TabIndex = 0;
            // 
            // columnsTreeView
            // 
            this.columnsTreeView.AllowDrop = true;
            this.columnsTreeView.Dock = System.Windows.Forms.DockStyle.Fill;
            this.columnsTreeView.HideSelection = false;
            this.columnsTreeView.ImageIndex = 0;
            this.columnsTreeView.ImageList = this.columnsImages;
            this.columnsTreeView.Location = new System.Drawing.Point(0, 25);
            this.columnsTreeView.Name = "columnsTreeView";
            treeNode1.ImageIndex = 1;
            treeNode1.Name = "ListColumns";
            treeNode1.SelectedImageIndex = 1;
            treeNode1.Text = "List Columns";
            this.columnsTreeView.Nodes.AddRange(new System.Windows.Forms.TreeNode[] {
            treeNode1});
            this.columnsTreeView.SelectedImageIndex = 0;
            this.columnsTreeView.Size = new System.Drawing.Size(223, 311);
            this.columnsTreeView.TabIndex = 1;
            this.columnsTreeView.DragDrop += new System.Windows.Forms.DragEventHandler(this.columnsTreeView_DragDrop);
            this.columnsTreeView.AfterSelect += new System.Windows.Forms.TreeViewEventHandler(this.ColumnNodesTreeViewAfterSelect);
            this.columnsTreeView.DragEnter += new System.Windows.Forms.DragEventHandler(this.columnsTreeView_DragEnter);
            this.columnsTreeView.KeyDown += new System.Windows.Forms.KeyEventHandler(this.columnsTreeView_KeyDown);
            this.columnsTreeView.ItemDrag += new System.Windows.Forms.ItemDragEventHandler(this.columnsTreeView_ItemDrag);
            // 
            // columnsImages
            // 
            this.columnsImages.ImageStream = ((System.Windows.Forms.ImageListStreamer)(resources.GetObject("columnsImages.ImageStream")));
            this.columnsImages.TransparentColor = System.Drawing.Color.Transparent;
            this.columnsImages.Images.SetKeyName(0, "");
            this.columnsImages.Images.SetKeyName(1, "");
            this.columnsImages.Images.SetKeyName(2, "");
            // 
            // columnsToolStrip
            // 
            this.columnsToolStrip.GripStyle = System.Windows.Forms.ToolStripGripStyle.Hidden;
            this.columnsToolStrip.ImageScalingSize = new System.Drawing.Size(17, 17);
            this.columnsToolStrip.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.btnAddGroup,
            this.btnAddColumn,
            this.toolStripSeparator1,
            this.btnDelete,
            this.toolStripSeparator2,
            this.btnMoveLeft,
            this.btnMoveRight});
            this.columnsToolStrip.Location = new System.Drawing.Point(0, 0);
            this.columnsToolStrip.Name = "columnsToolStrip";
            this.columnsToolStrip.RenderMode = System.Windows.Forms.ToolStripRenderMode.System;
            this.columnsToolStrip.Size = new System.Drawing.Size(223, 25);
            this.columnsToolStrip.TabIndex = 0;
            this.columnsToolStrip.Text = "toolStrip1";
            // 
            // btnAddGroup
            // 
            this.btnAddGroup.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            this.btnAddGroup.Image = Dorbevo.Clarion.Design.Properties.Resources.NewGroup;
            this.btnAddGroup.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.btnAddGroup.Name = "btnAddGroup";
            this.btnAddGroup.Size = new System.Drawing.Size(23, 22);
            this.btnAddGroup.Text = "Add new group";
            this.btnAddGroup.Click += new System.EventHandler(this.btnAddGroup_Click);
            // 
            // btnAddColumn
            // 
            this.btnAddColumn.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            this.btnAddColumn.Image = Dorbevo.Clarion.Design.Properties.Resources.NewColumn;
            this.btnAddColumn.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.btnAddColumn.Name = "btnAddColumn";
            this.btnAddColumn.Size = new System.Drawing.Size(33, 22);
            this.btnAddColumn.Text = "Add new column";
            // 
            // toolStripSeparator1
            // 
            this.toolStripSeparator1.Name = "toolStripSeparator1";
            this.toolStripSeparator1.Size = new System.Drawing.Size(6, 25);
            // 
            // btnDelete
            // 
            this.btnDelete.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            this.btnDelete.Image = Dorbevo.Clarion.Design.Properties.Resources.Delete;
            this.btnDelete.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.btnDelete.Name = "btnDelete";
            this.btnDelete.Size = new System.Drawing.Size(23, 22);
            this.btnDelete.Text = "Delete column";
            this.btnDelete.Click += new System.EventHandler(this.btnDelete_Click);
            // 
            // toolStripSeparator2
            // 
            this.toolStripSeparator2.Name = "toolStripSeparator2";
            this.toolStripSeparator2.Size = new System.Drawing.Size(6, 25);
            // 
            // btnMoveLeft
            // 
            this.btnMoveLeft.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            this.btnMoveLeft.Image = Dorbevo.Clarion.Design.Properties.Resources.Left;
            this.btnMoveLeft.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.btnMoveLeft.Name = "btnMoveLeft";
            this.btnMoveLeft.Size = new System.Drawing.Size(23, 22);
            this.btnMoveLeft.Text = "Move column left";
            this.btnMoveLeft.Click += new System.EventHandler(this.btnMoveLeft_Click);
            // 
            // btnMoveRight
            // 
            this.btnMoveRight.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            this.btnMoveRight.Image = Dorbevo.Clarion.Design.Properties.Resources.Right;
            this.btnMoveRight.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.btnMoveRight.Name = "btnMoveRight";
            this.btnMoveRight.Size = new System.Drawing.Size(23, 22);
            this.btnMoveRight.Text = "Move column right";
            this.btnMoveRight.Click += new System.EventHandler(this.btnMoveRight_Click);
            // 
            // columnPropertyGrid
            // 
            this.columnPropertyGrid.VerbsVisibility = false;
            this.columnPropertyGrid.Dock = System.Windows.Forms.DockStyle.Fill;
            this.columnPropertyGrid.Location = new System.Drawing.Point(0, 0);
            this.columnPropertyGrid.Name = "columnPropertyGrid";
            this.columnPropertyGrid.Size = new System.Drawing.Size(273, 336);
            this.columnPropertyGrid.TabIndex = 0;
            // 
            // btnOk
            // 
            this.btnOk.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.btnOk.DialogResult = System.Windows.Forms.DialogResult.OK;
            this.btnOk.Location = new System.Drawing.Point(361, 363);
            this.btnOk.Name = "btnOk";
            this.btnOk.Size = new System.Drawing.Size(75, 24);
            this.btnOk.TabIndex = 1;
            this.btnOk.Text = "Ok";
            this.btnOk.UseVisualStyleBackColor = true;
            // 
            // btnCancel
            // 
            this.btnCancel.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.btnCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.btnCancel.Location = new System.Drawing.Point(441, 363);
            this.btnCancel.Name = "btnCancel";
            this.btnCancel.Size = new System.Drawing.Size(75, 24);
            this.btnCancel.TabIndex = 2;
            this.btnCancel.Text = "Cancel";
            this.btnCancel.UseVisualStyleBackColor = true;
            // 
            // ListComponentEditor
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(533, 395);
            this.Controls.Add(this.btnCancel);
            this.Controls.Add(this.btnOk);
            this.Controls.Add(this.splitContainer1);
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "ListComponentEditor";
            this.ShowInTaskbar = false;
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
            this.Text = "List Control Editor";
            this.FormClosed += new System.Windows.Forms.FormClosedEventHandler(this.ListComponentEditor_FormClosed);
            this.Shown += new System.EventHandler(this.ListComponentEditor_Shown);
            this.splitContainer1.Panel1.ResumeLayout(false);
            this.splitContainer1.Panel1.PerformLayout();
            this.splitContainer1.Panel2.ResumeLayout(false);
            this.splitContainer1.ResumeLayout(false);
            this.columnsToolStrip.ResumeLayout(false);
            this.columnsToolStrip.PerformLayout();
            this.ResumeLayout(false);
        }

        /// <summary>
        /// Minimal site for the property grid. Services come from the designer host. It has no
        /// container, reports DesignMode false and ignores name changes.
        /// </summary>
        private class PropertyGridSite : ISite, IServiceProvider
        {
            private IComponent m_component;
            private bool m_inGetService;
            /// <summary>
            /// The designer host passed by the ListComponentEditor constructor, and every lookup is
            /// forwarded to it.
            /// </summary>
            private IServiceProvider m_sp;

            public PropertyGridSite(IServiceProvider provider, IComponent component)
            {
                this.m_sp = provider;
                this.m_component = component;
            }

            public object GetService(Type t)
            {
                object service = null;
                // A request made while another is still in progress returns null instead of
                // recursing back into the provider.
                if (!this.m_inGetService && this.m_sp != null)
                {
                    try
                    {
                        this.m_inGetService = true;
                        service = this.m_sp.GetService(t);
                    }
                    finally
                    {
                        // Cleared in finally, so an exception from the provider does not leave the
                        // site refusing every later request.
                        this.m_inGetService = false;
                    }
                }
                return service;
            }

            /// <summary>
            /// The property grid this site was created for.
            /// </summary>
            public IComponent Component
            {
                get { return this.m_component; }
            }

            public IContainer Container
            {
                get { return null; }
            }

            public bool DesignMode
            {
                get { return false; }
            }

            public string Name
            {
                get { return null; }
                set { }
            }
        }
    }
}
