/*
 * Translates parsed lambda expressions into CodeDOM that, once compiled and run, builds a
 * System.Linq.Expressions tree by calling static factory methods of Expression such as Lambda,
 * Parameter, Constant, Call, New and Convert. The lambda entry point stores the caller's statement
 * collection in a static field. It converts the body through a dispatcher that switches on the
 * node kind and recurses into per-kind converters, then declares one ParameterExpression local per
 * lambda parameter in that collection. Lambda parameter references become bare variable references
 * whose names come from the lambda's position, so declarations and uses match whichever is
 * produced first. Type conversions go to LambdaTypeConverter and most binary operators to
 * LambdaBinaryOpConverter; results are CodeDOM nodes exposed through ICodeLinqExpression.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.CodeDom;
using ClarionCompiler.AST;

namespace ClarionCompiler.ASTCodeGenerator
{
	/// <summary>
	/// All members are static, so the class keeps no per-instance state; the one piece of shared
	/// state is the parent statement collection field, which ties nested conversions to the most
	/// recent call of the lambda entry point.
	/// </summary>
	class CASTLambdaConverter
    {
        public const string m_strLinqNS = "System.Linq";
        public const string m_strLinqExprNS = "System.Linq.Expressions";
        /// <summary>
        /// Full type name used as the target of every factory call that GetExprFactoryMethod
        /// builds, so each generated call reads
        /// System.Linq.Expressions.Expression.&lt;Name&gt;(...).
        /// </summary>
        public const string m_strExpression = m_strLinqExprNS + ".Expression";
        internal const string m_strLambdaParamNamePrefix = "__CLA_LambdaParam_";
        
        #region Class properties
        /// <summary>
        /// Set on each call of the lambda entry point and read again when the dispatcher meets a
        /// nested lambda, so parameter declarations of inner lambdas are added to the same
        /// statement collection as those of the outer one. The dispatcher therefore relies on the
        /// lambda entry point having run first.
        /// </summary>
        private static CodeStatementCollection m_collParentStatements;
        #endregion
        
        #region Method names
        /// <summary>
        /// Each constant below is the name of a static factory method on
        /// System.Linq.Expressions.Expression; GetExprFactoryMethod uses the string as the method
        /// name of the generated call, so a misspelt value only fails when the generated code is
        /// compiled.
        /// </summary>
        internal const string m_sLAMBDA = "Lambda";
        internal const string m_sPARAMETER = "Parameter";
        internal const string m_sNEW = "New";
        internal const string m_sCONSTANT = "Constant";
        internal const string m_sMEMBERINIT = "MemberInit";
        internal const string m_sMEMBERACCESS = "MakeMemberAccess";
        internal const string m_sBIND = "Bind";
        internal const string m_sNEWARRAYINIT = "NewArrayInit";
        internal const string m_sNEWARRAYBOUNDS = "NewArrayBounds";
        internal const string m_sCALL = "Call";
        internal const string m_sCONVERT = "Convert";
        internal const string m_sPROPERTYORFIELD = "PropertyOrField";
        internal const string m_sPROPERTY = "Property";
        internal const string m_sQUOTE = "Quote";
        internal const string m_sFIELD = "Field";
        internal const string m_sSUBTRACT = "Subtract";
        internal const string m_sADD = "Add";
        internal const string m_sMULTIPLY = "Multiply";
        internal const string m_sDIVIDE = "Divide";
        internal const string m_sMODULO = "Modulo";
        internal const string m_sLESS = "LessThan";
        internal const string m_sLESSEQUAL = "LessThanOrEqual";
        internal const string m_sGREATER = "GreaterThan";
        internal const string m_sGREATEREQUAL = "GreaterThanOrEqual";
        internal const string m_sEQUAL = "Equal";
        internal const string m_sNOTEQUAL = "NotEqual";
        internal const string m_sNOT = "Not";
        /// <summary>
        /// And and Or are used for the BOR and BAND built-ins in ConvertWithArgumentsExpr, where
        /// the operands are enum or LONG values rather than booleans.
        /// </summary>
        internal const string m_sBAND = "And";
        internal const string m_sBOR = "Or";
        //															careful not to confuse AND/OR and AndAlso/OrElse expressions
        internal const string m_sAND = "AndAlso";
        internal const string m_sOR = "OrElse";
        internal const string m_sPOWER = "Power";
        internal const string m_sINVOKE = "Invoke";
        internal const string m_sCONDITION = "Condition";
        internal const string m_sXOR = "ExclusiveOr";
        #endregion

        #region Convert expressions
        /// <summary>
        /// Entry point for a whole lambda. It produces Expression.Lambda(body, p1, p2, ...), where
        /// each pi is a variable holding a ParameterExpression that is declared as a statement in
        /// collParentStatements, ahead of the statement that uses the lambda. The caller must add
        /// the returned expression to code that runs after those declarations.
        /// </summary>
        internal static CodeLinqExpression Convert(CASTLambdaExpr oLambda, CodeStatementCollection collParentStatements)
        {
            // Stored before the body is converted, because a nested lambda inside the body reaches
            // the dispatcher, which passes this stored collection back into this method.
            m_collParentStatements = collParentStatements;
            // The body is converted before the parameter declarations exist. This works because
            // references to lambda parameters only emit the variable name, which
            // ConvertSimpleReferenceVarOrParamExpr computes on demand with the same formula used
            // below.
            CodeExpression exprBody = Convert(oLambda.BodyExpr).Expression;
            CodeLinqExpression oLinq = GetExprFactoryMethod(m_sLAMBDA, exprBody);
            ClaCodeTypeReference oFuncType = new ClaCodeTypeReference("System.Func");
           
            if (oLambda.ParametersExists)
            {
                foreach (CASTParameterDecl oParam in oLambda.Parameters.Items)
                {
                    // Builds Expression.Parameter(typeof(T), "name") with the source-level name,
                    // so the runtime tree shows the name the user wrote while the CodeDOM variable
                    // uses the position-based name.
                    CodeLinqExpression oParameter = GetExprFactoryMethod
                        (m_sPARAMETER, new CodeTypeOfExpression(TypeConverter.GenerateClaCodeType(oParam.Type)),
                             new CodePrimitiveExpression(oParam.OriginalName));
                    oFuncType.TypeArguments.Add(TypeConverter.GenerateClaCodeType(oParam.Type));
                    
                    // The position makes the name unique per lambda: two lambdas at different
                    // places that both declare x get different locals, so declaring both in the
                    // same statement collection does not clash.
                    string strParamName = m_strLambdaParamNamePrefix + oLambda.Pos.Line.ToString() + "_" + oLambda.Pos.Column.ToString() + "_" + oParam.OriginalName;
                    // Recording the name on the parameter declaration lets body references that
                    // are converted later reuse it without recomputing.
                    oParam.LambdaParamName = strParamName;
                    collParentStatements.Add(new CodeVariableDeclarationStatement(new ClaCodeTypeReference(m_strLinqExprNS + ".ParameterExpression"), strParamName, oParameter));
                    // The Lambda call receives the variable reference rather than a second
                    // Parameter call, so body and signature share one ParameterExpression object,
                    // which Expression.Lambda requires to bind the parameter.
                    oLinq.Parameters.Add(new CodeVariableReferenceExpression(strParamName));
                }
            }

            // The type the lambda is converted to decides the generic form. A delegate type D
            // gives Expression.Lambda<D>(...). A generic type whose first argument is a delegate
            // (for example an Expression<D> target) gives Lambda<D> as well. Any other target
            // leaves the non-generic Lambda, which infers the delegate type from the body and
            // parameters.
            if (oLambda.OppositeType.InternalType == EClarType.DELEGATE)
            {
                oLinq.Method.TypeArguments.Add(TypeConverter.GenerateClaCodeType(oLambda.OppositeType));
            }
            else if (oLambda.OppositeType.GenericArgsExists 
                     && ((CASTType)oLambda.OppositeType.GenericArgs[0]).InternalType == EClarType.DELEGATE)
            {
                oLinq.Method.TypeArguments.Add(TypeConverter.GenerateClaCodeType((CASTType)oLambda.OppositeType.GenericArgs[0]));
            }
            
            return oLinq;
        }

        /// <summary>
        /// Central dispatcher used recursively by every converter. It casts the node to the class
        /// matching its Kind, so Kind and runtime class must agree or the cast throws. Kinds not
        /// listed return null, and callers that immediately read .Expression then fail with a
        /// NullReferenceException.
        /// </summary>
        internal static ICodeLinqExpression Convert(CASTExpression oExpr)
        {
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
                case EExprKind.Lambda:
                    // A nested lambda is converted with the statement collection saved by the
                    // outermost call, so its parameter declarations join the same list.
                    return Convert((CASTLambdaExpr)oExpr, m_collParentStatements);
                default:
                    return null;
            }
        }
        #endregion

        #region Support methods
        /// <summary>
        /// Get and expression factory method
        /// </summary>
        /// <param name="strMethodName"></param>
        /// <param name="collParams"></param>
        /// <returns></returns>
        internal static CodeLinqExpression GetExprFactoryMethod(string strMethodName, params CodeExpression[] collParams)
        {
            CodeLinqExpression oLinq = new CodeLinqExpression();
            oLinq.Method = new CodeMethodReferenceExpression(
                new CodeTypeReferenceExpression(m_strExpression),
                    strMethodName);
            if (collParams != null)
            {
                foreach (CodeExpression oParam in collParams)
                {
                    oLinq.Parameters.Add(oParam);
                }
            }
            return oLinq;
        }
        #endregion 

        #region ConvertPrimitiveExpr methods

        /// <summary>
        /// Turns a literal into a tree node. Object pictures become either a constructed picture
        /// object or a string constant depending on context, decimals are rebuilt from text at run
        /// time, and every other value becomes Expression.Constant of the literal.
        /// </summary>
        private static CodeLinqExpression ConvertPrimitiveExpr(CASTPrimitiveExpr oExpr)
        {
            object oValue = oExpr.Value;
            // An exact type comparison, so a subclass of CObjectPicture would take the
            // plain-constant path at the end instead.
            if (oValue.GetType() == typeof(Clarion.CObjectPicture))
            // if constant is an object picture, "@name", then convert it into a statement Picture("@name") if within a control container
            {
                bool bInControl = false;
                // Walks every ancestor up to the root, so a picture nested at any depth under a
                // control container counts as being in a control.
                for(CASTElement oElem = oExpr.ParentObject; oElem != null; oElem = oElem.ParentObject)
                {
                    if (oElem is CASTControlContainerDecl)
                    {
                        bInControl = true;
                        break;
                    }
                }
                if (bInControl)
                {
                    // Inside a control container the picture is passed through Expression.New with
                    // a string constant. The stored Value is written with a leading "@" added back
                    // in both branches.
                    return GetExprFactoryMethod(m_sNEW, 
                        new CodeTypeOfExpression("Clarion.CObjectPicture"),
                                    GetExprFactoryMethod(m_sCONSTANT, new CodePrimitiveExpression("@" + ((Clarion.CObjectPicture)oValue).Value)));
                }
                else
                {
                    return GetExprFactoryMethod(m_sCONSTANT, new CodePrimitiveExpression("@" + ((Clarion.CObjectPicture)oValue).Value));
                }
            }
            
            else if (oValue is Clarion.ClaDecimal)
            //create ClaDecimal constants rather than costant because of the way clarion does thing sometimes like: MyDecimal=1.8765
            //and this needs to really cast 1.8765 to a ClaDecimal, and then build the right meta
			{
				// Emits Expression.New(constructor of ClaDecimal taking int, int, string, ...)
				// with the arguments -1, -1 and the literal's ToString() text. The decimal is thus
				// parsed from its text when the tree runs, instead of being passed as a CLR
				// number.
				return GetExprFactoryMethod(m_sNEW, 
				                                 LambdaTypeConverter.GetConstructorInfo(new CodeTypeReference("Clarion.ClaDecimal"),
				                                     new CodeTypeReferenceCollection(new CodeTypeReference[] {
				    new ClaCodeTypeReference(typeof(int).FullName),
				    new ClaCodeTypeReference(typeof(int).FullName),
				    new ClaCodeTypeReference(typeof(string).FullName)})),
				                                 GetExprFactoryMethod(m_sCONSTANT, 
				                                                           new CodePrimitiveExpression(-1)),
				                                 GetExprFactoryMethod(m_sCONSTANT,
				                                                           new CodePrimitiveExpression(-1)),
				                                 GetExprFactoryMethod(m_sCONSTANT,
				                                                           new CodePrimitiveExpression(oValue.ToString())));
			}

            else
            {
                return GetExprFactoryMethod(m_sCONSTANT, new CodePrimitiveExpression(oValue));
            }
        }

        #endregion

        #region ConvertUnaryOperatorExpr methods
        /// <summary>
        /// Unary plus returns the operand's tree unchanged. For other operators the operand is
        /// converted, cast to the result type when needed, and wrapped in
        /// Expression.MakeUnary(ExpressionType.Negate, operand, typeof(result)) for minus or
        /// Expression.Not for not. Operators that are not listed give null.
        /// </summary>
        private static ICodeLinqExpression ConvertUnaryOperatorExpr(CASTUnaryOperatorExpr oExpr)
        {
            bool bIsPropertyOrIndexer = false;
            ICodeLinqExpression oSubExpr;
            if (oExpr.Operator == EASTUnaryOperatorType.Plus)
            {
                return Convert(oExpr.Expr);
            }
            // When the operator resolved to a user procedure, the operand is converted as the
            // argument for that procedure's first parameter. The flag then suppresses the generic
            // cast below, since ConvertArgument already fitted the operand to that parameter's
            // type.
            if (oExpr.ResolvedElement is CASTProcedureDecl)
            {
                oSubExpr = LambdaTypeConverter.ConvertArgument((CASTParameterDecl)((CASTProcedureDecl)oExpr.ResolvedElement).Parameters.Items[0], oExpr.Expr);
                bIsPropertyOrIndexer = true;
            }
            else
            {
                oSubExpr = Convert(oExpr.Expr);
            }
            
            CASTType oExprType = oExpr.GetExprType();
            CASTType oSubExprType = oExpr.Expr.GetExprType();

            // A cast is inserted only when the operand's type differs from the unary expression's
            // type. For example, if the expression's type is wider than the operand's, the operand
            // is converted first so Negate and Not see an operand of the result type.
            if (!bIsPropertyOrIndexer && !oExprType.IsEqualTo(oSubExprType, true)) //cast needed
            {
                oSubExpr = LambdaTypeConverter.ConvertExpr(oExprType, oSubExprType, oSubExpr);
            }

            switch (oExpr.Operator)
            {
                case EASTUnaryOperatorType.Plus:
                    return null;
                case EASTUnaryOperatorType.Minus:
                    // MakeUnary is given the result type explicitly as its third argument, so the
                    // Negate node carries the converted type rather than relying on inference.
                    return GetExprFactoryMethod("MakeUnary", 
                        new CodeFieldReferenceExpression(new ClaCodeTypeReferenceExpression(m_strLinqExprNS + ".ExpressionType"), "Negate"),
                            	oSubExpr.Expression,
                            	new CodeTypeOfExpression(CASTTypeConverter.ConvertType(oExprType, oExprType.Dimensions)));
                case EASTUnaryOperatorType.Not:
                    return GetExprFactoryMethod(m_sNOT, oSubExpr.Expression);
                default:
                    return null;
            }
        }
        #endregion

        #region ConvertBinaryOperatorExpr methods
        /// <summary>
        /// Binary operators that resolved to a user procedure are handled as overloads before the
        /// operator switch, so a user-defined operator always wins over the built-in mapping.
        /// Operators are grouped by the LambdaBinaryOpConverter method that builds them, and
        /// operators outside these groups give null.
        /// </summary>
        private static CodeLinqExpression ConvertBinaryOperatorExpr(CASTBinaryOperatorExpr oExpr)
        {
            if (oExpr.ResolvedElement is CASTProcedureDecl)
            {
                return LambdaBinaryOpConverter.ConvertOverloadedBinaryOperatorExpr(oExpr);
            }
            switch (oExpr.Operator)
            {
                case EASTBinaryOperatorType.Add:
                case EASTBinaryOperatorType.Subtract:
                case EASTBinaryOperatorType.Multiply:
                case EASTBinaryOperatorType.Divide:
                case EASTBinaryOperatorType.Modulus:
                    return LambdaBinaryOpConverter.ConvertArithmeticExpr(oExpr);
                case EASTBinaryOperatorType.Power:
                    return LambdaBinaryOpConverter.ConvertPowExpr(oExpr);
                case EASTBinaryOperatorType.Concat:
                    return LambdaBinaryOpConverter.ConvertConcatExpr(oExpr);
                case EASTBinaryOperatorType.ReferenceEquality:
                case EASTBinaryOperatorType.REF_NOT_EQUAL:
                    return LambdaBinaryOpConverter.ConvertRefEqualExpr(oExpr);
                case EASTBinaryOperatorType.Equality:
                case EASTBinaryOperatorType.InEquality:
                    return LambdaBinaryOpConverter.ConvertValueEqualExpr(oExpr);
                case EASTBinaryOperatorType.GreaterThan:
                case EASTBinaryOperatorType.GreaterThanOrEqual:
                case EASTBinaryOperatorType.LessThan:
                case EASTBinaryOperatorType.LessThanOrEqual:
                    return LambdaBinaryOpConverter.ConvertComparisonExpr(oExpr);
                case EASTBinaryOperatorType.LogicalAnd:
                case EASTBinaryOperatorType.LogicalOr:
                case EASTBinaryOperatorType.ExclusiveOr:
                    return LambdaBinaryOpConverter.ConvertLogicalExpr(oExpr);
                default:
                    return null;
            }
        }
        #endregion

        #region ConvertObjectCreateExpr methods
        /// <summary>
        /// Handles the four kinds of object creation in order: arrays (any dimension count above
        /// zero), anonymous objects, delegate creation, and ordinary constructor calls with an
        /// optional member initialiser list.
        /// </summary>
        private static CodeLinqExpression ConvertObjectCreateExpr(CASTObjectCreateExpr oExpr)
        {
            if (oExpr.Dimensions > 0)
            {
                return ConvertArrayCreateExpr(oExpr);
            }
            else
            {
                ClaCodeTypeReference oTypeRef = TypeConverter.GenerateClaCodeType(oExpr.Type, false);
                CodeLinqExpression oLinq;
                // Anonymous objects use the Expression.New(ConstructorInfo, Expression[],
                // MemberInfo...) form. The init list is read three times in the same order, for
                // constructor parameter types, argument expressions and member getters, so
                // position i in each list refers to the same member.
                if (oExpr.IsAnonymous)
                {
                    oLinq = GetExprFactoryMethod(m_sNEW);
                    if (oExpr.InitListExists)
                    {
                        CodeTypeReferenceCollection oParamTypes = new CodeTypeReferenceCollection();
                        foreach (CASTExpression oInitExpr in oExpr.InitList)
                        {
                            // Each init entry must be a binary expression whose left side is a
                            // simple name and whose right side is the value; any other shape
                            // throws an InvalidCastException here or in the later passes.
                            oParamTypes.Add(TypeConverter.GenerateClaCodeType(((CASTBinaryOperatorExpr)oInitExpr).RightExpr.GetExprType()));
                        }
                        CodeMethodInvokeExpression oCtorInfo = LambdaTypeConverter.GetConstructorInfo(oTypeRef, new CodeTypeReferenceCollection(oParamTypes));
                        oLinq.Parameters.Add(oCtorInfo);
                        CodeArrayCreateExpression oParamArray = new CodeArrayCreateExpression(new ClaCodeTypeReference(m_strExpression));
                        foreach (CASTExpression oInitExpr in oExpr.InitList)
                        {
                            oParamArray.Initializers.Add(Convert(((CASTBinaryOperatorExpr)oInitExpr).RightExpr).Expression);
                        }
                        oLinq.Parameters.Add(oParamArray);

                        foreach (CASTExpression oInitExpr in oExpr.InitList)
                        {
                            string strPropName = ((CASTSimpleReferenceExpr)((CASTBinaryOperatorExpr)oInitExpr).LeftExpr).Name;
                            strPropName = "get_" + strPropName; //otherwise set or get is undifferentiable
                            CodeExpression oPropertyInfo = LambdaTypeConverter.GetMethodInfo(oTypeRef, strPropName);
                            oLinq.Parameters.Add(oPropertyInfo);
                        }
                    }
                    else
                    {
                        // Without an init list the anonymous type is created through its
                        // parameterless constructor, Expression.New(typeof(T)).
                        oLinq.Parameters.Add(new CodeTypeOfExpression(oTypeRef));
                    }
                    return oLinq;
                }
                CASTType oType = oExpr.GetExprType();
                // A new delegate becomes Expression.Convert(Expression.Call(typeof(Delegate),
                // "CreateDelegate", null, typeConst, target, methodConst), typeof(D)). The Call
                // overload taking a Type and a method name finds the static
                // Delegate.CreateDelegate(Type, object, MethodInfo) at run time. Because that
                // method returns Delegate, the outer Convert restores the static type D.
                if (oType.InternalType == EClarType.DELEGATE)
                {
                    // The first constructor argument is taken as the referenced procedure; its
                    // target object and name come from the member-reference or simple-reference
                    // helper.
                    CASTExpression oProcExpr = (CASTExpression)oExpr.Parameters[0];
                    string strName;
                    ICodeLinqExpression oTarObj;
                    if (oProcExpr is CASTMemberReferenceExpr)
                    {
                        ConvertMemberReference((CASTMemberReferenceExpr)oProcExpr, out oTarObj, out strName);
                    }
                    else
                    {
                        ConvertSimpleReferenceProcedureExpr(oProcExpr, out oTarObj, out strName);
                    }
                    oLinq = GetExprFactoryMethod(m_sCALL, 
                        new CodeTypeOfExpression(new ClaCodeTypeReference(typeof(Delegate).FullName)),
                        new CodePrimitiveExpression("CreateDelegate"),
                        new CodePrimitiveExpression(null));
                    // Constant is given typeof(Type) as its second argument, so the node's static
                    // type is Type rather than the runtime type of the value, matching
                    // CreateDelegate's first parameter.
                    oLinq.Parameters.Add(GetExprFactoryMethod(m_sCONSTANT, new CodeTypeOfExpression(oTypeRef), new CodeTypeOfExpression(new ClaCodeTypeReference(typeof(Type).FullName))));
                    oLinq.Parameters.Add(oTarObj.Expression);
                    oLinq.Parameters.Add(GetExprFactoryMethod(m_sCONSTANT, 
                        LambdaTypeConverter.GetUniqueMethodInfo(oTypeRef, strName),
                            new CodeTypeOfExpression(new ClaCodeTypeReference(typeof(System.Reflection.MethodInfo).FullName))));
                    CodeLinqExpression oCast = GetExprFactoryMethod(m_sCONVERT, oLinq, new CodeTypeOfExpression(oTypeRef));
                    return oCast;
                }
                oLinq = GetExprFactoryMethod(m_sNEW);
                CodeTypeReferenceCollection oCtorParamTypes = new CodeTypeReferenceCollection();
                CodeExpressionCollection oParamList = new CodeExpressionCollection();
                // Classes with an implicit parent get that parent passed as an extra first
                // constructor argument typed object. The walk up to the enclosing procedure or
                // routine definition has no other stop, so the expression must lie inside one of
                // them.
                if (oType.InternalType != EClarType.GENERIC_PARAM
                    && oType.InternalType != EClarType.DELEGATE
                    && oType.ClassDecl.HasImplicitParent)
                {
                    CASTDeclaration oDecl = oExpr.GetExprType().ResolvedDecl;
                    CASTElement oParent = oExpr.ParentObject;
                    while (!(oParent is CASTProcedureDefinition         ||
                             oParent is CASTRoutineDefinition))
                    {
                        oParent = oParent.ParentObject;
                    }
                    // The parent value and its object type are added before any resolved
                    // constructor arguments, keeping the argument list and the parameter type list
                    // in the same order.
                    oParamList.Add(CASTExprConverter.GetImplicitParentForCreateObj(oParent, oDecl));
                    oCtorParamTypes.Add(new ClaCodeTypeReference(typeof(object).FullName));
                }
                // ResolvedElement equal to the node itself means no constructor procedure was
                // resolved. Otherwise the arguments are built by ProcessArguments and the
                // signature from the declared parameter types.
                if (oExpr.ResolvedElement != null && oExpr.ResolvedElement != oExpr)
                {
                    CodeExpressionCollection oArgExprs = ProcessArguments((CASTProcedureDecl)oExpr.ResolvedElement, oExpr.Parameters);
                    oParamList.AddRange(oArgExprs);
                    foreach (CASTParameterDecl oParam in ((CASTProcedureDecl)oExpr.ResolvedElement).Parameters.Items)
                    {
                        oCtorParamTypes.Add(TypeConverter.GenerateClaCodeType(oParam.Type));
                    }
                }
                // For string or decimal kinds the constructor signature gains a trailing kind
                // parameter, and the kind value expression is added to the factory call here,
                // ahead of the constructor info added next.
                EClarType eType = oExpr.Type.InternalType; //group or queue
                if (TypeConverter.IsClaStr(eType))
                {
                    oCtorParamTypes.Add(new ClaCodeTypeReference("Clarion.ClaString.EStringKind"));
                    oLinq.Parameters.Add(LambdaTypeConverter.GetClaStrKindField(eType));
                }
                else if (TypeConverter.IsClaDec(eType))
                {
                    oCtorParamTypes.Add(new ClaCodeTypeReference("Clarion.ClaDecimal.EDecimalKind"));
                    oLinq.Parameters.Add(LambdaTypeConverter.GetClaDecKindField(eType));
                }
                oLinq.Parameters.Add(LambdaTypeConverter.GetConstructorInfo(oTypeRef, new CodeTypeReferenceCollection(oCtorParamTypes)));
                oLinq.Parameters.AddRange(oParamList);
                // With an initialiser list the New node is wrapped as Expression.MemberInit(new,
                // Bind(member, value), ...). Each left side must resolve to a property
                // declaration, and each value is converted to that property's type before binding.
                if (oExpr.InitListExists) //new variable rebinding
                {
                    CodeLinqExpression oNewExpr =  GetExprFactoryMethod(m_sMEMBERINIT, oLinq);
                    foreach (CASTExpression oInitExpr in oExpr.InitList)
                    {
                        CASTBinaryOperatorExpr oInitBinOpExpr = (CASTBinaryOperatorExpr)oInitExpr;
                        CodeExpression oPropertyInfo = LambdaTypeConverter.GetUniqueMethodInfo(oTypeRef, ((CASTPropertyDecl)(oInitBinOpExpr.LeftExpr.ResolvedElement)).Name);
                        CodeLinqExpression oBind = GetExprFactoryMethod(m_sBIND, new CodeExpression[] 
                            {oPropertyInfo, LambdaTypeConverter.ConvertReturnValue(oInitBinOpExpr.LeftExpr.GetExprType(), oInitBinOpExpr.RightExpr).Expression});
                        oNewExpr.Parameters.Add(oBind);
                    }
                    return oNewExpr;
                }
                return oLinq;
            }
        }

        /// <summary>
        /// Builds array creation. One dimension with initialisers gives NewArrayInit(typeof(T),
        /// items...). One dimension without initialisers gives NewArrayBounds(typeof(T), size)
        /// using only the first dimension value, or no bound when none is given. More dimensions
        /// give NewArrayBounds with one LONG-converted bound per dimension.
        /// </summary>
        private static CodeLinqExpression ConvertArrayCreateExpr(CASTObjectCreateExpr oExpr)
        {
            ClaCodeTypeReference oTypeRef = TypeConverter.GenerateClaCodeType(oExpr.Type);
            if (oExpr.Dimensions == 1)
            {
                if (oExpr.InitList != null && oExpr.InitList.Count > 0)
                {
                    CodeLinqExpression oNewExpr = CASTLambdaConverter.GetExprFactoryMethod(m_sNEWARRAYINIT, new CodeTypeOfExpression(oTypeRef));
                    
                    foreach (CASTExpression oExpr1 in oExpr.InitList)
                    {
                        // Every initialiser is converted to the element type first, because
                        // NewArrayInit requires each item's type to match the element type.
                        oNewExpr.Parameters.Add(LambdaTypeConverter.ConvertReturnValue(oExpr.Type, oExpr1).Expression);
                    }
                    return oNewExpr; 
                }
                else
                {
                    CodeLinqExpression oNewExpr = CASTLambdaConverter.GetExprFactoryMethod(m_sNEWARRAYBOUNDS, new CodeTypeOfExpression(oTypeRef));
                    if (oExpr.DimValsExists && oExpr.DimVals.Count > 0)
                    {
                        // Bounds are converted to LONG. For example, a one-dimensional array with
                        // size expression 3 gives NewArrayBounds(typeof(T), <3 converted to
                        // LONG>).
                        oNewExpr.Parameters.Add(LambdaTypeConverter.ConvertReturnValue(new CASTType(EClarType.LONG),
                            (CASTExpression)oExpr.DimVals[0]).Expression);
                    }
                    return oNewExpr;
                }
            }
            else //assume multidim
            {
                CodeLinqExpression oNewExpr = CASTLambdaConverter.GetExprFactoryMethod(m_sNEWARRAYBOUNDS, new CodeTypeOfExpression(oTypeRef));
                foreach (CASTExpression oExpr1 in oExpr.DimVals)
                {
                    oNewExpr.Parameters.Add(LambdaTypeConverter.ConvertReturnValue(new CASTType(EClarType.LONG), oExpr1).Expression);
                }
                // The bounds are built before this check, so a multi-dimensional creation with
                // initialisers throws NotSupportedException after that work is discarded.
                if (oExpr.InitListExists && oExpr.InitList.Count > 0)
                {
                    // initializers for multi-dimensional arrays are not supported
                    throw new NotSupportedException();
                }
                else
                {
                    return oNewExpr;
                }
                    
            }
        }
        #endregion
        
        #region ConvertSimpleReferenceExpr methods
        /// <summary>
        /// The name NULL, in any letter case, becomes an untyped Expression.Constant(null), whose
        /// type is object. Every other name goes to the general overload.
        /// </summary>
        private static ICodeLinqExpression ConvertSimpleReferenceExpr(CASTSimpleReferenceExpr oExpr)
        {
            if (oExpr.Name.Equals("NULL", StringComparison.CurrentCultureIgnoreCase))
            {
                return GetExprFactoryMethod(m_sCONSTANT, new CodePrimitiveExpression(null));
            }
            return ConvertSimpleReferenceExpr((CASTExpression)oExpr);
        }
        /// <summary>
        /// Dispatches on what the name resolved to. The order matters: report containers come
        /// first, then variables, parameters and classes, then enums, procedures, properties and
        /// namespaces. Anything else, including an unresolved name, gives null.
        /// </summary>
        internal static ICodeLinqExpression ConvertSimpleReferenceExpr(CASTExpression oExpr)
        {
            CASTElement		oDecl = oExpr.ResolvedElement;
            if (oDecl is CASTReportContainerDecl)
            {
                return ConvertSimpleReferenceReportContainerExpr(oExpr);
            }

            if (oDecl is CASTVariableDecl ||
                oDecl is CASTParameterDecl ||
                (oDecl != null && oDecl.IsClassDecl)
                )
            {
                return ConvertSimpleReferenceVarOrParamExpr(oExpr);
            }
            else if (oDecl is CASTEnumDecl)		// simple reference to a enum decl return the full enum class type
            {
                // An enum name becomes a constant built from a type reference to the enum's full
                // name, so the tree holds the enum type itself.
                return GetExprFactoryMethod(m_sCONSTANT, new ClaCodeTypeReferenceExpression(((CASTEnumDecl)oDecl).FullName));
            }
            else if (oDecl != null && oDecl.GetType() == typeof(CASTProcedureDecl))
            {
                if (oExpr.RefToDelegate)
                {
                    return GetCreateDelegateExpr(oExpr);
                }
                else
                {
                    // A parameterless call is built as Expression.Call(target, "name", typeArgs or
                    // null, args...). The target and method name come from the general expression
                    // converter's procedure reference, so the static or instance target is decided
                    // there.
                    CodeLinqExpression oMetExpr = GetExprFactoryMethod(m_sCALL);
                    CodeMethodReferenceExpression oRef = CASTExprConverter.ConvertSimpleReferenceProcedureExpr(oExpr);
                    oMetExpr.Parameters.Add(oRef.TargetObject);
                    oMetExpr.Parameters.Add(new CodePrimitiveExpression(oRef.MethodName));
                    // Generic procedures get a Type[] of their type arguments; otherwise null is
                    // passed, which the Call overload treats as no type arguments.
                    if (oRef.TypeArguments != null && oRef.TypeArguments.Count > 0)
                    {
                        CodeArrayCreateExpression oArr = new CodeArrayCreateExpression(new ClaCodeTypeReference(typeof(Type).FullName));
                        foreach (CodeTypeReference oGeneric in oRef.TypeArguments)
                        {
                            oArr.Initializers.Add(new CodeTypeOfExpression(oGeneric));
                        }
                        oMetExpr.Parameters.Add(oArr);
                    }
                    else
                    {
                        oMetExpr.Parameters.Add(new CodePrimitiveExpression(null));
                    }
                    if (((CASTProcedureDecl)oDecl).Parameters.Count > 0)
                    {
                        // ProcessArguments is given an empty argument list, so the procedure's
                        // declared parameters are filled only through its handling of omitted
                        // optional parameters; a required parameter has no argument to read.
                        oMetExpr.Parameters.AddRange(ProcessArguments((CASTProcedureDecl)oDecl, new CASTExpressionCollection()));
                    }
                    return oMetExpr;
                }
            }
            
            else if (oDecl != null && oDecl.GetType() == typeof(CASTPropertyDecl))
            {
                // A property name is read as Expression.Property on a constant built from a type
                // reference to Clarion.RTLProcs, using the property's original name.
                return GetExprFactoryMethod(m_sPROPERTY,
                        GetExprFactoryMethod(m_sCONSTANT, new ClaCodeTypeReferenceExpression("Clarion.RTLProcs")),
                        new CodePrimitiveExpression(((CASTPropertyDecl)oDecl).Orig_Name));
            }
            else if (oDecl is CASTNamespace)
            {
                return GetExprFactoryMethod(m_sCONSTANT, new CodeTypeOfExpression(new ClaCodeTypeReference(((CASTNamespace)oDecl).FullName)));
            }
            return null;
        }
        
        /// <summary>
        /// A report container declared at namespace or module level is a member of that level's
        /// global class, reached with PropertyOrField on typeof(Namespace.GlobalClass). One
        /// declared inside a procedure becomes a constant of the bare field name. The walk up the
        /// parents needs one of those three ancestors to exist.
        /// </summary>
        private static CodeLinqExpression ConvertSimpleReferenceReportContainerExpr(CASTExpression oExpr)
        {
            CASTReportContainerDecl oReportCont = (CASTReportContainerDecl)oExpr.ResolvedElement;
            CASTElement oParent = oReportCont.ParentObject;
            while (!(oParent is CASTNamespace) && !(oParent is CASTModuleDecl) && !(oParent is CASTProcedureDefinition))
            {
                oParent = oParent.ParentObject;
            }
            if (oParent is CASTNamespace || oParent is CASTModuleDecl)
            {
                return GetExprFactoryMethod(m_sPROPERTYORFIELD, 
                    GetExprFactoryMethod(m_sCONSTANT, 
                    	new CodeTypeOfExpression(new ClaCodeTypeReference(oParent.CurrentNamespace.FullName + "." + oReportCont.GlobalClassName))),
                    new CodePrimitiveExpression(oReportCont.Orig_Name));
            }
            else
            {
                return GetExprFactoryMethod(m_sCONSTANT, 
                    new CodeFieldReferenceExpression(null, oReportCont.Orig_Name));
            }
        }
        
        /// <summary>
        /// Finds the object or type on which a procedure is invoked. It walks up to the first
        /// namespace, module or class declaration and stops early if it runs out of parents.
        /// Globals use typeof(Namespace.GlobalClass), static class members use typeof(Class), and
        /// instance members use a constant of the field that holds the class instance.
        /// </summary>
        private static void ConvertSimpleReferenceProcedureExpr(
        	CASTExpression oExpr, 
            out ICodeLinqExpression oTarObj, 
            out string strName)
        {
            CASTProcedureDecl proc = (CASTProcedureDecl)oExpr.ResolvedElement;
            strName = proc.Orig_Name;
            CASTElement oParent = proc.ParentObject;
            while (!(oParent is CASTNamespace)
                 && !(oParent is CASTModuleDecl)
                 && (oParent != null && !oParent.IsClassDecl)
                 )
            {
                oParent = oParent.ParentObject;
            }
            if (oParent is CASTNamespace || oParent is CASTModuleDecl)
            {
                // CodeLinqTypeExpression yields typeof(...), which lets the generated call take
                // the overload that names a static method on a type.
                oTarObj = new CodeLinqTypeExpression(new ClaCodeTypeReference(oParent.CurrentNamespace.FullName + "." + proc.GlobalClassName));
            }
            else
            {
                if (CASTExprConverter.IsCodeStatic((CASTDeclaration)oParent))
                {
                    oTarObj = new CodeLinqTypeExpression(new ClaCodeTypeReference(((CASTClassDecl)oParent).FullName));
                }
                else
                {
                    oTarObj = GetExprFactoryMethod(m_sCONSTANT,
                            new CodeFieldReferenceExpression(null, ((CASTClassDecl)oParent).GetClassVarName()));
                }
            }
        }
        #region ConvertSimpleReferenceVarOrParamExpr method
        /// <summary>
        /// Resolves a variable, parameter or class name to a tree node according to where it is
        /// declared and where it is used. Most results are Expression.Constant(value, typeof(T)).
        /// The constant gets the variable's value at the moment the tree is built, and its declared
        /// type stays fixed even when the runtime value is a subclass.
        /// </summary>
        private static ICodeLinqExpression ConvertSimpleReferenceVarOrParamExpr(CASTExpression oExpr)
        {
            CASTDeclaration oDecl = (CASTDeclaration)oExpr.ResolvedElement;
            bool bVar = oDecl is CASTVariableDecl;
            bool bParm = oDecl is CASTParameterDecl;
            // bParamLambda selects parameters declared by a lambda and bInCatch those declared by
            // a catch clause; both decide later which ancestor the upward walk stops at.
            bool bParamLambda = bParm && oDecl.ParentObject is CASTLambdaExpr;
            bool bInCatch = bParm && oDecl.ParentObject is CASTCatchClause;
            string strName;
            if (oDecl != null && oDecl.IsClassDecl)
            {
                strName = ((CASTClassDecl)oDecl).GetClassVarName();
            }
            else if (bParamLambda)
            {
                // Computed lazily with the same format as lambda Convert, so a body reference
                // converted before its declaration still gets the matching name, and the value is
                // stored so both paths agree.
                if (((CASTParameterDecl)oDecl).LambdaParamName == null)
                {
                    Clarion.CASTPosition oPos = ((CASTLambdaExpr)oDecl.ParentObject).Pos;
                    ((CASTParameterDecl)oDecl).LambdaParamName = m_strLambdaParamNamePrefix + oPos.Line + "_" + oPos.Column + "_" + oDecl.Orig_Name;
                }
                strName = ((CASTParameterDecl)oDecl).LambdaParamName;
            }
            else
            {
                strName = oDecl.Orig_Name;
            }
            CASTElement oParent = oDecl.ParentObject;
            CASTType oType = oExpr.GetExprType();
            CodeTypeOfExpression oTypeExpr = new CodeTypeOfExpression(CASTTypeConverter.ConvertType(oType, oType.Dimensions));
            // Declarations directly under a namespace or module are static fields of the global
            // class, read as Constant(Namespace.GlobalClass.name, typeof(T)).
            if (oParent is CASTNamespace || oParent is CASTModuleDecl)
            {
                return GetExprFactoryMethod(m_sCONSTANT, new CodeFieldReferenceExpression(
                    new ClaCodeTypeReferenceExpression(oParent.CurrentNamespace.FullName + "." + oDecl.GlobalClassName), 
                    strName),
                        oTypeExpr);
            }
                
            // From here the walk starts at the use site, not the declaration, and stops at the
            // nearest procedure or routine definition, or at a catch clause only when the name is
            // a catch parameter.
            oParent = oExpr.ParentObject;
            while (oParent != null &&
                   !(oParent is CASTProcedureDefinition)       &&
                   !(oParent is CASTRoutineDefinition)         &&
                   !(oParent is CASTCatchClause && bInCatch))
            {
                oParent = oParent.ParentObject;
            }
            if (oParent is CASTCatchClause)
            {
                // The catch parameter is referenced by the exception declaration's original name
                // rather than strName; the two come from different declarations.
                return GetExprFactoryMethod(m_sCONSTANT, new CodeVariableReferenceExpression(((CASTCatchClause)oParent).Exception.Orig_Name));
            }

            // Reaching the root with no enclosing definition while inside a lambda means the name
            // is a lambda parameter, so a bare variable reference to the declared
            // ParameterExpression local is returned, not a constant.
            if (oParent == null && CASTExprConverter.IsExprInLambda(oExpr))
            {
                return new CodeLinqParameterExpression(strName);
            }
            
            else if (oParent is CASTProcedureDefinition)
            {
                // For a procedure compiled as a class, locals are fields of that class. A variable
                // declared in a different procedure than the enclosing one is read with
                // Expression.Field on the implicit parent; others become constants of the bare
                // field name.
                if (((CASTProcedureDefinition)oParent).IsAsClass)
                {
                    if (bVar && oDecl.IsStatic)
                    {
                        return GetExprFactoryMethod(m_sCONSTANT, new CodeFieldReferenceExpression(null, strName), 
                            oTypeExpr);
                    }
                    else if ((CASTProcedureDecl)oDecl.ParentObject.ResolvedElement
                             != (CASTProcedureDecl)oParent.ResolvedElement)
                    {
                        return GetExprFactoryMethod(m_sFIELD, 
                            GetExprFactoryMethod(m_sCONSTANT, new CodeTypeReferenceExpression(CASTExprConverter.GetImplicitParent(oParent, oDecl))),
                            new CodePrimitiveExpression(strName));
                    }
                    else
                    {
                        return GetExprFactoryMethod(m_sCONSTANT, new CodeFieldReferenceExpression(null, strName), 
                            oTypeExpr);
                    }
                }
                if (bParm)
                {
                    if (oParent.ResolvedElement.GetType() == typeof(CASTPropertyDecl)
                        || oParent.ResolvedElement.GetType() == typeof(CASTIndexerDecl))
                    {
                        // In a property or indexer setter (procedure name starting with SET_), the
                        // last parameter is the assigned value and maps to the C# `value` keyword.
                        // Substring(0, 4) needs the procedure name to have at least four
                        // characters.
                        if (((CASTProcedureDefinition)oParent).Name.Substring(0, 4).Equals("SET_", StringComparison.CurrentCultureIgnoreCase)
                            && oDecl == ((CASTProcedureDefinition)oParent).Parameters.GetLast())
                        {
                            return GetExprFactoryMethod(m_sCONSTANT, new CodePropertySetValueReferenceExpression(), oTypeExpr);
                        }
                    }
                }

                // When the procedure's class has an implicit parent, names declared in the same
                // definition are read directly, while names declared in an outer procedure are
                // reached through a field on the implicit parent.
                CASTClassDecl par = ((CASTProcedureDecl)oParent.ResolvedElement).ParentClass;
                if (par != null && par.HasImplicitParent)
                {
                    if (oParent == oDecl.ParentObject)
                    {
                        if (bParm)
                        {
                            return GetExprFactoryMethod(m_sCONSTANT, new CodeArgumentReferenceExpression(strName), 
                                oTypeExpr);
                        }
                        else if (bVar && ((CASTVariableDecl)oDecl).IsLocalStatic)
                        {
                            return GetExprFactoryMethod(m_sCONSTANT, new CodeFieldReferenceExpression(null, ((CASTVariableDecl)oDecl).m_strStaticLocalName), 
                                oTypeExpr);
                        }
                        else
                        {
                            return GetExprFactoryMethod(m_sCONSTANT, new CodeVariableReferenceExpression(strName), 
                                oTypeExpr);
                        }
                    }
                    else if (bVar && oDecl.IsStatic)
                    {
                        return GetExprFactoryMethod(m_sCONSTANT, new CodeFieldReferenceExpression(null, strName), 
                            oTypeExpr);
                    }
                    
                    string strTp = CASTExprConverter.GetImplicitParent(oParent, oDecl);
                    string strBase = "__This.";
                    // The "__This." prefix, seven characters, is cut from the implicit parent path
                    // so the rest names a type reference. For example, "__This.A.B" becomes "A.B".
                    // The path must start with that prefix, or the Substring yields a wrong name
                    // or throws.
                    strTp = strTp.Substring(strBase.Length, strTp.Length - strBase.Length);
                    CodeExpression oPar = new CodeTypeReferenceExpression(strTp);
                    return GetExprFactoryMethod(m_sFIELD, GetExprFactoryMethod(m_sCONSTANT, oPar), new CodePrimitiveExpression(strName));
                }
                else if (bVar || bParm)
                {
                    if (oDecl.IsCaptured)   // if this variable is already captured don't create new wrapper
                    {
                        return GetExprFactoryMethod(m_sCONSTANT, new CodeVariableReferenceExpression(strName),
                            oTypeExpr);
                    }
                }
                // Ordinary parameters become constants of the argument; lambda parameters found
                // here return the bare parameter reference so the tree uses the
                // ParameterExpression node.
                if (bParm)
                {
					if (bParamLambda)
						return new CodeLinqParameterExpression(strName);
                	return GetExprFactoryMethod(m_sCONSTANT, new CodeArgumentReferenceExpression(strName),
                            oTypeExpr);
                }
                else if (bVar && ((CASTVariableDecl)oDecl).IsLocalStatic)
                {
                    return GetExprFactoryMethod(m_sCONSTANT, new CodeFieldReferenceExpression(null, ((CASTVariableDecl)oDecl).m_strStaticLocalName),
                        oTypeExpr);
                }
                return GetExprFactoryMethod(m_sCONSTANT, new CodeVariableReferenceExpression(strName),
                    oTypeExpr);
            }
            return null;
        }
        #endregion
        #endregion

        #region ConvertMemberReferenceExpr methods
        /// <summary>
        /// Converts a member access. Checks run in order: control containers, enum types, enum
        /// items, interface casts, extension methods and delegate references come first. Then,
        /// after the target is resolved, events and properties use PropertyOrField, variables and
        /// classes use Field, and procedures use a Call with no arguments. An unmatched declaration
        /// gives null.
        /// </summary>
        internal static CodeLinqExpression ConvertMemberReferenceExpr(CASTMemberReferenceExpr oExpr)
        {
            CASTElement		oDecl = oExpr.ResolvedElement;
            	
            if (oDecl is CASTControlContainerDecl)		// member reference to a ControlContainerDecl decl
            	return ConvertMemberReferenceControlContainerExpr(oExpr);
            else if (oDecl is CASTEnumDecl)		// simple reference to a enum decl return the full enum class type
            {
                return GetExprFactoryMethod(m_sCONSTANT, new ClaCodeTypeReferenceExpression(((CASTEnumDecl)oDecl).FullName));
            }
            else if (oDecl is CASTEnumItem)		// reference to an enum item
            {
                // An enum item becomes Expression.Field on a constant of the enum's type; the
                // item's parent must be the enum declaration, or the cast throws.
                return GetExprFactoryMethod(m_sFIELD, 
                    GetExprFactoryMethod(m_sCONSTANT, new ClaCodeTypeReferenceExpression(((CASTEnumDecl)oDecl.ParentObject).FullName)), 
                    new CodePrimitiveExpression(((CASTEnumItem)oDecl).Orig_Name));
                        
            }
            else if (oDecl != null && oDecl.IsClassDecl && ((CASTClassDecl)oDecl).IsInterface)
            {
                // Selecting an interface on an object is treated as a cast: the target is
                // converted and wrapped in Expression.Convert to the interface's full type.
                return GetExprFactoryMethod(m_sCONVERT, Convert(oExpr.TargetObject).Expression,
                	new CodeTypeOfExpression(new ClaCodeTypeReference(((CASTClassDecl)oDecl).FullName)));
            }
            if (oExpr.IsExtension)
            {
                return ConvertMemberReferenceExtensionMethodExpr(oExpr, new CASTExpressionCollection());
            }

            if (oDecl.GetType() == typeof(CASTProcedureDecl) && oExpr.RefToDelegate)
            {
                return GetCreateDelegateExpr(oExpr);
            }
            string strName;
            ICodeLinqExpression oTarObj;
            ConvertMemberReference(oExpr, out oTarObj, out strName);
            if (oDecl is CASTEventDecl)
            {
                return GetExprFactoryMethod(m_sPROPERTYORFIELD, oTarObj.Expression, new CodePrimitiveExpression(strName));
            }
            if (oDecl is CASTVariableDecl || (oDecl != null && oDecl.IsClassDecl))
            {
                return GetExprFactoryMethod(m_sFIELD, oTarObj.Expression,
                        new CodePrimitiveExpression(strName));
            }
            if (oDecl is CASTPropertyDecl)
            {
                return GetExprFactoryMethod(m_sPROPERTYORFIELD, oTarObj.Expression,
                        new CodePrimitiveExpression(strName));
            }
            else if (oDecl is CASTProcedureDecl)
            {
            	// Generic-count suffixes are trimmed from the name with TrimGenericCount, because
            	// the Call overload searches by plain method name and takes the type arguments
            	// separately.
            	CodeLinqExpression oExpr1 = GetExprFactoryMethod(m_sCALL, oTarObj.Expression, new CodePrimitiveExpression(TypeConverter.TrimGenericCount(strName)));
                if (oExpr.GenericArgsExists)
                {
                    CodeTypeReferenceCollection oArgsList = new CodeTypeReferenceCollection();
                    oArgsList.AddRange(TypeConverter.GetGenericArgs(oExpr.GenericArgs));
                    CodeArrayCreateExpression oList = new CodeArrayCreateExpression(new ClaCodeTypeReference(typeof(Type).FullName));
                    foreach (CodeTypeReference oType in oArgsList)
                    {
                        oList.Initializers.Add(new CodeTypeOfExpression(oType));
                    }
                    oExpr1.Parameters.Add(oList);
                }
                else
                {
                    oExpr1.Parameters.Add(new CodePrimitiveExpression(null));
                }
                return oExpr1;
            }
            return null;
        }
        
        /// <summary>
        /// A control container inside a global structure is read as a Field of the global class
        /// that holds the target, named by the target's global class name; inside a procedure it
        /// becomes a constant of the bare field name. The parent walk starts at the target's
        /// declaration and needs a namespace, module or procedure definition above it.
        /// </summary>
        private static CodeLinqExpression ConvertMemberReferenceControlContainerExpr(CASTMemberReferenceExpr oExpr)
        {
            CASTControlContainerDecl oControlCont = (CASTControlContainerDecl)oExpr.ResolvedElement;
            CASTElement oParent = oExpr.TargetObject.ResolvedElement.ParentObject;
            while (!(oParent is CASTNamespace) && !(oParent is CASTModuleDecl) && !(oParent is CASTProcedureDefinition))
            {
                oParent = oParent.ParentObject;
            }
            if (oParent is CASTNamespace || oParent is CASTModuleDecl)
            {
                string strParClass = ((CASTDeclaration)oExpr.TargetObject.ResolvedElement).GlobalClassName;
                return GetExprFactoryMethod(m_sFIELD, GetExprFactoryMethod(m_sCONSTANT, 
                    new CodeTypeOfExpression(
                    new ClaCodeTypeReference(oParent.CurrentNamespace.FullName + "." + strParClass))),
                    new CodePrimitiveExpression(oControlCont.Orig_Name));
            }
            else
            {
                return GetExprFactoryMethod(m_sCONSTANT, 
                    new CodeFieldReferenceExpression(null, oControlCont.Orig_Name));
            }
        }
        
        /// <summary>
        /// Returns the member's emitted name and the tree for the object it is read from. Static
        /// members get a typeof target, self and parent references get null, and everything else
        /// converts the target expression.
        /// </summary>
        private static void ConvertMemberReference(
        	CASTMemberReferenceExpr oExpr,
        	out ICodeLinqExpression oTargetObject,
        	out string strName)
        {
            CASTDeclaration oDecl = (CASTDeclaration)oExpr.ResolvedElement;
            CASTExpression oTarget = oExpr.TargetObject;
            CASTElement oParentDecl = oTarget.ResolvedElement;

            if (oTarget.GetExprType() != null && oTarget.GetExprType().InternalType == EClarType.QUEUE)
            {   //in this case oDecl is CLA___RECORD, FETCH(q, KEY) -> q.CLA___RECORD
                strName = "__CLA_RECORD";
            }
            else if (oDecl != null && oDecl.IsClassDecl)
            {
                // A member that is a class is read through the variable that holds its instance,
                // named by GetClassVarName.
                strName = ((CASTClassDecl)oDecl).GetClassVarName();
            }
            else
            {
                strName = oDecl.Orig_Name;
            }
            
            // Static members need a type, not an instance: globals use the global class of the
            // member's namespace, and class members use the declaring class with its generic
            // arguments filled in.
            if (CASTExprConverter.IsCodeStatic(oDecl))
            {
                if (oParentDecl is CASTNamespace || oParentDecl is CASTModuleDecl)
                {
                    oTargetObject = new CodeLinqTypeExpression(new ClaCodeTypeReference(oDecl.CurrentNamespace.FullName + "." + oDecl.GlobalClassName
                    	));
                }
                else
                {
                    string strName1 = ((CASTClassDecl)oParentDecl).FullName;
                    ClaCodeTypeReference linqTypeRef = new ClaCodeTypeReference(strName1);
                    CodeTypeReferenceCollection oTypes = new CodeTypeReferenceCollection();
                    if (((CASTClassDecl)oParentDecl).GenericParamsExists)
                    {
                        oTypes.AddRange(TypeConverter.GetGenericArgs(oTarget.GenericArgs));
                    }
                    // Generic arguments are gathered along the whole chain of member references.
                    // Each level's arguments are placed in front of those collected so far, so the
                    // innermost target's arguments end up first in the final type argument list.
                    if (oTarget is CASTMemberReferenceExpr)
                    {
                        CodeTypeReferenceCollection oParentTypes;
                        CASTMemberReferenceExpr oPar = (CASTMemberReferenceExpr)oTarget;
                        CASTExpression oLast = null;

                        while (oPar != null)
                        {
                            if (oPar.GenericArgsExists)
                            {
                                oParentTypes = new CodeTypeReferenceCollection();
                                oParentTypes.AddRange(TypeConverter.GetGenericArgs(oPar.GenericArgs));
                                oParentTypes.AddRange(oTypes);
                                oTypes = oParentTypes;
                            }
                            oLast = oPar.TargetObject;
                            oPar = oPar.TargetObject as CASTMemberReferenceExpr;
                        }
                        // oLast is the innermost non-member target; it is never null here because
                        // the loop runs at least once for a member-reference target.
                        if (oLast.GenericArgsExists)
                        {
                            oParentTypes = new CodeTypeReferenceCollection();
                            oParentTypes.AddRange(TypeConverter.GetGenericArgs(oLast.GenericArgs));
                            oParentTypes.AddRange(oTypes);
                            oTypes = oParentTypes;
                        }
                    }
                    linqTypeRef.TypeArguments.AddRange(oTypes);

                    oTargetObject = new CodeLinqTypeExpression(linqTypeRef);
                }
            }
            else if (oTarget is CASTSelfReferenceExpr || oTarget is CASTParentReferenceExpr)
            {
                oTargetObject = null;
            }
            else
            {
                oTargetObject = Convert(oExpr.TargetObject);
            }
        	// A local of a procedure or routine that is held in a reference wrapper and is not
        	// itself a reference type is reached through the wrapper's value field, so member
        	// access goes through Expression.Field(target, valueFieldName).
        	if (oParentDecl is CASTVariableDecl)
            {
                if (oParentDecl.ParentObject is CASTProcedureDefinition || oParentDecl.ParentObject is CASTRoutineDefinition)
                {
    				if (TypeConverter.IsWrappedReferenceExpr(oTarget) && !oTarget.GetExprType().IsReference)
    				{
						EClarType eType = oTarget.GetExprType().InternalType;
						oTargetObject = GetExprFactoryMethod(m_sFIELD, oTargetObject.Expression, new CodePrimitiveExpression(TypeConverter.GetVarWrapperTypeValueName(eType)));
                    }
                }
            }
        }

        #region ConvertMemberReferenceExtensionMethodExpr method
        /// <summary>
        /// Calls an extension method as a static call: Call(typeof(Class), "Method", typeArgs or
        /// null, target, args...). The receiver is the first argument, so ProcessArguments pairs it
        /// with the method's first declared parameter.
        /// </summary>
        private static CodeLinqExpression ConvertMemberReferenceExtensionMethodExpr(
            CASTMemberReferenceExpr oExpr, CASTExpressionCollection collArgs)
        {
            CodeLinqExpression oReturn = GetExprFactoryMethod(m_sCALL);
            CASTProcedureDecl oDecl = (CASTProcedureDecl)oExpr.ResolvedElement;
            string TypeRefStg = CASTElement.GetStripName(oDecl.FullName);

            // The stripped full name is split at its last dot. For example, "Ns.Ext.Foo" gives
            // class "Ns.Ext" and method "Foo". A name with no dot makes LastIndexOf return -1, and
            // the Substring then throws.
            int i = TypeRefStg.LastIndexOf('.');
            string strClassName = TypeRefStg.Substring(0, i);
            string MethodName = TypeRefStg.Substring(i + 1, TypeRefStg.Length - i - 1);
            ClaCodeTypeReference oClaType = new ClaCodeTypeReference(strClassName);
            oReturn.Parameters.Add(new CodeTypeOfExpression(oClaType));
            oReturn.Parameters.Add(new CodePrimitiveExpression(MethodName));

            // Explicit type arguments on the call take priority; otherwise the procedure
            // declaration's own generic arguments are used, and with neither null is passed.
            if (oExpr.GenericArgsExists)
            {
                CodeTypeReferenceCollection oArgsList = new CodeTypeReferenceCollection();
                oArgsList.AddRange(TypeConverter.GetGenericArgs(oExpr.GenericArgs));
                CodeArrayCreateExpression oList = new CodeArrayCreateExpression(new ClaCodeTypeReference(typeof(Type).FullName));
                foreach (CodeTypeReference oType in oArgsList)
                {
                    oList.Initializers.Add(new CodeTypeOfExpression(oType));
                }
                oReturn.Parameters.Add(oList);
            }
            else if (oExpr.ResolvedElement is CASTProcedureDecl && ((CASTProcedureDecl)oExpr.ResolvedElement).GetGenericArgs() != null)
            {
                CodeTypeReferenceCollection oArgsList = new CodeTypeReferenceCollection();
                oArgsList.AddRange(TypeConverter.GetGenericArgs(((CASTProcedureDecl)oExpr.ResolvedElement).GetGenericArgs()));
                CodeArrayCreateExpression oList = new CodeArrayCreateExpression(new ClaCodeTypeReference(typeof(Type).FullName));
                foreach (CodeTypeReference oType in oArgsList)
                {
                    oList.Initializers.Add(new CodeTypeOfExpression(oType));
                }
                oReturn.Parameters.Add(oList);
            }
            else
            {
                oReturn.Parameters.Add(new CodePrimitiveExpression(null));
            }

            // the target object is passed as the first argument of the extension method
            CASTExpressionCollection collAllArgs = new CASTExpressionCollection();
            collAllArgs.Add(oExpr.TargetObject);
            collAllArgs.AddRange(collArgs);
            oReturn.Parameters.AddRange(ProcessArguments(oDecl, collAllArgs));
            return oReturn;
        }
        #endregion
        #endregion
        
        #region ConvertWithArgumentsExpr method
        /// <summary>
        /// Converts a call with arguments. Member calls, simple-name calls (delegate variables,
        /// built-ins and user procedures) and any other callable expression are handled separately.
        /// Most paths build the call head, then share the tail at the end, which appends the
        /// arguments; several built-ins and the fallback Invoke return early with their own
        /// arguments.
        /// </summary>
        private static CodeLinqExpression ConvertWithArgumentsExpr(CASTWithArgumentsExpr oExpr)
        {
            CodeLinqExpression oReturn;
            ICodeLinqExpression oTarObj;
            string strName;
            CodeTypeReferenceCollection oArgsList = new CodeTypeReferenceCollection();
            // Delegate-typed members are excluded so that calling a delegate stored in a field
            // falls through to the Invoke path at the end.
            if (oExpr.Expr is CASTMemberReferenceExpr
                && oExpr.Expr.GetExprType().InternalType != EClarType.DELEGATE)
            {
                if (oExpr.Expr.IsExtension)
                {
                    return ConvertMemberReferenceExtensionMethodExpr((CASTMemberReferenceExpr)oExpr.Expr, oExpr.Arguments);
                }
                ConvertMemberReference((CASTMemberReferenceExpr)oExpr.Expr, out oTarObj, out strName);
                strName = TypeConverter.TrimGenericCount(strName);
                // Non-generic direct procedure calls are resolved to an exact MethodInfo by
                // declaring type, name and parameter types. Static ones use Call(methodInfo,
                // args...) and instance ones use Call(target, methodInfo, args...), which also
                // works for interface methods.
                if (oExpr.Expr.ResolvedElement is CASTProcedureDecl   // this is a direct proc call so make a case for an interface method call
                    && !oExpr.Expr.GenericArgsExists)
                {
                    CASTProcedureDecl oProcExpr = (CASTProcedureDecl)oExpr.Expr.ResolvedElement;
                    CASTType	oCodeType = ((CASTMemberReferenceExpr)oExpr.Expr).TargetObject.GetExprType();
                    CodeTypeReference	oCodeClassRef = CASTTypeConverter.ConvertType(oCodeType, oCodeType.Dimensions);
                    CodeTypeReferenceCollection oArgTypeList = new CodeTypeReferenceCollection();
                    foreach (CASTParameterDecl oParam in oProcExpr.Parameters.Items)
                    {
                        oArgTypeList.Add(CASTTypeConverter.ConvertType(oParam.Type, oParam.Type.Dimensions));
                    }
                    CodeTypeReference[] arrParamTypes = new CodeTypeReference[oArgTypeList.Count];
                    oArgTypeList.CopyTo(arrParamTypes, 0);
                    CodeExpression oDelMethInfo = LambdaTypeConverter.GetMethodInfo(oCodeClassRef, strName, arrParamTypes);
                    if (oProcExpr.IsStatic)
                    {
                        oReturn = GetExprFactoryMethod(m_sCALL, oDelMethInfo);
                    }
                    else
                    {
                        oReturn = GetExprFactoryMethod(m_sCALL, oTarObj.Expression, oDelMethInfo);
                    }
               }
                else
                {
                    // Generic member calls cannot use the exact lookup above, so they use the
                    // overload that finds the method by name on the target with a Type[] of type
                    // arguments.
                    if (oExpr.Expr.GenericArgsExists)
                    {
                        oArgsList.AddRange(TypeConverter.GetGenericArgs(oExpr.Expr.GenericArgs));
                    }
                    oReturn = GetExprFactoryMethod(m_sCALL, oTarObj.Expression, new CodePrimitiveExpression(strName));
                    if (oArgsList.Count == 0)
                    {
                        oReturn.Parameters.Add(new CodePrimitiveExpression(null));
                    }
                    else
                    {
                        CodeArrayCreateExpression oList = new CodeArrayCreateExpression(new ClaCodeTypeReference(typeof(Type).FullName));
                        foreach (CodeTypeReference oType in oArgsList)
                        {
                            oList.Initializers.Add(new CodeTypeOfExpression(oType));
                        }
                        oReturn.Parameters.Add(oList);
                    }
                }
            }
            else if (oExpr.Expr is CASTSimpleReferenceExpr)
            {
                CASTSimpleReferenceExpr oJustRef = (CASTSimpleReferenceExpr)oExpr.Expr;
                if (oJustRef.ResolvedElement is CASTParameterDecl || oJustRef.ResolvedElement is CASTVariableDecl)
                {
                    // A variable or parameter being called holds a delegate, so the call becomes
                    // Expression.Invoke(delegate, args...), with arguments added in the shared
                    // tail.
                    oReturn = GetExprFactoryMethod(m_sINVOKE, ConvertSimpleReferenceVarOrParamExpr(oJustRef).Expression);
                }
                else if (oJustRef.ResolvedElement is CASTProcedureDecl && ((CASTProcedureDecl)oJustRef.ResolvedElement).IsBuiltIn)
                {
                    // BOR maps to Expression.Or and BAND to Expression.And. Two operands of the
                    // same enum type, compared by full name ignoring case, are used unchanged; any
                    // other pair is converted to LONG so both sides share a type as Or and And
                    // require.
                    if (oJustRef.Name.Equals("BOR", StringComparison.CurrentCultureIgnoreCase)
                        || oJustRef.Name.Equals("BAND", StringComparison.CurrentCultureIgnoreCase))
                    {
                        CASTExpression oRight = (CASTExpression)oExpr.Arguments[0];
                        CASTExpression oLeft = (CASTExpression)oExpr.Arguments[1];
                        CASTType oRightType = oRight.GetExprType();
                        CASTType oLeftType = oLeft.GetExprType();
                        ICodeLinqExpression oEnum1;
                        ICodeLinqExpression oEnum2;
                        if (oRightType.InternalType == EClarType.ENUM && oLeftType.InternalType == EClarType.ENUM
                            && oRightType.ResolvedDecl.FullName.Equals(oLeftType.ResolvedDecl.FullName, StringComparison.CurrentCultureIgnoreCase))
                        {
                            oEnum1 = Convert(oRight);
                            oEnum2 = Convert(oLeft);
                        }
                        else
                        {
                            // convert args to longs
                            oEnum1 = LambdaTypeConverter.ConvertExpr(new CASTType(EClarType.LONG), oRight);
                            oEnum2 = LambdaTypeConverter.ConvertExpr(new CASTType((EClarType.LONG)), oLeft);
                        }
                        if (oJustRef.Name.Equals("BOR", StringComparison.CurrentCultureIgnoreCase))
                        {
                        	oReturn = GetExprFactoryMethod(m_sBOR);
                        }
                        else
                        {
                        	oReturn = GetExprFactoryMethod(m_sBAND);
                        }
                        oReturn.Parameters.Add(oEnum1.Expression);
                        oReturn.Parameters.Add(oEnum2.Expression);
                        return oReturn;
                    }
                    else if (oJustRef.Name.Equals("NULL", StringComparison.CurrentCultureIgnoreCase)
                             || oJustRef.Name.Equals("SETNULL", StringComparison.CurrentCultureIgnoreCase)
                             || oJustRef.Name.Equals("SETNONULL", StringComparison.CurrentCultureIgnoreCase))
                    {
                        // NULL, SETNULL and SETNONULL become a call to the like-named helper on
                        // Clarion.RTLSupport. It receives the root object of the field's member
                        // chain and the field's offset and group offset, so the helper can find
                        // the field in memory. With two arguments the second is the field.
                        oReturn = GetExprFactoryMethod(m_sCALL,
                        	new CodeTypeOfExpression(new ClaCodeTypeReference("Clarion.RTLSupport")),
                        	GetExprFactoryMethod(m_sCONSTANT, new CodePrimitiveExpression(((CASTProcedureDecl)(oJustRef.ResolvedElement)).Orig_Name)));
                        CASTExpression oExpr1;
                        if (oExpr.Arguments.Count == 1)
                        {
                            oExpr1 = (CASTExpression)oExpr.Arguments[0];
                        }
                        else
                        {
                            oExpr1 = (CASTExpression)oExpr.Arguments[1];
                        }
                        // The field argument must be a member reference; the loop then follows
                        // TargetObject until it reaches the outermost object of the chain.
                        CASTExpression oMeRef = ((CASTMemberReferenceExpr)oExpr1).TargetObject;
						while (oMeRef is CASTMemberReferenceExpr)
					    {
					        oMeRef = ((CASTMemberReferenceExpr)oMeRef).TargetObject;
					    }
					    oReturn.Parameters.Add(Convert(oMeRef).Expression);
					    oReturn.Parameters.Add(GetExprFactoryMethod(m_sCONSTANT, new CodePrimitiveExpression(oExpr1.GetOffset())));
					    oReturn.Parameters.Add(GetExprFactoryMethod(m_sCONSTANT, new CodePrimitiveExpression(oExpr1.GetGroupOffset())));
                        return oReturn;
                    }
                    else if (oJustRef.Name.Equals("OMITTED", StringComparison.CurrentCultureIgnoreCase))
                    {
                        // OMITTED needs the procedure whose parameters are asked about. The walk
                        // stops at the nearest procedure, routine, namespace or module, and a
                        // routine is mapped to its owning procedure.
                        CASTElement oEle = oExpr.ParentObject;
                        while (oEle.GetType() != typeof(CASTProcedureDefinition)
                               && oEle.GetType() != typeof(CASTRoutineDefinition)
                               && oEle.GetType() != typeof(CASTNamespace)
                               && oEle.GetType() != typeof(CASTModuleDecl))
                        {
                            oEle = oEle.ParentObject;
                        }
                        CASTProcedureDecl proc;
                        // At namespace or module level, or in a routine directly under one, there
                        // are no procedure parameters, and the result is the constant true.
                        if (oEle is CASTNamespace || oEle is CASTModuleDecl || (oEle is CASTRoutineDefinition && (oEle.ParentObject is CASTNamespace || oEle.ParentObject is CASTModuleDecl)))
                        {
                            return GetExprFactoryMethod(m_sCONSTANT, new CodePrimitiveExpression(true));
                        }
                        if (oEle is CASTProcedureDefinition)
                        {
                            proc = (CASTProcedureDecl)oEle.ResolvedElement;
                        }
                        else
                        {
                            proc = (CASTProcedureDecl)oEle.ParentObject.ResolvedElement;
                        }
                        oReturn = GetExprFactoryMethod(m_sCALL,
                            new CodeTypeOfExpression(new ClaCodeTypeReference("Clarion.RTLSupport")),
							GetExprFactoryMethod(m_sCONSTANT, new CodePrimitiveExpression("OMITTED")));
						// Procedures with optional parameters pass their __CLA___IsOptional
						// variable so the helper can inspect it; others pass null.
						if (proc.HasOptionalParams)
						{
							oReturn.Parameters.Add(GetExprFactoryMethod(m_sCONSTANT, new CodeVariableReferenceExpression("__CLA___IsOptional")));
						}
						else
                        {
							oReturn.Parameters.Add(GetExprFactoryMethod(m_sCONSTANT, new CodePrimitiveExpression(null)));
                        }
						oReturn.Parameters.Add(GetExprFactoryMethod(m_sCONSTANT, new CodePrimitiveExpression(proc.Parameters.Count)));
						// When the argument names a parameter, its 1-based position is passed. For
						// example, OMITTED(b) in a procedure with parameters (a, b, c) passes 2. A
						// name with no match leaves index at the parameter count plus one. Any
						// other argument is converted to SIGNED and passed as the position.
						if (((CASTExpression)oExpr.Arguments[0]).ResolvedElement is CASTParameterDecl)
                        {
                            int index = 1;
                            foreach (CASTParameterDecl param in proc.Parameters.Items)
                            {
                                if (param.Name == ((CASTParameterDecl)((CASTExpression)oExpr.Arguments[0]).ResolvedElement).Name)
                                {
                                    break;
                                }
                                index++;
                            }
                            oReturn.Parameters.Add(GetExprFactoryMethod(m_sCONSTANT, new CodePrimitiveExpression(index)));
                        }
                        else
						{
							oReturn.Parameters.Add(LambdaTypeConverter.ConvertExpr(new CASTType(EClarType.SIGNED), ((CASTExpression)oExpr.Arguments[0]).GetExprType(), Convert((CASTExpression)oExpr.Arguments[0])).Expression);
						}
						CASTElement par = proc.ParentObject;
                        // The final flag tells the helper whether the procedure belongs to a class
                        // or an interface realization.
                        if (par != null && par.IsClassDecl || par is CASTInterfaceRealization)
                        {
							oReturn.Parameters.Add(GetExprFactoryMethod(m_sCONSTANT, new CodePrimitiveExpression(true)));
                        }
                        else
                        {
							oReturn.Parameters.Add(GetExprFactoryMethod(m_sCONSTANT, new CodePrimitiveExpression(false)));
                        }
                        return oReturn;
                    }
					else if (oJustRef.Name.Equals("BIND", StringComparison.CurrentCultureIgnoreCase))
					{
					    // BIND takes one of three shapes: a single GROUP argument, or two
					    // arguments whose first is an array or a reference or internal-type value.
					    // Only in these shapes is the bound expression known, and it is checked
					    // for being a field of a record.
					    bool bGroup = oExpr.Arguments.Count == 1 && ((CASTExpression)oExpr.Arguments[0]).GetExprType().InternalType == EClarType.GROUP;
					    bool bArrayLeft = oExpr.Arguments.Count == 2 && ((CASTExpression)oExpr.Arguments[0]).GetExprType().Dimensions > 0;
					    bool bRefLeft = oExpr.Arguments.Count == 2 && ((CASTExpression)oExpr.Arguments[0]).GetExprType().Dimensions == 0 && (TypeConverter.IsAny(((CASTExpression)oExpr.Arguments[0]).GetExprType()) || TypeConverter.IsInternalType(((CASTExpression)oExpr.Arguments[0]).GetExprType().InternalType));
					    CASTExpression oArrExpr;
					    if (bGroup)
					    {
					        oArrExpr = ((CASTExpression)oExpr.Arguments[0]);
					    }
					    else if (bArrayLeft || bRefLeft)
					    {
					        oArrExpr = ((CASTExpression)oExpr.Arguments[1]);
					    }
					    else
					    {
					        oArrExpr = null;
					    }
					    bool bIsRecord = false;
					    if (oArrExpr != null && oArrExpr is CASTMemberReferenceExpr && ((CASTMemberReferenceExpr)oArrExpr).TargetObject != null)
					    {
					        // Walks from the target's declaration up through enclosing class-like
					        // declarations and stops at the first group marked as a record.
					        for (CASTElement oDeclEle = ((CASTMemberReferenceExpr)oArrExpr).TargetObject.ResolvedElement; oDeclEle != null && oDeclEle.IsClassDecl; oDeclEle = oDeclEle.ParentObject)
					        {
					            if (oDeclEle is CASTGroupDecl && ((CASTGroupDecl)oDeclEle).IsRecord)
					            {
					                bIsRecord = true;
					                break;
					            }
					        }
					    }
					    CASTExpression oRootExpr = null;
					    if (oArrExpr is CASTMemberReferenceExpr)
					    {
					        oRootExpr = ((CASTMemberReferenceExpr)oArrExpr).TargetObject;
					        while (oRootExpr is CASTMemberReferenceExpr)
					        {
					            oRootExpr = ((CASTMemberReferenceExpr)oRootExpr).TargetObject;
					        }
					    }
					    oReturn = GetExprFactoryMethod(m_sCALL, new CodeTypeOfExpression(new ClaCodeTypeReference("Clarion.RTLProcs")));
					    oReturn.Parameters.Add(new CodePrimitiveExpression(TypeConverter.TrimGenericCount(((CASTProcedureDecl)(oJustRef.ResolvedElement)).Orig_Name)));

					    // Only a record field whose root is a file declaration returns early here,
					    // with the processed arguments followed by the converted file. Every other
					    // BIND call keeps this head and gets its arguments in the shared tail.
					    if (oArrExpr is CASTMemberReferenceExpr && bIsRecord && oRootExpr.ResolvedElement is CASTFileDecl)
					    {
					        oReturn.Parameters.AddRange(ProcessArguments((CASTProcedureDecl)oExpr.Expr.ResolvedElement, oExpr.Arguments));
					        oReturn.Parameters.Add(Convert(oRootExpr).Expression);
					        return oReturn;
					    }
					}
					else if (oExpr.CompileUnit.Index1 && (oJustRef.Name.Equals("MAXIMUM", StringComparison.CurrentCultureIgnoreCase)
					              || oJustRef.Name.Equals("INSTRING", StringComparison.CurrentCultureIgnoreCase)
					              || oJustRef.Name.Equals("SUB", StringComparison.CurrentCultureIgnoreCase)))
					{
						    oReturn = GetExprFactoryMethod(m_sCALL, new CodeTypeOfExpression(new ClaCodeTypeReference("Clarion.RTLProcs")),
						                                 new CodePrimitiveExpression(TypeConverter.TrimGenericCount(((CASTProcedureDecl)(oJustRef.ResolvedElement)).Orig_Name)));
						    oReturn.Parameters.Add(GetExprFactoryMethod(m_sCONSTANT, new CodePrimitiveExpression(true)));
					}
					else
					{
					        // Other built-ins are static calls on Clarion.RTLProcs by name, with a
					        // Type[] of explicit type arguments or null.
					        oReturn = GetExprFactoryMethod(m_sCALL, new CodeTypeOfExpression(new ClaCodeTypeReference("Clarion.RTLProcs")),
					                                        new CodePrimitiveExpression(TypeConverter.TrimGenericCount(((CASTProcedureDecl)(oJustRef.ResolvedElement)).Orig_Name)));

					        if (oJustRef.GenericArgsExists)
					        {
					            oArgsList.AddRange(TypeConverter.GetGenericArgs(oJustRef.GenericArgs));
					        }
					        if (oArgsList.Count == 0)
					        {
					            oReturn.Parameters.Add(new CodePrimitiveExpression(null));
					        }
					        else
					        {
					            CodeArrayCreateExpression oList = new CodeArrayCreateExpression(new ClaCodeTypeReference(typeof(Type).FullName));
					            foreach (CodeTypeReference oType in oArgsList)
					            {
					                oList.Initializers.Add(new CodeTypeOfExpression(oType));
					            }
					            oReturn.Parameters.Add(oList);
					        }
					}
				}
                else
                {
                    // A user procedure called by simple name is static: the walk finds the
                    // enclosing class, or failing that the namespace, whose global class holds the
                    // procedure.
                    strName = TypeConverter.TrimGenericCount(((CASTDeclaration)oJustRef.ResolvedElement).Orig_Name);

                    if (oJustRef.GenericArgsExists)
                    {
                        oArgsList.AddRange(TypeConverter.GetGenericArgs(oJustRef.GenericArgs));
                    }
                    CASTElement oEle = oExpr.ResolvedElement.ParentObject;
                    while (oEle != null && !oEle.IsClassDecl && !(oEle is CASTNamespace))
                    {
                        oEle = oEle.ParentObject;
                    }
                    if (oEle != null && oEle.IsClassDecl)
                    {
                        oTarObj = new CodeLinqTypeExpression(new ClaCodeTypeReference(((CASTClassDecl)oEle).FullName));
                    }
                    else // this is a global method so call the global class's static method
                    {
                    	string gblClassRef = ((CASTDeclaration)oExpr.ResolvedElement).GlobalClassName;
                        oTarObj = new CodeLinqTypeExpression(new ClaCodeTypeReference(((CASTNamespace)oEle).FullName + "." + gblClassRef));
                    }
				    oReturn = GetExprFactoryMethod(m_sCALL, oTarObj.Expression, new CodePrimitiveExpression(strName));
				    if (oArgsList.Count == 0)
				    {
				        oReturn.Parameters.Add(new CodePrimitiveExpression(null));
				    }
				    else
				    {
				        CodeArrayCreateExpression oList = new CodeArrayCreateExpression(new ClaCodeTypeReference(typeof(Type).FullName));
				        foreach (CodeTypeReference oType in oArgsList)
				        {
				            oList.Initializers.Add(new CodeTypeOfExpression(oType));
				        }
				        oReturn.Parameters.Add(oList);
				    }
                }
            }
            else
            {
                // Any other callee, such as a delegate-typed member, is converted and invoked with
                // Expression.Invoke. The argument list is built from the procedure declaration its
                // type resolves to.
                oReturn = GetExprFactoryMethod(m_sINVOKE, Convert(oExpr.Expr).Expression);
                oReturn.Parameters.AddRange(ProcessArguments((CASTProcedureDecl)oExpr.Expr.GetExprType().ResolvedElement, oExpr.Arguments));
                return oReturn;
            }
            // Shared tail: the parameter list comes from the delegate type of a variable or
            // parameter callee, or from the resolved procedure otherwise.
            CASTProcedureDecl oArgDecl;
            if (oExpr.Expr.ResolvedElement is CASTVariableDecl)
            {
                oArgDecl = (CASTProcedureDecl)((CASTVariableDecl)oExpr.Expr.ResolvedElement).Type.ResolvedElement;
            }
            else if (oExpr.Expr.ResolvedElement is CASTParameterDecl)
            {
                oArgDecl = (CASTProcedureDecl)((CASTParameterDecl)oExpr.Expr.ResolvedElement).Type.ResolvedElement;
            }
            else
            {
                oArgDecl = (CASTProcedureDecl)oExpr.Expr.ResolvedElement;
            }
            // Queue sort calls get special arguments. The first argument is converted as is. A
            // sort-function variant adds a comparer delegate, and a sort-keys variant adds an int
            // array of key positions.
            if (oArgDecl.QueueSortFunc || oArgDecl.QueueSortKeys)
            {
				oReturn.Parameters.Add(Convert((CASTExpression)oExpr.Arguments[0]).Expression);
				if (oArgDecl.QueueSortFunc)
                {
                    // AddQueFunc registers a support class for the comparison procedure and
                    // returns its name. The comparer is assembled as: new wrapper(new
                    // __QueDelegate(call to the procedure)), bound with CreateDelegate to the
                    // wrapper's __CLA___Compare method, then converted to Clarion.QueCompareFunc.
                    string strQueDelFuncName = CASTCodeGenerator.GetInstance().AddQueFunc((CASTProcedureDecl)(((CASTExpression)oExpr.Arguments[1]).ResolvedElement));
                    string strQueDelRef = "Clarion.RTL.__CLA_InternalSupport." + strQueDelFuncName + ".__QueDelegate";
                    string strQueCompareFunc = "Clarion.QueCompareFunc";
                    CodeMethodReferenceExpression oQueDelegate;
                    CodeLinqExpression oQueDelegateCall;
                    CodeLinqExpression oQueFuncDel;
                    CodeLinqExpression oQueFuncCreateDelegate;

					CodeLinqExpression oQueDelNew = GetExprFactoryMethod(m_sNEW,
				                LambdaTypeConverter.GetConstructorInfo(new ClaCodeTypeReference(strQueDelRef),
				                                            new CodeTypeReferenceCollection(new CodeTypeReference[] { new ClaCodeTypeReference(typeof(Delegate).FullName) })));
                    if (oExpr.Arguments[1] is CASTSimpleReferenceExpr)
                    {
                        oQueDelegate = CASTExprConverter.ConvertSimpleReferenceProcedureExpr((CASTSimpleReferenceExpr)oExpr.Arguments[1]);
                    }
                    else
                    {
                        // When the comparison procedure is not a simple name, the converted
                        // argument must be a method invocation so its Method reference can be
                        // reused; another node type throws an InvalidCastException.
                        oQueDelegate = ((CodeMethodInvokeExpression)Convert((CASTExpression)oExpr.Arguments[1])).Method;
                    }
					oQueDelegateCall = GetExprFactoryMethod(m_sCALL);
					oQueDelegateCall.Parameters.Add(oQueDelegate.TargetObject);
					oQueDelegateCall.Parameters.Add(new CodePrimitiveExpression(oQueDelegate.MethodName));
					oQueDelegateCall.Parameters.Add(new CodePrimitiveExpression(null));
					oQueDelNew.Parameters.Add(oQueDelegateCall);
					oQueFuncDel = GetExprFactoryMethod(m_sNEW,
				                LambdaTypeConverter.GetConstructorInfo(new ClaCodeTypeReference("Clarion.RTL.__CLA_InternalSupport." + strQueDelFuncName),
				                                            new CodeTypeReferenceCollection(new CodeTypeReference[] { new ClaCodeTypeReference(typeof(Delegate).FullName) })),
				                oQueDelNew);
					oQueFuncCreateDelegate = GetExprFactoryMethod(m_sCALL,
				                new CodeTypeOfExpression(new ClaCodeTypeReference(typeof(Delegate).FullName)),
				                new CodePrimitiveExpression("CreateDelegate"),
				                new CodePrimitiveExpression(null));
					oQueFuncCreateDelegate.Parameters.Add(GetExprFactoryMethod(m_sCONSTANT,
				                new CodeTypeOfExpression(new ClaCodeTypeReference(strQueCompareFunc)),
				                new CodeTypeOfExpression(new ClaCodeTypeReference(typeof(Type).FullName))));
					oQueFuncCreateDelegate.Parameters.Add(oQueFuncDel);
					oQueFuncCreateDelegate.Parameters.Add(GetExprFactoryMethod(m_sCONSTANT, 
				                                            LambdaTypeConverter.GetUniqueMethodInfo(new ClaCodeTypeReference(strQueCompareFunc), "__CLA___Compare"),
				                                            new CodeTypeOfExpression(new ClaCodeTypeReference(typeof(System.Reflection.MethodInfo).FullName))));
					CodeLinqExpression oQueCompare = GetExprFactoryMethod(m_sCONVERT,
				                                            	oQueFuncCreateDelegate,
				                                            	new CodeTypeOfExpression(new ClaCodeTypeReference(strQueCompareFunc)));
					oReturn.Parameters.Add(oQueCompare);
                }
                else
                {
					CodeLinqExpression oQueKeysNewArray = GetExprFactoryMethod(m_sNEWARRAYINIT, new CodeTypeOfExpression(new ClaCodeTypeReference(typeof(int).FullName)));
					bool bFirst = true;
					// Every argument after the first is a key; FindKey maps each to an integer
					// position placed in the NewArrayInit. The first argument is skipped because
					// it was already added above.
					if (oExpr.ArgumentsExists)
					{
					    foreach(CASTExpression aa in oExpr.Arguments)
					    {
					        if (bFirst)
					        {
					            bFirst = false;
					        }
					        else
					        {
					            int index = CASTQueueSupport.CASTPath.FindKey(aa);
					            oQueKeysNewArray.Parameters.Add(GetExprFactoryMethod(m_sCONSTANT, new CodePrimitiveExpression(index)));
					        }
					    }
					}
					oReturn.Parameters.Add(oQueKeysNewArray);
                }
            }
            else
            {
                oReturn.Parameters.AddRange(ProcessArguments(oArgDecl, oExpr.Arguments));
            }
            return oReturn;
        }
        #endregion 

        #region ConvertWithIndicesExpr method
        /// <summary>
        /// Converts indexing. Indexer declarations become calls to get_Chars on STRING values or
        /// get_Items otherwise. Full indexing of an array becomes ArrayIndex. Indexing with fewer
        /// indices than the array has dimensions becomes a GetSlice call built by
        /// LambdaTypeConverter.
        /// </summary>
        private static CodeLinqExpression ConvertWithIndicesExpr(CASTWithIndicesExpr oExpr)
        {
            CodeLinqExpression oReturn;
            if (oExpr.ResolvedElement is CASTIndexerDecl)
            {
                if (oExpr.Expr.GetExprType().InternalType == EClarType.STRING)
                {
                    oReturn = GetExprFactoryMethod(m_sCALL, Convert(oExpr.Expr).Expression,
                        new CodePrimitiveExpression("get_Chars"),
                        new CodePrimitiveExpression(null));
                }
                else
                {
                    oReturn = GetExprFactoryMethod(m_sCALL, Convert(oExpr.Expr).Expression,
                        new CodePrimitiveExpression("get_Items"),
                        new CodePrimitiveExpression(null));
                }
                CodeExpressionCollection oArgs = ProcessArguments((CASTProcedureDecl)oExpr.ResolvedElement, oExpr.Indices);
                oReturn.Parameters.AddRange(oArgs);

                return oReturn;
            }
            int nDim = oExpr.Expr.GetExprType().Dimensions;
            if (nDim == oExpr.Indices.Count)
            {
            	// Expression.ArrayIndex takes the array and one index per dimension, so this path
            	// applies only when the index count equals the dimension count.
            	oReturn = GetExprFactoryMethod("ArrayIndex", Convert(oExpr.Expr).Expression);
                if (oExpr.IndicesExists)
                {
                    foreach (CASTExpression oDim in oExpr.Indices)
                    {
                        CodeExpression oIndexExpr = LambdaTypeConverter.ConvertExpr(new CASTType(EClarType.LONG), oDim).Expression;
                        // Each index is first converted to LONG. In compile units using Index1 it
                        // is then passed through GetDecrementedExpr, so source indices counted
                        // from one reach the zero-based CLR array correctly.
                        if (oExpr.CompileUnit.Index1)
                        {
                            oReturn.Parameters.Add(LambdaTypeConverter.GetDecrementedExpr(oIndexExpr));
                        }
                        else
                        {
                            oReturn.Parameters.Add(oIndexExpr);
                        }
                    }
                }

                return oReturn;
            }
            
            return LambdaTypeConverter.GetSlicingMethod(oExpr, "GetSlice");

        }
        #endregion

        #region ConvertIsExpr method
        private static CodeLinqExpression ConvertIsExpr(CASTIsExpr oExpr)
        {
            return GetIsExpr(Convert(oExpr.Target).Expression, oExpr.Type);
        }
        
        /// <summary>
        /// Type tests on scalars that have a dedicated RTLSupport IS method call it with just the
        /// value. That applies when the target is not a reference, or is a string kind. Everything
        /// else calls IsGROUP for groups or Is with a typeof constant.
        /// </summary>
        private static CodeLinqExpression GetIsExpr(CodeExpression oExpr, CASTType oType)
        {
            string strISMethName = TypeConverter.GetISMethodName(oType.InternalType);
            if (strISMethName != null && oType.Dimensions == 0)
            {
                if (!oType.IsReference || TypeConverter.IsClaStr(oType.InternalType) || oType.InternalType == EClarType.STRING)
                {
                    return GetExprFactoryMethod(m_sCALL, new CodeTypeOfExpression(new ClaCodeTypeReference("Clarion.RTLSupport")),
                        new CodePrimitiveExpression(strISMethName), oExpr);
                }
            }
            CodeTypeOfExpression oTypeOf = new CodeTypeOfExpression(TypeConverter.GenerateClaCodeType(oType));
            if (oType.InternalType == EClarType.GROUP)
            {
                strISMethName = "IsGROUP";
            }
            else
            {
                strISMethName = "Is";
            }
            return GetExprFactoryMethod(m_sCALL, new CodeTypeOfExpression(new ClaCodeTypeReference("Clarion.RTLSupport")),
                new CodePrimitiveExpression(strISMethName), oExpr, GetExprFactoryMethod(m_sCONSTANT, oTypeOf));
        }
        #endregion

        #region ConvertConvertExpr method
        /// <summary>
        /// Strict conversions to legacy, decimal, group, object, enum or string targets, when
        /// neither array nor reference, first unwrap a wrapped source and then convert through
        /// LambdaTypeConverter. Object targets get an extra Convert to System.Object. Other strict
        /// conversions add Convert only when the type signatures differ. Non-strict conversions go
        /// through the As helper and then Convert.
        /// </summary>
        private static ICodeLinqExpression ConvertConvertExpr(CASTConvertExpr oExpr)
        {
            ICodeLinqExpression oFromExpr = Convert(oExpr.From);
            CASTType oFromType = oExpr.From.GetExprType();
            if (oExpr.Strict)
            {
                EClarType eType = oExpr.Type.InternalType;
                bool bRefToVar = oExpr.Type.IsReference;
                bool bArray = oExpr.Type.Dimensions > 0;
                bool bIsLegacyOut = TypeConverter.IsLegacyType(eType);
                bool bObject = TypeConverter.IsObject(oExpr.Type);
                bool bIsDecimalOut = eType == EClarType.DECIMAL;
                bool bIsGroupOut = eType == EClarType.GROUP;
                bool bIsEnumOut = eType == EClarType.ENUM;
                bool bIsStrOut = eType == EClarType.STRING;
                if (!bRefToVar && !bArray &&
                    (bIsLegacyOut || bIsDecimalOut || bIsGroupOut || bObject || bIsEnumOut
                    || bIsStrOut))
                {
                    // A wrapped reference source is first converted to its system type so
                    // LambdaTypeConverter sees the plain value rather than the wrapper.
                    if (TypeConverter.IsWrappedReferenceExpr(oExpr.From))
                    {
                        oFromExpr = GetExprFactoryMethod("Convert", oFromExpr.Expression,
                                new CodeTypeOfExpression(new ClaCodeTypeReference(TypeConverter.GetSysTypeByClaType(oFromType.InternalType))));
                    }
                    oFromExpr = LambdaTypeConverter.ConvertExpr(oExpr.Type, oFromType, oFromExpr);
                    if (bObject)
                    {
                        oFromExpr = GetExprFactoryMethod("Convert", oFromExpr.Expression,
                            new CodeTypeOfExpression(new ClaCodeTypeReference("System.Object")));
                    }
                    return oFromExpr;
                }
                if (!oFromType.IsReference && TypeConverter.IsWrappedReferenceExpr(oExpr.From))
                {
                    oFromExpr = GetExprFactoryMethod("Convert", oFromExpr.Expression,
                            new CodeTypeOfExpression(new ClaCodeTypeReference(TypeConverter.GetSysTypeByClaType(oFromType.InternalType))));
                }
                // Equal signatures mean no Convert node is added, so converting a value to its own
                // type returns the source tree unchanged.
                if (oExpr.Type.GetSignature() != oFromType.GetSignature())
                {
                    oFromExpr = GetExprFactoryMethod("Convert", oFromExpr.Expression, new CodeTypeOfExpression(TypeConverter.GenerateClaCodeType(oExpr.Type)));
                }
                return oFromExpr;
            }
            else
            {
                // Non-strict conversion first passes the value through an RTLSupport As method;
                // the Convert after it only fixes the static type of the result for the tree.
                ICodeLinqExpression oPass = GetAsExpr(oFromExpr, oExpr.Type);
                return GetExprFactoryMethod("Convert", oPass.Expression, new CodeTypeOfExpression(TypeConverter.GenerateClaCodeType(oExpr.Type)));
            }
        }

        /// <summary>
        /// Mirrors GetIsExpr with the As methods: dedicated per-type methods for scalars, AsGROUP
        /// for groups, and As with a typeof constant for everything else.
        /// </summary>
        private static ICodeLinqExpression GetAsExpr(ICodeLinqExpression oExpr, CASTType oType)
        {
            string strASMethName = TypeConverter.GetASMethodName(oType.InternalType);
            if (strASMethName != null && oType.Dimensions == 0)
            {
                if (!oType.IsReference || TypeConverter.IsClaStr(oType.InternalType) || oType.InternalType == EClarType.STRING)
                {
                    return GetExprFactoryMethod(m_sCALL,
                        new CodeTypeOfExpression(new ClaCodeTypeReference("Clarion.RTLSupport")),
                        new CodePrimitiveExpression(strASMethName),
                        oExpr.Expression);
                }
            }
            CodeTypeOfExpression oTypeOf = new CodeTypeOfExpression(TypeConverter.GenerateClaCodeType(oType));
            if (oType.InternalType == EClarType.GROUP)
            {
                strASMethName = "AsGROUP";
            }
            else
            {
                strASMethName = "As";
            }
            return GetExprFactoryMethod(m_sCALL,
                new CodeTypeOfExpression(new ClaCodeTypeReference("Clarion.RTLSupport")),
                new CodePrimitiveExpression(strASMethName),
                oExpr.Expression,
                GetExprFactoryMethod(m_sCONSTANT, oTypeOf));
        }
        #endregion

        #region ConvertTypeOfExpr method
        private static CodeLinqExpression ConvertTypeOfExpr(CASTTypeOfExpr oExpr)
        {
            return GetExprFactoryMethod(m_sCONSTANT, new CodeTypeOfExpression(TypeConverter.GenerateClaCodeType(oExpr.Type)));
        }
        #endregion
        
		#region Delegates
		/// <summary>
		/// Builds Convert(Call(typeof(Delegate), "CreateDelegate", null, Constant(typeof(D),
		/// typeof(Type)), target, Constant(methodInfo, typeof(MethodInfo))), typeof(D)). The
		/// delegate type D is the procedure type the expression resolves to, including any generic
		/// arguments.
		/// </summary>
		internal static CodeLinqExpression GetCreateDelegateExpr(CASTExpression oExpr)
		{
            CodeLinqExpression oLinq = GetExprFactoryMethod(m_sCALL,
                new CodeTypeOfExpression(new ClaCodeTypeReference(typeof(Delegate).FullName)),
                new CodePrimitiveExpression("CreateDelegate"),
                new CodePrimitiveExpression(null));
			string strName = ((CASTProcedureDecl)oExpr.GetExprType().ResolvedElement).FullName;
			string strNamespace = null;
		    // The full name is split at its last dot and joined again, so it must contain a dot;
		    // with none, LastIndexOf returns -1 and Substring throws.
		    int i = strName.LastIndexOf('.');
		    strNamespace = strName.Substring(0, i);
		    strName = strName.Substring(i + 1, strName.Length - i - 1);
			ClaCodeTypeReference oType = new ClaCodeTypeReference(strNamespace + "." + strName);
			if (oExpr.GetExprType().GenericArgsExists)
			{
				oType.TypeArguments.AddRange(TypeConverter.GetGenericArgs(oExpr.GetExprType().GenericArgs));
			}
            oLinq.Parameters.Add(GetExprFactoryMethod(m_sCONSTANT, new CodeTypeOfExpression(oType), new CodeTypeOfExpression(new ClaCodeTypeReference(typeof(Type).FullName))));
			ICodeLinqExpression oTarObj;
			string strMeth;
			if (oExpr is CASTMemberReferenceExpr)
			{
				ConvertMemberReference((CASTMemberReferenceExpr)oExpr, out oTarObj, out strMeth);
			}
			else
			{
				ConvertSimpleReferenceProcedureExpr(oExpr, out oTarObj, out strMeth);
			}
            oLinq.Parameters.Add(oTarObj.Expression);
            oLinq.Parameters.Add(GetExprFactoryMethod(m_sCONSTANT,
                                LambdaTypeConverter.GetUniqueMethodInfo(oType, strMeth),
                                new CodeTypeOfExpression(new ClaCodeTypeReference(typeof(System.Reflection.MethodInfo).FullName))));
            CodeLinqExpression oCast = GetExprFactoryMethod(m_sCONVERT, oLinq, new CodeTypeOfExpression(oType));
            return oCast;
		}
		#endregion

		#region Create Refwraps support methods
        /// <summary>
        /// Wraps already-converted items in NewArrayInit(typeof(tp), items...), which
        /// ProcessArguments uses to pack trailing arguments into a params array.
        /// </summary>
        private static CodeLinqExpression GetCreateArray(CodeTypeReference tp, CodeExpressionCollection init)
        {
            CodeLinqExpression oArray = GetExprFactoryMethod(m_sNEWARRAYINIT, new CodeTypeOfExpression(tp));

            foreach (CodeExpression oExpr in init)
            {
                oArray.Parameters.Add(oExpr);
            }
            return oArray;
        }

		#region ProcessArguments method
		/// <summary>
		/// Matches declared parameters to call arguments in order with a running index i. A params
		/// parameter takes all remaining arguments. Missing or empty optional arguments are filled
		/// with defaults. Optional parameters without a DEFAULT attribute add an extra boolean
		/// before their value: true when omitted, false when given. A required parameter with no
		/// argument at its position makes the index read throw.
		/// </summary>
		private static CodeExpressionCollection ProcessArguments(CASTProcedureDecl oProcDecl, CASTExpressionCollection collArguments)
		{
			CodeExpressionCollection collWrapperRefExpr = new CodeExpressionCollection();
			int i = 0;
			
			foreach (CASTParameterDecl oParamDecl in oProcDecl.Parameters.Items)
			{
				if (oParamDecl.IsParams)
				{
                    CodeExpressionCollection oInits = new CodeExpressionCollection();
                    // The loop leaves i equal to the argument count, so i - 1 below is the index
                    // of the last argument.
                    for (; collArguments.Count > i; i++)
                    {
                        ICodeLinqExpression oExpr = LambdaTypeConverter.ConvertArgument(oParamDecl, (CASTExpression)collArguments[i]);
                        oInits.Add(oExpr.Expression);
                    }
                    //checking only the last argument: if it can be received by the params array itself it is passed as is
					CASTType lastArg = oInits.Count > 0 ? ((CASTExpression)collArguments[i - 1]).GetExprType() : null;
				    if (lastArg != null && oParamDecl.Type.CanReceive(lastArg, false))
				    {
                        foreach (CodeExpression oExpr in oInits)
                        {
                            collWrapperRefExpr.Add(oExpr);
                        }
				    }
					// if not handle the implicit conversion of the trailing arguments into an array
					else
					{
                        // Trailing arguments are packed into a new array of the params element
                        // type. For example, three LONG arguments for a params parameter become
                        // NewArrayInit(typeof(element), a, b, c) passed as one argument.
                        CASTType oDimArgType = oParamDecl.Type.GetElemType();
                        CodeTypeReference oTypeRef = CASTTypeConverter.ConvertType(oDimArgType, oDimArgType.Dimensions);
                        CodeExpression oArrayExpr = GetCreateArray(oTypeRef, oInits);

                        collWrapperRefExpr.Add(oArrayExpr);
                    }
				}
				else
				{
					if (oParamDecl.IsOptional)
					{
		                CodeExpression oOptionalParam;
                        CodeLinqExpression oOptionalParamExpr;

						// An optional parameter counts as omitted when the call supplies too few
						// arguments or an empty placeholder at its position.
						if (collArguments.Count <= i ||
                            collArguments[i].GetType() == typeof(CASTEmptyExpr))
						{
							// Omitted by-reference or out parameters need a storage location, so a
							// ClaOmittedParamByRef<T> is created from the default value and its
							// Param field is passed.
							if (oParamDecl.ByRef || oParamDecl.IsOut)
							{
				                CodeTypeReference oOptionalType = new ClaCodeTypeReference("Clarion.RTLSupport.ClaOmittedParamByRef");
		                        oOptionalType.TypeArguments.Add(
		                            new ClaCodeTypeReference(oParamDecl.Type.ResolvedDecl.GetFullName()));
                                CodeLinqExpression oParamExpr = GetExprFactoryMethod(m_sNEW, 
                                    LambdaTypeConverter.GetConstructorInfo(oOptionalType, new CodeTypeReferenceCollection(new CodeTypeReference[] { TypeConverter.GenerateClaCodeType(oParamDecl.Type) })),
		                            LambdaTypeConverter.ConvertArgument(oParamDecl, oParamDecl.DefaultValue).Expression);
                                oOptionalParamExpr = GetExprFactoryMethod(m_sFIELD, oParamExpr, new CodePrimitiveExpression("Param"));
								collWrapperRefExpr.Add(oOptionalParamExpr.Expression);
							}
							else
							{	
								if (oParamDecl.DefaultAttribute)
								{
									oOptionalParam = LambdaTypeConverter.ConvertArgument(oParamDecl, oParamDecl.DefaultValue).Expression;
									collWrapperRefExpr.Add(oOptionalParam);
								}
								else
								{
									// For an omitted parameter without DEFAULT, the true flag
									// comes first. For example, with parameters (a, <b>) and one
									// argument 5, where b's type is a non-reference value type,
									// the result is [5, true, New(typeof(b's type))].
									collWrapperRefExpr.Add(GetExprFactoryMethod(m_sCONSTANT, new CodePrimitiveExpression(true)).Expression);
                                    // emit the appropriate default value
									if (oParamDecl.Type.IsValueType() && !oParamDecl.Type.IsReference)
									{
				                    	oOptionalParam = GetExprFactoryMethod(m_sNEW, 
				                    	                                      new CodeTypeOfExpression(new ClaCodeTypeReference(oParamDecl.Type.ClassDecl.FullName))).Expression;
										collWrapperRefExpr.Add(oOptionalParam);
									}
									else
									{
				                    	oOptionalParam = GetExprFactoryMethod(m_sCONSTANT, 
				                    	                                      new CodePrimitiveExpression(null)).Expression;
										collWrapperRefExpr.Add(oOptionalParam);
									}
								}
							}

							// i is advanced here because continue skips the increment at the end
							// of the loop body.
							i++;
							continue;
						}
					}

					if (oParamDecl.IsOptional && !oParamDecl.DefaultAttribute)
					{
						collWrapperRefExpr.Add(GetExprFactoryMethod(m_sCONSTANT, new CodePrimitiveExpression(false)).Expression);
					}
					
                    ICodeLinqExpression oExpression = LambdaTypeConverter.ConvertArgument(oParamDecl, (CASTExpression)collArguments[i]);
                    collWrapperRefExpr.Add(oExpression.Expression);
				}
				i++;
			}
			return collWrapperRefExpr;
		}
		#endregion
        #endregion
        
        #region Create Refwraps for ref to var
        #region GetCreateRefWrapForVarOrParamOfProcAsClass method
        /// <summary>
        /// Builds a field reference wrapper for a local or parameter of a procedure. The wrapper is
        /// Expression.New of the FieldWrapper constructor with a getter delegate, a setter
        /// delegate, the offset and the group offset. Both delegates are bound with CreateDelegate
        /// to accessor methods named by GenAccessorName, and the owner object is passed as the
        /// target.
        /// </summary>
        internal static CodeLinqExpression GetCreateRefWrapExprForVarOrParamOfProcAsClass(CASTExpression oExpr)
        {
			bool bIsProcAsClass = false;
            CASTElement oParent = oExpr.ParentObject;
            // The walk matches only the exact CASTProcedureDefinition type; an expression with no
            // such ancestor leaves oParent null and takes the `this` path.
            while (oParent != null && oParent.GetType() != typeof(CASTProcedureDefinition))
            {
                oParent = oParent.ParentObject;
            }
			if (oParent != null && oParent.ResolvedElement.ParentObject is CASTClassDecl)
        	{
				bIsProcAsClass = true;
			}
        	CodeExpression oPassRef;
			if (bIsProcAsClass)
			{
				// Procedures whose declaration sits in a class read their owner through
				// "__Parent"; others use `this`.
				oPassRef = new ClaCodeTypeReferenceExpression("__Parent");
			}
			else
			{
				oPassRef = new CodeThisReferenceExpression();
			}
            string strFieldWrpClassName = "Clarion.RefWraps." + TypeConverter.GetFieldWrapperTypeName(oExpr.GetExprType().InternalType);
            ClaCodeTypeReference oFieldWrpClassRef = new ClaCodeTypeReference(strFieldWrpClassName);
            CodeMethodInvokeExpression oGetterDelegate = 
            	LambdaTypeConverter.GetConstructorInfo(oFieldWrpClassRef, 
            	                                       new CodeTypeReferenceCollection(new CodeTypeReference[] {
            	                                       new ClaCodeTypeReference(strFieldWrpClassName + ".GetterDelegate"),
            	                                       new ClaCodeTypeReference(strFieldWrpClassName + ".SetterDelegate"),
            	                                       new ClaCodeTypeReference(typeof(int).FullName)}));
            CodeLinqExpression oRWExpr = GetExprFactoryMethod(m_sNEW, oGetterDelegate);

			string strGetFieldDel = strFieldWrpClassName + ".GetterDelegate";
            CodeMethodInvokeExpression oGetDelCreateDelegate =	GetExprFactoryMethod(m_sCALL,
                new CodeTypeOfExpression(new ClaCodeTypeReference(typeof(Delegate).FullName)),
                new CodePrimitiveExpression("CreateDelegate"),
                new CodePrimitiveExpression(null));
            oGetDelCreateDelegate.Parameters.Add(GetExprFactoryMethod(m_sCONSTANT, 
				                                                      new CodeTypeOfExpression(new ClaCodeTypeReference(strGetFieldDel)), 
				                                                      new CodeTypeOfExpression(new ClaCodeTypeReference(typeof(Type).FullName))));
			// The owner is wrapped as a constant typed object, matching the object parameter of
			// Delegate.CreateDelegate(Type, object, MethodInfo).
			oGetDelCreateDelegate.Parameters.Add(GetExprFactoryMethod(m_sCONSTANT, oPassRef,
				                                                      new CodeTypeOfExpression(new ClaCodeTypeReference(typeof(object).FullName))));
			// The getter accessor name is built with false as the second argument and the setter's
			// with true; the two calls differ only in that flag.
			oGetDelCreateDelegate.Parameters.Add(GetExprFactoryMethod(m_sCONSTANT, 
				                        LambdaTypeConverter.GetUniqueMethodInfo(new ClaCodeTypeReference(strGetFieldDel), 
				                                    CASTReferenceWrapperSupport.GenAccessorName((IASTNamedObjectDecl)oExpr.ResolvedElement, false, false)),
				                                    new CodeTypeOfExpression(new ClaCodeTypeReference(typeof(System.Reflection.MethodInfo).FullName))));
			CodeLinqExpression oGetDel = GetExprFactoryMethod(m_sCONVERT, oGetDelCreateDelegate, new CodeTypeOfExpression(new ClaCodeTypeReference(strGetFieldDel)));
			oRWExpr.Parameters.Add(oGetDel);
			
			string strSetFieldDel = strFieldWrpClassName + ".SetterDelegate";
            CodeMethodInvokeExpression oSetDelCreateDelegate =    GetExprFactoryMethod(m_sCALL,
                new CodeTypeOfExpression(new ClaCodeTypeReference(typeof(Delegate).FullName)),
                new CodePrimitiveExpression("CreateDelegate"),
                new CodePrimitiveExpression(null));
            oSetDelCreateDelegate.Parameters.Add(GetExprFactoryMethod(m_sCONSTANT, 
				                                                      new CodeTypeOfExpression(new ClaCodeTypeReference(strSetFieldDel)), 
				                                                      new CodeTypeOfExpression(new ClaCodeTypeReference(typeof(Type).FullName))));
			oSetDelCreateDelegate.Parameters.Add(GetExprFactoryMethod(m_sCONSTANT, oPassRef,
				                                                      new CodeTypeOfExpression(new ClaCodeTypeReference(typeof(object).FullName))));
			oSetDelCreateDelegate.Parameters.Add(GetExprFactoryMethod(m_sCONSTANT, 
				                        LambdaTypeConverter.GetUniqueMethodInfo(new ClaCodeTypeReference(strSetFieldDel), 
				                                  CASTReferenceWrapperSupport.GenAccessorName((IASTNamedObjectDecl)oExpr.ResolvedElement, true, false)),
				                                  new CodeTypeOfExpression(new ClaCodeTypeReference(typeof(System.Reflection.MethodInfo).FullName))));
            CodeLinqExpression oSetDel = GetExprFactoryMethod(m_sCONVERT, oSetDelCreateDelegate, new CodeTypeOfExpression(new ClaCodeTypeReference(strSetFieldDel)));
            oRWExpr.Parameters.Add(oSetDel);
            int ofst = oExpr.GetOffset();
        	oRWExpr.Parameters.Add(GetExprFactoryMethod(m_sCONSTANT, new CodePrimitiveExpression(ofst)).Expression);
            int groffset = oExpr.GetGroupOffset();
        	oRWExpr.Parameters.Add(GetExprFactoryMethod(m_sCONSTANT, new CodePrimitiveExpression(groffset)).Expression);
            // With the compact option and a non-static declaration, the owner is added once more
            // to the setter's CreateDelegate call; otherwise a null constant is appended to the
            // wrapper's constructor arguments.
            if (CASTCodeGenerator.GetInstance().GetCompOpt().compact && !CASTExprConverter.IsCodeStatic((CASTDeclaration)oExpr.ResolvedElement))
            {
                oSetDelCreateDelegate.Parameters.Add(GetExprFactoryMethod(m_sCONSTANT, oPassRef, new CodeTypeOfExpression(new ClaCodeTypeReference(typeof(object).FullName))));
            }
            else
            {
                // emit 0 parameter
                oRWExpr.Parameters.Add(GetExprFactoryMethod(m_sCONSTANT, new CodePrimitiveExpression(null)).Expression);
            }

            return oRWExpr;
        }
        #endregion
		#region GetRefToBaseType method
		/// <summary>
		/// Produces an expression usable as a reference to a value. Reference-typed values and new
		/// objects are used directly, and new decimal, TIME or DATE objects are wrapped in their
		/// variable-wrapper class. Non-reference variables and parameters get field wrappers or are
		/// converted directly, depending on where they are declared.
		/// </summary>
		internal static ICodeLinqExpression GetRefToBaseType(CASTExpression oExpr)
		{
			ICodeLinqExpression oRWExpr;
			if (oExpr.GetExprType().IsReference || oExpr is CASTObjectCreateExpr)
			{
				oRWExpr = Convert(oExpr);
				EClarType eType = oExpr.GetExprType().InternalType;
				if (oExpr is CASTObjectCreateExpr
				    && (TypeConverter.IsClaDec(eType) || eType == EClarType.DECIMAL || eType == EClarType.TIME || eType == EClarType.DATE))
				{
					oRWExpr = GetExprFactoryMethod(m_sNEW, 
					                               LambdaTypeConverter.GetConstructorInfo(
					                               new ClaCodeTypeReference("Clarion.RefWraps." + TypeConverter.GetVarWrapperTypeName(eType)),
					                               new CodeTypeReferenceCollection(new CodeTypeReference[] { new ClaCodeTypeReference(TypeConverter.GetSysTypeByClaType(eType)) })),
					                               oRWExpr.Expression);
				}
			}
            else
			{
			    //then it must be a var or a top level param
                if (oExpr.ResolvedElement is CASTParameterDecl ||
                    ((CASTVariableDecl)oExpr.ResolvedElement).ParentObject is CASTProcedureDefinition)
                {
                    if (((CASTProcedureDefinition)oExpr.ResolvedElement.ParentObject).IsAsClass)
                    {
                        oRWExpr = GetCreateRefWrapExprForVarOrParamOfProcAsClass(oExpr);
                    }
                    else
                    {
                        oRWExpr = Convert(oExpr);
                    }
                }
                else if (((CASTVariableDecl)oExpr.ResolvedElement).ParentObject is CASTRoutineDefinition)
                {
                    oRWExpr = Convert(oExpr);
                }
                else
                {
                    // Module-level and global variables are wrapped like procedure locals, except
                    // that the owner is a type reference to the global class of the declaring
                    // namespace.
                    CASTElement oDecl = oExpr.ResolvedElement;
                    string strGlblClassName = ((CASTDeclaration)oDecl).GlobalClassName;
                    string strGlblNmspc = oDecl.CurrentNamespace.FullName;
                    string strFieldWrpClassName = "Clarion.RefWraps." + TypeConverter.GetFieldWrapperTypeName(oExpr.GetExprType().InternalType);
                    ClaCodeTypeReferenceExpression codeRef = new ClaCodeTypeReferenceExpression(strGlblNmspc + "." + strGlblClassName);
                    ClaCodeTypeReference oFieldWrpClassRef = new ClaCodeTypeReference(strFieldWrpClassName);
                    CodeMethodInvokeExpression oGetterDelegate = 
                    	LambdaTypeConverter.GetConstructorInfo(oFieldWrpClassRef, 
                    	                                                      new CodeTypeReferenceCollection(new CodeTypeReference[] {
                    	                                                      new ClaCodeTypeReference(strFieldWrpClassName + ".GetterDelegate"),
                    	                                                      new ClaCodeTypeReference(strFieldWrpClassName + ".SetterDelegate"),
				                                                      		  new ClaCodeTypeReference(typeof(int).FullName)}));

                    CodeLinqExpression oRWExpr1 = GetExprFactoryMethod(m_sNEW, oGetterDelegate);

					string strGetFieldDel = strFieldWrpClassName + ".GetterDelegate";
                    CodeMethodInvokeExpression oGetDelCreateDelegate =	GetExprFactoryMethod(m_sCALL,
                                                                        new CodeTypeOfExpression(new ClaCodeTypeReference(typeof(Delegate).FullName)),
                                                                        new CodePrimitiveExpression("CreateDelegate"),
                                                                        new CodePrimitiveExpression(null));
		            oGetDelCreateDelegate.Parameters.Add(GetExprFactoryMethod(m_sCONSTANT, 
						                                                      new CodeTypeOfExpression(new ClaCodeTypeReference(strGetFieldDel)),
						                                                      new CodeTypeOfExpression(new ClaCodeTypeReference(typeof(Type).FullName))));
					oGetDelCreateDelegate.Parameters.Add(GetExprFactoryMethod(m_sCONSTANT, codeRef,
						                                                      new CodeTypeOfExpression(new ClaCodeTypeReference(typeof(object).FullName))));
					oGetDelCreateDelegate.Parameters.Add(GetExprFactoryMethod(m_sCONSTANT,
                                        LambdaTypeConverter.GetUniqueMethodInfo(new ClaCodeTypeReference(strGetFieldDel), 
				                                    CASTReferenceWrapperSupport.GenAccessorName((IASTNamedObjectDecl)oExpr.ResolvedElement, false, false)),
                                        new CodeTypeOfExpression(new ClaCodeTypeReference(typeof(System.Reflection.MethodInfo).FullName))));
		            CodeLinqExpression oGetDel = GetExprFactoryMethod(m_sCONVERT, oGetDelCreateDelegate, new CodeTypeOfExpression(new ClaCodeTypeReference(strGetFieldDel)));
					oRWExpr1.Parameters.Add(oGetDel);

					string strSetFieldDel = strFieldWrpClassName + ".SetterDelegate";
                    CodeMethodInvokeExpression oSetDelCreateDelegate =    GetExprFactoryMethod(m_sCALL,
                                                                        new CodeTypeOfExpression(new ClaCodeTypeReference(typeof(Delegate).FullName)),
                                                                        new CodePrimitiveExpression("CreateDelegate"),
                                                                        new CodePrimitiveExpression(null));
		            oSetDelCreateDelegate.Parameters.Add(GetExprFactoryMethod(m_sCONSTANT, 
						                                                      new CodeTypeOfExpression(new ClaCodeTypeReference(strSetFieldDel)),
						                                                      new CodeTypeOfExpression(new ClaCodeTypeReference(typeof(Type).FullName))));
					oSetDelCreateDelegate.Parameters.Add(GetExprFactoryMethod(m_sCONSTANT, codeRef,
						                                                      new CodeTypeOfExpression(new ClaCodeTypeReference(typeof(object).FullName))));
					oSetDelCreateDelegate.Parameters.Add(GetExprFactoryMethod(m_sCONSTANT,
                                        LambdaTypeConverter.GetUniqueMethodInfo(new ClaCodeTypeReference(strSetFieldDel), 
				                                    CASTReferenceWrapperSupport.GenAccessorName((IASTNamedObjectDecl)oExpr.ResolvedElement, true, false)),
                                      new CodeTypeOfExpression(new ClaCodeTypeReference(typeof(System.Reflection.MethodInfo).FullName))));
		            CodeLinqExpression oSetDel = GetExprFactoryMethod(m_sCONVERT, oSetDelCreateDelegate, new CodeTypeOfExpression(new ClaCodeTypeReference(strSetFieldDel)));
                    oRWExpr1.Parameters.Add(oSetDel);
                    int ofst = oExpr.GetOffset();
                    oRWExpr1.Parameters.Add(GetExprFactoryMethod(m_sCONSTANT, new CodePrimitiveExpression(ofst)).Expression);
                    int groffset = oExpr.GetGroupOffset();
                    oRWExpr1.Parameters.Add(GetExprFactoryMethod(m_sCONSTANT, new CodePrimitiveExpression(groffset)).Expression);
                    if (CASTCodeGenerator.GetInstance().GetCompOpt().compact && !CASTExprConverter.IsCodeStatic((CASTDeclaration)oExpr.ResolvedElement))
                    {
                        oSetDelCreateDelegate.Parameters.Add(GetExprFactoryMethod(m_sCONSTANT, codeRef, new CodeTypeOfExpression(new ClaCodeTypeReference(typeof(object).FullName))));
                    }
                    else
                    {
                        // emit 0 parameter
                        oRWExpr1.Parameters.Add(GetExprFactoryMethod(m_sCONSTANT, new CodePrimitiveExpression(null)).Expression);
                    }
					
                    oRWExpr = oRWExpr1;
				}
			}
			return oRWExpr;
		}
		#endregion
		#region GetRefToArrayElem method
		/// <summary>
		/// A non-reference array element becomes a new array-wrapper object after AddArrayWrapper
		/// registers a wrapper class for the array's type. Its constructor takes the array followed
		/// by one int index per dimension, each converted to LONG and reduced by one in Index1
		/// compile units.
		/// </summary>
		internal static ICodeLinqExpression GetRefToArrayElem(CASTWithIndicesExpr oExpr)
		{
			ICodeLinqExpression oRWExpr;
			if (oExpr.GetExprType().IsReference)
			{
				oRWExpr = Convert(oExpr);
			}
			else
			{
                CASTCodeGenerator.GetInstance().AddArrayWrapper(oExpr.Expr.GetExprType());
				string strArrayWrapClassName = "Clarion.RTL.__CLA_InternalSupport." + CASTReferenceWrapperSupport.GetArrayWrapperName(oExpr.Expr.GetExprType());
				CodeTypeReferenceCollection oElemTypes = new CodeTypeReferenceCollection();
				oElemTypes.Add(TypeConverter.GenerateClaCodeType(oExpr.Expr.GetExprType()));
				if (oExpr.IndicesExists)
				{
					foreach (CASTExpression oArr in oExpr.Indices)
					{
                        oElemTypes.Add(new ClaCodeTypeReference(typeof(int).FullName));
					}
				}
				CodeLinqExpression oNewExpr = GetExprFactoryMethod(m_sNEW, LambdaTypeConverter.GetConstructorInfo(new ClaCodeTypeReference(strArrayWrapClassName), oElemTypes));
				oNewExpr.Parameters.Add(Convert(oExpr.Expr).Expression);
				if (oExpr.IndicesExists)
				{
					if (oExpr.CompileUnit.Index1)
					{
						foreach (CASTExpression oArr in oExpr.Indices)
						{
							// For example, in an Index1 unit the element A[4] passes Subtract(<4
							// as LONG>, Constant(1, int)), so the wrapper receives index 3.
							oNewExpr.Parameters.Add(GetExprFactoryMethod(m_sSUBTRACT, LambdaTypeConverter.ConvertExpr(new CASTType(EClarType.LONG), oArr.GetExprType(), Convert(oArr)).Expression, GetExprFactoryMethod(m_sCONSTANT, new CodePrimitiveExpression(1), new CodeTypeOfExpression(new ClaCodeTypeReference(typeof(int).FullName)))).Expression);
						}
					}
					else
					{
						foreach (CASTExpression oArr in oExpr.Indices)
						{
							oNewExpr.Parameters.Add(LambdaTypeConverter.ConvertExpr(new CASTType(EClarType.LONG), oArr.GetExprType(), Convert(oArr)).Expression);
						}
					}
				}
				oRWExpr = oNewExpr;
			}
			return oRWExpr;
		}
		#endregion
		#region GetRefToField method
		/// <summary>
		/// Builds a field reference wrapper for a member of a class. The declaring class gets a
		/// wrapper registered with AddClassWrapper. The object bound to the getter and setter
		/// delegates is taken from the first argument of the converted member access, so
		/// ConvertMemberReferenceExpr must return a call whose first parameter is the target
		/// object.
		/// </summary>
		internal static ICodeLinqExpression GetRefToField(CASTMemberReferenceExpr oExpr)
		{
			ICodeLinqExpression oRWExpr;

			if (oExpr.GetExprType().IsReference)
			{
				oRWExpr = Convert(oExpr);
			}
			else
			{
				//requires an instance field reference wrapper class
				CASTElement oDecl = oExpr.ResolvedElement;
				CASTElement oParent = oDecl.ParentObject;
                CASTCodeGenerator.GetInstance().AddClassWrapper((CASTClassDecl)oParent);

				CodeMethodInvokeExpression		oVarBindNew = ConvertMemberReferenceExpr(oExpr);
				string strFieldWrpClassName = "Clarion.RefWraps." + TypeConverter.GetFieldWrapperTypeName(oExpr.GetExprType().InternalType);
				CodeExpression oTarObj;
				// For imported classes the delegates are bound to the generated wrapper class
				// instead of the object itself: a type reference for static fields, or a new
				// wrapper built around the target for instance fields.
				if (((CASTClassDecl)oParent).Imported)
				{
					if (CASTExprConverter.IsCodeStatic((CASTVariableDecl)oDecl))
					{
                        //we don't need an object to call static members
						oTarObj = GetExprFactoryMethod(m_sCONSTANT, new ClaCodeTypeReferenceExpression("Clarion.RTL.__CLA_InternalSupport." + ((CASTClassDecl)oParent).GetWrapperName())).Expression;
					}
					else
					{
						oTarObj = GetExprFactoryMethod(m_sNEW, LambdaTypeConverter.GetConstructorInfo(
						                               new ClaCodeTypeReference("Clarion.RTL.__CLA_InternalSupport." + ((CASTClassDecl)oParent).GetWrapperName()),
						                               new CodeTypeReferenceCollection(new CodeTypeReference[] { TypeConverter.GenerateClaCodeType(oExpr.TargetObject.GetExprType()) })),
							                               oVarBindNew.Parameters[0]).Expression;
					}
				}
				else
				{
					oTarObj = oVarBindNew.Parameters[0];
				}
                ClaCodeTypeReference oFieldWrpClassRef = new ClaCodeTypeReference(strFieldWrpClassName);
                CodeMethodInvokeExpression oGetterDelegate = 
                	LambdaTypeConverter.GetConstructorInfo(oFieldWrpClassRef, 
                	                                       new CodeTypeReferenceCollection(new CodeTypeReference[] {
                	                                       new ClaCodeTypeReference(strFieldWrpClassName + ".GetterDelegate"),
                	                                       new ClaCodeTypeReference(strFieldWrpClassName + ".SetterDelegate"),
			                                               new ClaCodeTypeReference(typeof(int).FullName)}));
                CodeLinqExpression oRWExpr1 = GetExprFactoryMethod(m_sNEW, oGetterDelegate);

				string strGetFieldDel = strFieldWrpClassName + ".GetterDelegate";
                CodeMethodInvokeExpression oGetDelCreateDelegate =
                    GetExprFactoryMethod(m_sCALL,
                                            new CodeTypeOfExpression(new ClaCodeTypeReference(typeof(Delegate).FullName)),
                                            new CodePrimitiveExpression("CreateDelegate"),
                                            new CodePrimitiveExpression(null));
                oGetDelCreateDelegate.Parameters.Add(GetExprFactoryMethod(m_sCONSTANT,
                                                                new CodeTypeOfExpression(new ClaCodeTypeReference(strGetFieldDel)),
                                                                new CodeTypeOfExpression(new ClaCodeTypeReference(typeof(Type).FullName))));
                oGetDelCreateDelegate.Parameters.Add(oTarObj);
                oGetDelCreateDelegate.Parameters.Add(GetExprFactoryMethod(m_sCONSTANT,
                                        LambdaTypeConverter.GetUniqueMethodInfo(new ClaCodeTypeReference(strGetFieldDel), 
				                                    CASTReferenceWrapperSupport.GenAccessorName((IASTNamedObjectDecl)oDecl, false, false)),
                                        new CodeTypeOfExpression(new ClaCodeTypeReference(typeof(System.Reflection.MethodInfo).FullName))));
                CodeLinqExpression oGetDel = GetExprFactoryMethod(m_sCONVERT, oGetDelCreateDelegate, new CodeTypeOfExpression(new ClaCodeTypeReference(strGetFieldDel)));
                oRWExpr1.Parameters.Add(oGetDel);

				string strSetFieldDel = strFieldWrpClassName + ".SetterDelegate";
                CodeMethodInvokeExpression oSetDelCreateDelegate =
                    GetExprFactoryMethod(m_sCALL,
                                            new CodeTypeOfExpression(new ClaCodeTypeReference(typeof(Delegate).FullName)),
                                            new CodePrimitiveExpression("CreateDelegate"),
                                            new CodePrimitiveExpression(null));
                oSetDelCreateDelegate.Parameters.Add(GetExprFactoryMethod(m_sCONSTANT,
                                                                new CodeTypeOfExpression(new ClaCodeTypeReference(strSetFieldDel)),
                                                                new CodeTypeOfExpression(new ClaCodeTypeReference(typeof(Type).FullName))));
                oSetDelCreateDelegate.Parameters.Add(oTarObj);
                oSetDelCreateDelegate.Parameters.Add(GetExprFactoryMethod(m_sCONSTANT,
                                        LambdaTypeConverter.GetUniqueMethodInfo(new ClaCodeTypeReference(strSetFieldDel), 
				                                    CASTReferenceWrapperSupport.GenAccessorName((IASTNamedObjectDecl)oDecl, true, false)),
                                    new CodeTypeOfExpression(new ClaCodeTypeReference(typeof(System.Reflection.MethodInfo).FullName))));
                CodeLinqExpression oSetDel = GetExprFactoryMethod(m_sCONVERT, oSetDelCreateDelegate, new CodeTypeOfExpression(new ClaCodeTypeReference(strSetFieldDel)));
                oRWExpr1.Parameters.Add(oSetDel);

                int ofst = oExpr.GetOffset();
                oRWExpr1.Parameters.Add(GetExprFactoryMethod(m_sCONSTANT, new CodePrimitiveExpression(ofst)).Expression);
                int groffset = oExpr.GetGroupOffset();
                oRWExpr1.Parameters.Add(GetExprFactoryMethod(m_sCONSTANT, new CodePrimitiveExpression(groffset)).Expression);
                if (CASTCodeGenerator.GetInstance().GetCompOpt().compact && !CASTExprConverter.IsCodeStatic((CASTDeclaration)oExpr.ResolvedElement))
                {
                    oSetDelCreateDelegate.Parameters.Add(GetExprFactoryMethod(m_sCONSTANT, oTarObj, new CodeTypeOfExpression(new ClaCodeTypeReference(typeof(object).FullName))));
                }
                else
                {
                    // emit 0 parameter
                    oRWExpr1.Parameters.Add(GetExprFactoryMethod(m_sCONSTANT, new CodePrimitiveExpression(null)).Expression);
                }
                oRWExpr = oRWExpr1;
			}
			return oRWExpr;
		}
        #endregion

		/// <summary>
		/// Like Convert, except that a simple or member reference to an exact CASTProcedureDecl
		/// marked RefToDelegate is turned into a created delegate. Expressions of type NULL and all
		/// other shapes go straight to Convert.
		/// </summary>
		internal static ICodeLinqExpression ConvertDelegate(CASTExpression oExpr)
		{
			ICodeLinqExpression code;
			CASTElement oDecl = oExpr.ResolvedElement;
			if (oExpr.GetExprType().InternalType != EClarType.NULL)
			{
				if (oExpr is CASTSimpleReferenceExpr || oExpr is CASTMemberReferenceExpr)
				{
					if (oDecl.GetType() == typeof(CASTProcedureDecl) && oExpr.RefToDelegate)
					{
						code = GetCreateDelegateExpr(oExpr);
					}
					else
					{
						code = Convert(oExpr);
					}
				}
				else
				{
					code = Convert(oExpr);
				}
			}
			else
			{
				code = Convert(oExpr);
			}
			return code;
		}
        #endregion

        #region Support/Helper Methods

        /// <summary>
        /// A CodeMethodInvokeExpression whose Expression property returns itself, so converters can
        /// return it through ICodeLinqExpression while callers keep adding to its Parameters.
        /// </summary>
        internal class CodeLinqExpression : CodeMethodInvokeExpression, ICodeLinqExpression
        {
            public CodeLinqExpression() 
            {
            }

            #region ICodeLinqExpression Members

            public CodeExpression Expression
            {
                get { return this; }
            }

            #endregion
        }
        /// <summary>
        /// Variable reference to a ParameterExpression local declared by the lambda entry point; it
        /// is returned without an enclosing Constant, so the tree uses the parameter node itself.
        /// </summary>
        internal class CodeLinqParameterExpression : CodeVariableReferenceExpression, ICodeLinqExpression
        {
            public CodeLinqParameterExpression()
            {
            }
            public CodeLinqParameterExpression(string strName)
                : base(strName)
            {
            }
            #region ICodeLinqExpression Members

            public CodeExpression Expression
            {
                get { return this; }
            }

            #endregion
        }
        /// <summary>
        /// Emits typeof(T); used as a call target so that the generated Expression.Call picks the
        /// overload that names a static method on a type.
        /// </summary>
        internal class CodeLinqTypeExpression : CodeTypeOfExpression, ICodeLinqExpression
        {
            public CodeLinqTypeExpression() 
            {
            }
            public CodeLinqTypeExpression(string strTypeName)
                : base(strTypeName)
            {
            }
            public CodeLinqTypeExpression(CodeTypeReference oType)
                : base(oType)
            {
            }
            #region ICodeLinqExpression Members

            public CodeExpression Expression
            {
                get { return this; }
            }

            #endregion
        }
        /// <summary>
        /// Common view of every converter result, letting callers take the CodeDOM node with
        /// .Expression whether it is a factory call, a parameter reference or a typeof.
        /// </summary>
        internal interface ICodeLinqExpression
        {
            CodeExpression Expression { get; }
        }
        #endregion
    }
}
