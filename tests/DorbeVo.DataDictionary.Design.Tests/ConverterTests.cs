/*
 * Checks the design-time type converters for tables, keys, columns and their collections against
 * the Sample dictionary. Each conversion gets a FakeContext that serves the dictionary and, for
 * scoped properties, the JoinSettings object and the property being edited.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using DorbeVo.DataDictionary.Design.ComponentModel;
using Xunit;

namespace DorbeVo.DataDictionary.Design.Tests
{
    public class ConverterTests
    {
        /// <summary>
        /// xUnit creates a new class instance for each test, so every test gets a fresh Sample with
        /// its own fakes.
        /// </summary>
        private readonly Sample s = new Sample();

        [Fact]
        public void Table_ConvertsBetweenTableAndName()
        {
            FakeContext context = new FakeContext(s.Dct, null, null);
            TypeConverter converter = TypeDescriptor.GetConverter(typeof(ITable));
            Assert.IsType<ITableTypeConverter>(converter);
            // The lookup ignores case, so "orders" yields the Orders fake.
            Assert.Same(s.Orders, converter.ConvertFrom(context, null, "orders"));
            Assert.Equal("Customer", converter.ConvertTo(context, null, s.Customer, typeof(string)));
            // An empty name yields null, while an unknown name throws.
            Assert.Null(converter.ConvertFrom(context, null, ""));
            Assert.Throws<NotSupportedException>(() => converter.ConvertFrom(context, null, "Nothing"));
        }

        [Fact]
        public void KeyAndColumn_AreResolvedInTheScopeTable()
        {
            JoinSettings settings = new JoinSettings { Table = "Orders" };
            // Key carries [Scope("Table")], so the test expects "KeyCustomer" to be looked up in
            // Orders, the table that settings.Table names.
            Assert.Same(s.OrdCustomerKey, TypeDescriptor.GetConverter(typeof(IKey)).ConvertFrom(new FakeContext(s.Dct, settings, "Key"), null, "KeyCustomer"));
            // The same name in another table is not taken.
            Assert.Same(s.OrdId, TypeDescriptor.GetConverter(typeof(IColumn)).ConvertFrom(new FakeContext(s.Dct, settings, "Columns"), null, "Id"));
        }

        [Fact]
        public void TableCollection_SkipsUnknownAndRepeatedNames()
        {
            FakeContext context = new FakeContext(s.Dct, null, null);
            ITableCollectionTypeConverter converter = new ITableCollectionTypeConverter();
            // Names are trimmed. The second "Orders" and the unknown "Nothing" are dropped,
            // leaving Orders then Customer, and writing them back joins them with bare commas.
            object tables = converter.ConvertFrom(context, null, "Orders, Customer,Orders,Nothing");
            Assert.Equal(new ITable[] { s.Orders, s.Customer }, (IEnumerable<ITable>)tables);
            Assert.Equal("Orders,Customer", converter.ConvertTo(context, null, tables, typeof(string)));
            // Without a dictionary no name can be resolved.
            Assert.Throws<NotSupportedException>(() => converter.ConvertFrom(null, null, "Orders"));
        }

        [Fact]
        public void ColumnCollection_ReadsColumnsOfTheScopeTable()
        {
            JoinSettings settings = new JoinSettings { Table = "Orders" };
            FakeContext context = new FakeContext(s.Dct, settings, "Columns");
            // The result keeps the order of the string, CustomerId then Id, not the table's column
            // order of Id then CustomerId.
            object columns = TypeDescriptor.GetConverter(typeof(IColumnCollection)).ConvertFrom(context, null, "CustomerId, Id");
            Assert.Equal(new IColumn[] { s.OrdCustomer, s.OrdId }, (IEnumerable<IColumn>)columns);
        }
    }
}
