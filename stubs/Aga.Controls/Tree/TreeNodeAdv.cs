// Stand-in for Aga.Controls (TreeViewAdv library): one node of a TreeViewAdv, holding the model object as Tag.
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Windows.Forms;

namespace Aga.Controls.Tree
{
    public class TreeNodeAdv
    {
        private readonly object _tag;
        internal readonly List<TreeNodeAdv> Nodes = new List<TreeNodeAdv>();
        private readonly ReadOnlyCollection<TreeNodeAdv> _children;

        internal TreeNodeAdv Parent;
        internal TreeNode View;       // the row showing this node
        internal bool IsLoaded;       // children read from the model
        internal bool IsLeaf;
        internal bool IsExpanded;

        public object Tag
        {
            get { return _tag; }
        }

        public ReadOnlyCollection<TreeNodeAdv> Children
        {
            get { return _children; }
        }

        internal TreeNodeAdv(object tag)
        {
            _tag = tag;
            _children = new ReadOnlyCollection<TreeNodeAdv>(Nodes);
        }
    }
}
