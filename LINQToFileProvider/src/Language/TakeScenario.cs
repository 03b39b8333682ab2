#region Using
using System;

#endregion
namespace LINQToFileProvider.Language
{
    /// <summary>
    /// Represent a Take/TakeWhile partitioning unit
    /// </summary>
    internal class TakeScenario
    {
        /// <summary>
        /// Create
        /// </summary>
        /// <param name="lambda">Expression with and Index parameter</param>
        public TakeScenario(Delegate lambda)
        {
            m_func = (Func<int, bool>)lambda;
        }
        /// <summary>
        /// Starts at 0 and is moved by QueryScenario as records are taken or stepped back over.
        /// </summary>
        private int m_index;
        private Func<int, bool> m_func;
        /// <summary>
        /// Invoke the lambda with the current index count
        /// </summary>
        public bool CanTake()
        {
            return m_func(m_index);
        }
        /// <summary>
        /// Increment the index count
        /// </summary>
        public void Increment()
        {
            m_index++;
        }
        /// <summary>
        /// Decrement the index count
        /// </summary>
        public void Decrement()
        {
            m_index--;
        }
    }
}
