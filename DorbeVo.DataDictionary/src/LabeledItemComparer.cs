/*
 * Orders DDLabeledItem values by label, created date or modified date, ascending or descending as
 * set at construction. Descending swaps the operands instead of negating the result. Unlike
 * DDBaseFileComparer, ascending dates sort oldest first, and ties stay at 0 with no tie-break.
 */
using System;
using System.Collections;
using System.Collections.Generic;

namespace DorbeVo.DataDictionary
{
  /// <summary>
  /// To compare items that labeled.
  /// </summary>
  public class LabeledItemComparer : Comparer<DDLabeledItem>
  {
    /// <summary>
    /// When a constructor without a column is used, this keeps the enum's default value.
    /// </summary>
    private ColumnToCompareType _ColumnToCompare;
    
    private SortDirectionType _SortDirection = SortDirectionType.Ascending;
    public LabeledItemComparer() {}
      
     // constructor to set the sorting direction
    public LabeledItemComparer(SortDirectionType sortDirection) 
    {
      _SortDirection = sortDirection;
    }

    public LabeledItemComparer(SortDirectionType sortDirection, ColumnToCompareType columnToCompare)
    {
      _SortDirection = sortDirection;
      _ColumnToCompare = columnToCompare;
    }

    // method will determine which argument is greater
    public override int Compare(DDLabeledItem x, DDLabeledItem y) 
    {
      if (x == null && y == null)
        return 0;

      // The same instance is always equal to itself.
      if (x == y) 
        return 0;

      if (_SortDirection == SortDirectionType.Ascending)
      {
        switch (_ColumnToCompare)
        {
          case ColumnToCompareType.Label :
            // string.CompareTo compares using the current culture.
            return x.Label.CompareTo(y.Label);

          case ColumnToCompareType.CreatedDate :
            return x.Audit.Created.CompareTo(y.Audit.Created);
            
          case ColumnToCompareType.ModifiedDate :
            return x.Audit.Modified.CompareTo(y.Audit.Modified);

          // A column with no case here makes every pair compare equal.
          default:
            return 0;
        }
      }
      else //SortDirection.Descending
      {
        switch (_ColumnToCompare)
        {
          case ColumnToCompareType.Label :
            // The operands are swapped, so a label Z sorts before a label A.
            return y.Label.CompareTo(x.Label);

          case ColumnToCompareType.CreatedDate :
            return y.Audit.Created.CompareTo(x.Audit.Created);

          case ColumnToCompareType.ModifiedDate :
            return y.Audit.Modified.CompareTo(x.Audit.Modified);

          default:
            return 0;
        }
      }
    }
  }
}
