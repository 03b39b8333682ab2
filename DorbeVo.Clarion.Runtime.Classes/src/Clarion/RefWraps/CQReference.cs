/*
 * Wraps a storage location as an IClaReference, which can be read and written through an
 * object-typed Value, can report its type, and can be compared for identity with another
 * reference. There are several kinds of location: an object held directly, a reflected field of a
 * target object, one element of an array field chosen by a flat index, and, for each integer
 * width, either a private value cell or a getter/setter delegate pair. Field-based forms also
 * expose a target and offset indices, which the static RefEqual helpers compare so that references
 * of different classes pointing at the same place can match. Field and array-element writes of
 * ClaDecimal go through Assign on the current value.
 */
using System;
using System.Reflection;

namespace Clarion.RefWraps {
//------------------------------------------------------------------
public class ClaReferenceWrapper : IClaReference {
    /// <summary>
    /// This is the wrapped object itself. Value replaces it outright, and RefType reports its
    /// runtime type, so RefType needs a non-null value.
    /// </summary>
    private Object  m_val;

    //--------------------------------------------------
    public ClaReferenceWrapper(Object val) {
        m_val = val;
    }

    //--------------------------------------------------
    public Object Value {
        get {
            return m_val;
        }
        set {
            m_val = value;
        }
    }

    //--------------------------------------------------
    public Type RefType {
        get {
            return m_val.GetType();
        }
    }

    //--------------------------------------------------
    public bool RefEqual(IClaReference refVar) {
        // Compares the two held objects by reference identity using object ==. Two separately
        // boxed equal numbers therefore do not match.
        return m_val == refVar.Value;
    }
}
}

namespace Clarion.RefWraps {
    public class CArrayWrapperSupport {
        /// <summary>
        /// Both arguments must be IArrayWrapper over the same array instance, with index vectors of
        /// the same length and the same values position by position. Indices {1,3} and {1,3} on one
        /// array match, while the same indices on a copy of that array do not.
        /// </summary>
        public static bool RefEqual(Object obj1, Object obj2) {
            if (!(obj1 is IArrayWrapper)) {
                return false;
            }
            if (!(obj2 is IArrayWrapper)) {
                return false;
            }

            IArrayWrapper iw1 = (IArrayWrapper)obj1;
            IArrayWrapper iw2 = (IArrayWrapper)obj2;

            if (iw1.__GetArray() != iw2.__GetArray()) {
                return false;
            }

            if (iw1.__GetIndices().Length != iw2.__GetIndices().Length) {
                return false;
            }

            int i = 0;
            foreach (long idx in iw1.__GetIndices()) {
                if (idx != iw2.__GetIndices()[i]) {
                    return false;
                }

                i++;
            }

            return true;
        }
    }
}
    
namespace Clarion.RefWraps {
/// <summary>
/// Points at one field of one object through reflection. Each get and set goes to the field itself,
/// so changes made to it elsewhere are seen.
/// </summary>
public class CFieldReference : IClaReference, IClaFieldReference, IDisposable {
    private FieldInfo m_fi;
    Object m_TargetObject;

    int         m_idx = -1;
    int         m_idxGroup = -1;

    public CFieldReference(Object targetObject, FieldInfo field) {
        m_TargetObject = targetObject;
        m_fi = field;

        // The offset and group offset are read from attributes on the field and replace the -1
        // initialisers. They are what __GetIndex and __GetGroupIndex return, and the cross-class
        // RefEqual compares the offset.
        m_idx = ClaOffsetAttribute.GetFieldOffset(field);
        m_idxGroup = ClaGroupOffsetAttribute.GetGroupOffset(field);
    }

    //--------------------------------------------------
    public Object Value {
        get {
            return m_fi.GetValue(m_TargetObject);
        }
        // For ClaDecimal, the new value, which must itself be a ClaDecimal, is passed to Assign on
        // the current value, and that current value is what gets stored. Values of any other type
        // are stored as given.
        set {
            Object val;
            if (RefType == typeof(ClaDecimal)) {
                ClaDecimal lval = (ClaDecimal)Value;
                lval.Assign((ClaDecimal)value);
                val = lval;
            }
            else {
                val = value;
            }

            m_fi.SetValue(m_TargetObject, val);
        }
    }

    //--------------------------------------------------
    public Type RefType {
        get {
            return m_fi.FieldType;
        }
    }

    //--------------------------------------------------
    public bool RefEqual(IClaReference refVar) {
        // Another CFieldReference matches only with the same target object and the same FieldInfo.
        // Any other kind of reference goes to the static comparison by target and offset.
        if (!(refVar is CFieldReference)) {
            return RefEqual(this, refVar);
        }

        CFieldReference rv = (CFieldReference)refVar;
        if (rv.m_TargetObject != m_TargetObject) {
            return false;
        }
        if (rv.m_fi != m_fi) {
            return false;
        }

        return true;
    }

    //--------------------------------------------------
    public static bool RefEqual(IClaReference ref1, IClaReference ref2) {
        // The same instance, or two nulls, gives true. Otherwise both must be IClaFieldReference,
        // with the same target by reference and the same __GetIndex offset; the group index plays
        // no part.
        if (ref1 == ref2) {
            return true;
        }

        if (ref1 == null || ref2 == null) {
            return false;
        }
        if (!(ref1 is IClaFieldReference) || !(ref2 is IClaFieldReference)) {
            return false;
        }

        IClaFieldReference vr1 = (IClaFieldReference)ref1;
        IClaFieldReference vr2 = (IClaFieldReference)ref2;

        if (vr1.__GetTarget() != vr2.__GetTarget()) {
            return false;
        }

        if (vr1.__GetIndex() != vr2.__GetIndex()) {
            return false;
        }

        return true;
    }

    //--------------------------------------------------
    public void Dispose() {
    }

    public Object __GetTarget() {
        return m_TargetObject;
    }
    public int __GetIndex() {
        return m_idx;
    }

    public int __GetGroupIndex()
    {
        return m_idxGroup;
    }
}
}

namespace Clarion.RefWraps {
/// <summary>
/// Points at one element of an array stored in a field. A flat index given at construction is
/// turned into one index per dimension.
/// </summary>
public class CFieldArrayReference : IClaReference, IArrayWrapper, IDisposable {
    Type m_elemType;
    Array m_arr;
    Object m_Target;
    int m_Offset;

    long[] m_indices;

    //--------------------------------------------------
    public CFieldArrayReference(Object targetObject, FieldInfo field, long idx) {
        // The array is read once. The wrapper keeps that array object even if the field later
        // holds a different one.
        m_arr = (Array)field.GetValue(targetObject);
        m_elemType = field.FieldType.GetElementType();
        m_indices = GenIndices(idx);
        m_Target = targetObject;
        m_Offset = GetOffset(field);
    }

    //--------------------------------------------------
    private long[] GenIndices(long idx) {
        // Splits the flat index into per-dimension indices, with the last dimension varying
        // fastest, taking each dimension's size as its upper bound plus one. For a 3×4 array, idx
        // 7 gives 7%4=3 and then 1%3=1, so {1,3}. idx 12 leaves 1 after both steps, so it throws.
        int rank = m_arr.Rank;
        long[] indexes = new long[rank];
        
        for (int i = rank-1; i >= 0; --i) {
            long j = m_arr.GetUpperBound(i) + 1;
            indexes[i] = idx % j;
            idx /= j;
        }
        
        if (idx != 0) {
            throw new ArgumentOutOfRangeException("The index out of bound");
        }
        
        return indexes;
    }

    //--------------------------------------------------
    private int GetOffset(FieldInfo field) {
        // Only the group offset is kept for an array field; __GetArrayOffset returns it.
        return ClaGroupOffsetAttribute.GetGroupOffset( field );
    }

    //--------------------------------------------------
    public Object Value {
        get {
            return m_arr.GetValue(m_indices);
        }
        // Same ClaDecimal handling as the field wrapper: the incoming decimal is assigned into the
        // element's current value, and that value is written back at the stored indices.
        set {
            Object val;
            if (RefType == typeof(ClaDecimal)) {
                ClaDecimal lval = (ClaDecimal)Value;
                lval.Assign((ClaDecimal)value);
                val = lval;
            }
            else {
                val = value;
            }
            m_arr.SetValue(val, m_indices);
        }
    }

    //--------------------------------------------------
    public Type RefType {
        get {
            return m_elemType;
        }
    }

    //--------------------------------------------------
    public bool RefEqual(IClaReference refVar) {
        // Another CFieldArrayReference matches on the same array instance and equal indices. Other
        // kinds go to CArrayWrapperSupport, which applies the same test through IArrayWrapper.
        if (!(refVar is CFieldArrayReference)) {
            return CArrayWrapperSupport.RefEqual(this, refVar);
        }

        CFieldArrayReference rva = (CFieldArrayReference)refVar;

        if (rva.m_arr != m_arr) {
            return false;
        }

        if (rva.m_indices.Length != m_indices.Length) {
            return false;
        }

        int i = 0;
        foreach (long idx in rva.m_indices) {
            if (idx != m_indices[i]) {
                return false;
            }

            i++;
        }

        return true;
    }

    //--------------------------------------------------
    public void Dispose() {
    }

    /// <summary>
    /// __GetIndices and __GetArray are what CArrayWrapperSupport.RefEqual reads when the other side
    /// is a different class.
    /// </summary>
    public long[] __GetIndices() {
        return m_indices;
    }

    public Array __GetArray() {
        return m_arr;
    }

    //--------------------------------------------------
    public int __GetArrayOffset() {
        return m_Offset;
    }

    //--------------------------------------------------
    public object __GetTarget() {
        return m_Target;
    }
}
}

namespace Clarion.RefWraps {
#region reference types definitions

//------------------------------------------------------------------
public abstract class System_Int64Ref : IClaReference, IDisposable {
	/// <summary>
	/// Subclasses decide where the long is kept and how identity is judged. Value, RefType, the
	/// implicit conversion and ToString all go through GetValue and SetValue.
	/// </summary>
	public abstract bool RefEqual(IClaReference refVar);
	public abstract long GetValue();
	public abstract void SetValue(long iValue);

	/// <summary>
	/// Value boxes the long on read. On write the object is unboxed straight to long, so it must
	/// hold exactly a long; a boxed int throws InvalidCastException.
	/// </summary>
	public Object Value {
		get {
            return GetValue();
		}
		set {
			SetValue((long)value);
		}
	}

	public Type RefType {
		get {
			return typeof(long);
		}
	}

    /// <summary>
    /// Lets the reference be used wherever a long is expected by reading its current value at that
    /// moment; a null reference throws.
    /// </summary>
    public static implicit operator long(System_Int64Ref rVar) {
        return rVar.GetValue();
    }

    public override string ToString() {
        return GetValue().ToString();
    }

    public void Dispose() {
    }
}


// for class members
//------------------------------------------------------------------
public class System_Int64RefVar : System_Int64Ref {
    /// <summary>
    /// The value is kept in this public field, so GetValue, SetValue and direct access to the field
    /// share one cell.
    /// </summary>
    public long m_iValue;

    //--------------------------------------------------
    public System_Int64RefVar() {
        // default
    }

    //--------------------------------------------------
    public System_Int64RefVar(long iValue) {
        m_iValue = iValue;
    }

    //--------------------------------------------------
    override public long GetValue() {
        return m_iValue;
    }

    //--------------------------------------------------
    override public void SetValue(long iValue) {
        m_iValue = iValue;
    }

    //--------------------------------------------------
    override public bool RefEqual(IClaReference refVar) {
        // Each instance owns its own cell, so two of these are equal only when they are the same
        // object.
        return this == refVar;
    }

}

//------------------------------------------------------------------
public class System_Int64RefField : System_Int64Ref, IClaFieldReference {
    /// <summary>
    /// The delegates read and write a long that lives elsewhere, usually a member of another
    /// object, so this reference reflects that member's live value.
    /// </summary>
    public delegate long GetterDelegate();
    public delegate void SetterDelegate(long iValue);

    GetterDelegate m_Getter;
    SetterDelegate m_Setter;
    object m_oTarget;
    int m_iIndex;
    int m_iGroupIndex;

    //--------------------------------------------------
    public System_Int64RefField(GetterDelegate delegateGet, SetterDelegate delegateSet, int iIndex, int iGroupIndex, object oTarget) {
        m_Getter = delegateGet;
        m_Setter = delegateSet;
        m_iIndex = iIndex;
        m_iGroupIndex = iGroupIndex;
        // __GetTarget reports the object the getter delegate is bound to, which is null for a
        // static method; the oTarget argument is not kept.
        m_oTarget = m_Getter.Target;
    }

    //--------------------------------------------------
    override public long GetValue() {
        return m_Getter();
    }

    //--------------------------------------------------
    override public void SetValue(long iValue) {
        m_Setter(iValue);
    }

    //--------------------------------------------------
    override public bool RefEqual(IClaReference refVar) {
        // Equal when both the getter and the setter match, where delegate equality means the same
        // method on the same target. refVar must be a System_Int64RefField, because the cast
        // throws for any other kind.
        return m_Getter == ((System_Int64RefField)refVar).m_Getter &&
            m_Setter == ((System_Int64RefField)refVar).m_Setter;
    }

    public Object __GetTarget() {
        return m_oTarget;
    }
    public int __GetIndex() {
        return m_iIndex;
    }

    public int __GetGroupIndex()
    {
        return m_iGroupIndex;
    }

}

#endregion reference types definitions

#region unsigned int64 reference types

//------------------------------------------------------------------
public abstract class System_UInt64Ref : IClaReference, IDisposable {
    /// <summary>
    /// Same pattern for UInt64: subclasses supply storage and identity, and the shared members
    /// route through GetValue and SetValue.
    /// </summary>
    public abstract bool RefEqual(IClaReference refVar);
    public abstract UInt64 GetValue();

    //--------------------------------------------------
    public abstract void SetValue(UInt64 uValue);

    //--------------------------------------------------
    public Object Value {
        get {
            return GetValue();
        }
        set {
            // The object must be a boxed UInt64 exactly; a boxed long or int throws on unboxing
            // instead of converting.
            SetValue((UInt64)value);
        }
    }

    //--------------------------------------------------
    public Type RefType {
        get {
            return typeof(UInt64);
        }
    }

    //--------------------------------------------------
    public static implicit operator UInt64(System_UInt64Ref rVar) {
        return rVar.GetValue();
    }
    //--------------------------------------------------
    public override string ToString() {
        return GetValue().ToString();
    }

    //--------------------------------------------------
    public void Dispose() {
    }
}

//------------------------------------------------------------------
public class System_UInt64RefVar : System_UInt64Ref {
    /// <summary>
    /// A public cell holding the value, reached directly or through GetValue and SetValue.
    /// </summary>
    public UInt64 m_uValue;

    //--------------------------------------------------
    public System_UInt64RefVar() {
        // default
    }

    //--------------------------------------------------
    public System_UInt64RefVar(UInt64 uValue) {
        m_uValue = uValue;
    }

    //--------------------------------------------------
    override public UInt64 GetValue() {
        return m_uValue;
    }

    //--------------------------------------------------
    override public void SetValue(UInt64 uValue) {
        m_uValue = uValue;
    }

    //--------------------------------------------------
    override public bool RefEqual(IClaReference refVar) {
        // Identity only: each instance is its own storage.
        return this == refVar;
    }

}

//------------------------------------------------------------------
public class System_UInt64RefField : System_UInt64Ref, IClaFieldReference {
    /// <summary>
    /// The getter and setter delegates reach a UInt64 held by some other object, so reads always
    /// see its present value.
    /// </summary>
    public delegate UInt64 GetterDelegate();
    public delegate void SetterDelegate(UInt64 uValue);

    GetterDelegate m_Getter;
    SetterDelegate m_Setter;
    object m_oTarget;
    int m_iIndex;
    int m_iGroupIndex;

    //--------------------------------------------------
    public System_UInt64RefField(GetterDelegate delegateGet, SetterDelegate delegateSet, int iIndex, int iGroupIndex, object oTarget) {
        m_Getter = delegateGet;
        m_Setter = delegateSet;
        m_iIndex = iIndex;
        m_iGroupIndex = iGroupIndex;
        // The reported target comes from the getter delegate, not from the oTarget parameter.
        m_oTarget = m_Getter.Target;
    }

    //--------------------------------------------------
    override public UInt64 GetValue() {
        return m_Getter();
    }

    //--------------------------------------------------
    override public void SetValue(UInt64 uValue) {
        m_Setter(uValue);
    }

    //--------------------------------------------------
    override public bool RefEqual(IClaReference refVar) {
        // Both delegate pairs must be equal (same method, same bound object); passing a reference
        // of another class makes the cast throw.
        return m_Getter == ((System_UInt64RefField)refVar).m_Getter &&
            m_Setter == ((System_UInt64RefField)refVar).m_Setter;
    }

    public Object __GetTarget() {
        return m_oTarget;
    }
    public int __GetIndex() {
        return m_iIndex;
    }

    public int __GetGroupIndex()
    {
        return m_iGroupIndex;
    }

}
#endregion unsigned int64 reference types

#region int32 reference type

//------------------------------------------------------------------
public abstract class System_Int32Ref: IClaReference, IDisposable {
	/// <summary>
	/// Same pattern for int.
	/// </summary>
	public abstract bool RefEqual(IClaReference refVar);
	public abstract int GetValue();
	public abstract void SetValue(int iValue);

	public Object Value {
		get {
            return GetValue();
		}
		set {
			// Unboxing needs a boxed int exactly; a boxed short or long throws
			// InvalidCastException.
			SetValue((int)value);
		}
	}

	public Type RefType {
		get {
			return typeof(int);
		}
	}

    /// <summary>
    /// Converting to int reads the value at the moment of use, not when the reference was made.
    /// </summary>
    public static implicit operator int (System_Int32Ref rVar) {
        return rVar.GetValue();
    }

    public override string ToString() {
        return GetValue().ToString();
    }

    public void Dispose() {
    }
}


// for class members
//------------------------------------------------------------------
public class System_Int32RefVar: System_Int32Ref {
    /// <summary>
    /// Holds the int in a public field shared by direct access and the accessor methods.
    /// </summary>
    public int m_iValue;

    //--------------------------------------------------
    public System_Int32RefVar() {
        // default
    }

    //--------------------------------------------------
    public System_Int32RefVar(int iValue) {
        m_iValue = iValue;
    }

    //--------------------------------------------------
    override public int GetValue() {
        return m_iValue;
    }

    //--------------------------------------------------
    override public void SetValue(int iValue) {
        m_iValue = iValue;
    }

    //--------------------------------------------------
    override public bool RefEqual(IClaReference refVar) {
        // Two independent cells never match unless they are the same instance.
        return this == refVar;
    }

}

//------------------------------------------------------------------
public class System_Int32RefField : System_Int32Ref, IClaFieldReference {
    /// <summary>
    /// This form stores no value; the delegates read and write an int held by another object.
    /// </summary>
    public delegate int GetterDelegate();
    public delegate void SetterDelegate(int iValue);

    GetterDelegate m_Getter;
    SetterDelegate m_Setter;
    object m_oTarget;
    int m_iIndex;
    int m_iGroupIndex;

    //--------------------------------------------------
    public System_Int32RefField(GetterDelegate delegateGet, SetterDelegate delegateSet, int iIndex, int iGroupIndex, object oTarget) {
        m_Getter = delegateGet;
        m_Setter = delegateSet;
        m_iIndex = iIndex;
        m_iGroupIndex = iGroupIndex;
        // __GetTarget returns the getter delegate's bound object; the oTarget argument is unused.
        m_oTarget = m_Getter.Target;
    }

    //--------------------------------------------------
    override public int GetValue() {
        return m_Getter();
    }

    //--------------------------------------------------
    override public void SetValue(int iValue) {
        m_Setter(iValue);
    }

    //--------------------------------------------------
    override public bool RefEqual(IClaReference refVar) {
        // Matches on equal getter and setter delegates. The argument must be a
        // System_Int32RefField, or the cast throws.
        return m_Getter == ((System_Int32RefField)refVar).m_Getter &&
            m_Setter == ((System_Int32RefField)refVar).m_Setter;
    }

    public Object __GetTarget() {
        return m_oTarget;
    }
    public int __GetIndex() {
        return m_iIndex;
    }

    public int __GetGroupIndex()
    {
        return m_iGroupIndex;
    }

}


#endregion reference types definitions

#region unsigned int32 reference type

//------------------------------------------------------------------
public abstract class System_UInt32Ref : IClaReference, IDisposable {
    /// <summary>
    /// Same pattern for UInt32.
    /// </summary>
    public abstract bool RefEqual(IClaReference refVar);
    public abstract UInt32 GetValue();

    //--------------------------------------------------
    public abstract void SetValue(UInt32 uValue);

    //--------------------------------------------------
    public Object Value {
        get {
            return GetValue();
        }
        set {
            // Only a boxed UInt32 unboxes here; other numeric boxes throw rather than convert.
            SetValue((UInt32)value);
        }
    }

    //--------------------------------------------------
    public Type RefType {
        get {
            return typeof(UInt32);
        }
    }

    //--------------------------------------------------
    public static implicit operator UInt32(System_UInt32Ref rVar) {
        return rVar.GetValue();
    }
    //--------------------------------------------------
    public override string ToString() {
        return GetValue().ToString();
    }

    //--------------------------------------------------
    public void Dispose() {
    }
}

//------------------------------------------------------------------
public class System_UInt32RefVar : System_UInt32Ref {
    /// <summary>
    /// The public field is the only storage for this variant.
    /// </summary>
    public UInt32 m_uValue;

    //--------------------------------------------------
    public System_UInt32RefVar() {
        // default
    }

    //--------------------------------------------------
    public System_UInt32RefVar(UInt32 uValue) {
        m_uValue = uValue;
    }

    //--------------------------------------------------
    override public UInt32 GetValue() {
        return m_uValue;
    }

    //--------------------------------------------------
    override public void SetValue(UInt32 uValue) {
        m_uValue = uValue;
    }

    //--------------------------------------------------
    override public bool RefEqual(IClaReference refVar) {
        // Identity comparison, since each instance has its own cell.
        return this == refVar;
    }

}

//------------------------------------------------------------------
public class System_UInt32RefField : System_UInt32Ref, IClaFieldReference {
    /// <summary>
    /// Reads and writes pass through delegates to a UInt32 kept elsewhere.
    /// </summary>
    public delegate UInt32 GetterDelegate();
    public delegate void SetterDelegate(UInt32 uValue);

    GetterDelegate m_Getter;
    SetterDelegate m_Setter;
    object m_oTarget;
    int m_iIndex;
    int m_iGroupIndex;

    //--------------------------------------------------
    public System_UInt32RefField(GetterDelegate delegateGet, SetterDelegate delegateSet, int iIndex, int iGroupIndex, object oTarget) {
        m_Getter = delegateGet;
        m_Setter = delegateSet;
        m_iIndex = iIndex;
        m_iGroupIndex = iGroupIndex;
        // The target is taken from the getter delegate, not from oTarget.
        m_oTarget = m_Getter.Target;
    }

    //--------------------------------------------------
    override public UInt32 GetValue() {
        return m_Getter();
    }

    //--------------------------------------------------
    override public void SetValue(UInt32 uValue) {
        m_Setter(uValue);
    }

    //--------------------------------------------------
    override public bool RefEqual(IClaReference refVar) {
        // Both delegates must match by method and bound object; any other class of argument fails
        // the cast with an exception.
        return m_Getter == ((System_UInt32RefField)refVar).m_Getter &&
            m_Setter == ((System_UInt32RefField)refVar).m_Setter;
    }

    public Object __GetTarget() {
        return m_oTarget;
    }
    public int __GetIndex() {
        return m_iIndex;
    }

    public int __GetGroupIndex()
    {
        return m_iGroupIndex;
    }

}
#endregion unsigned int32 reference types

#region int16 reference type
//------------------------------------------------------------------
public abstract class System_Int16Ref: IClaReference, IDisposable {
	/// <summary>
	/// Same pattern for short.
	/// </summary>
	public abstract bool RefEqual(IClaReference refVar);
	public abstract short GetValue();
	public abstract void SetValue(short iValue);

	public Object Value {
		get {
            return GetValue(); 
		}
		set {
            // The object must be a boxed short; a boxed int holding a small number still throws,
            // because unboxing does no conversion.
            SetValue((short)value);
		}
	}

	public Type RefType {
		get {
			return typeof(short);
		}
	}

    /// <summary>
    /// Converting to short reads the current value through GetValue.
    /// </summary>
    public static implicit operator short(System_Int16Ref rVar) {
        return rVar.GetValue();
    }

    public override string ToString() {
        return GetValue().ToString();
    }

    public void Dispose() {
    }
}


// for class members
//------------------------------------------------------------------
public class System_Int16RefVar: System_Int16Ref {
    /// <summary>
    /// A public short cell used by both the accessors and direct access.
    /// </summary>
    public short m_iValue;

    //--------------------------------------------------
    public System_Int16RefVar() {
        // default
    }

    //--------------------------------------------------
    public System_Int16RefVar(short iValue) {
        m_iValue = iValue;
    }

    //--------------------------------------------------
    override public short GetValue() {
        return m_iValue;
    }

    //--------------------------------------------------
    override public void SetValue(short iValue) {
        m_iValue = iValue;
    }

    //--------------------------------------------------
    override public bool RefEqual(IClaReference refVar) {
        // Equal only to itself.
        return this == refVar;
    }

}

//------------------------------------------------------------------
public class System_Int16RefField : System_Int16Ref, IClaFieldReference {
    /// <summary>
    /// The delegates reach a short owned by another object; this class holds no copy of it.
    /// </summary>
    public delegate short GetterDelegate();
    public delegate void SetterDelegate(short iValue);

    GetterDelegate m_Getter;
    SetterDelegate m_Setter;
    object m_oTarget;
    int m_iIndex;
    int m_iGroupIndex;

    //--------------------------------------------------
    public System_Int16RefField(GetterDelegate delegateGet, SetterDelegate delegateSet, int iIndex, int iGroupIndex, object oTarget) {
        m_Getter = delegateGet;
        m_Setter = delegateSet;
        m_iIndex = iIndex;
        m_iGroupIndex = iGroupIndex;
        // The target reported later is the getter delegate's bound object, not the oTarget
        // argument.
        m_oTarget = m_Getter.Target;
    }

    //--------------------------------------------------
    override public short GetValue() {
        return m_Getter();
    }

    //--------------------------------------------------
    override public void SetValue(short iValue) {
        m_Setter(iValue);
    }

    //--------------------------------------------------
    override public bool RefEqual(IClaReference refVar) {
        // Requires another System_Int16RefField with the same getter and setter delegates; other
        // classes make the cast throw.
        return m_Getter == ((System_Int16RefField)refVar).m_Getter &&
            m_Setter == ((System_Int16RefField)refVar).m_Setter;
    }

    public Object __GetTarget() {
        return m_oTarget;
    }
    public int __GetIndex() {
        return m_iIndex;
    }

    public int __GetGroupIndex()
    {
        return m_iGroupIndex;
    }

}

#endregion reference types definitions

#region unsigned int16 reference types

//------------------------------------------------------------------
public abstract class System_UInt16Ref : IClaReference, IDisposable {
    /// <summary>
    /// Same pattern for UInt16.
    /// </summary>
    public abstract bool RefEqual(IClaReference refVar);
    public abstract UInt16 GetValue();

    //--------------------------------------------------
    public abstract void SetValue(UInt16 uValue);

    //--------------------------------------------------
    public Object Value {
        get {
            return GetValue();
        }
        set {
            // The value must be a boxed UInt16 exactly for the unboxing cast to succeed.
            SetValue((UInt16)value);
        }
    }

    //--------------------------------------------------
    public Type RefType {
        get {
            return typeof(UInt16);
        }
    }

    //--------------------------------------------------
    public static implicit operator UInt16(System_UInt16Ref rVar) {
        return rVar.GetValue();
    }
    //--------------------------------------------------
    public override string ToString() {
        return GetValue().ToString();
    }

    //--------------------------------------------------
    public void Dispose() {
    }
}

//------------------------------------------------------------------
public class System_UInt16RefVar : System_UInt16Ref {
    /// <summary>
    /// The UInt16 is stored in this public field.
    /// </summary>
    public UInt16 m_uValue;

    //--------------------------------------------------
    public System_UInt16RefVar() {
        // default
    }

    //--------------------------------------------------
    public System_UInt16RefVar(UInt16 uValue) {
        m_uValue = uValue;
    }

    //--------------------------------------------------
    override public UInt16 GetValue() {
        return m_uValue;
    }

    //--------------------------------------------------
    override public void SetValue(UInt16 uValue) {
        m_uValue = uValue;
    }

    //--------------------------------------------------
    override public bool RefEqual(IClaReference refVar) {
        // Separate instances never compare equal.
        return this == refVar;
    }

}

//------------------------------------------------------------------
public class System_UInt16RefField : System_UInt16Ref, IClaFieldReference {
    /// <summary>
    /// The getter and setter work on a UInt16 that lives in another object.
    /// </summary>
    public delegate UInt16 GetterDelegate();
    public delegate void SetterDelegate(UInt16 uValue);

    GetterDelegate m_Getter;
    SetterDelegate m_Setter;
    object m_oTarget;
    int m_iIndex;
    int m_iGroupIndex;

    //--------------------------------------------------
    public System_UInt16RefField(GetterDelegate delegateGet, SetterDelegate delegateSet, int iIndex, int iGroupIndex, object oTarget) {
        m_Getter = delegateGet;
        m_Setter = delegateSet;
        m_iIndex = iIndex;
        m_iGroupIndex = iGroupIndex;
        // __GetTarget will report the getter's bound object; the oTarget parameter is not stored.
        m_oTarget = m_Getter.Target;
    }

    //--------------------------------------------------
    override public UInt16 GetValue() {
        return m_Getter();
    }

    //--------------------------------------------------
    override public void SetValue(UInt16 uValue) {
        m_Setter(uValue);
    }

    //--------------------------------------------------
    override public bool RefEqual(IClaReference refVar) {
        // Matches when both delegates match; an argument of a different class throws on the cast.
        return m_Getter == ((System_UInt16RefField)refVar).m_Getter &&
            m_Setter == ((System_UInt16RefField)refVar).m_Setter;
    }

    public Object __GetTarget() {
        return m_oTarget;
    }
    public int __GetIndex() {
        return m_iIndex;
    }

    public int __GetGroupIndex()
    {
        return m_iGroupIndex;
    }

}
#endregion unsigned int16 reference types

#region signed char, sbyte reference types

//------------------------------------------------------------------
public abstract class System_SByteRef : IClaReference, IDisposable {
    /// <summary>
    /// Same pattern for sbyte.
    /// </summary>
    public abstract bool RefEqual(IClaReference refVar);
    public abstract sbyte GetValue();

    //--------------------------------------------------
    public abstract void SetValue(sbyte iValue);

    //--------------------------------------------------
    public Object Value {
        get {
            return GetValue();
        }
        set {
            // Only a boxed sbyte unboxes here; a boxed byte or int throws.
            SetValue((sbyte)value);
        }
    }

    //--------------------------------------------------
    public Type RefType {
        get {
            return typeof(sbyte);
        }
    }

    //--------------------------------------------------
    public static implicit operator sbyte(System_SByteRef rVar) {
        return rVar.GetValue();
    }
    //--------------------------------------------------
    public override string ToString() {
        return GetValue().ToString();
    }

    //--------------------------------------------------
    public void Dispose() {
    }
}

//------------------------------------------------------------------
public class System_SByteRefVar : System_SByteRef {
    /// <summary>
    /// Public storage for the sbyte value.
    /// </summary>
    public sbyte m_iValue;

    //--------------------------------------------------
    public System_SByteRefVar() {
        // default
    }

    //--------------------------------------------------
    public System_SByteRefVar(sbyte iValue) {
        m_iValue = iValue;
    }

    //--------------------------------------------------
    override public sbyte GetValue() {
        return m_iValue;
    }

    //--------------------------------------------------
    override public void SetValue(sbyte iValue) {
        m_iValue = iValue;
    }

    //--------------------------------------------------
    override public bool RefEqual(IClaReference refVar) {
        // Identity only, as with the other value cells.
        return this == refVar;
    }

}

//------------------------------------------------------------------
public class System_SByteRefField : System_SByteRef, IClaFieldReference {
    /// <summary>
    /// The delegates access an sbyte stored in another object, so there is no local copy to go
    /// stale.
    /// </summary>
    public delegate sbyte GetterDelegate();
    public delegate void SetterDelegate(sbyte iValue);

    GetterDelegate m_Getter;
    SetterDelegate m_Setter;
    object m_oTarget;
    int m_iIndex;
    int m_iGroupIndex;

    //--------------------------------------------------
    public System_SByteRefField(GetterDelegate delegateGet, SetterDelegate delegateSet, int iIndex, int iGroupIndex, object oTarget) {
        m_Getter = delegateGet;
        m_Setter = delegateSet;
        m_iIndex = iIndex;
        m_iGroupIndex = iGroupIndex;
        // The target comes from the getter delegate; oTarget is not kept.
        m_oTarget = m_Getter.Target;
    }

    //--------------------------------------------------
    override public sbyte GetValue() {
        return m_Getter();
    }

    //--------------------------------------------------
    override public void SetValue(sbyte iValue) {
        m_Setter(iValue);
    }

    //--------------------------------------------------
    override public bool RefEqual(IClaReference refVar) {
        // Equal getter and setter delegates are required; the argument must be a
        // System_SByteRefField, or the cast throws.
        return m_Getter == ((System_SByteRefField)refVar).m_Getter &&
            m_Setter == ((System_SByteRefField)refVar).m_Setter;
    }

    public Object __GetTarget() {
        return m_oTarget;
    }
    public int __GetIndex() {
        return m_iIndex;
    }

    public int __GetGroupIndex()
    {
        return m_iGroupIndex;
    }

}

#endregion reference types definitions

#region unsigned byte reference types

//------------------------------------------------------------------
public abstract class System_ByteRef : IClaReference, IDisposable {
    /// <summary>
    /// Same pattern for byte; only the abstract base and the value-cell form are defined.
    /// </summary>
    public abstract bool RefEqual(IClaReference refVar);
    public abstract byte GetValue();

    //--------------------------------------------------
    public abstract void SetValue(byte uValue);

    //--------------------------------------------------
    public Object Value {
        get {
            return GetValue();
        }
        set {
            // The object must be a boxed byte exactly; a boxed int throws InvalidCastException.
            SetValue((byte)value);
        }
    }

    //--------------------------------------------------
    public Type RefType {
        get {
            return typeof(byte);
        }
    }

    //--------------------------------------------------
    public static implicit operator byte(System_ByteRef rVar) {
        return rVar.GetValue();
    }

    //--------------------------------------------------
    public override string ToString() {
        return GetValue().ToString();
    }

    //--------------------------------------------------
    public void Dispose() {
    }
}

//------------------------------------------------------------------
public class System_ByteRefVar : System_ByteRef {
    /// <summary>
    /// The byte is held in this public field, shared by direct access and the accessors.
    /// </summary>
    public byte m_uValue;

    //--------------------------------------------------
    public System_ByteRefVar() {
        // default
    }

    //--------------------------------------------------
    public System_ByteRefVar(byte uValue) {
        m_uValue = uValue;
    }

    //--------------------------------------------------
    override public byte GetValue() {
        return m_uValue;
    }

    //--------------------------------------------------
    override public void SetValue(byte uValue) {
        m_uValue = uValue;
    }

    //--------------------------------------------------
    override public bool RefEqual(IClaReference refVar) {
        // Each instance is its own storage, so only the same object matches.
        return this == refVar;
    }

}
#endregion unsigned byte reference types
}
