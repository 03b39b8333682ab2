/*
 * Turns a Clarion binary-operator AST node into a CodeDOM description of a LINQ expression-tree
 * factory call (CodeLinqExpression) for lambda generation; the factory names used (Add, Equal,
 * AndAlso, Convert, Call, Power, Not) match those of System.Linq.Expressions.Expression. Each
 * public static method takes a CASTBinaryOperatorExpr and first converts its two operands through
 * CASTLambdaConverter. Overloaded operators instead convert them against the parameters of the
 * resolved procedure. It then adjusts the operands with Convert wrappers or Clarion type
 * conversions and builds the call by name through GetExprFactoryMethod. Most numeric and
 * comparison coercion is left to LambdaTypeConverter. The methods share no state and can be called
 * in any order.
 */
using System;

using ClarionCompiler.AST;
using System.CodeDom;

namespace ClarionCompiler.ASTCodeGenerator
{
	/// <summary>
	/// Stateless holder of static converters, each handling one family of binary operators; the
	/// caller picks the method that matches the operator kind.
	/// </summary>
	internal class LambdaBinaryOpConverter
	{
        /// <summary>
        /// Used when the operator resolves to a user procedure: ResolvedElement must be a
        /// CASTProcedureDecl with at least two parameters, or the casts and indexing below throw.
        /// </summary>
        public static CASTLambdaConverter.CodeLinqExpression ConvertOverloadedBinaryOperatorExpr(CASTBinaryOperatorExpr oExpr)
        {
            CASTProcedureDecl resolvedProcedure = (CASTProcedureDecl)oExpr.ResolvedElement;
            // Parameter 0 governs the left operand and parameter 1 the right, so each argument is
            // coerced to the declared parameter type rather than to its own expression type.
            CASTLambdaConverter.ICodeLinqExpression leftOperand = LambdaTypeConverter.ConvertArgument((CASTParameterDecl)resolvedProcedure.Parameters.Items[0], oExpr.LeftExpr);
            CASTLambdaConverter.ICodeLinqExpression rightOperand = LambdaTypeConverter.ConvertArgument((CASTParameterDecl)resolvedProcedure.Parameters.Items[1], oExpr.RightExpr);

            string resultMethod = "";
            switch (oExpr.Operator)
            {
                case EASTBinaryOperatorType.Add:
                    resultMethod = "Add";
                    break;
                case EASTBinaryOperatorType.Subtract:
                    resultMethod = "Subtract";
                    break;
                case EASTBinaryOperatorType.LogicalAnd:
                    resultMethod = "AndAlso";
                    break;
                // Concatenation shares the "Add" factory name with addition, so both build the
                // same kind of node from the converted operands.
                case EASTBinaryOperatorType.Concat:
                    resultMethod = "Add";
                    break;
                case EASTBinaryOperatorType.Divide:
                    resultMethod = "Divide";
                    break;
                case EASTBinaryOperatorType.Equality:
                    resultMethod = "Equal";
                    break;
                case EASTBinaryOperatorType.GreaterThan:
                    resultMethod = "GreaterThan";
                    break;
                case EASTBinaryOperatorType.GreaterThanOrEqual:
                    resultMethod = "GreaterThanOrEqual";
                    break;
                case EASTBinaryOperatorType.LessThan:
                    resultMethod = "LessThan";
                    break;
                case EASTBinaryOperatorType.LessThanOrEqual:
                    resultMethod = "LessThanOrEqual";
                    break;
                case EASTBinaryOperatorType.Modulus:
                    resultMethod = "Modulo";
                    break;
                case EASTBinaryOperatorType.Multiply:
                    resultMethod = "Multiply";
                    break;
                case EASTBinaryOperatorType.InEquality:
                    resultMethod = "NotEqual";
                    break;
                case EASTBinaryOperatorType.LogicalOr:
                    resultMethod = "OrElse";
                    break;
            }

            // The factory call receives only the two converted operands, appended left then right,
            // which is the argument order the binary factory expects.
            CASTLambdaConverter.CodeLinqExpression ret = CASTLambdaConverter.GetExprFactoryMethod(resultMethod);
            ret.Parameters.Add(leftOperand.Expression);
            ret.Parameters.Add(rightOperand.Expression);
            return ret;
        }

        /// <summary>
        /// Handles arithmetic operators; operands are converted first, then unwrapped where needed,
        /// then handed with their Clarion types and the node's result type to ConvertArithmetic.
        /// </summary>
        public static CASTLambdaConverter.CodeLinqExpression ConvertArithmeticExpr(CASTBinaryOperatorExpr oExpr)
        {
            CASTLambdaConverter.ICodeLinqExpression left = CASTLambdaConverter.Convert(oExpr.LeftExpr);
            CASTLambdaConverter.ICodeLinqExpression right = CASTLambdaConverter.Convert(oExpr.RightExpr);

            CASTElement leftElement = oExpr.LeftExpr.ResolvedElement;
            CASTElement rightElement = oExpr.RightExpr.ResolvedElement;

            CASTType leftType = oExpr.LeftExpr.GetExprType();
            CASTType rightType = oExpr.RightExpr.GetExprType();

            // A wrapped-reference operand is wrapped in a Convert node to the system type that
            // GetSysTypeByClaType maps its Clarion type to, so arithmetic sees the plain value
            // type instead of the wrapper.
            if (TypeConverter.IsWrappedReferenceExpr(oExpr.LeftExpr))
            {
                left = CASTLambdaConverter.GetExprFactoryMethod(
                    "Convert",
                    left.Expression,
                    new CodeTypeOfExpression(new ClaCodeTypeReference(TypeConverter.GetSysTypeByClaType(leftType.InternalType)))
                );
            }

            if (TypeConverter.IsWrappedReferenceExpr(oExpr.RightExpr))
            {
                right = CASTLambdaConverter.GetExprFactoryMethod(
                    "Convert",
                    right.Expression,
                    new CodeTypeOfExpression(new ClaCodeTypeReference(TypeConverter.GetSysTypeByClaType(rightType.InternalType)))
                );
            }

            // The node's own GetExprType() is passed as the target type, letting ConvertArithmetic
            // coerce the result to what the expression is declared to produce.
            return LambdaTypeConverter.ConvertArithmetic(leftType, left, oExpr.Operator, rightType, right, oExpr.GetExprType());
        }

        /// <summary>
        /// Builds exponentiation; a Power node carries base, exponent and the MethodInfo of the
        /// routine that computes it, in that order.
        /// </summary>
        public static CASTLambdaConverter.CodeLinqExpression ConvertPowExpr(CASTBinaryOperatorExpr oExpr)
        {
            CASTLambdaConverter.ICodeLinqExpression left = CASTLambdaConverter.Convert(oExpr.LeftExpr);
            CASTLambdaConverter.ICodeLinqExpression right = CASTLambdaConverter.Convert(oExpr.RightExpr);
            CASTType leftType = oExpr.LeftExpr.GetExprType();
            CASTType rightType = oExpr.RightExpr.GetExprType();

            // If either side is nullable the Power path below is skipped entirely and the general
            // arithmetic converter handles the operator like any other.
            if (TypeConverter.IsNullableType(leftType) || TypeConverter.IsNullableType(rightType))
            {
                return LambdaTypeConverter.ConvertArithmetic(leftType, left, oExpr.Operator, rightType, right, oExpr.GetExprType());
            }

            // Parameters are added after creation, so the order of the three Add calls in each
            // branch fixes base, exponent, method.
            CASTLambdaConverter.CodeLinqExpression ret = CASTLambdaConverter.GetExprFactoryMethod("Power");
            // Decimal bases convert the base to LONG and the exponent to BYTE and use
            // Clarion.ClaDecimal.Power. Other bases convert both operands to REAL and use
            // System.Math.Pow.
            if (TypeConverter.IsClaDec(leftType.InternalType) || leftType.InternalType == EClarType.DECIMAL)
            {
                // The decimal branch is taken for any ClaDec type as well as the plain DECIMAL
                // type.
                ret.Parameters.Add(LambdaTypeConverter.ConvertExpr(new CASTType(EClarType.LONG), leftType, left).Expression);
                ret.Parameters.Add(LambdaTypeConverter.ConvertExpr(new CASTType(EClarType.BYTE), rightType, right).Expression);
                // GetUniqueMethodInfo is given only a type and a name, with no parameter types,
                // unlike the GetMethodInfo call used for String.Concat.
                ret.Parameters.Add(LambdaTypeConverter.GetUniqueMethodInfo(new ClaCodeTypeReference("Clarion.ClaDecimal"), "Power"));
            }
            else
            {
                ret.Parameters.Add(LambdaTypeConverter.ConvertExpr(new CASTType(EClarType.REAL), leftType, left).Expression);
                ret.Parameters.Add(LambdaTypeConverter.ConvertExpr(new CASTType(EClarType.REAL), rightType, right).Expression);
                ret.Parameters.Add(LambdaTypeConverter.GetUniqueMethodInfo(new ClaCodeTypeReference("System.Math"), "Pow"));
            }

            return ret;
        }

        /// <summary>
        /// Builds a static call to String.Concat(string, string); the MethodInfo goes in at
        /// creation and the two string arguments are appended afterwards.
        /// </summary>
        public static CASTLambdaConverter.CodeLinqExpression ConvertConcatExpr(CASTBinaryOperatorExpr oExpr)
        {
            CASTLambdaConverter.ICodeLinqExpression left = CASTLambdaConverter.Convert(oExpr.LeftExpr);
            CASTLambdaConverter.ICodeLinqExpression right = CASTLambdaConverter.Convert(oExpr.RightExpr);

            CASTLambdaConverter.CodeLinqExpression ret = CASTLambdaConverter.GetExprFactoryMethod(
                "Call",
                LambdaTypeConverter.GetMethodInfo(new ClaCodeTypeReference("System.String"), "Concat", new ClaCodeTypeReference("System.String"), new ClaCodeTypeReference("System.String"))
            );
            // Both operands are coerced to STRING from their own expression types; for example a
            // LONG left operand and a STRING right operand become Concat(convert(left), right).
            ret.Parameters.Add(LambdaTypeConverter.ConvertExpr(new CASTType(EClarType.STRING), oExpr.LeftExpr.GetExprType(), left).Expression);
            ret.Parameters.Add(LambdaTypeConverter.ConvertExpr(new CASTType(EClarType.STRING), oExpr.RightExpr.GetExprType(), right).Expression);
            return ret;
        }

        /// <summary>
        /// Handles reference equality and REF_NOT_EQUAL by choosing between a runtime-helper
        /// comparison and a plain Equal node.
        /// </summary>
        public static CASTLambdaConverter.CodeLinqExpression ConvertRefEqualExpr(CASTBinaryOperatorExpr oExpr)
        {
            CASTLambdaConverter.CodeLinqExpression ret;
            CASTLambdaConverter.ICodeLinqExpression left = CASTLambdaConverter.Convert(oExpr.LeftExpr);
            CASTLambdaConverter.ICodeLinqExpression right = CASTLambdaConverter.Convert(oExpr.RightExpr);
            CASTType leftType = oExpr.LeftExpr.GetExprType();
            CASTType rightType = oExpr.RightExpr.GetExprType();

            bool leftIsAny = TypeConverter.IsAny(leftType);
            bool rightIsAny = TypeConverter.IsAny(rightType);
            bool leftIsArray = leftType.Dimensions > 0;
            bool rightIsArray = rightType.Dimensions > 0;
            bool leftIsQueue = leftType.InternalType == EClarType.QUEUE;
            bool rightIsQueue = rightType.InternalType == EClarType.QUEUE;
            // Wrapped reference types, ClaStr types, GROUP and MEMO are all counted as
            // reference-like for this test.
            bool leftIsRefType = TypeConverter.IsWrappedReferenceType(leftType.InternalType) ||
                TypeConverter.IsClaStr(leftType.InternalType) || leftType.InternalType == EClarType.GROUP || leftType.InternalType == EClarType.MEMO;
            bool rightIsRefType = TypeConverter.IsWrappedReferenceType(rightType.InternalType) ||
                TypeConverter.IsClaStr(rightType.InternalType) || rightType.InternalType == EClarType.GROUP || rightType.InternalType == EClarType.MEMO;
            bool anyQueue = (leftIsQueue && rightIsAny) || (leftIsAny && rightIsQueue);

            // The helper path is used only when neither operand has array dimensions and at least
            // one side is ANY, reference-like, or a QUEUE paired with ANY; an array on either side
            // always falls to the plain Equal below.
            if (!leftIsArray && !rightIsArray && (leftIsAny || rightIsAny || leftIsRefType || rightIsRefType || anyQueue))
            {
                // The operands converted at the top are discarded on this path and rebuilt with
                // TypeConversionRefExpr, so RefEqual receives reference forms rather than values.
                left = LambdaTypeConverter.TypeConversionRefExpr(oExpr.LeftExpr);
                right = LambdaTypeConverter.TypeConversionRefExpr(oExpr.RightExpr);
                // The four-argument Equal passes false for liftToNull and
                // Clarion.RTLSupport.RefEqual as the comparison method, so equality is decided by
                // that runtime routine.
                ret = CASTLambdaConverter.GetExprFactoryMethod(
                    "Equal",
                    left.Expression,
                    right.Expression,
                    new CodePrimitiveExpression(false),
                    LambdaTypeConverter.GetUniqueMethodInfo(
                    new ClaCodeTypeReference("Clarion.RTLSupport"),
                    "RefEqual"
                    ));
            }
            else
            {
                ret = CASTLambdaConverter.GetExprFactoryMethod(
                    "Equal",
                    left.Expression,
                    right.Expression
                    );
            }

            // Inequality is built by wrapping the finished equality node in Not; any other
            // operator leaves the equality node as the result.
            if (oExpr.Operator == EASTBinaryOperatorType.REF_NOT_EQUAL)
            {
                ret = CASTLambdaConverter.GetExprFactoryMethod(
                    "Not",
                    ret
                    );
            }
            return ret;
        }

        /// <summary>
        /// Value equality path: operands are unwrapped exactly as in ConvertArithmeticExpr, then
        /// the operator is passed unchanged to ConvertComparison, which decides the comparison
        /// node.
        /// </summary>
        public static CASTLambdaConverter.CodeLinqExpression ConvertValueEqualExpr(CASTBinaryOperatorExpr oExpr)
        {
            CASTLambdaConverter.CodeLinqExpression ret;
            CASTLambdaConverter.ICodeLinqExpression left = CASTLambdaConverter.Convert(oExpr.LeftExpr);
            CASTLambdaConverter.ICodeLinqExpression right = CASTLambdaConverter.Convert(oExpr.RightExpr);
            CASTType leftType = oExpr.LeftExpr.GetExprType();
            CASTType rightType = oExpr.RightExpr.GetExprType();

            // Only operands that TypeConverter reports as wrapped-reference expressions get a
            // Convert to their mapped system type; others pass through as converted.
            if (TypeConverter.IsWrappedReferenceExpr(oExpr.LeftExpr))
            {
                left = CASTLambdaConverter.GetExprFactoryMethod(
                    "Convert",
                    left.Expression,
                    new CodeTypeOfExpression(new ClaCodeTypeReference(TypeConverter.GetSysTypeByClaType(leftType.InternalType)))
                );
            }

            if (TypeConverter.IsWrappedReferenceExpr(oExpr.RightExpr))
            {
                right = CASTLambdaConverter.GetExprFactoryMethod(
                "Convert",
                right.Expression,
                new CodeTypeOfExpression(new ClaCodeTypeReference(TypeConverter.GetSysTypeByClaType(rightType.InternalType)))
                );
            }

            ret = LambdaTypeConverter.ConvertComparison(leftType, left, oExpr.Operator, rightType, right);

            return ret;
        }

        /// <summary>
        /// Relational comparisons; unlike the value-equality path, unwrapping here is decided from
        /// the resolved declaration instead of IsWrappedReferenceExpr.
        /// </summary>
        public static CASTLambdaConverter.CodeLinqExpression ConvertComparisonExpr(CASTBinaryOperatorExpr oExpr)
        {
            CASTLambdaConverter.CodeLinqExpression ret;
            CASTLambdaConverter.ICodeLinqExpression left = CASTLambdaConverter.Convert(oExpr.LeftExpr);
            CASTLambdaConverter.ICodeLinqExpression right = CASTLambdaConverter.Convert(oExpr.RightExpr);

            CASTElement leftElement = oExpr.LeftExpr.ResolvedElement;
            CASTElement rightElement = oExpr.RightExpr.ResolvedElement;

            CASTType leftType = oExpr.LeftExpr.GetExprType();
            CASTType rightType = oExpr.RightExpr.GetExprType();

            // An operand is wrapped in Convert only when its type is not a reference and it
            // resolves to a named object declaration marked Referenced; a variable whose type is
            // already a reference keeps its converted form.
            if (!leftType.IsReference && leftElement is IASTNamedObjectDecl && ((IASTNamedObjectDecl)leftElement).Referenced)
            {
                left = CASTLambdaConverter.GetExprFactoryMethod(
                    "Convert",
                    left.Expression,
                    new CodeTypeOfExpression(new ClaCodeTypeReference(TypeConverter.GetSysTypeByClaType(oExpr.LeftExpr.GetExprType().InternalType)))
                );
            }

            if (!rightType.IsReference && rightElement is IASTNamedObjectDecl && ((IASTNamedObjectDecl)rightElement).Referenced)
            {
                right = CASTLambdaConverter.GetExprFactoryMethod(
                    "Convert",
                    right.Expression,
                    new CodeTypeOfExpression(new ClaCodeTypeReference(TypeConverter.GetSysTypeByClaType(oExpr.RightExpr.GetExprType().InternalType)))
                );
            }

            // Both operand types are passed with the possibly wrapped operands, so
            // ConvertComparison can still coerce mismatched Clarion types.
            ret = LambdaTypeConverter.ConvertComparison(leftType, left, oExpr.Operator, rightType, right);

            return ret;
        }

        /// <summary>
        /// Logical operators: both operands are coerced to BOOL before the node is built, because
        /// AndAlso, OrElse and ExclusiveOr need boolean operands.
        /// </summary>
        public static CASTLambdaConverter.CodeLinqExpression ConvertLogicalExpr(CASTBinaryOperatorExpr oExpr)
        {
            CASTLambdaConverter.CodeLinqExpression ret;
            CASTLambdaConverter.ICodeLinqExpression left = CASTLambdaConverter.Convert(oExpr.LeftExpr);
            CASTLambdaConverter.ICodeLinqExpression right = CASTLambdaConverter.Convert(oExpr.RightExpr);
            left = LambdaTypeConverter.ConvertExpr(new CASTType(EClarType.BOOL), oExpr.LeftExpr.GetExprType(), left);
            right = LambdaTypeConverter.ConvertExpr(new CASTType(EClarType.BOOL), oExpr.RightExpr.GetExprType(), right);

            string funcName = null;
            switch (oExpr.Operator)
            {
                // AndAlso and OrElse map to short-circuit nodes, so the right operand is evaluated
                // only when needed; ExclusiveOr always evaluates both.
                case EASTBinaryOperatorType.LogicalAnd:
                    funcName = "AndAlso";
                    break;
                case EASTBinaryOperatorType.LogicalOr:
                    funcName = "OrElse";
                    break;
                case EASTBinaryOperatorType.ExclusiveOr:
                    funcName = "ExclusiveOr";
                    break;
            }
            // The chosen factory receives the two BOOL-converted operands in left, right order.
            ret = CASTLambdaConverter.GetExprFactoryMethod(
                    funcName,
                    left.Expression,
                    right.Expression
                );

            return ret;
        }
    }
}
