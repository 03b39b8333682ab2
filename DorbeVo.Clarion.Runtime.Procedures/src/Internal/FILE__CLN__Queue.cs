/*
 * Keeps a queue of directory entries. Each entry has a long name, a short name, date, time, size
 * and an attribute byte, and the current entry is held in one record object stored in m_rec. The
 * nested group packs its fields into a CGroupBuffer through __CLA____Store and reads them back
 * through __CLA____Retrieve, and __CLA___GetSize gives the byte count the two must agree on.
 * __CLA___Compare orders two records by a zero-based field index. Copying a whole queue copies the
 * queue state first and then the current record.
 */
namespace Clarion.Internal
{
    using System;
    using System.Collections;
    using System.ComponentModel;

    using Clarion;
    using Clarion.RTL;
    using Clarion.Data;
    #pragma warning disable 108

    /// <summary>
    /// Queue of directory entries whose record buffer in m_rec is always an
    /// __CLA_QGrp_FILE__CLN__Queue; __CLA___Record and __CLA_RECORD return the same object.
    /// </summary>
    public class FILE__CLN__Queue : CQueue, IClaClass
    {
        /// <summary>
        /// The queue-level name array is set to an empty array in the static constructor, so the
        /// field names live only on the nested record group.
        /// </summary>
        public static string[] __CLA____FldNames;
        public static Hashtable __CLA____FldExtNames;

        static FILE__CLN__Queue()
        {
            FILE__CLN__Queue.__CLA____FldNames = new string[0];
            FILE__CLN__Queue.__CLA____FldExtNames = new Hashtable();
        }

        /// <summary>
        /// Record layout for one directory entry: a long name, a short name, date, time, size and
        /// attrib, in ClaOffset order 1 to 6.
        /// </summary>
        public class __CLA_QGrp_FILE__CLN__Queue : CGroup, ICustomTypeDescriptor, IClaClass, IQRecord
        {
            /// <summary>
            /// Filled once in the static constructor with the six field names, while both
            /// hashtables below start out empty.
            /// </summary>
            public static string[] __CLA____FldNames;
            public static Hashtable __CLA____FldExtNames;
            public static Hashtable __CLA____FldExtNamesID;
            [ClaOffset(1)]
            [ClaType(Clarion.EClaType.String)]
            [FieldValueType(Clarion.EFieldValueType.ChildFirst)]
            public ClaString Name;
            [ClaOffset(2)]
            [ClaType(Clarion.EClaType.String)]
            [FieldValueType(Clarion.EFieldValueType.ChildFirst)]
            public ClaString ShortName;
            [ClaOffset(3)]
            public System.Int64 Date;
            [ClaOffset(4)]
            public System.Int64 Time;
            [ClaOffset(5)]
            public System.Int64 Size;
            [ClaOffset(6)]
            public System.Byte Attrib;
            /// <summary>
            /// Only __CLA___SetAuxKey and __CLA___GetAuxKey use this field. __CLA____Store does not
            /// write it, __CLA___GetSize does not count it and ___CLA_CopyFrom does not assign it.
            /// </summary>
            private int __CLA___AuxKey;

            static __CLA_QGrp_FILE__CLN__Queue()
            {
                // The order must match ClaOffset and the index cases in __CLA___Compare, where 0
                // is Name and 5 is Attrib.
                FILE__CLN__Queue.__CLA_QGrp_FILE__CLN__Queue.__CLA____FldNames = new string[] {"Name", "ShortName", "Date", "Time", "Size", "Attrib"};
                FILE__CLN__Queue.__CLA_QGrp_FILE__CLN__Queue.__CLA____FldExtNames = new Hashtable();
                FILE__CLN__Queue.__CLA_QGrp_FILE__CLN__Queue.__CLA____FldExtNamesID = new Hashtable();
            }
            /// <summary>
            /// The prefix goes to the CGroup base before the fields are built, so the base sees the
            /// prefix before any field exists.
            /// </summary>
            public __CLA_QGrp_FILE__CLN__Queue(string pre) : base(pre)
            {
                __CLA___ClaInit();
            }
            /// <summary>
            /// This overload passes the running offset and size to the base so that the group can
            /// sit inside a larger buffer.
            /// </summary>
            public __CLA_QGrp_FILE__CLN__Queue(string pre, ref System.UInt32 offset, int sz) : base(pre, ref offset, sz)
            {
                __CLA___ClaInit();
            }
            /// <summary>
            /// The outer queue's __CLA___ClaInit uses this constructor to create its record.
            /// </summary>
            public __CLA_QGrp_FILE__CLN__Queue()
            {
                __CLA___ClaInit();
            }
            private void __CLA___ClaInit()
            {
                // Name holds up to 256 characters and ShortName up to 13; both are fixed-size, so
                // their widths decide every later offset.
                this.Name = new ClaString(256, ClaString.EStringKind.eString);
                this.ShortName = new ClaString(13, ClaString.EStringKind.eString);
                // The three Int64 fields and Attrib start at zero, so a freshly built record
                // stores 25 zero bytes after the two names.
                this.Date = 0;
                this.Time = 0;
                this.Size = 0;
                this.Attrib = 0;
            }
            [System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Usage", "CA2214:DoNotCallOverridableMethodsInConstructors")]
            public override CGroup __CLA____Clone()
            {
                FILE__CLN__Queue.__CLA_QGrp_FILE__CLN__Queue item;
                // Both string fields are given new instances so that the clone and the source
                // never share a ClaString.
                item = (FILE__CLN__Queue.__CLA_QGrp_FILE__CLN__Queue)base.__CLA____Clone();
                item.Name = new ClaString(this.Name.ToString());
                item.ShortName = new ClaString(this.ShortName.ToString());
                return item;
            }
            /// <summary>
            /// Copies the values into this record's existing objects, so any reference to this.Name
            /// or this.ShortName stays valid after the copy.
            /// </summary>
            public override void ___CLA_CopyFrom(object grpFrom)
            {
                FILE__CLN__Queue.__CLA_QGrp_FILE__CLN__Queue from;

                // The cast throws InvalidCastException if grpFrom is any other type, and it runs
                // before the base copy, so nothing is changed in that case.
                from = (FILE__CLN__Queue.__CLA_QGrp_FILE__CLN__Queue)grpFrom;
                base.___CLA_CopyFrom(grpFrom);
                // AssignString writes the text into the fixed-width buffer that already exists
                // instead of replacing the ClaString instance.
                this.Name.AssignString(from.Name);
                this.ShortName.AssignString(from.ShortName);
                this.Date = from.Date;
                this.Time = from.Time;
                this.Size = from.Size;
                this.Attrib = from.Attrib;
            }
            /// <summary>
            /// Packs the fields in declaration order and returns the end offset; for example, with
            /// 256 + 13 bytes of names, Date starts at offset+269 and Attrib at +293.
            /// </summary>
            public int __CLA____Store(CGroupBuffer __buf, int offset)
            {
                __buf.SetClarion_ClaString(this.Name, offset);
                // The offset moves by the string's actual buffer size rather than a fixed
                // constant, so the later offsets follow the widths set in __CLA___ClaInit.
                offset += this.Name.GetBufferSize();
                __buf.SetClarion_ClaString(this.ShortName, offset);
                offset += this.ShortName.GetBufferSize();
                __buf.SetSystem_Int64(this.Date, offset);
                offset += 8;
                __buf.SetSystem_Int64(this.Time, offset);
                offset += 8;
                __buf.SetSystem_Int64(this.Size, offset);
                offset += 8;
                __buf.SetSystem_Byte(this.Attrib, offset);
                // Starting from offset 0 with 256 and 13 byte names, the return value is 294,
                // which matches __CLA___GetSize.
                ++offset;
                return offset;
            }
            /// <summary>
            /// Must use the same order and widths as __CLA____Store, or the fields read back will
            /// be shifted.
            /// </summary>
            public int __CLA____Retrieve(CGroupBuffer __buf, int offset)
            {
                // Reads into the ClaString instances already held by the record, so Name and
                // ShortName keep their identity and width.
                __buf.GetClarion_ClaString(this.Name, offset);
                offset += this.Name.GetBufferSize();
                __buf.GetClarion_ClaString(this.ShortName, offset);
                offset += this.ShortName.GetBufferSize();
                // Each number is written straight into its field through ref, and the offset moves
                // on by the same 8 bytes that __CLA____Store used.
                __buf.GetSystem_Int64(ref this.Date, offset);
                offset += 8;
                __buf.GetSystem_Int64(ref this.Time, offset);
                offset += 8;
                __buf.GetSystem_Int64(ref this.Size, offset);
                offset += 8;
                __buf.GetSystem_Byte(ref this.Attrib, offset);
                ++offset;
                return offset;
            }
            /// <summary>
            /// Must equal the bytes written by __CLA____Store: both name buffers plus 25, for
            /// example 256 + 13 + 25 = 294.
            /// </summary>
            public override int __CLA___GetSize()
            {
                int result;

                result = 0;
                result += this.Name.GetBufferSize();
                result += this.ShortName.GetBufferSize();
                result += 8;
                result += 8;
                result += 8;
                ++result;
                return result;
            }
            public override void __CLA___Store(CGroupBuffer __buf)
            {
                // Stores the record as a whole, starting at the beginning of the buffer.
                __CLA____Store(__buf, 0);
            }
            public override void __CLA___Retrieve(CGroupBuffer __buf)
            {
                // Reads the record back from the beginning of the buffer, which mirrors
                // __CLA___Store.
                __CLA____Retrieve(__buf, 0);
            }
            public override PropertyDescriptorCollection __CLA___GetTypeProperties(Type tp)
            {
                // The property list is built from the type passed in and not from this instance.
                return CDataBindingSupport.GenPropertyList(tp);
            }
            /// <summary>
            /// Field comparison used for ordering by a zero-based field index; an index outside 0
            /// to 5 throws ArgumentOutOfRangeException.
            /// </summary>
            public int __CLA___Compare(IQRecord grp, int idx)
            {
                FILE__CLN__Queue.__CLA_QGrp_FILE__CLN__Queue Other;
                int item;

                // If grp is a record of another type, the cast throws InvalidCastException before
                // any field is compared.
                Other = (FILE__CLN__Queue.__CLA_QGrp_FILE__CLN__Queue)grp;
                item = idx;
                switch (item)
                {
                    default:
                        throw new ArgumentOutOfRangeException();
                    case 0:
                        // String.CompareTo on the ToString text is culture-sensitive, not ordinal,
                        // so the order of names can depend on the current culture.
                        return ((object)this.Name).ToString().CompareTo(((object)Other.Name).ToString());
                    case 1:
                        return ((object)this.ShortName).ToString().CompareTo(((object)Other.ShortName).ToString());
                    case 2:
                        // Widening the Int64 values to decimal keeps the comparison exact over the
                        // whole long range.
                        return System.Decimal.Compare(this.Date, Other.Date);
                    case 3:
                        return System.Decimal.Compare(this.Time, Other.Time);
                    case 4:
                        return System.Decimal.Compare(this.Size, Other.Size);
                    case 5:
                        // Byte.CompareTo returns a negative value, zero or a positive value, the
                        // same sign convention as the cases above.
                        return this.Attrib.CompareTo(Other.Attrib);
                }
            }
            public void __CLA___SetAuxKey(int auxKey)
            {
                // The value is only held here and returned by __CLA___GetAuxKey. Nothing in this
                // class reads it otherwise.
                this.__CLA___AuxKey = auxKey;
            }
            public int __CLA___GetAuxKey()
            {
                return this.__CLA___AuxKey;
            }
            public IQRecord __CLA___Clone()
            {
                // Returns the same object that __CLA____Clone builds, typed as IQRecord, so
                // callers through the interface also get separate ClaString instances.
                return (IQRecord)this.__CLA____Clone();
            }
            public void __CLA___CopyFrom(IQRecord grp)
            {
                // This goes through the CGroup copy path and needs grp to be a CGroup, or the cast
                // throws.
                base.__CLA_CopyFrom((CGroup)grp);
            }
            void IClaClass.__CLA_CopyFrom(object b)
            {
                // The explicit interface member forwards to the base CGroup copy. The outer
                // queue's __CLA_CopyFrom reaches the record through this route.
                base.__CLA_CopyFrom(b);
            }
            /// <summary>
            /// Each ICustomTypeDescriptor member forwards unchanged to the CGroup implementation,
            /// so data binding sees the base class's descriptor behaviour.
            /// </summary>
            AttributeCollection ICustomTypeDescriptor.GetAttributes()
            {
                return base.GetAttributes();
            }
            string ICustomTypeDescriptor.GetClassName()
            {
                return base.GetClassName();
            }
            string ICustomTypeDescriptor.GetComponentName()
            {
                return base.GetComponentName();
            }
            TypeConverter ICustomTypeDescriptor.GetConverter()
            {
                return base.GetConverter();
            }
            EventDescriptor ICustomTypeDescriptor.GetDefaultEvent()
            {
                return base.GetDefaultEvent();
            }
            PropertyDescriptor ICustomTypeDescriptor.GetDefaultProperty()
            {
                return base.GetDefaultProperty();
            }
            object ICustomTypeDescriptor.GetEditor(Type b)
            {
                return base.GetEditor(b);
            }
            EventDescriptorCollection ICustomTypeDescriptor.GetEvents()
            {
                return base.GetEvents();
            }
            EventDescriptorCollection ICustomTypeDescriptor.GetEvents(Attribute[] b)
            {
                return base.GetEvents(b);
            }
            PropertyDescriptorCollection ICustomTypeDescriptor.GetProperties()
            {
                return base.GetProperties();
            }
            PropertyDescriptorCollection ICustomTypeDescriptor.GetProperties(Attribute[] b)
            {
                return base.GetProperties(b);
            }
            object ICustomTypeDescriptor.GetPropertyOwner(PropertyDescriptor b)
            {
                return base.GetPropertyOwner(b);
            }
        }
        public FILE__CLN__Queue()
        {
            // A queue has its record buffer as soon as it is constructed, so __CLA___Record is
            // never reached before m_rec is set by this class.
            this.__CLA___ClaInit();
        }
        public FILE__CLN__Queue.__CLA_QGrp_FILE__CLN__Queue __CLA___Record
        {
            get
            {
                // The runtime cast throws if m_rec has been replaced by an object of another type.
                return (FILE__CLN__Queue.__CLA_QGrp_FILE__CLN__Queue)this.m_rec;
            }
        }
        public FILE__CLN__Queue.__CLA_QGrp_FILE__CLN__Queue __CLA_RECORD
        {
            get
            {
                return (FILE__CLN__Queue.__CLA_QGrp_FILE__CLN__Queue)this.m_rec;
            }
        }
        private void __CLA___ClaInit()
        {
            // Each queue instance gets its own new record, so two queues never share a record
            // buffer through this constructor.
            this.m_rec = new FILE__CLN__Queue.__CLA_QGrp_FILE__CLN__Queue();
        }
        /// <summary>
        /// The source must be a FILE__CLN__Queue; the queue state is copied first, then the current
        /// record.
        /// </summary>
        public override void __CLA_CopyFrom(object grpFrom)
        {
            FILE__CLN__Queue from;

            // If grpFrom is not this queue type, the cast throws before the base state is touched.
            from = (FILE__CLN__Queue)grpFrom;
            base.__CLA_CopyFrom(grpFrom);
            ((IClaClass)this.m_rec).__CLA_CopyFrom(from.m_rec);
        }
        public override PropertyDescriptorCollection __CLA___GetTypeProperties(Type tp)
        {
            // Matches the nested group's version, so both levels build their property lists from
            // the type they are given.
            return CDataBindingSupport.GenPropertyList(tp);
        }
    }

    #pragma warning restore 108
}
