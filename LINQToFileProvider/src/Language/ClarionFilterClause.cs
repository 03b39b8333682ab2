using System;
using System.Globalization;
using LINQToFileProvider.Language;
using LINQToFileProvider.Data;

namespace LINQToFileProvider.Language
{
    /// <summary>
    /// Defines base functionality for clarion filter clause.
    /// </summary>
    internal abstract class ClarionFilterClause
    {
        /// <summary>
        /// Parent filter.
        /// </summary>
        protected ClarionFilterClause m_parent;

        /// <summary>
        /// Side of processing filter member.
        /// </summary>
        protected ConditionSide m_side;

        /// <summary>
        /// Gets parent filter.
        /// </summary>
        public ClarionFilterClause Parent
        {
            // Null marks the root clause, which FinishCondition never leaves.
            get { return m_parent; }
        }

        /// <summary>
        /// Sets or gets side of processing filter member.
        /// </summary>
        public ConditionSide Side
        {
            get { return this.m_side; }
            set { this.m_side = value; }
        }

        /// <summary>
        /// Gets a new instance of ClarionFilterClause. 
        /// There are to types of filter: Method and Condition.
        /// </summary>
        public static ClarionFilterClause GetFilter(ClarionFilterType type, ClarionFilterClause parent)
        {
            switch (type)
            {
                case ClarionFilterType.Condition:
                    return new ConditionFilterClause(parent);
                case ClarionFilterType.Method:
                    return new MethodCallFilterClause(parent);
                default:
                    throw new NotSupportedException(String.Format("Filter type '{0}' is not supported", type));

            }
        }

        /// <summary>
        /// Projects a value to Clarion string type. 
        /// </summary>
        public static string WriteValue<T>(Func<T> projector)
        {
            // Runs the projector right away and writes its result with the same rules as a plain
            // value.
            T value = projector.Invoke();
            return WriteValue(value);
        }

        /// <summary>
        /// Projects a value to Clarion string type. 
        /// </summary>
        public static string WriteValue(object value)
        {
            string result = "";

            if (value == null)
            {
                // A null value is written as the keyword NULL, unquoted.
                result = "NULL";
            }
            else
            {
                TypeCode code = Type.GetTypeCode(value.GetType());
                switch (code)
                {
                    case TypeCode.Boolean:
                        // The bool field contains 1 (true) or 0 (false), not strings such as TRUE or FALSE.
                        result = (bool)value ? "1" : "0";
                        break;
                    case TypeCode.String:
                        // An empty or null string is written as empty text, not as ''. A
                        // comparison with it therefore has a blank right side.
                        if (string.IsNullOrEmpty(value.ToString())) //Default Clarion behaviour
                            return "";
                        result = QuoteString(value.ToString());
                        break;
                    case TypeCode.Object:
                        // A nested clause writes its own parenthesized text, which is how child
                        // clauses are rendered inside parents.
                        if (value is ClarionFilterClause)
                        {
                            result = value.ToString();
                        }
                        else if (value is ColumnExpression)
                        {
                            ColumnExpression column = (ColumnExpression)value;
                            // A column is written as alias:name.
                            result = column.Alias + ":" + column.Name;
                        }
                        else if (value is NamedValueExpression)
                        {
                            NamedValueExpression param = (NamedValueExpression)value;
                            // A named parameter is written as @name.
                            result = "@" + param.Name;
                        }
                        else if (value is Clarion.ClaString)
                        {
                            result = QuoteString(value.ToString());
                        }
                        else if (value is Clarion.ClaDecimal || value is Clarion.ClaTime || value is Clarion.ClaDate)
                        {
                            result = value.ToString();
                        }
                        else if(value is FilterStringMember)
                        {
                            result = ((FilterStringMember)value).Value;
                        }
                        else
                        {
                            throw new NotSupportedException(String.Format("The constant for '{0}' is not supported", value));
                        }
                        break;
                    case TypeCode.Single:
                    case TypeCode.Double:
                    case TypeCode.Decimal:
                        // Fractional numbers always use a dot as the decimal separator.
                        result = Convert.ToString(value, CultureInfo.InvariantCulture);
                        break;
                    default:
                        // Other primitives use ToString, so their text follows the
                        // current culture.
                        result = value.ToString();
                        break;
                }
            }

            return result;
        }

        /// <summary>
        /// Writes a Clarion string literal, doubling embedded quotes.
        /// </summary>
        private static string QuoteString(string text)
        {
            // Embedded quotes are doubled, so O'Neil becomes 'O''Neil'.
            return "'" + (text ?? "").Replace("'", "''") + "'";
        }

        /// <summary>
        /// Gets the condition side used by default when processing filter members.
        /// </summary>
        public abstract ConditionSide DefaultConditionSide { get; }

        /// <summary>
        /// Adds a member to clause.
        /// </summary>
        public abstract void AddMember(object member);
    }
}
