/*
 * Read-only record of one search clause: a property, an operation, a value, and how the clause
 * links to the next one.
 */
using System;

namespace DorbeVo.DataDictionary.Design
{
  public class SearchCondition
  {
    private string searchProperty;
    private string searchOperation;
    private string searchValue;
    private LogicOperation logicOperation;

    /// <summary>
    /// Maps the text ignoring case: "and" gives And, "Or" gives Or, and anything else, such as "",
    /// gives End. A null string throws here, before the other constructor runs.
    /// </summary>
    public SearchCondition(string searchProperty, string searchOperation, string searchValue, string logicOperation)
      : this(searchProperty, searchOperation, searchValue,
        (logicOperation.Equals("AND", StringComparison.OrdinalIgnoreCase) ? LogicOperation.And : 
        (logicOperation.Equals("OR", StringComparison.OrdinalIgnoreCase) ? LogicOperation.Or : LogicOperation.End)))
    { }

    /// <summary>
    /// Stores the values as given with no checks, so nulls pass straight through to the getters.
    /// </summary>
    public SearchCondition(string searchProperty, string searchOperation, string searchValue, LogicOperation logicOperation)
    {
      this.searchProperty = searchProperty;
      this.searchOperation = searchOperation;
      this.searchValue = searchValue;
      this.logicOperation = logicOperation;
    }

    public string SearchProperty
    {
      get { return searchProperty; }
    }

    public string SearchOperation
    {
      get { return searchOperation; }
    }

    public string SearchValue
    {
      get { return searchValue; }
    }

    public LogicOperation LogicOperation
    {
      get { return logicOperation; }
    }
  }

}
