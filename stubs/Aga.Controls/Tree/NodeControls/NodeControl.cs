// Stand-in for Aga.Controls (TreeViewAdv library): the parts of a row (text, icon) and their values.
using System;
using System.ComponentModel;

namespace Aga.Controls.Tree.NodeControls
{
    public abstract class NodeControl : Component
    {
        public int LeftMargin { get; set; }

        /// <summary>
        /// Columns are not drawn by this stand-in; the value is only kept.
        /// </summary>
        public object ParentColumn { get; set; }
    }

    /// <summary>
    /// Takes its value from the node's object: the property named by DataPropertyName, or, in
    /// virtual mode, whatever the ValueNeeded handlers give.
    /// </summary>
    public abstract class BindableControl : NodeControl
    {
        public string DataPropertyName { get; set; }

        public bool VirtualMode { get; set; }

        public event EventHandler<NodeControlValueEventArgs> ValueNeeded;

        public virtual object GetValue(TreeNodeAdv node)
        {
            if (VirtualMode)
            {
                NodeControlValueEventArgs args = new NodeControlValueEventArgs(node);
                if (ValueNeeded != null)
                    ValueNeeded(this, args);
                return args.Value;
            }
            if (string.IsNullOrEmpty(DataPropertyName) || node.Tag == null)
                return null;
            PropertyDescriptor property = TypeDescriptor.GetProperties(node.Tag)[DataPropertyName];
            return property == null ? null : property.GetValue(node.Tag);
        }
    }

    public class NodeTextBox : BindableControl
    {
        /// <summary>
        /// In-place editing is not offered by this stand-in; the value is only kept.
        /// </summary>
        public bool EditEnabled { get; set; }

        public bool IncrementalSearchEnabled { get; set; }
    }

    /// <summary>
    /// Icons are not drawn by this stand-in (the callers give none).
    /// </summary>
    public class NodeIcon : BindableControl
    {
    }

    public class NodeStateIcon : NodeIcon
    {
    }

    public class NodeEventArgs : EventArgs
    {
        private readonly TreeNodeAdv _node;

        public TreeNodeAdv Node
        {
            get { return _node; }
        }

        public NodeEventArgs(TreeNodeAdv node)
        {
            _node = node;
        }
    }

    public class NodeControlValueEventArgs : NodeEventArgs
    {
        public object Value { get; set; }

        public NodeControlValueEventArgs(TreeNodeAdv node)
            : base(node)
        {
        }
    }
}
