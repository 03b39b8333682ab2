// Stand-in for Aga.Controls (TreeViewAdv library): a tree control that shows an ITreeModel,
// drawn by a Windows Forms TreeView; node text comes from the NodeTextBox controls.
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Drawing;
using System.Text;
using System.Windows.Forms;
using Aga.Controls.Tree.NodeControls;

namespace Aga.Controls.Tree
{
    public class TreeViewAdv : Control
    {
        private readonly TreeView _view;
        private readonly TreeNodeAdv _root;
        private readonly Collection<NodeControl> _nodeControls = new Collection<NodeControl>();
        private ITreeModel _model;
        private TreeNodeAdv _selected;
        private bool _syncing;

        public event EventHandler SelectionChanged;

        public TreeViewAdv()
        {
            _root = new TreeNodeAdv(null);
            _root.IsExpanded = true;
            _view = new TreeView();
            _view.Dock = DockStyle.Fill;
            _view.HideSelection = false;
            _view.BeforeExpand += View_BeforeExpand;
            _view.AfterCollapse += View_AfterCollapse;
            _view.AfterSelect += View_AfterSelect;
            _view.MouseDoubleClick += delegate (object sender, MouseEventArgs e) { OnMouseDoubleClick(e); };
            _view.MouseClick += delegate (object sender, MouseEventArgs e) { OnMouseClick(e); };
            _view.KeyDown += delegate (object sender, KeyEventArgs e) { OnKeyDown(e); };
            _view.NodeMouseClick += View_NodeMouseClick;
            Controls.Add(_view);
        }

        #region Properties

        public ITreeModel Model
        {
            get { return _model; }
            set
            {
                if (_model == value)
                    return;
                if (_model != null)
                {
                    _model.NodesChanged -= Model_NodesChanged;
                    // In this stub, inserted and removed notifications share the changed-handler,
                    // which re-reads the parent's whole child list; the library applies the
                    // notified children one by one.
                    _model.NodesInserted -= Model_NodesChanged;
                    _model.NodesRemoved -= Model_NodesChanged;
                    _model.StructureChanged -= Model_StructureChanged;
                }
                _model = value;
                if (_model != null)
                {
                    _model.NodesChanged += Model_NodesChanged;
                    _model.NodesInserted += Model_NodesChanged;
                    _model.NodesRemoved += Model_NodesChanged;
                    _model.StructureChanged += Model_StructureChanged;
                }
                _root.Nodes.Clear();
                ReadChildren(_root);
            }
        }

        public Collection<NodeControl> NodeControls
        {
            get { return _nodeControls; }
        }

        public TreeNodeAdv Root
        {
            get { return _root; }
        }

        public TreeNodeAdv SelectedNode
        {
            get { return _selected; }
            set
            {
                // Choosing a node again still counts as a selection change; only null over null
                // does not.
                if (value == null && _selected == null)
                    return;
                if (value != null)
                {
                    for (TreeNodeAdv n = value.Parent; n != null && n != _root; n = n.Parent)
                    {
                        if (n.View != null)
                            n.View.Expand();
                    }
                }
                _syncing = true;
                _view.SelectedNode = value == null ? null : value.View;
                _syncing = false;
                _selected = value;
                OnSelectionChanged();
            }
        }

        /// <summary>
        /// Number of rows shown: the root's children and the children of every expanded node.
        /// </summary>
        public int ItemCount
        {
            get { return CountRows(_root); }
        }

        /// <summary>
        /// These five values are only stored: nothing in this stub reads them, while in the library
        /// they affect painting, tool tips and clicks below the last row.
        /// </summary>
        public object DefaultToolTipProvider { get; set; }
        public Color DragDropMarkColor { get; set; }
        public bool GoToLastWhenClickBelowLast { get; set; }
        public Color InactiveRowColor { get; set; }
        public Color SelectedRowColor { get; set; }

        public bool FullRowSelect
        {
            get { return _view.FullRowSelect; }
            set { _view.FullRowSelect = value; }
        }

        public Color LineColor
        {
            get { return _view.LineColor; }
            set { _view.LineColor = value; }
        }

        public bool ShowLines
        {
            get { return _view.ShowLines; }
            set { _view.ShowLines = value; _view.ShowRootLines = value; }
        }

        public bool ShowPlusMinus
        {
            get { return _view.ShowPlusMinus; }
            set { _view.ShowPlusMinus = value; }
        }

        #endregion

        #region Methods

        public void ExpandAll()
        {
            ExpandAll(_root);
        }

        private void ExpandAll(TreeNodeAdv node)
        {
            if (!node.IsLoaded)
                ReadChildren(node);
            foreach (TreeNodeAdv child in node.Nodes.ToArray())
            {
                if (!child.IsLeaf)
                {
                    child.View.Expand();
                    ExpandAll(child);
                }
            }
        }

        /// <summary>
        /// Follows the path's objects from the root; null when a step is not found.
        /// </summary>
        public TreeNodeAdv FindNode(TreePath path)
        {
            TreeNodeAdv node = _root;
            foreach (object obj in path.FullPath)
            {
                if (!node.IsLoaded)
                    ReadChildren(node);
                node = node.Nodes.Find(n => object.Equals(n.Tag, obj));
                if (node == null)
                    return null;
            }
            return node;
        }

        public TreeNodeAdv GetNodeAt(Point point)
        {
            TreeNode view = _view.GetNodeAt(point);
            return view == null ? null : view.Tag as TreeNodeAdv;
        }

        /// <summary>
        /// The shown rows in display order (used by the Locator).
        /// </summary>
        internal IEnumerable<TreeNodeAdv> VisibleNodes()
        {
            return Rows(_root);
        }

        private IEnumerable<TreeNodeAdv> Rows(TreeNodeAdv parent)
        {
            foreach (TreeNodeAdv node in parent.Nodes.ToArray())
            {
                yield return node;
                if (node.IsExpanded)
                    foreach (TreeNodeAdv child in Rows(node))
                        yield return child;
            }
        }

        /// <summary>
        /// The text of a row: the values of the node's text controls.
        /// </summary>
        internal string GetNodeText(TreeNodeAdv node)
        {
            StringBuilder text = new StringBuilder();
            foreach (NodeControl control in _nodeControls)
            {
                NodeTextBox box = control as NodeTextBox;
                if (box == null)
                    continue;
                object value = box.GetValue(node);
                if (value == null)
                    continue;
                if (text.Length > 0)
                    text.Append(' ');
                text.Append(value);
            }
            return text.ToString();
        }

        private TreePath GetPath(TreeNodeAdv node)
        {
            List<object> path = new List<object>();
            for (TreeNodeAdv n = node; n != null && n != _root; n = n.Parent)
                path.Insert(0, n.Tag);
            return new TreePath(path.ToArray());
        }

        private int CountRows(TreeNodeAdv parent)
        {
            int count = 0;
            foreach (TreeNodeAdv node in parent.Nodes)
            {
                count++;
                if (node.IsExpanded)
                    count += CountRows(node);
            }
            return count;
        }

        private bool IsInTree(TreeNodeAdv node)
        {
            for (TreeNodeAdv n = node; n != _root; n = n.Parent)
            {
                if (n.Parent == null || !n.Parent.Nodes.Contains(n))
                    return false;
            }
            return true;
        }

        /// <summary>
        /// Reads a node's children from the model again, keeping the nodes whose object is still
        /// there, and rebuilds their rows.
        /// </summary>
        private void ReadChildren(TreeNodeAdv parent)
        {
            List<TreeNodeAdv> old = new List<TreeNodeAdv>(parent.Nodes);
            List<TreeNodeAdv> list = new List<TreeNodeAdv>();
            if (_model != null)
            {
                System.Collections.IEnumerable children = _model.GetChildren(GetPath(parent));
                if (children != null)
                {
                    foreach (object obj in children)
                    {
                        int i = old.FindIndex(n => object.Equals(n.Tag, obj));
                        TreeNodeAdv node;
                        if (i >= 0)
                        {
                            node = old[i];
                            old.RemoveAt(i);
                        }
                        else
                        {
                            node = new TreeNodeAdv(obj);
                            node.Parent = parent;
                        }
                        list.Add(node);
                    }
                }
            }
            parent.Nodes.Clear();
            parent.Nodes.AddRange(list);
            parent.IsLoaded = true;

            TreeNodeCollection rows = parent == _root ? _view.Nodes : parent.View.Nodes;
            _syncing = true;
            _view.BeginUpdate();
            rows.Clear();
            foreach (TreeNodeAdv node in list)
            {
                if (node.View == null)
                {
                    node.View = new TreeNode();
                    node.View.Tag = node;
                    node.IsLeaf = _model.IsLeaf(GetPath(node));
                    if (!node.IsLeaf)
                        node.View.Nodes.Add(new TreeNode());  // placeholder until expanded
                }
                node.View.Text = GetNodeText(node);
                rows.Add(node.View);
                if (node.IsExpanded)
                    node.View.Expand();
            }
            _view.EndUpdate();

            if (_selected != null && !IsInTree(_selected))
            {
                _selected = null;
                _view.SelectedNode = null;
                _syncing = false;
                OnSelectionChanged();
            }
            else
            {
                if (_selected != null)
                    _view.SelectedNode = _selected.View;
                _syncing = false;
            }
        }

        private void RefreshText(TreeNodeAdv parent)
        {
            foreach (TreeNodeAdv node in parent.Nodes)
            {
                node.View.Text = GetNodeText(node);
                if (node.IsLoaded)
                    RefreshText(node);
            }
        }

        #endregion

        #region Events

        protected virtual void OnSelectionChanged()
        {
            if (SelectionChanged != null)
                SelectionChanged(this, EventArgs.Empty);
        }

        protected override void OnHandleCreated(EventArgs e)
        {
            base.OnHandleCreated(e);
            // Value handlers may have been attached after the model was set.
            RefreshText(_root);
        }

        protected override void OnBackColorChanged(EventArgs e)
        {
            base.OnBackColorChanged(e);
            _view.BackColor = BackColor;
        }

        private void View_BeforeExpand(object sender, TreeViewCancelEventArgs e)
        {
            TreeNodeAdv node = e.Node.Tag as TreeNodeAdv;
            if (node == null)
                return;
            if (!node.IsLoaded)
                ReadChildren(node);
            node.IsExpanded = true;
        }

        private void View_AfterCollapse(object sender, TreeViewEventArgs e)
        {
            TreeNodeAdv node = e.Node.Tag as TreeNodeAdv;
            if (node != null)
                node.IsExpanded = false;
        }

        private void View_AfterSelect(object sender, TreeViewEventArgs e)
        {
            if (_syncing)
                return;
            TreeNodeAdv node = e.Node == null ? null : e.Node.Tag as TreeNodeAdv;
            if (node != _selected)
            {
                _selected = node;
                OnSelectionChanged();
            }
        }

        /// <summary>
        /// A click on the node already selected selects it again.
        /// </summary>
        private void View_NodeMouseClick(object sender, TreeNodeMouseClickEventArgs e)
        {
            if (e.Node != null && _selected != null && e.Node.Tag == _selected)
                OnSelectionChanged();
        }

        private TreeNodeAdv NodeOf(TreePath path)
        {
            if (path == null || path.IsEmpty())
                return _root;
            return FindNode(path);
        }

        private void Model_NodesChanged(object sender, TreeModelEventArgs e)
        {
            TreeNodeAdv parent = NodeOf(e.Path);
            if (parent != null && parent.IsLoaded)
                ReadChildren(parent);
        }

        private void Model_StructureChanged(object sender, TreePathEventArgs e)
        {
            TreeNodeAdv parent = NodeOf(e.Path);
            if (parent != null && parent.IsLoaded)
            {
                if (parent != _root)
                    parent.Nodes.Clear();
                else
                    _root.Nodes.Clear();
                ReadChildren(parent);
            }
        }

        #endregion
    }
}
