/*
 * Wraps a key with a sequence of elements so they can be returned as a LINQ IGrouping, and defines
 * EnumerableGroup, which holds a single element that the Group property can replace after
 * construction.
 */
using System.Collections;
using System.Collections.Generic;

namespace LINQToFileProvider
{
    class Grouping<TKey, TElement> : System.Linq.IGrouping<TKey, TElement>
    {
        TKey key;
        IEnumerable<TElement> group;

        public Grouping(TKey key, IEnumerable<TElement> group)
        {
            this.key = key;
            this.group = group;
        }

        public TKey Key
        {
            get { return this.key; }
        }
        
        /// <summary>
        /// Both the generic and the non-generic enumerator come straight from the wrapped sequence,
        /// so each call asks that sequence for a new enumerator.
        /// </summary>
        public IEnumerator<TElement> GetEnumerator()
        {
            return this.group.GetEnumerator();
        }

        System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator()
        {
            return this.group.GetEnumerator();
        }
    }

    class EnumerableGroup<TElement> : IEnumerable<TElement>
    {
        #region Fields

        /// <summary>
        /// The one element this group carries, set by the constructor or later through Group.
        /// </summary>
        private TElement m_group;

        #endregion

        #region Constructor
        
        public EnumerableGroup(TElement group)
        {
            m_group = group;
        }

        #endregion

        #region Properties
        
        public TElement Group
        {
            get { return m_group; }
            set { m_group = value; }
        }

        #endregion

        #region IEnumerable<TElement> Members

        public IEnumerator<TElement> GetEnumerator()
        {
            return null;
        }

        #endregion

        #region IEnumerable Members

        IEnumerator IEnumerable.GetEnumerator()
        {
           return null;
        }

        #endregion
    }
}
