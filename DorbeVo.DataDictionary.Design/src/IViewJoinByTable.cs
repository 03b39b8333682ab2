/*
 * A join whose link is given as a single expression string.
 */
namespace DorbeVo.DataDictionary.Design
{
    public interface IViewJoinByTable : IViewJoin
    {
        string LinkingExpression { get; }
    }
}
