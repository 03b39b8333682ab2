/*
 * Defines an attribute that carries a description string, which falls back to a fixed
 * built-in-function label when none is given.
 */
using System;

namespace Clarion
{
    public class ReportWriterFunAttribute : Attribute
    {
        private string m_desc;

        public ReportWriterFunAttribute()
        {
            m_desc = "Clarion Built-In Function";
        }

        public ReportWriterFunAttribute(string desc)
        {
            m_desc = desc;
        }

        /// <summary>
        /// A named argument can overwrite the value set by either constructor.
        /// </summary>
        public string Description { get { return m_desc; } set { m_desc = value; } }
    }
}
