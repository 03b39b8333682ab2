/*
 * Builds CodeDom trees that describe calls to LINQ expression factory methods for comparisons and
 * arithmetic during lambda conversion. The cast helpers wrap an operand in a Condition or a
 * System.Convert call, so both sides of a comparison can share a numeric type. The string
 * comparison helpers pass both operand expressions unchanged to the matching binary factory
 * method. PreProcessArithOrComareExpr normalizes an operand and its Clarion type before conversion
 * and updates both through ref parameters.
 */
namespace ClarionCompiler.ASTCodeGenerator
{
	using System;
	using System.Collections.Generic;
	using System.CodeDom;
	using ClarionCompiler.AST;
	using Clarion;
	using static CASTLambdaConverter;

	using VarInfoMapType = System.Collections.Generic.Dictionary<string, System.CodeDom.CodeTypeReference>;

	internal partial class LambdaTypeConverter
	{
		/// <summary>
		/// Turns a boolean expression into Condition(expr, 1L, 0L), so true becomes Int64 1 and
		/// false becomes 0, with each constant explicitly typed as System.Int64.
		/// </summary>
		private static CodeLinqExpression ConvertComparisonCastBoolToLong(ICodeLinqExpression oExpr)
		{
			return
				GetExprFactoryMethod("Condition", (CodeExpression)oExpr,
				GetExprFactoryMethod("Constant", new CodePrimitiveExpression(1L), new CodeTypeOfExpression(new ClaCodeTypeReference("System.Int64"))),
				GetExprFactoryMethod("Constant", new CodePrimitiveExpression(0L), new CodeTypeOfExpression(new ClaCodeTypeReference("System.Int64")))
		   );
		}

		private static CodeLinqExpression ConvertComparisonCastToLong(ICodeLinqExpression oExpr, CodeTypeReference oTypeFrom)
		{
			// Looks up the System.Convert.ToInt64 overload whose parameter is oTypeFrom and wraps
			// the operand in a Call to it, so the result is Int64 whatever the source type.
			return GetExprFactoryMethod("Call", GetMethodInfo(
			   new ClaCodeTypeReference("System.Convert"),
			   "ToInt64",
			   oTypeFrom),
			   oExpr.Expression);
		}

		private static CodeLinqExpression ConvertComparisonCastToReal(ICodeLinqExpression oExpr, CodeTypeReference oTypeFrom)
		{
			return GetExprFactoryMethod("Call", GetMethodInfo(
			   new ClaCodeTypeReference("System.Convert"),
			   "ToDouble",
			   oTypeFrom),
			   oExpr.Expression);
		}

		private static CodeLinqExpression ConvertComparisonCastToDecimal(ICodeLinqExpression oExpr, CodeTypeReference oTypeFrom)
		{
			// Same shape again, resolving Convert.ToDecimal for oTypeFrom.
			return GetExprFactoryMethod("Call", GetMethodInfo(
			   new ClaCodeTypeReference("System.Convert"),
			   "ToDecimal",
			   oTypeFrom),
			   oExpr.Expression);
		}

		private static CodeLinqExpression ConvertComparisonStringEqual(ICodeLinqExpression oLeftExpr, ICodeLinqExpression oRightExpr)
		{
			// No conversion is added here or in the other string helpers, so both operand
			// expressions must already have types the factory method accepts.
			return GetExprFactoryMethod("Equal", oLeftExpr.Expression, oRightExpr.Expression);
		}

		private static CodeLinqExpression ConvertComparisonStringNotEqual(ICodeLinqExpression oLeftExpr, ICodeLinqExpression oRightExpr)
		{
			return GetExprFactoryMethod("NotEqual", oLeftExpr.Expression, oRightExpr.Expression);
		}

		private static CodeLinqExpression ConvertComparisonStringLessThan(ICodeLinqExpression oLeftExpr, ICodeLinqExpression oRightExpr)
		{
			return GetExprFactoryMethod("LessThan", oLeftExpr.Expression, oRightExpr.Expression);
		}

		private static CodeLinqExpression ConvertComparisonStringLessThanOrEqual(ICodeLinqExpression oLeftExpr, ICodeLinqExpression oRightExpr)
		{
			return GetExprFactoryMethod("LessThanOrEqual", oLeftExpr.Expression, oRightExpr.Expression);
		}

		private static CodeLinqExpression ConvertComparisonStringGreaterThan(ICodeLinqExpression oLeftExpr, ICodeLinqExpression oRightExpr)
		{
			return GetExprFactoryMethod("GreaterThan", oLeftExpr.Expression, oRightExpr.Expression);
		}

		private static CodeLinqExpression ConvertComparisonStringGreaterThanOrEqual(ICodeLinqExpression oLeftExpr, ICodeLinqExpression oRightExpr)
		{
			return GetExprFactoryMethod("GreaterThanOrEqual", oLeftExpr.Expression, oRightExpr.Expression);
		}

		internal static void PreProcessArithOrComareExpr(ref ICodeLinqExpression oExpr, ref EClarType eType)
		{
			// The checks fall through in order: a QUEUE becomes a GROUP, and that GROUP then
			// becomes a CLASTRING, so a queue operand ends up as a string in one call.
			if (eType == EClarType.QUEUE)
			{
				// Calls __GetRecord on the queue and converts the result to CGroup, so the group
				// step below can handle it.
				CodeLinqExpression oCodeExpr = GetExprFactoryMethod("Call", oExpr.Expression, new CodePrimitiveExpression("__GetRecord"), new CodePrimitiveExpression(null));
				oExpr = GetExprFactoryMethod("Convert", oCodeExpr, new CodeTypeOfExpression(new ClaCodeTypeReference("Clarion.CGroup")));
				eType = EClarType.GROUP;
			}
			if (eType == EClarType.GROUP)
			{
				CodeLinqExpression oCodeExpr = GetExprFactoryMethod("Call", new CodeTypeOfExpression(new ClaCodeTypeReference("Clarion.RTLGroupSupport")), new CodePrimitiveExpression("CastClarion_CGroupToClarion_ClaString"), new CodePrimitiveExpression(null));
				// The operand is added as the argument only after the static call on
				// RTLGroupSupport has been created.
				oCodeExpr.Parameters.Add(oExpr.Expression);
				oExpr = oCodeExpr;
				eType = EClarType.CLASTRING;
			}

			if (eType == EClarType.DATE || eType == EClarType.TIME || eType == EClarType.ENUM)
			{
				// DATE, TIME and ENUM operands are converted to Int32 and then reported as SIGNED.
				oExpr = GetExprFactoryMethod("Convert", oExpr.Expression, new CodeTypeOfExpression(new ClaCodeTypeReference("System.Int32")));
				eType = EClarType.SIGNED;
			}
		}

		internal static CodeLinqExpression ConvertArithmetic(CASTType typeLeft, ICodeLinqExpression oLeftExpr, EASTBinaryOperatorType eOperator, CASTType typeRight, ICodeLinqExpression oRightExpr, CASTType oResultType)
		{
			// Forwards to the overload that takes a flag, set from whether TypeConverter.IsClaDec
			// reports the result's InternalType as a Clarion decimal.
			return ConvertArithmetic(typeLeft, oLeftExpr, eOperator, typeRight, oRightExpr, TypeConverter.IsClaDec(oResultType.InternalType), oResultType);
		}

	}
}
