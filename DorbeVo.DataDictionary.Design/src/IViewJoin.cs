/*
 * One join of a view to a secondary table, inner or not, with its position columns.
 */
using System.Collections.Generic;


namespace DorbeVo.DataDictionary.Design
{
    public interface IViewJoin : IViewProject, INamedEntity
    {
        bool Inner { get; }
        ITable SecondaryTable { get; }
        bool IsJoinWithRelated { get; }
        IEnumerable<IColumn> PositionColumns { get; }
    }
}
