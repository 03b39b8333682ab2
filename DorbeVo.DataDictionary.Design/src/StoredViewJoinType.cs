/*
 * Two stored join kinds, ByKey at 0 and ByTable at 1.
 */
namespace DorbeVo.DataDictionary.Design
{
    public enum StoredViewJoinType
    {
        ByKey,
        ByTable
    }
}
