using System.Collections;
using Clarion;
using ClarionCompilerFile;

namespace DorbeVo.Clarion.Runtime.Procedures.Tests
{
    // A FILE as the compiler emits it, with the declaration it hands to CFileInfo:
    //
    //   Customer FILE,DRIVER('TOPSPEED'),PRE(CUS),CREATE
    //   IdKey      KEY(CUS:ID),PRIMARY
    //   NameKey    KEY(CUS:Name),DUP,NOCASE
    //   RECORD     RECORD
    //   ID           LONG
    //   Name         STRING(20)
    //              END
    //            END

    class FieldDecl : IASTFileField
    {
        readonly FieldType m_type;
        readonly string m_label;
        readonly int m_length, m_number;

        public FieldDecl(FieldType type, string label, int length, int number)
        {
            m_type = type; m_label = label; m_length = length; m_number = number;
        }

        FieldType IASTFileField.GetType() { return m_type; }
        public string GetLabel() { return m_label; }
        public string GetName() { return null; }
        public string GetPict() { return null; }
        public int GetLength() { return m_length; }
        public int GetPrecision() { return 0; }
        public int[] GetDim() { return null; }
        public ICollection GetFields() { return null; }
        public int GetOffset() { return m_number; }
        public int GetRtlOffset() { return 0; }
        public int GetGroupOffset() { return 0; }
        public int GetElemSize() { return m_length; }
        public int GetSize() { return m_length; }
    }

    class RecordDecl : IASTFileField
    {
        public ArrayList Fields = new ArrayList();

        FieldType IASTFileField.GetType() { return FieldType.GROUP; }
        public string GetLabel() { return "RECORD"; }
        public string GetName() { return null; }
        public string GetPict() { return null; }
        public int GetLength() { return 0; }
        public int GetPrecision() { return 0; }
        public int[] GetDim() { return null; }
        public ICollection GetFields() { return Fields; }
        public int GetOffset() { return 0; }
        public int GetRtlOffset() { return 0; }
        public int GetGroupOffset() { return 0; }
        public int GetElemSize() { return 0; }
        public int GetSize() { return 0; }
    }

    class KeyDecl : IASTFileKey
    {
        public string Label;
        public int Id;
        public int[] Fields;
        public bool Dup, Primary, NoCase;
        public IASTFile File;

        public bool IsIndex() { return false; }
        public bool IsPrimary() { return Primary; }
        public bool IsOpt() { return false; }
        public bool IsDup() { return Dup; }
        public string GetLabel() { return Label; }
        public string GetName() { return null; }
        public int[] GetFields() { return Fields; }
        public bool[] GetSortOrderDesc() { return new bool[Fields.Length]; }
        public int GetId() { return Id; }
        public IASTFile GetFile() { return File; }
        public bool IsSortNoCase() { return NoCase; }
    }

    class FileDecl : IASTFile
    {
        public string Label, Pre;
        public RecordDecl Record = new RecordDecl();
        public ArrayList Keys = new ArrayList();

        public string GetLabel() { return Label; }
        public string GetDriverName() { return "TOPSPEED"; }
        public string GetDriverString() { return null; }
        public string GetName() { return null; }
        public string GetOwner() { return null; }
        public string GetPre() { return Pre; }
        public IASTFileField GetRecord() { return Record; }
        public ICollection GetKeys() { return Keys; }
        public ICollection GetBlobs() { return new ArrayList(); }
        public bool IsCreate() { return true; }
        public bool IsReclaim() { return false; }
        public bool IsEncrypt() { return false; }
        public bool IsBindable() { return false; }
        public bool IsThread() { return false; }
        public bool IsOem() { return false; }
    }

    class CustomerRecord : CGroup, IClaClass
    {
        public static string[] __CLA____FldNames = new string[] { "ID", "Name" };
        public static Hashtable __CLA____FldExtNames = new Hashtable();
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

    class CustomerFile : CFile
    {
        static byte[] Info;

        public CustomerRecord RECORD = new CustomerRecord();
        public CKey IdKey;
        public CKey NameKey;

        static CustomerFile()
        {
            FileDecl decl = new FileDecl { Label = "Customer", Pre = "CUS" };
            decl.Record.Fields.Add(new FieldDecl(FieldType.LONG, "ID", 1, 1));
            decl.Record.Fields.Add(new FieldDecl(FieldType.STRING, "Name", 20, 2));
            decl.Keys.Add(new KeyDecl { Label = "IdKey", Id = 1, Fields = new[] { 1 }, Primary = true, File = decl });
            decl.Keys.Add(new KeyDecl { Label = "NameKey", Id = 2, Fields = new[] { 2 }, Dup = true, NoCase = true, File = decl });
            Info = new CFileInfo(decl).m_arrFileInfo;
        }

        public CustomerFile(string name) : base(Info, new ClaString(name), null, null)
        {
            IdKey = new CKey(1, this);
            NameKey = new CKey(2, this);
            RECORD.__CLA____File = this;
        }

        public override void __CLA_Store(CGroupBuffer __buf) { RECORD.__CLA___Store(__buf); }
        public override void __CLA_Retrieve(CGroupBuffer __buf) { RECORD.__CLA___Retrieve(__buf); }
        public override CGroup __CLA_GetRecord() { return RECORD; }
    }
}
