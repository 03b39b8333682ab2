/*
 * Orders search results by comparing their ResultObjectToString text with string.Compare; the
 * non-generic overload casts with as, so an object that is not an ISearchResult is treated as
 * null.
 */
using System;
using System.Collections.Generic;

namespace DorbeVo.DataDictionary.Design
{
  public class ISearchResultStringComparer : IComparer<ISearchResult>, System.Collections.IComparer
  {
    private static ISearchResultStringComparer _Comparer = new ISearchResultStringComparer();
    public static ISearchResultStringComparer Comparer { get { return _Comparer; } }

    public int Compare(ISearchResult x, ISearchResult y)
    {
      // Null sorts first, and two nulls give -1 because x is tested before y.
      if (x == null) return -1;
      if (y == null) return 1;
      if (Object.ReferenceEquals(x, y)) return 0;

      return string.Compare(x.ResultObjectToString, y.ResultObjectToString);
    }

    public int Compare(object x, object y)
    {
      return Compare(x as ISearchResult, y as ISearchResult);
    }
  }
}
