/*
 * Holds one using declaration, either a plain import or an alias bound to a name, plus a
 * collection of them. ForceResolve looks the name up as a type through the parent object and
 * reports an error if nothing is found.
 */
using System;
using ClarionCompiler;
using Clarion;

namespace ClarionCompiler.AST
{
	public class CASTUsingDecl : CASTElement {
		private string m_strAlias;
		private string m_strNamespace;
		private CASTType m_oType;

		public CASTUsingDecl( string name )
		{
			Namespace = name;
		}

		public CASTUsingDecl( string alias, string name )
		{
			Alias = alias;
			Namespace = name;
		}

		public string Alias {
			get { return m_strAlias; }
			set { m_strAlias = value; }
		}
		public string Namespace {
			get { return m_strNamespace; }
			set { m_strNamespace = value; }
		}
		public CASTType Type
		{
			get { return m_oType; }
			set { m_oType = value; }
		}
		public void ForceResolve()
		{
			// The result is kept in the inherited m_oResolvedName, which the checks below test.
			m_oResolvedName = ParentObject.Lookup(Namespace, CLexAnalyzer.GetID(Namespace).NameUp, this, EASTElementKind.TYPE, null, null, null);
			if (m_oResolvedName == null)
			{
				CError.Report(ErrorCode.NotClassOrNamespace, Pos, Namespace);
				return;
			}
			// Without an alias the name must resolve to a namespace, while an aliased name may
			// resolve to any found type.
			if (Alias == null && !(m_oResolvedName is CASTNamespace))
			{
				CError.Report(ErrorCode.OnlyNamespacesMayBeImported, Pos, Namespace);
			}
		}
        public override void Cleanup()
        {
        }
	}

	public class CASTUsingCollection : CASTElementCollection {
		public override int Add(object oElem)
		{
			return base.Add(oElem);
		}
		public override Type ElemType()
		{
			// Tells the base collection that CASTUsingDecl is its element type.
			return typeof(CASTUsingDecl);
		}
	}

}
