/*
 * A handle on an opened dictionary that reports IsOpen and is closed by Close.
 */
namespace DorbeVo.DataDictionary.Design
{
    public interface IDictionaryUser
    {
        IDataDictionary DataDictionary { get; }
        bool IsOpen { get; }
        void Close();
    }
}
