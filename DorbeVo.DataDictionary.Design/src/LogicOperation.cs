namespace DorbeVo.DataDictionary.Design
{
    /// <summary>
    /// Joins conditions in a search; LAST closes the chain.
    /// </summary>
    public enum LogicOperation
    {
        AND, OR, LAST,
        // The names the search code uses; None means no condition joined yet.
        And = AND, Or = OR, End = LAST, None
    }
}
