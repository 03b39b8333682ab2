/*
 * Builds a CodeDOM call of the named method for a slicing expression: array indices select the
 * element first, and the next index supplies the call's from and to arguments.
 */
using ClarionCompiler.AST;
using System.CodeDom;

namespace ClarionCompiler.ASTCodeGenerator
{
    internal partial class TypeConverter
    {
        internal static System.CodeDom.CodeMethodInvokeExpression GetSlicingMethod(CASTWithIndicesExpr oWithInd, string strMethodName)
        {
            // The declared dimension count splits Indices: the first that many pick an array
            // element, and the one at that position describes the slice.
            int decls_dimensions = oWithInd.Expr.GetExprType().Dimensions;

            CASTExpression[] arrExprs = (CASTExpression[])oWithInd.Indices.ToArray(typeof(CASTExpression));
            CodeExpression expr = CASTExprConverter.Convert(oWithInd.Expr);
            EClarType baseType = oWithInd.Expr.GetExprType().InternalType;
            CodeExpression targetExpression;
            if (decls_dimensions == 0)
                targetExpression = expr;
            else
            {
                CodeIndexerExpression indexExpr = new CodeIndexerExpression();
                indexExpr.TargetObject = expr;
                for (int iDim = 0; iDim < decls_dimensions; iDim++)
                {
                    CASTExpression kid = arrExprs[iDim];
                    
                    CodeExpression argExp = ConvertExpr(new CASTType(EClarType.LONG), kid);

                    // When the compile unit sets Index1, each index is passed through
                    // GetDecrementedExpr before use.
                    if (oWithInd.CompileUnit.Index1)
                        indexExpr.Indices.Add(GetDecrementedExpr(argExp));
                    else
                        indexExpr.Indices.Add(argExp);
                }
                targetExpression = indexExpr;
            }
            CodeMethodInvokeExpression methodInvocation = new CodeMethodInvokeExpression();
            methodInvocation.Method = new CodeMethodReferenceExpression(targetExpression, strMethodName);

            CodeExpression from, to;
            // For two dimensions and indices [i, j, k], k yields from and to, and expr[i, j] is
            // the call target.
            GetIndicesForStrSlicing(arrExprs[decls_dimensions], baseType, out from, out to);
            methodInvocation.Parameters.Add(from);
            methodInvocation.Parameters.Add(to);
            return methodInvocation;
        }
    }
}
