/*
 * Opens a dictionary by file name, optionally forced read-only, and returns an IDictionaryUser.
 */
namespace DorbeVo.DataDictionary.Design
{
    public interface IDataDictionaryUserProvider
    {
        IDictionaryUser OpenDictionary(string fileName, bool forceReadOnly);
    }
}
