/*
 * Models a for-each statement over an array or an IEnumerable<T> container, with a loop variable
 * expression and a body. ResolveNames resolves both expressions and then gives a variable declared
 * as VAR the element type inferred from the container, before resolving the body. Lookup makes the
 * node a BREAK or CYCLE target and searches its body for labels. CheckTypes checks the body, the
 * variable's kind and writability, and that the container is a collection whose element type the
 * variable can receive.
 */
using System;
using System.Collections;
using ClarionCompiler;
using Clarion;

namespace ClarionCompiler.AST
{

public class CASTForEachStmt : CASTStatement, IASTBreakable
{
	public override EStmtKind Kind { get { return EStmtKind.ForEach; } }

	/// <summary>
	/// Both expressions start as empty placeholders parented to this node, so ResolveNames and
	/// CheckTypes find objects even if the setters are never called.
	/// </summary>
	public CASTForEachStmt() 
	{
		VarExpr = new CASTEmptyExpr(null);
		ContainerExpr = new CASTEmptyExpr(null);
	}
	
	/// <summary>
	/// Only statements are kept; other elements are dropped. The body collection is created when
	/// the first statement arrives.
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
			// Returns a new empty collection when none is stored, so adding to it has no effect;
			// use AddChild or the setter.
			if (m_collStatements == null)
				return new global::ClarionCompiler.AST.CASTStatementCollection();

			return m_collStatements; 
		}
		set { m_collStatements = value; }
	}
	public bool StatementsExists { get { return m_collStatements != null; } }

	private CASTExpression m_oVarExpr;
	public CASTExpression VarExpr
	{
		get { return m_oVarExpr; }
		set 
		{ 
			m_oVarExpr = value; 
			if( m_oVarExpr != null )
				m_oVarExpr.InitParent = this;
		}
	}


	private CASTExpression m_oContainerExpr;
	public CASTExpression ContainerExpr
	{
		get { return m_oContainerExpr; }
		set 
		{ 
			m_oContainerExpr = value; 
			if( m_oContainerExpr != null )
				m_oContainerExpr.InitParent = this;
		}
	}

	/*	IASTBreakable */
	protected bool m_bContainsBreaks;
	public bool ContainsBreaks { get { return m_bContainsBreaks; } set { m_bContainsBreaks = value; } }
	protected bool m_bContainsCycles;
	public bool ContainsCycles { get { return m_bContainsCycles; } set { m_bContainsCycles = value; } }


	public override void Cleanup()
	{
	}

	/// <summary>
	/// Fetches the generic IEnumerable`1 declaration by full name on each access; InferType
	/// compares resolved elements against it by reference.
	/// </summary>
	private CASTClassDecl EnumerableClass { get { return (CASTClassDecl)CompileUnit.GetDeclFromFullName("System.Collections.Generic.IEnumerable`1"); } }

	/// <summary>
	/// Derives the variable type from the container: an array gives its element type,
	/// IEnumerable&lt;T&gt; itself gives T, and a type implementing it gives T of that base. For
	/// example, an IEnumerable&lt;STRING&gt; container gives STRING. Any other case falls back to a
	/// reference to OBJECT.
	/// </summary>
	private CASTType InferType()
	{
		if( m_oContainerExpr != null )
		{
			CASTType oContType = m_oContainerExpr.GetExprType();
			if( oContType != null )
			{
				CASTType oRes = null;
				if (oContType.Dimensions != 0)
				{
					oRes = oContType.GetElemType();
				}
				else if (oContType.ResolvedElement == EnumerableClass)
				{
					oRes = (CASTType)oContType.GenericArgs[0];
				}
				else
				{
					CASTType oBase = oContType.GetBaseForInfer(EnumerableClass);
					if (oBase != null)
					{
						oRes = (CASTType)oBase.GenericArgs[0];
					}
				}

				if (oRes != null)
				{
					// Cloning lets the variable's type be marked read-write and reference without
					// altering the container's type node; non-value, non-string, non-ANY types
					// become references.
					oRes = (CASTType)oRes.Clone();
					oRes.IsReference = !oRes.IsValueType() && !oRes.IsClaString() && oRes.InternalType != EClarType.ANY;
					oRes.Access = ERWAccess.READWRITE;
					return oRes;
				}
			}
		}
		CASTType oTypeOBJECT = new CASTType(EClarType.OBJECT);
		oTypeOBJECT.InitParent = this;
		oTypeOBJECT.Access = ERWAccess.READWRITE;
		oTypeOBJECT.IsReference = true;
		oTypeOBJECT.ForceResolve();
		return oTypeOBJECT;
	}

	public override CASTElement ResolveNames(CASTElement oParent, CASTClassDecl oOwnerClass, object oParams)
	{
		base.ResolveNames(oParent, oOwnerClass, oParams);

		if (m_oVarExpr != null)
			m_oVarExpr = (CASTExpression) m_oVarExpr.ResolveNamesAndSubst(this, oOwnerClass, oParams);
		if (m_oContainerExpr != null)
			m_oContainerExpr = (CASTExpression) m_oContainerExpr.ResolveNamesAndSubst(this, oOwnerClass, oParams);

		//convert object var to it's inferred type
		if( m_oVarExpr != null && m_oVarExpr.ResolvedElement != null && m_oVarExpr.ResolvedElement is CASTVariableDecl ) 
		{
			// Runs after the container is resolved, because InferType reads its type; a variable
			// declared as VAR has its declared type replaced in place.
			CASTVariableDecl oVar = (CASTVariableDecl)m_oVarExpr.ResolvedElement;
			if (oVar.Type != null && oVar.Type.InternalType == EClarType.VAR)
				oVar.Type = InferType();
		}

		if (this.StatementsExists)
			this.Statements.ResolveNames(this, oOwnerClass, oParams);

		return this;
	}

	public override CASTElement Lookup(string strName, string strNameUp, CASTElement oToResolve, 
										EASTElementKind eKind, object oParams,
										CASTGenericContext context, CASTGenericArgCollection args)
	{
		CASTElement oRes = null;
		if (eKind == EASTElementKind.CYCLE)
		{
			// A null label matches this loop as the nearest target; a named label matches only
			// when the labeled parent has that label, compared ignoring case.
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

		//check Statements
		if (this.StatementsExists)
		{
			bool bCheckRes = Statements.CheckTypes();
			bRes = bRes && bCheckRes;
		}

		//check VarExpr
		if( m_oVarExpr != null )
		{
			// Keeps the body result aside because the next line overwrites bRes with the
			// write-access check; it is merged back at the end.
			bool bStmtsRes = bRes;
			bRes = m_oVarExpr.RequireWriteAccess();

			CASTType oType = m_oVarExpr.GetExprType();
			if( bRes && oType != null )
			{
				// Rejects a non-reference variable that is an array or is not a value type,
				// string, QUEST or ANY. A plain class-typed variable fails, while a reference to
				// that class passes.
				if( (!oType.IsValueTypeOrClastring() && oType.InternalType != EClarType.QUEST && oType.InternalType != EClarType.ANY || oType.Dimensions > 0) &&
					!oType.IsReference && !oType.IsArrayReference )
				{
					CError.Report( ErrorCode.FOR_VARIABLE_MUST_BE_VALUE_TYPE, m_oVarExpr.Pos );
					bRes = false;
				}
			}
			// A reference to a value type or string is rejected too, so such loop variables must
			// be plain.
			if( bRes && oType != null && oType.IsValueTypeOrClastring() && oType.IsReference )
			{
				CError.Report( ErrorCode.FOR_REFERENCE_MUST_BE_VALUE_TYPE, m_oVarExpr.Pos );
				bRes = false;
			}
			bRes = bRes && bStmtsRes;
		}

		//check ContainerExpr
		CASTType oContainerType = m_oContainerExpr.GetExprType();
		// An unresolved or unreadable container makes the result false without a report from this
		// method.
		if( oContainerType != null && oContainerType.ResolvedOrNull() && m_oContainerExpr.RequireReadAccess(false) )
		{
			if( oContainerType.Dimensions == 0 && !oContainerType.IsInheritedFrom(CASTType.m_oIEnumerable) )
			{
				CError.Report( ErrorCode.FOR_CONTAINER_MUST_BE_COLLECTION, m_oContainerExpr.Pos, oContainerType.GetTypeName() );
				bRes = false;
			}

			// Compatibility is checked only for an inferred type other than OBJECT, so the OBJECT
			// fallback is not compared.
			CASTType oInferredType = InferType();
			if( oInferredType != null && oInferredType.InternalType != EClarType.OBJECT && m_oVarExpr != null )
			{
				CASTType oVarType = m_oVarExpr.GetExprType();
				if( oVarType != null )
				{
					// Reference variables must accept the element through CanReceiveRef, others
					// through CanReceiveNonRef.
					if( (oVarType.IsReference || oVarType.IsArrayReference) && !oVarType.CanReceiveRef(oInferredType) ||
						!oVarType.IsReference && !oVarType.IsArrayReference && !oVarType.CanReceiveNonRef(oInferredType) )
					{
						CError.Report( ErrorCode.FOR_VARIABLE_MUST_BE_COMPATIBLE_WITH_CONTAINER, m_oVarExpr.Pos, oInferredType.GetTypeName(), oVarType.GetTypeName() );
						bRes = false;
					}
				}
			}
		}
		else
			bRes = false;

		return bRes;
	}
}

}
