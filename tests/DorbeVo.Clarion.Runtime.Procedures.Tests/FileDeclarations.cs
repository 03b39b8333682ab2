/*
 * These hand-built classes match what the compiler emits for a FILE. CustomerFile turns the
 * declaration into CFileInfo's byte array once, in its static constructor, and hands it to the
 * CFile base. Each instance then creates its keys by number and links its RECORD back to itself.
 * Data moves through the record's Store and Retrieve, which pack ID and Name into a CGroupBuffer
 * at fixed offsets.
 */
using System.Collections;
using Clarion;
using ClarionCompilerFile;
using DorbeVo.Clarion.FileIO.Tests;

namespace DorbeVo.Clarion.Runtime.Procedures.Tests
{
    // A FILE as the compiler emits it, with the declaration it hands to CFileInfo (the
    // declaration classes of the file layer's tests):
    //
    //   Customer FILE,DRIVER('TOPSPEED'),PRE(CUS),CREATE
    //   IdKey      KEY(CUS:ID),PRIMARY
    //   NameKey    KEY(CUS:Name),DUP,NOCASE
    //   RECORD     RECORD
    //   ID           LONG
    //   Name         STRING(20)
    //              END
    //            END

    class CustomerRecord : CGroup, IClaClass
    {
        public static string[] __CLA____FldNames = new string[] { "ID", "Name" };
        public static Hashtable __CLA____FldExtNames = new Hashtable();
        /// <summary>
        /// Left null until CustomerFile's constructor sets it, so __CLA____GetFile returns null for
        /// a record made on its own.
        /// </summary>
        public CFile __CLA____File;
        [ClaOffset(1)]
        [ClaType(EClaType.Int32)]
        public int ID;
        [ClaOffset(2)]
        [ClaType(EClaType.String)]
        [FieldValueType(EFieldValueType.ChildFirst)]
        public ClaString Name = new ClaString(20);

        public override CFile __CLA____GetFile() { return __CLA____File; }

        public override void __CLA___Store(CGroupBuffer __buf)
        {
            // ID is a 4-byte LONG at offset 0, so Name starts at 4; Retrieve and __CLA___GetSize
            // use the same layout.
            __buf.SetSystem_Int32(ID, 0);
            __buf.SetClarion_ClaString(Name, 4);
        }

        public override void __CLA___Retrieve(CGroupBuffer __buf)
        {
            __buf.GetSystem_Int32(ref ID, 0);
            __buf.GetClarion_ClaString(Name, 4);
        }

        public override int __CLA___GetSize() { return 4 + Name.GetBufferSize(); }
    }

    // A GROUP in a RECORD as the compiler emits it: the group is the field __CLA_CVar_<label>.
    class AddressGroup : CGroup
    {
        public int Zip;
    }

    class CustomerWithAddress : CGroup
    {
        public int ID;
        [FieldValueType(EFieldValueType.ChildFirst)]
        public AddressGroup __CLA_CVar_Address = new AddressGroup();
    }

    class CustomerFile : CFile
    {
        /// <summary>
        /// Built once in the static constructor and shared by every CustomerFile.
        /// </summary>
        static byte[] Info;

        public CustomerRecord RECORD = new CustomerRecord();
        public CKey IdKey;
        public CKey NameKey;

        static CustomerFile()
        {
            FileDecl decl = new FileDecl { Label = "Customer", Pre = "CUS" };
            decl.Record.Fields.Add(new FieldDecl(FieldType.LONG, "ID", 1, 1));
            decl.Record.Fields.Add(new FieldDecl(FieldType.STRING, "Name", 20, 2));
            // Key numbers 1 and 2 are the ones the instance constructor passes to CKey.
            decl.Keys.Add(new KeyDecl { Label = "IdKey", Id = 1, Fields = new[] { 1 }, Primary = true, File = decl });
            decl.Keys.Add(new KeyDecl { Label = "NameKey", Id = 2, Fields = new[] { 2 }, Dup = true, NoCase = true, File = decl });
            Info = new CFileInfo(decl).m_arrFileInfo;
        }

        public CustomerFile(string name) : base(Info, new ClaString(name), null, null)
        {
            IdKey = new CKey(1, this);
            NameKey = new CKey(2, this);
            // Without this link the record could not report its file.
            RECORD.__CLA____File = this;
        }

        public override void __CLA_Store(CGroupBuffer __buf) { RECORD.__CLA___Store(__buf); }
        public override void __CLA_Retrieve(CGroupBuffer __buf) { RECORD.__CLA___Retrieve(__buf); }
        public override CGroup __CLA_GetRecord() { return RECORD; }
    }
}
