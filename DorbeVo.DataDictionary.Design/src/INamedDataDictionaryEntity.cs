namespace DorbeVo.DataDictionary.Design
{
    /// <summary>
    /// A stored dictionary entity that has a name: table, column, key.
    /// </summary>
    public interface INamedDataDictionaryEntity : IDataDictionaryEntity, INamedEntity
    {
    }
}
