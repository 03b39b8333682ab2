/*
 * Turns one binary arithmetic operation from the Clarion AST (add, subtract, multiply, divide,
 * modulus, and power for nullable operands) into a CodeDom expression. ConvertArithmetic picks one
 * of three routes in order. If either operand is nullable, it emits a plain binary operator or a
 * call into the ClaOperators runtime class. If either operand is an object or ANY type that cannot
 * be coerced to REAL, it calls ClaOperators directly. Otherwise it normalizes each operand through
 * PreProcessArithOrComareExpr, decimal wrapping, picture deformatting and per-type casts, then
 * reconciles mixed operand pairs before building the operator. The methods are static and share no
 * state; operands are rewritten in place through local variables and ref parameters.
 */
using System;
using ClarionCompiler.AST;
using System.CodeDom;
using Clarion;

namespace ClarionCompiler.ASTCodeGenerator
{
	internal partial class TypeConverter
	{
        /// <summary>
        /// Rewrites an operand whose Clarion type cannot take part in arithmetic directly, updating
        /// the expression and its type tag together through ref so the caller's later switches see
        /// the new type. The checks run in sequence on purpose: a QUEUE first becomes a GROUP, and
        /// the GROUP check then turns it into a CLASTRING. A QUEUE operand therefore ends up as
        /// CastClarion_CGroupToClarion_ClaString((Clarion.CGroup)q.__GetRecord()). Types that match
        /// none of the checks are left untouched.
        /// </summary>
        private static void PreProcessArithOrComareExpr(ref CodeExpression oExpr, ref EClarType eType)
        {
            if (eType == EClarType.QUEUE)
            {
                CodeMethodInvokeExpression methodExpr = new CodeMethodInvokeExpression();
                methodExpr.Method = new CodeMethodReferenceExpression(oExpr, "__GetRecord");
                oExpr = new CodeCastExpression(new ClaCodeTypeReference("Clarion.CGroup"), methodExpr);
                eType = EClarType.GROUP;
            }

            if (eType == EClarType.GROUP)
            {
                CodeMethodInvokeExpression methodExpr = new CodeMethodInvokeExpression();
                methodExpr.Method = new CodeMethodReferenceExpression( 
                    new ClaCodeTypeReferenceExpression("Clarion.RTLGroupSupport"),
                    "CastClarion_CGroupToClarion_ClaString");
                methodExpr.Parameters.Add(oExpr);
                oExpr = methodExpr;
                eType = EClarType.CLASTRING;
            }
            // DATE, TIME and ENUM values are treated as plain integers: the operand becomes
            // (System.Int32)expr, tagged SIGNED, so the integer cases later in ConvertArithmetic
            // pass it through unchanged.
            if (eType == EClarType.DATE || eType == EClarType.TIME 
                || eType == EClarType.ENUM)
            {
                oExpr = new CodeCastExpression(new ClaCodeTypeReference("System.Int32"), oExpr);
                eType = EClarType.SIGNED;
            }
        }

        /// <summary>
        /// Returns the CodeDom expression for typeLeft eOperator typeRight. typeResultType is the
        /// type the caller expects the expression to produce. The nullable and object routes return
        /// early; every other case falls through to the shared normalization below. The eClarLeft
        /// and eClarRight tags follow each rewrite of the operand expressions, so every later
        /// decision is made on the already converted type, not the declared one.
        /// </summary>
        internal static System.CodeDom.CodeExpression ConvertArithmetic(CASTType typeLeft, CodeExpression oLeftExpr, EASTBinaryOperatorType eOperator, CASTType typeRight, CodeExpression oRightExpr, CASTType typeResultType)
		{
            EClarType eClarLeft = typeLeft.InternalType;
            EClarType eClarRight = typeRight.InternalType;
            bool bResultIsClaDec = false;

            // For a nullable result, the decimal check is made on the wrapped inner type. The
            // result is used only by the nullable route, to choose between
            // ConvertNullableToNullableClaDecimal and a plain cast.
            if (IsNullableType(typeResultType))
            {
                bResultIsClaDec = IsClaDec(GetInternalNullableType(typeResultType).InternalType);
            }
            else
            {
                bResultIsClaDec = IsClaDec(typeResultType.InternalType);
            }


            // Nullable route. The inner types are used only for the test below; the operands
            // passed on keep their nullable types.
            if (IsNullableType(typeLeft) || IsNullableType(typeRight))
            {
                CASTType typeLeftInternal = IsNullableType(typeLeft) ? GetInternalNullableType(typeLeft) : typeLeft;
                CASTType typeRightInternal = IsNullableType(typeRight) ? GetInternalNullableType(typeRight) : typeRight;
                if (eOperator != EASTBinaryOperatorType.Power)
                {
                    // Because && binds tighter than ||, this is true in two cases. In the first,
                    // both inner types hold decimals (HoldsDecimal(false)) or are CHAR. In the
                    // second, one side is nullable and the other is the NULL literal. Power never
                    // takes this path, because of the check just above.
                    if ((typeLeftInternal.HoldsDecimal(false) 
                        || typeLeftInternal.InternalType == EClarType.CHAR) 
                        && (typeRightInternal.HoldsDecimal(false)
                        || typeRightInternal.InternalType == EClarType.CHAR)
                        || (IsNullableType(typeLeft) && typeRight.InternalType == EClarType.NULL
                        || IsNullableType(typeRight) && typeLeft.InternalType == EClarType.NULL))
                    {
                        // Each operand whose type differs from the result type is converted to the
                        // result type with ConvertExpr before the operator is applied, so both
                        // sides of the native operator share one type.
                        if (!typeResultType.IsEqualTo(typeLeft, true))
                        {
                            oLeftExpr = ConvertExpr(typeResultType, typeLeft, oLeftExpr);   
                        }
                        if (!typeResultType.IsEqualTo(typeRight, true))
                        {
                            oRightExpr = ConvertExpr(typeResultType, typeRight, oRightExpr);
                        }

                        CodeBinaryOperatorType eBinaryOperator;
                        switch (eOperator)
                        {
                            case EASTBinaryOperatorType.Add:
                                eBinaryOperator = CodeBinaryOperatorType.Add;
                                break;
                            case EASTBinaryOperatorType.Subtract:
                                eBinaryOperator = CodeBinaryOperatorType.Subtract;
                                break;
                            case EASTBinaryOperatorType.Multiply:
                                eBinaryOperator = CodeBinaryOperatorType.Multiply;
                                break;
                            case EASTBinaryOperatorType.Divide:
                                eBinaryOperator = CodeBinaryOperatorType.Divide;
                                break;
                            case EASTBinaryOperatorType.Modulus:
                                eBinaryOperator = CodeBinaryOperatorType.Modulus;
                                break;

                            default:
                                System.Diagnostics.Trace.Assert(false);
                                eBinaryOperator = CodeBinaryOperatorType.Add;
                                break;
                        }

                        // Modulus is handed to the runtime Modulus helper instead of the native %
                        // operator. The eBinaryOperator chosen above is then not used.
                        if (eOperator == EASTBinaryOperatorType.Modulus)
                        {
                            return GetRTLSupportMethod("Modulus", oLeftExpr, oRightExpr);
                        }

                        return new CodeBinaryOperatorExpression(oLeftExpr, eBinaryOperator, oRightExpr);
                    }
                }
                // Fallback for nullable operands that fail the test above, and for every Power:
                // the work is delegated to a static ClaOperators method named after the operator,
                // with left and right as its two arguments.
                CodeMethodReferenceExpression methodRef = new System.CodeDom.CodeMethodReferenceExpression();
                methodRef.TargetObject = new ClaCodeTypeReferenceExpression("Clarion.RTLSupport.ClaOperators");

                switch (eOperator)
                {
                    case EASTBinaryOperatorType.Add:
                        methodRef.MethodName = "ClaAdd";
                        break;
                    case EASTBinaryOperatorType.Subtract:
                        methodRef.MethodName = "ClaSubtract";
                        break;
                    case EASTBinaryOperatorType.Multiply:
                        methodRef.MethodName = "ClaMultiply";
                        break;
                    case EASTBinaryOperatorType.Divide:
                        methodRef.MethodName = "ClaDivide";
                        break;
                    case EASTBinaryOperatorType.Modulus:
                        methodRef.MethodName = "ClaModulus";
                        break;
                    case EASTBinaryOperatorType.Power:
                        methodRef.MethodName = "ClaPower";
                        break;
                    default:
                        System.Diagnostics.Trace.Assert(false);
                        break;
                }

                CodeMethodInvokeExpression oClaInvokeNullables= new CodeMethodInvokeExpression();
                oClaInvokeNullables.Method = methodRef;
                oClaInvokeNullables.Parameters.Add(oLeftExpr);
                oClaInvokeNullables.Parameters.Add(oRightExpr);

                // When the result type is not OBJECT, the runtime call's result is converted to
                // the expected type: through ConvertNullableToNullableClaDecimal when the result
                // is a decimal type, otherwise with a cast to the generated result type. An OBJECT
                // result gets the call as it is.
                if (typeResultType.InternalType != EClarType.OBJECT)
                {
                    CodeExpression astExprToReturn = oClaInvokeNullables;
                    if (bResultIsClaDec)
                    {
                        return GetRTLSupportMethod("ConvertNullableToNullableClaDecimal", astExprToReturn);
                    }
                    return new CodeCastExpression(GenerateClaCodeType(typeResultType), astExprToReturn);
                }
                return oClaInvokeNullables;
            }
			
            // A REAL-based operand paired with an object or ANY operand does not leave the method:
            // the object side is wrapped in CastObjectToReal and retagged REAL, and both sides
            // continue through the normal path as a REAL pair.
            if(IsBaseReal(eClarLeft) && IsObjectOrAny(typeRight))
            {
                oRightExpr = GetRTLSupportMethod("CastObjectToReal", oRightExpr);
                eClarRight = EClarType.REAL;
                
            }
            else if(IsBaseReal(eClarRight) && IsObjectOrAny(typeLeft))
            {
                oLeftExpr = GetRTLSupportMethod("CastObjectToReal", oLeftExpr);
                eClarLeft = EClarType.REAL;
            }
            else if(IsObjectOrAny(typeLeft) || IsObjectOrAny(typeRight))
            {
  
                CodeMethodReferenceExpression oMethodRef = new CodeMethodReferenceExpression();
                oMethodRef.TargetObject = new ClaCodeTypeReferenceExpression("Clarion.RTLSupport.ClaOperators");

                switch(eOperator)
                {
                    case EASTBinaryOperatorType.Add:
                        oMethodRef.MethodName = "ClaAdd";
                        break;
                    case EASTBinaryOperatorType.Subtract:
                        oMethodRef.MethodName = "ClaSubtract";
                        break;
                    case EASTBinaryOperatorType.Multiply:
                        oMethodRef.MethodName = "ClaMultiply";
                        break;
                    case EASTBinaryOperatorType.Divide:
                        oMethodRef.MethodName = "ClaDivide";
                        break;
                    case EASTBinaryOperatorType.Modulus:
                        oMethodRef.MethodName = "ClaModulus";
                        break;
                    default:
                        System.Diagnostics.Trace.Assert(false);
                        break;
                }

                CodeMethodInvokeExpression oInvokeExpr = new CodeMethodInvokeExpression();
                oInvokeExpr.Method = oMethodRef;
                oInvokeExpr.Parameters.Add(oLeftExpr);
                oInvokeExpr.Parameters.Add(oRightExpr);

                return oInvokeExpr;
            }

			// From here on neither operand is nullable or an object. The preprocessing must come
			// before the type switches below, so that QUEUE, GROUP, DATE, TIME and ENUM arrive as
			// CLASTRING or SIGNED.
			PreProcessArithOrComareExpr(ref oLeftExpr, ref eClarLeft);
			PreProcessArithOrComareExpr(ref oRightExpr, ref eClarRight);

            // A DECIMAL operand is wrapped in a new Clarion.ClaDecimal built from the arguments
            // -1, -1 and the value, and retagged CLADECIMAL. From then on it matches the
            // CLADECIMAL case of the switch and the decimal fixups further down.
            if (eClarLeft == EClarType.DECIMAL)
			{
                oLeftExpr = new CodeObjectCreateExpression(new ClaCodeTypeReference("Clarion.ClaDecimal"),
                    new CodePrimitiveExpression(-1), new CodePrimitiveExpression(-1), oLeftExpr);
                eClarLeft = EClarType.CLADECIMAL;
			}
            if (eClarRight == EClarType.DECIMAL)
			{
                oRightExpr = new CodeObjectCreateExpression(new ClaCodeTypeReference("Clarion.ClaDecimal"),
                    new CodePrimitiveExpression(-1), new CodePrimitiveExpression(-1), oRightExpr);
                eClarRight = EClarType.CLADECIMAL;
            }

            // When a declared picture is not a string picture, the operand is passed through
            // ClaString.Deformat with "@" prepended to the stored picture, so the formatted value
            // is read back before the arithmetic. The type tag is not changed, so the switch below
            // still selects the cast by the operand's declared storage type.
            if (typeLeft.Picture != null && !ClaString.IsStringPicture("@" + typeLeft.Picture))
            {
                CodeMethodInvokeExpression methodExpr = new CodeMethodInvokeExpression();
                methodExpr.Method = new CodeMethodReferenceExpression(
                    new ClaCodeTypeReferenceExpression("Clarion.ClaString"),
                    "Deformat");
                methodExpr.Parameters.Add(oLeftExpr);
                methodExpr.Parameters.Add(new CodePrimitiveExpression("@" + typeLeft.Picture));
                oLeftExpr = methodExpr;
            }

            if (typeRight.Picture != null && !ClaString.IsStringPicture("@" + typeRight.Picture))
            {
                CodeMethodInvokeExpression methodExpr = new CodeMethodInvokeExpression();
                methodExpr.Method = new CodeMethodReferenceExpression(
                    new ClaCodeTypeReferenceExpression("Clarion.ClaString"),
                    "Deformat");
                methodExpr.Parameters.Add(oRightExpr);
                methodExpr.Parameters.Add(new CodePrimitiveExpression("@" + typeRight.Picture));
                oRightExpr = methodExpr;
            }
            // All operator kinds except Power map one to one onto CodeDom operators. The
            // expression is filled side by side by the two switches that follow.
            CodeBinaryOperatorExpression oPropagateExpr = new CodeBinaryOperatorExpression();

            switch (eOperator)
            {
                case EASTBinaryOperatorType.Add:
                    oPropagateExpr.Operator = CodeBinaryOperatorType.Add;
                    break;
                case EASTBinaryOperatorType.Subtract:
                    oPropagateExpr.Operator = CodeBinaryOperatorType.Subtract;
                    break;
                case EASTBinaryOperatorType.Multiply:
                    oPropagateExpr.Operator = CodeBinaryOperatorType.Multiply;
                    break;
                case EASTBinaryOperatorType.Divide:
                    oPropagateExpr.Operator = CodeBinaryOperatorType.Divide;
                    break;
                case EASTBinaryOperatorType.Modulus:
                    oPropagateExpr.Operator = CodeBinaryOperatorType.Modulus;
                    break;
                default:
                    System.Diagnostics.Trace.Assert(false);
                    break;
            }

            // Sets the left side of the operator expression, casting only where C# arithmetic
            // would not accept the value as it is. BOOL becomes LONG through CastBoolToLong. SREAL
            // is widened to System.Double and tagged REAL. Every string-like type and GROUP goes
            // through CastStringToClaDecimal and is tagged CLADECIMAL. Integer, REAL and decimal
            // types pass through. For example, a STRING holding '12' plus a LONG becomes
            // CastStringToClaDecimal(s) + n, tagged CLADECIMAL plus LONG.
            switch (eClarLeft)
            {
                case EClarType.BOOL:
                    oPropagateExpr.Left = GetRTLSupportMethod("CastBoolToLong", oLeftExpr);
                    eClarLeft = EClarType.LONG;
                    break;

                case EClarType.CHAR:
                    oPropagateExpr.Left = oLeftExpr;
                    break;

                case EClarType.BYTE:
                    oPropagateExpr.Left = oLeftExpr;
                    break;

                case EClarType.SBYTE:
                    oPropagateExpr.Left = oLeftExpr;
                    break;

                case EClarType.SHORT:
                    oPropagateExpr.Left = oLeftExpr;
                    break;

                case EClarType.USHORT:
                    oPropagateExpr.Left = oLeftExpr;
                    break;

                case EClarType.SIGNED:
                    oPropagateExpr.Left = oLeftExpr;
                    break;

                case EClarType.UNSIGNED:
                    oPropagateExpr.Left = oLeftExpr;
                    break;

                case EClarType.LONG:
                    oPropagateExpr.Left = oLeftExpr;
                    break;
                
                case EClarType.ULONG:
                    oPropagateExpr.Left = oLeftExpr;
                    break;

                case EClarType.SREAL:
                    oPropagateExpr.Left = new CodeCastExpression(new ClaCodeTypeReference("System.Double"), oLeftExpr);
                    eClarLeft = EClarType.REAL;
                    break;

                case EClarType.REAL:
                case EClarType.BFLOAT4:
                case EClarType.BFLOAT8:
                    oPropagateExpr.Left = oLeftExpr;
                   break;

                case EClarType.CLADECIMAL:
                case EClarType.PDECIMAL:
                    oPropagateExpr.Left = oLeftExpr;
                    break;

                case EClarType.STRING:
                    oPropagateExpr.Left = GetRTLSupportMethod("CastStringToClaDecimal", oLeftExpr);
                    eClarLeft = EClarType.CLADECIMAL;
                    break;

                case EClarType.CLASTRING:
                case EClarType.ASTRING:
                case EClarType.CSTRING:
                case EClarType.PSTRING:
                case EClarType.BLOB:
                case EClarType.MEMO:
                    oPropagateExpr.Left = GetRTLSupportMethod("CastStringToClaDecimal", oLeftExpr);
                    eClarLeft = EClarType.CLADECIMAL;
                    break;

                // The GROUP case first flattens the group to a ClaString, the same way
                // PreProcessArithOrComareExpr does, and then converts that string to a decimal.
                case EClarType.GROUP:
                    CodeMethodInvokeExpression methodExpr = new CodeMethodInvokeExpression();
                    methodExpr.Method = new CodeMethodReferenceExpression(
                        new ClaCodeTypeReferenceExpression("Clarion.RTLGroupSupport"),
                        "CastClarion_CGroupToClarion_ClaString");
                    methodExpr.Parameters.Add(oLeftExpr);
                    oLeftExpr = methodExpr;
                    oPropagateExpr.Left = GetRTLSupportMethod("CastStringToClaDecimal", oLeftExpr);
                    eClarLeft = EClarType.CLADECIMAL;
                    break;

            }
            // Mirrors the left-side switch for the right operand, with the same casts and
            // retagging, so that both tags describe the expressions now stored in oPropagateExpr.
            switch (eClarRight)
            {
                case EClarType.BOOL:
                    oPropagateExpr.Right = GetRTLSupportMethod("CastBoolToLong", oRightExpr);
                    eClarRight = EClarType.LONG;
                    break;

                case EClarType.CHAR:
                    oPropagateExpr.Right = oRightExpr;
                    break;

                case EClarType.BYTE:
                    oPropagateExpr.Right = oRightExpr;
                    break;

                case EClarType.SBYTE:
                    oPropagateExpr.Right = oRightExpr;
                    break;

                case EClarType.SHORT:
                    oPropagateExpr.Right = oRightExpr;
                    break;

                case EClarType.USHORT:
                    oPropagateExpr.Right = oRightExpr;
                    break;

                case EClarType.SIGNED:
                    oPropagateExpr.Right = oRightExpr;
                    break;

                case EClarType.UNSIGNED:
                    oPropagateExpr.Right = oRightExpr;
                    break;

                case EClarType.LONG:
                    oPropagateExpr.Right = oRightExpr;
                    break;

                case EClarType.ULONG:
                    oPropagateExpr.Right = oRightExpr;
                    break;

                case EClarType.SREAL:
                    oPropagateExpr.Right = new CodeCastExpression(new ClaCodeTypeReference("System.Double"), oRightExpr);
                    eClarRight = EClarType.REAL;
                    break;

                case EClarType.REAL:
                case EClarType.BFLOAT4:
                case EClarType.BFLOAT8:
                    oPropagateExpr.Right = oRightExpr;
                    break;

                case EClarType.CLADECIMAL:
                case EClarType.PDECIMAL:
                    oPropagateExpr.Right = oRightExpr;
                    break;

                case EClarType.STRING:
                    oPropagateExpr.Right = GetRTLSupportMethod("CastStringToClaDecimal", oRightExpr);
                    eClarRight = EClarType.CLADECIMAL;
                    break;

                case EClarType.CLASTRING:
                case EClarType.ASTRING:
                case EClarType.CSTRING:
                case EClarType.PSTRING:
                case EClarType.BLOB:
                case EClarType.MEMO:
                    oPropagateExpr.Right = GetRTLSupportMethod("CastStringToClaDecimal", oRightExpr);
                    eClarRight = EClarType.CLADECIMAL;
                    break;

                case EClarType.GROUP:
                    CodeMethodInvokeExpression methodExpr = new CodeMethodInvokeExpression();
                    methodExpr.Method = new CodeMethodReferenceExpression(
                        new ClaCodeTypeReferenceExpression("Clarion.RTLGroupSupport"),
                        "CastClarion_CGroupToClarion_ClaString");
                    methodExpr.Parameters.Add(oRightExpr);
                    oRightExpr = methodExpr;
                    oPropagateExpr.Right = GetRTLSupportMethod("CastStringToClaDecimal", oRightExpr);
                    eClarRight = EClarType.CLADECIMAL;
                    break;

            }
            
            // Fixup REAL && CLADECIMAL
            if (IsBaseReal(eClarLeft) && IsClaDec(eClarRight))
            {
                oPropagateExpr.Right = new CodeCastExpression(new ClaCodeTypeReference("System.Double"), oPropagateExpr.Right);
                eClarRight = EClarType.REAL;
            }
            else if (IsClaDec(eClarLeft) && IsBaseReal(eClarRight))
            {
                oPropagateExpr.Left = new CodeCastExpression(new ClaCodeTypeReference("System.Double"), oPropagateExpr.Left);
                eClarLeft = EClarType.REAL;
            }
           
            // An example: LONG 7 / LONG 2. No earlier step changes either side, so both reach this
            // point as integer types and are wrapped in new Clarion.ClaDecimal(-1, -1, value). The
            // division is then done between decimals and yields 3.5 instead of the integer 3. Both
            // tags become CLADECIMAL, which keeps the ULONG check below from matching.
            if (eOperator == EASTBinaryOperatorType.Divide 
                && IsBaseLong(eClarLeft) && IsBaseLong(eClarRight))
            {
                // In Clarion, BLLLL/BLLLL = DECIMAL
                // Create the clarion decimals
                oPropagateExpr.Left = new CodeObjectCreateExpression(new ClaCodeTypeReference("Clarion.ClaDecimal"),
                    new CodePrimitiveExpression(-1), new CodePrimitiveExpression(-1), oPropagateExpr.Left);
                oPropagateExpr.Right = new CodeObjectCreateExpression(new ClaCodeTypeReference("Clarion.ClaDecimal"),
                    new CodePrimitiveExpression(-1), new CodePrimitiveExpression(-1), oPropagateExpr.Right);
                
                eClarLeft = EClarType.CLADECIMAL;
                eClarRight = EClarType.CLADECIMAL;
            }
            
            // Fixup collisions... ulong collision with signed types
            if ((eClarLeft == EClarType.ULONG)
                    && (eClarRight == EClarType.SBYTE
                    || eClarRight == EClarType.SHORT
                    || eClarRight == EClarType.SIGNED
                    || eClarRight == EClarType.LONG
                    || eClarRight == EClarType.BOOL
                    || eClarRight == EClarType.TIME
                    || eClarRight == EClarType.DATE))
            {
                oPropagateExpr.Right = new CodeCastExpression(new ClaCodeTypeReference("System.UInt64"), oPropagateExpr.Right);
            }
            else if ((eClarRight == EClarType.ULONG)
                && (eClarLeft == EClarType.SBYTE
                || eClarLeft == EClarType.SHORT
                || eClarLeft == EClarType.SIGNED
                || eClarLeft == EClarType.LONG
                || eClarLeft == EClarType.BOOL
                || eClarLeft == EClarType.TIME
                || eClarLeft == EClarType.DATE))
            {
                oPropagateExpr.Left = new CodeCastExpression(new ClaCodeTypeReference("System.UInt64"), oPropagateExpr.Left);
            }

            // Modulus never uses the native operator on this route. When a ClaDecimal meets an
            // integer type, the integer side is first turned into a ClaDecimal with
            // GetCreateClaDecimalFromExpr, so the runtime Modulus helper gets two decimals. Any
            // other pair is passed on unchanged. The operator already set on oPropagateExpr is
            // discarded.
            if (eOperator == EASTBinaryOperatorType.Modulus)
            {
                if (IsClaDec(eClarRight) && IsBaseLong(eClarLeft))
                {
                    oPropagateExpr.Left = GetCreateClaDecimalFromExpr(oPropagateExpr.Left);
                }
                else if (IsClaDec(eClarLeft) && IsBaseLong(eClarRight))
                {
                    oPropagateExpr.Right = GetCreateClaDecimalFromExpr(oPropagateExpr.Right);
                }

                return GetRTLSupportMethod("Modulus", oPropagateExpr.Left, oPropagateExpr.Right);
            }

            // Every operator except Modulus ends here as one CodeDom binary expression over the
            // converted operands. The C# compiler's usual promotion rules decide the type of the
            // result; no cast to typeResultType is added.
            return oPropagateExpr;
        }
	}
}
