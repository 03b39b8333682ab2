/*
 * Defines a queue type whose records each hold five fields: a 13-character name text, three 64-bit
 * values named date, time and size, and a one-byte attrib. The outer queue creates its record in
 * m_rec on construction and exposes it typed through __CLA___Record. The nested record class lays
 * the fields out back to back in a CGroupBuffer in declaration order. It compares records by a
 * field index that follows that same order, and it clones and copies field by field. It forwards
 * its ICustomTypeDescriptor calls to CGroup.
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

    public class ff___CLN__queue : CQueue, IClaClass
    {
        /// <summary>
        /// The queue level registers no field names; the record class lists them.
        /// </summary>
        public static string[] __CLA____FldNames;
        public static Hashtable __CLA____FldExtNames;

        static ff___CLN__queue()
        {
            ff___CLN__queue.__CLA____FldNames = new string[0];
            ff___CLN__queue.__CLA____FldExtNames = new Hashtable();
        }

        public class __CLA_QGrp_ff___CLN__queue : CGroup, ICustomTypeDescriptor, IClaClass, IQRecord
        {
            /// <summary>
            /// Names in the same order as the ClaOffset attributes, the buffer layout and the
            /// indexes __CLA___Compare accepts, so name is index 0 and attrib is index 4.
            /// </summary>
            public static string[] __CLA____FldNames;
            public static Hashtable __CLA____FldExtNames;
            public static Hashtable __CLA____FldExtNamesID;
            [ClaOffset(1)]
            [ClaType(Clarion.EClaType.String)]
            [FieldValueType(Clarion.EFieldValueType.ChildFirst)]
            public ClaString name;
            /// <summary>
            /// In the buffer each Int64 field takes 8 bytes and attrib takes 1.
            /// </summary>
            [ClaOffset(2)]
            public System.Int64 date;
            [ClaOffset(3)]
            public System.Int64 time;
            [ClaOffset(4)]
            public System.Int64 size;
            [ClaOffset(5)]
            public System.Byte attrib;
            /// <summary>
            /// Holds whatever __CLA___SetAuxKey was given; nothing else in this class reads or
            /// changes it.
            /// </summary>
            private int __CLA___AuxKey;

            static __CLA_QGrp_ff___CLN__queue()
            {
                ff___CLN__queue.__CLA_QGrp_ff___CLN__queue.__CLA____FldNames = new string[] {"name", "date", "time", "size", "attrib"};
                ff___CLN__queue.__CLA_QGrp_ff___CLN__queue.__CLA____FldExtNames = new Hashtable();
                ff___CLN__queue.__CLA_QGrp_ff___CLN__queue.__CLA____FldExtNamesID = new Hashtable();
            }
            /// <summary>
            /// Both constructors end in __CLA___ClaInit, so every field is set whichever base
            /// constructor runs.
            /// </summary>
            public __CLA_QGrp_ff___CLN__queue(string pre) : base(pre)
            {
                __CLA___ClaInit();
            }
            public __CLA_QGrp_ff___CLN__queue()
            {
                __CLA___ClaInit();
            }
            private void __CLA___ClaInit()
            {
                // name gets a fresh 13-character ClaString and each numeric field starts at zero.
                this.name = new ClaString(13, ClaString.EStringKind.eString);
                this.date = 0;
                this.time = 0;
                this.size = 0;
                this.attrib = 0;
            }
            [System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Usage", "CA2214:DoNotCallOverridableMethodsInConstructors")]
            public override CGroup __CLA____Clone()
            {
                ff___CLN__queue.__CLA_QGrp_ff___CLN__queue item;
                item = (ff___CLN__queue.__CLA_QGrp_ff___CLN__queue)base.__CLA____Clone();
                // Only name is given a new object after the base clone, built from this record's
                // text, so the two records do not share one ClaString.
                item.name = new ClaString(this.name.ToString());
                return item;
            }
            public override void ___CLA_CopyFrom(object grpFrom)
            {
                ff___CLN__queue.__CLA_QGrp_ff___CLN__queue from;

                // The cast throws InvalidCastException for any other type. name is filled in place
                // through AssignString, while the numeric fields are plain value assignments.
                from = (ff___CLN__queue.__CLA_QGrp_ff___CLN__queue)grpFrom;
                base.___CLA_CopyFrom(grpFrom);
                this.name.AssignString(from.name);
                this.date = from.date;
                this.time = from.time;
                this.size = from.size;
                this.attrib = from.attrib;
            }
            /// <summary>
            /// Fields are written back to back. With a name buffer of N bytes, date goes at
            /// offset+N, time at offset+N+8, size at offset+N+16 and attrib at offset+N+24, and the
            /// returned offset is offset+N+25. Retrieve and __CLA___GetSize repeat these widths in
            /// this order, so a change to one must be made in all three.
            /// </summary>
            public int __CLA____Store(CGroupBuffer __buf, int offset)
            {
                __buf.SetClarion_ClaString(this.name, offset);
                offset += this.name.GetBufferSize();
                __buf.SetSystem_Int64(this.date, offset);
                offset += 8;
                __buf.SetSystem_Int64(this.time, offset);
                offset += 8;
                __buf.SetSystem_Int64(this.size, offset);
                offset += 8;
                __buf.SetSystem_Byte(this.attrib, offset);
                ++offset;
                return offset;
            }
            public int __CLA____Retrieve(CGroupBuffer __buf, int offset)
            {
                __buf.GetClarion_ClaString(this.name, offset);
                offset += this.name.GetBufferSize();
                // Numeric fields are filled in place by passing them by ref, at the same offsets
                // Store used.
                __buf.GetSystem_Int64(ref this.date, offset);
                offset += 8;
                __buf.GetSystem_Int64(ref this.time, offset);
                offset += 8;
                __buf.GetSystem_Int64(ref this.size, offset);
                offset += 8;
                __buf.GetSystem_Byte(ref this.attrib, offset);
                ++offset;
                return offset;
            }
            /// <summary>
            /// Gives N + 8 + 8 + 8 + 1, where N is name's buffer size, matching how far Store
            /// advances from offset 0.
            /// </summary>
            public override int __CLA___GetSize()
            {
                int result;

                result = 0;
                result += this.name.GetBufferSize();
                result += 8;
                result += 8;
                result += 8;
                ++result;
                return result;
            }
            /// <summary>
            /// Whole-record store and retrieve always start at offset 0 of the buffer.
            /// </summary>
            public override void __CLA___Store(CGroupBuffer __buf)
            {
                __CLA____Store(__buf, 0);
            }
            public override void __CLA___Retrieve(CGroupBuffer __buf)
            {
                __CLA____Retrieve(__buf, 0);
            }
            public override PropertyDescriptorCollection __CLA___GetTypeProperties(Type tp)
            {
                return CDataBindingSupport.GenPropertyList(tp);
            }
            public int __CLA___Compare(IQRecord grp, int idx)
            {
                ff___CLN__queue.__CLA_QGrp_ff___CLN__queue Other;
                int item;

                Other = (ff___CLN__queue.__CLA_QGrp_ff___CLN__queue)grp;
                item = idx;
                // The index picks the field in FldNames order, and anything outside 0 to 4 throws
                // ArgumentOutOfRangeException. name uses culture-sensitive string.CompareTo. date,
                // time and size go through Decimal.Compare, which returns only -1, 0 or 1; for
                // example, a date of 5 against 9 gives -1. attrib uses Byte.CompareTo, where only
                // the sign of the result gives the order.
                switch (item)
                {
                    default:
                        throw new ArgumentOutOfRangeException();
                    case 0:
                        return ((object)this.name).ToString().CompareTo(((object)Other.name).ToString());
                    case 1:
                        return System.Decimal.Compare(this.date, Other.date);
                    case 2:
                        return System.Decimal.Compare(this.time, Other.time);
                    case 3:
                        return System.Decimal.Compare(this.size, Other.size);
                    case 4:
                        return this.attrib.CompareTo(Other.attrib);
                }
            }
            public void __CLA___SetAuxKey(int auxKey)
            {
                this.__CLA___AuxKey = auxKey;
            }
            public int __CLA___GetAuxKey()
            {
                return this.__CLA___AuxKey;
            }
            /// <summary>
            /// Returns the result of __CLA____Clone, so name in the clone is its own ClaString.
            /// </summary>
            public IQRecord __CLA___Clone()
            {
                return (IQRecord)this.__CLA____Clone();
            }
            /// <summary>
            /// Both copy entry points end in CGroup.__CLA_CopyFrom; the IQRecord one casts the
            /// record to CGroup first.
            /// </summary>
            public void __CLA___CopyFrom(IQRecord grp)
            {
                base.__CLA_CopyFrom((CGroup)grp);
            }
            void IClaClass.__CLA_CopyFrom(object b)
            {
                base.__CLA_CopyFrom(b);
            }
            /// <summary>
            /// Each explicit ICustomTypeDescriptor member forwards to the CGroup method of the same
            /// name.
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
        /// <summary>
        /// Each queue starts with its own record object in m_rec.
        /// </summary>
        public ff___CLN__queue()
        {
            this.__CLA___ClaInit();
        }
        public ff___CLN__queue.__CLA_QGrp_ff___CLN__queue __CLA___Record
        {
            get
            {
                // The cast relies on m_rec still holding the record type created in
                // __CLA___ClaInit.
                return (ff___CLN__queue.__CLA_QGrp_ff___CLN__queue)this.m_rec;
            }
        }
        private void __CLA___ClaInit()
        {
            this.m_rec = new ff___CLN__queue.__CLA_QGrp_ff___CLN__queue();
        }
        public override void __CLA_CopyFrom(object grpFrom)
        {
            ff___CLN__queue from;

            from = (ff___CLN__queue)grpFrom;
            // The cast throws if grpFrom is not this queue type; base queue state is copied before
            // the current record, which goes through the record's IClaClass member.
            base.__CLA_CopyFrom(grpFrom);
            ((IClaClass)this.m_rec).__CLA_CopyFrom(from.m_rec);
        }
        /// <summary>
        /// Property descriptors are built by CDataBindingSupport from the type passed in, not from
        /// this instance's values.
        /// </summary>
        public override PropertyDescriptorCollection __CLA___GetTypeProperties(Type tp)
        {
            return CDataBindingSupport.GenPropertyList(tp);
        }
    }
	
    #pragma warning restore 108
}
