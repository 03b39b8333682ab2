/*
 * Shared by views and joins: projected columns and nested joins.
 */
using System.Collections.Generic;


namespace DorbeVo.DataDictionary.Design
{
    public interface IViewProject
    {
        IEnumerable<IColumn> ProjectedColumns { get; }
        IEnumerable<IViewJoin> Joins { get; }
    }
}
