/*
 * Builds CodeDOM trees for expression-factory calls named Convert, Call, New, Property,
 * MakeMemberAccess, ArrayIndex, Add and Subtract, so that a Clarion AST expression becomes a LINQ
 * expression of a wanted target type. ConvertReturnValue is the entry point: it tests the target
 * and source types in a fixed order and picks the first conversion that matches. It uses
 * CASTLambdaConverter for the base conversion of the source and ConvertExpr for the general case.
 * The reflection helpers emit typeof(...).GetField, GetMethod and GetConstructor lookups that feed
 * those factory calls, and the RTL helpers aim calls and conversions at Clarion.RTLSupport. The
 * slicing helpers turn a Clarion string slice into an optional array element access, then a method
 * call with a begin and an end index adjusted for 1-based indexing.
 */
using System;
using System.CodeDom;
using System.Linq;
using System.Text;
using ClarionCompiler.AST;

namespace ClarionCompiler.ASTCodeGenerator
{
    partial class LambdaTypeConverter
    {
        /// <summary>
        /// Order matters: each test that builds oExpr jumps to lblReturn, so earlier branches win
        /// over later ones. For example, a DELEGATE target never reaches the class or queue
        /// branches. Only the fall-through path reaches the string, ANY and QUEST post-processing
        /// near the end.
        /// </summary>
        internal static CASTLambdaConverter.ICodeLinqExpression ConvertReturnValue(CASTType typeTo, CASTExpression oFromExpr)
        {
            CASTLambdaConverter.ICodeLinqExpression oExpr = null;
            // Delegate targets go whole to ConvertDelegate, with no test on the source type.
            if (typeTo.InternalType == EClarType.DELEGATE)
            {
                oExpr = CASTLambdaConverter.ConvertDelegate(oFromExpr);
                goto lblReturn;
            }
            // A NULL literal headed for a reference or array-reference target needs no wrapping.
            // NULL headed for other targets falls through to the later branches.
            if (oFromExpr.GetExprType().InternalType == EClarType.NULL) // converting NULL
            {
                if (typeTo.IsReference || typeTo.IsArrayReference)
                {
                    oExpr = CASTLambdaConverter.Convert(oFromExpr);
                    goto lblReturn;
                }
            }

            // A byte-array target from a Clarion string, BLOB or MEMO becomes an instance call of
            // GetBytes on the converted source, with no arguments and null in the type-arguments
            // slot.
            if (typeTo.InternalType == EClarType.BYTE && typeTo.Dimensions > 0) // string to byte array conversion
            {
                if (TypeConverter.IsClaStr(oFromExpr.GetExprType().InternalType) ||
                    TypeConverter.IsBlobOrMemo(oFromExpr.GetExprType().InternalType))
                {
                    oExpr = CASTLambdaConverter.GetExprFactoryMethod("Call",
                        (CodeExpression)CASTLambdaConverter.Convert(oFromExpr), new CodePrimitiveExpression("GetBytes"),
                        new CodePrimitiveExpression(null));
                    goto lblReturn;
                }
            }

            // For array targets (any Dimensions, or System.Array itself), the source is converted
            // and gets an extra Convert to the generated CLR type only when the internal types
            // differ or when the source is an object-creation expression.
            if (typeTo.ResolvedDecl.FullName.Equals("System.Array", StringComparison.CurrentCultureIgnoreCase) ||
    typeTo.Dimensions > 0)
            {
                oExpr = CASTLambdaConverter.Convert(oFromExpr);
                if (typeTo.InternalType != oFromExpr.GetExprType().InternalType ||
                    oFromExpr is CASTObjectCreateExpr)
                {
                    oExpr = CASTLambdaConverter.GetExprFactoryMethod("Convert",
                        (CodeExpression)oExpr, new CodeTypeOfExpression(TypeConverter.GenerateClaCodeType(typeTo)));
                }
                goto lblReturn;
            }

            // Reference-to-ANY targets take the converted source as it is.
            if (typeTo.InternalType == EClarType.ANY && typeTo.IsReference)
            {
                oExpr = CASTLambdaConverter.Convert(oFromExpr);
                goto lblReturn;
            }

            // Value-type or QUEST reference targets enter only when the source is either a simple
            // reference to a value-type variable or is ANY, OBJECT or QUEST. Other sources fall
            // through to the array-element and field cases below.
            if (typeTo.IsValueType() || typeTo.InternalType == EClarType.QUEST)
            {
                if (typeTo.IsReference)
                {
                    if ((oFromExpr.GetType() == typeof(CASTSimpleReferenceExpr) &&
                         oFromExpr.GetExprType().IsValueType() ||
                         oFromExpr.GetExprType().InternalType == EClarType.ANY 
                       || oFromExpr.GetExprType().InternalType == EClarType.OBJECT 
                       || oFromExpr.GetExprType().InternalType == EClarType.QUEST))
                    {
                        // An ANY source is read through its Reference property and converted to
                        // the matching wrapper: ClaString for string kinds, otherwise the
                        // Clarion.RefWraps type that GetRefTypeName names.
                        if (TypeConverter.IsAny(oFromExpr.GetExprType()))
                        {
                            // typeTo is already a reference here, so this test fails only for a
                            // QUEST target that is not a value type, and the method then returns
                            // with oExpr still null.
                            if (!typeTo.IsValueType() || !typeTo.IsReference)
                                goto lblReturn;

                            oExpr = CASTLambdaConverter.Convert(oFromExpr);
                            string strRefClaTypeFuldName;
                            if (TypeConverter.IsClaStr(typeTo.InternalType))
                                strRefClaTypeFuldName = "Clarion.ClaString";
                            else
                                strRefClaTypeFuldName = "Clarion.RefWraps." +
                                                          TypeConverter.GetRefTypeName(typeTo.InternalType);

                            oExpr =
                                CASTLambdaConverter.GetExprFactoryMethod("Convert", 
                                    CASTLambdaConverter.GetExprFactoryMethod("Property", (CodeExpression)oExpr,
                                    new CodePrimitiveExpression("Reference"))
                                    , new CodeTypeOfExpression(new ClaCodeTypeReference(strRefClaTypeFuldName)));
                            goto lblReturn;
                        }

                        // OBJECT sources, and QUEST sources whose resolved class is not
                        // Clarion.ClaAny, are converted straight to the same wrapper type without
                        // going through Reference.
                        if (oFromExpr.GetExprType().InternalType == EClarType.OBJECT || 
                            (oFromExpr.GetExprType().InternalType == EClarType.QUEST 
							&& !((CASTClassDecl)oFromExpr.GetExprType().ResolvedElement).FullName.Equals("Clarion.ClaAny", StringComparison.CurrentCultureIgnoreCase)
							))
                        {
                            if (!typeTo.IsValueType() || !typeTo.IsReference)
                                goto lblReturn;

                            string strRefClaTypeFuldName;
                            if (TypeConverter.IsClaStr(typeTo.InternalType))
                                strRefClaTypeFuldName = "Clarion.ClaString";
                            else
                                strRefClaTypeFuldName = "Clarion.RefWraps." +
                                                          TypeConverter.GetRefTypeName(typeTo.InternalType);

                            oExpr =
                                CASTLambdaConverter.GetExprFactoryMethod("Convert",
                                    (CodeExpression)CASTLambdaConverter.Convert(oFromExpr)
                                    , new CodeTypeOfExpression(new ClaCodeTypeReference(strRefClaTypeFuldName)));
                            goto lblReturn;
                        }

                        // A source that is already a value-type reference passes through
                        // unchanged.
                        if (oFromExpr.GetExprType().IsValueType() && oFromExpr.GetExprType().IsReference)
                        {
                            if (!typeTo.IsValueType() || !typeTo.IsReference)
                                goto lblReturn;

                            oExpr = CASTLambdaConverter.Convert(oFromExpr);
                            goto lblReturn;
                        }
                        // Only a non-reference value-type source gets past these tests, and it is
                        // handed to GetRefToBaseType.
                        if (!oFromExpr.GetExprType().IsValueType() || oFromExpr.GetExprType().IsReference)
                            goto lblReturn;

                        if (!typeTo.IsValueType() || !typeTo.IsReference)
                            goto lblReturn;

                        oExpr = CASTLambdaConverter.GetRefToBaseType(oFromExpr);
                        goto lblReturn;
                    }
                }
            }

            // A reference to one element of a dimensioned variable, such as A[3] where A has one
            // dimension, goes to GetRefToArrayElem instead of copying the element.
            if (typeTo.IsValueType() && typeTo.IsReference && oFromExpr.GetExprType().IsValueType() &&
                oFromExpr.Kind == EExprKind.WithIndices && ((CASTWithIndicesExpr)oFromExpr).Expr.GetExprType().Dimensions > 0)
            {
                oExpr = CASTLambdaConverter.GetRefToArrayElem((CASTWithIndicesExpr)oFromExpr);
                goto lblReturn;
            }

            // The exact type test, rather than "is", limits this case to plain
            // CASTMemberReferenceExpr nodes that resolve to a variable declaration. Subclasses,
            // and members resolving to anything else, skip it.
            if (typeTo.IsValueType() && typeTo.IsReference && oFromExpr.GetExprType().IsValueType() &&
				oFromExpr.GetType() == typeof(CASTMemberReferenceExpr) && 
				oFromExpr.ResolvedElement.GetType() == typeof(CASTVariableDecl))
            {
                oExpr = CASTLambdaConverter.GetRefToField((CASTMemberReferenceExpr)oFromExpr);
                goto lblReturn;
            }

            if (typeTo.IsReference && oFromExpr.GetExprType().InternalType == EClarType.NULL)
            {
                oExpr = CASTLambdaConverter.Convert(oFromExpr);
                goto lblReturn;
            }

            // Class targets get a Convert to the generated class type only when the source's
            // resolved declaration has a different full name, compared ignoring case. A NULL
            // source or a source of the same class is used as is.
            if (typeTo.InternalType == EClarType.CLASS)
            {
                if (oFromExpr.GetExprType().InternalType != EClarType.NULL &&
                    !typeTo.ClassDecl.FullName.Equals(oFromExpr.GetExprType().ResolvedDecl.FullName,
                                                        StringComparison.CurrentCultureIgnoreCase))
                    oExpr = CASTLambdaConverter.GetExprFactoryMethod("Convert",
                        (CodeExpression)CASTLambdaConverter.Convert(oFromExpr)
                        , new CodeTypeOfExpression(TypeConverter.GenerateClaCodeType(typeTo)));
                else
                    oExpr = CASTLambdaConverter.Convert(oFromExpr);
                goto lblReturn;
            }

            // For queue targets, no Convert is added when the source and target name the same
            // declaration, or when the target is the general Clarion.CQueue and the source is any
            // queue.
            if (typeTo.InternalType == EClarType.QUEUE)
            {
                bool bRightQue = oFromExpr.GetExprType().ResolvedDecl.FullName.Equals(typeTo.ResolvedDecl.FullName,
                                                                StringComparison.CurrentCultureIgnoreCase);

                bool bDefNameQue = oFromExpr.GetExprType().InternalType == EClarType.QUEUE &&
                    typeTo.ResolvedDecl.FullName.Equals("Clarion.CQueue", StringComparison.CurrentCultureIgnoreCase);
                oExpr = CASTLambdaConverter.Convert(oFromExpr);
                if (!bRightQue && !bDefNameQue)
                {
                    oExpr = CASTLambdaConverter.GetExprFactoryMethod("Convert", (CodeExpression)oExpr,
                        new CodeTypeOfExpression(TypeConverter.GenerateClaCodeType(typeTo)));
                }
                goto lblReturn;
            }

            // String reference targets take a source of the same string kind unchanged. Any other
            // source goes through the static ClaString.CastingToClaString, with the target's
            // EStringKind field as the first argument and the converted source as the second.
            if (TypeConverter.IsClaStr(typeTo.InternalType) && typeTo.IsReference)
            {
                if (typeTo.InternalType == oFromExpr.GetExprType().InternalType)
                {
                    oExpr = CASTLambdaConverter.Convert(oFromExpr);
                }
                else
                {
                    oExpr = CASTLambdaConverter.GetExprFactoryMethod("Call",
                        new CodeTypeOfExpression(new ClaCodeTypeReference("Clarion.ClaString")),
                        new CodePrimitiveExpression("CastingToClaString"),
                        new CodePrimitiveExpression(null),
                        GetClaStrKindField(typeTo.InternalType),
                        (CodeExpression)CASTLambdaConverter.Convert(oFromExpr));
                }
            }
            else if (TypeConverter.IsClaStr(oFromExpr.GetExprType().InternalType) && TypeConverter.IsObjectOrAny(typeTo))
            {
                // A string source headed for OBJECT or ANY is left as is here; an ANY target is
                // still wrapped in ClaAny further down.
                oExpr = CASTLambdaConverter.Convert(oFromExpr);
            }
            else
                oExpr = ConvertExpr(typeTo, oFromExpr.GetExprType(), CASTLambdaConverter.Convert(oFromExpr),true);

            // From here on, the code post-processes whatever the branches above produced. A
            // non-reference string target whose source is NULL or of the same string kind is
            // rebuilt as new ClaString(String, EStringKind) carrying the target's kind. The
            // constructor is chosen by exactly those two parameter types.
            if (!typeTo.IsReference)
            {
                if (TypeConverter.IsClaStr(typeTo.InternalType))
                {
                    if (oFromExpr.GetExprType().InternalType == EClarType.NULL ||
                        typeTo.InternalType == oFromExpr.GetExprType().InternalType)
                    {
                        CASTLambdaConverter.CodeLinqExpression strKind = GetClaStrKindField(typeTo.InternalType);
                        oExpr = CASTLambdaConverter.GetExprFactoryMethod("New",
                            GetConstructorInfo(new ClaCodeTypeReference("Clarion.ClaString"),
                                new CodeTypeReferenceCollection {
								new ClaCodeTypeReference("System.String"),
								new ClaCodeTypeReference("Clarion.ClaString.EStringKind")}
								)
                            , (CodeExpression)oExpr, strKind);
                    }
                }
            }

            // Non-reference ANY targets wrap the result in new ClaAny(Object); reference ANY
            // targets returned earlier. A NULL source keeps its plain converted form.
            if (typeTo.InternalType == EClarType.ANY && oFromExpr.GetExprType().InternalType != EClarType.NULL)
                oExpr = CASTLambdaConverter.GetExprFactoryMethod("New",
                    GetConstructorInfo(new ClaCodeTypeReference("Clarion.ClaAny"),
                        new CodeTypeReferenceCollection { new ClaCodeTypeReference("System.Object") }),
                        (CodeExpression)oExpr);
               
            // QUEST targets from a reference source get a Convert to the system type that
            // GetSysTypeByClaType reports for the source. When it reports null, the expression is
            // left as is.
            if (typeTo.InternalType == EClarType.QUEST && oFromExpr.GetExprType().IsReference)
            {
                string strSysType = TypeConverter.GetSysTypeByClaType(oFromExpr.GetExprType().InternalType);
                if (strSysType != null)
                    oExpr = CASTLambdaConverter.GetExprFactoryMethod("Convert", (CodeExpression)oExpr
                        , new CodeTypeOfExpression(new ClaCodeTypeReference(strSysType)));
            }

     // Every early branch jumps here, so this single return hands back oExpr, which stays null if
     // no branch assigned it.
     lblReturn:
            return oExpr;
        }

        #region Methods to create standard .Net reflection stuff

        /// <summary>
        /// Builds the static-field access for the Clarion.ClaString.EStringKind member named by the
        /// ToString text of GetClaStrKind(eType). That text must match a field of the enum.
        /// </summary>
        internal static CASTLambdaConverter.CodeLinqExpression GetClaStrKindField(EClarType eType)
        {
            return GetStaticField(new ClaCodeTypeReference("Clarion.ClaString.EStringKind"),
                TypeConverter.GetClaStrKind(eType).ToString());
        }

        /// <summary>
        /// Same pattern as GetClaStrKindField, for the EDecimalKind enum under Clarion.ClaDecimal.
        /// </summary>
        internal static CASTLambdaConverter.CodeLinqExpression GetClaDecKindField(EClarType eType)
        {
            return GetStaticField(new ClaCodeTypeReference("Clarion.ClaDecimal.EDecimalKind"),
                TypeConverter.GetClaDecKind(eType).ToString());
        }

        /// <summary>
        /// The null first argument marks a static member for MakeMemberAccess. The FieldInfo comes
        /// from the emitted typeof(target).GetField(field).
        /// </summary>
        public static CASTLambdaConverter.CodeLinqExpression GetStaticField(CodeTypeReference target, string field)
        {
            return CASTLambdaConverter.GetExprFactoryMethod("MakeMemberAccess", new CodePrimitiveExpression(null),
                          new CodeMethodInvokeExpression(new CodeTypeOfExpression(target), "GetField"
                          , new CodePrimitiveExpression(field)));
        }

        /// <summary>
        /// Emits typeof(oType).GetMethod(name) with no parameter types. Reflection throws
        /// AmbiguousMatchException when the name is overloaded, so overloaded methods need
        /// GetMethodInfo instead.
        /// </summary>
        internal static CodeExpression GetUniqueMethodInfo(CodeTypeReference oType, string strMethodName)
        {
            return new CodeMethodInvokeExpression(new CodeMethodReferenceExpression(
                new CodeTypeOfExpression(oType), "GetMethod"),
              new CodePrimitiveExpression(strMethodName)
               );
        }

        /// <summary>
        /// Emits typeof(target).GetMethod(name, new Type[] { typeof(T1), ... }), so overloads are
        /// told apart by their parameter types in the order given. A null oTypes yields an empty
        /// array, which selects the parameterless overload.
        /// </summary>
        internal static CodeMethodInvokeExpression GetMethodInfo(CodeTypeReference oTargetType, string strMethodName, params CodeTypeReference[] oTypes)
        {
            CodeArrayCreateExpression oOverloadsTypesList = new CodeArrayCreateExpression(new ClaCodeTypeReference("System.Type"));

            if (oTypes != null)
                foreach (CodeTypeReference oType in oTypes)
                    oOverloadsTypesList.Initializers.Add(new CodeTypeOfExpression(oType));

            return new CodeMethodInvokeExpression(new CodeMethodReferenceExpression(
                new CodeTypeOfExpression(oTargetType), "GetMethod"),
              new CodePrimitiveExpression(strMethodName), oOverloadsTypesList
             );

        }

        /// <summary>
        /// Emits typeof(oType).GetConstructor(new Type[] { ... }). The parameter types must be
        /// listed in the constructor's own order, as in the ClaString(String, EStringKind) lookup
        /// above.
        /// </summary>
        internal static CodeMethodInvokeExpression GetConstructorInfo(CodeTypeReference oType,
            CodeTypeReferenceCollection collParamTypes)
        {
            CodeMethodInvokeExpression oExpr = new CodeMethodInvokeExpression();
            oExpr.Method = new CodeMethodReferenceExpression(new CodeTypeOfExpression(oType),
                      "GetConstructor");


            if (collParamTypes != null)
            {
                CodeArrayCreateExpression oArrExpr = new CodeArrayCreateExpression(new ClaCodeTypeReference("System.Type"));
                foreach (CodeTypeReference oParamType in collParamTypes)
                    oArrExpr.Initializers.Add(new CodeTypeOfExpression(oParamType));
                oExpr.Parameters.Add(oArrExpr);
            }
            return oExpr;
        }


        #endregion

        #region Methods to create RTL Support method call custom expressions

        /// <summary>
        /// Builds a static Call on Clarion.RTLSupport by method name, with null in the
        /// type-arguments slot, then appends each argument's expression in order. A null array adds
        /// no arguments.
        /// </summary>
        internal static CASTLambdaConverter.CodeLinqExpression GetRTLSupportMethod(string strMethodName, params
        CASTLambdaConverter.ICodeLinqExpression[] aMethodArgs)
        {
            CASTLambdaConverter.CodeLinqExpression oExpr = CASTLambdaConverter.GetExprFactoryMethod("Call",
                new CodeTypeOfExpression(new ClaCodeTypeReference("Clarion.RTLSupport")),
                new CodePrimitiveExpression(strMethodName), new CodePrimitiveExpression(null));

            if (aMethodArgs != null)
                foreach (CASTLambdaConverter.ICodeLinqExpression oArgExpr in aMethodArgs)
                    oExpr.Parameters.Add(oArgExpr.Expression);

            return oExpr;
        }

        /// <summary>
        /// Emits a Convert whose third operand is the RTLSupport method found by
        /// GetUniqueMethodInfo, so that method performs the conversion. The method therefore must
        /// not be overloaded.
        /// </summary>
        internal static CASTLambdaConverter.CodeLinqExpression GetRTLSupportConvertExpr(CASTLambdaConverter.ICodeLinqExpression
            oExprFrom, CodeTypeReference oTypeTo, string strConvertingMethodName)
        {
            return CASTLambdaConverter.GetExprFactoryMethod("Convert", oExprFrom.Expression,
                new CodeTypeOfExpression(oTypeTo),
                GetUniqueMethodInfo(new ClaCodeTypeReference("Clarion.RTLSupport"), strConvertingMethodName));
        }

        #endregion

        #region Methods to create code expressions to store items by index value

        /// <summary>
        /// Both outputs together form a half-open range [begin, end). A single index is treated as
        /// a one-character slice.
        /// </summary>
        internal static void GetIndicesForStrSlicing(CASTExpression oIndexExpr, EClarType eWithIndExprType
            , out CASTLambdaConverter.ICodeLinqExpression oIndexBegin
            , out CASTLambdaConverter.ICodeLinqExpression oIndexEnd)
        {
            // Indices are decremented only for Clarion string kinds other than PSTRING in a unit
            // compiled with Index1. Every other case keeps the positions as written and gets an
            // exclusive end one past the last index instead.
            bool bDecrementIndex = TypeConverter.IsClaStr(eWithIndExprType) &&
                eWithIndExprType != EClarType.PSTRING &&
                oIndexExpr.CompileUnit.Index1;

            if (oIndexExpr is CASTSliceExpr)
            {
                CASTSliceExpr oSliceExpr = (CASTSliceExpr)oIndexExpr;
                CASTType oTypeFrom = oSliceExpr.From.GetExprType();
                CASTType oTypeTo = oSliceExpr.To.GetExprType();
                // Both slice bounds are brought to SIGNED (Int32, as the runtime's slice methods
                // take) before any arithmetic, so Subtract and Add see the type of the constant 1.
                CASTType oTypeRight = new CASTType(EClarType.SIGNED);
                CASTLambdaConverter.ICodeLinqExpression oIndexFromVal = CASTLambdaConverter.Convert(oSliceExpr.From);
                CASTLambdaConverter.ICodeLinqExpression oIndexToVal = CASTLambdaConverter.Convert(oSliceExpr.To);
                CASTLambdaConverter.ICodeLinqExpression oIdxFrom = ConvertExpr(oTypeRight, oTypeFrom, oIndexFromVal);
                CASTLambdaConverter.ICodeLinqExpression oIdxTo = ConvertExpr(oTypeRight, oTypeTo, oIndexToVal);

                // Example: for an Index1 STRING S[2:4], begin = 2 - 1 = 1 and end = 4, covering
                // zero-based 1, 2 and 3. The same slice on a PSTRING gives begin = 2 and end = 4 +
                // 1 = 5.
                if (bDecrementIndex)
                {
                    oIndexBegin = GetDecrementedExpr(oIdxFrom.Expression);
                    oIndexEnd = oIdxTo;
                }
                else
                {
                    oIndexBegin = oIdxFrom;
                    oIndexEnd = GetIncrementedExpr(oIdxTo.Expression);
                }
            }
            else
            {
                // Example: S[3] on an Index1 STRING gives begin 2 and end 3, and the same
                // converted index expression appears in both bounds.
                CASTLambdaConverter.ICodeLinqExpression oIndexVal = CASTLambdaConverter.Convert(oIndexExpr);
                CASTLambdaConverter.ICodeLinqExpression oIndex = ConvertExpr(new CASTType(EClarType.SIGNED),
                    oIndexExpr.GetExprType(), oIndexVal);

                if (bDecrementIndex)
                {
                    oIndexBegin = GetDecrementedExpr(oIndex.Expression);
                    oIndexEnd = oIndex;
                }
                else
                {
                    oIndexBegin = oIndex;
                    oIndexEnd = GetIncrementedExpr(oIndex.Expression);
                }
            }
        } 

        /// <summary>
        /// Wraps oExpr in Subtract with Constant 1. Callers convert the operand to SIGNED or LONG
        /// first.
        /// </summary>
        internal static CASTLambdaConverter.CodeLinqExpression GetDecrementedExpr(CodeExpression oExpr)
        {
            return CASTLambdaConverter.GetExprFactoryMethod("Subtract", oExpr,
                                CASTLambdaConverter.GetExprFactoryMethod("Constant", new CodePrimitiveExpression(1)));
        }

        /// <summary>
        /// Counterpart of GetDecrementedExpr that wraps the operand in Add with Constant 1.
        /// </summary>
        internal static CASTLambdaConverter.CodeLinqExpression GetIncrementedExpr(CodeExpression oExpr)
        {
            return CASTLambdaConverter.GetExprFactoryMethod("Add", oExpr,
                                CASTLambdaConverter.GetExprFactoryMethod("Constant", new CodePrimitiveExpression(1)));
        }

        #endregion

        /// <summary>
        /// Builds target.Method(begin, end) for a sliced expression such as A[2, 3:5]. The first
        /// Dimensions entries of Indices select an array element and the next entry is the slice,
        /// so Indices must hold at least Dimensions + 1 items.
        /// </summary>
        internal static CASTLambdaConverter.CodeLinqExpression GetSlicingMethod(CASTWithIndicesExpr oWithInd, 
            string strMethodName)
        {
            int nIndices = oWithInd.Expr.GetExprType().Dimensions;
            CASTExpression[] aIndices = (CASTExpression[])oWithInd.Indices.ToArray(typeof(CASTExpression));
            CASTLambdaConverter.ICodeLinqExpression oExpr = CASTLambdaConverter.Convert(oWithInd.Expr);
            EClarType eWithIndExprType = oWithInd.Expr.GetExprType().InternalType;

            CASTLambdaConverter.ICodeLinqExpression oArrExpr;
            // A variable with no dimensions is sliced directly.
            if (nIndices == 0)
                oArrExpr = oExpr;
            else
            {
                CASTLambdaConverter.CodeLinqExpression oArrIndexExpr;
                // ArrayIndex takes the array expression, followed by one index per dimension
                // appended in the loop below.
                oArrIndexExpr = CASTLambdaConverter.GetExprFactoryMethod("ArrayIndex", oExpr.Expression);

                for (int i = 0; i < nIndices; i++)
                {
                    CASTExpression oIndexExpr = aIndices[i];
                    // Array subscripts are converted to LONG and, under Index1, lowered by 1. For
                    // example, A[2, ...] on a one-dimension array becomes ArrayIndex(A, 2 - 1).
                    CASTLambdaConverter.ICodeLinqExpression oIndex = ConvertExpr(new CASTType(EClarType.LONG),
                        oIndexExpr);

                    if (oWithInd.CompileUnit.Index1)
                        oArrIndexExpr.Parameters.Add(GetDecrementedExpr(oIndex.Expression).Expression);
                    else
                        oArrIndexExpr.Parameters.Add(oIndex.Expression);
                }
                oArrExpr = oArrIndexExpr;
            }

            // Instance call of strMethodName on the element or variable, with null in the
            // type-arguments slot. The begin and end indices are appended as its two arguments.
            CASTLambdaConverter.CodeLinqExpression oMethodCallExpr = CASTLambdaConverter.GetExprFactoryMethod("Call",
                oArrExpr.Expression, new CodePrimitiveExpression(strMethodName), new CodePrimitiveExpression(null));

            CASTLambdaConverter.ICodeLinqExpression oBeginIndex, oEndIndex;
            // aIndices[nIndices] is the entry just after the array subscripts. The base string
            // kind is passed along, so PSTRING elements keep their positions. Example: an Index1
            // STRING array A[2, 3:5] becomes ArrayIndex(A, 1) followed by Method(2, 5).
            GetIndicesForStrSlicing(aIndices[nIndices], eWithIndExprType, out oBeginIndex, out oEndIndex);

            oMethodCallExpr.Parameters.Add(oBeginIndex.Expression);
            oMethodCallExpr.Parameters.Add(oEndIndex.Expression);

            return oMethodCallExpr;
        }

    }
}
