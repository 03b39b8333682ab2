/*
 * Turns a Clarion arithmetic operation on two typed operands into CodeDOM trees that call
 * expression-tree factory methods such as Add, Convert, Call and New, and builds reference
 * expressions for values taken by address. ConvertArithmetic takes one of three routes. When
 * either operand is nullable, the operation is either emitted directly or boxed and routed through
 * Clarion.RTLSupport.ClaOperators. When either operand is object or ANY with no REAL partner, it
 * is boxed through ClaOperators. Otherwise each side is normalised in a fixed order
 * (preprocessing, DECIMAL to ClaDecimal, BOOL to LONG, picture deformatting, conversion to the
 * result type, integer and unsigned adjustments) before the final factory call or the runtime
 * Modulus helper. TypeConversionRefExpr is independent and chooses how an expression exposes its
 * underlying reference; neither method keeps state between calls.
 */
using System;
using Clarion;
using System.CodeDom;
using System.Diagnostics;
using System.Text;
using ClarionCompiler;
using ClarionCompiler.AST;

namespace ClarionCompiler.ASTCodeGenerator
{
    internal partial class LambdaTypeConverter
    {
        /// <summary>
        /// Returns a factory-call tree combining oLeftExpr and oRightExpr with eOperator, typed for
        /// oResultType. Any nullable operand is handled first and always returns from that branch.
        /// An object or ANY operand that is not paired with a REAL returns early as a boxed
        /// ClaOperators call. Every other case falls through to the typed path at the end of the
        /// method.
        /// </summary>
        internal static CASTLambdaConverter.CodeLinqExpression ConvertArithmetic(CASTType typeLeft, CASTLambdaConverter.ICodeLinqExpression oLeftExpr,
            EASTBinaryOperatorType eOperator, CASTType typeRight, CASTLambdaConverter.ICodeLinqExpression oRightExpr,
            bool bResultIsCladecimal, CASTType oResultType)
        {
            // These working copies of the operand types are overwritten by each normalising step
            // below, so later checks see the converted type rather than the declared one.
            EClarType eLeftType = typeLeft.InternalType;
            EClarType eRightType = typeRight.InternalType;

            // Unwraps a nullable result before testing it. For example, a nullable CLADECIMAL
            // result gives true, and so does a plain CLADECIMAL result; later in the nullable
            // branch, true selects the ConvertNullableToNullableClaDecimal wrap.
            bool bResultIsNullableClaDecimal = TypeConverter.IsNullableType(oResultType) ? TypeConverter.IsClaDec(TypeConverter.GetInternalNullableType(oResultType).InternalType) : TypeConverter.IsClaDec(oResultType.InternalType);

            // Nullable branch: every path inside it returns, so nullable operands never reach the
            // typed path below.
            if (TypeConverter.IsNullableType(typeLeft) || TypeConverter.IsNullableType(typeRight))
            {
                CASTType typeNonNullableLeft = TypeConverter.IsNullableType(typeLeft) ? TypeConverter.GetInternalNullableType(typeLeft) : typeLeft;
                CASTType typeNonNullableRight = TypeConverter.IsNullableType(typeRight) ? TypeConverter.GetInternalNullableType(typeRight) : typeRight;
                // Power never takes the direct factory route; it always goes through
                // ClaOperators.ClaPower below.
                if (eOperator != EASTBinaryOperatorType.Power)
                {
                    // The direct route is taken only when both unwrapped sides hold a decimal or
                    // are CHAR, or when a nullable side meets a literal NULL; any other mix falls
                    // through to the boxed ClaOperators call.
                    if ((typeNonNullableLeft.HoldsDecimal(false) || typeNonNullableLeft.InternalType == EClarType.CHAR) && (typeNonNullableRight.HoldsDecimal(false) || typeNonNullableRight.InternalType == EClarType.CHAR) ||
                        (TypeConverter.IsNullableType(typeLeft) && typeRight.InternalType == EClarType.NULL) || (TypeConverter.IsNullableType(typeRight) && typeLeft.InternalType == EClarType.NULL))
                    {
                        // Convert arguments to target result type if needed
                        if (!oResultType.IsEqualTo(typeLeft, true))
                        {
                            // Each side is converted on its own to oResultType, so the factory
                            // call receives two operands of one type.
                            oLeftExpr = ConvertExpr(oResultType, typeLeft, oLeftExpr);
                        }
                        if (!oResultType.IsEqualTo(typeRight, true))
                        {
                            oRightExpr = ConvertExpr(oResultType, typeRight, oRightExpr);
                        }

                        // Construct method name to invoke
                        string sFactoryOperator;
                        // Maps the operator to the factory method name; modulus is spelled
                        // "Modulo" to match that factory name.
                        switch (eOperator)
                        {
                            case EASTBinaryOperatorType.Add:
                                sFactoryOperator = "Add";
                                break;
                            case EASTBinaryOperatorType.Subtract:
                                sFactoryOperator = "Subtract";
                                break;
                            case EASTBinaryOperatorType.Multiply:
                                sFactoryOperator = "Multiply";
                                break;
                            case EASTBinaryOperatorType.Divide:
                                sFactoryOperator = "Divide";
                                break;
                            case EASTBinaryOperatorType.Modulus:
                                sFactoryOperator = "Modulo";
                                break;
                            default:
                                Trace.Assert(false);
                                sFactoryOperator = "Add";
                                break;
                        }

                        // Modulus goes through the runtime support method
                        if (eOperator == EASTBinaryOperatorType.Modulus)
                        {
                            // Modulus is not emitted as a factory call here but as a call to the
                            // runtime support Modulus method on the already converted operands.
                            return GetRTLSupportMethod("Modulus", oLeftExpr, oRightExpr);
                        }

                        // Builds the plain factory call, for example Add(left, right), with no
                        // operator method attached.
                        return CASTLambdaConverter.GetExprFactoryMethod(sFactoryOperator, oLeftExpr.Expression, oRightExpr.Expression);
                    }
                }
                // Use the ClaOperators class to do the work...
                // This is going to require huge amounts of boxing.
                string sClaOperator = "";
                String sArithmeticOperatorName = "";
                // ClaCompatible names: sClaOperator names the static method in ClaOperators, and
                // sArithmeticOperatorName names the factory method that will invoke it.
                switch (eOperator)
                {
                    case EASTBinaryOperatorType.Add:
                        sClaOperator = "ClaAdd";
                        sArithmeticOperatorName = "Add";
                        break;
                    case EASTBinaryOperatorType.Subtract:
                        sClaOperator = "ClaSubtract";
                        sArithmeticOperatorName = "Subtract";
                        break;
                    case EASTBinaryOperatorType.Multiply:
                        sClaOperator = "ClaMultiply";
                        sArithmeticOperatorName = "Multiply";
                        break;
                    case EASTBinaryOperatorType.Divide:
                        sClaOperator = "ClaDivide";
                        sArithmeticOperatorName = "Divide";
                        break;
                    case EASTBinaryOperatorType.Modulus:
                        sClaOperator = "ClaModulus";
                        sArithmeticOperatorName = "Modulo";
                        break;
                    case EASTBinaryOperatorType.Power:
                        sClaOperator = "ClaPower";
                        sArithmeticOperatorName = "Power";
                        break;
                    default:
                        Trace.Assert(false);
                        break;
                }

                // Both operands are converted to System.Object so they match the boxed form in
                // which they are handed to the ClaOperators method.
                oLeftExpr = CASTLambdaConverter.GetExprFactoryMethod("Convert", oLeftExpr.Expression, new CodeTypeOfExpression(new ClaCodeTypeReference("System.Object")));
                oRightExpr = CASTLambdaConverter.GetExprFactoryMethod("Convert", oRightExpr.Expression, new CodeTypeOfExpression(new ClaCodeTypeReference("System.Object")));

                // Passing the ClaOperators MethodInfo as the third argument makes the factory node
                // call that method, for example ClaAdd, instead of applying the built-in operator.
                CASTLambdaConverter.CodeLinqExpression oMethodInvocationExpr =
                    CASTLambdaConverter.GetExprFactoryMethod(
                    sArithmeticOperatorName,
                    oLeftExpr.Expression, oRightExpr.Expression, GetUniqueMethodInfo(new ClaCodeTypeReference("Clarion.RTLSupport.ClaOperators"), sClaOperator));

                // The ClaOperators call yields an object, so it is converted back unless the
                // expected result is itself OBJECT.
                if (oResultType.InternalType != EClarType.OBJECT)
                {
                    CASTLambdaConverter.CodeLinqExpression oNullableArithmeticExpr = oMethodInvocationExpr;
                    if (bResultIsNullableClaDecimal)
                    {
                        // A nullable or plain ClaDecimal result goes through the runtime helper
                        // instead of a plain Convert.
                        return GetRTLSupportMethod("ConvertNullableToNullableClaDecimal", oNullableArithmeticExpr);
                    }
                    // Any other result type gets a Convert to the CLR type of oResultType, keeping
                    // its dimensions.
                    return CASTLambdaConverter.GetExprFactoryMethod("Convert", oNullableArithmeticExpr.Expression, new CodeTypeOfExpression(CASTTypeConverter.ConvertType(oResultType, oResultType.Dimensions)));
                }
                else
                {
                    // An OBJECT result needs no conversion, so the boxed call is returned as it
                    // is.
                    return oMethodInvocationExpr;
                }
            }

            // REAL against object or ANY: the object side is cast to System.Double by the runtime
            // CastObjectToReal helper. Arithmetic then continues on the typed path instead of
            // being boxed.
            if (TypeConverter.IsBaseReal(eLeftType) && TypeConverter.IsObjectOrAny(typeRight))
            {
                oRightExpr = GetRTLSupportConvertExpr(oRightExpr, new ClaCodeTypeReference("System.Double"), "CastObjectToReal");
                // Recording REAL here means the later steps, including conversion to the result
                // type, treat this side as a real number.
                eRightType = EClarType.REAL;
            }
            else if (TypeConverter.IsBaseReal(eRightType) && TypeConverter.IsObjectOrAny(typeLeft))
            {
                oLeftExpr = GetRTLSupportConvertExpr(oLeftExpr, new ClaCodeTypeReference("System.Double"), "CastObjectToReal");
                eLeftType = EClarType.REAL;
            }
            else if (TypeConverter.IsObjectOrAny(typeLeft) || TypeConverter.IsObjectOrAny(typeRight))
            {
                // Object or ANY on either side with no REAL partner: the whole operation is
                // delegated to ClaOperators on boxed operands.
                String sClaOperator = null;
                String sArithmeticOperatorName = null;

                switch (eOperator)
                {
                    case EASTBinaryOperatorType.Add:
                        sClaOperator = "ClaAdd";
                        sArithmeticOperatorName = "Add";
                        break;
                    case EASTBinaryOperatorType.Subtract:
                        sClaOperator = "ClaSubtract";
                        sArithmeticOperatorName = "Subtract";
                        break;
                    case EASTBinaryOperatorType.Multiply:
                        sClaOperator = "ClaMultiply";
                        sArithmeticOperatorName = "Multiply";
                        break;
                    case EASTBinaryOperatorType.Divide:
                        sClaOperator = "ClaDivide";
                        sArithmeticOperatorName = "Divide";
                        break;
                    case EASTBinaryOperatorType.Modulus:
                        sClaOperator = "ClaModulus";
                        sArithmeticOperatorName = "Modulo";
                        break;
                    default:
                        Trace.Assert(false);
                        break;
                }

                // Use the ClaOperators class to do the work...
                // This is going to require huge amounts of boxing.
                oLeftExpr = CASTLambdaConverter.GetExprFactoryMethod("Convert", oLeftExpr.Expression, new CodeTypeOfExpression(new ClaCodeTypeReference("System.Object")));
                oRightExpr = CASTLambdaConverter.GetExprFactoryMethod("Convert", oRightExpr.Expression, new CodeTypeOfExpression(new ClaCodeTypeReference("System.Object")));

                CASTLambdaConverter.CodeLinqExpression oMethodInvocationExpr =
                    CASTLambdaConverter.GetExprFactoryMethod(
                    sArithmeticOperatorName,
                    oLeftExpr.Expression, oRightExpr.Expression, GetUniqueMethodInfo(new ClaCodeTypeReference("Clarion.RTLSupport.ClaOperators"), sClaOperator));
                // The boxed result is returned as an object-typed call, without the conversion to
                // oResultType that the nullable branch applies.
                return oMethodInvocationExpr;
            }

            // Both operands are preprocessed before the type checks below, because the call may
            // change the expression and its recorded type through the ref parameters.
            PreProcessArithOrComareExpr(ref oLeftExpr, ref eLeftType );
            PreProcessArithOrComareExpr(ref oRightExpr, ref eRightType);

            // A single CLADECIMAL target is shared by the two DECIMAL conversions that follow.
            CASTType oInternalNonNullableType = new CASTType(EClarType.CLADECIMAL);

            // A DECIMAL operand is converted to ClaDecimal from its declared type. From then on
            // the side counts as CLADECIMAL for the integer-division and modulus checks.
            if (eLeftType == EClarType.DECIMAL)
            {
                oLeftExpr = ConvertExpr(oInternalNonNullableType, typeLeft, oLeftExpr);
                eLeftType = EClarType.CLADECIMAL;
            }

            if (eRightType == EClarType.DECIMAL)
            {
                oRightExpr = ConvertExpr(oInternalNonNullableType, typeRight, oRightExpr);
                eRightType = EClarType.CLADECIMAL;
            }

            // A BOOL operand is cast to LONG so arithmetic on it follows the integer rules below.
            if (eLeftType == EClarType.BOOL)
            {
                oLeftExpr = ConvertComparisonCastBoolToLong(oLeftExpr);
                eLeftType = EClarType.LONG;
            }

            if (eRightType == EClarType.BOOL)
            {
                oRightExpr = ConvertComparisonCastBoolToLong(oRightExpr);
                eRightType = EClarType.LONG;
            }

            // Compute the left and right picture adjustments
            if (typeLeft.Picture != null && !ClaString.IsStringPicture("@" + typeLeft.Picture))
            {
                // A side whose declared picture is not a string picture is wrapped in
                // ClaString.Deformat(value, "@picture") before use. The call is built as the Type,
                // method name and null type-arguments form, with its arguments appended
                // afterwards.
                CASTLambdaConverter.CodeLinqExpression oLeftPictureMethod =
                    CASTLambdaConverter.GetExprFactoryMethod(
                    "Call",
                    new CodeTypeOfExpression(new ClaCodeTypeReference("Clarion.ClaString")),
                    new CodePrimitiveExpression("Deformat"),
                    new CodePrimitiveExpression(null)
                    );
                oLeftPictureMethod.Parameters.Add(oLeftExpr.Expression);
                // The stored picture lacks its leading "@", so it is prefixed here, matching the
                // IsStringPicture test above.
                oLeftPictureMethod.Parameters.Add(CASTLambdaConverter.GetExprFactoryMethod("Constant", new CodePrimitiveExpression { Value = "@" + typeLeft.Picture }));
                oLeftExpr = oLeftPictureMethod;
            }

            if (typeRight.Picture != null && !ClaString.IsStringPicture("@" + typeRight.Picture))
            {
                // The right side gets the same deformat wrap as the left, using its own picture.
                CASTLambdaConverter.CodeLinqExpression oRightPictureMethod =
                    CASTLambdaConverter.GetExprFactoryMethod(
                    "Call",
                    new CodeTypeOfExpression(new ClaCodeTypeReference("Clarion.ClaString")),
                    new CodePrimitiveExpression("Deformat"),
                    new CodePrimitiveExpression(null)
                    );
                oRightPictureMethod.Parameters.Add(oRightExpr.Expression);
                oRightPictureMethod.Parameters.Add(CASTLambdaConverter.GetExprFactoryMethod("Constant", new CodePrimitiveExpression { Value = "@" + typeRight.Picture }));
                oRightExpr = oRightPictureMethod;
            }

            string sOperator = null;
            // Maps the operator to the factory name; the "Modulo" value also selects the runtime
            // Modulus route further down.
            switch (eOperator)
            {
                case EASTBinaryOperatorType.Add:
                    sOperator = "Add";
                    break;
                case EASTBinaryOperatorType.Subtract:
                    sOperator = "Subtract";
                    break;
                case EASTBinaryOperatorType.Multiply:
                    sOperator = "Multiply";
                    break;
                case EASTBinaryOperatorType.Divide:
                    sOperator = "Divide";
                    break;
                case EASTBinaryOperatorType.Modulus:
                    sOperator = "Modulo";
                    break;
                default:
                    Trace.Assert(false);
                    break;
            }

            // The factory call is created empty; its two operands are added only on the
            // non-modulus return at the end.
            CASTLambdaConverter.CodeLinqExpression oInitialExpr = CASTLambdaConverter.GetExprFactoryMethod(sOperator);

            // Convert the left and right expressions to the specified resultType if necessary.
            CASTLambdaConverter.ICodeLinqExpression oLeftMaterialisedConvertedExp = null;
            CASTLambdaConverter.ICodeLinqExpression oRightMaterialisedConvertedExp = null;
            // These types come from the normalised eLeftType and eRightType, not from typeLeft and
            // typeRight. An operand already turned into CLADECIMAL or LONG is therefore compared
            // in that form.
            var oLeftConvertedType = new CASTType(eLeftType);
            var oRightConvertedType = new CASTType(eRightType);

            // A side already matching the result's internal type is used unchanged; otherwise it
            // is converted and its working type becomes the result type.
            if (oLeftConvertedType.InternalType == oResultType.InternalType)
            {
                oLeftMaterialisedConvertedExp = oLeftExpr;
            }
            else
            {
                oLeftMaterialisedConvertedExp = ConvertExpr(oResultType, oLeftConvertedType, oLeftExpr);
                // Updating the type here lets the division, unsigned and modulus checks below see
                // the converted type.
                eLeftType = oResultType.InternalType;
            }
            if (oRightConvertedType.InternalType == oResultType.InternalType)
            {
                oRightMaterialisedConvertedExp = oRightExpr;
            }
            else
            {
                oRightMaterialisedConvertedExp = ConvertExpr(oResultType, oRightConvertedType, oRightExpr);
                eRightType = oResultType.InternalType;
            }

            // If integer/integer was asked for, force both operands into CLADECIMAL.
            if (eOperator == EASTBinaryOperatorType.Divide && TypeConverter.IsBaseLong(eLeftType) &&
                TypeConverter.IsBaseLong(eRightType))
            {
                // When both sides are still integer types after conversion, each is wrapped in new
                // ClaDecimal(-1, -1, value). For example LONG 7 / LONG 2 therefore divides two
                // ClaDecimal values instead of truncating with integer division. The constructor
                // is chosen with the operand's own CLR type as its third parameter.
                oLeftMaterialisedConvertedExp = CASTLambdaConverter.GetExprFactoryMethod("New",
                        GetConstructorInfo(new ClaCodeTypeReference("Clarion.ClaDecimal"), new CodeTypeReferenceCollection
                                                                                         {
                                                                                             new ClaCodeTypeReference("System.Int32"),
                                                                                             new ClaCodeTypeReference("System.Int32"),
                                                                                             new ClaCodeTypeReference(TypeConverter.GetSysTypeByClaType(eLeftType))
                                                                                         } ),
                        CASTLambdaConverter.GetExprFactoryMethod("Constant", new CodePrimitiveExpression(-1)),
                        CASTLambdaConverter.GetExprFactoryMethod("Constant", new CodePrimitiveExpression(-1)),
                        oLeftMaterialisedConvertedExp.Expression
                    );
                oRightMaterialisedConvertedExp = CASTLambdaConverter.GetExprFactoryMethod("New",
                            GetConstructorInfo(new ClaCodeTypeReference("Clarion.ClaDecimal"),
                                                              new CodeTypeReferenceCollection
                                                                  {
                                                                      new ClaCodeTypeReference("System.Int32"),
                                                                      new ClaCodeTypeReference("System.Int32"),
                                                                      new ClaCodeTypeReference(TypeConverter.GetSysTypeByClaType(eRightType))
                                                                  } ),
                            CASTLambdaConverter.GetExprFactoryMethod("Constant", new CodePrimitiveExpression(-1)),
                            CASTLambdaConverter.GetExprFactoryMethod("Constant", new CodePrimitiveExpression(-1)),
                            oRightMaterialisedConvertedExp.Expression
                        );
                // Both sides now count as CLADECIMAL, so the unsigned adjustments below no longer
                // apply to them.
                eLeftType = eRightType = EClarType.CLADECIMAL;
            }

            // ULONG on the left with a signed integer, BOOL, TIME or DATE on the right: the right
            // side is converted to System.UInt64 so the two sides are not left as signed against
            // unsigned.
            if (eLeftType == EClarType.ULONG)
            {
                switch (eRightType)
                {
                    case EClarType.SBYTE:
                    case EClarType.SHORT:
                    case EClarType.SIGNED:
                    case EClarType.LONG:
                    case EClarType.BOOL:
                    case EClarType.TIME:
                    case EClarType.DATE:
                        oRightMaterialisedConvertedExp = CASTLambdaConverter.GetExprFactoryMethod("Convert", oRightMaterialisedConvertedExp.Expression, new CodeTypeOfExpression(new ClaCodeTypeReference("System.UInt64")));
                        break;
                }
            }

            // This is the mirror case of the one above: a signed integer, BOOL, TIME or DATE on
            // the left facing a ULONG right side gets the left converted to System.UInt64.
            switch (eLeftType)
            {
                case EClarType.SBYTE:
                case EClarType.SHORT:
                case EClarType.SIGNED:
                case EClarType.LONG:
                case EClarType.BOOL:
                case EClarType.TIME:
                case EClarType.DATE:
                    if (eRightType == EClarType.ULONG)
                    {
                        oLeftMaterialisedConvertedExp = CASTLambdaConverter.GetExprFactoryMethod("Convert", oLeftMaterialisedConvertedExp.Expression, new CodeTypeOfExpression(new ClaCodeTypeReference("System.UInt64")));
                    }
                    break;
            }

            // Modulus always goes through the runtime support method rather than a factory node.
            if (sOperator == "Modulo")
            {
                // Mixed ClaDecimal/integer modulus: promote the integer operand to ClaDecimal.
                if (TypeConverter.IsClaDec(eRightType) && TypeConverter.IsBaseLong(eLeftType))
                {
                    // A ClaDecimal right side paired with an integer left promotes the left
                    // through the same ClaDecimal(-1, -1, value) constructor used for division.
                    oLeftMaterialisedConvertedExp = CASTLambdaConverter.GetExprFactoryMethod("New",
                                                                                            GetConstructorInfo(
                                                                                                new CodeTypeReference("Clarion.ClaDecimal"),
                                                                                                new CodeTypeReferenceCollection()
                                                                                                    {
                                                                                                        new ClaCodeTypeReference("System.Int32"),
                                                                                                        new ClaCodeTypeReference("System.Int32"),
                                                                                                        new ClaCodeTypeReference(
                                                                                                            TypeConverter.GetSysTypeByClaType(eLeftType)),
                                                                                                    }),
                                                                                            CASTLambdaConverter.GetExprFactoryMethod("Constant", new CodePrimitiveExpression(-1)),
                                                                                            CASTLambdaConverter.GetExprFactoryMethod("Constant", new CodePrimitiveExpression(-1)),
                                                                                            oLeftMaterialisedConvertedExp.Expression
                                                                                            );
                }
                else if (TypeConverter.IsClaDec(eLeftType) && TypeConverter.IsBaseLong(eRightType))
                {
                    // This is the mirror case: a ClaDecimal left side paired with an integer right
                    // promotes the right side the same way.
                    oRightMaterialisedConvertedExp = CASTLambdaConverter.GetExprFactoryMethod("New",
                                                                                             GetConstructorInfo(
                                                                                                 new CodeTypeReference("Clarion.ClaDecimal"),
                                                                                                 new CodeTypeReferenceCollection()
                                                                                                     {
                                                                                                         new ClaCodeTypeReference("System.Int32"),
                                                                                                         new ClaCodeTypeReference("System.Int32"),
                                                                                                         new ClaCodeTypeReference(
                                                                                                             TypeConverter.GetSysTypeByClaType(eRightType)),
                                                                                                     }),
                                                                                             CASTLambdaConverter.GetExprFactoryMethod("Constant", new CodePrimitiveExpression(-1)),
                                                                                             CASTLambdaConverter.GetExprFactoryMethod("Constant", new CodePrimitiveExpression(-1)),
                                                                                             oRightMaterialisedConvertedExp.Expression
                                                                                             );
                }
                // The eLeftType and eRightType values are not updated after promotion because the
                // method returns straight away.
                return GetRTLSupportMethod("Modulus", oLeftMaterialisedConvertedExp, oRightMaterialisedConvertedExp);
            }
            else
            {
                // Operands are appended in left then right order to the factory call created
                // earlier, for example Subtract(left, right).
                oInitialExpr.Parameters.Add(oLeftMaterialisedConvertedExp.Expression);
                oInitialExpr.Parameters.Add(oRightMaterialisedConvertedExp.Expression);
                return oInitialExpr;
            }
        }

        /// <summary>
        /// Returns the expression that represents the reference held by oExpr, chosen by the
        /// expression's static type. ANY and QUEUE expose a property of the converted value. NULL,
        /// BLOB, MEMO and Clarion string types use the converted value itself. Wrapped reference
        /// types are resolved to their underlying element, field or base value. Anything else is
        /// simply converted.
        /// </summary>
        internal static CASTLambdaConverter.ICodeLinqExpression TypeConversionRefExpr(CASTExpression oExpr)
        {
            CASTLambdaConverter.ICodeLinqExpression oConvertRef;
            CASTType oConvertType = oExpr.GetExprType();
            if (TypeConverter.IsAny(oConvertType))
            {

                // For ANY, the converted value's Reference property is read instead of the value
                // itself.
                oConvertRef = CASTLambdaConverter.GetExprFactoryMethod("Property", CASTLambdaConverter.Convert(oExpr).Expression, new CodePrimitiveExpression("Reference"));
                 
            }
            else if (oConvertType.InternalType == EClarType.QUEUE)
            {
                // For QUEUE, the reference is taken from the converted value's __CLA_RECORD
                // property.
                oConvertRef = CASTLambdaConverter.GetExprFactoryMethod("Property", CASTLambdaConverter.Convert(oExpr).Expression, new CodePrimitiveExpression("__CLA_RECORD"));
            }
            else if ((oConvertType.InternalType == EClarType.NULL) || TypeConverter.IsBlobOrMemo(oConvertType.InternalType) || TypeConverter.IsClaStr(oConvertType.InternalType))
            {
                // NULL, BLOB or MEMO and Clarion string expressions are used as converted, without
                // further unwrapping.
                oConvertRef = CASTLambdaConverter.Convert(oExpr);
            }
            else if (TypeConverter.IsWrappedReferenceType(oConvertType.InternalType) && !TypeConverter.IsWrappedReferenceExpr(oExpr))
            {
                // These wrapped types need different ways of transforming to their Reference's "wrapped" values.
                if (oExpr is CASTWithIndicesExpr && !(oExpr.ResolvedElement is CASTIndexerDecl) &&
                    (((CASTWithIndicesExpr)oExpr).Expr.GetExprType().Dimensions > 0))
                {
                    // An array element is being referenced.
                    oConvertRef = CASTLambdaConverter.GetRefToArrayElem((CASTWithIndicesExpr)oExpr);
                }
                else if ((oExpr is CASTMemberReferenceExpr) && (oExpr.ResolvedElement.GetType() == typeof(CASTVariableDecl)))
                {
                    // A wrapped type that is not yet a wrapped reference expression is resolved by
                    // its shape. An indexed expression on an array gets a reference to the
                    // element; an indexer declaration or an undimensioned base does not count
                    // here. A member reference gets a field reference only when its resolved
                    // element is exactly CASTVariableDecl, because GetType equality excludes
                    // subclasses.
                    oConvertRef = CASTLambdaConverter.GetRefToField((CASTMemberReferenceExpr)oExpr);
                }
                else
                {
                    // Any other wrapped-type expression, such as a plain variable, falls back to a
                    // reference to its base type.
                    oConvertRef = CASTLambdaConverter.GetRefToBaseType(oExpr);
                }
            }
            else
            {
                // All remaining types, and wrapped types whose expression is already a wrapped
                // reference, are converted without change.
                oConvertRef = CASTLambdaConverter.Convert(oExpr);
            }
            return oConvertRef;
        }
    }
}
