/*
 * Helpers for building LINQ-style expression code from Clarion AST nodes. TypeEqualizing picks one
 * common EClarType for two operand types by comparing enum ordinals. It widens mixed signed and
 * unsigned pairs to a larger signed or decimal type, and returns NA for pairs it cannot unify.
 * ConvertExpr first tries to fold a source expression into a typed constant at compile time.
 * Otherwise it converts the expression through CASTLambdaConverter and the type-based overload.
 * GetClaCulture builds the expression that reads ClaCulture from Clarion.RTLSupport.
 */
using System;
using System.Text;
using ClarionCompiler.AST;
using System.CodeDom;
using Clarion;

namespace ClarionCompiler.ASTCodeGenerator
{
    static partial class LambdaTypeConverter
    {
        /// <summary>
        /// Results depend on EClarType declaration order, because comparisons such as eRight &gt;
        /// EClarType.BYTE treat a later member as wider. Reordering the enum changes the outcome of
        /// most branches. Identical inputs return at once.
        /// </summary>
        static internal EClarType TypeEqualizing(EClarType eLeft, EClarType eRight)
        {
            if (eLeft == eRight)
                return eLeft;
            switch (eLeft)
            {
                // BOOL yields to the other operand, so BOOL with LONG gives LONG.
                case EClarType.BOOL:
                        return eRight;
                case EClarType.BYTE:
                    // A later right type wins, except SBYTE: a SHORT is needed to hold both byte
                    // ranges. So BYTE with SBYTE gives SHORT, and the SBYTE case gives the same
                    // result for the reverse order.
                    if (eRight > EClarType.BYTE)
                        if (eRight == EClarType.SBYTE)
                            return EClarType.SHORT;
                        else
                            return eRight;
                    else
                        return EClarType.BYTE;
                case EClarType.SBYTE:
                    if (eRight > EClarType.SBYTE)
                        return eRight;
                    else
                        if (eRight == EClarType.BYTE)
                            return EClarType.SHORT;
                        else
                            return EClarType.SBYTE;
                case EClarType.CHAR:
                    // CHAR mixed with SHORT or SBYTE widens to SIGNED; otherwise the later type
                    // wins.
                    if (eRight > EClarType.CHAR)
                        if (eRight == EClarType.SHORT)
                            return EClarType.SIGNED;
                        else
                            return eRight;
                    else
                        if (eRight == EClarType.SBYTE)
                            return EClarType.SIGNED;
                        else
                            return EClarType.CHAR;
                case EClarType.SHORT:
                    // SHORT mixed with USHORT or CHAR widens to SIGNED.
                    if (eRight > EClarType.SHORT)
                        if (eRight == EClarType.USHORT)
                            return EClarType.SIGNED;
                        else
                            return eRight;
                    else
                        if (eRight == EClarType.CHAR)
                            return EClarType.SIGNED;
                        else
                            return EClarType.SHORT;
                case EClarType.USHORT:
                    // USHORT mixed with the signed SHORT or SBYTE widens to SIGNED; any other
                    // earlier type keeps USHORT.
                    if (eRight > EClarType.USHORT)
                        return eRight;
                    else
                        if (eRight == EClarType.SHORT || eRight == EClarType.SBYTE)
                        return EClarType.SIGNED;
                    else
                        return EClarType.USHORT;
                case EClarType.SIGNED:
                    // SIGNED with UNSIGNED widens to LONG; any type ordered at or before SIGNED
                    // keeps SIGNED.
                    if (eRight > EClarType.SIGNED)
                        if (eRight == EClarType.UNSIGNED)
                            return EClarType.LONG;
                        else
                            return eRight;
                    else
                        return eLeft;
                case EClarType.UNSIGNED:
                    // UNSIGNED mixed with SIGNED, SHORT or SBYTE widens to LONG.
                    if (eRight > EClarType.UNSIGNED)
                        return eRight;
                    else
                        if (eRight == EClarType.SIGNED || eRight == EClarType.SHORT || eRight == EClarType.SBYTE)
                        return EClarType.LONG;
                    else
                        return eLeft;
                case EClarType.LONG:
                    // LONG with ULONG cannot fit a 64-bit integer of either sign, so the result is
                    // CLADECIMAL.
                    if (eRight > EClarType.LONG)
                        if (eRight == EClarType.ULONG)
                            return EClarType.CLADECIMAL;
                        else
                            return eRight;
                    else
                        return eLeft;
                case EClarType.ULONG:
                    if (eRight > EClarType.ULONG)
                        return eRight;
                    else
                        if (eRight == EClarType.LONG || eRight == EClarType.SIGNED || eRight == EClarType.SHORT || eRight == EClarType.SBYTE)
                        return EClarType.CLADECIMAL;
                    else
                        return eLeft;
                case EClarType.SREAL:
                    if (eRight > EClarType.SREAL)
                        return eRight;
                    else
                        return eLeft;
                case EClarType.REAL:
                case EClarType.BFLOAT4:
                case EClarType.BFLOAT8:
                    // Raw ordinals decide here. A right type with ordinal above 15 wins, one below
                    // 13 yields the left type, and ordinals 13 through 15 give NA.
                    if ((byte)eRight > 15)
                        return eRight;
                    else
                        if ((byte)eRight < 13)
                        return eLeft;
                    else
                        return EClarType.NA;
                case EClarType.DECIMAL:
                        if (eRight > EClarType.DECIMAL)
                            return eRight;
                        else
                            return eLeft;
                case EClarType.CLADECIMAL:
                case EClarType.PDECIMAL:
                    // Same pattern with other bounds: ordinal above 18 wins, below 17 keeps the
                    // left type, and 17 or 18 gives NA.
                    if ((byte)eRight > 18)
                        return eRight;
                    else
                        if ((byte)eRight < 17)
                            return eLeft;
                        else
                            return EClarType.NA;
                case EClarType.STRING:
                case EClarType.ASTRING:
                case EClarType.CSTRING:
                case EClarType.PSTRING:
                case EClarType.DATE:
                case EClarType.TIME:
                case EClarType.REPORT:
                case EClarType.DETAIL:
                case EClarType.APPLICATION:
                case EClarType.WINDOW:
                case EClarType.MENUBAR:
                case EClarType.TOOLBAR:
                case EClarType.PICTURE:
                case EClarType.PROCEDURE:
                case EClarType.ARRAY:
                case EClarType.ANY:
                case EClarType.OBJECT:
                case EClarType.QUEST:
                case EClarType.GROUP:
                case EClarType.CLASS:
                case EClarType.INTERFACE:
                case EClarType.ENUM:
                case EClarType.FILE:
                case EClarType.KEY:
                case EClarType.BLOB:
                case EClarType.MEMO:
                // Text, date and time, window, container and any unlisted types have no common
                // type here and return NA.
                default:
                    return EClarType.NA;
            }
        }
        
        /// <summary>
        /// Builds a Field factory call over a Constant wrapping the Clarion.RTLSupport type
        /// reference, naming the ClaCulture member.
        /// </summary>
        static internal CASTLambdaConverter.CodeLinqExpression GetClaCulture()
        {
            return CASTLambdaConverter.GetExprFactoryMethod("Field",
               CASTLambdaConverter.GetExprFactoryMethod("Constant", new ClaCodeTypeReferenceExpression("Clarion.RTLSupport")),
                    new CodePrimitiveExpression("ClaCulture"));
        }
        static internal CASTLambdaConverter.ICodeLinqExpression ConvertExpr(CASTType typeTo, CASTExpression oExprFrom )
        {
            // Compile-time folding is attempted only when the expression carries no report data.
            if (!oExprFrom.HasReportData)
            {
                bool bCompact = CASTCodeGenerator.GetInstance().GetCompOpt().compact;
                // With the compact option on, expressions with arguments are not folded and take
                // the general conversion path below.
                if (!(bCompact && oExprFrom is CASTWithArgumentsExpr))
                {
                    object o = oExprFrom.Evaluate();
                    string s = TypeConverter.GetToTypeNameForEvalCasting(typeTo.InternalType);
                    // Folding succeeds only when evaluation gives a real value and the target type
                    // has an eval-cast name. The value is then cast by CastObjectToTypedObject and
                    // emitted as a single Constant.
                    if (o != CASTExpression.NotAValue && s != null)
                    {
                        return CASTLambdaConverter.GetExprFactoryMethod("Constant", new CodePrimitiveExpression(Clarion.RTLSupport.CastObjectToTypedObject(o, s) ));
                    }
                }
            }
            // Fallback: converts the expression tree, then converts it from its own AST type to
            // typeTo.
            return ConvertExpr(typeTo, oExprFrom.GetExprType(), CASTLambdaConverter.Convert(oExprFrom));
            
        }
        static internal CASTLambdaConverter.ICodeLinqExpression ConvertExpr(CASTType typeTo, CASTType typeFrom, CASTLambdaConverter.ICodeLinqExpression oExprFrom)
        {
            // Passes false as the fourth argument of the four-parameter overload.
            return ConvertExpr(typeTo, typeFrom, oExprFrom, false);
        }
    }
}
