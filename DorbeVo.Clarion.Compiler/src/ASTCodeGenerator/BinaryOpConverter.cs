/*
 * Turns each binary-operator node of the Clarion syntax tree into a CodeDom expression, with one
 * static method per operator family: overloaded operators, arithmetic, power, concatenation,
 * reference equality, value equality, comparison and logical operators. Most methods first convert
 * both operands with CASTExprConverter.Convert, adjust them by their Clarion types, then build the
 * node themselves or hand the pair to a TypeConverter helper. A recurring step replaces an operand
 * that is itself a CodeBinaryOperatorExpression with a CodeSnippetExpression of its rendered C#
 * text, so the nested operation is emitted as one unit inside the outer one. No state is kept
 * between calls.
 */
using System;
using System.CodeDom;
using ClarionCompiler.AST;

namespace ClarionCompiler.ASTCodeGenerator
{
	// Summary:
	//     Transforms binary operator expressions of the AST into CodeDom expressions
	class BinaryOpConverter
	{
		/// <summary>
		/// Needs oExpr.ResolvedElement to be a CASTProcedureDecl with at least two parameters; the
		/// first parameter's type drives how the left operand is converted, the second's the right.
		/// The result is a plain C# binary operator, so the C# compiler selects the user-defined
		/// operator from the converted operand types.
		/// </summary>
		public static CodeExpression ConvertOverloadedBinaryOperatorExpr(CASTBinaryOperatorExpr oExpr)
		{			
			CASTProcedureDecl oProcDecl = (CASTProcedureDecl)oExpr.ResolvedElement;
			CodeBinaryOperatorExpression oCodeMethInvExpr = new CodeBinaryOperatorExpression();

			CASTType oLeftExprType = oExpr.LeftExpr.GetExprType();
			CASTType oRightExprType = oExpr.RightExpr.GetExprType();

			CASTParameterDecl oLeftParameter = (CASTParameterDecl)oProcDecl.Parameters.Items[0];
			CASTParameterDecl oRightParameter = (CASTParameterDecl)oProcDecl.Parameters.Items[1];

			// If either side is nullable, both parameters are cloned before being made nullable,
			// so the shared procedure declaration is left unchanged. For example, a nullable left
			// and a plain right both get nullable parameter types, and both arguments are
			// converted to that form.
			if (oLeftExprType.IsNullable() || oRightExprType.IsNullable())
			{
				oLeftParameter = (CASTParameterDecl)oLeftParameter.Clone();
				oLeftParameter.Type = oLeftParameter.Type.MakeNullable();
				oRightParameter = (CASTParameterDecl)oRightParameter.Clone();
				oRightParameter.Type = oRightParameter.Type.MakeNullable();
			}
			
			oCodeMethInvExpr.Left = TypeConverter.ConvertArgument(oLeftParameter, oExpr.LeftExpr);
			oCodeMethInvExpr.Right = TypeConverter.ConvertArgument(oRightParameter, oExpr.RightExpr);
			// A wrapped local (one a REPORT or WINDOW uses) is cast to the parameter's type: C# finds
			// no operator of the value type through the wrapper's conversion.
			if (TypeConverter.IsWrappedReferenceExpr(oExpr.LeftExpr))
				oCodeMethInvExpr.Left = new CodeCastExpression(CASTTypeConverter.ConvertType(oLeftParameter.Type), oCodeMethInvExpr.Left);
			if (TypeConverter.IsWrappedReferenceExpr(oExpr.RightExpr))
				oCodeMethInvExpr.Right = new CodeCastExpression(CASTTypeConverter.ConvertType(oRightParameter.Type), oCodeMethInvExpr.Right);

			// Concat maps to Add just as Add does, and equality maps to identity equality, which
			// C# renders as == and !=. Any operator not listed leaves Operator at its default
			// value.
			switch (oExpr.Operator)
			{
				case EASTBinaryOperatorType.Add:
					oCodeMethInvExpr.Operator = CodeBinaryOperatorType.Add;
					break;
				case EASTBinaryOperatorType.Subtract:
					oCodeMethInvExpr.Operator = CodeBinaryOperatorType.Subtract;
					break;
				case EASTBinaryOperatorType.LogicalAnd:
					oCodeMethInvExpr.Operator = CodeBinaryOperatorType.BooleanAnd;
					break;
				case EASTBinaryOperatorType.Concat:
					oCodeMethInvExpr.Operator = CodeBinaryOperatorType.Add;
					break;
				case EASTBinaryOperatorType.Divide:
					oCodeMethInvExpr.Operator = CodeBinaryOperatorType.Divide;
					break;
				case EASTBinaryOperatorType.Equality:
					oCodeMethInvExpr.Operator = CodeBinaryOperatorType.IdentityEquality;
					break;
				case EASTBinaryOperatorType.GreaterThan:
					oCodeMethInvExpr.Operator = CodeBinaryOperatorType.GreaterThan;
					break;
				case EASTBinaryOperatorType.GreaterThanOrEqual:
					oCodeMethInvExpr.Operator = CodeBinaryOperatorType.GreaterThanOrEqual;
					break;
				case EASTBinaryOperatorType.LessThan:
					oCodeMethInvExpr.Operator = CodeBinaryOperatorType.LessThan;
					break;
				case EASTBinaryOperatorType.LessThanOrEqual:
					oCodeMethInvExpr.Operator = CodeBinaryOperatorType.LessThanOrEqual;
					break;
				case EASTBinaryOperatorType.Modulus:
					oCodeMethInvExpr.Operator = CodeBinaryOperatorType.Modulus;
					break;
				case EASTBinaryOperatorType.Multiply:
					oCodeMethInvExpr.Operator = CodeBinaryOperatorType.Multiply;
					break;
				case EASTBinaryOperatorType.InEquality:
					oCodeMethInvExpr.Operator = CodeBinaryOperatorType.IdentityInequality;
					break;
				case EASTBinaryOperatorType.LogicalOr:
					oCodeMethInvExpr.Operator = CodeBinaryOperatorType.BooleanOr;
					break;
			}
			
			return oCodeMethInvExpr;
		}

		/// <summary>
		/// Result type comes from the whole expression's type, not from either operand, so
		/// TypeConverter.ConvertArithmetic can widen or narrow the operands to fit it.
		/// </summary>
		public static CodeExpression ConvertArithmeticExpr(CASTBinaryOperatorExpr oExpr)
		{
			CodeExpression oLeftCodeExpr = CASTExprConverter.Convert(oExpr.LeftExpr);
			CodeExpression oRightCodeExpr = CASTExprConverter.Convert(oExpr.RightExpr);

			CASTElement oLeftElement = oExpr.LeftExpr.ResolvedElement;
			CASTElement oRightElement = oExpr.RightExpr.ResolvedElement;


			// Types are read from the syntax tree rather than from the CodeDom operands, so the
			// casts below do not change what ConvertArithmetic sees as the Clarion types.
			CASTType oLeftType = oExpr.LeftExpr.GetExprType();
			CASTType oRightType = oExpr.RightExpr.GetExprType();

			// Wrapped operands are cast to the system type that matches their Clarion type, so the
			// arithmetic works on the underlying value rather than on the wrapper.
			if (TypeConverter.IsWrappedReferenceExpr(oExpr.LeftExpr))
			{
				oLeftCodeExpr = new CodeCastExpression(new ClaCodeTypeReference(TypeConverter.GetSysTypeByClaType(oLeftType.InternalType)), oLeftCodeExpr);
			}
			if (TypeConverter.IsWrappedReferenceExpr(oExpr.RightExpr))
			{
				oRightCodeExpr = new CodeCastExpression(new ClaCodeTypeReference(TypeConverter.GetSysTypeByClaType(oRightType.InternalType)), oRightCodeExpr);
			}
			
			// A nested binary operation is turned into a snippet of its own C# text so it stays
			// one unit when ConvertArithmetic places it inside the new expression.
			if (oLeftCodeExpr is CodeBinaryOperatorExpression)
			{
				oLeftCodeExpr = new CodeSnippetExpression(CASTExprConverter.GetCSRepresentation(oLeftCodeExpr));
			}
			if (oRightCodeExpr is CodeBinaryOperatorExpression)
			{
				oRightCodeExpr = new CodeSnippetExpression(CASTExprConverter.GetCSRepresentation(oRightCodeExpr));
			}

			return TypeConverter.ConvertArithmetic(oLeftType, oLeftCodeExpr, oExpr.Operator, oRightType, oRightCodeExpr, oExpr.GetExprType());
		}

		/// <summary>
		/// Clarion power has no C# operator, so it becomes a method call, except when a nullable
		/// operand is involved.
		/// </summary>
		public static CodeExpression ConvertPowExpr(CASTBinaryOperatorExpr oExpr)
		{
			CodeExpression oLeftCodeExpr = CASTExprConverter.Convert(oExpr.LeftExpr);
			CodeExpression oRightCodeExpr = CASTExprConverter.Convert(oExpr.RightExpr);

			CASTType oLeftType = oExpr.LeftExpr.GetExprType();
			CASTType oRightType = oExpr.RightExpr.GetExprType();

			if (TypeConverter.IsWrappedReferenceExpr(oExpr.LeftExpr))
				oLeftCodeExpr = new CodeCastExpression(new ClaCodeTypeReference(TypeConverter.GetSysTypeByClaType(oLeftType.InternalType)), oLeftCodeExpr);
			if (TypeConverter.IsWrappedReferenceExpr(oExpr.RightExpr))
				oRightCodeExpr = new CodeCastExpression(new ClaCodeTypeReference(TypeConverter.GetSysTypeByClaType(oRightType.InternalType)), oRightCodeExpr);

			// With either side nullable, the whole operation, power operator included, is passed
			// to ConvertArithmetic instead of building the call here.
			if (TypeConverter.IsNullableType(oLeftType) || TypeConverter.IsNullableType(oRightType))
			{
				return TypeConverter.ConvertArithmetic(oLeftType, oLeftCodeExpr, oExpr.Operator, oRightType, oRightCodeExpr, oExpr.GetExprType());
			}

			CodeMethodInvokeExpression oCallExpr = new CodeMethodInvokeExpression();
			// Only the left operand's type picks the method. For example, DECIMAL ^ 2 becomes
			// Clarion.ClaDecimal.Power with a decimal base and a REAL exponent, while LONG ^ 2
			// becomes System.Math.Pow with both sides converted to REAL.
			if (TypeConverter.IsClaDec(oLeftType.InternalType) || oLeftType.InternalType == EClarType.DECIMAL)
			{
				oCallExpr.Method = new CodeMethodReferenceExpression(new ClaCodeTypeReferenceExpression("Clarion.ClaDecimal"), "Power");
				oCallExpr.Parameters.Add(TypeConverter.ConvertExpr(new CASTType(EClarType.DECIMAL), oLeftType, oLeftCodeExpr));
				oCallExpr.Parameters.Add(TypeConverter.ConvertExpr(new CASTType(EClarType.REAL), oRightType, oRightCodeExpr));
			}
			else
			{
				oCallExpr.Method = new CodeMethodReferenceExpression(new ClaCodeTypeReferenceExpression("System.Math"), "Pow");
				oCallExpr.Parameters.Add(TypeConverter.ConvertExpr(new CASTType(EClarType.REAL), oLeftType, oLeftCodeExpr));
				oCallExpr.Parameters.Add(TypeConverter.ConvertExpr(new CASTType(EClarType.REAL), oRightType, oRightCodeExpr));
			}

			return oCallExpr;
		}

		/// <summary>
		/// Both operands are converted to CSTRING first and then joined with Add, so C# string
		/// concatenation applies whatever the source types were, for example a number and a string.
		/// </summary>
		public static CodeExpression ConvertConcatExpr(CASTBinaryOperatorExpr oExpr)
		{
			CodeExpression oLeftCodeExpr = CASTExprConverter.Convert(oExpr.LeftExpr);
			CodeExpression oRightCodeExpr = CASTExprConverter.Convert(oExpr.RightExpr);

			CodeBinaryOperatorExpression oCodeAddExpr = new CodeBinaryOperatorExpression();
			oCodeAddExpr.Left = TypeConverter.ConvertExpr(new CASTType(EClarType.CSTRING), oExpr.LeftExpr.GetExprType(), oLeftCodeExpr);
			oCodeAddExpr.Right = TypeConverter.ConvertExpr(new CASTType(EClarType.CSTRING), oExpr.RightExpr.GetExprType(), oRightCodeExpr);
			oCodeAddExpr.Operator = CodeBinaryOperatorType.Add;

			// Checked after the CSTRING conversion, so it tests the converted operand, not the raw
			// one.
			if (oCodeAddExpr.Left is CodeBinaryOperatorExpression)
			{
				oCodeAddExpr.Left = new CodeSnippetExpression(CASTExprConverter.GetCSRepresentation(oCodeAddExpr.Left));
			}
			if (oCodeAddExpr.Right is CodeBinaryOperatorExpression)
			{
				oCodeAddExpr.Right = new CodeSnippetExpression(CASTExprConverter.GetCSRepresentation(oCodeAddExpr.Right));
			}

			return oCodeAddExpr;
		}

		/// <summary>
		/// Chooses between a runtime support call and a plain C# reference comparison, based on the
		/// operand types.
		/// </summary>
		public static CodeExpression ConvertRefEqualExpr(CASTBinaryOperatorExpr oExpr)
		{
			CodeExpression oLeftCodeExpr = CASTExprConverter.Convert(oExpr.LeftExpr);
			CodeExpression oRightCodeExpr = CASTExprConverter.Convert(oExpr.RightExpr);

			CASTType oLeftType = oExpr.LeftExpr.GetExprType();
			CASTType oRightType = oExpr.RightExpr.GetExprType();

			Boolean bLeftIsAny = TypeConverter.IsAny(oLeftType);
			Boolean bRightIsAny = TypeConverter.IsAny(oRightType);

			// An operand with one or more array dimensions counts as an array; if either side is
			// an array, the runtime call is not used.
			Boolean bLeftIsArray = oLeftType.Dimensions > 0;
			Boolean bRightIsArray = oRightType.Dimensions > 0;

			Boolean bLeftIsQueue = oLeftType.InternalType == EClarType.QUEUE;
			Boolean bRightIsQueue = oRightType.InternalType == EClarType.QUEUE;

			Boolean bLeftIsWrappedType = TypeConverter.IsWrappedReferenceType(oLeftType.InternalType) || TypeConverter.IsClaStr(oLeftType.InternalType)
				|| oLeftType.InternalType == EClarType.GROUP || oLeftType.InternalType == EClarType.MEMO;
			Boolean bRightIsWrappedType = TypeConverter.IsWrappedReferenceType(oRightType.InternalType) || TypeConverter.IsClaStr(oRightType.InternalType)
				|| oRightType.InternalType == EClarType.GROUP || oRightType.InternalType == EClarType.MEMO;

			Boolean bUseRefEqualMethod = (bLeftIsQueue && bRightIsAny) || (bLeftIsAny && bRightIsQueue);
			// The runtime path is taken when neither side is an array and at least one side is
			// ANY, a wrapped reference type, a Clarion string, a GROUP or a MEMO. For example,
			// GROUP against GROUP uses RefEqual, while two arrays fall to the object comparison.
			Boolean bUseRTL = !bLeftIsArray && !bRightIsArray && (bLeftIsAny || bRightIsAny || bLeftIsWrappedType || bRightIsWrappedType || bUseRefEqualMethod);
			if (bUseRTL)
			{
				// The operands converted at the start are discarded here and rebuilt from the
				// syntax tree by TypeConversionRefExpr, so RefEqual receives the forms that
				// function produces.
				oLeftCodeExpr = TypeConverter.TypeConversionRefExpr(oExpr.LeftExpr);
				oRightCodeExpr = TypeConverter.TypeConversionRefExpr(oExpr.RightExpr);
				oLeftCodeExpr = TypeConverter.GetRTLSupportMethod("RefEqual", new[] { oLeftCodeExpr, oRightCodeExpr });
			}
			else
			{
				if (oLeftCodeExpr is CodeBinaryOperatorExpression)
				{
					oLeftCodeExpr = new CodeSnippetExpression(CASTExprConverter.GetCSRepresentation(oLeftCodeExpr));
				}
				if (oRightCodeExpr is CodeBinaryOperatorExpression)
				{
					oRightCodeExpr = new CodeSnippetExpression(CASTExprConverter.GetCSRepresentation(oRightCodeExpr));
				}

				// Casting both sides to System.Object makes C# compare references and bypass any
				// == overload on the operand types.
				oLeftCodeExpr = new CodeBinaryOperatorExpression(
					new CodeCastExpression(new ClaCodeTypeReference("System.Object"), oLeftCodeExpr),
					CodeBinaryOperatorType.IdentityEquality,
					new CodeCastExpression(new ClaCodeTypeReference("System.Object"), oRightCodeExpr));
			}

			// Not-equal is built by comparing the equality result with false, for example (a == b)
			// == false. The result is first wrapped as a snippet so it is rendered as one unit.
			if (oExpr.Operator == EASTBinaryOperatorType.REF_NOT_EQUAL)
			{
				oLeftCodeExpr = new CodeBinaryOperatorExpression(
					new CodeSnippetExpression(CASTExprConverter.GetCSRepresentation(oLeftCodeExpr)),
					CodeBinaryOperatorType.IdentityEquality,
					new CodePrimitiveExpression(false));
			}
			return oLeftCodeExpr;
		}

		/// <summary>
		/// Same flow as arithmetic: cast wrapped operands to their system types, wrap nested
		/// operations as snippets, then let ConvertComparison apply the operator to the two Clarion
		/// types.
		/// </summary>
		public static CodeExpression ConvertValueEqualExpr(CASTBinaryOperatorExpr oExpr)
		{
			CodeExpression oLeftCodeExpr = CASTExprConverter.Convert(oExpr.LeftExpr);
			CodeExpression oRightCodeExpr = CASTExprConverter.Convert(oExpr.RightExpr);

			CASTType oLeftType = oExpr.LeftExpr.GetExprType();
			CASTType oRightType = oExpr.RightExpr.GetExprType();

			if (TypeConverter.IsWrappedReferenceExpr(oExpr.LeftExpr))
			{
				oLeftCodeExpr = new CodeCastExpression(new ClaCodeTypeReference(TypeConverter.GetSysTypeByClaType(oLeftType.InternalType)), oLeftCodeExpr);
			}
			if (TypeConverter.IsWrappedReferenceExpr(oExpr.RightExpr))
			{
				oRightCodeExpr = new CodeCastExpression(new ClaCodeTypeReference(TypeConverter.GetSysTypeByClaType(oRightType.InternalType)), oRightCodeExpr);
			}

			if (oLeftCodeExpr is CodeBinaryOperatorExpression)
			{
				oLeftCodeExpr = new CodeSnippetExpression(CASTExprConverter.GetCSRepresentation(oLeftCodeExpr));
			}
			if (oRightCodeExpr is CodeBinaryOperatorExpression)
			{
				oRightCodeExpr = new CodeSnippetExpression(CASTExprConverter.GetCSRepresentation(oRightCodeExpr));
			}

			oLeftCodeExpr = TypeConverter.ConvertComparison(oLeftType, oLeftCodeExpr, oExpr.Operator, oRightType, oRightCodeExpr);
			return oLeftCodeExpr;
		}

		/// <summary>
		/// Differs from value equality only in when an operand is cast. Here the cast happens when
		/// the operand resolves to a named declaration marked Referenced and its type is not a
		/// reference type.
		/// </summary>
		public static CodeExpression ConvertComparisonExpr(CASTBinaryOperatorExpr oExpr)
		{
			CodeExpression oLeftCodeExpr = CASTExprConverter.Convert(oExpr.LeftExpr);
			CodeExpression oRightCodeExpr = CASTExprConverter.Convert(oExpr.RightExpr);

			CASTElement oLeftElement = oExpr.LeftExpr.ResolvedElement;
			CASTElement oRightElement = oExpr.RightExpr.ResolvedElement;

			CASTType oLeftType = oExpr.LeftExpr.GetExprType();
			CASTType oRightType = oExpr.RightExpr.GetExprType();

			// The type is read again from the expression, which gives the same value as oLeftType,
			// and mapped to its system type for the cast.
			if (!oLeftType.IsReference && (oLeftElement is IASTNamedObjectDecl) && ((IASTNamedObjectDecl)oLeftElement).Referenced)
			{
				oLeftCodeExpr = new CodeCastExpression(new ClaCodeTypeReference(TypeConverter.GetSysTypeByClaType(oExpr.LeftExpr.GetExprType().InternalType)), oLeftCodeExpr);
			}
			if (!oRightType.IsReference && (oRightElement is IASTNamedObjectDecl) && ((IASTNamedObjectDecl)oRightElement).Referenced)
			{
				oRightCodeExpr = new CodeCastExpression(new ClaCodeTypeReference(TypeConverter.GetSysTypeByClaType(oExpr.RightExpr.GetExprType().InternalType)), oRightCodeExpr);
			}

			if (oLeftCodeExpr is CodeBinaryOperatorExpression)
			{
				oLeftCodeExpr = new CodeSnippetExpression(CASTExprConverter.GetCSRepresentation(oLeftCodeExpr));
			}
			if (oRightCodeExpr is CodeBinaryOperatorExpression)
			{
				oRightCodeExpr = new CodeSnippetExpression(CASTExprConverter.GetCSRepresentation(oRightCodeExpr));
			}

			oLeftCodeExpr = TypeConverter.ConvertComparison(oLeftType, oLeftCodeExpr, oExpr.Operator, oRightType, oRightCodeExpr);
			return oLeftCodeExpr;
		}

		/// <summary>
		/// Both operands are converted to BOOL before the operator is chosen, so CodeDom's boolean
		/// operators always receive boolean values.
		/// </summary>
		public static CodeExpression ConvertLogicalExpr(CASTBinaryOperatorExpr oExpr)
		{
			CodeBinaryOperatorExpression oCodeLogExpr = new CodeBinaryOperatorExpression();
			CodeExpression oLeftCodeExpr = TypeConverter.ConvertExpr(new CASTType(EClarType.BOOL), oExpr.LeftExpr);
			CodeExpression oRightCodeExpr = TypeConverter.ConvertExpr(new CASTType(EClarType.BOOL), oExpr.RightExpr);

			switch (oExpr.Operator)
			{
				case EASTBinaryOperatorType.LogicalAnd:
					oCodeLogExpr.Operator = CodeBinaryOperatorType.BooleanAnd;
					break;
				case EASTBinaryOperatorType.LogicalOr:
					oCodeLogExpr.Operator = CodeBinaryOperatorType.BooleanOr;
					break;
				// For two booleans, inequality gives the same result as exclusive or. For example,
				// true XOR false becomes true != false, which is true, and true XOR true becomes
				// false.
				case EASTBinaryOperatorType.ExclusiveOr:
					oCodeLogExpr.Operator = CodeBinaryOperatorType.IdentityInequality;
					break;
			}
			
			oCodeLogExpr.Left = oLeftCodeExpr;
			oCodeLogExpr.Right = oRightCodeExpr;

			// Nested logical operations become snippets so their grouping is kept once they are
			// placed under the new operator.
			if (oCodeLogExpr.Left is CodeBinaryOperatorExpression)
			{
				oCodeLogExpr.Left = new CodeSnippetExpression(CASTExprConverter.GetCSRepresentation(oCodeLogExpr.Left));
			}
			if (oCodeLogExpr.Right is CodeBinaryOperatorExpression)
			{
				oCodeLogExpr.Right = new CodeSnippetExpression(CASTExprConverter.GetCSRepresentation(oCodeLogExpr.Right));
			}

			return oCodeLogExpr;
		}
	}
}
