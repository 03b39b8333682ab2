/*
 * Represents a two-operand expression in the compiler's syntax tree and gives it three jobs:
 * binding a user-defined operator method, computing the result type, and folding constant values.
 * ResolveNames runs first. It resolves both operands and looks for a CLR-style operator method
 * (named by GetOperName) on either operand's class, storing the winner in m_oResolvedName.
 * GetExprType then either takes that method's return type or applies built-in typing rules for
 * Clarion types. Along the way it may rewrite value equality into reference equality and recurse.
 * Evaluate folds constant operands by choosing one numeric domain for both values, and Clone
 * copies the operand subtrees deeply.
 */
namespace ClarionCompiler.AST
{
    using System;
    using System.Collections;
    using System.Collections.Generic;
    using System.Diagnostics;
    using System.Windows.Forms;
    using Clarion;
    using ClarionCompiler;

    /// <summary>
    /// Holds a left operand, a right operand and an operator kind. Both operand setters and Clone
    /// make this node the parent of its operands. The result type is cached in m_oExprType after
    /// the first successful GetExprType call.
    /// </summary>
    public class CASTBinaryOperatorExpr : CASTExpression
    {
        /// <summary>
        /// Left operand. ResolveNames and GetExprType may replace it with a substituted or
        /// translated expression.
        /// </summary>
        private CASTExpression m_oExprLeft;
        /// <summary>
        /// Right operand. It is replaced in the same situations as the left operand.
        /// </summary>
        private CASTExpression m_oExprRight;
        /// <summary>
        /// Operator kind. GetExprType can rewrite Equality to ReferenceEquality and InEquality to
        /// REF_NOT_EQUAL, so it is not fixed after construction.
        /// </summary>
        private EASTBinaryOperatorType m_eOperator;
        /// <summary>
        /// Maps operator kinds to their source text, shared by all instances. ToString and the
        /// error reports use it. A kind missing from the table gives null, because that is what the
        /// Hashtable indexer returns for an unknown key.
        /// </summary>
        private static Hashtable m_htOpNames;

        // Constructor
        public CASTBinaryOperatorExpr(CASTExpression oLeftExpr, EASTBinaryOperatorType Op, CASTExpression oRightExpr)
        {
            // The operand setters assign InitParent, so building the node this way links both
            // children to it.
            LeftExpr = oLeftExpr;
            Operator = Op;
            RightExpr = oRightExpr;
        }

        /// <summary>
        /// Passes the check to both operands and adds no test of its own.
        /// </summary>
        public override void CheckNonLocalVar()
        {
            m_oExprLeft.CheckNonLocalVar();
            m_oExprRight.CheckNonLocalVar();
        }

        public override EExprKind Kind
        {
            get { return EExprKind.BinaryOperator; }
        }

        /// <summary>
        /// The expression takes its name from the left operand, so "a + b" reports the name of "a".
        /// </summary>
        public override string ExprName
        {
            get { return m_oExprLeft.ExprName; }
        }

        /// <summary>
        /// The setter accepts null, but it only sets the parent link when the value is non-null.
        /// </summary>
        public CASTExpression LeftExpr
        {
            get { return m_oExprLeft; }
            set
            {
                m_oExprLeft = value;
                if (m_oExprLeft != null)
                    m_oExprLeft.InitParent = this;
            }
        }

        /// <summary>
        /// Behaves like LeftExpr: assigning a non-null expression makes this node its parent.
        /// </summary>
        public CASTExpression RightExpr
        {
            get { return m_oExprRight; }
            set
            {
                m_oExprRight = value;
                if (m_oExprRight != null)
                    m_oExprRight.InitParent = this;
            }
        }
        
        public EASTBinaryOperatorType Operator
        {
            get { return m_eOperator; }
            set { m_eOperator = value; }
        }

        /// <summary>
        /// Stored as the EState.BuiltIn bit of the inherited m_iFlags. When set, error messages
        /// show the operator with "=" appended, for example "+=" instead of "+".
        /// </summary>
        public bool FromAssignment
        {
            get { return ((m_iFlags & EState.BuiltIn) != 0); }
            set
            {
                if (value)
                    m_iFlags |= EState.BuiltIn;
                else
                    m_iFlags &= ~EState.BuiltIn;
            }
        }

        /// <summary>
        /// Stored as the EState.BuiltInDecl bit of m_iFlags. This file sets and reads the bit but
        /// never looks at it during resolution or typing.
        /// </summary>
        public bool DotNetAttrAssignment
        {
            get { return ((m_iFlags & EState.BuiltInDecl) != 0); }
            set
            {
                if (value)
                    m_iFlags |= EState.BuiltInDecl;
                else
                    m_iFlags &= ~EState.BuiltInDecl;
            }
        }
        
        /// <summary>
        /// Fills the shared operator-text table once, before the first instance is used.
        /// </summary>
        static CASTBinaryOperatorExpr()
        {
            m_htOpNames = new Hashtable();
            m_htOpNames[EASTBinaryOperatorType.Add] = "+";
            m_htOpNames[EASTBinaryOperatorType.Subtract] = "-";
            m_htOpNames[EASTBinaryOperatorType.Add] = "+";
            m_htOpNames[EASTBinaryOperatorType.Subtract] = "-";
            m_htOpNames[EASTBinaryOperatorType.Multiply] = "*";
            m_htOpNames[EASTBinaryOperatorType.Divide] = "/";
            m_htOpNames[EASTBinaryOperatorType.Power] = "^";
            m_htOpNames[EASTBinaryOperatorType.Modulus] = "%";
            m_htOpNames[EASTBinaryOperatorType.Concat] = "&";
            m_htOpNames[EASTBinaryOperatorType.Equality] = "=";
            m_htOpNames[EASTBinaryOperatorType.ReferenceEquality] = "&=";
            m_htOpNames[EASTBinaryOperatorType.LessThan] = "<";
            m_htOpNames[EASTBinaryOperatorType.LessThanOrEqual] = "<=";
            m_htOpNames[EASTBinaryOperatorType.GreaterThan] = ">";
            m_htOpNames[EASTBinaryOperatorType.GreaterThanOrEqual] = ">=";
            m_htOpNames[EASTBinaryOperatorType.InEquality] = "<>";
            // InEquality and REF_NOT_EQUAL share the text "<>", so ToString and error messages
            // cannot tell them apart.
            m_htOpNames[EASTBinaryOperatorType.REF_NOT_EQUAL] = "<>";
            m_htOpNames[EASTBinaryOperatorType.LogicalAnd] = "AND";
            m_htOpNames[EASTBinaryOperatorType.LogicalOr] = "OR";
            m_htOpNames[EASTBinaryOperatorType.ExclusiveOr] = "XOR";
        }

        /// <summary>
        /// Does nothing; this node holds no resources beyond its operand references.
        /// </summary>
        public override void Cleanup()
        {
        }

        /// <summary>
        /// Renders the expression as text. A right operand that is itself a binary expression is
        /// wrapped in parentheses, but the left one never is, so "a - (b - c)" keeps its grouping.
        /// For an Equality whose left side is a simple reference, the left side is rendered with
        /// null instead of the caller's params.
        /// </summary>
        public override string ToString(List<ASTQueryClause> oParams)
        {
            List<ASTQueryClause> LeftParams = oParams;
            // The left side only gets null params in this equality-with-simple-reference case;
            // every other shape passes oParams to both sides.
            if (m_eOperator == EASTBinaryOperatorType.Equality && m_oExprLeft is CASTSimpleReferenceExpr)
                LeftParams = null;
            if (m_oExprRight is CASTBinaryOperatorExpr)
                return m_oExprLeft.ToString(LeftParams) + " " + m_htOpNames[m_eOperator] + " (" + m_oExprRight.ToString(oParams) + ")";
            return m_oExprLeft.ToString(LeftParams) + " " + m_htOpNames[m_eOperator] + " " + m_oExprRight.ToString(oParams);
        }

        /// <summary>
        /// Binds the expression to a user-defined operator method when one applies, storing it in
        /// m_oResolvedName for GetExprType to use. The method returns early if a binding already
        /// exists, so repeated calls do not repeat the lookup. It always returns this node, never a
        /// replacement.
        /// </summary>
        public override CASTElement ResolveNames(CASTElement oParent, CASTClassDecl oOwnerClass, object oParams)
        {
            if (m_oResolvedName != null)
                return this;

            // The base class runs its own resolution before the operands are handled here.
            base.ResolveNames(oParent, oOwnerClass, oParams);

            // ResolveNamesAndSubst may return a different expression, so the fields are reassigned
            // rather than resolved in place.
            m_oExprLeft  = (CASTExpression)m_oExprLeft.ResolveNamesAndSubst(this, oOwnerClass, oParams);
            m_oExprRight = (CASTExpression)m_oExprRight.ResolveNamesAndSubst(this, oOwnerClass, oParams);
            // The lookup works on clones because SetExprType is applied to the arguments below.
            // Changing types on clones leaves the real operands' types untouched.
            CASTExpression oLeftArg  = (CASTExpression)m_oExprLeft.Clone();
            CASTExpression oRightArg = (CASTExpression)m_oExprRight.Clone();

            // For Modulus, no operator lookup happens if either operand type is unknown, or if
            // either side is a DECIMAL, CLADECIMAL or PDECIMAL, after stripping nullability. Such
            // expressions keep built-in typing.
            if (Operator == EASTBinaryOperatorType.Modulus)
            {
                CASTType LType = m_oExprLeft.GetExprType();
                CASTType RType = m_oExprRight.GetExprType();
                if (LType == null || RType == null)
                    return this;
                LType = LType.StripNullable();
                RType = RType.StripNullable();
                if (LType.InternalType == EClarType.DECIMAL || LType.InternalType == EClarType.CLADECIMAL || LType.InternalType == EClarType.PDECIMAL ||
                   RType.InternalType == EClarType.DECIMAL || RType.InternalType == EClarType.CLADECIMAL || RType.InternalType == EClarType.PDECIMAL)
                    return this;
            }
            
            // Only arithmetic and comparison operators have method names. Power, Concat, the
            // logical operators and the reference comparisons get null and skip the lookup
            // entirely.
            string MethodName = GetOperName();
            
            // A lookup also needs both operands to be resolved to some element; otherwise the node
            // is returned unbound.
            if (MethodName != null && m_oExprLeft.ResolvedElement != null && m_oExprRight.ResolvedElement != null)
            {
                CASTElement oLeftResolved = null;
                CASTElement oRightResolved = null;

                CASTExpressionCollection oArgs = new CASTExpressionCollection();
                oArgs.Add(oLeftArg);
                oArgs.Add(oRightArg);

                CASTType leftType = m_oExprLeft.GetExprType();
                CASTType rightType = m_oExprRight.GetExprType();

                // Nullability is stripped so the lookup matches the underlying types. If one side
                // is the NULL type, it takes the other side's stripped type. For example, a
                // nullable LONG compared with NULL is looked up as LONG against LONG.
                if (leftType != null && rightType != null)
                {
                    if (leftType.IsNullable() || rightType.IsNullable())
                    {
                        if (rightType.InternalType != EClarType.NULL && leftType.InternalType != EClarType.NULL)
                        {
                            leftType = leftType.StripNullable();
                            rightType = rightType.StripNullable();
                        }
                        else if (leftType.InternalType == EClarType.NULL && rightType.InternalType != EClarType.NULL)
                        {
                            rightType = rightType.StripNullable();
                            leftType = rightType;
                        }
                        else if (rightType.InternalType == EClarType.NULL && leftType.InternalType != EClarType.NULL)
                        {
                            leftType = leftType.StripNullable();
                            rightType = leftType;
                        }
                        
                    } 
                } 

                // Only the cloned arguments receive the adjusted types; the operand expressions
                // keep theirs.
                oLeftArg.SetExprType(leftType);
                oRightArg.SetExprType(rightType);

                if (leftType != null && rightType != null)
                {
                    // For equality or inequality involving a delegate, the other side's candidate
                    // procedures are narrowed to the one matching the delegate type. If none
                    // matches, an error is reported that names the first candidate.
                    if (m_eOperator == EASTBinaryOperatorType.Equality || m_eOperator == EASTBinaryOperatorType.InEquality)
                    {
                        if (leftType.InternalType == EClarType.DELEGATE && rightType.DelegateCandidates != null)
                        {
                            CASTProcedureList DelegateCandidates = rightType.DelegateCandidates;
                            m_oExprRight.ResolvedElement = rightType.ResolveDelegate(leftType, m_oExprRight.ResolvedElement, m_oExprRight);
                            if (m_oExprRight.ResolvedElement == null)
                                CError.Report(ErrorCode.ERR_CannotFindDelegateProc, Pos, leftType.GetTypeName(), ((CASTProcedureDecl)DelegateCandidates[0]).FullName);
                        }
                        else if (rightType.InternalType == EClarType.DELEGATE && leftType.DelegateCandidates != null)
                        {
                            CASTProcedureList DelegateCandidates = leftType.DelegateCandidates;
                            m_oExprLeft.ResolvedElement = leftType.ResolveDelegate(rightType, m_oExprLeft.ResolvedElement, m_oExprLeft);
                            if (m_oExprLeft.ResolvedElement == null)
                                CError.Report(ErrorCode.ERR_CannotFindDelegateProc, Pos, rightType.GetTypeName(), ((CASTProcedureDecl)DelegateCandidates[0]).FullName);
                        }

                        // A CASTProcOrDelegate is replaced by its Proc, so later stages see a
                        // plain procedure.
                        if (m_oExprRight.ResolvedElement is CASTProcOrDelegate)
                            m_oExprRight.ResolvedElement = ((CASTProcOrDelegate)m_oExprRight.ResolvedElement).Proc;
                        if (m_oExprLeft.ResolvedElement is CASTProcOrDelegate)
                            m_oExprLeft.ResolvedElement = ((CASTProcOrDelegate)m_oExprLeft.ResolvedElement).Proc;
                    }    
                }
                
                // Searches the left type for the operator. A delegate type is searched through its
                // DelegateClass; any other class type is searched through its ClassDecl. Clarion
                // strings and STRING are excluded.
                if (leftType != null && leftType.InternalType == EClarType.DELEGATE)
                {
                    CASTProcedureDecl pDecl = leftType.ResolvedElement as CASTProcedureDecl;
                    if (pDecl != null)
                    {
                        // The filter hides ERR_CannotFindMemberClassType during the lookup,
                        // because a missing operator is not an error here. It is cleared right
                        // after so later errors are reported normally.
                        CError.SetFilter(ErrorCode.ERR_CannotFindMemberClassType);
                        oLeftResolved = pDecl.DelegateClass.Lookup(MethodName, CLexAnalyzer.GetID(MethodName).NameUp, this, EASTElementKind.MEMBERREF, oArgs, leftType.MakeGenericContext(), null);
                        CError.ClearFilter();
                        // A member that is not an operator procedure is discarded, so an ordinary
                        // method with the same name cannot bind.
                        if (oLeftResolved != null && !(oLeftResolved is CASTProcedureDecl && (oLeftResolved as CASTProcedureDecl).IsOperator))
                            oLeftResolved = null;
                    }
                }
                else if (leftType != null && leftType.ClassDecl != null && !leftType.IsClaString() && leftType.InternalType != EClarType.STRING)
                {
                    CError.SetFilter(ErrorCode.ERR_CannotFindMemberClassType);
                    oLeftResolved = leftType.ClassDecl.Lookup(MethodName, CLexAnalyzer.GetID(MethodName).NameUp, this, EASTElementKind.MEMBERREF, oArgs, leftType.MakeGenericContext(), null);
                    CError.ClearFilter();
                    if (oLeftResolved != null && !(oLeftResolved is CASTProcedureDecl && (oLeftResolved as CASTProcedureDecl).IsOperator))
                        oLeftResolved = null;
                }
                // Repeats the same search on the right operand's type. This lets an operator
                // defined only on the right operand's class be found.
                if (rightType != null && rightType.InternalType == EClarType.DELEGATE)
                {
                    CASTProcedureDecl pDecl = rightType.ResolvedElement as CASTProcedureDecl;
                    if (pDecl != null)
                    {
                        CError.SetFilter(ErrorCode.ERR_CannotFindMemberClassType);
                        oRightResolved = pDecl.DelegateClass.Lookup(MethodName, CLexAnalyzer.GetID(MethodName).NameUp, this, EASTElementKind.MEMBERREF, oArgs, rightType.MakeGenericContext(), null);
                        CError.ClearFilter();
                        if (oRightResolved != null && !(oRightResolved is CASTProcedureDecl && (oRightResolved as CASTProcedureDecl).IsOperator))
                            oRightResolved = null;
                    }
                }
                else if (rightType != null && rightType.ClassDecl != null && !rightType.IsClaString() && rightType.InternalType != EClarType.STRING)
                {
                    CError.SetFilter(ErrorCode.ERR_CannotFindMemberClassType);
                    oRightResolved = rightType.ClassDecl.Lookup(MethodName, CLexAnalyzer.GetID(MethodName).NameUp, this, EASTElementKind.MEMBERREF, oArgs, rightType.MakeGenericContext(), null);
                    CError.ClearFilter();
                    if (oRightResolved != null && !(oRightResolved is CASTProcedureDecl && (oRightResolved as CASTProcedureDecl).IsOperator))
                        oRightResolved = null;
                }

                // When only one side yields an operator, that one is used.
                if (oLeftResolved != null || oRightResolved != null)
                {
                    if (oLeftResolved == null)
                        m_oResolvedName = oRightResolved;
                    else if (oRightResolved == null)
                        m_oResolvedName = oLeftResolved;
                    else
                    {
                        // When both sides yield operators, both are treated as procedure
                        // declarations. They are compared by constructed generic context: if both
                        // contexts are null or equal, the left result is kept as the same
                        // operator.
                        CASTProcedureDecl ProcDecl = (CASTProcedureDecl)oLeftResolved;
                        CASTProcedureDecl ProcDecl2 = (CASTProcedureDecl)oRightResolved;

                        bool bEqual;
                        if (ProcDecl.ConstructedContext == null)
                            bEqual = ProcDecl2.ConstructedContext == null;
                        else if (ProcDecl.ConstructedContext.EqualTo(ProcDecl2.ConstructedContext))
                            bEqual = true;
                        else
                            bEqual = false;

                        if (bEqual)
                            m_oResolvedName = oLeftResolved;
                        else
                        {
                            // With different contexts, overload resolution chooses between the two
                            // candidates using the cloned arguments. If it finds nothing,
                            // m_oResolvedName stays null and built-in typing applies.
                            CASTProcedureList Procs = new CASTProcedureList();
                            Procs.Add(ProcDecl);
                            Procs.Add(ProcDecl2);

                            CASTElement oResolved = Procs.ResolveOverloaded(oArgs, this, null);
                            if (oResolved != null)
                                m_oResolvedName = oResolved;
                        }
                    }
                }
            }
            
            return this;
        }

        /// <summary>
        /// Computes the result type and caches it in m_oExprType. A null result is not cached, so
        /// the next call tries again. Three kinds of expression recurse after rewriting the
        /// operator to its reference form: two .NET references compared for equality, two OBJECTs
        /// compared for equality, and a non-struct class compared for equality. Errors are reported
        /// to CError, and the method returns null when no type can be determined.
        /// </summary>
        public override CASTType GetExprType()
        {
            if (m_oExprType == null)
            {
                EClarType eType = EClarType.NA;
                EClarType eExpectedType = EClarType.NA;
                CASTType oNullableType = null;
                
                CASTType LType = m_oExprLeft.GetExprType();
                CASTType RType = m_oExprRight.GetExprType();
                
                // Returns null early if either operand has no type or an unresolved type.
                if (LType == null || RType == null)
                    return null;
                if (!LType.ResolvedOrNull() || !RType.ResolvedOrNull())
                    return null;
                bool bMadeNullable = false;
                
                // Nullable operands are lifted for every operator except Concat and the logical
                // operators. Both types are stripped, and a NULL side takes the other side's type.
                // bMadeNullable records this so the result can be made nullable again at the end.
                if (LType.IsNullable() || RType.IsNullable())
                {
                    if (m_eOperator != EASTBinaryOperatorType.Concat && 
                        m_eOperator != EASTBinaryOperatorType.LogicalAnd && 
                        m_eOperator != EASTBinaryOperatorType.LogicalOr &&
                        m_eOperator != EASTBinaryOperatorType.ExclusiveOr)
                    {
                        if (RType.InternalType != EClarType.NULL && LType.InternalType != EClarType.NULL)
                        {
                            LType = LType.StripNullable();
                            RType = RType.StripNullable();
                            bMadeNullable = true;
                        }
                        else if (LType.InternalType == EClarType.NULL && RType.InternalType != EClarType.NULL)
                        {
                            RType = RType.StripNullable();
                            LType = RType;
                            bMadeNullable = true;
                        }
                        else if (RType.InternalType == EClarType.NULL && LType.InternalType != EClarType.NULL)
                        {
                            LType = LType.StripNullable();
                            RType = LType;
                            bMadeNullable = true;
                        }
                    }
                }

                if (LType == null || RType == null)
                    return null;
                if (!LType.ResolvedOrNull() || !RType.ResolvedOrNull())
                    return null;

                // A bound operator method decides the type: its return type is cloned so that
                // marking it nullable or READONLY cannot change the method's declaration.
                if (m_oResolvedName is CASTProcedureDecl)
                {
                    CASTProcedureDecl oResultProc = (CASTProcedureDecl)m_oResolvedName;
                    CASTType oResolvedType = oResultProc.ReturnType;
                    if (oResolvedType != null)
                    {
                        oResolvedType = (CASTType)oResolvedType.Clone();
                        // Comparison results stay non-nullable. For example, nullable LONG plus
                        // LONG through an operator gives a nullable return type, but "<" gives the
                        // plain return type.
                        if (bMadeNullable)
                        {
                            if (m_eOperator != EASTBinaryOperatorType.Equality &&
                                m_eOperator != EASTBinaryOperatorType.InEquality &&
                                m_eOperator != EASTBinaryOperatorType.GreaterThan &&
                                m_eOperator != EASTBinaryOperatorType.LessThan &&
                                m_eOperator != EASTBinaryOperatorType.GreaterThanOrEqual &&
                                m_eOperator != EASTBinaryOperatorType.LessThanOrEqual)
                            {
                                oResolvedType = oResolvedType.MakeNullable();
                            }
                        }
                        oResolvedType.Access = ERWAccess.READONLY;
                        m_oExprType = oResolvedType;
                        return m_oExprType;
                    }
                }
                // Operands of built-in operators are only read, never written.
                m_oExprLeft.RequireReadAccess(false);
                m_oExprRight.RequireReadAccess(false);
                
                // When a generic parameter is involved and both sides are resolved, the result is
                // BOOL. ERR_WrongOperator is reported unless the operator is a reference
                // comparison and every generic-parameter operand carries the CLASSTYPE constraint.
                if (LType.InternalType == EClarType.GENERIC_PARAM || RType.InternalType == EClarType.GENERIC_PARAM)
                {
                    if (LType.ResolvedElement != null && RType.ResolvedElement != null)
                    {
                        eType = EClarType.BOOL;
                        if (m_eOperator != EASTBinaryOperatorType.ReferenceEquality && m_eOperator != EASTBinaryOperatorType.REF_NOT_EQUAL ||
                            (LType.InternalType == EClarType.GENERIC_PARAM && (LType.InternalType != EClarType.GENERIC_PARAM || (((CASTGenericParam)LType.ResolvedElement).GenericAttributes & EConstraints.CLASSTYPE) != EConstraints.CLASSTYPE)) ||
                            (RType.InternalType == EClarType.GENERIC_PARAM && (RType.InternalType != EClarType.GENERIC_PARAM || (((CASTGenericParam)RType.ResolvedElement).GenericAttributes & EConstraints.CLASSTYPE) != EConstraints.CLASSTYPE)))
                        {
                            CError.Report(ErrorCode.ERR_WrongOperator, m_oExprLeft.Pos, (string)m_htOpNames[m_eOperator], LType.GetTypeName(), RType.GetTypeName());
                        }
                    }
                }
                // Reference comparisons always give BOOL. Delegate candidates are narrowed as in
                // ResolveNames, but a failed match here reports
                // ERR_IncompatibleTypesInRefEquality.
                if (m_eOperator == EASTBinaryOperatorType.ReferenceEquality || m_eOperator == EASTBinaryOperatorType.REF_NOT_EQUAL)
                {
                    eType = EClarType.BOOL;
                    if (LType.InternalType == EClarType.DELEGATE && RType.DelegateCandidates != null)
                    {
                        CASTProcedureList DelegateCandidates = RType.DelegateCandidates;
                        m_oExprRight.ResolvedElement = RType.ResolveDelegate(LType, m_oExprRight.ResolvedElement, m_oExprRight);
                        if (m_oExprRight.ResolvedElement == null)
                            CError.Report(ErrorCode.ERR_IncompatibleTypesInRefEquality, Pos, LType.GetTypeName(), ((CASTProcedureDecl)DelegateCandidates[0]).FullName);
                    }
                    else if (RType.InternalType == EClarType.DELEGATE && LType.DelegateCandidates != null)
                    {
                        CASTProcedureList DelegateCandidates = LType.DelegateCandidates;
                        m_oExprLeft.ResolvedElement = LType.ResolveDelegate(RType, m_oExprLeft.ResolvedElement, m_oExprLeft);
                        if (m_oExprLeft.ResolvedElement == null)
                            CError.Report(ErrorCode.ERR_IncompatibleTypesInRefEquality, Pos, RType.GetTypeName(), ((CASTProcedureDecl)DelegateCandidates[0]).FullName);
                    }


                    if (m_oExprRight.ResolvedElement is CASTProcOrDelegate)
                        m_oExprRight.ResolvedElement = ((CASTProcOrDelegate)m_oExprRight.ResolvedElement).Proc;
                    if (m_oExprLeft.ResolvedElement is CASTProcOrDelegate)
                        m_oExprLeft.ResolvedElement = ((CASTProcOrDelegate)m_oExprLeft.ResolvedElement).Proc;

                    // Primitive operands go through Translate0ToNULL, and their type is read again
                    // because the replaced expression may have a different type.
                    if (m_oExprLeft is CASTPrimitiveExpr)
                    {
                        m_oExprLeft = ((CASTPrimitiveExpr)m_oExprLeft).Translate0ToNULL();
                        LType = m_oExprLeft.GetExprType();
                    }

                    if (m_oExprRight is CASTPrimitiveExpr)
                    {
                        m_oExprRight = ((CASTPrimitiveExpr)m_oExprRight).Translate0ToNULL();
                        RType = m_oExprRight.GetExprType();
                    }

                    // An error is reported in two cases. The first is when both sides can be
                    // treated as references and neither type can receive the other. The second is
                    // when both sides are NULL or not ref-assignable, unless both are QUEUEs. For
                    // example, NULL &= NULL fails the second test.
                    bool bStrictRefCheck = m_oExprRight.CanBeTreatedAsReference(true);
                    bStrictRefCheck = bStrictRefCheck && m_oExprLeft.CanBeTreatedAsReference(true);
                    if (bStrictRefCheck && !RType.CanReceiveRef(LType) && !LType.CanReceiveRef(RType) ||
                        ((!RType.IsRefAssignable || RType.InternalType == EClarType.NULL) && (!LType.IsRefAssignable || LType.InternalType == EClarType.NULL) &&
                        (LType.InternalType != EClarType.QUEUE || RType.InternalType != EClarType.QUEUE)))
                    {
                        CError.Report(ErrorCode.ERR_IncompatibleTypesInRefEquality, Pos, LType.GetTypeName(), RType.GetTypeName());
                    }
                }
                else if (LType == null || RType == null)
                    eType = EClarType.NA;
                else 
                {
                    // Equality between two .NET references becomes a reference comparison, and the
                    // method recurses. A STRING operand blocks this unless the other side is NULL,
                    // so string = string stays value equality while string = NULL becomes &=.
                    if (m_eOperator == EASTBinaryOperatorType.Equality || m_eOperator == EASTBinaryOperatorType.InEquality)
                    {
                        if (LType.IsDotNetRef() && RType.IsDotNetRef())
                        {
                            if ((LType.InternalType == EClarType.STRING && RType.InternalType == EClarType.NULL) || LType.InternalType != EClarType.STRING)
                            {
                                if ((RType.InternalType == EClarType.STRING && LType.InternalType == EClarType.NULL) || RType.InternalType != EClarType.STRING)
                                {
                                    m_eOperator = m_eOperator == EASTBinaryOperatorType.Equality ? EASTBinaryOperatorType.ReferenceEquality : EASTBinaryOperatorType.REF_NOT_EQUAL;
                                    return GetExprType();
                                }
                            }
                        }
                    }
                    
                    // Built-in numeric and logical typing applies only when both types hold
                    // integral values and neither is NULL.
                    if (LType.HoldsIntegral() && RType.HoldsIntegral() &&
                        LType.InternalType != EClarType.NULL &&
                        RType.InternalType != EClarType.NULL)
                    {
                        // Two OBJECT operands compared with = or <> are switched to the reference
                        // form and retyped.
                        if (LType.InternalType == EClarType.OBJECT && RType.InternalType == EClarType.OBJECT &&
                             (m_eOperator == EASTBinaryOperatorType.Equality || m_eOperator == EASTBinaryOperatorType.InEquality))
                        {
                            m_eOperator = m_eOperator == EASTBinaryOperatorType.Equality ? EASTBinaryOperatorType.ReferenceEquality : EASTBinaryOperatorType.REF_NOT_EQUAL;
                            return GetExprType();
                        }
                        // Arithmetic operators set eExpectedType only as a marker that the numeric
                        // rules below apply. Comparisons and logical operators give BOOL, and
                        // Concat gives STRING.
                        switch (m_eOperator)
                        {
                            case EASTBinaryOperatorType.Add:
                                eExpectedType = EClarType.LONG;
                                break;

                            case EASTBinaryOperatorType.Subtract:
                                eExpectedType = EClarType.LONG;
                                break;

                            case EASTBinaryOperatorType.Multiply:
                                eExpectedType = EClarType.LONG;
                                break;

                            case EASTBinaryOperatorType.Divide:
                                eExpectedType = EClarType.LONG;
                                break;

                            case EASTBinaryOperatorType.Modulus:
                                eExpectedType = EClarType.LONG;
                                break;

                            case EASTBinaryOperatorType.Power:
                                eExpectedType = EClarType.NA;
                                break;
                            
                            case EASTBinaryOperatorType.Equality:
                                eType = EClarType.BOOL;
                                break;
                            
                            case EASTBinaryOperatorType.LessThan:
                                eType = EClarType.BOOL;
                                break;
                            
                            case EASTBinaryOperatorType.LessThanOrEqual:
                                eType = EClarType.BOOL;
                                break;
                            
                            case EASTBinaryOperatorType.GreaterThan:
                                eType = EClarType.BOOL;
                                break;
                            
                            case EASTBinaryOperatorType.GreaterThanOrEqual:
                                eType = EClarType.BOOL;
                                break;
                            
                            case EASTBinaryOperatorType.InEquality:
                                eType = EClarType.BOOL;
                                break;
                            
                            case EASTBinaryOperatorType.LogicalAnd:
                                eType = EClarType.BOOL;
                                break;
                            
                            case EASTBinaryOperatorType.LogicalOr:
                                eType = EClarType.BOOL;
                                break;
                            
                            case EASTBinaryOperatorType.ExclusiveOr:
                                eType = EClarType.BOOL;
                                break;
                            
                            case EASTBinaryOperatorType.Concat:
                                eType = EClarType.STRING;
                                break;
                            
                            default:
                                Trace.Assert(false);
                                break;
                        }

                        // The type of Power depends only on the left operand: REAL if it holds a
                        // real value, otherwise CLADECIMAL.
                        if (m_eOperator == EASTBinaryOperatorType.Power)
                        {
                            if (!LType.HoldsReal(false))
                                eType = EClarType.CLADECIMAL;
                            else
                                eType = EClarType.REAL;
                        }
                        else if (eExpectedType != EClarType.NA)
                        {
                            // Two integer operands, except under Divide, pick the widest integer
                            // kind. ULONG comes first, then LONG; a mix of SIGNED and UNSIGNED
                            // becomes LONG. For example, SIGNED + UNSIGNED gives LONG, and
                            // UNSIGNED * UNSIGNED stays UNSIGNED.
                            if (LType.HoldsInt(false) && RType.HoldsInt(false) && (m_eOperator != EASTBinaryOperatorType.Divide))
                            {
                                if (LType.InternalType == EClarType.ULONG || RType.InternalType == EClarType.ULONG)
                                    eType = EClarType.ULONG;
                                else if (LType.InternalType == EClarType.LONG || RType.InternalType == EClarType.LONG ||
                                        (LType.InternalType == EClarType.UNSIGNED && RType.InternalType == EClarType.SIGNED) ||
                                        (RType.InternalType == EClarType.UNSIGNED && LType.InternalType == EClarType.SIGNED))
                                    eType = EClarType.LONG;
                                else if (LType.InternalType == EClarType.UNSIGNED || RType.InternalType == EClarType.UNSIGNED)
                                    eType = EClarType.UNSIGNED;
                                else
                                    eType = EClarType.SIGNED;
                            }
                            else if (LType.IsReal() || RType.IsReal())
                                eType = EClarType.REAL;
                            else if (LType.InternalType == EClarType.ANY   || RType.InternalType == EClarType.ANY ||
                                     LType.InternalType == EClarType.OBJECT || RType.InternalType == EClarType.OBJECT ||
                                     LType.InternalType == EClarType.QUEST || RType.InternalType == EClarType.QUEST)
                                eType = EClarType.OBJECT;  // EXTENSION
                            else
                                eType = EClarType.CLADECIMAL;
                        }
                    }
                    else
                    {
                        // Operands that are not both integral are handled here. LogicalOr with an
                        // ENUM gives that enum type, when the right type can take the left by
                        // value. The enum type is stored in oNullableType and used directly as the
                        // result.
                        if (m_eOperator == EASTBinaryOperatorType.LogicalOr)
                        {
                            if (LType.InternalType == EClarType.ENUM || RType.InternalType == EClarType.ENUM)
                            {
                                if (RType.CanReceiveNonRef(LType))
                                {
                                    if (LType.InternalType == EClarType.ENUM)
                                        oNullableType = LType;
                                    else
                                        oNullableType = RType;
                                    goto PostOperatorSwitch;
                                }
                            }
                        }
                        else if (m_eOperator == EASTBinaryOperatorType.Equality || m_eOperator == EASTBinaryOperatorType.InEquality)
                        {
                            // Value equality between non-array types is accepted as BOOL when
                            // either side can receive the other by value. The exact class of the
                            // left resolved element must not be CASTClassDecl or CASTStructDecl.
                            if (LType.Dimensions == 0 && RType.Dimensions == 0)
                            {
                                if (LType.CanReceiveNonRef(RType) || RType.CanReceiveNonRef(LType))
                                {
                                    if (LType.ResolvedElement.GetType() != typeof(CASTClassDecl) &&
                                        LType.ResolvedElement.GetType() != typeof(CASTStructDecl))
                                    {
                                        eType = EClarType.BOOL;
                                        goto PostOperatorSwitch;
                                    }
                                }
                            }
                        }

                        // The remaining cases are errors; each report uses the operator's display
                        // text.
                        string sOpText = (string)m_htOpNames[m_eOperator];
                        
                        if (FromAssignment)
                            sOpText += "=";
                        
                        // If the left side is a non-integral group,
                        // ERR_BadOperatorWithUnalignedGroup is reported. Other non-integral left
                        // types report ERR_BadOperatorWithType, except that equality on a
                        // non-struct is retried as a reference comparison.
                        if (!LType.HoldsIntegral())
                        {
                            bool bStruct = LType.ResolvedElement.GetType() == typeof(CASTStructDecl) && LType.Dimensions == 0;
                            CASTGroupDecl oLeftGroup = LType.ResolvedDecl as CASTGroupDecl;
                            string sType = LType.GetTypeName();
                            if (sType == null)
                                sType = "N/A";
                            if (oLeftGroup == null)
                            {
                                if (m_eOperator == EASTBinaryOperatorType.Equality || m_eOperator == EASTBinaryOperatorType.InEquality)
                                {
                                    if (!bStruct)
                                    {
                                        m_eOperator = m_eOperator == EASTBinaryOperatorType.Equality ? EASTBinaryOperatorType.ReferenceEquality : EASTBinaryOperatorType.REF_NOT_EQUAL;
                                        return GetExprType();
                                    }
                                }
                                CError.Report(ErrorCode.ERR_BadOperatorWithType, m_oExprLeft.Pos, sOpText, sType);
                            }
                            else
                                CError.Report(ErrorCode.ERR_BadOperatorWithUnalignedGroup, m_oExprLeft.Pos, sOpText, sType);
                        }
                        else if (!RType.HoldsIntegral())
                        {
                            // The right side follows the same rule, but it has no struct
                            // exception: any non-group, non-integral right operand of = or <>
                            // becomes a reference comparison.
                            CASTGroupDecl oRightGroup = RType.ResolvedDecl as CASTGroupDecl;
                            string sType = RType.GetTypeName();
                            if (sType == null)
                                sType = "N/A";
                            if (oRightGroup == null)
                            {
                                if (m_eOperator == EASTBinaryOperatorType.Equality || m_eOperator == EASTBinaryOperatorType.InEquality)
                                {
                                    m_eOperator = m_eOperator == EASTBinaryOperatorType.Equality ? EASTBinaryOperatorType.ReferenceEquality : EASTBinaryOperatorType.REF_NOT_EQUAL;
                                    return GetExprType();
                                }
                                CError.Report(ErrorCode.ERR_BadOperatorWithType, m_oExprRight.Pos, sOpText, sType);
                            }
                            else
                                CError.Report(ErrorCode.ERR_BadOperatorWithUnalignedGroup, m_oExprRight.Pos, sOpText, sType);
                        }
                        else if (RType.InternalType == EClarType.NULL)
                            CError.Report(ErrorCode.ERR_OperandContainsNull, m_oExprRight.Pos, sOpText);
                        else if (LType.InternalType == EClarType.NULL)
                            CError.Report(ErrorCode.ERR_OperandContainsNull, m_oExprLeft.Pos, sOpText);
                        else
                        {
                            // Both sides hold integral values but failed the checks above, so the
                            // operator does not apply to this pair. Missing type names are shown
                            // as "N/A".
                            string sTypeLeft = LType.GetTypeName();
                            string sTypeRight = RType.GetTypeName();
                            if (sTypeLeft == null)
                                sTypeLeft = "N/A";
                            if (sTypeRight == null)
                                sTypeRight = "N/A";
                            
                            CError.Report(ErrorCode.ERR_WrongOperator, m_oExprLeft.Pos, sOpText, sTypeLeft, sTypeRight);
                        }
                    }
                }

// Both the accepted enum and equality shortcuts and the error paths continue here. After an error,
// eType is usually still NA, which gives a null result below.
PostOperatorSwitch:

                if (m_eOperator == EASTBinaryOperatorType.Divide)
                {
                    // A constant divisor is evaluated at compile time, and a value equal to 0 is
                    // reported. A non-constant divisor is expected to come back as NotAValue and
                    // report nothing.
                    object oDivisor = m_oExprRight.Evaluate();
                    if (oDivisor.Equals(0))
                        CError.Report(ErrorCode.ERR_DividendandDivisorConversion, m_oExprRight.Pos);
                }

                // The enum type is reused as-is. Every other result is a fresh READONLY type of
                // kind eType.
                m_oExprType = oNullableType != null ? oNullableType : new CASTType(eType, null, ERWAccess.READONLY, false, 0); // null CASTDeclaration to prevent infinite recursion!
                if (oNullableType == null)
                {
                    // An NA result is not cached, so the type stays undetermined and later calls
                    // redo the work.
                    if (eType == EClarType.NA)
                    {
                        m_oExprType = null;
                        return null;
                    }
                    m_oExprType.InitParent = ParentObject;  
                    m_oExprType.Pos = Pos;
                }

                // The nullability removed at the start is restored for arithmetic, Concat-free
                // results, for example nullable LONG + LONG gives a nullable LONG. Comparisons
                // stay plain BOOL.
                if (bMadeNullable && 
                    m_eOperator != EASTBinaryOperatorType.Equality &&
                    m_eOperator != EASTBinaryOperatorType.InEquality &&
                    m_eOperator != EASTBinaryOperatorType.GreaterThan &&
                    m_eOperator != EASTBinaryOperatorType.LessThan &&
                    m_eOperator != EASTBinaryOperatorType.GreaterThanOrEqual &&
                    m_eOperator != EASTBinaryOperatorType.LessThanOrEqual &&
                    m_oExprType.InternalType != EClarType.NA)
                {
                    m_oExprType = m_oExprType.MakeNullable();
                }

                m_oExprType.Pos = Pos;
            }
            return m_oExprType;
        }

        /// <summary>
        /// Returns the standard CLR operator method name used in ResolveNames lookups. Power,
        /// Concat, the logical operators and the reference comparisons give null, so no
        /// user-defined operator can bind for them.
        /// </summary>
        public string GetOperName()
        {
            switch (m_eOperator)
            {
                case EASTBinaryOperatorType.Add:
                    return "op_Addition";

                case EASTBinaryOperatorType.Subtract:
                    return "op_Subtraction";

                case EASTBinaryOperatorType.Divide:
                    return "op_Division";

                case EASTBinaryOperatorType.Multiply:
                    return "op_Multiply";

                case EASTBinaryOperatorType.Modulus:
                    return "op_Modulus";

                case EASTBinaryOperatorType.Equality:
                    return "op_Equality";

                case EASTBinaryOperatorType.InEquality:
                    return "op_Inequality";

                case EASTBinaryOperatorType.LessThan:
                    return "op_LessThan";

                case EASTBinaryOperatorType.LessThanOrEqual:
                    return "op_LessThanOrEqual";

                case EASTBinaryOperatorType.GreaterThan:
                    return "op_GreaterThan";

                case EASTBinaryOperatorType.GreaterThanOrEqual:
                    return "op_GreaterThanOrEqual";

                default:
                    return null;
            }
        }

        /// <summary>
        /// Folds the expression to a constant. It gives NotAValue when either operand is not
        /// constant, and any exception raised during folding is swallowed. The numeric domain is
        /// chosen by checking, in order, ClaDecimal, decimal, float or double, long or uint, and
        /// ulong; operands of none of these fall back to int. For example, int 7 + double 2.5 gives
        /// double 9.5.
        /// </summary>
        public override object Evaluate(Hashtable htPath)
        {
            object oResult = CASTExpression.NotAValue;

            object oLeft = m_oExprLeft.Evaluate(htPath);
            object oRight = m_oExprRight.Evaluate(htPath);

            // Both operands are evaluated before this check, so a non-constant left side does not
            // skip evaluating the right.
            if (oLeft == CASTExpression.NotAValue || oRight == CASTExpression.NotAValue) return oResult;

            try
            {
                // Each flag becomes true if either operand has that runtime type. The first flag
                // found true in the fixed order decides the domain for both values.
                bool Decimal =
                        oLeft is ClaDecimal || oRight is ClaDecimal;

                bool Decimal2 =
                        oLeft is decimal || oRight is decimal;

                bool FloatingPoint =
                        oLeft is float || oLeft is double || oRight is float || oRight is double;

                // uint counts with long here, so uint values are computed as long.
                bool Integral =
                        oLeft is long || oRight is long || oLeft is uint || oRight is uint;

                bool Unsigned =
                        oLeft is ulong || oRight is ulong;

                bool Concatentation =
                        this.Operator == EASTBinaryOperatorType.Concat;

                bool Boolean =
                        this.Operator == EASTBinaryOperatorType.LogicalOr ||
                        this.Operator == EASTBinaryOperatorType.ExclusiveOr ||
                        this.Operator == EASTBinaryOperatorType.LogicalAnd;

                // ClaDecimal values are also prepared for Divide, because non-floating-point
                // division always uses ClaDecimal.
                ClaDecimal LeftDecimal = Decimal || Operator == EASTBinaryOperatorType.Divide ? RTLSupport.CastObjectToClaDecimal(oLeft, 0) : new ClaDecimal(0);
                ClaDecimal RightDecimal = Decimal || Operator == EASTBinaryOperatorType.Divide ? RTLSupport.CastObjectToClaDecimal(oRight, 0) : new ClaDecimal(0);

                decimal LeftDecimal2 = Decimal2 ? RTLSupport.CastObjectToDecimal(oLeft) : new decimal(0);
                decimal RightDecimal2 = Decimal2 ? RTLSupport.CastObjectToDecimal(oRight) : new decimal(0);

                double LeftDouble = FloatingPoint ? ((double)RTLSupport.CastObjectToReal(oLeft)) : 0;
                double RightDouble = FloatingPoint ? ((double)RTLSupport.CastObjectToReal(oRight)) : 0;

                long LeftLong = Integral ? RTLSupport.CastObjectToLong(oLeft) : 0;
                long RightLong = Integral ? RTLSupport.CastObjectToLong(oRight) : 0;

                ulong LeftULong = Unsigned ? RTLSupport.CastObjectToULong(oLeft) : 0;
                ulong RightULong = Unsigned ? RTLSupport.CastObjectToULong(oRight) : 0;

                bool LeftBoolean = Boolean ? (RTLSupport.CastObjectToBool(oLeft)) : false;
                bool RightBoolean = Boolean ? (RTLSupport.CastObjectToBool(oRight)) : false;

                // The int fallback is skipped for Boolean and Concat operators, so those casts
                // never run on values such as strings.
                int LeftInt = !FloatingPoint && !Integral && !Unsigned && !Boolean && !Concatentation ? RTLSupport.CastObjectToInt(oLeft) : 0;
                int RightInt = !FloatingPoint && !Integral && !Unsigned && !Boolean && !Concatentation ? RTLSupport.CastObjectToInt(oRight) : 0;

                switch (this.Operator)
                {
                    case EASTBinaryOperatorType.Add:
                        if (Decimal)
                            oResult = LeftDecimal + RightDecimal;
                        else if (Decimal2)
                            oResult = LeftDecimal2 + RightDecimal2;
                        else if (FloatingPoint)
                            oResult = LeftDouble + RightDouble;
                        else if (Integral)
                            oResult = LeftLong + RightLong;
                        else if (Unsigned)
                            oResult = LeftULong + RightULong;
                        else
                            oResult = LeftInt + RightInt;
                        break;

                    case EASTBinaryOperatorType.Subtract:
                        if (Decimal)
                            oResult = LeftDecimal - RightDecimal;
                        else if (Decimal2)
                            oResult = LeftDecimal2 - RightDecimal2;
                        else if (FloatingPoint)
                            oResult = LeftDouble - RightDouble;
                        else if (Integral)
                            oResult = LeftLong - RightLong;
                        else if (Unsigned)
                            oResult = LeftULong - RightULong;
                        else
                            oResult = LeftInt - RightInt;
                        break;

                    case EASTBinaryOperatorType.Multiply:
                        if (Decimal)
                            oResult = LeftDecimal * RightDecimal;
                        else if (Decimal2)
                            oResult = LeftDecimal2 * RightDecimal2;
                        else if (FloatingPoint)
                            oResult = LeftDouble * RightDouble;
                        else if (Integral)
                            oResult = LeftLong * RightLong;
                        else if (Unsigned)
                            oResult = LeftULong * RightULong;
                        else
                            oResult = LeftInt * RightInt;
                        break;

                    case EASTBinaryOperatorType.Divide:
                        // Floating-point division uses doubles. All other division, including
                        // integer operands such as 7 / 2, is done in ClaDecimal rather than with
                        // integer truncation.
                        if (FloatingPoint)
                            oResult = LeftDouble / RightDouble;
                        else
                            oResult = LeftDecimal / RightDecimal;
                        break;

                    // Power with integer operands is a CLADECIMAL, as its type says: 2 ^ 10 gives
                    // 1024, 2 ^ 40 and 2 ^ -1 keep their values.
                    case EASTBinaryOperatorType.Power:
                        if (Decimal)
                            oResult = ClaDecimal.Power(LeftDecimal, (double)RightDecimal);
                        else if (Decimal2)
                           oResult = ClaDecimal.Power((ClaDecimal)LeftDecimal2, (double)RightDecimal2);
                        else if (FloatingPoint)
                            oResult = Math.Pow(LeftDouble, RightDouble);
                        else
                            oResult = ClaDecimal.Power(RTLSupport.CastObjectToClaDecimal(oLeft, 0), (double)RTLSupport.CastObjectToReal(oRight));
                        break;

                    // The unsigned branch passes the right operand as decimal, so
                    // RTLSupport.Modulus receives mixed argument types for ulong operands.
                    case EASTBinaryOperatorType.Modulus:
                        if (Decimal)
                            oResult = RTLSupport.Modulus(LeftDecimal, RightDecimal);
                        else if (Decimal2)
                            oResult = RTLSupport.Modulus(LeftDecimal2, RightDecimal2);
                        else if (FloatingPoint)
                            oResult = RTLSupport.Modulus(LeftDouble, RightDouble);
                        else if (Integral)
                            oResult = RTLSupport.Modulus(LeftLong, RightLong);
                        else if (Unsigned)
                            oResult = RTLSupport.Modulus(LeftULong, (decimal)RightULong);
                        else
                            oResult = RTLSupport.Modulus(LeftInt, RightInt);
                        break;

                    case EASTBinaryOperatorType.Equality:
                        if (Decimal)
                            oResult = LeftDecimal == RightDecimal;
                        else if (Decimal2)
                            oResult = LeftDecimal2 == RightDecimal2;
                        else if (FloatingPoint)
                            oResult = LeftDouble == RightDouble;
                        else if (Integral)
                            oResult = LeftLong == RightLong;
                        else if (Unsigned)
                            oResult = LeftULong == RightULong;
                        else
                            oResult = LeftInt == RightInt;
                        break;

                    case EASTBinaryOperatorType.InEquality:
                        if (Decimal)
                            oResult = LeftDecimal != RightDecimal;
                        else if (Decimal2)
                            oResult = LeftDecimal2 != RightDecimal2;
                        else if (FloatingPoint)
                            oResult = !(LeftDouble == RightDouble);
                        else if (Integral)
                            oResult = !(LeftLong == RightLong);
                        else if (Unsigned)
                            oResult = !(LeftULong == RightULong);
                        else
                            oResult = !(LeftInt == RightInt);
                        break;

                    // Ordering comparisons use the same domain priority as the other cases.
                    case EASTBinaryOperatorType.LessThan:
                        if (Decimal)
                            oResult = LeftDecimal < RightDecimal;
                        else if (Decimal2)
                            oResult = LeftDecimal2 < RightDecimal2;
                        else if (FloatingPoint)
                            oResult = LeftDouble < RightDouble;
                        else if (Integral)
                            oResult = LeftLong < RightLong;
                        else if (Unsigned)
                            oResult = LeftULong < RightULong;
                        else
                            oResult = LeftInt < RightInt;
                        break;

                    case EASTBinaryOperatorType.LessThanOrEqual:
                        if (Decimal)
                            oResult = LeftDecimal <= RightDecimal;
                        else if (Decimal2)
                            oResult = LeftDecimal2 <= RightDecimal2;
                        else if (FloatingPoint)
                            oResult = LeftDouble <= RightDouble;
                        else if (Integral)
                            oResult = LeftLong <= RightLong;
                        else if (Unsigned)
                            oResult = LeftULong <= RightULong;
                        else
                            oResult = LeftInt <= RightInt;
                        break;

                    case EASTBinaryOperatorType.GreaterThan:
                        if (Decimal)
                            oResult = LeftDecimal > RightDecimal;
                        else if (Decimal2)
                            oResult = LeftDecimal2 > RightDecimal2;
                        else if (FloatingPoint)
                            oResult = LeftDouble > RightDouble;
                        else if (Integral)
                            oResult = LeftLong > RightLong;
                        else if (Unsigned)
                            oResult = LeftULong > RightULong;
                        else
                            oResult = LeftInt > RightInt;
                        break;

                    case EASTBinaryOperatorType.GreaterThanOrEqual:
                        if (Decimal)
                            oResult = LeftDecimal >= RightDecimal;
                        else if (Decimal2)
                            oResult = LeftDecimal2 >= RightDecimal2;
                        else if (FloatingPoint)
                            oResult = LeftDouble >= RightDouble;
                        else if (Integral)
                            oResult = LeftLong >= RightLong;
                        else if (Unsigned)
                            oResult = LeftULong >= RightULong;
                        else
                            oResult = LeftInt >= RightInt;
                        break;

                    // Both operands have already been evaluated, so the ternary only picks the
                    // value and saves no work.
                    case EASTBinaryOperatorType.LogicalOr:
                        oResult = LeftBoolean ? true : RightBoolean;
                        break;

                    case EASTBinaryOperatorType.LogicalAnd:
                        oResult = LeftBoolean == false ? false : RightBoolean;
                        break;

                    case EASTBinaryOperatorType.ExclusiveOr:
                        oResult = LeftBoolean ^ RightBoolean;
                        break;

                    // Concatenation converts each operand to a string and joins them, whatever
                    // their numeric types.
                    case EASTBinaryOperatorType.Concat:
                        oResult = RTLSupport.CastObjectToString(oLeft) + RTLSupport.CastObjectToString(oRight);
                        break;

                    default:
                        Trace.Assert(false);
                        break;
                };

                // long and ulong results are passed through CLexAnalyzer.GetLowestType before
                // being returned.
                if (Integral||Unsigned)
                    oResult = CLexAnalyzer.GetLowestType(oResult); 

            }
            catch
            {
            }

            // Still NotAValue if a cast or operation threw before a result was assigned.
            return oResult;
        }

        /// <summary>
        /// Deep copy: the base class copies the node, then each non-null operand is cloned and
        /// linked to the new node. The copy therefore shares no subtree with the original.
        /// </summary>
        public override object Clone()
        {
            CASTBinaryOperatorExpr oNewExpr = (CASTBinaryOperatorExpr)base.Clone();
            if (m_oExprRight != null)
            {
                oNewExpr.m_oExprRight = (CASTExpression)m_oExprRight.Clone();
                oNewExpr.m_oExprRight.InitParent = oNewExpr;
            }
            if (m_oExprLeft != null)
            {
                oNewExpr.m_oExprLeft = (CASTExpression)m_oExprLeft.Clone();
                oNewExpr.m_oExprLeft.InitParent = oNewExpr;
            }
            return oNewExpr;
        }
    }
}
