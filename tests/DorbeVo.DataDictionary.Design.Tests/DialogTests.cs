/*
 * Drives the data dictionary's selection dialogs and collection editors as a user would, and
 * checks what they list and return. Drive.Dialog calls a method that shows a modal dialog; once
 * the dialog is up, it runs an action that reads the dialog's trees, picks a node by its tag and
 * presses a button. The picked object, or the one the dialog opened with, comes back as that
 * method's result. Parallel test runs are turned off for the assembly, so only one test's dialog
 * is open when Dialog looks for it in Application.OpenForms.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using Aga.Controls.Tree;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace DorbeVo.DataDictionary.Design.Tests
{
    /// <summary>
    /// Drives a modal dialog without a person: once the dialog is up (after its Load and Shown
    /// work), the given action runs on it, the way a user would pick and press a button.
    /// </summary>
    static class Drive
    {
        /// <summary>
        /// Hooks Application.Idle before calling open, because open does not return until the
        /// dialog closes, and the idle events raised while the dialog runs are where the action
        /// gets its chance. The handler takes the last visible modal form, sets done and removes
        /// itself so the action is queued once. It uses BeginInvoke so act runs as a posted message
        /// on the dialog's loop rather than inside the idle event. The finally removes the handler
        /// for the case where no modal form ever appeared.
        /// </summary>
        public static T Dialog<T>(Func<T> open, Action<Form> act)
        {
            bool done = false;
            EventHandler idle = null;
            idle = delegate
            {
                Form form = Application.OpenForms.Cast<Form>().LastOrDefault(f => f.Visible && f.Modal);
                if (form != null && !done)
                {
                    done = true;
                    Application.Idle -= idle;
                    form.BeginInvoke(new MethodInvoker(delegate { act(form); }));
                }
            };
            Application.Idle += idle;
            try { return open(); }
            finally { Application.Idle -= idle; }
        }

        public static TControl Get<TControl>(Control form, string name) where TControl : Control
        {
            // Searches nested controls too; Single throws if the name matches no control or more
            // than one.
            return (TControl)form.Controls.Find(name, true).Single();
        }

        public static object[] Tags(TreeViewAdv tree)
        {
            // Only the top-level nodes are read, in the order the tree shows them.
            return tree.Root.Children.Select(n => n.Tag).ToArray();
        }

        public static void Pick(Form form, string tree, object item)
        {
            TreeViewAdv view = Get<TreeViewAdv>(form, tree);
            // Tags are compared as object references, so item must be the very instance the dialog
            // put in the tree.
            view.SelectedNode = view.Root.Children.Single(n => n.Tag == item);
        }

        public static void Press(Form form, string button)
        {
            Get<Button>(form, button).PerformClick();
        }
    }

    public class DialogTests
    {
        /// <summary>
        /// Sample supplies the dictionary and its tables, keys, columns and relation; xUnit makes a
        /// new test-class instance, and so a new Sample, for every test.
        /// </summary>
        private readonly Sample s = new Sample();

        [Fact]
        public void SelectTable_ListsEveryTableAndReturnsThePickedOne()
        {
            object[] listed = null;
            // With every other argument null, the dialog lists all three tables, in the order
            // Customer, Orders, Product.
            ITable result = Drive.Dialog(() => SelectTableDialog.Select(s.Dct, null, null, null, null), form =>
            {
                listed = Drive.Tags(Drive.Get<TreeViewAdv>(form, "TablesTreeViewAdv"));
                Drive.Pick(form, "TablesTreeViewAdv", s.Orders);
                Drive.Press(form, "_SelectButton");
            });
            Assert.Equal(new object[] { s.Customer, s.Orders, s.Product }, listed);
            Assert.Same(s.Orders, result);
        }

        [Fact]
        public void SelectTable_CancelKeepsTheCallersTable()
        {
            // The last argument is the caller's current table, and Cancel returns it even though
            // Orders had been picked.
            ITable result = Drive.Dialog(() => SelectTableDialog.Select(s.Dct, null, null, null, s.Product), form =>
            {
                Drive.Pick(form, "TablesTreeViewAdv", s.Orders);
                Drive.Press(form, "_CancelButton");
            });
            Assert.Same(s.Product, result);
        }

        [Fact]
        public void SelectRelatedTable_OffersRelationsAndOtherTablesApart()
        {
            object[] related = null, others = null;
            // Passing Customer as the parent splits the choices: its relation to Orders sits in
            // the related tree, only Product is left among the other tables, and picking the
            // relation returns the table it leads to.
            ITable result = Drive.Dialog(() => SelectTableDialog.Select(s.Dct, s.Customer, null, null, null), form =>
            {
                related = Drive.Tags(Drive.Get<TreeViewAdv>(form, "RelatedTablesTreeViewAdv"));
                others = Drive.Tags(Drive.Get<TreeViewAdv>(form, "TablesTreeViewAdv"));
                Drive.Pick(form, "RelatedTablesTreeViewAdv", s.CustomerOrders);
                Drive.Press(form, "_SelectButton");
            });
            Assert.Equal(new object[] { s.CustomerOrders }, related);
            Assert.Equal(new object[] { s.Product }, others);
            Assert.Same(s.Orders, result);
        }

        [Fact]
        public void SelectJoin_OnARelationJoinsByTheRelationKey()
        {
            View view = new View(s.Customer);
            ViewJoin join = Drive.Dialog(() => SelectTableDialog.SelectJoin(s.Dct, view, s.Customer), form =>
            {
                Drive.Pick(form, "RelatedTablesTreeViewAdv", s.CustomerOrders);
                Drive.Press(form, "_SelectButton");
            });
            // A join picked through a relation is a join by key, with the orders' customer key as
            // the secondary key and the customer's ID column as the linking column.
            ViewJoinByKey byKey = Assert.IsType<ViewJoinByKey>(join);
            Assert.Same(s.OrdCustomerKey, byKey.SecondaryKey);
            Assert.Equal(new IColumn[] { s.CusId }, byKey.LinkingColumns);
        }

        [Fact]
        public void SelectKey_ListsTheTablesKeysAndReturnsThePickedOne()
        {
            object[] listed = null;
            IKey result = Drive.Dialog(() => SelectKeyDialog.Select(s.Dct, s.Customer, null), form =>
            {
                listed = Drive.Tags(Drive.Get<TreeViewAdv>(form, "KeysTreeViewAdv"));
                Drive.Pick(form, "KeysTreeViewAdv", s.CusNameKey);
                Drive.Press(form, "_SelectButton");
            });
            // Both of Customer's keys are listed, with the ID key first.
            Assert.Equal(new object[] { s.CusIdKey, s.CusNameKey }, listed);
            Assert.Same(s.CusNameKey, result);
        }

        [Fact]
        public void Dialogs_ReturnTheSelectionTheyOpenWithWhenAccepted()
        {
            // Pressing Select without picking anything returns whatever each dialog opened with.
            IKey key = Drive.Dialog(() => SelectKeyDialog.Select(s.Dct, s.Customer, s.CusNameKey), form => Drive.Press(form, "_SelectButton"));
            ITable table = Drive.Dialog(() => SelectTableDialog.Select(s.Dct, null, null, null, s.Product), form => Drive.Press(form, "_SelectButton"));
            // With a parent the dialog opens on the Related Tables tab and its first relation.
            ITable related = Drive.Dialog(() => SelectTableDialog.Select(s.Dct, s.Customer, null, null, null), form => Drive.Press(form, "_SelectButton"));
            Assert.Same(s.CusNameKey, key);
            Assert.Same(s.Product, table);
            Assert.Same(s.Orders, related);
        }

        [Fact]
        public void SelectTableCollection_MovesThePickedTableAfterTheChosenOnes()
        {
            object[] available = null;
            // The arguments after the title are the tables to offer, the ones already chosen and
            // the ones to leave out, and Add places Product after the already chosen Customer.
            List<ITable> result = Drive.Dialog(() => SelectDictionaryCollection<ITable>.Select(null, "Tables", s.Dct.Tables, new ITable[] { s.Customer }, new ITable[] { s.Orders }), form =>
            {
                available = Drive.Tags(Drive.Get<TreeViewAdv>(form, "SourceTreeViewAdv"));
                Drive.Pick(form, "SourceTreeViewAdv", s.Product);
                Drive.Press(form, "buttonAdd");
                Drive.Press(form, "buttonOk");
            });
            // Chosen and omitted tables are not offered.
            Assert.Equal(new object[] { s.Product }, available);
            Assert.Equal(new ITable[] { s.Customer, s.Product }, result);
        }

        [Fact]
        public void ColumnCollectionEditor_PicksColumnsOfTheScopeTableAsText()
        {
            JoinSettings settings = new JoinSettings { Table = "Orders", Columns = "CustomerId" };
            // FakeContext serves the dictionary and names the property of settings being edited,
            // and the editor lists the columns of the table named in settings.Table.
            FakeContext context = new FakeContext(s.Dct, settings, "Columns");
            object result = Drive.Dialog(() => new ITableColumnNameCollectionTypeEditor().EditValue(context, context, settings.Columns), form =>
            {
                Drive.Press(form, "buttonAddAll");
                Drive.Press(form, "buttonOk");
            });
            // Add All appends the missing column after the one already in the text, joined by a
            // comma with no space.
            Assert.Equal("CustomerId,Id", result);
            // Without a scope table the editor cannot open and keeps the value it was given.
            settings.Table = null;
            Assert.Equal("CustomerId", new ITableColumnNameCollectionTypeEditor().EditValue(context, context, "CustomerId"));
            // The field editor likewise keeps it when no field provider is served.
            Assert.Equal("CustomerId", new IFieldNameCollectionTypeEditor().EditValue(context, context, "CustomerId"));
        }

        [Fact]
        public void TableNameCollectionEditor_FillsAnEmptyTextProperty()
        {
            JoinSettings settings = new JoinSettings();
            FakeContext context = new FakeContext(s.Dct, settings, "Table");
            object result = Drive.Dialog(() => new ITableNameCollectionTypeEditor().EditValue(context, context, settings.Table), form =>
            {
                Drive.Press(form, "buttonAddAll");
                Drive.Press(form, "buttonOk");
            });
            // Starting from a null Table, Add All gives every table name in the dictionary,
            // separated by commas.
            Assert.Equal("Customer,Orders,Product", result);
        }

        [Fact]
        public void SelectFieldCollection_ListsGlobalDataAndReturnsTheAddedField()
        {
            FakeApplication app = Application();
            IField first = app.GlobalData.List.First(), second = app.GlobalData.List.Last();
            object[] parents = null, available = null;
            List<IField> result = Drive.Dialog(() => SelectFieldCollection.Select(null, "Fields", app, null, null), form =>
            {
                parents = Drive.Tags(Drive.Get<TreeViewAdv>(form, "EntityTreeViewAdv"));
                available = Drive.Tags(Drive.Get<TreeViewAdv>(form, "SourceTreeViewAdv"));
                Drive.Pick(form, "SourceTreeViewAdv", second);
                Drive.Press(form, "buttonAdd");
                Drive.Press(form, "buttonOk");
            });
            // Global data is offered under a single parent node, a GlobalDataString, with its two
            // fields as the choices.
            Assert.IsType<GlobalDataString>(Assert.Single(parents));
            Assert.Equal(new object[] { first, second }, available);
            Assert.Equal(new IField[] { second }, result);
        }

        [Fact]
        public void SelectField_ReturnsThePickedGlobalField()
        {
            FakeApplication app = Application();
            IField second = app.GlobalData.List.Last();
            IField result = Drive.Dialog(() => SelectFieldDialog.Select(null, app, null), form =>
            {
                Drive.Pick(form, "FieldsTreeViewAdv", second);
                Drive.Press(form, "_SelectButton");
            });
            Assert.Same(second, result);
        }

        [Fact]
        public void SelectColumn_OfOneTableReturnsThePickedColumn()
        {
            IColumn result = Drive.Dialog(() => SelectFieldDialog.Select(null, s.Orders, s.OrdId), form =>
            {
                // The column passed as the third argument is already selected when the dialog
                // opens.
                Assert.Same(s.OrdId, Drive.Get<TreeViewAdv>(form, "FieldsTreeViewAdv").SelectedNode.Tag);
                Drive.Pick(form, "FieldsTreeViewAdv", s.OrdCustomer);
                Drive.Press(form, "_SelectButton");
            });
            Assert.Same(s.OrdCustomer, result);
        }

        /// <summary>
        /// Builds an application around the sample dictionary whose global data holds two fields,
        /// GLO:User then GLO:Today, which the tests reach with First and Last.
        /// </summary>
        private FakeApplication Application()
        {
            FakeDataFieldList globals = new FakeDataFieldList();
            globals.Fields.Add(new FakeDataField { Name = "GLO:User" });
            globals.Fields.Add(new FakeDataField { Name = "GLO:Today" });
            return new FakeApplication { DataDictionary = s.Dct, GlobalData = globals };
        }
    }
}
