/*
 * Represents a lambda expression in the syntax tree: a parameter list, a body expression, a return
 * type taken from the body, and a lazily built class declaration. Names inside the body are looked
 * up in the lambda's own parameters first and then in the enclosing scope. Outer locals and
 * parameters found that way are marked as captured, or reported when they cannot be captured.
 * Parameter types are either written in the source or filled in by InferParameters from a target
 * delegate type, usually on a clone made by InferAndResolveClone. Resolution waits until every
 * parameter has a type, and GetExprType then presents the lambda as a delegate type built from a
 * synthesized procedure declaration.
 */
using Clarion;
using System;
using System.CodeDom;
using System.Collections.Generic;

namespace ClarionCompiler.AST
{
    public class CASTLambdaExpr : CASTExpression
    {
        private CASTType m_oReturnType;
        private CASTExpression m_oBody;
        private CASTParameterCollection m_Params;
        /// <summary>
        /// The first target type passed to InferParameters, before any Expression`1 unwrapping.
        /// When it is null, IsDelegate treats the lambda as a delegate.
        /// </summary>
        private CASTType m_oOppositeType;


        /// <summary>
        /// Cache filled on the first GetLambdaClass call.
        /// </summary>
        private CodeTypeDeclaration m_LambdaClass;

        public CASTLambdaExpr(CASTPosition oPos)
        {
            Pos = oPos;
        }

        public override EExprKind Kind
        {
            get { return EExprKind.Lambda; }
        }

        /// <summary>
        /// Reports ERR_LAMBDA_NON_LOCAL_VAR at the lambda's position whenever this check runs.
        /// </summary>
        public override void CheckNonLocalVar()
        {
            CError.Report(ErrorCode.ERR_LAMBDA_NON_LOCAL_VAR, Pos);
        }

        #region Cloneable Members

        /// <summary>
        /// MemberwiseClone leaves the clone sharing ReturnType, OppositeType and LambdaClass with
        /// the original. The parameters and their types are rebuilt, so inference writing types
        /// into the clone's parameters leaves the original's parameters untyped. BodyExpr must be
        /// non-null here.
        /// </summary>
        public override object Clone()
        {
            var oLambda = (CASTLambdaExpr)MemberwiseClone();

            if (ParametersExists)
            {
                oLambda.Parameters = new CASTParameterCollection();

                foreach (CASTParameterDecl oParam in Parameters.Items)
                {
                    var oDecl = (CASTParameterDecl)oParam.Clone();
                    if (oDecl.Type != null)
                        oDecl.Type = (CASTType)oDecl.Type.Clone();
                    oLambda.Parameters.Add(oDecl);
                }
            }

            oLambda.BodyExpr = (CASTExpression)BodyExpr.Clone();
            oLambda.BodyExpr.InitParent = oLambda;
            return oLambda;

        }
        #endregion  

       

        /// <summary>
        /// Generates the class only once; later calls return the cached declaration.
        /// </summary>
        public override CodeTypeDeclaration GetLambdaClass()
        {
            if (LambdaClass == null)
                LambdaClass = GenLambdaClass();

            return LambdaClass;
        }

        public CodeTypeDeclaration LambdaClass
        {
            get { return m_LambdaClass; }
            set { m_LambdaClass = value; }
        }

        public CASTType ReturnType
        {
            get { return m_oReturnType; }
            set { m_oReturnType = value; }
        }

        public CASTType OppositeType
        {
            get { return m_oOppositeType; }
            set { m_oOppositeType = value; }
        }

        public CASTExpression BodyExpr
        {
            get { return m_oBody; }
            // Re-parenting the body sends name lookups made from inside it through this lambda's
            // Lookup.
            set
            {
                m_oBody = value;

                if (m_oBody != null)
                    m_oBody.InitParent = this;
            }
        }

        public CASTParameterCollection Parameters
        {
            get { return m_Params; }
            set { m_Params = value; }
        }

        public bool ParametersExists
        {
            get { return m_Params != null; }
        }


        #region Abstract Members

        public override string ExprName
        {
            get { return "lambda"; }
        }
        #endregion Abstract Members

        public override void Cleanup()
        {
        }


        /// <summary>
        /// Gives "[p1, p2] -&gt; body", with each parameter rendered by its own ToString; with no
        /// parameter collection the result is "[] -&gt; body".
        /// </summary>
        public override string ToString(List<ASTQueryClause> oParams)
        {
            string strRes = "[";
            if (ParametersExists)
            {
                for (int i = 0; i < Parameters.Count; i++)
                {
                    if (i != 0)
                        strRes += ", ";
                    strRes += ((CASTParameterDecl)Parameters.Items[i]).ToString();
                }
            }
            strRes += "] -> " + m_oBody.ToString(oParams);
            return strRes;
        }

        #region Resolving

        public override CASTElement Lookup(string strName, string strNameUp, CASTElement oToResolve, EASTElementKind eKind, object oParams, CASTGenericContext context, CASTGenericArgCollection args)
        {
            CASTElement oFound = null;
            // SELF and PARENT cannot be used inside a lambda; the error is reported and nothing is
            // resolved.
            if (eKind == EASTElementKind.SELF || eKind == EASTElementKind.PARENT)
            {
                CError.Report(ErrorCode.ERR_LAMBDA_SELF_OUTSIDE_CLASS, oToResolve.Pos);
                return null;
            }

            // Lambda parameters are keyed by the upper-cased name, so they shadow outer names of
            // any casing.
            if (ParametersExists && Parameters.Contains(strNameUp))
                oFound = (CASTParameterDecl)Parameters[strNameUp];

            if (oFound == null)
            {
                oFound = ParentObject.Lookup(strName, strNameUp, oToResolve, eKind, oParams, context, args);
                if (oFound != null)
                {
                    // Only outer parameters and locals of a procedure count as captures.
                    // By-reference parameters, parameters of a getter or setter procedure, and
                    // parameters of a catch clause are reported instead of being marked
                    // IsCaptured.
                    if (oFound is CASTParameterDecl || (oFound is CASTVariableDecl && oFound.ParentObject != null && oFound.ParentObject is CASTProcedureDefinition))
                    {
                        var oCPD = oFound.ParentObject as CASTProcedureDefinition;
                        if (oFound is CASTParameterDecl && ((CASTParameterDecl)oFound).ByRef)
                            CError.Report(ErrorCode.ERR_CANT_USE_BYREF_IN_LAMBDA, oToResolve.Pos, ((CASTParameterDecl)oFound).Name);
                        else if (oFound is CASTParameterDecl && oCPD != null && (oCPD.Getter || oCPD.Setter))
                            CError.Report(ErrorCode.ERR_CANT_USE_OF_PASSED_PARAMTER_IN_PROPERTY_LAMBDA, oToResolve.Pos, ((CASTParameterDecl)oFound).Name);
                        else if (oFound is CASTParameterDecl && oFound.ParentObject != null && oFound.ParentObject is CASTCatchClause)
                            CError.Report(ErrorCode.ERR_PARAM_PASSED_IN_EXCEPTION_CLAUSE, oToResolve.Pos, ((CASTParameterDecl)oFound).Name);
                        else
                            ((CASTDeclaration)oFound).IsCaptured = true; //varible from outside - captured
                    }
                }
            }

            return oFound;
        }

        /// <summary>
        /// Returns true when there are no parameters or all are typed. A typed parameter after an
        /// untyped one is reported: for (a, b:LONG) an error is raised and false returned. For
        /// (a:LONG, b) false is returned silently, leaving the types to inference.
        /// </summary>
        private bool CheckParams()
        {
            if (ParametersExists == false)
                return true;

            bool bTypeExists = true;

            foreach (CASTParameterDecl oParam in Parameters.Items)
            {
                if (oParam.Type == null)
                    bTypeExists = false;
                else if (bTypeExists == false)
                    CError.Report(ErrorCode.ERR_LAMBDA_PARAMS_NO_INFERRED, Pos);
            }

            return bTypeExists;
        }

        /// <summary>
        /// Walks up the parents. It fails inside a routine, and inside a procedure whose class is
        /// itself declared within a procedure. It succeeds at the first procedure with no class or
        /// a top-level class, or when the root is reached.
        /// </summary>
        private bool IsSupported()
        {
            CASTElement oCurr = ParentObject;
            while (oCurr != null)
            {
                if (oCurr is CASTRoutineDefinition)
                    return false;

                if (oCurr is CASTProcedureDefinition)
                {
                    CASTType oType = ((CASTProcedureDefinition)oCurr).Class;
                    if (oType == null)
                        return true;

                    if (oType.ResolvedElement.ParentObject != null && oType.ResolvedElement.ParentObject is CASTProcedureDefinition)
                        return false;

                    return true;
                }

                oCurr = oCurr.ParentObject;
            }

            return true;
        }

        public override CASTElement ResolveNames(CASTElement oParent, CASTClassDecl oOwnerClass, object oParams)
        {
            if (Resolved)
                return this;

            // Reported but not fatal; resolution still continues.
            if (!IsSupported())
                CError.Report(ErrorCode.ERR_LAMBDA_INSIDE_ROUTINE, Pos);


            // Once set, IsInferred is not rechecked, so types filled in by InferParameters are
            // kept.
            if (!IsInferred)
                IsInferred = CheckParams();

            // Untyped parameters leave the lambda unresolved with a null ReturnType;
            // InferAndResolveClone relies on that null.
            if (!IsInferred)
                return this;

            base.ResolveNames(oParent, oOwnerClass, oParams);

            if (ParametersExists)
                Parameters.ResolveNames(this, oOwnerClass, oParams);

            BodyExpr.ResolveNames(this, oOwnerClass, oParams);

            // A body that resolves to an enum, a generic parameter, a delegate declaration or a
            // type-only or interface class is reported as an unresolvable lambda element.
            if (BodyExpr.ResolvedElement != null)
            {
                CASTElement oResolved = BodyExpr.ResolvedElement;
                if (oResolved is CASTEnumDecl || oResolved is CASTGenericParam ||
                    (oResolved is CASTProcedureDecl && (((CASTProcedureDecl)oResolved).Delegate) ||
                    (oResolved is CASTProcOrDelegate && ((CASTProcOrDelegate)oResolved).Proc != null && ((CASTProcOrDelegate)oResolved).Proc.Delegate) ||
                    (oResolved.IsClassDecl && ((CASTClassDecl)oResolved).IsTypeOnlyOrInterface())))
                {
                    CError.Report(ErrorCode.ERR_LAMBDA_ELEMENT_CANT_RESOLVE, BodyExpr.Pos);
                }
            }

            // The return type comes from the body's type and is cloned so the lambda holds its own
            // instance. A null here marks failed resolution for InferAndResolveClone.
            ReturnType = BodyExpr.GetExprType();

            if (ReturnType != null)
                ReturnType = (CASTType)ReturnType.Clone();

            return this;
        }

        public void ForceResolve()
        {
            ResolveNames(ParentObject, OwnerClass, null);
        }


        /// <summary>
        /// Builds a DELEGATE type whose single candidate and resolved element is the synthesized
        /// procedure declaration. It is cached only after resolution, so earlier calls get a fresh
        /// type carrying the current, possibly null, return type.
        /// </summary>
        public override CASTType GetExprType()
        {
            if (m_oExprType == null)
            {
                CASTType oType = new CASTType(EClarType.DELEGATE);
                oType.DelegateCandidates = new CASTProcedureList();
                CASTProcedureDecl oPD = GetProcDecl();
                oType.DelegateCandidates.Add(oPD);
                oType.ResolvedElement = oPD;

                if (Resolved)
                    m_oExprType = oType;

                return oType;
            }
            else
                return m_oExprType;
        }
        #endregion

        /// <summary>
        /// A lambda that already has a return type is returned as is. Otherwise a clone is inferred
        /// against tp and resolved, and is returned only if resolution produced a return type; null
        /// means failure. The original's parameters are not changed.
        /// </summary>
        public CASTLambdaExpr InferAndResolveClone(CASTType tp)
        {
            if (ReturnType != null)
                return this;

            CASTLambdaExpr oClone = (CASTLambdaExpr)Clone();

            if (oClone.InferParameters(tp) == false)
                return null;

            oClone.ForceResolve();

            if (oClone.ReturnType != null)
                return oClone;

            return null;
        }

        public bool IsDelegate()
        {
            if (OppositeType == null) 
                return true;
            return OppositeType.InternalType == EClarType.DELEGATE;
        }
        public bool InferParameters(CASTType tp)
        {
            // Expression`1 targets are unwrapped to their generic argument and inferred against
            // that delegate type instead.
            tp = tp.FixInfer();
            if (OppositeType == null) OppositeType = tp;
            if (tp.ClassDecl != null && tp.ClassDecl.FullNameUp == "SYSTEM.LINQ.EXPRESSIONS.EXPRESSION`1")  
                return InferParameters((CASTType)tp.GenericArgs[0]);  

            // Only delegate targets can supply parameter types; any other target returns false.
            if (tp.InternalType == EClarType.DELEGATE)
            {
                var oPD = (CASTProcedureDecl)tp.ResolvedDecl;

                // Once types are known, the parameters are left as they are. Otherwise each
                // parameter receives the matching delegate parameter's type, in order. The call
                // fails if any of those types is not itself inferred.
                if (IsInferred == false)
                {
                    // Arity must match exactly; a missing parameter list on either side counts as
                    // no parameters.
                    if ((oPD.ParametersExists ? oPD.Parameters.Count : 0) != (ParametersExists ? Parameters.Count : 0))
                        return false;

                    int i = 0;
                    if (oPD.ParametersExists)
                    foreach (CASTParameterDecl oDeclParam in oPD.Parameters.Items)
                    {

                        CASTType oParamType = oDeclParam.Type;
                        if (oParamType.IsInferred == false)
                            return false;

                        ((CASTParameterDecl)Parameters.Items[i]).Type = oParamType.FixInfer();
                        i++;
                    }
                }

                // For a curried lambda such as [x] -> [y] -> x + y, the inner lambda is inferred
                // against the delegate's return type. It fails if that return type is missing.
                if (BodyExpr != null && BodyExpr is CASTLambdaExpr)
                {
                    CASTType oReturnLambdaType = oPD.ReturnType;
                    if (oReturnLambdaType == null)
                        return false;

                    oReturnLambdaType = oReturnLambdaType.FixInfer();

                    if (((CASTLambdaExpr)BodyExpr).InferParameters(oReturnLambdaType) == false)
                        return false;
                }

                return true;
            }

            return false;
        }

        
        // ---------------------

        private CASTProcedureDecl GetProcDecl()
        {
            // The synthesized declaration shares this lambda's parameter collection and the return
            // type it has at call time. Its parent is the lambda, so lookups from it go through
            // this lambda's Lookup.
            CASTProcedureDecl oPD = new CASTProcedureDecl("lambda expression", Pos);

            oPD.Parameters = Parameters;
            oPD.ReturnType = ReturnType;
            oPD.InitParent = this;

            return oPD;
        }
    }
}
