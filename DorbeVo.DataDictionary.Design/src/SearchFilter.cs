/*
 * Describes a search over a named searchable object, optionally over its children by child name.
 * Conditions are added one at a time after construction and are kept in the order they were added.
 */
using System.Collections.Generic;

namespace DorbeVo.DataDictionary.Design
{
  public class SearchFilter
  {
    private string _SearchableObjectName;
    public string SearchableObjectName { get { return _SearchableObjectName; } }

    private bool _SearchOnChildren;
    public bool SearchOnChildren { get { return _SearchOnChildren; } }

    private string _ChildName;
    public string ChildName { get { return _ChildName; } }

    private List<SearchCondition> _Conditions = new List<SearchCondition>();
    /// <summary>
    /// Returns a new array on each call in insertion order, so changing that array leaves the
    /// filter's own list unchanged.
    /// </summary>
    public SearchCondition[] Conditions{get { return _Conditions.ToArray(); }}

    /// <summary>
    /// Defaults to not searching children and to an empty child name.
    /// </summary>
    public SearchFilter(string searchableObjectName) : this(searchableObjectName, false, "") { }

    public SearchFilter(string searchableObjectName, bool searchOnChildren, string childName)
    {
      _SearchableObjectName = searchableObjectName;
      _SearchOnChildren = searchOnChildren;
      _ChildName = childName;
    }

    public void AddCondition(SearchCondition condition)
    {
      _Conditions.Add(condition);
    }

    public void AddCondition(string searchProperty, string searchOperation, string searchValue, string logicOperation)
    {
      AddCondition(new SearchCondition(searchProperty, searchOperation, searchValue, logicOperation));
    }
  }
}
