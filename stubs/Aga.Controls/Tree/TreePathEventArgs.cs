// Stand-in for Aga.Controls (TreeViewAdv library): event data of model changes.
using System;

namespace Aga.Controls.Tree
{
    public class TreePathEventArgs : EventArgs
    {
        private readonly TreePath _path;

        public TreePath Path
        {
            get { return _path; }
        }

        public TreePathEventArgs()
        {
            _path = new TreePath();
        }

        public TreePathEventArgs(TreePath path)
        {
            _path = path;
        }
    }

    /// <summary>
    /// Names the changed child objects; the one-object form means a child of the root.
    /// </summary>
    public class TreeModelEventArgs : TreePathEventArgs
    {
        private readonly object[] _children;

        public object[] Children
        {
            get { return _children; }
        }

        public TreeModelEventArgs(object child)
            : base(new TreePath())
        {
            _children = new object[] { child };
        }

        public TreeModelEventArgs(TreePath parent, object[] children)
            : base(parent)
        {
            _children = children;
        }
    }
}
