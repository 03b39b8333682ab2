/*
 * Builds an in-memory data dictionary for the converter tests out of small fakes of the design
 * interfaces. Each fake derives from a throwing stub and re-lists its interface, so its public
 * members take over those interface members and every other member still throws. Sample wires
 * three tables, their columns and keys, and one Customer-to-Orders relation into a FakeDictionary.
 * FakeContext hands that dictionary to converters as an IDataDictionaryProvider service, together
 * with the edited object and its PropertyDescriptor. JoinSettings supplies the Scope attribute
 * that ties key and column properties to a table name.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;

namespace DorbeVo.DataDictionary.Design.Tests
{
    // A small dictionary made through the design interfaces: each fake writes the members the
    // library reads; the generated stubs throw for the rest.

    public class FakeDictionary : DataDictionaryStub, IDataDictionary
    {
        /// <summary>
        /// Public so that Sample can fill it; Tables and both Table lookups read it in insertion
        /// order.
        /// </summary>
        public List<ITable> TableList = new List<ITable>();
        public IEnumerable<ITable> Tables { get { return TableList; } }
        /// <summary>
        /// The name lookup ignores case and returns the first match or null, so Table("ORDERS")
        /// finds Orders and Table("Nothing") gives null.
        /// </summary>
        public ITable Table(string tableName) { return TableList.FirstOrDefault(t => string.Equals(t.Name, tableName, StringComparison.OrdinalIgnoreCase)); }
        public ITable Table(Guid tableId) { return TableList.FirstOrDefault(t => t.Id == tableId); }
        /// <summary>
        /// Equality is identity: two fakes are equal only when they are the same object.
        /// </summary>
        public bool Equals(IDataDictionaryEntity other) { return ReferenceEquals(this, other); }
    }

    public class FakeTable : TableStub, ITable
    {
        /// <summary>
        /// Each instance gets a fresh Guid, so two Samples never share ids and Guid lookups only
        /// find entities of the same Sample.
        /// </summary>
        public Guid Id { get; } = Guid.NewGuid();
        public string Name { get; set; }
        public string Label { get { return Name; } }
        public string Prefix { get; set; }
        public bool IsAlias { get { return false; } }
        public List<IColumn> ColumnList = new List<IColumn>();
        public List<IKey> KeyList = new List<IKey>();
        public List<IRelation> RelationList = new List<IRelation>();
        public IEnumerable<IColumn> Columns { get { return ColumnList; } }
        public IEnumerable<IKey> Keys { get { return KeyList; } }
        public IEnumerable<IRelation> Relations { get { return RelationList; } }
        public IColumn Column(string columnName) { return ColumnList.FirstOrDefault(c => string.Equals(c.Name, columnName, StringComparison.OrdinalIgnoreCase)); }
        public IColumn Column(Guid columnId) { return ColumnList.FirstOrDefault(c => c.Id == columnId); }
        public IKey Key(string keyName) { return KeyList.FirstOrDefault(k => string.Equals(k.Name, keyName, StringComparison.OrdinalIgnoreCase)); }
        public IKey Key(Guid keyId) { return KeyList.FirstOrDefault(k => k.Id == keyId); }
        /// <summary>
        /// FakeKey.Unique is always false, so this returns the first primary key added: KeyId in
        /// Customer and in Orders, and null in Product, which has no keys.
        /// </summary>
        public IKey PrimaryOrUniqueKey { get { return KeyList.FirstOrDefault(k => k.Primary || k.Unique); } }
        /// <summary>
        /// Matches a relation on either side by reference, so Customer.Relation(Orders) and
        /// Orders.Relation(Customer) both return CustomerOrders.
        /// </summary>
        public IRelation Relation(ITable relatedTable) { return RelationList.FirstOrDefault(r => r.Table == relatedTable || r.Relation == relatedTable); }
        /// <summary>Names separated by commas, bare or as "PRE:Label"; names of other tables are skipped.</summary>
        public IEnumerable<IColumn> ColumnsFromString(string columnsStream)
        {
            // Trace on Orders with "ORD:Id, CUS:Name, CustomerId": ORD matches Prefix, so Id gives
            // OrdId; CUS does not match and the part is skipped; CustomerId gives OrdCustomer.
            // Unknown names are dropped but repeats are kept. Because this is an iterator, nothing
            // runs until the result is enumerated.
            foreach (string part in columnsStream.Split(','))
            {
                string name = part.Trim();
                int colon = name.IndexOf(':');
                // A prefix must equal this table's Prefix, ignoring case, or the whole part is
                // skipped.
                if (colon >= 0)
                {
                    if (!string.Equals(name.Substring(0, colon), Prefix, StringComparison.OrdinalIgnoreCase)) continue;
                    name = name.Substring(colon + 1);
                }
                IColumn column = Column(name);
                if (column != null) yield return column;
            }
        }
        public bool Equals(IDataDictionaryEntity other) { return ReferenceEquals(this, other); }
        public override string ToString() { return Name; }

        public FakeColumn AddColumn(string name)
        {
            // Points the column's Table back at this fake, which is what IColumn.Table then
            // reports.
            FakeColumn column = new FakeColumn { Name = name, Table = this };
            ColumnList.Add(column);
            return column;
        }

        public FakeKey AddKey(string name, bool primary, params IColumn[] components)
        {
            // The components are stored as given, in the order they were passed.
            FakeKey key = new FakeKey { Name = name, Table = this, Primary = primary, ComponentsColumn = components };
            KeyList.Add(key);
            return key;
        }
    }

    public class FakeColumn : ColumnStub, IColumn
    {
        public Guid Id { get; } = Guid.NewGuid();
        public string Name { get; set; }
        public string Label { get { return Name; } }
        public ITable Table { get; set; }
        public bool IsContainer { get { return false; } }
        public IEnumerable<IColumn> ContainedColumns { get { return new IColumn[0]; } }
        public bool Equals(IDataDictionaryEntity other) { return ReferenceEquals(this, other); }
    }

    public class FakeKey : KeyStub, IKey
    {
        public Guid Id { get; } = Guid.NewGuid();
        public string Name { get; set; }
        public string Label { get { return Name; } }
        public ITable Table { get; set; }
        public bool Primary { get; set; }
        public bool Unique { get { return false; } }
        public IEnumerable<IColumn> ComponentsColumn { get; set; }
        public bool Equals(IDataDictionaryEntity other) { return ReferenceEquals(this, other); }
    }

    /// <summary>Table is the "one" side, Relation the "many" side.</summary>
    public class FakeRelation : RelationStub, IRelation
    {
        public Guid Id { get; } = Guid.NewGuid();
        public ITable Table { get; set; }
        public IKey TableKey { get; set; }
        public ITable Relation { get; set; }
        public IKey RelationKey { get; set; }
        public IEnumerable<IColumn> TableKeyColumnLinks { get; set; }
        public IEnumerable<IColumn> RelationKeyColumnLinks { get; set; }
        /// <summary>
        /// True only when asked from Table, the "one" side; asked from Orders, CustomerOrders
        /// answers false.
        /// </summary>
        public bool IsOneToMany(ITable requestingTable) { return requestingTable == Table; }
        public bool Equals(IDataDictionaryEntity other) { return ReferenceEquals(this, other); }
    }

    public class FakeApplication : ApplicationDataProviderStub, IApplicationDataProvider
    {
        public IDataDictionary DataDictionary { get; set; }
        public IDataFieldList GlobalData { get; set; }
    }

    public class FakeDataFieldList : DataFieldListStub, IDataFieldList
    {
        /// <summary>
        /// Public for setup; List and Count read it directly.
        /// </summary>
        public List<IDataField> Fields = new List<IDataField>();
        public IEnumerable<IDataField> List { get { return Fields; } }
        public int Count { get { return Fields.Count; } }
        /// <summary>
        /// Unlike the table and column lookups, this match is exact and case-sensitive.
        /// </summary>
        public IDataField Field(string name) { return Fields.FirstOrDefault(f => f.Name == name); }
    }

    public class FakeDataField : DataFieldStub, IDataField
    {
        public string Name { get; set; }
        public string Label { get { return Name; } }
        public bool IsContainer { get { return false; } }
        public IEnumerable<IDataField> ContainedDataFields { get { return new IDataField[0]; } }
    }

    /// <summary>
    /// CUSTOMER (CUS) 1-n ORDERS (ORD); PRODUCT (PRO) stands alone.
    /// </summary>
    public class Sample
    {
        public FakeDictionary Dct = new FakeDictionary();
        public FakeTable Customer, Orders, Product;
        public FakeColumn CusId, CusName, OrdId, OrdCustomer, ProId;
        public FakeKey CusIdKey, CusNameKey, OrdIdKey, OrdCustomerKey;
        public FakeRelation CustomerOrders;

        public Sample()
        {
            Customer = new FakeTable { Name = "Customer", Prefix = "CUS" };
            CusId = Customer.AddColumn("Id");
            CusName = Customer.AddColumn("Name");
            CusIdKey = Customer.AddKey("KeyId", true, CusId);
            CusNameKey = Customer.AddKey("KeyName", false, CusName);

            Orders = new FakeTable { Name = "Orders", Prefix = "ORD" };
            OrdId = Orders.AddColumn("Id");
            OrdCustomer = Orders.AddColumn("CustomerId");
            OrdIdKey = Orders.AddKey("KeyId", true, OrdId);
            OrdCustomerKey = Orders.AddKey("KeyCustomer", false, OrdCustomer);

            Product = new FakeTable { Name = "Product", Prefix = "PRO" };
            ProId = Product.AddColumn("Id");

            // Each side's link list holds the matching column of the other table: Customer's key
            // column Id links to Orders.CustomerId, and the KeyCustomer column of Orders links
            // back to Customer.Id.
            CustomerOrders = new FakeRelation
            {
                Table = Customer, TableKey = CusIdKey, TableKeyColumnLinks = new IColumn[] { OrdCustomer },
                Relation = Orders, RelationKey = OrdCustomerKey, RelationKeyColumnLinks = new IColumn[] { CusId },
            };
            // The relation is added to both tables so that either one finds it through Relations
            // or Relation(ITable).
            Customer.RelationList.Add(CustomerOrders);
            Orders.RelationList.Add(CustomerOrders);

            // The dictionary order is Customer, Orders, Product, which is the order Tables
            // enumerates.
            Dct.TableList.AddRange(new ITable[] { Customer, Orders, Product });
        }
    }

    /// <summary>
    /// The context a PropertyGrid hands to converters and editors: the edited object, the
    /// property, and the services of the host.
    /// </summary>
    public class FakeContext : ITypeDescriptorContext, IDataDictionaryProvider
    {
        public object Instance { get; set; }
        public PropertyDescriptor PropertyDescriptor { get; set; }
        public IDataDictionary DataDictionary { get; set; }
        public IContainer Container { get { return null; } }

        public FakeContext(IDataDictionary dct, object instance, string property)
        {
            DataDictionary = dct;
            Instance = instance;
            // With no instance there is no property. Otherwise the descriptor is found by name,
            // and the collection's indexer gives null for a name it does not know.
            PropertyDescriptor = instance == null ? null : TypeDescriptor.GetProperties(instance)[property];
        }

        public object GetService(Type serviceType)
        {
            // Only the data dictionary service is offered, and this context answers it itself; any
            // other service request gets null.
            return serviceType == typeof(IDataDictionaryProvider) ? this : null;
        }
        public void OnComponentChanged() { }
        /// <summary>
        /// Returning true lets every change go ahead.
        /// </summary>
        public bool OnComponentChanging() { return true; }
    }

    /// <summary>A settings object whose key and column properties belong to the table named by Table.</summary>
    public class JoinSettings
    {
        public string Table { get; set; }
        /// <summary>
        /// Scope names the sibling property, here Table, whose value picks the table that this
        /// property's names belong to.
        /// </summary>
        [Scope("Table")] public string Key { get; set; }
        [Scope("Table")] public string Columns { get; set; }
    }
}
