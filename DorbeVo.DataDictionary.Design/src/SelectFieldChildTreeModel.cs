/*
 * Feeds a tree view with the fields or columns of whichever parent item has been selected.
 * ChangeParentContent stores either a data-field list or a column list in the two shared fields,
 * then raises StructureChanged so a listening tree can ask for its nodes again. Until
 * ChangeParentContent is called, both sources are null and the root has no children. GetChildren
 * returns the stored items at the root and, below that, the items a container node holds. IsLeaf
 * decides which nodes may expand, and the insert, change and remove events are never raised.
 */
using System.Collections.Generic;
using Aga.Controls.Tree;
namespace DorbeVo.DataDictionary.Design
{
    class SelectFieldChildTreeModel : ITreeModel
    {

        private IEnumerable<IColumn> sourceColumns;
        private IEnumerable<IDataField> sourceFields;


        public SelectFieldChildTreeModel()
        {
                
        }

        public void ChangeParentContent(object selectedParent)
        {
			// Both sources are cleared first so that items from an earlier parent never remain;
			// each branch below sets at most one of them.
			sourceFields=null;
			sourceColumns=null;
			
			
            // Any exception while following the chain, such as a null PrimaryTable, is swallowed
            // and leaves the source null, so the tree shows nothing; StructureChanged is still
            // raised afterwards.
            try
            {
                // Global and local data give data fields, while template, view and view join give
                // table columns. A view uses its primary table and a join uses its secondary
                // table. A parent of any other type leaves both sources null.
                if (selectedParent is GlobalDataString)
                {
                    sourceFields = (selectedParent as GlobalDataString).Application.GlobalData.List;
                }
                else if (selectedParent is LocalDataString)
                {
                    sourceFields = (selectedParent as LocalDataString).Procedure.LocalData.List;
                }
                else if (selectedParent is TemplateDataString)
                {
                    sourceColumns = (selectedParent as TemplateDataString).ViewProvider.View.PrimaryTable.Columns;
                }
                else if (selectedParent is IView)
                {
                    IView primary = selectedParent as IView;
                    sourceColumns = primary.PrimaryTable.Columns;
                }
                else if (selectedParent is IViewJoin)
                {
                    IViewJoin secondary = selectedParent as IViewJoin;
                    sourceColumns = secondary.SecondaryTable.Columns;
                }
            }
            catch { }

            // Checked for null because there may be no subscriber.
            if (StructureChanged != null)
            {
                StructureChanged(this, new TreePathEventArgs());
            }
        }

        /// <summary>
        /// Runs as an iterator, and an empty path means the root. Fields are yielded before
        /// columns, although at most one of the two lists is set.
        /// </summary>
        public System.Collections.IEnumerable GetChildren(TreePath treePath)
        {
            if (treePath.IsEmpty())
            {
                if (sourceFields != null)
                {
                    foreach (IDataField field in sourceFields)
                    {
                        yield return field;
                    }
                }

                if (sourceColumns !=null)
                {
                    foreach (IColumn field in sourceColumns)
                    {
                        yield return field;
                    }
                }

                
            }
            else
            {
                // Below the root, children come from the node itself, not from the stored sources.
                // IColumn is tested first, so an object that is both an IColumn and an IDataField
                // is expanded through ContainedColumns.
                if (treePath.LastNode is IColumn)
                {
                   IColumn field = treePath.LastNode as IColumn;
                    if (field.IsContainer)
                    {
                        
                        foreach (IColumn containedField in field.ContainedColumns)
                        {
                            yield return containedField;
                        }
                    }
                }
                else if (treePath.LastNode is IDataField)
                {
                    IDataField field = treePath.LastNode as IDataField;
                    if (field.IsContainer)
                    {

                        foreach (IDataField containedField in field.ContainedDataFields)
                        {
                            yield return containedField;
                        }
                    }

                }
            }
        }

        /// <summary>
        /// A node can expand only if it is an IField whose IsContainer is true; every other node,
        /// including any that is not an IField, is a leaf.
        /// </summary>
        public bool IsLeaf(TreePath treePath)
        {
            if (treePath.LastNode is IField)
            {
                IField field = treePath.LastNode as IField;
                if (field.IsContainer)
                {
                    return false;
                }

            }
            return true;
        }

#pragma warning disable 0067
        public event System.EventHandler<TreeModelEventArgs> NodesChanged;
        public event System.EventHandler<TreeModelEventArgs> NodesInserted;
        public event System.EventHandler<TreeModelEventArgs> NodesRemoved;
#pragma warning restore 0067
        public event System.EventHandler<TreePathEventArgs> StructureChanged;
    }
}
