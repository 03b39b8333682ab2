// The tables of a dictionary file (a TopSpeed file of several tables, "name\!Table"): the FILE
// declarations its accessors read and write, with their keys. Each record lists its fields in
// storage order; strings are fixed length and take assigned values into their own buffer.
using System;
using Clarion;

namespace DorbeVo.DataDictionary
{
    /// <summary>
    /// Six BYTE flags, six bytes, stored inline wherever a record holds this group. Its fields have
    /// no leading underscore, so their labels are their names. After flattening they sit among the
    /// parent's labels with no group prefix; in Tables they are fields 13 to 18.
    /// </summary>
    public class TableAttributesGroup : DctGroup
    {
        [ClaOffset(1)] public byte Create;
        [ClaOffset(2)] public byte Reclaim;
        [ClaOffset(3)] public byte Encrypt;
        [ClaOffset(4)] public byte OEM;
        [ClaOffset(5)] public byte Threaded;
        [ClaOffset(6)] public byte IsBindable;
    }

    /// <summary>
    /// Four fields stored inline: a SHORT, a string, then two LONGs, that is 2 bytes plus the
    /// string buffer plus 4 plus 4. The labels come from the field names, so they are type,
    /// Details, seed and increment. The string gets Details from _details even though its property
    /// is details, so a key naming details would not be found.
    /// </summary>
    public class InitialValueGroup : DctGroup
    {
        /// <summary>
        /// A SHORT of 2 bytes labelled type; the lowercase name is kept because there is no leading
        /// underscore.
        /// </summary>
        [ClaOffset(1)] public short type;
        [ClaOffset(2), FieldValueType(EFieldValueType.VALUE)] public ClaString _details = new ClaString(255);
        /// <summary>
        /// The getter hands out the buffer object itself, and the setter copies into it instead of
        /// replacing it. The instance that SizeOf measures, and that Store and Retrieve use,
        /// therefore stays the same.
        /// </summary>
        public ClaString details { get { return _details; } set { _details.AssignString(value); } }
        [ClaOffset(3)] public int seed;
        /// <summary>
        /// seed and increment are LONGs of 4 bytes each, and their labels are their names
        /// unchanged.
        /// </summary>
        [ClaOffset(4)] public int increment;
    }

    /// <summary>
    /// Ten fields stored inline. The numeric part is BYTE 1, BYTE 1, REAL 8, BYTE 1 and REAL 8,
    /// which is 19 bytes, plus five string buffers. In Fields it flattens to labels 55 to 64.
    /// </summary>
    public class ValidityGroup : DctGroup
    {
        [ClaOffset(1)] public byte ValidityChecks;
        /// <summary>
        /// Choices and Values are 1024-length strings; their labels drop the underscore and
        /// capitalise, giving Choices and Values.
        /// </summary>
        [ClaOffset(2), FieldValueType(EFieldValueType.VALUE)] public ClaString _choices = new ClaString(1024);
        public ClaString Choices { get { return _choices; } set { _choices.AssignString(value); } }
        [ClaOffset(3), FieldValueType(EFieldValueType.VALUE)] public ClaString _values = new ClaString(1024);
        public ClaString Values { get { return _values; } set { _values.AssignString(value); } }
        [ClaOffset(4)] public byte HasLow;
        [ClaOffset(5)] public double LowestValue;
        [ClaOffset(6)] public byte HasHigh;
        [ClaOffset(7)] public double HighestValue;
        [ClaOffset(8), FieldValueType(EFieldValueType.VALUE)] public ClaString _trueValue = new ClaString(100);
        public ClaString TrueValue { get { return _trueValue; } set { _trueValue.AssignString(value); } }
        [ClaOffset(9), FieldValueType(EFieldValueType.VALUE)] public ClaString _falseValue = new ClaString(100);
        public ClaString FalseValue { get { return _falseValue; } set { _falseValue.AssignString(value); } }
        /// <summary>
        /// IdLookupTable is 16 long, the same length most tables use for their string ids.
        /// </summary>
        [ClaOffset(10), FieldValueType(EFieldValueType.VALUE)] public ClaString _idLookupTable = new ClaString(16);
        public ClaString IdLookupTable { get { return _idLookupTable; } set { _idLookupTable.AssignString(value); } }
    }

    /// <summary>
    /// Eight fields, stored inline at the end of most records: a DATE and a TIME of 4 bytes each,
    /// then two strings, then the same pattern again. That is 16 numeric bytes plus four string
    /// buffers. Its labels appear flattened, without a prefix, in every record that holds an Audit
    /// group.
    /// </summary>
    public class AuditGroup : DctGroup
    {
        /// <summary>
        /// ClaDate and ClaTime are stored through their int value and rebuilt with new ClaDate or
        /// ClaTime on read; AddFields declares them as DATE and TIME.
        /// </summary>
        [ClaOffset(1)] public ClaDate CreateDate;
        [ClaOffset(2)] public ClaTime CreateTime;
        /// <summary>
        /// CreateUser and the three other strings in this group are 16 long each.
        /// </summary>
        [ClaOffset(3), FieldValueType(EFieldValueType.VALUE)] public ClaString _createUser = new ClaString(16);
        public ClaString CreateUser { get { return _createUser; } set { _createUser.AssignString(value); } }
        [ClaOffset(4), FieldValueType(EFieldValueType.VALUE)] public ClaString _createVersionNumber = new ClaString(16);
        public ClaString CreateVersionNumber { get { return _createVersionNumber; } set { _createVersionNumber.AssignString(value); } }
        [ClaOffset(5)] public ClaDate ModifiedDate;
        [ClaOffset(6)] public ClaTime ModifiedTime;
        [ClaOffset(7), FieldValueType(EFieldValueType.VALUE)] public ClaString _modifiedUser = new ClaString(16);
        public ClaString ModifiedUser { get { return _modifiedUser; } set { _modifiedUser.AssignString(value); } }
        [ClaOffset(8), FieldValueType(EFieldValueType.VALUE)] public ClaString _modifiedVersionNumber = new ClaString(16);
        public ClaString ModifiedVersionNumber { get { return _modifiedVersionNumber; } set { _modifiedVersionNumber.AssignString(value); } }
    }

    /// <summary>
    /// The Tables table has 17 ClaOffset fields, two of them groups, which flatten to 29 labels.
    /// Its keys, in order, are ById on IdTable, not DUP; ByName on Usage then Name, DUP; and
    /// ByOrder with the same two fields, also DUP.
    /// </summary>
    public class Tables : DctFile
    {
        /// <summary>
        /// Assigned in the private constructor after the base constructor has run, since Key(int)
        /// needs this. Each one holds the number of its KeySpec position.
        /// </summary>
        public CKey ById;
        public CKey ByName;
        public CKey ByOrder;
        /// <summary>
        /// The same instance as the record the base class stores, typed as Record so callers reach
        /// its fields without a cast.
        /// </summary>
        public readonly Record __CLA_CVar_Record;

        /// <summary>
        /// Chains to the private constructor so that one new Record is both passed to the base
        /// constructor and kept in the field. The base call cannot refer to a local created in a
        /// constructor body.
        /// </summary>
        public Tables()
            : this(new Record())
        {
        }

        /// <summary>
        /// Describe resolves the key labels against the flattened labels. IdTable is 1, Usage 3 and
        /// Name 4, so ById becomes field 1, and ByName and ByOrder both become fields 3 then 4. A
        /// label missing from the record throws ArgumentException during this constructor call.
        /// </summary>
        Tables(Record record)
            : base("Tables", record, new KeySpec("ById", false, "IdTable"), new KeySpec("ByName", true, "Usage", "Name"), new KeySpec("ByOrder", true, "Usage", "Name"))
        {
            __CLA_CVar_Record = record;
            // Numbers 1, 2 and 3 follow the order of the KeySpec arguments above. Reordering one
            // list without the other would point these fields at different keys.
            ById = Key(1);
            ByName = Key(2);
            ByOrder = Key(3);
        }

        /// <summary>
        /// Fields are stored in ClaOffset order 1 to 17. Every string is created with its fixed
        /// length in its initializer, and Describe relies on that when it measures the buffers
        /// during construction.
        /// </summary>
        public class Record : DctGroup
        {
            [ClaOffset(1), FieldValueType(EFieldValueType.VALUE)] public ClaString _idTable = new ClaString(16);
            /// <summary>
            /// Each string property follows one pattern: the ClaOffset field holds the buffer, the
            /// property returns it, and assignment copies into it, so the buffer object is never
            /// swapped.
            /// </summary>
            public ClaString IdTable { get { return _idTable; } set { _idTable.AssignString(value); } }
            /// <summary>
            /// A ULONG of 4 bytes, field 2; no key uses it.
            /// </summary>
            [ClaOffset(2)] public uint C6Ident;
            /// <summary>
            /// A BYTE, field 3, and the first component of both ByName and ByOrder.
            /// </summary>
            [ClaOffset(3)] public byte Usage;
            /// <summary>
            /// Name is field 4, the second component of ByName and ByOrder.
            /// </summary>
            [ClaOffset(4), FieldValueType(EFieldValueType.VALUE)] public ClaString _name = new ClaString(100);
            public ClaString Name { get { return _name; } set { _name.AssignString(value); } }
            [ClaOffset(5), FieldValueType(EFieldValueType.VALUE)] public ClaString _description = new ClaString(255);
            public ClaString Description { get { return _description; } set { _description.AssignString(value); } }
            [ClaOffset(6), FieldValueType(EFieldValueType.VALUE)] public ClaString _prefix = new ClaString(20);
            public ClaString Prefix { get { return _prefix; } set { _prefix.AssignString(value); } }
            [ClaOffset(7), FieldValueType(EFieldValueType.VALUE)] public ClaString _idDriver = new ClaString(40);
            public ClaString IdDriver { get { return _idDriver; } set { _idDriver.AssignString(value); } }
            [ClaOffset(8), FieldValueType(EFieldValueType.VALUE)] public ClaString _driverOptions = new ClaString(255);
            public ClaString DriverOptions { get { return _driverOptions; } set { _driverOptions.AssignString(value); } }
            [ClaOffset(9), FieldValueType(EFieldValueType.VALUE)] public ClaString _ownerName = new ClaString(255);
            public ClaString OwnerName { get { return _ownerName; } set { _ownerName.AssignString(value); } }
            [ClaOffset(10), FieldValueType(EFieldValueType.VALUE)] public ClaString _fullPathName = new ClaString(255);
            public ClaString FullPathName { get { return _fullPathName; } set { _fullPathName.AssignString(value); } }
            /// <summary>
            /// Locale and CodePage are LONGs of 4 bytes each, fields 11 and 12; Tablesv12 and
            /// Tablesv9 have neither.
            /// </summary>
            [ClaOffset(11)] public int Locale;
            [ClaOffset(12)] public int CodePage;
            /// <summary>
            /// Flattened inline after CodePage: Create to IsBindable become fields 13 to 18. The
            /// next field, DoNotAutoPopulate, is therefore field 19 although its ClaOffset is 14.
            /// </summary>
            [ClaOffset(13), FieldValueType(EFieldValueType.VALUE)] public TableAttributesGroup TableAttributes = new TableAttributesGroup();
            [ClaOffset(14)] public byte DoNotAutoPopulate;
            [ClaOffset(15)] public byte Freeze;
            [ClaOffset(16)] public byte GenerateLast;
            /// <summary>
            /// The last field of the record; its eight fields become labels 22 to 29.
            /// </summary>
            [ClaOffset(17), FieldValueType(EFieldValueType.VALUE)] public AuditGroup Audit = new AuditGroup();
        }
    }

    /// <summary>
    /// The same fields, order and keys as Tables, with one BYTE, Spare13, added at the end, so a
    /// record is one byte longer. Being a separate Record type, it gets its own cached description
    /// under the label Tablesv13.
    /// </summary>
    public class Tablesv13 : DctFile
    {
        public CKey ById;
        public CKey ByName;
        public CKey ByOrder;
        public readonly Record __CLA_CVar_Record;

        public Tablesv13()
            : this(new Record())
        {
        }

        /// <summary>
        /// The key labels resolve as in Tables, since the leading fields match: ById is field 1,
        /// and ByName and ByOrder are fields 3 then 4.
        /// </summary>
        Tablesv13(Record record)
            : base("Tablesv13", record, new KeySpec("ById", false, "IdTable"), new KeySpec("ByName", true, "Usage", "Name"), new KeySpec("ByOrder", true, "Usage", "Name"))
        {
            __CLA_CVar_Record = record;
            ById = Key(1);
            ByName = Key(2);
            ByOrder = Key(3);
        }

        public class Record : DctGroup
        {
            [ClaOffset(1), FieldValueType(EFieldValueType.VALUE)] public ClaString _idTable = new ClaString(16);
            public ClaString IdTable { get { return _idTable; } set { _idTable.AssignString(value); } }
            [ClaOffset(2)] public uint C6Ident;
            [ClaOffset(3)] public byte Usage;
            [ClaOffset(4), FieldValueType(EFieldValueType.VALUE)] public ClaString _name = new ClaString(100);
            public ClaString Name { get { return _name; } set { _name.AssignString(value); } }
            [ClaOffset(5), FieldValueType(EFieldValueType.VALUE)] public ClaString _description = new ClaString(255);
            public ClaString Description { get { return _description; } set { _description.AssignString(value); } }
            [ClaOffset(6), FieldValueType(EFieldValueType.VALUE)] public ClaString _prefix = new ClaString(20);
            public ClaString Prefix { get { return _prefix; } set { _prefix.AssignString(value); } }
            [ClaOffset(7), FieldValueType(EFieldValueType.VALUE)] public ClaString _idDriver = new ClaString(40);
            public ClaString IdDriver { get { return _idDriver; } set { _idDriver.AssignString(value); } }
            [ClaOffset(8), FieldValueType(EFieldValueType.VALUE)] public ClaString _driverOptions = new ClaString(255);
            public ClaString DriverOptions { get { return _driverOptions; } set { _driverOptions.AssignString(value); } }
            [ClaOffset(9), FieldValueType(EFieldValueType.VALUE)] public ClaString _ownerName = new ClaString(255);
            public ClaString OwnerName { get { return _ownerName; } set { _ownerName.AssignString(value); } }
            [ClaOffset(10), FieldValueType(EFieldValueType.VALUE)] public ClaString _fullPathName = new ClaString(255);
            public ClaString FullPathName { get { return _fullPathName; } set { _fullPathName.AssignString(value); } }
            [ClaOffset(11)] public int Locale;
            [ClaOffset(12)] public int CodePage;
            [ClaOffset(13), FieldValueType(EFieldValueType.VALUE)] public TableAttributesGroup TableAttributes = new TableAttributesGroup();
            [ClaOffset(14)] public byte DoNotAutoPopulate;
            [ClaOffset(15)] public byte Freeze;
            [ClaOffset(16)] public byte GenerateLast;
            [ClaOffset(17), FieldValueType(EFieldValueType.VALUE)] public AuditGroup Audit = new AuditGroup();
            /// <summary>
            /// A trailing BYTE labelled Spare13, field 30 after flattening; no key uses it.
            /// </summary>
            [ClaOffset(18)] public byte Spare13;
        }
    }

    /// <summary>
    /// The same keys as Tables, but the record has no Locale or CodePage, so it is 8 bytes shorter
    /// and TableAttributes follows FullPathName directly at ClaOffset 11.
    /// </summary>
    public class Tablesv12 : DctFile
    {
        public CKey ById;
        public CKey ByName;
        public CKey ByOrder;
        public readonly Record __CLA_CVar_Record;

        public Tablesv12()
            : this(new Record())
        {
        }

        Tablesv12(Record record)
            : base("Tablesv12", record, new KeySpec("ById", false, "IdTable"), new KeySpec("ByName", true, "Usage", "Name"), new KeySpec("ByOrder", true, "Usage", "Name"))
        {
            __CLA_CVar_Record = record;
            ById = Key(1);
            ByName = Key(2);
            ByOrder = Key(3);
        }

        public class Record : DctGroup
        {
            [ClaOffset(1), FieldValueType(EFieldValueType.VALUE)] public ClaString _idTable = new ClaString(16);
            public ClaString IdTable { get { return _idTable; } set { _idTable.AssignString(value); } }
            [ClaOffset(2)] public uint C6Ident;
            [ClaOffset(3)] public byte Usage;
            [ClaOffset(4), FieldValueType(EFieldValueType.VALUE)] public ClaString _name = new ClaString(100);
            public ClaString Name { get { return _name; } set { _name.AssignString(value); } }
            [ClaOffset(5), FieldValueType(EFieldValueType.VALUE)] public ClaString _description = new ClaString(255);
            public ClaString Description { get { return _description; } set { _description.AssignString(value); } }
            [ClaOffset(6), FieldValueType(EFieldValueType.VALUE)] public ClaString _prefix = new ClaString(20);
            public ClaString Prefix { get { return _prefix; } set { _prefix.AssignString(value); } }
            [ClaOffset(7), FieldValueType(EFieldValueType.VALUE)] public ClaString _idDriver = new ClaString(40);
            public ClaString IdDriver { get { return _idDriver; } set { _idDriver.AssignString(value); } }
            [ClaOffset(8), FieldValueType(EFieldValueType.VALUE)] public ClaString _driverOptions = new ClaString(255);
            public ClaString DriverOptions { get { return _driverOptions; } set { _driverOptions.AssignString(value); } }
            [ClaOffset(9), FieldValueType(EFieldValueType.VALUE)] public ClaString _ownerName = new ClaString(255);
            public ClaString OwnerName { get { return _ownerName; } set { _ownerName.AssignString(value); } }
            [ClaOffset(10), FieldValueType(EFieldValueType.VALUE)] public ClaString _fullPathName = new ClaString(255);
            public ClaString FullPathName { get { return _fullPathName; } set { _fullPathName.AssignString(value); } }
            /// <summary>
            /// With Locale and CodePage absent, TableAttributes flattens to fields 11 to 16 here
            /// instead of 13 to 18. IdTable, Usage and Name keep numbers 1, 3 and 4, so the keys
            /// resolve as in Tables.
            /// </summary>
            [ClaOffset(11), FieldValueType(EFieldValueType.VALUE)] public TableAttributesGroup TableAttributes = new TableAttributesGroup();
            [ClaOffset(12)] public byte DoNotAutoPopulate;
            [ClaOffset(13)] public byte Freeze;
            [ClaOffset(14)] public byte GenerateLast;
            [ClaOffset(15), FieldValueType(EFieldValueType.VALUE)] public AuditGroup Audit = new AuditGroup();
        }
    }

    /// <summary>
    /// The layout of Tablesv12 with a SHORT, Spare9, added at the end, which makes the record 2
    /// bytes longer than Tablesv12; the keys are the same three.
    /// </summary>
    public class Tablesv9 : DctFile
    {
        public CKey ById;
        public CKey ByName;
        public CKey ByOrder;
        public readonly Record __CLA_CVar_Record;

        public Tablesv9()
            : this(new Record())
        {
        }

        Tablesv9(Record record)
            : base("Tablesv9", record, new KeySpec("ById", false, "IdTable"), new KeySpec("ByName", true, "Usage", "Name"), new KeySpec("ByOrder", true, "Usage", "Name"))
        {
            __CLA_CVar_Record = record;
            ById = Key(1);
            ByName = Key(2);
            ByOrder = Key(3);
        }

        public class Record : DctGroup
        {
            [ClaOffset(1), FieldValueType(EFieldValueType.VALUE)] public ClaString _idTable = new ClaString(16);
            public ClaString IdTable { get { return _idTable; } set { _idTable.AssignString(value); } }
            [ClaOffset(2)] public uint C6Ident;
            [ClaOffset(3)] public byte Usage;
            [ClaOffset(4), FieldValueType(EFieldValueType.VALUE)] public ClaString _name = new ClaString(100);
            public ClaString Name { get { return _name; } set { _name.AssignString(value); } }
            [ClaOffset(5), FieldValueType(EFieldValueType.VALUE)] public ClaString _description = new ClaString(255);
            public ClaString Description { get { return _description; } set { _description.AssignString(value); } }
            [ClaOffset(6), FieldValueType(EFieldValueType.VALUE)] public ClaString _prefix = new ClaString(20);
            public ClaString Prefix { get { return _prefix; } set { _prefix.AssignString(value); } }
            [ClaOffset(7), FieldValueType(EFieldValueType.VALUE)] public ClaString _idDriver = new ClaString(40);
            public ClaString IdDriver { get { return _idDriver; } set { _idDriver.AssignString(value); } }
            [ClaOffset(8), FieldValueType(EFieldValueType.VALUE)] public ClaString _driverOptions = new ClaString(255);
            public ClaString DriverOptions { get { return _driverOptions; } set { _driverOptions.AssignString(value); } }
            [ClaOffset(9), FieldValueType(EFieldValueType.VALUE)] public ClaString _ownerName = new ClaString(255);
            public ClaString OwnerName { get { return _ownerName; } set { _ownerName.AssignString(value); } }
            [ClaOffset(10), FieldValueType(EFieldValueType.VALUE)] public ClaString _fullPathName = new ClaString(255);
            public ClaString FullPathName { get { return _fullPathName; } set { _fullPathName.AssignString(value); } }
            [ClaOffset(11), FieldValueType(EFieldValueType.VALUE)] public TableAttributesGroup TableAttributes = new TableAttributesGroup();
            [ClaOffset(12)] public byte DoNotAutoPopulate;
            [ClaOffset(13)] public byte Freeze;
            [ClaOffset(14)] public byte GenerateLast;
            [ClaOffset(15), FieldValueType(EFieldValueType.VALUE)] public AuditGroup Audit = new AuditGroup();
            /// <summary>
            /// A trailing SHORT of 2 bytes labelled Spare9, field 28 after flattening; no key uses
            /// it.
            /// </summary>
            [ClaOffset(16)] public short Spare9;
        }
    }

    /// <summary>
    /// The Fields table has 55 ClaOffset fields, including three groups, which flatten to 74
    /// labels. Its keys are ById on IdField, not DUP; ByOrder on IdParent, IdContainer and Order,
    /// DUP; and ByDerivedFromIdField on DerivedFromIdField, DUP.
    /// </summary>
    public class Fields : DctFile
    {
        public CKey ById;
        public CKey ByOrder;
        public CKey ByDerivedFromIdField;
        public readonly Record __CLA_CVar_Record;

        public Fields()
            : this(new Record())
        {
        }

        /// <summary>
        /// In the flattened list IdField is 1, IdParent 2, Order 5, IdContainer 6 and
        /// DerivedFromIdField 9, so ByOrder becomes fields 2, 6, 5. A key's order follows its
        /// KeySpec, not the record.
        /// </summary>
        Fields(Record record)
            : base("Fields", record, new KeySpec("ById", false, "IdField"), new KeySpec("ByOrder", true, "IdParent", "IdContainer", "Order"), new KeySpec("ByDerivedFromIdField", true, "DerivedFromIdField"))
        {
            __CLA_CVar_Record = record;
            ById = Key(1);
            ByOrder = Key(2);
            ByDerivedFromIdField = Key(3);
        }

        /// <summary>
        /// Fields are stored in ClaOffset order 1 to 55, and each of the three group fields is
        /// stored inline in its own place, not at the end.
        /// </summary>
        public class Record : DctGroup
        {
            /// <summary>
            /// IdField, like the other id strings here, is 16 long, and it is the only field of
            /// ById.
            /// </summary>
            [ClaOffset(1), FieldValueType(EFieldValueType.VALUE)] public ClaString _idField = new ClaString(16);
            public ClaString IdField { get { return _idField; } set { _idField.AssignString(value); } }
            /// <summary>
            /// IdParent, field 2, leads ByOrder.
            /// </summary>
            [ClaOffset(2), FieldValueType(EFieldValueType.VALUE)] public ClaString _idParent = new ClaString(16);
            public ClaString IdParent { get { return _idParent; } set { _idParent.AssignString(value); } }
            [ClaOffset(3)] public byte IsTriggerData;
            [ClaOffset(4)] public uint C6Ident;
            /// <summary>
            /// A LONG of 4 bytes, sorted third within ByOrder, after IdParent and IdContainer.
            /// </summary>
            [ClaOffset(5)] public int Order;
            /// <summary>
            /// IdContainer, field 6, is second in ByOrder although it is stored after Order.
            /// </summary>
            [ClaOffset(6), FieldValueType(EFieldValueType.VALUE)] public ClaString _idContainer = new ClaString(16);
            public ClaString IdContainer { get { return _idContainer; } set { _idContainer.AssignString(value); } }
            [ClaOffset(7), FieldValueType(EFieldValueType.VALUE)] public ClaString _columnName = new ClaString(100);
            public ClaString ColumnName { get { return _columnName; } set { _columnName.AssignString(value); } }
            [ClaOffset(8), FieldValueType(EFieldValueType.VALUE)] public ClaString _shadowColumnName = new ClaString(100);
            public ClaString ShadowColumnName { get { return _shadowColumnName; } set { _shadowColumnName.AssignString(value); } }
            /// <summary>
            /// Field 9, the only field of ByDerivedFromIdField.
            /// </summary>
            [ClaOffset(9), FieldValueType(EFieldValueType.VALUE)] public ClaString _derivedFromIdField = new ClaString(16);
            public ClaString DerivedFromIdField { get { return _derivedFromIdField; } set { _derivedFromIdField.AssignString(value); } }
            [ClaOffset(10), FieldValueType(EFieldValueType.VALUE)] public ClaString _description = new ClaString(255);
            public ClaString Description { get { return _description; } set { _description.AssignString(value); } }
            [ClaOffset(11)] public byte DataType;
            [ClaOffset(12), FieldValueType(EFieldValueType.VALUE)] public ClaString _baseType = new ClaString(100);
            public ClaString BaseType { get { return _baseType; } set { _baseType.AssignString(value); } }
            [ClaOffset(13), FieldValueType(EFieldValueType.VALUE)] public ClaString _dataTypePrefix = new ClaString(40);
            public ClaString DataTypePrefix { get { return _dataTypePrefix; } set { _dataTypePrefix.AssignString(value); } }
            [ClaOffset(14)] public byte CreateAsType;
            [ClaOffset(15)] public byte Threaded;
            [ClaOffset(16)] public byte Scope;
            [ClaOffset(17)] public byte Auto;
            [ClaOffset(18)] public byte Static;
            [ClaOffset(19)] public byte Dll;
            [ClaOffset(20)] public byte External;
            [ClaOffset(21)] public byte Reference;
            [ClaOffset(22)] public byte Binary;
            /// <summary>
            /// Characters is a ULONG of 4 bytes, and Places to Dimension4 are USHORTs of 2 bytes
            /// each, 14 bytes for these six fields.
            /// </summary>
            [ClaOffset(23)] public uint Characters;
            [ClaOffset(24)] public ushort Places;
            [ClaOffset(25)] public ushort Dimension1;
            [ClaOffset(26)] public ushort Dimension2;
            [ClaOffset(27)] public ushort Dimension3;
            [ClaOffset(28)] public ushort Dimension4;
            [ClaOffset(29), FieldValueType(EFieldValueType.VALUE)] public ClaString _rowPicture = new ClaString(64);
            public ClaString RowPicture { get { return _rowPicture; } set { _rowPicture.AssignString(value); } }
            [ClaOffset(30), FieldValueType(EFieldValueType.VALUE)] public ClaString _screenPicture = new ClaString(64);
            public ClaString ScreenPicture { get { return _screenPicture; } set { _screenPicture.AssignString(value); } }
            [ClaOffset(31), FieldValueType(EFieldValueType.VALUE)] public ClaString _promptText = new ClaString(100);
            public ClaString PromptText { get { return _promptText; } set { _promptText.AssignString(value); } }
            [ClaOffset(32), FieldValueType(EFieldValueType.VALUE)] public ClaString _columnHeading = new ClaString(100);
            public ClaString ColumnHeading { get { return _columnHeading; } set { _columnHeading.AssignString(value); } }
            [ClaOffset(33)] public byte PictureLocked;
            [ClaOffset(34)] public byte FieldFreeze;
            [ClaOffset(35)] public byte CaseAttribute;
            [ClaOffset(36)] public byte TypingMode;
            [ClaOffset(37)] public byte Justification;
            [ClaOffset(38)] public byte Immediate;
            [ClaOffset(39)] public byte Password;
            [ClaOffset(40)] public byte ReadOnly;
            /// <summary>
            /// A SHORT labelled Offset. As a public field of Record it has nothing to do with
            /// DctGroup's private static Offset helper, which reads ClaOffset and is not visible
            /// from here.
            /// </summary>
            [ClaOffset(41)] public short Offset;
            [ClaOffset(42), FieldValueType(EFieldValueType.VALUE)] public ClaString _idOver = new ClaString(16);
            public ClaString IdOver { get { return _idOver; } set { _idOver.AssignString(value); } }
            [ClaOffset(43), FieldValueType(EFieldValueType.VALUE)] public ClaString _externalName = new ClaString(100);
            public ClaString ExternalName { get { return _externalName; } set { _externalName.AssignString(value); } }
            /// <summary>
            /// Flattened inline at this point: type, Details, seed and increment become fields 44
            /// to 47.
            /// </summary>
            [ClaOffset(44), FieldValueType(EFieldValueType.VALUE)] public InitialValueGroup initialValue = new InitialValueGroup();
            /// <summary>
            /// ClaOffset 45 but field 48, because initialValue's four fields come before it.
            /// ClaOffset numbers only order the fields within this class; they are not the declared
            /// field numbers.
            /// </summary>
            [ClaOffset(45)] public byte DoNotAutoPopulate;
            [ClaOffset(46)] public byte PopulationOrder;
            [ClaOffset(47), FieldValueType(EFieldValueType.VALUE)] public ClaString _formTab = new ClaString(40);
            public ClaString FormTab { get { return _formTab; } set { _formTab.AssignString(value); } }
            [ClaOffset(48)] public byte AddVerticalSpace;
            [ClaOffset(49), FieldValueType(EFieldValueType.VALUE)] public ClaString _helpID = new ClaString(100);
            public ClaString HelpID { get { return _helpID; } set { _helpID.AssignString(value); } }
            [ClaOffset(50), FieldValueType(EFieldValueType.VALUE)] public ClaString _message = new ClaString(255);
            public ClaString Message { get { return _message; } set { _message.AssignString(value); } }
            [ClaOffset(51), FieldValueType(EFieldValueType.VALUE)] public ClaString _toolTip = new ClaString(255);
            public ClaString ToolTip { get { return _toolTip; } set { _toolTip.AssignString(value); } }
            /// <summary>
            /// Flattened to fields 55 to 64, ValidityChecks through IdLookupTable.
            /// </summary>
            [ClaOffset(52), FieldValueType(EFieldValueType.VALUE)] public ValidityGroup Validity = new ValidityGroup();
            /// <summary>
            /// WindowControls and ReportControls are 2048-length strings, the largest buffers in
            /// the record. Each is declared as a STRING whose length is its buffer size.
            /// </summary>
            [ClaOffset(53), FieldValueType(EFieldValueType.VALUE)] public ClaString _windowControls = new ClaString(2048);
            public ClaString WindowControls { get { return _windowControls; } set { _windowControls.AssignString(value); } }
            [ClaOffset(54), FieldValueType(EFieldValueType.VALUE)] public ClaString _reportControls = new ClaString(2048);
            public ClaString ReportControls { get { return _reportControls; } set { _reportControls.AssignString(value); } }
            /// <summary>
            /// The last group; its fields become 67 to 74.
            /// </summary>
            [ClaOffset(55), FieldValueType(EFieldValueType.VALUE)] public AuditGroup Audit = new AuditGroup();
        }
    }

    /// <summary>
    /// The same fields and keys as Fields, plus a trailing BYTE, Spare11, so each record is one
    /// byte longer.
    /// </summary>
    public class Fieldsv11 : DctFile
    {
        public CKey ById;
        public CKey ByOrder;
        public CKey ByDerivedFromIdField;
        public readonly Record __CLA_CVar_Record;

        public Fieldsv11()
            : this(new Record())
        {
        }

        /// <summary>
        /// The key labels resolve to the same numbers as in Fields, since the added field comes
        /// last.
        /// </summary>
        Fieldsv11(Record record)
            : base("Fieldsv11", record, new KeySpec("ById", false, "IdField"), new KeySpec("ByOrder", true, "IdParent", "IdContainer", "Order"), new KeySpec("ByDerivedFromIdField", true, "DerivedFromIdField"))
        {
            __CLA_CVar_Record = record;
            ById = Key(1);
            ByOrder = Key(2);
            ByDerivedFromIdField = Key(3);
        }

        public class Record : DctGroup
        {
            [ClaOffset(1), FieldValueType(EFieldValueType.VALUE)] public ClaString _idField = new ClaString(16);
            public ClaString IdField { get { return _idField; } set { _idField.AssignString(value); } }
            [ClaOffset(2), FieldValueType(EFieldValueType.VALUE)] public ClaString _idParent = new ClaString(16);
            public ClaString IdParent { get { return _idParent; } set { _idParent.AssignString(value); } }
            [ClaOffset(3)] public byte IsTriggerData;
            [ClaOffset(4)] public uint C6Ident;
            [ClaOffset(5)] public int Order;
            [ClaOffset(6), FieldValueType(EFieldValueType.VALUE)] public ClaString _idContainer = new ClaString(16);
            public ClaString IdContainer { get { return _idContainer; } set { _idContainer.AssignString(value); } }
            [ClaOffset(7), FieldValueType(EFieldValueType.VALUE)] public ClaString _columnName = new ClaString(100);
            public ClaString ColumnName { get { return _columnName; } set { _columnName.AssignString(value); } }
            [ClaOffset(8), FieldValueType(EFieldValueType.VALUE)] public ClaString _shadowColumnName = new ClaString(100);
            public ClaString ShadowColumnName { get { return _shadowColumnName; } set { _shadowColumnName.AssignString(value); } }
            [ClaOffset(9), FieldValueType(EFieldValueType.VALUE)] public ClaString _derivedFromIdField = new ClaString(16);
            public ClaString DerivedFromIdField { get { return _derivedFromIdField; } set { _derivedFromIdField.AssignString(value); } }
            [ClaOffset(10), FieldValueType(EFieldValueType.VALUE)] public ClaString _description = new ClaString(255);
            public ClaString Description { get { return _description; } set { _description.AssignString(value); } }
            [ClaOffset(11)] public byte DataType;
            [ClaOffset(12), FieldValueType(EFieldValueType.VALUE)] public ClaString _baseType = new ClaString(100);
            public ClaString BaseType { get { return _baseType; } set { _baseType.AssignString(value); } }
            [ClaOffset(13), FieldValueType(EFieldValueType.VALUE)] public ClaString _dataTypePrefix = new ClaString(40);
            public ClaString DataTypePrefix { get { return _dataTypePrefix; } set { _dataTypePrefix.AssignString(value); } }
            [ClaOffset(14)] public byte CreateAsType;
            [ClaOffset(15)] public byte Threaded;
            [ClaOffset(16)] public byte Scope;
            [ClaOffset(17)] public byte Auto;
            [ClaOffset(18)] public byte Static;
            [ClaOffset(19)] public byte Dll;
            [ClaOffset(20)] public byte External;
            [ClaOffset(21)] public byte Reference;
            [ClaOffset(22)] public byte Binary;
            [ClaOffset(23)] public uint Characters;
            [ClaOffset(24)] public ushort Places;
            [ClaOffset(25)] public ushort Dimension1;
            [ClaOffset(26)] public ushort Dimension2;
            [ClaOffset(27)] public ushort Dimension3;
            [ClaOffset(28)] public ushort Dimension4;
            [ClaOffset(29), FieldValueType(EFieldValueType.VALUE)] public ClaString _rowPicture = new ClaString(64);
            public ClaString RowPicture { get { return _rowPicture; } set { _rowPicture.AssignString(value); } }
            [ClaOffset(30), FieldValueType(EFieldValueType.VALUE)] public ClaString _screenPicture = new ClaString(64);
            public ClaString ScreenPicture { get { return _screenPicture; } set { _screenPicture.AssignString(value); } }
            [ClaOffset(31), FieldValueType(EFieldValueType.VALUE)] public ClaString _promptText = new ClaString(100);
            public ClaString PromptText { get { return _promptText; } set { _promptText.AssignString(value); } }
            [ClaOffset(32), FieldValueType(EFieldValueType.VALUE)] public ClaString _columnHeading = new ClaString(100);
            public ClaString ColumnHeading { get { return _columnHeading; } set { _columnHeading.AssignString(value); } }
            [ClaOffset(33)] public byte PictureLocked;
            [ClaOffset(34)] public byte FieldFreeze;
            [ClaOffset(35)] public byte CaseAttribute;
            [ClaOffset(36)] public byte TypingMode;
            [ClaOffset(37)] public byte Justification;
            [ClaOffset(38)] public byte Immediate;
            [ClaOffset(39)] public byte Password;
            [ClaOffset(40)] public byte ReadOnly;
            [ClaOffset(41)] public short Offset;
            [ClaOffset(42), FieldValueType(EFieldValueType.VALUE)] public ClaString _idOver = new ClaString(16);
            public ClaString IdOver { get { return _idOver; } set { _idOver.AssignString(value); } }
            [ClaOffset(43), FieldValueType(EFieldValueType.VALUE)] public ClaString _externalName = new ClaString(100);
            public ClaString ExternalName { get { return _externalName; } set { _externalName.AssignString(value); } }
            [ClaOffset(44), FieldValueType(EFieldValueType.VALUE)] public InitialValueGroup initialValue = new InitialValueGroup();
            [ClaOffset(45)] public byte DoNotAutoPopulate;
            [ClaOffset(46)] public byte PopulationOrder;
            [ClaOffset(47), FieldValueType(EFieldValueType.VALUE)] public ClaString _formTab = new ClaString(40);
            public ClaString FormTab { get { return _formTab; } set { _formTab.AssignString(value); } }
            [ClaOffset(48)] public byte AddVerticalSpace;
            [ClaOffset(49), FieldValueType(EFieldValueType.VALUE)] public ClaString _helpID = new ClaString(100);
            public ClaString HelpID { get { return _helpID; } set { _helpID.AssignString(value); } }
            [ClaOffset(50), FieldValueType(EFieldValueType.VALUE)] public ClaString _message = new ClaString(255);
            public ClaString Message { get { return _message; } set { _message.AssignString(value); } }
            [ClaOffset(51), FieldValueType(EFieldValueType.VALUE)] public ClaString _toolTip = new ClaString(255);
            public ClaString ToolTip { get { return _toolTip; } set { _toolTip.AssignString(value); } }
            [ClaOffset(52), FieldValueType(EFieldValueType.VALUE)] public ValidityGroup Validity = new ValidityGroup();
            [ClaOffset(53), FieldValueType(EFieldValueType.VALUE)] public ClaString _windowControls = new ClaString(2048);
            public ClaString WindowControls { get { return _windowControls; } set { _windowControls.AssignString(value); } }
            [ClaOffset(54), FieldValueType(EFieldValueType.VALUE)] public ClaString _reportControls = new ClaString(2048);
            public ClaString ReportControls { get { return _reportControls; } set { _reportControls.AssignString(value); } }
            [ClaOffset(55), FieldValueType(EFieldValueType.VALUE)] public AuditGroup Audit = new AuditGroup();
            /// <summary>
            /// Labelled Spare11, field 75 after flattening; no key uses it.
            /// </summary>
            [ClaOffset(56)] public byte Spare11;
        }
    }

    /// <summary>
    /// The same fields and keys as Fields, plus a trailing SHORT, Spare10, so each record is two
    /// bytes longer than in Fields.
    /// </summary>
    public class Fieldsv10 : DctFile
    {
        public CKey ById;
        public CKey ByOrder;
        public CKey ByDerivedFromIdField;
        public readonly Record __CLA_CVar_Record;

        public Fieldsv10()
            : this(new Record())
        {
        }

        /// <summary>
        /// The key labels resolve to the same numbers as in Fields: ById is 1, ByOrder is 2, 6, 5,
        /// and ByDerivedFromIdField is 9.
        /// </summary>
        Fieldsv10(Record record)
            : base("Fieldsv10", record, new KeySpec("ById", false, "IdField"), new KeySpec("ByOrder", true, "IdParent", "IdContainer", "Order"), new KeySpec("ByDerivedFromIdField", true, "DerivedFromIdField"))
        {
            __CLA_CVar_Record = record;
            ById = Key(1);
            ByOrder = Key(2);
            ByDerivedFromIdField = Key(3);
        }

        public class Record : DctGroup
        {
            [ClaOffset(1), FieldValueType(EFieldValueType.VALUE)] public ClaString _idField = new ClaString(16);
            public ClaString IdField { get { return _idField; } set { _idField.AssignString(value); } }
            [ClaOffset(2), FieldValueType(EFieldValueType.VALUE)] public ClaString _idParent = new ClaString(16);
            public ClaString IdParent { get { return _idParent; } set { _idParent.AssignString(value); } }
            [ClaOffset(3)] public byte IsTriggerData;
            [ClaOffset(4)] public uint C6Ident;
            [ClaOffset(5)] public int Order;
            [ClaOffset(6), FieldValueType(EFieldValueType.VALUE)] public ClaString _idContainer = new ClaString(16);
            public ClaString IdContainer { get { return _idContainer; } set { _idContainer.AssignString(value); } }
            [ClaOffset(7), FieldValueType(EFieldValueType.VALUE)] public ClaString _columnName = new ClaString(100);
            public ClaString ColumnName { get { return _columnName; } set { _columnName.AssignString(value); } }
            [ClaOffset(8), FieldValueType(EFieldValueType.VALUE)] public ClaString _shadowColumnName = new ClaString(100);
            public ClaString ShadowColumnName { get { return _shadowColumnName; } set { _shadowColumnName.AssignString(value); } }
            [ClaOffset(9), FieldValueType(EFieldValueType.VALUE)] public ClaString _derivedFromIdField = new ClaString(16);
            public ClaString DerivedFromIdField { get { return _derivedFromIdField; } set { _derivedFromIdField.AssignString(value); } }
            [ClaOffset(10), FieldValueType(EFieldValueType.VALUE)] public ClaString _description = new ClaString(255);
            public ClaString Description { get { return _description; } set { _description.AssignString(value); } }
            [ClaOffset(11)] public byte DataType;
            [ClaOffset(12), FieldValueType(EFieldValueType.VALUE)] public ClaString _baseType = new ClaString(100);
            public ClaString BaseType { get { return _baseType; } set { _baseType.AssignString(value); } }
            [ClaOffset(13), FieldValueType(EFieldValueType.VALUE)] public ClaString _dataTypePrefix = new ClaString(40);
            public ClaString DataTypePrefix { get { return _dataTypePrefix; } set { _dataTypePrefix.AssignString(value); } }
            [ClaOffset(14)] public byte CreateAsType;
            [ClaOffset(15)] public byte Threaded;
            [ClaOffset(16)] public byte Scope;
            [ClaOffset(17)] public byte Auto;
            [ClaOffset(18)] public byte Static;
            [ClaOffset(19)] public byte Dll;
            [ClaOffset(20)] public byte External;
            [ClaOffset(21)] public byte Reference;
            [ClaOffset(22)] public byte Binary;
            [ClaOffset(23)] public uint Characters;
            [ClaOffset(24)] public ushort Places;
            [ClaOffset(25)] public ushort Dimension1;
            [ClaOffset(26)] public ushort Dimension2;
            [ClaOffset(27)] public ushort Dimension3;
            [ClaOffset(28)] public ushort Dimension4;
            [ClaOffset(29), FieldValueType(EFieldValueType.VALUE)] public ClaString _rowPicture = new ClaString(64);
            public ClaString RowPicture { get { return _rowPicture; } set { _rowPicture.AssignString(value); } }
            [ClaOffset(30), FieldValueType(EFieldValueType.VALUE)] public ClaString _screenPicture = new ClaString(64);
            public ClaString ScreenPicture { get { return _screenPicture; } set { _screenPicture.AssignString(value); } }
            [ClaOffset(31), FieldValueType(EFieldValueType.VALUE)] public ClaString _promptText = new ClaString(100);
            public ClaString PromptText { get { return _promptText; } set { _promptText.AssignString(value); } }
            [ClaOffset(32), FieldValueType(EFieldValueType.VALUE)] public ClaString _columnHeading = new ClaString(100);
            public ClaString ColumnHeading { get { return _columnHeading; } set { _columnHeading.AssignString(value); } }
            [ClaOffset(33)] public byte PictureLocked;
            [ClaOffset(34)] public byte FieldFreeze;
            [ClaOffset(35)] public byte CaseAttribute;
            [ClaOffset(36)] public byte TypingMode;
            [ClaOffset(37)] public byte Justification;
            [ClaOffset(38)] public byte Immediate;
            [ClaOffset(39)] public byte Password;
            [ClaOffset(40)] public byte ReadOnly;
            [ClaOffset(41)] public short Offset;
            [ClaOffset(42), FieldValueType(EFieldValueType.VALUE)] public ClaString _idOver = new ClaString(16);
            public ClaString IdOver { get { return _idOver; } set { _idOver.AssignString(value); } }
            [ClaOffset(43), FieldValueType(EFieldValueType.VALUE)] public ClaString _externalName = new ClaString(100);
            public ClaString ExternalName { get { return _externalName; } set { _externalName.AssignString(value); } }
            [ClaOffset(44), FieldValueType(EFieldValueType.VALUE)] public InitialValueGroup initialValue = new InitialValueGroup();
            [ClaOffset(45)] public byte DoNotAutoPopulate;
            [ClaOffset(46)] public byte PopulationOrder;
            [ClaOffset(47), FieldValueType(EFieldValueType.VALUE)] public ClaString _formTab = new ClaString(40);
            public ClaString FormTab { get { return _formTab; } set { _formTab.AssignString(value); } }
            [ClaOffset(48)] public byte AddVerticalSpace;
            [ClaOffset(49), FieldValueType(EFieldValueType.VALUE)] public ClaString _helpID = new ClaString(100);
            public ClaString HelpID { get { return _helpID; } set { _helpID.AssignString(value); } }
            [ClaOffset(50), FieldValueType(EFieldValueType.VALUE)] public ClaString _message = new ClaString(255);
            public ClaString Message { get { return _message; } set { _message.AssignString(value); } }
            [ClaOffset(51), FieldValueType(EFieldValueType.VALUE)] public ClaString _toolTip = new ClaString(255);
            public ClaString ToolTip { get { return _toolTip; } set { _toolTip.AssignString(value); } }
            [ClaOffset(52), FieldValueType(EFieldValueType.VALUE)] public ValidityGroup Validity = new ValidityGroup();
            [ClaOffset(53), FieldValueType(EFieldValueType.VALUE)] public ClaString _windowControls = new ClaString(2048);
            public ClaString WindowControls { get { return _windowControls; } set { _windowControls.AssignString(value); } }
            [ClaOffset(54), FieldValueType(EFieldValueType.VALUE)] public ClaString _reportControls = new ClaString(2048);
            public ClaString ReportControls { get { return _reportControls; } set { _reportControls.AssignString(value); } }
            [ClaOffset(55), FieldValueType(EFieldValueType.VALUE)] public AuditGroup Audit = new AuditGroup();
            /// <summary>
            /// Labelled Spare10, field 75 after flattening; no key uses it.
            /// </summary>
            [ClaOffset(56)] public short Spare10;
        }
    }

    /// <summary>
    /// The Keys table has no inner group before Audit, so ClaOffset and field number agree
    /// throughout, with Audit filling 16 to 23. Its keys are ById on IdKey, not DUP, and ByOrder on
    /// IdTable then Order, DUP.
    /// </summary>
    public class Keys : DctFile
    {
        public CKey ById;
        public CKey ByOrder;
        public readonly Record __CLA_CVar_Record;

        public Keys()
            : this(new Record())
        {
        }

        /// <summary>
        /// IdTable is field 2 and Order is field 4, so ByOrder is fields 2 then 4.
        /// </summary>
        Keys(Record record)
            : base("Keys", record, new KeySpec("ById", false, "IdKey"), new KeySpec("ByOrder", true, "IdTable", "Order"))
        {
            __CLA_CVar_Record = record;
            ById = Key(1);
            ByOrder = Key(2);
        }

        public class Record : DctGroup
        {
            [ClaOffset(1), FieldValueType(EFieldValueType.VALUE)] public ClaString _idKey = new ClaString(16);
            public ClaString IdKey { get { return _idKey; } set { _idKey.AssignString(value); } }
            /// <summary>
            /// IdTable, field 2, leads ByOrder.
            /// </summary>
            [ClaOffset(2), FieldValueType(EFieldValueType.VALUE)] public ClaString _idTable = new ClaString(16);
            public ClaString IdTable { get { return _idTable; } set { _idTable.AssignString(value); } }
            [ClaOffset(3)] public uint C6Ident;
            [ClaOffset(4)] public int Order;
            [ClaOffset(5), FieldValueType(EFieldValueType.VALUE)] public ClaString _name = new ClaString(100);
            public ClaString Name { get { return _name; } set { _name.AssignString(value); } }
            [ClaOffset(6), FieldValueType(EFieldValueType.VALUE)] public ClaString _externalName = new ClaString(100);
            public ClaString ExternalName { get { return _externalName; } set { _externalName.AssignString(value); } }
            [ClaOffset(7), FieldValueType(EFieldValueType.VALUE)] public ClaString _description = new ClaString(255);
            public ClaString Description { get { return _description; } set { _description.AssignString(value); } }
            /// <summary>
            /// Eight BYTE fields run from KeyType to PopulationOrder, fields 8 to 15.
            /// </summary>
            [ClaOffset(8)] public byte KeyType;
            [ClaOffset(9)] public byte AttributeUnique;
            [ClaOffset(10)] public byte AttributePrimary;
            [ClaOffset(11)] public byte AttributeCase;
            [ClaOffset(12)] public byte AttributeExclude;
            [ClaOffset(13)] public byte AttributeAutoNum;
            [ClaOffset(14)] public byte DoNotAutoPopulate;
            [ClaOffset(15)] public byte PopulationOrder;
            [ClaOffset(16), FieldValueType(EFieldValueType.VALUE)] public AuditGroup Audit = new AuditGroup();
        }
    }

    /// <summary>
    /// Each KeyComponents record holds three 16-length string ids, a LONG Order, a BYTE Ascending
    /// and Audit. ById is IdKeyComponent, field 1, not DUP; ByOrder is IdKey then Order, fields 2
    /// and 4, DUP.
    /// </summary>
    public class KeyComponents : DctFile
    {
        public CKey ById;
        public CKey ByOrder;
        public readonly Record __CLA_CVar_Record;

        public KeyComponents()
            : this(new Record())
        {
        }

        KeyComponents(Record record)
            : base("KeyComponents", record, new KeySpec("ById", false, "IdKeyComponent"), new KeySpec("ByOrder", true, "IdKey", "Order"))
        {
            __CLA_CVar_Record = record;
            ById = Key(1);
            ByOrder = Key(2);
        }

        public class Record : DctGroup
        {
            [ClaOffset(1), FieldValueType(EFieldValueType.VALUE)] public ClaString _idKeyComponent = new ClaString(16);
            public ClaString IdKeyComponent { get { return _idKeyComponent; } set { _idKeyComponent.AssignString(value); } }
            [ClaOffset(2), FieldValueType(EFieldValueType.VALUE)] public ClaString _idKey = new ClaString(16);
            public ClaString IdKey { get { return _idKey; } set { _idKey.AssignString(value); } }
            [ClaOffset(3), FieldValueType(EFieldValueType.VALUE)] public ClaString _idField = new ClaString(16);
            public ClaString IdField { get { return _idField; } set { _idField.AssignString(value); } }
            [ClaOffset(4)] public int Order;
            /// <summary>
            /// Ascending is stored as data only: KeyDecl declares every key component ascending
            /// whatever this byte holds.
            /// </summary>
            [ClaOffset(5)] public byte Ascending;
            [ClaOffset(6), FieldValueType(EFieldValueType.VALUE)] public AuditGroup Audit = new AuditGroup();
        }
    }

    /// <summary>
    /// Each Relations record holds seven 16-length string ids, two BYTEs, a LONG Order and Audit.
    /// The keys are ById on IdRelation, not DUP; ByOrder on IdPrimaryTable then Order, DUP; and
    /// ByForeignTable on IdForeignTable alone, DUP.
    /// </summary>
    public class Relations : DctFile
    {
        public CKey ById;
        public CKey ByOrder;
        public CKey ByForeignTable;
        public readonly Record __CLA_CVar_Record;

        public Relations()
            : this(new Record())
        {
        }

        /// <summary>
        /// IdPrimaryTable is field 2, IdForeignTable field 5 and Order field 10, so ByOrder is
        /// fields 2 and 10 and ByForeignTable is field 5.
        /// </summary>
        Relations(Record record)
            : base("Relations", record, new KeySpec("ById", false, "IdRelation"), new KeySpec("ByOrder", true, "IdPrimaryTable", "Order"), new KeySpec("ByForeignTable", true, "IdForeignTable"))
        {
            __CLA_CVar_Record = record;
            ById = Key(1);
            ByOrder = Key(2);
            ByForeignTable = Key(3);
        }

        public class Record : DctGroup
        {
            [ClaOffset(1), FieldValueType(EFieldValueType.VALUE)] public ClaString _idRelation = new ClaString(16);
            public ClaString IdRelation { get { return _idRelation; } set { _idRelation.AssignString(value); } }
            [ClaOffset(2), FieldValueType(EFieldValueType.VALUE)] public ClaString _idPrimaryTable = new ClaString(16);
            public ClaString IdPrimaryTable { get { return _idPrimaryTable; } set { _idPrimaryTable.AssignString(value); } }
            [ClaOffset(3), FieldValueType(EFieldValueType.VALUE)] public ClaString _idPrimaryAlias = new ClaString(16);
            public ClaString IdPrimaryAlias { get { return _idPrimaryAlias; } set { _idPrimaryAlias.AssignString(value); } }
            [ClaOffset(4), FieldValueType(EFieldValueType.VALUE)] public ClaString _idPrimaryKey = new ClaString(16);
            public ClaString IdPrimaryKey { get { return _idPrimaryKey; } set { _idPrimaryKey.AssignString(value); } }
            [ClaOffset(5), FieldValueType(EFieldValueType.VALUE)] public ClaString _idForeignTable = new ClaString(16);
            public ClaString IdForeignTable { get { return _idForeignTable; } set { _idForeignTable.AssignString(value); } }
            [ClaOffset(6), FieldValueType(EFieldValueType.VALUE)] public ClaString _idForeignAlias = new ClaString(16);
            public ClaString IdForeignAlias { get { return _idForeignAlias; } set { _idForeignAlias.AssignString(value); } }
            [ClaOffset(7), FieldValueType(EFieldValueType.VALUE)] public ClaString _idForeignKey = new ClaString(16);
            public ClaString IdForeignKey { get { return _idForeignKey; } set { _idForeignKey.AssignString(value); } }
            [ClaOffset(8)] public byte OnUpdate;
            [ClaOffset(9)] public byte OnDelete;
            /// <summary>
            /// Order is a LONG, field 10, after the two BYTE fields OnUpdate and OnDelete.
            /// </summary>
            [ClaOffset(10)] public int Order;
            [ClaOffset(11), FieldValueType(EFieldValueType.VALUE)] public AuditGroup Audit = new AuditGroup();
        }
    }

    /// <summary>
    /// Mappings has no Audit group, so its record is just four 16-length strings and one BYTE, and
    /// ClaOffset equals the field number throughout.
    /// </summary>
    public class Mappings : DctFile
    {
        public CKey ById;
        public CKey ByRelations;
        public readonly Record __CLA_CVar_Record;

        public Mappings()
            : this(new Record())
        {
        }

        /// <summary>
        /// ByRelations is IdRelation, IsFromPrimaryFile and IdKeyComponent, fields 2, 3 and 4 in
        /// that order, DUP. ById on IdMapping is field 1, not DUP.
        /// </summary>
        Mappings(Record record)
            : base("Mappings", record, new KeySpec("ById", false, "IdMapping"), new KeySpec("ByRelations", true, "IdRelation", "IsFromPrimaryFile", "IdKeyComponent"))
        {
            __CLA_CVar_Record = record;
            ById = Key(1);
            ByRelations = Key(2);
        }

        public class Record : DctGroup
        {
            [ClaOffset(1), FieldValueType(EFieldValueType.VALUE)] public ClaString _idMapping = new ClaString(16);
            public ClaString IdMapping { get { return _idMapping; } set { _idMapping.AssignString(value); } }
            [ClaOffset(2), FieldValueType(EFieldValueType.VALUE)] public ClaString _idRelation = new ClaString(16);
            public ClaString IdRelation { get { return _idRelation; } set { _idRelation.AssignString(value); } }
            /// <summary>
            /// A BYTE, field 3, the middle component of ByRelations.
            /// </summary>
            [ClaOffset(3)] public byte IsFromPrimaryFile;
            [ClaOffset(4), FieldValueType(EFieldValueType.VALUE)] public ClaString _idKeyComponent = new ClaString(16);
            public ClaString IdKeyComponent { get { return _idKeyComponent; } set { _idKeyComponent.AssignString(value); } }
            [ClaOffset(5), FieldValueType(EFieldValueType.VALUE)] public ClaString _idField = new ClaString(16);
            public ClaString IdField { get { return _idField; } set { _idField.AssignString(value); } }
        }
    }

    /// <summary>
    /// The keys are ById on IdAlias, field 1, not DUP, and ByOrder on IdTable then Order, fields 2
    /// and 4, DUP.
    /// </summary>
    public class Aliases : DctFile
    {
        public CKey ById;
        public CKey ByOrder;
        public readonly Record __CLA_CVar_Record;

        public Aliases()
            : this(new Record())
        {
        }

        Aliases(Record record)
            : base("Aliases", record, new KeySpec("ById", false, "IdAlias"), new KeySpec("ByOrder", true, "IdTable", "Order"))
        {
            __CLA_CVar_Record = record;
            ById = Key(1);
            ByOrder = Key(2);
        }

        public class Record : DctGroup
        {
            [ClaOffset(1), FieldValueType(EFieldValueType.VALUE)] public ClaString _idAlias = new ClaString(16);
            public ClaString IdAlias { get { return _idAlias; } set { _idAlias.AssignString(value); } }
            [ClaOffset(2), FieldValueType(EFieldValueType.VALUE)] public ClaString _idTable = new ClaString(16);
            public ClaString IdTable { get { return _idTable; } set { _idTable.AssignString(value); } }
            [ClaOffset(3)] public uint C6Ident;
            /// <summary>
            /// Order is a LONG, field 4, after the ULONG C6Ident.
            /// </summary>
            [ClaOffset(4)] public int Order;
            [ClaOffset(5), FieldValueType(EFieldValueType.VALUE)] public ClaString _name = new ClaString(100);
            public ClaString Name { get { return _name; } set { _name.AssignString(value); } }
            [ClaOffset(6), FieldValueType(EFieldValueType.VALUE)] public ClaString _prefix = new ClaString(20);
            public ClaString Prefix { get { return _prefix; } set { _prefix.AssignString(value); } }
            [ClaOffset(7), FieldValueType(EFieldValueType.VALUE)] public ClaString _description = new ClaString(255);
            public ClaString Description { get { return _description; } set { _description.AssignString(value); } }
            [ClaOffset(8), FieldValueType(EFieldValueType.VALUE)] public AuditGroup Audit = new AuditGroup();
        }
    }

    /// <summary>
    /// Options has no Audit group, and its largest field is OptionValue, a 1024-length string. The
    /// keys are ById on IdOption, not DUP, and ByOrder on IdParent then Order, fields 2 and 4, DUP.
    /// </summary>
    public class Options : DctFile
    {
        public CKey ById;
        public CKey ByOrder;
        public readonly Record __CLA_CVar_Record;

        public Options()
            : this(new Record())
        {
        }

        Options(Record record)
            : base("Options", record, new KeySpec("ById", false, "IdOption"), new KeySpec("ByOrder", true, "IdParent", "Order"))
        {
            __CLA_CVar_Record = record;
            ById = Key(1);
            ByOrder = Key(2);
        }

        public class Record : DctGroup
        {
            [ClaOffset(1), FieldValueType(EFieldValueType.VALUE)] public ClaString _idOption = new ClaString(16);
            public ClaString IdOption { get { return _idOption; } set { _idOption.AssignString(value); } }
            [ClaOffset(2), FieldValueType(EFieldValueType.VALUE)] public ClaString _idParent = new ClaString(16);
            public ClaString IdParent { get { return _idParent; } set { _idParent.AssignString(value); } }
            [ClaOffset(3)] public byte ParentType;
            [ClaOffset(4)] public int Order;
            [ClaOffset(5), FieldValueType(EFieldValueType.VALUE)] public ClaString _property = new ClaString(255);
            public ClaString Property { get { return _property; } set { _property.AssignString(value); } }
            [ClaOffset(6), FieldValueType(EFieldValueType.VALUE)] public ClaString _optionValue = new ClaString(1024);
            public ClaString OptionValue { get { return _optionValue; } set { _optionValue.AssignString(value); } }
            /// <summary>
            /// A BYTE labelled Type, field 7; no key uses it.
            /// </summary>
            [ClaOffset(7)] public byte Type;
        }
    }

    /// <summary>
    /// Users has two keys that are not DUP, ById on IdUser and ByName on Name, while ByOrder on
    /// Order alone is DUP.
    /// </summary>
    public class Users : DctFile
    {
        public CKey ById;
        public CKey ByName;
        public CKey ByOrder;
        public readonly Record __CLA_CVar_Record;

        public Users()
            : this(new Record())
        {
        }

        /// <summary>
        /// IdUser is field 1, Order 2 and Name 3, so ById is field 1, ByName field 3 and ByOrder
        /// field 2.
        /// </summary>
        Users(Record record)
            : base("Users", record, new KeySpec("ById", false, "IdUser"), new KeySpec("ByName", false, "Name"), new KeySpec("ByOrder", true, "Order"))
        {
            __CLA_CVar_Record = record;
            ById = Key(1);
            ByName = Key(2);
            ByOrder = Key(3);
        }

        public class Record : DctGroup
        {
            [ClaOffset(1), FieldValueType(EFieldValueType.VALUE)] public ClaString _idUser = new ClaString(16);
            public ClaString IdUser { get { return _idUser; } set { _idUser.AssignString(value); } }
            /// <summary>
            /// Order comes before Name here, so it is field 2.
            /// </summary>
            [ClaOffset(2)] public int Order;
            [ClaOffset(3), FieldValueType(EFieldValueType.VALUE)] public ClaString _name = new ClaString(100);
            public ClaString Name { get { return _name; } set { _name.AssignString(value); } }
            [ClaOffset(4), FieldValueType(EFieldValueType.VALUE)] public ClaString _password = new ClaString(100);
            public ClaString Password { get { return _password; } set { _password.AssignString(value); } }
            [ClaOffset(5)] public byte ReadOnly;
            [ClaOffset(6), FieldValueType(EFieldValueType.VALUE)] public AuditGroup Audit = new AuditGroup();
        }
    }

    /// <summary>
    /// The keys are ById on IdCategory, field 1, not DUP, and ByOrder on Order alone, field 2, DUP.
    /// </summary>
    public class Categories : DctFile
    {
        public CKey ById;
        public CKey ByOrder;
        public readonly Record __CLA_CVar_Record;

        public Categories()
            : this(new Record())
        {
        }

        Categories(Record record)
            : base("Categories", record, new KeySpec("ById", false, "IdCategory"), new KeySpec("ByOrder", true, "Order"))
        {
            __CLA_CVar_Record = record;
            ById = Key(1);
            ByOrder = Key(2);
        }

        public class Record : DctGroup
        {
            [ClaOffset(1), FieldValueType(EFieldValueType.VALUE)] public ClaString _idCategory = new ClaString(16);
            public ClaString IdCategory { get { return _idCategory; } set { _idCategory.AssignString(value); } }
            [ClaOffset(2)] public int Order;
            [ClaOffset(3), FieldValueType(EFieldValueType.VALUE)] public ClaString _name = new ClaString(100);
            public ClaString Name { get { return _name; } set { _name.AssignString(value); } }
            [ClaOffset(4), FieldValueType(EFieldValueType.VALUE)] public ClaString _description = new ClaString(255);
            public ClaString Description { get { return _description; } set { _description.AssignString(value); } }
            [ClaOffset(5), FieldValueType(EFieldValueType.VALUE)] public AuditGroup Audit = new AuditGroup();
        }
    }

    /// <summary>
    /// The keys are ById on IdTrigger, not DUP, and ByType on IdTable then Type, fields 2 and 3,
    /// DUP.
    /// </summary>
    public class Triggers : DctFile
    {
        public CKey ById;
        public CKey ByType;
        public readonly Record __CLA_CVar_Record;

        public Triggers()
            : this(new Record())
        {
        }

        Triggers(Record record)
            : base("Triggers", record, new KeySpec("ById", false, "IdTrigger"), new KeySpec("ByType", true, "IdTable", "Type"))
        {
            __CLA_CVar_Record = record;
            ById = Key(1);
            ByType = Key(2);
        }

        public class Record : DctGroup
        {
            [ClaOffset(1), FieldValueType(EFieldValueType.VALUE)] public ClaString _idTrigger = new ClaString(16);
            public ClaString IdTrigger { get { return _idTrigger; } set { _idTrigger.AssignString(value); } }
            [ClaOffset(2), FieldValueType(EFieldValueType.VALUE)] public ClaString _idTable = new ClaString(16);
            public ClaString IdTable { get { return _idTable; } set { _idTable.AssignString(value); } }
            [ClaOffset(3)] public byte Type;
            [ClaOffset(4), FieldValueType(EFieldValueType.VALUE)] public AuditGroup Audit = new AuditGroup();
        }
    }

    /// <summary>
    /// TriggerCode has a single key and no id field of its own: ByTrigger on IdTrigger then
    /// LineNumber, fields 1 and 2, not DUP, so it is Key(1). It has no Audit group.
    /// </summary>
    public class TriggerCode : DctFile
    {
        public CKey ByTrigger;
        public readonly Record __CLA_CVar_Record;

        public TriggerCode()
            : this(new Record())
        {
        }

        TriggerCode(Record record)
            : base("TriggerCode", record, new KeySpec("ByTrigger", false, "IdTrigger", "LineNumber"))
        {
            __CLA_CVar_Record = record;
            ByTrigger = Key(1);
        }

        public class Record : DctGroup
        {
            [ClaOffset(1), FieldValueType(EFieldValueType.VALUE)] public ClaString _idTrigger = new ClaString(16);
            public ClaString IdTrigger { get { return _idTrigger; } set { _idTrigger.AssignString(value); } }
            /// <summary>
            /// A ULONG of 4 bytes, the second component of ByTrigger.
            /// </summary>
            [ClaOffset(2)] public uint LineNumber;
            [ClaOffset(3), FieldValueType(EFieldValueType.VALUE)] public ClaString _line = new ClaString(1024);
            public ClaString Line { get { return _line; } set { _line.AssignString(value); } }
        }
    }

    /// <summary>
    /// Both keys are DUP. ByCategory is IdCategory then Order, fields 1 and 4; ByTable is IdTable
    /// then IdCategory, fields 2 and 1, so that key's order differs from the record's.
    /// </summary>
    public class TableCategories : DctFile
    {
        public CKey ByCategory;
        public CKey ByTable;
        public readonly Record __CLA_CVar_Record;

        public TableCategories()
            : this(new Record())
        {
        }

        TableCategories(Record record)
            : base("TableCategories", record, new KeySpec("ByCategory", true, "IdCategory", "Order"), new KeySpec("ByTable", true, "IdTable", "IdCategory"))
        {
            __CLA_CVar_Record = record;
            ByCategory = Key(1);
            ByTable = Key(2);
        }

        public class Record : DctGroup
        {
            [ClaOffset(1), FieldValueType(EFieldValueType.VALUE)] public ClaString _idCategory = new ClaString(16);
            public ClaString IdCategory { get { return _idCategory; } set { _idCategory.AssignString(value); } }
            [ClaOffset(2), FieldValueType(EFieldValueType.VALUE)] public ClaString _idTable = new ClaString(16);
            public ClaString IdTable { get { return _idTable; } set { _idTable.AssignString(value); } }
            [ClaOffset(3)] public byte Usage;
            /// <summary>
            /// Order, field 4, is the second component of ByCategory.
            /// </summary>
            [ClaOffset(4)] public int Order;
        }
    }

    /// <summary>
    /// The same as TableCategories without the Order field: ByCategory is IdCategory alone, field
    /// 1, and ByTable is fields 2 then 1.
    /// </summary>
    public class TableCategoriesV3 : DctFile
    {
        public CKey ByCategory;
        public CKey ByTable;
        public readonly Record __CLA_CVar_Record;

        public TableCategoriesV3()
            : this(new Record())
        {
        }

        TableCategoriesV3(Record record)
            : base("TableCategoriesV3", record, new KeySpec("ByCategory", true, "IdCategory"), new KeySpec("ByTable", true, "IdTable", "IdCategory"))
        {
            __CLA_CVar_Record = record;
            ByCategory = Key(1);
            ByTable = Key(2);
        }

        public class Record : DctGroup
        {
            [ClaOffset(1), FieldValueType(EFieldValueType.VALUE)] public ClaString _idCategory = new ClaString(16);
            public ClaString IdCategory { get { return _idCategory; } set { _idCategory.AssignString(value); } }
            [ClaOffset(2), FieldValueType(EFieldValueType.VALUE)] public ClaString _idTable = new ClaString(16);
            public ClaString IdTable { get { return _idTable; } set { _idTable.AssignString(value); } }
            /// <summary>
            /// Usage is the last field here, field 3; no key uses it.
            /// </summary>
            [ClaOffset(3)] public byte Usage;
        }
    }

    /// <summary>
    /// Holds only the two 16-length string ids, with no Usage or Order. The keys are as in
    /// TableCategoriesV3: field 1 for ByCategory, and fields 2 then 1 for ByTable.
    /// </summary>
    public class TableCategoriesV1 : DctFile
    {
        public CKey ByCategory;
        public CKey ByTable;
        public readonly Record __CLA_CVar_Record;

        public TableCategoriesV1()
            : this(new Record())
        {
        }

        TableCategoriesV1(Record record)
            : base("TableCategoriesV1", record, new KeySpec("ByCategory", true, "IdCategory"), new KeySpec("ByTable", true, "IdTable", "IdCategory"))
        {
            __CLA_CVar_Record = record;
            ByCategory = Key(1);
            ByTable = Key(2);
        }

        public class Record : DctGroup
        {
            [ClaOffset(1), FieldValueType(EFieldValueType.VALUE)] public ClaString _idCategory = new ClaString(16);
            public ClaString IdCategory { get { return _idCategory; } set { _idCategory.AssignString(value); } }
            [ClaOffset(2), FieldValueType(EFieldValueType.VALUE)] public ClaString _idTable = new ClaString(16);
            public ClaString IdTable { get { return _idTable; } set { _idTable.AssignString(value); } }
        }
    }

    /// <summary>
    /// The keys are ById on IdDictVersion, not DUP, and ByVersionNumber on VersionNumber, field 2,
    /// DUP.
    /// </summary>
    public class DictionaryVersions : DctFile
    {
        public CKey ById;
        public CKey ByVersionNumber;
        public readonly Record __CLA_CVar_Record;

        public DictionaryVersions()
            : this(new Record())
        {
        }

        DictionaryVersions(Record record)
            : base("DictionaryVersions", record, new KeySpec("ById", false, "IdDictVersion"), new KeySpec("ByVersionNumber", true, "VersionNumber"))
        {
            __CLA_CVar_Record = record;
            ById = Key(1);
            ByVersionNumber = Key(2);
        }

        public class Record : DctGroup
        {
            [ClaOffset(1), FieldValueType(EFieldValueType.VALUE)] public ClaString _idDictVersion = new ClaString(16);
            public ClaString IdDictVersion { get { return _idDictVersion; } set { _idDictVersion.AssignString(value); } }
            /// <summary>
            /// A LONG of 4 bytes, field 2.
            /// </summary>
            [ClaOffset(2)] public int VersionNumber;
            [ClaOffset(3), FieldValueType(EFieldValueType.VALUE)] public ClaString _description = new ClaString(255);
            public ClaString Description { get { return _description; } set { _description.AssignString(value); } }
            [ClaOffset(4), FieldValueType(EFieldValueType.VALUE)] public AuditGroup Audit = new AuditGroup();
        }
    }

    /// <summary>
    /// The keys are ById on IdComment, not DUP, and ByOrder on IdParent then Order, fields 2 and 3,
    /// DUP. Comment is a 1024-length string.
    /// </summary>
    public class Comments : DctFile
    {
        public CKey ById;
        public CKey ByOrder;
        public readonly Record __CLA_CVar_Record;

        public Comments()
            : this(new Record())
        {
        }

        Comments(Record record)
            : base("Comments", record, new KeySpec("ById", false, "IdComment"), new KeySpec("ByOrder", true, "IdParent", "Order"))
        {
            __CLA_CVar_Record = record;
            ById = Key(1);
            ByOrder = Key(2);
        }

        public class Record : DctGroup
        {
            [ClaOffset(1), FieldValueType(EFieldValueType.VALUE)] public ClaString _idComment = new ClaString(16);
            public ClaString IdComment { get { return _idComment; } set { _idComment.AssignString(value); } }
            [ClaOffset(2), FieldValueType(EFieldValueType.VALUE)] public ClaString _idParent = new ClaString(16);
            public ClaString IdParent { get { return _idParent; } set { _idParent.AssignString(value); } }
            [ClaOffset(3)] public int Order;
            [ClaOffset(4), FieldValueType(EFieldValueType.VALUE)] public ClaString _comment = new ClaString(1024);
            public ClaString Comment { get { return _comment; } set { _comment.AssignString(value); } }
            [ClaOffset(5), FieldValueType(EFieldValueType.VALUE)] public AuditGroup Audit = new AuditGroup();
        }
    }

    /// <summary>
    /// A single key, ById on IdDict, field 1, not DUP. The record holds only that id and Audit,
    /// which fills fields 2 to 9.
    /// </summary>
    public class DictionaryTable : DctFile
    {
        public CKey ById;
        public readonly Record __CLA_CVar_Record;

        public DictionaryTable()
            : this(new Record())
        {
        }

        DictionaryTable(Record record)
            : base("DictionaryTable", record, new KeySpec("ById", false, "IdDict"))
        {
            __CLA_CVar_Record = record;
            ById = Key(1);
        }

        public class Record : DctGroup
        {
            [ClaOffset(1), FieldValueType(EFieldValueType.VALUE)] public ClaString _idDict = new ClaString(16);
            public ClaString IdDict { get { return _idDict; } set { _idDict.AssignString(value); } }
            [ClaOffset(2), FieldValueType(EFieldValueType.VALUE)] public AuditGroup Audit = new AuditGroup();
        }
    }

    /// <summary>
    /// ById is on Id, the label derived from _id, field 1, not DUP. Id is a 64-length string,
    /// unlike the 16-length ids elsewhere, and there is no Audit group.
    /// </summary>
    public class DictionaryOptions : DctFile
    {
        public CKey ById;
        public readonly Record __CLA_CVar_Record;

        public DictionaryOptions()
            : this(new Record())
        {
        }

        DictionaryOptions(Record record)
            : base("DictionaryOptions", record, new KeySpec("ById", false, "Id"))
        {
            __CLA_CVar_Record = record;
            ById = Key(1);
        }

        public class Record : DctGroup
        {
            [ClaOffset(1), FieldValueType(EFieldValueType.VALUE)] public ClaString _id = new ClaString(64);
            public ClaString Id { get { return _id; } set { _id.AssignString(value); } }
            [ClaOffset(2), FieldValueType(EFieldValueType.VALUE)] public ClaString _optionValue = new ClaString(1024);
            public ClaString OptionValue { get { return _optionValue; } set { _optionValue.AssignString(value); } }
        }
    }

    /// <summary>
    /// The one table declared with no keys: the params array is empty, so Describe adds no KeyDecl
    /// and Key(int) is never called.
    /// </summary>
    public class Version : DctFile
    {
        public readonly Record __CLA_CVar_Record;

        public Version()
            : this(new Record())
        {
        }

        Version(Record record)
            : base("Version", record)
        {
            // A typed reference to the same record the base class keeps.
            __CLA_CVar_Record = record;
        }

        public class Record : DctGroup
        {
            /// <summary>
            /// The only field is a LONG, so the record is 4 bytes and its one field label is
            /// Version.
            /// </summary>
            [ClaOffset(1)] public int Version;
        }
    }

}
