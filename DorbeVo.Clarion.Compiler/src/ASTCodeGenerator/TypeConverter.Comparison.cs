/*
 * Translates one Clarion comparison (equality, inequality or an ordering operator) between two
 * typed operands into a CodeDOM expression. For each pair of operand types it chooses one of three
 * outputs: a direct binary operator, operands wrapped in casts or runtime helper calls, or a call
 * into the Clarion runtime support classes that replaces the comparison. ConvertComparison works
 * as a cascade. Nullable operands and OBJECT/ANY operands are settled first and return early. Both
 * operands are then normalised by PreProcessArithOrComareExpr and pictured values are deformatted,
 * after which equality special cases for NULL, delegates and value-type classes return early. A
 * chain of type-pair rules then fills in the prepared binary expression, and a last step widens
 * signed-versus-ULONG pairs to Decimal, so each stage relies on the earlier ones having claimed
 * their cases.
 */
#region Usings
using System;
using System.Diagnostics;
using System.CodeDom;
using ClarionCompiler.AST;
#endregion

namespace ClarionCompiler.ASTCodeGenerator
{
    internal partial class TypeConverter
    {
        /// <summary>
        /// This section contains the rules for comparison (pairs of types)
        /// that requires valide cast.
        /// </summary>
        internal static CodeExpression ConvertComparison(
            CASTType typeLeft, CodeExpression oLeftExpr, 
            EASTBinaryOperatorType eOperator, 
            CASTType typeRight, CodeExpression oRightExpr)
        {
            // These type kinds drive the later rules. PreProcessArithOrComareExpr may replace
            // them, so from then on most rules read these locals, while a few checks still read
            // InternalType from the original type objects.
            EClarType eLeft = typeLeft.InternalType;
            EClarType eRight = typeRight.InternalType;

            // Any nullable operand is handled entirely inside this block, which returns on every
            // path. The rules further down therefore only ever see non-nullable types.
            if (IsNullableType(typeLeft) || IsNullableType(typeRight))
            {
                // Nullable types are unwrapped to the type they hold so the tests below look at
                // the underlying kind; a non-nullable side is kept as it is.
                CASTType typeLeftInter = (IsNullableType(typeLeft) ?
                    GetInternalNullableType(typeLeft) : typeLeft);
                CASTType typeRightInter = (IsNullableType(typeRight) ? 
                    GetInternalNullableType(typeRight) : typeRight);

                // A direct operator is considered in two cases: both underlying types hold
                // decimals or are CHAR, or a nullable is compared with the NULL literal. Every
                // other nullable pairing goes to the ClaOperators call further down.
                if (((typeLeftInter.HoldsDecimal(false) ||
                    typeLeftInter.InternalType == EClarType.CHAR) &&
                   (typeRightInter.HoldsDecimal(false) ||
                    typeRightInter.InternalType == EClarType.CHAR)) ||
                    (IsNullableType(typeLeft) && typeRight.InternalType == EClarType.NULL) ||
                    (IsNullableType(typeRight) && typeLeft.InternalType == EClarType.NULL))
                {
                    // Ordering comparisons where either underlying type is BOOL are excluded here
                    // and fall through to the runtime helper, while == and <> with a BOOL still
                    // get a direct operator.
                    if (!((typeLeftInter.InternalType == EClarType.BOOL ||
                            typeRightInter.InternalType == EClarType.BOOL) &&
                            !((eOperator == EASTBinaryOperatorType.Equality) ||
                            (eOperator == EASTBinaryOperatorType.InEquality))))
                    {
                        // CHAR operands are converted to a nullable ULONG so both sides can meet a
                        // plain operator. This single ULONG type is resolved in the context of the
                        // right operand's parent object and serves both the left and the right
                        // conversion.
                        CASTType typeLeftPrimitive = new CASTType(EClarType.ULONG);
                        typeLeftPrimitive.InitParent = typeRight.ParentObject;
                        typeLeftPrimitive.ForceResolve();

                        if (typeLeftInter.InternalType == EClarType.CHAR)
                            oLeftExpr = ConvertExpr(typeLeftPrimitive.MakeNullable(), typeLeft, oLeftExpr);

                        if (typeRightInter.InternalType == EClarType.CHAR)
                            oRightExpr = ConvertExpr(typeLeftPrimitive.MakeNullable(), typeRight, oRightExpr);

                        // Each Clarion comparison operator maps one-to-one onto a CodeDOM
                        // operator; equality and inequality use the identity variants.
                        CodeBinaryOperatorType op;
                        switch (eOperator)
                        {
                            case (EASTBinaryOperatorType.Equality):
                                op = CodeBinaryOperatorType.IdentityEquality;
                                break;
                            case (EASTBinaryOperatorType.InEquality):
                                op = CodeBinaryOperatorType.IdentityInequality;
                                break;
                            case (EASTBinaryOperatorType.LessThan):
                                op = CodeBinaryOperatorType.LessThan;
                                break;
                            case (EASTBinaryOperatorType.LessThanOrEqual):
                                op = CodeBinaryOperatorType.LessThanOrEqual;
                                break;                                
                            case (EASTBinaryOperatorType.GreaterThan):
                                op = CodeBinaryOperatorType.GreaterThan;
                                break;
                            case (EASTBinaryOperatorType.GreaterThanOrEqual):
                                op = CodeBinaryOperatorType.GreaterThanOrEqual;
                                break;                                
                            default:
                            {
                                // An operator outside the six comparisons trips Trace.Assert,
                                // after which inequality is used so the expression can still be
                                // built.
                                Trace.Assert(false);
                                op = CodeBinaryOperatorType.IdentityInequality;
                                break;
                            }
                        }

                        // The possibly converted operands are compared with the plain operator; no
                        // runtime helper is involved on this path.
                        return new CodeBinaryOperatorExpression(oLeftExpr, op, oRightExpr);
                    }
                }
                // Nullable pairs not accepted above are compared through the ClaOperators runtime
                // class. The method is picked by operator (for example < becomes ClaLessThan) and
                // receives both operand expressions without any conversion.
                CodeMethodReferenceExpression methodRef1 = new CodeMethodReferenceExpression();
                methodRef1.TargetObject = new ClaCodeTypeReferenceExpression("Clarion.RTLSupport.ClaOperators");
                switch (eOperator)
                {
                    case (EASTBinaryOperatorType.Equality):
                        methodRef1.MethodName = "ClaValueEquality";
                        break;
                    case (EASTBinaryOperatorType.InEquality):
                        methodRef1.MethodName = "ClaValueInequality";
                        break;
                    case (EASTBinaryOperatorType.LessThan):
                        methodRef1.MethodName = "ClaLessThan";
                        break;
                    case (EASTBinaryOperatorType.LessThanOrEqual):
                        methodRef1.MethodName = "ClaLessThanOrEqual";
                        break;
                    case (EASTBinaryOperatorType.GreaterThan):
                        methodRef1.MethodName = "ClaGreaterThan";
                        break;
                    case (EASTBinaryOperatorType.GreaterThanOrEqual):
                        methodRef1.MethodName = "ClaGreaterThanOrEqual";
                        break;
                    default:
                        Trace.Assert(false);
                        break;
                }
                CodeMethodInvokeExpression methodInvoke1 = new CodeMethodInvokeExpression();
                methodInvoke1.Method = methodRef1;
                methodInvoke1.Parameters.Add(oLeftExpr);
                methodInvoke1.Parameters.Add(oRightExpr);
                return methodInvoke1;
            }            

            // OBJECT or ANY on either side is resolved at run time. The same ClaOperators helpers
            // as the nullable fallback are called, with no casts on either operand, and the method
            // returns here.
            if (IsObjectOrAny(typeLeft) || IsObjectOrAny(typeRight))
            {
                CodeMethodReferenceExpression methodOper = new CodeMethodReferenceExpression();
                methodOper.TargetObject = new ClaCodeTypeReferenceExpression("Clarion.RTLSupport.ClaOperators");
                switch (eOperator)
                {
                    case (EASTBinaryOperatorType.Equality):
                        methodOper.MethodName = "ClaValueEquality";
                        break;
                    case (EASTBinaryOperatorType.InEquality):
                        methodOper.MethodName = "ClaValueInequality";
                        break;
                    case (EASTBinaryOperatorType.LessThan):
                        methodOper.MethodName = "ClaLessThan";
                        break;
                    case (EASTBinaryOperatorType.LessThanOrEqual):
                        methodOper.MethodName = "ClaLessThanOrEqual";
                        break;
                    case (EASTBinaryOperatorType.GreaterThan):
                        methodOper.MethodName = "ClaGreaterThan";
                        break;
                    case (EASTBinaryOperatorType.GreaterThanOrEqual):
                        methodOper.MethodName = "ClaGreaterThanOrEqual";
                        break;
                    default:
                        Trace.Assert(false);
                        break;
                }
                CodeMethodInvokeExpression methodOperInvoke = new CodeMethodInvokeExpression();
                methodOperInvoke.Method = methodOper;
                methodOperInvoke.Parameters.Add(oLeftExpr);
                methodOperInvoke.Parameters.Add(oRightExpr);
                return methodOperInvoke;
            }            

            // Both operands are normalised before any type-pair rule runs. Each call may rewrite
            // the expression as well as its type kind, which is why both are passed by reference.
            PreProcessArithOrComareExpr(ref oLeftExpr, ref eLeft);
            PreProcessArithOrComareExpr(ref oRightExpr, ref eRight);

            // A left operand with a non-string display picture is turned back into its stored
            // value with ClaString.Deformat before comparing. When the right side is a string, the
            // value is left as it is. The @ is prefixed to the stored picture both for the
            // IsStringPicture test and for the picture argument.
            if (typeLeft.Picture != null)
            {
                if (!Clarion.ClaString.IsStringPicture("@" + typeLeft.Picture) && 
                    !IsBaseString(typeRight.InternalType))
                {
                    // The left operand is replaced by the Deformat call. The rules below still
                    // dispatch on the left type kind while comparing the deformatted value.
                    CodeMethodInvokeExpression methodInvoke = new CodeMethodInvokeExpression();
                    methodInvoke.Method = new CodeMethodReferenceExpression(
                      new ClaCodeTypeReferenceExpression("Clarion.ClaString"), "Deformat");
                    methodInvoke.Parameters.Add(oLeftExpr);
                    methodInvoke.Parameters.Add(new CodePrimitiveExpression("@" + typeLeft.Picture));

                    oLeftExpr = methodInvoke;
                }
            }
            // Mirror of the left side: the right operand is deformatted only when its picture is
            // not a string picture and the left operand is not a string. Here the string test
            // reads the left type's original InternalType.
            if (!IsBaseString(typeLeft.InternalType) && typeRight.Picture != null)
            {
                if (!Clarion.ClaString.IsStringPicture("@" + typeRight.Picture))
                {
                    CodeMethodInvokeExpression methodInvoke = new CodeMethodInvokeExpression();
                    methodInvoke.Method = new CodeMethodReferenceExpression(
                        new ClaCodeTypeReferenceExpression("Clarion.ClaString"), "Deformat");
                    methodInvoke.Parameters.Add(oRightExpr);
                    methodInvoke.Parameters.Add(new CodePrimitiveExpression("@" + typeRight.Picture));

                    oRightExpr = methodInvoke;
                }
            }

            // This prepared binary expression is shared by the rules below. Most rules only fill
            // in Left and Right and keep the operator set here; the string rules return a helper
            // call instead.
            CodeBinaryOperatorExpression expr = new CodeBinaryOperatorExpression();
            switch (eOperator)
            {
                case (EASTBinaryOperatorType.Equality):
                    expr.Operator = CodeBinaryOperatorType.IdentityEquality;
                    break;
                case (EASTBinaryOperatorType.InEquality):
                    expr.Operator = CodeBinaryOperatorType.IdentityInequality;
                    break;
                case (EASTBinaryOperatorType.LessThan):
                    expr.Operator = CodeBinaryOperatorType.LessThan;
                    break;
                case (EASTBinaryOperatorType.LessThanOrEqual):
                    expr.Operator = CodeBinaryOperatorType.LessThanOrEqual;
                    break;
                case (EASTBinaryOperatorType.GreaterThan):
                    expr.Operator = CodeBinaryOperatorType.GreaterThan;
                    break;
                case (EASTBinaryOperatorType.GreaterThanOrEqual):
                    expr.Operator = CodeBinaryOperatorType.GreaterThanOrEqual;
                    break;
                default:
                    Trace.Assert(false);
                    break;
            }

            // These flags and the equality checks below use the type kinds as returned by
            // PreProcessArithOrComareExpr.
            bool isLeftNull = eLeft == EClarType.NULL;
            bool isRightNull = eRight == EClarType.NULL;
            bool isLeftDelegate = eLeft == EClarType.DELEGATE;
            bool isRightDelegate = eRight == EClarType.DELEGATE;
            if (eOperator == EASTBinaryOperatorType.Equality ||
                eOperator == EASTBinaryOperatorType.InEquality)
            {
                if (eLeft == EClarType.NULL && eRight == EClarType.NULL)
                {// Clarion null = null is always true

                    // The comparison is folded to a constant: NULL = NULL yields true and NULL <>
                    // NULL yields false, and no comparison code is emitted.
                    bool useEquality;
                    if (eOperator == EASTBinaryOperatorType.Equality)
                        useEquality = true;
                    else
                        useEquality = false;

                    return new CodePrimitiveExpression(useEquality);
                }
                // With NULL = NULL already folded, this catches NULL with a delegate, a delegate
                // with NULL, and two delegates. All of these are compared directly as references.
                if (isLeftNull || isLeftDelegate)
                {
                    if (isRightNull || isRightDelegate)
                    {
                        expr.Left = oLeftExpr;
                        expr.Right = oRightExpr;
                        return expr;
                    }
                }
                // NULL against a Clarion string, BLOB or MEMO tests the reference through
                // ClaString.IsNullRef. For <> the result is negated by building false ==
                // IsNullRef(x), since CodeDOM has no unary not operator.
                if (eLeft == EClarType.NULL)
                {
                    if (IsClaStr(eRight) || IsBlobOrMemo(eRight))
                    {
                        CodeMethodInvokeExpression methodInvoke = new CodeMethodInvokeExpression();
                        methodInvoke.Method = new CodeMethodReferenceExpression(
                            new ClaCodeTypeReferenceExpression("Clarion.ClaString"), "IsNullRef");
                        methodInvoke.Parameters.Add(oRightExpr);

                        if (eOperator == EASTBinaryOperatorType.Equality)
                            return methodInvoke;

                        CodeBinaryOperatorExpression notExpr = new CodeBinaryOperatorExpression();
                        notExpr.Left = new CodePrimitiveExpression(false);
                        notExpr.Operator = CodeBinaryOperatorType.IdentityEquality;
                        notExpr.Right = methodInvoke;

                        return notExpr;
                    }
                }
                // This is the same test with NULL on the right; the string-like operand is the one
                // passed to IsNullRef.
                if (IsClaStr(eLeft) || IsBlobOrMemo(eLeft))
                {
                    if (eRight == EClarType.NULL)
                    {
                        CodeMethodInvokeExpression methodInvoke = new CodeMethodInvokeExpression();
                        methodInvoke.Method = new CodeMethodReferenceExpression(
                            new ClaCodeTypeReferenceExpression("Clarion.ClaString"), "IsNullRef");
                        methodInvoke.Parameters.Add(oLeftExpr);

                        if (eOperator == EASTBinaryOperatorType.Equality)
                            return methodInvoke;

                        CodeBinaryOperatorExpression notExpr = new CodeBinaryOperatorExpression();
                        notExpr.Left = new CodePrimitiveExpression(false);
                        notExpr.Operator = CodeBinaryOperatorType.IdentityEquality;
                        notExpr.Right = methodInvoke;

                        return notExpr;
                    }
                }
                // STRING or CLASS compared with NULL stays a plain operator comparison of the two
                // expressions.
                if (((eLeft == EClarType.STRING || eLeft == EClarType.CLASS) && eRight == EClarType.NULL) ||
                    (eLeft == EClarType.NULL && (eRight == EClarType.STRING || eRight == EClarType.CLASS)))
                {
                    expr.Left = oLeftExpr;
                    expr.Right = oRightExpr;
                    return expr;
                }
                // Two value-type CLASS operands are compared with the plain operator and no
                // conversion.
                if (eLeft == EClarType.CLASS && typeLeft.IsValueType() && eRight == EClarType.CLASS && typeRight.IsValueType())
                {
                    expr.Left = oLeftExpr;
                    expr.Right = oRightExpr;
                    return expr;
                }
            }

            // From here the chain picks one branch by the pair of base kinds. Two BOOLs compare
            // directly for == and <>, while orderings first convert each side with CastBoolToLong.
            if (IsBaseBool(eLeft) && IsBaseBool(eRight))
            {
                if (eOperator == EASTBinaryOperatorType.Equality ||
                    eOperator == EASTBinaryOperatorType.InEquality)
                {
                    expr.Left = oLeftExpr;
                    expr.Right = oRightExpr;
                }
                else
                {
                    expr.Left = GetRTLSupportMethod("CastBoolToLong", oLeftExpr);
                    expr.Right = GetRTLSupportMethod("CastBoolToLong", oRightExpr);
                }
            }
            else if (IsBaseBool(eLeft) && IsBaseChar(eRight))
            {
                // BOOL against CHAR converts the BOOL with CastBoolToChar. For ordering operators
                // both sides are then also wrapped in an Int32 cast; == and <> keep them as CHAR.
                expr.Left = GetRTLSupportMethod("CastBoolToChar", oLeftExpr);
                expr.Right = oRightExpr;

                if (eOperator != EASTBinaryOperatorType.Equality &&
                    eOperator != EASTBinaryOperatorType.InEquality)
                {
                    expr.Left = new CodeCastExpression(new ClaCodeTypeReference("System.Int32"), expr.Left);
                    expr.Right = new CodeCastExpression(new ClaCodeTypeReference("System.Int32"), expr.Right);
                }
            }
            else if (IsBaseChar(eLeft) && IsBaseBool(eRight))
            {
                // Mirror of the BOOL-CHAR rule with the BOOL on the right.
                expr.Left = oLeftExpr;
                expr.Right = GetRTLSupportMethod("CastBoolToChar", oRightExpr);

                if (eOperator != EASTBinaryOperatorType.Equality &&
                    eOperator != EASTBinaryOperatorType.InEquality)
                {
                    expr.Left = new CodeCastExpression(new ClaCodeTypeReference("System.Int32"), expr.Left);
                    expr.Right = new CodeCastExpression(new ClaCodeTypeReference("System.Int32"), expr.Right);
                }
            }
            else if (IsBaseBool(eLeft) && (IsBaseLong(eRight) || IsBaseReal(eRight)))
            {
                // BOOL against a LONG or REAL kind converts only the BOOL side with CastBoolToLong
                // and keeps the prepared operator for every comparison.
                expr.Left = GetRTLSupportMethod("CastBoolToLong", oLeftExpr);
                expr.Right = oRightExpr;
            }
            else if ((IsBaseLong(eLeft) || IsBaseReal(eLeft)) && IsBaseBool(eRight))
            {
                // Mirror with the BOOL on the right.
                expr.Left = oLeftExpr;
                expr.Right = GetRTLSupportMethod("CastBoolToLong", oRightExpr);
            }
            else if (IsBaseBool(eLeft) && IsBaseString(eRight))
            {
                // BOOL against a string is compared numerically: the BOOL becomes a long and the
                // string is converted with CastStringToReal.
                expr.Left = GetRTLSupportMethod("CastBoolToLong", oLeftExpr);
                expr.Right = GetRTLSupportMethod("CastStringToReal", oRightExpr);
            }
            else if (IsBaseString(eLeft) && IsBaseBool(eRight))
            {
                // Mirror with the string on the left.
                expr.Left = GetRTLSupportMethod("CastStringToReal", oLeftExpr);
                expr.Right = GetRTLSupportMethod("CastBoolToLong", oRightExpr);
            }
            else if (IsBaseBool(eLeft) && IsBaseDecimal(eRight))
            {
                // BOOL against a decimal kind converts only the BOOL side; the decimal operand is
                // used unchanged.
                expr.Left = GetRTLSupportMethod("CastBoolToLong", oLeftExpr);
                expr.Right = oRightExpr;
            }
            else if (IsBaseDecimal(eLeft) && IsBaseBool(eRight))
            {
                expr.Left = oLeftExpr;
                expr.Right = GetRTLSupportMethod("CastBoolToLong", oRightExpr);
            }
            else if (IsBaseChar(eLeft) && IsBaseChar(eRight))
            {
                // Two CHARs compare directly for == and <>; ordering operators cast both to Int32
                // first.
                if (eOperator == EASTBinaryOperatorType.Equality ||
                    eOperator == EASTBinaryOperatorType.InEquality)
                {
                    expr.Left = oLeftExpr;
                    expr.Right = oRightExpr;
                }
                else
                {
                    expr.Left = new CodeCastExpression(new ClaCodeTypeReference("System.Int32"), oLeftExpr);
                    expr.Right = new CodeCastExpression(new ClaCodeTypeReference("System.Int32"), oRightExpr);
                }
            }
            else if (IsBaseChar(eLeft) && (IsBaseLong(eRight) || IsBaseReal(eRight)))
            {
                // CHAR against a LONG or REAL kind is compared through a ClaDecimal cast of the
                // CHAR side, and the numeric side is left unchanged.
                expr.Left = new CodeCastExpression(new ClaCodeTypeReference("Clarion.ClaDecimal"), oLeftExpr);
                expr.Right = oRightExpr;
            }
            else if ((IsBaseLong(eLeft) || IsBaseReal(eLeft)) && IsBaseChar(eRight))
            {
                expr.Left = oLeftExpr;
                expr.Right = new CodeCastExpression(new ClaCodeTypeReference("Clarion.ClaDecimal"), oRightExpr);
            }
            else if (IsBaseChar(eLeft) && IsBaseString(eRight))
            {
                // The CHAR becomes ToString().TrimEnd(' '). For == and <> the right side is
                // trimmed as well, so trailing spaces do not matter: a CHAR 'A' equals a string 'A
                // '.
                CodeMethodInvokeExpression temp = new CodeMethodInvokeExpression();
                temp.Method = new CodeMethodReferenceExpression(oLeftExpr, "ToString");
                CodeExpression leftExpr = new CodeMethodInvokeExpression(temp, 
                    "TrimEnd", new CodePrimitiveExpression(' '));

                if (eOperator == EASTBinaryOperatorType.Equality ||
                    eOperator == EASTBinaryOperatorType.InEquality)
                {
                    expr.Left = leftExpr;
                    // A right side whose original type is not STRING is cast to System.String
                    // before TrimEnd is called on it.
                    if (typeRight.InternalType == EClarType.STRING)
                        expr.Right = new CodeMethodInvokeExpression(oRightExpr, 
                            "TrimEnd", new CodePrimitiveExpression(' '));
                    else
                        expr.Right = new CodeMethodInvokeExpression(
                            new CodeCastExpression(new ClaCodeTypeReference("System.String"), oRightExpr),
                            "TrimEnd", new CodePrimitiveExpression(' '));
                }
                else
                {                    
                    // Orderings go to the runtime String* helpers with the trimmed CHAR and the
                    // untrimmed right operand. Only the four ordering names are needed because ==
                    // and <> returned their expression above.
                    string methodName = null;
                    switch (eOperator)
                    {
                        case (EASTBinaryOperatorType.LessThan):
                            methodName = "StringLessThan";
                            break;
                        case (EASTBinaryOperatorType.LessThanOrEqual):
                            methodName = "StringLessThanOrEqual";
                            break;                                
                        case (EASTBinaryOperatorType.GreaterThan):
                            methodName = "StringGreaterThan";
                            break;
                        case (EASTBinaryOperatorType.GreaterThanOrEqual):
                            methodName = "StringGreaterThanOrEqual";
                            break;
                    }
                    return GetRTLSupportMethod(methodName, leftExpr, oRightExpr);
                }
            }
            else if (IsBaseString(eLeft) && IsBaseChar(eRight))
            {
                // String against CHAR trims the CHAR side the same way. Unlike the CHAR-string
                // rule, it sends every operator, equality included, to the runtime String*
                // helpers.
                CodeMethodInvokeExpression temp = new CodeMethodInvokeExpression();
                temp.Method = new CodeMethodReferenceExpression(oRightExpr, "ToString");
                CodeExpression rightExpr = new CodeMethodInvokeExpression(temp, 
                    "TrimEnd", new CodePrimitiveExpression(' '));

                string methodName = null;
                switch (eOperator)
                {
                    case (EASTBinaryOperatorType.Equality):
                        methodName = "StringEqual";
                        break;
                    case (EASTBinaryOperatorType.InEquality):
                        methodName = "StringNotEqual";
                        break;
                    case (EASTBinaryOperatorType.LessThan):
                        methodName = "StringLessThan";
                        break;
                    case (EASTBinaryOperatorType.LessThanOrEqual):
                        methodName = "StringLessThanOrEqual";
                        break;                                
                    case (EASTBinaryOperatorType.GreaterThan):
                        methodName = "StringGreaterThan";
                        break;
                    case (EASTBinaryOperatorType.GreaterThanOrEqual):
                        methodName = "StringGreaterThanOrEqual";
                        break;
                }
                return GetRTLSupportMethod(methodName, oLeftExpr, rightExpr);
            }
            else if (IsBaseChar(eLeft) && IsBaseDecimal(eRight))
            {
                // CHAR against a decimal kind casts the CHAR to ClaDecimal. A DECIMAL right side
                // is wrapped in new ClaDecimal(-1, -1, value), and other decimal kinds are used as
                // they are.
                expr.Left = new CodeCastExpression(new ClaCodeTypeReference("Clarion.ClaDecimal"), oLeftExpr);
                if (eRight == EClarType.DECIMAL)
                    expr.Right = new CodeObjectCreateExpression(new ClaCodeTypeReference("Clarion.ClaDecimal"), 
                        new CodePrimitiveExpression(-1), new CodePrimitiveExpression(-1), oRightExpr);
                else
                    expr.Right = oRightExpr;
            }
            else if (IsBaseDecimal(eLeft) && IsBaseChar(eRight))
            {
                // Mirror with the decimal kind on the left and the CHAR on the right.
                expr.Right = new CodeCastExpression(new ClaCodeTypeReference("Clarion.ClaDecimal"), oRightExpr);
                if (eLeft == EClarType.DECIMAL)
                    expr.Left = new CodeObjectCreateExpression(new ClaCodeTypeReference("Clarion.ClaDecimal"), 
                        new CodePrimitiveExpression(-1), new CodePrimitiveExpression(-1), oLeftExpr);
                else
                    expr.Left = oLeftExpr;
            }
            else if ((IsBaseLong(eLeft) || IsBaseReal(eLeft)) && 
                (IsBaseLong(eRight) || IsBaseReal(eRight)))
            {// LONG vs real ops fix
                // LONG and REAL kinds in any mix are compared with the plain operator and no
                // casts.
                expr.Left = oLeftExpr;
                expr.Right = oRightExpr;
            }
            else if ((IsBaseLong(eLeft) || IsBaseReal(eLeft)) && 
                IsBaseString(eRight))
            {
                // A string compared with a LONG or REAL kind is converted with
                // CastStringToClaDecimal; the numeric side is left as it is.
                expr.Left = oLeftExpr;
                expr.Right = GetRTLSupportMethod("CastStringToClaDecimal", oRightExpr);
            }
            else if (IsBaseString(eLeft) &&
                (IsBaseLong(eRight) || IsBaseReal(eRight)))
            {
                // Mirror with the string on the left.
                expr.Left = GetRTLSupportMethod("CastStringToClaDecimal", oLeftExpr);
                expr.Right = oRightExpr;
            }
            else if ((IsBaseLong(eLeft) || IsBaseReal(eLeft)) && 
                IsBaseDecimal(eRight))
            {
                // When the decimal side is DECIMAL, the LONG or REAL side is cast to
                // System.Decimal; other decimal kinds leave the left operand unchanged.
                if (eRight == EClarType.DECIMAL)
                    expr.Left = new CodeCastExpression(new ClaCodeTypeReference("System.Decimal"), oLeftExpr);
                else
                    expr.Left = oLeftExpr;
                // A ClaDecimal has no operator with a double: against a real it is compared as a
                // double, as IF compares it (CASE R OF D).
                expr.Right = eRight != EClarType.DECIMAL && IsBaseReal(eLeft) ? new CodeCastExpression(new ClaCodeTypeReference("System.Double"), oRightExpr) : oRightExpr;
            }
            else if (IsBaseDecimal(eLeft) && 
                (IsBaseLong(eRight) || IsBaseReal(eRight)))
            {
                // Mirror of the rule above. A non-DECIMAL decimal kind on the left is cast to
                // System.Double when the right is a REAL kind, and a DECIMAL left forces a
                // System.Decimal cast on the right.
                expr.Left = eLeft != EClarType.DECIMAL && IsBaseReal(eRight) ? new CodeCastExpression(new ClaCodeTypeReference("System.Double"), oLeftExpr) : oLeftExpr;
                if (eLeft == EClarType.DECIMAL)
                    expr.Right = new CodeCastExpression(new ClaCodeTypeReference("System.Decimal"), oRightExpr);
                else
                    expr.Right = oRightExpr;
            }
            else if (IsBaseString(eLeft) && IsBaseString(eRight))
            {
                // Two strings are compared by the runtime String* helper chosen from the operator
                // (for example <> becomes StringNotEqual) instead of by a CodeDOM operator.
                string methodName = null;
                switch (eOperator)
                {
                    case (EASTBinaryOperatorType.Equality):
                        methodName = "StringEqual";
                        break;
                    case (EASTBinaryOperatorType.InEquality):
                        methodName = "StringNotEqual";
                        break;
                    case (EASTBinaryOperatorType.LessThan):
                        methodName = "StringLessThan";
                        break;
                    case (EASTBinaryOperatorType.LessThanOrEqual):
                        methodName = "StringLessThanOrEqual";
                        break;                                
                    case (EASTBinaryOperatorType.GreaterThan):
                        methodName = "StringGreaterThan";
                        break;
                    case (EASTBinaryOperatorType.GreaterThanOrEqual):
                        methodName = "StringGreaterThanOrEqual";
                        break;
                }

                return GetRTLSupportMethod(methodName, oLeftExpr, oRightExpr);
            }
            else if (IsBaseString(eLeft) && IsBaseDecimal(eRight))
            {
                // String against a decimal kind converts the string with CastStringToClaDecimal
                // and wraps a DECIMAL right side in new ClaDecimal(-1, -1, value).
                expr.Left = GetRTLSupportMethod("CastStringToClaDecimal", oLeftExpr);
                if (eRight == EClarType.DECIMAL)
                    expr.Right = new CodeObjectCreateExpression(new ClaCodeTypeReference("Clarion.ClaDecimal"), 
                        new CodePrimitiveExpression(-1), new CodePrimitiveExpression(-1), oRightExpr);
                else
                    expr.Right = oRightExpr;
            }
            else if (IsBaseDecimal(eLeft) && IsBaseString(eRight))
            {
                // Mirror with the string on the right: it is converted with
                // CastStringToClaDecimal, and a DECIMAL left side is wrapped in a new ClaDecimal.
                expr.Right = GetRTLSupportMethod("CastStringToClaDecimal", oRightExpr);
                if (eLeft == EClarType.DECIMAL)
                    expr.Left = new CodeObjectCreateExpression(new ClaCodeTypeReference("Clarion.ClaDecimal"), 
                        new CodePrimitiveExpression(-1), new CodePrimitiveExpression(-1), oLeftExpr);
                else
                    expr.Left = oLeftExpr;
            }
            else if (IsBaseDecimal(eLeft) && IsBaseDecimal(eRight))
            {
                // Between two decimal kinds, a DECIMAL operand is wrapped in new ClaDecimal(-1,
                // -1, value) only when the other side passes IsClaDec. Otherwise that operand is
                // used unchanged.
                if (eLeft == EClarType.DECIMAL && IsClaDec(eRight))
                    expr.Left = new CodeObjectCreateExpression(
                        new ClaCodeTypeReference("Clarion.ClaDecimal"),
                        new CodePrimitiveExpression(-1), new CodePrimitiveExpression(-1), oLeftExpr);
                else
                    expr.Left = oLeftExpr;

                // Same wrapping for a DECIMAL right side, tested against the left kind.
                if (eRight == EClarType.DECIMAL && IsClaDec(eLeft))
                    expr.Right = new CodeObjectCreateExpression(
                        new ClaCodeTypeReference("Clarion.ClaDecimal"),
                        new CodePrimitiveExpression(-1), new CodePrimitiveExpression(-1), oRightExpr);
                else
                    expr.Right = oRightExpr;
            }

            // This applies after the type rules, to whatever they put on the other side. A signed,
            // BOOL, TIME or DATE value compared with ULONG is widened to Decimal, and so is the
            // ULONG side, so that both sides hold every value of either type and a negative value
            // stays below any ULONG. ULONG against ULONG gets no cast.
            if (eLeft == EClarType.ULONG && 
                (eRight == EClarType.SBYTE || eRight == EClarType.SHORT ||
                eRight == EClarType.SIGNED || eRight == EClarType.LONG ||
                eRight == EClarType.BOOL || eRight == EClarType.TIME || eRight == EClarType.DATE))
            {
                expr.Left = new CodeCastExpression(new ClaCodeTypeReference("System.Decimal"), expr.Left);
                expr.Right = new CodeCastExpression(new ClaCodeTypeReference("System.Decimal"), expr.Right);
            }
            
            // At most one of these two blocks applies, because each needs exactly one side to be
            // ULONG. For example, LONG on the left with ULONG on the right gives (decimal)left
            // compared with (decimal)right.
            if (eRight == EClarType.ULONG && 
                (eLeft == EClarType.SBYTE || eLeft == EClarType.SHORT ||
                eLeft == EClarType.SIGNED || eLeft == EClarType.LONG ||
                eLeft == EClarType.BOOL || eLeft == EClarType.TIME || eLeft == EClarType.DATE))
            {
                expr.Left = new CodeCastExpression(new ClaCodeTypeReference("System.Decimal"), expr.Left);
                expr.Right = new CodeCastExpression(new ClaCodeTypeReference("System.Decimal"), expr.Right);
            }

            // The prepared expression is returned with whatever operands the matching rule and the
            // ULONG step put into it.
            return expr;
        }
    }
}
