/*
 * Defines a queue type whose records each hold a single fixed-width text field, Filename, declared
 * as a 256-character ClaString. The outer queue creates one record object in m_rec when it is
 * constructed and exposes it typed through __CLA___Record. The nested record class carries the
 * field-name metadata and the byte layout used by Store, Retrieve and GetSize. It also compares
 * records by field index, clones and copies them, and forwards its ICustomTypeDescriptor calls to
 * CGroup. Copying one queue into another copies the base queue state first and then the current
 * record.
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

    public class PrintPreviewFileQueue : CQueue, IClaClass
    {
        /// <summary>
        /// The queue level registers no field names; the record class below holds the list.
        /// </summary>
        public static string[] __CLA____FldNames;
        public static Hashtable __CLA____FldExtNames;

        static PrintPreviewFileQueue()
        {
            PrintPreviewFileQueue.__CLA____FldNames = new string[0];
            PrintPreviewFileQueue.__CLA____FldExtNames = new Hashtable();
        }

        public class __CLA_QGrp_PrintPreviewFileQueue : CGroup, ICustomTypeDescriptor, IClaClass, IQRecord
        {
            /// <summary>
            /// Field names in declaration order; index 0 here, Filename, is the only index
            /// __CLA___Compare accepts.
            /// </summary>
            public static string[] __CLA____FldNames;
            public static Hashtable __CLA____FldExtNames;
            public static Hashtable __CLA____FldExtNamesID;
            [ClaOffset(1)]
            [ClaType(Clarion.EClaType.String)]
            [FieldValueType(Clarion.EFieldValueType.ChildFirst)]
            public ClaString Filename;
            /// <summary>
            /// Holds whatever __CLA___SetAuxKey was given; nothing else in this class reads or
            /// changes it.
            /// </summary>
            private int __CLA___AuxKey;

            static __CLA_QGrp_PrintPreviewFileQueue()
            {
                PrintPreviewFileQueue.__CLA_QGrp_PrintPreviewFileQueue.__CLA____FldNames = new string[] {"Filename"};
                PrintPreviewFileQueue.__CLA_QGrp_PrintPreviewFileQueue.__CLA____FldExtNames = new Hashtable();
                PrintPreviewFileQueue.__CLA_QGrp_PrintPreviewFileQueue.__CLA____FldExtNamesID = new Hashtable();
            }
            /// <summary>
            /// Both constructors end in __CLA___ClaInit, so Filename is set whichever base
            /// constructor runs.
            /// </summary>
            public __CLA_QGrp_PrintPreviewFileQueue(string pre) : base(pre)
            {
                __CLA___ClaInit();
            }
            public __CLA_QGrp_PrintPreviewFileQueue()
            {
                __CLA___ClaInit();
            }
            private void __CLA___ClaInit()
            {
                this.Filename = new ClaString(256, ClaString.EStringKind.eString);
            }
            [System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Usage", "CA2214:DoNotCallOverridableMethodsInConstructors")]
            public override CGroup __CLA____Clone()
            {
                PrintPreviewFileQueue.__CLA_QGrp_PrintPreviewFileQueue item;
                // The base clone is cast back to this type, then Filename is replaced with a new
                // ClaString built from this record's text, so the copy and the original do not
                // share one ClaString object.
                item = (PrintPreviewFileQueue.__CLA_QGrp_PrintPreviewFileQueue)base.__CLA____Clone();
                item.Filename = new ClaString(this.Filename.ToString());
                return item;
            }
            public override void ___CLA_CopyFrom(object grpFrom)
            {
                PrintPreviewFileQueue.__CLA_QGrp_PrintPreviewFileQueue from;

                // The cast throws InvalidCastException for any other type; Filename is filled
                // through AssignString, so the existing ClaString object stays in place and only
                // its text changes.
                from = (PrintPreviewFileQueue.__CLA_QGrp_PrintPreviewFileQueue)grpFrom;
                base.___CLA_CopyFrom(grpFrom);
                this.Filename.AssignString(from.Filename);
            }
            /// <summary>
            /// Writes Filename at the given offset and returns the offset just past it. Retrieve
            /// reads the same layout and __CLA___GetSize reports the same width, so the three must
            /// change together.
            /// </summary>
            public int __CLA____Store(CGroupBuffer __buf, int offset)
            {
                __buf.SetClarion_ClaString(this.Filename, offset);
                offset += this.Filename.GetBufferSize();
                return offset;
            }
            public int __CLA____Retrieve(CGroupBuffer __buf, int offset)
            {
                __buf.GetClarion_ClaString(this.Filename, offset);
                offset += this.Filename.GetBufferSize();
                return offset;
            }
            /// <summary>
            /// The record size is just Filename's buffer size, the same amount Store and Retrieve
            /// advance by.
            /// </summary>
            public override int __CLA___GetSize()
            {
                int result;

                result = 0;
                result += this.Filename.GetBufferSize();
                return result;
            }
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
            /// <summary>
            /// Any index other than 0 throws ArgumentOutOfRangeException. The two texts are ordered
            /// by string.CompareTo, which is culture-sensitive, and the cast throws if grp is
            /// another record type.
            /// </summary>
            public int __CLA___Compare(IQRecord grp, int idx)
            {
                PrintPreviewFileQueue.__CLA_QGrp_PrintPreviewFileQueue Other;
                int item;

                Other = (PrintPreviewFileQueue.__CLA_QGrp_PrintPreviewFileQueue)grp;
                item = idx;
                if (item != 0)
                {
                    throw new ArgumentOutOfRangeException();
                }
                return ((object)this.Filename).ToString().CompareTo(((object)Other.Filename).ToString());
            }
            public void __CLA___SetAuxKey(int auxKey)
            {
                this.__CLA___AuxKey = auxKey;
            }
            public int __CLA___GetAuxKey()
            {
                return this.__CLA___AuxKey;
            }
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
        public PrintPreviewFileQueue()
        {
            this.__CLA___ClaInit();
        }
        public PrintPreviewFileQueue.__CLA_QGrp_PrintPreviewFileQueue __CLA___Record
        {
            get
            {
                // The cast relies on m_rec still holding the record type created in
                // __CLA___ClaInit.
                return (PrintPreviewFileQueue.__CLA_QGrp_PrintPreviewFileQueue)this.m_rec;
            }
        }
        private void __CLA___ClaInit()
        {
            this.m_rec = new PrintPreviewFileQueue.__CLA_QGrp_PrintPreviewFileQueue();
        }
        public override void __CLA_CopyFrom(object grpFrom)
        {
            PrintPreviewFileQueue from;

            from = (PrintPreviewFileQueue)grpFrom;
            // The cast throws if grpFrom is not this queue type; base queue state is copied before
            // the current record, which goes through the record's IClaClass member.
            base.__CLA_CopyFrom(grpFrom);
            ((IClaClass)this.m_rec).__CLA_CopyFrom(from.m_rec);
        }
        public override PropertyDescriptorCollection __CLA___GetTypeProperties(Type tp)
        {
            return CDataBindingSupport.GenPropertyList(tp);
        }
    }
	
    #pragma warning restore 108
}
