/*
 * A join made through a relation and a key of the secondary table, with linking columns.
 */
using System.Collections.Generic;


namespace DorbeVo.DataDictionary.Design
{
    public interface IViewJoinByKey : IViewJoin
    {
        IRelation Relation { get; }
        bool IsOneToMany { get; }
        IKey SecondaryKey { get; }
        IEnumerable<IColumn> LinkingColumns { get; }
    }
}
