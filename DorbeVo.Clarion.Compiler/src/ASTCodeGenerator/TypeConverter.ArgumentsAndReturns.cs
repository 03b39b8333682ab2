/*
 * Turns a Clarion AST expression into the CodeDom expression used to pass it to a parameter
 * (ConvertArgument) or to return it into a declared type (ConvertReturnValue). The choice of
 * conversion depends on the target's EClarType, its dimensions and its reference flags. The
 * converted expression is then passed unchanged, cast, wrapped in ClaAny, ClaString or a RefWraps
 * reference, or handed to ConvertExpr. Each method tests its cases in a fixed order, and an
 * earlier case wins over any later one that would also match. TypeConversionRefExpr builds a
 * reference-shaped expression for one operand, and the IsBase helpers group EClarType values into
 * bool, char, integer-like and real families. Nothing here stores state; ConvertArgument only
 * reads the compiler options from CASTCodeGenerator.GetInstance().
 */
using System.Text;
using Clarion;
using ClarionCompiler.AST;
using System.CodeDom;
using System;
using System.Linq;
namespace ClarionCompiler.ASTCodeGenerator
{
    partial class TypeConverter
    {
        /// <summary>
        /// Converts the argument expression to the type required by the parameter declaration
        /// </summary>
        /// <param name="oParam">Parameter declaration</param>
        /// <param name="oArg">Argument expression</param>
        /// <returns>CodeDom expression corresponding to passed argument and cast to required type (if required)</returns>
        internal static CodeExpression ConvertArgument(CASTParameterDecl oParam, CASTExpression oArg)          
        {
            // Read once and used twice later. The by-reference value-type case uses it to detect a
            // namespace-level item or a ByRef parameter, and the field-reference case checks that
            // it is exactly a CASTVariableDecl before calling GetRefToField.
            CASTElement resolvedElem = oArg.ResolvedElement;
            // The declared parameter type and the argument's expression type; their InternalType
            // values select the branches below.
            CASTType paramType = oParam.Type,
                     argType = oArg.GetExprType();
            EClarType eParamType = paramType.InternalType,
                        eArgType = argType.InternalType;

            // Each case below builds this and returns at once, so the order of the checks decides
            // which conversion an argument gets.
            CodeExpression codeExpr = null;
            // In compact mode a threaded variable may not be bound to a ByRef or out parameter.
            // The error is reported at the argument's position with its original name, but
            // conversion continues, so code is still produced for the call.
            if (CASTCodeGenerator.GetInstance().GetCompOpt().compact)
                if (oArg.ResolvedElement is CASTVariableDecl && ((CASTVariableDecl)oArg.ResolvedElement).Threaded)
                 if(oParam.ByRef || oParam.IsOut )
                    CError.Report(ErrorCode.COMPACT_THREADED_REF, oArg.Pos, ((CASTVariableDecl)oArg.ResolvedElement).OriginalName);
                        

            // Delegate parameters take the argument through ConvertDelegate, before any type
            // comparison.
            if (eParamType == EClarType.DELEGATE)
            {
                codeExpr = CASTExprConverter.ConvertDelegate(oArg);
                return codeExpr;
            }
            // A NULL argument for a reference or array-reference parameter is emitted as
            // converted, with no cast. NULL going to any other parameter kind falls through to the
            // later cases.
            if (eArgType == EClarType.NULL)
            {
                if (paramType.IsReference || paramType.IsArrayReference)
                {
                    codeExpr = CASTExprConverter.Convert(oArg);
                    return codeExpr;
                }
            }
            // A byte array parameter given a string, blob or memo receives the argument's
            // GetBytes() result; a STRING argument s is emitted as s.GetBytes().
            if (eParamType == EClarType.BYTE && paramType.Dimensions > 0)
            {
                if (IsClaStr(eArgType) || IsBlobOrMemo(eArgType))
                {
                    CodeMethodInvokeExpression methodInvExpr = new CodeMethodInvokeExpression(CASTExprConverter.Convert(oArg), "GetBytes");
                    codeExpr = methodInvExpr;
                    return codeExpr;
                }
            }
            // The reverse direction: a byte array passed to a string, blob or memo parameter
            // becomes new Clarion.ClaString(bytes).
            if (IsClaStr(eParamType) || IsBlobOrMemo(eParamType))
            {
                if (eArgType == EClarType.BYTE && argType.Dimensions > 0)
                {
                    codeExpr = new CodeObjectCreateExpression(new ClaCodeTypeReference("Clarion.ClaString"), CASTExprConverter.Convert(oArg));
                    return codeExpr;
                }
            }
            // Array parameters, typed either as System.Array or with dimensions. A params
            // parameter given a single undimensioned, non-System.Array argument skips this block,
            // so that element can be converted on its own further down.
            if (paramType.ResolvedDecl.FullName.Equals("System.Array", StringComparison.CurrentCultureIgnoreCase) || paramType.Dimensions > 0)
            {
                if (!oParam.IsParams || argType.Dimensions != 0 || argType.ResolvedDecl.FullName.Equals("System.Array", StringComparison.CurrentCultureIgnoreCase))
                {
                    // An object-creation argument is never passed without a cast; only a
                    // non-created argument with the same element kind is returned as converted.
                    bool isNewArr = (oArg is CASTObjectCreateExpr);
                    codeExpr = CASTExprConverter.Convert(oArg);
                    if (eParamType == eArgType && !isNewArr)
                        return codeExpr;
                    CodeTypeReference paramClaType;
                    if (oParam.IsParams)
                    {
                        // For params, a non-created argument or a creation without dimensions is
                        // cast here. A creation that has dimensions goes on to the general cast
                        // after this block.
                        if (!isNewArr || (isNewArr && ((CASTObjectCreateExpr)oArg).Dimensions == 0))
                        {
                            // The flag passed to GenerateClaCodeType is true unless
                            // paramType.CanReceive(argType, false) holds.
                            bool noArrayInit = true;
                            if (paramType.CanReceive(argType, false)) noArrayInit = false;
                            paramClaType = GenerateClaCodeType(paramType, true, noArrayInit);
                            codeExpr = new CodeCastExpression(paramClaType, codeExpr);
                            return codeExpr;
                        }
                    }
                    
                    // The general array cast works the same way: the third GenerateClaCodeType
                    // argument is false only when the parameter type can receive the argument
                    // type.
                    bool noArrayInitWithoutDims = true;
                    if (paramType.CanReceive(argType, false)) noArrayInitWithoutDims = false;
                    paramClaType = GenerateClaCodeType(paramType, true, noArrayInitWithoutDims);
                    codeExpr = new CodeCastExpression(paramClaType, codeExpr);
                    return codeExpr;
                }
            }
            // An ANY reference parameter takes the argument as converted, whatever its type.
            if (eParamType == EClarType.ANY && paramType.IsReference)
            {
                codeExpr = CASTExprConverter.Convert(oArg);
                return codeExpr;
            }
            // Value-type and ? parameters. The inner cases run only when the parameter is a
            // reference or ByRef, and only for these arguments: value-type simple references,
            // strings, blobs, memos, ANY, OBJECT or ?. Everything else leaves this block and
            // reaches the later cases.
            if (paramType.IsValueType() || eParamType == EClarType.QUEST)
            {
                
                if (paramType.IsReference || oParam.ByRef)
                    if (oArg.GetType() == typeof(CASTSimpleReferenceExpr) && argType.IsValueType() || IsClaStr(eArgType) || IsBlobOrMemo(eArgType)|| eArgType == EClarType.ANY || eArgType == EClarType.OBJECT || eArgType == EClarType.QUEST)
                    {
                        // ANY argument. A ? reference parameter takes it unchanged. A value-type
                        // reference parameter gets the argument's Reference property cast to
                        // ClaString for string kinds, or to Clarion.RefWraps plus
                        // GetRefTypeName(eParamType) for other kinds.
                        if (IsAny(argType))
                        {
                            if (eParamType == EClarType.QUEST && paramType.IsReference)
                                codeExpr = CASTExprConverter.Convert(oArg);
                            else
                            if (paramType.IsValueType() && paramType.IsReference)
                            {
                                codeExpr = CASTExprConverter.Convert(oArg);
                                String wrapType;
                                if (IsClaStr(eParamType))
                                    wrapType = "Clarion.ClaString";
                                else
                                    wrapType = "Clarion.RefWraps."+GetRefTypeName(eParamType);
                                codeExpr = new CodeCastExpression(new ClaCodeTypeReference(wrapType),
                                    new CodePropertyReferenceExpression(codeExpr, "Reference"));
                            }
                            return codeExpr;
                        }
                        // Handles OBJECT arguments, and ? arguments whose class is not
                        // Clarion.ClaAny. The ? test assumes argType.ResolvedElement is a
                        // CASTClassDecl; any other element type throws InvalidCastException.
                        if (eArgType == EClarType.OBJECT || (eArgType == EClarType.QUEST && !((CASTClassDecl)argType.ResolvedElement).FullName.Equals("Clarion.ClaAny",
                                                                                                                                                      StringComparison.CurrentCultureIgnoreCase)))
                        {
                            if (eParamType == EClarType.QUEST && paramType.IsReference)
                            {
                                // A ? reference parameter receives new ClaAny((IClaReference)arg),
                                // so the argument must be castable to IClaReference at run time.
                                codeExpr = new CodeObjectCreateExpression{CreateType = new ClaCodeTypeReference("Clarion.ClaAny"), Parameters = {new CodeCastExpression(new ClaCodeTypeReference("Clarion.RefWraps.IClaReference"), CASTExprConverter.Convert(oArg))}};

                            }
                            else
                            if (paramType.IsValueType() && paramType.IsReference)
                            {
                                string typeName;
                                if (IsClaStr(eParamType))
                                    typeName = "Clarion.ClaString";
                                else
                                    typeName = "Clarion.RefWraps."+GetRefTypeName(eParamType);
                                // A value-type reference parameter receives the argument cast
                                // directly to ClaString or the matching RefWraps type, without
                                // going through a Reference property.
                                codeExpr = new CodeCastExpression(new ClaCodeTypeReference(typeName), CASTExprConverter.Convert(oArg));
                            }
                            return codeExpr;
                        }
                        // Arguments that are already references of a value, string, blob or memo
                        // type. A ? reference parameter gets them wrapped in ClaAny through
                        // IClaReference, and a value-type reference parameter gets them unchanged.
                        // Non-reference arguments fall through to the next checks.
                        if (argType.IsValueType() || IsBlobOrMemo(argType.InternalType) || IsClaStr(eArgType))
                        {
                            if (argType.IsReference)
                            {
                                if (eParamType == EClarType.QUEST && paramType.IsReference)
                                    codeExpr = new CodeObjectCreateExpression{CreateType = new ClaCodeTypeReference("Clarion.ClaAny"), Parameters = {new CodeCastExpression(new ClaCodeTypeReference("Clarion.RefWraps.IClaReference"), CASTExprConverter.Convert(oArg))}};
                                else
                                if (paramType.IsValueType() && paramType.IsReference)
                                    codeExpr = CASTExprConverter.Convert(oArg);

                                return codeExpr;
                            }
                        }
                        // A plain, undimensioned string, blob or memo argument is wrapped as new
                        // ClaAny((IClaReference)arg). This wrapping applies only when the
                        // parameter is a ? reference.
                        if (IsClaStr(eArgType) || IsBlobOrMemo(argType.InternalType))
                        {
                            if (!argType.IsReference && argType.Dimensions == 0)
                            {
                                if (eParamType == EClarType.QUEST && paramType.IsReference)
                                    {
                                        codeExpr = CASTExprConverter.Convert(oArg);
                                        codeExpr =
                                            new CodeObjectCreateExpression
                                                {
                                                    CreateType = new ClaCodeTypeReference("Clarion.ClaAny"),
                                                    Parameters =
                                                        {
                                                            new CodeCastExpression(
                                                                new ClaCodeTypeReference(
                                                                    "Clarion.RefWraps.IClaReference"),
                                                                codeExpr)
                                                        }
                                                };
                                    }
                                    
                                return codeExpr;
                            }
                        }
                        // A plain scalar value needs a reference built for it. For ? and
                        // value-type reference parameters, GetRefToBaseType builds that reference,
                        // and the ? case also wraps the result in ClaAny.
                        if (argType.IsValueType() && !argType.IsReference && argType.Dimensions == 0)
                        {
                            if (eParamType == EClarType.QUEST && paramType.IsReference)
                            {
                                codeExpr = CASTExprConverter.GetRefToBaseType(oArg);
                                codeExpr =
                                    new CodeObjectCreateExpression
                                        {
                                            CreateType = new ClaCodeTypeReference("Clarion.ClaAny"),
                                            Parameters =
                                                {
                                                    new CodeCastExpression(
                                                        new ClaCodeTypeReference("Clarion.RefWraps.IClaReference"),
                                                        codeExpr)
                                                }
                                        };

                            }
                            else
                            if (paramType.IsValueType() && paramType.IsReference)
                            {

                                codeExpr = CASTExprConverter.GetRefToBaseType(oArg);
                            }
                            else
                            if (paramType.IsValueType() && oParam.ByRef)
                            {
                                // Value-type parameter that is ByRef but not declared as a
                                // reference. The argument is converted directly when it is
                                // declared in a namespace or is itself a ByRef parameter. A
                                // declaration flagged Referenced is read through the field that
                                // GetVarWrapperTypeValueName(eParamType) names on the converted
                                // argument. Any other argument is converted directly.
                                if (resolvedElem.ParentObject is CASTNamespace)
                                    codeExpr = CASTExprConverter.Convert(oArg);
                                else
                                if (resolvedElem is CASTParameterDecl && ((CASTParameterDecl)resolvedElem).ByRef)
                                    codeExpr = CASTExprConverter.Convert(oArg);
                                else
                                {
                                    if (oArg.ResolvedElement is IASTNamedObjectDecl && ((IASTNamedObjectDecl)oArg.ResolvedElement).Referenced)
                                    {
                                        codeExpr = 
                                                   new CodeFieldReferenceExpression 
                                                   { FieldName = GetVarWrapperTypeValueName(eParamType),
                                                     TargetObject = CASTExprConverter.Convert(oArg)} ;
                                        
                                    }
                                    else
                                        codeExpr = CASTExprConverter.Convert(oArg);

                                }
                            }
                            return codeExpr;
                        }
                        // A dimensioned value-type argument is passed as converted.
                        if (argType.IsValueType() && argType.Dimensions > 0)
                        {
                                codeExpr = CASTExprConverter.Convert(oArg);
                        }
                        return codeExpr;
                      }
            }
                
            // An indexed element of a dimensioned value array bound to a value-type or ? reference
            // parameter. For example, arr[3] from a LONG array reaches here, because the ByRef
            // block above accepts only simple references. GetRefToArrayElem makes a reference to
            // that element, and the ? case wraps it in ClaAny.
            if (paramType.IsValueType() && paramType.IsReference || (eParamType == EClarType.QUEST && paramType.IsReference))
            {
                if (argType.IsValueType() && oArg.Kind == EExprKind.WithIndices && ((CASTWithIndicesExpr)oArg).Expr.GetExprType().Dimensions > 0)
                {
                    codeExpr = CASTExprConverter.GetRefToArrayElem((CASTWithIndicesExpr)oArg);
                    if (eParamType == EClarType.QUEST && paramType.IsReference)
                        codeExpr =
                            new CodeObjectCreateExpression
                                {
                                    CreateType = new ClaCodeTypeReference("Clarion.ClaAny"),
                                    Parameters =
                                        {
                                            new CodeCastExpression(
                                                new ClaCodeTypeReference("Clarion.RefWraps.IClaReference"), codeExpr
                                                )
                                        }
                                };
                    return codeExpr;
                }
            }
                
            // Member access to a field that resolves to exactly a CASTVariableDecl, going to a
            // value-type or ? reference parameter, becomes a field reference through
            // GetRefToField. The ? case again wraps it in ClaAny through IClaReference.
            if (paramType.IsValueType() && paramType.IsReference || (eParamType == EClarType.QUEST && paramType.IsReference))
            {
                if (argType.IsValueType() && oArg.GetType() == typeof(CASTMemberReferenceExpr) && resolvedElem.GetType() == typeof(CASTVariableDecl))
                {
                    //note: only member reference expression will be handled right now to avoid excessive  warning messages during compilation
                    codeExpr = CASTExprConverter.GetRefToField((CASTMemberReferenceExpr)oArg);

                    if (eParamType == EClarType.QUEST && paramType.IsReference)
                        codeExpr =
                            new CodeObjectCreateExpression
                                {
                                    CreateType = new ClaCodeTypeReference("Clarion.ClaAny"),
                                    Parameters =
                                        {
                                            new CodeCastExpression(
                                                new ClaCodeTypeReference("Clarion.RefWraps.IClaReference"), codeExpr
                                                )
                                        }
                                };
                    return codeExpr;
                }
            }
            if (paramType.IsReference && eArgType == EClarType.NULL)
            {
                codeExpr = CASTExprConverter.Convert(oArg);
                return codeExpr;
            }

            // CLASS parameters. The argument is cast to the converted parameter type only when the
            // two GetSignature() strings differ, ignoring case; equal signatures pass it
            // unchanged.
            if (eParamType == EClarType.CLASS)
            {
                if (!paramType.GetSignature().Equals(argType.GetSignature(),
                                                     StringComparison.CurrentCultureIgnoreCase))
                    codeExpr = new CodeCastExpression(CASTTypeConverter.ConvertType(paramType),
                                                      CASTExprConverter.Convert(oArg));
                else
                    codeExpr = CASTExprConverter.Convert(oArg);

                return codeExpr;
            }
            // QUEUE parameters. No cast is added when both types resolve to the same full name, or
            // when the parameter is Clarion.CQueue and the argument is a QUEUE. Any other argument
            // is cast to the parameter's full type name.
            if (eParamType == EClarType.QUEUE)
            {
                bool sameQueue = argType.ResolvedDecl.FullName.Equals(paramType.ResolvedDecl.FullName,
                                                                      StringComparison.
                                                                          CurrentCultureIgnoreCase);
                bool primQueue = eArgType == EClarType.QUEUE && paramType.ResolvedDecl.FullName.Equals(
                                                                    "Clarion.CQueue",
                                                                    StringComparison.CurrentCultureIgnoreCase);
                codeExpr = CASTExprConverter.Convert(oArg);
                if (!sameQueue && !primQueue)
                    codeExpr = new CodeCastExpression(new ClaCodeTypeReference(paramType.ResolvedDecl.FullName),
                                                      codeExpr);
                return codeExpr;
            }
            // String-kind reference parameter. An indexed argument that is not an indexer call and
            // has more indices than its base has dimensions is treated as a slice, so
            // GetSlicingMethod builds a GetReferenceToSlice call. For example, an undimensioned
            // STRING given one index has one index against zero dimensions.
            if (IsClaStr(eParamType) && paramType.IsReference)
            {
                if (oArg is CASTWithIndicesExpr && !(oArg.ResolvedElement.GetType() == typeof(CASTIndexerDecl)) && ((CASTWithIndicesExpr)oArg).Expr.GetExprType().Dimensions < ((CASTWithIndicesExpr)oArg).Indices.Count)
                {
                    codeExpr = GetSlicingMethod((CASTWithIndicesExpr)oArg, "GetReferenceToSlice");
                }
                else
                    codeExpr = CASTExprConverter.Convert(oArg);
                // Extra conversion applies only when the kinds differ and the parameter is not
                // ByRef. A generic parameter goes through ConvertExpr, or takes a string argument
                // unchanged if it is object or ANY. Otherwise the value is passed through
                // ClaString.CastingToClaString with the parameter's string-kind field.
                if (eParamType != eArgType && !oParam.ByRef)
                {
                    if (paramType.IsGenericArg)
                    {
                        if (IsClaStr(eArgType) && IsObjectOrAny(paramType))
                            codeExpr = CASTExprConverter.Convert(oArg);
                        else
                            codeExpr = ConvertExpr(paramType, oArg);
                    }
                    else
                    {
                        CodeMethodInvokeExpression res = new CodeMethodInvokeExpression();
                        res.Method = new CodeMethodReferenceExpression(new ClaCodeTypeReferenceExpression("Clarion.ClaString"), "CastingToClaString");
                        res.Parameters.Add(GetClaStrKindField(eParamType));
                        res.Parameters.Add(codeExpr);

                        codeExpr = res;
                    }
                }
                return codeExpr;
            }
            // PICTURE arguments are converted as if their type were LONG, with ConvertExpr's last
            // argument set to true.
            if (eArgType == EClarType.PICTURE)
            {
                codeExpr = ConvertExpr(paramType, new CASTType(EClarType.LONG), CASTExprConverter.Convert(oArg), true);
                return codeExpr;
            }
            // Fallback for all remaining cases. A string bound to an object or ANY parameter is
            // passed through unchanged; anything else is converted by ConvertExpr.
            if (IsClaStr(eArgType) && IsObjectOrAny(paramType))
            {
                codeExpr = CASTExprConverter.Convert(oArg);
            }
            else
            {
                // A params parameter that cannot take the argument type as a whole uses its
                // element type as the target, so one value given to a params array is converted as
                // a single element. A nullable argument going to a non-nullable parameter first
                // makes the target nullable.
                CASTType paramTypeToConvert = paramType;
                if (oParam.IsParams && !paramType.CanReceive(argType, false))
                    paramTypeToConvert = paramTypeToConvert.GetElemType();
                if (TypeConverter.IsNullableType(argType) && !TypeConverter.IsNullableType(paramType))
                    paramTypeToConvert = paramTypeToConvert.MakeNullable();
                codeExpr = ConvertExpr(paramTypeToConvert, oArg);
            }

            // After conversion, an ANY parameter receives new ClaAny(value); a NULL argument is
            // left as converted.
            if (eParamType == EClarType.ANY && eArgType != EClarType.NULL)
            {
                codeExpr = new CodeObjectCreateExpression(new ClaCodeTypeReference("Clarion.ClaAny"), codeExpr);
            }
            // Applies to a non-reference ? parameter given an expression that
            // IsWrappedReferenceExpr accepts. The value is cast to the system type that
            // GetSysTypeByClaType returns for the argument's kind, and no cast is added when that
            // lookup returns null.
            if (eParamType == EClarType.QUEST && IsWrappedReferenceExpr(oArg) && !paramType.IsReference)
            {
                string wrapType = GetSysTypeByClaType(eArgType);
                if (wrapType != null)
                    codeExpr = new CodeCastExpression(new ClaCodeTypeReference(wrapType), codeExpr);
            }

            return codeExpr;
        }

        /// <summary>
        /// Applies the same ordered tests to a value returned into typeTo. Without a parameter, the
        /// params, ByRef and compact-mode checks do not apply. The cases after the value-type block
        /// set codeExpr in one if-else chain that ends at a single return.
        /// </summary>
        internal static CodeExpression ConvertReturnValue(CASTType typeTo, CASTExpression oFromExpr)
        {
            CodeExpression codeExpr = null;

            if (typeTo.InternalType == EClarType.DELEGATE)
            {
                codeExpr = CASTExprConverter.ConvertDelegate(oFromExpr);
                return codeExpr;
            }
            // NULL returned into a reference or array-reference type is emitted as converted.
            if (oFromExpr.GetExprType().InternalType == EClarType.NULL)
            {
                if (typeTo.IsReference || typeTo.IsArrayReference)
                {
                    codeExpr = CASTExprConverter.Convert(oFromExpr);
                    return codeExpr;
                }
            }
            // A byte array return type given a string, blob or memo returns that value's
            // GetBytes().
            if (typeTo.InternalType == EClarType.BYTE && typeTo.Dimensions > 0)
            {
                if (IsClaStr(oFromExpr.GetExprType().InternalType) || IsBlobOrMemo(oFromExpr.GetExprType().InternalType))
                {
                    CodeMethodInvokeExpression methodInvExpr = new CodeMethodInvokeExpression(CASTExprConverter.Convert(oFromExpr), "GetBytes");
                    codeExpr = methodInvExpr;
                    return codeExpr;
                }
            }
            // Array return types are cast to GenerateClaCodeType(typeTo) when the kinds differ or
            // the value is an object creation; otherwise the value is returned as converted.
            if (typeTo.ResolvedDecl.FullName.Equals("System.Array", StringComparison.CurrentCultureIgnoreCase) || typeTo.Dimensions > 0)
            {
                codeExpr = CASTExprConverter.Convert(oFromExpr);
                if (typeTo.InternalType != oFromExpr.GetExprType().InternalType ||
                    (oFromExpr is CASTObjectCreateExpr))
                    codeExpr = new CodeCastExpression(GenerateClaCodeType(typeTo), codeExpr);

                return codeExpr;
            }
            if (typeTo.InternalType == EClarType.ANY && typeTo.IsReference)
            {
                codeExpr = CASTExprConverter.Convert(oFromExpr);
                return codeExpr;
            }
            // Only reference targets of value or ? type enter the inner cases, and only for
            // value-type simple references, ANY, OBJECT or ? sources. Unlike ConvertArgument,
            // string sources are not in this list, and no ClaAny wrapping is made for ? targets.
            if (typeTo.IsValueType() || typeTo.InternalType == EClarType.QUEST)
            {
                if (typeTo.IsReference)
                {
                    if (oFromExpr.GetType() == typeof(CASTSimpleReferenceExpr) && oFromExpr.GetExprType().IsValueType() ||
                        oFromExpr.GetExprType().InternalType == EClarType.ANY || oFromExpr.GetExprType().InternalType == EClarType.OBJECT || oFromExpr.GetExprType().InternalType == EClarType.QUEST)
                    {
                        // ANY source into a value-type reference target: its Reference property is
                        // cast to ClaString or the RefWraps type chosen by
                        // GetRefTypeName(typeTo.InternalType).
                        if (IsAny(oFromExpr.GetExprType()))
                        {
                            if (typeTo.IsValueType() && typeTo.IsReference)
                            {
                                codeExpr = CASTExprConverter.Convert(oFromExpr);

                                String wrapType;
                                if (IsClaStr(typeTo.InternalType))
                                    wrapType = "Clarion.ClaString";
                                else
                                    wrapType = "Clarion.RefWraps." + GetRefTypeName(typeTo.InternalType);
                                codeExpr = new CodeCastExpression(new ClaCodeTypeReference(wrapType),
                                    new CodePropertyReferenceExpression(codeExpr, "Reference"));

                            }


                            return codeExpr;
                        }
                        // OBJECT sources, and ? sources whose class is not Clarion.ClaAny, are
                        // cast straight to ClaString or the RefWraps type. The ? test assumes the
                        // source type's ResolvedElement is a CASTClassDecl.
                        if (oFromExpr.GetExprType().InternalType == EClarType.OBJECT || (oFromExpr.GetExprType().InternalType == EClarType.QUEST && !((CASTClassDecl)oFromExpr.GetExprType().ResolvedElement).FullName.Equals("Clarion.ClaAny",StringComparison.CurrentCultureIgnoreCase)))
                        {
                            if (typeTo.IsValueType() && typeTo.IsReference)
                            {
                                string typeName;
                                if (IsClaStr(typeTo.InternalType))
                                    typeName = "Clarion.ClaString";
                                else
                                    typeName = "Clarion.RefWraps." + GetRefTypeName(typeTo.InternalType);
                                codeExpr = new CodeCastExpression(new ClaCodeTypeReference(typeName),
                                                                  CASTExprConverter.Convert(oFromExpr));
                            }

                            return codeExpr;
                        }
                        // A source that is already a value-type reference is returned unchanged
                        // into a value-type reference target.
                        if (oFromExpr.GetExprType().IsValueType() && oFromExpr.GetExprType().IsReference)
                        {
                            if (typeTo.IsValueType() && typeTo.IsReference)
                            {
                                codeExpr = CASTExprConverter.Convert(oFromExpr);
                            }
                            return codeExpr;
                        }
                        // A non-reference value source gets a reference built by GetRefToBaseType.
                        if (oFromExpr.GetExprType().IsValueType() && !oFromExpr.GetExprType().IsReference)
                        {
                            if (typeTo.IsValueType() && typeTo.IsReference)
                            {
                                codeExpr = CASTExprConverter.GetRefToBaseType(oFromExpr);
                            }
                        }
                        return codeExpr;
                    }
                }
            }

            // Array-element and field references work as in ConvertArgument, but there is no
            // ClaAny wrapping for ? targets.
            if (typeTo.IsValueType() && typeTo.IsReference && oFromExpr.GetExprType().IsValueType() &&
                oFromExpr.Kind == EExprKind.WithIndices && ((CASTWithIndicesExpr)oFromExpr).Expr.GetExprType().Dimensions > 0)
                codeExpr = CASTExprConverter.GetRefToArrayElem((CASTWithIndicesExpr)oFromExpr);
            else
            if (typeTo.IsValueType() && typeTo.IsReference && oFromExpr.GetExprType().IsValueType() &&
                oFromExpr.GetType() == typeof(CASTMemberReferenceExpr) && oFromExpr.ResolvedElement.GetType() == typeof(CASTVariableDecl))
            {
                //note: only member reference expression will be handled right now to avoid excessive  warning messages during compilation
                codeExpr = CASTExprConverter.GetRefToField((CASTMemberReferenceExpr)oFromExpr);
            }
            else
            if (typeTo.IsReference && oFromExpr.GetExprType().InternalType == EClarType.NULL)
            {
                codeExpr = CASTExprConverter.Convert(oFromExpr);
            }
            else
            if (typeTo.InternalType == EClarType.CLASS)
            {
                // CLASS targets compare typeTo.ClassDecl's full name with the source's resolved
                // full name, ignoring case, rather than comparing signatures as ConvertArgument
                // does. A NULL source is never cast.
                if (oFromExpr.GetExprType().InternalType != EClarType.NULL)
                {
                    if (!typeTo.ClassDecl.FullName.Equals(oFromExpr.GetExprType().ResolvedDecl.FullName, StringComparison.CurrentCultureIgnoreCase))
                        codeExpr = new CodeCastExpression(GenerateClaCodeType(typeTo), CASTExprConverter.Convert(oFromExpr));
                    else
                        codeExpr = CASTExprConverter.Convert(oFromExpr);

                }
                else
                    codeExpr = CASTExprConverter.Convert(oFromExpr);
            }
            else
            if (typeTo.InternalType == EClarType.QUEUE)
            {
                // The same queue rule as ConvertArgument, except that the cast type comes from
                // GenerateClaCodeType(typeTo) rather than the bare full name.
                bool sameQueue = oFromExpr.GetExprType().ResolvedDecl.FullName.Equals(typeTo.ResolvedDecl.FullName,
                                                                                       StringComparison.
                                                                                           CurrentCultureIgnoreCase);
                bool primQueue = oFromExpr.GetExprType().InternalType == EClarType.QUEUE &&
                                 typeTo.ResolvedDecl.FullName.Equals("Clarion.CQueue",
                                                                     StringComparison.CurrentCultureIgnoreCase);
                codeExpr = CASTExprConverter.Convert(oFromExpr);
                if (!sameQueue && !primQueue)
                    codeExpr = new CodeCastExpression(GenerateClaCodeType(typeTo), codeExpr);
            }
            else
            {
                // String-kind reference target. A source of the same kind passes unchanged, a
                // generic target goes through ConvertExpr, and any other target is passed through
                // ClaString.CastingToClaString with the target's string-kind field.
                if (IsClaStr(typeTo.InternalType) && typeTo.IsReference)
                {
                    if (typeTo.InternalType == oFromExpr.GetExprType().InternalType)
                        codeExpr = CASTExprConverter.Convert(oFromExpr);
                    else
                    if (typeTo.IsGenericArg)
                    {

                        codeExpr = ConvertExpr(typeTo, oFromExpr);
                        
                    }
                    else
                    {
                        CodeMethodInvokeExpression res = new CodeMethodInvokeExpression();
                        res.Method = new CodeMethodReferenceExpression(new ClaCodeTypeReferenceExpression("Clarion.ClaString"), "CastingToClaString");
                        res.Parameters.Add(GetClaStrKindField(typeTo.InternalType));
                        res.Parameters.Add(CASTExprConverter.Convert(oFromExpr));

                        codeExpr = res;
                    }
                }
                else
                if (IsClaStr(oFromExpr.GetExprType().InternalType) && IsObjectOrAny(typeTo))
                {
                    codeExpr = CASTExprConverter.Convert(oFromExpr);
                }
                else
                    codeExpr = ConvertExpr(typeTo, oFromExpr, true);
                // A non-reference string target given NULL or the same string kind becomes new
                // ClaString(value, Clarion.ClaString.EStringKind.X), where X is the enum name from
                // GetClaStrKind(typeTo.InternalType).
                if (!typeTo.IsReference && IsClaStr(typeTo.InternalType))
                {
                    if (oFromExpr.GetExprType().InternalType == EClarType.NULL || typeTo.InternalType == oFromExpr.GetExprType().InternalType)
                    {
                        CodeFieldReferenceExpression codeExpr1 =
                                        new CodeFieldReferenceExpression(
                                            new ClaCodeTypeReferenceExpression("Clarion.ClaString.EStringKind"),
                                            GetClaStrKind(typeTo.InternalType).ToString());
                        codeExpr = new CodeObjectCreateExpression(new ClaCodeTypeReference("Clarion.ClaString"), codeExpr, codeExpr1);
                    }
                }
                // ANY targets wrap the converted value in a new ClaAny, except when the source is
                // NULL.
                if (typeTo.InternalType == EClarType.ANY && oFromExpr.GetExprType().InternalType != EClarType.NULL)
                {
                    CodeObjectCreateExpression res = new CodeObjectCreateExpression();
                    res.CreateType = new ClaCodeTypeReference("Clarion.ClaAny");
                    res.Parameters.Add(codeExpr);
                    codeExpr = res;
                }
                // ? target with a reference source: the value is cast to the system type from
                // GetSysTypeByClaType when that lookup returns a name.
                if (typeTo.InternalType == EClarType.QUEST && oFromExpr.GetExprType().IsReference)
                {
                    string wrapType = GetSysTypeByClaType(oFromExpr.GetExprType().InternalType);
                    if (wrapType != null)
                        codeExpr = new CodeCastExpression(new ClaCodeTypeReference(wrapType), codeExpr);
                }
            }

            return codeExpr;
        }


        /// <summary>
        /// Produces a reference form of one operand. An ANY operand yields its Reference property
        /// and a QUEUE yields its __CLA_RECORD property. NULL, blob, memo and string kinds are
        /// converted as they are. A wrapped-reference type that is not already a wrapped reference
        /// expression gets a built reference. Anything else is converted unchanged.
        /// </summary>
        internal static CodeExpression TypeConversionRefExpr(CASTExpression oExpr)
        {
            CodeExpression result;
            CASTType exprType = oExpr.GetExprType();
            if (IsAny(exprType))
            {
                result = new CodePropertyReferenceExpression(CASTExprConverter.Convert(oExpr), "Reference");
            }
            else
            if (exprType.InternalType == EClarType.QUEUE)
                result = new CodePropertyReferenceExpression(CASTExprConverter.Convert(oExpr), "__CLA_RECORD");
            else

            if (exprType.InternalType == EClarType.NULL || IsBlobOrMemo(exprType.InternalType) || IsClaStr(exprType.InternalType))
                result = CASTExprConverter.Convert(oExpr);
            else
            if (IsWrappedReferenceType(exprType.InternalType) && !IsWrappedReferenceExpr(oExpr))
            {
                // Picks one of three reference builders. An indexed element of a dimensioned array
                // that is not an indexer call uses GetRefToArrayElem. A member access resolving
                // exactly to CASTVariableDecl uses GetRefToField. Any other expression uses
                // GetRefToBaseType.
                if (oExpr is CASTWithIndicesExpr && !(oExpr.ResolvedElement is CASTIndexerDecl) &&
                    ((CASTWithIndicesExpr)oExpr).Expr.GetExprType().Dimensions > 0)
                    result = CASTExprConverter.GetRefToArrayElem((CASTWithIndicesExpr)oExpr);
                else
                if (oExpr is CASTMemberReferenceExpr && oExpr.ResolvedElement.GetType() == typeof(CASTVariableDecl))
                    result = CASTExprConverter.GetRefToField((CASTMemberReferenceExpr)oExpr);
                else
                   result = CASTExprConverter.GetRefToBaseType(oExpr); 
            }
              else
                  result = CASTExprConverter.Convert(oExpr);

            return result;
        }
        internal static bool IsBaseBool(EClarType eType)
        {
            return eType == EClarType.BOOL;
        }
        internal static bool IsBaseChar(EClarType eType)
        {
            return eType == EClarType.CHAR;
        }
        /// <summary>
        /// Integer-like kinds: signed and unsigned sizes from SBYTE to ULONG, SIGNED and UNSIGNED,
        /// plus DATE, TIME and ENUM.
        /// </summary>
        internal static bool IsBaseLong(EClarType eType)
        {
            return eType == EClarType.SBYTE ||
                    eType == EClarType.BYTE ||
                    eType == EClarType.SHORT ||
                    eType == EClarType.USHORT ||
                    eType == EClarType.SIGNED ||
                    eType == EClarType.UNSIGNED ||
                    eType == EClarType.LONG ||
                    eType == EClarType.ULONG ||
                    eType == EClarType.DATE ||
                    eType == EClarType.TIME || eType == EClarType.ENUM;
        }
        /// <summary>
        /// Floating kinds: SREAL and REAL plus the BFLOAT4 and BFLOAT8 kinds.
        /// </summary>
        internal static bool IsBaseReal(EClarType eType)
        {
            return eType == EClarType.SREAL ||
                    eType == EClarType.REAL ||
                    eType == EClarType.BFLOAT4 ||
                    eType == EClarType.BFLOAT8;
        }
    }
}
