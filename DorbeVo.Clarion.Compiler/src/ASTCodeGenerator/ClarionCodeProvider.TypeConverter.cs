/*
 * Static helpers that the CodeDom generator uses to turn Clarion type tags (EClarType) and AST
 * types into names, type references and small expression trees for generated code. Predicates such
 * as IsLegacyType, IsClaStr and IsClaDec are composed into IsWrappedReferenceType. That method
 * decides when GenerateClaCodeType and IsWrappedReferenceExpr choose a Clarion.RefWraps wrapper,
 * whose names come from the parallel Get…Ref… lookup tables. The slicing helper at the end
 * converts AST index expressions to SIGNED, then shifts them with the increment and decrement
 * builders into 0-based half-open bounds. No state is kept, so the methods can be called in any
 * order.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.CodeDom;
using Clarion;
using ClarionCompiler;
using ClarionCompiler.AST;
using System.Diagnostics;
using System.CodeDom.Compiler;

namespace ClarionCompiler.ASTCodeGenerator
{
    internal partial class TypeConverter
    {
        /// <summary>
        /// True for STRING, BLOB, MEMO and the four ClaString kinds (CLASTRING, ASTRING, CSTRING,
        /// PSTRING). The last two groups are delegated to IsBlobOrMemo and IsClaStr, so adding a
        /// kind there widens this test too.
        /// </summary>
        internal static bool
        IsBaseString(EClarType eType)
        {
            return eType == EClarType.STRING ||
                   TypeConverter.IsBlobOrMemo(eType) ||
                   TypeConverter.IsClaStr(eType);
        }

        /// <summary>
        /// True for System-backed DECIMAL and for both ClaDecimal kinds (CLADECIMAL, PDECIMAL)
        /// reported by IsClaDec.
        /// </summary>
        internal static bool
        IsBaseDecimal(EClarType eType)
        {
            return eType == EClarType.DECIMAL ||
                   TypeConverter.IsClaDec(eType);
        }

        /// <summary>
        /// The accepted set is exactly IsLegacyType's list plus NULL, DECIMAL, STRING, BLOB and
        /// MEMO. Any other tag, such as OBJECT or ANY, gives false.
        /// </summary>
        internal static bool
        IsInternalType(EClarType eType)
        {
            if (eType == EClarType.NULL ||
                eType == EClarType.BOOL ||
                eType == EClarType.CHAR ||
                eType == EClarType.BYTE ||
                eType == EClarType.SBYTE ||
                eType == EClarType.SHORT ||
                eType == EClarType.USHORT ||
                eType == EClarType.SIGNED ||
                eType == EClarType.UNSIGNED ||
                eType == EClarType.LONG ||
                eType == EClarType.ULONG ||
                eType == EClarType.SREAL ||
                eType == EClarType.REAL ||
                eType == EClarType.BFLOAT4 ||
                eType == EClarType.BFLOAT8 ||
                eType == EClarType.DECIMAL ||
                eType == EClarType.CLADECIMAL ||
                eType == EClarType.PDECIMAL ||
                eType == EClarType.STRING ||
                eType == EClarType.CLASTRING ||
                eType == EClarType.ASTRING ||
                eType == EClarType.CSTRING ||
                eType == EClarType.PSTRING ||
                eType == EClarType.BLOB ||
                eType == EClarType.MEMO ||
                eType == EClarType.DATE ||
                eType == EClarType.TIME)
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// The name is the enum member's text with "Is" in front, e.g. LONG gives "IsLONG" and
        /// CSTRING gives "IsCSTRING". Accepted tags are the wrapped reference types (including
        /// DECIMAL), STRING and the ClaString kinds. Anything else, e.g. BLOB or MEMO, gives null,
        /// so callers must handle a null name.
        /// </summary>
        internal static string
        GetISMethodName(EClarType eType)
        {
            if(TypeConverter.IsWrappedReferenceType(eType) ||
               eType == EClarType.STRING ||
               TypeConverter.IsClaStr(eType))
            {
                return "Is" + eType.ToString();
            }

            return null;
        }

        /// <summary>
        /// Same acceptance rule as GetISMethodName, with "As" in front, e.g. CLADECIMAL gives
        /// "AsCLADECIMAL". Unlisted tags give null.
        /// </summary>
        internal static string
        GetASMethodName(EClarType eType)
        {
            if(TypeConverter.IsWrappedReferenceType(eType) ||
               eType == EClarType.STRING ||
               TypeConverter.IsClaStr(eType))
            {
                return "As" + eType.ToString();
            }

            return null;
        }

        /// <summary>
        /// Produces the Clarion spelling of a binary operator, not the C# one: equality is "=" and
        /// inequality is "&lt;&gt;". Operators without a case fall through to the assertion.
        /// </summary>
        internal static string
        OperatorToString(EASTBinaryOperatorType eOperator)
        {
            switch(eOperator)
            {
            case EASTBinaryOperatorType.Add:
                return "+";
            case EASTBinaryOperatorType.Subtract:
                return "-";
            case EASTBinaryOperatorType.Multiply:
                return "*";
            case EASTBinaryOperatorType.Divide:
                return "/";
            case EASTBinaryOperatorType.Modulus:
                return "%";
            case EASTBinaryOperatorType.Equality:
                return "=";
            case EASTBinaryOperatorType.InEquality:
                return "<>";
            case EASTBinaryOperatorType.LessThan:
                return "<";
            case EASTBinaryOperatorType.LessThanOrEqual:
                return "<=";
            case EASTBinaryOperatorType.GreaterThan:
                return ">";
            case EASTBinaryOperatorType.GreaterThanOrEqual:
                return ">=";
            }

            // An unmapped operator raises a Trace assertion failure; if execution carries on past
            // it, null is returned.
            Trace.Assert(false);
            return null;
        }

        /// <summary>
        /// Gives the wrapper class name that GenerateClaCodeType prefixes with "Clarion.RefWraps.".
        /// Its 19 cases are exactly the tags IsWrappedReferenceType accepts, so a type that passes
        /// that test always has a name here. Note that LONG maps to Int64 and SIGNED to Int32. Most
        /// names are "System_&lt;CLR type&gt;Ref"; BFLOAT4, BFLOAT8 and PDECIMAL use the Clarion
        /// tag instead.
        /// </summary>
        internal static string
        GetRefTypeName(EClarType eType)
        {
            switch(eType)
            {
            case EClarType.LONG: return "System_Int64Ref";
            case EClarType.ULONG: return "System_UInt64Ref";
            case EClarType.SIGNED: return "System_Int32Ref";
            case EClarType.UNSIGNED: return "System_UInt32Ref";
            case EClarType.SHORT: return "System_Int16Ref";
            case EClarType.USHORT: return "System_UInt16Ref";
            case EClarType.SBYTE: return "System_SByteRef";
            case EClarType.BYTE: return "System_ByteRef";
            case EClarType.SREAL: return "System_SingleRef";
            case EClarType.REAL: return "System_DoubleRef";
            case EClarType.BFLOAT4: return "BFLOAT4Ref";
            case EClarType.BFLOAT8: return "BFLOAT8Ref";
            case EClarType.CHAR: return "System_CharRef";
            case EClarType.BOOL: return "System_BooleanRef";
            case EClarType.CLADECIMAL: return "Clarion_ClaDecimalRef";
            case EClarType.PDECIMAL: return "PDECIMALRef";
            case EClarType.DECIMAL: return "System_DecimalRef";
            case EClarType.TIME: return "Clarion_ClaTimeRef";
            case EClarType.DATE: return "Clarion_ClaDateRef";
            }

            // Reached only for tags outside the wrapped-reference set; it asserts and returns
            // null.
            Trace.Assert(false);
            return null;
        }

        /// <summary>
        /// Parallel table to GetRefTypeName with a "RefField" suffix, covering the same 19 tags.
        /// When a tag is added to IsWrappedReferenceType, GetRefTypeName, this method,
        /// GetVarWrapperTypeName and GetVarWrapperTypeValueName all need a matching case.
        /// </summary>
        internal static string
        GetFieldWrapperTypeName(EClarType eType)
        {
            switch(eType)
            {
            case EClarType.LONG: return "System_Int64RefField";
            case EClarType.ULONG: return "System_UInt64RefField";
            case EClarType.SIGNED: return "System_Int32RefField";
            case EClarType.UNSIGNED: return "System_UInt32RefField";
            case EClarType.SHORT: return "System_Int16RefField";
            case EClarType.USHORT: return "System_UInt16RefField";
            case EClarType.SBYTE: return "System_SByteRefField";
            case EClarType.BYTE: return "System_ByteRefField";
            case EClarType.SREAL: return "System_SingleRefField";
            case EClarType.REAL: return "System_DoubleRefField";
            case EClarType.BFLOAT4: return "BFLOAT4RefField";
            case EClarType.BFLOAT8: return "BFLOAT8RefField";
            case EClarType.CHAR: return "System_CharRefField";
            case EClarType.BOOL: return "System_BooleanRefField";
            case EClarType.CLADECIMAL: return "Clarion_ClaDecimalRefField";
            case EClarType.PDECIMAL: return "PDECIMALRefField";
            case EClarType.DECIMAL: return "System_DecimalRefField";
            case EClarType.TIME: return "Clarion_ClaTimeRefField";
            case EClarType.DATE: return "Clarion_ClaDateRefField";
            }

            Trace.Assert(false);
            return null;
        }

        /// <summary>
        /// Parallel table with a "RefVar" suffix, e.g. SHORT gives "System_Int16RefVar". Unlisted
        /// tags assert and return null.
        /// </summary>
        internal static string
        GetVarWrapperTypeName(EClarType eType)
        {
            switch(eType)
            {
            case EClarType.LONG: return "System_Int64RefVar";
            case EClarType.ULONG: return "System_UInt64RefVar";
            case EClarType.SIGNED: return "System_Int32RefVar";
            case EClarType.UNSIGNED: return "System_UInt32RefVar";
            case EClarType.SHORT: return "System_Int16RefVar";
            case EClarType.USHORT: return "System_UInt16RefVar";
            case EClarType.SBYTE: return "System_SByteRefVar";
            case EClarType.BYTE: return "System_ByteRefVar";
            case EClarType.SREAL: return "System_SingleRefVar";
            case EClarType.REAL: return "System_DoubleRefVar";
            case EClarType.BFLOAT4: return "BFLOAT4RefVar";
            case EClarType.BFLOAT8: return "BFLOAT8RefVar";
            case EClarType.CHAR: return "System_CharRefVar";
            case EClarType.BOOL: return "System_BooleanRefVar";
            case EClarType.CLADECIMAL: return "Clarion_ClaDecimalRefVar";
            case EClarType.PDECIMAL: return "PDECIMALRefVar";
            case EClarType.DECIMAL: return "System_DecimalRefVar";
            case EClarType.TIME: return "Clarion_ClaTimeRefVar";
            case EClarType.DATE: return "Clarion_ClaDateRefVar";
            }

            Trace.Assert(false);
            return null;
        }

        /// <summary>
        /// Returns the name of the member that holds the value inside a RefVar wrapper, grouped by
        /// kind. Signed integers use m_iValue and unsigned ones m_uValue. SREAL, REAL, BFLOAT4 and
        /// BFLOAT8 all use m_fValue, and the three decimal tags use m_decValue.
        /// </summary>
        internal static string
        GetVarWrapperTypeValueName(EClarType eType)
        {
            switch(eType)
            {
            case EClarType.LONG: return "m_iValue";
            case EClarType.ULONG: return "m_uValue";
            case EClarType.SIGNED: return "m_iValue";
            case EClarType.UNSIGNED: return "m_uValue";
            case EClarType.SHORT: return "m_iValue";
            case EClarType.USHORT: return "m_uValue";
            case EClarType.SBYTE: return "m_iValue";
            case EClarType.BYTE: return "m_uValue";
            case EClarType.SREAL: return "m_fValue";
            case EClarType.REAL: return "m_fValue";
            case EClarType.BFLOAT4: return "m_fValue";
            case EClarType.BFLOAT8: return "m_fValue";
            case EClarType.CHAR: return "m_chValue";
            case EClarType.BOOL: return "m_bValue";
            case EClarType.CLADECIMAL: return "m_decValue";
            case EClarType.PDECIMAL: return "m_decValue";
            case EClarType.DECIMAL: return "m_decValue";
            case EClarType.TIME: return "m_timeValue";
            case EClarType.DATE: return "m_dateValue";
            }

            Trace.Assert(false);
            return null;
        }

        /// <summary>
        /// Returns the CLR full name for a cast, e.g. LONG gives "System.Int64" and STRING gives
        /// "System.String". BFLOAT4 and BFLOAT8 both cast to System.Double like REAL. Decimals,
        /// dates, times, ClaString kinds and others return null without asserting, so a null result
        /// means no cast name is available.
        /// </summary>
        internal static string
        GetToTypeNameForEvalCasting(EClarType eType)
        {
            switch(eType)
            {
            case EClarType.LONG: return typeof(Int64).FullName;
            case EClarType.ULONG: return typeof(UInt64).FullName;
            case EClarType.SIGNED: return typeof(Int32).FullName;
            case EClarType.UNSIGNED: return typeof(UInt32).FullName;
            case EClarType.SHORT: return typeof(Int16).FullName;
            case EClarType.USHORT: return typeof(UInt16).FullName;
            case EClarType.SBYTE: return typeof(SByte).FullName;
            case EClarType.BYTE: return typeof(Byte).FullName;
            case EClarType.SREAL: return typeof(Single).FullName;
            case EClarType.REAL: return typeof(Double).FullName;
            case EClarType.BFLOAT4: return typeof(Double).FullName;
            case EClarType.BFLOAT8: return typeof(Double).FullName;
            case EClarType.CHAR: return typeof(Char).FullName;
            case EClarType.BOOL: return typeof(Boolean).FullName;
            case EClarType.STRING: return typeof(String).FullName;
            }

            return null;
        }

        /// <summary>
        /// A superset of the eval-cast table. All four ClaString kinds share "Clarion.ClaString"
        /// and both CLADECIMAL and PDECIMAL share "Clarion.ClaDecimal", so the kind must be carried
        /// separately (see GetClaStrKindField and GetClaDecKindField). Tags without a case, e.g.
        /// OBJECT, give null.
        /// </summary>
        internal static string
        GetSysTypeByClaType(EClarType eType)
        {
            switch(eType)
            {
            case EClarType.LONG: return typeof(Int64).FullName;
            case EClarType.ULONG: return typeof(UInt64).FullName;
            case EClarType.SIGNED: return typeof(Int32).FullName;
            case EClarType.UNSIGNED: return typeof(UInt32).FullName;
            case EClarType.SHORT: return typeof(Int16).FullName;
            case EClarType.USHORT: return typeof(UInt16).FullName;
            case EClarType.SBYTE: return typeof(SByte).FullName;
            case EClarType.BYTE: return typeof(Byte).FullName;
            case EClarType.SREAL: return typeof(Single).FullName;
            case EClarType.REAL: return typeof(Double).FullName;
            case EClarType.BFLOAT4: return typeof(Double).FullName;
            case EClarType.BFLOAT8: return typeof(Double).FullName;
            case EClarType.CHAR: return typeof(Char).FullName;
            case EClarType.BOOL: return typeof(Boolean).FullName;
            case EClarType.CLASTRING: return "Clarion.ClaString";
            case EClarType.ASTRING: return "Clarion.ClaString";
            case EClarType.CSTRING: return "Clarion.ClaString";
            case EClarType.PSTRING: return "Clarion.ClaString";
            case EClarType.STRING: return typeof(String).FullName;
            case EClarType.BLOB: return "Clarion.CBlob";
            case EClarType.MEMO: return "Clarion.CMemo";
            case EClarType.CLADECIMAL: return "Clarion.ClaDecimal";
            case EClarType.PDECIMAL: return "Clarion.ClaDecimal";
            case EClarType.DECIMAL: return typeof(Decimal).FullName;
            case EClarType.DATE: return "Clarion.ClaDate";
            case EClarType.TIME: return "Clarion.ClaTime";
            default: return null;
            }
        }

        /// <summary>
        /// Shorthand that emits array rank and keeps every jagged rank.
        /// </summary>
        internal static ClaCodeTypeReference
        GenerateClaCodeType(CASTType oType)
        {
            return TypeConverter.GenerateClaCodeType(oType, true, false);
        }

        /// <summary>
        /// Shorthand that keeps every jagged rank and lets the caller choose whether any array rank
        /// is emitted.
        /// </summary>
        internal static ClaCodeTypeReference
        GenerateClaCodeType(CASTType oType, bool bArrDimSensitive)
        {
            return TypeConverter.GenerateClaCodeType(oType, bArrDimSensitive, false);
        }

        /// <summary>
        /// Builds the CodeDom type for an AST type. Reference-able legacy types become
        /// Clarion.RefWraps wrappers, generic parameters keep their bare name, types local to a
        /// procedure the name of their class, and everything else uses the resolved declaration's
        /// full name. bArrDimSensitive controls whether array rank
        /// is emitted at all. bRemoveParamsDim drops the last jagged rank, or all rank when there
        /// are no extra dims.
        /// </summary>
        internal static ClaCodeTypeReference
        GenerateClaCodeType(CASTType oType, bool bArrDimSensitive, bool bRemoveParamsDim)
        {
            ClaCodeTypeReference oCodeType = new ClaCodeTypeReference();
            string strType;
            // Only a reference-marked value of a wrapped type becomes a wrapper, e.g. a LONG
            // reference becomes "Clarion.RefWraps.System_Int64Ref". Reference STRING or ClaString
            // values fall through to the declaration-based name below.
            if (TypeConverter.IsWrappedReferenceType(oType.InternalType) && oType.IsReference)
            {
                strType = "Clarion.RefWraps." + TypeConverter.GetRefTypeName(oType.InternalType);
            }
            else if (oType.ResolvedElement is CASTGenericParam)
            {
                strType = ((CASTGenericParam)oType.ResolvedElement).Name;
                // Marking the reference as a generic type parameter makes CodeDom emit the
                // parameter's bare name rather than treating it as a qualified type.
                oCodeType.Options = CodeTypeReferenceOptions.GenericTypeParameter;
            }
            else
            {
                // In this branch ResolvedElement must be a CASTDeclaration; the cast has no other
                // fallback.
                strType = ((CASTDeclaration)oType.ResolvedElement).FullName;
                if(!CASTTypeConverter.IsGlobal(oType))
                {
                    // Clearing GlobalReference lets CodeDom emit the name without a global::
                    // prefix for non-global types, which are named as their classes are declared.
                    oCodeType.Options &= ~CodeTypeReferenceOptions.GlobalReference;
                    bool bGbl;
                    // For non-global types the name from GetTypeName replaces the full declaration
                    // name; the out flag it also returns is not used here.
                    strType = CASTTypeConverter.GetTypeName(oType, out bGbl);
                }
            }

            oCodeType.BaseType = strType;
            // Each generic argument is built recursively through GetGenericArgs, so nested
            // generics such as a generic of a generic are handled by repeated calls.
            if (oType.GenericArgsExists)
            {
                oCodeType.TypeArguments.AddRange(TypeConverter.GetGenericArgs(oType.GenericArgs));
            }

            // With extra jagged dims the ranks are written into BaseType as text. For example,
            // with Dimensions 2 and ExtDims {1,3}, the suffix is "[,]" + "[]" + "[,,]". When
            // bRemoveParamsDim is set, the last ExtDims entry is skipped, giving "[,][]". Without
            // ExtDims, ArrayRank is set to Dimensions, or left unset when bRemoveParamsDim is
            // true, which yields the plain element type.
            if(bArrDimSensitive && oType.Dimensions > 0)
            {
                if(oType.ExtDims != null && oType.ExtDims.Length > 0)
                {
                    // A rank of n becomes n-1 commas inside brackets, so each rank in Dimensions
                    // and ExtDims must be at least 1; a zero would make the comma count negative
                    // and throw.
                    string strExtDim = string.Format("[{0}]", new string(',', oType.Dimensions - 1));
                    if (bRemoveParamsDim)
                    {
                        for (int i = 0; i < oType.ExtDims.Length - 1; i++)
                        {
                            strExtDim += string.Format("[{0}]", new string(',', oType.ExtDims[i] - 1));
                        }
                    }
                    else
                    {
                        foreach (int iSubDim in oType.ExtDims)
                        {
                            strExtDim += string.Format("[{0}]", new string(',', iSubDim - 1));
                        }
                    }

                    oCodeType.BaseType += strExtDim;
                }
                else if (!bRemoveParamsDim)
                {
                    oCodeType.ArrayRank = oType.Dimensions;
                }
            }

            return oCodeType;
        }

        /// <summary>
        /// Each argument goes through the single-argument overload, so array rank on a generic
        /// argument is always emitted in full.
        /// </summary>
        internal static CodeTypeReferenceCollection
        GetGenericArgs(CASTGenericArgCollection collGenericArgs)
        {
            CodeTypeReferenceCollection coll = new CodeTypeReferenceCollection();
            foreach (CASTType oType in collGenericArgs)
            {
                coll.Add(TypeConverter.GenerateClaCodeType(oType));
            }
            return coll;
        }

        /// <summary>
        /// Cuts the name at its first backtick, e.g. "List`1" gives "List". A name without a
        /// backtick is returned unchanged.
        /// </summary>
        internal static string
        TrimGenericCount(string strName)
        {
            int iBacktickIdx = strName.IndexOf('`');
            if (iBacktickIdx != -1)
            {
                return strName.Substring(0, iBacktickIdx);
            }

            return strName;
        }

        /// <summary>
        /// Detects a type resolved to System.Object by comparing the resolved declaration's full
        /// name case-insensitively under the current culture. An unresolved type (null
        /// ResolvedElement) gives false.
        /// </summary>
        internal static bool
        IsObject(CASTType oType)
        {
            if(oType.ResolvedElement != null &&
               oType.ResolvedDecl.FullName.Equals(typeof(Object).FullName, StringComparison.CurrentCultureIgnoreCase))
            {
                return true;
            }

            return false;
        }

        /// <summary>
        /// Unlike IsObject and IsAny, this test looks only at the internal type tag, not at any
        /// resolved declaration. OBJECT, QUEST and ANY all count.
        /// </summary>
        internal static bool
        IsObjectOrAny(CASTType oType)
        {
            if (oType.InternalType == EClarType.OBJECT ||
                oType.InternalType == EClarType.QUEST ||
                oType.InternalType == EClarType.ANY)
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// True when the type resolves to the declaration named "Clarion.ClaAny", compared
        /// case-insensitively; unresolved types give false.
        /// </summary>
        internal static bool IsAny(CASTType oType)
        {
            if (oType.ResolvedElement != null &&
               oType.ResolvedDecl.FullName.Equals("Clarion.ClaAny", StringComparison.CurrentCultureIgnoreCase))
            {
                return true;
            }

            return false;
        }

        /// <summary>
        /// The four kinds backed by Clarion.ClaString. Plain STRING is excluded because it maps to
        /// System.String.
        /// </summary>
        internal static bool
        IsClaStr(EClarType eType)
        {
            if(eType == EClarType.CLASTRING ||
               eType == EClarType.ASTRING ||
               eType == EClarType.CSTRING ||
               eType == EClarType.PSTRING)
            {
                return true;
            }

            return false;
        }

        internal static bool
        IsBlobOrMemo(EClarType eType)
        {
            if (eType == EClarType.BLOB ||
               eType == EClarType.MEMO)
            {
                return true;
            }

            return false;
        }
        /// <summary>
        /// Both CLASTRING and any tag that is not a ClaString kind give Normal, so the result
        /// cannot tell them apart; test IsClaStr first when that matters.
        /// </summary>
        internal static ClaString.EStringKind
        GetClaStrKind(EClarType eType)
        {
            switch(eType)
            {
            case EClarType.CLASTRING:
                return ClaString.EStringKind.Normal;
            case EClarType.ASTRING:
                return ClaString.EStringKind.Fixed;
            case EClarType.CSTRING:
                return ClaString.EStringKind.CString;
            case EClarType.PSTRING:
                return ClaString.EStringKind.PString;
            }
            return ClaString.EStringKind.Normal;
        }

        /// <summary>
        /// Builds the expression Clarion.ClaString.EStringKind.&lt;member&gt;, where the member
        /// name is taken from the enum value's text, e.g. CSTRING gives EStringKind.CString.
        /// </summary>
        internal static CodeFieldReferenceExpression
        GetClaStrKindField(EClarType eType)
        {
            CodeFieldReferenceExpression oField = new CodeFieldReferenceExpression(
                new ClaCodeTypeReferenceExpression("Clarion.ClaString.EStringKind"),
                TypeConverter.GetClaStrKind(eType).ToString());
            return oField;
        }

        /// <summary>
        /// The two tags backed by Clarion.ClaDecimal. DECIMAL is excluded because it maps to
        /// System.Decimal.
        /// </summary>
        internal static bool
        IsClaDec(EClarType eType)
        {
            if(eType == EClarType.CLADECIMAL || 
               eType == EClarType.PDECIMAL)
            {
                return true;
            }

            return false;
        }

        /// <summary>
        /// CLADECIMAL and every unlisted tag give Normal; only PDECIMAL gives PDecimal.
        /// </summary>
        internal static ClaDecimal.EDecimalKind
        GetClaDecKind(EClarType eType)
        {
            switch (eType)
            {
                case EClarType.CLADECIMAL:
                    return ClaDecimal.EDecimalKind.Normal;
                case EClarType.PDECIMAL:
                    return ClaDecimal.EDecimalKind.PDecimal;
            }
            return ClaDecimal.EDecimalKind.Normal;
        }

        /// <summary>
        /// Builds Clarion.ClaDecimal.EDecimalKind.&lt;member&gt; the same way as
        /// GetClaStrKindField.
        /// </summary>
        internal static CodeFieldReferenceExpression
        GetClaDecKindField(EClarType eType)
        {
            CodeFieldReferenceExpression oField = new CodeFieldReferenceExpression(
                new ClaCodeTypeReferenceExpression("Clarion.ClaDecimal.EDecimalKind"),
                TypeConverter.GetClaDecKind(eType).ToString());
            return oField;
        }

        /// <summary>
        /// Differs from IsInternalType only by leaving out NULL, DECIMAL, STRING, BLOB and MEMO.
        /// </summary>
        internal static bool
        IsLegacyType(EClarType eType)
        {
            if(eType == EClarType.BOOL ||
               eType == EClarType.CHAR ||
               eType == EClarType.BYTE ||
               eType == EClarType.SBYTE ||
               eType == EClarType.SHORT ||
               eType == EClarType.USHORT ||
               eType == EClarType.SIGNED ||
               eType == EClarType.UNSIGNED ||
               eType == EClarType.LONG ||
               eType == EClarType.ULONG ||
               eType == EClarType.SREAL ||
               eType == EClarType.REAL ||
               eType == EClarType.BFLOAT4 ||
               eType == EClarType.BFLOAT8 ||
               eType == EClarType.CLADECIMAL ||
               eType == EClarType.PDECIMAL ||
               eType == EClarType.CLASTRING ||
               eType == EClarType.ASTRING ||
               eType == EClarType.CSTRING ||
               eType == EClarType.PSTRING ||
               eType == EClarType.DATE ||
               eType == EClarType.TIME)
            {
                return true;
            }

            return false;
        }

        /// <summary>
        /// Legacy types minus the four ClaString kinds, plus DECIMAL, giving 19 tags. These are
        /// exactly the cases of GetRefTypeName and the other wrapper tables.
        /// </summary>
        internal static bool
        IsWrappedReferenceType(EClarType eType)
        {
            if((TypeConverter.IsLegacyType(eType) && !TypeConverter.IsClaStr(eType)) ||
               eType == EClarType.DECIMAL)
            {
                return true;
            }

            return false;
        }

        /// <summary>
        /// Decides whether an expression's value lives inside a RefWraps wrapper, so that callers
        /// access it through the wrapper rather than directly.
        /// </summary>
        internal static bool
        IsWrappedReferenceExpr(CASTExpression oExpr)
        {
            CASTElement oResolvedElement = oExpr.ResolvedElement;

            CASTType oType = oExpr.GetExprType();
            // A variable counts only when it is declared directly in a procedure definition, i.e.
            // a procedure local.
            bool bIsVar = oResolvedElement is CASTVariableDecl &&
                          ((CASTVariableDecl)oResolvedElement).ParentObject is CASTProcedureDefinition;

            bool bIsParam = oResolvedElement is CASTParameterDecl;
            // The final cast relies on the && order: it is reached only for a local variable,
            // whose parent was already checked, or for a parameter, whose parent must be a
            // procedure definition. Procedures marked IsAsClass are excluded.
            bool bIsReferencedVar = oResolvedElement is IASTNamedObjectDecl &&
                                    ((IASTNamedObjectDecl)oResolvedElement).Referenced &&
                                    (bIsVar || bIsParam) &&
                                    !((CASTProcedureDefinition)(oResolvedElement.ParentObject)).IsAsClass;

            // Arrays never qualify. For example, a referenced LONG local gives true, a LONG array
            // gives false, and a referenced CSTRING gives false because ClaString kinds are not
            // wrapped.
            if(oType.IsReference || bIsReferencedVar)
            {
                if(TypeConverter.IsWrappedReferenceType(oType.InternalType) &&
                   oType.Dimensions == 0)
                {
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// Builds a call to the static method Clarion.RTLSupport.&lt;strMethodName&gt; with the
        /// arguments in the given order; the method name itself is not checked.
        /// </summary>
        internal static CodeMethodInvokeExpression
        GetRTLSupportMethod(string strMethodName, params CodeExpression[] aMethodArgs)
        {
            CodeMethodInvokeExpression oMethodInvoke = new CodeMethodInvokeExpression();
            oMethodInvoke.Method = new CodeMethodReferenceExpression(
                new ClaCodeTypeReferenceExpression("Clarion.RTLSupport"),
                strMethodName);
            oMethodInvoke.Parameters.AddRange(aMethodArgs);

            return oMethodInvoke;
        }

        /// <summary>
        /// Builds new Clarion.ClaDecimal(-1, -1, oExpr), with the two literal -1 arguments placed
        /// ahead of the value.
        /// </summary>
        internal static CodeObjectCreateExpression
        GetCreateClaDecimalFromExpr(CodeExpression oExpr)
        {
            ClaCodeTypeReference oType = new ClaCodeTypeReference("Clarion.ClaDecimal");
            CodeObjectCreateExpression oObjCreate = new CodeObjectCreateExpression(
                oType,
                new CodePrimitiveExpression(-1),
                new CodePrimitiveExpression(-1),
                oExpr);

            return oObjCreate;
        }

        /// <summary>
        /// Builds the tree (oExpr - 1); the slicing helper uses it to move a 1-based start onto a
        /// 0-based offset.
        /// </summary>
        internal static CodeBinaryOperatorExpression
        GetDecrementedExpr(CodeExpression oExpr)
        {
            return new CodeBinaryOperatorExpression(oExpr, CodeBinaryOperatorType.Subtract,
                                                    new CodePrimitiveExpression(1));
        }

        /// <summary>
        /// Builds the tree (oExpr + 1); the slicing helper uses it to turn an inclusive end into an
        /// exclusive one.
        /// </summary>
        internal static CodeBinaryOperatorExpression
        GetIncrementedExpr(CodeExpression oExpr)
        {
            return new CodeBinaryOperatorExpression(oExpr, CodeBinaryOperatorType.Add,
                                                    new CodePrimitiveExpression(1));
        }

        internal static CodeFieldReferenceExpression
        GetClaCulture()
        {
            // A static field reference to Clarion.RTLSupport.ClaCulture, emitted as an expression
            // rather than read at compile time.
            return new CodeFieldReferenceExpression(new ClaCodeTypeReferenceExpression("Clarion.RTLSupport"),
                                                    "ClaCulture");
        }

        /// <summary>
        /// Produces a half-open [begin, end) pair of 0-based offsets for a string slice or
        /// single-character index, with both ends cast to SIGNED (Int32, as the runtime's slice
        /// methods take) first. When Index1 is set on the compile unit and the target is a
        /// ClaString kind other than PSTRING, source indices are treated as 1-based. Otherwise they
        /// are used as 0-based.
        /// </summary>
        internal static void
        GetIndicesForStrSlicing(CASTExpression oIndexExpr, EClarType eWithIndExprType,
                                out CodeExpression oIndexBegin, out CodeExpression oIndexEnd)
        {
            // 1-based indexing applies only to CLASTRING, ASTRING and CSTRING when the compile
            // unit has Index1 set. STRING and PSTRING are always taken as 0-based.
            bool bIndex1 = TypeConverter.IsClaStr(eWithIndExprType) &&
                           eWithIndExprType != EClarType.PSTRING &&
                           oIndexExpr.CompileUnit.Index1;

            if (oIndexExpr is CASTSliceExpr)
            {
                CASTSliceExpr oSliceExpr = (CASTSliceExpr)oIndexExpr;
                CASTType oFromExprType = oSliceExpr.From.GetExprType();
                CASTType oToExprType = oSliceExpr.To.GetExprType();
                // Despite the variable's name, both slice ends are converted to SIGNED (Int32),
                // not LONG.
                CASTType oLongType = new CASTType(EClarType.SIGNED);

                CodeExpression oFromCode = CASTExprConverter.Convert(oSliceExpr.From);
                CodeExpression oToCode = CASTExprConverter.Convert(oSliceExpr.To);
                CodeExpression oFrom = TypeConverter.ConvertExpr(oLongType, oFromExprType, oFromCode);
                CodeExpression oTo = TypeConverter.ConvertExpr(oLongType, oToExprType, oToCode);

                // With 1-based indices, s[2:4] gives begin 1 and end 4, covering characters 2 to
                // 4. With 0-based indices the To end is inclusive, so [2:4] gives begin 2 and end
                // 5.
                if (bIndex1)
                {
                    oIndexBegin = TypeConverter.GetDecrementedExpr(oFrom);
                    oIndexEnd = oTo;
                }
                else
                {
                    oIndexBegin = oFrom;
                    oIndexEnd = TypeConverter.GetIncrementedExpr(oTo);
                }
            }
            else
            {
                // The converted index object is placed in both outputs, so its expression appears
                // twice in the generated code.
                CodeExpression oIndex = CASTExprConverter.Convert(oIndexExpr);

                CodeExpression oIndexConv = TypeConverter.ConvertExpr(new CASTType(EClarType.SIGNED),
                    oIndexExpr.GetExprType(), oIndex);

                // A single 1-based index 3 gives begin 2 and end 3; a 0-based index 3 gives begin
                // 3 and end 4. Either way the span is one character wide.
                if (bIndex1)
                {
                    oIndexBegin = TypeConverter.GetDecrementedExpr(oIndexConv);
                    oIndexEnd = oIndexConv;
                }
                else
                {
                    oIndexBegin = oIndexConv;
                    oIndexEnd = TypeConverter.GetIncrementedExpr(oIndexConv);
                }
            }
        }
    }
}
