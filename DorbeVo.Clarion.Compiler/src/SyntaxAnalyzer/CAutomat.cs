/*
 * Plain data records with public fields, where each constructor copies its arguments into the
 * matching fields. CStateEntry adds two integers to COperationEntry's action and two integers.
 * CProductionEntry stands alone, pairing a goto offset and an argument count with a
 * CGrammarHandler and a name string.
 */
namespace ClarionCompiler.SyntaxAnalyzer
{
    public class COperationEntry
    {
        public ActionType m_eAction;
        public int m_iSprm;
        public int m_iCheck;

        public COperationEntry() { }

        public COperationEntry(ActionType eAction, int iSprm, int iCheck)
        {
            m_eAction = eAction;
            m_iSprm = iSprm;
            m_iCheck = iCheck;
        }
    }

    public class CStateEntry : COperationEntry
    {
        public int m_iSopr;
        public int m_iGotoPos;

        public CStateEntry() { }

        /// <summary>
        /// The fields are assigned here directly; the base parameterless constructor runs first and
        /// sets nothing.
        /// </summary>
        public CStateEntry(ActionType eAction, int iSprm, int iCheck, int iSopr, int iGotoPos)
        {
            m_eAction = eAction;
            m_iSprm = iSprm;
            m_iCheck = iCheck;
            m_iSopr = iSopr;
            m_iGotoPos = iGotoPos;
        }
    }

    public class CProductionEntry
    {
        public int m_iGotoOffset;
        public int m_iArgsNum;
        public CGrammarHandler m_Handler;
        public string m_strProcName;

        public CProductionEntry() { }

        public CProductionEntry(int iGotoOffset, int iArgsNum, CGrammarHandler Handler, string strProcName)
        {
            m_iGotoOffset = iGotoOffset;
            m_iArgsNum = iArgsNum;
            m_Handler = Handler;
            m_strProcName = strProcName;
        }
    }
}
