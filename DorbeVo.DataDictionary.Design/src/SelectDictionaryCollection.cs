/*
 * A generic dialog that lets the user move items of type T between a source tree and a target
 * tree, then hands back the chosen items. The constructor copies the inputs into private lists and
 * takes already-selected and omitted items out of the source list. It then wraps each list in a
 * flat tree model that holds the same List<T> instance. Button and double-click handlers change
 * those lists first and then raise model events so the trees refresh. Select builds the dialog,
 * shows it modally and returns a copy of the chosen list on OK or of the passed-in selection
 * otherwise.
 */
using System.Linq;
using System.Windows.Forms.Design;
using Aga.Controls.Tree;
using System.Collections;
using System.Windows.Forms;
using Aga.Controls.Tree.NodeControls;
using System.Drawing;
using System;
using System.Collections.Generic;

namespace DorbeVo.DataDictionary.Design
{
	public partial class SelectDictionaryCollection<T> : Form
	{
		public SelectDictionaryCollection()
		{
			InitializeComponent();
		}

		#region .ctor

		#region Private Members
		/// <summary>
		/// Each model stores the dialog's list by reference, so adding to or removing from
		/// sourceItems or selectedItems changes what the matching tree shows once an event is
		/// raised.
		/// </summary>
		SelectDictionaryCollectionTreeModel selectedModel;
		SelectDictionaryCollectionTreeModel sourceModel;

		List<T> sourceItems;
		List<T> selectedItems;
		/// <summary>
		/// A snapshot of the selection passed in, kept apart from selectedItems so that a non-OK
		/// close can return the starting selection.
		/// </summary>
		List<T> originalItems;
		#endregion Private Members

		#region Properties

		/// <summary>
		/// On OK this returns a fresh copy of selectedItems; on any other result it returns the
		/// originalItems list itself.
		/// </summary>
		private List<T> DialogResultSelected
		{
			get
			{
				if (this.DialogResult == DialogResult.OK)
					return new List<T>(this.selectedItems);
				else
					return originalItems;

			}
		}
		#endregion Properties

		public SelectDictionaryCollection(IEnumerable<T> sourceItems, IEnumerable<T> selectedItems, IEnumerable<T> omitedItems)
			: this()
		{
			//preload items
			this.sourceItems = new List<T>(sourceItems);
			// A null selection gives empty lists, so later Add, Remove and foreach calls never
			// meet null.
			if (selectedItems != null)
			{
				this.selectedItems = new List<T>(selectedItems);
				this.originalItems = new List<T>(selectedItems);
			}
			else
			{
				this.selectedItems = new List<T>();
				this.originalItems = new List<T>();
			}

			// The inner loop walks the sourceItems parameter, not the field, so removing from the
			// field does not change the sequence being enumerated. With source {A,B,C} and
			// selected {B}, the field ends as {A,C}.
			foreach (T a in this.selectedItems)
			{
				foreach (T b in sourceItems)
				{
					if (b.Equals(a))
					{
						this.sourceItems.Remove(b);
					}
				}
			}

			// Omitted items are removed from the source list the same way; a null argument skips
			// this step.
			if (omitedItems != null)
				foreach (T o in omitedItems)
				{
					foreach (T b in sourceItems)
					{
						if (b.Equals(o))
						{
							this.sourceItems.Remove(b);
						}
					}
				}

			//apply utility       
			this.nodeTextBoxSource.ValueNeeded += new EventHandler<NodeControlValueEventArgs>(this.nodeTextBoxSource_ValueNeeded);
			// Both trees get their labels through ValueNeeded handlers with the same type checks.
			this.nodeTextBoxTarget.ValueNeeded += new EventHandler<NodeControlValueEventArgs>(this.nodeTextBoxTarget_ValueNeeded);
			//apply model
			this.sourceModel = new SelectDictionaryCollectionTreeModel(this.sourceItems);
			this.SourceTreeViewAdv.Model = sourceModel;

			this.selectedModel = new SelectDictionaryCollectionTreeModel(this.selectedItems);
			this.TargetTreeViewAdv.Model = selectedModel;
		}

		void nodeTextBoxTarget_ValueNeeded(object sender, NodeControlValueEventArgs e)
		{
			// The label comes from the first interface the tag matches, checked in the order
			// ITable, IColumn, IKey, INamedEntity. A tag matching none leaves e.Value unset.
			if (e.Node.Tag is ITable)
			{
				e.Value = (e.Node.Tag as ITable).Name;
			}
			else if (e.Node.Tag is IColumn)
			{
				e.Value = (e.Node.Tag as IColumn).Name;
			}
			else if (e.Node.Tag is IKey)
			{
				e.Value = (e.Node.Tag as IKey).Name;
			}

			else if (e.Node.Tag is INamedEntity)
			{
				e.Value = (e.Node.Tag as INamedEntity).Name;
			}
		}

		void nodeTextBoxSource_ValueNeeded(object sender, NodeControlValueEventArgs e)
		{
			if (e.Node.Tag is ITable)
			{
				e.Value = (e.Node.Tag as ITable).Name;
			}
			else if (e.Node.Tag is IColumn)
			{
				e.Value = (e.Node.Tag as IColumn).Name;
			}
			else if (e.Node.Tag is IKey)
			{
				e.Value = (e.Node.Tag as IKey).Name;
			}

			else if (e.Node.Tag is INamedEntity)
			{
				e.Value = (e.Node.Tag as INamedEntity).Name;
			}
		}

        public static List<T> Select(IWindowsFormsEditorService formHost, string title, IEnumerable<T> sourceItems, IEnumerable<T> selectedItems, IEnumerable<T> omitedItems)
        {

            using (SelectDictionaryCollection<T> frm = new SelectDictionaryCollection<T>(sourceItems, selectedItems, omitedItems))
            {
                frm.Text = title;
                // With no editor service, the dialog is shown with a plain modal ShowDialog.
                if (formHost == null)
                {
                    frm.ShowDialog();
                }
                else
                {
                    formHost.ShowDialog(frm);
                }

                // The result is read before the using block disposes the form. On a non-OK result,
                // the caller gets a new list built from its own selectedItems argument, or an
                // empty list if that argument was null.
                if (frm.DialogResult == DialogResult.OK)
                {
                    return frm.DialogResultSelected;
                }
                else
                    return selectedItems != null ? new List<T>(selectedItems) : new List<T>();
            }
        }
		#endregion .ctor

		#region Utility Form

		private void buttonAdd_Click(object sender, EventArgs e)
		{
			if (this.SourceTreeViewAdv.SelectedNode != null)
			{
				// The node's Tag is the T item itself, because the model returns the list items as
				// the root's children.
				T selectedTag = ((T)this.SourceTreeViewAdv.SelectedNode.Tag);
				this.selectedItems.Add(selectedTag);
				this.sourceItems.Remove(selectedTag);

				// The list has already changed, so these events and the structure refresh redraw
				// from the updated lists.
				sourceModel.DoRemoveded(selectedTag);
				selectedModel.DoInserted(selectedTag);

				sourceModel.DoStructureChanged();
			}
		}

		private void buttonAddAll_Click(object sender, EventArgs e)
		{
			// Nothing is raised per item. Both models get a full structure refresh after the lists
			// have been moved in bulk.
			foreach (T item in this.sourceItems)
			{
				this.selectedItems.Add(item);
			}
			this.sourceItems.Clear();

			this.selectedModel.DoStructureChanged();
			this.sourceModel.DoStructureChanged();
		}

		private void buttonRemove_Click(object sender, EventArgs e)
		{
			// Mirrors buttonAdd_Click: the item moves from the selected list back to the source
			// list.
			if (this.TargetTreeViewAdv.SelectedNode != null)
			{
				T selectedTag = ((T)this.TargetTreeViewAdv.SelectedNode.Tag);
				this.sourceItems.Add(selectedTag);
				this.selectedItems.Remove(selectedTag);

				this.sourceModel.DoInserted(selectedTag);
				this.selectedModel.DoRemoveded(selectedTag);
				this.selectedModel.DoStructureChanged();
			}
		}

		private void buttonRemoveAll_Click(object sender, EventArgs e)
		{
			foreach (T item in this.selectedItems)
			{
				this.sourceItems.Add(item);
			}
			this.selectedItems.Clear();

			this.selectedModel.DoStructureChanged();
			this.sourceModel.DoStructureChanged();
		}

		private void buttonOk_Click(object sender, EventArgs e)
		{
			this.DialogResult = DialogResult.OK;
			this.Close();
		}

		private void buttonCancel_Click(object sender, EventArgs e)
		{
			this.DialogResult = DialogResult.Cancel;
			this.Close();
		}

		private void SelectDictionaryCollection_Load(object sender, EventArgs e)
		{
			this.SourceTreeViewAdv.Select();
		}

		private void SelectDictionaryCollection_FormClosed(object sender, FormClosedEventArgs e)
		{
		}

		private void SourceTreeViewAdv_MouseDoubleClick(object sender, MouseEventArgs e)
		{
			// Before we do anything, make sure that they actually double-clicked on a node.
			TreeNodeAdv rNode = SourceTreeViewAdv.GetNodeAt(new Point(e.X, e.Y));
			if (rNode != null)
			{
				// Switch the selected node to match the double-clicked node,
				// then send off the event.
				SourceTreeViewAdv.SelectedNode = rNode;
				// The handler ignores its EventArgs, so passing null is harmless here.
				buttonAdd_Click(this, null);
			}
		}

		private void TargetTreeViewAdv_MouseDoubleClick(object sender, MouseEventArgs e)
		{
			// Before we do anything, make sure that they actually double-clicked on a node.
			TreeNodeAdv aNode = TargetTreeViewAdv.GetNodeAt(new Point(e.X, e.Y));
			if (aNode != null)
			{
				// Switch the selected node to match the double-clicked node,
				// then send off the event.
				TargetTreeViewAdv.SelectedNode = aNode;
				buttonRemove_Click(this, null);
			}
		}

		private void SelectDictionaryCollection_Shown(object sender, EventArgs e)
		{
			// Preselects the first source row, or the first target row if the source is empty, so
			// keyboard use starts on an item.
			if (this.SourceTreeViewAdv.ItemCount > 0)
				this.SourceTreeViewAdv.SelectedNode = this.SourceTreeViewAdv.Root.Children[0];
			else if (this.TargetTreeViewAdv.ItemCount > 0)
				this.TargetTreeViewAdv.SelectedNode = this.TargetTreeViewAdv.Root.Children[0];
		}
		#endregion Utility Form

		#region Tree Model

		/// <summary>
		/// Internal class to handle data source of tree <see cref="TreeViewAdv"/>
		/// </summary>
		internal class SelectDictionaryCollectionTreeModel : ITreeModel
		{
			#region Private Members

			List<T> items;

			#endregion Private Members
			#region .ctor

			/// <summary>
			/// Build new istance of <see cref="SelectDictionaryCollectionTreeModel"/>
			/// </summary>
			/// <param name="items">List of items shown by the tree</param>
			internal SelectDictionaryCollectionTreeModel(List<T> items)
			{
				this.items = items;
			}
			#endregion .ctor

			#region interface
			/// <summary>
			/// Only the root, an empty path, has children: the whole item list. Any other path gets
			/// null, and IsLeaf returning true keeps the tree flat with nothing to expand.
			/// </summary>
			public IEnumerable GetChildren(TreePath treePath)
			{
				if (treePath.IsEmpty())
				{
					return items;
				}
				else
					return null;
			}

			public bool IsLeaf(TreePath treePath)
			{
				return true;
			}
			#endregion interface

			#region Events Field Members
			public event EventHandler<TreeModelEventArgs> NodesChanged;

			public event EventHandler<TreeModelEventArgs> NodesInserted;

			/// <summary>
			/// Each Do method raises its event only when a handler is attached; the tree view
			/// subscribes once it is given the model.
			/// </summary>
			public void DoRemoveded(T item)
			{
				if (this.NodesRemoved != null)
					this.NodesRemoved(this, new TreeModelEventArgs(item));
			}

			public void DoInserted(T item)
			{
				if (this.NodesInserted != null)
					this.NodesInserted(this, new TreeModelEventArgs(item));
			}

			public event EventHandler<TreeModelEventArgs> NodesRemoved;

			public event EventHandler<TreePathEventArgs> StructureChanged;

			/// <summary>
			/// Sends an empty TreePathEventArgs, which points at the root, so the tree reloads
			/// every item from GetChildren.
			/// </summary>
			public void DoStructureChanged()
			{
				if (this.StructureChanged != null)
					this.StructureChanged(this, new TreePathEventArgs());
			}

			#endregion Events Field Members
		}
		#endregion Tree Model
	}
}
