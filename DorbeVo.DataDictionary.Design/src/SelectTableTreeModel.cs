/*
 * Supplies an Aga.Controls.Tree view with a flat, one-level list of tables to pick from.
 * GetChildren yields items only for the root path, and IsLeaf marks every node as a leaf. The
 * tables shown depend on the constructor arguments: the given source tables, the tables reached
 * through a parent table's relations, or every table in the base class's DCT when neither is
 * given. A non-null omitted list removes tables whose Name matches, using isNotOmmited.
 */
using System;
using System.Collections.Generic;
using Aga.Controls.Tree;
using System.Collections;
using System.Windows.Forms;

namespace DorbeVo.DataDictionary.Design
{
  class SelectTableTreeModel : DCTBaseTreeModel, ITreeModel
  {
    private ITable _ParentTable;
    /// <summary>
    /// Tables to exclude, matched by Name; null means nothing is excluded.
    /// </summary>
    private IEnumerable<ITable> _OmitedItems;
    /// <summary>
    /// Tables yielded before any relation-derived ones. When null, nothing extra is listed if a
    /// parent table is set, and all DCT tables are listed if it is not.
    /// </summary>
    private IEnumerable<ITable> _SourceItems;


    public SelectTableTreeModel(IDataDictionary dct, ITable parentFile, IEnumerable<ITable> omitedItems, IEnumerable<ITable> sourceItems)
      : base(dct)
    {
      _ParentTable = parentFile;
      _OmitedItems = omitedItems;
      _SourceItems = sourceItems;
    }

    /// <summary>
    /// Returns false as soon as an omitted table has the same Name, and true otherwise. It needs
    /// _OmitedItems to be non-null, and every caller checks that first.
    /// </summary>
    private bool isNotOmmited(ITable itemToCheck)
    {
      foreach (var item in _OmitedItems)
      {
        if (item.Name == itemToCheck.Name) return false;
      }
      return true;
    }

    #region ITreeModel Members

    /// <summary>
    /// A non-root path yields nothing. The null checks on the parent, source and omitted lists
    /// choose one of eight branches, and the items are produced lazily each time the result is
    /// enumerated.
    /// </summary>
    public System.Collections.IEnumerable GetChildren(TreePath treePath)
    {
      if (treePath.IsEmpty())
      {
        if (_ParentTable != null)
        {
          if (_SourceItems != null)
          {
            if (_OmitedItems != null)
            {
              foreach (ITable table in _SourceItems)
              {
                if(!isNotOmmited(table))continue ;
                yield return table;
              }
              // For each relation, IsOneToMany against the parent decides whether rel.Relation or
              // rel.Table is yielded. A table that is both in the source list and reached through
              // a relation appears twice.
              foreach (IRelation rel in _ParentTable.Relations)
              {
                if (rel.IsOneToMany(_ParentTable))
                {
                  if (!isNotOmmited(rel.Relation)) continue;
                  yield return rel.Relation;
                }
                else
                {
                  if (!isNotOmmited(rel.Table)) continue;
                  yield return rel.Table;
                }
              }
            }
            else
            {
              foreach (ITable table in _SourceItems)
              {
                yield return table;
              }
              foreach (IRelation rel in _ParentTable.Relations)
              {
                if (rel.IsOneToMany(_ParentTable))
                {
                  yield return rel.Relation;
                }
                else
                {
                  yield return rel.Table;
                }
              }
            }
          }
          else
          {
            if (_OmitedItems != null)
            {
              foreach (IRelation rel in _ParentTable.Relations)
              {
                if (rel.IsOneToMany(_ParentTable))
                {
                  if (!isNotOmmited(rel.Relation)) continue;
                  yield return rel.Relation;
                }
                else
                {
                  if (!isNotOmmited(rel.Table)) continue;
                  yield return rel.Table;
                }
              }
            }
            else
            {
              foreach (IRelation rel in _ParentTable.Relations)
              {
                if (rel.IsOneToMany(_ParentTable))
                {
                  yield return rel.Relation;
                }
                else
                {
                  yield return rel.Table;
                }
              }
            }
          }
        }
        else
        {
          if (_SourceItems != null)
          {
            if (_OmitedItems != null)
            {
              foreach (ITable table in _SourceItems)
              {
                if (!isNotOmmited(table)) continue;
                yield return table;
              }
            }
            else
            {
              foreach (ITable table in _SourceItems)
              {
                yield return table;
              }
            }
          }
          else
          {
            if (_OmitedItems != null)
            {
              // With neither a parent nor a source list given, the dictionary's whole Tables
              // collection is the source.
              foreach (ITable table in this.DCT.Tables)
              {
                if (!isNotOmmited(table)) continue;
                yield return table;
              }
            }
            else
            {

              foreach (ITable table in this.DCT.Tables)
              {
                yield return table;
              }
            }
          }
        }
      }
    }

    /// <summary>
    /// Every node is reported as a leaf, which keeps the list one level deep.
    /// </summary>
    public bool IsLeaf(TreePath treePath)
    {
      return true;
    }

    public event EventHandler<TreeModelEventArgs> NodesChanged;

    public event EventHandler<TreeModelEventArgs> NodesInserted;

    public event EventHandler<TreeModelEventArgs> NodesRemoved;

    public event EventHandler<TreePathEventArgs> StructureChanged;

    #endregion
  }
}
