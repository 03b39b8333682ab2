/*
 * Wraps a procedure found in an expression, together with its candidate overloads and the position
 * where it was used. Other code can set two flags: one for a static member used from an instance
 * context, and one for the reverse. Reading Proc reports the matching error at the use position
 * and then clears the flag, so a later read does not report it again unless the flag is set anew.
 */
namespace ClarionCompiler.AST
{
    // This class holds a procedure and an overloaded list of
    // procedures (delegates) that appear in an expression.
    // It also keeps the use position so we can resolve appropriately.
    public class CASTProcOrDelegate : CASTElement
    {
        /// <summary>
        /// May be null when only overloads are known; the constructor then takes the parent from
        /// the first overload.
        /// </summary>
        protected CASTProcedureDecl m_oProc;
        protected CASTProcedureList m_collDelegates;
        protected Clarion.CASTPosition m_oUsePos;

        /// <summary>
        /// Parent, position and resolved element come from oProc when it is given. With no oProc
        /// but a non-empty list, only the parent is taken, from the first entry cast to
        /// CASTProcedureDecl. With neither, only the three fields are stored.
        /// </summary>
        public CASTProcOrDelegate(CASTProcedureDecl oProc, CASTProcedureList collDelegates, Clarion.CASTPosition oUsePos)
        {
            if (oProc != null)
            {
                m_oParent = oProc.ParentObject;
                m_oPos = oProc.Pos;
                ResolvedElement = oProc.ResolvedElement;
            }
            else if (collDelegates != null && collDelegates.Count > 0)
            {
                m_oParent = ((CASTProcedureDecl)collDelegates[0]).ParentObject;
            }
            m_oProc = oProc;
            m_collDelegates = collDelegates;
            m_oUsePos = oUsePos;
        }

        public override void Cleanup()
        {
        }

        /// <summary>
        /// Kept in the EState.DllImportModule bit of the inherited m_iFlags, which carries this
        /// meaning for this class.
        /// </summary>
        public bool StaticForInstanceUse
        {
            get
            {
                return ((m_iFlags & EState.DllImportModule) != 0);
            }
            set
            {
                if (value)
                {
                    m_iFlags |= EState.DllImportModule;
                }
                else
                {
                    m_iFlags &= ~EState.DllImportModule;
                }
            }
        }

        /// <summary>
        /// Kept in the EState.GlobalPrivate bit of the inherited m_iFlags, which carries this
        /// meaning for this class.
        /// </summary>
        public bool NonstaticForTypeUse
        {
            get
            {
                return ((m_iFlags & EState.GlobalPrivate) != 0);
            }
            set
            {
                if (value)
                {
                    m_iFlags |= EState.GlobalPrivate;
                }
                else
                {
                    m_iFlags &= ~EState.GlobalPrivate;
                }
            }
        }

        public CASTProcedureList Delegates
        {
            get
            {
                return m_collDelegates;
            }
        }

        /// <summary>
        /// Assigns a new empty list instead of clearing the old one, so a list obtained earlier
        /// from Delegates keeps its entries.
        /// </summary>
        public void ClearDelegates()
        {
            m_collDelegates = new CASTProcedureList();
        }

        public CASTProcedureDecl Proc
        {
            get
            {
                // m_oProc is dereferenced for the report name, so either flag may only be set when
                // a procedure is present.
                if (StaticForInstanceUse)
                {
                    Clarion.CError.Report(Clarion.ErrorCode.EID_070_STATMEMB_USED_IN_NONSTATIC_CONTEXT, m_oUsePos, m_oProc.GetReportName(null));
                    StaticForInstanceUse = false;
                }
                if (NonstaticForTypeUse)
                {
                    Clarion.CError.Report(Clarion.ErrorCode.EID_071_NONSTATMEMB_USED_IN_STATIC_CONTEXT, m_oUsePos, m_oProc.GetReportName(null));
                    NonstaticForTypeUse = false;
                }
                return m_oProc;
            }
        }

        public Clarion.CASTPosition UsePos
        {
            get
            {
                return m_oUsePos;
            }
        }
    }
}
