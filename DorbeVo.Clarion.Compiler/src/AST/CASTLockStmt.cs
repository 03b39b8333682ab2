/*
 * Holds a LOCK statement with an optional lock expression and a body. ResolveNames resolves the
 * expression before the body. Lookup adds no scope of its own. CheckTypes requires a present
 * expression to be resolved, readable and not a plain value type.
 */
using Clarion;


namespace ClarionCompiler.AST
{
public class CASTLockStmt : CASTStatement
{
	public override EStmtKind Kind { get { return EStmtKind.Lock; } }

	//Constructors
	//
	public CASTLockStmt() 
	{
	}
	
	/// <summary>
	/// Non-statement elements are ignored; the body is created when the first statement arrives.
	/// </summary>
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

	private CASTExpression m_oExpr;
	public CASTExpression Expr
	{
		get { return m_oExpr; }
		set 
		{ 
			m_oExpr= value; 
		}
	}

	public override void Cleanup()
	{
	}

	public override CASTElement ResolveNames(CASTElement oParent, CASTClassDecl oOwnerClass, object oParams)
	{
		base.ResolveNames(oParent, oOwnerClass, oParams);

		if (m_oExpr != null)
			m_oExpr = (CASTExpression) m_oExpr.ResolveNamesAndSubst(this, oOwnerClass, oParams);

		if (this.StatementsExists)
			this.Statements.ResolveNames(this, oOwnerClass, oParams);

		return this;
	}

	public override CASTElement Lookup(string strName, string strNameUp, CASTElement oToResolve, 
										EASTElementKind eKind, object oParams,
										CASTGenericContext context, CASTGenericArgCollection args)
	{
		// No label or loop scope is added, so BREAK, CYCLE and label lookups pass straight to the
		// enclosing elements.
		CASTElement oRes = null;
		if (oRes == null)
			oRes = base.Lookup(strName, strNameUp, oToResolve, eKind, oParams, null, null);

		return oRes;
	}
	
	public override bool CheckTypes()
	{
		bool bRes = true;

		//check Statements
		if (this.StatementsExists)
		{
			bool bCheckRes = Statements.CheckTypes();
			bRes = bRes && bCheckRes;
		}

		//check Expr
		if( m_oExpr != null )
		{
			CASTType oType = m_oExpr.GetExprType();
			// A missing, unresolved or unreadable type fails the check with no report from this
			// method.
			if( oType != null && oType.ResolvedOrNull() && m_oExpr.RequireReadAccess(false) )
			{
				// A plain, non-array value type is rejected. For example, a LONG variable fails,
				// while a reference to LONG, a class value or an array passes.
				if (oType.Dimensions == 0 && oType.IsValueType() && !oType.IsReference)
				{
					CError.Report(ErrorCode.LOCK_EXPRESSION_MUST_BE_REFERENCE_TO_VALUE_TYPE, Pos, oType.GetTypeName());
					bRes = false;
				}
			}
			else
				bRes = false;
		}

		return bRes;
	}

}

}
