/*
 * Translates resolved Clarion AST expression nodes into System.CodeDom expressions for the C#
 * generator. Convert dispatches on the node kind to one converter per kind, and the converters
 * call back into Convert for subexpressions while leaning on TypeConverter and BinaryOpConverter
 * for value conversions and operators. Name references become field, variable, argument or type
 * references by walking the ParentObject chain to the nearest procedure, routine, class, lambda,
 * module or namespace, and outer procedure variables are reached through "__This.__Parent" paths.
 * Init lists and non-delegate lambdas emit helper statements into the static
 * m_collParentStatements, so callers must point it at the statement list that precedes the
 * expression before converting. The helpers at the end build reference-wrapper objects (getter and
 * setter delegates plus offsets) for passing variables, fields and array elements by reference.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.IO;
using System.CodeDom;
using System.CodeDom.Compiler;
using Microsoft.CSharp;
using ClarionCompiler.AST;

namespace ClarionCompiler.ASTCodeGenerator
{
    /// <summary>
    /// All members are static, and m_collParentStatements is the only mutable state. Each converter
    /// returns a new CodeDom tree and does not change the AST it reads.
    /// </summary>
    internal class CASTExprConverter
    {
        #region constants

        /// <summary>
        /// Namespace and type names of runtime support classes, used as prefixes when building
        /// fully qualified type references such as Clarion.RTLProcs.Name or
        /// Clarion.RefWraps.WrapperName.
        /// </summary>
        public const string m_strClarion    = "Clarion";
        public const string m_strClarion_RTLSupport = "Clarion.RTLSupport";
        public const string m_strClarion_RTLProcs = "Clarion.RTLProcs";
        public const string m_strClarion_RefWraps = "Clarion.RefWraps";
        public const string m_strClarion_RTLGroupSupport = "Clarion.RTLGroupSupport";
        public const string m_strClarion_RTLSupport_ClaOperators = "Clarion.RTLSupport.ClaOperators" ;
        public const string m_strGetRecordQueue     = "__GetRecord";
        private const string m_strInitListTempVarPrefix = "__CLA_InitListTempVar_";

        #endregion constants

        #region data

        /// <summary>
        /// Statement list into which conversions insert statements that must run before the
        /// expression being built: ConvertObjectCreateExpr adds temporary-variable declarations and
        /// Add calls here, and ConvertLambdaExpr hands it to CASTLambdaConverter. It starts out
        /// null, and the init-list code adds to it without a check, so it must be set before such
        /// expressions are converted.
        /// </summary>
        internal static CodeStatementCollection m_collParentStatements = null;

        #endregion

        #region Converters

        /// <summary>
        /// Central entry point: picks the converter that matches the node kind and returns its
        /// CodeDom expression. Kinds not listed in the switch yield null, so callers that can meet
        /// other kinds need to handle a null result.
        /// </summary>
        internal static CodeExpression Convert(CASTExpression oExpr)
        {
            // Nodes that carry report data are emitted as a string literal of their resolved
            // primitive value, whatever their kind; the resolved element must be a
            // CASTPrimitiveExpr or the cast throws.
            if (oExpr.HasReportData)
            {
                string strExpr = ((CASTPrimitiveExpr)oExpr.ResolvedElement).Value.ToString();
                return new CodePrimitiveExpression(strExpr);
            }

            // Each case casts the node to the AST class that matches its kind, so a node whose
            // Kind and runtime class disagree throws InvalidCastException here.
            switch (oExpr.Kind)
            {
                case EExprKind.Primitive:
                    return ConvertPrimitiveExpr((CASTPrimitiveExpr)oExpr);
                case EExprKind.UnaryOperator:
                    return ConvertUnaryOperatorExpr((CASTUnaryOperatorExpr)oExpr);
                case EExprKind.BinaryOperator:
                    return ConvertBinaryOperatorExpr((CASTBinaryOperatorExpr)oExpr);
                case EExprKind.New:
                    return ConvertObjectCreateExpr((CASTObjectCreateExpr)oExpr);
                case EExprKind.SimpleReference:
                    return ConvertSimpleReferenceExpr((CASTSimpleReferenceExpr)oExpr);
                case EExprKind.Self:
                    return ConvertSelfReferenceExpr((CASTSelfReferenceExpr)oExpr);
                case EExprKind.Parent:
                    return ConvertParentReferenceExpr((CASTParentReferenceExpr)oExpr);
                case EExprKind.MemberReference:
                    return ConvertMemberReferenceExpr((CASTMemberReferenceExpr)oExpr);
                case EExprKind.WithArguments:
                    return ConvertWithArgumentsExpr((CASTWithArgumentsExpr)oExpr);
                case EExprKind.WithIndices:
                    return ConvertWithIndicesExpr((CASTWithIndicesExpr)oExpr);
                case EExprKind.Is:
                    return ConvertIsExpr((CASTIsExpr)oExpr);
                case EExprKind.Convert:
                    return ConvertConvertExpr((CASTConvertExpr)oExpr);
                case EExprKind.TypeOf:
                    return ConvertTypeOfExpr((CASTTypeOfExpr)oExpr);
                case EExprKind.Default:
                    return ConvertDefaultExpr((CASTDefaultExpr)oExpr);
                case EExprKind.Lambda:
                    return ConvertLambdaExpr((CASTLambdaExpr)oExpr);
            }

            return null;
        }

        /// <summary>
        /// Emits a literal for a constant. Pictures, ClaDecimal values, negative numbers and
        /// unsigned integers each need special text; anything else is passed to
        /// CodePrimitiveExpression as is.
        /// </summary>
        internal static CodeExpression ConvertPrimitiveExpr(CASTPrimitiveExpr oExpr)
        {
            object oPrimitiveValue = oExpr.Value;

            // Exact type match, so only values whose runtime type is CObjectPicture itself take
            // the picture path; the picture text is prefixed with "@", so a Value of "s20" becomes
            // "@s20".
            if (oPrimitiveValue.GetType() == typeof(Clarion.CObjectPicture))
            {
                bool bInsideControlContainerDecl = false;
                CASTElement oParent = oExpr.ParentObject;

                // Climbs the ancestor chain to find out whether the picture sits inside a control
                // container declaration; the walk ends at the first match or at the root, whose
                // ParentObject is null.
                while (oParent != null)
                {
                    if (oParent is CASTControlContainerDecl)
                    {
                        bInsideControlContainerDecl = true;
                        break;
                    }

                    oParent = oParent.ParentObject;
                }

                if (bInsideControlContainerDecl)
                {
                    // Inside a control container the picture is emitted as new
                    // Clarion.CObjectPicture("@..."), an object rather than a bare string.
                    ClaCodeTypeReference oCodeTypeRef = new ClaCodeTypeReference("Clarion.CObjectPicture");
                    CodeObjectCreateExpression oObjectCreateExpr = new CodeObjectCreateExpression(oCodeTypeRef, new CodePrimitiveExpression("@" + ((Clarion.CObjectPicture)oPrimitiveValue).Value));

                    return oObjectCreateExpr;
                }
                else
                {
                    // Outside control containers the picture stays a plain string literal with the
                    // "@" prefix.
                    return new CodePrimitiveExpression("@" + ((Clarion.CObjectPicture)oPrimitiveValue).Value);
                }
            }
            else if (oPrimitiveValue is Clarion.ClaDecimal)
            {
                // The decimal is handed over as its string text, so its digits reach the
                // ClaDecimal constructor without passing through a binary floating-point value.
                return TypeConverter.GetCreateClaDecimalFromExpr(new CodePrimitiveExpression(oPrimitiveValue.ToString()));
            }
            else if ((oPrimitiveValue is long ||
                      oPrimitiveValue is int ||
                      oPrimitiveValue is short ||
                      oPrimitiveValue is sbyte) && System.Convert.ToInt64(oPrimitiveValue) < 0 ||
                     (oPrimitiveValue is double ||
                      oPrimitiveValue is float) && System.Convert.ToDouble(oPrimitiveValue) < 0 ||
                     oPrimitiveValue is decimal && (decimal)oPrimitiveValue < 0)
            {
                // Negative signed numbers are emitted as a parenthesized snippet, so the sign
                // stays grouped with its literal when the text lands after another operator, e.g.
                // x - (-5) rather than x - -5.
                return new CodeSnippetExpression("(" + oPrimitiveValue.ToString() + ")");
            }
            else if (oPrimitiveValue is UInt64)
            {
                 // Unsigned 64-bit values are emitted as their bare digits through a snippet
                 // instead of a typed primitive.
                 return new CodeSnippetExpression(oPrimitiveValue.ToString());
            }
            else if (oPrimitiveValue is UInt32)
            {
                // Narrows the unsigned value to the smallest signed type that holds it, so the
                // literal is emitted as a plain int or long: 100 stays an Int32, while 3000000000
                // exceeds Int32.MaxValue and becomes an Int64.
                if ((UInt32)oPrimitiveValue <= Int32.MaxValue)
                {
                    oPrimitiveValue = (Int32)(UInt32)oPrimitiveValue;
                }
                else
                {
                    oPrimitiveValue = (Int64)(UInt32)oPrimitiveValue;
                }

                return new CodePrimitiveExpression(oPrimitiveValue);
            }
            else if (oPrimitiveValue is UInt16)
            {
                // Same narrowing for 16-bit values: 40000 exceeds Int16.MaxValue (32767) and is
                // emitted as an Int32, while 300 stays an Int16.
                if ((UInt16)oPrimitiveValue <= Int16.MaxValue)
                {
                    oPrimitiveValue = (Int16)(UInt16)oPrimitiveValue;
                }
                else
                {
                    oPrimitiveValue = (Int32)(UInt16)oPrimitiveValue;
                }

                return new CodePrimitiveExpression(oPrimitiveValue);
            }

            // Strings, booleans, non-negative signed numbers and every other value go straight to
            // CodePrimitiveExpression.
            return new CodePrimitiveExpression(oPrimitiveValue);
        }

        /// <summary>
        /// Converts the tested expression first and then builds the runtime type-test call on its
        /// result.
        /// </summary>
        internal static CodeExpression ConvertIsExpr(CASTIsExpr oExpr)
        {
            return GetIsExpr(Convert(oExpr.Target), oExpr.Type);
        }

        /// <summary>
        /// Builds a runtime call that tests whether a value can be taken as the given type. Scalar
        /// types that have a dedicated IsXXX runtime method call it with just the value; everything
        /// else calls RTLSupport.Is (or IsGROUP for groups) with the value and a typeof of the
        /// target type.
        /// </summary>
        private static CodeExpression GetIsExpr(CodeExpression oExpr, CASTType oType)
        {
            // A null method name means the type has no dedicated runtime test. The dedicated test
            // is used only for non-array types that are not references, except that string-like
            // types take it even when declared as references.
            string strMethod = TypeConverter.GetISMethodName(oType.InternalType);

            // Primitive types come here to get the IsXXX method.
            if (strMethod != null &&
                oType.Dimensions == 0 &&
                (!oType.IsReference || TypeConverter.IsClaStr(oType.InternalType) || oType.InternalType == EClarType.STRING))
            {
                return TypeConverter.GetRTLSupportMethod(strMethod, oExpr);
            }

            // Fallback for arrays, references and types without a dedicated method: the target
            // type is passed as a typeof argument.
            CodeTypeOfExpression oTypeOfExpr = new CodeTypeOfExpression(TypeConverter.GenerateClaCodeType(oType));

            if (oType.InternalType == EClarType.GROUP)
               strMethod = "IsGROUP";
            else
               strMethod = "Is";
            return TypeConverter.GetRTLSupportMethod(strMethod, oExpr, oTypeOfExpr);
        }

        /// <summary>
        /// Counterpart of GetIsExpr that builds the runtime conversion call: the same rules choose
        /// between a dedicated AsXXX method and RTLSupport.As/AsGROUP with a typeof argument.
        /// </summary>
        private static CodeMethodInvokeExpression GetAsExpr(CodeExpression oExpr, CASTType oType)
        {
            string strMethod = TypeConverter.GetASMethodName(oType.InternalType);

            // Primitive types come here to get the AsXXX method.
            if (strMethod != null &&
                oType.Dimensions == 0 &&
                (!oType.IsReference || TypeConverter.IsClaStr(oType.InternalType) || oType.InternalType == EClarType.STRING))
            {
                return TypeConverter.GetRTLSupportMethod(strMethod, oExpr);
            }

            CodeTypeOfExpression oTypeOfExpr = new CodeTypeOfExpression(TypeConverter.GenerateClaCodeType(oType));

            if (oType.InternalType == EClarType.GROUP)
                strMethod = "AsGROUP";
            else
                strMethod = "As";
            return TypeConverter.GetRTLSupportMethod(strMethod, oExpr, oTypeOfExpr);
        }

        /// <summary>
        /// Converts a value to a target type. Strict conversions become real value conversions for
        /// Clarion scalar, decimal, string, enum and object targets and a plain C# cast (or
        /// nothing) for others; non-strict conversions go through the runtime As method and then
        /// cast its result.
        /// </summary>
        internal static CodeExpression ConvertConvertExpr(CASTConvertExpr oExpr)
        {
            CodeExpression oFromExpr = Convert(oExpr.From);
            // The source type is read from the AST, not from the converted CodeDom tree, so later
            // checks see the Clarion type even after the expression has been wrapped.
            CASTType oFromType = oExpr.From.GetExprType();

            if (oExpr.Strict)
            {
                // Nullable is stripped only for the type kind; the reference flag and the
                // dimension count are read from the declared target type.
                EClarType eType = oExpr.Type.StripNullable().InternalType;
                bool bIsReference = oExpr.Type.IsReference;
                bool bIsDimensioned = oExpr.Type.Dimensions > 0;
                bool bIsLegacyType = TypeConverter.IsLegacyType(eType);
                bool bIsObject = TypeConverter.IsObject(oExpr.Type);
                bool bIsClaDecimal = eType == EClarType.DECIMAL;
                bool bIsEnum = eType == EClarType.ENUM;
                bool bIsString = eType == EClarType.STRING;

                // Value conversion applies to non-array targets that are legacy scalars, decimals,
                // objects, enums or strings; reference targets qualify only when they are STRING.
                if ((!bIsReference || bIsString) && !bIsDimensioned && (bIsLegacyType || bIsClaDecimal || bIsObject || bIsEnum || bIsString))
                {
                    // A wrapped reference holds its value inside a wrapper object, so it is first
                    // cast to the system type of the source kind before TypeConverter converts the
                    // value.
                    if (TypeConverter.IsWrappedReferenceExpr(oExpr.From))
                    {
                        oFromExpr = new CodeCastExpression(new ClaCodeTypeReference(TypeConverter.GetSysTypeByClaType(oFromType.InternalType)),
                                                           oFromExpr);
                    }
                    CodeExpression oThisCallExpr =  TypeConverter.ConvertExpr(oExpr.Type, oFromType, oFromExpr);
                    if (bIsObject)
                    {
                        // Clarion allows to declare ordinary variables like:
                        //          GROUP1  GROUP
                        //          STR1    LIKE(GROUP1)
                        //
                        //          GROUP2  GROUP,OVER(GROUP1),IMPLEMENTS(ICloneable)
                        //
                        // which C# compiler will complain about such conversion: 
                        // CLARION_ASSIGNMENT [dbo_MetaData=GROUP2]==[dbo_MetaData=GROUP]  STR1=GROUP1 
                        // 'Cast is redundant because type 'Clarion.RTL.dbo_MetaData.dbo_MetaData.S_dbo_MetaData' already implements interface 'System.ICloneable'. [...\Code\Clarion\application\Dictionary\MetaData.sln]
                        //
                        // need to cast to System.Object to suppress this compilation error.
                        //
                        return new CodeCastExpression(new ClaCodeTypeReference("System.Object"),
                                                      oThisCallExpr);
                    }
                    // Non-object targets return the conversion expression unchanged.
                    return oThisCallExpr;
                }

                // For other targets the wrapper cast is added only when the source is not declared
                // as a reference, so reference sources keep their wrapper object.
                if (!oFromType.IsReference && TypeConverter.IsWrappedReferenceExpr(oExpr.From))
                {
                    oFromExpr = new CodeCastExpression(new ClaCodeTypeReference(TypeConverter.GetSysTypeByClaType(oFromType.InternalType)),
                                                       oFromExpr);
                }

                // A C# cast is added only when the type signatures or the array dimensions differ,
                // so converting to the type the value already has returns the source expression
                // unchanged.
                if (oExpr.Type.GetSignature() != oFromType.GetSignature() ||
                    !oExpr.Type.EqualDims(oFromType))
                {
                    oFromExpr = new CodeCastExpression(TypeConverter.GenerateClaCodeType(oExpr.Type), oFromExpr);
                }
                return oFromExpr;
            }

            // Non-strict conversion: (T)As(value) or (T)AsXXX(value), the outer cast giving the C#
            // compiler the static target type that the runtime call does not carry.
            CodeMethodInvokeExpression oAsExpr = GetAsExpr(oFromExpr, oExpr.Type);
            return new CodeCastExpression(TypeConverter.GenerateClaCodeType(oExpr.Type), oAsExpr);
        }

        internal static CodeExpression ConvertTypeOfExpr(CASTTypeOfExpr oExpr)
        {
            // TYPEOF becomes typeof(T) with the type generated from its Clarion declaration.
            return new CodeTypeOfExpression(TypeConverter.GenerateClaCodeType(oExpr.Type));
        }

        internal static CodeDefaultValueExpression ConvertDefaultExpr(CASTDefaultExpr oExpr)
        {
            // Emits default(T) for the declared type.
            return new CodeDefaultValueExpression(TypeConverter.GenerateClaCodeType(oExpr.Type));
        }

        /// <summary>
        /// Delegate-typed lambdas are converted by a dedicated converter; other lambdas are passed
        /// the shared statement list, which must already be set.
        /// </summary>
        internal static CodeExpression ConvertLambdaExpr(CASTLambdaExpr oExpr)
        {
            if (oExpr.IsDelegate())
            {
                return new CASTLambdaDelegateConverter(oExpr).Convert();
            }
            else
            {
                return CASTLambdaConverter.Convert(oExpr, m_collParentStatements);
            }
        }

        /// <summary>
        /// Converts unary plus, minus and NOT. An operator resolved to a user procedure becomes a
        /// parenthesized C# prefix operator; built-in operators are rewritten as arithmetic against
        /// an empty or zero left operand, or as a negated converted value.
        /// </summary>
        internal static CodeExpression ConvertUnaryOperatorExpr(CASTUnaryOperatorExpr oExpr)
        {
            CodeExpression oCodeExpr;
            string strPrefix;
            CodeExpression oInner;
            CASTType oInnerType;
            CASTType oResType;
            CodeExpression oResultExpr;

            // The operator resolves to an overloaded procedure: the operand is converted against
            // the procedure's first parameter and the matching C# prefix is written in front, so
            // -x becomes "(-x)" and dispatch is left to the C# overload. Any other operator leaves
            // the prefix empty and yields "(x)".
            if (oExpr.ResolvedElement is CASTProcedureDecl)
            {
                oCodeExpr = TypeConverter.ConvertArgument((CASTParameterDecl)((CASTProcedureDecl)oExpr.ResolvedElement).Parameters.Items[0], oExpr.Expr);

                strPrefix = "";
                switch (oExpr.Operator)
                {
                    case EASTUnaryOperatorType.Minus: strPrefix = "-"; break;
                    case EASTUnaryOperatorType.Plus: strPrefix = "+"; break;
                    case EASTUnaryOperatorType.Not: strPrefix = "!"; break;
                }
                return new CodeSnippetExpression("(" + strPrefix + GetCSRepresentation(oCodeExpr) + ")");
            }

            oInner = Convert(oExpr.Expr);
            oInnerType = oExpr.Expr.GetExprType();
            // An operand held in a reference wrapper is cast to its system type so the operator
            // acts on the value rather than on the wrapper.
            if (TypeConverter.IsWrappedReferenceExpr(oExpr.Expr))
                oInner = new CodeCastExpression(new ClaCodeTypeReference(TypeConverter.GetSysTypeByClaType(oInnerType.InternalType)), oInner);
            oResType = oExpr.GetExprType();

            switch (oExpr.Operator)
            {
                // Unary plus is emitted as an addition through the shared arithmetic converter;
                // the left side is the literal 0 for nullable operands and an empty snippet
                // otherwise, with SHORT given as its type.
                case EASTUnaryOperatorType.Plus:
                    return TypeConverter.ConvertArithmetic( new CASTType(EClarType.SHORT),
                                                            TypeConverter.IsNullableType(oInnerType) ? new CodePrimitiveExpression(0) : new CodeSnippetExpression(""),
                                                            EASTBinaryOperatorType.Add, 
                                                            oInnerType, 
                                                            oInner, 
                                                            oExpr.GetExprType());
                case EASTUnaryOperatorType.Minus:
                {
                    // A ULONG operand is made into a ClaDecimal before negation, so the
                    // subtraction is done on a decimal rather than on an unsigned value.
                    if (oInnerType.InternalType == EClarType.ULONG)
                    {
                        oInner = TypeConverter.GetCreateClaDecimalFromExpr(oInner);
                    }
                    // Unary minus follows the same scheme as unary plus, with Subtract as the
                    // operator.
                    return TypeConverter.ConvertArithmetic( new CASTType(EClarType.SHORT), 
                                                            TypeConverter.IsNullableType(oInnerType) ? new CodePrimitiveExpression(0) : new CodeSnippetExpression(""),
                                                            EASTBinaryOperatorType.Subtract, 
                                                            oInnerType, 
                                                            oInner, 
                                                            oExpr.GetExprType());
                }
                case EASTUnaryOperatorType.Not:
                    // NOT converts the operand to the expression's result type first, then
                    // prefixes "!" as raw text.
                    oResultExpr = new CodeSnippetExpression("!" + GetCSRepresentation(TypeConverter.ConvertExpr(oResType, oInnerType, oInner)));
                    return oResultExpr;

                // Other unary operators yield null.
                default: return null;
            }
        }

        /// <summary>
        /// Dispatches binary operators to BinaryOpConverter by category; operators resolved to an
        /// overloaded procedure take a separate path first, and unlisted operators return null.
        /// </summary>
        internal static CodeExpression ConvertBinaryOperatorExpr(CASTBinaryOperatorExpr oExpr)
        {
            if (oExpr.ResolvedElement is CASTProcedureDecl)
            {
                return BinaryOpConverter.ConvertOverloadedBinaryOperatorExpr(oExpr);
            }

            CodeExpression oCodeExpr;

            switch (oExpr.Operator)
            {
                case EASTBinaryOperatorType.Add:
                case EASTBinaryOperatorType.Subtract:
                case EASTBinaryOperatorType.Multiply:
                case EASTBinaryOperatorType.Divide:
                case EASTBinaryOperatorType.Modulus:
                    oCodeExpr = BinaryOpConverter.ConvertArithmeticExpr(oExpr);
                    break;
                case EASTBinaryOperatorType.Power:
                    oCodeExpr = BinaryOpConverter.ConvertPowExpr(oExpr);
                    break;
                case EASTBinaryOperatorType.Concat:
                    oCodeExpr = BinaryOpConverter.ConvertConcatExpr(oExpr);
                    break;
                // Reference equality and reference inequality share one converter, as do value
                // equality and inequality; the converter is expected to read the exact operator
                // from the node.
                case EASTBinaryOperatorType.ReferenceEquality:
                case EASTBinaryOperatorType.REF_NOT_EQUAL:
                    oCodeExpr = BinaryOpConverter.ConvertRefEqualExpr(oExpr);
                    break;
                case EASTBinaryOperatorType.Equality:
                case EASTBinaryOperatorType.InEquality:
                    oCodeExpr = BinaryOpConverter.ConvertValueEqualExpr(oExpr);
                    break;
                case EASTBinaryOperatorType.GreaterThan:
                case EASTBinaryOperatorType.GreaterThanOrEqual:
                case EASTBinaryOperatorType.LessThan:
                case EASTBinaryOperatorType.LessThanOrEqual:
                    oCodeExpr = BinaryOpConverter.ConvertComparisonExpr(oExpr);
                    break;
                case EASTBinaryOperatorType.LogicalAnd:
                case EASTBinaryOperatorType.LogicalOr:
                case EASTBinaryOperatorType.ExclusiveOr:
                    oCodeExpr = BinaryOpConverter.ConvertLogicalExpr(oExpr);
                    break;
                default: oCodeExpr = null; break;
            }

            return oCodeExpr;
        }

        /// <summary>
        /// Builds object creation. Arrays go to ConvertArrayCreateExpr. Otherwise the argument list
        /// is assembled in this order: implicit parent (for nested classes), constructor arguments,
        /// string or decimal kind field; an init list then moves the object into a temporary
        /// variable declared in m_collParentStatements.
        /// </summary>
        internal static CodeExpression ConvertObjectCreateExpr(CASTObjectCreateExpr oExpr)
        {
            if (oExpr.Dimensions > 0)
            {
                return ConvertArrayCreateExpr(oExpr);
            }
            else
            {
                CodeObjectCreateExpression oObjectCreateExpr = new CodeObjectCreateExpression();
                // The type reference is generated with the second argument false, unlike the other
                // calls in this file that use the single-argument overload.
                oObjectCreateExpr.CreateType = TypeConverter.GenerateClaCodeType(oExpr.Type, false);

                // Anonymous creation turns each init-list entry, an assignment, into a positional
                // constructor argument; only the right-hand side is used, so the entries must
                // follow the constructor's parameter order.
                if (oExpr.IsAnonymous)
                {
                    if (oExpr.InitListExists)
                    {
                        foreach (CASTExpression oArg in oExpr.InitList)
                        {
                            oObjectCreateExpr.Parameters.Add(Convert(((CASTBinaryOperatorExpr)oArg).RightExpr));
                        }
                    }
                    return oObjectCreateExpr;
                }
                else
                {
                    CASTType oExprType = oExpr.GetExprType();
                    // Delegate creation passes the procedure to wrap as the single constructor
                    // argument; the first parameter of the new-expression names that procedure or
                    // holds a lambda.
                    if (oExprType.InternalType == EClarType.DELEGATE)
                    {
                        // Special treatment for Delegate is needed, more metadata is required.
                        CASTExpression oExprArg = (CASTExpression)oExpr.Parameters[0];

                        // A lambda argument is converted as a lambda and returned at once, without
                        // a method reference.
                        if (oExprArg is CASTLambdaExpr)
                        {
                            oObjectCreateExpr.Parameters.Add(ConvertLambdaExpr((CASTLambdaExpr)oExprArg));
                            return oObjectCreateExpr;
                        }
                        string strProcDeclName;
                        CodeExpression oProcDeclTarget;

                        // A member reference gets its target from ConvertMemberReference; any
                        // other argument is taken to be a simple reference to a procedure.
                        if (oExprArg is CASTMemberReferenceExpr)
                            ConvertMemberReference((CASTMemberReferenceExpr)oExprArg, out oProcDeclTarget, out strProcDeclName);
                        else
                        {
                            ConvertSimpleReferenceProcedureExpr((CASTSimpleReferenceExpr)oExprArg, out oProcDeclTarget, out strProcDeclName);
                        }

                        // The method name goes through TypeConverter.TrimGenericCount, and
                        // explicit generic arguments of the reference are attached as type
                        // arguments of the method reference.
                        CodeMethodReferenceExpression oMethodRef = new CodeMethodReferenceExpression(oProcDeclTarget, TypeConverter.TrimGenericCount(strProcDeclName));
                        if (oExprArg.GenericArgsExists)
                        {
                            oMethodRef.TypeArguments.AddRange(TypeConverter.GetGenericArgs(oExprArg.GenericArgs));
                        }
                        oObjectCreateExpr.Parameters.Add(oMethodRef);

                        return oObjectCreateExpr;
                    }
                    else if (oExprType.InternalType != EClarType.GENERIC_PARAM && 
                             oExprType.InternalType != EClarType.DELEGATE && 
                             oExprType.InternalType != EClarType.ENUM && 
                             oExprType.ClassDecl.HasImplicitParent)
                    {
                        // make the first parameter of the ctor the implicit parent
                        //
                        CASTDeclaration oRes = oExpr.GetExprType().ResolvedDecl;
                        // Classes with an implicit parent receive the object that owns their
                        // enclosing procedure as the first constructor argument; the walk below
                        // requires that the expression sits inside a procedure or routine
                        // definition.
                        CASTElement oExprParent = oExpr.ParentObject;


                        while (!(oExprParent is CASTProcedureDefinition) && !(oExprParent is CASTRoutineDefinition))
                            oExprParent = oExprParent.ParentObject;
                        // GetImplicitParentForCreateObj chooses between this and a
                        // "__This.__Parent" path depending on how deep the class is nested
                        // relative to the current code.
                        oObjectCreateExpr.Parameters.Add(GetImplicitParentForCreateObj(oExprParent, oRes));
                    }
                    // The resolved element is the constructor declaration when it differs from the
                    // expression itself; its parameters drive argument conversion, including
                    // omitted optional parameters.
                    if (oExpr.ResolvedElement != null && oExpr.ResolvedElement != oExpr)
                    {
                        CodeExpressionCollection oParams = ProcessArguments((CASTProcedureDecl)oExpr.ResolvedElement,
                                                                             oExpr.Parameters);
                        oObjectCreateExpr.Parameters.AddRange(oParams);
                    }

                    EClarType eExprType = oExpr.Type.InternalType;

                    // Clarion string and decimal types get their kind field appended after the
                    // constructor arguments, so the runtime object knows which variant it
                    // represents.
                    if (TypeConverter.IsClaStr(eExprType))
                    {
                        oObjectCreateExpr.Parameters.Add(TypeConverter.GetClaStrKindField(eExprType));
                    }
                    else if (TypeConverter.IsClaDec(eExprType))
                    {
                        oObjectCreateExpr.Parameters.Add(TypeConverter.GetClaDecKindField(eExprType));
                    }

                    // With an init list the created object is stored in a position-named temporary
                    // variable declared in the parent statements, and the expression returned
                    // refers to that variable or to the call that fills it.
                    if (oExpr.InitListExists)
                    {
                        string strTempVarName = m_strInitListTempVarPrefix + oExpr.Pos.Line + "_" + oExpr.Pos.Column;

                        CodeVariableDeclarationStatement oVarDecl = new CodeVariableDeclarationStatement(oObjectCreateExpr.CreateType,
                            strTempVarName);
                        m_collParentStatements.Add(oVarDecl);

                        // Collection initializer: the temporary is initialized with the new
                        // object, each element becomes a separate call to its resolved Add
                        // procedure appended after the declaration, and the variable itself is
                        // returned. A list of 1 and 2 becomes tmp = new T(); tmp.Add(1);
                        // tmp.Add(2); with tmp as the expression.
                        if (oExpr.IsCollectionInit)
                        {
                            oVarDecl.InitExpression = oObjectCreateExpr;
                            CodeVariableReferenceExpression oTempReference = new CodeVariableReferenceExpression(strTempVarName);

                            // dbg_I keeps InitAdds in step with InitList: entry i of InitAdds is
                            // the Add procedure chosen for element i.
                            int dbg_I = 0;
                            foreach (CASTExpression oInitList in oExpr.InitList)
                            {
                                CASTProcedureDecl oProcDecl = (CASTProcedureDecl)oExpr.InitAdds[dbg_I];
                                CASTType oArgExprType = ((CASTParameterDecl)oProcDecl.Parameters.Items[0]).Type;
                                // Each element is converted to the type of the first parameter of
                                // its Add procedure.
                                CodeExpression oArgExpr = TypeConverter.ConvertExpr(oArgExprType, oInitList);

                                CodeMethodInvokeExpression oMethodInvokeExpr = new CodeMethodInvokeExpression(oTempReference, oProcDecl.Name, oArgExpr);
                                m_collParentStatements.Add(new CodeExpressionStatement(oMethodInvokeExpr));

                                dbg_I++;
                            }
                            return oTempReference;
                        }
                        else
                        {
                            // Member initializer: the declaration gets no initializer; instead the
                            // expression RTLSupport.ProcessInitList<T>(tmp = new T(...), tmp.F1 =
                            // v1, ...) is built. C# evaluates arguments left to right, so the
                            // assignment that creates the object runs before the field
                            // assignments.
                            CodeBinaryOperatorExpression oBinaryOperatorExpr =
                                new CodeBinaryOperatorExpression
                                (
                                    new CodeVariableReferenceExpression(strTempVarName),
                                    CodeBinaryOperatorType.Assign,
                                    oObjectCreateExpr
                                );

                            CodeMethodInvokeExpression oProcessInitListExpr = TypeConverter.GetRTLSupportMethod("ProcessInitList", oBinaryOperatorExpr);
                            oProcessInitListExpr.Method.TypeArguments.Add(oObjectCreateExpr.CreateType);

                            foreach (CASTExpression oInitList in oExpr.InitList)
                            {
                                // Each entry is an assignment whose left side resolves to a
                                // declaration; its name becomes the field written on the
                                // temporary, and the right side is converted to the field's type.
                                CASTBinaryOperatorExpr oBinaryOpExpr = (CASTBinaryOperatorExpr)oInitList;

                                CodeBinaryOperatorExpression oInitListBinaryOpExpr =
                                    new CodeBinaryOperatorExpression
                                    (
                                        new CodeFieldReferenceExpression(
                                            new CodeVariableReferenceExpression(strTempVarName),
                                            ((CASTDeclaration)oBinaryOpExpr.LeftExpr.ResolvedElement).Name
                                        ),
                                        CodeBinaryOperatorType.Assign,
                                        TypeConverter.ConvertReturnValue(oBinaryOpExpr.LeftExpr.GetExprType(), oBinaryOpExpr.RightExpr)
                                    );

                                oProcessInitListExpr.Parameters.Add(oInitListBinaryOpExpr);
                            }

                            return oProcessInitListExpr;
                        }
                    }
                }

                // Plain creation with no init list.
                return oObjectCreateExpr;
            }
        }

        /// <summary>
        /// Creates arrays in one of three ways: a raw C# snippet for jagged (extended) dimensions,
        /// CodeArrayCreateExpression for one dimension, and System.Array.CreateInstance with a cast
        /// for several dimensions.
        /// </summary>
        private static CodeExpression ConvertArrayCreateExpr(CASTObjectCreateExpr oExpr)
        {
            ClaCodeTypeReference oCodeTypeRef = TypeConverter.GenerateClaCodeType(oExpr.Type);

            if (oExpr.ExtDims != null && oExpr.ExtDims.Length > 0)
            {
                // Extended dimensions, use an expression
                string strSuffix = "[";
                // Sizes are converted to LONG and rendered as text. With DimVals 3 and 4 the first
                // bracket becomes "[3,4]"; without sizes a two-dimensional array gets the empty
                // rank "[,]".
                if (oExpr.DimValsExists && oExpr.DimVals.Count > 0) // Some dimensions (maybe only 1st) are specfied
                {
                    string strDim = GetCSRepresentation(TypeConverter.ConvertReturnValue(new CASTType(EClarType.LONG), (CASTExpression)oExpr.DimVals[0]));
                    strSuffix += strDim;
                    for (int i = 1; i < oExpr.DimVals.Count; i++)
                    {
                        strDim = GetCSRepresentation(TypeConverter.ConvertReturnValue(new CASTType(EClarType.LONG), (CASTExpression)oExpr.DimVals[i]));
                        strSuffix += "," + strDim;
                    }
                }
                else
                {
                    strSuffix += new string(',', oExpr.Dimensions - 1);
                }
                strSuffix += "]";

                // Each extended dimension adds a jagged bracket with i-1 commas, so ExtDims 1 and
                // 2 append "[]" and "[,]", giving new T[3,4][][,] for the example above.
                foreach (int i in oExpr.ExtDims)
                {
                    strSuffix += String.Format("[{0}]", new string(',', i - 1));
                }

                string strInit = "";
                // Any init list is rendered as nested brace text and appended after the brackets.
                if (oExpr.InitListExists && oExpr.InitList.Count > 0)
                {
                    strInit = TranslateCollectionToList(oExpr.InitList);
                }

                // Only the BaseType of the element type reference is used to spell the type inside
                // the snippet.
                return new CodeSnippetExpression("new " + oCodeTypeRef.BaseType + strSuffix + strInit);
            }
            else if (oExpr.Dimensions == 1) // singly dimensioned, use the array member
            {
                // Single dimension: the size is optional, and CodeDom emits the initializers in
                // braces.
                CodeArrayCreateExpression oArrayCreateExpr = new CodeArrayCreateExpression();
                oArrayCreateExpr.CreateType = oCodeTypeRef;

                if (oExpr.DimValsExists && oExpr.DimVals.Count > 0)
                {
                    oArrayCreateExpr.SizeExpression = TypeConverter.ConvertReturnValue(new CASTType(EClarType.LONG), (CASTExpression)oExpr.DimVals[0]);
                }

                foreach (CASTExpression oInitListExpr in oExpr.InitList)
                {
                    // Each initializer is converted to the element type oExpr.Type.
                    oArrayCreateExpr.Initializers.Add(TypeConverter.ConvertReturnValue(oExpr.Type, oInitListExpr));
                }

                return oArrayCreateExpr;
            }
            else // Multi-dimensional arrays are created with the Array.CreateInstance() function
            {
                // Several dimensions: Array.CreateInstance(typeof(T), d1, d2, ...) with each size
                // converted to LONG.
                CodeMethodInvokeExpression oCreateInstanceExpr = new CodeMethodInvokeExpression();

                oCreateInstanceExpr.Method = new CodeMethodReferenceExpression(
                    new ClaCodeTypeReferenceExpression("System.Array"), "CreateInstance");

                CodeExpression oTypeArg = new CodeTypeOfExpression(oCodeTypeRef);

                oCreateInstanceExpr.Parameters.Add(oTypeArg);
                foreach (CASTExpression oExpr2 in oExpr.DimVals)
                {
                    oCreateInstanceExpr.Parameters.Add(
                        TypeConverter.ConvertReturnValue(new CASTType(EClarType.LONG), oExpr2));
                }

                CodeExpression oInitCreateInstanceExpr;

                // Nested init lists are flattened depth-first and passed with the new array to
                // RTLSupport.InitializeArray; {{1,2},{3,4}} becomes the arguments 1, 2, 3, 4 after
                // the array.
                if (oExpr.InitListExists && oExpr.InitList.Count > 0)
                {
                    CodeMethodInvokeExpression oInitializeArrayExpr = new CodeMethodInvokeExpression();

                    oInitializeArrayExpr.Method = new CodeMethodReferenceExpression(
                        new ClaCodeTypeReferenceExpression(m_strClarion_RTLSupport), "InitializeArray");

                    ArrayList arrayInitializers = new ArrayList();
                    TranslateCollectionToList(oExpr.InitList, arrayInitializers);

                    oInitializeArrayExpr.Parameters.Add(oCreateInstanceExpr);

                    foreach (CASTExpression iter in arrayInitializers)
                    {
                        oInitializeArrayExpr.Parameters.Add(TypeConverter.ConvertReturnValue(oExpr.Type, iter));
                    }

                    oInitCreateInstanceExpr = oInitializeArrayExpr;
                }
                else
                {
                    oInitCreateInstanceExpr = oCreateInstanceExpr;
                }


                // CreateInstance is typed as System.Array, so the result is cast to an array of
                // rank DimVals.Count; two sizes give a cast to T[,].
                ClaCodeTypeReference oReturnTypeRef = TypeConverter.GenerateClaCodeType(oExpr.Type);
                oReturnTypeRef.ArrayRank = oExpr.DimVals.Count;
                return new CodeCastExpression(oReturnTypeRef, oInitCreateInstanceExpr);
            }
        }

        /// <summary>
        /// Flattens nested expression collections into one list, depth-first, keeping source order.
        /// </summary>
        private static void TranslateCollectionToList(CASTExpressionCollection collExprs, ArrayList arrInitializers)
        {
            foreach (object iterObject in collExprs)
            {
                if (iterObject is CASTExpressionCollection)
                {
                    TranslateCollectionToList((CASTExpressionCollection)iterObject, arrInitializers);
                }
                else
                {
                    CASTExpression oCASTExpression = (CASTExpression)iterObject;
                    arrInitializers.Add(oCASTExpression);
                }
            }
        }

        /// <summary>
        /// Renders a nested init list as C# brace text by recursion. Every item is added with a
        /// leading comma and the first comma is cut off at the end: {1,{2,3}} builds ",1,{2,3}" and
        /// returns "{1,{2,3}}". The caller converts only lists with at least one element.
        /// </summary>
        private static string TranslateCollectionToList(CASTExpressionCollection collExprs)
        {
            string strRet = "";
            foreach (object iterObject in collExprs)
            {
                if (iterObject is CASTExpressionCollection)
                {
                    strRet += "," + TranslateCollectionToList((CASTExpressionCollection)iterObject);
                }
                else
                {
                    CASTExpression oCASTExpression = (CASTExpression)iterObject;
                    strRet += "," + GetCSRepresentation(Convert(oCASTExpression));
                }
            }

            strRet = "{" + strRet.Substring(1, strRet.Length - 1) + "}";

            return strRet;
        }

        /// <summary>
        /// Renders a CodeDom expression as C# text with a new CSharpCodeProvider and default
        /// options; used wherever converted pieces are spliced into snippet expressions.
        /// </summary>
        internal static string GetCSRepresentation(CodeExpression oExpr)
        {
            CSharpCodeProvider oCodeProvider = new CSharpCodeProvider();
            StringWriter oStringWriter = new StringWriter();
            oCodeProvider.GenerateCodeFromExpression(oExpr, oStringWriter, new CodeGeneratorOptions());
            string strCSRepresentation = oStringWriter.ToString();

            return strCSRepresentation;
        }

        /// <summary>
        /// The keyword NULL, matched ignoring case with the current culture, becomes a null
        /// literal; other names go to the resolution-based overload.
        /// </summary>
        internal static CodeExpression ConvertSimpleReferenceExpr(CASTSimpleReferenceExpr oExpr)
        {
            if (oExpr.Name.Equals("NULL", StringComparison.CurrentCultureIgnoreCase))
            {
                return new CodePrimitiveExpression(null);
            }
            else
            {
                return ConvertSimpleReferenceExpr((CASTExpression)oExpr);
            }
        }

        /// <summary>
        /// Chooses the reference form by what the name resolved to: report container, variable,
        /// parameter or class, enum, procedure, property, or namespace. Unresolved names and other
        /// declarations return null.
        /// </summary>
        internal static CodeExpression ConvertSimpleReferenceExpr(CASTExpression oExpr)
        {
            CASTElement oRes = oExpr.ResolvedElement;

            if (oRes is CASTReportContainerDecl)
            {
                return ConvertSimpleReferenceReportContainerExpr(oExpr);
            }

            if (oRes is CASTVariableDecl || oRes is CASTParameterDecl || (oRes != null && oRes.IsClassDecl))
            {
                return ConvertSimpleReferenceVarOrParamExpr(oExpr);
            }

            if (oRes is CASTEnumDecl)
            {
                return new ClaCodeTypeReferenceExpression(((CASTEnumDecl)oRes).FullName);
            }

            // Exact type match, so subclasses of CASTProcedureDecl do not come here. A bare
            // procedure name is either a delegate creation or a call with no written arguments.
            if (oRes != null && oRes.GetType() == typeof(CASTProcedureDecl))
            {
                if (oExpr.RefToDelegate)
                {
                    return GetCreateDelegateExpr(oExpr);
                }
                else
                {
                    CodeMethodInvokeExpression oInvokeExpr = new CodeMethodInvokeExpression();
                    oInvokeExpr.Method = ConvertSimpleReferenceProcedureExpr(oExpr);

                    // Procedures with parameters still get an argument list: ProcessArguments with
                    // an empty collection supplies the entries for omitted optional parameters.
                    if (((CASTProcedureDecl)oRes).Parameters.Count > 0)
                    {
                        oInvokeExpr.Parameters.AddRange(
                            ProcessArguments((CASTProcedureDecl)oRes, new CASTExpressionCollection()));
                    }

                    return oInvokeExpr;
                }
            }

            if (oRes != null && oRes.GetType() == typeof(CASTPropertyDecl))
            {
                // Properties resolved by a bare name are static properties of Clarion.RTLProcs,
                // named by their original name.
                return new CodePropertyReferenceExpression(
                    new ClaCodeTypeReferenceExpression(m_strClarion_RTLProcs), ((CASTPropertyDecl)oRes).Orig_Name);
            }

            if (oRes is CASTNamespace)
            {
                return new ClaCodeTypeReferenceExpression(((CASTNamespace)oRes).FullName);
            }

            return null;
        }

        #endregion

        #region helpers

        /// <summary>
        /// Report containers declared at module or namespace level are static fields of the global
        /// class of that namespace; inside a procedure the field is referenced with no target.
        /// </summary>
        private static CodeFieldReferenceExpression ConvertSimpleReferenceReportContainerExpr(CASTExpression oExpr)
        {
            CASTReportContainerDecl oRes = (CASTReportContainerDecl)oExpr.ResolvedElement;
            CASTElement oElem = oRes.ParentObject;

            // The walk stops at the first namespace, module or procedure definition; the container
            // must have one of them above it.
            while (!(oElem is CASTNamespace) && !(oElem is CASTModuleDecl) && !(oElem is CASTProcedureDefinition))
                oElem = oElem.ParentObject;

            CodeExpression oObj;

            if (oElem is CASTNamespace || oElem is CASTModuleDecl)
            {
                oObj = new ClaCodeTypeReferenceExpression(oElem.CurrentNamespace.FullName + "." + oRes.GlobalClassName);
            }
            else
            {
                oObj = null;
            }

            return new CodeFieldReferenceExpression(oObj, oRes.Orig_Name);
        }

        /// <summary>
        /// Builds the method reference for a procedure named by a simple reference, attaching its
        /// explicit generic arguments; when GenericArgsExists the expression must be a
        /// CASTSimpleReferenceExpr.
        /// </summary>
        internal static CodeMethodReferenceExpression ConvertSimpleReferenceProcedureExpr(CASTExpression oExpr)
        {
            CodeExpression strTarObj;
            string strName;

            ConvertSimpleReferenceProcedureExpr(oExpr, out strTarObj, out strName);

            CodeMethodReferenceExpression oMethodExpr = new CodeMethodReferenceExpression(strTarObj, TypeConverter.TrimGenericCount(strName));
            if (oExpr.GenericArgsExists)
            {
                oMethodExpr.TypeArguments.AddRange(TypeConverter.GetGenericArgs(((CASTSimpleReferenceExpr)oExpr).GenericArgs));
            }
            return oMethodExpr;
        }

        /// <summary>
        /// Finds the object or type that owns a procedure. Walking up from the procedure stops at a
        /// namespace, module or class: global procedures live on the global class of their
        /// namespace, static class procedures on the class type, and instance ones on the field
        /// named by GetClassVarName with no explicit target.
        /// </summary>
        private static void ConvertSimpleReferenceProcedureExpr(CASTExpression oExpr, out CodeExpression oTarObj, out string strName)
        {
            CASTProcedureDecl oRes = (CASTProcedureDecl)oExpr.ResolvedElement;
            strName = oRes.Orig_Name;
            CASTElement oElem = oRes.ParentObject;

            while (!(oElem is CASTNamespace) && !(oElem is CASTModuleDecl) && (oElem != null && !oElem.IsClassDecl))
                oElem = oElem.ParentObject;
            if (oElem is CASTNamespace || oElem is CASTModuleDecl)
            {
                oTarObj = new ClaCodeTypeReferenceExpression(oElem.CurrentNamespace.FullName + "." + oRes.GlobalClassName);
            }
            else
            {
                if (IsCodeStatic((CASTDeclaration)oElem))
                {
                    oTarObj = new ClaCodeTypeReferenceExpression(((CASTClassDecl)oElem).FullName);
                }
                else
                    oTarObj = new CodeFieldReferenceExpression(null, ((CASTClassDecl)oElem).GetClassVarName());
            }
        }

        /// <summary>
        /// Builds the text path from the current procedure object to the procedure that declares
        /// oRes. It starts at "__This.__Parent" and appends ".__This.__Parent" for each further
        /// level: for code in P3, nested in P2, nested in P1, reaching a P1 variable yields
        /// "__This.__Parent.__This.__Parent". Routines start from the procedure that contains them.
        /// </summary>
        internal static string GetImplicitParent(CASTElement oInvokeElem, CASTDeclaration oRes)
        {
            string strParent = "__This.__Parent";
            CASTProcedureDecl oProc;

            if (oInvokeElem is CASTRoutineDefinition)
                oProc = (CASTProcedureDecl)oInvokeElem.ParentObject.ResolvedElement;
            else
                oProc = (CASTProcedureDecl)oInvokeElem.ResolvedElement;
            // A null starting procedure keeps the one-level path; the loop otherwise climbs
            // through ParentClass until it reaches the procedure that owns oRes, so oRes must have
            // such a procedure above the caller.
            if (oProc != null)
            {
                while (oProc != oRes.ParentObject.ResolvedElement)
                {
                    oProc = (CASTProcedureDecl)oProc.ParentClass.ParentObject.ResolvedElement;
                    if (oProc != oRes.ParentObject.ResolvedElement)
                        strParent += ".__This.__Parent";
                }
            }

            return strParent;
        }

        /// <summary>
        /// True when the expression sits inside a lambda that belongs to the current procedure.
        /// </summary>
        internal static bool IsExprInLambda(CASTExpression oExpr)
        {
            return GetParentLambda(oExpr) != null;
        }

        /// <summary>
        /// Returns the nearest enclosing lambda, stopping at a procedure definition or namespace,
        /// so a lambda outside the enclosing procedure is never returned.
        /// </summary>
        internal static CASTLambdaExpr GetParentLambda(CASTExpression oExpr)
        {
            CASTElement oParentObject = oExpr.ParentObject;

            while (!(oParentObject is CASTLambdaExpr) &&
                   !(oParentObject is CASTProcedureDefinition) &&
                   !(oParentObject is CASTNamespace) &&
                   oParentObject != null)
            {
                oParentObject = oParentObject.ParentObject;
            }

            if (oParentObject is CASTLambdaExpr)
            {
                return (CASTLambdaExpr)oParentObject;
            }

            return null;
        }

        /// <summary>
        /// Decides how a variable, parameter or class name is written from the place of use.
        /// Globals become static fields of the global class; catch parameters, lambda captures,
        /// class members, procedure-as-class members, locals of procedures nested in classes,
        /// property setter values and routine locals each get their own form, and uplevel
        /// references go through GetImplicitParent.
        /// </summary>
        private static CodeExpression ConvertSimpleReferenceVarOrParamExpr(CASTExpression oExpr)
        {
            CASTDeclaration oRes = (CASTDeclaration)oExpr.ResolvedElement;

            bool bIsVar = oRes is CASTVariableDecl;
            bool bIsParm = oRes is CASTParameterDecl;
            // A parameter counts as a catch parameter only when its declaration sits directly in a
            // catch clause; only such parameters stop the scope walk at a catch clause.
            bool bIsCatchParam = bIsParm && (oRes.ParentObject is CASTCatchClause);

            bool bIsClass = oRes != null && oRes.IsClassDecl;
            string strName;
            // Class declarations are referenced through the variable name GetClassVarName gives
            // them, not through the class name.
            if (bIsClass)
            {
                strName = ((CASTClassDecl)oRes).GetClassVarName();
            }
            else
            {
                strName = oRes.Orig_Name;
            }

            CASTElement oParentObject = oRes.ParentObject;

            // Declared at namespace or module level: a static field of that namespace's global
            // class, whatever the place of use.
            if (oParentObject is CASTNamespace || oParentObject is CASTModuleDecl)
            {
                return new CodeFieldReferenceExpression(
                    new ClaCodeTypeReferenceExpression(oParentObject.CurrentNamespace.FullName + "." + oRes.GlobalClassName),
                    strName);
            }

            // Finds the scope of the place of use: the nearest procedure, routine or class
            // declaration, or the catch clause when the name is that clause's parameter.
            CASTElement oElem = oExpr.ParentObject;
            while (oElem != null &&
                   !(oElem is CASTProcedureDefinition) &&
                   !(oElem is CASTRoutineDefinition) &&
                   !(oElem is CASTClassDecl) && 
                   !(oElem is CASTCatchClause && bIsCatchParam))
            {
                oElem = oElem.ParentObject;
            }

            if (oElem is CASTCatchClause)
            {
                // Catch parameters are written as the exception variable of their catch clause.
                return new CodeVariableReferenceExpression(((CASTCatchClause)oElem).Exception.Orig_Name);
            }

            // No enclosing scope but inside a lambda: captured names are fields of the closure
            // object, uncaptured ones are arguments of the generated lambda.
            if (oElem == null && IsExprInLambda(oExpr))
            {
                if (oRes.IsCaptured)
                {
                    if (IsExprInLambda(oExpr))
                    {
                        // Starts at this and adds one m_LambdaOuter hop for each lambda between
                        // the use and the declaring lambda. Declared in L1, used in L3 inside L2
                        // inside L1: the walk visits L2, adds one hop, then reaches L1 and stops,
                        // giving this.<outer>.name.
                        CodeExpression oExprTarObj = new CodeThisReferenceExpression();
                        CASTLambdaExpr oExprParentLambda = GetParentLambda(oExpr);
                        if (oRes.ParentObject != oExprParentLambda && IsExprInLambda(oExprParentLambda))
                        {
                            for (CASTLambdaExpr oParentLambda = GetParentLambda(oExprParentLambda); oParentLambda != null && oRes.ParentObject != oParentLambda; oParentLambda = GetParentLambda(oParentLambda))
                            {
                                oExprTarObj = new CodeFieldReferenceExpression(oExprTarObj, CASTElement.m_LambdaOuter);
                            }
                        }
                        else if (oRes.ParentObject == oExprParentLambda)
                        {
                            // Declared in the lambda that contains the use: accessed through the
                            // closure-class variable.
                            oExprTarObj = new CodeVariableReferenceExpression(CASTLambdaDelegateConverter.m_LambdaClassVar);
                        }
                        return new CodeFieldReferenceExpression(oExprTarObj, strName);
                    }
                    else
                    {
                        return new CodeFieldReferenceExpression(new CodeVariableReferenceExpression(CASTLambdaDelegateConverter.m_LambdaClassVar), strName);
                    }
                }
                else
                {
                    return new CodeArgumentReferenceExpression(strName);
                }
            }

            // Inside a control container the name is a field with no target.
            if (oElem is CASTControlContainerDecl)
            {
                return new CodeFieldReferenceExpression(null, strName);
            }

            if (oElem is CASTClassDecl)
            {
                // We are inside class, so void field does not need context
                return new CodeFieldReferenceExpression(null, strName);
            }

            // Inside a procedure definition. Procedures compiled as classes address their own
            // members unqualified, class members through "__This", and variables of enclosing
            // procedures through the implicit-parent path; static variables take no target.
            if (oElem is CASTProcedureDefinition)
            {
                // We are inside procedure
                if (((CASTProcedureDefinition)oElem).IsAsClass)
                {
                    CodeExpression oTarObj;
                    if (bIsVar && oRes.IsStatic)
                    {
                        oTarObj = null;
                    }
                    else if (oParentObject is CASTClassDecl)
                    {
                        oTarObj = new CodeTypeReferenceExpression("__This");
                    }
                    else if (((CASTProcedureDecl)oRes.ParentObject.ResolvedElement) !=
                            ((CASTProcedureDecl)oElem.ResolvedElement))
                    {
                        // Refering to uplevel var
                        oTarObj = new CodeTypeReferenceExpression(GetImplicitParent(oElem, oRes));
                    }
                    else
                    {
                        oTarObj = null;
                    }
                    return new CodeFieldReferenceExpression(oTarObj, strName);
                }

                // Special handling for property set values
                //
                if (bIsParm)
                {
                    // In a property or indexer setter (a definition named with "SET_", ignoring
                    // case) the last parameter is the assigned value and is emitted as the C#
                    // value keyword.
                    if (oElem.ResolvedElement.GetType() == typeof(CASTPropertyDecl) || oElem.ResolvedElement.GetType() == typeof(CASTIndexerDecl))
                    {
                        // We are refering to VALUE variable
                        if (((CASTProcedureDefinition)oElem).Name.Substring(0, 4).Equals("SET_", StringComparison.CurrentCultureIgnoreCase) &&
                            oRes == ((CASTProcedureDefinition)oElem).Parameters.GetLast())
                        {
                            return new CodePropertySetValueReferenceExpression();
                        }
                    }
                }

                // The procedure is a method of a class with an implicit parent, so names declared
                // in outer procedures are reached through the parent chain.
                CASTClassDecl oParentClass = ((CASTProcedureDecl)oElem.ResolvedElement).ParentClass;
                if (oParentClass != null && oParentClass.HasImplicitParent)
                {
                    // Declared in this very procedure: parameters are arguments, local statics are
                    // fields under their generated static name, and other locals are local
                    // variables.
                    if (oElem == oParentObject)
                    {
                        // We are inside declared procedure, so just use the name
                        if (bIsParm)
                        {
                            return new CodeArgumentReferenceExpression(strName);
                        }
                        else if (bIsVar && ((CASTVariableDecl)oRes).IsLocalStatic)
                        {
                            return new CodeFieldReferenceExpression(null, ((CASTVariableDecl)oRes).m_strStaticLocalName);
                        }
                        else
                        {
                            return new CodeVariableReferenceExpression(strName);
                        }
                    }

                    CodeExpression oTarObj;

                    // PROCEDURE is within class and has static LOCAL
                    //
                    if (bIsVar && oRes.IsStatic)
                    {
                        oTarObj = null;
                    }
                    else
                    {
                        // Refering to uplevel var
                        string strParent = GetImplicitParent(oElem, oRes);
                        string strPrefix = "__This."; // __This. is not part of hierarchy so trim it
                        // The path is used without its leading "__This." segment, so
                        // "__This.__Parent" becomes "__Parent"; code of such a method runs on the
                        // nested object itself.
                        strParent = strParent.Substring(strPrefix.Length, strParent.Length - strPrefix.Length);
                        oTarObj = new CodeTypeReferenceExpression(strParent);
                    }
                    return new CodeFieldReferenceExpression(oTarObj, strName);
                }
                else if (bIsVar || bIsParm)
                {
                    // A captured variable or parameter is read from the closure: through this and
                    // m_LambdaOuter hops inside a lambda, or through the closure-class variable in
                    // the procedure body.
                    if (oRes.IsCaptured)
                    {
                        if (IsExprInLambda(oExpr))
                        {
                            CodeExpression oExprTarObj = new CodeThisReferenceExpression();
                            CASTLambdaExpr oExprParentLambda = GetParentLambda(oExpr);
                            if (oRes.ParentObject != oExprParentLambda && IsExprInLambda(oExprParentLambda))
                            {
                                for (CASTLambdaExpr oParentLambda = GetParentLambda(oExprParentLambda); oParentLambda != null && oRes.ParentObject != oParentLambda; oParentLambda = GetParentLambda(oParentLambda))
                                {
                                    oExprTarObj = new CodeFieldReferenceExpression(oExprTarObj, CASTElement.m_LambdaOuter);
                                }
                            }
                            else if (oRes.ParentObject == oExprParentLambda)
                            {
                                oExprTarObj = new CodeVariableReferenceExpression(CASTLambdaDelegateConverter.m_LambdaClassVar);
                            }
                            return new CodeFieldReferenceExpression(oExprTarObj, strName);
                        }
                        else
                        {
                            return new CodeFieldReferenceExpression(new CodeVariableReferenceExpression(CASTLambdaDelegateConverter.m_LambdaClassVar), strName);
                        }
                    }
                }

                // Regular variable or parameter, use value and simple reference
                if (bIsParm)
                {
                    return new CodeArgumentReferenceExpression(strName);
                }
                else if (bIsVar && ((CASTVariableDecl)oRes).IsLocalStatic)
                {
                    return new CodeFieldReferenceExpression(null, ((CASTVariableDecl)oRes).m_strStaticLocalName);
                }
                else
                {
                    return new CodeVariableReferenceExpression(strName);
                }
            }

            // A variable declared in a routine is a local of the routine body, or its generated
            // static name for local statics.
            if (bIsVar && oParentObject is CASTRoutineDefinition)
            {
                if (((CASTVariableDecl)oRes).IsLocalStatic)
                {
                    return new CodeVariableReferenceExpression(((CASTVariableDecl)oRes).m_strStaticLocalName);
                }
                else
                {
                    return new CodeVariableReferenceExpression(strName);
                }
            }
            else
            {
                CodeExpression oTarObj;
                // Remaining cases, such as names from enclosing procedures used inside a routine:
                // static variables need no target, class members go through "__This", names from
                // the same procedure or routine are unqualified, and others use the
                // implicit-parent path.
                if (bIsVar && oRes.IsStatic)
                {
                    oTarObj = null;
                }
                else if (!(oParentObject is CASTRoutineDefinition && oParentObject.ParentObject is CASTProcedureDefinition))
                {
                    if (oParentObject is CASTClassDecl)
                    {
                        oTarObj = new CodeTypeReferenceExpression("__This");
                    }
                    else if (oElem == null ||
                             oRes.ParentObject.ResolvedElement == oElem.ParentObject.ResolvedElement ||
                             oRes.ParentObject.ResolvedElement == oElem)
                    {
                        oTarObj = null;
                    }
                    else
                    {
                        // Refering to uplevel var
                        oTarObj = new CodeTypeReferenceExpression(GetImplicitParent(oElem, oRes));
                    }
                }
                else if (oRes.ParentObject.ResolvedElement != oElem.ParentObject.ResolvedElement && oRes.ParentObject.ResolvedElement != oElem)
                {
                    // Refering to uplevel var
                    oTarObj = new CodeTypeReferenceExpression(GetImplicitParent(oElem, oRes));
                }
                else
                {
                    oTarObj = null;
                }
                return new CodeFieldReferenceExpression(oTarObj, strName);
            }
        }

        /// <summary>
        /// Chooses the implicit-parent argument for creating an instance of a nested class oRes:
        /// this when the class belongs to the current procedure object, otherwise a path to the
        /// object of the procedure that declares it. Inside a method of a class with an implicit
        /// parent, the path drops its leading "__This." segment.
        /// </summary>
        internal static CodeExpression GetImplicitParentForCreateObj(CASTElement oInvokeElem, CASTDeclaration oRes)
        {
            CodeExpression oParent;
            CASTElement oElem = oRes.ParentObject;

            // In a procedure compiled as a class, this is the procedure object itself.
            if (oInvokeElem is CASTProcedureDefinition)
            {
                // We are inside procedure
                if (((CASTProcedureDefinition)oInvokeElem).IsAsClass)
                {
                    if (((CASTProcedureDecl)oRes.ParentObject.ResolvedElement) !=
                        ((CASTProcedureDecl)oInvokeElem.ResolvedElement))
                    {
                        // Refering to uplevel nested class
                        oParent = new CodeTypeReferenceExpression(GetImplicitParent(oInvokeElem, oRes));
                    }
                    else
                    {
                        oParent = new CodeThisReferenceExpression();
                    }
                }
                else
                {
                    CASTClassDecl oParentClass = ((CASTProcedureDecl)oInvokeElem.ResolvedElement).ParentClass;
                    if (oParentClass != null && oParentClass.HasImplicitParent)
                    {
                        if (oInvokeElem == oElem)
                        {
                            // We are inside declared procedure, so __This works
                            oParent = new CodeThisReferenceExpression();
                        }
                        else
                        {
                            // Refering to uplevel nested class
                            string strParent = GetImplicitParent(oInvokeElem, oRes);
                            string strPrefix = "__This."; // "__This." is not part of hierarchy so trim it
                            strParent = strParent.Substring(strPrefix.Length, strParent.Length - strPrefix.Length);
                            oParent = new CodeTypeReferenceExpression(strParent);
                        }
                    }
                    else
                    {
                        oParent = new CodeThisReferenceExpression();
                    }
                }
            }
            else
            {
                // In a routine, the owning procedure is the routine's parent; when it declares the
                // class, this is passed.
                if (((CASTProcedureDecl)oRes.ParentObject.ResolvedElement) !=
                    ((CASTProcedureDecl)oInvokeElem.ParentObject.ResolvedElement))
                {
                    // Refering to uplevel nested class
                    oParent = new CodeTypeReferenceExpression(GetImplicitParent(oInvokeElem, oRes));
                }
                else
                {
                    oParent = new CodeThisReferenceExpression();
                }
            }
            return oParent;
        }

        /// <summary>
        /// Same choice as GetImplicitParentForCreateObj, but for calling a routine: a routine of
        /// the same procedure needs no target and gets null, and in a procedure not compiled as a
        /// class the trimmed path is always used.
        /// </summary>
        internal static CodeExpression GetImplicitParentForRoutine(CASTElement oInvokeElem, CASTDeclaration oRes)
        {
            CodeExpression oParent = null;
            if (oInvokeElem is CASTProcedureDefinition)
            {
                // We are inside procedure
                if (((CASTProcedureDefinition)oInvokeElem).IsAsClass)
                {
                    if (((CASTProcedureDecl)oRes.ParentObject.ResolvedElement) !=
                        ((CASTProcedureDecl)oInvokeElem.ResolvedElement))
                    {
                        // Refering to uplevel nested class
                        oParent = new CodeTypeReferenceExpression(GetImplicitParent(oInvokeElem, oRes));
                    }
                    else
                    {
                        oParent = new CodeThisReferenceExpression();
                    }
                }
                else
                {
                    string strParent = GetImplicitParent(oInvokeElem, oRes);
                    string strPrefix = "__This."; // "__This." is not part of hierarchy so trim it
                    strParent = strParent.Substring(strPrefix.Length, strParent.Length - strPrefix.Length);
                    oParent = new CodeTypeReferenceExpression(strParent);
                }
            }
            else
            {
                if (((CASTProcedureDecl)oRes.ParentObject.ResolvedElement) !=
                    ((CASTProcedureDecl)oInvokeElem.ParentObject.ResolvedElement))
                {
                    // Refering to uplevel nested class
                    oParent = new CodeTypeReferenceExpression(GetImplicitParent(oInvokeElem, oRes));
                }
                else
                {
                    oParent = null;
                }
            }
            return oParent;
        }

        /// <summary>
        /// SELF resolved to a class is this; otherwise it is treated like a simple name.
        /// </summary>
        internal static CodeExpression ConvertSelfReferenceExpr(CASTSelfReferenceExpr oExpr)
        {
            if (oExpr.ResolvedElement != null && oExpr.ResolvedElement.IsClassDecl)
            {
                return new CodeThisReferenceExpression();
            }
            else
            {
                return ConvertSimpleReferenceExpr(oExpr);
            }
        }

        /// <summary>
        /// PARENT resolved to a class is the C# base reference; otherwise it is treated like a
        /// simple name.
        /// </summary>
        internal static CodeExpression ConvertParentReferenceExpr(CASTParentReferenceExpr oExpr)
        {
            if (oExpr.ResolvedElement != null && oExpr.ResolvedElement.IsClassDecl)
            {
                return new CodeBaseReferenceExpression();
            }
            else
            {
                return ConvertSimpleReferenceExpr(oExpr);
            }
        }

        /// <summary>
        /// Converts Target.Member by what the member resolved to: control container, enum, enum
        /// item, interface, extension method, delegate creation, or a plain event, field, property
        /// or method call.
        /// </summary>
        internal static CodeExpression ConvertMemberReferenceExpr(CASTMemberReferenceExpr oExpr)
        {
            CASTElement oRes = oExpr.ResolvedElement;
            if (oRes is CASTControlContainerDecl)
            {
                return ConvertMemberReferenceControlContainerExpr(oExpr);
            }
            else if (oRes is CASTEnumDecl)
            {
                return new ClaCodeTypeReferenceExpression(((CASTEnumDecl)oRes).FullName);
            }
            else if (oRes is CASTEnumItem)
            {
                // Finds whether the enum item's enum is declared inside a procedure or routine or
                // at global level; the two cases use different type-reference classes for the
                // enum.
                CASTElement oParent = oRes.ParentObject;
                while (!(oParent is CASTNamespace) && !(oParent is CASTModuleDecl) && !(oParent is CASTProcedureDefinition) && !(oParent is CASTRoutineDefinition))
                {
                    oParent = oParent.ParentObject;
                }

                CodeTypeReferenceExpression oTypeRefExpr;
                if (oParent is CASTProcedureDefinition || oParent is CASTRoutineDefinition)
                {
                    oTypeRefExpr = new CodeTypeReferenceExpression(((CASTEnumDecl)oRes.ParentObject).FullName);
                }
                else
                {
                    oTypeRefExpr = new ClaCodeTypeReferenceExpression(((CASTEnumDecl)oRes.ParentObject).FullName);
                }

                return new CodeFieldReferenceExpression(oTypeRefExpr, ((CASTEnumItem)oRes).Orig_Name);
            }
            else if (oRes != null && oRes.IsClassDecl && ((CASTClassDecl)oRes).IsInterface)
            {
                // Referencing an interface through an object casts the object to that interface
                // type.
                return new CodeCastExpression(new ClaCodeTypeReference(((CASTClassDecl)oRes).FullName), Convert(oExpr.TargetObject));
            }
            else if (oExpr.IsExtension)
            {
                // Extension methods without parentheses are still called, with the target as the
                // only argument.
                return ConvertMemberReferenceExtensionMethodExpr(oExpr, new CASTExpressionCollection());
            }
            else if (oRes.GetType() == typeof(CASTProcedureDecl) && oExpr.RefToDelegate)
            {
                return GetCreateDelegateExpr(oExpr);
            }
            else
            {
                string strName;
                CodeExpression oTargetObject;
                ConvertMemberReference(oExpr, out oTargetObject, out strName);

                if (oRes is CASTEventDecl)
                {
                    return new CodeEventReferenceExpression(oTargetObject, strName);
                }
                else if (oRes is CASTVariableDecl ||
                         (oRes != null && oRes.IsClassDecl))
                {
                    return new CodeFieldReferenceExpression(oTargetObject, strName);
                }
                else if (oRes is CASTPropertyDecl)
                {
                    return new CodePropertyReferenceExpression(oTargetObject, strName);
                }
                else if (oRes is CASTProcedureDecl)
                {
                    // A procedure member used without arguments becomes a call with no arguments.
                    CodeMethodReferenceExpression oMethodRef = new CodeMethodReferenceExpression(oTargetObject, TypeConverter.TrimGenericCount(strName));
                    if (oExpr.GenericArgsExists)
                    {
                        oMethodRef.TypeArguments.AddRange(TypeConverter.GetGenericArgs(oExpr.GenericArgs));
                    }
                    return new CodeMethodInvokeExpression(oMethodRef);
                }
                else
                {
                    // Other member kinds yield null.
                    return null;
                }
            }
        }

        /// <summary>
        /// Control containers declared at namespace or module level are fields of the global class;
        /// inside a procedure they are fields with no target. The search starts at the target
        /// itself when it is a namespace, else at the target's declaration's parent.
        /// </summary>
        private static CodeExpression ConvertMemberReferenceControlContainerExpr(CASTMemberReferenceExpr oExpr)
        {
            CASTControlContainerDecl oRes = (CASTControlContainerDecl)oExpr.ResolvedElement;

            CASTElement oParent = oExpr.TargetObject.ResolvedElement is CASTNamespace ?
                                  oExpr.TargetObject.ResolvedElement :
                                  oExpr.TargetObject.ResolvedElement.ParentObject;

            while (!(oParent is CASTNamespace) && !(oParent is CASTModuleDecl) && !(oParent is CASTProcedureDefinition))
            {
                oParent = oParent.ParentObject;
            }

            CodeExpression oTargetReference;

            if (oParent is CASTNamespace || oParent is CASTModuleDecl)
            {
                string strGlobalName = ((CASTDeclaration)oExpr.ResolvedElement).GlobalClassName;
                oTargetReference = new ClaCodeTypeReferenceExpression(oParent.CurrentNamespace.FullName + "." + strGlobalName);
            }
            else
            {
                oTargetReference = null;
            }

            return new CodeFieldReferenceExpression(oTargetReference, oRes.Orig_Name);
        }

        /// <summary>
        /// Computes the target expression and member name for Target.Member, shared by member
        /// references, calls, delegate creation and reference wrappers.
        /// </summary>
        private static void ConvertMemberReference(CASTMemberReferenceExpr oExpr, out CodeExpression oTargetObject, out string strName)
        {
            CASTDeclaration oRes = (CASTDeclaration)oExpr.ResolvedElement;
            CASTExpression oTarget = oExpr.TargetObject;
            CASTElement oTargetResElem = oTarget.ResolvedElement;

            // Members of a QUEUE target map to the "__CLA_RECORD" member, except for the member
            // whose full name is System.Object.ToString.
            if (oTarget.GetExprType() != null && oTarget.GetExprType().InternalType == EClarType.QUEUE && oRes.FullName != "System.Object.ToString")
            {
                strName = "__CLA_RECORD";
            }
            else if (oRes != null && oRes.IsClassDecl)
            {
                strName = ((CASTClassDecl)oRes).GetClassVarName();
            }
            else
            {
                strName = oRes.Orig_Name;
            }

            // Static members are reached through a type. The rule applies to delegate-typed
            // expressions only when the target resolves to a class.
            if (IsCodeStatic(oRes) &&
                (oExpr.GetExprType().InternalType != EClarType.DELEGATE || oTargetResElem is CASTClassDecl))
            {
                // A target that names a namespace or module points at that namespace's global
                // class.
                if (oTargetResElem is CASTNamespace || oTargetResElem is CASTModuleDecl)
                {
                    oTargetObject = new ClaCodeTypeReferenceExpression(oRes.CurrentNamespace.FullName + "." + oRes.GlobalClassName);
                }
                else
                {
                    CASTElement oElem = oExpr.TargetObject.ResolvedElement.ParentObject;
                    while (!(oElem is CASTProcedureDecl) &&
                        !(oElem is CASTProcedureDefinition) &&
                        !(oElem is CASTRoutineDefinition) &&
                        !(oElem is CASTModuleDecl) &&
                        !(oElem is CASTNamespace))
                    {
                        oElem = oElem.ParentObject;
                    }

                    // Classes declared at module or namespace level get a ClaCodeTypeReference,
                    // classes declared inside procedures a plain CodeTypeReference.
                    bool bFullyQualify = (oElem is CASTModuleDecl || oElem is CASTNamespace) ? true : false;
                    CodeTypeReference oCodeTypeRef = bFullyQualify ? new ClaCodeTypeReference(((CASTClassDecl)oTargetResElem).FullName) : new CodeTypeReference(((CASTClassDecl)oTargetResElem).FullName);

                    CodeTypeReferenceCollection oGenericArgs = new CodeTypeReferenceCollection();
                    // Generic arguments written on enclosing member references are put in front of
                    // those already gathered, so the outermost type's arguments come first; the
                    // innermost target of the chain is treated the same way.
                    if (((CASTClassDecl)oTargetResElem).GenericParamsExists)
                    {
                        oGenericArgs.AddRange(TypeConverter.GetGenericArgs(oTarget.GenericArgs));
                    }
                    if (oTarget is CASTMemberReferenceExpr)
                    {
                        CASTMemberReferenceExpr oTargetMemberRefExpr = ((CASTMemberReferenceExpr)oTarget);
                        CASTExpression oInnerTarget = null;
                        while (oTargetMemberRefExpr != null)
                        {
                            if (oTargetMemberRefExpr.GenericArgsExists)
                            {
                                CodeTypeReferenceCollection oTmpCodeTypeRefColl = new CodeTypeReferenceCollection();
                                oTmpCodeTypeRefColl.AddRange(TypeConverter.GetGenericArgs(oTargetMemberRefExpr.GenericArgs));
                                oTmpCodeTypeRefColl.AddRange(oGenericArgs);
                                oGenericArgs = oTmpCodeTypeRefColl;
                            }
                            oInnerTarget = oTargetMemberRefExpr.TargetObject;
                            oTargetMemberRefExpr = oTargetMemberRefExpr.TargetObject as CASTMemberReferenceExpr;
                        }
                        if (oInnerTarget.GenericArgsExists)
                        {
                            CodeTypeReferenceCollection oTmpCodeTypeRefColl = new CodeTypeReferenceCollection();
                            oTmpCodeTypeRefColl.AddRange(TypeConverter.GetGenericArgs(oInnerTarget.GenericArgs));
                            oTmpCodeTypeRefColl.AddRange(oGenericArgs);
                            oGenericArgs = oTmpCodeTypeRefColl;
                        }
                    }
                    oCodeTypeRef.TypeArguments.AddRange(oGenericArgs);

                    oTargetObject = new CodeTypeReferenceExpression(oCodeTypeRef);
                }
            }
            else if (oTarget is CASTSelfReferenceExpr || oTarget is CASTParentReferenceExpr)
            {
                // SELF and PARENT inside a routine or a procedure compiled as a class refer to the
                // object held in the "__This" field, since such code does not run on the object
                // itself.
                bool bIsParent = oTarget is CASTParentReferenceExpr;
                CASTElement oElem = oExpr.ParentObject;
                while (!(oElem is CASTProcedureDefinition) &&
                    !(oElem is CASTRoutineDefinition) &&
                    !(oElem is CASTClassDecl))
                {
                    oElem = oElem.ParentObject;
                }

                if (oElem is CASTRoutineDefinition || (oElem is CASTProcedureDefinition && ((CASTProcedureDefinition)oElem).IsAsClass))
                {
                    // __This.__This
                    if (bIsParent)
                    {
                        // PARENT.virtual method calls the "__Base_" method on __This; other PARENT
                        // members cast __This to the parent class to reach the base member.
                        if ((oRes is CASTProcedureDecl) && ((CASTProcedureDecl)oRes).Virtual)
                        {
                            oTargetObject = new CodeFieldReferenceExpression(new CodeThisReferenceExpression(), "__This");
                            strName = "__Base_" + oRes.Orig_Name;
                        }
                        else
                        {
                            oTargetObject = new CodeCastExpression(new ClaCodeTypeReference(((CASTClassDecl)oTargetResElem).FullName),
                                new CodeFieldReferenceExpression(new CodeThisReferenceExpression(), "__This"));
                        }
                    }
                    else
                    {
                        oTargetObject = new CodeFieldReferenceExpression(new CodeThisReferenceExpression(), "__This");
                    }
                }
                else
                {
                    // Code that runs in the class itself uses base for PARENT and this for SELF.
                    if (bIsParent)
                    {
                        oTargetObject = new CodeBaseReferenceExpression();
                    }
                    else
                    {
                        oTargetObject = new CodeThisReferenceExpression();
                    }
                }
            }
            else
            {
                // Any other target is converted as an ordinary expression.
                oTargetObject = Convert(oExpr.TargetObject);
            }

            // A wrapped, non-reference procedure or routine variable is accessed through the
            // wrapper's value member before the member is applied.
            if (oTargetResElem is CASTVariableDecl)
            {
                if (oTargetResElem.ParentObject is CASTProcedureDefinition || oTargetResElem.ParentObject is CASTRoutineDefinition)
                {
                    if (TypeConverter.IsWrappedReferenceExpr(oTarget) && !oTarget.GetExprType().IsReference)
                    {
                        oTargetObject = new CodeFieldReferenceExpression(oTargetObject, TypeConverter.GetVarWrapperTypeValueName(oTarget.GetExprType().InternalType));
                    }
                }
            }
        }

        /// <summary>
        /// Calls an extension method as a static method, with the target as first argument. The
        /// stripped full name is split at its last dot: "Ns.Ext.M" gives type "Ns.Ext" and method
        /// "M".
        /// </summary>
        private static CodeMethodInvokeExpression ConvertMemberReferenceExtensionMethodExpr(CASTMemberReferenceExpr oExpr, CASTExpressionCollection collArgs)
        {
            CodeMethodInvokeExpression oInvokeExpr = new CodeMethodInvokeExpression();
            CASTProcedureDecl oProcDecl = (CASTProcedureDecl)oExpr.ResolvedElement;

            string strStrippedName = CASTElement.GetStripName(oProcDecl.FullName);
            int iIdx = strStrippedName.LastIndexOf('.');
            string strTypeRef = strStrippedName.Substring(0, iIdx);
            string strMethodName = strStrippedName.Substring(iIdx + 1, strStrippedName.Length - iIdx - 1);

            CodeMethodReferenceExpression oMethodRef = new CodeMethodReferenceExpression(new CodeTypeReferenceExpression(strTypeRef), strMethodName);
            if (oExpr.GenericArgsExists)
            {
                oMethodRef.TypeArguments.AddRange(TypeConverter.GetGenericArgs(oExpr.GenericArgs));
            }
            oInvokeExpr.Method = oMethodRef;

            CASTExpressionCollection collExprs = new CASTExpressionCollection();
            collExprs.Add(oExpr.TargetObject);
            collExprs.AddRange(collArgs);
            oInvokeExpr.Parameters.AddRange(ProcessArguments(oProcDecl, collExprs));

            return oInvokeExpr;
        }

        /// <summary>
        /// Converts calls with arguments. The head is a member, a name (delegate variable,
        /// built-in, or procedure) or any other expression invoked as a delegate; built-ins with
        /// special shapes return early, and the shared tail fills the arguments from the callee's
        /// signature.
        /// </summary>
        internal static CodeExpression ConvertWithArgumentsExpr(CASTWithArgumentsExpr oExpr)
        {
            CodeMethodInvokeExpression oResult = new CodeMethodInvokeExpression();

            // Support for methods, properties and functions
            if (oExpr.Expr is CASTMemberReferenceExpr)
            {
                if (oExpr.Expr.IsExtension)
                {
                    return ConvertMemberReferenceExtensionMethodExpr((CASTMemberReferenceExpr)oExpr.Expr, oExpr.Arguments);
                }

                string strName;
                CodeExpression oTarget;

                // Member calls take their target and name from ConvertMemberReference, and
                // explicit generic arguments become method type arguments.
                ConvertMemberReference((CASTMemberReferenceExpr)oExpr.Expr, out oTarget, out strName);

                CodeMethodReferenceExpression oMethodRef = new CodeMethodReferenceExpression(oTarget, TypeConverter.TrimGenericCount(strName));
                if (oExpr.Expr.GenericArgsExists)
                {
                    oMethodRef.TypeArguments.AddRange(TypeConverter.GetGenericArgs(((CASTMemberReferenceExpr)oExpr.Expr).GenericArgs));
                }
                oResult.Method = oMethodRef;
            }
            else if (oExpr.Expr is CASTSimpleReferenceExpr)
            {
                CASTSimpleReferenceExpr oSimpleRefExpr = (CASTSimpleReferenceExpr)oExpr.Expr;
                // A variable or parameter called with arguments holds a procedure-typed value and
                // is called by its name; captured ones are reached through the closure as in
                // ConvertSimpleReferenceVarOrParamExpr.
                if (oSimpleRefExpr.ResolvedElement is CASTParameterDecl || oSimpleRefExpr.ResolvedElement is CASTVariableDecl)
                {
                    CASTDeclaration oRes = (CASTDeclaration)oSimpleRefExpr.ResolvedElement;
                    CodeMethodReferenceExpression oMethodRef = new CodeMethodReferenceExpression();

                    if (oRes.IsCaptured)
                    {
                        if (IsExprInLambda(oExpr))
                        {
                            CodeExpression oExprTarObj = new CodeThisReferenceExpression();
                            CASTLambdaExpr oExprParentLambda = GetParentLambda(oExpr);
                            if (oRes.ParentObject != oExprParentLambda && IsExprInLambda(oExprParentLambda))
                            {
                                for (CASTLambdaExpr oParentLambda = GetParentLambda(oExprParentLambda); oParentLambda != null && oRes.ParentObject != oParentLambda; oParentLambda = GetParentLambda(oParentLambda))
                                {
                                    oExprTarObj = new CodeFieldReferenceExpression(oExprTarObj, CASTElement.m_LambdaOuter);
                                }
                            }
                            else if (oRes.ParentObject == oExprParentLambda)
                            {
                                oExprTarObj = new CodeVariableReferenceExpression(CASTLambdaDelegateConverter.m_LambdaClassVar);
                            }
                            oMethodRef.MethodName = ((CASTDeclaration)oExpr.Expr.ResolvedElement).Orig_Name;
                            oMethodRef.TargetObject = oExprTarObj;
                        }
                        else
                        {
                            oMethodRef.MethodName = ((CASTDeclaration)oExpr.Expr.ResolvedElement).Orig_Name;
                            oMethodRef.TargetObject = new CodeVariableReferenceExpression(CASTLambdaDelegateConverter.m_LambdaClassVar);
                        }
                    }
                    else
                    {
                        oMethodRef.MethodName = ((CASTDeclaration)oExpr.Expr.ResolvedElement).Orig_Name;
                    }

                    oResult.Method = oMethodRef;
                }
                else if (oSimpleRefExpr.ResolvedElement is CASTProcedureDecl && ((CASTProcedureDecl)oSimpleRefExpr.ResolvedElement).IsBuiltIn)
                {
                    // BOR and BAND become C# bitwise operators. Two operands of the same enum type
                    // keep their enum form; otherwise both are converted to LONG, so BOR(a, b)
                    // becomes (a | b).
                    if (oSimpleRefExpr.Name.Equals("BOR", StringComparison.CurrentCultureIgnoreCase) || oSimpleRefExpr.Name.Equals("BAND", StringComparison.CurrentCultureIgnoreCase))
                    {
                        CodeBinaryOperatorExpression oOperand = new CodeBinaryOperatorExpression();


                        CASTExpression oLeftExpr = (CASTExpression)oExpr.Arguments[0];
                        CASTExpression oRightExpr = (CASTExpression)oExpr.Arguments[1];
                        CASTType oLeftType = oLeftExpr.GetExprType();
                        CASTType oRightType = oRightExpr.GetExprType();



                        if (oLeftType.InternalType == EClarType.ENUM && oRightType.InternalType == EClarType.ENUM && oLeftType.ResolvedDecl.FullName.Equals(oRightType.ResolvedDecl.FullName, StringComparison.CurrentCultureIgnoreCase))
                        {
                            oOperand.Left = Convert(oLeftExpr);
                            oOperand.Right = Convert(oRightExpr);
                        }
                        else
                        {
                            oOperand.Left = TypeConverter.ConvertExpr(new CASTType(EClarType.LONG), oLeftExpr);
                            oOperand.Right = TypeConverter.ConvertExpr(new CASTType(EClarType.LONG), oRightExpr);
                        }

                        if (oSimpleRefExpr.Name.Equals("BOR", StringComparison.CurrentCultureIgnoreCase))
                        {
                            oOperand.Operator = CodeBinaryOperatorType.BitwiseOr;
                        }
                        else if (oSimpleRefExpr.Name.Equals("BAND", StringComparison.CurrentCultureIgnoreCase))
                        {
                            oOperand.Operator = CodeBinaryOperatorType.BitwiseAnd;
                        }

                        return oOperand;
                    }
                    else if (oSimpleRefExpr.Name.Equals("NULL", StringComparison.CurrentCultureIgnoreCase) || oSimpleRefExpr.Name.Equals("SETNULL", StringComparison.CurrentCultureIgnoreCase) || oSimpleRefExpr.Name.Equals("SETNONULL", StringComparison.CurrentCultureIgnoreCase))
                    {
                        // NULL, SETNULL and SETNONULL take a field reference, the second argument
                        // when two are given; the call receives the outermost object of that
                        // reference (File for File.Record.Field) and the field's offset.
                        CodeMethodInvokeExpression oInvoke = new CodeMethodInvokeExpression();
                        oInvoke.Method = new CodeMethodReferenceExpression(new ClaCodeTypeReferenceExpression(m_strClarion_RTLProcs),
                        ((CASTProcedureDecl)oSimpleRefExpr.ResolvedElement).Orig_Name);

                        CASTExpression oDimExpr;
                        if (oExpr.Arguments.Count == 1)
                        {
                            oDimExpr = (CASTExpression)oExpr.Arguments[0];
                        }
                        else
                        {
                            oDimExpr = (CASTExpression)oExpr.Arguments[1];
                        }
                        CASTExpression oPrefix = ((CASTMemberReferenceExpr)oDimExpr).TargetObject;
                        while (oPrefix is CASTMemberReferenceExpr)
                        {
                            oPrefix = ((CASTMemberReferenceExpr)oPrefix).TargetObject;
                        }

                        oInvoke.Parameters.Add(Convert(oPrefix));
                        oInvoke.Parameters.Add(new CodePrimitiveExpression(oDimExpr.GetOffset()));

                        return oInvoke;
                    }
                    else if (oSimpleRefExpr.Name.Equals("OMITTED", StringComparison.CurrentCultureIgnoreCase))
                    {
                        // OMITTED at namespace or module level, or in a routine of such code, is
                        // the literal true. Otherwise it calls RTLSupport.OMITTED with the
                        // optional-flags variable (or null), the parameter count, the parameter
                        // position and the embedded flag.
                        CodeMethodInvokeExpression oInvoke = new CodeMethodInvokeExpression();

                        CASTElement oParent = oExpr.ParentObject;
                        while (oParent.GetType() != typeof(CASTProcedureDefinition) &&
                            oParent.GetType() != typeof(CASTRoutineDefinition) &&
                            oParent.GetType() != typeof(CASTNamespace) && oParent.GetType() != typeof(CASTModuleDecl))
                            oParent = oParent.ParentObject;

                        if (oParent is CASTNamespace || oParent is CASTModuleDecl || 
                            (oParent is CASTRoutineDefinition && (oParent.ParentObject is CASTNamespace || oParent.ParentObject is CASTModuleDecl)))
                        {
                            return new CodePrimitiveExpression(true);
                        }

                        CASTProcedureDecl oProcDecl;
                        if (oParent is CASTProcedureDefinition)
                        {
                            oProcDecl = (CASTProcedureDecl)oParent.ResolvedElement;
                        }
                        else
                        {
                            oProcDecl = (CASTProcedureDecl)oParent.ParentObject.ResolvedElement;
                        }

                        CASTElement oEncProc = oProcDecl.ParentObject;
                        // A procedure declared in a class or an interface realization is embedded,
                        // which moves its parameter positions up by one.
                        bool bEmbedded = (oEncProc != null && oEncProc.IsClassDecl) || oEncProc is CASTInterfaceRealization;



                        oInvoke.Method = new CodeMethodReferenceExpression(new ClaCodeTypeReferenceExpression(m_strClarion_RTLSupport),
                            "OMITTED");


                        if (oProcDecl.HasOptionalParams)
                        {
                            oInvoke.Parameters.Add(new CodeVariableReferenceExpression("__CLA___IsOptional"));
                        }
                        else
                        {
                            oInvoke.Parameters.Add(new CodePrimitiveExpression(null));
                        }
                        oInvoke.Parameters.Add(new CodePrimitiveExpression(oProcDecl.Parameters.Count));
                        // For a parameter name the 1-based position is counted by name: OMITTED(B)
                        // for parameters (A, B, C) gives 2, or 3 in an embedded procedure. A name
                        // not in the list ends at Count + 1.
                        if (((CASTExpression)oExpr.Arguments[0]).ResolvedElement is CASTParameterDecl)
                        {
                            int iParIdx = 1;
                            foreach (CASTParameterDecl oParIter in oProcDecl.Parameters.Items)
                            {
                                if ((oParIter).Name == ((CASTParameterDecl)((CASTExpression)oExpr.Arguments[0]).ResolvedElement).Name)
                                    break;
                                iParIdx++;
                            }

                            if (bEmbedded)
                                iParIdx++;

                            oInvoke.Parameters.Add(new CodePrimitiveExpression(iParIdx));
                        }
                        else
                        {
                            // When the argument is not a parameter reference it is taken as a
                            // position number and converted to SIGNED (Int32, as the runtime's
                            // OMITTED takes), for example OMITTED(2).
                            oInvoke.Parameters.Add(TypeConverter.ConvertExpr(new CASTType(EClarType.SIGNED), ((CASTExpression)oExpr.Arguments[0]).GetExprType(), Convert((CASTExpression)oExpr.Arguments[0])));
                        }
                        oInvoke.Parameters.Add(new CodePrimitiveExpression(bEmbedded));
                        return oInvoke;
                    }
                    else if (oSimpleRefExpr.Name.Equals("BIND", StringComparison.CurrentCultureIgnoreCase))
                    {

                        // BIND classifies its arguments to find the field to inspect: one GROUP
                        // argument, or two arguments whose first is an array or a non-array ANY or
                        // internal-type value.
                        CodeMethodReferenceExpression oMethodRef = new CodeMethodReferenceExpression(new ClaCodeTypeReferenceExpression(m_strClarion_RTLProcs),
                        ((CASTProcedureDecl)oSimpleRefExpr.ResolvedElement).Orig_Name);

                        bool bGroupVariables = (oExpr.Arguments.Count == 1) ? (((CASTExpression)oExpr.Arguments[0]).GetExprType().InternalType == EClarType.GROUP) : false;
                        bool bArrayVariables = (oExpr.Arguments.Count == 2) ? (((CASTExpression)oExpr.Arguments[0]).GetExprType().Dimensions > 0) : false;
                        bool bInternalVariables = (oExpr.Arguments.Count == 2) ? ( ((CASTExpression)oExpr.Arguments[0]).GetExprType().Dimensions == 0 && (TypeConverter.IsAny(((CASTExpression)oExpr.Arguments[0]).GetExprType()) || TypeConverter.IsInternalType(((CASTExpression)oExpr.Arguments[0]).GetExprType().InternalType)) ) : false;

                        CASTExpression oDimensionExpr;
                        if (bGroupVariables)
                            oDimensionExpr = (CASTExpression)oExpr.Arguments[0];
                        else if (bArrayVariables || bInternalVariables)
                            oDimensionExpr = (CASTExpression)oExpr.Arguments[1];
                        else
                            oDimensionExpr = null;

                        bool bIsMemo = (oDimensionExpr != null) ? (oDimensionExpr.GetExprType().InternalType == EClarType.MEMO) : false;
                        bool bIsQueue = false;
                        // A MEMO field, or a field reached through a group marked IsRecord, counts
                        // as belonging to a record.
                        if (!bIsMemo)
                            if (oDimensionExpr != null && oDimensionExpr is CASTMemberReferenceExpr && ((CASTMemberReferenceExpr)oDimensionExpr).TargetObject != null)
                            {
                                for (CASTElement oParentRes = ((CASTMemberReferenceExpr)oDimensionExpr).TargetObject.ResolvedElement; oParentRes != null && oParentRes.IsClassDecl; oParentRes = oParentRes.ParentObject)
                                    if (oParentRes is CASTGroupDecl && ((CASTGroupDecl)oParentRes).IsRecord)
                                    {
                                        bIsQueue = true;
                                        break;
                                    }
                            }

                        CASTExpression oFileExpr = null;
                        if (oDimensionExpr is CASTMemberReferenceExpr)
                        {
                            oFileExpr = ((CASTMemberReferenceExpr)oDimensionExpr).TargetObject;
                            while (oFileExpr is CASTMemberReferenceExpr)
                                oFileExpr = ((CASTMemberReferenceExpr)oFileExpr).TargetObject;
                        }

                        if (oDimensionExpr != null && oDimensionExpr is CASTMemberReferenceExpr)
                        {
                            // For record or memo fields whose outermost target is a FILE, the FILE
                            // is appended after the regular arguments.
                            if ((bIsQueue || bIsMemo) && oFileExpr.ResolvedElement is CASTFileDecl)
                            {
                                CodeMethodInvokeExpression oInvoke = new CodeMethodInvokeExpression();
                                oInvoke.Method = oMethodRef;

                                oInvoke.Parameters.AddRange(ProcessArguments((CASTProcedureDecl)oExpr.Expr.ResolvedElement, oExpr.Arguments));

                                oInvoke.Parameters.Add(Convert(oFileExpr));
                                return oInvoke;
                            }
                        }

                        // BIND with a delegate-typed second parameter passes the procedure as a
                        // MethodInfo found by reflection: GetMethod on the procedure's global
                        // class with its name, static/public/non-public flags, a null binder, the
                        // parameter types, and a ParameterModifier array of that length.
                        if (oExpr.Expr.ResolvedElement is CASTProcedureDecl && ((CASTProcedureDecl)oExpr.Expr.ResolvedElement).Parameters.Items.Count == 2 && ((CASTParameterDecl)((CASTProcedureDecl)oExpr.Expr.ResolvedElement).Parameters.Items[1]).Type.AsDelegate)
                        {
                            oResult.Method = oMethodRef;

                            CASTProcedureDecl oBindProc = (CASTProcedureDecl)oExpr.Expr.ResolvedElement;
                            oResult.Parameters.Add(TypeConverter.ConvertArgument(((CASTParameterDecl)oBindProc.Parameters.Items[0]), (CASTExpression)oExpr.Arguments[0]));

                            CASTProcedureDecl oProcForBind = (CASTProcedureDecl)((CASTExpression)oExpr.Arguments[1]).ResolvedElement;
                            List<CodeExpression> types = new List<CodeExpression>();
                            foreach (CASTParameterDecl oPar in oProcForBind.Parameters.Items)
                            {
                                types.Add(new CodeTypeOfExpression(new ClaCodeTypeReference(oPar.Type.ResolvedDecl.FullName)));
                            }

                            CodeMethodReferenceExpression typeGetMethod = new CodeMethodReferenceExpression(new CodeTypeOfExpression(new ClaCodeTypeReference(oProcForBind.CurrentNamespace.FullName + "." + oProcForBind.GlobalClassName)), "GetMethod");

                            CodeMethodInvokeExpression getMethodInvoke = new CodeMethodInvokeExpression(
                                typeGetMethod,
                                new CodePrimitiveExpression(oProcForBind.Orig_Name),
                                new CodeSnippetExpression("global::System.Reflection.BindingFlags.Static | global::System.Reflection.BindingFlags.NonPublic | global::System.Reflection.BindingFlags.Public"),
                                new CodePrimitiveExpression(null),
                                new CodeArrayCreateExpression(new ClaCodeTypeReference("System.Type"), types.ToArray()),
                                new CodeArrayCreateExpression(new ClaCodeTypeReference("System.Reflection.ParameterModifier"), new CodePrimitiveExpression(types.Count))
                                );

                            oResult.Parameters.Add(getMethodInvoke);

                            return oResult;
                        }
                        else
                        {
                            oResult.Method = oMethodRef;
                        }
                    }
                    else if (oExpr.CompileUnit.Index1 && 
                             (oSimpleRefExpr.Name.Equals("MAXIMUM", StringComparison.CurrentCultureIgnoreCase) ||
                              oSimpleRefExpr.Name.Equals("INSTRING", StringComparison.CurrentCultureIgnoreCase) ||
                              oSimpleRefExpr.Name.Equals("SUB", StringComparison.CurrentCultureIgnoreCase)))
                    {
                        // With the unit's Index1 flag set, MAXIMUM, INSTRING and SUB receive true
                        // as a leading argument before the regular ones added in the shared tail.
                        oResult.Method = new CodeMethodReferenceExpression(new ClaCodeTypeReferenceExpression(m_strClarion_RTLProcs),
                            ((CASTProcedureDecl)oSimpleRefExpr.ResolvedElement).Orig_Name);
                        oResult.Parameters.Add(new CodePrimitiveExpression(true));
                    }
                    else
                    {
                        // Other built-ins are static methods of Clarion.RTLProcs, with explicit
                        // generic arguments attached.
                        CodeMethodReferenceExpression oMethodRef = new CodeMethodReferenceExpression(new ClaCodeTypeReferenceExpression(m_strClarion_RTLProcs),
                            TypeConverter.TrimGenericCount(((CASTProcedureDecl)oSimpleRefExpr.ResolvedElement).Orig_Name));

                        if (oSimpleRefExpr.GenericArgsExists)
                        {
                            oMethodRef.TypeArguments.AddRange(TypeConverter.GetGenericArgs(oSimpleRefExpr.GenericArgs));
                        }
                        
                        oResult.Method = oMethodRef;
                    }

                }
                else
                {
                    CodeMethodReferenceExpression oMethodRef = new CodeMethodReferenceExpression();

                    // An ordinary procedure is called on the nearest enclosing class type or,
                    // failing that, on the global class of its namespace.
                    oMethodRef.MethodName = TypeConverter.TrimGenericCount(((CASTDeclaration)oSimpleRefExpr.ResolvedElement).Orig_Name);
                    if (oSimpleRefExpr.GenericArgsExists)
                    {
                        oMethodRef.TypeArguments.AddRange(TypeConverter.GetGenericArgs(oSimpleRefExpr.GenericArgs));
                    }


                    CASTElement oParentRes = oExpr.ResolvedElement.ParentObject;
                    while (oParentRes != null && !oParentRes.IsClassDecl && !(oParentRes is CASTNamespace))
                        oParentRes = oParentRes.ParentObject;

                    if (oParentRes != null && oParentRes.IsClassDecl)
                    {
                        oMethodRef.TargetObject = new ClaCodeTypeReferenceExpression(((CASTClassDecl)oParentRes).FullName);
                    }
                    else
                    {
                        string strGlobalName = ((CASTDeclaration)oExpr.ResolvedElement).GlobalClassName;
                        oMethodRef.TargetObject = new ClaCodeTypeReferenceExpression(((CASTNamespace)oParentRes).FullName + "." + strGlobalName);
                    }


                    oResult.Method = oMethodRef;
                }
            }
            else
            {
                // This branch for delegate with WITH ARGUMENT
                CodeDelegateInvokeExpression oDelegateExpr = new CodeDelegateInvokeExpression();

                // Other heads are evaluated and invoked as a delegate, with arguments matched to
                // the delegate's procedure type.
                oDelegateExpr.TargetObject = Convert(oExpr.Expr);

                oDelegateExpr.Parameters.AddRange(ProcessArguments(
                    (CASTProcedureDecl)oExpr.Expr.GetExprType().ResolvedElement, oExpr.Arguments));

                return oDelegateExpr;
            }

            {
                // Finds the signature to match arguments against: the procedure type of a
                // variable, parameter or property result, or the called procedure itself.
                CASTProcedureDecl oProcDecl;
                if (oExpr.Expr.ResolvedElement is CASTVariableDecl)
                {
                    oProcDecl = (CASTProcedureDecl)((CASTVariableDecl)oExpr.Expr.ResolvedElement).Type.ResolvedElement;
                }
                else if (oExpr.Expr.ResolvedElement is CASTParameterDecl)
                {
                    oProcDecl = (CASTProcedureDecl)((CASTParameterDecl)oExpr.Expr.ResolvedElement).Type.ResolvedElement;
                }
                else if (oExpr.Expr.ResolvedElement is CASTPropertyDecl)
                {
                    oProcDecl = (CASTProcedureDecl)((CASTPropertyDecl)oExpr.Expr.ResolvedElement).ReturnType.ResolvedElement;
                }
                else
                {
                    oProcDecl = (CASTProcedureDecl)oExpr.Expr.ResolvedElement;
                }

                // Queue sort calls take the queue as first argument, then either a comparison
                // delegate or an array of key indices.
                if (oProcDecl.QueueSortFunc || oProcDecl.QueueSortKeys)
                {
                    oResult.Parameters.Add(Convert((CASTExpression)oExpr.Arguments[0]));
                    if (oProcDecl.QueueSortFunc)
                    {
                        // The sort procedure is registered with the code generator, which gives
                        // the helper class name; the call gets new QueCompareFunc(new Helper(new
                        // Helper.__QueDelegate(proc)).__CLA___Compare).
                        string strQueFunc = CASTCodeGenerator.GetInstance().AddQueFunc((CASTProcedureDecl)((CASTExpression)oExpr.Arguments[1]).ResolvedElement);

                        CodeObjectCreateExpression oQueSortFuncDelegateObject = new CodeObjectCreateExpression();
                        oQueSortFuncDelegateObject.CreateType = new ClaCodeTypeReference("Clarion.RTL.__CLA_InternalSupport." + strQueFunc + ".__QueDelegate");

                        CodeExpression oQueSortFuncExpr;
                        if (oExpr.Arguments[1] is CASTSimpleReferenceExpr)
                        {
                            oQueSortFuncExpr = ConvertSimpleReferenceProcedureExpr((CASTExpression)oExpr.Arguments[1]);
                        }
                        else
                        {
                            oQueSortFuncExpr = ((CodeMethodInvokeExpression)Convert((CASTExpression)oExpr.Arguments[1])).Method;
                        }

                        oQueSortFuncDelegateObject.Parameters.Add(oQueSortFuncExpr);

                        CodeObjectCreateExpression oSortClassObject = new CodeObjectCreateExpression();
                        oSortClassObject.CreateType = new ClaCodeTypeReference("Clarion.RTL.__CLA_InternalSupport." + strQueFunc);
                        oSortClassObject.Parameters.Add(oQueSortFuncDelegateObject);

                        CodeDelegateCreateExpression oCodeDelegateCreateExpr = new CodeDelegateCreateExpression();
                        oCodeDelegateCreateExpr.DelegateType = new ClaCodeTypeReference(m_strClarion + ".QueCompareFunc");
                        oCodeDelegateCreateExpr.TargetObject = oSortClassObject;
                        oCodeDelegateCreateExpr.MethodName = "__CLA___Compare";
                        oResult.Parameters.Add(oCodeDelegateCreateExpr);
                    }
                    else
                    {
                        // Key sort: every argument after the first is turned into a key index by
                        // FindKey and placed in an int array.
                        CodeArrayCreateExpression oArrExpr = new CodeArrayCreateExpression();
                        oArrExpr.CreateType = new ClaCodeTypeReference("System.Int32");
                        bool bIsFirstExpr = true;
                        if (oExpr.ArgumentsExists)
                        {
                            foreach (CASTExpression oExpr2 in oExpr.Arguments)
                            {
                                if (bIsFirstExpr)
                                {
                                    bIsFirstExpr = false;
                                    continue;
                                }
                                int iCompIdx = CASTQueueSupport.CASTPath.FindKey(oExpr2);
                                oArrExpr.Initializers.Add(new CodePrimitiveExpression(iCompIdx));
                            }
                        }
                        oResult.Parameters.Add(oArrExpr);
                    }
                }
                else
                {
                    CodeExpressionCollection oArgs = ProcessArguments(oProcDecl, oExpr.Arguments);
                    oResult.Parameters.AddRange(oArgs);
                }

                return oResult;
            }
        }

        /// <summary>
        /// Matches call arguments to declared parameters by position. A PARAMS parameter takes all
        /// remaining arguments. Optional parameters without DEFAULT expand to a flag and a value:
        /// PROC(a, &lt;b&gt;) called with one argument gives a, true, placeholder; with two, a,
        /// false, b.
        /// </summary>
        private static CodeExpressionCollection ProcessArguments(CASTProcedureDecl oProcDecl, CASTExpressionCollection collArguments)
        {
            CodeExpressionCollection collExprs = new CodeExpressionCollection();

            int iArgNo = 0;
            foreach (CASTParameterDecl oParm in oProcDecl.Parameters.Items)
            {
                if (oParm.IsParams)
                {
                    while (collArguments.Count > iArgNo)
                    {
                        CodeExpression oExpr = TypeConverter.ConvertArgument(oParm, (CASTExpression)collArguments[iArgNo]);
                        collExprs.Add(oExpr);
                        iArgNo++;
                    }
                }
                else
                {
                    if (oParm.IsOptional)
                    {
                        // An optional parameter is omitted when the argument list is too short or
                        // holds an empty expression at that position.
                        if (collArguments.Count <= iArgNo || ((CASTExpression)collArguments[iArgNo]).GetType() == typeof(CASTEmptyExpr))
                        {
                            // An omitted by-reference or out parameter is passed as ref or out to
                            // the Param field of a new ClaOmittedParamByRef<T> holding the default
                            // value, so there is still a variable to bind to.
                            if (oParm.ByRef || oParm.IsOut)
                            {
                                CodeDirectionExpression oDirectionExpr = new CodeDirectionExpression();
                                // Mark called param as skipped & supply default, if declared

                                oDirectionExpr.Expression = new CodeFieldReferenceExpression(
                                    new CodeObjectCreateExpression(
                                        new ClaCodeTypeReference("Clarion.RTLSupport.ClaOmittedParamByRef", new ClaCodeTypeReference(oParm.Type.ResolvedDecl.GetFullName())),
                                        TypeConverter.ConvertArgument(oParm, oParm.DefaultValue)),
                                    "Param");

                                if (oParm.IsOut)
                                {
                                    oDirectionExpr.Direction = System.CodeDom.FieldDirection.Out;
                                }
                                else if (oParm.ByRef)
                                {
                                    oDirectionExpr.Direction = System.CodeDom.FieldDirection.Ref;
                                }

                                collExprs.Add(oDirectionExpr);
                            }
                            else
                            {
                                // An omitted value parameter with DEFAULT gets its default value,
                                // with no flag.
                                if (oParm.DefaultAttribute)
                                {
                                    collExprs.Add(TypeConverter.ConvertArgument(oParm, oParm.DefaultValue));
                                }
                                else
                                {
                                    collExprs.Add(new CodePrimitiveExpression(true));

                                    // Without DEFAULT the value slot is new T() for non-reference,
                                    // non-array value types, and null otherwise.
                                    if (oParm.Type.IsValueType() && !(oParm.Type.IsReference || oParm.Type.Dimensions > 0))
                                    {
                                        // Omit non-default non-reference value types as this is compiled as struct in .NET and any non-value (e.g. null) can't be supplied
                                        collExprs.Add(new CodeObjectCreateExpression(new ClaCodeTypeReference(oParm.Type.ClassDecl.FullName)));
                                    }
                                    else
                                    {
                                        collExprs.Add(new CodePrimitiveExpression(null));
                                    }
                                }
                            }
                            // The omitted argument's position is consumed here, and continue skips
                            // the increment at the end of the loop.
                            iArgNo++;
                            continue;
                        }
                    }

                    // A supplied optional parameter without DEFAULT is preceded by false, meaning
                    // present.
                    if (oParm.IsOptional && !oParm.DefaultAttribute)
                    {
                        collExprs.Add(new CodePrimitiveExpression(false));
                    }

                    {
                        CodeDirectionExpression oExpr = new CodeDirectionExpression();
                        // The argument is converted to the parameter type; out parameters get out,
                        // and parameters that IsParamReference treats as references get ref.
                        oExpr.Expression = TypeConverter.ConvertArgument(oParm, ((CASTExpression)collArguments[iArgNo]));
                        if (oParm.IsOut)
                        {
                            oExpr.Direction = System.CodeDom.FieldDirection.Out;
                        }
                        else if (CASTDeclarationConverterBase.IsParamReference(oParm))
                        {
                            oExpr.Direction = System.CodeDom.FieldDirection.Ref;
                        }
                        collExprs.Add(oExpr);
                    }
                }

                iArgNo++;
            }

            return collExprs;
        }

        /// <summary>
        /// Indexers become C# indexer access with their arguments processed like a call. Arrays
        /// with one index per dimension become element access, each index converted to LONG and
        /// lowered by one when the unit's Index1 flag is set (A[3] becomes A[2]); any other index
        /// count is handed to the runtime GetSlice method.
        /// </summary>
        internal static CodeExpression ConvertWithIndicesExpr(CASTWithIndicesExpr oExpr)
        {
            if (oExpr.ResolvedElement is CASTIndexerDecl)
            {
                CodeIndexerExpression oResultExpr = new CodeIndexerExpression();

                oResultExpr.TargetObject = Convert(oExpr.Expr);

                CodeExpressionCollection oArgExprs = ProcessArguments((CASTProcedureDecl)oExpr.ResolvedElement, oExpr.Indices);
                oResultExpr.Indices.AddRange(oArgExprs);
                return oResultExpr;
            }

            int iArrDim = oExpr.Expr.GetExprType().Dimensions;
            if (iArrDim == oExpr.Indices.Count)
            {
                CodeIndexerExpression oResultExpr = new CodeIndexerExpression();
                oResultExpr.TargetObject = Convert(oExpr.Expr);
                if (oExpr.IndicesExists)
                {
                    foreach (CASTExpression oIndex in oExpr.Indices)
                    {
                        CodeExpression oIndexExpr = TypeConverter.ConvertExpr(new CASTType(EClarType.LONG), oIndex);
                        if (oExpr.CompileUnit.Index1)
                            oResultExpr.Indices.Add(TypeConverter.GetDecrementedExpr(oIndexExpr));
                        else
                            oResultExpr.Indices.Add(oIndexExpr);
                    }
                }
                return oResultExpr;
            }

            return TypeConverter.GetSlicingMethod(oExpr, "GetSlice");
        }

        /// <summary>
        /// Decides whether a declaration is reached through a type instead of an instance: STATIC
        /// or THREAD declarations, anything declared at module or namespace level, and
        /// non-procedure declarations whose parent is not a class, procedure or routine. Procedures
        /// count as static only through the first three conditions.
        /// </summary>
        internal static bool IsCodeStatic(CASTDeclaration oDecl)
        {
            if (oDecl.IsStatic ||
                oDecl.ParentObject is CASTModuleDecl ||
                oDecl.ParentObject is CASTNamespace ||
                !(oDecl is CASTProcedureDecl ||
                  oDecl.ParentObject is CASTClassDecl ||
                  oDecl.ParentObject is CASTProcedureDefinition ||
                  oDecl.ParentObject is CASTRoutineDefinition) ||
                oDecl.Threaded)
            {
                return true;
            }

            return false;
        }

        /// <summary>
        /// Procedure names used as delegate values become delegate creations; NULL-typed
        /// expressions and everything else are converted normally.
        /// </summary>
        internal static CodeExpression ConvertDelegate(CASTExpression oExpr)
        {
            CASTElement oRes = oExpr.ResolvedElement;

            if (oExpr.GetExprType().InternalType != EClarType.NULL)
            {
                if (((oExpr is CASTSimpleReferenceExpr) || (oExpr is CASTMemberReferenceExpr)) && oRes.GetType() == typeof(CASTProcedureDecl) && oExpr.RefToDelegate)
                {
                    return GetCreateDelegateExpr(oExpr);
                }
            }

            return Convert(oExpr);
        }

        /// <summary>
        /// Creates a delegate of the procedure type for a named procedure; the delegate type is
        /// spelled from the procedure type's full name with its generic arguments.
        /// </summary>
        internal static CodeExpression GetCreateDelegateExpr(CASTExpression oExpr)
        {
            CodeDelegateCreateExpression oDelegateExpr = new CodeDelegateCreateExpression();

            String strMethodName = ((CASTProcedureDecl)oExpr.GetExprType().ResolvedElement).FullName;
            string strTargetClass = null;
            int iIdx = strMethodName.LastIndexOf('.');
            strTargetClass = strMethodName.Substring(0, iIdx);
            strMethodName = strMethodName.Substring(iIdx + 1, strMethodName.Length - iIdx - 1);

            oDelegateExpr.DelegateType = new ClaCodeTypeReference(strTargetClass + "." + strMethodName);
            if (oExpr.GetExprType().GenericArgsExists)
            {
                oDelegateExpr.DelegateType.TypeArguments.AddRange(TypeConverter.GetGenericArgs(oExpr.GetExprType().GenericArgs));
            }

            string strName;
            CodeExpression oTargetObject;

            if (oExpr is CASTMemberReferenceExpr)
            {
                ConvertMemberReference((CASTMemberReferenceExpr)oExpr, out oTargetObject, out strName);
            }
            else
            {
                ConvertSimpleReferenceProcedureExpr((CASTSimpleReferenceExpr)oExpr, out oTargetObject, out strName);
            }

            oDelegateExpr.MethodName = strName;
            oDelegateExpr.TargetObject = oTargetObject;

            // A procedure whose STRING parameter takes the procedure type's Clarion string
            // (CASTProcedureDecl.PassesClaStringAsString) is called from a lambda that converts
            // it, e.g. new ThreadProc1((__CLA_p0) => Worker(((string)(__CLA_p0)))).
            CASTProcedureDecl oDelegate = (CASTProcedureDecl)oExpr.GetExprType().ResolvedElement;
            // Parameters are compared pairwise, up to the shorter list; each generated lambda
            // parameter is named from CASTCodeGenerator.m_Tag plus "p" and its index.
            CASTProcedureDecl oProc = (CASTProcedureDecl)oExpr.ResolvedElement;
            CodeMethodInvokeExpression oCall = new CodeMethodInvokeExpression(oTargetObject, strName);
            string strParams = "";
            bool bConvert = false;
            for (int i = 0; i < oDelegate.Parameters.Count && i < oProc.Parameters.Count; i++)
            {
                CASTParameterDecl oParm = (CASTParameterDecl)oDelegate.Parameters.Items[i];
                CASTParameterDecl oProcParm = (CASTParameterDecl)oProc.Parameters.Items[i];
                CodeExpression oArg = new CodeVariableReferenceExpression(CASTCodeGenerator.m_Tag + "p" + i);
                strParams += (i > 0 ? ", " : "") + CASTCodeGenerator.m_Tag + "p" + i;
                if (CASTProcedureDecl.PassesClaStringAsString(oParm, oProcParm))
                {
                    oArg = TypeConverter.ConvertExpr(oProcParm.Type, oParm.Type, oArg);
                    bConvert = true;
                }
                oCall.Parameters.Add(oArg);
            }
            // Only when some parameter needs conversion is the plain delegate replaced by new
            // DelegateType((params) => call) text; otherwise the direct method delegate is
            // returned.
            if (bConvert)
            {
                return new CodeObjectCreateExpression(oDelegateExpr.DelegateType, new CodeSnippetExpression("(" + strParams + ") => " + GetCSRepresentation(oCall)));
            }
            return oDelegateExpr;
        }

        /// <summary>
        /// Wraps a variable or parameter of a procedure compiled as a class in a field wrapper from
        /// Clarion.RefWraps. The arguments are getter and setter delegates bound to the procedure
        /// object, the declaration and group offsets, and the owner object in compact mode for
        /// non-static declarations or null otherwise.
        /// </summary>
        internal static CodeObjectCreateExpression GetCreateRefWrapExprForVarOrParamOfProcAsClass(CASTExpression oExpr)
        {
            bool bAsMethodOfEmbed = false;

            CASTElement oEnclosingElement = oExpr.ParentObject;

            while (oEnclosingElement != null && oEnclosingElement.GetType() != typeof(CASTProcedureDefinition))
            {
                oEnclosingElement = oEnclosingElement.ParentObject;
            }

            // When the enclosing procedure is a class method, the accessors are bound to
            // "__Parent" instead of this.
            if (oEnclosingElement != null && oEnclosingElement.ResolvedElement.ParentObject is CASTClassDecl)
            {
                bAsMethodOfEmbed = true;
            }

            CodeExpression oParent;

            if (bAsMethodOfEmbed)
            {
                oParent = new ClaCodeTypeReferenceExpression("__Parent");
            }
            else
            {
                oParent = new CodeThisReferenceExpression();
            }

            string strBaseClassTypeName = m_strClarion_RefWraps + "." + TypeConverter.GetFieldWrapperTypeName(oExpr.GetExprType().InternalType);

            CodeObjectCreateExpression oObjectCreateExpr = new CodeObjectCreateExpression();

            oObjectCreateExpr.CreateType = new ClaCodeTypeReference(m_strClarion_RefWraps + "." + TypeConverter.GetFieldWrapperTypeName(oExpr.GetExprType().InternalType));

            oObjectCreateExpr.Parameters.Add(new CodeDelegateCreateExpression(
                new ClaCodeTypeReference(strBaseClassTypeName + ".GetterDelegate"),
                oParent,
                CASTReferenceWrapperSupport.GenAccessorName((IASTNamedObjectDecl)oExpr.ResolvedElement, false, false)));

            oObjectCreateExpr.Parameters.Add(new CodeDelegateCreateExpression(
                new ClaCodeTypeReference(strBaseClassTypeName + ".SetterDelegate"),
                oParent,
                CASTReferenceWrapperSupport.GenAccessorName((IASTNamedObjectDecl)oExpr.ResolvedElement, true, false)));

            // NOTE: this method computes declaration offset
            int iDeclOffset = oExpr.GetOffset();
            oObjectCreateExpr.Parameters.Add(new CodePrimitiveExpression(iDeclOffset));

            // NOTE: this method computes group offset
            int iGroupOffset = oExpr.GetGroupOffset();
            oObjectCreateExpr.Parameters.Add(new CodePrimitiveExpression(iGroupOffset));

            if (CASTCodeGenerator.GetInstance().GetCompOpt().compact && !IsCodeStatic((CASTDeclaration)oExpr.ResolvedElement))
            {
                // The owner object is added only under the compact option for non-static
                // declarations.
                oObjectCreateExpr.Parameters.Add(oParent);
            }
            else
            {
                oObjectCreateExpr.Parameters.Add(new CodePrimitiveExpression(null));
            }

            return oObjectCreateExpr;
        }

        /// <summary>
        /// Produces a reference to a variable, parameter or new object. References and new objects
        /// convert directly, with new decimal, DATE or TIME values wrapped in a variable wrapper;
        /// procedure-as-class locals and globals get field wrappers; other locals and routine
        /// variables convert directly.
        /// </summary>
        internal static CodeExpression GetRefToBaseType(CASTExpression oExpr)
        {
            CodeExpression oRet;

            if (oExpr.GetExprType().IsReference || oExpr is CASTObjectCreateExpr)
            {
                oRet = Convert(oExpr);

                EClarType eType = oExpr.GetExprType().InternalType;

                if (oExpr is CASTObjectCreateExpr && (TypeConverter.IsClaDec(eType) ||
                                                      eType == EClarType.DECIMAL ||
                                                      eType == EClarType.TIME ||
                                                      eType == EClarType.DATE))
                {
                    ClaCodeTypeReference oWrapperClassRef = new ClaCodeTypeReference(m_strClarion_RefWraps + "." + TypeConverter.GetVarWrapperTypeName(eType));
                    oRet = new CodeObjectCreateExpression(oWrapperClassRef, oRet);
                }
            }
            else if (oExpr.ResolvedElement is CASTParameterDecl ||
                    ((CASTVariableDecl)oExpr.ResolvedElement).ParentObject is CASTProcedureDefinition)
            {
                // Parameters and procedure locals take a wrapper only when the procedure is
                // compiled as a class; the cast requires the declaration's parent to be a
                // procedure definition.
                if (((CASTProcedureDefinition)oExpr.ResolvedElement.ParentObject).IsAsClass)
                {
                    //
                    // VAR or PARAMETER bound to Procedure (as class)
                    //
                    oRet = GetCreateRefWrapExprForVarOrParamOfProcAsClass(oExpr);
                }
                else
                {
                    oRet = Convert(oExpr);
                }
            }
            else if (((CASTVariableDecl)oExpr.ResolvedElement).ParentObject is CASTRoutineDefinition)
            {
                oRet = Convert(oExpr);
            }
            else
            {
                //
                // VAR bound to Namespace or Module.
                //
                CASTElement oResolvedElement = oExpr.ResolvedElement;
                // A global variable's accessors are bound to its namespace's global class, and the
                // argument order matches GetCreateRefWrapExprForVarOrParamOfProcAsClass.
                String strGlobalClassName = ((CASTDeclaration)oResolvedElement).GlobalClassName;
                string strGlobalClassNamespace = oResolvedElement.CurrentNamespace.FullName;
                string strBaseClassTypeName = m_strClarion_RefWraps + "." + TypeConverter.GetFieldWrapperTypeName(oExpr.GetExprType().InternalType);

                ClaCodeTypeReferenceExpression oTargetObject = new ClaCodeTypeReferenceExpression(strGlobalClassNamespace + "." + strGlobalClassName);

                CodeObjectCreateExpression oObjectCreateExpr = new CodeObjectCreateExpression();
                oObjectCreateExpr.CreateType = new ClaCodeTypeReference(strBaseClassTypeName);

                oObjectCreateExpr.Parameters.Add(new CodeDelegateCreateExpression(
                    new ClaCodeTypeReference(strBaseClassTypeName + ".GetterDelegate"),
                    oTargetObject,
                    CASTReferenceWrapperSupport.GenAccessorName((IASTNamedObjectDecl)oExpr.ResolvedElement, false, false)));

                oObjectCreateExpr.Parameters.Add(new CodeDelegateCreateExpression(
                    new ClaCodeTypeReference(strBaseClassTypeName + ".SetterDelegate"),
                    oTargetObject,
                    CASTReferenceWrapperSupport.GenAccessorName((IASTNamedObjectDecl)oExpr.ResolvedElement, true, false)));

                // NOTE: this method computes declaration offset
                int iDeclOffset = oExpr.GetOffset();
                oObjectCreateExpr.Parameters.Add(new CodePrimitiveExpression(iDeclOffset));

                // NOTE: this method computes group offset
                int iGroupOffset = oExpr.GetGroupOffset();
                oObjectCreateExpr.Parameters.Add(new CodePrimitiveExpression(iGroupOffset));

                if (CASTCodeGenerator.GetInstance().GetCompOpt().compact && !IsCodeStatic((CASTDeclaration)oExpr.ResolvedElement))
                {
                    oObjectCreateExpr.Parameters.Add(oTargetObject);
                }
                else
                {
                    oObjectCreateExpr.Parameters.Add(new CodePrimitiveExpression(null));
                }
                
                oRet = oObjectCreateExpr;
            }

            return oRet;
        }

        /// <summary>
        /// Produces a reference to an array element. Reference-typed elements convert directly;
        /// others are wrapped in a generated array wrapper built from the array, its indices
        /// (lowered by one under Index1), the owner object and its group offset.
        /// </summary>
        internal static CodeExpression GetRefToArrayElem(CASTWithIndicesExpr oExpr)
        {
            CodeExpression oRet;

            if (oExpr.GetExprType().IsReference)
            {
                oRet = Convert(oExpr);
            }
            else
            {
                // The array type is registered with the code generator so the wrapper class it
                // names is emitted.
                CASTCodeGenerator.GetInstance().AddArrayWrapper(oExpr.Expr.GetExprType());
                
                CodeObjectCreateExpression oReferenceWrapper = new CodeObjectCreateExpression();
                ClaCodeTypeReference oWrapperClaCodeTypeRef = new ClaCodeTypeReference("Clarion.RTL.__CLA_InternalSupport." + CASTReferenceWrapperSupport.GetArrayWrapperName(oExpr.Expr.GetExprType()));
                oReferenceWrapper.CreateType = oWrapperClaCodeTypeRef;
                
                CASTExpression oTargetExpr = oExpr.Expr;
                oReferenceWrapper.Parameters.Add(Convert(oTargetExpr));

                if (oExpr.IndicesExists)
                {
                    if (oExpr.CompileUnit.Index1)
                    {
                        foreach (CASTExpression oIndex in oExpr.Indices)
                        {
                            oReferenceWrapper.Parameters.Add(
                                new CodeBinaryOperatorExpression(
                                TypeConverter.ConvertExpr(new CASTType(EClarType.LONG), oIndex.GetExprType(), Convert(oIndex)),
                                CodeBinaryOperatorType.Subtract, new CodePrimitiveExpression(1)));
                        }
                    }
                    else
                    {
                        foreach (CASTExpression oIndex in oExpr.Indices)
                        {
                            oReferenceWrapper.Parameters.Add(
                                TypeConverter.ConvertExpr(new CASTType(EClarType.LONG), oIndex.GetExprType(), Convert(oIndex)));
                        }
                    }
                }

                CodeExpression oResolvedRefParent;
                int iResolvedRefOfs;
                string strIgnore;

                // For an instance member array the owner is the member reference's target and the
                // group offset is passed; static and non-member arrays pass null and 0.
                if (oTargetExpr is CASTMemberReferenceExpr &&
                    oTargetExpr.ResolvedElement.GetType() == typeof(CASTVariableDecl))
                {
                    if (((CASTVariableDecl)oTargetExpr.ResolvedElement).IsStatic)
                    {
                        oResolvedRefParent = new CodePrimitiveExpression(null);
                    }
                    else
                    {
                        ConvertMemberReference((CASTMemberReferenceExpr)oTargetExpr, out oResolvedRefParent, out strIgnore);
                    }
                    iResolvedRefOfs = oTargetExpr.GetGroupOffset();
                }
                else
                {
                    oResolvedRefParent = new CodePrimitiveExpression(null);
                    iResolvedRefOfs = 0;
                }

                oReferenceWrapper.Parameters.Add(oResolvedRefParent);
                oReferenceWrapper.Parameters.Add(new CodePrimitiveExpression(iResolvedRefOfs));

                oRet = oReferenceWrapper;
            }

            return oRet;
        }

        /// <summary>
        /// Produces a reference to a class field. Reference-typed fields convert directly; others
        /// get a field wrapper whose getter and setter delegates use the field's accessor methods,
        /// with the declaring class registered for wrapper generation.
        /// </summary>
        internal static CodeExpression GetRefToField(CASTMemberReferenceExpr oExpr)
        {
            CodeExpression oRet;
            if (oExpr.GetExprType().IsReference)
            {
                oRet = Convert(oExpr);
            }
            else
            {
                CASTElement oResolvedRef = oExpr.ResolvedElement;
                CASTElement oResolvedRefParenyRef = oResolvedRef.ParentObject;
                CASTCodeGenerator.GetInstance().AddClassWrapper((CASTClassDecl)oResolvedRefParenyRef);

                CodeFieldReferenceExpression oRefExpr = (CodeFieldReferenceExpression)ConvertMemberReferenceExpr(oExpr);

                // A target of base selects the base variant of the accessor names.
                bool bBase = oRefExpr.TargetObject.GetType() == typeof(CodeBaseReferenceExpression);

                string strBaseClassTypeName = m_strClarion_RefWraps + "." + TypeConverter.GetFieldWrapperTypeName(oExpr.GetExprType().InternalType);

                CodeObjectCreateExpression oObjectCreateExpr = new CodeObjectCreateExpression();
                oObjectCreateExpr.CreateType = new ClaCodeTypeReference(strBaseClassTypeName);

                CodeExpression oTargetObject;
                // Fields of imported classes are reached through the generated wrapper class: its
                // type for static fields, a new wrapper around the target object for instance
                // fields.
                if (((CASTClassDecl)oResolvedRefParenyRef).Imported)
                {
                    if (IsCodeStatic((CASTVariableDecl)oResolvedRef))
                    {
                        oTargetObject = new ClaCodeTypeReferenceExpression("Clarion.RTL.__CLA_InternalSupport." + ((CASTClassDecl)oResolvedRefParenyRef).GetWrapperName());
                    }
                    else
                    {
                        oTargetObject = new CodeObjectCreateExpression(new ClaCodeTypeReference("Clarion.RTL.__CLA_InternalSupport." + ((CASTClassDecl)oResolvedRefParenyRef).GetWrapperName()),
                            oRefExpr.TargetObject);
                    }
                }
                else
                {
                    oTargetObject = oRefExpr.TargetObject;
                }

                oObjectCreateExpr.Parameters.Add(new CodeDelegateCreateExpression(
                    new ClaCodeTypeReference(strBaseClassTypeName + ".GetterDelegate"),
                    oTargetObject,
                    CASTReferenceWrapperSupport.GenAccessorName((IASTNamedObjectDecl)oResolvedRef, false, bBase)));

                oObjectCreateExpr.Parameters.Add(new CodeDelegateCreateExpression(
                    new ClaCodeTypeReference(strBaseClassTypeName + ".SetterDelegate"),
                    oTargetObject,
                    CASTReferenceWrapperSupport.GenAccessorName((IASTNamedObjectDecl)oResolvedRef, true, bBase)));

                // NOTE: this method computes declaration offset
                int iDeclOffset = oExpr.GetOffset();
                oObjectCreateExpr.Parameters.Add(new CodePrimitiveExpression(iDeclOffset));

                // NOTE: this method computes group offset
                int iGroupOffset = oExpr.GetGroupOffset();
                oObjectCreateExpr.Parameters.Add(new CodePrimitiveExpression(iGroupOffset));


                if (CASTCodeGenerator.GetInstance().GetCompOpt().compact && !IsCodeStatic((CASTDeclaration)oExpr.ResolvedElement))
                {
                    oObjectCreateExpr.Parameters.Add(oTargetObject);
                }
                else
                {
                    oObjectCreateExpr.Parameters.Add(new CodePrimitiveExpression(null));
                }

                oRet = oObjectCreateExpr;
            }

            return oRet;
        }

        #endregion
    }
}
