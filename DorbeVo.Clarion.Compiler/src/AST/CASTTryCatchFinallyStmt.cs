/*
 * Represents a try statement with optional try, catch and finally parts, each stored as a
 * collection that may be null. Name resolution visits try, catch and finally in that order, and
 * reports a try that has neither catch clauses nor a finally block. Label lookups are confined to
 * the try or finally block holding the goto. After checking every part, CheckTypes rejects a catch
 * clause that comes after a clause for the same or a base exception type.
 */
using System;
using Clarion;
using System.Collections.Generic;

namespace ClarionCompiler.AST
{
    public class CASTTryCatchFinallyStmt : CASTStatement
    {
        /* Statements to be executed inside a try block. */
        private CASTStatementCollection m_collTryStatements = null;
        /* Statements to be executed inside the finally block. */
        private CASTStatementCollection m_collFinallyStatements = null;
        /* List of catch clauses. */
        private CASTCatchClauseCollection m_collCatchClauses = null;

        public override EStmtKind Kind
        {
            get { return EStmtKind.TryCatchFinally; }
        }

        /// <summary>
        /// Like the other collection getters, this returns an unstored empty collection when the
        /// field is null; the matching Exists property tells the cases apart.
        /// </summary>
        public CASTStatementCollection TryStatements
        {
            get
            {
                if (m_collTryStatements == null)
                    return new CASTStatementCollection();

                return m_collTryStatements;
            }
            set { m_collTryStatements = value; } 
        }

        public bool TryStatementsExists
        {
            get { return m_collTryStatements != null; }
        }

        public CASTStatementCollection FinallyStatements
        {
            get
            {
                if (m_collFinallyStatements == null)
                    return new CASTStatementCollection();

                return m_collFinallyStatements;
            }
            set { m_collFinallyStatements = value; }
        }

        public bool FinallyStatementsExists
        {
            get { return m_collFinallyStatements != null; }
        }

        public CASTCatchClauseCollection CatchClauses
        {
            get
            {
                if (m_collCatchClauses == null)
                    return new CASTCatchClauseCollection();

                return m_collCatchClauses;
            }
            set { m_collCatchClauses = value; }
        }

        public bool CatchClausesExists
        {
            get { return m_collCatchClauses != null; }
        }

        public override void Cleanup()
        {
        }

        // Resolve names
        public override CASTElement ResolveNames(CASTElement oParent, CASTClassDecl oOwnerClass, object oParams)
        {
            base.ResolveNames(oParent, oOwnerClass, oParams);

            if(TryStatementsExists)
                TryStatements.ResolveNames(this, oOwnerClass, oParams);

            if(CatchClausesExists)
                CatchClauses.ResolveNames(this, oOwnerClass, oParams);

            // The report uses TryStatements.Pos; when the try collection is null, that position
            // comes from a fresh empty collection.
            if (!CatchClausesExists && !FinallyStatementsExists)
            {
                CError.Report(ErrorCode.ET_CATCH_OR_FINALLY_REQUIRED, TryStatements.Pos);
            }

            if (FinallyStatementsExists)
                FinallyStatements.ResolveNames(this, oOwnerClass, oParams);

            return this;
        }
        public override CASTElement Lookup(string strName, string strNameUp, CASTElement oToResolve, EASTElementKind eKind, object oParams, CASTGenericContext context, CASTGenericArgCollection args)
        {
            CASTElement oRes = null;

            // Climbs from the element being resolved to the statement directly under this try,
            // then searches only the block holding it. Example: a goto in the try part sees labels
            // in the try part only. If the element under this try lies in neither block, the
            // result is null, since label lookups never reach the base lookup.
            if (eKind == EASTElementKind.LABEL)
            {
                // Lookup label
                CASTElement oParent = oToResolve;

                // Find the direct parent statement belonging to the try-finally block
                while (oParent.ParentObject != this && oParent.ParentObject != null)
                {
                    oParent = oParent.ParentObject;
                }

                if (TryStatementsExists && TryStatements.Contains(oParent))
                {
                    oRes = TryStatements.Lookup(strName);
                }
                else if (FinallyStatementsExists && FinallyStatements.Contains(oParent))
                {
                    oRes = FinallyStatements.Lookup(strName);
                }
            }
            else
            {
                // Label not to resolve, this element is just inside a function or something (it's recursive going up)
                oRes = base.Lookup(strName, strNameUp, oToResolve, eKind, oParams, null, null);
            }

            return oRes;
        }
        public override bool CheckTypes()
        {
            bool bSuccess = true;

            if (TryStatementsExists)
            {
                if (!TryStatements.CheckTypes())
                    bSuccess = false;
            }
            if (FinallyStatementsExists)
            {
                if (!FinallyStatements.CheckTypes())
                    bSuccess = false;
            }
            if (CatchClausesExists)
            {
                foreach (CASTCatchClause cc in CatchClauses)
                {
                    if (!cc.CheckTypes())
                        bSuccess = false;
                }
            }

            // Check for catch clause ordering
            if (bSuccess && CatchClausesExists)
            {
                foreach (CASTCatchClause cc1 in CatchClauses)
                {
                    foreach (CASTCatchClause cc2 in CatchClauses)
                    {
                        if (cc2.Pos.Index < cc1.Pos.Index)
                        { // cc1 may not be located after cc2 if cc1 type is same or inherits the cc2 type
                            if (cc1.Exception.Type.ClassDecl.IsInheritedFrom(cc2.Exception.Type.ClassDecl))
                            {
                                CError.Report(ErrorCode.ET_CATCH_DEFINED_AFTER, cc1.Pos, cc2.Exception.Type.ClassDecl.FullName);
                                bSuccess = false;
                            }
                        }
                    }
                }
            }

            return bSuccess;
        }
    }
}
