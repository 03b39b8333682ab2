/*
 * Converts a loosely typed runtime value into a ClaTime, System.DateTime, System.Decimal or
 * ClaDecimal. Each of the four public methods starts the same way: it unwraps an IClaReference to
 * its Value, replaces a convertible nullable wrapper with its value, then rejects null with a
 * SystemException. The unwrapped value is then tested against a fixed chain of types. Text-like
 * inputs (a CGroup flattened to ClaString, ClaString, String, Char) go through the string parsers,
 * Boolean goes through CastBoolToLong, numbers go through casts or constructors, and a ClaAny
 * recurses on its Value. Any type that matches no test ends in InvalidCastException.
 */
using Clarion.RefWraps;
using System;
using System.Windows.Forms;

namespace Clarion
{
    /// <summary>
    /// This partial class RTLSupport contains functions that handle the casting of various Clarion types to
    /// a chosen CLR type.
    /// </summary>
    public partial class RTLSupport
    {
        /// <summary>CastObjectToClaTime(any) : LONG(STRING()), LONG(BOOL())...</summary>
        public static ClaTime CastObjectToClaTime(object oAny)
        {
            // A reference is unwrapped first so that the nullable check and every type test below
            // see the referenced value rather than the wrapper. A reference whose Value is null
            // therefore ends at the null check.
            if (oAny is IClaReference)
                oAny = ((IClaReference)oAny).Value;
            // This runs after reference unwrapping, so a reference to a nullable wrapper is
            // handled too. The value put in its place may itself be null, which the next check
            // catches.
            if (IsConvertableNullableInteranalClarionTypeOfExpr(oAny))
                oAny = GetNullableValue(oAny);

            // Null is rejected before the type chain because no branch could match it. The caller
            // gets a SystemException rather than InvalidCastException, so the two failures can be
            // told apart.
            if (oAny == null)
                throw new System.SystemException("Cannot convert null to TIME");

            // The group is flattened to a ClaString and then parsed like any other text. String
            // results come back from CastStringToLong and are narrowed to int for the ClaTime
            // constructor. Floating and decimal inputs are truncated toward zero by the int cast,
            // so 12.7 becomes 12 and -12.7 becomes -12. A Decimal is routed through double before
            // that cast. A ClaAny recurses on its Value, which repeats the reference and nullable
            // unwrapping on the inner value.
            if (oAny is CGroup)
                // GROUPs that contain nested GROUPs are in fact "strings", except that the
                // entire memory block is not consecutive. Nested GROUP in fact (should) 
                // contain pointers to values in original GROUP.
                return new ClaTime((int)CastStringToLong(RTLGroupSupport.CastClarion_CGroupToClarion_ClaString((CGroup)oAny)));
            else if (oAny is ClaString)
                return new ClaTime((int)CastStringToLong((ClaString)oAny));
            else if (oAny is String)
                return new ClaTime((int)CastStringToLong((String)oAny));
            else if (oAny is System.Boolean)
                return new ClaTime((int)CastBoolToLong((System.Boolean)oAny));
            else if (oAny is System.Char)
                return new ClaTime((int)CastStringToLong(((System.Char)oAny).ToString()));
            else if (oAny is System.Byte)
                return new ClaTime((System.Byte)oAny);
            else if (oAny is System.SByte)
                return new ClaTime((System.SByte)oAny);
            else if (oAny is System.Int16)
                return new ClaTime((System.Int16)oAny);
            else if (oAny is System.UInt16)
                return new ClaTime((System.UInt16)oAny);
            else if (oAny is System.Int32)
                return new ClaTime((System.Int32)oAny);
            else if (oAny is System.UInt32)
                return new ClaTime((int)((System.UInt32)oAny));
            else if (oAny is System.Int64)
                return new ClaTime((int)((System.Int64)oAny));
            else if (oAny is System.UInt64)
                return new ClaTime((int)((System.UInt64)oAny));
            else if (oAny is System.Enum)
                return new ClaTime((int)oAny);
            else if (oAny is System.Single)
                return new ClaTime((int)((System.Single)oAny));
            else if (oAny is System.Double)
                return new ClaTime((int)((System.Double)oAny));
            else if (oAny is Clarion.ClaDate)
                return new ClaTime((int)((Clarion.ClaDate)oAny));
            else if (oAny is Clarion.ClaTime)
                return new ClaTime((int)((Clarion.ClaTime)oAny));
            else if (oAny is System.Decimal)
                // Decimal should not be casted to int! Casting backwards to a Decimal from a
                // LONG will give a different result than otherwise would have been the case.
                return new ClaTime((int)((double)(System.Decimal)oAny));
            else if (oAny is ClaDecimal)
                return new ClaTime((int)((ClaDecimal)oAny));
            else if (oAny is System.DateTime)  // System.DateTime is neither a "number" nor a "date".
                return (ClaTime)(System.DateTime)oAny;
            else if (oAny is ClaAny)
                return RTLSupport.CastObjectToClaTime(((ClaAny)oAny).Value);
            else
                throw new System.InvalidCastException();
        }


        /// <summary>CastObjectToDateTime(any) : CLASSTYPE, LONG()...</summary>
        public static System.DateTime CastObjectToDateTime(object oAny)
        {
            // The same unwrapping as in CastObjectToClaTime, so a reference is seen through before
            // any type test.
            if (oAny is IClaReference)
                oAny = ((IClaReference)oAny).Value;
            // The nullable replacement runs after reference unwrapping and may yield null, which
            // the following check rejects.
            if (IsConvertableNullableInteranalClarionTypeOfExpr(oAny))
                oAny = GetNullableValue(oAny);

            // Only date, time, DateTime and ClaAny inputs are accepted here. Numbers and strings,
            // which the other casts parse, end in InvalidCastException. The ClaDate and ClaTime
            // branches rely on those types' explicit conversions to DateTime.
            if (oAny == null)
                throw new System.SystemException("Cannot convert null to System.DateTime");
            else if (oAny is Clarion.ClaDate)
                return (System.DateTime)((Clarion.ClaDate)oAny);
            else if (oAny is Clarion.ClaTime)
                return (System.DateTime)((Clarion.ClaTime)oAny);
            else if (oAny is System.DateTime)
                return (System.DateTime)oAny;
            else if (oAny is ClaAny)
                return RTLSupport.CastObjectToDateTime(((ClaAny)oAny).Value);
            else
                throw new System.InvalidCastException();
        }


        /// <summary>CastObjectToDecimal(any) : DECIMAL, POINTER</summary>
        public static Decimal CastObjectToDecimal(object oAny)
        {
            // A reference is unwrapped before the nullable and null checks, in the same order as
            // the other casts.
            if (oAny is IClaReference)
                oAny = ((IClaReference)oAny).Value;
            // A nullable wrapper reached through a reference is also unwrapped here, because this
            // check sees the referenced value.
            if (IsConvertableNullableInteranalClarionTypeOfExpr(oAny))
                oAny = GetNullableValue(oAny);

            // A null input ends here with a SystemException, before any type test runs.
            if (oAny == null)
                throw new System.SystemException("Cannot convert null to DECIMAL");
            // Text inputs are parsed with CastStringToDecimal. A Boolean goes through
            // CastBoolToLong, and its long result widens implicitly to decimal. Every integral
            // type, UInt64 included, converts to decimal exactly. Single and Double use the
            // explicit decimal conversion, which throws OverflowException for NaN, infinity or
            // magnitudes beyond decimal's range. A System.Decimal is returned as is, and ClaDate,
            // ClaTime and ClaDecimal depend on their own explicit operators.
            if (oAny is CGroup)
                return RTLSupport.CastStringToDecimal(RTLGroupSupport.CastClarion_CGroupToClarion_ClaString((CGroup)oAny));
            else if (oAny is ClaString)
                return RTLSupport.CastStringToDecimal((ClaString)oAny);
            else if (oAny is String)
                return RTLSupport.CastStringToDecimal((String)oAny);
            else if (oAny is System.Boolean)
                return RTLSupport.CastBoolToLong((System.Boolean)oAny);
            else if (oAny is System.Char)
                return RTLSupport.CastStringToDecimal(((System.Char)oAny).ToString());
            else if (oAny is System.Byte)
                return (System.Byte)oAny;
            else if (oAny is System.SByte)
                return (System.SByte)oAny;
            else if (oAny is System.Int16)
                return (System.Int16)oAny;
            else if (oAny is System.UInt16)
                return (System.UInt16)oAny;
            else if (oAny is System.Int32)
                return (System.Int32)oAny;
            else if (oAny is System.UInt32)
                return (System.UInt32)oAny;
            else if (oAny is System.Int64)
                return (System.Int64)oAny;
            else if (oAny is System.UInt64)
                return (System.UInt64)oAny;
            else if (oAny is System.Enum)
                return (System.Int32)oAny;
            else if (oAny is System.Single)
                return (System.Decimal)((System.Single)oAny);
            else if (oAny is System.Double)
                return (System.Decimal)((System.Double)oAny);
            else if (oAny is Clarion.ClaDate)
                return (System.Decimal)((Clarion.ClaDate)oAny);
            else if (oAny is Clarion.ClaTime)
                return (System.Decimal)((Clarion.ClaTime)oAny);
            else if (oAny is System.Decimal)
                return (System.Decimal)oAny;
            else if (oAny is ClaDecimal)
                return (System.Decimal)((ClaDecimal)oAny);
            else if (oAny is ClaAny)
                return RTLSupport.CastObjectToDecimal(((ClaAny)oAny).Value);
            else
                throw new System.InvalidCastException();
        }


        /// <summary>CastObjectToClaDecimal(any) : LONG(NUMBER), STRING()...</summary>
        public static ClaDecimal CastObjectToClaDecimal(object oAny, ClaDecimal.EDecimalKind eKind)
        {
            // eKind is carried through the unwrapping and into the ClaAny recursion, so the nested
            // call builds the same kind of ClaDecimal.
            if (oAny is IClaReference)
                oAny = ((IClaReference)oAny).Value;
            // The nullable replacement runs on the already unwrapped reference value, and its
            // result may be null.
            if (IsConvertableNullableInteranalClarionTypeOfExpr(oAny))
                oAny = GetNullableValue(oAny);

            // A null input is rejected with a SystemException before any constructor is reached.
            if (oAny == null)
                throw new System.SystemException("Cannot convert null to CLADECIMAL");
            // The group branch calls CastStringToClaDecimal with the string alone, while the
            // String, ClaString and Char branches also pass eKind. Every non-text branch calls the
            // ClaDecimal constructor with the first two arguments both -1 and eKind last. The
            // static type of the third argument selects the constructor overload. ClaDate and
            // ClaTime are first cast to int, and an existing ClaDecimal is passed whole rather
            // than converted.
            if (oAny is CGroup)
                return RTLSupport.CastStringToClaDecimal(RTLGroupSupport.CastClarion_CGroupToClarion_ClaString((CGroup)oAny));
            else if (oAny is ClaString)
                return RTLSupport.CastStringToClaDecimal((ClaString)oAny, eKind);
            else if (oAny is String)
                return RTLSupport.CastStringToClaDecimal((String)oAny, eKind);
            else if (oAny is System.Boolean)
                return new ClaDecimal(-1, -1, RTLSupport.CastBoolToLong((System.Boolean)oAny), eKind);
            else if (oAny is System.Char)
                return RTLSupport.CastStringToClaDecimal(((System.Char)oAny).ToString(), eKind);
            else if (oAny is System.Byte)
                return new ClaDecimal(-1, -1, (System.Byte)oAny, eKind);
            else if (oAny is System.SByte)
                return new ClaDecimal(-1, -1, (System.SByte)oAny, eKind);
            else if (oAny is System.Int16)
                return new ClaDecimal(-1, -1, (System.Int16)oAny, eKind);
            else if (oAny is System.UInt16)
                return new ClaDecimal(-1, -1, (System.UInt16)oAny, eKind);
            else if (oAny is System.Int32)
                return new ClaDecimal(-1, -1, (System.Int32)oAny, eKind);
            else if (oAny is System.UInt32)
                return new ClaDecimal(-1, -1, (System.UInt32)oAny, eKind);
            else if (oAny is System.Int64)
                return new ClaDecimal(-1, -1, (System.Int64)oAny, eKind);
            else if (oAny is System.UInt64)
                return new ClaDecimal(-1, -1, (System.UInt64)oAny, eKind);
            else if (oAny is System.Enum)
                return new ClaDecimal(-1, -1, (int)oAny, eKind);
            else if (oAny is System.Single)
                return new ClaDecimal(-1, -1, (float)((System.Single)oAny), eKind);
            else if (oAny is System.Double)
                return new ClaDecimal(-1, -1, (double)((System.Double)oAny), eKind);
            else if (oAny is Clarion.ClaDate)
                return new ClaDecimal(-1, -1, (int)((Clarion.ClaDate)oAny), eKind);
            else if (oAny is Clarion.ClaTime)
                return new ClaDecimal(-1, -1, (int)((Clarion.ClaTime)oAny), eKind);
            else if (oAny is System.Decimal)
                return new ClaDecimal(-1, -1, (System.Decimal)oAny, eKind);
            else if (oAny is ClaDecimal)
                return new ClaDecimal(-1, -1, ((ClaDecimal)oAny), eKind);
            else if (oAny is ClaAny)
                return RTLSupport.CastObjectToClaDecimal(((ClaAny)oAny).Value, eKind);
            else
                throw new System.InvalidCastException();
        }
    }
}
