/*
 * Wraps one value of a given type behind IClaReference so that callers can read and write it
 * without knowing where it is stored. Each value type gets an abstract base that builds a boxed
 * Value property, implicit conversions, ToString and an empty Dispose on top of abstract GetValue
 * and SetValue. A RefVar subclass keeps the value in its own public field. A RefField subclass
 * sends every read and write to getter and setter delegates given at construction, and also
 * exposes an index, a group index and the getter's bound object through IClaFieldReference. RefVar
 * wrappers equal only themselves, while RefField wrappers are equal when both of their delegates
 * are equal.
 */
#region System_ByteRefField

using System;

namespace Clarion.RefWraps
{
	/// <summary>
	/// Field wrapper for byte values. Nothing is cached: each GetValue runs the getter again, so a
	/// change made through the setter, or directly on the storage the delegates reach, shows on the
	/// next read.
	/// </summary>
	public class System_ByteRefField :  System_ByteRef, IClaFieldReference
    {
        /// <summary>
        /// Any accessor pair over byte storage can be passed as these delegates, for example a
        /// method group on a record object or a lambda.
        /// </summary>
        public delegate byte GetterDelegate();
        public delegate void SetterDelegate(byte uValue);

		/// <summary>
		/// Both delegates are kept for the wrapper's whole life. Besides doing all reads and
		/// writes, they are also its identity when RefEqual compares two field wrappers.
		/// </summary>
		private System_ByteRefField.GetterDelegate       m_Getter;
		private System_ByteRefField.SetterDelegate       m_Setter;
        /// <summary>
        /// Holds the object the getter delegate is bound to, read from its Target during
        /// construction. It is null when the getter wraps a static method.
        /// </summary>
        private Object     m_oTarget;
	    /// <summary>
	    /// Kept exactly as given and only handed back by __GetIndex. Nothing in this class checks
	    /// its range or uses it for access.
	    /// </summary>
	    private int        m_iIndex;
	    private int        m_iGroupIndex;

        public System_ByteRefField(
            System_ByteRefField.GetterDelegate delegateGet,
			System_ByteRefField.SetterDelegate delegateSet,
			int iIndex,
            int iGroupIndex,
            Object oTarget)
        {
			m_Getter = delegateGet;
			m_Setter = delegateSet;
			m_iIndex = iIndex;
            m_iGroupIndex = iGroupIndex;
            // Needs m_Getter to be assigned above, so this line must stay after it. If
            // GetRecordCode on rec is passed as the getter, Target is rec. A null getter throws
            // NullReferenceException here.
            m_oTarget = m_Getter.Target;
        }

        public override byte GetValue()
        {
            // Runs the getter on every call, so any exception it throws reaches the caller
            // unchanged.
            return m_Getter();
        }

        public override void SetValue(byte uValue)
        {
            // Passes the byte on with no conversion or check. Any rule about allowed values has to
            // live inside the setter delegate.
            m_Setter(uValue);
        }

        public override bool RefEqual(IClaReference refVar)
        {
            // Casts refVar to System_ByteRefField without checking its type first, so comparing
            // with any other IClaReference throws InvalidCastException, and a null argument throws
            // NullReferenceException. Comparing as System.Delegate uses delegate equality: two
            // delegates created separately for the same method on the same object match. The
            // indices are not compared.
            return    (System.Delegate)m_Getter == (System.Delegate)((System_ByteRefField)refVar).m_Getter
                   && (System.Delegate)m_Setter == (System.Delegate)((System_ByteRefField)refVar).m_Setter;
        }

	    #region IClaFieldReference Members

		/// <summary>
		/// Returns the object captured from the getter at construction. It is not read again from
		/// the delegate on each call.
		/// </summary>
		public Object __GetTarget()
		{
			return m_oTarget;
        }

		/// <summary>
		/// Returns the index given to the constructor, unchanged, for callers that reach this
		/// wrapper through IClaFieldReference.
		/// </summary>
		public int __GetIndex()
        {
			return m_iIndex;
        }

		/// <summary>
		/// Returns the group index given to the constructor. This class neither uses it nor checks
		/// it.
		/// </summary>
		public int __GetGroupIndex()
        {
			return m_iGroupIndex;
        }

	    #endregion

    }
}

#endregion


#region System_SingleRefField

namespace Clarion.RefWraps
{
    /// <summary>
    /// Abstract base for Single wrappers. Subclasses supply storage only through GetValue and
    /// SetValue, and every other member here is built on those two.
    /// </summary>
    public abstract class System_SingleRef : IClaReference, System.IDisposable
	{
        public abstract bool RefEqual(IClaReference refVar);

        public abstract Single GetValue();
        public abstract void SetValue(Single fValue);

        #region IClaReference Members

        /// <summary>
        /// Boxes on read and unboxes on write, so the object assigned must be a boxed Single and
        /// nothing else. A boxed Double such as 1.5 throws InvalidCastException instead of being
        /// narrowed, and null throws NullReferenceException.
        /// </summary>
        public Object Value
        {
            get
            {
                return GetValue();
            }
            set
            {
                SetValue((Single)value);
            }
        }

        /// <summary>
        /// Reports Single whatever the subclass, so generic callers can prepare a value of the
        /// right boxed type before assigning Value.
        /// </summary>
        public System.Type RefType
        {
            get { return typeof(Single); }
        }

        #endregion

        /// <summary>
        /// Lets a wrapper stand where a Single is expected by reading its current value. Converting
        /// a null wrapper throws NullReferenceException.
        /// </summary>
        public static implicit operator Single(System_SingleRef rVar)
        {
            return rVar.GetValue();
        }

        /// <summary>
        /// Formats the current value under the thread's current culture, so 1.5 prints as "1,5" in
        /// a culture that uses a decimal comma.
        /// </summary>
        public override string ToString()
        {
            return GetValue().ToString();
        }

        #region IDisposable Members

        /// <summary>
        /// Does nothing, because the wrapper holds nothing to release. A using block around a
        /// wrapper only marks its scope.
        /// </summary>
        public void Dispose()
        {
        }

        #endregion
    }
}



namespace Clarion.RefWraps
{
    /// <summary>
    /// Owns its Single in a public field. Base members, SetValue and direct field access all read
    /// and write the same storage.
    /// </summary>
    public class System_SingleRefVar : System_SingleRef
    {
        /// <summary>
        /// Public, so code may bypass GetValue and SetValue. It starts at 0 when the parameterless
        /// constructor is used.
        /// </summary>
        public Single m_fValue;

        public System_SingleRefVar()
        {
        }

        public System_SingleRefVar(
            Single fValue)
        {
            m_fValue = fValue;
        }
        public override Single GetValue()
        {
            return m_fValue;
        }

        public override void SetValue(Single fValue)
        {
            m_fValue = fValue;
        }

        public override bool RefEqual(IClaReference refVar)
        {
            // Compares references only. Two RefVar wrappers that hold the same number are not
            // equal, and a field wrapper is never equal to this one.
            return this == refVar;
        }

    }
}

namespace Clarion.RefWraps
{
    /// <summary>
    /// Single counterpart of the byte field wrapper. Values pass through the delegates with no
    /// storage of their own.
    /// </summary>
    public class System_SingleRefField :  System_SingleRef, IClaFieldReference
    {
        public delegate Single GetterDelegate();
        public delegate void SetterDelegate(Single fValue);

		private System_SingleRefField.GetterDelegate       m_Getter;
		private System_SingleRefField.SetterDelegate       m_Setter;
        private Object     m_oTarget;
	    private int        m_iIndex;
	    private int        m_iGroupIndex;

        public System_SingleRefField(
            System_SingleRefField.GetterDelegate delegateGet,
			System_SingleRefField.SetterDelegate delegateSet,
			int iIndex,
            int iGroupIndex,
            Object oTarget)
        {
			m_Getter = delegateGet;
			m_Setter = delegateSet;
			m_iIndex = iIndex;
            m_iGroupIndex = iGroupIndex;
            // A null getter makes this line throw, so a field wrapper cannot exist without one. A
            // null setter is accepted here and fails only at the first SetValue.
            m_oTarget = m_Getter.Target;
        }

        public override Single GetValue()
        {
            return m_Getter();
        }

        public override void SetValue(Single fValue)
        {
            m_Setter(fValue);
        }

        public override bool RefEqual(IClaReference refVar)
        {
            // Both delegates must match. Two wrappers that share a getter but have different
            // setters count as different references.
            return (System.Delegate)m_Getter == (System.Delegate)((System_SingleRefField)refVar).m_Getter
                && (System.Delegate)m_Setter == (System.Delegate)((System_SingleRefField)refVar).m_Setter;
        }

	    #region IClaFieldReference Members

		public Object __GetTarget()
		{
			return m_oTarget;
        }

		public int __GetIndex()
        {
			return m_iIndex;
        }

		public int __GetGroupIndex()
        {
			return m_iGroupIndex;
        }

	    #endregion
    }
}

#endregion


#region System_DoubleRef

namespace Clarion.RefWraps
{
    /// <summary>
    /// Double version of the abstract base. Its Value setter accepts only a boxed Double, so a
    /// boxed Single or a boxed int throws InvalidCastException instead of being widened.
    /// </summary>
    public abstract class System_DoubleRef : IClaReference, System.IDisposable
	{
        public abstract bool RefEqual(IClaReference refVar);

        public abstract Double GetValue();
        public abstract void SetValue(Double fValue);

        #region IClaReference Members

        public Object Value
        {
            get
            {
                return GetValue();
            }
            set
            {
                SetValue((Double)value);
            }
        }

        public System.Type RefType
        {
            get { return typeof(Double); }
        }

        #endregion

        /// <summary>
        /// Reads the value once per conversion, so two uses of the same wrapper in one expression
        /// can see different numbers if the storage changes between them.
        /// </summary>
        public static implicit operator Double(System_DoubleRef rVar)
        {
            return rVar.GetValue();
        }

        public override string ToString()
        {
            return GetValue().ToString();
        }

        #region IDisposable Members

        public void Dispose()
        {
        }

        #endregion
    }
}



namespace Clarion.RefWraps
{
    /// <summary>
    /// Keeps its Double in a public field that starts at 0.0 with the parameterless constructor.
    /// </summary>
    public class System_DoubleRefVar : System_DoubleRef
    {
        public Double m_fValue;

        public System_DoubleRefVar()
        {
        }

        public System_DoubleRefVar(
            Double fValue)
        {
            m_fValue = fValue;
        }
        public override Double GetValue()
        {
            return m_fValue;
        }

        public override void SetValue(Double fValue)
        {
            m_fValue = fValue;
        }

        public override bool RefEqual(IClaReference refVar)
        {
            // Identity comparison. A copy made by constructing a new RefVar from GetValue is a
            // different reference.
            return this == refVar;
        }

    }
}

namespace Clarion.RefWraps
{
    /// <summary>
    /// Field wrapper for Double values. Reads and writes go only through the delegates given at
    /// construction.
    /// </summary>
    public class System_DoubleRefField :  System_DoubleRef, IClaFieldReference
    {
        public delegate Double GetterDelegate();
        public delegate void SetterDelegate(Double fValue);

		private System_DoubleRefField.GetterDelegate       m_Getter;
		private System_DoubleRefField.SetterDelegate       m_Setter;
        private Object     m_oTarget;
	    private int        m_iIndex;
	    private int        m_iGroupIndex;

        public System_DoubleRefField(
            System_DoubleRefField.GetterDelegate delegateGet,
			System_DoubleRefField.SetterDelegate delegateSet,
			int iIndex,
            int iGroupIndex,
            Object oTarget)
        {
			m_Getter = delegateGet;
			m_Setter = delegateSet;
			m_iIndex = iIndex;
            m_iGroupIndex = iGroupIndex;
            // The recorded target is the getter's, even if the setter is bound to a different
            // object.
            m_oTarget = m_Getter.Target;
        }

        public override Double GetValue()
        {
            return m_Getter();
        }

        public override void SetValue(Double fValue)
        {
            m_Setter(fValue);
        }

        public override bool RefEqual(IClaReference refVar)
        {
            // The other side must be a System_DoubleRefField. A BFLOAT4RefField or BFLOAT8RefField
            // over the same delegates throws InvalidCastException here.
            return (System.Delegate)m_Getter == (System.Delegate)((System_DoubleRefField)refVar).m_Getter
                && (System.Delegate)m_Setter == (System.Delegate)((System_DoubleRefField)refVar).m_Setter;
        }

	    #region IClaFieldReference Members

		public Object __GetTarget()
		{
			return m_oTarget;
        }

		public int __GetIndex()
        {
			return m_iIndex;
        }

		public int __GetGroupIndex()
        {
			return m_iGroupIndex;
        }

	    #endregion
    }
}

#endregion


#region BFLOAT4Ref

namespace Clarion.RefWraps
{
    /// <summary>
    /// Has the same shape as System_DoubleRef but is a separate type that neither derives from nor
    /// converts to it. Both report Double as RefType, so code that treats them alike has to go
    /// through Value or RefType.
    /// </summary>
    public abstract class BFLOAT4Ref : IClaReference, System.IDisposable
	{
        public abstract bool RefEqual(IClaReference refVar);

        public abstract Double GetValue();
        public abstract void SetValue(Double fValue);

        #region IClaReference Members

        public Object Value
        {
            get
            {
                return GetValue();
            }
            set
            {
                // Needs a boxed Double even though the type name differs. A boxed Single is
                // refused with InvalidCastException.
                SetValue((Double)value);
            }
        }

        public System.Type RefType
        {
            get { return typeof(Double); }
        }

        #endregion

        public static implicit operator Double(BFLOAT4Ref rVar)
        {
            return rVar.GetValue();
        }

        public override string ToString()
        {
            return GetValue().ToString();
        }

        #region IDisposable Members

        public void Dispose()
        {
        }

        #endregion
    }
}



namespace Clarion.RefWraps
{
    /// <summary>
    /// Stores a plain Double with no narrowing, so a value such as 0.1 is kept and returned at
    /// Double precision.
    /// </summary>
    public class BFLOAT4RefVar : BFLOAT4Ref
    {
        public Double m_fValue;

        public BFLOAT4RefVar()
        {
        }

        public BFLOAT4RefVar(
            Double fValue)
        {
            m_fValue = fValue;
        }
        public override Double GetValue()
        {
            return m_fValue;
        }

        public override void SetValue(Double fValue)
        {
            m_fValue = fValue;
        }

        public override bool RefEqual(IClaReference refVar)
        {
            // Identity only, like every RefVar here.
            return this == refVar;
        }

    }
}

namespace Clarion.RefWraps
{
    /// <summary>
    /// Field wrapper over Double delegates for BFLOAT4Ref. Any narrowing or encoding of the value
    /// is up to the supplied setter.
    /// </summary>
    public class BFLOAT4RefField :  BFLOAT4Ref, IClaFieldReference
    {
        public delegate Double GetterDelegate();
        public delegate void SetterDelegate(Double fValue);

		private BFLOAT4RefField.GetterDelegate       m_Getter;
		private BFLOAT4RefField.SetterDelegate       m_Setter;
        private Object     m_oTarget;
	    private int        m_iIndex;
	    private int        m_iGroupIndex;

        public BFLOAT4RefField(
            BFLOAT4RefField.GetterDelegate delegateGet,
			BFLOAT4RefField.SetterDelegate delegateSet,
			int iIndex,
            int iGroupIndex,
            Object oTarget)
        {
			m_Getter = delegateGet;
			m_Setter = delegateSet;
			m_iIndex = iIndex;
            m_iGroupIndex = iGroupIndex;
            m_oTarget = m_Getter.Target;
        }

        public override Double GetValue()
        {
            return m_Getter();
        }

        public override void SetValue(Double fValue)
        {
            m_Setter(fValue);
        }

        public override bool RefEqual(IClaReference refVar)
        {
            // The cast needs a BFLOAT4RefField on the other side. Other wrappers, even over the
            // same delegates, throw InvalidCastException.
            return (System.Delegate)m_Getter == (System.Delegate)((BFLOAT4RefField)refVar).m_Getter
                && (System.Delegate)m_Setter == (System.Delegate)((BFLOAT4RefField)refVar).m_Setter;
        }

	    #region IClaFieldReference Members

		public Object __GetTarget()
		{
			return m_oTarget;
        }

		public int __GetIndex()
        {
			return m_iIndex;
        }

		public int __GetGroupIndex()
        {
			return m_iGroupIndex;
        }

	    #endregion
    }
}

#endregion


#region BFLOAT8Ref

namespace Clarion.RefWraps
{
    /// <summary>
    /// Another Double-valued base, separate from both System_DoubleRef and BFLOAT4Ref. Its RefType
    /// is also Double.
    /// </summary>
    public abstract class BFLOAT8Ref : IClaReference, System.IDisposable
	{
        public abstract bool RefEqual(IClaReference refVar);

        public abstract Double GetValue();
        public abstract void SetValue(Double fValue);

        #region IClaReference Members

        public Object Value
        {
            get
            {
                return GetValue();
            }
            set
            {
                SetValue((Double)value);
            }
        }

        public System.Type RefType
        {
            get { return typeof(Double); }
        }

        #endregion

        public static implicit operator Double(BFLOAT8Ref rVar)
        {
            return rVar.GetValue();
        }

        public override string ToString()
        {
            return GetValue().ToString();
        }

        #region IDisposable Members

        public void Dispose()
        {
        }

        #endregion
    }
}



namespace Clarion.RefWraps
{
    /// <summary>
    /// Keeps its Double directly. SetValue and GetValue do no conversion.
    /// </summary>
    public class BFLOAT8RefVar : BFLOAT8Ref
    {
        public Double m_fValue;

        public BFLOAT8RefVar()
        {
        }

        public BFLOAT8RefVar(
            Double fValue)
        {
            m_fValue = fValue;
        }
        public override Double GetValue()
        {
            return m_fValue;
        }

        public override void SetValue(Double fValue)
        {
            m_fValue = fValue;
        }

        public override bool RefEqual(IClaReference refVar)
        {
            return this == refVar;
        }

    }
}

namespace Clarion.RefWraps
{
    /// <summary>
    /// Field wrapper over Double delegates for BFLOAT8Ref. Its members behave the same as those of
    /// the other field wrappers in this file.
    /// </summary>
    public class BFLOAT8RefField :  BFLOAT8Ref, IClaFieldReference
    {
        public delegate Double GetterDelegate();
        public delegate void SetterDelegate(Double fValue);

		private BFLOAT8RefField.GetterDelegate       m_Getter;
		private BFLOAT8RefField.SetterDelegate       m_Setter;
        private Object     m_oTarget;
	    private int        m_iIndex;
	    private int        m_iGroupIndex;

        public BFLOAT8RefField(
            BFLOAT8RefField.GetterDelegate delegateGet,
			BFLOAT8RefField.SetterDelegate delegateSet,
			int iIndex,
            int iGroupIndex,
            Object oTarget)
        {
			m_Getter = delegateGet;
			m_Setter = delegateSet;
			m_iIndex = iIndex;
            m_iGroupIndex = iGroupIndex;
            m_oTarget = m_Getter.Target;
        }

        public override Double GetValue()
        {
            return m_Getter();
        }

        public override void SetValue(Double fValue)
        {
            m_Setter(fValue);
        }

        public override bool RefEqual(IClaReference refVar)
        {
            // Equality requires the same getter and the same setter. A wrapper is always equal to
            // itself, because each of its delegates equals itself.
            return (System.Delegate)m_Getter == (System.Delegate)((BFLOAT8RefField)refVar).m_Getter
                && (System.Delegate)m_Setter == (System.Delegate)((BFLOAT8RefField)refVar).m_Setter;
        }

	    #region IClaFieldReference Members

		public Object __GetTarget()
		{
			return m_oTarget;
        }

		public int __GetIndex()
        {
			return m_iIndex;
        }

		public int __GetGroupIndex()
        {
			return m_iGroupIndex;
        }

	    #endregion
    }
}

#endregion


#region System_CharRef

namespace Clarion.RefWraps
{
    /// <summary>
    /// Base for Char wrappers. The Value setter needs a boxed Char, so a one-character string such
    /// as "A" throws InvalidCastException.
    /// </summary>
    public abstract class System_CharRef : IClaReference, System.IDisposable
	{
        public abstract bool RefEqual(IClaReference refVar);

        public abstract Char GetValue();
        public abstract void SetValue(Char chValue);

        #region IClaReference Members

        public Object Value
        {
            get
            {
                return GetValue();
            }
            set
            {
                SetValue((Char)value);
            }
        }

        public System.Type RefType
        {
            get { return typeof(Char); }
        }

        #endregion

        /// <summary>
        /// Gives the current character at the moment of conversion. A null wrapper throws
        /// NullReferenceException.
        /// </summary>
        public static implicit operator Char(System_CharRef rVar)
        {
            return rVar.GetValue();
        }

        /// <summary>
        /// Returns a one-character string of the current value. The default '\0' gives a string
        /// that holds that single character, not an empty string.
        /// </summary>
        public override string ToString()
        {
            return GetValue().ToString();
        }

        #region IDisposable Members

        public void Dispose()
        {
        }

        #endregion
    }
}



namespace Clarion.RefWraps
{
    public class System_CharRefVar : System_CharRef
    {
        /// <summary>
        /// Public and starts at '\0' when the parameterless constructor is used.
        /// </summary>
        public Char m_chValue;

        public System_CharRefVar()
        {
        }

        public System_CharRefVar(
            Char chValue)
        {
            m_chValue = chValue;
        }
        public override Char GetValue()
        {
            return m_chValue;
        }

        public override void SetValue(Char chValue)
        {
            m_chValue = chValue;
        }

        public override bool RefEqual(IClaReference refVar)
        {
            // Identity only. Two wrappers that both hold 'A' are not equal.
            return this == refVar;
        }

    }
}

namespace Clarion.RefWraps
{
    /// <summary>
    /// Field wrapper for Char values. Every read and write goes through the supplied delegates.
    /// </summary>
    public class System_CharRefField :  System_CharRef, IClaFieldReference
    {
        public delegate Char GetterDelegate();
        public delegate void SetterDelegate(Char chValue);

		private System_CharRefField.GetterDelegate       m_Getter;
		private System_CharRefField.SetterDelegate       m_Setter;
        private Object     m_oTarget;
	    private int        m_iIndex;
	    private int        m_iGroupIndex;

        public System_CharRefField(
            System_CharRefField.GetterDelegate delegateGet,
			System_CharRefField.SetterDelegate delegateSet,
			int iIndex,
            int iGroupIndex,
            Object oTarget)
        {
			m_Getter = delegateGet;
			m_Setter = delegateSet;
			m_iIndex = iIndex;
            m_iGroupIndex = iGroupIndex;
            m_oTarget = m_Getter.Target;
        }

        public override Char GetValue()
        {
            return m_Getter();
        }

        public override void SetValue(Char chValue)
        {
            m_Setter(chValue);
        }

        public override bool RefEqual(IClaReference refVar)
        {
            // Casts without checking the type, so comparing with a System_CharRefVar throws
            // InvalidCastException instead of returning false.
            return (System.Delegate)m_Getter == (System.Delegate)((System_CharRefField)refVar).m_Getter
                && (System.Delegate)m_Setter == (System.Delegate)((System_CharRefField)refVar).m_Setter;
        }

	    #region IClaFieldReference Members

		public Object __GetTarget()
		{
			return m_oTarget;
        }

		public int __GetIndex()
        {
			return m_iIndex;
        }

		public int __GetGroupIndex()
        {
			return m_iGroupIndex;
        }

	    #endregion
    }
}

#endregion


#region System_BooleanRef

namespace Clarion.RefWraps
{
    /// <summary>
    /// Base for Boolean wrappers. The Value setter takes only a boxed Boolean, so a boxed int 1
    /// throws InvalidCastException.
    /// </summary>
    public abstract class System_BooleanRef : IClaReference, System.IDisposable
	{
        public abstract bool RefEqual(IClaReference refVar);

        public abstract Boolean GetValue();
        public abstract void SetValue(Boolean bValue);

        #region IClaReference Members

        public Object Value
        {
            get
            {
                return GetValue();
            }
            set
            {
                SetValue((Boolean)value);
            }
        }

        public System.Type RefType
        {
            get { return typeof(Boolean); }
        }

        #endregion

        public static implicit operator Boolean(System_BooleanRef rVar)
        {
            return rVar.GetValue();
        }

        public override string ToString()
        {
            // Returns "True" or "False" from Boolean.ToString, whatever the current culture.
            return GetValue().ToString();
        }

        #region IDisposable Members

        public void Dispose()
        {
        }

        #endregion
    }
}



namespace Clarion.RefWraps
{
    public class System_BooleanRefVar : System_BooleanRef
    {
        /// <summary>
        /// Public and starts at false when the parameterless constructor is used.
        /// </summary>
        public Boolean m_bValue;

        public System_BooleanRefVar()
        {
        }

        public System_BooleanRefVar(
            Boolean bValue)
        {
            m_bValue = bValue;
        }
        public override Boolean GetValue()
        {
            return m_bValue;
        }

        public override void SetValue(Boolean bValue)
        {
            m_bValue = bValue;
        }

        public override bool RefEqual(IClaReference refVar)
        {
            return this == refVar;
        }

    }
}

namespace Clarion.RefWraps
{
    /// <summary>
    /// Field wrapper for Boolean values, with the same delegate, target and index handling as the
    /// other field wrappers.
    /// </summary>
    public class System_BooleanRefField :  System_BooleanRef, IClaFieldReference
    {
        public delegate Boolean GetterDelegate();
        public delegate void SetterDelegate(Boolean bValue);

		private System_BooleanRefField.GetterDelegate       m_Getter;
		private System_BooleanRefField.SetterDelegate       m_Setter;
        private Object     m_oTarget;
	    private int        m_iIndex;
	    private int        m_iGroupIndex;

        public System_BooleanRefField(
            System_BooleanRefField.GetterDelegate delegateGet,
			System_BooleanRefField.SetterDelegate delegateSet,
			int iIndex,
            int iGroupIndex,
            Object oTarget)
        {
			m_Getter = delegateGet;
			m_Setter = delegateSet;
			m_iIndex = iIndex;
            m_iGroupIndex = iGroupIndex;
            m_oTarget = m_Getter.Target;
        }

        public override Boolean GetValue()
        {
            return m_Getter();
        }

        public override void SetValue(Boolean bValue)
        {
            m_Setter(bValue);
        }

        public override bool RefEqual(IClaReference refVar)
        {
            // Delegate equality decides the result. The captured target and the indices play no
            // part.
            return (System.Delegate)m_Getter == (System.Delegate)((System_BooleanRefField)refVar).m_Getter
                && (System.Delegate)m_Setter == (System.Delegate)((System_BooleanRefField)refVar).m_Setter;
        }

	    #region IClaFieldReference Members

		public Object __GetTarget()
		{
			return m_oTarget;
        }

		public int __GetIndex()
        {
			return m_iIndex;
        }

		public int __GetGroupIndex()
        {
			return m_iGroupIndex;
        }

	    #endregion
    }
}

#endregion


#region Clarion_ClaDecimalRef

namespace Clarion.RefWraps
{
    /// <summary>
    /// Base for ClaDecimal wrappers. Value, the conversion and ToString all go through GetValue, so
    /// how they format and convert follows ClaDecimal itself.
    /// </summary>
    public abstract class Clarion_ClaDecimalRef : IClaReference, System.IDisposable
	{
        public abstract bool RefEqual(IClaReference refVar);

        public abstract ClaDecimal GetValue();
        public abstract void SetValue(ClaDecimal iValue);

        #region IClaReference Members

        public Object Value
        {
            get
            {
                return GetValue();
            }
            set
            {
                // The object must already be a ClaDecimal. Casting from object applies no
                // user-defined conversion, so numbers of other types are refused.
                SetValue((ClaDecimal)value);
            }
        }

        public System.Type RefType
        {
            get { return typeof(ClaDecimal); }
        }

        #endregion

        public static implicit operator ClaDecimal(Clarion_ClaDecimalRef rVar)
        {
            return rVar.GetValue();
        }

        public override string ToString()
        {
            return GetValue().ToString();
        }
    
        #region IDisposable Members

        public void Dispose()
        {
        }

        #endregion
    }
}



namespace Clarion.RefWraps
{
    /// <summary>
    /// Owns a ClaDecimal in a public field. Writing that field directly bypasses the Assign call
    /// that SetValue makes.
    /// </summary>
    public class Clarion_ClaDecimalRefVar : Clarion_ClaDecimalRef
    {
        public ClaDecimal m_decValue;

        public Clarion_ClaDecimalRefVar()
        {
        }

        public Clarion_ClaDecimalRefVar(
            ClaDecimal decValue)
        {
            // Construction stores the given ClaDecimal as it is. Later SetValue calls go through
            // Assign on this stored value instead of replacing it.
            m_decValue = decValue;
        }
        public override ClaDecimal GetValue()
        {
            return m_decValue;
        }

        // Stored as an assignment to the declared variable: rounded to its places.
        public override void SetValue(ClaDecimal decValue)
        {
            m_decValue.Assign(decValue);
        }

        public override bool RefEqual(IClaReference refVar)
        {
            // Identity only. Two RefVar wrappers holding equal decimals are still different
            // references.
            return this == refVar;
        }

    }
}

namespace Clarion.RefWraps
{
    /// <summary>
    /// Field wrapper for ClaDecimal values. SetValue passes the argument straight to the setter, so
    /// any rounding or assignment rule is the setter's own.
    /// </summary>
    public class Clarion_ClaDecimalRefField :  Clarion_ClaDecimalRef, IClaFieldReference
    {
        public delegate ClaDecimal GetterDelegate();
        public delegate void SetterDelegate(ClaDecimal decValue);

		private Clarion_ClaDecimalRefField.GetterDelegate       m_Getter;
		private Clarion_ClaDecimalRefField.SetterDelegate       m_Setter;
        private Object     m_oTarget;
	    private int        m_iIndex;
	    private int        m_iGroupIndex;

        public Clarion_ClaDecimalRefField(
            Clarion_ClaDecimalRefField.GetterDelegate delegateGet,
			Clarion_ClaDecimalRefField.SetterDelegate delegateSet,
			int iIndex,
            int iGroupIndex,
            Object oTarget)
        {
			m_Getter = delegateGet;
			m_Setter = delegateSet;
			m_iIndex = iIndex;
            m_iGroupIndex = iGroupIndex;
            m_oTarget = m_Getter.Target;
        }

        public override ClaDecimal GetValue()
        {
            return m_Getter();
        }

        public override void SetValue(ClaDecimal decValue)
        {
            m_Setter(decValue);
        }

        public override bool RefEqual(IClaReference refVar)
        {
            return (System.Delegate)m_Getter == (System.Delegate)((Clarion_ClaDecimalRefField)refVar).m_Getter
                && (System.Delegate)m_Setter == (System.Delegate)((Clarion_ClaDecimalRefField)refVar).m_Setter;
        }

	    #region IClaFieldReference Members

		public Object __GetTarget()
		{
			return m_oTarget;
        }

		public int __GetIndex()
        {
			return m_iIndex;
        }

		public int __GetGroupIndex()
        {
			return m_iGroupIndex;
        }

	    #endregion
    }
}

#endregion


#region PDECIMALRef

namespace Clarion.RefWraps
{
    /// <summary>
    /// Base for PDECIMALRef wrappers. It also carries ClaDecimal values and reports ClaDecimal as
    /// RefType, but it is not interchangeable with Clarion_ClaDecimalRef.
    /// </summary>
    public abstract class PDECIMALRef : IClaReference, System.IDisposable
	{
        public abstract bool RefEqual(IClaReference refVar);

        public abstract ClaDecimal GetValue();
        public abstract void SetValue(ClaDecimal iValue);

        #region IClaReference Members

        public Object Value
        {
            get
            {
                return GetValue();
            }
            set
            {
                SetValue((ClaDecimal)value);
            }
        }

        public System.Type RefType
        {
            get { return typeof(ClaDecimal); }
        }

        #endregion

        public static implicit operator ClaDecimal(PDECIMALRef rVar)
        {
            return rVar.GetValue();
        }

        public override string ToString()
        {
            return GetValue().ToString();
        }
    
        #region IDisposable Members

        public void Dispose()
        {
        }

        #endregion
    }
}



namespace Clarion.RefWraps
{
    public class PDECIMALRefVar : PDECIMALRef
    {
        /// <summary>
        /// Public and readable or writable directly. Unlike the Clarion_ClaDecimalRefVar field, it
        /// is never written through Assign.
        /// </summary>
        public ClaDecimal m_decValue;

        public PDECIMALRefVar()
        {
        }

        public PDECIMALRefVar(
            ClaDecimal decValue)
        {
            m_decValue = decValue;
        }
        public override ClaDecimal GetValue()
        {
            return m_decValue;
        }

        public override void SetValue(ClaDecimal decValue)
        {
            // Replaces the stored ClaDecimal outright instead of calling Assign, so the stored
            // value becomes the argument as given.
            m_decValue = decValue;
        }

        public override bool RefEqual(IClaReference refVar)
        {
            return this == refVar;
        }

    }
}

namespace Clarion.RefWraps
{
    /// <summary>
    /// Field wrapper for PDECIMALRef. All storage and any adjustment of values belong to the
    /// supplied delegates.
    /// </summary>
    public class PDECIMALRefField :  PDECIMALRef, IClaFieldReference
    {
        public delegate ClaDecimal GetterDelegate();
        public delegate void SetterDelegate(ClaDecimal decValue);

		private PDECIMALRefField.GetterDelegate       m_Getter;
		private PDECIMALRefField.SetterDelegate       m_Setter;
        private Object     m_oTarget;
	    private int        m_iIndex;
	    private int        m_iGroupIndex;

        public PDECIMALRefField(
            PDECIMALRefField.GetterDelegate delegateGet,
			PDECIMALRefField.SetterDelegate delegateSet,
			int iIndex,
            int iGroupIndex,
            Object oTarget)
        {
			m_Getter = delegateGet;
			m_Setter = delegateSet;
			m_iIndex = iIndex;
            m_iGroupIndex = iGroupIndex;
            m_oTarget = m_Getter.Target;
        }

        public override ClaDecimal GetValue()
        {
            return m_Getter();
        }

        public override void SetValue(ClaDecimal decValue)
        {
            m_Setter(decValue);
        }

        public override bool RefEqual(IClaReference refVar)
        {
            // The other side must be a PDECIMALRefField. A Clarion_ClaDecimalRefField over the
            // same delegates throws InvalidCastException.
            return (System.Delegate)m_Getter == (System.Delegate)((PDECIMALRefField)refVar).m_Getter
                && (System.Delegate)m_Setter == (System.Delegate)((PDECIMALRefField)refVar).m_Setter;
        }

	    #region IClaFieldReference Members

		public Object __GetTarget()
		{
			return m_oTarget;
        }

		public int __GetIndex()
        {
			return m_iIndex;
        }

		public int __GetGroupIndex()
        {
			return m_iGroupIndex;
        }

	    #endregion
    }
}

#endregion


#region Clarion_ClaTimeRef

namespace Clarion.RefWraps
{
    /// <summary>
    /// Base for ClaTime wrappers. Besides a ClaTime conversion, it also offers an implicit
    /// conversion to int.
    /// </summary>
    public abstract class Clarion_ClaTimeRef : IClaReference, System.IDisposable
	{
        public abstract bool RefEqual(IClaReference refVar);

        public abstract ClaTime GetValue();
        public abstract void SetValue(ClaTime timeValue);

        #region IClaReference Members

        public Object Value
        {
            get
            {
                return GetValue();
            }
            set
            {
                SetValue((ClaTime)value);
            }
        }

        public System.Type RefType
        {
            get { return typeof(ClaTime); }
        }

        #endregion

        public static implicit operator ClaTime(Clarion_ClaTimeRef rVar)
        {
            return rVar.GetValue();
        }

        /// <summary>
        /// Reads the current value and applies ClaTime's own explicit conversion to int, so the
        /// number produced is whatever ClaTime defines. A null wrapper throws
        /// NullReferenceException.
        /// </summary>
        public static implicit operator int(Clarion_ClaTimeRef rVar)
        {
            return (int)rVar.GetValue();
        }

        public override string ToString()
        {
            return GetValue().ToString();
        }
    
        #region IDisposable Members

        public void Dispose()
        {
        }

        #endregion
    }
}



namespace Clarion.RefWraps
{
    public class Clarion_ClaTimeRefVar : Clarion_ClaTimeRef
    {
        /// <summary>
        /// Public field holding the wrapped ClaTime, replaced as a whole by SetValue.
        /// </summary>
        public ClaTime m_timeValue;

        public Clarion_ClaTimeRefVar()
        {
        }

        public Clarion_ClaTimeRefVar(
            ClaTime timeValue)
        {
            m_timeValue = timeValue;
        }
        public override ClaTime GetValue()
        {
            return m_timeValue;
        }

        public override void SetValue(ClaTime timeValue)
        {
            m_timeValue = timeValue;
        }

        public override bool RefEqual(IClaReference refVar)
        {
            return this == refVar;
        }

    }
}

namespace Clarion.RefWraps
{
    /// <summary>
    /// Field wrapper for ClaTime values. Reads and writes run the supplied delegates each time.
    /// </summary>
    public class Clarion_ClaTimeRefField :  Clarion_ClaTimeRef, IClaFieldReference
    {
        public delegate ClaTime GetterDelegate();
        public delegate void SetterDelegate(ClaTime timeValue);

		private Clarion_ClaTimeRefField.GetterDelegate       m_Getter;
		private Clarion_ClaTimeRefField.SetterDelegate       m_Setter;
        private Object     m_oTarget;
	    private int        m_iIndex;
	    private int        m_iGroupIndex;

        public Clarion_ClaTimeRefField(
            Clarion_ClaTimeRefField.GetterDelegate delegateGet,
			Clarion_ClaTimeRefField.SetterDelegate delegateSet,
			int iIndex,
            int iGroupIndex,
            Object oTarget)
        {
			m_Getter = delegateGet;
			m_Setter = delegateSet;
			m_iIndex = iIndex;
            m_iGroupIndex = iGroupIndex;
            m_oTarget = m_Getter.Target;
        }

        public override ClaTime GetValue()
        {
            return m_Getter();
        }

        public override void SetValue(ClaTime timeValue)
        {
            m_Setter(timeValue);
        }

        public override bool RefEqual(IClaReference refVar)
        {
            // Matching needs the same getter and the same setter. The wrapper's kind must be
            // Clarion_ClaTimeRefField, or the cast throws.
            return (System.Delegate)m_Getter == (System.Delegate)((Clarion_ClaTimeRefField)refVar).m_Getter
                && (System.Delegate)m_Setter == (System.Delegate)((Clarion_ClaTimeRefField)refVar).m_Setter;
        }

	    #region IClaFieldReference Members

		public Object __GetTarget()
		{
			return m_oTarget;
        }

		public int __GetIndex()
        {
			return m_iIndex;
        }

		public int __GetGroupIndex()
        {
			return m_iGroupIndex;
        }

	    #endregion
    }
}

#endregion


#region Clarion_ClaDateRef

namespace Clarion.RefWraps
{
    /// <summary>
    /// Base for ClaDate wrappers. Like the ClaTime base, it converts both to ClaDate and to int.
    /// </summary>
    public abstract class Clarion_ClaDateRef : IClaReference, System.IDisposable
	{
        public abstract bool RefEqual(IClaReference refVar);

        public abstract ClaDate GetValue();
        public abstract void SetValue(ClaDate dateValue);

        #region IClaReference Members

        public Object Value
        {
            get
            {
                return GetValue();
            }
            set
            {
                SetValue((ClaDate)value);
            }
        }

        public System.Type RefType
        {
            get { return typeof(ClaDate); }
        }

        #endregion

        public static implicit operator ClaDate(Clarion_ClaDateRef rVar)
        {
            return rVar.GetValue();
        }

        /// <summary>
        /// Goes through ClaDate's explicit int conversion on the value read at that moment.
        /// </summary>
        public static implicit operator int(Clarion_ClaDateRef rVar)
        {
            return (int)rVar.GetValue();
        }

        public override string ToString()
        {
            return GetValue().ToString();
        }
    
        #region IDisposable Members

        public void Dispose()
        {
        }

        #endregion
    }
}



namespace Clarion.RefWraps
{
    public class Clarion_ClaDateRefVar : Clarion_ClaDateRef
    {
        /// <summary>
        /// Public field holding the wrapped ClaDate, replaced as a whole by SetValue.
        /// </summary>
        public ClaDate m_dateValue;

        public Clarion_ClaDateRefVar()
        {
        }

        public Clarion_ClaDateRefVar(
            ClaDate dateValue)
        {
            m_dateValue = dateValue;
        }
        public override ClaDate GetValue()
        {
            return m_dateValue;
        }

        public override void SetValue(ClaDate dateValue)
        {
            m_dateValue = dateValue;
        }

        public override bool RefEqual(IClaReference refVar)
        {
            return this == refVar;
        }

    }
}

namespace Clarion.RefWraps
{
    /// <summary>
    /// Field wrapper for ClaDate values, with the captured target, index and group index kept for
    /// IClaFieldReference callers.
    /// </summary>
    public class Clarion_ClaDateRefField :  Clarion_ClaDateRef, IClaFieldReference
    {
        public delegate ClaDate GetterDelegate();
        public delegate void SetterDelegate(ClaDate dateValue);

		private Clarion_ClaDateRefField.GetterDelegate       m_Getter;
		private Clarion_ClaDateRefField.SetterDelegate       m_Setter;
        private Object     m_oTarget;
	    private int        m_iIndex;
	    private int        m_iGroupIndex;

        public Clarion_ClaDateRefField(
            Clarion_ClaDateRefField.GetterDelegate delegateGet,
			Clarion_ClaDateRefField.SetterDelegate delegateSet,
			int iIndex,
            int iGroupIndex,
            Object oTarget)
        {
			m_Getter = delegateGet;
			m_Setter = delegateSet;
			m_iIndex = iIndex;
            m_iGroupIndex = iGroupIndex;
            m_oTarget = m_Getter.Target;
        }

        public override ClaDate GetValue()
        {
            return m_Getter();
        }

        public override void SetValue(ClaDate dateValue)
        {
            m_Setter(dateValue);
        }

        public override bool RefEqual(IClaReference refVar)
        {
            // Delegate equality on both accessors. A wrapper of any other type throws
            // InvalidCastException.
            return (System.Delegate)m_Getter == (System.Delegate)((Clarion_ClaDateRefField)refVar).m_Getter
                && (System.Delegate)m_Setter == (System.Delegate)((Clarion_ClaDateRefField)refVar).m_Setter;
        }

	    #region IClaFieldReference Members

		public Object __GetTarget()
		{
			return m_oTarget;
        }

		public int __GetIndex()
        {
			return m_iIndex;
        }

		public int __GetGroupIndex()
        {
			return m_iGroupIndex;
        }

	    #endregion
    }
}

#endregion


#region System_DecimalRefField

namespace Clarion.RefWraps
{
	/// <summary>
	/// Field wrapper for System.Decimal values. It derives from System_DecimalRef, which is
	/// declared further down this file, as C# permits.
	/// </summary>
	public class System_DecimalRefField :  System_DecimalRef, IClaFieldReference
    {
        public delegate decimal GetterDelegate();
        public delegate void SetterDelegate(decimal iValue);

		private System_DecimalRefField.GetterDelegate       m_Getter;
		private System_DecimalRefField.SetterDelegate       m_Setter;
        private Object     m_oTarget;
	    private int        m_iIndex;
	    private int        m_iGroupIndex;

        public System_DecimalRefField(
            System_DecimalRefField.GetterDelegate delegateGet,
			System_DecimalRefField.SetterDelegate delegateSet,
			int iIndex,
            int iGroupIndex,
            Object oTarget)
        {
			m_Getter = delegateGet;
			m_Setter = delegateSet;
			m_iIndex = iIndex;
            m_iGroupIndex = iGroupIndex;
            m_oTarget = m_Getter.Target;
        }

        public override decimal GetValue()
        {
            return m_Getter();
        }

        public override void SetValue(decimal decValue)
        {
            // No rounding or scale change happens here. The decimal reaches the setter exactly as
            // passed.
            m_Setter(decValue);
        }

        public override bool RefEqual(IClaReference refVar)
        {
            return (System.Delegate)m_Getter == (System.Delegate)((System_DecimalRefField)refVar).m_Getter
                && (System.Delegate)m_Setter == (System.Delegate)((System_DecimalRefField)refVar).m_Setter;
        }

	    #region IClaFieldReference Members

		public Object __GetTarget()
		{
			return m_oTarget;
        }

		public int __GetIndex()
        {
			return m_iIndex;
        }

		public int __GetGroupIndex()
        {
			return m_iGroupIndex;
        }

	    #endregion
    }
}

#endregion


namespace Clarion.RefWraps
{
    /// <summary>
    /// Base for System.Decimal wrappers. The Value setter needs a boxed decimal, so a boxed int 5
    /// throws InvalidCastException.
    /// </summary>
    public abstract class System_DecimalRef : IClaReference, System.IDisposable
	{
        public abstract bool RefEqual(IClaReference refVar);

        public abstract decimal GetValue();
        public abstract void SetValue(decimal iValue);

        #region IClaReference Members

        public Object Value
        {
            get
            {
                return GetValue();
            }
            set
            {
                SetValue((decimal)value);
            }
        }

        public System.Type RefType
        {
            get { return typeof(decimal); }
        }

        #endregion


        public static implicit operator decimal(System_DecimalRef rVar)
        {
            return rVar.GetValue();
        }

        public override string ToString()
        {
            // Decimal formatting keeps the value's scale, so 1.50m prints as "1.50" with the
            // current culture's separator, while 1.5m prints as "1.5".
            return GetValue().ToString();
        }

        #region IDisposable Members

        public void Dispose()
        {
        }

        #endregion
    }//System_DecimalRef
}



namespace Clarion.RefWraps
{
    public class System_DecimalRefVar : System_DecimalRef
    {
        /// <summary>
        /// Public and starts at 0m when the parameterless constructor is used.
        /// </summary>
        public decimal m_decValue;

        public System_DecimalRefVar()
        {
        }

        public System_DecimalRefVar(
            decimal decValue)
        {
            m_decValue = decValue;
        }
        public override decimal GetValue()
        {
            return m_decValue;
        }

        public override void SetValue(decimal decValue)
        {
            // Stores the decimal as given, scale included, so a later ToString shows the trailing
            // zeros it came with.
            m_decValue = decValue;
        }

        public override bool RefEqual(IClaReference refVar)
        {
            // Identity only, like every RefVar here. A System_DecimalRefField never equals this
            // wrapper.
            return this == refVar;
        }


    }
}
