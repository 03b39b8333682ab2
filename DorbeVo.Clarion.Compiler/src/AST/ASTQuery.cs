/*
 * Models query expressions in the AST. ASTQueryClause keeps the variable scope passed in during
 * name resolution, and Lookup searches that scope before the normal chain. ASTQuery resolves its
 * From clause in the enclosing scope, then resolves its Body in the scope the From clause built.
 * It types itself as the generic IEnumerable of the element type the body reports. When a Result
 * expression is present, name resolution returns that expression in place of the query node.
 */
using System;
using System.Collections.Generic;

using Clarion;

namespace ClarionCompiler.AST
{
	#region ASTQuery
	abstract public class ASTQueryClause : CASTExpression
	{
		#region Fields
		protected CASTVariableCollection m_Context;
		#endregion

		#region CASTElement methods
		public override CASTElement ResolveNames(CASTElement oParent, CASTClassDecl oOwnerClass, object oParams)
		{
			// The scope is kept only when oParams is a CASTVariableCollection. Any other value
			// leaves m_Context null, so Lookup goes straight to the base.
			this.m_Context = oParams as CASTVariableCollection;
			return base.ResolveNames(oParent, oOwnerClass, oParams);
		}
		#endregion

		public CASTClassDecl EnumerableClass
		{
			// This is fetched by full name on every access. GetElementType and
			// ASTQuery.GetExprType compare types against this declaration.
			get {return (CASTClassDecl)this.CompileUnit.GetDeclFromFullName("System.Collections.Generic.IEnumerable`1");}
		}

		/// <summary>
		/// A null type becomes a resolved GROUP type at this clause's position. The new variable is
		/// parented to this clause but is not added to any scope here.
		/// </summary>
		public CASTVariableDecl MakeVar(CASTType tp, string name)
		{
			if (tp == null)
			{
				tp = new CASTType(EClarType.GROUP);
				tp.InitParent  = this;
				tp.Pos         = this.Pos;
				tp.ForceResolve();
			}

			CASTVariableDecl oVar  = new CASTVariableDecl(tp);
			oVar.OriginalName      = name;
			oVar.Pos               = this.Pos;
			oVar.InitParent        = this;
			return oVar;
		}

		/// <summary>
		/// Returns null for an untyped expression or a type that is not enumerable. For example, an
		/// expression of type IEnumerable&lt;int&gt; matches the second branch and yields int.
		/// </summary>
		public CASTType GetElementType(CASTExpression exp)
		{
			CASTType res = null;
			CASTType type = exp.GetExprType();
			if (type != null)
			{
				if (type.Dimensions != 0)
				{
					res = type.GetElemType();
					// An element that is not itself an array drops the array-reference flag.
					if (res.Dimensions == 0)
						res.IsArrayReference = false;
				}
				else if (type.ResolvedElement == this.EnumerableClass)
					res = (CASTType)type.GenericArgs[0];
				else
				{
					// Handles types that only implement IEnumerable through a base type or
					// interface.
					CASTType baseType = type.GetBaseForInfer(this.EnumerableClass);
					if (baseType != null)
						res = (CASTType)baseType.GenericArgs[0];
				}
			}
			return res;
		}

		public override CASTElement Lookup(string strName, string strNameUp, CASTElement oToResolve, EASTElementKind eKind, object oParams, CASTGenericContext context, CASTGenericArgCollection args)
		{
			CASTElement ret = null;
			// Names in the captured scope shadow outer names, and they are matched by upper-cased
			// name.
			if (this.m_Context != null)
				ret = (CASTElement)this.m_Context[strNameUp];
			if (ret == null)
				ret = base.Lookup(strName, strNameUp, oToResolve, eKind, oParams, context, args);
			return ret;
		}

		public virtual CASTVariableCollection GetContext()
		{
			return this.m_Context;
		}
		
		public override string ExprName
		{
			get {return String.Empty;}
		}
	}

	public class ASTQuery : ASTQueryClause
	{
		#region Fields
		public ASTQueryFrom		From;
		public ASTQueryBody		Body;
		public CASTExpression	Result; // optional
		#endregion

		#region CASTExpression methods
		public override void Cleanup()
		{
		}

		public override CASTType GetExprType()
		{
			// The type is cached only on success. If the body has no element type yet, null is
			// returned without caching, so a later call tries again.
			if (this.m_oExprType == null)
			{
				CASTType type	= new CASTType("System.Collections.Generic.IEnumerable`1", this.Pos);
				type.InitParent	= this;
				type.ResolvedElement = this.EnumerableClass;
				type.Resolved	= true;
				type.GenericArgs= new CASTGenericArgCollection();
				CASTType ct		= Body.GetElemType();
				if (ct == null)
					return null;
				type.GenericArgs.Add(ct);
				type.InternalType = EClarType.CLASS;
				m_oExprType		= type;
			}
			return m_oExprType;
		}
		#endregion
		
		public override CASTElement ResolveNames(CASTElement oParent, CASTClassDecl oOwnerClass, object oParams)
		{
			CASTElement res;

			// The error count taken here lets the Result be skipped if resolving the clauses
			// reported new errors.
			int	iCount = CError.GetErrorCount();

			base.ResolveNames(oParent, oOwnerClass, oParams);

			if (this.From != null)
				this.From.ResolveNames(this, oOwnerClass, this.m_Context);

			if (this.Body != null)
				this.Body.ResolveNames(this, oOwnerClass, (this.From != null) ? this.From.GetContext() : this.m_Context);

			this.GetExprType();
			if (this.Result != null)
			{
				res = null;
				// When new errors appeared, the Result is returned unresolved.
				if (iCount >= CError.GetErrorCount())
					res = this.Result.ResolveNames(oParent, oOwnerClass, oParams);
				return (res == null) ? this.Result : res;
			}

			return this;
		}

		#region CASTElement methods
		public override string ToString(List<ASTQueryClause> oParam)
		{
			List<ASTQueryClause> oClauses;

			oClauses = (oParam == null) ? new List<ASTQueryClause>() : oParam;

			if (oClauses.Count > 0)
			{
				// When the outer list starts with a From clause, each dictionary in its X is
				// copied into this From's X as a case-insensitive dictionary. Xn is then set to
				// the new count, and rendering continues with a fresh list.
				if (oClauses[0] is ASTQueryFrom)
				{
					ASTQueryFrom from = (ASTQueryFrom)oClauses[0];
					foreach (Dictionary<string, bool> d in from.X)
					{
						Dictionary<string, bool> r = new Dictionary<string, bool>(StringComparer.CurrentCultureIgnoreCase);
						this.From.X.Add(r);
						foreach (string s in d.Keys)
							r.Add(s, d[s]);
					}
					this.From.Xn = this.From.X.Count;
				}
				oClauses = new List<ASTQueryClause>();
			}

			oClauses.Add(this.From);
			// Body rendering reads back to this query through Query, so it must be set before
			// Body.ToString runs.
			this.Body.Query = this;
			return this.From.ToString(oClauses) + this.Body.ToString(oClauses);
		}

		public override EExprKind Kind
		{
			get {return EExprKind.Query;}
		}
		#endregion
	}
	#endregion
}
