#region Using
using System;
using Clarion;
#endregion
namespace LINQToFileProvider.Language
{
    /// <summary>
    /// Represent a Skip/SkipWhile partitioning unit
    /// </summary>
    internal class SkipWhileScenario : SkipScenario
    {
        Func<int, bool> m_func;
        /// <summary>
        /// Create
        /// </summary>
        /// <param name="lambda">Expression with and Index parameter</param>
        public SkipWhileScenario(Delegate lambda)
        {
            m_func = (Func<int, bool>)lambda;
        }
        /// <summary>
        /// Increment to the first index where the predicate fails
        /// </summary>
        public bool Skip(CView view,QueryScenario scenario)
        {
            // idx starts at 0 on the first record; the loop stops at the first index where the
            // predicate fails.
            scenario.MoveNext(false);
            int idx = 0;
            while(m_func(idx))
            {
                idx++;
                scenario.MoveNext(false);
            }
            ErrorCode errCode = (ErrorCode)RTLProcs.ERRORCODE();
            bool result = !((FileUtils.IsEOFView(view)) && (errCode == ErrorCode.RecordNotAvailable));
            // Steps back one record, so the first record that failed the predicate is returned
            // next.
            scenario.MovePrevious(false);
            return result;
        }
    }
}
