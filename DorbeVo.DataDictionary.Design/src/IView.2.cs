/*
 * A view over a primary table and key, with a filter, an order, position columns and joined
 * tables. Struct has three overloads: the second adds a components prefix and the third adds
 * projected columns.
 */
using System.Collections.Generic;


namespace DorbeVo.DataDictionary.Design
{
    public interface IView : IViewProject, INamedEntity
    {
        ITable PrimaryTable { get; }
        IKey PrimaryKey { get; }
        string Filter { get; }
        string Order { get; }
        IEnumerable<IColumn> PositionColumns { get; }
        IEnumerable<ITable> JoinedTables { get; }

        string Struct(string viewLabel);
        string Struct(string viewLabel, string componentsPrefix);
        string Struct(string viewLabel, string componentsPrefix, string projectedColumns);
    }
}
