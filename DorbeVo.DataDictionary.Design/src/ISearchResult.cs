/*
 * A found object with its text form, and Activate to act on it.
 */
namespace DorbeVo.DataDictionary.Design
{
    public interface ISearchResult
    {
        object ResultObject { get; }
        string ResultObjectToString { get; }
        void Activate();
    }
}
