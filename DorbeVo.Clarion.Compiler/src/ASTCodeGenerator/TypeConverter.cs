/*
 * Converts Clarion AST expressions into CodeDOM expressions of a target type. The three-argument
 * ConvertExpr first tries to fold a constant: if the expression evaluates to a value and the
 * target type has a name for evaluation casting, it emits a typed primitive. Otherwise it converts
 * the expression, returns it unchanged when the types match, and else passes it to the
 * four-argument overload.
 */
namespace ClarionCompiler.ASTCodeGenerator
{
    using ClarionCompiler.AST;
    using System;
    using System.CodeDom;
    using Clarion;

    internal partial class TypeConverter
    {
        internal static bool HasDirectCast(CASTType from, CASTType to)
        {
            // Any target with dimensions counts as directly castable, whatever the source type.
            if (to.Dimensions > 0)
            {
                return true;
            }
            return from.HasDirectCast(to);
        }

        internal static CodeExpression ConvertExpr(CASTType typeTo, CASTExpression oExprFrom)
        {
            return ConvertExpr(typeTo, oExprFrom, false);
        }

        internal static CodeExpression ConvertExpr(CASTType typeTo, CASTExpression oExprFrom, bool bValueAssign)
        {
            CASTType type;
            object oValue;
            string strNameTo;
            // Folding is skipped for expressions with report data and, under the compact option,
            // for expressions with arguments, so those are always emitted as converted code.
            if (!oExprFrom.HasReportData && (!CASTCodeGenerator.GetInstance().GetCompOpt().compact || !(oExprFrom is CASTWithArgumentsExpr)))
            {
                oValue = oExprFrom.Evaluate();
                strNameTo = GetToTypeNameForEvalCasting(typeTo.InternalType);
                if (oValue != CASTExpression.NotAValue && strNameTo != null)
                {
                    return new CodePrimitiveExpression(RTLSupport.CastObjectToTypedObject(oValue, strNameTo));
                }
            }
            type = oExprFrom.GetExprType();
            CodeExpression oExprFrom2 = CASTExprConverter.Convert(oExprFrom);
            // Equal types need no conversion, so the converted expression is returned as is.
            if (object.Equals(typeTo, type))
            {
                return oExprFrom2;
            }
            // A wrapped local (one a REPORT or WINDOW uses) is read as its value: C# does not chain
            // the wrapper's conversion to the value type with the value type's own conversions.
            if (IsWrappedReferenceExpr(oExprFrom) && (!typeTo.IsReference || typeTo.InternalType == EClarType.STRING))
                oExprFrom2 = new CodeCastExpression(new ClaCodeTypeReference(GetSysTypeByClaType(type.InternalType)), oExprFrom2);
            return ConvertExpr(typeTo, type, oExprFrom2, bValueAssign);
        }

        internal static CodeExpression ConvertExpr(CASTType typeTo, CASTType typeFrom, CodeExpression oExprFrom)
        {
            return ConvertExpr(typeTo, typeFrom, oExprFrom, false);
        }
    }
}
