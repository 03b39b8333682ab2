/*
 * Represents a BREAK statement. Name resolution asks the parent chain for the enclosing loop,
 * matched by the optional label. It then marks that loop as containing breaks, or reports an error
 * when no target is found.
 */
using System;
using Clarion;

namespace ClarionCompiler.AST
{

public class CASTBreakStmt : CASTStatement
{
	// Constructors
	//
	public CASTBreakStmt() {}
	
	// Properties
	//
	public override EStmtKind Kind { get { return EStmtKind.Break; } }

	private string m_strLabel;
	public string Label 
	{
		get { return m_strLabel; } 
		set { m_strLabel = value; } 
	}
	public string LabelUp { get { return Label != null ? CLexAnalyzer.GetID(Label).NameUp : null; } }

	// Methods
	//
	public override void Cleanup()
	{
	}

	public override CASTElement ResolveNames(CASTElement oParent, CASTClassDecl oOwnerClass, object oParams)
	{
		base.ResolveNames(oParent, oOwnerClass, oParams);

		// Uses the CYCLE lookup kind, which the loop nodes answer, so a null label binds to the
		// nearest enclosing loop.
		m_oResolvedName = this.ParentObject.Lookup( this.Label, this.LabelUp, this, EASTElementKind.CYCLE, null, null, null );
		if( m_oResolvedName == null )
			CError.Report( ErrorCode.BREAK_TARGET_LABEL_NOT_FOUND, this.Pos, 
							(Label != null) ? ("with label '" + Label + "' ") : String.Empty );
		else
			((IASTBreakable)m_oResolvedName).ContainsBreaks = true;

		return this;
	}

	public override bool CheckTypes()
	{
		return true;
	}
}

}
