/*
 * Holds per-statement flow state: a processed flag, four bit sets, two statement links and a list
 * of further ones.
 */
using System.Collections;

namespace ClarionCompiler.AST
{
    public class CFlowInfo
    {
        public bool m_bIsProcessed;

        public BitArray m_Asns;
        public BitArray m_AsnVars;
        public BitArray m_AsnVars1;
        public BitArray m_Uses;
        public CASTStatement m_Next;
        public CASTStatement m_SyntaxNext;
        public ArrayList m_ForkNext;

        /// <summary>
        /// Every reference starts null, so each BitArray and the list must be allocated before use.
        /// </summary>
        public CFlowInfo()
        {
            m_bIsProcessed = false;
            m_Asns = null;
            m_AsnVars = null;
            m_AsnVars1 = null;
            m_Uses = null;
            m_Next = null;
            m_SyntaxNext = null;
            m_ForkNext = null;
        }
    }
}
