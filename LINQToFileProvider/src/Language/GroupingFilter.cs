#region Using
using System.Collections.Generic;
using System.Linq;
using System.Text;
using Clarion;
#endregion
namespace LINQToFileProvider.Language
{
    /// <summary>
    /// SkipWhile/TakeWhile Clause Filter based on Grouping
    /// </summary>
    /// <remarks>
    /// Try first based on the highest level of grouping and work downwards 
    /// before changing the filter.
    /// Each level of the grouping is seperated with an AND clause
    /// </remarks>
    internal class GroupingFilter
    {
        #region Constructor
        /// <summary>
        /// Create a GroupingFilter used to increment the filter when stepping to the next grouping
        /// </summary>
        public GroupingFilter(GroupingItem[] items)
        {
            m_itemsArray = items;
            m_maxLevel = items.Length;
        }
        /// <summary>
        /// Create a GroupingFilter
        /// </summary>
        public GroupingFilter(List<GroupingItem> items)
        {
            m_maxLevel = items.Count;
            m_itemsArray = new GroupingItem[items.Count];
            foreach (GroupingItem item in items)
            {
                // Items are placed by Level. A repeated or out-of-range level leaves a null slot
                // or throws IndexOutOfRangeException.
                m_itemsArray[item.Level] = item;
            }
        } 
        #endregion

        #region Properties

        private GroupingItem[] m_itemsArray;
        private int m_maxLevel;

        #endregion

        #region Code

        /// <summary>
        /// Build a GroupingFilter based on the current view's filter
        /// </summary>
        public string Increment(CView view,string currentFilter)
        {
            return BuildFilter(view, m_maxLevel - 1,currentFilter);
        }

        /// <summary>
        /// Build a supplementary GroupingFilter and append to the current filter
        /// </summary>
        private string BuildFilter(CView view, int lastIndex,string currentFilter)
        {
            // A negative level means no level has records left, so the current filter is returned
            // unchanged.
            if (lastIndex < 0)
            {
                return currentFilter;
            }
            StringBuilder sb = new StringBuilder();
            int i = 0;
            // Levels before lastIndex are kept equal to their current values, and lastIndex must
            // differ. With levels A and B this gives " AND A = a AND B <> b".
            for (; i < lastIndex; i++)
            {
                GroupingItem gItem = m_itemsArray[i];
                sb.Append(" AND ");
                sb.Append(gItem.FullName + " = " + gItem.Value);
            }
            GroupingItem cItem = m_itemsArray[lastIndex];
            sb.Append(" AND ");
            sb.Append(cItem.FullName + " <> " + cItem.Value);
            string value = sb.ToString();

            if (lastIndex == 0)
            {
                // Strips the leading " AND " (5 characters) before joining.
                value = value.Remove(0, 5);
                value = string.IsNullOrEmpty(currentFilter) ? value : currentFilter + " AND " + value;
                return value;
            }
            else
            {
                if (string.IsNullOrEmpty(currentFilter))
                    value = value.Remove(0, 5);
                value = currentFilter + value;
                // If the narrower filter finds no records, the next coarser level is tried.
                if (!HaveValues(view, value))
                    return BuildFilter(view, lastIndex - 1, currentFilter);
                else
                    return value;
            }
        }
        
        /// <summary>
        /// Check if the current view with the new filter returns records
        /// </summary>
        private static bool HaveValues(CView view, string filterClause)
        {
            if (string.IsNullOrEmpty(filterClause))
                return true;
            // Probes with the new filter, then puts back the old filter and repositions on the
            // first record.
            string oldFilter = FileUtils.GetViewFilter(view);
            view.SetProperty(PROP.FILTER, 0, filterClause);
            RTLProcs.SET(view);
            RTLProcs.NEXT(view);
            bool result = RTLProcs.ERRORCODE() == (int)ErrorCode.NoError;
            view.SetProperty(PROP.FILTER, 0, oldFilter);
            RTLProcs.SET(view);
            RTLProcs.NEXT(view);
            return result;
        } 
        #endregion
    }
}
