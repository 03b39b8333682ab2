/*
 * Runs a modal dialog that lets the user move fields between an available list and a chosen list,
 * with the available fields drawn from whichever entity is picked in a third tree. Picking an
 * entity rebuilds the source list from that entity, strips omitted and already chosen fields, and
 * points the source model at the new list. The add and remove handlers change the two shared lists
 * in place and then raise model events so the tree views redraw. The static Select entry point
 * returns a copy of the chosen list when the user confirms, or the caller's original list
 * otherwise.
 */
namespace DorbeVo.DataDictionary.Design
{
	using System;
    using System.Collections;
    using System.Collections.Generic;
    using System.Drawing;
	using System.Windows.Forms;
    using System.Windows.Forms.Design;
    
    using Aga.Controls.Tree;
    using Aga.Controls.Tree.NodeControls;

	/// <summary>
	/// Dialog for selecting a collection of fields.
	/// </summary>
    public partial class SelectFieldCollection : Form
    {
        /// <summary>
        /// Both models wrap the form's own lists by reference, so changes made to selectedItems or
        /// sourceItems show up only once the model raises an insert, remove or structure event.
        /// </summary>
        private SelectIFieldCollectionTreeModel selectedModel;
        private SelectIFieldCollectionTreeModel sourceModel;

        /// <summary>
        /// Replaced by a new list on every entity selection, so sourceModel must be handed the new
        /// list through RefreshList or it keeps showing the old one.
        /// </summary>
        private List<IField> sourceItems;
        private List<IField> selectedItems;
        /// <summary>
        /// Snapshot of the caller's selection, taken at construction and never edited by the
        /// handlers, used as the result when the dialog is not confirmed.
        /// </summary>
        private List<IField> originalItems;
        /// <summary>
        /// Null when the caller passes no omitted fields; RemoveOmited checks for that.
        /// </summary>
        private List<IField> omitedItems;

        public SelectFieldCollection()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Returns a new copy of the working list on OK, so later edits to the form's list cannot
        /// reach the caller; on any other result it returns the originalItems snapshot.
        /// </summary>
        List<IField> DialogResultSelected
        {
            get
            {
                if (DialogResult == DialogResult.OK)
                {
                    return new List<IField>(selectedItems);
                }
                return originalItems;
            }
        }

        /// <summary>
        /// Selects the specified form host.
        /// </summary>
        /// <param name="formHost">The form host.</param>
        /// <param name="title">The title.</param>
        /// <param name="parent">The parent.</param>
        /// <param name="selectedItems">The selected items.</param>
        /// <returns>Returns a List of IFields selected</returns>
        public static List<IField> Select(IWindowsFormsEditorService formHost,
                                          string title,
                                          IFieldProvider parent,
                                          IEnumerable<IField> selectedItems,
                                          IEnumerable<IField> omitedItems)
        {
            // The using block disposes the form after reading the result, so DialogResultSelected
            // must be read inside it.
            using (var form = new SelectFieldCollection(parent, selectedItems, omitedItems))
            {
                form.Text = title;
                // Without an editor service, for example when called outside a property grid, the
                // form is shown as an ordinary modal dialog.
                if (formHost == null)
                {
                    form.ShowDialog();
                }
                else
                {
                    formHost.ShowDialog(form);
                }
                if (form.DialogResult == DialogResult.OK)
                {
                    return form.DialogResultSelected;
                }
                // On cancel the caller gets a new list built from what it passed in, or an empty
                // list if it passed null, rather than null.
                return selectedItems != null ? new List<IField>(selectedItems) : new List<IField>();
            }
        }

        public SelectFieldCollection(IFieldProvider parent, IEnumerable<IField> selectedItems, IEnumerable<IField> omitedItems)
            : this()
        {
            // Any parent that is not an IProcedureDataProvider is cast to
            // IApplicationDataProvider, so a parent of some third type makes this cast throw.
            if (parent is IProcedureDataProvider)
            {
                this.EntityTreeViewAdv.Model = new SelectFieldParentTreeModel((IProcedureDataProvider)parent);
            }
            else
            {
                this.EntityTreeViewAdv.Model = new SelectFieldParentTreeModel((IApplicationDataProvider)parent);
            }

            if (selectedItems != null)
            {
                // Two separate copies are made: the working list that the buttons edit, and
                // originalItems, which stays as the caller passed it.
                this.selectedItems = new List<IField>(selectedItems);
                originalItems = new List<IField>(selectedItems);
            }
            else
            {
                this.selectedItems = new List<IField>();
                originalItems = new List<IField>();
            }

            if (omitedItems != null)
            {
                this.omitedItems = new List<IField>(omitedItems);
            }
            else
            {
                this.omitedItems = null;
            }
            
            // Starts empty; the source tree fills only once an entity is selected, which
            // SelectFieldCollection_Shown triggers.
            sourceItems = new List<IField>();
            
            // The source and target text boxes are in virtual mode, so their display text comes
            // from these handlers rather than from a data property.
            this.nodeTextBoxSource.ValueNeeded += nodeTextBoxSource_ValueNeeded;
            this.nodeTextBoxTarget.ValueNeeded += nodeTextBoxTarget_ValueNeeded;
            this.sourceModel = new SelectIFieldCollectionTreeModel(sourceItems);
            this.SourceTreeViewAdv.Model = this.sourceModel;
            this.selectedModel = new SelectIFieldCollectionTreeModel(this.selectedItems);
            this.TargetTreeViewAdv.Model = this.selectedModel;

            this.EntityTreeViewAdv.ExpandAll();
        }

        private void RemoveItems()
        {
            RemoveOmited();
            RemoveSelected();
        }

        //Remove the fields from the main list that
        // are also to be omited in this selection.
        private void RemoveOmited()
        {
            if (omitedItems != null)
            {
	            foreach (IField field in omitedItems)
	            {
	                // Walks backwards so RemoveAt does not shift unvisited items; with sourceItems
	                // [A, B, A] and field A, index 2 is removed, then index 0, leaving [B].
	                for (int ndx = sourceItems.Count - 1; ndx >= 0; ndx--)
	                {
	                    IField testField = sourceItems[ndx];
	                    // Matching uses Equals here, while BelongToParent compares by reference
	                    // with ==.
	                    if (testField.Equals(field))
	                    sourceItems.RemoveAt(ndx);
	                }
	            }
            }
        }

        //Remove the fields already selected from all
        // the possible fields list.
        private void RemoveSelected()
        {
            // Every copy of each chosen field is removed, so a field already on the right never
            // shows on the left too.
            foreach (IField field in selectedItems)
            {
                for (int ndx = sourceItems.Count - 1; ndx >= 0; ndx--)
                {
                    IField testField = sourceItems[ndx];
                    if (testField.Equals(field))
                        sourceItems.RemoveAt(ndx);
                }
            }
        }

        #region Events

        /// <summary>
        /// Checks types in a fixed order and takes the first match; a tag that matches none of them
        /// leaves e.Value unchanged.
        /// </summary>
        void nodeTextBoxTarget_ValueNeeded(object sender, NodeControlValueEventArgs e)
        {
            if (e.Node.Tag is ITable)
            {
                e.Value = ((ITable)e.Node.Tag).Name;
                return;
            }
            if (e.Node.Tag is IColumn)
            {
                e.Value = ((IColumn)e.Node.Tag).Name;
                return;
            }
            if (e.Node.Tag is IKey)
            {
                e.Value = ((IKey)e.Node.Tag).Name;
                return;
            }
            if (e.Node.Tag is INamedEntity)
            {
                e.Value = ((INamedEntity)e.Node.Tag).Name;
            }
        }

        void nodeTextBoxSource_ValueNeeded(object sender, NodeControlValueEventArgs e)
        {
            if (e.Node.Tag is ITable)
            {
                e.Value = ((ITable)e.Node.Tag).Name;
                return;
            }
            if (e.Node.Tag is IColumn)
            {
                e.Value = ((IColumn)e.Node.Tag).Name;
                return;
            }
            if (e.Node.Tag is IKey)
            {
                e.Value = ((IKey)e.Node.Tag).Name;
                return;
            }
            if (e.Node.Tag is INamedEntity)
            {
                e.Value = ((INamedEntity)e.Node.Tag).Name;
            }
        }

        private void buttonAdd_Click(object sender, EventArgs e)
        {
            // Does nothing when no row is selected; the tag is cast straight to IField, as this
            // tree holds only fields.
            if (this.SourceTreeViewAdv.SelectedNode != null)
            {
                IField field = (IField)this.SourceTreeViewAdv.SelectedNode.Tag;
                selectedItems.Add(field);
                sourceItems.Remove(field);
                // The per-item events update both views, and the structure change on the source
                // then reloads it from sourceItems.
                sourceModel.DoRemoveded(field);
                selectedModel.DoInserted(field);
                sourceModel.DoStructureChanged();
            }
        }

        private void buttonAddAll_Click(object sender, EventArgs e)
        {
            // Moves everything in one pass and then clears the source; both views are rebuilt
            // through structure changes rather than per-item events.
            foreach (IField field in sourceItems)
            {
                this.selectedItems.Add(field);
            }
            sourceItems.Clear();
            selectedModel.DoStructureChanged();
            sourceModel.DoStructureChanged();
        }

        private void buttonRemove_Click(object sender, EventArgs e)
        {
            if (this.TargetTreeViewAdv.SelectedNode != null)
            {
                IField field = (IField)this.TargetTreeViewAdv.SelectedNode.Tag;
                // A field goes back to the left only if it belongs to the entity selected now;
                // otherwise it just leaves the right list and comes back when its own entity is
                // selected, because that rebuild removes only omitted and chosen fields.
                if (BelongToParent(field))
                {
                    sourceItems.Add(field);
                    sourceModel.DoInserted(field);
                }
                selectedItems.Remove(field);
                selectedModel.DoRemoveded(field);
                selectedModel.DoStructureChanged();
            }
        }

        private void buttonRemoveAll_Click(object sender, EventArgs e)
        {
            // Collects returnable fields before the clear, since the loop reads selectedItems and
            // must not change it while iterating.
            foreach (IField field in selectedItems)
            {
                if (BelongToParent(field))
                {
                    sourceItems.Add(field);
                }
            }
            selectedItems.Clear();
            selectedModel.DoStructureChanged();
            sourceModel.DoStructureChanged();
        }

        private void buttonOk_Click(object sender, EventArgs e)
        {
            DialogResult = DialogResult.OK;
            Close();
        }

        private void buttonCancel_Click(object sender, EventArgs e)
        {
            DialogResult = DialogResult.Cancel;
            Close();
        }

        private void SelectDictionaryCollection_Load(object sender, EventArgs e)
        {
            // Gives keyboard focus to the available fields tree when the form opens.
            this.SourceTreeViewAdv.Select();
        }

        private void SelectDictionaryCollection_FormClosed(object sender, FormClosedEventArgs e)
        {
        }

        private void SourceTreeViewAdv_MouseDoubleClick(object sender, MouseEventArgs e)
        {
            // Hit-tests the click point so a double-click on empty space does nothing; otherwise
            // the row under the pointer is selected and the add handler runs on it.
            TreeNodeAdv node = this.SourceTreeViewAdv.GetNodeAt(new Point(e.X, e.Y));
            if (node != null)
            {
                this.SourceTreeViewAdv.SelectedNode = node;
                // Passing null event arguments works because the button handler never reads them.
                buttonAdd_Click(this, null);
            }
        }

        private void TargetTreeViewAdv_MouseDoubleClick(object sender, MouseEventArgs e)
        {
            TreeNodeAdv node = this.TargetTreeViewAdv.GetNodeAt(new Point(e.X, e.Y));
            if (node != null)
            {
                this.TargetTreeViewAdv.SelectedNode = node;
                buttonRemove_Click(this, null);
            }
        }

        private void EntityTreeViewAdv_SelectionChanged(object sender, EventArgs e)
        {
            // Clearing the selection leaves the source list as it was.
            if (this.EntityTreeViewAdv.SelectedNode == null)
                return;
            // Order matters: the rebuild creates a new list, the filter strips omitted and chosen
            // fields from it, and RefreshList then swaps the model to that list and redraws.
            ChangeParentContent(this.EntityTreeViewAdv.SelectedNode.Tag);
            RemoveItems();
            sourceModel.RefreshList(sourceItems);
        }
        #endregion

        #region Functions

        private bool BelongToParent(IField testItem)
        {
            // Returns false when no entity is selected or its tag is null, so a removed field is
            // simply dropped.
            return this.EntityTreeViewAdv.SelectedNode != null && this.EntityTreeViewAdv.SelectedNode.Tag != null && BelongToParent(this.EntityTreeViewAdv.SelectedNode.Tag, testItem);
        }

        /// <summary>
        /// Checks membership by reference against the same member lists that ChangeParentContent
        /// reads for each entity type. Any other parent type, or any exception while walking the
        /// lists, yields false.
        /// </summary>
        private bool BelongToParent(object selectedParent, IField testItem)
        {
            bool result = false;

            try
            {
                if (selectedParent is GlobalDataString)
                {
                    foreach (IDataField fld in ((GlobalDataString)selectedParent).Application.GlobalData.List)
                    {
                        if (fld == testItem)
                        {
                            result = true;
                            break;
                        }
                    }
                }
                else if (selectedParent is LocalDataString)
                {
                    foreach (IDataField fld in ((LocalDataString)selectedParent).Procedure.LocalData.List)
                    {
                        if (fld == testItem)
                        {
                            result = true;
                            break;
                        }
                    }
                }
                else if (selectedParent is TemplateDataString)
                {
                    // A template entity exposes its view's primary table, the same columns an
                    // IView entity gives.
                    foreach (IColumn col in ((TemplateDataString)selectedParent).ViewProvider.View.PrimaryTable.Columns)
                    {
                        if (col == testItem)
                        {
                            result = true;
                            break;
                        }
                    }
                }
                else if (selectedParent is IView)
                {
                    foreach (IColumn col in ((IView)selectedParent).PrimaryTable.Columns)
                    {
                        if (col == testItem)
                        {
                            result = true;
                            break;
                        }
                    }
                }
                else if (selectedParent is IViewJoin)
                {
                    // For a join, only the secondary table's columns belong to it.
                    foreach (IColumn col in ((IViewJoin)selectedParent).SecondaryTable.Columns)
                    {
                        if (col == testItem)
                        {
                            result = true;
                            break;
                        }
                    }
                }

            }
            catch
            {}

            return result;
        }

        /// <summary>
        /// Public, but it only fills sourceItems; a caller must still run RemoveItems and
        /// RefreshList, as EntityTreeViewAdv_SelectionChanged does, for the tree to match.
        /// </summary>
        public void ChangeParentContent(Object selectedParent)
        {
            // If reading the entity throws, the exception is swallowed and sourceItems keeps
            // whatever was added before the failure, possibly nothing.
            sourceItems = new List<IField>();
            try
            {
                if (selectedParent is GlobalDataString)
                {
                    foreach (IDataField fld in ((GlobalDataString)selectedParent).Application.GlobalData.List)
                    {
                        sourceItems.Add(fld);
                    }
                }
                else if (selectedParent is LocalDataString)
                {
                    foreach (IDataField fld in ((LocalDataString)selectedParent).Procedure.LocalData.List)
                    {
                        sourceItems.Add(fld);
                    }
                }
                else if (selectedParent is TemplateDataString)
                {
                    foreach (IColumn col in ((TemplateDataString)selectedParent).ViewProvider.View.PrimaryTable.Columns)
                    {
                        sourceItems.Add(col);
                    }
                }
                else if (selectedParent is IView)
                {
                    foreach (IColumn col in ((IView)selectedParent).PrimaryTable.Columns)
                    {
                        sourceItems.Add(col);
                    }
                }
                else if (selectedParent is IViewJoin)
                {
                    foreach (IColumn col in ((IViewJoin)selectedParent).SecondaryTable.Columns)
                    {
                        sourceItems.Add(col);
                    }
                }
            
            }
            catch
            {}
        }
        #endregion

        void SelectFieldCollection_Shown(object sender, EventArgs e)
        {
            // Selecting the first root node raises SelectionChanged, which loads that entity's
            // fields into the source tree; with an empty entity tree the source stays empty.
            if(this.EntityTreeViewAdv.ItemCount > 0)
            {
                this.EntityTreeViewAdv.SelectedNode = this.EntityTreeViewAdv.Root.Children[0];
            }
        }

        // This ITreeModel contains a ITEM that is used 
        // in both SelectFieldCollection Treeviews.
        internal class SelectIFieldCollectionTreeModel : ITreeModel
        {

            /// <summary>
            /// Same list object the form edits, not a copy; RefreshList swaps it for another list.
            /// </summary>
            List<IField> items;

            /// <summary>
            /// Initializes a new instance of the 
            /// <see cref="SelectIFieldCollectionTreeModel"/> class.
            /// </summary>
            /// <param name="items">The items.</param>
            internal SelectIFieldCollectionTreeModel(List<IField> items)
            {
                this.items = items;
            }

            /// <summary>
            /// Refreshes the list.
            /// </summary>
            /// <param name="items">The items.</param>
            internal void RefreshList(List<IField> items)
            {
                // Raises a structure change after the swap so the view reloads its rows from the
                // new list.
                this.items = items;
                DoStructureChanged();
            }
            #region ITreeModel Members

            /// <summary>
            /// Gets the children.
            /// </summary>
            /// <param name="treePath">The tree path.</param>
            /// <returns></returns>
            public System.Collections.IEnumerable GetChildren(TreePath treePath)
            {
                // The model is flat: the root's children are the list items, and any deeper path
                // has no children.
                if (treePath.IsEmpty())
                    return items;

                return null;
            }

            /// <summary>
            /// Determines whether the specified tree path is leaf.
            /// </summary>
            /// <param name="treePath">The tree path.</param>
            /// <returns>
            ///  true if is leaf; otherwise, false.
            /// </returns>
            public bool IsLeaf(TreePath treePath)
            {
                // Every node is a leaf, so the views show no expand buttons for fields.
                return true;
            }

            public event EventHandler<TreeModelEventArgs> NodesChanged;

            public event EventHandler<TreeModelEventArgs> NodesInserted;

            /// <summary>
            /// Lets the form announce a single removal after it has already taken the item out of
            /// the shared list.
            /// </summary>
            public void DoRemoveded(IField item)
            {
                if (NodesRemoved != null)
                    NodesRemoved(this, new TreeModelEventArgs(item));
            }

            public void DoInserted(IField item)
            {
                if (NodesInserted != null)
                    NodesInserted(this, new TreeModelEventArgs(item));
            }

            public event EventHandler<TreeModelEventArgs> NodesRemoved;

            public event EventHandler<TreePathEventArgs> StructureChanged;

            public void DoStructureChanged()
            {
                // Passes an empty path, the root, so the view reloads all rows through
                // GetChildren.
                if (StructureChanged != null)
                    StructureChanged(this, new TreePathEventArgs());
            }
            #endregion
        }
    }
}
