/*
 * Static helpers that a Clarion runtime calls for parameter-omission checks, type tests on boxed
 * values, numeric and string conversions, Clarion-style string comparisons and array
 * initialization. Nothing in this part of the class keeps state; each method works only on its
 * arguments and on other static members, and many delegate to ClaString or other runtime types.
 * The As* filters rest on the matching Is* tests, which unwrap one ClaAny layer before checking
 * the runtime type. IsGROUP rests on Is, InitializeArray on the recursive GetIndices, and the
 * unsigned decimal casts on their signed counterparts. Conversions from object first peel
 * reference and nullable wrappers, then dispatch on the concrete type.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Data.SqlTypes;
using System.Collections;
using Clarion.RefWraps;

namespace Clarion
{
    public partial class RTLSupport
    {
        #region Methods for support of OMITTED built-in function
        /// <summary>
        /// Shorthand for free procedures: passes bIsMethod as false, so position 1 is an ordinary
        /// parameter rather than SELF.
        /// </summary>
        public static bool OMITTED(bool[] aOmitted, int iCountParams, int iPosition)
        {
            return OMITTED(aOmitted, iCountParams, iPosition, false);
        }
        /// <summary>
        /// Positions are 1-based. For a method, position 1 is SELF and is never omitted, and every
        /// later position is shifted down by one before the lookup, so aOmitted and iCountParams
        /// describe only the declared parameters. Example: bIsMethod true, iPosition 3 and
        /// iCountParams 2 give position 2 and return aOmitted[1].
        /// </summary>
        public static bool OMITTED(bool[] aOmitted, int iCountParams, int iPosition, bool bIsMethod)
        {
            // Case for SELF;
            if(bIsMethod && iPosition == 1)
            {
                return false;
            }

            // Case for CLS SELF;
            if(bIsMethod)
            {
                iPosition = iPosition - 1;
            }

            // A position outside 1..iCountParams counts as omitted; after the SELF shift this also
            // catches a method position of 0 or below.
            if (iPosition <= 0 || iPosition > iCountParams )
                return true;

            // With no flag array, every in-range parameter is taken as passed.
            if(aOmitted == null)
            {
                return false;
            }

            // Converts the 1-based position to the 0-based array index; the array must hold at
            // least iCountParams entries or this throws IndexOutOfRangeException.
            return aOmitted[iPosition-1];
        }
        #endregion
        #region Offset support
        /// <summary>
        /// An offset of 0 is left at 0, so only an offset that is already set gets advanced by sz;
        /// for example, 16 with sz 4 becomes 20.
        /// </summary>
        public static void ModOffset(ref uint offset, int sz)
        {
            if (offset != 0)
                offset = offset + (uint)sz;
        }
        #endregion
        #region Methods for support of PROP WHAT, WHERE built-in function
        
        /// <summary>
        /// Wraps a non-generic enumerator in ClaFileEnumerator so callers get an
        /// IEnumerator&lt;RecT&gt;; how items become RecT is up to that enumerator.
        /// </summary>
        public static System.Collections.Generic.IEnumerator<RecT> GetTypedEnumerator<RecT>(System.Collections.IEnumerator en)
        {
            ClaFileEnumerator<RecT> oRetEnum = new ClaFileEnumerator<RecT>(en);
            return oRetEnum;
        }
        #endregion

        /// <summary>
        /// A null input stays null. Otherwise the value is boxed, passed to CastObjectToTypedObject
        /// with the target type name, and unboxed as Tto, so the returned object must be exactly a
        /// boxed Tto or the unboxing throws InvalidCastException.
        /// </summary>
        public static System.Nullable<Tto> ConvertNullableToNullable<Tto, Tfrom>(System.Nullable<Tfrom> oFromExpr, string strTypeTo)
            where Tto : struct
            where Tfrom : struct
        {
            if (oFromExpr.HasValue)
                return new System.Nullable<Tto>((Tto)CastObjectToTypedObject(oFromExpr.Value, strTypeTo));
            return null;
        }

        public static T ProcessInitList<T>(T oNewObj, params object[] oAssignToProperty)
        {
            return oNewObj;
        }
                
        /// <summary>
        /// Content assignment for structured values. A null right side throws
        /// NullReferenceException before the left side is checked. The copy itself is done by the
        /// left object's own __CLA_CopyFrom, which decides how the right side's contents are
        /// mapped.
        /// </summary>
        public static void __CLA_CopyFrom(object oLValue, object oRValue)
        {
            if (oRValue == null)
                throw new NullReferenceException();
            // The test is only for the IClaClass interface, so any object implementing it is
            // accepted as the target.
            if (oLValue == null || false == oLValue is IClaClass )
                throw new UncompatibleTypesForContentAssignmentException("Left side of assignment statement can not be null and must be type GROUP,RECORD,QUEUE, or a reference to those types.");
            ((IClaClass)oLValue).__CLA_CopyFrom(oRValue);
        }

        #region Object type support

        /// <summary>
        /// Each As* filter returns its argument unchanged when the matching Is* test passes and
        /// null otherwise, so null means either a mismatch or a null input. A ClaAny argument is
        /// tested by its inner value but returned as the ClaAny itself, not unwrapped.
        /// </summary>
        public static object AsLONG(object oExpr)
        {
            if (!IsLONG(oExpr))
                return null;
            return oExpr;
        }

        public static object AsULONG(object oExpr)
        {
            if (!IsULONG(oExpr))
                return null;
            return oExpr;
        }

        public static object AsSIGNED(object oExpr)
        {
            if (!IsSIGNED(oExpr))
                return null;
            return oExpr;
        }

        public static object AsUNSIGNED(object oExpr)
        {
            if (!IsUNSIGNED(oExpr))
                return null;
            return oExpr;
        }

        public static object AsSHORT(object oExpr)
        {
            if (!IsSHORT(oExpr))
                return null;
            return oExpr;
        }

        public static object AsUSHORT(object oExpr)
        {
            if (!IsUSHORT(oExpr))
                return null;
            return oExpr;
        }
        public static object AsBYTE(object oExpr)
        {
            if (!IsBYTE(oExpr))
                return null;
            return oExpr;
        }

        public static object AsSBYTE(object oExpr)
        {
            if (!IsSBYTE(oExpr))
                return null;
            return oExpr;
        }

        public static object AsREAL(object oExpr)
        {
            if (!IsREAL(oExpr))
                return null;
            return oExpr;
        }

        public static object AsSREAL(object oExpr)
        {
            if (!IsSREAL(oExpr))
                return null;
            return oExpr;
        }
        public static object AsBFLOAT4(object oExpr)
        {
            if (!IsBFLOAT4(oExpr))
                return null;
            return oExpr;
        }

        public static object AsBFLOAT8(object oExpr)
        {
            if (!IsBFLOAT8(oExpr))
                return null;
            return oExpr;
        }

        public static object AsCHAR(object oExpr)
        {
            if (!IsCHAR(oExpr))
                return null;
            return oExpr;
        }

        public static object AsBOOL(object oExpr)
        {
            if (!IsBOOL(oExpr))
                return null;
            return oExpr;
        }

        public static object AsDECIMAL(object oExpr)
        {
            if (!IsDECIMAL(oExpr))
                return null;
            return oExpr;
        }

        public static object AsCLADECIMAL(object oExpr)
        {
            if (!IsCLADECIMAL(oExpr))
                return null;
            return oExpr;
        }

        public static object AsPDECIMAL(object oExpr)
        {
            if (!IsPDECIMAL(oExpr))
                return null;
            return oExpr;
        }

        public static object AsDATE(object oExpr)
        {
            if (!IsDATE(oExpr))
                return null;
            return oExpr;
        }

        public static object AsTIME(object oExpr)
        {
            if (!IsTIME(oExpr))
                return null;
            return oExpr;
        }

        public static object AsCLASTRING(object oExpr)
        {
            if (!IsCLASTRING(oExpr))
                return null;
            return oExpr;
        }

        public static object AsASTRING(object oExpr)
        {
            if (!IsASTRING(oExpr))
                return null;
            return oExpr;
        }

        public static object AsCSTRING(object oExpr)
        {
            if (!IsCSTRING(oExpr))
                return null;
            return oExpr;
        }

        public static object AsPSTRING(object oExpr)
        {
            if (!IsPSTRING(oExpr))
                return null;
            return oExpr;
        }

        public static object AsSTRING(object oExpr)
        {
            if (!IsSTRING(oExpr))
                return null;
            return oExpr;
        }

        /// <summary>
        /// Like the other filters, but the accepted type is supplied by the caller and checked
        /// through IsGROUP.
        /// </summary>
        public static object AsGROUP(object oExpr, Type oType)
        {
            if (!IsGROUP(oExpr,oType))
                return null;
            return oExpr;
        }

        /// <summary>
        /// Unlike AsGROUP, this does not unwrap a ClaAny, so a ClaAny passes only if oType accepts
        /// the ClaAny object itself.
        /// </summary>
        public static object As(object oExpr, Type oType)
        {
            if (!Is(oExpr, oType))
                return null;
            return oExpr;
        }

        /// <summary>
        /// Each Is* test unwraps a single ClaAny layer and then accepts either the boxed .NET type
        /// or its matching reference wrapper; for LONG that is Int64 here. A null input fails every
        /// test.
        /// </summary>
        public static bool IsLONG(object oExpr)
        {
            if (oExpr is ClaAny)
                oExpr = ((ClaAny)oExpr).Value;
            if (oExpr is System.Int64 || oExpr is System_Int64Ref)
                return true;
            return false;
        }

        public static bool IsULONG(object oExpr)
        {
            if (oExpr is ClaAny)
                oExpr = ((ClaAny)oExpr).Value;
            if (oExpr is System.UInt64 || oExpr is System_UInt64Ref)
                return true;
            return false;
        }

        /// <summary>
        /// SIGNED maps to Int32 and UNSIGNED to UInt32, so a boxed Int64 LONG never passes
        /// IsSIGNED.
        /// </summary>
        public static bool IsSIGNED(object oExpr)
        {
             if (oExpr is ClaAny)
                oExpr = ((ClaAny)oExpr).Value;
            if (oExpr is System.Int32 || oExpr is System_Int32Ref)
                return true;
            return false;
        }

        public static bool IsUNSIGNED(object oExpr)
        {
            if (oExpr is ClaAny)
                oExpr = ((ClaAny)oExpr).Value;
            if (oExpr is System.UInt32 || oExpr is System_UInt32Ref)
                return true;
            return false;
        }

        public static bool IsSHORT(object oExpr)
        {
            if (oExpr is ClaAny)
                oExpr = ((ClaAny)oExpr).Value;
            if (oExpr is System.Int16 || oExpr is System_Int16Ref)
                return true;
            return false;
        }

        public static bool IsUSHORT(object oExpr)
        {
            if (oExpr is ClaAny)
                oExpr = ((ClaAny)oExpr).Value;
            if (oExpr is System.UInt16 || oExpr is System_UInt16Ref)
                return true;
            return false;
        }

        public static bool IsBYTE(object oExpr)
        {
            if (oExpr is ClaAny)
                oExpr = ((ClaAny)oExpr).Value;
            if (oExpr is System.Byte || oExpr is System_ByteRef)
                return true;
            return false;
        }

        public static bool IsSBYTE(object oExpr)
        {
            if (oExpr is ClaAny)
                oExpr = ((ClaAny)oExpr).Value;
            if (oExpr is System.SByte || oExpr is System_SByteRef)
                return true;
            return false;
        }

        public static bool IsREAL(object oExpr)
        {
            if (oExpr is ClaAny)
                oExpr = ((ClaAny)oExpr).Value;
            if (oExpr is System.Double || oExpr is System_DoubleRef)
                return true;
            return false;
        }

        public static bool IsSREAL(object oExpr)
        {
            if (oExpr is ClaAny)
                oExpr = ((ClaAny)oExpr).Value;
            if (oExpr is System.Single || oExpr is System_SingleRef)
                return true;
            return false;
        }
        /// <summary>
        /// Any boxed double passes, which is the same test IsREAL uses, so a plain double satisfies
        /// IsREAL, IsBFLOAT4 and IsBFLOAT8 alike; only the wrappers BFLOAT4Ref and BFLOAT8Ref tell
        /// the kinds apart.
        /// </summary>
        public static bool IsBFLOAT4(object oExpr)
        {
            if (oExpr is ClaAny)
                oExpr = ((ClaAny)oExpr).Value;
            if (oExpr is System.Double || oExpr is BFLOAT4Ref)
                return true;
            return false;
        }

        public static bool IsBFLOAT8(object oExpr)
        {
            if (oExpr is ClaAny)
                oExpr = ((ClaAny)oExpr).Value;
            if (oExpr is System.Double || oExpr is BFLOAT8Ref)
                return true;
            return false;
        }

        public static bool IsCHAR(object oExpr)
        {
            if (oExpr is ClaAny)
                oExpr = ((ClaAny)oExpr).Value;
            if (oExpr is System.Char || oExpr is System_CharRef)
                return true;
            return false;
        }

        public static bool IsBOOL(object oExpr)
        {
            if (oExpr is ClaAny)
                oExpr = ((ClaAny)oExpr).Value;
            if (oExpr is System.Boolean || oExpr is System_BooleanRef)
                return true;
            return false;
        }

        public static bool IsDECIMAL(object oExpr)
        {
            if (oExpr is ClaAny)
                oExpr = ((ClaAny)oExpr).Value;
            if (oExpr is System.Decimal || oExpr is System_DecimalRef)
                return true;
            return false;
        }

        /// <summary>
        /// A boxed ClaDecimal must have Kind DECIMAL, while a Clarion_ClaDecimalRef passes without
        /// any kind check; IsPDECIMAL applies the same split with Kind PDECIMAL and PDECIMALRef.
        /// </summary>
        public static bool IsCLADECIMAL(object oExpr)
        {
            if (oExpr is ClaAny)
                oExpr = ((ClaAny)oExpr).Value;
            if ((oExpr is ClaDecimal && ((ClaDecimal)oExpr).Kind == ClaDecimal.EDecimalKind.DECIMAL) || oExpr is Clarion_ClaDecimalRef)
                return true;
            return false;
        }

        public static bool IsPDECIMAL(object oExpr)
        {
            if (oExpr is ClaAny)
                oExpr = ((ClaAny)oExpr).Value;
            if ((oExpr is ClaDecimal && ((ClaDecimal)oExpr).Kind == ClaDecimal.EDecimalKind.PDECIMAL) || oExpr is PDECIMALRef)
                return true;
            return false;
        }

        public static bool IsDATE(object oExpr)
        {
            if (oExpr is ClaAny)
                oExpr = ((ClaAny)oExpr).Value;
            if (oExpr is ClaDate || oExpr is Clarion_ClaDateRef)
                return true;
            return false;
        }

        public static bool IsTIME(object oExpr)
        {
            if (oExpr is ClaAny)
                oExpr = ((ClaAny)oExpr).Value;
            if (oExpr is ClaTime || oExpr is Clarion_ClaTimeRef)
                return true;
            return false;
        }

        /// <summary>
        /// The four ClaString tests differ only in the Kind they require, and none of them accepts
        /// a reference wrapper.
        /// </summary>
        public static bool IsCLASTRING(object oExpr)
        {
            if (oExpr is ClaAny)
                oExpr = ((ClaAny)oExpr).Value;
            if (oExpr is ClaString && ((ClaString)oExpr).Kind == ClaString.EStringKind.STRING)
                return true;
            return false;
        }

        public static bool IsASTRING(object oExpr)
        {
            if (oExpr is ClaAny)
                oExpr = ((ClaAny)oExpr).Value;
            if (oExpr is ClaString && ((ClaString)oExpr).Kind == ClaString.EStringKind.ASTRING)
                return true;
            return false;
        }

        public static bool IsCSTRING(object oExpr)
        {
            if (oExpr is ClaAny)
                oExpr = ((ClaAny)oExpr).Value;
            if (oExpr is ClaString && ((ClaString)oExpr).Kind == ClaString.EStringKind.CSTRING)
                return true;
            return false;
        }

        public static bool IsPSTRING(object oExpr)
        {
            if (oExpr is ClaAny)
                oExpr = ((ClaAny)oExpr).Value;
            if (oExpr is ClaString && ((ClaString)oExpr).Kind == ClaString.EStringKind.PSTRING)
                return true;
            return false;
        }

        /// <summary>
        /// Only a .NET System.String passes; a ClaString of any kind does not.
        /// </summary>
        public static bool IsSTRING(object oExpr)
        {
            if (oExpr is ClaAny)
                oExpr = ((ClaAny)oExpr).Value;
            if (oExpr is System.String)
                return true;
            return false;
        }

        /// <summary>
        /// Unwraps ClaAny first, then defers to Is with the caller's type.
        /// </summary>
        public static bool IsGROUP(object oExpr, Type oType)
        {
            if (oExpr is ClaAny)
                oExpr = ((ClaAny)oExpr).Value;
            return Is(oExpr, oType);
        }

        /// <summary>
        /// Uses the runtime type, so an instance of a derived class or of an implementing type
        /// matches oType as well; a null expression never matches.
        /// </summary>
        public static bool Is(object oExpr, Type oType)
        {
            if (oExpr == null)
                return false;
            return oType.IsAssignableFrom(oExpr.GetType());
        }
        #endregion
        // Helper functions for CLADRIVR
        public static void CopyClaStrToArrOfBytes(byte[] aDestination, ClaString strSource)
        {
            // Copies the string's bytes to the start of the destination, up to the shorter of the
            // two lengths. Extra source bytes are dropped, and destination bytes past the source
            // length keep their old values.
            if (aDestination == null || (object)strSource == null || ClaString.IsNullRef(strSource))
                throw new NullReferenceException();
            byte[] aSourceBytes = strSource.GetBytes();
            // Example: a 10-byte destination and a 4-byte source copy 4 bytes and leave bytes 4 to
            // 9 as they were; a 3-byte destination and an 8-byte source copy 3.
            int iCopyCount = aDestination.Length >= aSourceBytes.Length ? aSourceBytes.Length : aDestination.Length;
            Array.Copy(aSourceBytes, aDestination, iCopyCount);
        }

        /// <summary>
        /// Fills an array of any rank in row-major order, with the last dimension varying fastest,
        /// and honours non-zero lower bounds; the array is changed in place and also returned.
        /// Example: for a 2 by 3 array and the values 1 to 6, [0,0]=1, [0,2]=3 and [1,0]=4. Initial
        /// values beyond the element count are not read.
        /// </summary>
        public static Array InitializeArray(Array arrArray, params object[] arrInitVals)
        {
            int[] arrIndices = new int[arrArray.Rank];
            GetIndices(arrArray, 0, arrIndices, arrInitVals.GetEnumerator());

            return arrArray;
        }

        #region Array support

        /// <summary>
        /// Recurses one dimension per level and shares one enumerator across all branches, so
        /// values are consumed in traversal order across every leaf. Each level copies the index
        /// vector before setting its own coordinate, so sibling branches never see each other's
        /// indices.
        /// </summary>
        private static void GetIndices(Array arrArray, int iDim, int[] arrIndices, System.Collections.IEnumerator oInit)
        {
            // The last dimension is the leaf level where elements are set; for a one-dimensional
            // array no recursion happens at all.
            if (iDim == arrArray.Rank-1)
            {
                for(int i = arrArray.GetLowerBound(iDim); i <= arrArray.GetUpperBound(iDim); i++)
                {
                    // set element
                    int[] arrTemp = new int[arrArray.Rank];
                    // Each element gets a fresh index vector, in which only this dimension's
                    // coordinate differs from the parent's.
                    arrIndices.CopyTo(arrTemp,0);
                    arrTemp[iDim] = i;
                    oInit.MoveNext();
                    arrArray.SetValue(oInit.Current, arrTemp);
                }
            }
            else if(iDim < arrArray.Rank-1)
            {
                for(int i = arrArray.GetLowerBound(iDim); i <= arrArray.GetUpperBound(iDim); i++)
                {
                    int[] arrTemp = new int[arrArray.Rank];
                    arrIndices.CopyTo(arrTemp,0);
                    arrTemp[iDim]=i;
                    // The copied vector carries this dimension's coordinate down to the next
                    // level.
                    GetIndices(arrArray, iDim+1, arrTemp, oInit);
                }
            }
        }
        #endregion
        #region Support for PROP:REF
        // Work with object that implements IClaReference
        public static bool RefEqual(IClaReference refFirst, IClaReference refSecond)
        {
            // Two nulls are equal, and a null never equals a non-null.
            if( refFirst == null && refSecond == null )
                return true;

            if( (refFirst == null && refSecond != null) ||
                (refFirst != null && refSecond == null) )
                return false;

            IClaFieldReference refFirstCF = refFirst as IClaFieldReference;
            IClaFieldReference refSecondCF = refSecond as IClaFieldReference;
            // If either side is a field reference with a nonzero index, the comparison goes to
            // CFieldReference.RefEqual, even when the other side has a different type.
            if( (refFirstCF != null && refFirstCF.__GetIndex() != 0) || (refSecondCF != null && refSecondCF.__GetIndex() != 0 ) )
            {
                return CFieldReference.RefEqual(refFirst, refSecond);
            }

            // Otherwise, references of different runtime types are unequal without being
            // consulted.
            if (refFirst.GetType() != refSecond.GetType() )
                return false;

            // References of the same type decide equality through refFirst's own RefEqual.
            return refFirst.RefEqual(refSecond);
        }
        #endregion

        #region Work with Clarion types

        #region Primitive types
        /// <summary>
        /// The CastBoolTo* helpers map false to 0 and true to 1, in numeric, .NET string or
        /// ClaString form, with the requested ClaString kind.
        /// </summary>
        public static long CastBoolToLong(bool bVar)
        {
            if (bVar == false)
                return 0;
            return 1;
        }
        public static string CastBoolToString(bool bVar)
        {
            if (bVar == false)
                return "0";
            return "1";
        }
        public static ClaString CastBoolToClaString(bool bVar, ClaString.EStringKind eKind)
        {
            if (bVar == false)
                return new ClaString("0", eKind);
            return new ClaString("1", eKind);
        }

        /// <summary>
        /// The ClaString overloads convert to a .NET string with ToString and then call the same
        /// ClaString static parser as the string overloads, so both forms parse identically.
        /// </summary>
        public static long CastStringToLong(string strValue)
        {
            return ClaString.CastStringToLong(strValue);
        }
        /// <summary>
        /// ToString is called on the argument directly, so a null ClaString fails with
        /// NullReferenceException before any parsing.
        /// </summary>
        public static long CastStringToLong(ClaString strValue)
        {
            return ClaString.CastStringToLong(strValue.ToString());
        }
        public static double CastStringToReal(string strValue)
        {
            return ClaString.CastStringToReal(strValue);
        }
        public static double CastStringToReal(ClaString strValue)
        {
            return ClaString.CastStringToReal((strValue.ToString()));
        }
        /// <summary>
        /// Without an explicit kind, the result is a DECIMAL rather than a PDECIMAL.
        /// </summary>
        public static ClaDecimal CastStringToClaDecimal(string strValue)
        {
            return CastStringToClaDecimal(strValue, ClaDecimal.EDecimalKind.DECIMAL);
        }
        public static ClaDecimal CastStringToClaDecimal(string strValue, ClaDecimal.EDecimalKind eKind )
        {
            return ClaString.CastStringToClaDecimal(strValue, eKind);
        }
        public static ClaDecimal CastStringToClaDecimal(ClaString strValue)
        {
            return CastStringToClaDecimal(strValue, ClaDecimal.EDecimalKind.DECIMAL);
        }
        public static ClaDecimal CastStringToClaDecimal(ClaString strValue, ClaDecimal.EDecimalKind eKind)
        {
            return ClaString.CastStringToClaDecimal(strValue.ToString(), eKind);
        }
        public static decimal CastStringToDecimal(string strValue)
        {
            return ClaString.CastStringToDecimal(strValue);
        }
        public static decimal CastStringToDecimal(ClaString strValue)
        {
            return ClaString.CastStringToDecimal(strValue.ToString());
        }

        /// <summary>
        /// Rounds toward negative infinity with Floor and then wraps the result into the signed
        /// 64-bit range modulo 2^64. Example: 2^63 exceeds long.MaxValue and becomes -2^63; -(2^64
        /// + 5) has one whole 2^64 added back and becomes -5; 2.7 gives 2 and -2.7 gives -3.
        /// </summary>
        public static long CastDecimalToLong(decimal decVar)
        {
            // UPPER64 is 2^64, which fits in decimal but not in ulong.
            const decimal UPPER64 = 18446744073709551616m;
            decimal decResult;
            if(decVar < 0) // then we know the value will fit in a signed long
            {
                // Adds back as many whole multiples of 2^64 as the magnitude holds; a remainder
                // still below long.MinValue is raised by one more 2^64.
                decResult = decimal.Floor(decVar) + (decimal.Floor(Math.Abs(decVar) / UPPER64) * UPPER64);
                if(decResult < long.MinValue) // then we need to push it back into range by adding the 64-bit overflow amount
                    decResult += UPPER64;
                return (long)decResult;
            }
            else // overflow amount always from positive upper value, not negative!
            {
                // Removes whole multiples of 2^64, which leaves a value from 0 to 2^64-1; a
                // remainder above long.MaxValue is shifted down by 2^64 into the negative range.
                decResult = decimal.Floor(decVar) - (decimal.Floor(Math.Abs(decVar) / UPPER64) * UPPER64);
                if(decResult > long.MaxValue) // then we need to push it back into range by removing the overflow amount
                    decResult = decResult - UPPER64;
                return (long)decResult;
            }
        }
        /// <summary>
        /// Wraps through the signed 64-bit result and then casts it to ulong; in an unchecked
        /// context a negative long keeps its bit pattern, so -1 becomes ulong.MaxValue.
        /// </summary>
        public static ulong CastDecimalToULong(decimal decVar)
        {   
            return (ulong)CastDecimalToLong(decVar);
        }

        /// <summary>
        /// Uses the same floor-and-wrap scheme as CastDecimalToLong with modulus 2^32. Example:
        /// 3000000000 exceeds int.MaxValue and becomes 3000000000 - 4294967296 = -1294967296, and
        /// -4294967297 becomes -1.
        /// </summary>
        public static int CastDecimalToInt(decimal decVar)
        {
            const decimal UPPER32 = 0x100000000; //4294967296;
            decimal decResult;
            if(decVar < 0)
            {
                decResult = decimal.Floor(decVar) + (decimal.Floor(Math.Abs(decVar) / UPPER32) * UPPER32);
                if(decResult < int.MinValue) // then we need to push it back into range by adding the overflow amount
                    decResult += UPPER32;
                return (int)decResult;
            }
            else
            {
                decResult = decimal.Floor(decVar) - (decimal.Floor(Math.Abs(decVar) / UPPER32) * UPPER32);
                if(decResult > int.MaxValue) // then we need to push it back into range by removing the overflow amount
                    decResult = decResult - UPPER32;
                return (int)decResult;
            }
        }

        public static uint CastDecimalToUInt(decimal decVar)
        {
            return (uint)CastDecimalToInt(decVar);
        }
        /// <summary>
        /// Same scheme with modulus 2^16. Example: 40000 becomes -25536, and 70000 first loses one
        /// 65536 to give 4464.
        /// </summary>
        public static short CastDecimalToShort(decimal decVar)
        {
            const decimal UPPER16 = 0x10000; //65536;
            decimal decResult;
            if(decVar < 0)
            {
                decResult = decimal.Floor(decVar) + (decimal.Floor(Math.Abs(decVar) / UPPER16) * UPPER16);
                if(decResult < short.MinValue) // then we need to push it back into range by adding the overflow amount
                    decResult += UPPER16;
                return (short)decResult;
            }
            else
            {
                decResult = decimal.Floor(decVar) - (decimal.Floor(Math.Abs(decVar) / UPPER16) * UPPER16);
                if(decResult > short.MaxValue) // then we need to push it back into range by removing the overflow amount
                    decResult = decResult - UPPER16;
                return (short)decResult;
            }

        }
        public static ushort CastDecimalToUShort(decimal decVar)
        {
            return (ushort)CastDecimalToShort(decVar);
        }
        /// <summary>
        /// Goes through the signed 8-bit wrap first. There, 200 becomes -56, and in an unchecked
        /// context the byte cast turns it back into 200; 300 becomes 44 in both steps.
        /// </summary>
        public static byte CastDecimalToByte(decimal decVar)
        {
            return (byte)CastDecimalToSByte(decVar);
        }
        /// <summary>
        /// Same scheme with modulus 256. Example: 300 becomes 44, 200 becomes -56, and -129 is
        /// raised by 256 to 127.
        /// </summary>
        public static sbyte CastDecimalToSByte(decimal decVar)
        {
            const decimal UPPO8 = 0x100; //256;
            decimal decResult;
            if(decVar < 0)
            {
                decResult = decimal.Floor(decVar) + (decimal.Floor(Math.Abs(decVar) / UPPO8) * UPPO8);
                if(decResult < sbyte.MinValue) // then we need to push it back into range by adding the overflow amount
                    decResult += UPPO8;
                return (sbyte)decResult;
            }
            else
            {
                decResult = decimal.Floor(decVar) - (decimal.Floor(Math.Abs(decVar) / UPPO8) * UPPO8);
                if(decResult > sbyte.MaxValue) // then we need to push it back into range by removing the overflow amount
                    decResult = decResult - UPPO8;
                return (sbyte)decResult;
            }
        }

        /// <summary>
        /// Only a single space is false; any other character, including '0', is true.
        /// CastBoolToChar maps false back to a space and true to '1', so a round trip keeps the
        /// truth value.
        /// </summary>
        public static bool CastCharToBool(char chVar)
        {
            if (chVar == ' ')
                return false;
            return true;
        }
        /// <summary>
        /// Any nonzero value is true; NaN also counts as true, because it never compares equal to
        /// 0.
        /// </summary>
        public static bool CastNumToBool(double oVar)
        {
            if ( oVar == 0 )
                return false;
            return true;
        }
        /// <summary>
        /// Compares the value as a SqlDecimal against zero and converts the resulting SqlBoolean to
        /// bool.
        /// </summary>
        public static bool CastClaDecimalToBool(ClaDecimal decVar)
        {
            return (bool)((SqlDecimal)decVar != (SqlDecimal)0);
        }
        public static bool CastDecimalToBool(decimal decVar)
        {
            if ( decVar == 0 ) 
                return false;
            return true;
        }
        public static bool CastStringToBool(string strVar)
        {
            return ClaString.CastStringToBool(strVar);
        }
        public static bool CastStringToBool(ClaString strVar)
        {         
            return ClaString.CastStringToBool((string)strVar);
        }
        
        public static char CastBoolToChar(bool bVar)
        {
            if (bVar == false)
                return ' ';
            return '1';
        }
        /// <summary>
        /// The cast to int truncates toward zero before the character code is taken, so 65.9 gives
        /// 'A'.
        /// </summary>
        public static char CastNumToChar(double oVar)
        {

            char chReturn = (char)(int)oVar;
            return chReturn;
        }
        public static char CastClaDecimalToChar(ClaDecimal decVar)
        {
            return (char)decVar;
        }
        /// <summary>
        /// The decimal-to-int conversion truncates toward zero and throws OverflowException for
        /// values outside the int range; 65.9m gives 'A'.
        /// </summary>
        public static char CastDecimalToChar(decimal decVar)
        {
            return (char) (int)decVar;
        }
        public static char CastStringToChar(string sVar)
        {
            return ClaString.CastStringToChar(sVar);
        }
        public static char CastStringToChar(ClaString sVar)
        {
            return ClaString.CastStringToChar((string)sVar);
        }
        #endregion

        #region Comparisons

        /// <summary>
        /// The ordered comparisons strip trailing spaces only, not leading spaces or other
        /// whitespace, and then compare character codes ordinally, ignoring culture; a string that
        /// is a prefix of the other sorts first. Example: "AB  " and "AB" are equal, "AB" is less
        /// than "ABC", and "a" is greater than "B" because 97 &gt; 66. A null on either side throws
        /// NullReferenceException here.
        /// </summary>
        public static bool StringLessThan(string strFirst, string strSecond)
        {
            if (strFirst == null || strSecond == null)
                throw new NullReferenceException();

            // remove trailing blanks
            strFirst = strFirst.TrimEnd(' ');
            strSecond = strSecond.TrimEnd(' ');

            int iIndex = 0;
            // Skips the common prefix; the first differing character, or the end of one string,
            // decides the result.
            while (iIndex < strFirst.Length && iIndex < strSecond.Length && strFirst[iIndex] == strSecond[iIndex])
            {
                iIndex++;
            }

            if (iIndex < strFirst.Length && iIndex < strSecond.Length && strFirst[iIndex] < strSecond[iIndex])
                return true;

            // The first string ran out while the second still has characters, so it is a proper
            // prefix and sorts first.
            if (iIndex == strFirst.Length && iIndex < strSecond.Length)
                return true;

            return false;
        }

        /// <summary>
        /// Two nulls count as equal and so pass this test; exactly one null still throws.
        /// </summary>
        public static bool StringLessThanOrEqual(string strFirst, string strSecond)
        {
            if (strFirst == null && strSecond == null)
                return true;
            if (strFirst == null || strSecond == null)
                throw new NullReferenceException();

            // remove trailing blanks
            strFirst = strFirst.TrimEnd(' ');
            strSecond = strSecond.TrimEnd(' ');

            int iIndex = 0;
            while (iIndex < strFirst.Length && iIndex < strSecond.Length && strFirst[iIndex] == strSecond[iIndex])
            {
                iIndex++;
            }

            if (iIndex < strFirst.Length && iIndex < strSecond.Length && strFirst[iIndex] < strSecond[iIndex])
                return true;

            // Running out of the first string means it is a prefix of the second or equal to it.
            if (iIndex == strFirst.Length && iIndex <= strSecond.Length)
                return true;

            return false;
        }


        public static bool StringGreaterThan(string strFirst, string strSecond)
        {
            if (strFirst == null || strSecond == null)
                throw new NullReferenceException();

            // remove trailing blanks
            strFirst = strFirst.TrimEnd(' ');
            strSecond = strSecond.TrimEnd(' ');

            int iIndex = 0;
            while (iIndex < strFirst.Length && iIndex < strSecond.Length && strFirst[iIndex] == strSecond[iIndex])
            {
                iIndex++;
            }

            if (iIndex < strFirst.Length && iIndex < strSecond.Length && strFirst[iIndex] > strSecond[iIndex])
                return true;

            // The second string is a proper prefix of the first.
            if (iIndex < strFirst.Length && iIndex == strSecond.Length)
                return true;

            return false;
        }

        /// <summary>
        /// Mirror of StringLessThanOrEqual: two nulls pass, and exactly one null throws.
        /// </summary>
        public static bool StringGreaterThanOrEqual(string strFirst, string strSecond)
        {
            if (strFirst == null && strSecond == null)
                return true;
            if (strFirst == null || strSecond == null)
                throw new NullReferenceException();

            // remove trailing blanks
            strFirst = strFirst.TrimEnd(' ');
            strSecond = strSecond.TrimEnd(' ');

            int iIndex = 0;
            while (iIndex < strFirst.Length && iIndex < strSecond.Length && strFirst[iIndex] == strSecond[iIndex])
            {
                iIndex++;
            }

            if (iIndex < strFirst.Length && iIndex < strSecond.Length && strFirst[iIndex] > strSecond[iIndex])
                return true;

            // Running out of the second string means the first is equal to it or starts with it
            // and is longer.
            if (iIndex <= strFirst.Length && iIndex == strSecond.Length)
                return true;

            return false;
        }

        /// <summary>
        /// Ignores trailing spaces but, unlike the ordered comparisons, never throws: a single null
        /// is simply unequal, so null and "" differ.
        /// </summary>
        public static bool StringEqual(string strFirst, string strSecond)
        {
            if (strFirst == null && strSecond == null)
                return true;
            if (strFirst == null || strSecond == null)
                return false;

            // Example: "X " equals "X", but " X" does not, since leading spaces are kept.
            return (strFirst.TrimEnd(' ') == strSecond.TrimEnd(' '));
        }

        /// <summary>
        /// Exact negation of StringEqual, including the null cases.
        /// </summary>
        public static bool StringNotEqual(string strFirst, string strSecond)
        {
            if (strFirst == null && strSecond == null)
                return false;
            if (strFirst == null || strSecond == null)
                return true;

            return (strFirst.TrimEnd(' ') != strSecond.TrimEnd(' '));
        }
  
        #endregion

        #region Other supporting functions

        /// <summary>
        /// Arrays are wrapped in a ClaReferenceWrapper so they can be handled as references, and an
        /// existing IClaReference is returned as it is; anything else, null included, throws
        /// InvalidCastException.
        /// </summary>
        public static IClaReference CastObjectToIClaReference(object obj)
        {
            if (obj is System.Array)
                return new ClaReferenceWrapper(obj);
            if (obj is IClaReference)
                return (IClaReference)obj;
            throw new InvalidCastException();
        }
        /// <summary>
        /// A ClaString that ClaString.IsNullRef reports as a null reference becomes a real null;
        /// otherwise the result is its converted .NET string.
        /// </summary>
        public static object CastClaStringToObject(ClaString strClaString)
        {
            if (ClaString.IsNullRef(strClaString))
                return null;
            return (string) strClaString;
        }
        /// <summary>
        /// Returns the ClaString object itself, so the caller gets the instance rather than its
        /// text.
        /// </summary>
        public static object CastRefClaStringToObject(ClaString strClaString)
        {
            return strClaString;
        }

        /// <summary>
        /// Null stays null; keys, blobs, groups and .NET strings pass through as objects, and any
        /// other value becomes text through CastObjectToString.
        /// </summary>
        public static object CastObjectToCFilePropertyObject( object oAny )
        {
            if (oAny == null)
                return null;
            if (oAny is CKey || oAny is CBlob || oAny is CGroup || oAny is string)
                return oAny;
            return CastObjectToString(oAny);
        }
        /// <summary>
        /// Same as the file variant, except that a CFile passes through instead of a CGroup, so a
        /// group becomes text here.
        /// </summary>
        public static object CastObjectToCViewPropertyObject( object oAny )
        {
            if (oAny == null)
                return null;
            if (oAny is CKey || oAny is CBlob || oAny is CFile || oAny is string)
                return oAny;
            return CastObjectToString(oAny);
        }

        /// <summary>
        /// Peels one IClaReference layer and any nullable wrapper that the nullable helpers
        /// recognise, then builds a ClaString of the requested kind from the concrete type. The
        /// branches are tried in order, so CGroup is tested before the scalar types, and a ClaAny
        /// is resolved by recursing on its value. An enum is unboxed as int, which succeeds only
        /// for an int-based enum. Unlike CastObjectToString, an unrecognised type throws
        /// InvalidCastException.
        /// </summary>
        public static ClaString CastObjectToClaString(object oAny, ClaString.EStringKind eKind)
        {
            if (oAny is IClaReference)
                oAny = ((IClaReference)oAny).Value;
            if (IsConvertableNullableInteranalClarionTypeOfExpr(oAny))
            {
                oAny = GetNullableValue(oAny);
            }
            // A null reaching this point yields null rather than an empty ClaString.
            if (oAny == null)
                return null;
            if (oAny is CGroup)
                return RTLGroupSupport.CastClarion_CGroupToClarion_ClaString((CGroup)oAny);
            else if (oAny is ClaString)
                return new ClaString((string)(ClaString)oAny, eKind);
            else if (oAny is string)
                return new ClaString((string)oAny, eKind);
            else if (oAny is bool)
            {
                // Booleans become "0" or "1", the same text CastBoolToClaString produces.
                if ((bool)oAny == false)
                    return new ClaString("0", eKind);
                else
                    return new ClaString("1", eKind);
            }
            else if (oAny is char)
                return new ClaString(((char)oAny).ToString(), eKind);
            else if (oAny is byte)
                return new ClaString(((byte)oAny).ToString(), eKind);
            else if (oAny is sbyte)
                return new ClaString(((sbyte)oAny).ToString(), eKind);
            else if (oAny is short)
                return new ClaString(((short)oAny).ToString(), eKind);
            else if (oAny is ushort)
                return new ClaString(((ushort)oAny).ToString(), eKind);
            else if (oAny is int)
                return new ClaString(((int)oAny).ToString(), eKind);
            else if (oAny is uint)
                return new ClaString(((uint)oAny).ToString(), eKind);
            else if (oAny is long)
                return new ClaString(((long)oAny).ToString(), eKind);
            else if (oAny is ulong)
                return new ClaString(((ulong)oAny).ToString(), eKind);
            else if (oAny is System.Enum)
                return new ClaString(((int)oAny).ToString(), eKind);
            else if (oAny is float)
                return new ClaString(((float)oAny).ToString(ClaCulture), eKind);
            else if (oAny is double)
                return new ClaString(((double)oAny).ToString(ClaCulture), eKind);
            else if (oAny is ClaDate)
                return new ClaString(((ClaDate)oAny).ToString(), eKind);
            else if (oAny is ClaTime)
                return new ClaString(((ClaTime)oAny).ToString(), eKind);
            else if (oAny is decimal)
                return new ClaString(((decimal)oAny).ToString(ClaCulture), eKind);
            else if (oAny is ClaDecimal)
                return new ClaString(((ClaDecimal)oAny).ToString(), eKind);
            else if( oAny is ClaAny )
                return CastObjectToClaString( ((ClaAny)oAny).Value, eKind );

            throw new InvalidCastException();
        }

        /// <summary>
        /// Uses the same unwrapping and type chain as CastObjectToClaString but returns a .NET
        /// string, with float, double and decimal formatted through ClaCulture. There are two
        /// differences: ClaDate and ClaTime are rendered through their int conversion rather than
        /// their own ToString, and an unrecognised type falls back to ToString instead of throwing.
        /// </summary>
        public static string CastObjectToString(object oAny)
        {
            if (oAny is IClaReference)
                oAny = ((IClaReference)oAny).Value;
            if (IsConvertableNullableInteranalClarionTypeOfExpr(oAny))
            {
                oAny = GetNullableValue(oAny);
            }
            if (oAny == null)
                return null;
            if (oAny is CGroup)
                return RTLGroupSupport.CastClarion_CGroupToClarion_ClaString((CGroup)oAny).ToString();
            else if (oAny is ClaString)
                return ((ClaString)oAny).ToString();
            else if (oAny is string)
                return (string)oAny;
            else if (oAny is bool)
            {
                // Booleans become "0" or "1", matching CastBoolToString.
                if ((bool)oAny == false)
                    return "0";
                else
                    return "1";
            }
            else if (oAny is char)
                return ((char)oAny).ToString();
            else if (oAny is byte)
                return ((byte)oAny).ToString();
            else if (oAny is sbyte)
                return ((sbyte)oAny).ToString();
            else if (oAny is short)
                return ((short)oAny).ToString();
            else if (oAny is ushort)
                return ((ushort)oAny).ToString();
            else if (oAny is int)
                return ((int)oAny).ToString();
            else if (oAny is uint)
                return ((uint)oAny).ToString();
            else if (oAny is long)
                return ((long)oAny).ToString();
            else if (oAny is ulong)
                return ((ulong)oAny).ToString();
            else if (oAny is System.Enum)
                return ((int)oAny).ToString();
            else if (oAny is float)
                return ((float)oAny).ToString(ClaCulture);
            else if (oAny is double)
                return ((double)oAny).ToString(ClaCulture);
            else if (oAny is ClaDate)
                return ((int)(ClaDate)oAny).ToString();
            else if (oAny is ClaTime)
                return ((int)(ClaTime)oAny).ToString();
            else if (oAny is decimal)
                return ((decimal)oAny).ToString(ClaCulture);
            else if (oAny is ClaDecimal)
                return ((ClaDecimal)oAny).ToString();
            else if( oAny is ClaAny )
                return CastObjectToString( ((ClaAny)oAny).Value );

            // Any other type, other than ClaAny, is rendered with its own ToString.
            return oAny.ToString();
        }

        #endregion
        #endregion
    }
}
