// Stand-in for Aga.Controls (TreeViewAdv library): the chain of model objects from the root to a node.
using System;

namespace Aga.Controls.Tree
{
    public class TreePath
    {
        private readonly object[] _path;

        public object[] FullPath
        {
            get { return _path; }
        }

        public object LastNode
        {
            get { return _path.Length > 0 ? _path[_path.Length - 1] : null; }
        }

        public TreePath()
        {
            _path = new object[0];
        }

        public TreePath(object node)
        {
            _path = new object[] { node };
        }

        public TreePath(object[] path)
        {
            _path = path;
        }

        public bool IsEmpty()
        {
            return _path.Length == 0;
        }
    }
}
