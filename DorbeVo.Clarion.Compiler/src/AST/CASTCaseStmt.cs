/*
 * Holds a CASE statement: a selector expression, OF clauses and optional default statements.
 * ResolveNames resolves the selector first, then the clauses and default statements with this node
 * as their parent. Lookup confines label searches to the default branch when the reference sits
 * inside it, and otherwise defers to the base scope. CheckTypes requires an integral selector and
 * delegates to each clause.
 */
using System;


namespace ClarionCompiler.AST
{
public class CASTCaseStmt : CASTStatement
{
	// Properties
	//
	public override EStmtKind Kind { get { return EStmtKind.Case; } }
	
	// Constructors
	//
	public CASTCaseStmt()
	{
	}

	private CASTExpression m_oExpr;
	public CASTExpression Expr
	{
		get { return m_oExpr; }
		set { m_oExpr = value; }
	}

	private CASTOfClauseCollection m_collConditions;
	public CASTOfClauseCollection Conditions 
	{
		get 
		{ 
			// With no stored collection a new empty one is returned each time, so items added to
			// it are not kept; ConditionsExists tells whether a real collection is present.
			if (m_collConditions == null)
				return new global::ClarionCompiler.AST.CASTOfClauseCollection();

			return m_collConditions; 
		}
		set { m_collConditions = value; }
	}
	public bool ConditionsExists { get { return m_collConditions != null; } }
	
	private CASTStatementCollection m_collDefaultStatements;
	public CASTStatementCollection DefaultStatements
	{
		get 
		{ 
			if (m_collDefaultStatements == null)
				return new global::ClarionCompiler.AST.CASTStatementCollection();

			return m_collDefaultStatements; 

		}
		set { m_collDefaultStatements = value; }
	}
	public bool DefaultStatementsExists { get { return m_collDefaultStatements != null; } }

	// Methods
	//
	public override void Cleanup()
	{
	}

	public override CASTElement ResolveNames(CASTElement oParent, CASTClassDecl oOwnerClass, object oParams)
	{
		base.ResolveNames(oParent, oOwnerClass, oParams);

		m_oExpr = (CASTExpression) m_oExpr.ResolveNamesAndSubst(this, oOwnerClass, oParams);
		if ( ConditionsExists )
			Conditions.ResolveNames(this, oOwnerClass, oParams);
		if( DefaultStatementsExists )
			DefaultStatements.ResolveNames(this, oOwnerClass, oParams);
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
			// Climbs from the referencing element to its ancestor that is a direct child of this
			// statement, so default-branch labels are searched only for references inside that
			// branch.
			while( oElem.ParentObject != this && oElem.ParentObject != null )
				oElem = oElem.ParentObject;

			if( DefaultStatementsExists && DefaultStatements.Contains(oElem ) )
				oRes = DefaultStatements.Lookup(strName);
		}

		if (oRes == null)
			oRes = base.Lookup(strName, strNameUp, oToResolve, eKind, oParams, null, null);

		return oRes;
	}
	
	public override bool CheckTypes()
	{
		bool bRes = true;
		if( DefaultStatementsExists )
		{
			bool bCheckRes = DefaultStatements.CheckTypes();
			bRes = bRes && bCheckRes;
		}
		// The selector must be integral; because && short-circuits, the selector and later clauses
		// go unchecked and unreported once an earlier check has failed.
		if( m_oExpr != null )
			bRes = bRes && m_oExpr.RequireIntegralType("an integer value");
		if (ConditionsExists)
			foreach( CASTOfClause oIf in Conditions )
				bRes = bRes && oIf.CheckTypes();
		return bRes;
	}
}

}
