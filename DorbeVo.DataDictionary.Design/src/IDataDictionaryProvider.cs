/*
 * Hands out the IDataDictionary that a caller should work against.
 */
namespace DorbeVo.DataDictionary.Design
{
    public interface IDataDictionaryProvider
    {
        IDataDictionary DataDictionary { get; }
    }
}
