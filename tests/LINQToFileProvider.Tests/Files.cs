/*
 * Record and file classes that the provider tests query. Each record class copies its .NET fields
 * to and from fixed byte offsets in a CGroupBuffer. Each file class builds its file description
 * once, in a static constructor, from a FileDecl. Its instance constructor then binds the CKey
 * objects and RECORD to the new file. The file's Store, Retrieve and GetRecord overrides forward
 * to RECORD, so the record class alone decides the buffer layout. OrderFile and PairFile share
 * OrderRecord and differ only in their keys.
 */
using Clarion;
using ClarionCompilerFile;
using DorbeVo.Clarion.FileIO.Tests;

namespace LINQToFileProvider.Tests
{
    // FILEs in the shape the compiler generates (see the file layer's tests), records with their
    // prefix:
    //
    //   Customer FILE,DRIVER('TOPSPEED'),PRE(CUS),CREATE
    //   IdKey      KEY(CUS:ID),PRIMARY
    //   NameKey    KEY(CUS:Name),DUP,NOCASE
    //   RECORD     RECORD
    //   ID           LONG
    //   Name         STRING(20)
    //   Credit       LONG
    //   END END
    //
    //   Orders FILE,DRIVER('TOPSPEED'),PRE(ORD),CREATE
    //   IdKey      KEY(ORD:ID),PRIMARY
    //   CustKey    KEY(ORD:CustID),DUP
    //   RECORD     RECORD
    //   ID           LONG
    //   CustID       LONG
    //   Item         STRING(10)
    //   END END
    //
    //   Pairs FILE,DRIVER('TOPSPEED'),PRE(ORD),CREATE   (records of Orders' shape)
    //   PairKey    KEY(ORD:ID,ORD:CustID)
    //   PairDesc   KEY(-ORD:ID,-ORD:CustID)

    public class CustomerRecord : CGroup, IClaClass
    {
        /// <summary>
        /// Field names in ClaOffset order 1 to 3. These are also the field numbers used by the
        /// FieldDecls and KeyDecls in CustomerFile.
        /// </summary>
        public static string[] __CLA____FldNames = { "ID", "Name", "Credit" };
        public static System.Collections.Hashtable __CLA____FldExtNames = new System.Collections.Hashtable();
        public CFile __CLA____File;
        [ClaOffset(1)]
        public int ID;
        [ClaOffset(2)]
        [FieldValueType(EFieldValueType.ChildFirst)]
        public ClaString Name = new ClaString(20);
        [ClaOffset(3)]
        public int Credit;

        public CustomerRecord() : base("CUS") { }

        public override CFile __CLA____GetFile() { return __CLA____File; }

        /// <summary>
        /// ID takes bytes 0 to 3, Name its 20 characters from 4 to 23, and Credit bytes 24 to 27,
        /// which is why GetSize returns 28. Retrieve must read back from the same offsets.
        /// </summary>
        public override void __CLA___Store(CGroupBuffer __buf)
        {
            __buf.SetSystem_Int32(ID, 0);
            __buf.SetClarion_ClaString(Name, 4);
            __buf.SetSystem_Int32(Credit, 24);
        }

        /// <summary>
        /// Reads the same offsets as Store, then raises OnPropertyChanged once, after all three
        /// fields hold the new values.
        /// </summary>
        public override void __CLA___Retrieve(CGroupBuffer __buf)
        {
            __buf.GetSystem_Int32(ref ID, 0);
            __buf.GetClarion_ClaString(Name, 4);
            __buf.GetSystem_Int32(ref Credit, 24);
            OnPropertyChanged();
        }

        public override int __CLA___GetSize() { return 28; }

        /// <summary>
        /// The copy gets a ClaString of its own holding the same text, so an AssignString on the
        /// clone's Name leaves this record's Name unchanged.
        /// </summary>
        public override CGroup __CLA____Clone()
        {
            CustomerRecord item = (CustomerRecord)base.__CLA____Clone();
            item.Name = new ClaString(this.Name.ToString(), 20);
            return item;
        }

        /// <summary>
        /// Name is assigned in place rather than replaced, so this record keeps its own ClaString
        /// instance. A grpFrom of another type makes the cast throw InvalidCastException.
        /// </summary>
        public override void ___CLA_CopyFrom(object grpFrom)
        {
            CustomerRecord from = (CustomerRecord)grpFrom;
            this.ID = from.ID;
            this.Name.AssignString(from.Name);
            this.Credit = from.Credit;
        }
    }

    public class CustomerFile : CFile
    {
        /// <summary>
        /// File description bytes built once by the static constructor and passed to the base
        /// constructor of every CustomerFile.
        /// </summary>
        static byte[] Info;

        public CustomerRecord RECORD = new CustomerRecord();
        public CKey IdKey;
        public CKey NameKey;

        /// <summary>
        /// FieldDecl numbers 1 to 3 match the record's ClaOffset values, and each KeyDecl's Fields
        /// array names fields by those numbers. The key Ids 1 and 2 are what the instance
        /// constructor passes to CKey.
        /// </summary>
        static CustomerFile()
        {
            FileDecl decl = new FileDecl { Label = "Customer", Pre = "CUS" };
            decl.Record.Fields.Add(new FieldDecl(FieldType.LONG, "ID", 1, 1));
            decl.Record.Fields.Add(new FieldDecl(FieldType.STRING, "Name", 20, 2));
            decl.Record.Fields.Add(new FieldDecl(FieldType.LONG, "Credit", 1, 3));
            decl.Keys.Add(new KeyDecl { Label = "IdKey", Id = 1, Fields = new[] { 1 }, Primary = true, File = decl });
            decl.Keys.Add(new KeyDecl { Label = "NameKey", Id = 2, Fields = new[] { 2 }, Dup = true, NoCase = true, File = decl });
            Info = new CFileInfo(decl).m_arrFileInfo;
        }

        /// <summary>
        /// name is the file's path. IdKey binds to key Id 1 and NameKey to key Id 2, and RECORD is
        /// pointed back at this file so that __CLA____GetFile returns it.
        /// </summary>
        public CustomerFile(string name) : base(Info, new ClaString(name), null, null)
        {
            IdKey = new CKey(1, this);
            NameKey = new CKey(2, this);
            RECORD.__CLA____File = this;
        }

        /// <summary>
        /// The three overrides hand the buffer and the record to RECORD, so the offsets in
        /// CustomerRecord fix the layout the file sees.
        /// </summary>
        public override void __CLA_Store(CGroupBuffer __buf) { RECORD.__CLA___Store(__buf); }
        public override void __CLA_Retrieve(CGroupBuffer __buf) { RECORD.__CLA___Retrieve(__buf); }
        public override CGroup __CLA_GetRecord() { return RECORD; }
    }

    public class OrderRecord : CGroup, IClaClass
    {
        public static string[] __CLA____FldNames = { "ID", "CustID", "Item" };
        public static System.Collections.Hashtable __CLA____FldExtNames = new System.Collections.Hashtable();
        public CFile __CLA____File;
        [ClaOffset(1)]
        public int ID;
        [ClaOffset(2)]
        public int CustID;
        [ClaOffset(3)]
        [FieldValueType(EFieldValueType.ChildFirst)]
        public ClaString Item = new ClaString(10);

        public OrderRecord() : base("ORD") { }

        public override CFile __CLA____GetFile() { return __CLA____File; }

        /// <summary>
        /// ID at 0, CustID at 4 and Item's 10 characters at 8 give 4 + 4 + 10 = 18 bytes, the value
        /// GetSize returns.
        /// </summary>
        public override void __CLA___Store(CGroupBuffer __buf)
        {
            __buf.SetSystem_Int32(ID, 0);
            __buf.SetSystem_Int32(CustID, 4);
            __buf.SetClarion_ClaString(Item, 8);
        }

        public override void __CLA___Retrieve(CGroupBuffer __buf)
        {
            __buf.GetSystem_Int32(ref ID, 0);
            __buf.GetSystem_Int32(ref CustID, 4);
            __buf.GetClarion_ClaString(Item, 8);
        }

        public override int __CLA___GetSize() { return 18; }

        public override CGroup __CLA____Clone()
        {
            OrderRecord item = (OrderRecord)base.__CLA____Clone();
            item.Item = new ClaString(this.Item.ToString(), 10);
            return item;
        }

        public override void ___CLA_CopyFrom(object grpFrom)
        {
            OrderRecord from = (OrderRecord)grpFrom;
            this.ID = from.ID;
            this.CustID = from.CustID;
            this.Item.AssignString(from.Item);
        }
    }

    public class OrderFile : CFile
    {
        static byte[] Info;

        public OrderRecord RECORD = new OrderRecord();
        public CKey IdKey;
        public CKey CustKey;

        /// <summary>
        /// Same scheme as CustomerFile: fields are numbered 1 to 3 in record order, and CustKey
        /// lists field 2, CustID, with duplicates allowed.
        /// </summary>
        static OrderFile()
        {
            FileDecl decl = new FileDecl { Label = "Orders", Pre = "ORD" };
            decl.Record.Fields.Add(new FieldDecl(FieldType.LONG, "ID", 1, 1));
            decl.Record.Fields.Add(new FieldDecl(FieldType.LONG, "CustID", 1, 2));
            decl.Record.Fields.Add(new FieldDecl(FieldType.STRING, "Item", 10, 3));
            decl.Keys.Add(new KeyDecl { Label = "IdKey", Id = 1, Fields = new[] { 1 }, Primary = true, File = decl });
            decl.Keys.Add(new KeyDecl { Label = "CustKey", Id = 2, Fields = new[] { 2 }, Dup = true, File = decl });
            Info = new CFileInfo(decl).m_arrFileInfo;
        }

        public OrderFile(string name) : base(Info, new ClaString(name), null, null)
        {
            IdKey = new CKey(1, this);
            CustKey = new CKey(2, this);
            RECORD.__CLA____File = this;
        }

        public override void __CLA_Store(CGroupBuffer __buf) { RECORD.__CLA___Store(__buf); }
        public override void __CLA_Retrieve(CGroupBuffer __buf) { RECORD.__CLA___Retrieve(__buf); }
        public override CGroup __CLA_GetRecord() { return RECORD; }
    }

    /// <summary>
    /// Uses OrderRecord but declares no primary key. Both keys cover ID and then CustID, which
    /// gives the tests a file whose keys span two fields.
    /// </summary>
    public class PairFile : CFile
    {
        static byte[] Info;

        public OrderRecord RECORD = new OrderRecord();
        public CKey PairKey;
        public CKey PairDesc;

        static PairFile()
        {
            FileDecl decl = new FileDecl { Label = "Pairs", Pre = "ORD" };
            decl.Record.Fields.Add(new FieldDecl(FieldType.LONG, "ID", 1, 1));
            decl.Record.Fields.Add(new FieldDecl(FieldType.LONG, "CustID", 1, 2));
            decl.Record.Fields.Add(new FieldDecl(FieldType.STRING, "Item", 10, 3));
            decl.Keys.Add(new KeyDecl { Label = "PairKey", Id = 1, Fields = new[] { 1, 2 }, File = decl });
            // Desc has one flag per entry in Fields, so PairDesc sorts both ID and CustID
            // descending.
            decl.Keys.Add(new KeyDecl { Label = "PairDesc", Id = 2, Fields = new[] { 1, 2 }, Desc = new[] { true, true }, File = decl });
            Info = new CFileInfo(decl).m_arrFileInfo;
        }

        public PairFile(string name) : base(Info, new ClaString(name), null, null)
        {
            PairKey = new CKey(1, this);
            PairDesc = new CKey(2, this);
            RECORD.__CLA____File = this;
        }

        public override void __CLA_Store(CGroupBuffer __buf) { RECORD.__CLA___Store(__buf); }
        public override void __CLA_Retrieve(CGroupBuffer __buf) { RECORD.__CLA___Retrieve(__buf); }
        public override CGroup __CLA_GetRecord() { return RECORD; }
    }
}
