/*
 * Feeds a tree view one level of rows, the relations of the parent table. Each relation is tested
 * against the omitted tables while the root is enumerated, so a change to that list shows on the
 * next request. Tables are matched by Name, not by reference.
 */
using System;
using System.Collections.Generic;
using Aga.Controls.Tree;

namespace DorbeVo.DataDictionary.Design
{
    /// <summary>
    /// Flat picker list of the parent table's relations. A relation is left out when the table at
    /// its far end (Relation when one-to-many from the parent, else Table) is omitted by name.
    /// </summary>
    class SelectRelationTreeModel : DCTBaseTreeModel, ITreeModel
    {
        private ITable _ParentTable;
        /// <summary>
        /// May be null, in which case no relation is left out.
        /// </summary>
        private IEnumerable<ITable> _OmitedItems;

        public SelectRelationTreeModel(IDataDictionary dct, ITable parentTable, IEnumerable<ITable> omitedItems)
            : base(dct)
        {
            _ParentTable = parentTable;
            _OmitedItems = omitedItems;
        }

        public ITable ParentTable
        {
            get { return _ParentTable; }
        }

        /// <summary>
        /// A linear scan that skips null entries. Names are compared with string ==, so case
        /// matters and a name that differs only in case is not omitted.
        /// </summary>
        private bool isOmited(ITable table)
        {
            if (_OmitedItems != null)
            {
                foreach (ITable item in _OmitedItems)
                {
                    if (item != null && item.Name == table.Name) return true;
                }
            }
            return false;
        }

        #region ITreeModel Members

        public System.Collections.IEnumerable GetChildren(TreePath treePath)
        {
            if (treePath.IsEmpty())
            {
                foreach (IRelation rel in _ParentTable.Relations)
                {
                    // Only the far end is tested: a relation whose near side is in the omitted
                    // list is still listed.
                    ITable farEnd = rel.IsOneToMany(_ParentTable) ? rel.Relation : rel.Table;
                    if (isOmited(farEnd)) continue;
                    yield return rel;
                }
            }
        }

        /// <summary>
        /// Relations are shown as leaves with no children.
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
