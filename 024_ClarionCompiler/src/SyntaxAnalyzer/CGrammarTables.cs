using System;

namespace ClarionCompiler.SyntaxAnalyzer
{
    /// <summary>
    /// The parser tables CAnalyzer.Process runs on: states, operations (indexed by a state's
    /// m_iSopr plus the token kind), productions and gotos. The grammar and its generated tables
    /// are still to be written: until then there is one state, in which no token has an entry, so
    /// any source text is a syntax error, and the closing production does nothing.
    /// </summary>
    public static class CGrammarTables
    {
        public static CStateEntry[] arrStates = new CStateEntry[] { new CStateEntry(ActionType.ERROR, 0, 0, 0, 0) };
        public static COperationEntry[] arrOpers = NoOperations();
        public static CProductionEntry[] arrProds = new CProductionEntry[] { new CProductionEntry(0, 0, new CGrammarHandler(), String.Empty) };
        public static int[] arrGotos = new int[0];

        private static COperationEntry[] NoOperations()
        {
            COperationEntry[] arr = new COperationEntry[(int)LexemEnum.NoToken + 1];
            for (int i = 0; i < arr.Length; i++)
                arr[i] = new COperationEntry(ActionType.ERROR, 0, -1);
            return arr;
        }
    }
}
