/*
 * Holds a LOOP statement in its several forms: a bare body, pre- and post-condition expressions, a
 * counted form with an init assignment, limit and step, and a Times count. ResolveNames resolves
 * each present part before the body. Lookup makes the loop a BREAK or CYCLE target and searches
 * its body for labels. Besides type checks, CheckTypes builds the LimitCompareExpr and StepExpr
 * nodes, which stay null until it has run.
 */
using System;
using Clarion;

namespace ClarionCompiler.AST
{
public class CASTLoopStmt : CASTStatement, IASTBreakable
{
	// Constructors
	//
	public CASTLoopStmt() {}

	// Properties
	//
	public override EStmtKind Kind { get { return EStmtKind.Loop; } }
	
	public void AddChild(CASTElement oElem)
	{
		if (oElem is CASTStatement)
		{
			if (!StatementsExists) 
				Statements = new CASTStatementCollection();

			Statements.AddChild(oElem);
		}
	}

	private CASTStatementCollection m_collStatements;
	public CASTStatementCollection Statements 
	{
		get 
		{ 
			if (m_collStatements == null)
				return new global::ClarionCompiler.AST.CASTStatementCollection();

			return m_collStatements; 
		}
		set { m_collStatements = value; }
	}
	public bool StatementsExists { get { return m_collStatements != null; } }

	private CASTExpression m_oPreWhileExpr;
	public CASTExpression PreWhileExpr
	{
		get { return m_oPreWhileExpr; }
		set { m_oPreWhileExpr = value; } 
	}	

	private CASTExpression m_oPostWhileExpr;
	public CASTExpression PostWhileExpr
	{
		get { return m_oPostWhileExpr; }
		set { m_oPostWhileExpr = value; } 
	}	

	private CASTAssignStmt m_oInitStatement;
	public CASTAssignStmt InitStatement
	{
		get { return m_oInitStatement; }
		set { m_oInitStatement = value; }
	}	

	private CASTExpression m_oLimit;
	public CASTExpression Limit
	{
		get { return m_oLimit; }
		set { m_oLimit = value; }
	}	

	/// <summary>
	/// Built by CheckTypes as loop variable = limit; it stays null until then, or when the limit is
	/// not integral.
	/// </summary>
	private CASTBinaryOperatorExpr m_oLimitCompareExpr;
	public CASTBinaryOperatorExpr LimitCompareExpr
	{
		get { return m_oLimitCompareExpr; }
	}	

	private CASTExpression m_oStep;
	public CASTExpression Step
	{
		get { return m_oStep; }
		set { m_oStep = value; }
	}	

	/// <summary>
	/// Built by CheckTypes as loop variable + step; it stays null until then.
	/// </summary>
	private CASTBinaryOperatorExpr m_oStepExpr;
	public CASTBinaryOperatorExpr StepExpr
	{
		get { return m_oStepExpr; }
	}	

	private CASTExpression m_oTimes;
	public CASTExpression Times
	{
		get { return m_oTimes; }
		set { m_oTimes = value; }
	}	

	/*		to IASTBreakable		 */
	protected bool m_bContainsBreaks;
	public bool ContainsBreaks { get { return m_bContainsBreaks; } set { m_bContainsBreaks = value; } }

	protected bool m_bContainsCycles;
	public bool ContainsCycles { get { return m_bContainsCycles; } set { m_bContainsCycles = value; } }


	// Methods
	//
	public override void Cleanup()
	{
	}

	public override CASTElement ResolveNames(CASTElement oParent, CASTClassDecl oOwnerClass, object oParams)
	{
		base.ResolveNames(oParent, oOwnerClass, oParams);

		if (m_oPreWhileExpr != null)
			m_oPreWhileExpr = (CASTExpression) m_oPreWhileExpr.ResolveNamesAndSubst(this, oOwnerClass, oParams);
		if (m_oPostWhileExpr != null)
			m_oPostWhileExpr = (CASTExpression) m_oPostWhileExpr.ResolveNamesAndSubst(this, oOwnerClass, oParams);

		// The init assignment resolves in place; its return value is not stored, unlike the
		// expressions.
		if (m_oInitStatement != null)
			m_oInitStatement.ResolveNames(this, oOwnerClass, oParams);

		if (m_oLimit != null)
			m_oLimit = (CASTExpression) m_oLimit.ResolveNamesAndSubst(this, oOwnerClass, oParams);

		if (m_oStep != null)
			m_oStep = (CASTExpression) m_oStep.ResolveNamesAndSubst(this, oOwnerClass, oParams);

		if (m_oTimes != null)
			m_oTimes = (CASTExpression) m_oTimes.ResolveNamesAndSubst(this, oOwnerClass, oParams);

		if (this.StatementsExists)
			this.Statements.ResolveNames(this, oOwnerClass, oParams);

		return this;
	}

	public override CASTElement Lookup(string strName, string strNameUp, CASTElement oToResolve, 
										EASTElementKind eKind, object oParams,
										CASTGenericContext context, CASTGenericArgCollection args)
	{
		CASTElement oRes = null;
		// A null label matches this loop as the nearest target; a named one matches only through a
		// labeled parent with that label, ignoring case. Label lookups search the whole body.
		if (eKind == EASTElementKind.CYCLE)
		{
			if (strName == null || ParentObject is CASTLabeledStmt && ((CASTLabeledStmt)ParentObject).Label.Equals(strName, StringComparison.CurrentCultureIgnoreCase))
				oRes = this;
		}

		if( eKind == EASTElementKind.LABEL )
			oRes = Statements.Lookup(strName);

		if (oRes == null)
			oRes = base.Lookup(strName, strNameUp, oToResolve, eKind, oParams, null, null);

		return oRes;
	}
	
	public override bool CheckTypes()
	{
		bool bRes = true;
		if (this.StatementsExists)
		{
			bool bCheckRes = Statements.CheckTypes();
			bRes = bRes && bCheckRes;
		}
		if (m_oPreWhileExpr != null)
			bRes = bRes && m_oPreWhileExpr.RequireIntegralType("'bool'");
		if (m_oPostWhileExpr != null)
			bRes = bRes && m_oPostWhileExpr.RequireIntegralType("'bool'");

		if (m_oInitStatement != null)
			bRes = bRes && m_oInitStatement.CheckTypes();
		
		if( m_oLimit != null )
		{
			bRes = bRes && m_oLimit.RequireIntegralType("an integer value");
			if( bRes )
			{
				// Needs InitStatement whenever Limit is set. For an init of i = 1 and a limit of
				// 10, this builds i = 10 and resolves it to check that comparing the variable with
				// the limit yields BOOL.
				m_oLimitCompareExpr = new CASTBinaryOperatorExpr(m_oInitStatement.LeftExpr, EASTBinaryOperatorType.Equality, m_oLimit);
				m_oLimitCompareExpr.Pos = m_oLimit.Pos;
				m_oLimitCompareExpr.InitParent = this;
				m_oLimitCompareExpr.ResolveNames(this, OwnerClass, null);
				if( m_oLimitCompareExpr.GetExprType() == null || 
					m_oLimitCompareExpr.GetExprType().InternalType != EClarType.BOOL )
				{
					CError.Report( Clarion.ErrorCode.EXPRESSION_OF_FOR_SHOULD_BE_BOOL, m_oLimit.Pos );
					bRes = false;
				}
			}
		}
		// A counted loop without a step gets a literal 1, so i = 1 with limit 10 steps by i + 1; a
		// later CheckTypes call then treats that literal as an explicit step.
		if( m_oStep != null )
			bRes = bRes && m_oStep.RequireIntegralType("an integer value");
		else if( m_oLimit != null && m_oInitStatement != null )
		{
			m_oStep = new CASTPrimitiveExpr(1, this.Pos);
			m_oStep = (CASTExpression) m_oStep.ResolveNamesAndSubst(this, OwnerClass, null);
		}
	
		if( m_oStep != null )
		{
			// Built even when earlier checks failed, and it needs InitStatement whenever a step
			// exists; the sum is resolved, but its type is not checked.
			m_oStepExpr = new CASTBinaryOperatorExpr(m_oInitStatement.LeftExpr, EASTBinaryOperatorType.Add, m_oStep);
			m_oStepExpr.Pos = m_oStep.Pos;
			m_oStepExpr.ResolveNames(this, OwnerClass, null);
		}

		// The Times count must be integral as well.
		if( m_oTimes != null )
			bRes = bRes && m_oTimes.RequireIntegralType("an integer value");
		return bRes;
	}
}

}
