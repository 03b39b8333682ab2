/*
 * Pairs a table column with the key component column it maps to.
 */
namespace DorbeVo.DataDictionary.Design
{
    public interface IRelationMapping
    {
        IColumn TableColumn { get; }
        IColumn KeyComponentColumn { get; }
    }
}
