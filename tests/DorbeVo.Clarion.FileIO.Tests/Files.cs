/*
 * Defines three test files, each a CFile subclass paired with a CGroup record. Each file's static
 * constructor describes its fields, keys and any blobs in a FileDecl and turns that into
 * descriptor bytes through CFileInfo, once per type. Every instance passes those bytes and its
 * name to the CFile constructor, then creates its keys and blobs by the numbers used in the
 * declaration. The file's Store and Retrieve overrides hand the CGroupBuffer to its record, which
 * writes or reads each field at a fixed byte offset. Those offsets must agree with the size the
 * record reports.
 */
using System.ComponentModel;
using Clarion;
using ClarionCompilerFile;

namespace DorbeVo.Clarion.FileIO.Tests
{
    // FILEs in the shape the compiler generates: a CFile subclass with the descriptor bytes, the
    // NAME, keys and blob, and its record, a CGroup that stores and retrieves through CGroupBuffer.
    //
    //   Customer FILE,DRIVER('TOPSPEED'),PRE(CUS),CREATE
    //   IdKey      KEY(CUS:ID),PRIMARY
    //   NameKey    KEY(CUS:Name),DUP,NOCASE
    //   Photo      BLOB,BINARY
    //   RECORD     RECORD
    //   ID           LONG
    //   Name         STRING(20)
    //              END
    //            END
    //
    //   Orders FILE,DRIVER('TOPSPEED'),PRE(ORD),CREATE
    //   IdKey      KEY(ORD:ID),PRIMARY
    //   CustKey    KEY(ORD:CustID),DUP
    //   Notes      MEMO(50)
    //   RECORD     RECORD
    //   ID           LONG
    //   CustID       LONG
    //   Item         STRING(10)
    //              END
    //            END

    class CustomerRecord : CGroup
    {
        public static string[] __CLA____FldNames = { "ID", "Name" };
        public static System.Collections.Hashtable __CLA____FldExtNames = new System.Collections.Hashtable();
        /// <summary>
        /// Set by CustomerFile's constructor and returned by __CLA____GetFile, so a record created
        /// on its own returns null here.
        /// </summary>
        public CFile __CLA____File;
        [ClaOffset(1)]
        public int ID;
        [ClaOffset(2)]
        [FieldValueType(EFieldValueType.ChildFirst)]
        public ClaString Name = new ClaString(20);

        public override CFile __CLA____GetFile() { return __CLA____File; }

        /// <summary>
        /// Writes ID as four bytes at offset and Name right after it, then returns the offset just
        /// past Name so a caller can carry on with the next field. If Name's buffer is 20 bytes, a
        /// call with offset 0 fills bytes 0-23 and returns 24, the same as __CLA___GetSize.
        /// </summary>
        public int __CLA____Store(CGroupBuffer __buf, int offset)
        {
            __buf.SetSystem_Int32(ID, offset);
            offset += 4;
            __buf.SetClarion_ClaString(Name, offset);
            offset += Name.GetBufferSize();
            return offset;
        }

        /// <summary>
        /// Reads in the same order and with the same advances as __CLA____Store, so the two must
        /// change together. OnPropertyChanged is raised only after both fields are read.
        /// </summary>
        public int __CLA____Retrieve(CGroupBuffer __buf, int offset)
        {
            __buf.GetSystem_Int32(ref ID, offset);
            offset += 4;
            __buf.GetClarion_ClaString(Name, offset);
            offset += Name.GetBufferSize();
            OnPropertyChanged();
            return offset;
        }

        /// <summary>
        /// Four bytes for ID plus Name's buffer, which must match how far Store and Retrieve
        /// advance.
        /// </summary>
        public override int __CLA___GetSize() { return 4 + Name.GetBufferSize(); }
        public override void __CLA___Store(CGroupBuffer __buf) { __CLA____Store(__buf, 0); }
        public override void __CLA___Retrieve(CGroupBuffer __buf) { __CLA____Retrieve(__buf, 0); }

        /// <summary>
        /// The copy gets a new ClaString of length 20 holding the same text, so changing Name on
        /// either record does not touch the other.
        /// </summary>
        public override CGroup __CLA____Clone()
        {
            CustomerRecord item = (CustomerRecord)base.__CLA____Clone();
            item.Name = new ClaString(this.Name.ToString(), 20);
            return item;
        }

        /// <summary>
        /// The cast throws InvalidCastException for anything but a CustomerRecord. Name is filled
        /// through AssignString, which keeps this record's own ClaString object, while ID is copied
        /// by value.
        /// </summary>
        public override void ___CLA_CopyFrom(object grpFrom)
        {
            CustomerRecord from = (CustomerRecord)grpFrom;
            base.___CLA_CopyFrom(grpFrom);
            this.ID = from.ID;
            this.Name.AssignString(from.Name);
        }
    }

    class CustomerFile : CFile
    {
        public static FileDecl Decl;
        /// <summary>
        /// Descriptor bytes built once by the static constructor and shared by every CustomerFile.
        /// </summary>
        static byte[] Info;

        /// <summary>
        /// C# runs field initializers before the base constructor, so RECORD already exists while
        /// CFile's constructor runs.
        /// </summary>
        public CustomerRecord RECORD = new CustomerRecord();
        public CKey IdKey;
        public CKey NameKey;
        public CBlob Photo;

        static CustomerFile()
        {
            Decl = new FileDecl { Label = "Customer", Pre = "CUS" };
            // The last FieldDecl argument is the field number and matches the record's ClaOffset;
            // the third is 1 for the LONG and 20 for STRING(20).
            Decl.Record.Fields.Add(new FieldDecl(FieldType.LONG, "ID", 1, 1));
            Decl.Record.Fields.Add(new FieldDecl(FieldType.STRING, "Name", 20, 2));
            // Key Fields hold field numbers, so IdKey covers ID and NameKey covers Name. The Ids 1
            // and 2 are the numbers the constructor passes to CKey.
            Decl.Keys.Add(new KeyDecl { Label = "IdKey", Id = 1, Fields = new[] { 1 }, Primary = true, File = Decl });
            Decl.Keys.Add(new KeyDecl { Label = "NameKey", Id = 2, Fields = new[] { 2 }, Dup = true, NoCase = true, File = Decl });
            Decl.Blobs.Add(new BlobDecl());
            Info = new CFileInfo(Decl).m_arrFileInfo;
        }

        public CustomerFile(string name) : base(Info, new ClaString(name), null, null)
        {
            IdKey = new CKey(1, this);
            NameKey = new CKey(2, this);
            Photo = new CBlob(1, this);
            // Links the record back to this file so __CLA____GetFile can return it.
            RECORD.__CLA____File = this;
        }

        public override void __CLA_Store(CGroupBuffer __buf) { RECORD.__CLA____Store(__buf, 0); }
        public override void __CLA_Retrieve(CGroupBuffer __buf) { RECORD.__CLA____Retrieve(__buf, 0); }
        public override CGroup __CLA_GetRecord() { return RECORD; }
    }

    class OrderRecord : CGroup
    {
        public CFile __CLA____File;
        [ClaOffset(1)]
        public int ID;
        [ClaOffset(2)]
        public int CustID;
        [ClaOffset(3)]
        [FieldValueType(EFieldValueType.ChildFirst)]
        public ClaString Item = new ClaString(10);

        public override CFile __CLA____GetFile() { return __CLA____File; }

        /// <summary>
        /// ID goes at bytes 0-3, CustID at 4-7 and Item from 8 on. If Item's buffer is 10 bytes,
        /// the record is 18 bytes, matching __CLA___GetSize; Retrieve must use the same offsets.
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

        public override int __CLA___GetSize() { return 8 + Item.GetBufferSize(); }
    }

    class OrderFile : CFile
    {
        public static FileDecl Decl;
        static byte[] Info;

        public OrderRecord RECORD = new OrderRecord();
        public CKey IdKey;
        public CKey CustKey;
        public CMemo Notes;

        static OrderFile()
        {
            Decl = new FileDecl { Label = "Orders", Pre = "ORD" };
            Decl.Record.Fields.Add(new FieldDecl(FieldType.LONG, "ID", 1, 1));
            // CustID is field 2, so CustKey's Fields { 2 } indexes on it rather than on ID.
            Decl.Record.Fields.Add(new FieldDecl(FieldType.LONG, "CustID", 1, 2));
            Decl.Record.Fields.Add(new FieldDecl(FieldType.STRING, "Item", 10, 3));
            Decl.Keys.Add(new KeyDecl { Label = "IdKey", Id = 1, Fields = new[] { 1 }, Primary = true, File = Decl });
            Decl.Keys.Add(new KeyDecl { Label = "CustKey", Id = 2, Fields = new[] { 2 }, Dup = true, File = Decl });
            // Memo = true with Length 50 corresponds to MEMO(50), and CMemo(1, this) in the
            // constructor refers to this first blob entry.
            Decl.Blobs.Add(new BlobDecl { Memo = true, Length = 50, Label = "Notes" });
            Info = new CFileInfo(Decl).m_arrFileInfo;
        }

        public OrderFile(string name) : base(Info, new ClaString(name), null, null)
        {
            IdKey = new CKey(1, this);
            CustKey = new CKey(2, this);
            Notes = new CMemo(1, this);
            RECORD.__CLA____File = this;
        }

        public override void __CLA_Store(CGroupBuffer __buf) { RECORD.__CLA___Store(__buf); }
        public override void __CLA_Retrieve(CGroupBuffer __buf) { RECORD.__CLA___Retrieve(__buf); }
        public override CGroup __CLA_GetRecord() { return RECORD; }
    }
}

namespace DorbeVo.Clarion.FileIO.Tests
{
    //   Stock FILE,DRIVER('TOPSPEED'),PRE(STO)
    //   CodeKey    KEY(STO:Code),DUP
    //   QtyKey     KEY(-STO:Qty),DUP
    //   RECORD     RECORD
    //   ID           LONG
    //   Part         GROUP
    //   Code           STRING(3)
    //              END
    //   Stamp        DATE_TIME
    //   Qty          LONG
    //              END
    //            END
    class StockRecord : CGroup
    {
        /// <summary>
        /// ClaOffset jumps from 1 to 3 because number 2 belongs to the Part group that encloses
        /// Code.
        /// </summary>
        [ClaOffset(1)]
        public int ID;
        [ClaOffset(3)]
        [FieldValueType(EFieldValueType.ChildFirst)]
        public ClaString Code = new ClaString(3);
        [ClaOffset(4)]
        public System.DateTime Stamp;
        [ClaOffset(5)]
        public int Qty;

        /// <summary>
        /// The byte layout is ID 0-3, Code 4-6 (three bytes), Stamp 7-14 (eight bytes, the
        /// DATE_TIME length declared below) and Qty 15-18. That gives 4 + 3 + 8 + 4 = 19 bytes with
        /// no padding between fields.
        /// </summary>
        public override void __CLA___Store(CGroupBuffer __buf)
        {
            __buf.SetSystem_Int32(ID, 0);
            __buf.SetClarion_ClaString(Code, 4);
            __buf.SetSystem_DateTime(Stamp, 7);
            __buf.SetSystem_Int32(Qty, 15);
        }

        public override void __CLA___Retrieve(CGroupBuffer __buf)
        {
            __buf.GetSystem_Int32(ref ID, 0);
            __buf.GetClarion_ClaString(Code, 4);
            __buf.GetSystem_DateTime(ref Stamp, 7);
            __buf.GetSystem_Int32(ref Qty, 15);
        }

        /// <summary>
        /// Fixed at 19, the end of Qty, so any change in a field's width must be made here and in
        /// both offset lists.
        /// </summary>
        public override int __CLA___GetSize() { return 19; }
    }

    class StockFile : CFile
    {
        static byte[] Info;

        public StockRecord RECORD = new StockRecord();
        public CKey CodeKey;
        public CKey QtyKey;

        static StockFile()
        {
            FileDecl decl = new FileDecl { Label = "Stock", Pre = "STO" };
            // Part is a nested RecordDecl numbered 2 that holds Code as field 3, mirroring the
            // GROUP inside the record.
            RecordDecl part = new RecordDecl { Label = "Part", Number = 2 };
            part.Fields.Add(new FieldDecl(FieldType.STRING, "Code", 3, 3));
            decl.Record.Fields.Add(new FieldDecl(FieldType.LONG, "ID", 1, 1));
            decl.Record.Fields.Add(part);
            decl.Record.Fields.Add(new FieldDecl(FieldType.DATE_TIME, "Stamp", 8, 4));
            decl.Record.Fields.Add(new FieldDecl(FieldType.LONG, "Qty", 1, 5));
            // Fields { 3 } reaches Code inside the Part group by its field number.
            decl.Keys.Add(new KeyDecl { Label = "CodeKey", Id = 1, Fields = new[] { 3 }, Dup = true, File = decl });
            // Desc = new[] { true } marks the single key field as descending, which is the minus
            // sign in KEY(-STO:Qty).
            decl.Keys.Add(new KeyDecl { Label = "QtyKey", Id = 2, Fields = new[] { 5 }, Desc = new[] { true }, Dup = true, File = decl });
            Info = new CFileInfo(decl).m_arrFileInfo;
        }

        public StockFile(string name) : base(Info, new ClaString(name), null, null)
        {
            CodeKey = new CKey(1, this);
            QtyKey = new CKey(2, this);
        }

        public override void __CLA_Store(CGroupBuffer __buf) { RECORD.__CLA___Store(__buf); }
        public override void __CLA_Retrieve(CGroupBuffer __buf) { RECORD.__CLA___Retrieve(__buf); }
        public override CGroup __CLA_GetRecord() { return RECORD; }
    }
}
