namespace ClarionCompiler.SyntaxAnalyzer
{
    /// <summary>
    /// The parser tables CAnalyzer.Process runs on: states, operations (indexed by a state's
    /// m_iSopr plus the token kind), productions and gotos. Empty here: the grammar and its
    /// generated tables are still to be written, so Process cannot parse yet.
    /// </summary>
    public static class CGrammarTables
    {
        public static CStateEntry[] arrStates = new CStateEntry[0];
        public static COperationEntry[] arrOpers = new COperationEntry[0];
        public static CProductionEntry[] arrProds = new CProductionEntry[0];
        public static int[] arrGotos = new int[0];
    }
}
