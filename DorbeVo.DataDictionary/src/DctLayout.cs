/*
 * Maps record classes onto the runtime's FILE and GROUP machinery by reflection. DctGroup collects
 * its public fields marked ClaOffset, sorts them by that number, and packs them one after another
 * into a CGroupBuffer, with inner groups placed inline through recursion. GetSize, Store and
 * Retrieve all walk that one order, so their offsets agree. DctFile builds, once per record type,
 * a declaration of the flattened fields and the keys, turns it into the file info its CFile base
 * takes, and points the record back at the file. Key field labels are resolved against the same
 * flattened order.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using Clarion;
using ClarionCompilerFile;

namespace DorbeVo.DataDictionary
{
    /// <summary>
    /// A group of a dictionary table's record. Its fields are the public instance fields marked
    /// ClaOffset, laid out in that order: BYTE, SHORT, USHORT, LONG, ULONG, REAL, DATE, TIME, STRING (a ClaString
    /// of fixed length), a BYTE for a bool, and inner groups inline.
    /// </summary>
    public abstract class DctGroup : CGroup, IClaClass
    {
        // kept by CLEAR, as the runtime's own fields are
        internal CFile __CLA____File;

        /// <summary>
        /// Returns the file that DctFile's constructor linked to its record; that constructor links
        /// only the record itself, so an inner group keeps null here.
        /// </summary>
        public override CFile __CLA____GetFile()
        {
            return __CLA____File;
        }

        /// <summary>
        /// The returned order is the byte layout: fields sort by their ClaOffset number, not by
        /// declaration order, and anything without the attribute, such as the string properties, is
        /// left out. Reflection runs again on every call. The numbers must be distinct within a
        /// class, since List.Sort is not stable and equal numbers would get no fixed order.
        /// </summary>
        internal static FieldInfo[] FieldsOf(Type t)
        {
            List<FieldInfo> l = new List<FieldInfo>();
            foreach (FieldInfo f in t.GetFields(BindingFlags.Public | BindingFlags.Instance))
                if (f.IsDefined(typeof(ClaOffsetAttribute), true))
                    l.Add(f);
            l.Sort(delegate(FieldInfo a, FieldInfo b) { return Offset(a).CompareTo(Offset(b)); });
            return l.ToArray();
        }

        static int Offset(FieldInfo f)
        {
            // Index 0 always exists here, because FieldsOf passes only fields it has already found
            // the attribute on, with the same inherit flag as its IsDefined check.
            return ((ClaOffsetAttribute)f.GetCustomAttributes(typeof(ClaOffsetAttribute), true)[0]).Offset;
        }

        internal static int SizeOf(FieldInfo f, object owner)
        {
            // Sizes follow the stored widths: bool takes a single byte like BYTE, and ClaDate and
            // ClaTime take four like LONG. A string or inner group is measured from the instance
            // held in owner, so owner's field must already hold one. A type outside this list
            // throws NotSupportedException carrying its name. Example: a TableAttributesGroup
            // field, six bytes, returns 6.
            Type t = f.FieldType;
            if (t == typeof(byte) || t == typeof(bool)) return 1;
            if (t == typeof(short) || t == typeof(ushort)) return 2;
            if (t == typeof(int) || t == typeof(uint) || t == typeof(ClaDate) || t == typeof(ClaTime)) return 4;
            if (t == typeof(double)) return 8;
            if (t == typeof(ClaString)) return ((ClaString)f.GetValue(owner)).GetBufferSize();
            if (typeof(DctGroup).IsAssignableFrom(t)) return ((DctGroup)f.GetValue(owner)).__CLA___GetSize();
            throw new NotSupportedException(t.FullName);
        }

        public override int __CLA___GetSize()
        {
            // Sum of the field sizes, recursing into inner groups. For example, six BYTE fields
            // give 6, and a DATE, a TIME and four strings give 8 plus the four string buffer
            // sizes.
            int size = 0;
            foreach (FieldInfo f in FieldsOf(GetType()))
                size += SizeOf(f, this);
            return size;
        }

        public override void __CLA___Store(CGroupBuffer buf)
        {
            // A group handled on its own starts at offset 0. As an inner group it is placed
            // instead by its parent's internal Store, which passes the running offset.
            Store(buf, 0);
        }

        public override void __CLA___Retrieve(CGroupBuffer buf)
        {
            Retrieve(buf, 0);
        }

        /// <summary>
        /// Writes each field at the running offset and returns the offset just past the group,
        /// which is how a parent continues after an inner group. A bool goes out as 1 or 0, and
        /// ClaDate and ClaTime as their int value. Example: six BYTE fields started at 10 fill
        /// bytes 10 to 15 and return 16.
        /// </summary>
        internal int Store(CGroupBuffer buf, int offset)
        {
            foreach (FieldInfo f in FieldsOf(GetType()))
            {
                object v = f.GetValue(this);
                Type t = f.FieldType;
                if (t == typeof(byte)) buf.SetSystem_Byte((byte)v, offset);
                else if (t == typeof(bool)) buf.SetSystem_Byte((bool)v ? (byte)1 : (byte)0, offset);
                else if (t == typeof(short)) buf.SetSystem_Int16((short)v, offset);
                else if (t == typeof(ushort)) buf.SetSystem_UInt16((ushort)v, offset);
                else if (t == typeof(int)) buf.SetSystem_Int32((int)v, offset);
                else if (t == typeof(uint)) buf.SetSystem_UInt32((uint)v, offset);
                else if (t == typeof(double)) buf.SetSystem_Double((double)v, offset);
                else if (t == typeof(ClaDate)) buf.SetSystem_Int32((int)(ClaDate)v, offset);
                else if (t == typeof(ClaTime)) buf.SetSystem_Int32((int)(ClaTime)v, offset);
                else if (t == typeof(ClaString)) buf.SetClarion_ClaString((ClaString)v, offset);
                else { offset = ((DctGroup)v).Store(buf, offset); continue; }
                // Any type not matched above is taken to be an inner group. That branch advances
                // the offset itself by recursion, so continue skips this add. Every other field
                // moves on by the same SizeOf that GetSize sums, which keeps the two in step.
                offset += SizeOf(f, this);
            }
            return offset;
        }

        /// <summary>
        /// Mirrors Store over the same order and widths. Numbers are boxed back into the fields,
        /// any nonzero byte becomes true for a bool, and date and time are rebuilt from their int.
        /// A string is read into the instance the field already holds rather than replaced, so its
        /// property keeps returning the same object.
        /// </summary>
        internal int Retrieve(CGroupBuffer buf, int offset)
        {
            foreach (FieldInfo f in FieldsOf(GetType()))
            {
                Type t = f.FieldType;
                if (t == typeof(byte)) { byte v = 0; buf.GetSystem_Byte(ref v, offset); f.SetValue(this, v); }
                else if (t == typeof(bool)) { byte v = 0; buf.GetSystem_Byte(ref v, offset); f.SetValue(this, v != 0); }
                else if (t == typeof(short)) { short v = 0; buf.GetSystem_Int16(ref v, offset); f.SetValue(this, v); }
                else if (t == typeof(ushort)) { ushort v = 0; buf.GetSystem_UInt16(ref v, offset); f.SetValue(this, v); }
                else if (t == typeof(int)) { int v = 0; buf.GetSystem_Int32(ref v, offset); f.SetValue(this, v); }
                else if (t == typeof(uint)) { uint v = 0; buf.GetSystem_UInt32(ref v, offset); f.SetValue(this, v); }
                else if (t == typeof(double)) { double v = 0; buf.GetSystem_Double(ref v, offset); f.SetValue(this, v); }
                else if (t == typeof(ClaDate)) { int v = 0; buf.GetSystem_Int32(ref v, offset); f.SetValue(this, new ClaDate(v)); }
                else if (t == typeof(ClaTime)) { int v = 0; buf.GetSystem_Int32(ref v, offset); f.SetValue(this, new ClaTime(v)); }
                else if (t == typeof(ClaString)) buf.GetClarion_ClaString((ClaString)f.GetValue(this), offset);
                else { offset = ((DctGroup)f.GetValue(this)).Retrieve(buf, offset); continue; }
                offset += SizeOf(f, this);
            }
            // Called once per group after all its fields are read; inner groups have already made
            // their own call during the recursion.
            OnPropertyChanged();
            return offset;
        }

        /// <summary>A copy whose strings and inner groups are its own.</summary>
        public override CGroup __CLA____Clone()
        {
            // After the base copy, each string and inner group in the copy is replaced by a clone
            // of its own, with inner groups cloning recursively. A null field value is skipped by
            // the is checks.
            DctGroup copy = (DctGroup)base.__CLA____Clone();
            foreach (FieldInfo f in FieldsOf(GetType()))
            {
                object v = f.GetValue(this);
                if (v is ClaString)
                    f.SetValue(copy, ((ClaString)v).Clone());
                else if (v is DctGroup)
                    f.SetValue(copy, ((DctGroup)v).__CLA____Clone());
            }
            return copy;
        }

        /// <summary>The group assigned from another (a = b in the language).</summary>
        public void __CLA_CopyFrom(object grpFrom)
        {
            ___CLA_CopyFrom(grpFrom);
        }

        public override void ___CLA_CopyFrom(object grpFrom)
        {
            // Copies field by field only when the source is a DctGroup of exactly this runtime
            // type. Anything else, including null or a group of another type, goes to the base
            // assignment. Strings are assigned into this group's existing buffers and inner groups
            // copy recursively, so this group keeps its own string and group instances and its
            // layout sizes stay as they were.
            DctGroup from = grpFrom as DctGroup;
            if (from == null || from.GetType() != GetType())
            {
                base.___CLA_CopyFrom(grpFrom);
                return;
            }
            foreach (FieldInfo f in FieldsOf(GetType()))
            {
                object v = f.GetValue(from);
                if (v is ClaString)
                    ((ClaString)f.GetValue(this)).AssignString((ClaString)v);
                else if (v is DctGroup)
                    ((DctGroup)f.GetValue(this)).___CLA_CopyFrom(v);
                else
                    f.SetValue(this, v);
            }
        }
    }

    /// <summary>
    /// A dictionary table: a FILE of the TOPSPEED driver whose layout is read from its record
    /// class, with keys named by their fields (inner group fields count in the order they stand).
    /// </summary>
    public abstract class DctFile : CFile
    {
        /// <summary>One key: its label, DUP or not, and the labels of its fields.</summary>
        protected internal class KeySpec
        {
            public readonly string Label;
            public readonly bool Dup;
            public readonly string[] Fields;

            /// <summary>
            /// Fields holds labels as AddFields derives them, that is, property names such as
            /// IdTable for the field _idTable, and their order is the key's order. Dup is passed
            /// through as the key's DUP flag.
            /// </summary>
            public KeySpec(string label, bool dup, params string[] fields)
            {
                Label = label;
                Dup = dup;
                Fields = fields;
            }
        }

        /// <summary>
        /// Descriptions are cached per record type for the whole process and guarded by the lock in
        /// Describe. The label and keys count only on the first construction of a type; later
        /// instances of that type reuse the bytes built then.
        /// </summary>
        static readonly Dictionary<Type, byte[]> infos = new Dictionary<Type, byte[]>();

        readonly DctGroup record;

        /// <summary>
        /// Describe runs in the base call, before this body, so the record passed must already hold
        /// its string and inner group instances for sizing. Linking the record back to this file
        /// lets __CLA____GetFile return it.
        /// </summary>
        protected DctFile(string label, DctGroup record, params KeySpec[] keys)
            : base(Describe(label, record, keys), null, null, null)
        {
            this.record = record;
            record.__CLA____File = this;
        }

        /// <summary>The key of that number (1 for the first key given).</summary>
        protected CKey Key(int number)
        {
            // Numbers run from 1 upward in the order the keys were passed to the constructor,
            // matching the id Describe gives each KeyDecl. A new CKey is made on each call.
            return new CKey(number, this);
        }

        public override void __CLA_Store(CGroupBuffer buf)
        {
            // The record always sits at offset 0 of the buffer, with its inner groups following
            // inline.
            record.Store(buf, 0);
        }

        public override void __CLA_Retrieve(CGroupBuffer buf)
        {
            record.Retrieve(buf, 0);
        }

        public override CGroup __CLA_GetRecord()
        {
            return record;
        }

        /// <summary>
        /// Builds the declaration the compiler would produce: first the flattened fields, then each
        /// key, with its field numbers looked up in the flattened label list. The lock spans both
        /// the lookup and the build, so concurrent constructions of one type build it once. Example
        /// for Tables: IdTable is 1, C6Ident 2, Usage 3 and Name 4, so ByName becomes fields 3 and
        /// 4.
        /// </summary>
        static byte[] Describe(string label, DctGroup record, KeySpec[] keys)
        {
            lock (infos)
            {
                byte[] info;
                if (infos.TryGetValue(record.GetType(), out info))
                    return info;
                FileDecl decl = new FileDecl(label);
                List<string> labels = new List<string>();
                AddFields(decl.Record, record, labels);
                for (int i = 0; i < keys.Length; i++)
                {
                    int[] numbers = new int[keys[i].Fields.Length];
                    for (int j = 0; j < numbers.Length; j++)
                    {
                        // IndexOf gives -1 for a missing label, which the +1 turns into 0 for the
                        // check below to report. With two equal labels, the first one wins.
                        numbers[j] = labels.IndexOf(keys[i].Fields[j]) + 1;
                        if (numbers[j] == 0)
                            throw new ArgumentException(label + " has no field " + keys[i].Fields[j]);
                    }
                    // Key ids are 1-based in argument order, the same numbers Key(int) expects.
                    decl.Keys.Add(new KeyDecl(keys[i].Label, i + 1, numbers, keys[i].Dup, decl));
                }
                // Only the byte form of the file info is kept, and that is what the base
                // constructor receives.
                info = new CFileInfo(decl).m_arrFileInfo;
                infos[record.GetType()] = info;
                return info;
            }
        }

        /// <summary>
        /// Flattens the record: an inner group's fields are appended where the group stands, with
        /// no entry for the group itself, so labels and field numbers count only leaf fields. Types
        /// not listed, bool included, fall to BYTE. Strings declare their buffer size as their
        /// length, and all other fields declare 1. The number given is the label's 1-based
        /// position; for example, Create in Tables' TableAttributes is 13.
        /// </summary>
        static void AddFields(RecordDecl target, DctGroup group, List<string> labels)
        {
            foreach (FieldInfo f in DctGroup.FieldsOf(group.GetType()))
            {
                object v = f.GetValue(group);
                if (v is DctGroup)
                {
                    AddFields(target, (DctGroup)v, labels);
                    continue;
                }
                Type t = f.FieldType;
                FieldType type = t == typeof(ClaString) ? FieldType.STRING
                    : t == typeof(short) ? FieldType.SHORT
                    : t == typeof(ushort) ? FieldType.USHORT
                    : t == typeof(int) ? FieldType.LONG
                    : t == typeof(uint) ? FieldType.ULONG
                    : t == typeof(double) ? FieldType.REAL
                    : t == typeof(ClaDate) ? FieldType.DATE
                    : t == typeof(ClaTime) ? FieldType.TIME
                    : FieldType.BYTE;
                // a string's buffer field _name stands for its property Name
                string label = f.Name.StartsWith("_") ? char.ToUpperInvariant(f.Name[1]) + f.Name.Substring(2) : f.Name;
                // Example: _idTable gives IdTable, while a field with no leading underscore keeps
                // its name as it is, lowercase included, such as seed.
                labels.Add(label);
                target.Fields.Add(new FieldDecl(type, label, t == typeof(ClaString) ? DctGroup.SizeOf(f, group) : 1, labels.Count));
            }
        }

        // The declarations CFileInfo reads, as the compiler would hand them over.
        class FieldDecl : IASTFileField
        {
            /// <summary>
            /// Only type, label, length and number carry data; every other member answers null or
            /// 0, as for a plain field without a name, picture or dimensions.
            /// </summary>
            readonly FieldType type;
            readonly string label;
            readonly int length, number;

            public FieldDecl(FieldType type, string label, int length, int number)
            {
                this.type = type; this.label = label; this.length = length; this.number = number;
            }

            /// <summary>
            /// Implemented explicitly, since a public GetType would hide object.GetType.
            /// </summary>
            FieldType IASTFileField.GetType() { return type; }
            public string GetLabel() { return label; }
            public string GetName() { return null; }
            public string GetPict() { return null; }
            public int GetLength() { return length; }
            public int GetPrecision() { return 0; }
            public int[] GetDim() { return null; }
            public ICollection GetFields() { return null; }
            /// <summary>
            /// The offset answered is the field's 1-based number from AddFields, not a byte
            /// position.
            /// </summary>
            public int GetOffset() { return number; }
            public int GetRtlOffset() { return 0; }
            public int GetGroupOffset() { return 0; }
            public int GetElemSize() { return length; }
            public int GetSize() { return length; }
        }

        class RecordDecl : IASTFileField
        {
            /// <summary>
            /// Filled by AddFields with flat FieldDecl entries only; no nested group appears in it.
            /// </summary>
            public readonly ArrayList Fields = new ArrayList();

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
            readonly string label;
            readonly int id;
            readonly int[] fields;
            readonly bool dup;
            readonly IASTFile file;

            public KeyDecl(string label, int id, int[] fields, bool dup, IASTFile file)
            {
                this.label = label; this.id = id; this.fields = fields; this.dup = dup; this.file = file;
            }

            /// <summary>
            /// Every key is declared the same plain way: not an index, not primary, not optional,
            /// and case-sensitive.
            /// </summary>
            public bool IsIndex() { return false; }
            public bool IsPrimary() { return false; }
            public bool IsOpt() { return false; }
            public bool IsDup() { return dup; }
            public bool IsSortNoCase() { return false; }
            public string GetLabel() { return label; }
            public string GetName() { return null; }
            public int[] GetFields() { return fields; }
            /// <summary>
            /// Each call returns a fresh all-false array, so every component sorts ascending.
            /// </summary>
            public bool[] GetSortOrderDesc() { return new bool[fields.Length]; }
            public int GetId() { return id; }
            public IASTFile GetFile() { return file; }
        }

        class FileDecl : IASTFile
        {
            readonly string label;
            public readonly RecordDecl Record = new RecordDecl();
            public readonly ArrayList Keys = new ArrayList();

            public FileDecl(string label) { this.label = label; }

            public string GetLabel() { return label; }
            /// <summary>
            /// Every table declared here uses the TOPSPEED driver with CREATE set, and with no
            /// blobs, encryption, threading, OEM or bindable attribute.
            /// </summary>
            public string GetDriverName() { return "TOPSPEED"; }
            public string GetDriverString() { return null; }
            public string GetName() { return null; }
            public string GetOwner() { return null; }
            public string GetPre() { return null; }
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
    }
}
