/*
 * Runs a modal pick-one-field dialog. A static Select fills the parent tree, or collapses it for a
 * single table. Run stores the caller's field in _FieldSelected and shows the form. On Shown, the
 * dialog walks the parents until the field list holds that field. Selecting a parent reloads the
 * one shared field model. Selecting a field overwrites _FieldSelected, and Run hands it back only
 * when the dialog ends with OK.
 */
namespace DorbeVo.DataDictionary.Design
{
    using System;
    using System.Drawing;
    using System.Windows.Forms;
    using System.Windows.Forms.Design;

    using Aga.Controls.Tree;
    using Aga.Controls.Tree.NodeControls;

    /// <summary>
    /// Modal picker for one field: the data parents (views and their joins, global data, local
    /// data) on the left, the chosen parent's fields on the right. Callers go through the static
    /// Select methods, which return the original field on any result other than OK.
    /// </summary>
    public class SelectFieldDialog : Form
    {
        /// <summary>
        /// Holds the caller's field until the dialog is shown, then follows the field list's
        /// current selection.
        /// </summary>
        private IField _FieldSelected;
        /// <summary>
        /// The one model the field list uses for the dialog's whole life; its content is swapped
        /// through ChangeParentContent.
        /// </summary>
        private SelectFieldChildTreeModel _FieldsModel;

        private Button _CancelButton;
        private Button _SelectButton;
        private SplitContainer splitContainer1;
        private TreeViewAdv EntityTreeViewAdv;
        private NodeTextBox EntityNodeTextBox;
        private TreeViewAdv FieldsTreeViewAdv;
        private NodeTextBox FieldNodeTextBox;
        private Locator locator1;

        private SelectFieldDialog()
        {
            InitializeComponent();
            // FieldNodeTextBox is in VirtualMode, so row text comes from this handler; it can only
            // be attached after InitializeComponent has created the control.
            this.FieldNodeTextBox.ValueNeeded += new EventHandler<NodeControlValueEventArgs>(FieldNodeTextBox_ValueNeeded);
            _FieldsModel = new SelectFieldChildTreeModel();
            this.FieldsTreeViewAdv.Model = _FieldsModel;
        }

        /// <summary>
        /// A procedure provider also offers its views and local data; any other provider offers
        /// its global data only.
        /// </summary>
        public static IField Select(IWindowsFormsEditorService formHost, IApplicationDataProvider provider, IField selected)
        {
            if (provider == null)
            {
                throw new ArgumentNullException("provider");
            }
            using (SelectFieldDialog dlg = new SelectFieldDialog())
            {
                if (provider is IProcedureDataProvider)
                {
                    dlg.EntityTreeViewAdv.Model = new SelectFieldParentTreeModel((IProcedureDataProvider)provider);
                }
                else
                {
                    dlg.EntityTreeViewAdv.Model = new SelectFieldParentTreeModel(provider);
                }
                // Expanded before the dialog is shown so every level of parents is visible.
                dlg.EntityTreeViewAdv.ExpandAll();
                return dlg.Run(formHost, selected);
            }
        }

        /// <summary>
        /// Lists the columns of one table only; the parent list is hidden.
        /// </summary>
        public static IColumn Select(IWindowsFormsEditorService formHost, ITable table, IColumn selected)
        {
            if (table == null)
            {
                throw new ArgumentNullException("table");
            }
            using (SelectFieldDialog dlg = new SelectFieldDialog())
            {
                dlg.Text = string.Format("Select a Column from: {0}", table.Name);
                // The parent tree gets no model here, so the Shown handler finds no parent rows
                // and looks the field up directly in the field list.
                dlg.splitContainer1.Panel1Collapsed = true;
                dlg._FieldsModel.ChangeParentContent(new View(table));
                // Null when the field returned is not an IColumn.
                return dlg.Run(formHost, selected) as IColumn;
            }
        }

        private IField Run(IWindowsFormsEditorService formHost, IField selected)
        {
            // Seeding the field here is what the Shown handler reads to decide which row to
            // preselect.
            _FieldSelected = selected;
            if (formHost == null)
            {
                ShowDialog();
            }
            else
            {
                formHost.ShowDialog(this);
            }
            // Cancel, Escape or closing the window returns the caller's field unchanged. Select
            // with no field chosen returns null.
            if (DialogResult == DialogResult.OK)
            {
                return _FieldSelected;
            }
            return selected;
        }

        /// <summary>
        /// Rows whose Tag is not an INamedEntity get no text.
        /// </summary>
        private static void FieldNodeTextBox_ValueNeeded(object sender, NodeControlValueEventArgs e)
        {
            if (e.Node.Tag is INamedEntity)
            {
                e.Value = ((INamedEntity)e.Node.Tag).Name;
            }
        }

        /// <summary>
        /// Shows the field given to Select under the first parent that holds it; without one (or
        /// when no parent holds it) the first parent is chosen.
        /// </summary>
        private void SelectFieldDialog_Shown(object sender, EventArgs e)
        {
            // Copied first because selecting nodes during the search can fire
            // FieldsTreeViewAdv_SelectionChanged, which overwrites _FieldSelected.
            IField wanted = _FieldSelected;
            if (this.EntityTreeViewAdv.ItemCount > 0)
            {
                if (wanted == null || !ShowField(this.EntityTreeViewAdv.Root, wanted))
                {
                    this.EntityTreeViewAdv.SelectedNode = this.EntityTreeViewAdv.Root.Children[0];
                }
            }
            else if (wanted != null)
            {
                // If the field is not in the list, FindNode gives null and nothing is selected.
                this.FieldsTreeViewAdv.SelectedNode = this.FieldsTreeViewAdv.FindNode(new TreePath(wanted));
            }
            // Moves focus to the field list, so typing there uses its incremental search.
            this.FieldsTreeViewAdv.Select();
        }

        /// <summary>
        /// Depth-first search, each parent before its children. Selecting a parent fires
        /// EntityTreeViewAdv_SelectionChanged, which reloads the field model, so FindNode then
        /// searches that parent's fields.
        /// </summary>
        private bool ShowField(TreeNodeAdv parent, IField wanted)
        {
            foreach (TreeNodeAdv node in parent.Children)
            {
                this.EntityTreeViewAdv.SelectedNode = node;
                TreeNodeAdv found = this.FieldsTreeViewAdv.FindNode(new TreePath(wanted));
                if (found != null)
                {
                    this.FieldsTreeViewAdv.SelectedNode = found;
                    return true;
                }
                if (ShowField(node, wanted))
                {
                    return true;
                }
            }
            return false;
        }

        private void EntityTreeViewAdv_SelectionChanged(object sender, EventArgs e)
        {
            if (this.EntityTreeViewAdv.SelectedNode != null)
            {
                _FieldsModel.ChangeParentContent(this.EntityTreeViewAdv.SelectedNode.Tag);
            }
        }

        private void FieldsTreeViewAdv_SelectionChanged(object sender, EventArgs e)
        {
            if (this.FieldsTreeViewAdv.SelectedNode != null)
            {
                // Rows that are not fields give null, which the double-click handler ignores.
                _FieldSelected = this.FieldsTreeViewAdv.SelectedNode.Tag as IField;
            }
            else
            {
                _FieldSelected = null;
            }
        }

        /// <summary>
        /// A double-click accepts only when a field row is selected, unlike the Select button.
        /// </summary>
        private void FieldsTreeViewAdv_MouseDoubleClick(object sender, MouseEventArgs e)
        {
            if (_FieldSelected != null)
            {
                DialogResult = DialogResult.OK;
                Close();
            }
        }

        private void SelectButton_Click(object sender, EventArgs e)
        {
            DialogResult = DialogResult.OK;
            Close();
        }

        private void CancelButton_Click(object sender, EventArgs e)
        {
            DialogResult = DialogResult.Cancel;
            Close();
        }

        #region Windows Form Designer generated code
        /// <summary>
        /// AcceptButton makes Enter act as Select and CancelButton makes Escape act as Cancel.
        /// locator1 is docked over the field list and searches it.
        /// </summary>
        private void InitializeComponent()
        {
            this._SelectButton = new Button();
            this._CancelButton = new Button();
            this.splitContainer1 = new SplitContainer();
            this.EntityTreeViewAdv = new TreeViewAdv();
            this.EntityNodeTextBox = new NodeTextBox();
            this.FieldsTreeViewAdv = new TreeViewAdv();
            this.FieldNodeTextBox = new NodeTextBox();
            this.locator1 = new Locator();
            this.splitContainer1.Panel1.SuspendLayout();
            this.splitContainer1.Panel2.SuspendLayout();
            this.splitContainer1.SuspendLayout();
            this.SuspendLayout();
            // 
            // _SelectButton
            // 
            this._SelectButton.Anchor = AnchorStyles.Bottom | AnchorStyles.Right;
            this._SelectButton.Location = new Point(305, 388);
            this._SelectButton.Name = "_SelectButton";
            this._SelectButton.Size = new Size(100, 28);
            this._SelectButton.TabIndex = 1;
            this._SelectButton.Text = "&Select";
            this._SelectButton.UseVisualStyleBackColor = true;
            this._SelectButton.Click += new EventHandler(this.SelectButton_Click);
            // 
            // _CancelButton
            // 
            this._CancelButton.Anchor = AnchorStyles.Bottom | AnchorStyles.Right;
            this._CancelButton.DialogResult = DialogResult.Cancel;
            this._CancelButton.Location = new Point(416, 388);
            this._CancelButton.Name = "_CancelButton";
            this._CancelButton.Size = new Size(100, 28);
            this._CancelButton.TabIndex = 2;
            this._CancelButton.Text = "&Cancel";
            this._CancelButton.UseVisualStyleBackColor = true;
            this._CancelButton.Click += new EventHandler(this.CancelButton_Click);
            // 
            // splitContainer1
            // 
            this.splitContainer1.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
            this.splitContainer1.Location = new Point(8, 8);
            this.splitContainer1.Name = "splitContainer1";
            this.splitContainer1.Panel1.Controls.Add(this.EntityTreeViewAdv);
            this.splitContainer1.Panel2.Controls.Add(this.FieldsTreeViewAdv);
            this.splitContainer1.Panel2.Controls.Add(this.locator1);
            this.splitContainer1.Size = new Size(508, 370);
            this.splitContainer1.SplitterDistance = 220;
            this.splitContainer1.TabIndex = 0;
            // 
            // EntityTreeViewAdv
            // 
            this.EntityTreeViewAdv.BackColor = SystemColors.Window;
            this.EntityTreeViewAdv.Dock = DockStyle.Fill;
            this.EntityTreeViewAdv.FullRowSelect = true;
            this.EntityTreeViewAdv.Name = "EntityTreeViewAdv";
            this.EntityTreeViewAdv.NodeControls.Add(this.EntityNodeTextBox);
            this.EntityTreeViewAdv.ShowLines = true;
            this.EntityTreeViewAdv.ShowPlusMinus = true;
            this.EntityTreeViewAdv.TabIndex = 0;
            this.EntityTreeViewAdv.SelectionChanged += new EventHandler(this.EntityTreeViewAdv_SelectionChanged);
            // 
            // EntityNodeTextBox
            // 
            this.EntityNodeTextBox.DataPropertyName = "Name";
            this.EntityNodeTextBox.LeftMargin = 3;
            // 
            // FieldsTreeViewAdv
            // 
            this.FieldsTreeViewAdv.BackColor = SystemColors.Window;
            this.FieldsTreeViewAdv.Dock = DockStyle.Fill;
            this.FieldsTreeViewAdv.FullRowSelect = true;
            this.FieldsTreeViewAdv.Name = "FieldsTreeViewAdv";
            this.FieldsTreeViewAdv.NodeControls.Add(this.FieldNodeTextBox);
            this.FieldsTreeViewAdv.ShowLines = false;
            this.FieldsTreeViewAdv.ShowPlusMinus = true;
            this.FieldsTreeViewAdv.TabIndex = 1;
            this.FieldsTreeViewAdv.MouseDoubleClick += new MouseEventHandler(this.FieldsTreeViewAdv_MouseDoubleClick);
            this.FieldsTreeViewAdv.SelectionChanged += new EventHandler(this.FieldsTreeViewAdv_SelectionChanged);
            // 
            // FieldNodeTextBox
            // 
            this.FieldNodeTextBox.IncrementalSearchEnabled = true;
            this.FieldNodeTextBox.LeftMargin = 3;
            this.FieldNodeTextBox.VirtualMode = true;
            // 
            // locator1
            // 
            this.locator1.Dock = DockStyle.Top;
            this.locator1.InString = true;
            this.locator1.Name = "locator1";
            this.locator1.Size = new Size(284, 26);
            this.locator1.TabIndex = 0;
            this.locator1.TreeToSearch = this.FieldsTreeViewAdv;
            // 
            // SelectFieldDialog
            // 
            this.AcceptButton = this._SelectButton;
            this.CancelButton = this._CancelButton;
            this.ClientSize = new Size(524, 426);
            this.Controls.Add(this.splitContainer1);
            this.Controls.Add(this._CancelButton);
            this.Controls.Add(this._SelectButton);
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "SelectFieldDialog";
            this.ShowIcon = false;
            this.ShowInTaskbar = false;
            this.StartPosition = FormStartPosition.CenterParent;
            this.Text = "Select a Field";
            this.Shown += new EventHandler(this.SelectFieldDialog_Shown);
            this.splitContainer1.Panel1.ResumeLayout(false);
            this.splitContainer1.Panel2.ResumeLayout(false);
            this.splitContainer1.ResumeLayout(false);
            this.ResumeLayout(false);
        }
        #endregion
    }
}
