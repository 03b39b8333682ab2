/*
 * Tests views built over the shared Sample dictionary. It checks how Struct writes a view with its
 * joins and projected columns, how DataFieldList.Move handles a target index past the end, and
 * that a StoredView survives both an XML and a binary round trip. CustomerOrdersView builds the
 * one view that the Struct and round-trip tests share, so both compare against the same filter and
 * joins.
 */
using System.Collections.Generic;
using System.IO;
using System.Xml.Serialization;
using Xunit;

namespace DorbeVo.DataDictionary.Design.Tests
{
    public class ViewTests
    {
        /// <summary>
        /// xUnit creates a new instance of the class for each test, so each test gets its own
        /// Sample. The assertions compare its tables and keys by identity.
        /// </summary>
        private readonly Sample s = new Sample();

        /// <summary>
        /// Builds a view on Customer ordered by its Id key, with a filter, one join through the
        /// Orders customer key and one join to Product by an expression. The joins are added in
        /// this order, and both the expected Struct text and the JoinedTables order depend on it.
        /// </summary>
        private View CustomerOrdersView()
        {
            View view = new View(s.Customer, s.CusIdKey);
            view.Filter = "CUS:Id > 0";
            view.AddJoin(new ViewJoinByKey(s.OrdCustomerKey, s.CusId));
            view.AddJoin(new ViewJoinByTable(s.Product, "PRO:Id = CUS:Id"));
            return view;
        }

        [Fact]
        public void Struct_WritesTheViewWithItsJoinsAndProjectedColumns()
        {
            // The third argument lists the columns to project. The expected text puts CUS:Name and
            // the key column CUS:Id under the primary table and ORD:Id, indented further, under
            // the Orders join. The Product join gets no PROJECT because none of its columns were
            // asked for.
            string text = CustomerOrdersView().Struct("CustView", "", "CUS:Name,ORD:Id");
            string expected =
                "CustView               VIEW(Customer),FILTER(CUS:Id > 0)\r\n" +
                new string(' ', 30) + "PROJECT(CUS:Name)\r\n" +
                new string(' ', 30) + "PROJECT(CUS:Id)\r\n" +
                new string(' ', 24) + "JOIN(Orders.KeyCustomer , Customer.Id)\r\n" +
                new string(' ', 33) + "PROJECT(ORD:Id)\r\n" +
                new string(' ', 24) + "END\r\n" +
                new string(' ', 24) + "JOIN(Product, PRO:Id = CUS:Id)\r\n" +
                new string(' ', 24) + "END\r\n" +
                " END\r\n";
            Assert.Equal(expected, text);
        }

        [Fact]
        public void DataFieldList_MoveBeyondTheEndKeepsEveryField()
        {
            DataField a = new DataField(), b = new DataField();
            DataFieldList fields = new DataFieldList(new List<DataField> { a, b });
            // Moving index 0 to 3 in a two-item list reports false and leaves the order as a, b.
            Assert.False(fields.Move(0, 3));
            Assert.Equal(new[] { a, b }, fields.StoredData);
            // A field that is not a container holds no fields.
            Assert.Equal(0, a.Fields);
        }

        [Fact]
        public void StoredView_XmlRoundTripGivesTheSameView()
        {
            View view = CustomerOrdersView();
            XmlSerializer serializer = new XmlSerializer(typeof(StoredView));
            StringWriter xml = new StringWriter();
            serializer.Serialize(xml, new StoredView(view));
            // The XML is expected to carry the ids of the primary table and of the join key rather
            // than only their names.
            Assert.Contains(s.Customer.Id.ToString(), xml.ToString());
            Assert.Contains(s.OrdCustomerKey.Id.ToString(), xml.ToString());

            StoredView read = (StoredView)serializer.Deserialize(new StringReader(xml.ToString()));
            // The test calls SetDictionary before reading any IView member, so the stored
            // references resolve against the Sample dictionary.
            read.SetDictionary(s.Dct);

            IView back = read;
            // Assert.Same checks that the resolved tables and keys are the Sample's own objects,
            // not equal copies.
            Assert.Same(s.Customer, back.PrimaryTable);
            Assert.Same(s.CusIdKey, back.PrimaryKey);
            Assert.Equal(new ITable[] { s.Customer, s.Orders, s.Product }, back.JoinedTables);
            // Equal Struct text shows that the filter, both joins and their order survived the XML
            // trip.
            Assert.Equal(view.Struct("CustView", "", "CUS:Name,ORD:Id"), back.Struct("CustView", "", "CUS:Name,ORD:Id"));

            // The same view also goes through BinaryFormatter. The copy likewise needs
            // SetDictionary before JoinedTables is read.
            var binary = new System.Runtime.Serialization.Formatters.Binary.BinaryFormatter();
            MemoryStream bytes = new MemoryStream();
            binary.Serialize(bytes, new StoredView(view));
            bytes.Position = 0;
            StoredView copy = (StoredView)binary.Deserialize(bytes);
            copy.SetDictionary(s.Dct);
            Assert.Equal(new ITable[] { s.Customer, s.Orders, s.Product }, ((IView)copy).JoinedTables);
        }
    }
}
