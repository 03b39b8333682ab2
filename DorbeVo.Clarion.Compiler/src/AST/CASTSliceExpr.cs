/*
 * Models a slice written as "[from]" or "[from, to]" in the syntax tree. Name resolution
 * substitutes both bounds, requires each to be readable, and checks that a CSTRING type can
 * receive each bound's type, reporting ERR_InvalidSliceType if not. Clone deep-copies the bounds
 * and attaches them to the copy.
 */
using System;
using System.Collections.Generic;

namespace ClarionCompiler.AST
{
	public class CASTSliceExpr : CASTExpression
	{
		private CASTExpression	m_oFrom;
		private CASTExpression	m_oTo;

		public CASTSliceExpr()
		{
		}

		public override EExprKind Kind
		{
			get { return EExprKind.Slice; }
		}

		public override string ExprName
		{
			get { return String.Empty; }
		}

		public override void CheckNonLocalVar()
		{
			// Either bound may be null here, so each is checked before the call is forwarded.
			if (m_oFrom != null)
				m_oFrom.CheckNonLocalVar();
			if (m_oTo != null)
				m_oTo.CheckNonLocalVar();
		}

		public CASTExpression	From
		{
			get { return m_oFrom; }
			set { m_oFrom = value; }
		}

		public CASTExpression	To
		{
			get { return m_oTo; }
			set { m_oTo = value; }
		}

		public override void Cleanup()
		{
		}

		public override string ToString(System.Collections.Generic.List<ASTQueryClause> oParams)
		{
			// With no To bound only one index is printed, e.g. From "3" gives "[3]", while From
			// "3" and To "5" give "[3, 5]".
			if (m_oTo == null)
				return "[" + m_oFrom.ToString(oParams) + "]";

			return "[" + m_oFrom.ToString(oParams) + ", " + m_oTo.ToString(oParams) + "]";
		}

		public override CASTElement ResolveNames(CASTElement oParent, CASTClassDecl oOwnerClass, object oParams)
		{
			// A non-null m_oResolvedName marks this node as already resolved, so the bounds are
			// not substituted and checked a second time.
			if (m_oResolvedName != null)
				return this;

			base.ResolveNames(oParent, oOwnerClass, oParams);

			// ResolveNamesAndSubst may return a different node than it was called on, so the
			// result replaces the stored bound.
			m_oFrom = (CASTExpression) m_oFrom.ResolveNamesAndSubst(this, oOwnerClass, oParams);
			m_oTo = (CASTExpression) m_oTo.ResolveNamesAndSubst(this, oOwnerClass, oParams);

			m_oFrom.RequireReadAccess(false);
			m_oTo.RequireReadAccess(false);
			// This CSTRING type is only the receiving side of the two CanReceive checks below, and
			// it is resolved first so those checks can use it.
			CASTType type = new CASTType( EClarType.CSTRING );
			type.InitParent=this;
			type.ForceResolve();
			type.Access = ERWAccess.READWRITE;
			CASTType toType = m_oTo.GetExprType();
			CASTType fromType = m_oFrom.GetExprType();
			// A bound whose type cannot be determined is reported with the same error as a bound
			// of the wrong type.
			if (toType == null || fromType == null || !type.CanReceive(toType, true) || !type.CanReceive(fromType, true))
				Clarion.CError.Report(Clarion.ErrorCode.ERR_InvalidSliceType, Pos);


			return this;
		}

		public override CASTType GetExprType()
		{
			return null;
		}
		public override object Clone()
		{
			// The bounds are cloned separately and reparented to the copy, so the copy's subtree
			// points at the copy rather than at this node.
			CASTSliceExpr oNewExpr =	(CASTSliceExpr) base.Clone();

			if (m_oFrom != null)
			{
				oNewExpr.m_oFrom	= (CASTExpression) m_oFrom.Clone();
				oNewExpr.m_oFrom.InitParent = oNewExpr;
			}

			if (m_oTo != null)
			{
				oNewExpr.m_oTo		= (CASTExpression) m_oTo.Clone();
				oNewExpr.m_oTo.InitParent = oNewExpr;
			}

			return oNewExpr;
		}

    } // class CASTSliceExpr
} // namespace ClarionCompiler.AST
