/*
 * Hand-built implementations of the compiler's file and view declaration interfaces, so tests can
 * build CFileInfo and CViewInfo without parsing source. A FileDecl owns a RecordDecl of FieldDecl
 * entries, plus lists of keys and blobs. A ViewDecl names a primary file and its JoinDecl entries,
 * and collects in call order whatever is registered with it. Most getters return fixed values: no
 * external names, pictures, dimensions or offsets inside groups.
 */
using System.Collections;
using System.Collections.Generic;
using ClarionCompilerFile;

namespace DorbeVo.Clarion.FileIO.Tests
{
    // The declarations the compiler hands to CFileInfo and CViewInfo, written by hand.

    class FieldDecl : IASTFileField
    {
        public FieldType Type;
        public string Label;
        /// <summary>
        /// Length defaults to 1 and is also returned as the element size and the total size.
        /// </summary>
        public int Length = 1;
        /// <summary>
        /// GetOffset returns this number, so a field's offset here is the number it was given.
        /// </summary>
        public int Number;
        public int Precision;

        public FieldDecl(FieldType type, string label, int length, int number)
        {
            Type = type; Label = label; Length = length; Number = number;
        }

        /// <summary>
        /// This is implemented explicitly so the interface's GetType does not hide object.GetType
        /// on FieldDecl.
        /// </summary>
        FieldType IASTFileField.GetType() { return Type; }
        public string GetLabel() { return Label; }
        public string GetName() { return null; }
        public string GetPict() { return null; }
        public int GetLength() { return Length; }
        public int GetPrecision() { return Precision; }
        public int[] GetDim() { return null; }
        public ICollection GetFields() { return null; }
        public int GetOffset() { return Number; }
        public int GetRtlOffset() { return 0; }
        public int GetGroupOffset() { return 0; }
        public int GetElemSize() { return Length; }
        public int GetSize() { return Length; }
    }

    /// <summary>A RECORD, or a GROUP inside it.</summary>
    class RecordDecl : IASTFileField
    {
        /// <summary>
        /// Holds the child FieldDecl or nested RecordDecl entries, returned by GetFields in the
        /// order they were added.
        /// </summary>
        public ArrayList Fields = new ArrayList();
        public string Label = "RECORD";
        public int Number;

        /// <summary>
        /// A record counts as a GROUP with zero length and size. Only its Fields describe it.
        /// </summary>
        FieldType IASTFileField.GetType() { return FieldType.GROUP; }
        public string GetLabel() { return Label; }
        public string GetName() { return null; }
        public string GetPict() { return null; }
        public int GetLength() { return 0; }
        public int GetPrecision() { return 0; }
        public int[] GetDim() { return null; }
        public ICollection GetFields() { return Fields; }
        public int GetOffset() { return Number; }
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
        public bool[] Desc;
        public IASTFile File;
        /// <summary>
        /// The runtime key that RegisterKey passes on. It has to be set before a view over this key
        /// is built.
        /// </summary>
        public global::Clarion.CKey Runtime;

        public bool IsIndex() { return false; }
        public bool IsPrimary() { return Primary; }
        public bool IsOpt() { return false; }
        public bool IsDup() { return Dup; }
        public string GetLabel() { return Label; }
        public string GetName() { return null; }
        public int[] GetFields() { return Fields; }
        /// <summary>
        /// With no Desc every component is ascending: a new bool array is all false and sized from
        /// Fields, which must then be set.
        /// </summary>
        public bool[] GetSortOrderDesc() { return Desc ?? new bool[Fields.Length]; }
        public int GetId() { return Id; }
        public IASTFile GetFile() { return File; }
        public bool IsSortNoCase() { return NoCase; }
    }

    class BlobDecl : IASTFileBlob
    {
        public bool Memo;
        /// <summary>
        /// -1 is the default and is returned unchanged by GetLength.
        /// </summary>
        public int Length = -1;
        public string Label = "Photo";

        public bool IsMemo() { return Memo; }
        public int GetLength() { return Length; }
        /// <summary>
        /// A blob counts as binary exactly when it is not a memo.
        /// </summary>
        public bool IsBinary() { return !Memo; }
        public string GetLabel() { return Label; }
        public string GetName() { return null; }
    }

    class FileDecl : IASTFile
    {
        public string Label, Pre;
        public RecordDecl Record = new RecordDecl();
        public ArrayList Keys = new ArrayList();
        public ArrayList Blobs = new ArrayList();

        public string GetLabel() { return Label; }
        /// <summary>
        /// Every file here reports the TOPSPEED driver and CREATE, and none is bindable, threaded,
        /// encrypted or OEM.
        /// </summary>
        public string GetDriverName() { return "TOPSPEED"; }
        public string GetDriverString() { return null; }
        public string GetName() { return null; }
        public string GetOwner() { return null; }
        public string GetPre() { return Pre; }
        public IASTFileField GetRecord() { return Record; }
        public ICollection GetKeys() { return Keys; }
        public ICollection GetBlobs() { return Blobs; }
        public bool IsCreate() { return true; }
        public bool IsReclaim() { return false; }
        public bool IsEncrypt() { return false; }
        public bool IsBindable() { return false; }
        public bool IsThread() { return false; }
        public bool IsOem() { return false; }
    }

    class ProjectDecl : IASTViewProject
    {
        /// <summary>
        /// Never set in these declarations: each GetProj call returns a new ProjectDecl whose
        /// Fields is null.
        /// </summary>
        public int[] Fields;
        public int[] GetFields() { return Fields; }
    }

    class JoinDecl : IASTViewJoin
    {
        public KeyDecl Key;
        /// <summary>
        /// Field numbers of the primary file, matched with the key's components, as in JOIN(key,
        /// field).
        /// </summary>
        public int[] Fields;
        public IASTViewProject GetProj() { return new ProjectDecl(); }
        /// <summary>
        /// GetFile returns null, so only Key and Fields describe the join.
        /// </summary>
        public object GetFile() { return null; }
        public IASTFileKey GetKey() { return Key; }
        public int[] GetFields() { return Fields; }
        public string GetExpr() { return null; }
        public ICollection GetJoins() { return null; }
        public bool IsInner() { return false; }
    }

    /// <summary>
    /// A VIEW as the compiler describes it; RegisterFile and RegisterKey collect the runtime
    /// files and keys the generated code passes to the CView constructor.
    /// </summary>
    class ViewDecl : IASTView
    {
        /// <summary>
        /// Holds the primary file object itself, a runtime file in the tests, not a declaration.
        /// </summary>
        public object Primary;
        public string Order;
        public ArrayList Joins = new ArrayList();
        public ArrayList Files = new ArrayList();

        public object GetPrimary() { return Primary; }
        public string GetFilter() { return null; }
        public string GetOrder() { return Order; }
        public IASTViewProject GetProj() { return new ProjectDecl(); }
        public ICollection GetJoins() { return Joins; }
        public void RegisterFile(object oFile) { Files.Add(oFile); }
        /// <summary>
        /// RegisterKey stores the key's Runtime object in the same list as the files, so Files
        /// holds files and keys in the order they were registered.
        /// </summary>
        public void RegisterKey(IASTFileKey oKey) { Files.Add(((KeyDecl)oKey).Runtime); }
    }
}
