#region Using
using Clarion;
#endregion
namespace LINQToFileProvider.Language
{
    /// <summary>
    /// Represent a Skip/SkipWhile partitioning unit
    /// </summary>
    internal class SkipSingleScenario:SkipScenario
    {
        /// <summary>
        /// Create
        /// </summary>
        public SkipSingleScenario(int? skipValue)
        {
            m_skipValue = skipValue;
        }

        int? m_skipValue;
        /// <summary>
        /// Increment to the skip value
        /// </summary>
        public bool Skip(CView view,QueryScenario scenario)
        {
            // A null, zero or negative count skips nothing and reports that records remain.
            if (!m_skipValue.HasValue || m_skipValue.Value < 1)
                return true;
            for (int i = 1; i <= m_skipValue.Value; i++)
            {
                scenario.MoveNext(false);
            }
            return !FileUtils.IsEOFView(view);
        }
    }
}
