/*
 * xUnit tests that run LINQ queries, data views and write-back through FileQueryProvider against
 * real files in a fresh temporary folder. xUnit makes a new instance for each test, so the
 * constructor creates, fills and closes the customer and order files before every test, and
 * Dispose deletes the folder afterwards. Each test builds its own provider and opens a queryable
 * over a file. Query tests check filters, ordering, joins, grouping and aggregates against four
 * customers and three orders. Data-view tests edit, add or remove rows, call SubmitChanges, then
 * read the file again with a new query to see what was stored.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Linq;
using Clarion;
using Clarion.RTL;
using LINQToFileProvider.QueryExtensions;
using LINQToFileProvider.QueryExtensions.RIRelation;
using LINQToFileProvider.QueryExtensions.Validation;
using Xunit;

// Mono on this machine can crash when test classes load assemblies on several threads at once.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace LINQToFileProvider.Tests
{
    public class ProviderTests : IDisposable
    {
        readonly string m_dir;
        readonly CustomerFile m_customers;
        readonly OrderFile m_orders;

        public ProviderTests()
        {
            // A GUID in the folder name gives each test instance a folder of its own.
            m_dir = Path.Combine(Path.GetTempPath(), "linqfile-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(m_dir);
            m_customers = new CustomerFile(Path.Combine(m_dir, "customer.dat"));
            m_orders = new OrderFile(Path.Combine(m_dir, "orders.dat"));
            // Customers are added as IDs 3, 1, 2 and 4, with credits 300, 100, 50 and 400. The
            // expected values in the tests below are worked from these rows.
            RTLProcs.CREATE(m_customers);
            RTLProcs.OPEN(m_customers);
            AddCustomer(3, "Charlie", 300);
            AddCustomer(1, "alice", 100);
            AddCustomer(2, "Bob", 50);
            AddCustomer(4, "Dora", 400);
            // Both files are closed after filling; the tests reach them again only through a
            // provider or RTLProcs.
            RTLProcs.CLOSE(m_customers);
            RTLProcs.CREATE(m_orders);
            RTLProcs.OPEN(m_orders);
            // Customer 3 has orders 10 and 12, customer 1 has order 11, and customers 2 and 4 have
            // none.
            AddOrder(10, 3, "pen");
            AddOrder(11, 1, "ink");
            AddOrder(12, 3, "pad");
            RTLProcs.CLOSE(m_orders);
        }

        public void Dispose()
        {
            // Recursive delete, so every file a test created in the folder goes with it.
            Directory.Delete(m_dir, true);
        }

        /// <summary>
        /// Fills the file's shared RECORD and ADDs it. The assertion throws on the first failing
        /// ADD, so no test runs against a partly filled file.
        /// </summary>
        void AddCustomer(int id, string name, int credit)
        {
            m_customers.RECORD.ID = id;
            m_customers.RECORD.Name.AssignString(name);
            m_customers.RECORD.Credit = credit;
            RTLProcs.ADD(m_customers);
            Assert.Equal(0, RTLProcs.ERRORCODE());
        }

        void AddOrder(int id, int custId, string item)
        {
            m_orders.RECORD.ID = id;
            m_orders.RECORD.CustID = custId;
            m_orders.RECORD.Item.AssignString(item);
            RTLProcs.ADD(m_orders);
            Assert.Equal(0, RTLProcs.ERRORCODE());
        }

        /// <summary>
        /// Drops trailing spaces so a fixed-length name compares with a plain literal.
        /// </summary>
        static string Trim(ClaString s)
        {
            return s.ToString().TrimEnd();
        }

        [Fact]
        public void QueryFiltersOrdersProjectsAndTakes()
        {
            FileQueryProvider provider = new FileQueryProvider();
            IQueryable<CustomerRecord> customers = provider.GetQueryableFile<CustomerRecord>(m_customers);
            int least = 60;

            // Credit > 60 keeps 400, 300 and 100 and drops Bob's 50. In descending order, Take(2)
            // keeps Dora and Charlie. least is a captured local, so the filter reads its value
            // from the closure rather than from a constant.
            var names = (from c in customers
                         where c.Credit > least
                         orderby c.Credit descending
                         select c.Name).Take(2).ToList();

            Assert.Equal(new[] { "Dora", "Charlie" }, names.Select(Trim));

            // In ID order the records are 1, 2, 3 and 4; Skip(1) drops alice.
            List<CustomerRecord> all = customers.OrderBy(c => c.ID).Skip(1).ToList();
            Assert.Equal(new[] { 2, 3, 4 }, all.Select(c => c.ID));
            Assert.Equal(new[] { "Bob", "Charlie", "Dora" }, all.Select(c => Trim(c.Name)));
        }
    
        [Fact]
        public void JoinReadsTheRelatedRecordsThroughTheirKey()
        {
            FileQueryProvider provider = new FileQueryProvider();
            // Only orders 11 (customer 1, ink) and 12 (customer 3, pad) have an ID over 10. The
            // rows are sorted before the check, so the order in which the join yields them does
            // not matter.
            var rows = (from c in provider.GetQueryableFile<CustomerRecord>(m_customers)
                        join o in provider.GetQueryableFile<OrderRecord>(m_orders) on c.ID equals o.CustID
                        where o.ID > 10
                        select c.Name.ToString().TrimEnd() + "/" + o.Item.ToString().TrimEnd()).ToList();

            Assert.Equal(new[] { "alice/ink", "Charlie/pad" }, rows.OrderBy(r => r));
        }

        [Fact]
        public void AggregatesAndElementsOfAFilteredFile()
        {
            FileQueryProvider provider = new FileQueryProvider();
            IQueryable<CustomerRecord> customers = provider.GetQueryableFile<CustomerRecord>(m_customers);

            // Credits 100, 300 and 400 reach 100, giving a count of 3 and a sum of 800. Only Bob
            // is under 100 and nobody is over 1000. Two customers (300 and 400) are over 100, so
            // Single throws.
            Assert.Equal(3, customers.Count(c => c.Credit >= 100));
            Assert.Equal(800, customers.Where(c => c.Credit >= 100).Sum(c => c.Credit));
            Assert.Equal(50, customers.Min(c => c.Credit));
            Assert.Equal(4, customers.Max(c => c.ID));
            Assert.Equal("Bob", Trim(customers.First(c => c.Credit < 100).Name));
            Assert.Null(customers.FirstOrDefault(c => c.Credit > 1000));
            Assert.Throws<InvalidOperationException>(() => customers.Single(c => c.Credit > 100));
        }

        [Fact]
        public void ValidationsReportTheRecordsOfADataView()
        {
            FileQueryProvider provider = new FileQueryProvider();
            // The column handler gets one column's name and value at a time and the record handler
            // the whole record; each reports a problem by setting ErrorText.
            provider.AddValidation(m_customers.RECORD, (ColumnValidationEventHandler<CustomerRecord>)delegate(object sender, ColumnValidationEventArgs<CustomerRecord> e)
            {
                if (e.ColumnName == "Credit" && (int)e.Value > 350)
                    e.ErrorText = "Credit over 350";
            });
            provider.AddValidation(m_customers.RECORD, (RecordValidationEventHandler<CustomerRecord>)delegate(object sender, RecordValidationEventArgs<CustomerRecord> e)
            {
                if (e.Record.Name.ToString().Trim().Length == 0)
                    e.ErrorText = "No name";
            });
            FileDataView<CustomerRecord> view = provider.GetDataView(provider.GetQueryableFile<CustomerRecord>(m_customers).OrderBy(c => c.ID));

            // In ID order, index 3 is Dora with credit 400, over the limit of 350. Her Name column
            // has no error, so that indexer gives null. A row from AddNew has an empty Name, which
            // the record handler reports through Error.
            IDataErrorInfo dora = (IDataErrorInfo)((IList)view)[3];
            Assert.Equal("Credit over 350", dora["Credit"]);
            Assert.Null(dora["Name"]);
            IDataErrorInfo added = (IDataErrorInfo)((IBindingList)view).AddNew();
            Assert.Equal("No name", added.Error);
        }

        [Fact]
        public void GroupByGivesEachKeyWithItsRecords()
        {
            FileQueryProvider provider = new FileQueryProvider();
            // Keys come as 3 then 1, the order in which the orders were added: 10 for customer 3,
            // then 11 for customer 1. Group 3's IDs are sorted before they are compared.
            var groups = provider.GetQueryableFile<OrderRecord>(m_orders).GroupBy(o => o.CustID).ToList();

            Assert.Equal(new[] { 3, 1 }, groups.Select(g => g.Key));
            Assert.Equal(new[] { 10, 12 }, groups[0].Select(o => o.ID).OrderBy(id => id));
            Assert.Equal(new[] { 11 }, groups[1].Select(o => o.ID));
        }

        [Fact]
        public void SkipWhileAndTakeWhileReadTheRecordsInOrder()
        {
            FileQueryProvider provider = new FileQueryProvider();
            IQueryable<CustomerRecord> byId = provider.GetQueryableFile<CustomerRecord>(m_customers).OrderBy(c => c.ID);

            // In ID order the credits are 100, 50, 300 and 400. SkipWhile under 200 skips IDs 1
            // and 2. TakeWhile at least 100 stops at ID 2's 50. The indexed TakeWhile keeps
            // positions 0 and 1.
            Assert.Equal(new[] { 3, 4 }, byId.SkipWhile(c => c.Credit < 200).Select(c => c.ID).ToList());
            Assert.Equal(new[] { 1 }, byId.TakeWhile(c => c.Credit >= 100).Select(c => c.ID).ToList());
            Assert.Equal(new[] { 1, 2 }, byId.TakeWhile((c, i) => i < 2).Select(c => c.ID).ToList());
        }

        [Fact]
        public void FilterWithMoreThanTenValues()
        {
            FileQueryProvider provider = new FileQueryProvider();
            // IDs 20 to 29 match no customer, so a count of 1 can only come from the eleventh
            // value, 1.
            IQueryable<CustomerRecord> customers = provider.GetQueryableFile<CustomerRecord>(m_customers);
            // the eleventh value must not be taken for the second one followed by a 0
            Assert.Equal(1, customers.Count(c => c.ID == 20 || c.ID == 21 || c.ID == 22 || c.ID == 23 || c.ID == 24 || c.ID == 25
                || c.ID == 26 || c.ID == 27 || c.ID == 28 || c.ID == 29 || c.ID == 1));
        }

        [Fact]
        public void FilterWithAFractionalValueUnderACommaCulture()
        {
            FileQueryProvider provider = new FileQueryProvider();
            IQueryable<CustomerRecord> customers = provider.GetQueryableFile<CustomerRecord>(m_customers);
            System.Globalization.CultureInfo culture = System.Threading.Thread.CurrentThread.CurrentCulture;
            // de-DE uses a comma as its decimal separator. The expected IDs 1, 3 and 4 are those
            // with credit above 99.5 (100, 300 and 400).
            System.Threading.Thread.CurrentThread.CurrentCulture = new System.Globalization.CultureInfo("de-DE");
            try
            {
                double least = 99.5;
                Assert.Equal(new[] { 1, 3, 4 }, customers.Where(c => c.Credit > least).OrderBy(c => c.ID).Select(c => c.ID).ToList());
            }
            finally
            {
                // Runs even when the assertion throws, so the thread's culture is restored for
                // whatever runs next.
                System.Threading.Thread.CurrentThread.CurrentCulture = culture;
            }
        }

        [Fact]
        public void FilterWithAPowerACoalescingOrANegatedOperand()
        {
            FileQueryProvider provider = new FileQueryProvider();
            IQueryable<CustomerRecord> customers = provider.GetQueryableFile<CustomerRecord>(m_customers);
            // c.Credit ^ 2 > 50000, as a VB query builds it
            System.Linq.Expressions.ParameterExpression c = System.Linq.Expressions.Expression.Parameter(typeof(CustomerRecord), "c");
            // C# has no power operator, so the tree is built by hand with Expression.Power over
            // Credit converted to double. The squares are 10000, 2500, 90000 and 160000, so only
            // IDs 3 and 4 exceed 50000.
            System.Linq.Expressions.Expression credit = System.Linq.Expressions.Expression.Convert(System.Linq.Expressions.Expression.Field(c, "Credit"), typeof(double));
            var squared = System.Linq.Expressions.Expression.Lambda<Func<CustomerRecord, bool>>(System.Linq.Expressions.Expression.GreaterThan(
                System.Linq.Expressions.Expression.Power(credit, System.Linq.Expressions.Expression.Constant(2.0)), System.Linq.Expressions.Expression.Constant(50000.0)), c);
            Assert.Equal(new[] { 3, 4 }, customers.Where(squared).OrderBy(x => x.ID).Select(x => x.ID).ToList());

            // none is only the right-hand side of ??. Name always holds its initial ClaString, so
            // the filter reduces to ID > 1 and a name of Bob.
            ClaString none = new ClaString("", 20);
            Assert.Equal(new[] { 2 }, customers.Where(x => x.ID > 1 && (x.Name ?? none) == "Bob").Select(x => x.ID).ToList());
            // -Credit < -200 holds exactly when Credit > 200, which is true for IDs 3 and 4.
            Assert.Equal(new[] { 3, 4 }, customers.Where(x => -x.Credit < -200).OrderBy(x => x.ID).Select(x => x.ID).ToList());
            Assert.Equal(new[] { 2 }, customers.Where(x => x.Name.ToString().ToUpper() == "BOB").Select(x => x.ID).ToList());
            Assert.Equal(new[] { 2 }, customers.Where(x => x.Name.ToString().Substring(1) == "ob").Select(x => x.ID).ToList());
            Assert.Equal(new[] { 2 }, customers.Where(x => RTLProcs.SUB(x.Name.ToString(), 1, 2) == "ob").Select(x => x.ID).ToList());
            // an equality of two comparisons: Credit > 75 and ID > 1 agree for 3 and 4 only
            Assert.Equal(new[] { 3, 4 }, customers.Where(x => (x.Credit > 75) == (x.ID > 1)).OrderBy(x => x.ID).Select(x => x.ID).ToList());
            // a field of a record is never null
            Assert.Empty(customers.Where(x => x.Name == null).Select(x => x.ID).ToList());
            Assert.Equal(new[] { 1, 2, 3, 4 }, customers.Where(x => x.Name != null).OrderBy(x => x.ID).Select(x => x.ID).ToList());
            // rounded to two decimals, 50 / 7 is 7.14
            Assert.Equal(new[] { 2 }, customers.Where(x => Math.Round(x.Credit / 7.0, 2) == 7.14).Select(x => x.ID).ToList());
        }

        /// <summary>
        /// Finds FileUtils in the provider's assembly by its full name and invokes the named public
        /// method with a null target. method must therefore be static, take the two arguments and
        /// return bool. A wrong name leaves GetType or GetMethod returning null, and the call then
        /// throws.
        /// </summary>
        static bool Compare(string method, object left, object right)
        {
            Type utils = typeof(FileQueryProvider).Assembly.GetType("LINQToFileProvider.Language.FileUtils");
            return (bool)utils.GetMethod(method).Invoke(null, new[] { left, right });
        }

        [Fact]
        public void DatesAndTimesMatchOnlyWhenEqual()
        {
            // In each false case the second value differs from the first only in its last digits,
            // by 1 for the date and by 100 for the time.
            Assert.True(Compare("CompareClaDate", new ClaDate(80000), new ClaDate(80000)));
            Assert.False(Compare("CompareClaDate", new ClaDate(80000), new ClaDate(80001)));
            Assert.True(Compare("CompareClaTime", new ClaTime(360001), new ClaTime(360001)));
            Assert.False(Compare("CompareClaTime", new ClaTime(360001), new ClaTime(360101)));
        }

        /// <summary>
        /// Reads the orders through a new provider in ID order as ID:CustID:Item strings, so a test
        /// sees what is stored after SubmitChanges.
        /// </summary>
        List<string> Orders()
        {
            FileQueryProvider provider = new FileQueryProvider();
            return provider.GetQueryableFile<OrderRecord>(m_orders).OrderBy(o => o.ID)
                .Select(o => o.ID + ":" + o.CustID + ":" + o.Item.ToString().TrimEnd()).ToList();
        }

        [Fact]
        public void DataViewWritesEditsAdditionsAndRemovals()
        {
            FileQueryProvider provider = new FileQueryProvider();
            IQueryable<CustomerRecord> query = provider.GetQueryableFile<CustomerRecord>(m_customers).Where(c => c.Credit >= 100).OrderBy(c => c.Name);
            FileDataView<CustomerRecord> view = provider.GetDataView(query);
            // the VIEW's ORDER tells case apart
            Assert.Equal(new[] { "Charlie", "Dora", "alice" }, view.Cast<CustomerRecord>().Select(c => Trim(c.Name)));

            // an edit through the view's binding properties, as a grid makes it
            PropertyDescriptor credit = view.GetItemProperties(null)["Credit"];
            // Charlie, row 0, goes to credit 150; alice, row 2, is removed; Eve is added with ID
            // 9. Bob is left out of the view by Credit >= 100 and stays untouched, which gives the
            // four stored rows below.
            credit.SetValue(((IList)view)[0], 150);
            view.RemoveAt(2);
            CustomerRecord added = (CustomerRecord)((IBindingList)view).AddNew();
            added.ID = 9;
            added.Name.AssignString("Eve");
            added.Credit = 900;

            provider.SubmitChanges(view);

            var stored = provider.GetQueryableFile<CustomerRecord>(m_customers).OrderBy(c => c.ID)
                .Select(c => c.ID + ":" + c.Name.ToString().TrimEnd() + ":" + c.Credit).ToList();
            Assert.Equal(new[] { "2:Bob:50", "3:Charlie:150", "4:Dora:400", "9:Eve:900" }, stored);
        }

        [Fact]
        public void DataViewCommitsAdditionsAfterARemovalBeforeThem()
        {
            FileQueryProvider provider = new FileQueryProvider();
            FileDataView<CustomerRecord> view = provider.GetDataView(provider.GetQueryableFile<CustomerRecord>(m_customers).OrderBy(c => c.ID));
            // The view holds alice, Bob, Charlie and Dora, then Eve and Fay. The removal of row 0
            // (alice) comes after both AddNew calls but sits ahead of them in the list.
            CustomerRecord eve = (CustomerRecord)((IBindingList)view).AddNew();
            eve.ID = 8;
            eve.Name.AssignString("Eve");
            CustomerRecord fay = (CustomerRecord)((IBindingList)view).AddNew();
            fay.ID = 9;
            fay.Name.AssignString("Fay");
            view.RemoveAt(0);
            provider.SubmitChanges(view);

            // the added records are stored ones now: an edit of one is written back
            view.GetItemProperties(null)["Credit"].SetValue(fay, 90);
            provider.SubmitChanges(view);
            var stored = provider.GetQueryableFile<CustomerRecord>(m_customers).OrderBy(c => c.ID)
                .Select(c => c.ID + ":" + c.Credit).ToList();
            // alice is gone, Eve keeps credit 0 because it was never set, and Fay's second submit
            // stored her credit of 90.
            Assert.Equal(new[] { "2:50", "3:300", "4:400", "8:0", "9:90" }, stored);
        }

        [Fact]
        public void DataViewBindsAndSortsByAColumn()
        {
            FileQueryProvider provider = new FileQueryProvider();
            FileDataView<CustomerRecord> view = provider.GetDataView(provider.GetQueryableFile<CustomerRecord>(m_customers));
            // With no filter the view holds all four customers, as Count confirms through the
            // BindingSource.
            System.Windows.Forms.BindingSource binding = new System.Windows.Forms.BindingSource(view, null);
            PropertyDescriptor credit = binding.GetItemProperties(null)["Credit"];
            Assert.Equal(4, binding.Count);

            // a click on a column header sorts ascending, the next one descending
            ((IBindingList)view).ApplySort(credit, ListSortDirection.Ascending);
            Assert.Equal(new object[] { 50, 100, 300, 400 }, view.Cast<object>().Select(r => credit.GetValue(r)));
            ((IBindingList)view).ApplySort(credit, ListSortDirection.Ascending);
            // The second call also passes Ascending yet yields descending order, and enumerating
            // the BindingSource shows the view's new order.
            Assert.Equal(new object[] { 400, 300, 100, 50 }, binding.Cast<object>().Select(r => credit.GetValue(r)));
        }

        [Fact]
        public void RelationCascadesUpdatesAndDeletesToRelatedRecords()
        {
            FileQueryProvider provider = new FileQueryProvider();
            // Customer.ID (field 1) to the components of Orders' CustKey
            provider.AddRIRelation(m_customers, m_orders, RIAction.Cascade, RIAction.Cascade, m_orders.CustKey, 1);

            // With the relation in place, changing Charlie's ID from 3 to 7 carries over to orders
            // 10 and 12. Removing alice takes her order 11 with her, which leaves the two rows
            // checked below.
            FileDataView<CustomerRecord> view = provider.GetDataView(provider.GetQueryableFile<CustomerRecord>(m_customers).OrderBy(c => c.ID));
            CustomerRecord charlie = view.Cast<CustomerRecord>().Single(c => c.ID == 3);
            view.GetItemProperties(null)["ID"].SetValue(charlie, 7);
            view.RemoveAt(0); // alice, ID 1
            provider.SubmitChanges(view);

            Assert.Equal(new[] { "10:7:pen", "12:7:pad" }, Orders());
        }

        [Fact]
        public void EachFieldOfAnAllAutoIncrementKeyIsNumberedPastItsOwnMaximum()
        {
            // two keys over the same fields, ascending and descending
            PairFile pairs = new PairFile(Path.Combine(m_dir, "pairs.dat"));
            RTLProcs.CREATE(pairs);
            RTLProcs.OPEN(pairs);
            // Rows (12, 3) and (9, 5): the highest ID and the highest CustID come from different
            // records.
            foreach (int[] row in new[] { new[] { 12, 3 }, new[] { 9, 5 } })
            {
                pairs.RECORD.ID = row[0];
                pairs.RECORD.CustID = row[1];
                RTLProcs.ADD(pairs);
            }
            RTLProcs.CLOSE(pairs);
            FileQueryProvider provider = new FileQueryProvider();
            provider.AddAutoInc(pairs, pairs.PairKey, 0);
            FileDataView<OrderRecord> view = provider.GetDataView(provider.GetQueryableFile<OrderRecord>(pairs));
            ((OrderRecord)((IBindingList)view).AddNew()).Item.AssignString("new");
            provider.SubmitChanges(view);

            // The new record gets ID 13, one past 12, and CustID 6, one past the 5 from the other
            // row. It does not get 4, which would follow the CustID of the row holding the highest
            // ID.
            Assert.Equal("13:6", provider.GetQueryableFile<OrderRecord>(pairs).Where(o => o.Item == "new").Select(o => o.ID + ":" + o.CustID).Single());
        }

        [Fact]
        public void AddedRecordsAreNumberedByTheAutoIncrementKey()
        {
            FileQueryProvider provider = new FileQueryProvider();
            // IdKey numbers new records. The highest stored ID is 4, so Eve gets 5.
            provider.AddAutoInc(m_customers, m_customers.IdKey, 0);
            FileDataView<CustomerRecord> view = provider.GetDataView(provider.GetQueryableFile<CustomerRecord>(m_customers));
            CustomerRecord added = (CustomerRecord)((IBindingList)view).AddNew();
            added.Name.AssignString("Eve");
            provider.SubmitChanges(view);

            Assert.Equal(5, provider.GetQueryableFile<CustomerRecord>(m_customers).Where(c => c.Name == "Eve").Select(c => c.ID).Single());
            // Once the key numbers the ID field itself, setting ID through the view's property
            // throws instead of changing the value.
            Assert.Throws<InvalidClarionOperationException>(() => view.GetItemProperties(null)["ID"].SetValue(((IList)view)[0], 8));
        }
    }
}
