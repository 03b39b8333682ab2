/*
 * Adds replacement to search: PropertiesToReplace lists the properties that can be replaced,
 * Replace returns the results, and AllowSearchOnly is a bool flag.
 */
using System.Collections.Generic;
using DorbeVo.Design;


namespace DorbeVo.DataDictionary.Design
{
    public interface ISearchableAndReplaceObject : ISearchableObject
    {
        bool AllowSearchOnly { get; }
        string[,] PropertiesToReplace { get; }
        IEnumerable<ISearchResult> Replace(SearchFilter filter, string propertyName, string findWhat, string newValue, SearchCancelEventArgs e);
    }
}
