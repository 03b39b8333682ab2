/*
 * Turns a Clarion comparison between two typed operands into a CodeLinqExpression: a named factory
 * call such as Equal or LessThan, built by CASTLambdaConverter.GetExprFactoryMethod with both
 * operand expressions as arguments. ConvertComparison tries its cases in a fixed order, and each
 * case returns as soon as it applies. The order is nullable operands, then object or ANY operands,
 * then picture deformatting, then shortcuts for NULL, delegates and references, then a table of
 * type pairs that casts each side toward a shared kind. TypeEqualizing then picks the final common
 * type, and ConvertExpr converts whichever side still differs. The working kind of each operand is
 * kept in typeLeftErased and typeRightErased and is changed together with each rewrite of its
 * expression, so later steps always test the kind of the expression they actually hold.
 */
using System;
using System.CodeDom;
using System.Diagnostics;
using ClarionCompiler.AST;

namespace ClarionCompiler.ASTCodeGenerator
{
    /// <summary>
	/// Helper class for type convertion
	/// </summary>
	internal partial class LambdaTypeConverter
    {
        /// <summary>
        /// Сonvert comparison expressions
        /// </summary>
        internal static CASTLambdaConverter.CodeLinqExpression ConvertComparison(CASTType typeLeft
            , CASTLambdaConverter.ICodeLinqExpression oLeftExpr
            , EASTBinaryOperatorType eOperator
            , CASTType typeRight
            , CASTLambdaConverter.ICodeLinqExpression oRightExpr)
        {
            // These start as the operands' internal Clarion kinds. They are then rewritten
            // together with the expressions, by PreProcessArithOrComareExpr and by the type-pair
            // table, so they may stop matching the declared types typeLeft and typeRight. Code
            // below reads sometimes the erased kinds and sometimes the declared ones.
            EClarType typeLeftErased = typeLeft.InternalType;
            EClarType typeRightErased = typeRight.InternalType;
            // Every path inside this block ends in a return, either the direct comparison or the
            // boxed ClaOperators call at the end of the block. So once either operand is nullable,
            // none of the picture, NULL or type-pair logic further down is reached.
            if (TypeConverter.IsNullableType(typeLeft) || TypeConverter.IsNullableType(typeRight))
            {
                // Each side is unwrapped to its underlying type only if it is nullable; a
                // non-nullable side is kept as it is. For example, a nullable DECIMAL compared
                // with a LONG gives typeExplicitLeft DECIMAL and typeExplicitRight LONG.
                CASTType typeExplicitLeft = (TypeConverter.IsNullableType(typeLeft)) ? TypeConverter.GetInternalNullableType(typeLeft) : typeLeft;
                CASTType typeExplicitRight = (TypeConverter.IsNullableType(typeRight)) ? TypeConverter.GetInternalNullableType(typeRight) : typeRight;
                // A direct comparison is allowed only when both underlying types hold a decimal or
                // are CHAR, or when a nullable operand meets a NULL literal on the other side. Any
                // other mix of types skips this block and goes to the boxed runtime comparison
                // that follows it.
                if ((typeExplicitLeft.HoldsDecimal(false) || (typeExplicitLeft.InternalType == EClarType.CHAR))
                    && (typeExplicitRight.HoldsDecimal(false) || (typeExplicitRight.InternalType == EClarType.CHAR))
                    || (TypeConverter.IsNullableType(typeLeft) && (typeRight.InternalType == EClarType.NULL))
                    || (TypeConverter.IsNullableType(typeRight) && (typeLeft.InternalType == EClarType.NULL))
                    )
                {
                    // When either underlying type is BOOL, only equality and inequality are
                    // compared directly. An ordering comparison such as BOOL < BOOL falls out of
                    // this block to the ClaOperators path below.
                    if ((typeExplicitLeft.InternalType != EClarType.BOOL && typeExplicitRight.InternalType != EClarType.BOOL)
                        || (eOperator == EASTBinaryOperatorType.Equality || eOperator == EASTBinaryOperatorType.InEquality))
                    {
                        // conformLeft and conformRight hold the kinds after any CHAR side has been
                        // widened. They are passed to TypeEqualizing instead of the unwrapped
                        // types.
                        EClarType conformLeft = typeExplicitLeft.InternalType;
                        EClarType conformRight = typeExplicitRight.InternalType;
                        // A SIGNED type resolved against the right operand's parent object. Its
                        // nullable form is the target for any CHAR side, so a nullable CHAR takes
                        // part as a nullable SIGNED. The same instance serves both sides, and
                        // MakeNullable is called on it for each conversion.
                        CASTType typeNull = new CASTType(EClarType.SIGNED);
                        typeNull.InitParent = typeRight.ParentObject;
                        typeNull.ForceResolve();
                        if (typeExplicitLeft.InternalType == EClarType.CHAR)
                        {
                            // ConvertExpr receives the target type, the operand's original type
                            // and its expression. The left operand's recorded kind becomes SIGNED
                            // to match.
                            oLeftExpr = ConvertExpr((typeNull.MakeNullable()), typeLeft, oLeftExpr);
                            conformLeft = EClarType.SIGNED;
                        }
                        if (typeExplicitRight.InternalType == EClarType.CHAR)
                        {
                            oRightExpr = ConvertExpr((typeNull.MakeNullable()), typeRight, oRightExpr);
                            conformRight = EClarType.SIGNED;
                        }
                        // A NULL literal on either side skips equalizing. For example, a nullable
                        // LONG compared with NULL sends both expressions to the factory unchanged.
                        if (conformLeft != EClarType.NULL && conformRight != EClarType.NULL)
                        {
                            // TypeEqualizing returns a kind that both sides can share, or NULL
                            // when it finds none. With NULL, neither side is converted.
                            EClarType equal = TypeEqualizing(conformLeft, conformRight);

                            if (equal != EClarType.NULL)
                            {
                                // The common type is resolved against the left operand's parent
                                // object. Each side whose conformed kind differs is converted to
                                // the nullable form of that type, so both arguments are of the
                                // same nullable type. For instance, when the result equals the
                                // right side's kind, only the left operand is converted.
                                CASTType t = new CASTType(equal);
                                t.InitParent = typeLeft.ParentObject;
                                t.ForceResolve();

                                if (conformLeft != equal)
                                {
                                    oLeftExpr = ConvertExpr((t.MakeNullable()), typeLeft, oLeftExpr);
                                }
                                if (conformRight != equal)
                                {
                                    oRightExpr = ConvertExpr((t.MakeNullable()), typeRight, oRightExpr);
                                }
                            }
                        }

                        // The operator is mapped to the name of the factory method. An operator
                        // that is not a comparison trips Trace.Assert, and coperation stays null.
                        string coperation = null;

                        switch (eOperator)
                        {
                            case EASTBinaryOperatorType.Equality:
                                coperation = "Equal";
                                break;
                            case EASTBinaryOperatorType.InEquality:
                                coperation = "NotEqual";
                                break;
                            case EASTBinaryOperatorType.LessThan:
                                coperation = "LessThan";
                                break;
                            case EASTBinaryOperatorType.LessThanOrEqual:
                                coperation = "LessThanOrEqual";
                                break;
                            case EASTBinaryOperatorType.GreaterThan:
                                coperation = "GreaterThan";
                                break;
                            case EASTBinaryOperatorType.GreaterThanOrEqual:
                                coperation = "GreaterThanOrEqual";
                                break;
                            default:
                                Trace.Assert(false);
                                break;
                        }
                        // The factory call is created without arguments, and the operands are then
                        // added in left, right order. This order decides which side is on the left
                        // of LessThan and the other ordering operators.
                        CASTLambdaConverter.CodeLinqExpression result = CASTLambdaConverter.GetExprFactoryMethod(coperation);

                        result.Parameters.Add(oLeftExpr.Expression);
                        result.Parameters.Add(oRightExpr.Expression);
                        return result;
                    }
                }
                // This is the fallback for nullable pairs that failed the test above, and for
                // nullable BOOL ordering. coperation2 names a method of
                // Clarion.RTLSupport.ClaOperators, and coperationRT names the factory that will
                // call that method.
                string coperation2 = null;
                string coperationRT = null;
                switch (eOperator)
                {
                    case EASTBinaryOperatorType.Equality:
                        coperation2 = "ClaValueEquality";
                        coperationRT = "Equal";
                        break;
                    case EASTBinaryOperatorType.InEquality:
                        coperation2 = "ClaValueInequality";
                        coperationRT = "NotEqual";
                        break;
                    case EASTBinaryOperatorType.LessThan:
                        coperation2 = "ClaLessThan";
                        coperationRT = "LessThan";
                        break;
                    case EASTBinaryOperatorType.LessThanOrEqual:
                        coperation2 = "ClaLessThanOrEqual";
                        coperationRT = "LessThanOrEqual";
                        break;
                    case EASTBinaryOperatorType.GreaterThan:
                        coperation2 = "ClaGreaterThan";
                        coperationRT = "GreaterThan";
                        break;
                    case EASTBinaryOperatorType.GreaterThanOrEqual:
                        coperation2 = "ClaGreaterThanOrEqual";
                        coperationRT = "GreaterThanOrEqual";
                        break;
                    default:
                        Trace.Assert(false);
                        break;
                }
                // Both operands are converted to System.Object, so one ClaOperators method can
                // handle any pair of operand types, including values that may be null.
                oLeftExpr = CASTLambdaConverter.GetExprFactoryMethod("Convert", oLeftExpr.Expression, new CodeTypeOfExpression(new ClaCodeTypeReference("System.Object")));
                oRightExpr = CASTLambdaConverter.GetExprFactoryMethod("Convert", oRightExpr.Expression, new CodeTypeOfExpression(new ClaCodeTypeReference("System.Object")));
                // The factory receives four arguments: the two boxed operands, a false constant,
                // and the ClaOperators method that GetUniqueMethodInfo looks up by name. The
                // comparison is therefore carried out by that runtime method, not by a built-in
                // operator on the operand types.
                CASTLambdaConverter.CodeLinqExpression result2 = CASTLambdaConverter.GetExprFactoryMethod(coperationRT
                    , oLeftExpr.Expression
                    , oRightExpr.Expression
                    , new CodePrimitiveExpression(false)
                    , GetUniqueMethodInfo(new ClaCodeTypeReference("Clarion.RTLSupport.ClaOperators"), coperation2)
                    );
                return result2;
            }
            // Object or ANY operands are compared through the same boxed ClaOperators call. This
            // test runs after the nullable one, so a nullable operand compared with an object
            // operand has already taken the nullable path.
            if (TypeConverter.IsObjectOrAny(typeLeft) || TypeConverter.IsObjectOrAny(typeRight))
            {
                string coperation = null;
                string coperationRT = null;
                switch (eOperator)
                {
                    case EASTBinaryOperatorType.Equality:
                        coperation = "ClaValueEquality";
                        coperationRT = "Equal";
                        break;
                    case EASTBinaryOperatorType.InEquality:
                        coperation = "ClaValueInequality";
                        coperationRT = "NotEqual";
                        break;
                    case EASTBinaryOperatorType.LessThan:
                        coperation = "ClaLessThan";
                        coperationRT = "LessThan";
                        break;
                    case EASTBinaryOperatorType.LessThanOrEqual:
                        coperation = "ClaLessThanOrEqual";
                        coperationRT = "LessThanOrEqual";
                        break;
                    case EASTBinaryOperatorType.GreaterThan:
                        coperation = "ClaGreaterThan";
                        coperationRT = "GreaterThan";
                        break;
                    case EASTBinaryOperatorType.GreaterThanOrEqual:
                        coperation = "ClaGreaterThanOrEqual";
                        coperationRT = "GreaterThanOrEqual";
                        break;
                    default:
                        Trace.Assert(false);
                        break;
                }
                oLeftExpr = CASTLambdaConverter.GetExprFactoryMethod("Convert", oLeftExpr.Expression, new CodeTypeOfExpression(new ClaCodeTypeReference("System.Object")));
                oRightExpr = CASTLambdaConverter.GetExprFactoryMethod("Convert", oRightExpr.Expression, new CodeTypeOfExpression(new ClaCodeTypeReference("System.Object")));
                CASTLambdaConverter.CodeLinqExpression result = CASTLambdaConverter.GetExprFactoryMethod(coperationRT
                    , oLeftExpr.Expression
                    , oRightExpr.Expression
                    , new CodePrimitiveExpression(false)
                    , GetUniqueMethodInfo(new ClaCodeTypeReference("Clarion.RTLSupport.ClaOperators"), coperation)
                    );
                return result;
            }
            // This may replace each operand's expression and its erased kind through the ref
            // parameters. It must run before the NULL, delegate and type-pair tests, which all
            // read the erased kinds.
            PreProcessArithOrComareExpr(ref oLeftExpr, ref typeLeftErased);
            PreProcessArithOrComareExpr(ref oRightExpr, ref typeRightErased);

            // The picture is stored without its leading '@'. The '@' is added both for the
            // IsStringPicture test and for the constant passed to Deformat. A left operand whose
            // picture is not a string picture is replaced by ClaString.Deformat(operand, picture),
            // unless the right operand's declared kind is a string. The erased kind is left as it
            // was.
            if (typeLeft.Picture != null)
            {
                if (!(Clarion.ClaString.IsStringPicture("@" + typeLeft.Picture)) && !(TypeConverter.IsBaseString(typeRight.InternalType)))
                {
                    // This is a static Call on Clarion.ClaString, with the method name and a null
                    // list of generic type arguments. The call's arguments are added afterwards:
                    // the operand expression and then the picture as a Constant.
                    CASTLambdaConverter.CodeLinqExpression result = CASTLambdaConverter.GetExprFactoryMethod("Call"
                        , new CodeTypeOfExpression(new ClaCodeTypeReference("Clarion.ClaString"))
                        , new CodePrimitiveExpression("Deformat")
                        , new CodePrimitiveExpression(null)
                        );
                    result.Parameters.Add(oLeftExpr.Expression);
                    result.Parameters.Add(CASTLambdaConverter.GetExprFactoryMethod("Constant"
                        , new CodePrimitiveExpression("@" + typeLeft.Picture)
                        )
                    );
                    oLeftExpr = result;
                }
            }
            // This mirrors the left-hand step: the right operand is deformatted by its own picture
            // unless that picture is a string picture or the left operand's declared kind is a
            // string.
            if (typeRight.Picture != null)
            {
                if (!TypeConverter.IsBaseString(typeLeft.InternalType) && !(Clarion.ClaString.IsStringPicture("@" + typeRight.Picture)))
                {
                    CASTLambdaConverter.CodeLinqExpression result = CASTLambdaConverter.GetExprFactoryMethod("Call"
                        , new CodeTypeOfExpression(new ClaCodeTypeReference("Clarion.ClaString"))
                        , new CodePrimitiveExpression("Deformat")
                        , new CodePrimitiveExpression(null)
                        );
                    result.Parameters.Add(oRightExpr.Expression);
                    result.Parameters.Add(CASTLambdaConverter.GetExprFactoryMethod("Constant"
                        , new CodePrimitiveExpression("@" + typeRight.Picture)
                        )
                    );
                    oRightExpr = result;
                }
            }

            // Every path from here that ends in resultOperation uses this operator name. The paths
            // for strings and IsNullRef build their own expressions instead.
            string operation = null;

            switch (eOperator)
            {
                case EASTBinaryOperatorType.Equality:
                    operation = "Equal";
                    break;
                case EASTBinaryOperatorType.InEquality:
                    operation = "NotEqual";
                    break;
                case EASTBinaryOperatorType.LessThan:
                    operation = "LessThan";
                    break;
                case EASTBinaryOperatorType.LessThanOrEqual:
                    operation = "LessThanOrEqual";
                    break;
                case EASTBinaryOperatorType.GreaterThan:
                    operation = "GreaterThan";
                    break;
                case EASTBinaryOperatorType.GreaterThanOrEqual:
                    operation = "GreaterThanOrEqual";
                    break;
                default:
                    Trace.Assert(false);
                    break;
            }

            // The factory call is created here, but its arguments are added only on the paths that
            // return it. Paths that return their own expressions leave it unused.
            CASTLambdaConverter.CodeLinqExpression resultOperation = CASTLambdaConverter.GetExprFactoryMethod(operation);

            bool bLeftIsNull = (typeLeftErased == EClarType.NULL);
            bool bRightIsNull = (typeRightErased == EClarType.NULL);
            bool bLeftIsDelegate = (typeLeftErased == EClarType.DELEGATE);
            bool bRightIsDelegate = (typeRightErased == EClarType.DELEGATE);

            // The NULL, delegate and reference shortcuts apply only to equality and inequality. An
            // ordering comparison involving NULL goes on to the type-pair table.
            if (eOperator == EASTBinaryOperatorType.Equality || eOperator == EASTBinaryOperatorType.InEquality)
            {
                // Two NULL literals give a constant result with no operands: true for equality and
                // false for inequality.
                if ((typeLeftErased == EClarType.NULL) && (typeRightErased == EClarType.NULL))
                {
                    bool booleanVar;
                    if (eOperator == EASTBinaryOperatorType.Equality)
                    {
                        booleanVar = true;
                    }
                    else
                    {
                        booleanVar = false;
                    }
                    return CASTLambdaConverter.GetExprFactoryMethod("Constant"
                        , new CodePrimitiveExpression(booleanVar)
                        );
                }
                // Both NULL was handled just above, so this pairs a delegate with a delegate, or a
                // delegate with NULL. Both expressions are passed unchanged to Equal or NotEqual.
                if ((bLeftIsNull || bLeftIsDelegate) && (bRightIsNull || bRightIsDelegate))
                {
                    resultOperation.Parameters.Add(oLeftExpr.Expression);
                    resultOperation.Parameters.Add(oRightExpr.Expression);
                    return resultOperation;
                }
                else if (typeLeftErased == EClarType.NULL)
                {
                    // A NULL literal compared with a string, BLOB or MEMO value is tested with
                    // ClaString.IsNullRef on that value. For inequality the call is wrapped in
                    // Not. A NULL against any other kind falls through to the later checks.
                    if (TypeConverter.IsClaStr(typeRightErased) || TypeConverter.IsBlobOrMemo(typeRightErased))
                    {
                        CASTLambdaConverter.CodeLinqExpression result = CASTLambdaConverter.GetExprFactoryMethod("Call"
                            , new CodeTypeOfExpression(new ClaCodeTypeReference("Clarion.ClaString"))
                            , new CodePrimitiveExpression("IsNullRef")
                            , new CodePrimitiveExpression(null)
                            );
                        result.Parameters.Add(oRightExpr.Expression);
                        if (eOperator == EASTBinaryOperatorType.Equality)
                        {
                            return result;
                        }
                        else
                        {
                            CASTLambdaConverter.CodeLinqExpression result3 = CASTLambdaConverter.GetExprFactoryMethod("Not"
                                , result
                                );
                            return result3;
                        }
                    }
                }
                // This mirrors the previous case with the string, BLOB or MEMO value on the left
                // and NULL on the right. The same IsNullRef and Not pattern is used.
                if (TypeConverter.IsClaStr(typeLeftErased) || TypeConverter.IsBlobOrMemo(typeLeftErased))
                {
                    if (typeRightErased == EClarType.NULL)
                    {
                        CASTLambdaConverter.CodeLinqExpression result = CASTLambdaConverter.GetExprFactoryMethod("Call"
                            , new CodeTypeOfExpression(new ClaCodeTypeReference("Clarion.ClaString"))
                            , new CodePrimitiveExpression("IsNullRef")
                            , new CodePrimitiveExpression(null)
                            );
                        result.Parameters.Add(oLeftExpr.Expression);
                        if (eOperator == EASTBinaryOperatorType.Equality)
                        {
                            return result;
                        }
                        else
                        {
                            CASTLambdaConverter.CodeLinqExpression resultNot = CASTLambdaConverter.GetExprFactoryMethod("Not"
                                , result
                                );
                            return resultNot;
                        }
                    }
                }
                // A STRING or CLASS operand compared with a NULL literal, on either side, is
                // passed to Equal or NotEqual without conversion, as a plain comparison against
                // null.
                if ((typeLeftErased == EClarType.STRING || typeLeftErased == EClarType.CLASS) && typeRightErased == EClarType.NULL
                    || typeLeftErased == EClarType.NULL && (typeRightErased == EClarType.STRING || typeRightErased == EClarType.CLASS))
                {
                    resultOperation.Parameters.Add(oLeftExpr.Expression);
                    resultOperation.Parameters.Add(oRightExpr.Expression);
                    return resultOperation;
                }
                // Two CLASS operands whose types are both value types are also passed as they are.
                // Any CLASS pair that fails this test, such as two reference types, continues to
                // the type-pair table.
                if (typeLeftErased == EClarType.CLASS && typeLeft.IsValueType() && typeRightErased == EClarType.CLASS && typeRight.IsValueType())
                {
                    resultOperation.Parameters.Add(oLeftExpr.Expression);
                    resultOperation.Parameters.Add(oRightExpr.Expression);
                    return resultOperation;
                }
            }

            // brute force typeconverter
            CASTLambdaConverter.ICodeLinqExpression codeConverterExprLeftMember = null;
            // These two hold the converted operands. Each branch of the table below fills both and
            // updates the erased kinds, so the ULONG step and TypeEqualizing after the table see
            // the kinds of these new expressions.
            CASTLambdaConverter.ICodeLinqExpression codeConverterExprRightMember = null;

            // Two BOOL operands are compared as they are for equality and inequality. For
            // ordering, both are cast with ConvertComparisonCastBoolToLong and both erased kinds
            // become LONG.
            if (TypeConverter.IsBaseBool(typeLeftErased) && TypeConverter.IsBaseBool(typeRightErased))
            {
                if (eOperator == EASTBinaryOperatorType.Equality || eOperator == EASTBinaryOperatorType.InEquality)
                {
                    codeConverterExprLeftMember = oLeftExpr;
                    codeConverterExprRightMember = oRightExpr;
                }
                else
                {
                    codeConverterExprLeftMember = ConvertComparisonCastBoolToLong(oLeftExpr);
                    codeConverterExprRightMember = ConvertComparisonCastBoolToLong(oRightExpr);
                    typeLeftErased = EClarType.LONG;
                    typeRightErased = EClarType.LONG;
                }
            }
            else if (TypeConverter.IsBaseBool(typeLeftErased) && TypeConverter.IsBaseChar(typeRightErased))
            {
                // BOOL against CHAR compares both sides as LONG. The character is cast from the
                // system type that GetSysTypeByClaType gives for its kind.
                codeConverterExprLeftMember = ConvertComparisonCastBoolToLong(oLeftExpr);
                codeConverterExprRightMember = ConvertComparisonCastToLong(oRightExpr, new ClaCodeTypeReference(TypeConverter.GetSysTypeByClaType(typeRightErased)));
                typeLeftErased = EClarType.LONG;
                typeRightErased = EClarType.LONG;
            }
            else if (TypeConverter.IsBaseChar(typeLeftErased) && TypeConverter.IsBaseBool(typeRightErased))
            {
                // This mirrors the previous case with CHAR on the left and BOOL on the right. Both
                // sides end up as LONG.
                codeConverterExprLeftMember = ConvertComparisonCastToLong(oLeftExpr, new ClaCodeTypeReference(TypeConverter.GetSysTypeByClaType(typeLeftErased)));
                codeConverterExprRightMember = ConvertComparisonCastBoolToLong(oRightExpr);
                typeLeftErased = EClarType.LONG;
                typeRightErased = EClarType.LONG;
            }
            else if ((TypeConverter.IsBaseBool(typeLeftErased) && (TypeConverter.IsBaseLong(typeRightErased) || TypeConverter.IsBaseReal(typeRightErased))))
            {
                // Only the BOOL side is cast to LONG; the integer or real side is kept. For BOOL
                // against REAL this leaves LONG and REAL, and TypeEqualizing below reconciles
                // them.
                codeConverterExprLeftMember = ConvertComparisonCastBoolToLong(oLeftExpr);
                codeConverterExprRightMember = oRightExpr;
                typeLeftErased = EClarType.LONG;
            }
            else if ((TypeConverter.IsBaseLong(typeLeftErased) || TypeConverter.IsBaseReal(typeLeftErased)) && TypeConverter.IsBaseBool(typeRightErased))
            {
                // This mirrors the previous case with the integer or real operand on the left and
                // BOOL on the right. Only the right side is cast to LONG.
                codeConverterExprLeftMember = oLeftExpr;
                codeConverterExprRightMember = ConvertComparisonCastBoolToLong(oRightExpr);
                typeRightErased = EClarType.LONG;
            }
            else if (TypeConverter.IsBaseBool(typeLeftErased) && TypeConverter.IsBaseString(typeRightErased))
            {
                // The string side is parsed at run time by the support method CastStringToReal,
                // and its kind becomes REAL; the BOOL side becomes LONG.
                codeConverterExprLeftMember = ConvertComparisonCastBoolToLong(oLeftExpr);
                codeConverterExprRightMember = GetRTLSupportMethod("CastStringToReal", oRightExpr);
                typeLeftErased = EClarType.LONG;
                typeRightErased = EClarType.REAL;
            }
            else if (TypeConverter.IsBaseString(typeLeftErased) && TypeConverter.IsBaseBool(typeRightErased))
            {
                // This mirrors the previous case with the string on the left, so the left kind
                // becomes REAL and the right becomes LONG.
                codeConverterExprLeftMember = GetRTLSupportMethod("CastStringToReal", oLeftExpr);
                codeConverterExprRightMember = ConvertComparisonCastBoolToLong(oRightExpr);
                typeRightErased = EClarType.LONG;
                typeLeftErased = EClarType.REAL;
            }
            else if (TypeConverter.IsBaseBool(typeLeftErased) && TypeConverter.IsBaseDecimal(typeRightErased))
            {
                // BOOL against a decimal kind casts only the BOOL side to LONG. The decimal
                // operand is kept for TypeEqualizing.
                codeConverterExprLeftMember = ConvertComparisonCastBoolToLong(oLeftExpr);
                codeConverterExprRightMember = oRightExpr;
                typeLeftErased = EClarType.LONG;
            }
            else if (TypeConverter.IsBaseDecimal(typeLeftErased) && TypeConverter.IsBaseBool(typeRightErased))
            {
                // This mirrors the previous case. The order of the two assignments does not
                // matter, since they do not depend on each other.
                codeConverterExprRightMember = ConvertComparisonCastBoolToLong(oRightExpr);
                codeConverterExprLeftMember = oLeftExpr;
                typeRightErased = EClarType.LONG;
            }
            else if (TypeConverter.IsBaseChar(typeLeftErased) && TypeConverter.IsBaseChar(typeRightErased))
            {
                // Two CHAR operands are compared directly for equality. For ordering, both are
                // converted to System.Int32 and recorded as SIGNED.
                if (eOperator == EASTBinaryOperatorType.Equality || eOperator == EASTBinaryOperatorType.InEquality)
                {
                    codeConverterExprLeftMember = oLeftExpr;
                    codeConverterExprRightMember = oRightExpr;
                }
                else
                {
                    codeConverterExprLeftMember = CASTLambdaConverter.GetExprFactoryMethod("Convert"
                        , oLeftExpr.Expression
                        , new CodeTypeOfExpression(new ClaCodeTypeReference("System.Int32"))
                    );
                    codeConverterExprRightMember = CASTLambdaConverter.GetExprFactoryMethod("Convert"
                        , oRightExpr.Expression
                        , new CodeTypeOfExpression(new ClaCodeTypeReference("System.Int32"))
                    );
                    typeLeftErased = EClarType.SIGNED;
                    typeRightErased = EClarType.SIGNED;
                }
            }
            else if ((TypeConverter.IsBaseChar(typeLeftErased)) && (TypeConverter.IsBaseLong(typeRightErased) || TypeConverter.IsBaseReal(typeRightErased)))
            {
                // The CHAR side is cast to decimal and recorded as DECIMAL; the other side is
                // kept. For example, CHAR against LONG leaves DECIMAL and LONG for TypeEqualizing.
                codeConverterExprLeftMember = ConvertComparisonCastToDecimal(oLeftExpr, new ClaCodeTypeReference(TypeConverter.GetSysTypeByClaType(typeLeftErased)));
                codeConverterExprRightMember = oRightExpr;
                typeLeftErased = EClarType.DECIMAL;
            }
            else if ((TypeConverter.IsBaseLong(typeLeftErased) || TypeConverter.IsBaseReal(typeLeftErased)) && TypeConverter.IsBaseChar(typeRightErased))
            {
                // This mirrors the previous case with the CHAR operand on the right.
                codeConverterExprLeftMember = oLeftExpr;
                codeConverterExprRightMember = ConvertComparisonCastToDecimal(oRightExpr, new ClaCodeTypeReference(TypeConverter.GetSysTypeByClaType(typeRightErased)));
                typeRightErased = EClarType.DECIMAL;
            }
            else if (TypeConverter.IsBaseChar(typeLeftErased) && TypeConverter.IsBaseString(typeRightErased))
            {
                // The character is turned into a string with an instance ToString call. The null
                // third argument means no generic type arguments.
                CASTLambdaConverter.CodeLinqExpression oLeftToStringExpr =
                    CASTLambdaConverter.GetExprFactoryMethod("Call", oLeftExpr.Expression
                    , new CodePrimitiveExpression("ToString")
                    , new CodePrimitiveExpression(null)
                    );
				// For equality, the right operand is used as it is only when its declared kind is
				// STRING. Any other string kind is converted to System.String and trimmed with
				// TrimEnd given a null char array, which removes trailing white space. A value
				// such as "A  " therefore matches the character 'A'.
				if (eOperator == EASTBinaryOperatorType.Equality || eOperator == EASTBinaryOperatorType.InEquality)
				{
					codeConverterExprLeftMember = oLeftToStringExpr;
					if (typeRight.InternalType == EClarType.STRING)
					{
						codeConverterExprRightMember = oRightExpr;
					}
					else
					{
						codeConverterExprRightMember = CASTLambdaConverter.GetExprFactoryMethod("Call", CASTLambdaConverter.GetExprFactoryMethod("Convert", oRightExpr.Expression, new CodeTypeOfExpression(new ClaCodeTypeReference("System.String")))
							, GetUniqueMethodInfo(new CodeTypeReference(typeof(string)), "TrimEnd")
							, CASTLambdaConverter.GetExprFactoryMethod("Constant", new CodePrimitiveExpression(null), new CodeTypeOfExpression(typeof(Char[])))
							);
					}
				}
				else
				{
					// Ordering between a character and a string returns a runtime string
					// comparison straight away, with no further equalizing. Equality cases are not
					// listed here because they were handled just above.
					String strComparation = null;
					switch (eOperator)
					{
						case EASTBinaryOperatorType.LessThan:
							strComparation = "StringLessThan";
							break;
						case EASTBinaryOperatorType.LessThanOrEqual:
							strComparation = "StringLessThanOrEqual";
							break;
						case EASTBinaryOperatorType.GreaterThan:
							strComparation = "StringGreaterThan";
							break;
						case EASTBinaryOperatorType.GreaterThanOrEqual:
							strComparation = "StringGreaterThanOrEqual";
							break;

					}
					return GetRTLSupportMethod(strComparation, oLeftToStringExpr, oRightExpr);
				}
			}
            else if (TypeConverter.IsBaseString(typeLeftErased) && TypeConverter.IsBaseChar(typeRightErased))
            {
                // With the string on the left and the character on the right, all six operators go
                // to runtime string helpers and return at once. No TrimEnd step is applied on this
                // side.
                CASTLambdaConverter.CodeLinqExpression oRightToStringExpr =
                    CASTLambdaConverter.GetExprFactoryMethod("Call"
                        , oRightExpr.Expression
                        , new CodePrimitiveExpression("ToString")
                        , new CodePrimitiveExpression(null)
                    );
                String strComparation = null;
                switch (eOperator)
                {
                    case EASTBinaryOperatorType.Equality:
                        strComparation = "StringEqual";
                        break;
                    case EASTBinaryOperatorType.InEquality:
                        strComparation = "StringNotEqual";
                        break;
                    case EASTBinaryOperatorType.LessThan:
                        strComparation = "StringLessThan";
                        break;
                    case EASTBinaryOperatorType.LessThanOrEqual:
                        strComparation = "StringLessThanOrEqual";
                        break;
                    case EASTBinaryOperatorType.GreaterThan:
                        strComparation = "StringGreaterThan";
                        break;
                    case EASTBinaryOperatorType.GreaterThanOrEqual:
                        strComparation = "StringGreaterThanOrEqual";
                        break;

                }
                return GetRTLSupportMethod(strComparation, oLeftExpr, oRightToStringExpr);
            }
            else if (TypeConverter.IsBaseChar(typeLeftErased) && TypeConverter.IsBaseDecimal(typeRightErased))
            {
                // The CHAR side becomes DECIMAL. A plain DECIMAL on the other side is wrapped in a
                // new Clarion.ClaDecimal, built from the two Int32 constants -1 and the value, and
                // recorded as CLADECIMAL. Other decimal kinds are kept as they are.
                codeConverterExprLeftMember = ConvertComparisonCastToDecimal(oLeftExpr, new ClaCodeTypeReference(TypeConverter.GetSysTypeByClaType(typeLeftErased)));
                typeLeftErased = EClarType.DECIMAL;
                if (typeRightErased == EClarType.DECIMAL)
                {
                    codeConverterExprRightMember = CASTLambdaConverter.GetExprFactoryMethod("New"
                        , GetConstructorInfo(new ClaCodeTypeReference("Clarion.ClaDecimal"), new CodeTypeReferenceCollection(new CodeTypeReference[] { new ClaCodeTypeReference("System.Int32"), new ClaCodeTypeReference("System.Int32"), new ClaCodeTypeReference(TypeConverter.GetSysTypeByClaType(typeRightErased)) }))
                        , CASTLambdaConverter.GetExprFactoryMethod("Constant", new CodePrimitiveExpression(-1))
                        , CASTLambdaConverter.GetExprFactoryMethod("Constant", new CodePrimitiveExpression(-1))
                        , oRightExpr.Expression
                    );
                    typeRightErased = EClarType.CLADECIMAL;
                }
                else
                {
                    codeConverterExprRightMember = oRightExpr;
                }
            }
            else if (TypeConverter.IsBaseDecimal(typeLeftErased) && TypeConverter.IsBaseChar(typeRightErased))
            {
                // This mirrors the previous case with the CHAR operand on the right. The right
                // side is cast first, and then the left side is wrapped only if its kind is
                // DECIMAL.
                codeConverterExprRightMember = ConvertComparisonCastToDecimal(oRightExpr, new ClaCodeTypeReference(TypeConverter.GetSysTypeByClaType(typeRightErased)));
                typeRightErased = EClarType.DECIMAL;
                if (typeLeftErased == EClarType.DECIMAL)
                {
                    codeConverterExprLeftMember = CASTLambdaConverter.GetExprFactoryMethod("New"
                        , GetConstructorInfo(new ClaCodeTypeReference("Clarion.ClaDecimal"), new CodeTypeReferenceCollection(new CodeTypeReference[] { new ClaCodeTypeReference("System.Int32"), new ClaCodeTypeReference("System.Int32"), new ClaCodeTypeReference(TypeConverter.GetSysTypeByClaType(typeLeftErased)) }))
                        , CASTLambdaConverter.GetExprFactoryMethod("Constant", new CodePrimitiveExpression(-1))
                        , CASTLambdaConverter.GetExprFactoryMethod("Constant", new CodePrimitiveExpression(-1))
                        , oLeftExpr.Expression
                    );
                    typeLeftErased = EClarType.CLADECIMAL;
                }
                else
                {
                    codeConverterExprLeftMember = oLeftExpr;
                }
            }
            else if ((TypeConverter.IsBaseLong(typeLeftErased) || TypeConverter.IsBaseReal(typeLeftErased)) && (TypeConverter.IsBaseLong(typeRightErased) || TypeConverter.IsBaseReal(typeRightErased)))
            {
                // If either side is real, both are cast to REAL; otherwise both are cast to LONG.
                // Each cast uses the operand's own system type as its source type.
                if (TypeConverter.IsBaseReal(typeLeftErased) || TypeConverter.IsBaseReal(typeRightErased))
                {
                    codeConverterExprLeftMember = ConvertComparisonCastToReal(oLeftExpr, new ClaCodeTypeReference(TypeConverter.GetSysTypeByClaType(typeLeftErased)));
                    codeConverterExprRightMember = ConvertComparisonCastToReal(oRightExpr, new ClaCodeTypeReference(TypeConverter.GetSysTypeByClaType(typeRightErased)));
                    typeLeftErased = EClarType.REAL;
                    typeRightErased = EClarType.REAL;
                }
                else
                {
                    codeConverterExprLeftMember = ConvertComparisonCastToLong(oLeftExpr, new ClaCodeTypeReference(TypeConverter.GetSysTypeByClaType(typeLeftErased)));
                    codeConverterExprRightMember = ConvertComparisonCastToLong(oRightExpr, new ClaCodeTypeReference(TypeConverter.GetSysTypeByClaType(typeRightErased)));
                    typeLeftErased = EClarType.LONG;
                    typeRightErased = EClarType.LONG;
                }
            }
            else if ((TypeConverter.IsBaseLong(typeLeftErased) || TypeConverter.IsBaseReal(typeLeftErased)) && TypeConverter.IsBaseString(typeRightErased))
            {
                // The string side is parsed with CastStringToDecimal and recorded as DECIMAL. The
                // integer or real side is left for TypeEqualizing.
                codeConverterExprLeftMember = oLeftExpr;
                codeConverterExprRightMember = GetRTLSupportMethod("CastStringToDecimal", oRightExpr);
                typeRightErased = EClarType.DECIMAL;
            }
            else if (TypeConverter.IsBaseString(typeLeftErased) && (TypeConverter.IsBaseLong(typeRightErased) || TypeConverter.IsBaseReal(typeRightErased)))
            {
                // This mirrors the previous case with the string on the left.
                codeConverterExprLeftMember = GetRTLSupportMethod("CastStringToDecimal", oLeftExpr);
                codeConverterExprRightMember = oRightExpr;
                typeLeftErased = EClarType.DECIMAL;
            }
            else if ((TypeConverter.IsBaseLong(typeLeftErased) || TypeConverter.IsBaseReal(typeLeftErased)) && TypeConverter.IsBaseDecimal(typeRightErased))
            {
                // Against a plain DECIMAL, the integer or real side is converted to System.Decimal
                // so both sides have the same CLR type. Against any other decimal kind it is kept,
                // and TypeEqualizing decides.
                if (typeRightErased == EClarType.DECIMAL)
                {
                    codeConverterExprLeftMember = CASTLambdaConverter.GetExprFactoryMethod("Convert"
                        , oLeftExpr.Expression
                        , new CodeTypeOfExpression(new ClaCodeTypeReference("System.Decimal"))
                    );
                    typeLeftErased = EClarType.DECIMAL;
                }
                else
                {
                    codeConverterExprLeftMember = oLeftExpr;
                }
                codeConverterExprRightMember = oRightExpr;
            }
            else if (TypeConverter.IsBaseDecimal(typeLeftErased) && (TypeConverter.IsBaseLong(typeRightErased) || TypeConverter.IsBaseReal(typeRightErased)))
            {
                // This mirrors the previous case with the decimal operand on the left.
                codeConverterExprLeftMember = oLeftExpr;
                if (typeLeftErased == EClarType.DECIMAL)
                {
                    codeConverterExprRightMember = CASTLambdaConverter.GetExprFactoryMethod("Convert"
                        , oRightExpr.Expression
                        , new CodeTypeOfExpression(new ClaCodeTypeReference("System.Decimal"))
                    );
                    typeRightErased = EClarType.DECIMAL;
                }
                else
                {
                    codeConverterExprRightMember = oRightExpr;
                }
            }
            else if (TypeConverter.IsBaseString(typeLeftErased) && TypeConverter.IsBaseString(typeRightErased))
            {
                // ClaStr operands are converted to System.String and recorded as STRING. For
                // equality and inequality, the two strings later go into resultOperation.
                if (TypeConverter.IsClaStr(typeLeftErased))
                {
                    codeConverterExprLeftMember = CASTLambdaConverter.GetExprFactoryMethod("Convert"
                        , oLeftExpr.Expression
                        , new CodeTypeOfExpression(new ClaCodeTypeReference("System.String"))
                    );
                    typeLeftErased = EClarType.STRING;
                }
                else
                {
                    codeConverterExprLeftMember = oLeftExpr;
                }
                if (TypeConverter.IsClaStr(typeRightErased))
                {
                    codeConverterExprRightMember = CASTLambdaConverter.GetExprFactoryMethod("Convert"
                        , oRightExpr.Expression
                        , new CodeTypeOfExpression(new ClaCodeTypeReference("System.String"))
                    );
                    typeRightErased = EClarType.STRING;
                }
                else
                {
                    codeConverterExprRightMember = oRightExpr;
                }
                // Ordering between strings uses String.Compare(left, right) measured against an
                // Int32 constant 0. For example, "abc" < "abd" becomes LessThan(Compare("abc",
                // "abd"), 0), which is true because Compare returns a negative value. Each
                // ordering case returns straight away.
                if (eOperator != EASTBinaryOperatorType.Equality && eOperator != EASTBinaryOperatorType.InEquality)
                {
                    CASTLambdaConverter.CodeLinqExpression opCompare = CASTLambdaConverter.GetExprFactoryMethod("Call",
                        new CodeTypeOfExpression(new ClaCodeTypeReference("System.String")), new CodePrimitiveExpression("Compare"), new CodePrimitiveExpression(null), codeConverterExprLeftMember.Expression, codeConverterExprRightMember.Expression
                        );
                    CASTLambdaConverter.ICodeLinqExpression compareResultNull = CASTLambdaConverter.GetExprFactoryMethod("Constant"
                            , new CodePrimitiveExpression(0)
                            , new CodeTypeOfExpression(new ClaCodeTypeReference("System.Int32"))
                            );

                    switch (eOperator)
                    {
                        case EASTBinaryOperatorType.LessThan:
                            {
                                CASTLambdaConverter.CodeLinqExpression result = CASTLambdaConverter.GetExprFactoryMethod("LessThan"
                                    , opCompare.Expression
                                    , compareResultNull.Expression
                                    );
                                return result;
                            }
                        case EASTBinaryOperatorType.LessThanOrEqual:
                            {
                                CASTLambdaConverter.CodeLinqExpression result = CASTLambdaConverter.GetExprFactoryMethod("LessThanOrEqual"
                                    , opCompare.Expression
                                    , compareResultNull.Expression
                                    );
                                return result;
                            }
                        case EASTBinaryOperatorType.GreaterThan:
                            {
                                CASTLambdaConverter.CodeLinqExpression result = CASTLambdaConverter.GetExprFactoryMethod("GreaterThan"
                                    , opCompare.Expression
                                    , compareResultNull.Expression
                                    );
                                return result;
                            }
                        case EASTBinaryOperatorType.GreaterThanOrEqual:
                            {
                                CASTLambdaConverter.CodeLinqExpression result = CASTLambdaConverter.GetExprFactoryMethod("GreaterThanOrEqual"
                                    , opCompare.Expression
                                    , compareResultNull.Expression
                                    );
                                return result;
                            }
                    }
                }
            }
            else if (TypeConverter.IsBaseString(typeLeftErased) && TypeConverter.IsBaseDecimal(typeRightErased))
            {
                // The string is parsed with CastStringToDecimal. A decimal operand whose kind is
                // not DECIMAL is cast with ConvertComparisonCastToDecimal, so that both sides end
                // up recorded as DECIMAL.
                codeConverterExprLeftMember = GetRTLSupportMethod("CastStringToDecimal", oLeftExpr);
                typeLeftErased = EClarType.DECIMAL;
                if (typeRightErased != EClarType.DECIMAL)
                {
                    codeConverterExprRightMember = ConvertComparisonCastToDecimal(oRightExpr, new ClaCodeTypeReference(TypeConverter.GetSysTypeByClaType(typeRightErased)));
                    typeRightErased = EClarType.DECIMAL;
                }
                else
                {
                    codeConverterExprRightMember = oRightExpr;
                }
            }
            else if (TypeConverter.IsBaseDecimal(typeLeftErased) && TypeConverter.IsBaseString(typeRightErased))
            {
                // This mirrors the previous case with the string on the right.
                codeConverterExprRightMember = GetRTLSupportMethod("CastStringToDecimal", oRightExpr);
                typeRightErased = EClarType.DECIMAL;
                if (typeLeftErased != EClarType.DECIMAL)
                {
                    codeConverterExprLeftMember = ConvertComparisonCastToDecimal(oLeftExpr, new ClaCodeTypeReference(TypeConverter.GetSysTypeByClaType(typeLeftErased)));
                    typeLeftErased = EClarType.DECIMAL;
                }
                else
                {
                    codeConverterExprLeftMember = oLeftExpr;
                }
            }
            else if (TypeConverter.IsBaseDecimal(typeLeftErased) && TypeConverter.IsBaseDecimal(typeRightErased))
            {
                // A plain DECIMAL is wrapped in ClaDecimal(-1, -1, value) only when the other side
                // passes IsClaDec. The right-hand test reads typeLeftErased after this step, which
                // may have just set it to CLADECIMAL.
                if (typeLeftErased == EClarType.DECIMAL && TypeConverter.IsClaDec(typeRightErased))
                {
                    {
                        codeConverterExprLeftMember = CASTLambdaConverter.GetExprFactoryMethod("New"
                            , GetConstructorInfo(new ClaCodeTypeReference("Clarion.ClaDecimal"), new CodeTypeReferenceCollection(new CodeTypeReference[] { new ClaCodeTypeReference("System.Int32"), new ClaCodeTypeReference("System.Int32"), new ClaCodeTypeReference(TypeConverter.GetSysTypeByClaType(typeLeftErased)) }))
                            , CASTLambdaConverter.GetExprFactoryMethod("Constant", new CodePrimitiveExpression(-1))
                            , CASTLambdaConverter.GetExprFactoryMethod("Constant", new CodePrimitiveExpression(-1))
                            , oLeftExpr.Expression
                        );
                        typeLeftErased = EClarType.CLADECIMAL;
                    }
                }
                else
                {
                    codeConverterExprLeftMember = oLeftExpr;
                }

                if (typeRightErased == EClarType.DECIMAL && TypeConverter.IsClaDec(typeLeftErased))
                {
                    {
                        codeConverterExprRightMember = CASTLambdaConverter.GetExprFactoryMethod("New"
                            , GetConstructorInfo(new ClaCodeTypeReference("Clarion.ClaDecimal"), new CodeTypeReferenceCollection(new CodeTypeReference[] { new ClaCodeTypeReference("System.Int32"), new ClaCodeTypeReference("System.Int32"), new ClaCodeTypeReference(TypeConverter.GetSysTypeByClaType(typeRightErased)) }))
                            , CASTLambdaConverter.GetExprFactoryMethod("Constant", new CodePrimitiveExpression(-1))
                            , CASTLambdaConverter.GetExprFactoryMethod("Constant", new CodePrimitiveExpression(-1))
                            , oRightExpr.Expression
                        );
                        typeRightErased = EClarType.CLADECIMAL;
                    }
                }
                else
                {
                    codeConverterExprRightMember = oRightExpr;
                }
            }

            // A signed integer, BOOL, TIME or DATE operand compared with a ULONG is converted to
            // System.UInt64 and recorded as ULONG. This works on the table's output, so the branch
            // above must have filled codeConverterExprLeftMember and codeConverterExprRightMember.
            // The left side is checked first, so when both are ULONG nothing changes.
            if (typeLeftErased == EClarType.ULONG)
            {
                if (typeRightErased == EClarType.SBYTE
                    || typeRightErased == EClarType.SHORT
                    || typeRightErased == EClarType.SIGNED
                    || typeRightErased == EClarType.LONG
                    || typeRightErased == EClarType.BOOL
                    || typeRightErased == EClarType.TIME
                    || typeRightErased == EClarType.DATE)
                {
                    codeConverterExprRightMember = CASTLambdaConverter.GetExprFactoryMethod("Convert"
                        , codeConverterExprRightMember.Expression
                        , new CodeTypeOfExpression(new ClaCodeTypeReference("System.UInt64"))
                        );

                    typeRightErased = EClarType.ULONG;
                }
            }
            else if (typeRightErased == EClarType.ULONG)
            {
                if (typeLeftErased == EClarType.SBYTE
                    || typeLeftErased == EClarType.SHORT
                    || typeLeftErased == EClarType.SIGNED
                    || typeLeftErased == EClarType.LONG
                    || typeLeftErased == EClarType.BOOL
                    || typeLeftErased == EClarType.TIME
                    || typeLeftErased == EClarType.DATE)
                {
                    codeConverterExprLeftMember = CASTLambdaConverter.GetExprFactoryMethod("Convert"
                        , codeConverterExprLeftMember.Expression
                        , new CodeTypeOfExpression(new ClaCodeTypeReference("System.UInt64"))
                        );

                    typeLeftErased = EClarType.ULONG;
                }
            }

            // The final equalizing step resolves the common type against the left operand's parent
            // object and converts each side whose kind differs. Unlike the nullable path, this
            // type is not made nullable. A NULL result leaves both operands unconverted.
            EClarType conformType = TypeEqualizing(typeLeftErased, typeRightErased);

            if (conformType != EClarType.NULL)
            {
                CASTType typeNullable = new CASTType(conformType);
                typeNullable.InitParent = typeLeft.ParentObject;
                typeNullable.ForceResolve();

                if (typeLeftErased != conformType)
                {
                    codeConverterExprLeftMember = ConvertExpr((typeNullable), typeLeft, codeConverterExprLeftMember);
                }
                if (typeRightErased != conformType)
                {
                    codeConverterExprRightMember = ConvertExpr((typeNullable), typeRight, codeConverterExprRightMember);
                }
            }

            // The converted operands are added to resultOperation in left, right order, under the
            // operator name chosen by the switch above.
            resultOperation.Parameters.Add(codeConverterExprLeftMember.Expression);
            resultOperation.Parameters.Add(codeConverterExprRightMember.Expression);
            return resultOperation;
    }
    }
}
