/*
 * Holds a THROW statement, with or without an expression. ResolveNames resolves the expression;
 * for a bare THROW it walks up to a catch clause, stopping at a namespace or module, and reports
 * an error if none encloses it. CheckTypes requires a class derived from the CException class.
 */
using Clarion;

namespace ClarionCompiler.AST
{

public class CASTThrowStatement : CASTStatement
{
	// Constructors
	//
	public CASTThrowStatement() {}
	public CASTThrowStatement(CASTExpression oToThrow)
	{
		this.ToThrow = oToThrow;
	}

	// Properties
	//
	public override EStmtKind Kind { get { return EStmtKind.Throw; } }

	private CASTExpression m_oToThrow;
	public CASTExpression ToThrow
	{
		get { return m_oToThrow; }
		// Sets InitParent without a null check, so assign a non-null expression; the parameterless
		// constructor leaves it null.
		set { m_oToThrow = value; m_oToThrow.InitParent = this; }
	}	

	// Methods
	//
	public override void Cleanup()
	{
	}

	public override CASTElement ResolveNames(CASTElement oParent, CASTClassDecl oOwnerClass, object oParams)
	{
		base.ResolveNames(oParent, oOwnerClass, oParams);

		if (m_oToThrow != null)
			m_oToThrow = (CASTExpression)m_oToThrow.ResolveNamesAndSubst(this, oOwnerClass, oParams); 
		else
		{
			CASTElement oParentElem = this.ParentObject;
			while (oParentElem != null && 
				!(oParentElem is CASTCatchClause) &&
				!(oParentElem is CASTNamespace) &&
				!(oParentElem is CASTModule) )
				oParentElem = oParentElem.ParentObject;

            if (!(oParentElem is CASTCatchClause))
                CError.Report(Clarion.ErrorCode.THROW_WITHOUT_ARGUMENT_OUTSIDE_CATCH, Pos);
		}

		return this;
	}

	public override bool CheckTypes()
	{
		bool bRes = true;
		CASTType oType = ( m_oToThrow != null ) ? m_oToThrow.GetExprType() : null;
		if( m_oToThrow != null )
		{
			// An unresolved type fails silently; an error is reported for a non-class, a class not
			// derived from CException, or an unreadable array.
			if( oType == null || !oType.ResolvedOrNull() )
				bRes = false;
			else 
				if( ( oType.ResolvedElement != null && !oType.ResolvedElement.IsClassDecl )
					|| !oType.ClassDecl.IsInheritedFrom(CASTType.m_oCException.ClassDecl) 
					|| ( oType.Dimensions>0 && !m_oToThrow.RequireReadAccess(false) ) )
				{
					CError.Report( Clarion.ErrorCode.THROW_PARAMETER_MUST_BE_EXCEPTION, m_oToThrow.Pos );
					bRes = false;
				}
		}
		return bRes;
	}

}

}
