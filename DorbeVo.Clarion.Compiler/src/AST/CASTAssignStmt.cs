/*
 * Represents an assignment statement and settles, over two passes, which kind of assignment it
 * performs. ResolveNames runs first. It resolves both sides and infers the type of a VAR-declared
 * target from the right side. It binds a lambda on the right to the target type, maps compound Add
 * and Subtract on events and delegates to AddDelegate or RemoveDelegate, and rewrites other
 * compound operators into a binary expression. CheckTypes runs afterwards on the resolved types.
 * It picks a concrete operator for Compatibility assignments, applies the reference and value
 * assignment rules, and reports constant overflow inside checked blocks. Operator returns the
 * operator CheckTypes chose whenever the written operator was Compatibility.
 */
using System;
using Clarion;

namespace ClarionCompiler.AST
{
    public class CASTAssignStmt : CASTStatement
    {
        /// <summary>
        /// Target and source expressions. The setters below wire their parent, but ResolveNames
        /// replaces these fields directly with the results of ResolveNamesAndSubst.
        /// </summary>
        private CASTExpression m_oLeftExpr = null;
        private CASTExpression m_oRightExpr = null;
        /// <summary>
        /// Operator as written, or as rewritten by ResolveNames: Deep becomes Assign, and Add or
        /// Subtract on an event or delegate becomes AddDelegate or RemoveDelegate.
        /// </summary>
        private EASTAssignType m_eOperator;
        /// <summary>
        /// Concrete operator that CheckTypes picks for a Compatibility assignment; the Operator
        /// getter returns it only when m_eOperator is Compatibility.
        /// </summary>
        private EASTAssignType m_eOperatorCompatibility;
        /// <summary>
        /// Binary operator of a compound assignment, Null for a plain one; ResolveNames uses it to
        /// choose a delegate operator or to rewrite the right side.
        /// </summary>
        private EASTBinaryOperatorType m_eOpType = EASTBinaryOperatorType.Null;

        public CASTAssignStmt()
        {
        }

        /// <summary>
        /// Goes through the property setters, so both operands get this statement as parent.
        /// </summary>
        public CASTAssignStmt(CASTExpression oLeftExpr, EASTAssignType Op, CASTExpression oRightExpr)
        {
            LeftExpr = oLeftExpr;
            Operator = Op;
            RightExpr = oRightExpr;
        }

        public override EStmtKind Kind
        {
            get { return EStmtKind.Assign; }
        }

        /// <summary>
        /// Setting a non-null expression makes this statement its parent; null is stored as it is.
        /// </summary>
        public CASTExpression LeftExpr
        {
            get { return m_oLeftExpr; }
            set 
            { 
                m_oLeftExpr = value;
                if(m_oLeftExpr != null)
                    m_oLeftExpr.InitParent = this;
            }
        }

        public CASTExpression RightExpr
        {
            get { return m_oRightExpr; }
            set 
            { 
                m_oRightExpr = value;
                if(m_oRightExpr != null)
                    m_oRightExpr.InitParent = this;
            }
        }

        /// <summary>
        /// Before CheckTypes has run, a Compatibility operator yields whatever
        /// m_eOperatorCompatibility holds; afterwards it yields Assign or Reference, or
        /// Compatibility for generic parameters. The setter changes only the written operator.
        /// </summary>
        public EASTAssignType Operator
        {
                    get
                    {
                        if (m_eOperator == EASTAssignType.Compatibility)
                            return m_eOperatorCompatibility;

                        return m_eOperator;
                    }
            set { m_eOperator = value; }
        }

        public EASTBinaryOperatorType OpType
        {
            get { return m_eOpType; }
            set { m_eOpType = value; }
        }

        public override void Cleanup()
        {
        }


        // Resolve basic names
        public override CASTElement ResolveNames(CASTElement oParent, CASTClassDecl oOwnerClass, object oParams)
        {
            base.ResolveNames(oParent, oOwnerClass, oParams);
            // Each side is replaced by the element ResolveNamesAndSubst returns, so every later
            // step reads the fields again instead of keeping earlier references.
            m_oLeftExpr = (CASTExpression)m_oLeftExpr.ResolveNamesAndSubst(this, oOwnerClass, oParams);

            m_oRightExpr = (CASTExpression)m_oRightExpr.ResolveNamesAndSubst(this, oOwnerClass, oParams);

            // A target declared with the inferred VAR type takes a clone of the right side's type.
            // Example: a right type that is not a value type, not a Clarion string and not ANY
            // gives a clone marked IsReference, and a right type with Dimensions 2 also gets
            // IsArrayReference. A null or VOID right type leaves the declaration as it was.
            if (m_oLeftExpr.ResolvedElement != null && m_oLeftExpr.ResolvedElement is CASTVariableDecl &&
                ((CASTVariableDecl)m_oLeftExpr.ResolvedElement).Type.InternalType == EClarType.VAR)
            {
                CASTType rt = m_oRightExpr.GetExprType();

                if (rt != null && rt.InternalType != EClarType.VOID)
                {
                    CASTType t_new = (CASTType)rt.Clone();

                    if (!t_new.IsValueType() && !t_new.IsClaString() && t_new.InternalType != EClarType.ANY)
                    {
                        t_new.IsReference = true;
                    }
                    else
                    {
                        t_new.IsReference = false;
                    }
                    if (t_new.Dimensions != 0)
                    {
                        t_new.IsArrayReference = true;
                    }

                    // The inferred variable is made readable and writable whatever access the
                    // right side's type had.
                    t_new.Access = ERWAccess.READWRITE;

                    ((CASTVariableDecl)m_oLeftExpr.ResolvedElement).Type = t_new;
                }
            }

            CASTType t;

            t = m_oLeftExpr.GetExprType();

            // A lambda on the right needs a usable target type. It is reported when the target is
            // not a delegate and resolves to a declaration other than
            // System.Linq.Expressions.Expression`1; otherwise its parameter types are inferred
            // from the target.
            if (m_oRightExpr is CASTLambdaExpr && t != null)
            {
                if( t.InternalType != EClarType.DELEGATE &&
                    t.ResolvedDecl != null && t.ResolvedDecl.FullNameUp != "SYSTEM.LINQ.EXPRESSIONS.EXPRESSION`1")
                {
                    CError.Report(ErrorCode.ET_LAMBDA_NEEDS_EXPR_OR_DELEG, Pos);
                }
                else
                {
                    bool bSuccess = ((CASTLambdaExpr)m_oRightExpr).InferParameters(t);

                    if (!bSuccess)
                    {
                        CError.Report(ErrorCode.ET_CANT_INFER_LAMBDA_PARAM_TYPES, Pos);
                    }
                    // The lambda gets this statement's owner class and is force-resolved even when
                    // inference failed and an error was already reported.
                    m_oRightExpr.OwnerClass = OwnerClass;
                    ((CASTLambdaExpr)m_oRightExpr).ForceResolve();
                }
            }

            t = m_oLeftExpr.GetExprType();

            // Deep is reduced to a plain Assign and skips all compound-operator handling below.
            if (m_eOperator == EASTAssignType.Deep)
            {
                m_eOperator = EASTAssignType.Assign;
            }
            else
            {
                // For an event target, inCommonClass starts true only inside the event's own
                // class. Add and Subtract become AddDelegate or RemoveDelegate and are also
                // allowed from another class when the right side is not itself an event. Example:
                // outside the class, E with Add and a method passes, while a plain E assignment
                // from F is reported.
                if (m_oLeftExpr.ResolvedElement is CASTEventDecl)
                {
                    bool inCommonClass = OwnerClass == ((CASTEventDecl)m_oLeftExpr.ResolvedElement).OwnerClass;

                    if (m_eOpType == EASTBinaryOperatorType.Add)
                    {
                        m_eOperator = EASTAssignType.AddDelegate;
                        inCommonClass |= !(m_oRightExpr.ResolvedElement is CASTEventDecl);
                    }
                    else if (m_eOpType == EASTBinaryOperatorType.Subtract)
                    {
                        m_eOperator = EASTAssignType.RemoveDelegate;
                        inCommonClass |= !(m_oRightExpr.ResolvedElement is CASTEventDecl);
                    }

                    if (!inCommonClass)
                    {
                        CError.Report(ErrorCode.ET_EVENT_USED_OUT_OF_CLASS, Pos, ((CASTEventDecl)m_oLeftExpr.ResolvedElement).FullName, m_oLeftExpr.ResolvedElement.OwnerClass.FullName);
                    }
                }
                else if (t != null && t.InternalType == EClarType.DELEGATE &&
                    (m_eOpType == EASTBinaryOperatorType.Add || m_eOpType == EASTBinaryOperatorType.Subtract))
                {
                    if (m_eOpType == EASTBinaryOperatorType.Add)
                    {
                        m_eOperator = EASTAssignType.AddDelegate;
                    }
                    else if (m_eOpType == EASTBinaryOperatorType.Subtract)
                    {
                        m_eOperator = EASTAssignType.RemoveDelegate;
                    }
                }
                else if (m_eOpType != EASTBinaryOperatorType.Null)
                {
                    // Replace the right expression with op expression

                    CASTBinaryOperatorExpr oExpr = new CASTBinaryOperatorExpr(m_oLeftExpr, m_eOpType, m_oRightExpr);

                    oExpr.Pos = new CASTPosition(m_oLeftExpr.Pos);

                    // Marks the binary expression as built from an assignment rather than written
                    // by hand.
                    oExpr.FromAssignment = true;

                    m_oRightExpr = oExpr;

                    // The new binary expression is resolved in turn, and its substitution result
                    // replaces it again.
                    m_oRightExpr = (CASTExpression)m_oRightExpr.ResolveNamesAndSubst(this, oOwnerClass, oParams);

                    // A procedure-or-delegate choice on the binary's right operand is replaced by
                    // its Proc.
                    if (oExpr.RightExpr.ResolvedElement is CASTProcOrDelegate)
                    {
                        oExpr.RightExpr.ResolvedElement = ((CASTProcOrDelegate)oExpr.RightExpr.ResolvedElement).Proc;
                    }
                }
            }

            return this;
        }

        // Check expression types
        public override bool CheckTypes()
        {
            bool bSuccess = true;

            bool bIsStructAssign = false;

            CASTType oLType = m_oLeftExpr.GetExprType();
            CASTType oRType = m_oRightExpr.GetExprType();

            // Both access checks always run; their combined result seeds bSuccess but does not
            // stop the checks that follow.
            bSuccess = m_oRightExpr.RequireReadAccess(false) && m_oLeftExpr.RequireWriteAccess();

            // Because && binds tighter than ||, an unresolved right type is still accepted when it
            // carries delegate candidates. A null type, or any other unresolved one, ends the
            // check with false and no report here.
            if (oLType == null || oRType == null || !oLType.IsResolvedFull || !oRType.IsResolvedFull && oRType.DelegateCandidates == null)
            {
                return false;
            }

            // INTERCEPT contradelegate and check for ambiguity
            if (bSuccess && oLType.InternalType == EClarType.DELEGATE && oRType.DelegateCandidates != null && oRType.DelegateCandidates.Count > 0)
            {
                // The candidate list is kept so the error can still name its first procedure after
                // ResolveDelegate has replaced the right side's resolved element.
                CASTProcedureList oDeleg = oRType.DelegateCandidates;

                // ResolveDelegate picks the candidate that fits the delegate target; null means
                // none fits.
                m_oRightExpr.ResolvedElement = oRType.ResolveDelegate(oLType, m_oRightExpr.ResolvedElement, m_oRightExpr);

                if (m_oRightExpr.ResolvedElement == null)
                {
                    CError.Report(ErrorCode.ET_CONTRADELEGATE_PROHIBITED, Pos, oLType.ResolvedDecl.FullName, ((CASTProcedureDecl)oDeleg[0]).FullName);
                    bSuccess = false;
                }
            }

            // INTERCEPT delegate/proc to stop problems concerning parameter amounts
            if (m_oRightExpr.ResolvedElement is CASTProcOrDelegate)
            {
                // The wrapper is replaced by its Proc. A null Proc is reported at the wrapper's
                // use position, naming the first delegate's report name, or an empty name when
                // there are no delegates.
                CASTProcOrDelegate pod = (CASTProcOrDelegate)m_oRightExpr.ResolvedElement;
                m_oRightExpr.ResolvedElement = pod.Proc;

                if (m_oRightExpr.ResolvedElement == null)
                {
                    string strName = "";
                    if (pod.Delegates.Count > 0)
                        strName = ((CASTProcedureDecl)pod.Delegates[0]).GetReportName(null, false);
                    CError.Report(ErrorCode.ET_CANT_RESOLVE_DELEGATE, pod.UsePos, strName, "(Wrong number of parameters)");
                    bSuccess = false;
                }
            }

            // Is this assignment compatibility?
            bool bCompatibilityMove = false;

            // A generic parameter on either side forces compatibility semantics. Writing any other
            // operator is reported, and the resolved operator stays Compatibility itself.
            if(oLType.InternalType == EClarType.GENERIC_PARAM || oRType.InternalType == EClarType.GENERIC_PARAM)
            {
                bCompatibilityMove = true;

                if(m_eOperator != EASTAssignType.Compatibility)
                {
                    CError.Report(ErrorCode.ET_DEFAULT_ASSIGN_PROHIBITED, Pos);
                    bSuccess = false;
                }
                
                // Generic params always use the compatibility operator
                m_eOperatorCompatibility = EASTAssignType.Compatibility;
            }

            // For a Compatibility assignment, this table chooses Assign or Reference. It splits
            // first on whether the target is a reference, then on whether the source is.
            // Value-like kinds with Dimensions 0 lead to Assign, and arrays and other kinds lead
            // to Reference. The table runs only if every earlier check succeeded; otherwise the
            // resolved operator keeps its previous value.
            if (!bCompatibilityMove)
            {
                if (bSuccess && m_eOperator == EASTAssignType.Compatibility)
                {
                    // Example: the target is a reference with IsValueType true and Dimensions 0,
                    // and the source is a reference with Dimensions 1. The inner source test fails
                    // on Dimensions, so Reference is chosen.
                    if (oLType.IsReference || oLType.IsArrayReference)
                    {
                        if (oRType.IsReference)
                        {
                            if ((oLType.IsValueType() || oLType.IsClaString() || oLType.InternalType == EClarType.GROUP ||
                                oLType.InternalType == EClarType.QUEUE || oLType.InternalType == EClarType.STRING) &&
                                oLType.Dimensions == 0)
                            {
                                if ((oRType.IsValueType() || oRType.IsClaString() || oRType.InternalType == EClarType.GROUP ||
                                    oRType.InternalType == EClarType.QUEUE || oRType.InternalType == EClarType.STRING ||
                                    oRType.InternalType == EClarType.OBJECT || oRType.InternalType == EClarType.QUEST) &&
                                    oRType.Dimensions == 0)
                                {
                                    m_eOperatorCompatibility = EASTAssignType.Assign;
                                }
                                else
                                {
                                    m_eOperatorCompatibility = EASTAssignType.Reference;
                                }
                            }
                            else if (oRType.IsValueType() || oRType.IsClaString() || oRType.InternalType == EClarType.GROUP ||
                                oRType.InternalType == EClarType.QUEUE)
                            {
                                m_eOperatorCompatibility = EASTAssignType.Assign;
                            }
                            else
                            {
                                m_eOperatorCompatibility = EASTAssignType.Reference;
                            }
                        }
                        else
                        {
                            // Reference target with a non-reference source: here ANY sources also
                            // qualify for Assign, and STRING sources do so only when the target is
                            // value-like.
                            if (oLType.IsValueType() || oLType.IsClaString() || oLType.InternalType == EClarType.GROUP ||
                                oLType.InternalType == EClarType.QUEUE)
                            {
                                if ((oRType.IsValueType() || oRType.IsClaString() || oRType.InternalType == EClarType.GROUP ||
                                    oRType.InternalType == EClarType.QUEUE || oRType.InternalType == EClarType.STRING ||
                                    oRType.InternalType == EClarType.ANY) &&
                                    oRType.Dimensions == 0)
                                {
                                    m_eOperatorCompatibility = EASTAssignType.Assign;
                                }
                                else
                                {
                                    m_eOperatorCompatibility = EASTAssignType.Reference;
                                }
                            }
                            else
                            {
                                if ((oRType.IsValueType() || oRType.IsClaString() || oRType.InternalType == EClarType.GROUP ||
                                    oRType.InternalType == EClarType.QUEUE || oRType.InternalType == EClarType.ANY) &&
                                    oRType.Dimensions == 0)
                                {
                                    m_eOperatorCompatibility = EASTAssignType.Assign;
                                }
                                else
                                {
                                    m_eOperatorCompatibility = EASTAssignType.Reference;
                                }
                            }
                        }
                    }
                    else
                    {
                        // Non-reference target with a reference source: a value-like target always
                        // gets Assign, and any other target gets Assign only from a value-type
                        // source with Dimensions 0.
                        if (oRType.IsReference)
                        {
                            if ((oLType.IsValueType() || oLType.IsClaString() || oLType.InternalType == EClarType.GROUP ||
                                oLType.InternalType == EClarType.QUEUE || oLType.InternalType == EClarType.ANY) &&
                                oLType.Dimensions == 0)
                            {
                                if (oRType.IsValueType() && oRType.Dimensions == 0)
                                {
                                    m_eOperatorCompatibility = EASTAssignType.Assign;
                                }
                                else
                                {
                                    m_eOperatorCompatibility = EASTAssignType.Assign;
                                }
                            }
                            else
                            {
                                if (oRType.IsValueType() && oRType.Dimensions == 0)
                                {
                                    m_eOperatorCompatibility = EASTAssignType.Assign;
                                }
                                else
                                {
                                    m_eOperatorCompatibility = EASTAssignType.Reference;
                                }
                            }
                        }
                        else
                        {
                            // Neither side is a reference: FILE counts as value-like on both sides
                            // here, and a value-like target always gets Assign.
                            if ((oLType.IsValueType() || oLType.IsClaString() || oLType.InternalType == EClarType.GROUP ||
                                oLType.InternalType == EClarType.QUEUE || oLType.InternalType == EClarType.ANY ||
                                oLType.InternalType == EClarType.FILE) && oLType.Dimensions == 0)
                            {
                                if ((oRType.IsValueType() || oRType.IsClaString() || oRType.InternalType == EClarType.GROUP ||
                                    oRType.InternalType == EClarType.QUEUE || oRType.InternalType == EClarType.FILE) &&
                                    oRType.Dimensions == 0)
                                {
                                    m_eOperatorCompatibility = EASTAssignType.Assign;
                                }
                                else
                                {
                                    m_eOperatorCompatibility = EASTAssignType.Assign;
                                }
                            }
                            else
                            {
                                if ((oRType.IsValueType() || oRType.IsClaString() || oRType.InternalType == EClarType.GROUP ||
                                    oRType.InternalType == EClarType.QUEUE || oRType.InternalType == EClarType.FILE ||
                                    oRType.InternalType == EClarType.ANY || oRType.InternalType == EClarType.STRING) &&
                                    oRType.Dimensions == 0)
                                {
                                    m_eOperatorCompatibility = EASTAssignType.Assign;
                                }
                                else
                                {
                                    m_eOperatorCompatibility = EASTAssignType.Reference;
                                }
                            }
                        }
                    }
                }
            }

            // Delegates are always assigned by reference
            if (bSuccess && Operator == EASTAssignType.Assign)
            {
                // This changes what Operator returns only when the written operator was
                // Compatibility, because the getter reads m_eOperatorCompatibility only in that
                // case.
                if (oLType.InternalType == EClarType.DELEGATE)
                {
                    m_eOperatorCompatibility = EASTAssignType.Reference;
                }
            }

            // Check reference parameters
            if (bSuccess)
            {
                if (Operator == EASTAssignType.Reference || Operator == EASTAssignType.AddDelegate ||
                    Operator == EASTAssignType.RemoveDelegate)
                {
                    // A primitive right operand goes through Translate0ToNULL, and the right type
                    // is read again from the resulting expression.
                    if (m_oRightExpr is CASTPrimitiveExpr)
                    {
                        m_oRightExpr = ((CASTPrimitiveExpr)m_oRightExpr).Translate0ToNULL();

                        oRType = m_oRightExpr.GetExprType();
                    }

                    // The target must be ref-assignable unless it is a delegate. The source must
                    // also be treatable as a reference; that failure sets bSuccess without its own
                    // report here.
                    if (!oLType.IsRefAssignable && oLType.InternalType != EClarType.DELEGATE)
                    {
                        bSuccess = false;
                        CError.Report(ErrorCode.ET_REF_OPERATOR_NOT_ALLOWED, m_oLeftExpr.Pos);
                    }
                    bSuccess = bSuccess && m_oRightExpr.CanBeTreatedAsReference(false);
                }
            }


            CASTType oLeftType = oLType;
            CASTType oRightType = oRType;

            if (oLeftType == null || oRightType == null)
                bSuccess = false;

            // Is it struct assignment (copy constructor)?
            if (bSuccess && Operator == EASTAssignType.Assign)
            {
                // An Assign between a side holding ANY and a group declaration that is not a FILE,
                // with a non-array target, is a struct assignment in either direction. Such
                // assignments bypass the compatibility checks below, and the group must be
                // serializable, reported at the group side's position.
                if (oLeftType.Dimensions == 0 &&
                    oRightType.HoldsAny(false) &&
                    oLeftType.ResolvedElement is CASTGroupDecl &&
                    !(oLeftType.ResolvedElement is CASTFileDecl))
                {
                    bIsStructAssign = true;

                    if (!((CASTGroupDecl)oLeftType.ClassDecl).IsSerializable())
                    {
                        CError.Report(ErrorCode.ET_NON_SERIALIZABLE_USED_IN_ANY, m_oLeftExpr.Pos, oLeftType.GetTypeName());
                    }
                }
                
                if (oLeftType.Dimensions == 0 &&
                         oLeftType.HoldsAny(false) &&
                         oRightType.ResolvedElement is CASTGroupDecl &&
                         !(oRightType.ResolvedElement is CASTFileDecl))
                {
                    bIsStructAssign = true;

                    if (!((CASTGroupDecl)oRightType.ClassDecl).IsSerializable())
                    {
                        CError.Report(ErrorCode.ET_NON_SERIALIZABLE_USED_IN_ANY, m_oRightExpr.Pos, oRightType.GetTypeName());
                    }
                }
            }

            // Two OBJECT references that are both system-property indexed expressions are also
            // treated as a struct assignment and skip the checks below.
            if(bSuccess && !bIsStructAssign && 
                oLeftType.InternalType == EClarType.OBJECT && oLeftType.IsReference &&
                oRightType.InternalType == EClarType.OBJECT && oRightType.IsReference &&
                m_oLeftExpr is CASTWithIndicesExpr &&
                ((CASTWithIndicesExpr)m_oLeftExpr).SysProperty &&
                m_oRightExpr is CASTWithIndicesExpr &&
                ((CASTWithIndicesExpr)m_oRightExpr).SysProperty)
            {
                bIsStructAssign = true;
            }

            if (bSuccess && !bIsStructAssign)
            {
                // NULL assigned to a non-nullable target that is neither a Clarion string nor a
                // delegate is reported, with a separate message for ref-assignable targets; this
                // report does not change bSuccess.
                if (Operator == EASTAssignType.Assign && !oLeftType.IsClaString() &&
                         oLeftType.InternalType != EClarType.DELEGATE && !oLeftType.IsNullable() &&
                         oRightType.InternalType == EClarType.NULL)
                {
                    if (oLeftType.IsRefAssignable)
                    {
                        CError.Report(ErrorCode.ET_NULL_R_NOT_ALLOWED, Pos, oLeftType.GetTypeName());
                    }
                    else
                    {
                        CError.Report(ErrorCode.ET_NULL_NOT_ALLOWED, Pos, oLeftType.GetTypeName());
                    }
                }

                if (Operator == EASTAssignType.Reference || Operator == EASTAssignType.AddDelegate ||
                    Operator == EASTAssignType.RemoveDelegate)
                {
                    // For reference-style operators, the source must be acceptable by reference.
                    // When the source type is fully resolved, the message depends on whether a
                    // value assignment would have been accepted, and the check fails either way.
                    if (!oLeftType.CanReceiveRef(oRightType))
                    {
                        if(oRightType.IsResolvedFull)
                        {   
                            if(oLeftType.CanReceiveNonRef(oRightType))
                            {
                                CError.Report(ErrorCode.ET_BY_REF_OP_NEEDED, Pos, oLeftType.GetTypeName(), oRightType.GetValueOfName());
                            }
                            else
                            {
                                CError.Report(ErrorCode.ET_ASSIGN_REF_NOT_ALLOWED, Pos, oLeftType.GetTypeName(),
                                    oRightType.GetValueOfName());
                            }
                        }
                        bSuccess = false;
                    }
                }
                // Value-assignment failures choose a message in this order. First, a reference
                // would fit and the source can be treated as one. Second, the types are equal and
                // the target is a non-reference, non-array type. Otherwise a generic message is
                // used, except for VOID sources and NULL into a nullable target. Failure is
                // returned even when nothing is reported.
                if (Operator == EASTAssignType.Assign && !oLeftType.CanReceiveNonRef(oRightType))
                {
                    if (oRightType.IsResolvedFull)
                    {
                        if (oLeftType.CanReceiveRef(oRightType) && oLeftType.IsRefAssignable &&
                            m_oRightExpr.CanBeTreatedAsReference(true))
                        {
                            CError.Report(ErrorCode.ET_BY_REF_WITH_NORMAL_ASSIGN, Pos, oLeftType.GetTypeName(),
                                oRightType.GetValueOfName());
                        }
                        else if (oLeftType.Dimensions == 0 && !oLeftType.IsReference &&
                            oLeftType.IsEqualTo(oRightType, true))
                        {
                            CError.Report(ErrorCode.ET_COPY_CONSTRUCTOR_NEEDED, Pos, oLeftType.GetTypeName());
                        }
                        else if (oRightType.InternalType != EClarType.VOID &&
                            (!oLeftType.IsNullable() || oRightType.InternalType != EClarType.NULL))
                        {
                            CError.Report(ErrorCode.ET_CANT_ASSIGN_TO, Pos, oLeftType.GetTypeName(),
                                oRightType.GetValueOfName());
                        }
                    }

                    bSuccess = false;
                }
                else if (Operator == EASTAssignType.Compatibility && !oLeftType.CanReceiveCompat(oRightType, false))
                {
                    CError.Report(ErrorCode.ET_CANT_ASSIGN_TO, Pos, oLeftType.GetTypeName(),
                               oRightType.GetValueOfName());
                    bSuccess = false;
                }
            }

            // Alright, but how about overflow?

            if (bSuccess)
            {
                // The walk goes up the parents until a namespace or module. The nearest checked
                // statement decides: a checked one sets bInCheck, and an unchecked one stops the
                // walk with bInCheck false.
                bool bInCheck = false;

                // find if we are in a checked or unchecked block
                CASTElement oParent = ParentObject;
                while (!(oParent is CASTNamespace) && !(oParent is CASTModule))
                {
                    if (oParent is CASTCheckedStmt)
                    {
                        if (((CASTCheckedStmt)oParent).Checked == false)
                        {
                            break;
                        }
                        bInCheck = true;
                        break;
                    }
                    
                    oParent = oParent.ParentObject;
                }

                // only report overflow if we are in a checked block
                if (bInCheck)
                {
                    // Example: in a checked block, assigning the constant 300 to a BYTE target
                    // makes IsOverflow true, and the report quotes 300 and the target type name.
                    if (Operator == EASTAssignType.Assign && oLeftType.Dimensions == 0 && oRightType.Dimensions == 0 && this.IsOverflow() == true)
                    {
                        CError.Report(ErrorCode.ST_OVERFLOW, Pos, m_oRightExpr.Evaluate().ToString(), oLeftType.GetTypeName());
                        bSuccess = false;
                    }
                }
            }

            return bSuccess;
        }

        /// <summary>
        /// Tests whether the right side evaluates to a constant outside the range of the left
        /// side's type. The test is skipped when CompileUnit.CF is set and the right side is a
        /// CASTWithArgumentsExpr, and when Evaluate returns NotAValue. Unsigned constants are
        /// widened to ulong and signed ones to long before comparing. Constants of any other type,
        /// and target kinds not listed, never count as overflow.
        /// </summary>
        private bool IsOverflow()
        {
            bool ov = false;

            if (!CompileUnit.CF || !(m_oRightExpr is CASTWithArgumentsExpr))
            {
                EClarType n = m_oLeftExpr.GetExprType().InternalType;
                object v = m_oRightExpr.Evaluate();

                if (v != CASTExpression.NotAValue)
                {
                    System.Type t = v.GetType();

                    if (t == typeof(byte) || t == typeof(ushort) || t == typeof(uint) || t == typeof(ulong))
                    {
                        // Unsigned system types are converted to ulong
                        ulong val = Convert.ToUInt64(v);

                        // Example: a ushort constant 40000 assigned to SHORT gives val 40000,
                        // which exceeds 32767, so ov becomes true.
                        if ((n == EClarType.BYTE && (val > byte.MaxValue || val < 0)) ||
                            (n == EClarType.USHORT && (val > ushort.MaxValue || val < 0)) ||
                            (n == EClarType.UNSIGNED && (val > uint.MaxValue || val < 0)) ||
                            (n == EClarType.ULONG && (val > ulong.MaxValue || val < 0)) ||
                            (n == EClarType.SBYTE && val > (ulong)sbyte.MaxValue) ||
                            (n == EClarType.SHORT && val > (ulong)short.MaxValue) ||
                            (n == EClarType.SIGNED && val > int.MaxValue) ||
                            (n == EClarType.LONG && val > long.MaxValue))
                        {
                            ov = true;
                        }
                    }
                    else if (t == typeof(sbyte) || t == typeof(short) || t == typeof(int) || t == typeof(long))
                    {
                        // Signed system types are converted to long
                        long val = Convert.ToInt64(v);

                        // Example: int -1 assigned to UNSIGNED fails on val < 0, and int 200
                        // assigned to SBYTE exceeds 127; both count as overflow.
                        if (
                           (n == EClarType.BYTE && (val > byte.MaxValue || val < 0)) ||
                           (n == EClarType.USHORT && (val > ushort.MaxValue || val < 0)) ||
                           (n == EClarType.UNSIGNED && (val > uint.MaxValue || val < 0)) ||
                           (n == EClarType.ULONG && val < 0) ||
                           (n == EClarType.SBYTE && (val > sbyte.MaxValue || val < sbyte.MinValue)) ||
                           (n == EClarType.SHORT && (val > short.MaxValue || val < short.MinValue)) ||
                           (n == EClarType.SIGNED && (val > int.MaxValue || val < int.MinValue)) ||
                           (n == EClarType.LONG && (val > long.MaxValue || val < long.MinValue))
                       )
                        {
                            ov = true;
                        }
                    }
                }
            }   

            return ov;
        }
    }
}
