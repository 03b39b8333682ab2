/*
 * Orders DDBaseFile items by label, created date or modified date, in a direction fixed at
 * construction. Compare takes plain objects, so nulls and values that are not DDBaseFile are
 * handled before the cast, and items with the same Id compare equal. Date sorts that tie fall back
 * to label order. ColumnSortEventArg carries the same direction and column pair, which can only be
 * read once it is built.
 */
using System;
using System.Collections;
using System.Collections.Generic;

namespace DorbeVo.DataDictionary
{
  // comparer with Sorting Direction setting
  public class DDBaseFileComparer : Comparer<object>
  {
    /// <summary>
    /// The first and third constructors leave this unset, so it keeps the enum's default value
    /// there.
    /// </summary>
    private ColumnToCompareType _ColumnToCompare;
    private SortDirectionType _SortDirection = SortDirectionType.Ascending;
    // constructor to set the sorting direction
    public DDBaseFileComparer(SortDirectionType sortDirection) 
    {
      _SortDirection = sortDirection;
    }

    public DDBaseFileComparer(SortDirectionType sortDirection, ColumnToCompareType columnToCompare)
    {
      _SortDirection = sortDirection;
      _ColumnToCompare = columnToCompare;
      
    }
    public DDBaseFileComparer() {}

    // method will determine which argument is greater
    public override int Compare(object lhs, object rhs) 
    {
      // Nulls sort before any object, and two nulls are equal.
      if (lhs == null && rhs == null)
        return 0;

      if (lhs == null)
        return -1;

      if (rhs == null)
        return 1;

      if (lhs == rhs) 
        return 0;

      // A value that is not a DDBaseFile makes lhs the smaller, whichever side that value is on.
      if (!(lhs is DDBaseFile) || !(rhs is DDBaseFile))
        return -1;

      DDBaseFile lhsFile = (DDBaseFile)lhs;
      DDBaseFile rhsFile = (DDBaseFile)rhs;

      if (lhsFile == null && rhsFile == null)
        return 0;

      // Equal Ids count as the same file, even for different instances.
      if (lhsFile.Id == rhsFile.Id)
        return 0;

      int result = 0;
      if (_SortDirection == SortDirectionType.Ascending)
      {
        switch (_ColumnToCompare)
        {
          case ColumnToCompareType.Label:
            // An empty or null label on lhs sorts first, and the rhs label is not checked in that
            // case.
            if (String.IsNullOrEmpty(lhsFile.Label))
              return -1;

            if (String.IsNullOrEmpty(rhsFile.Label))
              return 1;
            
            // Label ties return 0 here, with no further tie-break.
            return lhsFile.Label.CompareTo(rhsFile.Label);

          case ColumnToCompareType.CreatedDate:
            // For dates, Ascending compares rhs to lhs, so newer dates come first; the Descending
            // branch below compares lhs to rhs and puts older dates first.
            result = rhsFile.Audit.Created.CompareTo(lhsFile.Audit.Created);
            break;

          case ColumnToCompareType.ModifiedDate:
            result = rhsFile.Audit.Modified.CompareTo(lhsFile.Audit.Modified);
            break;
          default:
            return 0;
        }
      }
      else //SortDirection.Descending
      {
        switch (_ColumnToCompare)
        {
          case ColumnToCompareType.Label:
            // Descending label order does no empty-label check; a null label sorts last here.
            return String.Compare(rhsFile.Label, lhsFile.Label);

          case ColumnToCompareType.CreatedDate:
            result = lhsFile.Audit.Created.CompareTo(rhsFile.Audit.Created);
            break;

          case ColumnToCompareType.ModifiedDate:
            result = lhsFile.Audit.Modified.CompareTo(rhsFile.Audit.Modified);
            break;
          default:
            return 0;
        }
      }

      // Equal dates are ordered by label, ascending, in both directions. For example, two files
      // created at the same moment with labels B and A return A before B.
      if (result == 0)
        result = lhsFile.Label.CompareTo(rhsFile.Label);

      return result;
    }
  }
  
  // for sorting by column except BaseFile
  public class ColumnSortEventArg : EventArgs
  {
    private SortDirectionType _SortDirection = SortDirectionType.Ascending;  
    private ColumnToCompareType _ColumnToCompare;

    public SortDirectionType SortDirection
    {
      get { return _SortDirection; }
    }
    public ColumnToCompareType ColumnToCompare
    {
      get { return _ColumnToCompare; }
    }

    public ColumnSortEventArg()
    {}
    public ColumnSortEventArg(SortDirectionType sortDirection, ColumnToCompareType columnToCompare)
    {
      _SortDirection = sortDirection;
      _ColumnToCompare = columnToCompare;
    }
  }
}
