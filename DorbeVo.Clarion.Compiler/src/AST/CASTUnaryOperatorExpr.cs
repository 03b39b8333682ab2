/*
 * Represents a unary plus, minus or logical-not applied to one operand expression. It works out
 * the result type, the constant value and any user-defined operator the expression maps to.
 * ResolveNames first resolves the operand, then looks for an operator procedure on the operand's
 * class. GetExprType uses that procedure's return type when one was found; otherwise it applies
 * built-in promotion rules for integral, real and decimal operands. Evaluate folds a constant
 * operand into a value or returns NotAValue. The result type and the resolved operator are cached
 * in inherited fields, so ResolveNames must run before GetExprType for the operator's return type
 * to be used.
 */
#region

using System;
using System.Collections;
using System.Diagnostics;
using Clarion;
using Clarion.Controls;
using Mono.Cecil;

#endregion

namespace ClarionCompiler.AST
{
    public class CASTUnaryOperatorExpr : CASTExpression
    {
        #region Private Fields

        /// <summary>
        /// The operand; ResolveNames replaces it with the result of name resolution and
        /// substitution.
        /// </summary>
        private CASTExpression m_oExpr;

        private EASTUnaryOperatorType m_eOperator;

        #endregion

        /// <summary>
        /// The operand is parented to this node at once, so oExpr must not be null.
        /// </summary>
        public CASTUnaryOperatorExpr(CASTExpression oExpr, EASTUnaryOperatorType Op)
        {
            Operator = Op;
            Expr = oExpr;
            Expr.InitParent = this;
        }

        #region Properties

        public override EExprKind Kind
        {
            get { return EExprKind.UnaryOperator; }
        }

        public override void CheckNonLocalVar()
        {
            m_oExpr.CheckNonLocalVar();
        }

        /// <summary>
        /// The node takes its name from the operand, so -x is named like x in messages.
        /// </summary>
        public override string ExprName
        {
            get { return m_oExpr.ExprName; }
        }

        public CASTExpression Expr
        {
            get { return m_oExpr; }
            set { m_oExpr = value; }
        }

        public EASTUnaryOperatorType Operator
        {
            get { return m_eOperator; }

            set { m_eOperator = value; }
        }

        /// <summary>
        /// Maps the operator to the .NET operator method name searched for on the operand's class;
        /// any other operator gets null, which skips the lookup.
        /// </summary>
        private string GetOperName()
        {
            switch (m_eOperator)
            {
                case EASTUnaryOperatorType.Plus:
                    return "op_UnaryPlus";
                case EASTUnaryOperatorType.Minus:
                    return "op_UnaryMinus";
                case EASTUnaryOperatorType.Not:
                    return "op_LogicalNot";
                default:
                    return null;
            }
        }

        /// <summary>
        /// Stored as the BuiltIn bit of the inherited flags: the getter tests that bit and setting
        /// true sets it. When true, GetExprType accepts a group-typed operand for plus and minus
        /// and gives it an integer result type.
        /// </summary>
        public bool CanBeGroup
        {
            get
            {
                return (((m_iFlags & EState.BuiltIn) == EState.BuiltIn));
            }
            set
            {
                if (value)
                {
                    m_iFlags |= EState.BuiltIn;
                }
                else
                {
                    m_iFlags &= (EState.AtAt
                                   | EState.AutoDispose
                                   | EState.Abstract
                                   | EState.AddedTORProcDef
                                   | EState.ApplyToInst
                                   | EState.AsClass
                                   | EState.AttrAllowMultiple
                                   | EState.AttrAssembly
                                   | EState.AttrFormat
                                   | EState.AttrInherited
                                   | EState.AttrNew
                                   | EState.AttrReturn
                                   | EState.AttrUse
                                   | EState.BeingAutoResolved
                                   | EState.Binary
                                   | EState.Bindable
                                   | EState.BuiltInDecl
                                   | EState.ByRef
                                   | EState.Captured
                                   | EState.Cloned
                                   | EState.DefaultAttribute
                                   | EState.Delegate
                                   | EState.Derived
                                   | EState.DllImport
                                   | EState.DllImportModule
                                   | EState.Duplicate
                                   | EState.GetOnly
                                   | EState.Getter
                                   | EState.GlobalClass
                                   | EState.GlobalPrivate
                                   | EState.GroupComparator
                                   | EState.HasOptionalParams
                                   | EState.HasParams
                                   | EState.Implicit
                                   | EState.Inferred
                                   | EState.InFinally
                                   | EState.InlineCompatible
                                   | EState.Interface
                                   | EState.IsArrayParams
                                   | EState.IsAttribute
                                   | EState.IsConstructor
                                   | EState.IsCreate
                                   | EState.IsDestructor
                                   | EState.IsEncrypt
                                   | EState.IsEnumerator
                                   | EState.IsGeneric
                                   | EState.IsOem
                                   | EState.IsProcClass
                                   | EState.IsRefCompatible
                                   | EState.LocalAssembly
                                   | EState.NeedRealization
                                   | EState.NeedEncoding
                                   | EState.Obsolete
                                   | EState.ObsoleteError
                                   | EState.OutArg
                                   | EState.ProcSubst
                                   | EState.QueueSortKeys
                                   | EState.Resolved
                                   | EState.ResolvedExternal
                                   | EState.ResolvedOverloaded
                                   | EState.Sealed
                                   | EState.SetOnly
                                   | EState.Setter);
                }
            }
        }

        #endregion

        #region Public Methods

        public override void Cleanup()
        {
        }

        public override string ToString(System.Collections.Generic.List<ASTQueryClause> oParams)
        {
            // Not is written with a tilde and minus with a hyphen; plus adds no prefix, so +x
            // prints as x.
            if (Operator == EASTUnaryOperatorType.Not)
            {
                return '~' + m_oExpr.ToString(oParams);
            }
            else if (Operator == EASTUnaryOperatorType.Minus)
            {
                return '-' + m_oExpr.ToString(oParams);
            }
            else
            {
                return m_oExpr.ToString(oParams);
            }
        }

        public override CASTElement ResolveNames(CASTElement oParent, CASTClassDecl oOwnerClass, object oParams)
        {
            // Once m_oResolvedName is set the call returns at once, so repeated calls do not
            // resolve the operand again.
            if (m_oResolvedName != null)
            {
                return this;
            }
            base.ResolveNames(oParent, oOwnerClass, oParams);

            m_oExpr = (CASTExpression)m_oExpr.ResolveNamesAndSubst(this, oOwnerClass, oParams);

            // The lookup uses a copy of the operand, so giving the copy the stripped type does not
            // change the operand's own type.
            CASTExpression oCloned = (CASTExpression)m_oExpr.Clone();

            string sOperName = GetOperName();
            if (sOperName != null)
            {
                CASTType oExprType = m_oExpr.GetExprType();
                // Only operands whose type has a class declaration can supply a user-defined
                // operator; all others fall through to GetExprType's built-in rules.
                if (oExprType != null && oExprType.ClassDecl != null)
                {
                    // Nullability is removed so that an operator declared on T is found for a
                    // nullable T operand; GetExprType adds it back to the result.
                    oExprType = oExprType.StripNullable();
                    oCloned.SetExprType(oExprType);

                    CASTExpressionCollection oParameters = new CASTExpressionCollection();
                    oParameters.Add(oCloned);
                    // The not-found error is filtered during the lookup, because a missing
                    // operator is normal and leads to the built-in rules.
                    CError.SetFilter(ErrorCode.CantFindNamedElement);
                    CASTElement oRes = oExprType.ClassDecl.Lookup(sOperName, CLexAnalyzer.GetID(sOperName).NameUp, this,
                                                                  EASTElementKind.PROCEDURE, oParameters,
                                                                  oExprType.MakeGenericContext(), null);
                    CError.ClearFilter();
                    // Only a procedure marked as an operator is accepted; any other match is
                    // ignored.
                    if (oRes is CASTProcedureDecl && (oRes as CASTProcedureDecl).IsOperator)
                    {
                        m_oResolvedName = oRes;
                    }
                }
            }

            return this;
        }

        public override CASTType GetExprType()
        {
            // The type is computed once and cached. When the operand has no type and no operator
            // was resolved, nothing is cached and null is returned.
            if (m_oExprType == null)
            {
                CASTType oType = m_oExpr.GetExprType();

                // A nullable operand makes the result nullable too, on the operator path and on
                // the built-in path when the type is not NA.
                bool bNullable = false;
                if (oType != null && oType.IsNullable())
                    bNullable = true;

                if (m_oResolvedName is CASTProcedureDecl)
                {
                    CASTProcedureDecl oProc = (CASTProcedureDecl)m_oResolvedName;
                    CASTType oReturnType = oProc.ReturnType;

                    if (oReturnType != null)
                    {
                        // The procedure's return type is cloned, so making it nullable and
                        // read-only does not alter the declaration.
                        oReturnType = (CASTType)oReturnType.Clone();
                        if (bNullable)
                            oReturnType = oReturnType.MakeNullable();
                        oReturnType.Access = ERWAccess.READONLY;
                        m_oExprType = oReturnType;
                        return m_oExprType;
                    }
                }

                EClarType eType = EClarType.NA;
                EClarType ePromotedType = EClarType.NA;

                m_oExpr.RequireReadAccess(false);
                if (oType != null)
                {
                    oType = oType.StripNullable();
                    // Accepted operands are integral types, or groups under plus and minus when
                    // CanBeGroup is set; enums are always rejected and go to the error branch.
                    if ((oType.HoldsIntegral() || (CanBeGroup && (oType.ResolvedElement) is CASTGroupDecl && m_eOperator != EASTUnaryOperatorType.Not))
                        && oType.InternalType != EClarType.ENUM)
                    {
                        // Not yields BOOL at once; plus and minus only mark that a numeric result
                        // type is still to be chosen.
                        switch (m_eOperator)
                        {
                            case EASTUnaryOperatorType.Plus:
                                ePromotedType = EClarType.LONG;
                                break;
                            case EASTUnaryOperatorType.Minus:
                                ePromotedType = EClarType.LONG;
                                break;
                            case EASTUnaryOperatorType.Not:
                                eType = EClarType.BOOL;
                                break;
                            default:
                                Trace.Assert(false);
                                break;
                        }

                        if (ePromotedType != EClarType.NA)
                        {
                            if (oType.HoldsInt(false) || CanBeGroup)
                            {
                                // ULONG under minus becomes CLADECIMAL and UNSIGNED under minus
                                // becomes LONG; LONG stays LONG and any other integer becomes
                                // SIGNED. Example: -x with x ULONG gives CLADECIMAL, while +x
                                // gives ULONG.
                                if (oType.InternalType == EClarType.ULONG)
                                {
                                    if (m_eOperator == EASTUnaryOperatorType.Minus)
                                        eType = EClarType.CLADECIMAL;
                                    else
                                        eType = EClarType.ULONG;
                                }
                                else if (oType.InternalType == EClarType.UNSIGNED)
                                {
                                    if (m_eOperator == EASTUnaryOperatorType.Minus)
                                        eType = EClarType.LONG;
                                    else
                                        eType = EClarType.UNSIGNED;
                                }
                                else if (oType.InternalType == EClarType.LONG)
                                {
                                    eType = EClarType.LONG;
                                }
                                else
                                {
                                    eType = EClarType.SIGNED;
                                }
                            }
                            else if (oType.HoldsReal(false))
                            {
                                eType = EClarType.REAL;
                            }
                            else
                            {
                                eType = EClarType.CLADECIMAL;
                            }
                        }
                    }
                    else
                    {
                        // An unsupported operand is reported with the operator name and the
                        // operand's type name; the result type is then NA and is not made
                        // nullable.
                        string sTypeName = oType.GetTypeName();
                        if (sTypeName != null)
                            CError.Report(ErrorCode.OperandTypeError, Pos, System.Enum.GetName(typeof(EASTUnaryOperatorType), m_eOperator), sTypeName);
                    }

                    m_oExprType = new CASTType(eType, null, ERWAccess.READONLY, false, 0) { InitParent = ParentObject, Pos = Pos };
                    if (bNullable && eType != EClarType.NA)
                        m_oExprType = m_oExprType.MakeNullable();
                    m_oExprType.Pos = Pos;
                }
            }

            return m_oExprType;
        }

        /// <summary>
        /// Folds a constant operand. If the operand has no compile-time value the result is
        /// NotAValue; otherwise the operator is applied according to the value's runtime type.
        /// </summary>
        public override object Evaluate(Hashtable htPath)
        {
            object oValue = NotAValue;
            object oRes = m_oExpr.Evaluate(htPath);
            if (oRes == NotAValue)
            {
                return NotAValue;
            }

            // Any exception during folding is swallowed; oValue then keeps what it held, which is
            // NotAValue if nothing was assigned yet.
            try
            {
                switch (m_eOperator)
                {
                    case EASTUnaryOperatorType.Plus:
                        oValue = oRes;
                        break;
                    case EASTUnaryOperatorType.Minus:
                        // Floats and doubles are negated as reals; ClaDecimal and decimal values
                        // are subtracted from zero.
                        if (oRes is float || oRes is double)
                            oValue = -RTLSupport.CastObjectToReal(oRes);
                        else
                        {
                            if (oRes is ClaDecimal)
                                oValue = 0L - ((ClaDecimal)oRes);
                            else
                            {
                                if (oRes is decimal)
                                    oValue = new decimal(0) - ((decimal)oRes);
                                else
                                {
                                    // long and int are negated directly. ulong goes through
                                    // decimal, and uint is negated in C# long arithmetic, so large
                                    // unsigned values do not wrap. Example: a uint of 4000000000
                                    // gives the long -4000000000.
                                    if (oRes is long)
                                        oValue = -((long)oRes);
                                    else if (oRes is ulong)
                                        oValue = new decimal(0) - (ulong)oRes;
                                    else if (oRes is int)
                                        oValue = -((int)oRes);
                                    else if (oRes is uint)
                                        oValue = -(uint)oRes;
                                }
                            }
                        }
                        oValue = CLexAnalyzer.GetLowestType(oValue);
                        break;
                    case EASTUnaryOperatorType.Not:
                        // Not converts the operand to bool first, so any value the runtime treats
                        // as true gives false.
                        oValue = !RTLSupport.CastObjectToBool(oRes);
                        break;
                    default:
                        Trace.Assert(false);
                        break;
                }
            }
            catch
            {
            }

            return oValue;
        }

        public override object Clone()
        {
            CASTUnaryOperatorExpr oClone = (CASTUnaryOperatorExpr)base.Clone();
            if (m_oExpr != null)
            {
                // The operand is deep-copied and reparented, so edits to the clone's operand leave
                // this node untouched.
                oClone.m_oExpr = (CASTExpression)m_oExpr.Clone();
                oClone.m_oExpr.InitParent = oClone;
            }
            return oClone;
        }

        #endregion
    }
}
