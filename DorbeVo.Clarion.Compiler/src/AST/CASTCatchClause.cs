/*
 * Models one catch clause, made of an exception parameter and the statements it runs. Names used
 * inside the clause resolve to the parameter before enclosing scopes, and labels are searched only
 * in the clause's own statements. CheckTypes requires the parameter's type to be a non-array class
 * that inherits from the class of CASTType.m_oCException.
 */
using System;
using Clarion;

namespace ClarionCompiler.AST
{
    public class CASTCatchClause : CASTElement
    {
		private CASTParameterDecl m_oException;
		private CASTStatementCollection m_collStatements;

        public CASTCatchClause(CASTPosition oPos) : base()
		{
			Pos = oPos;
			m_collStatements = new CASTStatementCollection();
		}

        public EStmtKind Kind
        {
            get { return EStmtKind.Catch; }
        }

        public CASTParameterDecl Exception
        {
			get { return m_oException; }
			set { m_oException = value; }
        }

        /// <summary>
        /// Returns a new, unstored empty collection when none is set, so anything added to that
        /// result is not kept; StatementsExists tells the two cases apart.
        /// </summary>
        public CASTStatementCollection Statements
        {
			get
			{
				if (m_collStatements == null)
					return new CASTStatementCollection();

				return m_collStatements;
			}
            set { m_collStatements = value; }
        }

        public bool StatementsExists
        {
            get { return m_collStatements != null; }
        }

        public override void Cleanup()
        {
        }

        // Resolve names
        public override CASTElement ResolveNames(CASTElement oParent, CASTClassDecl oOwnerClass, object oParams)
        {
            base.ResolveNames(oParent, oOwnerClass, oParams);

            // The exception parameter must be set here; it is resolved with this clause as its
            // parent.
            m_oException.ResolveNames(this, oOwnerClass, oParams);
			
			if(StatementsExists)
				Statements.ResolveNames(this, oOwnerClass, oParams);

            return this;
        }
        /// <summary>
        /// Label lookups search only this clause's statements. A local id (unless it is the
        /// parameter itself being resolved), reference or variable whose name equals the
        /// parameter's name, ignoring case under the current culture, resolves to the parameter.
        /// Everything else goes to the base lookup without the generic context and arguments.
        /// </summary>
        public override CASTElement Lookup(string strName, string strNameUp, CASTElement oToResolve, EASTElementKind eKind, object oParams, CASTGenericContext context, CASTGenericArgCollection args)
        {
            CASTElement oRes = null;

            if (eKind == EASTElementKind.LABEL)
            {
                oRes = Statements.Lookup(strName);
            }
            else if (((eKind == EASTElementKind.LOCAL_ID && m_oException != oToResolve) ||
                      eKind == EASTElementKind.REFERENCE || eKind == EASTElementKind.VAR) &&
                       m_oException.Name != null && strName.Equals(m_oException.Name, StringComparison.CurrentCultureIgnoreCase))
            {
                oRes = m_oException;
            }
            else
            {
                oRes = base.Lookup(strName, strNameUp, oToResolve, eKind, oParams, null, null);
            }

            return oRes;
        }

        // Check expression types
        public bool CheckTypes()
        {
            bool bSuccess = true;

            if(StatementsExists && !Statements.CheckTypes()) 
                bSuccess = false;
			
            // Resolve the exception type
            CASTType t = m_oException.Type;

            if (t == null)
            {
                bSuccess = false;
            }
            else if (t.ResolvedElement != null && !t.ResolvedElement.IsClassDecl ||
                     t.ClassDecl != null && !t.ClassDecl.IsInheritedFrom(CASTType.m_oCException.ClassDecl) || t.Dimensions > 0)
            { 
                CError.Report(ErrorCode.ET_CATCH_ARG_MUST_INH_CEX, m_oException.Pos);
                bSuccess = false;
            }
            
            return bSuccess;
        }
    }
}
