/*
 * Defines the abstract base for statement nodes and a collection of such statements. Each
 * statement node carries flow information, reports its kind and checks its own types. The
 * collection runs type checks across every member, finds a labeled statement by name, and resolves
 * names in each member while reporting labels that repeat within the same list.
 */
using System;
using System.Collections;
using Clarion;

namespace ClarionCompiler.AST
{
    public abstract class CASTStatement : CASTElement
    {
        #region Member Variables

        /// <summary>
        /// Only stored and returned here; nothing in this class sets or reads it.
        /// </summary>
        private CFlowInfo m_FlowInfo;

        #endregion


        #region Public Properties

        //---------------------------------------------------------------------
        public CFlowInfo FlowInfo
        {
            get { return m_FlowInfo; }
            set { m_FlowInfo = value; }
        }
        #endregion


        #region Abstract Members

        //---------------------------------------------------------------------
        public abstract bool CheckTypes();

        //---------------------------------------------------------------------
        public abstract EStmtKind Kind { get;}
        #endregion
    }


    public class CASTStatementCollection : CASTElementCollection
    {
        //----------------------------------------------------------------------
        public override Type ElemType()
        {
            return typeof(CASTStatement);
        }


        //----------------------------------------------------------------------
        public bool CheckTypes()
        {
            bool bResult = true;
            
            // Every statement is checked even after one has failed, so each can report its own
            // errors. The result is false if any single check failed.
            foreach (CASTStatement cStmt in this)
            {
                if (!cStmt.CheckTypes()) bResult = false;
            }
            return bResult;
        }


        //----------------------------------------------------------------------
        public CASTStatement Lookup(String strName)
        {
            foreach (CASTStatement cStmt in this)
            {
                // Only labeled statements can match, compared ignoring case under the current
                // culture. The first match in list order is returned, or null if there is none.
                if (cStmt is CASTLabeledStmt &&
                    ((CASTLabeledStmt)cStmt).Label.Equals(strName, StringComparison.CurrentCultureIgnoreCase))
                {
                    return cStmt;
                }
            }
            return null;
        }
        
        
        //----------------------------------------------------------------------
        public void ResolveNames(CASTElement oParent, CASTClassDecl oOwnerClass, Object oParams)
        {
            // Used as a set of upper-cased label names; the stored values are never read.
            Hashtable hLabels = new Hashtable();
            
            foreach (CASTElement cElem in this)
            {
                cElem.ResolveNames(oParent, oOwnerClass, oParams);

                if (cElem is CASTLabeledStmt)
                {
                    CASTLabeledStmt cLabel = (CASTLabeledStmt)cElem;
                    String strLabelUp = CLexAnalyzer.GetID(cLabel.Label).NameUp;
                    
                    // The first statement with a given NameUp is kept. Every later statement whose
                    // label maps to the same NameUp is reported as a duplicate label, and the
                    // table is left unchanged.
                    if (hLabels.ContainsKey(strLabelUp))
                    {
                        CError.Report(ErrorCode.DUPLICATE_LABEL_IN_SCOPE, cLabel.Pos, cLabel.Label);
                    }
                    else
                        hLabels[strLabelUp] = string.Empty;
                }
            }
        }
    }
}
