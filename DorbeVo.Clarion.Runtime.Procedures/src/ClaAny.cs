/*
 * Wraps a Clarion ANY value that either holds a plain value or points at another variable through
 * an IClaReference, with the single field m_RefOrVal deciding which. Reads go through Value, which
 * returns one of three things: the referenced variable's current value, the stored value, or an
 * empty string when nothing is held. Writes through Value convert the incoming data to fit the
 * referenced variable's type. The private array helpers copy or fill array targets one element at
 * a time, converting each element first. The static comparison and arithmetic methods and the
 * IConvertible members all read Value and hand the work to RTLSupport conversion and operator
 * routines.
 */
using System;
using Clarion.RefWraps;

namespace Clarion
{
    public class ClaAny : ICloneable, IConvertible
    {
        #region Value class for Any values...
        /// <summary>
        /// Holds either an IClaReference, which makes this instance a reference, or a plain value.
        /// Null means empty and reads back as an empty string.
        /// </summary>
        private object m_RefOrVal = null;

        public ClaAny()
        {
        }

        /// <summary>
        /// The source's reference or value object is shared, not copied, so a copy of a reference
        /// writes through to the same variable as its source. A null source gives an empty
        /// instance.
        /// </summary>
        public ClaAny(ClaAny src)
        {
            if (src == null)
            {
                m_RefOrVal = null;
                return;
            }

            m_RefOrVal = src.m_RefOrVal;
        }

        /// <summary>
        /// Constructor for ClaAny Value...
        /// </summary>
        /// <param name="src"></param>
        public ClaAny(object src)
        {
            // Goes through the Value setter, so a ClaAny passed as object is unwrapped, a group is
            // stored as its string form and an enum as its integer.
            Value = src;
        }

        /// <summary>
        /// Constructor for ClaAny Reference...
        /// </summary>
        /// <param name="src"></param>
        public ClaAny(IClaReference src)
        {
            // An IClaReference argument selects this overload and makes the instance a reference;
            // the value it points at is not read here.
            Reference = src;
        }

        public object Clone()
        {
            // In reference mode the clone points at the same variable as this instance, so writing
            // the clone's Value changes that variable too.
            return new ClaAny(this);
        }

        public object Value
        {
            get
            {
                // In reference mode every read fetches the value live from the referenced
                // variable.
                if (IsRef())
                {
                    return ((IClaReference)m_RefOrVal).Value;
                }
                else
                    if (m_RefOrVal == null)
                    {
                        return (string.Empty);
                    }
                    else
                    {
                        return m_RefOrVal;
                    }
            }
            set
            {
                // Unwrapping a ClaAny first means that assigning one ANY to another copies its
                // current value, not its reference.
                if (value is ClaAny)
                    value = ((ClaAny)value).Value;

                // In reference mode the referenced variable is never replaced; the new value is
                // converted to fit that variable's type and written into it.
                if (IsRef())
                {
                    IClaReference claRef = (IClaReference)m_RefOrVal;
                    Type refType = m_RefOrVal.GetType();

                    System.Array toArr = claRef.Value as System.Array;
                    System.Array fromArr = value as System.Array;

                    // String references of a non-plain kind are converted by the kind's name, so
                    // the stored value keeps that kind's form.
                    if (refType == typeof(ClaString) &&
                        ((ClaString)m_RefOrVal).Kind != ClaString.EStringKind.String)
                    {
                        claRef.Value = RTLSupport.CastObjectToTypedObject(value,
                            ((ClaString)m_RefOrVal).Kind.ToString());
                    }
                    else if (refType == typeof(PDECIMALRefField))
                    {
                        // PDECIMAL reference fields are converted to the PDECIMAL type name
                        // instead of going through RefType as the final branch does.
                        claRef.Value = RTLSupport.CastObjectToTypedObject(value,
                            "PDECIMAL");
                    }
                    else if (m_RefOrVal is CGroup)
                    {
                        // A group source is assigned as is; any other source is first cast to a
                        // ClaString and then spread over the referenced group by RTLGroupSupport.
                        if (value is CGroup)
                            claRef.Value = value;
                        else
                        {
                            ClaString valStr = (ClaString)RTLSupport.CastObjectToTypedObject(value,
                            "Clarion.ClaString");
                            RTLGroupSupport.CastClarion_ClaStringToClarion_CGroup((CGroup)m_RefOrVal, valStr);
                        }
                    }
                    else if (claRef.Value != null && claRef.RefType.IsArray ||
                             value != null && value.GetType().IsArray)
                    {
                        // There are three cases. Array to array copies element by element over the
                        // overlapping bounds. Array to scalar takes the element at all-zero
                        // indexes. Scalar to array fills every element with the same converted
                        // value.
                        if (value != null && value.GetType().IsArray)
                        {
                            if (claRef.RefType.IsArray)
                            {
                                CopyArray((Array)value, (Array)claRef.Value);
                            }
                            else
                            {
                                claRef.Value = RTLSupport.CastObjectToTypedObject(
                                    GetFirstElem((Array)value),
                                    claRef.RefType.ToString());
                            }
                        }
                        else
                            FillArray((Array)claRef.Value, value);
                    }
                    else
                    {
                        // Default: cast the value to the referenced variable's type by type name
                        // and store it.
                        claRef.Value = RTLSupport.CastObjectToTypedObject(value,
                            claRef.RefType.ToString());
                    }
                }
                else
                {
                    // A group is stored as its string form.
                    if (value is CGroup)
                    {
                        m_RefOrVal = RTLGroupSupport.CastClarion_CGroupToClarion_ClaString((CGroup)value);
                        return;
                    }

                    // An enum is stored as its integer value, so later reads return an int rather
                    // than the enum.
                    if (value is Enum)
                    {
                        m_RefOrVal = (int)value;
                        return;
                    }
                    else
                        m_RefOrVal = value;
                }
            }
        }

        /// <summary>
        /// Returns the element whose index is zero in every dimension, e.g. arr[0,0] for a
        /// two-dimensional array; an array with no elements makes GetValue throw.
        /// </summary>
        private object GetFirstElem(Array arr)
        {
            int rank = arr.Rank;
            int[] idxs = new int[rank];
            for (int i = 0; i < rank; i++)
            {
                idxs[i] = 0;
            }
            return arr.GetValue(idxs);
        }

        /// <summary>
        /// Both arrays must have the same rank or InvalidCastException is thrown. idxs is one
        /// shared index buffer that the recursive overload fills one dimension at a time.
        /// </summary>
        private void CopyArray(Array from, Array to)
        {
            int rank = from.Rank;

            if (rank != to.Rank)
                throw new InvalidCastException("Arrays have different ranks");

            int[] idxs = new int[rank];
            CopyArray(from, to, 0, idxs, rank);
        }

        /// <summary>
        /// Each dimension is walked only up to the smaller of the two upper bounds, so only the
        /// overlap is copied. Copying a 5-element array into a 3-element one sets indexes 0 to 2,
        /// and a shorter source leaves the tail of the target unchanged.
        /// </summary>
        private void CopyArray(Array from, Array to, int curdim, int[] idxs, int rank)
        {
            if (curdim < rank)
            {
                int ubFrom = Math.Min(to.GetUpperBound(curdim), from.GetUpperBound(curdim));
                for (int i = 0; i <= ubFrom; i++)
                {
                    idxs[curdim] = i;
                    CopyArray(from, to, curdim + 1, idxs, rank);
                }
            }
            else
            {
                // At full depth idxs names one element, which is converted to the target element
                // type and then written.
                object val = from.GetValue(idxs);
                val = ConvertToArrayElem(to, val);
                SetArrayElem(to, idxs, val);
            }
        }

        private void FillArray(Array arr, Object val)
        {
            // The value is converted once up front, and the same converted object is written to
            // every element.
            val = ConvertToArrayElem(arr, val);
            int rank = arr.Rank;
            int[] idxs = new int[rank];
            FillArray(arr, val, 0, idxs, rank);
        }

        /// <summary>
        /// Uses the same recursion as CopyArray, but over the target's full bounds; e.g. a 2 by 3
        /// array gets six writes.
        /// </summary>
        private void FillArray(Array arr, object val, int curdim, int[] idxs, int rank)
        {
            if (curdim < rank)
            {
                int ub = arr.GetUpperBound(curdim);
                for (int i = 0; i <= ub; i++)
                {
                    idxs[curdim] = i;
                    FillArray(arr, val, curdim + 1, idxs, rank);
                }
            }
            else
            {
                SetArrayElem(arr, idxs, val);
            }
        }

        /// <summary>
        /// Clarion element types are updated in place, so the element objects already held by the
        /// array stay the same; other types are replaced with SetValue.
        /// </summary>
        private void SetArrayElem(Array arr, int[] idxs, object val)
        {
            Type elemType = arr.GetType().GetElementType();
            if (elemType == typeof(ClaDecimal))
            {
                // The existing ClaDecimal element is assigned from val and stored back. val must
                // already be a ClaDecimal, which ConvertToArrayElem tries to ensure, or the cast
                // throws.
                ClaDecimal claDec = (ClaDecimal)arr.GetValue(idxs);
                claDec.Assign((ClaDecimal)val);
                arr.SetValue(claDec, idxs);
            }
            else if (elemType.IsSubclassOf(typeof(ClaString)))
            {
                // Reached only for ClaString subclasses, since IsSubclassOf is false for ClaString
                // itself; an array of exactly ClaString or exactly CGroup falls to SetValue below.
                // Here the element's text is replaced with val.ToString().
                ClaString clas = (ClaString)arr.GetValue(idxs);
                clas.AssignString(val.ToString());
            }
            else if (elemType.IsSubclassOf(typeof(CGroup)))
            {
                CGroup grp = (CGroup)arr.GetValue(idxs);
                // Copies val into the existing group element rather than replacing it.
                grp.__CLA_CopyFrom(val);
            }
            else
            {
                arr.SetValue(val, idxs);
            }
        }
        
        /// <summary>
        /// Tries to cast val to the array's element type by name. If the cast throws, the exception
        /// is swallowed and val is returned unchanged for SetArrayElem to handle.
        /// </summary>
        private object ConvertToArrayElem(Array arr, object val)
        {
            Type elemType = arr.GetType().GetElementType();
            try
            {
                val = RTLSupport.CastObjectToTypedObject(val,
                    elemType.ToString());
            }
            catch (Exception)
            {
                // try only
            }
            return val;
        }

        public override string ToString()
        {
            // An empty instance reads as an empty string through Value, so it prints as empty
            // text.
            return Value.ToString();
        }

        public IClaReference Reference
        {
            get
            {
                // Returns null when a plain value is held, so callers can test for reference mode
                // this way as well as with IsRef.
                if (m_RefOrVal is IClaReference)
                    return (IClaReference)m_RefOrVal;
                else
                    return null;
            }
            set
            {
                // Assigning null clears the instance to empty; assigning a reference discards any
                // stored plain value.
                m_RefOrVal = value;
            }
        }

        public bool IsRef()
        {
            return (m_RefOrVal == null) ? false : m_RefOrVal is IClaReference;
        }
        #endregion

        /// <summary>
        /// Compares the two values; string values are compared without
        /// trailing spaces, optionally ignoring case.
        /// </summary>
        /// <param name="val1">ClaAny val1.</param>
        /// <param name="val2">ClaAny val2.</param>
        /// <param name="bInsensitive">Compare strings case insensitive.</param>
        public static bool Equals(ClaAny val1, ClaAny val2, bool bInsensitive)
        {
            // Text comparison applies only when val1 is a string, ClaString or char and val2 is a
            // string or ClaString. Both sides have trailing spaces trimmed and, if bInsensitive,
            // are upper-cased, e.g. "ab  " equals "AB" when insensitive. All other pairs go to
            // ClaValueEquality.
            if (val1.Value is string || val1.Value is ClaString || val1.Value is char)
            {
                if (val2.Value is string || val2.Value is ClaString || val2.Value is string)
                {
                    if (bInsensitive)
                    {
                        return (val1.Value.ToString().TrimEnd(new char[] { ' ' }).ToUpper() ==
                            val2.Value.ToString().TrimEnd(new char[] { ' ' }).ToUpper());
                    }
                    else
                    {
                        return (val1.Value.ToString().TrimEnd(new char[] { ' ' }) ==
                            val2.Value.ToString().TrimEnd(new char[] { ' ' }));
                    }
                }
            }
            return (Clarion.RTLSupport.ClaOperators.ClaValueEquality(val1.Value, val2.Value));
        }

        /// <summary>
        /// 1 if val1 is greater than val2
        /// -1 if val1 is less than val2
        /// 0 if equal
        /// </summary>
        /// <param name="val1"></param>
        /// <param name="val2"></param>
        /// <returns></returns>
        public static int Compare(ClaAny val1, ClaAny val2)
        {
            object valo1;
            // String operands are converted to a Real ClaDecimal before comparing, so text values
            // are ordered by the ClaDecimal they convert to, not by their characters.
            if (val1.Value is string || val1.Value is ClaString)
            {
                valo1 = Clarion.RTLSupport.CastStringToClaDecimal(val1.Value.ToString(), ClaDecimal.EDecimalKind.Real);
            }
            else
            {
                valo1 = val1.Value;
            }
            object valo2;
            if (val2.Value is string || val2.Value is ClaString)
            {
                valo2 = Clarion.RTLSupport.CastStringToClaDecimal(val2.Value.ToString(), ClaDecimal.EDecimalKind.Real);
            }
            else
            {
                valo2 = val2.Value;
            }
            // If neither ClaLessThan nor ClaGreaterThan holds, the result is 0.
            if (Clarion.RTLSupport.ClaOperators.ClaLessThan(valo1, valo2))
                return (-1);
            if (Clarion.RTLSupport.ClaOperators.ClaGreaterThan(valo1, valo2))
                return (1);
            return (0);
        }

        /// <summary>
        /// Adds the two values...
        /// </summary>
        /// <param name="val1"></param>
        /// <param name="val2"></param>
        /// <returns></returns>
        public static ClaAny Add(ClaAny val1, ClaAny val2)
        {
            // Each arithmetic method reads both Values, applies the matching ClaOperators routine
            // and wraps the result in a new ClaAny through the Value setter. Neither operand is
            // changed, even when it is a reference.
            object val = Clarion.RTLSupport.ClaOperators.ClaAdd(val1.Value, val2.Value);
            return new ClaAny(val);
        }

        public static ClaAny Subtract(ClaAny val1, ClaAny val2)
        {
            return new ClaAny(Clarion.RTLSupport.ClaOperators.ClaSubtract(val1.Value, val2.Value));
        }

        public static ClaAny Multiply(ClaAny val1, ClaAny val2)
        {
            return new ClaAny(Clarion.RTLSupport.ClaOperators.ClaMultiply(val1.Value, val2.Value));
        }

        public static ClaAny Divide(ClaAny val1, ClaAny val2)
        {
            return new ClaAny(Clarion.RTLSupport.ClaOperators.ClaDivide(val1.Value, val2.Value));
        }

        public static ClaAny Modulus(ClaAny val1, ClaAny val2)
        {
            return new ClaAny(Clarion.RTLSupport.ClaOperators.ClaModulus(val1.Value, val2.Value));
        }

        public static ClaAny Power(ClaAny val1, ClaAny val2)
        {
            return new ClaAny(Clarion.RTLSupport.ClaOperators.ClaPower(val1.Value, val2.Value));
        }

        #region IConvertible Members

        public TypeCode GetTypeCode()
        {
            return TypeCode.Object;
        }

        /// <summary>
        /// Each To* member ignores the format provider and casts Value with RTLSupport by the
        /// target type's full name, e.g. "System.Boolean". The unboxing cast throws
        /// InvalidCastException if the helper returns another type.
        /// </summary>
        public bool ToBoolean(IFormatProvider provider)
        {
            return (bool)Clarion.RTLSupport.CastObjectToTypedObject(this.Value,
                typeof(bool).ToString());
        }

        public byte ToByte(IFormatProvider provider)
        {
            return (byte)Clarion.RTLSupport.CastObjectToTypedObject(this.Value,
                typeof(byte).ToString());
        }

        public char ToChar(IFormatProvider provider)
        {
            return (char)Clarion.RTLSupport.CastObjectToTypedObject(this.Value,
                typeof(char).ToString());
        }

        public DateTime ToDateTime(IFormatProvider provider)
        {
            return (DateTime)Clarion.RTLSupport.CastObjectToTypedObject(this.Value,
                typeof(DateTime).ToString());
        }

        public decimal ToDecimal(IFormatProvider provider)
        {
            return (decimal)Clarion.RTLSupport.CastObjectToTypedObject(this.Value,
                typeof(decimal).ToString());
        }

        public double ToDouble(IFormatProvider provider)
        {
            return (double)Clarion.RTLSupport.CastObjectToTypedObject(this.Value,
                typeof(double).ToString());
        }

        public short ToInt16(IFormatProvider provider)
        {
            return (short)Clarion.RTLSupport.CastObjectToTypedObject(this.Value,
                typeof(short).ToString());
        }

        public int ToInt32(IFormatProvider provider)
        {
            return (int)Clarion.RTLSupport.CastObjectToTypedObject(this.Value,
                typeof(int).ToString());
        }

        public long ToInt64(IFormatProvider provider)
        {
            return (long)Clarion.RTLSupport.CastObjectToTypedObject(this.Value,
                typeof(long).ToString());
        }

        public sbyte ToSByte(IFormatProvider provider)
        {
            return (sbyte)Clarion.RTLSupport.CastObjectToTypedObject(this.Value,
                typeof(sbyte).ToString());
        }

        public float ToSingle(IFormatProvider provider)
        {
            return (float)Clarion.RTLSupport.CastObjectToTypedObject(this.Value,
                typeof(float).ToString());
        }

        public string ToString(IFormatProvider provider)
        {
            return (string)Clarion.RTLSupport.CastObjectToTypedObject(this.Value,
                typeof(string).ToString());
        }

        public object ToType(Type conversionType, IFormatProvider provider)
        {
            // Asking for object returns this ClaAny itself, not its value.
            if (conversionType == typeof(object))
            {
                return this;
            }
            else
            {
                return Clarion.RTLSupport.CastObjectToTypedObject(this.Value,
                conversionType.ToString());
            }
        }

        public ushort ToUInt16(IFormatProvider provider)
        {
            return (ushort)Clarion.RTLSupport.CastObjectToTypedObject(this.Value,
                typeof(ushort).ToString());
        }

        public uint ToUInt32(IFormatProvider provider)
        {
            return (uint)Clarion.RTLSupport.CastObjectToTypedObject(this.Value,
                typeof(uint).ToString());
        }

        public ulong ToUInt64(IFormatProvider provider)
        {
            return (ulong)Clarion.RTLSupport.CastObjectToTypedObject(this.Value,
                typeof(ulong).ToString());
        }

        #endregion
    }
}
