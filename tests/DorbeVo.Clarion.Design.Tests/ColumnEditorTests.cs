/*
 * Drives the List column editor inside a Windows Forms design surface: a Form is loaded as the
 * root component, a List is created on it, and a stub IUIService is registered so the editor's
 * dialog is shown through that stub. Each test gives the stub an OnShown callback that runs once
 * the dialog is up, works the dialog's private tree, buttons and property grid through reflection,
 * and sets DialogResult to end the modal loop. Assertions after EditComponent returns check what
 * reached the List's Columns, and in the Cancel tests that nothing did. Two tests install host
 * hooks first: transaction undo or grid-change announcing. The last test checks the
 * DataPropertyName converter with no designer at all.
 */
using System;
using System.Collections;
using System.ComponentModel;
using System.ComponentModel.Design;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using System.Windows.Forms.Design;
using Clarion.Windows.Forms;
using Clarion.Windows.Forms.Design;
using Xunit;

// Windows Forms under Mono runs one message loop at a time: the tests take turns.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace DorbeVo.Clarion.Design.Tests
{
    // The column editor dialog as the designer opens it (Ctrl+E on a List), on a design surface.
    public class ColumnEditorTests
    {
        /// <summary>The designer's dialog service; the test works the dialog once it is shown.</summary>
        class UIService : IUIService
        {
            /// <summary>
            /// Must be set before any dialog is shown, since ShowDialog calls it without a null
            /// check; setting DialogResult inside it closes the dialog.
            /// </summary>
            public Action<Form> OnShown;

            /// <summary>
            /// The remaining members are inert: no styles, no component editor, no owner window,
            /// errors and messages ignored, and OK for any message with buttons.
            /// </summary>
            public IDictionary Styles { get { return new Hashtable(); } }
            public bool CanShowComponentEditor(object component) { return false; }
            public IWin32Window GetDialogOwnerWindow() { return null; }
            public void SetUIDirty() { }
            public bool ShowComponentEditor(object component, IWin32Window parent) { return false; }
            public DialogResult ShowDialog(Form form)
            {
                // Hooking Shown before the modal call lets the callback run while the dialog is
                // open; ShowDialog then returns whatever result the callback set.
                form.Shown += delegate { OnShown(form); };
                return form.ShowDialog();
            }
            public void ShowError(string message) { }
            public void ShowError(Exception ex) { }
            public void ShowError(Exception ex, string message) { }
            public void ShowMessage(string message) { }
            public void ShowMessage(string message, string caption) { }
            public DialogResult ShowMessage(string message, string caption, MessageBoxButtons buttons) { return DialogResult.OK; }
            public bool ShowToolWindow(Guid toolWindow) { return false; }
        }

        /// <summary>
        /// Reads a non-public instance field declared on the dialog's own type; a name that does
        /// not exist makes GetField return null and the call fails with a NullReferenceException.
        /// </summary>
        static T Field<T>(Form form, string name)
        {
            return (T)form.GetType().GetField(name, BindingFlags.Instance | BindingFlags.NonPublic).GetValue(form);
        }

        // a List on a form in the designer, with the UI service and (undo) the host's undo of a cancelled transaction
        static List NewList(DesignSurface surface, UIService ui, bool undo)
        {
            // Loading with a type makes a new Form the root component that the List is placed on.
            surface.BeginLoad(typeof(Form));
            IDesignerHost host = (IDesignerHost)surface.GetService(typeof(IDesignerHost));
            ((IServiceContainer)surface.GetService(typeof(IServiceContainer))).AddService(typeof(IUIService), ui);
            if (undo)
                new FormsDesignerHost.TransactionUndo(host, (IComponentChangeService)surface.GetService(typeof(IComponentChangeService)));
            // CreateComponent sites the List in the designer's container under the name list1;
            // adding it to the root form's Controls puts it on the form.
            List list = (List)host.CreateComponent(typeof(List), "list1");
            ((Form)host.RootComponent).Controls.Add(list);
            return list;
        }

        [Fact]
        public void AddedAndMovedColumnsReachTheListOnOk()
        {
            using (DesignSurface surface = new DesignSurface())
            {
                UIService ui = new UIService();
                List list = NewList(surface, ui, false);
                // Columns are added before the editor opens, so its tree starts with Name and
                // City, in that order, under the top node.
                EntryListColumn name = new EntryListColumn();
                name.CaptionText = "Name";
                list.Columns.Add(name);
                EntryListColumn city = new EntryListColumn();
                city.CaptionText = "City";
                list.Columns.Add(city);

                ui.OnShown = delegate(Form dialog)
                {
                    TreeView tree = Field<TreeView>(dialog, "columnsTreeView");
                    // Nodes[0] is the tree's top node and its children stand for the list's
                    // columns in order.
                    tree.SelectedNode = tree.Nodes[0].Nodes[0];            // Name
                    Field<ToolStripButton>(dialog, "btnAddGroup").PerformClick();  // a group after Name
                    Field<ToolStripButton>(dialog, "btnMoveLeft").PerformClick();  // ... moved before it
                    Assert.Equal(new[] { "ListColumnGroup", "Name", "City" }, tree.Nodes[0].Nodes.Cast<TreeNode>().Select(n => n.Text));
                    dialog.DialogResult = DialogResult.OK;
                };

                // The editor registered for List is a ListEditor, and EditComponent returns true
                // once the dialog ends with OK.
                ComponentEditor editor = (ComponentEditor)TypeDescriptor.GetEditor(list, typeof(ComponentEditor));
                Assert.IsType<ListEditor>(editor);
                Assert.True(editor.EditComponent(list));

                // After OK the list holds the tree's order, and the new group carries the caption
                // "ListColumnGroup".
                Assert.Equal(new[] { "ListColumnGroup", "Name", "City" }, list.Columns.Cast<BaseListColumn>().Select(c => c.CaptionText));
                Assert.IsType<ListColumnGroup>(list.Columns[0]);
            }
        }

        [Fact]
        public void CancelLeavesTheColumnsAsTheyWere()
        {
            using (DesignSurface surface = new DesignSurface())
            {
                UIService ui = new UIService();
                // This list uses the host's transaction undo, which the Cancel below relies on.
                List list = NewList(surface, ui, true);
                ListColumnGroup address = new ListColumnGroup();
                address.CaptionText = "Address";
                list.Columns.Add(address);

                ui.OnShown = delegate(Form dialog)
                {
                    TreeView tree = Field<TreeView>(dialog, "columnsTreeView");
                    // With nothing selected the first group goes on the top level; the second is
                    // added after Address is selected and goes inside it.
                    Field<ToolStripButton>(dialog, "btnAddGroup").PerformClick();   // a group on the top level
                    tree.SelectedNode = tree.Nodes[0].Nodes[0];                      // Address
                    Field<ToolStripButton>(dialog, "btnAddGroup").PerformClick();   // ... and one inside it
                    dialog.DialogResult = DialogResult.Cancel;
                };
                new ListEditor().EditComponent(list);

                // After Cancel neither group remains: the list holds the same Address object and
                // it has no sub-columns.
                Assert.Same(address, Assert.Single(list.Columns.Cast<BaseListColumn>()));
                Assert.Empty(address.SubColumns);
            }
        }

        [Fact]
        public void GroupDroppedOnAGroupInsideItStaysWhereItWas()
        {
            using (DesignSurface surface = new DesignSurface())
            {
                UIService ui = new UIService();
                List list = NewList(surface, ui, false);
                ListColumnGroup outer = new ListColumnGroup();
                outer.CaptionText = "Outer";
                list.Columns.Add(outer);
                ListColumnGroup inner = new ListColumnGroup();
                inner.CaptionText = "Inner";
                outer.SubColumns.Add(inner);

                ui.OnShown = delegate(Form dialog)
                {
                    TreeView tree = Field<TreeView>(dialog, "columnsTreeView");
                    // Expanding the tree gives the inner node real bounds to aim the drop at.
                    tree.ExpandAll();
                    TreeNode outerNode = tree.Nodes[0].Nodes[0];
                    System.Drawing.Rectangle at = outerNode.Nodes[0].Bounds;
                    // The drop point is the centre of Inner's node, turned into screen coordinates
                    // because DragEventArgs takes screen positions.
                    System.Drawing.Point p = tree.PointToScreen(new System.Drawing.Point(at.X + at.Width / 2, at.Y + at.Height / 2));
                    // The dragged data is Outer's own TreeNode, so this drops a group onto its own
                    // child.
                    DragEventArgs drop = new DragEventArgs(new DataObject(outerNode), 0, p.X, p.Y, DragDropEffects.Move, DragDropEffects.Move);
                    // The tree's DragDrop handler is called directly instead of a mouse drag;
                    // Outer must stay the first node afterwards.
                    dialog.GetType().GetMethod("columnsTreeView_DragDrop", BindingFlags.Instance | BindingFlags.NonPublic).Invoke(dialog, new object[] { tree, drop });
                    Assert.Same(outerNode, tree.Nodes[0].Nodes[0]);
                    dialog.DialogResult = DialogResult.OK;
                };
                new ListEditor().EditComponent(list);

                // After OK the structure is unchanged: Outer is the list's only column with no
                // parent, and Inner's parent is still Outer.
                Assert.Same(outer, Assert.Single(list.Columns.Cast<BaseListColumn>()));
                Assert.Null(outer.ParentColumn);
                Assert.Same(outer, inner.ParentColumn);
            }
        }

        [Fact]
        public void CaptionTypedInTheGridShowsInTheTreeAndCancelPutsItBack()
        {
            using (DesignSurface surface = new DesignSurface())
            {
                FormsDesignerHost.Program.AnnounceGridChanges();
                UIService ui = new UIService();
                List list = NewList(surface, ui, true);
                EntryListColumn name = new EntryListColumn();
                name.CaptionText = "Name";
                list.Columns.Add(name);

                string shown = null;
                ui.OnShown = delegate(Form dialog)
                {
                    TreeView tree = Field<TreeView>(dialog, "columnsTreeView");
                    // Selecting the Name node puts that column into the property grid.
                    tree.SelectedNode = tree.Nodes[0].Nodes[0];
                    GridItem item = Field<PropertyGrid>(dialog, "columnPropertyGrid").SelectedGridItem;
                    while (item.Parent != null)
                        item = item.Parent;
                    Func<GridItem, GridItem> find = null;
                    find = i => i.Label == "CaptionText" ? i : i.GridItems.Cast<GridItem>().Select(find).FirstOrDefault(c => c != null);
                    // Climbs from the grid's selected item to its root, then searches depth first
                    // for the item labelled CaptionText. GridItem has no public setter, so the
                    // concrete item's SetValue is found by reflection and called as a typed value
                    // would be.
                    GridItem caption = find(item);
                    // the grid's own setting of a typed value
                    caption.GetType().GetMethod("SetValue", BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic)
                        .Invoke(caption, new object[] { "Full name", null });
                    // The node text is read while the dialog is still open, before Cancel.
                    shown = tree.Nodes[0].Nodes[0].Text;
                    dialog.DialogResult = DialogResult.Cancel;
                };
                new ListEditor().EditComponent(list);

                // The tree showed the typed caption at once, yet after Cancel the column's
                // CaptionText is back to "Name".
                Assert.Equal("Full name", shown);
                Assert.Equal("Name", name.CaptionText);
            }
        }

        [Fact]
        public void ListActionsRunWithTheHostsServices()
        {
            using (DesignSurface surface = new DesignSurface())
            {
                // Called before the surface loads; the action list below then runs with the host's
                // services.
                FormsDesignerHost.Program.AnswerActionListServices();
                surface.BeginLoad(typeof(Form));
                IDesignerHost host = (IDesignerHost)surface.GetService(typeof(IDesignerHost));
                UIService ui = new UIService();
                ((IServiceContainer)surface.GetService(typeof(IServiceContainer))).AddService(typeof(IUIService), ui);
                List list = (List)host.CreateComponent(typeof(List), "list1");
                // The first action list of the List's designer holds the smart-tag actions used
                // below.
                ListDesigner.ListControlDesignerActionList actions = (ListDesigner.ListControlDesignerActionList)((ListDesigner)host.GetDesigner(list)).ActionLists[0];

                Form shown = null;
                // Records the dialog and cancels it straight away, so only the dialog's type is
                // checked.
                ui.OnShown = delegate(Form dialog) { shown = dialog; dialog.DialogResult = DialogResult.Cancel; };
                actions.EditListControl();                    // Edit columns...
                Assert.IsType<ListComponentEditor>(shown);
                // Setting the action list's property writes through to the List itself.
                actions.AllowDragColumns = true;              // Allow Drag Columns
                Assert.True(list.AllowDragColumns);
            }
        }

        [Fact]
        public void ColumnDataPropertyOffersTheFieldsOfTheBoundTable()
        {
            System.Data.DataTable table = new System.Data.DataTable();
            table.Columns.Add("Id", typeof(int));
            table.Columns.Add("Customer", typeof(string));
            using (List list = new List())
            {
                // A plain DataTable as DataSource, with no design surface involved.
                list.DataSource = table;
                EntryListColumn column = new EntryListColumn();
                list.Columns.Add(column);

                PropertyDescriptor property = TypeDescriptor.GetProperties(column)["DataPropertyName"];
                Assert.IsType<DataMemberFieldConverter>(property.Converter);
                // The converter's standard values include the table's column names, found through
                // a context whose instance is the column.
                Assert.Contains("Customer", property.Converter.GetStandardValues(new Context(column, property)).Cast<string>());
            }
        }

        /// <summary>
        /// A minimal context holding only the instance and the property; it has no container and
        /// offers no services.
        /// </summary>
        class Context : ITypeDescriptorContext
        {
            public Context(object instance, PropertyDescriptor property) { Instance = instance; PropertyDescriptor = property; }
            public IContainer Container { get { return null; } }
            public object Instance { get; private set; }
            public PropertyDescriptor PropertyDescriptor { get; private set; }
            public void OnComponentChanged() { }
            public bool OnComponentChanging() { return true; }
            public object GetService(Type serviceType) { return null; }
        }
    }
}
