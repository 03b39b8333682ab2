namespace LINQToFileProvider.Language
{
    #region Using
    using System;
    #endregion

    /// <summary>
    /// Represent column and value used in partitioning scenarios
    /// </summary>
    internal class GroupingItem
    {
        private string m_name;
        private string m_namePrefix;
        /// <summary>
        /// Value delegate
        /// </summary>
        private Delegate m_delegateFunc;
        /// <summary>
        /// Priority of the column in the group
        /// </summary>
        private int m_level;

        /// <summary>
        /// Create
        /// </summary>
        public GroupingItem(string prefix, string name, int level)
        {
            // The level is later used as an index into an array, so levels must run from 0 to
            // count-1.
            m_namePrefix = prefix;
            m_name = name;
            m_level = level;
        }

        /// <summary>
        /// Clarion File Pre
        /// </summary>
        public string Prefix
        {
            get { return m_namePrefix; }
            set { m_namePrefix = value; }
        }
        /// <summary>
        /// Column Name
        /// </summary>
        public string Name
        {
            get { return m_name; }
        }
        /// <summary>
        /// Full Name (Pre:ColumnName)
        /// </summary>
        public string FullName
        {
            // For example, prefix "ORD" and name "Date" give "ORD:Date".
            get { return m_namePrefix + ":" + m_name; }
        }
        /// <summary>
        /// Value
        /// </summary>
        public string Value
        {
            get
            {
                // The delegate must be a Func<string>, or this cast throws; it throws on null too,
                // if Value is read before SetDelegate.
                Func<string> func = (Func<string>)m_delegateFunc;
                return func();
            }
        }
        /// <summary>
        /// Priority
        /// </summary>
        public int Level
        {
            get { return m_level; }
        }
        /// <summary>
        /// Set the value Delegate
        /// </summary>
        public void SetDelegate(Delegate func)
        {
            m_delegateFunc = func;
        }


    }
}
