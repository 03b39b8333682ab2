/*
 * Feeds a tree view one level of rows, each an IKey of the table given to the constructor. The
 * keys are read from the table each time the root is asked for, and every row is a leaf.
 */
using System;
using System.Collections.Generic;
using Aga.Controls.Tree;

namespace DorbeVo.DataDictionary.Design
{
    /// <summary>
    /// Flat picker list of one table's keys, in the table's order.
    /// </summary>
    class SelectKeyTreeModel : DCTBaseTreeModel, ITreeModel
    {
        private ITable _Table;

        public SelectKeyTreeModel(IDataDictionary dct, ITable table)
            : base(dct)
        {
            _Table = table;
        }

        #region ITreeModel Members

        /// <summary>
        /// Only the root path has children; any deeper path yields nothing.
        /// </summary>
        public System.Collections.IEnumerable GetChildren(TreePath treePath)
        {
            if (treePath.IsEmpty())
            {
                foreach (IKey key in _Table.Keys)
                {
                    yield return key;
                }
            }
        }

        /// <summary>
        /// Every row is a leaf, so the view shows no expanders.
        /// </summary>
        public bool IsLeaf(TreePath treePath)
        {
            return true;
        }

#pragma warning disable 0067
        /// <summary>
        /// Declared only to satisfy ITreeModel; nothing in this class raises them.
        /// </summary>
        public event EventHandler<TreeModelEventArgs> NodesChanged;
        public event EventHandler<TreeModelEventArgs> NodesInserted;
        public event EventHandler<TreeModelEventArgs> NodesRemoved;
        public event EventHandler<TreePathEventArgs> StructureChanged;
#pragma warning restore 0067

        #endregion
    }
}
