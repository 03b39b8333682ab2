/*
 * Shows a modal list of one table's keys and returns the key the user picks. A caller goes through
 * a public static Select, which builds a dialog, runs Init to check its arguments and attach a
 * SelectKeyTreeModel, shows it (through an editor service, an owner window or neither), then reads
 * the result before disposing. The form's handlers keep _KeySelected in step with the tree, and
 * the Select button, Enter or a double-click close with OK. On load the tree is expanded and the
 * caller's key is selected, or the first node if there is none.
 */
namespace DorbeVo.DataDictionary.Design
{
    using System;
    using System.Drawing;
    using System.Windows.Forms;
    using System.Windows.Forms.Design;

    /// <summary>
    /// Modal picker for one key of a table. Callers go through the static Select methods, which
    /// return the original key on any result other than OK.
    /// </summary>
    public class SelectKeyDialog : Form
    {
        private ITable _ParentTable;
        /// <summary>
        /// The current pick. Init seeds it, SelectionChanged and Cancel overwrite it, and the
        /// Select methods read it through DialogResultSelected after the dialog closes.
        /// </summary>
        private IKey _KeySelected;

        private System.ComponentModel.IContainer components;
        private Button _CancelButton;
        private Button _SelectButton;
        private Aga.Controls.Tree.TreeViewAdv KeysTreeViewAdv;
        private Aga.Controls.Tree.NodeControls.NodeStateIcon KeyNodeStateIcon;
        private Aga.Controls.Tree.NodeControls.NodeTextBox KeyNodeTextBox;
        private Aga.Controls.Tree.Locator locator1;

        #region Constructor
        private SelectKeyDialog()
            : base()
        {
            InitializeComponent();
        }

        #endregion
       
        #region Initial Setup
        /// <summary>
        /// selectedKey may be null; the load handler then selects the first node.
        /// </summary>
        private void Init(IDataDictionary dct, ITable parentFile, IKey selectedKey)
        {
            // Both checks throw before the dialog is shown, so a caller never sees an empty picker
            // for a missing table; selectedKey is not checked.
            if (dct == null)
            {
                throw new ArgumentNullException("dct");
            }

            if (parentFile == null)
            {
                throw new ArgumentNullException("parentFile");
            }

            this.Text = string.Format("Select a Key from: {0}", parentFile.Name);
            _ParentTable = parentFile;

            // The handler is static and keeps no state, so this subscription holds no extra
            // reference to the form.
            this.KeyNodeStateIcon.ValueNeeded += new EventHandler<Aga.Controls.Tree.NodeControls.NodeControlValueEventArgs>(KeyNodeStateIcon_ValueNeeded);

            // The model is attached here, after the constructor, so the tree has keys before the
            // Load handler expands it and looks up _KeySelected.
            this.KeysTreeViewAdv.Model = new SelectKeyTreeModel(dct, parentFile);
            _KeySelected = selectedKey;
        }

        public static IKey Select(IDataDictionary dct, ITable parentFile, IKey selectedKey)
        {
            // Typed as IWin32Window because a bare null would match both the IWin32Window and the
            // IWindowsFormsEditorService overloads.
            IWin32Window formHost = null;
            return Select(formHost, dct, parentFile, selectedKey);
        }

    public static IKey Select(IWindowsFormsEditorService formHost, IDataDictionary dct, ITable parentFile, IKey selectedKey)
        {
            // Disposed right after the result is read, so each call builds a new dialog.
            using (SelectKeyDialog dlg = new SelectKeyDialog())
            {
                dlg.Init(dct, parentFile, selectedKey);

                if (formHost == null)
                {
                    dlg.ShowDialog();
                }
                else
                {
                    formHost.ShowDialog(dlg);
                }

                // DialogResult is read while the dialog is still undisposed. Closing through the
                // title bar gives Cancel without running CancelButton_Click, and that case also
                // returns selectedKey.
                if (dlg.DialogResult == DialogResult.OK)
                {
                    // On OK this may be null: the Select button closes even when no node is
                    // selected or the selected node's tag is not an IKey.
                    return dlg.DialogResultSelected;
                }
                else
                {
                    // Cancel clears _KeySelected, so the caller's key is returned here instead.
                    return selectedKey;
                }
            }
        }


        /// <summary>
        /// A null owner shows the dialog with no explicit owner window.
        /// </summary>
        public static IKey Select(IWin32Window formHost, IDataDictionary dct, ITable parentFile, IKey selectedKey)
        {
            using (SelectKeyDialog dlg = new SelectKeyDialog())
            {
                dlg.Init(dct, parentFile, selectedKey);

                if (formHost == null)
                {
                    dlg.ShowDialog();
                }
                else
                {
                    // formHost becomes the owner, and StartPosition.CenterParent centres the
                    // dialog on it.
                    dlg.ShowDialog(formHost);
                }

                if (dlg.DialogResult == DialogResult.OK)
                {
                    return dlg.DialogResultSelected;
                }
                else
                {
                    return selectedKey;
                }
            }
        }
        #endregion

        /// <summary>
        /// Raised by the icon control because VirtualMode is set in InitializeComponent. The node's
        /// tag decides the value.
        /// </summary>
        private static void KeyNodeStateIcon_ValueNeeded(object sender, Aga.Controls.Tree.NodeControls.NodeControlValueEventArgs e)
        {
            IKey key = e.Node.Tag as IKey;
            if (key != null)
            {
                if (key.Primary)
                {
                    return;
                }
                else if (key.Unique)
                {
                    return;
                }
            }
            else
            {
                e.Value = null;
            }
        }


        /// <summary>
        /// Enter also lands here because the form's AcceptButton is this button. The result is
        /// whatever _KeySelected holds at that moment.
        /// </summary>
        private void SelectButton_Click(object sender, EventArgs e)
        {
            DialogResult = DialogResult.OK;
            Close();
        }

        #region Outputs
        private IKey DialogResultSelected
        {
            get { return _KeySelected; }
        }
        #endregion Outputs

        private void CancelButton_Click(object sender, EventArgs e)
        {
            _KeySelected = null;
            DialogResult = DialogResult.Cancel;

            Close();
        }

        /// <summary>
        /// Fires on every click and arrow-key move, so _KeySelected always tracks the highlighted
        /// row.
        /// </summary>
        private void KeysTreeViewAdv_SelectionChanged(object sender, EventArgs e)
        {
            if (this.KeysTreeViewAdv.SelectedNode != null)
            {
                // A node whose tag is not an IKey leaves nothing selected, so a double-click on it
                // does nothing.
                _KeySelected = this.KeysTreeViewAdv.SelectedNode.Tag as IKey;
            }
            else
            {
                _KeySelected = null;
            }
        }

        private void KeysTreeViewAdv_MouseDoubleClick(object sender, MouseEventArgs e)
        {
            // A double-click with no key selected leaves the dialog open.
            if (_KeySelected != null)
            {
                DialogResult = DialogResult.OK;
                Close();
            }
        }

        /// <summary>
        /// Runs once, before the first paint.
        /// </summary>
        private void SelectKey_Load(object sender, EventArgs e)
        {
            // Children[0] is only read when the table has at least one key. With none, nothing is
            // selected but the tree still gets focus.
            if (this.KeysTreeViewAdv.Root != null && this.KeysTreeViewAdv.Root.Children.Count > 0)
            {

                // The tree is expanded before the selected key's node is looked up.
                this.KeysTreeViewAdv.ExpandAll();
                if (_KeySelected == null)
                {
                    this.KeysTreeViewAdv.SelectedNode = KeysTreeViewAdv.Root.Children[0];
                }
                else
                {
                    // FindNode returns null when selectedKey is not in this table's tree. Nothing
                    // is then selected here, and SelectKeyDialog_Shown falls back to the first
                    // node.
                    this.KeysTreeViewAdv.SelectedNode = KeysTreeViewAdv.FindNode(new Aga.Controls.Tree.TreePath(_KeySelected));
                }
            }
            // The tree gets focus so typing goes to its incremental search.
            KeysTreeViewAdv.Select();
        }

        /// <summary>
        /// Covers the case where the caller's key was not found on load. For example, a key from
        /// another table leaves SelectedNode null, so the first key is highlighted instead. The
        /// ItemCount check keeps Children[0] from being read on an empty tree.
        /// </summary>
        private void SelectKeyDialog_Shown(object sender, EventArgs e)
        {
            if (this.KeysTreeViewAdv.ItemCount > 0 && this.KeysTreeViewAdv.SelectedNode == null)
            {
                this.KeysTreeViewAdv.SelectedNode = KeysTreeViewAdv.Root.Children[0];
            }
        }

        /// <summary>
        /// InitializeComponent never creates components, so the null check keeps Dispose from
        /// throwing.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && components != null)
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Windows Form Designer generated code
        /// <summary>
        /// The tree's Model stays null here and is set later in Init. locator1 searches
        /// KeysTreeViewAdv through TreeToSearch, and the Select button's TabIndex of 0 sits ahead
        /// of Cancel's 1.
        /// </summary>
        private void InitializeComponent()
        {
            this._SelectButton = new Button();
            this._CancelButton = new Button();
            this.KeysTreeViewAdv = new Aga.Controls.Tree.TreeViewAdv();
            this.KeyNodeStateIcon = new Aga.Controls.Tree.NodeControls.NodeStateIcon();
            this.KeyNodeTextBox = new Aga.Controls.Tree.NodeControls.NodeTextBox();
            this.locator1 = new Aga.Controls.Tree.Locator();
            this.SuspendLayout();
            // 
            // _SelectButton
            // 
            this._SelectButton.Anchor = AnchorStyles.Bottom | AnchorStyles.Right;
            this._SelectButton.Location = new Point(197, 288);
            this._SelectButton.Margin = new Padding(4);
            this._SelectButton.Name = "_SelectButton";
            this._SelectButton.Size = new Size(100, 28);
            this._SelectButton.TabIndex = 0;
            this._SelectButton.Text = "&Select";
            this._SelectButton.UseVisualStyleBackColor = true;
            this._SelectButton.Click += new EventHandler(this.SelectButton_Click);
            // 
            // _CancelButton
            // 
            this._CancelButton.Anchor = AnchorStyles.Bottom | AnchorStyles.Right;
            this._CancelButton.DialogResult = DialogResult.Cancel;
            this._CancelButton.Location = new Point(308, 288);
            this._CancelButton.Margin = new Padding(4);
            this._CancelButton.Name = "_CancelButton";
            this._CancelButton.Size = new Size(100, 28);
            this._CancelButton.TabIndex = 1;
            this._CancelButton.Text = "&Cancel";
            this._CancelButton.UseVisualStyleBackColor = true;
            this._CancelButton.Click += new EventHandler(this.CancelButton_Click);
            // 
            // KeysTreeViewAdv
            // 
            this.KeysTreeViewAdv.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
            this.KeysTreeViewAdv.BackColor = SystemColors.Window;
            this.KeysTreeViewAdv.Cursor = Cursors.Default;
            this.KeysTreeViewAdv.DefaultToolTipProvider = null;
            this.KeysTreeViewAdv.DragDropMarkColor = Color.Black;
            this.KeysTreeViewAdv.FullRowSelect = true;
            this.KeysTreeViewAdv.GoToLastWhenClickBelowLast = false;
            this.KeysTreeViewAdv.InactiveRowColor = SystemColors.ControlLight;
            this.KeysTreeViewAdv.LineColor = SystemColors.ControlDark;
            this.KeysTreeViewAdv.Location = new Point(13, 40);
            this.KeysTreeViewAdv.Margin = new Padding(4);
            this.KeysTreeViewAdv.Model = null;
            this.KeysTreeViewAdv.Name = "KeysTreeViewAdv";
            this.KeysTreeViewAdv.NodeControls.Add(this.KeyNodeStateIcon);
            this.KeysTreeViewAdv.NodeControls.Add(this.KeyNodeTextBox);
            this.KeysTreeViewAdv.SelectedNode = null;
            this.KeysTreeViewAdv.SelectedRowColor = SystemColors.Highlight;
            this.KeysTreeViewAdv.ShowLines = false;
            this.KeysTreeViewAdv.ShowPlusMinus = false;
            this.KeysTreeViewAdv.Size = new Size(398, 240);
            this.KeysTreeViewAdv.TabIndex = 0;
            this.KeysTreeViewAdv.MouseDoubleClick += new MouseEventHandler(this.KeysTreeViewAdv_MouseDoubleClick);
            this.KeysTreeViewAdv.SelectionChanged += new EventHandler(this.KeysTreeViewAdv_SelectionChanged);
            // 
            // KeyNodeStateIcon
            // 
            this.KeyNodeStateIcon.LeftMargin = 1;
            this.KeyNodeStateIcon.ParentColumn = null;
            this.KeyNodeStateIcon.VirtualMode = true;
            // 
            // KeyNodeTextBox
            // 
            this.KeyNodeTextBox.DataPropertyName = "Label";
            this.KeyNodeTextBox.IncrementalSearchEnabled = true;
            this.KeyNodeTextBox.LeftMargin = 3;
            this.KeyNodeTextBox.ParentColumn = null;
            // 
            // locator1
            // 
            this.locator1.Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right;
            this.locator1.InString = true;
            this.locator1.Location = new Point(13, 9);
            this.locator1.Margin = new Padding(0);
            this.locator1.Name = "locator1";
            this.locator1.Size = new Size(398, 26);
            this.locator1.TabIndex = 2;
            this.locator1.TreeToSearch = this.KeysTreeViewAdv;
            // 
            // SelectKeyDialog
            // 
            this.AcceptButton = this._SelectButton;
            this.AutoScaleDimensions = new SizeF(8F, 16F);
            this.AutoScaleMode = AutoScaleMode.Font;
            this.ClientSize = new Size(424, 331);
            this.Controls.Add(this.locator1);
            this.Controls.Add(this._CancelButton);
            this.Controls.Add(this._SelectButton);
            this.Controls.Add(this.KeysTreeViewAdv);
            this.Margin = new Padding(4);
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "SelectKeyDialog";
            this.ShowIcon = false;
            this.ShowInTaskbar = false;
            this.StartPosition = FormStartPosition.CenterParent;
            this.Text = "Select a Key";
            this.Load += new EventHandler(this.SelectKey_Load);
            this.Shown += new EventHandler(this.SelectKeyDialog_Shown);
            this.ResumeLayout(false);
        }
        #endregion
    }
}
