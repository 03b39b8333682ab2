using System;
using Clarion.RTL.Resources;
using Clarion.RefWraps;

internal static class RevisionClass
{
    public const string Version = "10.0";
    public const string FilePostFix = "100";
    /// <summary>
    /// Tied to Version, so changing Version also changes FileVersion and SVRevision.
    /// </summary>
    public const string FileVersion = Version;
    public const string NetVersion = "4.0";
    public const string Ver = "la";
    public const string NetVer = "40";
    public const string NetBuild = "0";
    public const string Revision = "12799";
    internal const int CurYear = 2016;
    public const string SVCopyright = "(c) 2001-2016 DorbeVo";

    /// <summary>
    /// Built from Version and Revision by compile-time concatenation, giving "10.0.0.0.12799".
    /// </summary>
    public const string SVRevision = Version + ".0.0." + Revision;
}

namespace Clarion
{
    /// <summary>
    /// Raw .Net types supported by Clarion
    /// </summary>
    public enum EClaType
    {
        CT_CLADECIMAL = 0,
        CT_PDECIMAL,
        CT_ASTRING,
        CT_CLASTRING,
        CT_CSTRING,
        CT_PSTRING,
        CT_BFLOAT4,
        CT_BFLOAT8,
        // Plain integer kinds, numbered after CT_BFLOAT8.
        Byte,
        SByte,
        Int16,
        UInt16,
        Int32,
        UInt32,
        Int64,
        UInt64,
        // Other names of the raw types above.
        CDECIMAL = CT_CLADECIMAL,
        CPDECIMAL = CT_PDECIMAL,
        CSTRING = CT_CLASTRING,
        String = CT_CLASTRING,
        CCSTRING = CT_CSTRING,
        Cstring = CT_CSTRING,
        CString = CT_CSTRING,
        CPSTRING = CT_PSTRING,
        CBFLOAT4 = CT_BFLOAT4,
        CBFLOAT8 = CT_BFLOAT8,
        CGROUP = CT_NONE,
        /// <summary>
        /// Set apart from the numbered raw types so new types can follow CT_BFLOAT8 without
        /// reaching it.
        /// </summary>
        CT_NONE = 500
    };
    /// <summary>
    /// Significant primary types
    /// </summary>
    public enum EClassType
    {
        CT_GROUP = 0,
        CT_QUEUE,
        CT_FILE
    };
    /// <summary>
    /// Parameter Types
    /// </summary>
    [Flags]
    public enum EParamType : int
    {
        /// <summary>
        /// The low values form a plain code rather than separate bits, since PT_QUEST equals PT_ANY
        /// | PT_ANYREF; only PT_OPTIONAL is a distinct bit to combine with them.
        /// </summary>
        PT_ANY = 0x0001,        // Any non-reference
        PT_ANYREF = 0x0002,        // Any reference
        PT_QUEST = 0x0003,       // Untyped variable
        PT_QUESTREF = 0x0004,       // Untyped variable reference
        PT_CLASTRINGBYVAL = 0x0005,

        /// <summary>
        /// Combine with one of the codes above, e.g. PT_ANY | PT_OPTIONAL gives 0x0011.
        /// </summary>
        PT_OPTIONAL = 0x0010,        // Optional argument

        // Other names of the codes above.
        ET_ANY = PT_ANY,
        AsAny = PT_ANY,
        AnyRef = PT_ANYREF,
        AsAnyRef = PT_ANYREF,
        STRING = PT_CLASTRINGBYVAL,
        AsString = PT_CLASTRINGBYVAL,
        Optional = PT_OPTIONAL,
        // Codes with no PT_ name.
        AsCstring = 0x0006,         // CSTRING by value
        CString = AsCstring,
        AsCstringRef = 0x0007,      // CSTRING by reference
        StringRef = 0x0008,         // STRING by reference
        Ref = 0x0009,               // plain value by reference
        Value = 0x000A,             // plain value by value
        eParamOut = 0x000B,         // output argument
    };
    /// <summary>
    /// Parameter Value Type
    /// </summary>
    [Flags]
    public enum EFieldValueType
    {
        /// <summary>
        /// FT_REF is zero, so it is the default value and cannot be tested with HasFlag.
        /// </summary>
        FT_REF = 0,
        FT_VALUE = 0x0001,
        FT_ELEMVALUE = 0x0002,

        // Other names: a field held by value.
        VALUE = FT_VALUE,
        ChildFirst = FT_VALUE,
        Victim = FT_VALUE,
        Constant = FT_VALUE,
        BrowseState = FT_VALUE,
        // A field held by reference.
        Reference = FT_REF,
        CLASS = FT_REF,
        // Arrays: whether the array and its elements are held by value.
        ValueType = FT_VALUE | FT_ELEMVALUE,
        ARRAY = FT_VALUE | FT_ELEMVALUE,
        ArrayReference = FT_ELEMVALUE,
        SIMPLE = FT_ELEMVALUE,
        ElementReference = FT_VALUE,
        CLASSX = FT_VALUE,
    }
    /// <summary>
    /// Method that compares items in a queue
    /// </summary>
	public delegate int QueCompareFunc(object grp1, object grp2);
}

namespace Clarion
{

    /// <summary>
    /// Extension of INotifyPropertyChanged supporting Clarion variable references
    /// </summary>
    public interface IClaNotifyPropertyChanged : System.ComponentModel.INotifyPropertyChanged
    {
        void OnPropertyChanged(string name);
    }
    /// <summary>
    /// A Clarion record that can be placed into a queue.
    /// </summary>
    public interface IQRecord
    {
        /// <summary>
        /// nFld selects the field used for the comparison.
        /// </summary>
        int __CLA___Compare(IQRecord rec, int nFld);
        IQRecord __CLA___Clone();
        void __CLA___CopyFrom(IQRecord rec);

        void __CLA___SetAuxKey(int key);
        int __CLA___GetAuxKey();
    }
    public interface ISubstitutable
    {
        void Substitute(string val);
    }

    /// <summary>
    /// Interface that allows subscribers to listen for property changes of a source.
    /// </summary>
    public interface IPropSubscriber
    {
        void Subscribe(System.ComponentModel.INotifyPropertyChanged src);
    }
}

namespace Clarion.RefWraps
{
    public interface IClassWrapper
    {
        object GetTarget();
    }

    /// <summary>
    /// Represents a variable of any type.
    /// Emulator for REFERENCE data type.
    /// </summary>
    public interface IClaReference
    {
        object Value { get; set; }
        Type RefType { get; }
        bool RefEqual(IClaReference refVar);
    }

    /// <summary>
    /// Represents an array.
    /// </summary>
    public interface IArrayWrapper
    {
        long[] __GetIndices();
        Array __GetArray();
        int __GetArrayOffset();
        object __GetTarget();
    }

    public interface IClaFieldReference
    {
        object __GetTarget();
        int __GetIndex();
        int __GetGroupIndex();
    }
}
