/*
 * Implements the runtime's binary arithmetic and comparison operators over boxed operands that may
 * be Clarion types or plain .NET values. Each public Cla* entry first unwraps operands that
 * IsConvertableNullableInteranalClarionTypeOfExpr accepts, and stops early when a nullable side
 * turns out to be empty. It then reduces both sides with CastToArithmetic to a small set of
 * numeric runtime types. That pair of runtime types becomes an OpInfo key into the shared
 * m_htOpToFunc table, whose entry is an inner Hashtable from EOpType to a delegate, and the typed
 * private helpers such as AddInt32 or LessClaDecimal have the matching delegate shapes.
 * Comparisons take a textual path first when both sides are string-like, and arithmetic results
 * are wrapped again with CreateNullable when a nullable operand took part.
 */
using System;
using System.Collections;
using Clarion.RefWraps;

namespace Clarion
{
  public partial class RTLSupport
  {
    public partial class ClaOperators
    {
      /// <summary>
      /// Each arithmetic helper converts both boxed operands to one numeric type with
      /// System.Convert, applies the C# operator and returns the boxed result. For integer targets
      /// Convert rounds fractions to the nearest even integer, so a boxed Double 2.5 becomes 2 and
      /// 3.5 becomes 4. It throws OverflowException for values outside the target range.
      /// </summary>
      private static Object
      AddInt32(Object o1, Object o2)
      {
        return Convert.ToInt32(o1) + Convert.ToInt32(o2);
      }

      private static Object
      AddInt64(Object o1, Object o2)
      {
        return Convert.ToInt64(o1) + Convert.ToInt64(o2);
      }

      private static Object
      AddSingle(Object o1, Object o2)
      {
        return Convert.ToSingle(o1) + Convert.ToSingle(o2);
      }

      private static Object
      AddDouble(Object o1, Object o2)
      {
        return Convert.ToDouble(o1) + Convert.ToDouble(o2);
      }

      /// <summary>
      /// Decimal arithmetic is always overflow-checked in C#, so a sum beyond about 7.9e28 throws
      /// OverflowException whatever the project setting.
      /// </summary>
      private static Object
      AddDecimal(Object o1, Object o2)
      {
        return Convert.ToDecimal(o1) + Convert.ToDecimal(o2);
      }

      /// <summary>
      /// Both sides go through CastObjectToClaDecimal with the eUndecided kind and are combined by
      /// ClaDecimal's own + operator, so precision and rounding of the result are whatever that
      /// type defines.
      /// </summary>
      private static Object
      AddClaDecimal(Object o1, Object o2)
      {
        return
          CastObjectToClaDecimal(
            o1,
            ClaDecimal.EDecimalKind.eUndecided
          ) + CastObjectToClaDecimal(
                o2,
                ClaDecimal.EDecimalKind.eUndecided
              );
      }

      /// <summary>
      /// Subtraction helpers mirror the addition ones, but operand order matters: o1 is the
      /// minuend, so 10 and 4 give 6.
      /// </summary>
      private static Object
      SubstructInt32(Object o1, Object o2)
      {
        return Convert.ToInt32(o1) - Convert.ToInt32(o2);
      }

      private static Object
      SubstructInt64(Object o1, Object o2)
      {
        return Convert.ToInt64(o1) - Convert.ToInt64(o2);
      }

      private static Object
      SubstructSingle(Object o1, Object o2)
      {
        return Convert.ToSingle(o1) - Convert.ToSingle(o2);
      }

      private static Object
      SubstructDouble(Object o1, Object o2)
      {
        return Convert.ToDouble(o1) - Convert.ToDouble(o2);
      }

      private static Object
      SubstructDecimal(Object o1, Object o2)
      {
        return Convert.ToDecimal(o1) - Convert.ToDecimal(o2);
      }

      private static Object
      SubstructClaDecimal(Object o1, Object o2)
      {
        return
          CastObjectToClaDecimal(
            o1,
            ClaDecimal.EDecimalKind.eUndecided
          ) - CastObjectToClaDecimal(
                o2,
                ClaDecimal.EDecimalKind.eUndecided
              );
      }

      private static Object
      MultiplyInt32(Object o1, Object o2)
      {
        return Convert.ToInt32(o1) * Convert.ToInt32(o2);
      }

      private static Object
      MultiplyInt64(Object o1, Object o2)
      {
        return Convert.ToInt64(o1) * Convert.ToInt64(o2);
      }

      /// <summary>
      /// Single keeps about seven significant digits, so the operands are narrowed before
      /// multiplying; 16777217 converted to Single is already 16777216, and the product with 1 is
      /// 16777216.
      /// </summary>
      private static Object
      MultiplySingle(Object o1, Object o2)
      {
        return Convert.ToSingle(o1) * Convert.ToSingle(o2);
      }

      private static Object
      MultiplyDouble(Object o1, Object o2)
      {
        return Convert.ToDouble(o1) * Convert.ToDouble(o2);
      }

      private static Object
      MultiplyDecimal(Object o1, Object o2)
      {
        return Convert.ToDecimal(o1) * Convert.ToDecimal(o2);
      }

      private static Object
      MultiplyClaDecimal(Object o1, Object o2)
      {
        return
          CastObjectToClaDecimal(
            o1,
            ClaDecimal.EDecimalKind.eUndecided
          ) * CastObjectToClaDecimal(
                o2,
                ClaDecimal.EDecimalKind.eUndecided
              );
      }

      /// <summary>
      /// Integer division truncates toward zero: 7 and 2 give 3, -7 and 2 give -3, and a zero
      /// divisor throws DivideByZeroException.
      /// </summary>
      private static Object
      DivideInt32(Object o1, Object o2)
      {
        return Convert.ToInt32(o1) / Convert.ToInt32(o2);
      }

      private static Object
      DivideInt64(Object o1, Object o2)
      {
        return Convert.ToInt64(o1) / Convert.ToInt64(o2);
      }

      /// <summary>
      /// Floating division by zero does not throw: 1 over 0 yields positive infinity and 0 over 0
      /// yields NaN.
      /// </summary>
      private static Object
      DivideSingle(Object o1, Object o2)
      {
        return Convert.ToSingle(o1) / Convert.ToSingle(o2);
      }

      private static Object
      DivideDouble(Object o1, Object o2)
      {
        return Convert.ToDouble(o1) / Convert.ToDouble(o2);
      }

      /// <summary>
      /// Unlike the floating versions, decimal division by zero throws DivideByZeroException.
      /// </summary>
      private static Object
      DivideDecimal(Object o1, Object o2)
      {
        return Convert.ToDecimal(o1) / Convert.ToDecimal(o2);
      }

      private static Object
      DivideClaDecimal(Object o1, Object o2)
      {
        return
          CastObjectToClaDecimal(
            o1,
            ClaDecimal.EDecimalKind.eUndecided
          ) / CastObjectToClaDecimal(
                o2,
                ClaDecimal.EDecimalKind.eUndecided
              );
      }

      /// <summary>
      /// Modulus helpers convert their operands the same way and hand them to the Modulus overload
      /// for that type, so the sign of the result and the zero-divisor behavior are decided there.
      /// </summary>
      private static Object
      ModulusInt32(Object o1, Object o2)
      {
        return Modulus(Convert.ToInt32(o1), Convert.ToInt32(o2));
      }

      private static Object
      ModulusInt64(Object o1, Object o2)
      {
        return Modulus(Convert.ToInt64(o1), Convert.ToInt64(o2));
      }

      private static Object
      ModulusSingle(Object o1, Object o2)
      {
        return Modulus(Convert.ToSingle(o1), Convert.ToSingle(o2));
      }

      private static Object
      ModulusDouble(Object o1, Object o2)
      {
        return Modulus(Convert.ToDouble(o1), Convert.ToDouble(o2));
      }

      private static Object
      ModulusDecimal(Object o1, Object o2)
      {
        return Modulus(Convert.ToDecimal(o1), Convert.ToDecimal(o2));
      }

      private static Object
      ModulusClaDecimal(Object o1, Object o2)
      {
        return
          Modulus(
            CastObjectToClaDecimal(o1, ClaDecimal.EDecimalKind.eUndecided),
            CastObjectToClaDecimal(o2, ClaDecimal.EDecimalKind.eUndecided)
          );
      }

      /// <summary>
      /// Math.Pow returns NaN for a negative base with a fractional exponent, for example -8 and
      /// 0.5, and positive infinity for 0 raised to a negative power.
      /// </summary>
      private static Object
      PowerDouble(Object o1, Object o2)
      {
        return Math.Pow(Convert.ToDouble(o1), Convert.ToDouble(o2));
      }

      /// <summary>
      /// Only the base becomes a ClaDecimal; the exponent goes through CastObjectToReal, and
      /// ClaDecimal.Power receives that converted value.
      /// </summary>
      private static Object
      PowerClaDecimal(Object o1, Object o2)
      {
        return ClaDecimal.Power(
          CastObjectToClaDecimal(o1, ClaDecimal.EDecimalKind.eUndecided),
          CastObjectToReal(o2)
        );
      }

      /// <summary>
      /// Comparison helpers return a plain bool and follow the same conversion rules as the
      /// arithmetic ones, so a boxed Double 2.4 compared as Int32 becomes 2 before the test.
      /// </summary>
      private static bool
      GreaterInt32(Object o1, Object o2)
      {
        return Convert.ToInt32(o1) > Convert.ToInt32(o2);
      }

      private static bool
      GreaterInt64(Object o1, Object o2)
      {
        return Convert.ToInt64(o1) > Convert.ToInt64(o2);
      }

      /// <summary>
      /// With NaN on either side every ordered comparison such as this one is false.
      /// </summary>
      private static bool
      GreaterSingle(Object o1, Object o2)
      {
        return Convert.ToSingle(o1) > Convert.ToSingle(o2);
      }

      private static bool
      GreaterDouble(Object o1, Object o2)
      {
        return Convert.ToDouble(o1) > Convert.ToDouble(o2);
      }

      private static bool
      GreaterDecimal(Object o1, Object o2)
      {
        return Convert.ToDecimal(o1) > Convert.ToDecimal(o2);
      }

      private static bool
      GreaterClaDecimal(Object o1, Object o2)
      {
        return CastObjectToClaDecimal(o1, ClaDecimal.EDecimalKind.eUndecided)
          > CastObjectToClaDecimal(o2, ClaDecimal.EDecimalKind.eUndecided);
      }

      private static bool
      GreaterEqualInt32(Object o1, Object o2)
      {
        return Convert.ToInt32(o1) >= Convert.ToInt32(o2);
      }

      private static bool
      GreaterEqualInt64(Object o1, Object o2)
      {
        return Convert.ToInt64(o1) >= Convert.ToInt64(o2);
      }

      private static bool
      GreaterEqualSingle(Object o1, Object o2)
      {
        return Convert.ToSingle(o1) >= Convert.ToSingle(o2);
      }

      private static bool
      GreaterEqualDouble(Object o1, Object o2)
      {
        return Convert.ToDouble(o1) >= Convert.ToDouble(o2);
      }

      private static bool
      GreaterEqualDecimal(Object o1, Object o2)
      {
        return Convert.ToDecimal(o1) >= Convert.ToDecimal(o2);
      }

      private static bool
      GreaterEqualClaDecimal(Object o1, Object o2)
      {
        return CastObjectToClaDecimal(o1, ClaDecimal.EDecimalKind.eUndecided)
          >= CastObjectToClaDecimal(o2, ClaDecimal.EDecimalKind.eUndecided);
      }

      private static bool
      LessInt32(Object o1, Object o2)
      {
        return Convert.ToInt32(o1) < Convert.ToInt32(o2);
      }

      /// <summary>
      /// Convert.ToInt64 of a boxed UInt64 above Int64.MaxValue throws OverflowException instead of
      /// wrapping.
      /// </summary>
      private static bool
      LessInt64(Object o1, Object o2)
      {
        return Convert.ToInt64(o1) < Convert.ToInt64(o2);
      }

      private static bool
      LessSingle(Object o1, Object o2)
      {
        return Convert.ToSingle(o1) < Convert.ToSingle(o2);
      }

      private static bool
      LessDouble(Object o1, Object o2)
      {
        return Convert.ToDouble(o1) < Convert.ToDouble(o2);
      }

      private static bool
      LessDecimal(Object o1, Object o2)
      {
        return Convert.ToDecimal(o1) < Convert.ToDecimal(o2);
      }

      /// <summary>
      /// As with arithmetic, ClaDecimal comparisons convert both sides with the eUndecided kind and
      /// rely on ClaDecimal's overloaded relational operator.
      /// </summary>
      private static bool
      LessClaDecimal(Object o1, Object o2)
      {
        return
          CastObjectToClaDecimal(
            o1,
            ClaDecimal.EDecimalKind.eUndecided
          ) < CastObjectToClaDecimal(
                o2,
                ClaDecimal.EDecimalKind.eUndecided
              );
      }

      private static bool
      LessEqualInt32(Object o1, Object o2)
      {
        return Convert.ToInt32(o1) <= Convert.ToInt32(o2);
      }

      private static bool
      LessEqualInt64(Object o1, Object o2)
      {
        return Convert.ToInt64(o1) <= Convert.ToInt64(o2);
      }

      private static bool
      LessEqualSingle(Object o1, Object o2)
      {
        return Convert.ToSingle(o1) <= Convert.ToSingle(o2);
      }

      private static bool
      LessEqualDouble(Object o1, Object o2)
      {
        return Convert.ToDouble(o1) <= Convert.ToDouble(o2);
      }

      private static bool
      LessEqualDecimal(Object o1, Object o2)
      {
        return Convert.ToDecimal(o1) <= Convert.ToDecimal(o2);
      }

      private static bool
      LessEqualClaDecimal(Object o1, Object o2)
      {
        return
          CastObjectToClaDecimal(
            o1,
            ClaDecimal.EDecimalKind.eUndecided
          ) <= CastObjectToClaDecimal(
                o2,
                ClaDecimal.EDecimalKind.eUndecided
              );
      }

      private static bool
      EqualInt32(Object o1, Object o2)
      {
        return Convert.ToInt32(o1) == Convert.ToInt32(o2);
      }

      private static bool
      EqualInt64(Object o1, Object o2)
      {
        return Convert.ToInt64(o1) == Convert.ToInt64(o2);
      }

      /// <summary>
      /// Both sides are narrowed to Single before the exact test, so the Doubles 1.0 and 1.00000001
      /// both round to 1.0f and compare equal.
      /// </summary>
      private static bool
      EqualSingle(Object o1, Object o2)
      {
        return Convert.ToSingle(o1) == Convert.ToSingle(o2);
      }

      private static bool
      EqualDouble(Object o1, Object o2)
      {
        return Convert.ToDouble(o1) == Convert.ToDouble(o2);
      }

      private static bool
      EqualDecimal(Object o1, Object o2)
      {
        return Convert.ToDecimal(o1) == Convert.ToDecimal(o2);
      }

      private static bool
      EqualClaDecimal(Object o1, Object o2)
      {
        return
          CastObjectToClaDecimal(
            o1,
            ClaDecimal.EDecimalKind.eUndecided
          ) == CastObjectToClaDecimal(
                o2,
                ClaDecimal.EDecimalKind.eUndecided
              );
      }

      private static bool
      NotEqualInt32(Object o1, Object o2)
      {
        return ! (Convert.ToInt32(o1) == Convert.ToInt32(o2));
      }

      private static bool
      NotEqualInt64(Object o1, Object o2)
      {
        return ! (Convert.ToInt64(o1) == Convert.ToInt64(o2));
      }

      private static bool
      NotEqualSingle(Object o1, Object o2)
      {
        return ! (Convert.ToSingle(o1) == Convert.ToSingle(o2));
      }

      /// <summary>
      /// Inequality is written as negated equality; a NaN operand makes it true, since NaN never
      /// equals anything.
      /// </summary>
      private static bool
      NotEqualDouble(Object o1, Object o2)
      {
        return ! (Convert.ToDouble(o1) == Convert.ToDouble(o2));
      }

      private static bool
      NotEqualDecimal(Object o1, Object o2)
      {
        return Convert.ToDecimal(o1) != Convert.ToDecimal(o2);
      }

      private static bool
      NotEqualClaDecimal(Object o1, Object o2)
      {
        return
          CastObjectToClaDecimal(
            o1,
            ClaDecimal.EDecimalKind.eUndecided
          ) != CastObjectToClaDecimal(
                o2,
                ClaDecimal.EDecimalKind.eUndecided
              );
      }

      /// <summary>
      /// Reduces any supported operand to a boxed value whose runtime type selects the dispatch
      /// entry. Primitive numbers, Decimal and ClaDecimal pass through unchanged; times, dates,
      /// enums and booleans become integers; every string-like value becomes a ClaDecimal. For
      /// example a ClaTime becomes an Int32 through its explicit conversion, and the string "12"
      /// becomes a ClaDecimal through CastStringToClaDecimal.
      /// </summary>
      private static Object
      CastToArithmetic(
        Object obj)
      {
        // The null test runs only on the incoming object. A reference or ClaAny whose Value is
        // null fails every type test below and ends in InvalidCastException.
        if (obj == null)
        {
          throw new NullReferenceException();
        }

        // A reference is unwrapped before a ClaAny, so a reference holding a ClaAny is unwrapped
        // twice, while a ClaAny holding a reference is not unwrapped again.
        if (obj is IClaReference)
        {
          obj = ((IClaReference) obj).Value;
        }

        if (obj is ClaAny)
        {
          obj = ((ClaAny) obj).Value;
        }

        if (obj is System.Enum)
        {
          // Unboxing a boxed enum to Int32 succeeds only when the enum's underlying type is Int32;
          // an enum based on another integral type throws InvalidCastException here.
          obj = (Int32)obj;
        }

        // These values keep their exact runtime type, so a Byte and an Int32 look up the OpInfo
        // pair (Byte, Int32) and are not widened first.
        if (
          obj is Byte
          || obj is SByte
          || obj is Int16
          || obj is UInt16
          || obj is Int32
          || obj is UInt32
          || obj is Int64
          || obj is UInt64
          || obj is Single
          || obj is Double
          || obj is Decimal
          || obj is ClaDecimal
        )
          return obj;

        if (obj is ClaTime)
          return (Int32) (ClaTime) obj;

        if (obj is ClaDate)
          return (Int32) (ClaDate) obj;

        if (obj is Boolean)
          return CastBoolToLong((Boolean) obj);

        // Every text-like form, including blobs, groups and a single Char, is parsed as
        // ClaDecimal, so "5" and 3 form a (ClaDecimal, Int32) pair. The tests run in this order,
        // so an object matching an earlier test never reaches a later one.
        if (obj is string)
          return CastStringToClaDecimal((string) obj);
        if (obj is CBlob)
          return CastStringToClaDecimal((ClaString) (CBlob) obj);
        // A group is first flattened to a ClaString by RTLGroupSupport, and that text is then
        // parsed.
        if (obj is CGroup)
          return
            CastStringToClaDecimal(
              RTLGroupSupport.CastClarion_CGroupToClarion_ClaString(
                (CGroup) obj
              )
            );
        if (obj is ClaString)
          return CastStringToClaDecimal((ClaString) obj);

        if (obj is Char)
          return CastStringToClaDecimal(obj.ToString());

        // Any other type, such as a DateTime or an arbitrary object, is rejected.
        throw new InvalidCastException();
      }

      /// <summary>
      /// Decides whether a comparison takes the textual path. Only ClaAny is unwrapped here, not
      /// IClaReference, so a reference to a string counts as non-string and is compared numerically
      /// after CastToArithmetic unwraps it. Null counts as string-like, so two nulls compare as
      /// text, while null against a number reaches CastToArithmetic and throws
      /// NullReferenceException.
      /// </summary>
      private static Boolean
      IsBaseString(Object obj)
      {
        if (obj is ClaAny)
          obj = ((ClaAny) obj).Value;

        if (obj == null
            || obj is string
            || obj is ClaString
            || obj is Char
        )
          return true;

        return false;
      }

      /// <summary>
      /// Adds two boxed operands of any supported type. For example, a ClaString "2.5" and the
      /// Int32 3 become a ClaDecimal and an Int32; the pair (ClaDecimal, Int32) selects the inner
      /// table, and its ADD entry computes the sum.
      /// </summary>
      public static Object
      ClaAdd(
        Object oLeft,
        Object oRight)
      {
        // Set when either operand passed the nullable check; it drives both the early null return
        // and the rewrapping of the result.
        bool bHaveNullable = false;

        if (IsConvertableNullableInteranalClarionTypeOfExpr(oLeft))
        {
          bHaveNullable = true;
          oLeft = GetNullableValue(oLeft);
        }

        if (IsConvertableNullableInteranalClarionTypeOfExpr(oRight))
        {
          bHaveNullable = true;
          oRight = GetNullableValue(oRight);
        }

        // A missing value on either side makes the result null, even when only the other operand
        // was the nullable one. Without a nullable operand a plain null is not caught here, and
        // CastToArithmetic throws NullReferenceException.
        if (bHaveNullable)
        {
          if (oLeft == null || oRight == null)
            return null;
        }

        oLeft = CastToArithmetic(oLeft);
        oRight = CastToArithmetic(oRight);

        // The outer lookup keys on runtime types after casting, not on declared types. A pair with
        // no entry makes the Hashtable indexer return null, and indexing that null throws
        // NullReferenceException; an inner table without an ADD delegate fails the same way when
        // the null delegate is invoked.
        ArithmeticOpDelegate opDelegate =
          (ArithmeticOpDelegate) (((Hashtable)m_htOpToFunc[
            new OpInfo(oLeft.GetType(), oRight.GetType())]
              )[EOpType.ADD]);

        Object oOpRes = opDelegate(oLeft, oRight);

        // The result is wrapped again only when a nullable took part, so plain operands get the
        // raw boxed value back.
        if (bHaveNullable)
          oOpRes = CreateNullable(oOpRes);

        return oOpRes;
      }

      /// <summary>
      /// Follows the same unwrap, cast and lookup steps as ClaAdd under the SUBSTRCT key, with the
      /// left operand passed first.
      /// </summary>
      public static Object
      ClaSubtract(
        Object oLeft,
        Object oRight)
      {
        bool bHaveNullable = false;

        if (IsConvertableNullableInteranalClarionTypeOfExpr(oLeft))
        {
          bHaveNullable = true;
          oLeft = GetNullableValue(oLeft);
        }

        if (IsConvertableNullableInteranalClarionTypeOfExpr(oRight))
        {
          bHaveNullable = true;
          oRight = GetNullableValue(oRight);
        }

        if (bHaveNullable)
        {
          if (oLeft == null || oRight == null)
            return null;
        }

        oLeft = CastToArithmetic(oLeft);
        oRight = CastToArithmetic(oRight);

        ArithmeticOpDelegate opDelegate =
          (ArithmeticOpDelegate) (((Hashtable)m_htOpToFunc[
            new OpInfo(oLeft.GetType(), oRight.GetType())]
              )[EOpType.SUBSTRCT]);

        Object oOpRes = opDelegate(oLeft, oRight);

        if (bHaveNullable)
          oOpRes = CreateNullable(oOpRes);

        return oOpRes;
      }

      public static Object
      ClaMultiply(
        Object oLeft,
        Object oRight)
      {
        bool bHaveNullable = false;

        if (IsConvertableNullableInteranalClarionTypeOfExpr(oLeft))
        {
          bHaveNullable = true;
          oLeft = GetNullableValue(oLeft);
        }

        if (IsConvertableNullableInteranalClarionTypeOfExpr(oRight))
        {
          bHaveNullable = true;
          oRight = GetNullableValue(oRight);
        }

        if (bHaveNullable)
        {
          if (oLeft == null || oRight == null)
            return null;
        }

        oLeft = CastToArithmetic(oLeft);
        oRight = CastToArithmetic(oRight);

        ArithmeticOpDelegate opDelegate =
          (ArithmeticOpDelegate) (((Hashtable)m_htOpToFunc[
            new OpInfo(oLeft.GetType(), oRight.GetType())]
              )[EOpType.MULTIPLY]);

        Object oOpRes = opDelegate(oLeft, oRight);

        if (bHaveNullable)
          oOpRes = CreateNullable(oOpRes);

        return oOpRes;
      }

      /// <summary>
      /// Division by zero is left to the helper the type pair maps to: integer and Decimal helpers
      /// throw, floating ones yield infinity or NaN.
      /// </summary>
      public static Object
      ClaDivide(
        Object oLeft,
        Object oRight)
      {
        bool bHaveNullable = false;

        if (IsConvertableNullableInteranalClarionTypeOfExpr(oLeft))
        {
          bHaveNullable = true;
          oLeft = GetNullableValue(oLeft);
        }

        if (IsConvertableNullableInteranalClarionTypeOfExpr(oRight))
        {
          bHaveNullable = true;
          oRight = GetNullableValue(oRight);
        }

        if (bHaveNullable)
        {
          if (oLeft == null || oRight == null)
            return null;
        }

        oLeft = CastToArithmetic(oLeft);
        oRight = CastToArithmetic(oRight);

        ArithmeticOpDelegate opDelegate =
          (ArithmeticOpDelegate) (((Hashtable)m_htOpToFunc[
            new OpInfo(oLeft.GetType(), oRight.GetType())]
              )[EOpType.DIVIDE]);

        Object oOpRes = opDelegate(oLeft, oRight);

        if (bHaveNullable)
          oOpRes = CreateNullable(oOpRes);

        return oOpRes;
      }

      /// <summary>
      /// Uses the same nullable, cast and dispatch sequence under the MODULUS key.
      /// </summary>
      public static Object
      ClaModulus(
        Object oLeft,
        Object oRight)
      {
        bool bHaveNullable = false;

        if (IsConvertableNullableInteranalClarionTypeOfExpr(oLeft))
        {
          bHaveNullable = true;
          oLeft = GetNullableValue(oLeft);
        }

        if (IsConvertableNullableInteranalClarionTypeOfExpr(oRight))
        {
          bHaveNullable = true;
          oRight = GetNullableValue(oRight);
        }

        if (bHaveNullable)
        {
          if (oLeft == null || oRight == null)
            return null;
        }

        oLeft = CastToArithmetic(oLeft);
        oRight = CastToArithmetic(oRight);

        ArithmeticOpDelegate opDelegate =
          (ArithmeticOpDelegate) (((Hashtable)m_htOpToFunc[
            new OpInfo(oLeft.GetType(), oRight.GetType())]
              )[EOpType.MODULUS]);

        Object oOpRes = opDelegate(oLeft, oRight);

        if (bHaveNullable)
          oOpRes = CreateNullable(oOpRes);

        return oOpRes;
      }

      /// <summary>
      /// Uses the same sequence under the POWER key, so the exponent's type also takes part in
      /// choosing the helper.
      /// </summary>
      public static Object
      ClaPower(
        Object oLeft,
        Object oRight)
      {
        bool bHaveNullable = false;

        if (IsConvertableNullableInteranalClarionTypeOfExpr(oLeft))
        {
          bHaveNullable = true;
          oLeft = GetNullableValue(oLeft);
        }

        if (IsConvertableNullableInteranalClarionTypeOfExpr(oRight))
        {
          bHaveNullable = true;
          oRight = GetNullableValue(oRight);
        }

        if (bHaveNullable)
        {
          if (oLeft == null || oRight == null)
            return null;
        }

        oLeft = CastToArithmetic(oLeft);
        oRight = CastToArithmetic(oRight);

        ArithmeticOpDelegate opDelegate =
          (ArithmeticOpDelegate) (((Hashtable)m_htOpToFunc[
            new OpInfo(oLeft.GetType(), oRight.GetType())]
              )[EOpType.POWER]);

        Object oOpRes = opDelegate(oLeft, oRight);

        if (bHaveNullable)
          oOpRes = CreateNullable(oOpRes);

        return oOpRes;
      }


      //
      // operations logical
      //


      public static bool
      ClaGreaterThan(
        Object oLeft,
        Object oRight)
      {
        // Comparisons differ from arithmetic in their null rule: a missing nullable value makes
        // the ordering test false rather than null, so ClaGreaterThan(a, empty) and ClaLessThan(a,
        // empty) both return false.
        bool bHaveNullable = false;

        if (IsConvertableNullableInteranalClarionTypeOfExpr(oLeft))
        {
          bHaveNullable = true;
          oLeft = GetNullableValue(oLeft);
        }

        if (IsConvertableNullableInteranalClarionTypeOfExpr(oRight))
        {
          bHaveNullable = true;
          oRight = GetNullableValue(oRight);
        }

        if (bHaveNullable)
        {
          if (oLeft == null || oRight == null)
            return false;
        }

        // When both sides are string-like the comparison is textual through StringGreaterThan, and
        // nulls are passed on as null strings. A string against a number is converted and compared
        // as numbers instead.
        if (IsBaseString(oLeft) && IsBaseString(oRight))
        {
          return StringGreaterThan(
            oLeft == null ? null : oLeft.ToString(),
            oRight == null ? null : oRight.ToString()
          );
        }

        oLeft = CastToArithmetic(oLeft);
        oRight = CastToArithmetic(oRight);

        // The relational result comes from the GREATER entry of the same per-pair table used for
        // arithmetic, cast to LogicOpDelegate.
        LogicOpDelegate opDelegate =
          (LogicOpDelegate) (((Hashtable)m_htOpToFunc[
            new OpInfo(oLeft.GetType(), oRight.GetType())]
              )[EOpType.GREATER]);

        return opDelegate(oLeft, oRight);
      }


      /// <summary>
      /// Same steps as ClaGreaterThan, with StringGreaterThanOrEqual and the GREATER_EQUAL entry.
      /// </summary>
      public static bool
      ClaGreaterThanOrEqual(
        Object oLeft,
        Object oRight)
      {
        bool bHaveNullable = false;

        if (IsConvertableNullableInteranalClarionTypeOfExpr(oLeft))
        {
          bHaveNullable = true;
          oLeft = GetNullableValue(oLeft);
        }

        if (IsConvertableNullableInteranalClarionTypeOfExpr(oRight))
        {
          bHaveNullable = true;
          oRight = GetNullableValue(oRight);
        }

        if (bHaveNullable)
        {
          if (oLeft == null || oRight == null)
            return false;
        }

        if (IsBaseString(oLeft) && IsBaseString(oRight))
        {
          return StringGreaterThanOrEqual(
            oLeft == null ? null : oLeft.ToString(),
            oRight == null ? null : oRight.ToString()
          );
        }

        oLeft = CastToArithmetic(oLeft);
        oRight = CastToArithmetic(oRight);

        LogicOpDelegate opDelegate =
          (LogicOpDelegate) (((Hashtable)m_htOpToFunc[
            new OpInfo(oLeft.GetType(), oRight.GetType())]
              )[EOpType.GREATER_EQUAL]);

        return opDelegate(oLeft, oRight);
      }

      /// <summary>
      /// Same steps as ClaGreaterThan, with StringLessThan and the LESS entry.
      /// </summary>
      public static bool
      ClaLessThan(
        Object oLeft,
        Object oRight)
      {
        bool bHaveNullable = false;

        if (IsConvertableNullableInteranalClarionTypeOfExpr(oLeft))
        {
          bHaveNullable = true;
          oLeft = GetNullableValue(oLeft);
        }

        if (IsConvertableNullableInteranalClarionTypeOfExpr(oRight))
        {
          bHaveNullable = true;
          oRight = GetNullableValue(oRight);
        }

        if (bHaveNullable)
        {
          if (oLeft == null || oRight == null)
            return false;
        }

        if (IsBaseString(oLeft) && IsBaseString(oRight))
        {
          return StringLessThan(
            oLeft == null ? null : oLeft.ToString(),
            oRight == null ? null : oRight.ToString()
          );
        }

        oLeft = CastToArithmetic(oLeft);
        oRight = CastToArithmetic(oRight);

        LogicOpDelegate opDelegate =
          (LogicOpDelegate) (((Hashtable)m_htOpToFunc[
            new OpInfo(oLeft.GetType(), oRight.GetType())]
              )[EOpType.LESS]);

        return opDelegate(oLeft, oRight);
      }


      /// <summary>
      /// Same steps as ClaGreaterThan, with StringLessThanOrEqual and the LESS_EQUAL entry.
      /// </summary>
      public static bool
      ClaLessThanOrEqual(
        Object oLeft,
        Object oRight)
      {
        bool bHaveNullable = false;

        if (IsConvertableNullableInteranalClarionTypeOfExpr(oLeft))
        {
          bHaveNullable = true;
          oLeft = GetNullableValue(oLeft);
        }

        if (IsConvertableNullableInteranalClarionTypeOfExpr(oRight))
        {
          bHaveNullable = true;
          oRight = GetNullableValue(oRight);
        }

        if (bHaveNullable)
        {
          if (oLeft == null || oRight == null)
            return false;
        }

        if (IsBaseString(oLeft) && IsBaseString(oRight))
        {
          return StringLessThanOrEqual(
            oLeft == null ? null : oLeft.ToString(),
            oRight == null ? null : oRight.ToString()
          );
        }

        oLeft = CastToArithmetic(oLeft);
        oRight = CastToArithmetic(oRight);

        LogicOpDelegate opDelegate =
          (LogicOpDelegate) (((Hashtable)m_htOpToFunc[
            new OpInfo(oLeft.GetType(), oRight.GetType())]
              )[EOpType.LESS_EQUAL]);

        return opDelegate(oLeft, oRight);
      }

      /// <summary>
      /// Two missing nullable values are equal and a single missing one is unequal. Two
      /// non-nullable nulls take the textual path because IsBaseString accepts null, and
      /// StringEqual decides them.
      /// </summary>
      public static bool
      ClaValueEquality(
        Object oLeft,
        Object oRight)
      {
        bool bHaveNullable = false;

        if (IsConvertableNullableInteranalClarionTypeOfExpr(oLeft))
        {
          bHaveNullable = true;
          oLeft = GetNullableValue(oLeft);
        }

        if (IsConvertableNullableInteranalClarionTypeOfExpr(oRight))
        {
          bHaveNullable = true;
          oRight = GetNullableValue(oRight);
        }

        if (bHaveNullable)
        {
          if (oLeft == null && oRight == null)
            return true; // null equals null

          if (oLeft == null || oRight == null)
            return false;
        }

        if (IsBaseString(oLeft) && IsBaseString(oRight))
        {
          return StringEqual(
            oLeft == null ? null : oLeft.ToString(),
            oRight == null ? null : oRight.ToString()
          );
        }

        oLeft = CastToArithmetic(oLeft);
        oRight = CastToArithmetic(oRight);

        LogicOpDelegate opDelegate =
          (LogicOpDelegate) (((Hashtable)m_htOpToFunc[
            new OpInfo(oLeft.GetType(), oRight.GetType())]
              )[EOpType.EQUAL]);

        return opDelegate(oLeft, oRight);
      }

      /// <summary>
      /// Past the nullable checks it follows ClaValueEquality, using StringNotEqual and the
      /// NOT_EQUAL table entry.
      /// </summary>
      public static bool
      ClaValueInequality(
        Object oLeft,
        Object oRight)
      {
        bool bHaveNullable = false;

        if (IsConvertableNullableInteranalClarionTypeOfExpr(oLeft))
        {
          bHaveNullable = true;
          oLeft = GetNullableValue(oLeft);
        }

        if (IsConvertableNullableInteranalClarionTypeOfExpr(oRight))
        {
          bHaveNullable = true;
          oRight = GetNullableValue(oRight);
        }

        if (bHaveNullable)
        {
          // When both nullable operands are empty this returns false, the opposite of the answer
          // ClaValueEquality gives for that case.
          if (oLeft == null && oRight == null)
            return false; // null equals null

          // Exactly one empty nullable operand makes this return true, the opposite of what
          // ClaValueEquality does for the same input.
          if (oLeft == null || oRight == null)
            return true;
        }

        if (IsBaseString(oLeft) && IsBaseString(oRight))
        {
          return StringNotEqual(
            oLeft == null ? null : oLeft.ToString(),
            oRight == null ? null : oRight.ToString()
          );
        }

        oLeft = CastToArithmetic(oLeft);
        oRight = CastToArithmetic(oRight);

        LogicOpDelegate opDelegate =
          (LogicOpDelegate) (((Hashtable)m_htOpToFunc[
            new OpInfo(oLeft.GetType(), oRight.GetType())]
              )[EOpType.NOT_EQUAL]);

        return opDelegate(oLeft, oRight);
      }

      /// <summary>
      /// Selects the delegate inside a type pair's inner Hashtable. Arithmetic keys must map to
      /// ArithmeticOpDelegate values and comparison keys to LogicOpDelegate values, because the
      /// callers cast each entry to that type and a mismatch throws InvalidCastException.
      /// </summary>
      private enum EOpType
      {
        ADD,
        SUBSTRCT,
        MULTIPLY,
        DIVIDE,
        MODULUS,
        POWER,
        EQUAL,
        NOT_EQUAL,
        LESS,
        LESS_EQUAL,
        GREATER,
        GREATER_EQUAL
      }

      /// <summary>
      /// Hashtable key for an ordered pair of operand runtime types; (Int32, Double) and (Double,
      /// Int32) are different keys.
      /// </summary>
      struct OpInfo
      {
        public OpInfo(Type typeLeft, Type typeRight)
        {
          m_typeLeft = typeLeft;
          m_typeRight = typeRight;
        }

        /// <summary>
        /// Type objects are unique per runtime type, so comparing them with == is an identity test.
        /// </summary>
        System.Type m_typeLeft;
        System.Type m_typeRight;

        public static bool operator ==(OpInfo info1, OpInfo info2)
        {
          return (info1.m_typeLeft == info2.m_typeLeft
                  && info1.m_typeRight == info2.m_typeRight);
        }

        public static bool operator !=(OpInfo info1, OpInfo info2)
        {
          return (info1.m_typeLeft != info2.m_typeLeft
                  || info1.m_typeRight != info2.m_typeRight);
        }

        /// <summary>
        /// Hashtable matches keys with Equals, which defers to the == operator above, so two OpInfo
        /// values built separately for the same pair find the same entry.
        /// </summary>
        public override bool Equals(object obj)
        {
          return
            ((obj is OpInfo) && (this == (OpInfo) obj));
        }

        /// <summary>
        /// ValueType.GetHashCode derives the hash from the field contents, so equal type pairs hash
        /// alike, as the Hashtable lookup requires.
        /// </summary>
        public override int GetHashCode()
        {
          return base.GetHashCode();
        }
      }

      /// <summary>
      /// Shape shared by the arithmetic helpers; the result is boxed so each helper can return its
      /// own numeric type.
      /// </summary>
      private delegate Object ArithmeticOpDelegate(
        Object o1,
        Object o2
      );

      /// <summary>
      /// Shape shared by the comparison helpers, which all return a plain bool.
      /// </summary>
      private delegate bool LogicOpDelegate(
        Object o1,
        Object o2
      );
    }
  }
}
