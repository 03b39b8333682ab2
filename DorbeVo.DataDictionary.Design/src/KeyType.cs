/*
 * Four key kinds, numbered from Key at 0 to Order at 3.
 */
namespace DorbeVo.DataDictionary.Design
{
    public enum KeyType
    {
        Key,
        Index,
        DynamicIndex,
        Order
    }
}
