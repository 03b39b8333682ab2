// Stands in for the native ASL library's file-driver registry (the C++/CLI half of Clarion.ASL over the
// native runtime, not in the tree): a managed table of the drivers this build can use and what
// each allows, answering the same questions IASLFileDriver asks. TOPSPEED is the driver the
// runtime's managed file driver (stubs/ClarionDrv) stores FILEs with; ASCII is a plain text file
// without keys or memos.
using System;
using System.Collections.Generic;
using ClarionCompilerFile;
using KeyType = DorbeVo.DataDictionary.Design.KeyType;

namespace Clarion.ASL
{
    /// <summary>One driver's capabilities, from the table below.</summary>
    public class ManagedFileDriver : IASLFileDriver
    {
        internal ManagedFileDriver(string name, string description, string extensions, FieldType[] types,
            KeyType[] keyTypes, KeyAttribute[] keyAttributes, FileAttribute[] fileAttributes,
            short maxKeys, short maxMemos, uint maxRecordLength, uint maxDims)
        {
            Name = name;
            Description = description;
            Extensions = extensions;
            this.types = types;
            this.keyTypes = keyTypes;
            this.keyAttributes = keyAttributes;
            this.fileAttributes = fileAttributes;
            MaxKeys = maxKeys;
            MaxMemos = maxMemos;
            MaxRecordLength = maxRecordLength;
            MaxDims = maxDims;
        }

        readonly FieldType[] types;
        readonly KeyType[] keyTypes;
        readonly KeyAttribute[] keyAttributes;
        readonly FileAttribute[] fileAttributes;

        public string Name { get; private set; }
        public string Description { get; private set; }
        public string Extensions { get; private set; }
        public string ExtensionName { get { return Name + " files"; } }
        public string Id { get { return Name; } }
        public string DLLName { get { return "ClarionDrv"; } }
        public string LibName { get { return "ClarionDrv"; } }
        public string DSI { get { return ""; } }
        public bool CanImport { get { return false; } }
        public bool HasDriverStringBuilder { get { return false; } }
        public bool ShowDriverStringDialog(ref string driverString) { return false; }
        public bool IsSQLDriver { get { return Supports(FileAttribute.SQL); } }
        public short MaxKeys { get; private set; }
        public short MaxMemos { get; private set; }
        public bool SupportsBinaryMemos { get { return MaxMemos > 0; } }
        public uint MaxRecordLength { get; private set; }
        public uint MaxDims { get; private set; }

        public bool Supports(FieldType type) { return Array.IndexOf(types, type) >= 0; }
        public bool Supports(KeyType type) { return Array.IndexOf(keyTypes, type) >= 0; }
        public bool Supports(KeyType type, KeyAttribute attr) { return Supports(type) && Array.IndexOf(keyAttributes, attr) >= 0; }
        public bool Supports(FileAttribute attr) { return Array.IndexOf(fileAttributes, attr) >= 0; }
        public KeyAttribute[] GetSupportedAttributes(KeyType type) { return Supports(type) ? (KeyAttribute[])keyAttributes.Clone() : new KeyAttribute[0]; }
        public FileAttribute[] GetSupportedAttributes() { return (FileAttribute[])fileAttributes.Clone(); }
        public KeyType[] GetSupportedKeyTypes() { return (KeyType[])keyTypes.Clone(); }
        public FieldType[] GetSupportedDataTypes() { return (FieldType[])types.Clone(); }

        /// <summary>Largest size a field of the type may have, 0 where the type is not allowed.</summary>
        public int MaxSize(FieldType type)
        {
            if (!Supports(type))
                return 0;
            switch (type)
            {
                case FieldType.DECIMAL:
                case FieldType.PDECIMAL:
                    return 31;
                case FieldType.STRING:
                case FieldType.CSTRING:
                case FieldType.PSTRING:
                case FieldType.ASTRING:
                case FieldType.BSTRING:
                    return (int)MaxRecordLength;
                default:
                    return 8;
            }
        }

        public override string ToString() { return Name; }

        public void Dispose() { }
    }

    public class FileDriverRegistry
    {
        static readonly FieldType[] allTypes = {
            FieldType.BYTE, FieldType.SHORT, FieldType.USHORT, FieldType.DATE, FieldType.TIME, FieldType.LONG,
            FieldType.ULONG, FieldType.SREAL, FieldType.REAL, FieldType.DECIMAL, FieldType.PDECIMAL,
            FieldType.STRING, FieldType.CSTRING, FieldType.PSTRING, FieldType.MEMO, FieldType.GROUP, FieldType.BLOB };

        static readonly Dictionary<string, IASLFileDriver> drivers = new Dictionary<string, IASLFileDriver>(StringComparer.OrdinalIgnoreCase)
        {
            { "TOPSPEED", new ManagedFileDriver("TOPSPEED", "TopSpeed files (managed driver)", "*.tps", allTypes,
                new[] { KeyType.Key, KeyType.Index, KeyType.DynamicIndex },
                new[] { KeyAttribute.Descending, KeyAttribute.Ascending, KeyAttribute.MixedOrder, KeyAttribute.Unique, KeyAttribute.Case, KeyAttribute.Nulls, KeyAttribute.Primary, KeyAttribute.AutoNumber },
                new[] { FileAttribute.Create, FileAttribute.Owner, FileAttribute.Encrypt, FileAttribute.OEM, FileAttribute.Locale },
                240, 255, 65520, 255) },
            { "ASCII", new ManagedFileDriver("ASCII", "Text files, one record a line", "*.txt",
                new[] { FieldType.STRING, FieldType.GROUP },
                new KeyType[0], new KeyAttribute[0],
                new[] { FileAttribute.Create, FileAttribute.OEM },
                0, 0, 65520, 0) },
        };

        /// <summary>The registered driver of that name (any case), or null.</summary>
        public static IASLFileDriver GetFileDriver(string name)
        {
            IASLFileDriver d;
            return name != null && drivers.TryGetValue(name, out d) ? d : null;
        }
    }

    /// <summary>The driver answer for a name no driver is registered under: allows nothing.</summary>
    public class NullFileDriver
    {
        static readonly IASLFileDriver nullDriver = new ManagedFileDriver("", "", "", new FieldType[0],
            new KeyType[0], new KeyAttribute[0], new FileAttribute[0], 0, 0, 0, 0);

        public static IASLFileDriver NullDriver
        {
            get { return nullDriver; }
        }
    }

    public partial class Commands
    {
        /// <summary>The managed runtime needs no per-thread registration.</summary>
        public static void AttachToClarion()
        {
        }
    }
}
