/*
 * An object searched by filter that lists its searchable properties in a two-dimensional string
 * array and its children by name.
 */
using System.Collections.Generic;


namespace DorbeVo.DataDictionary.Design
{
    public interface ISearchableObject
    {
        string Name { get; }

        bool IsAChildrenOnly { get; }
        bool AllowChildrenSearch { get; }
        
        string[,] Properties { get; }
        
        string[] ChildrenNames { get; }

        IEnumerable<ISearchResult> Search(SearchFilter filter, SearchCancelEventArgs e);
    }
}
