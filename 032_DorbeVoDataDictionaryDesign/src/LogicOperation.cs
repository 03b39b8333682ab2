namespace DorbeVo.DataDictionary.Design
{
    /// <summary>
    /// Joins conditions in a search; LAST closes the chain.
    /// </summary>
    public enum LogicOperation
    {
        AND, OR, LAST
    }
}
