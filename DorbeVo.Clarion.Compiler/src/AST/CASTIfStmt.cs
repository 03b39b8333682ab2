/*
 * Holds an IF statement: a condition and optional true and false statement lists. Names resolve in
 * the condition first and then in each branch. Lookup scopes label searches to the branch holding
 * the reference before deferring to the base scope. CheckTypes checks both branches before
 * requiring an integral condition.
 */
using System;


namespace ClarionCompiler.AST
{
public class CASTIfStmt : CASTStatement
{
	// Properties
	//
	public override EStmtKind Kind { get { return EStmtKind.If; } }
	
	// Constructors
	//
	public CASTIfStmt()
	{
		// Starts with an empty condition, so ResolveNames can call into it without a null check.
		this.Condition = new CASTEmptyExpr(null);
	}

	private CASTExpression m_oCondition;
	public CASTExpression Condition
	{
		get { return m_oCondition; }
		// Every non-null condition is reparented to this node when assigned.
		set { m_oCondition = value; if( m_oCondition != null ) m_oCondition.InitParent = this; }
	}

	private CASTStatementCollection m_collTrueStatements;
	public CASTStatementCollection TrueStatements 
	{
		get 
		{ 
			if (m_collTrueStatements == null)
				return new global::ClarionCompiler.AST.CASTStatementCollection();

			return m_collTrueStatements; 
		}
		set { m_collTrueStatements = value; }
	}
	public bool TrueStatementsExists { get { return m_collTrueStatements != null; } }

	private CASTStatementCollection m_collFalseStatements;
	public CASTStatementCollection FalseStatements
	{
		get 
		{ 
			if (m_collFalseStatements == null)
				return new global::ClarionCompiler.AST.CASTStatementCollection();

			return m_collFalseStatements; 

		}
		set { m_collFalseStatements = value; }
	}
	public bool FalseStatementsExists { get { return m_collFalseStatements != null; } }

	// Methods
	//
	public override void Cleanup()
	{
	}

	public override CASTElement ResolveNames(CASTElement oParent, CASTClassDecl oOwnerClass, object oParams)
	{
		base.ResolveNames(oParent, oOwnerClass, oParams);

		// Resolution may substitute another node, so the returned expression replaces the stored
		// condition.
		m_oCondition = (CASTExpression) m_oCondition.ResolveNamesAndSubst(this, oOwnerClass, oParams);
		if( TrueStatementsExists )
			TrueStatements.ResolveNames(this, oOwnerClass, oParams);
		if( FalseStatementsExists )
			FalseStatements.ResolveNames(this, oOwnerClass, oParams);
		return this;
	}

	public override CASTElement Lookup(string strName, string strNameUp, CASTElement oToResolve, 
										EASTElementKind eKind, object oParams,
										CASTGenericContext context, CASTGenericArgCollection args)
	{
		CASTElement oRes = null;
		if( eKind == EASTElementKind.LABEL )
		{
			CASTElement oElem = oToResolve;
			// Finds the reference's ancestor that is a direct child of this statement, so each
			// branch's labels are searched only for references inside it. For example, a jump in
			// the false branch does not search the true branch here.
			while( oElem.ParentObject != this && oElem.ParentObject != null )
				oElem = oElem.ParentObject;

			if( TrueStatementsExists && TrueStatements.Contains(oElem ) )
				oRes = TrueStatements.Lookup(strName);
			else if( FalseStatementsExists && FalseStatements.Contains(oElem ) )
				oRes = FalseStatements.Lookup(strName);
		}
		if (oRes == null)
			oRes = base.Lookup(strName, strNameUp, oToResolve, eKind, oParams, null, null);

		return oRes;
	}
	
	public override bool CheckTypes()
	{
		bool bRes = true;
		if (TrueStatementsExists)
		{
			bool bCheckRes = TrueStatements.CheckTypes();
			bRes = bRes && bCheckRes;
		}
		if( FalseStatementsExists )
		{
			bool bCheckRes = FalseStatements.CheckTypes();
			bRes = bRes && bCheckRes;
		}
		// The condition is checked last, so && skips it once a branch has failed.
		if( this.Condition != null )
			bRes = bRes && this.Condition.RequireIntegralType("'bool'");
		return bRes;
	}
}

}
