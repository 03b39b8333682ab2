/*
 * Holds one OF branch of a CASE statement: a test expression, an optional second expression, the
 * branch statements and an OrOfs collection. ResolveNames resolves these parts with the clause as
 * parent. Lookup keeps branch labels visible to references inside the branch. CheckTypes, called
 * by the CASE node for each clause, requires integral expressions. The collection class below
 * types the CASE node's Conditions.
 */
using System;


namespace ClarionCompiler.AST
{
public class CASTOfClause : CASTElement 
{

	// Properties
	//
	public EStmtKind Kind { get { return EStmtKind.Of; } }

	private CASTExpression m_oTestExpr;
	public CASTExpression TestExpr
	{
		get { return m_oTestExpr; }
		set { m_oTestExpr = value; }
	}
	
	/// <summary>
	/// Optional; when set it must also be integral.
	/// </summary>
	private CASTExpression m_oToExpr;
	public CASTExpression ToExpr
	{
		get { return m_oToExpr; }
		set { m_oToExpr = value; }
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

	private CASTOrOfClauseCollection m_collOrOfs;
	public CASTOrOfClauseCollection OrOfs 
	{
		get 
		{ 
			// Like Statements, it returns a new empty collection when none is stored; OrOfsExists
			// reports whether one is.
			if (m_collOrOfs == null)
				return new global::ClarionCompiler.AST.CASTOrOfClauseCollection();

			return m_collOrOfs; 
		}
		set { m_collOrOfs = value; }
	}
	public bool OrOfsExists { get { return m_collOrOfs != null; } }

	// Methods
	//
	public void AddChild(CASTElement oElem)
	{
		if (oElem is CASTStatement)
		{
			if (!StatementsExists) 
				Statements = new CASTStatementCollection();

			Statements.AddChild(oElem);
		}
	}
	
	public override void Cleanup()
	{
	}

	public override CASTElement ResolveNames(CASTElement oParent, CASTClassDecl oOwnerClass, object oParams)
	{
		base.ResolveNames(oParent, oOwnerClass, oParams);

		// TestExpr must be set, because it is resolved without a null check, unlike ToExpr.
		m_oTestExpr = (CASTExpression)m_oTestExpr.ResolveNamesAndSubst(this, oOwnerClass, oParams);
		if( m_oToExpr != null )
			m_oToExpr = (CASTExpression)m_oToExpr.ResolveNamesAndSubst(this, oOwnerClass, oParams);
		if( StatementsExists )
			Statements.ResolveNames(this, oOwnerClass, oParams);
		if( OrOfsExists )
			OrOfs.ResolveNames(this, oOwnerClass, oParams);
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
			// Climbs to the reference's ancestor that is a direct child of this clause, so branch
			// labels are searched only for references within the branch.
			while( oElem.ParentObject != this && oElem.ParentObject != null )
				oElem = oElem.ParentObject;

			if( StatementsExists && Statements.Contains(oElem ) )
				oRes = Statements.Lookup(strName);
		}

		if (oRes == null)
			oRes = base.Lookup(strName, strNameUp, oToResolve, eKind, oParams, null, null);

		return oRes;
	}
	
	/// <summary>
	/// This is not an override; CASTCaseStmt calls it for each clause. Because &amp;&amp;
	/// short-circuits, later expressions and ORs are skipped once a check fails.
	/// </summary>
	public bool CheckTypes()
	{
		bool bRes = true;
		if (StatementsExists)
		{
			bool bCheckRes = Statements.CheckTypes();
			bRes = bRes && bCheckRes;
		}
		if( m_oTestExpr != null )
			bRes = bRes && m_oTestExpr.RequireIntegralType("an integer value");
		if( m_oToExpr != null )
			bRes = bRes && m_oToExpr.RequireIntegralType("an integer value");

		if (OrOfsExists)
			foreach( CASTOrOfClause oIf in OrOfs )
				bRes = bRes && oIf.CheckTypes();
		return bRes;
	}
}

public class CASTOfClauseCollection : CASTElementCollection
{
	/// <summary>
	/// Declares CASTOfClause as the element type of the collection used for CASE conditions.
	/// </summary>
	public override Type ElemType()
	{
		return typeof(CASTOfClause);
	}

}

}
