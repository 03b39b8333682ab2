/*
 * Represents a CYCLE statement. Name resolution finds the enclosing loop through the parent chain,
 * optionally by label, and flags it as containing cycles; it reports an error when no target
 * exists.
 */
using System;
using Clarion;

namespace ClarionCompiler.AST
{

public class CASTCycleStmt : CASTStatement
{
	// Constructors
	//
	public CASTCycleStmt() {}
	
	// Properties
	//
	public override EStmtKind Kind { get { return EStmtKind.Cycle; } }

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

		// A null label matches the nearest enclosing loop; otherwise only a loop whose labeled
		// parent carries this name matches, compared ignoring case.
		m_oResolvedName = this.ParentObject.Lookup( this.Label, this.LabelUp, this, EASTElementKind.CYCLE, null, null, null );
		if( m_oResolvedName == null )
			CError.Report( ErrorCode.TARGET_LABEL_NOT_FOUND, this.Pos, 
				(Label != null) ? ("with label '" + Label + "' ") : String.Empty );
		else
			((IASTBreakable)m_oResolvedName).ContainsCycles = true;

		return this;
	}

	public override bool CheckTypes()
	{
		return true;
	}

}

}
