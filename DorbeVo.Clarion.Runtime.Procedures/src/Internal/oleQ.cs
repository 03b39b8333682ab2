/*
 * Defines a queue whose records hold three CString fields of size 64, name, clsid and progid, in
 * that order. The nested record class writes these fields into a CGroupBuffer one after another
 * and reads them back in the same order. Its __CLA___GetSize gives the total length, and it
 * compares records by a field index. The queue creates one record in m_rec when constructed and
 * exposes it through __CLA___Record; copying one queue from another copies that record's contents.
 * Property lists for data binding come from CDataBindingSupport.GenPropertyList.
 */
using System;
using Clarion;
using System.ComponentModel;

namespace Clarion.Internal
{
    public class oleQ : CQueue, IClaClass
    {
        /// <summary>
        /// The queue itself declares no field names; the record's names are held in the nested
        /// class.
        /// </summary>
        public static string[] __CLA____FldNames = new string[] {
        };
        public static System.Collections.Hashtable __CLA____FldExtNames = new System.Collections.Hashtable();

        public class __CLA_QGrp_oleQ : CGroup,IClaClass,IQRecord,ICustomTypeDescriptor
        {
            /// <summary>
            /// Field names follow the same order as the ClaOffset values 1 to 3, the buffer layout
            /// and the Compare indexes 0 to 2.
            /// </summary>
            public static string[] __CLA____FldNames = new string[] {
                "name",
                "clsid",
                "progid"
            };

            public static System.Collections.Hashtable __CLA____FldExtNames = new System.Collections.Hashtable();
            public static System.Collections.Hashtable __CLA____FldExtNamesID = new System.Collections.Hashtable();

            /// <summary>
            /// ClaOffset gives each field's position. Store, Retrieve and GetSize use the same
            /// order, so a field added here must be added to all three at the same place.
            /// </summary>
            [ClaOffsetAttribute(1)]
            [FieldValueTypeAttribute(EFieldValueType.Constant)]
            [ClaTypeAttribute(EClaType.String)]
            public ClaString name;

            [ClaOffsetAttribute(2)]
            [FieldValueTypeAttribute(EFieldValueType.Constant)]
            [ClaTypeAttribute(EClaType.String)]
            public ClaString clsid;

            [ClaOffsetAttribute(3)]
            [FieldValueTypeAttribute(EFieldValueType.Constant)]
            [ClaTypeAttribute(EClaType.String)]
            public ClaString progid;

            // queue/view files fields
            private int __CLA___AuxKey;

            /// <summary>
            /// Both constructors create the three fields, so none of them is null after
            /// construction.
            /// </summary>
            public __CLA_QGrp_oleQ(string pre)
                : base(pre)
            {
                __CLA___ClaInit();
            }

            public __CLA_QGrp_oleQ()
            {
                __CLA___ClaInit();
            }

            private void __CLA___ClaInit()
            {
                // Each field is a CString of size 64, and GetBufferSize on each gives its share of
                // the buffer.
                this.name = new ClaString(64, ClaString.EStringKind.CString);
                this.clsid = new ClaString(64, ClaString.EStringKind.CString);
                this.progid = new ClaString(64, ClaString.EStringKind.CString);
            }

            public override CGroup __CLA____Clone()
            {
                __CLA_QGrp_oleQ NewCGroup = (__CLA_QGrp_oleQ)base.__CLA____Clone();
                return (NewCGroup);
            }

            /// <summary>
            /// The source is cast to this record type, so any other type throws
            /// InvalidCastException. After the base copy, the three fields are assigned by
            /// reference, so both records then hold the same ClaString objects and a change through
            /// one shows in the other.
            /// </summary>
            public override void ___CLA_CopyFrom(object grpFrom)
            {
                __CLA_QGrp_oleQ fResources = (__CLA_QGrp_oleQ)grpFrom;
                base.___CLA_CopyFrom(grpFrom);
                this.name = fResources.name;
                this.clsid = fResources.clsid;
                this.progid = fResources.progid;
            }

            /// <summary>
            /// Writes name, clsid and progid at consecutive offsets, each advancing by its buffer
            /// size, and returns the offset just past progid. E.g. starting at 0 with sizes s1, s2
            /// and s3, it writes at 0, s1 and s1+s2 and returns s1+s2+s3.
            /// </summary>
            public int __CLA____Store(CGroupBuffer __buf, int offset)
            {
                // FILL BUFFER
                __buf.SetClarion_CString(name, offset);
                offset += name.GetBufferSize();
                __buf.SetClarion_CString(clsid, offset);
                offset += clsid.GetBufferSize();
                __buf.SetClarion_CString(progid, offset);
                offset += progid.GetBufferSize();
                return (offset);
            }

            /// <summary>
            /// Mirrors __CLA____Store by reading the fields in the same order and from the same
            /// offsets, so the two must change together.
            /// </summary>
            public int __CLA____Retrieve(CGroupBuffer __buf, int offset)
            {
                // UNFILL BUFFER
                __buf.GetClarion_CString(name, offset);
                offset += name.GetBufferSize();
                __buf.GetClarion_CString(clsid, offset);
                offset += clsid.GetBufferSize();
                __buf.GetClarion_CString(progid, offset);
                offset += progid.GetBufferSize();
                return (offset);
            }

            /// <summary>
            /// The sum of the three buffer sizes, which equals the offset __CLA____Store returns
            /// when started at 0.
            /// </summary>
            public override int __CLA___GetSize()
            {
                int size = 0;
                size += name.GetBufferSize();
                size += clsid.GetBufferSize();
                size += progid.GetBufferSize();
                return (size);
            }

            /// <summary>
            /// The single-argument forms always start at offset 0 of the buffer.
            /// </summary>
            public override void __CLA___Store(CGroupBuffer __buf)
            {
                __CLA____Store(__buf, 0);
            }

            public override void __CLA___Retrieve(CGroupBuffer __buf)
            {
                __CLA____Retrieve(__buf, 0);
            }

            public override System.ComponentModel.PropertyDescriptorCollection __CLA___GetTypeProperties(Type tp)
            {
                return Clarion.RTL.CDataBindingSupport.GenPropertyList(tp);
            }

            /// <summary>
            /// idx picks the field: 0 is name, 1 is clsid and 2 is progid; any other index throws
            /// ArgumentOutOfRangeException. The argument must be this record type or the cast
            /// throws.
            /// </summary>
            public int __CLA___Compare(IQRecord grp, int idx)
            {
                __CLA_QGrp_oleQ fResources = (__CLA_QGrp_oleQ)grp;
                switch (idx)
                {
                    case 0: return (((IComparable)name).CompareTo(fResources.name));
                    case 2: return (((IComparable)progid).CompareTo(fResources.progid));
                    case 1: return (((IComparable)clsid).CompareTo(fResources.clsid));
                    default: throw (new ArgumentOutOfRangeException());
                }
            }

            /// <summary>
            /// The aux key is a per-record int that this class only stores and returns.
            /// </summary>
            public void __CLA___SetAuxKey(int auxKey)
            {
                __CLA___AuxKey = auxKey;
            }

            public int __CLA___GetAuxKey()
            {
                return (__CLA___AuxKey);
            }

            /// <summary>
            /// Goes through __CLA____Clone, which casts the base clone to this record type.
            /// </summary>
            public IQRecord __CLA___Clone()
            {
                return (IQRecord)__CLA____Clone();
            }

            /// <summary>
            /// Both the IQRecord and IClaClass copy members use base.__CLA_CopyFrom, not the
            /// ___CLA_CopyFrom override above.
            /// </summary>
            public void __CLA___CopyFrom(IQRecord grp)
            {
                base.__CLA_CopyFrom(grp);
            }

            #region ICustomTypeDescriptor members

            void Clarion.IClaClass.__CLA_CopyFrom(object b)
            {
                base.__CLA_CopyFrom(b);
            }

            /// <summary>
            /// Each ICustomTypeDescriptor member forwards to the base method of the same name.
            /// </summary>
            AttributeCollection System.ComponentModel.ICustomTypeDescriptor.GetAttributes()
            {
                return (base.GetAttributes());
            }

            string System.ComponentModel.ICustomTypeDescriptor.GetClassName()
            {
                return (base.GetClassName());
            }

            string System.ComponentModel.ICustomTypeDescriptor.GetComponentName()
            {
                return (base.GetComponentName());
            }

            TypeConverter System.ComponentModel.ICustomTypeDescriptor.GetConverter()
            {
                return (base.GetConverter());
            }

            EventDescriptor System.ComponentModel.ICustomTypeDescriptor.GetDefaultEvent()
            {
                return (base.GetDefaultEvent());
            }

            PropertyDescriptor System.ComponentModel.ICustomTypeDescriptor.GetDefaultProperty()
            {
                return (base.GetDefaultProperty());
            }

            object System.ComponentModel.ICustomTypeDescriptor.GetEditor(Type b)
            {
                return (base.GetEditor(b));
            }

            EventDescriptorCollection System.ComponentModel.ICustomTypeDescriptor.GetEvents()
            {
                return (base.GetEvents());
            }

            EventDescriptorCollection System.ComponentModel.ICustomTypeDescriptor.GetEvents(Attribute[] b)
            {
                return (base.GetEvents(b));
            }

            PropertyDescriptorCollection System.ComponentModel.ICustomTypeDescriptor.GetProperties()
            {
                return (base.GetProperties());
            }

            PropertyDescriptorCollection System.ComponentModel.ICustomTypeDescriptor.GetProperties(Attribute[] b)
            {
                return (base.GetProperties(b));
            }

            object System.ComponentModel.ICustomTypeDescriptor.GetPropertyOwner(PropertyDescriptor b)
            {
                return (base.GetPropertyOwner(b));
            }

            #endregion
        }

        #region QUEUE Constructor

        /// <summary>
        /// Creates the single record held in m_rec, which __CLA___Record casts back to the record
        /// type.
        /// </summary>
        public oleQ()
        {
            __CLA___ClaInit();
        }

        #endregion

        public __CLA_QGrp_oleQ __CLA___Record
        {
            get { return (__CLA_QGrp_oleQ)(m_rec); }
        }

        private void __CLA___ClaInit()
        {
            m_rec = new oleQ.__CLA_QGrp_oleQ();
        }

        #region CQueue methods

        /// <summary>
        /// The source must be an oleQ or the cast throws. After the base copy, the record's
        /// contents are copied from the source's record through IClaClass.__CLA_CopyFrom.
        /// </summary>
        public override void __CLA_CopyFrom(object grpFrom)
        {
            oleQ qfrom = (oleQ)grpFrom;
            base.__CLA_CopyFrom(grpFrom);
            ((Clarion.IClaClass)m_rec).__CLA_CopyFrom(qfrom.m_rec);
        }

        #endregion

        #region System.ComponentModel.TypeDescriptor Helper

        public override System.ComponentModel.PropertyDescriptorCollection __CLA___GetTypeProperties(Type tp)
        {
            return Clarion.RTL.CDataBindingSupport.GenPropertyList(tp);
        }

        #endregion
    }
}
